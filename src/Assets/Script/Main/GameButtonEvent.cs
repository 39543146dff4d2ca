/*
 * Handles the pause-menu buttons in the game scene. Pausing stops time with Time.timeScale 0 and
 * sets GameData.State to 2; resume, restart and home set timeScale back to 1 before continuing or
 * loading. The sound toggle keeps the mute icon, BeginScene.IsPlay and the BgSound player in step.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 游戏内全部按钮事件继承类
/// </summary>
public class GameButtonEvent : ButtonEvent {
	public Image m_Mask;           //遮盖图片
	public GameObject m_PauseScreen; //暂停界面
    public Image m_NoSound;         //禁用图片
    private DelAudio audio;
    void Awake ()
    {
        
    }

	/// <summary>
	/// 重新开始游戏
	/// </summary>
	public void ResetGame () {
		Debug.Log("重新开始游戏");
		m_PauseScreen.SetActive (false);
		m_Mask.enabled = false;
		// timeScale is global and survives scene loads, so it must be reset here or the reloaded
		// scene starts frozen.
		Time.timeScale = 1;
		Application.LoadLevel ("Game");
	}
	
	/// <summary>
	/// 恢复游戏
	/// </summary>
	public void ResumeGame () {
        m_PauseScreen.SetActive(false);
        m_Mask.enabled = false;
        Time.timeScale = 1;
        GameData.State = 1;
	}

	/// <summary>
	/// 暂停游戏
	/// </summary>
	public void PauseGame () {

        // Interstitials are requested on about half of all pauses.
        if (UnityEngine.Random.value < 0.5f)
        {
            Adunion4Unity.Instance.showInterstitial("3");
            Adunion4Unity.Instance.showInterstitialAd("gamepause");
        }
		m_PauseScreen.SetActive (true);       //暂停界面显示
        if (BeginScene.IsPlay == true)
        {
            m_NoSound.enabled = false;
        }
        else
        {
            m_NoSound.enabled = true;
        }
        m_Mask.enabled = true;         //黑幕显示
		Time.timeScale = 0;
        GameData.State = 2;
	}

	/// <summary>
	/// 回主菜单
	/// </summary>
	public void BackHome () {
        Time.timeScale = 1;
        GameData.State = 1;
        Application.LoadLevel("Map");
	}
    /// <summary>
    /// 设置声音是否播放
    /// </summary>
    public void SetSoundPlay()
    {
        m_NoSound.enabled = !m_NoSound.enabled;
        // Looked up on every toggle, so an object named BgSound with a DelAudio component must
        // exist in the scene.
        audio = GameObject.Find("BgSound").GetComponent<DelAudio>();
        if (m_NoSound.enabled == false)
        {           
            audio.PlaySound();
            BeginScene.IsPlay = true;
        }
        else
        {
            BeginScene.IsPlay = false;
            audio.StopSound();
        }
    }
}
