using UnityEngine;

/// <summary>
/// 加载场景, 然后进入地图
/// </summary>
public class LoadScene : MonoBehaviour {

	void Start () {
		Application.LoadLevel("Map");
	}
}
