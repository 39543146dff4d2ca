/*
 * SetBtn sets whether the level button is clickable and shows the first star images: star = 2
 * shows Stars[0] and Stars[1].
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地图上的关卡按钮, 名字为 BtnN
/// </summary>
public class MapBtn : MonoBehaviour {
	public Image[] Stars;

	public void SetBtn (bool isOpen, int star) {
		GetComponent<Button>().interactable = isOpen;
		for (int i = 0; i < Stars.Length; i++) {
			Stars[i].enabled = i < star;
		}
	}
}
