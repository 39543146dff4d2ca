/*
 * Holds game-wide state in static fields so every scene reads and writes the same values: coins,
 * scores, level progress, prop counts with their use counters, login-day data and the game state.
 * Coins and the best score are written to PlayerPrefs whenever they change here, while prop counts
 * are saved by the screens that change them. GetData builds one comma-separated report line from
 * the counters. It then zeroes the use counters and clears E, so each report covers only play
 * since the previous call.
 */
using UnityEngine;
using System;

/// <summary>
/// 游戏数据类
/// </summary>
public class GameData : MonoBehaviour {
    public static int Star = 0;
    public static int LoginDay = 1;
    public static string DayString="1/1/1970";
    /// <summary>
    /// DayCount starts at -1. The map scene treats any value above 0 the same as a new calendar
    /// day: it resets the value and makes the daily reward available.
    /// </summary>
    public static int DayCount = -1;
    public static int AnimalIndex;
    public static bool IsBgSoundPlay = true;
	public static int gold = 100;               //游戏金币数
	public static int maxScore = 0;             //游戏最高分数
	public static int score = 0;                //当前分数
	public static int Level = 1;                //游戏当前关卡
	public static int MaxLevel = 1;             //游戏当前关卡

    public static string url = "https://play.google.com/store/apps/details?id=com.example.puzzlegame";    //游戏连接
    public static bool IsAD = false;                  //游戏是否显示广告
    public static bool IsIntenet = true;             //游戏网路是否连接

    public static string OldData = string.Empty; //上一次数据
    public static string APPID = "s3";                 //游戏名称

    public static string UID = string.Empty;
    public static int DJCZ = 0;

    public static int CZCount = 2;

    public static int DJSL = 0;

    public static int SLCount = 3;

    public static int DJSX = 0;

    public static int SXCount = 2;

    public static int DJQH = 0;

    public static int YHCount = 2;

    public static int DJFH = 0;

    public static int FF1 = 0;

    public static int FF2 = 0;

    public static int FF3 = 0;

    public static int T = 0;

    public static int M = 0;

    public static int O = 0;

    /// <summary>
    /// Evaluated once, when the class is first used, so L keeps the device language name as it was
    /// at that moment.
    /// </summary>
    public static string L = Application.systemLanguage.ToString();

    public static string E = string.Empty;

    public static string P = "安卓";

    public static string B = string.Empty;

    public static string Q = "4";

    /// <summary>
    /// 游戏状态  1-游戏中  2-暂停游戏  3-游戏结束
    /// </summary>
    public static int State = 1;

    /// <summary>
    /// 增加金币
    /// </summary>
    /// <param name="g">金币数</param>
	static int  AddGold (int g) {
		gold += g;

        PlayerPrefs.SetInt("Gold", gold);
        PlayerPrefs.Save();
		return gold;
	}

    /// <summary>
    /// 是否扣去金币
    /// </summary>
    /// <param name="g">金币数</param>
	static bool MinusGold(int g) {
        //金币不足时返回true
		bool result = true;
		// When gold is short, nothing is deducted and result stays true. For example, gold 30 and
		// g 50 return true with gold still 30. The value is saved either way.
		if (gold >= g) {
            //扣除金币
			gold -= g;
			result = false;
		}

        PlayerPrefs.SetInt("Gold", gold);
        PlayerPrefs.Save();

		return result;
	}
    /// <summary>
    /// 设置最大分数
    /// </summary>
    /// <param name="s">新的分数</param>
    public static int SetMaxScore(int s)
    {
        //是否是最大分
        if (s > maxScore)
        {
            // The stored best only rises. SetMaxScore(80) with maxScore 120 keeps 120, but it is
            // still written to PlayerPrefs and returned.
            maxScore = s;         //增加
        }
        PlayerPrefs.SetInt("MaxScore", maxScore);
        PlayerPrefs.Save();

        return maxScore;
    }

    public static string GetData()
    {
        Debug.Log(B);
        // B must hold a string DateTime.Parse accepts, or this throws; GameScreen.Start fills it
        // on first play. T becomes whole seconds since that moment.
        T = (int)(DateTime.Now - DateTime.Parse(B)).TotalSeconds;
        if (E == string.Empty)
        {
            E = score.ToString();
        }
        else
        {
            // E joins scores with '~', so scores 120 then 85 give "120~85".
            E = E + "~" + score.ToString();
        }

        string str = "DJ锤子:" + DJCZ + ",DJ沙漏:" + DJSL + ",DJ刷新:" + DJSX + ",DJ强制交换:" + DJQH + ",DJ复活:" + DJFH + ",FF1:" + FF1 + ",FF2:" + FF2 + ",FF3:" + FF3 + ",S:" + maxScore + ",T:" + T + ",M:" + M + ",O:" + O + ",L:" + L + ",E:" + E + ",P:" + P + ",AID:" + APPID + ",B:" + B + ",Q:" + Q;

        // Only these counters and E reset after a report; S, T, L, P, AID, B and Q keep their
        // values.
        FF1 = FF2 = FF3 = DJFH = DJQH = DJSX = DJSL = DJCZ = M = O = 0;
        E = string.Empty;

        return str;
    }
}
