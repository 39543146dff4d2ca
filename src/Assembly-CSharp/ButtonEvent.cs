/*
 * Handles main-menu buttons. Start picks a platform-specific XML address and fetches it in a
 * coroutine, then stores the parsed element's text as the link that MoreGame opens. The other
 * handlers load scenes or show the leaderboard.
 */
using UnityEngine;
using System.Collections;

public class ButtonEvent : MonoBehaviour {
	string url = null;
	public string xmlUrl = "http://203.0.113.10/Download/animalsquare/iosurl.xml";
	// Use this for initialization
	void Start () {
		if (Application.platform == RuntimePlatform.Android) {
			xmlUrl = "http://203.0.113.10/Download/animalsquare/androidurl.xml";
		}else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			xmlUrl = "http://203.0.113.10/Download/animalsquare/iosurl.xml";
		}
		StartCoroutine(GetUrl());
	}
	//读取更多游戏的地址
	IEnumerator GetUrl(){
		WWW www = new WWW(xmlUrl);
		yield return www;
		// If the request fails, url stays null, so MoreGame only logs.
		if (string.IsNullOrEmpty(www.error))
			url = System.Xml.Linq.XElement.Parse(www.text).Value;
	}
	public void BeginGame(){
		// Without the IsFrist preference key, the Learn scene loads and GameData.Level is reset to
		// 0.
		if (!PlayerPrefs.HasKey("IsFrist")) {
			Application.LoadLevel("Learn");
			GameData.Level = 0;
		} else {
			Application.LoadLevel("Game");
		}
	}
	public void MoreGame(){
		GameData.M ++;
		Debug.Log("更多游戏," + url);
		if (url != null)
			Application.OpenURL (url);
	}
	public void GameCenter(){
		Debug.Log("GameCenter");
		Social.ShowLeaderboardUI();
	}
	public void LoadMap(){

		if (!PlayerPrefs.HasKey("IsFrist")) {
			Application.LoadLevel("Learn");
			GameData.Level = 0;
		} else {
			Application.LoadLevel("LoadScene");
		}
	}
	
}
