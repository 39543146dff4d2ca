/*
 * Runs a scripted match-three tutorial on an 8 by 8 grid of Animal pieces, loading five fixed
 * layouts one after another. Update turns a press and a drag into a cell and a direction.
 * MoveAnimal swaps the two pieces with tweens. AutoGetClear then queues every horizontal or
 * vertical run of three or more, widens the set through special pieces, removes the pieces with
 * DelAnimal and schedules itself again until a pass removes nothing. These methods share the
 * animals grid, the isMove input lock and the step counter levelCount: levelCount grows once per
 * clearing pass, decides which swaps MoveAnimal accepts, and picks the next layout through
 * OnCreateGame when a cascade ends. After the last layout an hourglass button appears, and AddTime
 * hides it and loads the Map scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Learn : MonoBehaviour {

    /// <summary>
    /// Object holding the GameScreen component that Start reads; the clock and the hammer and
    /// change indicators are driven through it.
    /// </summary>
    public GameObject m_GameScreen;
    private GameScreen gameScreen;//游戏最上面的状态栏

    /// <summary>
    /// Indexed [x, y], with x counting columns left to right and y counting rows bottom to top,
    /// because a cell's world position is x * animalWidth + mw and y * animalWidth + mh.
    /// </summary>
    private Animal[,] animals;//管理所有的宝石

    private GameObject animalPrefab; //动物的原型

    private int maxW = 8;//可容纳Animal的个数
    private int maxH = 8;

    /// <summary>
    /// World position of cell (0, 0). With animalWidth 0.8, column 3 sits at 3 * 0.8 - 2.77 =
    /// -0.37.
    /// </summary>
    private float mw = -2.77f;
    private float mh = -2.81f;

    /// <summary>
    /// (-1, -1) marks no cell, and Update puts both back to it after each drag it handles.
    /// </summary>
    private Vector2 downClick = new Vector2(-1, -1);
    private Vector2 upClick = new Vector2(-1, -1);

    private Animal animal1;
    private Animal animal2;

    /// <summary>
    /// Set by a press in Update and cleared when the drag produces a swap or the button is
    /// released.
    /// </summary>
    private bool isClick = false;

    /// <summary>
    /// Input lock. It starts true so no click is read before OnCreateGame clears it, and it is set
    /// again while swap tweens and clearing passes run.
    /// </summary>
    private bool isMove = true;

    /// <summary>
    /// Result of the latest AutoGetClear pass; AutoGetClearEnd reads it to decide whether to revert
    /// a swap.
    /// </summary>
    private bool isHasDel = false;
    private float moveTime = 0.5f;//移动的时间
    private float delTime = 0.3f;//动画持续的时间
    /// <summary>
    /// A clearing pass schedules the next one moveTime + boomTime + delTime = 0.5 + 0.3 + 0.3 = 1.1
    /// s later.
    /// </summary>
    private float boomTime = 0.3f;//消除动画的时间
    private float animalWidth = 0.8f;//宝石的宽度
    /// <summary>
    /// The pair from the last swap, kept so AutoGetClearEnd can swap them back and AutoGetClear can
    /// apply its id 5 rule to them.
    /// </summary>
    private Animal moveAn1;
    private Animal moveAn2;

    /// <summary>
    /// Size of the id-count arrays in the hint checks, which store id n at index n - 1, so only ids
    /// 1 to 6 fit there.
    /// </summary>
    private const int maxColor = 6;


    private int score = 0;

    public Num ScoreNum;

    /// <summary>
    /// Hammer mode: when it is set, the next click on cell (4, 3) queues that one piece alone
    /// through CZDelAnimal.
    /// </summary>
    private bool czDel = false;
    private Animal CZDelAnimal;

    /// <summary>
    /// Change mode, turned on by IsChangeAnimal in the third layout.
    /// </summary>
    private bool IsChange = false;
    /// <summary>
    /// Selects which level table OnCreateGame reads; the value 6 marks the end of the layouts.
    /// </summary>
    private int level = 1;



    //阻碍相关的
    private int MaxHinderCount = 0;
    /// <summary>
    /// HinderCount rises when AddHinder or AddHinder1 places a hinder and falls when DelAnimal
    /// clears a state 3 or state 7 piece.
    /// </summary>
    private int HinderCount = 0;//阻碍的数量 每次消除有一定概率掉落阻碍物
    private int IceCount = 0;
    private int IceXY = 0;
    private int IceIndex = 0;//冰冻的位置
    private int DGCount = 0;
    private int SDCount = 0;
    private int LLCount = 0;
    private bool IsHinder;

    private Animal delAnimal;


    /// <summary>
    /// Layout tables are read as level1[x, y], so each inner row is one column x listed from y = 0
    /// upward, and each value is appended to the prefab path Animal/Animal. OnCreateGame reads x
    /// and y only from 0 to 7, so it uses the first eight of the nine inner rows.
    /// </summary>
    private int[,] level1 = {
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,1,8,8,8,8},
        {8,8,8,1,8,8,8,8},
        {8,8,8,2,1,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
    };

    private int[,] level2 = {
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,3,8,8,8,8},
        {8,8,8,8,3,8,8,8},
        {8,8,8,3,8,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
    };

    private int[,] level3 = {
        {8,8,8,8,8,8,8,8},
        {8,5,8,8,8,8,5,8},
        {8,8,8,8,8,8,8,8},
        {5,8,8,3,8,8,8,5},
        {8,5,8,5,3,8,8,8},
        {8,5,8,4,8,8,8,8},
        {8,8,8,3,8,8,5,8},
        {8,5,8,8,8,5,8,8},
        {5,8,8,5,8,8,8,8},
    };

    private int[,] level4 = {
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,2,8,8,8,8},
        {8,8,8,4,8,8,8,8},
        {8,8,8,3,4,8,8,8},
        {8,8,8,6,8,8,8,8},
        {8,8,8,4,8,8,8,8},
        {8,8,8,8,8,8,8,8},
        {8,8,8,8,8,8,8,8},
    };

    private int[,] level5 = {
        {8,8,8,5,8,8,8,8},
        {8,8,8,1,6,8,8,8},
        {8,8,8,2,1,8,8,8},
        {8,8,8,1,4,8,8,8},
        {8,8,8,1,8,8,8,8},
        {8,8,8,6,8,8,8,8},
        {8,8,8,1,8,8,8,8},
        {8,8,8,1,8,8,8,8},
        {8,8,8,2,8,8,8,8},
    };

	// Use this for initialization
	void Start () {
        // The Hand, GameScreen and AudioSource references must be fetched before OnCreateGame,
        // which uses hand for the opening demonstration.
        Umeng.GA.StartLevel("教学关");
        m_Hourglass.gameObject.SetActive(false);
        hand = m_HandObejct.GetComponent<Hand>();

        gameScreen = m_GameScreen.GetComponent<GameScreen>();
        delSound = GetComponent<AudioSource>();
        OnCreateGame();
    }

    void Update() {

        // This check comes before the state and lock guards, so it runs every frame, even while
        // pieces move or the game is not in state 1.
        if (gameScreen.allTime < 10)
        {
            gameScreen.AddTime(10.1f);
        }

        // Input is read only while GameData.State is 1.
        if (GameData.State != 1)
        {
            return;
        }

        if (isMove) //用动画移动时，不响应点击
        {
            return;
        }

        if (Input.GetMouseButtonDown(0) && !isClick)
        {
            isClick = true;
            downClick = GetClickPoint();
            // Hammer mode accepts only cell (4, 3). A press anywhere else returns with isClick
            // still true, so later frames treat that press as the start of a drag.
            if (czDel && !(downClick.x < 0 || downClick.y < 0 || downClick.x >= maxW || downClick.y >= maxH))
            {
                int ax = (int)downClick.x; 
                int ay = (int)downClick.y;
                if (ax != 4 || ay != 3)
                 {
                    return;
                 }
                Animal an = animals[ax, ay];
                CZDelAnimal = an;
                // Only a piece with id 8 gets SetSD before it is queued.
                if (an.id == 8)
                    an.SetSD();
                AutoGetClear();
                isClick = false;
                czDel = false;
                gameScreen.SetHammer(false);
                // AutoGetClear has just scheduled its next pass, so input stays locked until a
                // pass finds nothing and clears isMove. contCount is reset after the call because
                // AutoGetClear raised it, which makes that follow-up pass score at 1x.
                isMove = true;
                contCount = 1;
            }
            if (IsChange && !(downClick.x < 0 || downClick.y < 0 || downClick.x >= maxW || downClick.y >= maxH))
            {
                int ax = (int)downClick.x;
                int ay = (int)downClick.y;
                // Change mode accepts only a piece with id 5. SetState(2) marks it, and when it is
                // sent alone through the czDel route it reaches case 5 of AutoGetClear, which
                // queues every id 5 piece.
                if (GetAnimal(ax, ay).id == 5)
                {
                    GetAnimal(ax, ay).SetState(2);
                }
                else
                {
                    return;
                }
                
                IsChange = false;
                gameScreen.SetChange(true);
                CZDelAnimal = GetAnimal(ax, ay);
                czDel = true;
                AutoGetClear();
                czDel = false;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isClick = false;
        }
        // While the button is held, the pointer's current cell is compared with the pressed cell;
        // nothing happens until the pointer leaves the pressed cell, and leaving the board does
        // nothing.
        if (isClick)
        {
            upClick = GetClickPoint();
            //是否点击在区域内
            if ((upClick.x < 0) || (upClick.y < 0) || (upClick.x >= maxW) || (upClick.y >= maxH)
                || (downClick.x < 0) || (downClick.y < 0) || (downClick.x >= maxW) || (downClick.y >= maxH))
            {
                return;
            }else if(downClick == upClick)
            {
                return;
            }
            // A player swap starts a fresh combo, so the first clearing pass scores at 1x.
            contCount = 1;
            // The swap goes to the pressed cell's direct neighbour toward the pointer, not to the
            // pointer's cell. Because y grows upward, a lower upClick.y means the cell below: a
            // press on (3, 4) with the pointer now on (3, 2) swaps with (3, 3).
            if (downClick.x == upClick.x) //Y方向移动
            {
                if (downClick.y > upClick.y)
                {
                    int aax = (int)downClick.x;
                    int aay = (int)downClick.y;
                    
                    int aby = (int)downClick.y - 1;
                    animal1 = animals[aax, aay];
                    animal2 = animals[aax, aby];
                    MoveAnimal(animal1, animal2);
                    Debug.Log("下");
                }else{
                    int aax = (int)downClick.x;
                    int aay = (int)downClick.y;
                    

                    int aby = (int)downClick.y + 1;
                    animal1 = animals[aax, aay];
                    animal2 = animals[aax, aby];
                    MoveAnimal(animal1, animal2);
                    Debug.Log("上");
                }
            }
            else if (downClick.y == upClick.y)//X方向移动
            {
                // The same rule for rows: a pointer to the left swaps with x - 1, otherwise with x
                // + 1.
                if (downClick.x > upClick.x)
                {
                    int aax = (int)downClick.x;
                    int aay = (int)downClick.y;
                    
                    int abx = (int)downClick.x - 1;
                    animal1 = animals[aax, aay];
                    animal2 = animals[abx, aay];
                    MoveAnimal(animal1, animal2);
                    Debug.Log("左");
                }
                else
                {
                    int aax = (int)downClick.x;
                    int aay = (int)downClick.y;
                    

                    int abx = (int)downClick.x + 1;
                    animal1 = animals[aax, aay];
                    animal2 = animals[abx, aay];
                    MoveAnimal(animal1, animal2);
                    Debug.Log("右");
                }
            }
            // A drag that changes both x and y falls through both branches and still ends the
            // gesture here without a swap.
            isClick = false;
            downClick = new Vector2(-1, -1);
            upClick = new Vector2(-1, -1);

        }
    }

    //创建游戏
    void OnCreateGame()
    {
        // On a second call, every piece of the previous layout is destroyed before the grid is
        // refilled.
        if (animals == null)
        {
            animals = new Animal[maxW, maxH];
        }else{
            for (int i = 0; i <= animals.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= animals.GetUpperBound(1); j++)
                {
                    Animal an = animals[i, j];
                    Destroy(an.gameObject);
                }
            }
        }
        
        //随机生成动物存放到数组中
        Vector3 vec = new Vector3(0f, 0f, 10f);
        // i runs over all 64 cells row by row; for example, i = 11 gives x = 3, y = 1.
        for (int i = 0; i < maxW * maxH; i++)
        {
            int x = i % maxW;
            int y = i / maxW;
            // Stays 8 when level is outside 1 to 5.
            int index = 8;

            switch (level)
            {
                case 1:
                    index = level1[x, y];
                    break;
                case 2:
                    index = level2[x, y];
                    break;
                case 3:
                    index = level3[x, y];
                    break;
                case 4:
                    index = level4[x, y];
                    break;
                case 5:
                    index = level5[x, y];
                    break;
            }

            animalPrefab = (GameObject)Resources.Load("Animal/Animal" + index);

            vec.x = x * animalWidth + mw;
            vec.y = y * animalWidth + mh;

            // The piece is created at y 5 and then moved onto its cell at z 10.
            Vector3 pms = new Vector3(vec.x, 5, 11);
            GameObject gameobj = (GameObject)Instantiate(animalPrefab, pms, Quaternion.identity);
            Animal an = gameobj.GetComponent("Animal") as Animal;
            an.isLearn = true;
            an.transform.parent = transform;
            an.ax = x;
            an.ay = y;
            gameobj.transform.position = vec;
            // The name is the digit x followed by the digit y, so column 4 row 3 gives 43.
            // MoveAnimal and ArrayListSort pick pieces by these names, and with single-digit
            // coordinates each name is unique.
            gameobj.name = string.Empty + x + y;
            animals[x, y] = an;
        }

        // Sets the target icon and the number shown beside it for each layout; from the second
        // layout on, the previous icon is destroyed first.
        switch (level)
        {
            case 1:
                CreateAnimalIcon(-2.2f, 4, 1);
                num.SetText2("3");
                break;
            case 2:
                Destroy(mbAnimal);
                CreateAnimalIcon(-2.2f, 4, 3);
                num.SetText2("3");
                break;
            case 3:
                Destroy(mbAnimal);
                CreateAnimalIcon(-2.2f, 4, 5);
                num.SetText2("12");
                break;
            case 4:
                Destroy(mbAnimal);
                CreateAnimalIcon(-2.2f, 4, 4);
                num.SetText2("3");
                break;
            case 5:
                Destroy(mbAnimal);
                CreateAnimalIcon(-2.2f, 4, 1);
                num.SetText2("6");
                break;
        }
        // Unlocks input. The mask enabled below is hidden again by SetMask after about two
        // seconds, while the hand plays its demonstration.
        isMove = false;
        if (level == 1) {
            m_Mask.enabled = true;
            Vector3 v1 = new Vector3(1.1f, -0.05f, 10);
            Vector3 v2 = new Vector3(1.1f, -0.88f, 10);
            hand.HandClickMove(v1, v2);
            Invoke("SetMask",2);
        }
        else if (level == 2) {
            m_Mask.enabled = true;
            // The second layout turns on hammer mode through CZAnimal at 1.8 s, and the third
            // turns on change mode through IsChangeAnimal at 1.8 s.
            Vector3 v1 = new Vector3(-1.66f, -4.56f, 10);
            Vector3 v2 = new Vector3(0.35f, -0.88f, 10);
            hand.HandMove(v1, v2);
            Invoke("SetMask", 2);
            Invoke("CZAnimal", 1.8f);
        } else if (level == 3) {
            m_Mask.enabled = true;
            Vector3 v1 = new Vector3(1.66f, -4.56f, 10);
            Vector3 v2 = new Vector3(0.35f, -0.88f, 10);
            hand.HandMove(v1, v2);
            Invoke("SetMask", 2);
            Invoke("IsChangeAnimal", 1.8f);
        } else if (level == 4)
        {
            m_Mask.enabled = true;
            Vector3 v1 = new Vector3(0.5f, -4.56f, 10);
            Vector3 v2 = new Vector3(0.5f, -4.56f, 10);
            hand.HandMove(v1, v2);
            Invoke("SetMask", 1.8f);
        }
        else if (level == 5)
        {
            m_Mask.enabled = true;
            Vector3 v1 = new Vector3(-1.25f, -0.03f, 10);
            Vector3 v2 = new Vector3(-1.25f, -0.88f, 10);
            hand.HandClickMove(v1, v2);
            Invoke("SetMask", 2);
        }
    }

    //点击的点对应的动物
    Vector2 GetClickPoint()
    {
        // Reverses the cell placement, and adding 0.5 before Floor rounds to the nearest cell. For
        // example, world x -0.1 gives (-0.1 + 2.77) / 0.8 + 0.5 = 3.84, which is cell 3. Points
        // off the board give values below 0 or above 7, and Update rejects those.
        Vector3 point = Input.mousePosition;
        point = Camera.allCameras[0].ScreenToWorldPoint(point);
        int num_x = (int)Mathf.Floor((point.x - mw) / animalWidth + 0.5f);
        int num_y = (int)Mathf.Floor((point.y - mh) / animalWidth + 0.5f);
        return new Vector2(num_x, num_y);
    }



    /// <summary>
    /// Tutorial step counter. It is raised once per clearing pass in AutoGetClear, by specific
    /// swaps in MoveAnimal and by ResetAnimals, and it is read at the end of a cascade to pick the
    /// next layout.
    /// </summary>
    int levelCount = 0;
    //移动动物
    void MoveAnimal(Animal an1, Animal an2)
    {
        // A piece whose isMove is false cannot be swapped.
        if(!an1.isMove || !an2.isMove)
        {
            return;
        }
        Debug.Log(levelCount);
        Debug.Log(an1.name+"A"+an2.name);
        // At step 5 every swap is refused; ResetAnimals moves the count on to 6.
        if (levelCount == 5)
        {
            return;
        }
        if (an1 == null || an2 == null)
        {
            return;
        }
        // At step 7 only the pair named 23 and 24 may be swapped, and that swap advances the step
        // to 8.
        if (an1.name == "23" && an2.name == "24" || an2.name == "23" && an1.name == "24"){
            if(levelCount == 7){
                levelCount++;
            }
        }else{
            if(levelCount == 7){
                return;
            }
        }
        moveAn1 = an1;moveAn2 = an2;
        
        // At step 3 only a swap that starts from the piece named 43 is taken, and only while
        // change mode is on; it advances the step to 4.
        if (an1.name == "43" && levelCount == 3)
        {
            if (levelCount == 3 && IsChange)
            {
                levelCount++;
            }
            else
            {
                return;
            }
        }else if (levelCount == 3)
        {
            Debug.Log( an1 + "<>" + an2);
            return;
        }
        

        
        isMove = true; 
        Vector3 pos1 = an1.transform.position;
        Vector3 pos2 = an2.transform.position;
        // Only the ax and ay fields and the grid are swapped here. The objects keep their names
        // until DelAnimal or MoveAnimal2 renames them.
        int ax = an1.ax;
        int ay = an1.ay;
        an1.ax = an2.ax;
        an1.ay = an2.ay;
        an2.ax = ax;
        an2.ay = ay;
        // Writes the fields animal1 and animal2, which Update set to these same two pieces before
        // making the call.
        animals[an2.ax, an2.ay] = animal2;
        animals[an1.ax, an1.ay] = animal1;

        //iTween完成移动动画后执行AutoGetClear函数
        iTween.moveTo(an1.gameObject, moveTime, 0, pos2);
        iTween.moveTo(an2.gameObject, moveTime, 0, pos1);
        // The clearing pass runs when the tweens end at 0.5 s. AutoGetClearEnd runs 0.01 s later,
        // so it sees the isHasDel value that pass stored.
        Invoke("AutoGetClear", moveTime);
        // In change mode the swap is never reverted: the pair is dropped, so AutoGetClear skips
        // its id 5 rule, and change mode ends.
        if (IsChange)
        {
            moveAn1 = moveAn2 = null;
            IsChange = false;
            gameScreen.SetChange(true);
        }
        else
        {
            Invoke("AutoGetClearEnd", moveTime+0.01f);
        }
        
    }

    /// <summary>
    /// Reverts the last swap when the pass after it cleared nothing. isMove is set again because
    /// that pass had unlocked input, and IsMove unlocks it once the return tween ends.
    /// </summary>
    void AutoGetClearEnd()
    {
        if (!isHasDel)
        {
            isMove = true;
            Debug.Log("没有删除的重新移动回去");
            MoveAnimal2(moveAn1, moveAn2);
            Invoke("IsMove", moveTime);
        }
    }

    void IsMove()
    {
        isMove = false;

    }

    /// <summary>
    /// Swaps the two pieces back, covering tweens, coordinates, names and both grid cells. It takes
    /// the coordinates from the pieces themselves, not from the animal1 and animal2 fields.
    /// </summary>
    void MoveAnimal2(Animal an1, Animal an2)
    {
        Vector3 pos1 = an1.transform.position;
        Vector3 pos2 = an2.transform.position;

        iTween.moveTo(an1.gameObject, moveTime, 0, pos2);
        iTween.moveTo(an2.gameObject, moveTime, 0, pos1);

        int ax1 = an1.ax;
        int ax2 = an2.ax;
        int ay1 = an1.ay;
        int ay2 = an2.ay;

        an1.ax = ax2;
        an1.ay = ay2;
        an2.ax = ax1;
        an2.ay = ay1;
        
        an1.name = ax2+string.Empty + ay2;
        an2.name = ax1 + string.Empty + ay1;

        animals[ax1, ay1] = an2;
        animals[ax2, ay2] = an1;
    }

    //移动一组动物
    void MoveAnimal3(Animal an)
    {
        // Sends a piece to the world position of its current ax and ay. It passes boomTime in the
        // argument where the swap tweens pass 0.
        Vector3 pos = new Vector3(an.ax * animalWidth + mw, an.ay * animalWidth + mh, 10);
        iTween.moveTo(an.gameObject, moveTime, boomTime, pos);
    }

    //好多个连续消除的时候判断
    int contCount = 1;

    //判断是否有可消除的动物
    void AutoGetClear()
    {
        // Lets DelAnimal place at most one hinder per pass.
        IsHinder = true;
        // The local IsHasDel tracks whether this pass removes anything; the field isHasDel keeps
        // the previous result until the end of the pass.
        bool IsHasDel = false;
        this.isHasDel = false;
        ArrayList allAnimal = new ArrayList();
        ArrayList czAN = new ArrayList();
        //删除交换产生的可消除的动物
        if (czDel && CZDelAnimal != null)
        {
            czDel = false;
            IsHasDel = true;
            allAnimal.Add(CZDelAnimal);
            CZDelAnimal = null;
            
        }
        else
        {
            // If the last swap moved a marked id 5 piece, that piece is queued along with every
            // piece sharing the other piece's id. The pair is then dropped so this rule fires only
            // once.
            if(moveAn1 != null && moveAn2 != null)
            {
                if (moveAn1.id == 5 && moveAn1.state == 2)
                {
                    moveAn1.state = 1;
                    IsHasDel = true;
                    allAnimal.Add(moveAn1);
                    for (int i = 0; i < maxW; i++)
                    {
                        for (int j = 0; j < maxH; j++)
                        {
                            Animal an = GetAnimal(i, j);

                            if (an.id == moveAn2.id && allAnimal.IndexOf(an) == -1)
                            {
                                allAnimal.Add(an);
                            }
                        }
                    }
                    moveAn1 = moveAn2 = null;
                }
                else if (moveAn2.id == 5 && moveAn2.state == 2)
                {
                    IsHasDel = true;
                    allAnimal.Add(moveAn2);
                    moveAn2.state = 1;
                    for (int i = 0; i < maxW; i++)
                    {
                        for (int j = 0; j < maxH; j++)
                        {
                            Animal an = GetAnimal(i, j);

                            if (an.id == moveAn1.id && allAnimal.IndexOf(an) == -1)
                            {
                                allAnimal.Add(an);
                                if (an.state == 3 || an.state == 4)
                                {
                                    an.SetState(1);
                                }
                            }
                        }
                    }
                    moveAn1 = moveAn2 = null;
                }
            }

            // Scans every cell for runs through it. FindHClear and FindSClear include the cell
            // itself, so Count > 2 means three in a line.
            for (int i = 0; i < maxW; i++) //所有的X像素
            {
                for (int j = 0; j < maxH; j++) //所有Y像素
                {
                    ArrayList arrayH = FindHClear(i, j, true);
                    ArrayList arrayS = FindSClear(i, j, true);
                    ArrayList all = new ArrayList();
                    // When the cell lies on both a horizontal and a vertical run, members queued
                    // from earlier cells are taken out. The combined group is then queued again
                    // through all below, where the rule for the piece named 43 sees the whole
                    // group.
                    if (arrayH.Count > 2 && arrayS.Count > 2)
                    {
                        Debug.Log(arrayH.Count + "<<<" + arrayS.Count + "<<<<" + (arrayS.Count + arrayH.Count));
                        for (int a = 0; a < arrayH.Count; a++)
                        {
                            if (allAnimal.IndexOf(arrayH[a]) != -1)
                            {
                                allAnimal.Remove(arrayH[a]);
                            }
                            
                        }
                        for (int b = 0; b < arrayS.Count; b++)
                        {
                            if (allAnimal.IndexOf(arrayS[b]) != -1)
                            {
                                allAnimal.Remove(arrayS[b]);
                            }

                        }
                        
                    }
                    if (arrayH.Count > 2)
                    {
                        IsHasDel = true;
                        for (int a = 0; a < arrayH.Count; a++)
                        {

                            // czAN holds the pieces given state 2 by that rule earlier in this
                            // pass, and these are left out of later groups.
                            if (czAN.IndexOf(arrayH[a]) == -1)
                            {
                                all.Add(arrayH[a]);
                                Animal an = (Animal)arrayH[a];
                                // Run members in state 3 or 4 go through SetState(1) here, before
                                // DelAnimal looks at their state.
                                if (an.state == 3 || an.state == 4)
                                {
                                    an.SetState(1);
                                }
                            }
                        }
                    }
                    if (arrayS.Count > 2)
                    {
                        IsHasDel = true;
                        for (int a = 0; a < arrayS.Count; a++)
                        {
                            if (all.IndexOf(arrayS[a]) == -1 && czAN.IndexOf(arrayS[a]) == -1)
                            {
                                all.Add(arrayS[a]);
                                Animal an = (Animal)arrayS[a];
                                if (an.state == 3 || an.state == 4)
                                {
                                    an.SetState(1);
                                }
                            }
                        }
                    }
                    if (arrayH.Count > 2 && arrayS.Count > 2)
                    {
                        Debug.Log(all.Count);
                    }
                    for (int a = 0; a < all.Count; a++)
                    {

                        Animal an = all[a] as Animal;
                        // The piece named 43 in a group of more than three, such as a run of four
                        // or an L of 3 + 3 sharing a corner (5 pieces), is not queued. Instead it
                        // gets SetState(2) and is remembered in czAN. Every other piece is queued
                        // once.
                        if(an.name == "43" && all.Count > 3)
                        {
                            if(an.state != 2)
                            {
                                czAN.Add(an);
                                an.SetState(2);
                            }
                        }else if (allAnimal.IndexOf(all[a] as Animal) == -1)
                        {
                            allAnimal.Add(all[a] as Animal);
                        }
                    }

                }
            }
        }

        // allAnimal grows while this loop runs, so a special piece pulled in by another special is
        // expanded in the same pass. Only state 2 pieces expand, and what each one does depends on
        // its id.
        for (int a = 0; a < allAnimal.Count; a++)
        {
            Animal an = allAnimal[a] as Animal;
            if (an.state == 2)
            {
                switch (an.id)
                {
                    // Queues the whole row of the piece and places a rotated effect along that
                    // row.
                    case 1: //横向
                        GameObject teXiao1 = (GameObject)Resources.Load("Animal/TeXiao");
                        Vector3 vt1 = new Vector3(0, an.transform.position.y, 10);
                        Vector3 vt2 = new Vector3(0, 0, 270);
                        GameObject ganObject = (GameObject)Instantiate(teXiao1, vt1, Quaternion.identity);
                        ganObject.transform.Rotate(vt2);
                        for (int i = 0; i < maxH; i++)
                        {
                            Animal a1 = animals[i, an.ay];

                            if (allAnimal.IndexOf(a1) == -1)
                            {
                                allAnimal.Add(a1);
                            }
                        }
                        score += 40 * contCount;
                        break;
                    // Queues the whole column of the piece and places an effect on it.
                    case 2: //竖向
                        GameObject teXiao2 = (GameObject)Resources.Load("Animal/TeXiao");
                        Vector3 vt3 = new Vector3(an.transform.position.x, -1.2f, 10);
                        Instantiate(teXiao2, vt3, Quaternion.identity);
                        for (int i = 0; i < maxH; i++)
                        {
                            Animal a1 = animals[an.ax, i];

                            if (allAnimal.IndexOf(a1) == -1)
                            {
                                allAnimal.Add(a1);
                            }
                        }
                        score += 40 * contCount;
                        break;
                    // Adds time on the screen and queues nothing more.
                    case 3://时间
                        gameScreen.AddTime();
                        score += 40 * contCount;
                        break;
                    // Queues the four direct neighbours that lie on the board.
                    case 4: //周围
                        score += 25 * contCount;
                        if (an.ax - 1 >= 0)
                        {
                            Animal a1 = animals[an.ax - 1, an.ay];

                            if (allAnimal.IndexOf(a1) == -1)
                            {
                                allAnimal.Add(a1);
                            }
                        }
                        if (an.ax + 1 < maxW)
                        {
                            Animal a1 = animals[an.ax + 1, an.ay];

                            if (allAnimal.IndexOf(a1) == -1)
                            {
                                allAnimal.Add(a1);
                            }
                        }
                        if (an.ay - 1 >= 0)
                        {
                            Animal a1 = animals[an.ax, an.ay - 1];

                            if (allAnimal.IndexOf(a1) == -1)
                            {
                                allAnimal.Add(a1);
                            }
                        }
                        if (an.ay + 1 < maxH)
                        {
                            Animal a1 = animals[an.ax, an.ay + 1];

                            if (allAnimal.IndexOf(a1) == -1)
                            {
                                allAnimal.Add(a1);
                            }
                        }
                        break;
                    // Queues every id 5 piece. The score uses the list size at this moment, so 12
                    // queued pieces at 1x add 120.
                    case 5://同色球
                        for (int i = 0; i < maxW; i++)
                        {
                            for (int j = 0; j < maxH; j++)
                            {
                                if (GetAnimal(i, j).id == 5 && allAnimal.IndexOf(GetAnimal(i, j)) == -1)
                                {
                                    allAnimal.Add(GetAnimal(i, j));
                                }
                            }
                        }
                        score += 10 * allAnimal.Count * contCount;
                        break;
                    // Queues the 3 by 3 block around the piece, clipped to the board: at (0, 7)
                    // the bounds become x 0 to 1 and y 6 to 7, which is four cells. The piece's
                    // state is then set to 1.
                    case 6:
                        score += 45 * contCount;
                        int x1 = an.ax - 1;
                        int y1 = an.ay - 1;
                        int x2 = an.ax + 1;
                        int y2 = an.ay + 1;
                        if (x1 < 0)
                            x1 = 0;
                        if (y1 < 0)
                            y1 = 0;
                        if (x2 >= maxH)
                            x2 = maxH - 1;
                        if (y2 >= maxH)
                            y2 = maxH - 1;
                        for (int i = x1; i <= x2; i++)
                        {
                            for (int j = y1; j <= y2; j++)
                            {
                                if (allAnimal.IndexOf(GetAnimal(i, j)) == -1)
                                {
                                    allAnimal.Add(GetAnimal(i, j));
                                }
                            }
                        }
                        an.state = 1;
                        break;
                }
            }
        }
        // The pass counts as a win when any queued piece has the target id held in
        // GameData.AnimalIndex, and a win doubles the per-piece score below.
        bool isWin = false;
        for (int i = 0; i < allAnimal.Count; i++)
        {
            Animal an = allAnimal[i] as Animal;
            if (an.id == GameData.AnimalIndex)
            {
                isWin = true;
            }
        }

        // Removal happens only after expansion, so every cell looked up above was still in place.
        for (int i = 0; i < allAnimal.Count; i++)
        {
            Animal an = allAnimal[i] as Animal;
            DelAnimal(an);
        }
        // A pass that removes nothing ends the cascade: input is unlocked, the combo resets, and
        // levelCount decides what happens next.
        if (!IsHasDel)
        {
            // The result of IsHasDelAnimal is used here only for a log message.
            if (!IsHasDelAnimal())
            {
                Debug.Log("已经没有可以删除的了");
            }

            contCount = 1;
            isMove = false;
            // A cascade that ends at step 4 is handled as step 5, so it also leads to the fourth
            // layout.
            if(levelCount == 4)
            {
                levelCount = 5;
            }
            // Steps 1, 3, 5 and 7 load layouts 2 to 5, and step 10 ends the tutorial with the
            // hourglass; any other count leaves the board as it is.
            switch (levelCount)
            {
                case 1:
                    level = 2;
                    OnCreateGame();
                    break;
                case 3:
                    level = 3;
                    OnCreateGame();
                    break;
                case 5:
                    level = 4;
                    OnCreateGame();
                    break;
                case 7:
                    level = 5;
                    OnCreateGame();
                    break;
                case 10:
                    //教学结束显示倒计时 跳转到地图界面
                    level = 6;
                    num.SetText2("");
                    Destroy(mbAnimal);
                    ShowTime();
                    break;

            }
        }else{
            // A pass that removed pieces plays the sound when BeginScene.IsPlay is set, counts a
            // step, and schedules the next pass after 1.1 s, once the falling tweens are done.
            if(BeginScene.IsPlay)
                delSound.Play();
            isClick = false;
            levelCount++;
            Invoke("AutoGetClear", moveTime + boomTime + delTime);
        }
        // The per-piece score is 20 on a win and 10 otherwise, times the combo. For example, 5
        // pieces on the second pass of a cascade without the target give 5 * 10 * 2 = 100.
        if (isWin)
        {
            score += allAnimal.Count * 20 * contCount;
            
        }else{
            score += allAnimal.Count * 10 * contCount;
        }
        // The best score is kept in GameData and stored through SetMaxScore whenever this total
        // passes it.
        GameData.score = score;
        if (GameData.score > GameData.maxScore)
        {
            GameData.maxScore = GameData.score;
            GameData.SetMaxScore(GameData.maxScore);
        }

        ScoreNum.SetText2(GameData.score.ToString());
        // Stored last, so that AutoGetClearEnd, which runs 0.01 s after the first pass, reads this
        // pass's result.
        this.isHasDel = IsHasDel;
        contCount++;

    }
    void GetClear()
    {
        
    }
    void ChangeAnimal()
    {
        isMove = false;
    }
    //获得动物
    Animal GetAnimal(int ax, int ay)
    {
        return animals[ax, ay];
    }
    //获得一个动物
    Animal CreateAnimal(int ax, int ay, int value = 0)
    {
        // value is set to 2 before use, so animalColor always ends as maxColor + 2 = 8. Every new
        // piece therefore loads Animal/Animal8, the same value the level tables use for their
        // filler cells, whatever the caller passes.
        int animalColor = 1 + (int)(Random.value * maxColor);
        value = 2;
        if (animalColor > maxColor)
        {
            animalColor = maxColor;
        }
        if(value > 0)
        {
            animalColor = maxColor + value;
        }
        //获得随机的动物
        animalPrefab = (GameObject)Resources.Load("Animal/Animal" + animalColor);
        // z 11 matches the spawn depth used in OnCreateGame; the caller then tweens the piece onto
        // its cell.
        Vector3 pos = new Vector3(ax * animalWidth + mw, ay * animalWidth + mh, 11);
        GameObject gameobj = (GameObject)Instantiate(animalPrefab, pos, Quaternion.identity);
        Animal an = gameobj.GetComponent("Animal") as Animal;
        an.transform.parent = transform;
        an.ax = ax;
        an.ay = ay;
        an.name = string.Empty + an.ax + an.ay;
        return an;
    }

    //横向判断
    ArrayList FindHClear(int ax, int ay, bool isAuto = false)
    {

        Animal animal = animals[ax, ay];
        ArrayList animalList = new ArrayList();
        // A piece in state 7 or 8 starts no run and yields an empty list.
        if (animal.state == 7 || animal.state == 8)
        {
            return animalList;
        }
        animalList.Add(animal);
        int x = ax;
        int y = ay;
        // Walks left and then right, adding neighbours while they share the starting id. For
        // example, with row ids 2 2 5 5 5 1 from x = 0 and a start at x = 3, it returns x 3, 2 and
        // 4, three pieces. The neighbours it finds get isSelect set, and this method does not set
        // it on the start piece.
        while (x > 0)
        {
            x--;
            if (GetAnimal(x, y).id != animal.id)
            {
                break;
            }
            GetAnimal(x, y).isSelect = true;
            animalList.Add(GetAnimal(x, y));
        }
        x = ax;
        while (x < maxW - 1)
        {
            x++;
            if (GetAnimal(x, y).id != animal.id)
            {
                break;
            }
            GetAnimal(x, y).isSelect = true;
            animalList.Add(GetAnimal(x, y));
        }
        return animalList;
       
    }
    //竖向判断
    ArrayList FindSClear(int ax, int ay, bool isAuto = false)
    {
        // Does the same walk, down and then up a column, without setting isSelect.
        Animal animal = animals[ax, ay];
        ArrayList animalList = new ArrayList();
        if (animal.state == 7 || animal.state == 8)
        {
            return animalList;
        }
        animalList.Add(animal);
        int x = ax;
        int y = ay;
        while (y > 0)
        {
            y--;
            if (GetAnimal(x, y).id != animal.id)
            {
                break;
            }
            animalList.Add(GetAnimal(x, y));
        }
        y = ay;
        while (y < maxH - 1)
        {
            y++;
            if (GetAnimal(x, y).id != animal.id)
            {
                break;
            }
            animalList.Add(GetAnimal(x, y));
        }
        return animalList;
    }

    //删除动物
    void DelAnimal(Animal animal)
    {
        // Pieces in state 1, 2 or 7 are removed, and their column closes up. State 3 and 4 pieces
        // are only reset to state 1, and state 8 pieces get SetSD; each of these non-removal cases
        // is worth 50 points.
        if (animal.state == 1 || animal.state == 2 || animal.state == 7)
        {
            if (animal.state == 7)
            {
                HinderCount--;
                score += 50;
            }
            animal.DelMySelf();
            // AddHinder1 updates the hinder counters when it returns 1 or 2, and IsHinder lets
            // only the first such result in a pass be used.
            int index = AddHinder1();
            Animal an;
            if (index > 0 && IsHinder)
            {
                IsHinder = false;
                an = CreateAnimal(animal.ax, maxH, index);
            }
            else
            {
                an = CreateAnimal(animal.ax, maxH, 0);
            }

            // The replacement starts at row maxH, one row above the board (world y 8 * 0.8 - 2.81
            // = 3.59). ay is lowered to 7 so the piece falls into the top row.
            an.ay--; //生成的动物修改ay位置为0
            // Every piece above the removed one moves down a row in the grid, in its name and in
            // its tween. Because ay is updated, a later removal in the same column from the same
            // list still finds its current row.
            for (int i = animal.ay + 1; i < maxH; i++) //消除动物所在为位置为空位
            {
                Animal temp = animals[animal.ax, i];
                temp.ay--;
                animals[temp.ax, temp.ay] = temp;
                temp.name = string.Empty + temp.ax + temp.ay;
                MoveAnimal3(temp);

            }
            animals[an.ax, an.ay] = an;
            an.name = an.ax + string.Empty + an.ay;
            MoveAnimal3(an);
        }
        else if (animal.state == 3 || animal.state == 4)
        {
            if (animal.state == 3)
            {
                HinderCount--;
            }
            score += 50;
            animal.SetState(1);
        }
        else if(animal.state == 8)
        {
            score += 50;
            animal.SetSD();
        }
    }

    /// <summary>
    /// Looks for a move that would make a line, using four window shapes: four tall, four wide,
    /// three wide by two tall, and two wide by three tall. The helpers return only 0 or 4, so c
    /// &gt;= 3 means a hit.
    /// </summary>
    bool IsHasDelAnimal()
    {

        for (int i = 0; i < maxW; i++)
        {
            // j stops at maxH - 4 so that the four cells j to j + 3 stay on the board.
            for (int j = 0; j < maxH - 3; j++)
            {
                int c = getAnimalCount1(i, j);
                if (c >= 3)
                {
                    return true;
                }
            }
        }
        for (int i = 0; i < maxW - 3; i++)
        {
            for (int j = 0; j < maxH; j++)
            {
                int c = getAnimalCount2(i, j);
                if (c >= 3)
                {
                    return true;
                }
            }
        }
        for (int i = 0; i < maxW - 2; i++)
        {
            for (int j = 0; j < maxH - 1; j++)
            {
                int c = getAnimalCount(i, j);
                if (c >= 3)
                {
                    Debug.Log(c + "x:" + i + "y:" + j);
                    return true;
                }
            }
        }
        for (int i = 0; i < maxW - 1; i++)
        {
            for (int j = 0; j < maxH - 2; j++)
            {
                int c = getAnimalCount3(i, j);
                if (c >= 3)
                {
                    Debug.Log(c + "x:" + i + "y:" + j);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the ids in the four cells of column i from row j upward. A blocker with id 7 or 8, or
    /// a piece whose isMove is false, makes the window score 0.
    /// </summary>
    int getAnimalCount1(int i, int j)
    {
        int index = 0;
        int[] ids = new int[maxColor];
        Animal[] an = new Animal[4];
        int k = 0;
        for (int x = j; x < j + 4; x++)
        {
            Animal an1 = GetAnimal(i, x);
            if (an1.id == 7 || an1.id == 8 || !an1.isMove)
            {
                return 0;
            }
            else
            {
                an[k] = an1;
                k++;
                ids[an1.id - 1]++;
            }
        }

        int maxId = 0;
        int id = -1;
        for (int x = 0; x < ids.Length; x++)
        {
            // The strict > keeps the first, lowest id when two ids tie.
            if (ids[x] > maxId)
            {
                maxId = ids[x];
                id = x;
            }
        }
        // When one id fills three or four cells, the result becomes 4 if any piece differs from
        // the stored id, and it stays 0 otherwise.
        if (maxId > 2)
        {
            for (int x = 0; x < an.Length; x++)
            {
                Animal a1 = an[x];
                if (a1.id != id)
                {
                    if (!a1.isMove)
                    {
                        return 0;
                    }
                    else
                    {
                        index = 4;
                    }
                }
            }
        }

        return index;
    }
    /// <summary>
    /// Runs the same test along row j, over columns i to i + 3.
    /// </summary>
    int getAnimalCount2(int i, int j)
    {
        int index = 0;
        int[] ids = new int[maxColor];
        Animal[] an = new Animal[4];
        int k = 0;
        for (int x = i; x < i + 4; x++)
        {
            Animal an1 = GetAnimal(x, j);
            if (an1.id == 7 || an1.id == 8 || !an1.isMove)
            {
                return 0;
            }
            else
            {
                an[k] = an1;
                k++;
                ids[an1.id - 1]++;
            }
        }

        int maxId = 0;
        int id = -1;
        for (int x = 0; x < ids.Length; x++)
        {
            if (ids[x] > maxId)
            {
                maxId = ids[x];
                id = x;
            }
        }
        if (maxId > 2)
        {
            for (int x = 0; x < an.Length; x++)
            {
                Animal a1 = an[x];
                if (a1.id != id)
                {
                    if (!a1.isMove)
                    {
                        return 0;
                    }
                    else
                    {
                        index = 4;
                    }
                }
            }
        }
        return index;
    }


    /// <summary>
    /// Tests the 3 by 2 block made of columns i to i + 2 and rows j and j + 1 for an id that one
    /// swap can line up in a row.
    /// </summary>
    int getAnimalCount(int i, int j)
    {
        int[] id = new int[maxColor];
        Animal[] ans = new Animal[6];
        int count = 0;
        for (int x = i; x <= i + 2; x++)
        {
            Animal an1 = GetAnimal(x, j);
            if (an1.id == 7 || an1.id == 8 || !an1.isMove)
            {
                return 0;
            }
            id[an1.id - 1]++;
            ans[count] = an1;
            count++;
        }
        for (int x = i; x <= i + 2; x++)
        {
            Animal an1 = GetAnimal(x, j + 1);
            if (an1.id == 7 || an1.id == 8 || !an1.isMove)
            {
                return 0;
            }
            id[an1.id - 1]++;
            ans[count] = an1;
            count++;
        }
        // yId is the most frequent id, and ties go to the lowest id.
        int maxId = 0;
        int yId = -1;
        for (int x = 0; x < id.Length; x++)
        {
            if (id[x] > maxId)
            {
                maxId = id[x];
                yId = x + 1;
            }
        }
        if (maxId < 3)
        {
            return 0;
        }

        // Keeps one piece of that id per column. Because the bottom row is read first, the bottom
        // piece is kept when both rows hold the id. Fewer than three columns cannot form a row.
        ArrayList test = new ArrayList();
        for (int x = 0; x < ans.Length; x++)
        {
            Animal an = ans[x];
            if (an.id == yId)
            {
                test.Add(an);
            }
        }
        ArrayList a2 = new ArrayList();
        ArrayList a3 = new ArrayList();
        for (int x = 0; x < test.Count; x++)
        {
            Animal an = test[x] as Animal;
            if (a3.IndexOf(an.ax) == -1)
            {
                a2.Add(an);
                a3.Add(an.ax);
            }
        }
        if (a2.Count < 3)
        {
            return 0;
        }
        if (a2.Count > 3)
        {
            return 4;
        }
        // Splits the three pieces by row and picks the odd one. If only one is in row j, it must
        // move up (move = 1); otherwise the first piece in row j + 1 must move down. For example,
        // with bottom ids 3 1 3 and top ids 2 3 2, the pieces kept are bottom x = i, bottom x = i
        // + 2 and top x = i + 1. The top one is odd, and the cell below it holds id 1.
        ArrayList y1 = new ArrayList();
        ArrayList y2 = new ArrayList();
        for (int x = 0; x < a2.Count; x++)
        {
            Animal an = a2[x] as Animal;
            if (an.ay == j)
            {
                y1.Add(an);
            }
            else
            {
                y2.Add(an);
            }
        }
        int move = -1;
        Animal an5 = y2[0] as Animal;
        if (y1.Count == 1)
        {
            move = 1;
            an5 = y1[0] as Animal;
        }
        // The cell the odd piece would swap into must not be a blocker or a piece whose isMove is
        // false.
        Animal an2 = GetAnimal(an5.ax, an5.ay + move);
        if (an2.id == 7 || an2.id == 8 || !an2.isMove)
        {
            return 0;
        }
        else
        {
            return 4;
        }

    }

    /// <summary>
    /// Mirrors getAnimalCount for the 2 by 3 block made of columns i and i + 1 and rows j to j + 2.
    /// It keeps one piece per row; a lone piece in column i moves right (move = 1), otherwise the
    /// first piece in column i + 1 moves left.
    /// </summary>
    int getAnimalCount3(int i, int j)
    {
        int[] id = new int[maxColor];
        Animal[] ans = new Animal[6];
        int count = 0;
        for (int x = j; x <= j + 2; x++)
        {
            Animal an1 = GetAnimal(i, x);
            if (an1.id == 7 || an1.id == 8 || !an1.isMove)
            {
                return 0;
            }
            id[an1.id - 1]++;
            ans[count] = an1;
            count++;
        }
        for (int x = j; x <= j + 2; x++)
        {
            Animal an1 = GetAnimal(i + 1, x);
            if (an1.id == 7 || an1.id == 8 || !an1.isMove)
            {
                return 0;
            }
            id[an1.id - 1]++;
            ans[count] = an1;
            count++;
        }
        int maxId = 0;
        int yId = -1;
        for (int x = 0; x < id.Length; x++)
        {
            if (id[x] > maxId)
            {
                maxId = id[x];
                yId = x + 1;
            }
        }
        if (maxId < 3)
        {
            return 0;
        }

        ArrayList test = new ArrayList();
        for (int x = 0; x < ans.Length; x++)
        {
            Animal an = ans[x];
            if (an.id == yId)
            {
                test.Add(an);
            }
        }
        ArrayList a2 = new ArrayList();
        ArrayList a3 = new ArrayList();
        for (int x = 0; x < test.Count; x++)
        {
            Animal an = test[x] as Animal;
            if (a3.IndexOf(an.ay) == -1)
            {
                a2.Add(an);
                a3.Add(an.ay);
            }
        }
        if (a2.Count < 3)
        {
            return 0;
        }
        if (a2.Count > 3)
        {
            Debug.Log("这个是四个的可以删除");
            return 4;
        }
        ArrayList y1 = new ArrayList();
        ArrayList y2 = new ArrayList();
        for (int x = 0; x < a2.Count; x++)
        {
            Animal an = a2[x] as Animal;
            Debug.Log(an);
            if (an.ax == i)
            {
                y1.Add(an);
            }
            else
            {
                y2.Add(an);
            }
        }
        int move = -1;
        Animal an5 = y2[0] as Animal;
        if (y1.Count == 1)
        {
            move = 1;
            an5 = y1[0] as Animal;
        }
        Animal an2 = GetAnimal(an5.ax + move, an5.ay);
        if (an2.id == 7 || an2.id == 8 || !an2.isMove)
        {
            Debug.Log("虽然符合但是不能移动");
            return 0;
        }
        else
        {
            Debug.Log("要切换的" + an5);
            return 4;
        }

    }


    /// <summary>
    /// Plays the pointing demonstrations shown with each layout and at the end.
    /// </summary>
    Hand hand;
    public GameObject m_HandObejct;

    /// <summary>
    /// Overlay enabled during each demonstration and hidden again by SetMask.
    /// </summary>
    public Image m_Mask;
    public Button m_Hourglass;

    /// <summary>
    /// Acts only in the fourth layout. It moves step 5 to 6 so swaps are allowed again; then, if
    /// nothing is moving, it relays the board with two named pieces placed on chosen cells and
    /// starts a clearing pass.
    /// </summary>
    public void ResetAnimals()
    {
        if (level != 4)
        {
            return;
        }
        // The step advances even when isMove is set and the relayout is skipped.
        if(levelCount == 5)
        {
            levelCount++;
        }
            
        if (isMove)
        {
            return;
        }
        isMove = true;
        ArrayList allAnimal = new ArrayList();
        // Pieces are collected column by column, so list index n belongs to cell (n / 8, n % 8).
        for (int i = 0; i < maxW; i++)
        {
            for (int j = 0; j < maxH; j++)
            {
                allAnimal.Add(GetAnimal(i, j));
            }
        }
        
        // ArrayListSort moves the piece named 23 to index 35, which is cell (4, 3), and the piece
        // named 53 to index 36, which is cell (4, 4). Each swap puts the displaced piece at the
        // other piece's old index.
        ArrayListSort(allAnimal);
        int n = 0;
        for (int i = 0; i < maxW; i++)
        {
            for (int j = 0; j < maxH; j++)
            {
                Animal an = allAnimal[n] as Animal;
                an.ax = i;
                an.ay = j;
                Vector3 pos = new Vector3(an.ax * animalWidth + mw, an.ay * animalWidth + mh, 10);
                iTween.moveTo(an.gameObject, moveTime, 0, pos);
                animals[i, j] = an;
                n++;
            }
        }
        isClick = false;
        Invoke("AutoGetClear", moveTime);
    }

    void ArrayListSort(ArrayList allAnimal)
    {
        int count = allAnimal.Count;
        for (int i = 0; i < count; i++)
        {
            Object ob = allAnimal[i] as Object;
            // ob is read before the swap, so the piece moved into index i by a swap is not checked
            // again.
            if (ob.name == "23")
            {
                ArraySwap(allAnimal, i, 35);
            }
            if (ob.name == "53")
            {
                ArraySwap(allAnimal, i, 36);
            }
        }
    }
    void ArraySwap(ArrayList allAnimal, int i, int j)
    {
        object ob = allAnimal[i];
        allAnimal[i] = allAnimal[j];
        allAnimal[j] = ob;
    }

    /// <summary>
    /// Turns on hammer mode, and does so only in the second layout; OnCreateGame invokes it 1.8 s
    /// after building that layout.
    /// </summary>
    public void CZAnimal()
    {
        if (level != 2)
        {
            return;
        }
        czDel = true;
        gameScreen.SetHammer(true);
    }
    /// <summary>
    /// Turns on change mode, and does so only in the third layout; OnCreateGame invokes it 1.8 s
    /// after building that layout.
    /// </summary>
    public void IsChangeAnimal()
    {
        Debug.Log("AAAAAAAAAAAA"+levelCount);
        Debug.Log("level"+level);
        if (level != 3)
        {
            return;
        }
        IsChange = true;
        gameScreen.SetChange(true);
    }

    AudioSource delSound;

    void AddHinder()
    {
        // Picks a hinder limit from the whole minutes of gameScreen.allTime: 0, 1 and 2 minutes
        // give 64 * 0.3 = 19, 64 * 0.2 = 12 and 64 * 0.1 = 6, and 3 gives 0. The check then
        // compares HinderCount with the value assigned just before it.
        int index = (int)(gameScreen.allTime / 60);
        if (index == 2)
        {
            MaxHinderCount = (int)(maxH * maxH * 0.1);
        }
        if (index == 1)
        {
            MaxHinderCount = (int)(maxH * maxH * 0.2);
        }
        if (index == 0)
        {
            MaxHinderCount = (int)(maxH * maxH * 0.3);
        }
        if (index == 3)
        {
            MaxHinderCount = 0;
        }
        MaxHinderCount = 0;
        if (HinderCount >= MaxHinderCount)
        {
            return;
        }
        // Acts with a 40% chance. If any piece is already in state 4, IceCount is set to 5 so no
        // new ice is placed. A roll in [0.6, 0.95) puts a random piece in state 3, and a roll of
        // 0.95 or more with no ice picks a row or column and calls SetIce after moveTime.
        if (Random.value < 0.4f)
        {
            IceCount = 0;
            for (int x = 0; x < maxW; x++)
            {
                for (int y = 0; y < maxH; y++)
                {
                    Animal an = GetAnimal(y, x);
                    if (an.state == 4)
                    {
                        IceCount = 5;
                    }
                }
            }
            float ran = Random.value;
            if (ran >= 0.6 && ran < 0.95 )
            {
                HinderCount++;
                LLCount++;
                int x = UnityEngine.Random.Range(0, maxW);
                int y = UnityEngine.Random.Range(0, maxH);
                animals[x, y].SetState(3);
            }else  if(ran >= 0.95 && IceCount < 1)
            {
                HinderCount++;
                IceCount++;
                if (Random.value > 0.5f)
                {
                    IceXY = 1;
                }
                else
                {
                    IceXY = 2;
                }
                Invoke("SetIce", moveTime);
            }
        }
    }

    void SetIce()
    {
        // Random.Range(0, 8) with ints gives 0 to 7. IceXY 1 applies state 4 to column IceIndex,
        // and IceXY 2 applies it to row IceIndex.
        IceIndex = UnityEngine.Random.Range(0, 8);
        for (int i = 0; i < maxH; i++)
        {
            if (IceXY == 1)
            {
                
                animals[IceIndex, i].SetState(4);
            }
            else
            {
                animals[i,IceIndex].SetState(4);
            }
        }
    }

    int AddHinder1()
    {
        // Returns the hinder kind for the next new piece, compared against the limit assigned last
        // before the check. Under the limit and with a 50% chance, a roll below 0.3 gives 1 and a
        // roll from 0.3 to 0.5 gives 2, so one call in four returns nonzero; otherwise it returns
        // 0.
        int index = (int)(gameScreen.allTime / 60);
        if (index == 2)
        {
            MaxHinderCount = (int)(maxH * maxH * 0.1);
        }
        if (index == 1)
        {
            MaxHinderCount = (int)(maxH * maxH * 0.2);
        }
        if (index == 0)
        {
            MaxHinderCount = (int)(maxH * maxH * 0.3);
        }
        MaxHinderCount = 0;
        if (index == 3)
        {
            MaxHinderCount = 0;
        }
        if (Random.value < 0.5f && HinderCount < MaxHinderCount)
        {
            float ran = Random.value;
            if (ran < 0.3)
            {
                HinderCount++;
                DGCount++;
                return 1;
            }else if(ran < 0.5f && ran >= 0.3)
            {
                HinderCount++;
                SDCount++;
                return 2;
            }
        }
        return 0;
    }

    void SetMask()
    {
        m_Mask.enabled = false;
    }
    void ShowTime()
    {
        // Final step: shows the hourglass button and has the hand point at it while the mask is
        // on.
        m_Hourglass.gameObject.SetActive(true);
        m_Mask.enabled = true;
        Vector3 v1 = new Vector3(-0.5f, -4.68f, 10);//开始移动位置
        hand.HandClick(v1);
    }


    public void AddTime(float time = 10)
    {
        // Adds 10 to the clock, hides the button and loads the map 0.5 s later.
        Debug.Log("时间增加" + time);
        gameScreen.AddTime(10);
        m_Hourglass.gameObject.SetActive(false);
        Invoke("LoadGame", 0.5f);
        
    }
    void LoadGame()
    {
        // Sets level 1 in GameData, stores IsFrist as 99 in PlayerPrefs, reports the finish of the
        // tutorial level to analytics and loads the Map scene.
        GameData.Level = 1;
        PlayerPrefs.SetInt("IsFrist", 99);
        Umeng.GA.FinishLevel("教学关");
        Application.LoadLevel("Map");
    }

    /// <summary>
    /// Shows the target count set for each layout.
    /// </summary>
    public Num4 num;

    public GameObject canvas;
    public GameObject man1, man2;

    /// <summary>
    /// Icon of the current layout's target, destroyed when the next layout or the end is set up.
    /// </summary>
    private GameObject mbAnimal;

    void CreateAnimalIcon(float ax, float ay, int index = 0)
    {
        // Loads the icon prefab AnIcon plus index, puts it on the canvas at its local origin with
        // unit scale, and keeps it in mbAnimal.
        animalPrefab = (GameObject)Resources.Load("Animal/AnIcon" + index);
        GameObject mb = GameObject.Instantiate(animalPrefab);
        mb.transform.SetParent(canvas.transform);
        mb.transform.localPosition = Vector3.zero;
        mb.transform.localScale = Vector3.one;
        mbAnimal = mb;
    }
}
