using UnityEngine;

/// <summary>
/// 广告界面
/// </summary>
public class MyAD : MonoBehaviour {
}
