/*
 * Init starts this object's Animator playing, so the object must carry an Animator.
 */
using UnityEngine;

/// <summary>
/// 弹出界面的边框
/// </summary>
public class BianKuang : MonoBehaviour {

	public void Init () {
		GetComponent<Animator>().Play(0);
	}
}
