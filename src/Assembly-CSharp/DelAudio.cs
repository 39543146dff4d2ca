/*
 * Starts m_Music on load when BeginScene.IsPlay is true; StopSound pauses it and PlaySound resumes
 * it.
 */
using UnityEngine;

public class DelAudio : MonoBehaviour {

	public AudioSource m_Music;
	// Use this for initialization
	void Start () {
		if (BeginScene.IsPlay)
			m_Music.Play ();
	}

	public void StopSound(){

		m_Music.Pause ();
	}

	public void PlaySound(){
		
		m_Music.Play ();
	}
}
