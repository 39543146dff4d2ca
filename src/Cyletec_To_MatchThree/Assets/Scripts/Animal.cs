using UnityEngine;

/// <summary>
/// 棋盘上的动物 (预制 Animal/Animal1..Animal8)
/// </summary>
public class Animal : MonoBehaviour {
	public int id;                //1-6 颜色, 7 8 阻碍
	public int ax;                //所在格子
	public int ay;
	public int state = 1;         //1 普通 2 特效 3 锁 4 冰 7 8 阻碍
	public bool isXG;             //被吸管消除
	public bool isSelect;
	public bool isLearn;          //教学关

	//可否交换
	public bool isMove {
		// Only plain (1) and special (2) animals swap; lock, ice and blockers stay put.
		get { return state == 1 || state == 2; }
	}

	public void SetState(int s) {
		state = s;
	}

	/// <summary>
	/// 石头被击中一次, 裂开后可以消除
	/// </summary>
	public void SetSD() {
		// Only an uncracked stone (8) changes; any other state is left alone.
		if (state == 8) {
			SetState(7);
		}
	}

	/// <summary>
	/// 在动物上显示得分
	/// </summary>
	public void AddScore(int s) {
		GameObject go = new GameObject("AddScore");
		go.transform.position = transform.position;
		go.AddComponent<Num>().SetText2("+" + s);
		Destroy(go, 0.5f);
	}

	/// <summary>
	/// 离开棋盘, 播放爆炸序列帧后销毁
	/// </summary>
	public void DelMySelf() {
		gameObject.AddComponent<Boom2>();
	}
}
