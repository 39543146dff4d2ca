using UnityEngine;

/// <summary>
/// 广告界面 (GameScreen 与 GameMap 持有, 未调用)
/// </summary>
public class MyAD : MonoBehaviour {
}
