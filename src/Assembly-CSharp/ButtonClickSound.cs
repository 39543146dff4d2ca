/*
 * Plays the attached AudioSource on click only when BeginScene.IsPlay is true.
 */
using UnityEngine;

public class ButtonClickSound : MonoBehaviour {

	public void PlaySound () {
		Debug.Log("PlaySound");
		if (BeginScene.IsPlay) {
			GetComponent<AudioSource>().Play ();
		}
	}
}
