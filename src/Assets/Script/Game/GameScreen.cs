/*
 * Drives one level of the main scene: a countdown with its bar, the revive prompt when time runs
 * out, the prop pop-ups with cooldown overlays, and the win and scene-change buttons. Pausing goes
 * through GameData.State. Update counts down only while it is 1, each pop-up sets it to 2 unless
 * the game is over (3), and HideScreen restores 1 under the same condition. Pop-ups open through
 * MoveScreen, which slides them in and shows the frame. Cooldowns are tick counts kept in times
 * and in PlayerPrefs keys times1 to times4; ShowCD writes them and ShowCDImage reads them every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏主场景的screen类
/// </summary>
public class GameScreen : MonoBehaviour {
	public Button m_Pause;             //暂停按钮
	public Button m_Hammer;            //锤子按钮
	public Button m_Hourglass;           //时间按钮 
    public Button m_Refresh;              //刷新按钮
    public Button m_Change;           //交换按钮
	public Image m_Mask;               //暗度
    public Image timeImage;
    private Vector3 timeVec;
    /// <summary>
    /// Full length of the level's time, copied from allTime in Start. Refills are capped at this
    /// value and the bar scales against it.
    /// </summary>
    private float oldAllTime;       //瓦片消除后剩余时间
    public GameObject m_SaveMeScreen;  //是否复活Screen
    public GameObject m_OverScreen;    //游戏结束
    public GameObject CPScreen;
    public GameObject CZScreen;
    public GameObject JSScreen;
    public GameObject XGScreen;
    public GameObject BianKuang;
    public Game game;
    public GameObject WinScreen;
    public GameObject m_ADAndIAP;  //领取金币界面及广告界面
    public Num ScoreNum;
    public Num3 WinScoreNum;        //显示分数
    public Num5 levelNum2;        //显示分数
	public bool isOver;             //是否结束
    public GameObject WinAnim;
    public MyAD myAD;

    /// <summary>
    /// Fill overlays for the ad buttons of the CZ, JS, CP and XG screens, in that order. Index i
    /// matches times[i] and key times(i+1).
    /// </summary>
    private Image[] CDImages;
    void Start()
    {
        GameData.score = 0;
        // Pads the level to two digits: level 7 shows "07" and level 12 shows "12".
        levelNum2.SetText2(GameData.Level > 9 ? GameData.Level.ToString() : "0" + GameData.Level.ToString());
        ScoreNum.SetText2("0");
        oldAllTime = allTime;
        timeVec = timeImage.transform.localPosition;
        GameData.State = 1;
        m_Mask.enabled = false;
        // B is set only once per session. It holds the current time in the universal sortable
        // pattern without the trailing Z, which GameData.GetData later parses.
        if (GameData.B == string.Empty)
        {
            System.DateTime startDate = System.DateTime.Now;
            GameData.B = startDate.ToString("u").Replace("Z", string.Empty);
        }

        // A missing Gold key means first run: the default gold and a zero best score are stored.
        // Otherwise both values are loaded.
        if (!PlayerPrefs.HasKey("Gold"))
        {
            GameData.maxScore = 0;
            PlayerPrefs.SetInt("Gold", GameData.gold);
            PlayerPrefs.SetInt("MaxScore", 0);
        }
        else
        {
            GameData.gold = PlayerPrefs.GetInt("Gold");
            GameData.maxScore = PlayerPrefs.GetInt("MaxScore");
        }
        if (PlayerPrefs.HasKey("times1"))
        {
            times[0] = PlayerPrefs.GetString("times1");
            times[1] = PlayerPrefs.GetString("times2");
            times[2] = PlayerPrefs.GetString("times3");
            times[3] = PlayerPrefs.GetString("times4");
        }
        else
        {
            // Every cooldown key gets the same fixed tick value, so times always holds parseable
            // numbers for ShowCDImage.
            PlayerPrefs.SetString("times1", "621355968000000000");
            PlayerPrefs.SetString("times2", "621355968000000000");
            PlayerPrefs.SetString("times3", "621355968000000000");
            PlayerPrefs.SetString("times4", "621355968000000000");
            times[0] = times[1] = times[2] = times[3] = "621355968000000000";
        }
        
        CDImages = new Image[4];

        // Each of these screens needs a child at BtnAD/CDImage with an Image, or Start fails here.
        CDImages[0] = CZScreen.transform.Find("BtnAD/CDImage").GetComponent<Image>();
        CDImages[1] = JSScreen.transform.Find("BtnAD/CDImage").GetComponent<Image>();
        CDImages[2] = CPScreen.transform.Find("BtnAD/CDImage").GetComponent<Image>();
        CDImages[3] = XGScreen.transform.Find("BtnAD/CDImage").GetComponent<Image>();

        MinusGold();
    }

    /// <summary>
    /// Level duration in seconds. Start copies it into oldAllTime before anything changes it.
    /// </summary>
    public float allTime = 40;
    private string[] times = new string[4];

    void Update()
    {
        // Cooldowns refresh every frame, even while paused or after the game has ended.
        ShowCDImage();
        //每帧时间减少
        if (GameData.State != 1)
        {
            return;
        }
        allTime -= Time.deltaTime;
        //设置时间
        timeVec.x = -163 * (1- allTime / oldAllTime);
        timeImage.transform.localPosition = timeVec;
        if (allTime <= 0)
		{
            // While game.isDel is true the revive prompt waits, so this check repeats every frame
            // until it turns false.
            if (GameData.State == 1 && game.isDel == false)
            {
                GameData.State = 2;
                m_Mask.enabled = true;
                MoveScreen(m_SaveMeScreen);
            }
		}
    }

    public void ShowAD()
    {
    }

    public void ReSetTime()
    {
        allTime = oldAllTime;
    }
    public void AddTime(float time = 10f)
    {
        //增加时间
        if (time == 10f)
        {
            // Only the default 10-second call spends a charge. With no charges left, the JS pop-up
            // opens and no time is added; other amounts are added without a charge.
            if (GameData.SLCount <= 0)
            {
                ShowJSScreen();
                return;
            }
            else
            {
                GameData.SLCount--;
                GameData.DJSL++;
                PlayerPrefs.SetInt("SLCount", GameData.SLCount);
                PlayerPrefs.Save();
                if (game != null)
                    game.SetNums();
            }
        }
            allTime += time;
            // Time is capped at the level duration. With a full time of 40, 35 s left plus 10
            // gives 40, not 45.
            if (allTime > oldAllTime)
            {
                allTime = oldAllTime;
            }      
    }

    public void SetHammer(bool scale = true)
    {
        Vector3 v3 = new Vector3(1, 1, 1);
        // Toggles the button size: at normal scale it grows to 1.2. A grown button, or any call
        // with scale false, returns to 1.
        if (m_Hammer.transform.localScale.x == 1 && scale)
        {
            v3 = new Vector3(1.2f, 1.2f, 1.2f);
        }
        m_Hammer.transform.localScale = v3;
    }

    public void SetChange(bool scale = true)
    {
        Vector3 v3 = new Vector3(1, 1, 1);
        if (m_Change.transform.localScale.x == 1 && scale)
        {
            v3 = new Vector3(1.2f, 1.2f, 1.2f);
        }
        m_Change.transform.localScale = v3;
    }

    /// <summary>
    /// 扣除金币
    /// </summary>
    public void MinusGold() {
		
	}
	public void SaveMeYes () {
        // With no charges, the prompt closes and the JS pop-up opens with State 2. Otherwise one
        // charge adds up to 10 seconds and play resumes at State 1.
        if (GameData.SLCount <= 0)
        {
            HideScreen(m_SaveMeScreen);
            GameData.State = 2;
            ShowJSScreen();
        }
        else
        {
            BianKuang.SetActive(false);
            GameData.SLCount--;
            GameData.DJSL++;
            PlayerPrefs.SetInt("SLCount", GameData.SLCount);
            PlayerPrefs.Save();
            allTime += 10f;
            if (allTime > oldAllTime)
            {
                allTime = oldAllTime;
            }
            GameData.State = 1;
            m_Mask.enabled = false;
            m_SaveMeScreen.SetActive(false);
            game.SetNums();
        }

		
	}
	
	/// <summary>
	/// 不要复活
	/// </summary>
	public void SaveMeNo () {
        // Interstitial ads are requested only from level 3 on.
        if (GameData.Level > 2)
        {
            Adunion4Unity.Instance.showInterstitial("2");
            Adunion4Unity.Instance.showInterstitialAd("gamegift");
        }
        ShowAD();
		m_SaveMeScreen.SetActive (false);
		MoveScreen (m_OverScreen);
        //游戏结束界面
		OverScreen overScreen = m_OverScreen.GetComponent<OverScreen>();
		overScreen.init ();                     
		GameData.State = 3;

        // Appends the final score to GameData.E and counts this game over in O; GameData.GetData
        // reports both.
        if (GameData.E == string.Empty)
            GameData.E = GameData.score.ToString();
        else
            GameData.E = GameData.E + "~" + GameData.score.ToString();
        GameData.O++;
		
	}

    /// <summary>
    /// 转小界面
    /// </summary>
    public void ShowJSScreen()
    {
        m_Mask.enabled = true;
        MoveScreen(JSScreen);
        // State 3 is kept, so a pop-up opened after game over does not turn the game back into a
        // pause.
        if (GameData.State != 3)
            GameData.State = 2;
    }

    /// <summary>
    /// 锤子小界面
    /// </summary>
    public void ShowCZScreen()
    {
        m_Mask.enabled = true;
        MoveScreen(CZScreen);
        if (GameData.State != 3)
            GameData.State = 2;
    }

    /// <summary>
    /// 刷新小界面
    /// </summary>
    public void ShowCPScreen()
    {
        m_Mask.enabled = true;
        MoveScreen(CPScreen);
        if (GameData.State != 3)
            GameData.State = 2;
    }

    /// <summary>
    /// 强制交换小界面
    /// </summary>
    public void ShowXGScreen()
    {
        m_Mask.enabled = true;
        MoveScreen(XGScreen);
        if (GameData.State != 3)
            GameData.State = 2;
    }

    /// <summary>
    /// Every pop-up closes through this method. It undoes the mask and frame that MoveScreen
    /// showed, and resumes play unless the game is over.
    /// </summary>
    public void HideScreen(GameObject screen)
    {
        BianKuang.SetActive(false);
        m_Mask.enabled = false;
        if(GameData.State != 3)
        GameData.State = 1;
        screen.SetActive(false);
    }

    /// <summary>
    /// 显示胜利界面
    /// </summary>
    public void ShowWinScreen()
    {
        Debug.Log(GameData.score);
        if (GameData.Level > 2)
        {
            Adunion4Unity.Instance.showInterstitial("2");
            Adunion4Unity.Instance.showInterstitialAd("gamegift");
        }
        //显示成绩
        WinScoreNum.SetText(GameData.score.ToString());
        //更新最高分数
        GameMap.SetMapData(GameData.Level - 1, GameData.Star);
        //到达最新一关
        if (GameData.Level > GameData.MaxLevel)
        {
            GameMap.SetMapData(GameData.Level, 0);
        }
        // The win animation object is destroyed two seconds later.
        Destroy(WinAnim, 2);
        m_Mask.enabled = true;
        MoveScreen(WinScreen);
    }

    public void NextLevel()
    {
        Application.LoadLevel("Game");
    }
    /// <summary>
    /// Lowers Level by one before reloading Game, whereas NextLevel reloads with Level unchanged.
    /// </summary>
    public void RePlayGame()
    {
        GameData.Level--;
        Application.LoadLevel("Game");
        
    }

    public void BackMap()
    {
        Application.LoadLevel("Map");
    }

    public float GetAllTime()
    {
        return oldAllTime;
    }

    /// <summary>
    /// 移动窗口
    /// </summary>
    void MoveScreen(GameObject screen)
    {
        //显示界面
        screen.SetActive(true);
        //移动界面
        screen.transform.position = new Vector3(-10, 0, 0);
        // Each pop-up starts at x = -10 and eases to the origin over 0.3 s.
        iTween.moveTo(screen, 0.3f, 0, new Vector3(0, 0, 0), iTween.EasingType.easeOutBack);
        BianKuang.SetActive(true);
        BianKuang bk = BianKuang.GetComponent<BianKuang>();
        bk.Init();
    }

    public void ShowCD(int id)
    {
        Debug.Log(System.DateTime.Now.Ticks.ToString());
        // id is 1-based: ids 1 to 4 map to CDImages[0] to [3] and to keys times1 to times4.
        Image Img = CDImages[id - 1];
        PlayerPrefs.SetString("times" + id, System.DateTime.Now.Ticks.ToString());
        times[id - 1] = System.DateTime.Now.Ticks.ToString();
        Img.fillAmount = 1;
    }

    private void ShowCDImage()
    {
        for (int i = 0; i < 4; i++)
        {
            // Ticks are 100 ns, so dividing by 10000, 1000 and 60 gives minutes. After 5 minutes
            // the button unlocks; before that the overlay shrinks, so 2 minutes leaves fillAmount
            // 0.6.
            float timeD = (System.DateTime.Now.Ticks - long.Parse(times[i])) / 10000f / 1000f / 60f;
            if (timeD > 5)
            {
                CDImages[i].fillAmount = 0;
                // The overlay's parent is the BtnAD button, and its interactable state follows the
                // cooldown.
                CDImages[i].transform.parent.GetComponent<Button>().interactable = true;
            }
            else
            {
                CDImages[i].fillAmount = 1 - timeD / 5;
                CDImages[i].transform.parent.GetComponent<Button>().interactable = false;
            }
        }
    }
}
