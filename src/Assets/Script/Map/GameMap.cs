/*
 * Runs the level map: it loads saved progress, scrolls the layered background by drag with a short
 * glide after release, unlocks level buttons and handles the daily login reward. Progress is one
 * PlayerPrefs string, MapData, holding star values that are each followed by '-'. GetMapData
 * parses it into the static MapLevel list and sets GameData.MaxLevel to the list length;
 * SetMapData edits the list and writes it back. The scroll position is a 0..1 fraction in
 * location, which SetPosition turns into each layer's offset. Level buttons are found by names of
 * the form Btn plus a number.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameMap : MonoBehaviour
{
    public GameObject[] Layers; 
    public float[] Offsets; 
    private int count;
    private const float MaxTweenTime = 0.5f; 
    private float location;
    private bool dragged;
    private float lastTouch;         
    private float dragOffset;
    private float touchToPos;
    private bool tweened;
    private float tweenTime;
    /// <summary>
    /// Static so SetMapData can be called from the game scene; each call reloads it from
    /// PlayerPrefs first.
    /// </summary>
    private static ArrayList MapLevel = new ArrayList();
    public Image[] m_LQS;
    public GameObject Login;
    public Image SelectBtn;
    public Image Yun;
    public MyAD myAD;
    public GameObject LQBtn;
    public GameObject THLB;
    bool isLQ;
    bool isNew;

    /// <summary>
    /// 初始化Map关卡
    /// </summary>
    void Start()
    {
        Adunion4Unity.Instance.showBannerAd(7);
        // A new day, or DayCount above 0, resets DayCount, saves today's date string and makes the
        // reward claimable through isNew.
        if (((System.DateTime.Now - System.DateTime.Parse(GameData.DayString)).Days > 0 || GameData.DayCount > 0))
        {
            GameData.DayCount = -1;
            PlayerPrefs.SetString("DayString", System.DateTime.Now.ToString("d"));
            GameData.DayString = System.DateTime.Now.ToString("d");

            isNew = true;
        }
        MapLevel = new ArrayList();
        GetMapData();
        count = Layers.Length;

        for (int i = 0; i < count; i++)
        {
            // Layer 1 is skipped here; SetPosition always gives it its own x and offset.
            if (i != 1)
            {
                Layers[i].transform.localPosition = new Vector3(0, 0, 0);
            }       
        }
        // MapLevel.Count is the highest unlocked level, so the selector and the cloud are placed
        // at button Btn<Count>. The cloud's height is capped at y 61.5.
        SelectBtn.transform.position = GameObject.Find("Btn" + MapLevel.Count).transform.position + new Vector3(0, -0.2f, 0);
        Yun.transform.localPosition = Vector3.zero;
        float y = 5f+ GameObject.Find("Btn" + MapLevel.Count).transform.position.y;
        if (y > 61.5f)
        {
            y = 61.5f;
        }
        Yun.transform.position = new Vector3(0, y, 0);

        if (Offsets[0] > 5680)
        {
            Offsets[0] = 5680;
        }

        dragged = false;
        tweened = false;
        // Converts one pixel of mouse travel into a change of location. It goes from screen pixels
        // to world size through the orthographic camera, then to a fraction of Offsets[0], using
        // the same ×100 factor as the start position.
        touchToPos = 1.0f / Screen.width * Camera.allCameras[0].orthographicSize * 2.0f * Camera.allCameras[0].aspect / Mathf.Abs(Offsets[0]);
        touchToPos *= 100;

       
        // Starts the scroll at the current level button's height as a fraction of Offsets[0];
        // SetPosition clamps the value to 0..1.
        SetPosition(GameObject.Find("Btn" + MapLevel.Count).transform.position.y * 100 / Offsets[0]);
        SetBtn();
    }
	
    void Update() {
		// Check for mouse down and mouse up events using Input.
		if (Input.GetMouseButtonDown(0)) {
			dragged = true;
			tweened = false;      //停止缓动
			lastTouch = Input.mousePosition.y;
		}
		if (Input.GetMouseButtonUp(0)) {
			dragged = false;
			tweened = true;
			tweenTime = 0.0f;
		}
		
		// Start Position Tween
		if (dragged) {
			//保存
			float touch = Input.mousePosition.y;
			
			// Use the Touch delta to adjust the position based on screen resolution
			dragOffset = lastTouch - touch;
			// Moving the mouse up gives a negative offset. The last frame's offset is kept for the
			// glide after release.
			lastTouch = touch;
			
			// Use the percentage to position the background
			dragOffset *= touchToPos;
			
			// Track the actual position
			location += dragOffset;
			
			// Update the Position.
			SetPosition(location);
		}
		else if (tweened) {
			// Update the timer
			tweenTime += Time.deltaTime;
			
			// Is the Tween finished?
			if (tweenTime > MaxTweenTime) {
				tweened = false;
			}
			else {
				// Decrease the Touch Offset and progress the position
				float tweenOffset = dragOffset * (1.0f - (tweenTime / MaxTweenTime));
				location += tweenOffset;
				SetPosition(location);
			}
		}
    }
    private void SetPosition(float position)
    {
        // Clamp the value between 0 and 1
         location = Mathf.Clamp01(position);

        // Loop for each Layer
        for (int i = 0; i < count; i++)
        {
            if (i != 1)
            {
                // Set the new position using Transform.position and the offset * progress
                Layers[i].transform.localPosition = new Vector3(0, (Offsets[i] * location) * -1, 0);
            }
            else
            {
                // Set the new position using Transform.position and the offset * progress
                Layers[i].transform.localPosition = new Vector3(300, (Offsets[i] * location) * 1 + 180, 0);
            }
        }
    }

    void SetBtn()
    {
        MapBtn[] childs = FindObjectsOfType<MapBtn>();
        foreach (MapBtn child in childs)
        {
            string name = child.name;
            // Button names must be Btn followed by the level number, so Btn12 gives 12.
            int NowLevel = int.Parse(name.Substring(3));
            // Levels below Count show their saved stars, level Count shows as unlocked with 0, and
            // higher levels are left unchanged.
            if(NowLevel < MapLevel.Count)
            {
                child.SetBtn(true,(int)MapLevel[NowLevel - 1]);
            }
            else if(NowLevel == MapLevel.Count)
            {
                child.SetBtn(true, 0);
            }
        }
    }

    /// <summary>
    /// 加载游戏主场景
    /// </summary>
    /// <param name="btn"></param>
    public void LoadGame(GameObject btn)
    {
        string name = btn.name;
        int level = int.Parse(name.Substring(3));
        GameData.Level = level;
        Application.LoadLevel("Game");
    }
    /// <summary>
    /// 得到地图数据
    /// </summary>
    static void GetMapData()
    {
        MapLevel.Clear();
        // Without saved data, the default "0-" gives one entry, so level 1 is unlocked.
        string data = "0-";
        if (PlayerPrefs.HasKey("MapData"))
        {
            data = PlayerPrefs.GetString("MapData"); 
        }
        char[] sp = new char[1] { '-' };
        string[] datas = data.Split(sp);
        // The empty piece after the trailing '-' is skipped. For example, "3-2-0-" yields 3, 2, 0
        // and MaxLevel 3.
        for (int i = 0; i < datas.Length-1; i++)
        {
            MapLevel.Add(int.Parse(datas[i]));
        }
        GameData.MaxLevel = MapLevel.Count;
        
       
        PlayerPrefs.Save();
    }
    /// <summary>
    /// 设置地图最佳分数
    /// </summary>
    /// <param name="level">当前关卡</param>
    /// <param name="score">最佳成绩数</param>
    public static void SetMapData(int level,int score)
    {
        GetMapData();
        // Only the entry right after the list can be added; larger levels are ignored, and
        // existing entries are only raised. With list 3,2, SetMapData(2,1) keeps 2 and
        // SetMapData(3,0) appends 0.
        if (level > MapLevel.Count)
        {
            if (level - 1 == MapLevel.Count)
            {
                MapLevel.Add(score);
            }
            else
            {
                return;
            }
        }
        else
        {
            if (score > (int)MapLevel[level - 1])
            {
                MapLevel[level - 1] = score;
            }
        }
        // Rebuilds the string with a '-' after each value, in the form GetMapData parses.
        string data = string.Empty;
        foreach (var item in MapLevel)
        {
            string s = item.ToString();
            data += s;
            data += "-";
        }
        PlayerPrefs.SetString("MapData", data);
        PlayerPrefs.Save();
        GetMapData();
    }


    public void BackHome()
    {
        Application.LoadLevel("BeginScene");
    }

    public void ShowLoginPage()
    {
        // The claim button is hidden unless Start marked a new day.
        if (isNew == false)
        {
            LQBtn.SetActive(false);
        }
        Login.SetActive(true);
        Debug.Log(GameData.LoginDay + "ShowLoginPage");
        for (int i = 0; i < m_LQS.Length; i++)
        {
            m_LQS[i].enabled = false;
        }
        // Marks the days already claimed: LoginDay 3 shows marks for days 1 and 2.
        for (int i = 0; i < GameData.LoginDay-1; i++)
        {
            m_LQS[i].enabled = true;
        }
       
    }

    public void ShowLQ()
    {
        // isLQ blocks repeated taps until HideLogin runs half a second later.
        if (isLQ)
        {
            return;
        }
        isLQ = true;
        m_LQS[GameData.LoginDay - 1].enabled = true;
        isNew = false;
        switch (GameData.LoginDay)
        {
            // Each day of a seven-day cycle adds a fixed number of one prop type and reports the
            // bonus to Umeng.
            case 1:
                GameData.CZCount += 2;
                Umeng.GA.Bonus("锤子道具", 2, 0, Umeng.GA.BonusSource.玩家赠送);
                break;
            case 2:
                GameData.SXCount += 2;
                Umeng.GA.Bonus("刷新道具", 2, 0, Umeng.GA.BonusSource.玩家赠送);
                break;
            case 3:
                GameData.CZCount += 3;
                Umeng.GA.Bonus("锤子道具", 3, 0, Umeng.GA.BonusSource.玩家赠送);
                break;
            case 4:
                GameData.SLCount += 2;
                Umeng.GA.Bonus("加时道具", 2, 0, Umeng.GA.BonusSource.玩家赠送);
                break;
            case 5:
                GameData.SXCount += 1;
                Umeng.GA.Bonus("刷新道具", 1, 0, Umeng.GA.BonusSource.玩家赠送);
                break;
            case 7:
                GameData.SXCount += 2;
                Umeng.GA.Bonus("刷新道具", 2, 0, Umeng.GA.BonusSource.玩家赠送);
                // Day 7 sets LoginDay to 0, so the increment below restarts the cycle at 1.
                GameData.LoginDay = 0;
                break;
            case 6:
                GameData.YHCount += 2;
                Umeng.GA.Bonus("吸管道具", 2, 0, Umeng.GA.BonusSource.玩家赠送);
                break;
        }
        GameData.LoginDay++;
        // LoginDay and all four prop counts are saved together after each claim.
        PlayerPrefs.SetInt("LoginDay", GameData.LoginDay);
        PlayerPrefs.SetInt("CZCount", GameData.CZCount);
        PlayerPrefs.SetInt("SLCount", GameData.SLCount);
        PlayerPrefs.SetInt("SXCount", GameData.SXCount);
        PlayerPrefs.SetInt("YHCount", GameData.YHCount);
        PlayerPrefs.Save();
        Invoke("HideLogin",0.5f);
    }

    void HideLogin()
    {
        // LoginDay 2 means day 1 was just claimed. In every other case the THLB panel opens as the
        // login panel closes.
        if (GameData.LoginDay != 2)
        {
            THLB.SetActive(true);
        }
        Login.SetActive(false);
        isLQ = false;
    }

    public void HideScreen(GameObject go)
    {
        go.SetActive(false);
    }

    public void ShowScreen(GameObject go)
    {
        go.SetActive(true);
    }

}
