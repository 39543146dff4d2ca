using UnityEngine;

/// <summary>
/// 整行整列消除特效 (预制 Animal/TeXiao)
/// </summary>
public class TeXiao : MonoBehaviour {
	public bool isPlaySound = true;
	public float time = 0.5f;     //特效持续时间

	void Start () {
		if (isPlaySound && BeginScene.IsPlay) {
			GetComponent<AudioSource>().Play();
		}
		Destroy(gameObject, time);
	}
}
