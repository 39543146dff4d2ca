using UnityEngine;

/// <summary>
/// 数字显示: 分数
/// </summary>
public class Num : MonoBehaviour {
	public string text = string.Empty;

	public void SetText2 (string s) {
		text = s;
	}
}

/// <summary>
/// 道具数量, 没有时显示 "X"
/// </summary>
public class Num2 : Num {
}

/// <summary>
/// 胜利界面的分数
/// </summary>
public class Num3 : Num {
	public void SetText (string s) {
		SetText2(s);
	}
}

/// <summary>
/// 目标数量, 完成时显示 "D"
/// </summary>
public class Num4 : Num {
}

/// <summary>
/// 关卡数 "05"
/// </summary>
public class Num5 : Num {
}
