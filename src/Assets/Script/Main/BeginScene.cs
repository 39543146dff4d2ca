/*
 * Awake loads saved values into GameData. Each GetInt falls back to GameData's current value, so a
 * missing key leaves it unchanged, and DayString is read only if stored.
 */
using UnityEngine;

/// <summary>
/// 开始场景
/// </summary>
public class BeginScene : MonoBehaviour {
	public static bool IsPlay = true;   //声音是否打开

	void Awake () {
		//读取保存的数据
		GameData.LoginDay = PlayerPrefs.GetInt("LoginDay", GameData.LoginDay);
		if (PlayerPrefs.HasKey("DayString")) {
			GameData.DayString = PlayerPrefs.GetString("DayString");
		}
		GameData.CZCount = PlayerPrefs.GetInt("CZCount", GameData.CZCount);
		GameData.SLCount = PlayerPrefs.GetInt("SLCount", GameData.SLCount);
		GameData.SXCount = PlayerPrefs.GetInt("SXCount", GameData.SXCount);
		GameData.YHCount = PlayerPrefs.GetInt("YHCount", GameData.YHCount);
	}
}
