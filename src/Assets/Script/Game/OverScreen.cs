/*
 * Init writes GameData's current and best scores as text into the two wired Num displays.
 */
using UnityEngine;

/// <summary>
/// 游戏结束界面
/// </summary>
public class OverScreen : MonoBehaviour {
	public Num ScoreNum;       //本局分数
	public Num MaxScoreNum;    //最高分数

	public void init () {
		ScoreNum.SetText2(GameData.score.ToString());
		MaxScoreNum.SetText2(GameData.maxScore.ToString());
	}
}
