using UnityEngine;

/// <summary>
/// 同色消除特效 (预制 Animal/XG), 显示被消除的动物
/// </summary>
public class XGTeXiao : MonoBehaviour {

	public void init (string id) {
		GameObject animal = (GameObject)Resources.Load("Animal/Animal" + id);
		GetComponent<SpriteRenderer>().sprite = animal.GetComponent<SpriteRenderer>().sprite;
	}
}
