/*
 * Runs one round of a grid match-three game: Start picks the board size, piece variety and four
 * collection goals from GameData.Level, then OnCreateGame fills the grid `animals` with random
 * pieces. Update turns a press-and-drag into a swap of neighbouring cells through MoveAnimal, or,
 * when the czDel or IsChange tool is armed, sends the pressed piece straight to AutoGetClear.
 * Clearing is a timed loop built on Invoke: AutoGetClear gathers every piece to remove into
 * myDelArray, and GetClear hands each piece to DelAnimal, which drops its column and spawns a new
 * piece on top, then schedules the next AutoGetClear. When a pass finds nothing, the loop ends
 * with input unlocked, a reshuffle if no move is left, or the win screen. Throughout, isMove locks
 * input, and animals[x, y] must always hold the piece whose ax and ay equal x and y.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class Game : MonoBehaviour {
	public GameObject m_GameScreen;
	GameScreen gameScreen;
	public GameObject m_SBSound_GameObject;
	AudioSource sbSound;
	public GameObject addSoundPrefab;

	int maxW = 8;
	int maxH = 8;
	/// <summary>
	/// World position of the centre of cell (0, 0). Start shifts these for smaller boards, and
	/// every cell centre is ax * animalWidth + mw, ay * animalWidth + mh, so y = 0 is the bottom
	/// row.
	/// </summary>
	float mw = -2.79f;
	float mh = -2.85f;
	/// <summary>
	/// Indexed [column, row]. Every swap, drop and shuffle must update both this array and the
	/// piece's ax and ay together, because lookups go through the array while movement reads the
	/// fields.
	/// </summary>
	Animal[,] animals;
	GameObject animalPrefab;
	Vector2 downClick;
	Animal animal1;
	Animal animal2;
	Vector2 upClick;
	bool isClick = false;
	/// <summary>
	/// Starts true so input stays blocked until the first cascade ends. It is set again for every
	/// swap, tool use or reshuffle, and cleared only by IsMove or by a GetClear pass that finds
	/// nothing.
	/// </summary>
	bool isMove = true;
	bool isHasDel = false;
	Animal moveAn1;
	Animal moveAn2;
	float moveTime = 0.3f;
	float delTime = 0.3f;
	float boomTime = 0.3f;
	float animalWidth = 0.8f;
	Animal YHDelAnimal;
	int score = 0;
	public Num ScoreNum;
	/// <summary>
	/// Cascade multiplier for scores and the clear sound. GetClear raises it after each pass, so a
	/// move has to reset it to 1 before starting.
	/// </summary>
	int contCount = 1;
	bool isTest = true;
	bool czDel = false;
	Animal CZDelAnimal;
	bool IsChange = false;

	/// <summary>
	/// Cap on HinderCount, which AddHinder, AddHinder1 and SetIce raise and DelAnimal lowers.
	/// GetLevelCount sets it from the board height.
	/// </summary>
	int MaxHinderCount = 0;
	int HinderCount = 0;
	int IceCount = 0;
	int IceXY = 0;
	int IceIndex = 0;
	int DGCount = 0;
	int SDCount = 0;
	int LLCount = 0;

	/// <summary>
	/// Set true at the start of each AutoGetClear pass and cleared by DelAnimal once AddHinder1
	/// yields a hinder, so a pass adds at most one hinder piece.
	/// </summary>
	bool IsHinder = false;
	/// <summary>
	/// One row per goal: column 0 is the piece id to collect, column 1 is how many are still
	/// needed. DelAnimal decrements it and IsWin reads it.
	/// </summary>
	int[,] LevelMB;

	int animalMaxIndex = 6;//生成图片种类，可自己设置

	public Num2 ChangeNum;
	public Num2 HammerNum;
	public Num2 HourglassNum;
	public Num2 RefreshNum;
	public Num4[] Nums;
	bool isWin = false;
	public GameObject canvas;
	Image[] Icons;
	public GameObject MoveIcon;
	public Gril gril;
	bool isXG = false;
	/// <summary>
	/// Removal list built by AutoGetClear and consumed by GetClear, possibly after a delay, which
	/// is why it is kept in a field rather than passed.
	/// </summary>
	ArrayList myDelArray;
	Animal xgAnimal;
	public GameObject gameBG;
	public Image BG;
	bool isTX = false;
	public Image Img_BC;
	public Image Img_TB;
	public Image Img_SL;
	AudioSource delSound;
	public AudioClip[] delSoundClips;
	public bool isDel = false;
	public GameObject SJSound;
	void Start () {
		Adunion4Unity.Instance.showBannerAd (7);
		delSound = GetComponent<AudioSource> ();
		Icons = new Image[4];
		score = GameData.score;
		ScoreNum.SetText2 (GameData.score.ToString ());
		isWin = false;
		SetNums ();
		Invoke ("SetNums", 0.5f);
		gameScreen = m_GameScreen.GetComponent<GameScreen> ();
		sbSound = m_SBSound_GameObject.GetComponent<AudioSource> ();
		// Default board background position; only 5- and 6-row boards move it higher.
		Vector3 pos1 = new Vector3 (0f, -0.05f, 12.3f);

		string gameName = "6x6";
		animalMaxIndex = 4;
		float mw1 = 0f;
		float mh1 = 0f;
		// The tests run in ascending order and each overwrites the last, so the highest threshold
		// passed wins; for example, Level 30 passes the 5 and 20 tests and ends on "6x6" with 5
		// piece kinds.
		if(GameData.Level > 5){
			gameName = "4x6";
			animalMaxIndex = 4;
		}
		if(GameData.Level > 20){
			gameName = "6x6";
			animalMaxIndex = 5;
		}	
		if(GameData.Level > 40){
			gameName = "6x8";
			animalMaxIndex = 5;
		}
		if(GameData.Level > 60){
			gameName = "8x8";
			animalMaxIndex = 4;
		}
		if(GameData.Level > 80){
			gameName = "6x8";
			animalMaxIndex = 6;
		}
		if(GameData.Level > 85){
			gameName = "5x5";
			animalMaxIndex = 6;
		}
		if(GameData.Level > 90){
			gameName = "8x8";
			animalMaxIndex = 5;
		}
		if(GameData.Level > 100){
			gameName = "6x8";
			animalMaxIndex = 6;
		}
		if(GameData.Level > 110){
			gameName = "8x8";
			animalMaxIndex = 6;
		}
		gameBG.transform.position = pos1;

		// Reads single digits at positions 0 and 2 of the "WxH" name, so "6x8" gives maxW 6 and
		// maxH 8.
		maxW = int.Parse (gameName.Substring (0, 1));
		maxH = int.Parse (gameName.Substring (2, 1));

		// Widths and heights of 8 add no offset and keep the defaults. For "6x6": mw = -2.79 + 0.8
		// = -1.99 and mh = -2.85 + 1.58 = -1.27, which centres the smaller grid.
		switch (maxW) {
		case 4:
			mw1 = 1.58f;
			break;
		case 5:
			mw1 = 1.17f;
			break;
		case 6:
			mw1 = 0.8f;
			break;
		}

		switch (maxH) {
		case 5:
			mh1 = 2.36f;
			pos1.y = 1.13f;
			gameBG.transform.position = pos1;
			break;
		case 6:
			mh1 = 1.58f;
			pos1.y = 0.73f;
			gameBG.transform.position = pos1;
			break;
		}

		mw += mw1;
		mh += mh1;
		Texture2D back = Resources.Load ("Game/" + gameName + "/2")as Texture2D;
		gameBG.GetComponent<SpriteRenderer> ().sprite = Sprite.Create (back, new Rect (0, 0, back.width, back.height), new Vector2 (0.5f, 0.5f));
		Texture2D bg = Resources.Load ("Game/" + gameName + "/1")as Texture2D;
		BG.sprite = Sprite.Create (bg, new Rect (0, 0, bg.width, bg.height), new Vector2 (0.5f, 0.5f));

		// Must come after maxH and animalMaxIndex are final, because GetLevelCount reads both for
		// the hinder cap and the goal ids.
		LevelMB = GetLevelCount (GameData.Level);
		for (int i = 0; i < LevelMB.GetLength (0); i++) {
            // Lays the four goal icons in a row at y 5. Index 0 and 1 get -1.38 and -0.48, and
            // index 2 and 3 are negated to 1.38 and 0.48.
            float aw1 = i % 2 == 0 ? -1.38f : -0.48f;
			if (i >= 2) {
				aw1 *= -1;
			}
			float ah1 = 5f;
			GameObject icon = CreateAnimalIcon (aw1, ah1, LevelMB [i, 0]);
			Nums [i].SetText2 (LevelMB [i, 1].ToString());
			Icons[i] = icon.GetComponent<Image> ();
		}
		OnCreateGame ();
	}
	
	/// <summary>
	/// Ignores all input unless GameData.State is 1 and no move, cascade or shuffle is running.
	/// </summary>
	void Update () {
		if(GameData.State != 1){
			return;
		}
		if (isMove) {
			return;
		}
		if (Input.GetMouseButtonDown(0) && !isClick) {
			isClick = true;
			downClick = GetClickPoint ();
			// With a tool armed, a press on a valid cell removes that piece at once through
			// AutoGetClear. No drag is needed, and input is locked until the cascade finishes.
			if (czDel) {
				if (downClick.x >= 0 &&
				    downClick.y >= 0 &&
				    downClick.x < maxW &&
				    downClick.y < maxH) {
					Umeng.GA.Use("锤子道具", 1, 0);
					isTX = true;
					int ax = (int)downClick.x;
					int ay = (int)downClick.y;
					Animal animal = animals [ax, ay];
					CZDelAnimal = animal;
					// Pieces with id 8 get SetSD before the clear starts.
					if (animal.id == 8) {
						animal.SetSD ();
					}
					AutoGetClear();
					isClick = false;
					isMove = true;
					contCount = 1;
				}
			} else if (IsChange) {
				if (downClick.x >= 0 &&
				   downClick.y >= 0 &&
				   downClick.x < maxW &&
				   downClick.y < maxH) {
					Umeng.GA.Use("吸管道具", 1, 0);
					isTX = true;
					int ax = (int)downClick.x;
					int ay = (int)downClick.y;
					Animal animal = animals [ax, ay];
					YHDelAnimal = animal;
					
					if (animal.id == 8) {
						animal.SetSD ();
					}
					AutoGetClear ();
					isClick = false;
					isMove = true;
					contCount = 1;
				}
			}
		} else if(Input.GetMouseButtonUp(0)){
			isClick = false;
		}
		
		// Runs every frame while the button is held. It compares the cell under the pointer with
		// the pressed cell, and acts once they differ in exactly one axis.
		if (isClick) {
			upClick = GetClickPoint ();

			// Either end of the gesture outside the board aborts this frame, but the press stays
			// live so the user can drag back in.
			if (upClick.x < 0 || 
			    upClick.y < 0 ||
			    upClick.x >= maxW ||
			    upClick.y >= maxH ||
			    downClick.x < 0 ||
			    downClick.y < 0 ||
			    downClick.x >= maxW ||
			    downClick.y >= maxH) {
				return;
			}

			if (downClick == upClick) {
				return;
			}
			contCount = 1;
			// Only the direction counts: a drag of any length swaps the pressed piece with its
			// direct neighbour. A diagonal drag matches neither branch and just cancels the
			// gesture below.
			if (downClick.x == upClick.x) {
				if (downClick.y > upClick.y) {//down
					int ax = (int)downClick.x;
					int ay = (int)downClick.y;
					int by = (int)downClick.y - 1;
					animal1 = animals[ax, ay];
					animal2 = animals[ax, by];
					MoveAnimal(animal1, animal2);
				} else {//up
					int ax = (int)downClick.x;
					int ay = (int)downClick.y;
					int by = (int)downClick.y + 1;
					animal1 = animals[ax, ay];
					animal2 = animals[ax, by];
					MoveAnimal(animal1, animal2);
				}
			} else if (downClick.y == upClick.y) {
				if (downClick.x > upClick.x) {//left
					int ax = (int)downClick.x;
					int ay = (int)downClick.y;
					int bx = (int)downClick.x - 1;
					animal1 = animals[ax, ay];
					animal2 = animals[bx, ay];
					MoveAnimal(animal1, animal2);
				} else {//right
					int ax = (int)downClick.x;
					int ay = (int)downClick.y;
					int bx = (int)downClick.x + 1;
					animal1 = animals[ax, ay];
					animal2 = animals[bx, ay];
					MoveAnimal(animal1, animal2);
				}
			}
			// Resetting to (-1, -1) keeps a stale press from matching the next frame's pointer
			// cell.
			isClick = false;
			downClick = new Vector2 (-1, -1);
			upClick = new Vector2 (-1, -1);
		}
	}

	/// <summary>
	/// Builds a fresh grid of random pieces. Each piece starts at y 4 and is tweened into its cell
	/// with a staggered delay, and a clear check is scheduled once all tweens are done.
	/// </summary>
	public void OnCreateGame(){
		animals = new Animal[maxW, maxH];
		Vector3 vv = new Vector3 (0, 0, 10f);//中心点的坐标值
		for (int i = 0; i < maxW * maxH; i++) {
			// Random.value can return exactly 1, which would give animalMaxIndex + 1, so the
			// result is clamped. With 4 kinds, 0.99 gives 4 and 1.0 gives 5, which becomes 4.
			int animalIndex = 1 + (int)(UnityEngine.Random.value * animalMaxIndex);//生成物品的种类设置
			if (animalIndex > animalMaxIndex) {
				animalIndex = animalMaxIndex;
			}
			animalPrefab = (GameObject)Resources.Load ("Animal/Animal" + animalIndex);
			// Fills row by row from the bottom. On a 6-wide board, i = 13 gives ax 1, ay 2.
			int ax = i % maxW;
			int ay = i / maxW;
			vv.x = ax * animalWidth + mw;
			vv.y = ay * animalWidth + mh;
			Vector3 pos = new Vector3 (vv.x, 4f, 11);
			GameObject go = (GameObject)Instantiate (animalPrefab, pos, Quaternion.identity);
			Animal animal = go.GetComponent ("Animal") as Animal;
			animal.transform.parent = this.transform;
			
			animal.ax = ax;
			animal.ay = ay;

			// The tween for cell i starts at i * 0.05 s, and the add sound plays on every fourth
			// cell to match.
			iTween.moveTo (go, 0.5f, i * 0.05f, vv, iTween.EasingType.easeInOutBack);
			if(i % 4 == 0 && BeginScene.IsPlay){
				Invoke("PlayAddSound", i * 0.05f);
			}
			go.name = string.Empty + ax + ay;
			animals [ax, ay] = animal;
		}
		// The last tween starts at 0.05 * (n - 1) and lasts 0.5 s, so this delay waits for the
		// whole drop. For 36 cells that is 2.3 s.
		Invoke ("AutoGetClear",  0.05f * (maxW * maxH) + 0.5f);
	}

	/// <summary>
	/// Converts the pointer to world space and rounds to the nearest cell centre. With mw -2.79,
	/// world x -2.4 gives floor(0.4875 + 0.5) = 0 and x -1.9 gives floor(1.1125 + 0.5) = 1. Points
	/// off the board give negative or too-large indices, which callers check.
	/// </summary>
	Vector2 GetClickPoint() {
		Vector3 vv = Input.mousePosition;
		vv = Camera.allCameras [0].ScreenToWorldPoint (vv);
		int ax = (int)Mathf.Floor ((vv.x - mw) / animalWidth + 0.5f );
		int ay = (int)Mathf.Floor ((vv.y - mh) / animalWidth + 0.5f );
		return new Vector2 (ax, ay);
	}

	/// <summary>
	/// Swaps two pieces in the grid right away, animates the exchange, and schedules a clear check
	/// after moveTime. A piece whose isMove is false blocks the swap.
	/// </summary>
	void MoveAnimal(Animal an1, Animal an2){
		if (!an1.isMove ||!  an2.isMove) {
			return;
		}
		moveAn1 = an1;
		moveAn2 = an2;

		isMove = true;
		Vector3 v1 = an1.transform.position;
		Vector3 v2 = an2.transform.position;
		int ax = an1.ax;
		int ay = an1.ay;
		an1.ax = an2.ax;
		an1.ay = an2.ay;
		an2.ax = ax;
		an2.ay = ay;

		// Stores the animal1 and animal2 fields set by Update, which are the same objects as an1
		// and an2 on that path.
		animals[an2.ax, an2.ay] = animal2;
		animals[an1.ax, an1.ay] = animal1;

		iTween.moveTo (an1.gameObject, moveTime, 0, v2);
		iTween.moveTo (an2.gameObject, moveTime, 0, v1);

		// Each piece grows to 1.2 over the first half of the move and shrinks back to 1 over the
		// second half.
		iTween.scaleTo (an1.gameObject, moveTime / 2, 0, new Vector3 (1.2f, 1.2f, 1f));
		iTween.scaleTo (an2.gameObject, moveTime / 2, 0, new Vector3 (1.2f, 1.2f, 1f));

		iTween.scaleTo (an1.gameObject, moveTime/2, moveTime / 2, new Vector3 (1, 1, 1f));
		iTween.scaleTo (an2.gameObject, moveTime/2, moveTime / 2, new Vector3 (1, 1, 1f));

		// Without a tool, AutoGetClearEnd runs 0.01 s after this check to undo a swap that cleared
		// nothing.
		Invoke ("AutoGetClear", moveTime);
		if(IsChange){
			moveAn1 = null;
			moveAn2 = null;
			IsChange = false;
			gameScreen.SetChange(false);
		}else {
			Invoke ("AutoGetClearEnd",  moveTime + 0.01f);
		}
	}

	/// <summary>
	/// If isHasDel is still false when this runs (set only when GetClear removes something), the
	/// swap is reversed and input unlocks after the return tween.
	/// </summary>
	void AutoGetClearEnd(){
		if (!isHasDel) {
			if (isTest) {
				isMove = true;
				MoveAnimal2 (moveAn1, moveAn2);
				Invoke ("IsMove", moveTime);
			}
		}
	}

	void IsMove(){
		moveAn1 = null;
		moveAn2 = null;
		isMove = false;
	}

	/// <summary>
	/// Reverses a swap: it plays the sound, tweens both pieces back at depth 10, and exchanges
	/// their grid cells, coordinates and names.
	/// </summary>
	void MoveAnimal2(Animal an1, Animal an2){
		if(BeginScene.IsPlay){
			sbSound.Play();
		}
		Vector3 v1 = an1.transform.position;
		Vector3 v2 = an2.transform.position;
		v1.z = 10f;
		v2.z = 10f;
		iTween.moveTo (an1.gameObject, moveTime, 0, v2);
		iTween.moveTo (an2.gameObject, moveTime, 0, v1);

		iTween.scaleTo (an1.gameObject, moveTime / 2, 0, new Vector3 (1.2f, 1.2f, 1f));
		iTween.scaleTo (an2.gameObject, moveTime / 2, 0, new Vector3 (1.2f, 1.2f, 1f));
		
		iTween.scaleTo (an1.gameObject, moveTime/2, moveTime / 2, new Vector3 (1, 1, 1f));
		iTween.scaleTo (an2.gameObject, moveTime/2, moveTime / 2, new Vector3 (1, 1, 1f));


		int ax = an1.ax;
		int bx = an2.ax;
		int ay = an1.ay;
		int by = an2.ay;
		an1.ax = bx;
		an1.ay = by;
		an2.ax = ax;
		an2.ay = ay;
		an1.name = bx + string.Empty + by;
		an2.name = ax + string.Empty + ay;

		// Writes through the saved coordinates so each cell ends up holding the piece that now
		// reports it.
		animals [ax, ay] = an2;
		animals [bx, by] = an1;
	}

	/// <summary>
	/// Tweens a piece to its current cell after a boomTime delay, so drops start once removal
	/// effects have had time to play.
	/// </summary>
	void MoveAnimal3(Animal an){
		Vector3 vv = new Vector3 (an.ax * animalWidth + mw, an.ay * animalWidth + mh, 11);
		iTween.moveTo (an.gameObject, moveTime, boomTime, vv, iTween.EasingType.easeInOutBack);
	}

	/// <summary>
	/// One pass of the clear loop. It builds the removal list from, in order, a tool target, a swap
	/// trigger, and line runs. It then expands the list by state-2 effects and nearby hinder
	/// pieces, and hands it to GetClear.
	/// </summary>
	void AutoGetClear(){
		isDel = true;
		isTX = false;
		IsWin ();
		isXG = false;
		// IsWin runs first so a goal finished in the previous pass ends the game, and the flags
		// for this pass are reset before anything is gathered.
		IsHinder = true;
		isHasDel = false;
		ArrayList allDel = new ArrayList();
		ArrayList del = new ArrayList();
		// A hammer pass removes only the tapped piece and skips the run scan entirely.
		if (czDel && CZDelAnimal != null) {
			czDel = false;
			allDel.Add(CZDelAnimal);
			gameScreen.SetHammer(false);
		} else if(YHDelAnimal != null){
			IsChange = false;
			gameScreen.SetChange(false);
			YHDelAnimal.state = 1;
			allDel.Add(YHDelAnimal);
			xgAnimal = YHDelAnimal;
			for (int i = 0; i < maxW; i++) {
				for (int j = 0; j < maxH; j++) {
					if(GetAnimal(i,j).id == YHDelAnimal.id && allDel.IndexOf(GetAnimal(i,  j)) == -1){
						isXG = true;
						GetAnimal(i,j).isXG = true;
						allDel.Add(GetAnimal(i,  j));
						if(GetAnimal(i,j).state == 3 || GetAnimal(i,j).state == 4){
							GetAnimal(i,j).SetState(1);
						}
					}
				}
			}
		}else {
			// If one of the swapped pieces has id 5 and state 2, every piece with the other
			// piece's id is removed. The pair is cleared so the chained passes of this cascade do
			// not retrigger it.
			if(moveAn1 != null && moveAn2 != null){
				if(moveAn1.id == 5 && moveAn1.state == 2){//moveAn1 is te xiao
					xgAnimal = moveAn1;
					isTX = true;
					moveAn1.state = 1;
					allDel.Add(moveAn1);
					for (int i = 0; i < maxW; i++) {
						for (int j = 0; j < maxH; j++) {
							if(GetAnimal(i,j).id == moveAn2.id && allDel.IndexOf(GetAnimal(i,  j)) == -1){
								isXG = true;
								GetAnimal(i,j).isXG = true;
								allDel.Add(GetAnimal(i,  j));
								if(GetAnimal(i,j).state == 3 || GetAnimal(i,j).state == 4){
									GetAnimal(i,j).SetState(1);
								}
							}
						}
					}
					moveAn1 = null;
					moveAn2 = null;
				}else if(moveAn2.id == 5 && moveAn2.state == 2){//moveAn2 is te xiao
					isTX = true;
					xgAnimal = moveAn2;
					allDel.Add(moveAn2);
					moveAn2.state = 1;
					for (int i = 0; i < maxW; i++) {
						for (int j = 0; j < maxH; j++) {
							if(GetAnimal(i,j).id == moveAn1.id && allDel.IndexOf(GetAnimal(i,  j)) == -1){
								isXG = true;
								GetAnimal(i,j).isXG = true;
								allDel.Add(GetAnimal(i,  j));
								if(GetAnimal(i,j).state == 3 || GetAnimal(i,j).state == 4){
									GetAnimal(i,j).SetState(1);
								}
							}
						}
					}
					moveAn1 = null;
					moveAn2 = null;
				}
			}

			// Scans every cell for horizontal and vertical runs through it. Each list includes the
			// start cell, so a count above 2 means three or more in a line. A run of 4 is found
			// from each of its 4 cells, and the IndexOf checks stop repeats.
			for (int i = 0; i < maxW; i++) {
				for (int j = 0; j < maxH; j++) {
					ArrayList delH = FindHClear(i, j, true);
					ArrayList delS = FindSClear(i, j, true);
					ArrayList delALL = new ArrayList();
					if(delH.Count > 2){
						for (int k = 0; k < delH.Count; k++) {
							if(del.IndexOf(delH[k]) == -1){
								delALL.Add(delH[k]);
								Animal aa = (delH[k] as Animal);
								if(aa.state == 3 || aa.state == 4){
									aa.SetState(1);
								}
							}
						}
					}
					if(delS.Count > 2){
						for (int k = 0; k < delS.Count; k++) {
							if(delALL.IndexOf(delS[k]) == -1 && del.IndexOf(delS[k]) == -1){
								delALL.Add(delS[k]);
								Animal aa = (delS[k] as Animal);
								if(aa.state == 3 || aa.state == 4){
									aa.SetState(1);
								}
							}
						}
					}

					// When more than three pieces are gathered at one cell, one of them is picked
					// at random and set to state 2. It goes into del instead of allDel, so it
					// stays on the board, and later scans skip it.
					int radIndex = -1;
					for (int k = 0; k < delALL.Count; k++) {
						if(delALL.Count > 3 && k == 0){
							radIndex = UnityEngine.Random.Range(0, delALL.Count);
						}
						if(k == radIndex){
							Animal aaa = (delALL[k] as Animal);
							if(aaa.state != 2){
								del.Add(aaa);
								aaa.SetState(2);
							}
						}else if(allDel.IndexOf(delALL[k] as Animal) == -1){
							allDel.Add(delALL[k] as Animal);
						}
					}
				}
			}
		}

		// Uses allDel.Count live, so pieces added by one effect are visited too, and any state-2
		// pieces among them fire in the same pass.
		for (int i = 0; i < allDel.Count; i++) {
			Animal an = allDel[i] as Animal;
			if(an.state == 2){//BOOM == 2
				isTX = true;
				switch(an.id){
					case 1:
					GameObject ani1 = (GameObject)Resources.Load ("Animal/TeXiao");
					Vector3 angles1 = new Vector3(0, an.transform.position.y, 12f);
					Vector3 v31 = new Vector3(0, 0, 90);
					GameObject teXiao1 = (GameObject)Instantiate(ani1, angles1, Quaternion.identity);
					teXiao1.transform.Rotate(v31);
					// Id 1 takes its whole row and id 2 its whole column, with 10 * contCount
					// points for each piece newly added.
					for (int j = 0; j < maxW; j++) {
						Animal a = animals[j, an.ay];
						if(allDel.IndexOf(a) == -1){
							allDel.Add(a);
							a.AddScore(10 * contCount);
							score += 10 * contCount;
						}
					}
					break;
					case 2:
					GameObject ani2 = (GameObject)Resources.Load ("Animal/TeXiao");
					Vector3 angles2 = new Vector3(an.transform.position.x, -0.5f, 12f);
					GameObject teXiao2 = (GameObject)Instantiate(ani2, angles2, Quaternion.identity);
					for (int j = 0; j < maxH; j++) {
						Animal a = animals[an.ax, j];
						if(allDel.IndexOf(a) == -1){
							allDel.Add(a);
							a.AddScore(10 * contCount);
							score += 10 * contCount;
						}
					}
					break;
					case 3:
					gameScreen.AddTime(9.9f);
					an.AddScore(40 * contCount);
					score += 40 * contCount;
					break;
					case 4:
					GameObject ani4 = (GameObject)Resources.Load ("Animal/TeXiao");
					Vector3 angles4 = new Vector3(an.transform.position.x, an.transform.position.y, 12f);
					Vector3 v3 = new Vector3(0, 0, 45);
					GameObject teXiao4 = (GameObject)Instantiate(ani4, angles4, Quaternion.identity);
					teXiao4.transform.Rotate(v3);
					teXiao4.GetComponent<TeXiao>().isPlaySound = false;
					angles4 = new Vector3(an.transform.position.x, an.transform.position.y, 12f);
					v3 = new Vector3(0, 0, 135);
					GameObject teXiao41 = (GameObject)Instantiate(ani4, angles4, Quaternion.identity);
					teXiao41.transform.Rotate(v3);
					// Walks each of the four diagonals until an edge. From (2, 3) on a 6x6 board,
					// the up-right walk takes (3, 4) and (4, 5), then stops at the top row.
					int ax = an.ax;
					int ay = an.ay;
					while(ax < maxW -1 && ay < maxH -1){
						ax++;
						ay++;
						if(allDel.IndexOf(GetAnimal(ax, ay)) == -1){
							allDel.Add(GetAnimal(ax, ay));
							GetAnimal(ax, ay).AddScore(10 * contCount);
							score += 10 * contCount;
						}
					}
					ax = an.ax;
					ay = an.ay;
					while(ax < maxW -1 && ay > 0){
						ax++;
						ay--;
						if(allDel.IndexOf(GetAnimal(ax, ay)) == -1){
							allDel.Add(GetAnimal(ax, ay));
							GetAnimal(ax, ay).AddScore(10 * contCount);
							score += 10 * contCount;
						}
					}
					ax = an.ax;
					ay = an.ay;
					while(ax > 0 && ay > 0){
						ax--;
						ay--;
						if(allDel.IndexOf(GetAnimal(ax, ay)) == -1){
							allDel.Add(GetAnimal(ax, ay));
							GetAnimal(ax, ay).AddScore(10 * contCount);
							score += 10 * contCount;
						}
					}
					ax = an.ax;
					ay = an.ay;
					while(ax > 0 && ay < maxH -1){
						ax--;
						ay++;
						if(allDel.IndexOf(GetAnimal(ax, ay)) == -1){
							allDel.Add(GetAnimal(ax, ay));
							GetAnimal(ax, ay).AddScore(10 * contCount);
							score += 10 * contCount;
						}
					}
					an.AddScore(40 * contCount);
					score += 40 * contCount;
					break;
					// Takes every id-5 piece on the board and marks each with isXG, so the XG
					// effect plays before removal.
					case 5:
					xgAnimal = an;
					for (int j = 0; j < maxW; j++) {
						for (int k = 0; k < maxH; k++) {
							if(GetAnimal(j,k).id == 5 && allDel.IndexOf(GetAnimal(j,  k)) == -1){
								isXG = true;
								GetAnimal(j,k).isXG = true;
								allDel.Add(GetAnimal(j,  k));
								GetAnimal(j,k).AddScore(10 * contCount);
								score += 10 * contCount;
							}
						}
					}
					an.AddScore(40 * contCount);
					score += 40 * contCount;
					break;
					case 6:
					GameObject ani6 = (GameObject)Resources.Load ("Animal/Boom3");
					Vector3 angles6 = new Vector3(an.transform.position.x, an.transform.position.y, 12f);
					GameObject boom = (GameObject)Instantiate(ani6, angles6, Quaternion.identity);
					// Takes the 3x3 block around the piece, clamped to the board, so a corner
					// piece covers only 2x2.
					int w1 = an.ax - 1;
					int h1 = an.ay - 1;
					int w2 = an.ax + 1;
					int h2 = an.ay + 1;
					if(w1 < 0){
						w1 = 0;
					}
					if(h1 < 0){
						h1 = 0;
					}
					if(w2 >= maxW){
						w2 = maxW - 1;
					}
					if(h2 >= maxH){
						h2 = maxH - 1;
					}
					for (; w1 <= w2; w1++) {
						for (int k = h1; k <= h2 ; k++) {
							if(allDel.IndexOf(GetAnimal(w1,  k)) == -1){
								allDel.Add(GetAnimal(w1,  k));
								GetAnimal(w1, k).AddScore(10 * contCount);
							}
						}
					}
					an.state = 1;
					an.AddScore(40 * contCount);
					score += 40 * contCount;
					break;
				}
			}
		}
		// For every piece removed normally (state 1 or 2), each orthogonal neighbour in state 3,
		// 4, 7 or 8 is added so DelAnimal hits it. Those added pieces are not in state 1 or 2, so
		// they do not spread the search further.
		for (int j = 0; j < allDel.Count; j++) {
			Animal an = allDel[j] as Animal;
			if(an.state == 1 || an.state == 2){
				if(an.ax + 1 < maxW){
					if(GetAnimal(an.ax + 1, an.ay).state == 7 ||
					   GetAnimal(an.ax + 1, an.ay).state == 8
					   ||GetAnimal(an.ax + 1, an.ay).state == 3 ||
					   GetAnimal(an.ax + 1, an.ay).state == 4 ){
						if(allDel.IndexOf(GetAnimal(an.ax + 1, an.ay)) == -1){
							allDel.Add(GetAnimal(an.ax + 1, an.ay));
						}
					}
				}
				if(an.ax - 1 >= 0 ){
					if(GetAnimal(an.ax - 1, an.ay).state == 7 ||
					   GetAnimal(an.ax - 1, an.ay).state == 8
					   ||GetAnimal(an.ax - 1, an.ay).state == 3 ||
					   GetAnimal(an.ax - 1, an.ay).state == 4 ){
						if(allDel.IndexOf(GetAnimal(an.ax - 1, an.ay)) == -1){
							allDel.Add(GetAnimal(an.ax - 1, an.ay));
						}
					}
				}
				if(an.ay + 1 < maxH){
					if(GetAnimal(an.ax, an.ay+1).state == 7||
					   GetAnimal(an.ax, an.ay+1).state == 8
					   ||GetAnimal(an.ax, an.ay+1).state == 3 ||
					   GetAnimal(an.ax, an.ay+1).state == 4 ){
						if(allDel.IndexOf(GetAnimal(an.ax, an.ay+1)) == -1){
							allDel.Add(GetAnimal(an.ax, an.ay+1));
						}
					}
				}
				if(an.ay - 1 >= 0 ){
					if(GetAnimal(an.ax, an.ay-1).state == 7 ||
					   GetAnimal(an.ax, an.ay-1).state == 8
					   ||GetAnimal(an.ax, an.ay-1).state == 3 ||
					   GetAnimal(an.ax, an.ay-1).state == 4){
						if(allDel.IndexOf(GetAnimal(an.ax, an.ay -1)) == -1){
							allDel.Add(GetAnimal(an.ax, an.ay - 1));
						}
					}
				}
			}
		}
		// With an isXG pass, GetClear waits 0.3 s so the effect from ShowXGTeXiao can play first.
		myDelArray = allDel;
		if(isXG){
			ShowXGTeXiao();
			Invoke("GetClear", 0.3f);
		}else {
			GetClear();
		}
	}

	/// <summary>
	/// Calls init on the loaded prefab with xgAnimal's id, spawns it at that piece, shrinks it to
	/// zero from 0.15 s to 0.35 s, and destroys it at 0.35 s.
	/// </summary>
	void ShowXGTeXiao() {
		GameObject ani = (GameObject)Resources.Load ("Animal/XG");
		ani.GetComponent<XGTeXiao>().init(xgAnimal.id.ToString());
		Vector3 angles = xgAnimal.transform.position;
		GameObject teXiao = (GameObject)Instantiate(ani, angles, Quaternion.identity);
		iTween.scaleTo(teXiao, 0.2f, 0.15f, new Vector3(0f, 0f, 0f));

		Destroy (teXiao, 0.35f);
	}

	/// <summary>
	/// Removes the gathered pieces, then either ends the cascade or schedules the next pass.
	/// </summary>
	void GetClear(){
		ArrayList allDel = myDelArray;
		for (int i = 0; i < allDel.Count; i++) {
			Animal an = allDel[i] as Animal;
			DelAnimal(an);
		}
		// An empty pass ends the cascade. If IsHasDelAnimal finds no possible move, a free
		// reshuffle is scheduled after moveTime + boomTime, by which time isMove has been cleared
		// below.
		if (allDel.Count < 1) {
			if(IsHasDelAnimal()){
			}else {
				Invoke ("ResetAnimals2",  moveTime + boomTime);
			}
			// Stars come from the remaining time: more than 0 gives 1, more than 20% gives 2, more
			// than 40% gives 3. With 30 s left of 60, 30 > 24 gives 3 stars and a bonus of 30 * 50
			// = 1500.
			if(isWin){//GameOver
				GameData.Level ++;
				if(gameScreen.allTime > 0){
					GameData.Star = 1;
				}
				if(gameScreen.allTime > gameScreen.GetAllTime() * 0.2f){
					GameData.Star = 2;
				}
				if(gameScreen.allTime > gameScreen.GetAllTime() * 0.4f){
					GameData.Star = 3;
				}
				GameData.score += (int)(gameScreen.allTime * 50);
				ScoreNum.SetText2(GameData.score.ToString());
				gameScreen.ShowWinScreen();
			}else{
				ShowWZ(contCount);
				contCount = 1;
				isMove = false;
				isDel = false;
			}
		} else {
			// A non-empty pass sets isHasDel, which stops AutoGetClearEnd from undoing the swap
			// that started it.
			if(isTX){
				gril.SetMan(1);
			}else{
				gril.SetMan(2);
			}
			isHasDel = true;
			// The clip index is capped at 6, so delSoundClips needs at least seven entries.
			int teShu = contCount;
			if(teShu >= 6){
				teShu = 6;
			}
			delSound.clip = delSoundClips[teShu];
			if(BeginScene.IsPlay){
				delSound.Play();
			}
			// The next pass comes after moveTime + boomTime + delTime = 0.9 s, which lets the drop
			// tweens from MoveAnimal3 finish first.
			Invoke ("AddHinder",  0.1f);
			Invoke ("AutoGetClear",  moveTime + boomTime + delTime);
		}
		// Points scale with the pass: a second pass that clears 3 pieces adds 3 * 10 * 2 = 60.
		score += allDel.Count * 10 * contCount;
		GameData.score = score;
		if (GameData.score > GameData.maxScore) {
			GameData.maxScore = GameData.score;
			GameData.SetMaxScore(GameData.maxScore);
		}
		if(!isWin){
			ScoreNum.SetText2(GameData.score.ToString());
		}
		// This also runs on the empty pass, so callers must reset contCount to 1 before the next
		// move.
		contCount++;
		CZDelAnimal = null;
		YHDelAnimal = null;
	}

	void ChangeAnimal(){
		isMove = false;
	}

	Animal GetAnimal(int ax, int ay){
		return animals [ax, ay];
	}

	/// <summary>
	/// Spawns a piece directly at a cell. A positive value forces prefab 7 and state 7; otherwise
	/// the kind is random and clamped as in OnCreateGame.
	/// </summary>
	Animal CreateAnimal(int ax, int ay, int value = 0){
		int animalIndex = 1 + (int)(UnityEngine.Random.value * animalMaxIndex);
		if (animalIndex > animalMaxIndex) {
			animalIndex = animalMaxIndex;
		}
		if(value > 0){
			animalIndex = 7;
		}
		animalPrefab = (GameObject)Resources.Load ("Animal/Animal" + animalIndex);
		Vector3 vv = new Vector3 (ax * animalWidth + mw, ay * animalWidth + mh, 11);
		GameObject go = (GameObject)Instantiate (animalPrefab, vv, Quaternion.identity);
		Animal animal = go.GetComponent ("Animal") as Animal;
		animal.transform.parent = this.transform;
		animal.ax = ax;
		animal.ay = ay;
		go.name = string.Empty + animal.ax + animal.ay;

		if (animalIndex == 7) {
			animal.state = 7;
		}
		
		return animal;
	}

	/// <summary>
	/// Creates a goal icon under the canvas. The unit local scale undoes any scaling from
	/// reparenting.
	/// </summary>
	GameObject CreateAnimalIcon(float ax, float ay, int index = 0){
		animalPrefab = (GameObject)Resources.Load ("Animal/AnIcon" + index);
		Vector3 vv = new Vector3 (ax, ay, 10f);
		GameObject go = (GameObject)Instantiate (animalPrefab, vv, Quaternion.identity);
		go.transform.SetParent(canvas.transform);
		go.transform.localScale = Vector3.one;
		return go;
	}

	/// <summary>
	/// Collects the piece at (ax, ay) plus the same-id pieces directly left and right of it. A
	/// piece in state 7 or 8 gives an empty list, so it never starts a run.
	/// </summary>
	ArrayList FindHClear(int ax, int ay, bool isAuto = false){
		Animal  animal = animals [ax, ay];
		ArrayList del = new ArrayList ();
		if (animal.state == 7 ||
			animal.state == 8) {
			return del;
		}
		del.Add (animal);
		int bx = ax;
		int by = ay;
		while(bx > 0){
			bx--;
			if(GetAnimal(bx, by).id != animal.id){
				break;
			}
			GetAnimal(bx, by).isSelect = true;
			del.Add(GetAnimal(bx, by));
		}
		bx = ax;
		while(bx < maxW - 1){
			bx++;
			if(GetAnimal(bx, by).id != animal.id){
				break;
			}
			GetAnimal(bx, by).isSelect = true;
			del.Add(GetAnimal(bx, by));
		}
		return del;
	}
	
	/// <summary>
	/// The vertical counterpart of FindHClear. It walks down and then up from (ax, ay) and stops at
	/// the first different id.
	/// </summary>
	ArrayList FindSClear(int ax, int ay, bool isAuto = false){
		Animal  animal = animals [ax, ay];
		ArrayList del = new ArrayList ();
		if (animal.state == 7 ||
			animal.state == 8) {
			return del;
		}
		del.Add (animal);
		int bx = ax;
		int by = ay;
		while(by > 0){
			by--;
			if(GetAnimal(bx, by).id != animal.id){
				break;
			}
			del.Add(GetAnimal(bx, by));
		}
		by = ay;
		while(by < maxH - 1){
			by++;
			if(GetAnimal(bx, by).id != animal.id){
				break;
			}
			del.Add(GetAnimal(bx, by));
		}
		return del;
	}
	
	/// <summary>
	/// Pieces in state 1, 2 or 7 are really removed. Pieces in state 3 or 4 only reset to 1, and
	/// state 8 only calls SetSD; each of those scores 50.
	/// </summary>
	void DelAnimal(Animal animal){
		Vector3 vv = animal.transform.position;
		if (animal.state == 1 || animal.state == 2 || animal.state == 7) {
			int length = LevelMB.GetLength(0);
			int delIndex = 0;
			// Every goal row whose id matches and still needs pieces is decremented, and an icon
			// flies to it.
			for (int i = 0; i < length; i++) {
				if(LevelMB[i, 0] ==  animal.id && LevelMB[i, 1] > 0){
					delIndex ++;
					LevelMB[i, 1] -- ;
					FlyAnimalIcon(animal.id, i, vv, Icons[i].transform.position);
				}
			}
			if(delIndex > 0 && BeginScene.IsPlay){
				Invoke("PlaySJSound", delTime + boomTime + moveTime - 0.1f);
			}
			if(animal.state == 7){
				HinderCount--;
				score += 50;
				animal.AddScore(50);
			}
			animal.DelMySelf ();
			// AddHinder1 is tried only while IsHinder is set, and the first success clears it.
			// That makes at most one new piece per pass the hinder kind.
			int addHinder = IsHinder ? AddHinder1() : 0;
			Animal newAnimal;
			if(addHinder > 0 && IsHinder){
				IsHinder = false;
				newAnimal = CreateAnimal(animal.ax, maxH, addHinder);
			}else {
				newAnimal = CreateAnimal(animal.ax, maxH, 0);
			}
			
			// The new piece is created one cell above the top (ay = maxH) and then given the top
			// row as its cell, so it tweens down into place.
			newAnimal.ay -= 1;

			// Shifts every piece above the gap down by one, bottom first, so each write fills the
			// slot just vacated. Removing ay 2 in a 6-tall column moves rows 3, 4 and 5 to 2, 3
			// and 4, and the new piece takes row 5. Because each shift updates ay, later removals
			// in the same column use the new positions.
			for (int i = animal.ay + 1; i < maxH; i++) {
				Animal an = animals[animal.ax, i];

				an.ay -= 1;
				animals[an.ax,an.ay] = an; 
				an.name = string.Empty + an.ax + an.ay;
				MoveAnimal3(an);
			}
			animals[newAnimal.ax,newAnimal.ay] = newAnimal;
			newAnimal.name = newAnimal.ax + string.Empty + newAnimal.ay;
			MoveAnimal3(newAnimal);
		}else if(animal.state == 3 || animal.state == 4){
			if(animal.state == 3){
				HinderCount--;
			}
			score += 50;
			animal.AddScore(50);
			animal.SetState(1);
		}else if(animal.state == 8){
			score += 50;
			animal.AddScore(50);
			animal.SetSD();
		}
	}

	/// <summary>
	/// Flies a copy of the goal icon from the removed piece to goal slot ci along a Bezier path
	/// over flyTime - 0.1 = 0.8 s. The goal icon pulses to 1.1 just as the copy arrives and back to
	/// 1 at 0.9 s.
	/// </summary>
	void FlyAnimalIcon(int index, int ci, Vector3 startPos, Vector3 endPos)
	{
		animalPrefab = (GameObject)Resources.Load ("Animal/AnIcon" + index);
		GameObject go = (GameObject)Instantiate (animalPrefab, startPos, Quaternion.identity);
		go.transform.SetParent(MoveIcon.transform);
		go.transform.localScale = Vector3.one;

		Vector3 distance = startPos - endPos;
		float bend = distance.x / 4;
		float flyTime = delTime + boomTime + moveTime;
		// The control point is pulled sideways by half the horizontal distance and down by 0.4;
		// both points are multiplied by 100 before being passed to moveToBezier.
		Vector3[] points = { 
			new Vector3 (startPos.x - bend * 2f, startPos.y - 0.4f, startPos.z) * 100,
			endPos * 100
		};
		iTween.moveToBezier (go, flyTime - 0.1f, 0, points);
		Destroy (go, flyTime - 0.1f);
		iTween.scaleTo (Icons[ci].gameObject, 0.1f, flyTime - 0.1f, new Vector3 (1.1f, 1.1f, 1f));
		iTween.scaleTo (Icons[ci].gameObject, 0.1f, flyTime, new Vector3 (1f, 1f, 1f));
	}

	/// <summary>
	/// Scheduled by DelAnimal for delTime + boomTime + moveTime - 0.1 = 0.8 s, when the flying icon
	/// lands.
	/// </summary>
	void PlaySJSound(){
		GameObject obj = Instantiate<GameObject>(SJSound);
		Destroy (obj, 0.5f);
	}

	/// <summary>
	/// Looks for a possible move in four window shapes: 1x4 vertical, 4x1 horizontal, 3x2 and 2x3.
	/// Any window scoring 3 or more counts as a move. The loop bounds keep every window inside the
	/// board, for example j &lt; maxH - 3 keeps j + 3 &lt;= maxH - 1.
	/// </summary>
	bool IsHasDelAnimal(){
		for (int i = 0; i < maxW; i++) {
			for (int j = 0; j < maxH - 3; j++) {
				int cc = getAnimalCount1(i , j);
				if(cc >= 3){
					return true;
				}
			}
		}

		for (int i = 0; i < maxW - 3; i++) {
			for (int j = 0; j < maxH; j++) {
				int cc = getAnimalCount2(i , j);
				if(cc >= 3){
					return true;
				}
			}
		}

		for (int i = 0; i < maxW - 2; i++) {
			for (int j = 0; j < maxH - 1; j++) {
				int cc = getAnimalCount(i , j);
				if(cc >= 3){
					return true;
				}
			}
		}

		for (int i = 0; i < maxW - 1; i++) {
			for (int j = 0; j < maxH - 2; j++) {
				int cc = getAnimalCount3(i , j);
				if(cc >= 3){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Counts ids over the four cells from (i, j) upward, with a slot per id from 1 to 6. Any cell
	/// with id 7 or 8, or with isMove false, gives 0. When one id fills three or more cells, the
	/// check below returns 4; otherwise 0.
	/// </summary>
	int getAnimalCount1(int i, int j){
		int cc = 0;
		int[] counts = new int[6];
		Animal[] animals1 = new Animal[4];
		int animalIndex = 0;
		for (int k = j; k < j + 4 ; k++) {
			Animal a = GetAnimal(i, k);
			if(a.id == 7 || a.id == 8 || !a.isMove){
				return 0;
			}else {
				animals1[animalIndex] = a;
				animalIndex ++;
				counts[a.id - 1] ++;
			}
		}
		int maxCount = 0;
		int maxId = -1;
		for (int l = 0; l < counts.Length; l++) {
			if(counts[l] > maxCount){
				maxCount = counts[l];
				maxId = l;
			}
		}
		if(maxCount > 2){
			for (int l = 0; l < animals1.Length; l++) {
				Animal aa = animals1[l];
				if(aa.id != maxId){
					if(!aa.isMove){
						return 0;
					}else {
						cc = 4;
					}
				}
			}
		}
		return cc;
	}

	int getAnimalCount2(int i, int j){
		int cc = 0;
		int[] counts = new int[6];
		Animal[] animals1 = new Animal[4];
		int animalIndex = 0;
		for (int k = i; k < i + 4 ; k++) {
			Animal a = GetAnimal(k, j);
			if(a.id == 7 || a.id == 8 || !a.isMove){
				return 0;
			}else {
				animals1[animalIndex] = a;
				animalIndex ++;
				counts[a.id - 1] ++;
			}
		}
		int maxCount = 0;
		int maxId = -1;
		for (int l = 0; l < counts.Length; l++) {
			if(counts[l] > maxCount){
				maxCount = counts[l];
				maxId = l;
			}
		}
		if(maxCount > 2){
			for (int l = 0; l < animals1.Length; l++) {
				Animal aa = animals1[l];
				if(aa.id != maxId){
					if(!aa.isMove){
						return 0;
					}else {
						cc = 4;
					}
				}
			}
		}
		return cc;
	}

	/// <summary>
	/// Checks the 3x2 block of columns i to i+2 and rows j and j+1. The most common id must appear
	/// at least three times, in three different columns.
	/// </summary>
	int getAnimalCount(int i, int j){
		int[] counts = new int[6];
		Animal[] animals1 = new Animal[6];
		int animalIndex = 0;
		for (int k = i; k <= i + 2; k++) {
			Animal a = GetAnimal(k, j);
			if(a.id == 7 || a.id == 8 || !a.isMove){
				return 0;
			}else {
				counts[a.id - 1] ++;
				animals1[animalIndex] = a;
				animalIndex ++;
			}
		}

		for (int k = i; k <= i + 2; k++) {
			Animal a = GetAnimal(k, j + 1);
			if(a.id == 7 || a.id == 8 || !a.isMove){
				return 0;
			}else {
				counts[a.id - 1] ++;
				animals1[animalIndex] = a;
				animalIndex ++;
			}
		}
		
		int maxCount = 0;
		int maxId = -1;
		for (int k = 0; k < counts.Length; k++) {
			if(counts[k] > maxCount){
				maxCount = counts[k];
				maxId = k + 1;
			}
		}
		if (maxCount < 3) {
			return 0;
		}

		ArrayList an = new ArrayList();
		
		for (int k = 0; k < animals1.Length; k++) {
			Animal a = animals1[k];
			if(a.id == maxId){
				an.Add(a);
			}
		}

		// Keeps one piece per column. Row j pieces come first in animals1, so they are preferred.
		ArrayList pjAN = new ArrayList();
		ArrayList jhAX = new ArrayList();
		for (int k = 0; k < an.Count; k++) {
			Animal an2 = an[k] as Animal;
			if(jhAX.IndexOf(an2.ax) == -1){
				pjAN.Add(an2);
				jhAX.Add(an2.ax);
			}
		}
		if (pjAN.Count < 3) {
			return 0;
		}
		if (pjAN.Count > 3) {
			return 4;
		}
		ArrayList jhSY = new ArrayList();
		ArrayList jhSN = new ArrayList();
		for (int k = 0; k < pjAN.Count; k++) {
			Animal an2 = pjAN[k] as Animal;
			if(an2.ay == j){
				jhSY.Add(an2);
			}else {
				jhSN.Add(an2);
			}
		}
		// If exactly one of the three is in row j, the cell above it is tested; otherwise the
		// first in row j+1 is tested against the cell below it. Example: row j holds 2,5,2 and row
		// j+1 holds 1,2,3. The middle 2 is tested against the 5 below it, and swapping them makes
		// 2,2,2 in row j.
		int xy = -1;
		Animal an5 = jhSN[0] as Animal;
		if(jhSY.Count == 1){
			xy = 1;
			an5 = jhSY[0] as Animal;
		}
		Animal a5 = GetAnimal(an5.ax, an5.ay + xy);
		if(a5.id == 7 || a5.id == 8 || !a5.isMove){
			return 0;
		}else {
			return 4;
		}
	}
	
	/// <summary>
	/// The transposed form of getAnimalCount: a 2x3 block of columns i and i+1, rows j to j+2. It
	/// groups by row and tests the cell to the side.
	/// </summary>
	int getAnimalCount3(int i, int j){
		int[] counts = new int[6];
		Animal[] animals1 = new Animal[6];
		int animalIndex = 0;
		for (int k = j; k <= j + 2; k++) {
			Animal a = GetAnimal(i, k);
			if(a.id == 7 || a.id == 8 || !a.isMove){
				return 0;
			}else {
				counts[a.id - 1] ++;
				animals1[animalIndex] = a;
				animalIndex ++;
			}
		}
		
		for (int k = j; k <= j + 2; k++) {
			Animal a = GetAnimal(i + 1, k);
			if(a.id == 7 || a.id == 8 || !a.isMove){
				return 0;
			}else {
				counts[a.id - 1] ++;
				animals1[animalIndex] = a;
				animalIndex ++;
			}
		}
		
		int maxCount = 0;
		int maxId = -1;
		for (int k = 0; k < counts.Length; k++) {
			if(counts[k] > maxCount){
				maxCount = counts[k];
				maxId = k + 1;
			}
		}
		if (maxCount < 3) {
			return 0;
		}
		
		ArrayList an = new ArrayList();
		
		for (int k = 0; k < animals1.Length; k++) {
			Animal a = animals1[k];
			if(a.id == maxId){
				an.Add(a);
			}
		}
		
		ArrayList pjAN = new ArrayList();
		ArrayList jhAX = new ArrayList();
		for (int k = 0; k < an.Count; k++) {
			Animal an2 = an[k] as Animal;
			if(jhAX.IndexOf(an2.ay) == -1){
				pjAN.Add(an2);
				jhAX.Add(an2.ay);
			}
		}
		if (pjAN.Count < 3) {
			return 0;
		}
		if (pjAN.Count > 3) {
			return 4;
		}
		ArrayList jhSY = new ArrayList();
		ArrayList jhSN = new ArrayList();
		for (int k = 0; k < pjAN.Count; k++) {
			Animal an2 = pjAN[k] as Animal;
			if(an2.ax == i){
				jhSY.Add(an2);
			}else {
				jhSN.Add(an2);
			}
		}
		int xy = -1;
		Animal an5 = jhSN[0] as Animal;
		if(jhSY.Count == 1){
			xy = 1;
			an5 = jhSY[0] as Animal;
		}
		Animal a5 = GetAnimal(an5.ax + xy, an5.ay );
		if(a5.id == 7 || a5.id == 8 || !a5.isMove){
			return 0;
		}else {
			return 4;
		}
	}

	/// <summary>
	/// Paid reshuffle: it spends one GameData.SXCount and calls gameScreen.ShowCPScreen instead
	/// when none is left. It is refused while any move or cascade runs.
	/// </summary>
	public void ResetAnimals(){
		Debug.Log (isMove);
		if (isMove) {
			return;
		}
		if (GameData.SXCount <= 0) {
			gameScreen.ShowCPScreen();
			return;
		}
		Umeng.GA.Use("重排道具", 1, 0);
		GameData.SXCount --;
		SetNums();
		GameData.DJSX ++;
		isMove = true;
		ArrayList allAnimal = new ArrayList();
		for (int i = 0; i < maxW; i++) {
			for (int j = 0; j < maxH; j++) {
				allAnimal.Add(GetAnimal(i, j));
			}
		}
		// After shuffling, the list is dealt back column by column. Each piece gets new ax and ay
		// and its grid slot, and a clear pass runs after the tween to handle any runs the shuffle
		// made.
		ArrayListShuffle (allAnimal);

		int ss1 = 0;
		for (int i = 0; i < maxW; i++) {
			for (int j = 0; j < maxH; j++) {
				Animal animal = allAnimal[ss1] as Animal;
				animal.ax = i;
				animal.ay = j;
				Vector3 v = new Vector3(animal.ax * animalWidth + mw, animal.ay * animalWidth + mh, 10);
				iTween.moveTo(animal.gameObject, moveTime, 0, v);
				animals[i, j] = animal;
				ss1 ++;
			}
		}
		Invoke ("AutoGetClear", moveTime);
	}

	/// <summary>
	/// Free reshuffle, identical apart from the cost; GetClear schedules it when no move is left.
	/// </summary>
	public void ResetAnimals2(){
		if (isMove) {
			return;
		}
		isMove = true;

		ArrayList allAnimal = new ArrayList();
		for (int i = 0; i < maxW; i++) {
			for (int j = 0; j < maxH; j++) {
				allAnimal.Add(GetAnimal(i, j));
			}
		}
		ArrayListShuffle (allAnimal);
		
		int ss1 = 0;
		for (int i = 0; i < maxW; i++) {
			for (int j = 0; j < maxH; j++) {
				Animal animal = allAnimal[ss1] as Animal;
				animal.ax = i;
				animal.ay = j;
				Vector3 v = new Vector3(animal.ax * animalWidth + mw, animal.ay * animalWidth + mh, 10);
				iTween.moveTo(animal.gameObject, moveTime, 0, v);
				animals[i, j] = animal;
				ss1 ++;
			}
		}
		Invoke ("AutoGetClear", moveTime);
	}

	/// <summary>
	/// Swaps each position with one chosen at random from the whole list.
	/// </summary>
	void ArrayListShuffle(ArrayList allAnimal){
		int n = allAnimal.Count;
		for (int i = 0; i < n; i++) {
			int radIndex = UnityEngine.Random.Range(0, n);
			ArraySwap(allAnimal, i, radIndex);
		}
	}

	void ArraySwap(ArrayList allAnimal, int i, int j){
		object obj = allAnimal [i];
		allAnimal [i] = allAnimal [j];
		allAnimal [j] = obj;
	}

	/// <summary>
	/// Toggles the hammer. Pressing it while armed refunds the charge. Arming it refunds an armed
	/// IsChange tool first, and fails to gameScreen.ShowCZScreen when GameData.CZCount is 0.
	/// </summary>
	public void CZAnimal(){
		if (czDel) {
			GameData.DJCZ--;
			czDel = false;
			GameData.CZCount ++;
			gameScreen.SetHammer(false);
			SetNums();
			return;
		} else if(IsChange){
			GameData.YHCount ++;
			IsChange = false;
			gameScreen.SetChange(false);
		}
		if (GameData.CZCount <= 0) {
			gameScreen.ShowCZScreen();
			return;
		}
		GameData.CZCount --;
		GameData.DJCZ ++;
		czDel = true;
		gameScreen.SetHammer(true);
		SetNums();
	}

	/// <summary>
	/// Mirror of CZAnimal for the IsChange tool, using GameData.YHCount and
	/// gameScreen.ShowXGScreen, and refunding an armed hammer first.
	/// </summary>
	public void IsChangeAnimal(){
		if (IsChange) {
			GameData.YHCount ++;
			GameData.DJQH --;
			IsChange = false;
			gameScreen.SetChange(false);
			SetNums();
			return;
		} else if(czDel){
			GameData.CZCount ++;
			czDel = false;
			gameScreen.SetHammer(false);
		}
		if (GameData.YHCount <= 0) {
			gameScreen.ShowXGScreen();
			return;
		}
		GameData.DJQH ++;
		GameData.YHCount --;
		SetNums();
		IsChange = true;
		gameScreen.SetChange(true);
	}

	/// <summary>
	/// Runs 0.1 s after each clearing pass, only while HinderCount is below the cap, and acts on
	/// 35% of calls.
	/// </summary>
	void AddHinder()
	{
		if (HinderCount >= MaxHinderCount) {
			return;
		}
		if (UnityEngine.Random.value < 0.35f) {
				// IceCount becomes 5 if any piece is already in state 4, which blocks a new ice
				// line below.
				IceCount = 0;
				for (int i = 0; i < maxW; i++) {
					for (int j = 0; j < maxH; j++) {
						Animal aaa = GetAnimal (i, j);
						if(aaa.state == 4){
							IceCount = 5;
						}
					}
				}
				float r1 = UnityEngine.Random.value;
				// A roll in [0.6, 0.95) puts one random cell into state 3. Cells in state 2 or
				// with id 7 are skipped, but the sound still plays.
				if( r1 >= 0.6 && r1 < 0.95){
					int xx = UnityEngine.Random.Range(0, maxW);
					int yy = UnityEngine.Random.Range(0, maxH);
					if(animals[xx, yy].state != 2 && animals[xx, yy].id != 7){
						animals [xx, yy].SetState (3);
						HinderCount ++;
						LLCount++;
					}
					if(BeginScene.IsPlay){
						GameObject soundPrefab = (GameObject)Resources.Load("Sound/IceSound1");
						GameObject obj = Instantiate<GameObject>(soundPrefab);
						Destroy (obj, 0.5f);
					}
				} else if(r1 <= GameData.Level * 0.01f && IceCount < 1){
					HinderCount += 8;
					IceCount ++;
					if(UnityEngine.Random.value > 0.5f){
						IceXY = 1;
					}else {
						IceXY = 2;
					}
					Invoke ("SetIce", moveTime);
				}
		}
	}

	/// <summary>
	/// Freezes a whole random column (IceXY 1) or row (otherwise) to state 4, skipping cells in
	/// state 2 or with id 7.
	/// </summary>
	void SetIce(){
		if(BeginScene.IsPlay){
			GameObject soundPrefab = (GameObject)Resources.Load("Sound/IceSound1");
			GameObject obj = Instantiate<GameObject>(soundPrefab);
			Destroy (obj, 0.5f);
		}
		if (IceXY == 1) {
			IceIndex = UnityEngine.Random.Range(0, maxW);
			for (int i = 0; i < maxH; i++) {
				if(animals[IceIndex, i].state != 2 && animals[IceIndex, i].id != 7){
					animals [IceIndex, i].SetState (4);
				}
			}
		} else {
			IceIndex = UnityEngine.Random.Range(0, maxH);
			for (int i = 0; i < maxW; i++) {
				if(animals[i, IceIndex].state != 2 && animals[i, IceIndex].id != 7){
					animals [i, IceIndex].SetState (4);
				}
			}
		}
	}

	/// <summary>
	/// Gives 1 with chance 0.5 * 0.3 = 15% while under the cap, which makes DelAnimal spawn a
	/// state-7 piece.
	/// </summary>
	int AddHinder1()
	{
		if (UnityEngine.Random.value < 0.5f && HinderCount < MaxHinderCount) {
			float r1 = UnityEngine.Random.value;
			if( r1 < 0.3){
				HinderCount ++;
				DGCount ++;
				return 1;
			}
		}
		return 0;
	}

	void PlayAddSound(){
		GameObject prefab = (GameObject)Instantiate(addSoundPrefab, Vector3.zero, Quaternion.identity);
		Destroy (prefab, 0.5f);
	}

	/// <summary>
	/// Shows "X" for an empty tool count and writes all four counts to PlayerPrefs, so every call
	/// saves inventory changes.
	/// </summary>
	public void SetNums(){
		HammerNum.SetText2 (GameData.CZCount == 0 ? "X" : GameData.CZCount.ToString());
		HourglassNum.SetText2 (GameData.SLCount == 0 ? "X" : GameData.SLCount.ToString());
		RefreshNum.SetText2 (GameData.SXCount == 0 ? "X" : GameData.SXCount.ToString());
		ChangeNum.SetText2 (GameData.YHCount == 0 ? "X" : GameData.YHCount.ToString());
		PlayerPrefs.SetInt ("CZCount", GameData.CZCount);
		PlayerPrefs.SetInt ("SLCount", GameData.SLCount);
		PlayerPrefs.SetInt ("SXCount", GameData.SXCount);
		PlayerPrefs.SetInt ("YHCount", GameData.YHCount);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Goal total is 30 + level * 6. The hinder cap uses maxH twice: a 6-row board gives (int)(36 *
	/// 4 * 0.05) = 7.
	/// </summary>
	int[,] GetLevelCount(int level){
		int count = GetUpLevelCount (level);
		int index = 4;

		MaxHinderCount = (int)(maxH * maxH * index * 0.05) ;

		int[,] count1 = new int[index, 2];
		SetIndex(count1, index, count);
		return count1;
	}

	int GetUpLevelCount(int level, int c = 30){
		return c + level * 6;
	}

	/// <summary>
	/// Assigns the first four ids of the sorted list to the four goals, so animalMaxIndex must be
	/// at least 4.
	/// </summary>
	void SetIndex(int[,] count, int index, int c){
		ArrayList indexl = new ArrayList ();
		for (int i = 1; i <= animalMaxIndex; i++) {
			indexl.Add (i);
		}
		indexl.Sort (new MyCompare ());

		int ci;
		for (int i = 0; i < index; i++) {
			// Each goal but the last takes a random count from animalMaxIndex up to, but not
			// including, half of what remains; the last takes the rest. With c 90 and 4 kinds: 20,
			// then 10 from 70, then 25 from 60, leaving 35 for the last.
			ci = UnityEngine.Random.Range(animalMaxIndex, (int)(c * 0.5f));
			if(i == index - 1){
				ci = c;
			}
			c -= ci;
			count[i, 0] = (int)indexl[i];
			count[i, 1] = ci;
		}
	}

	/// <summary>
	/// Shows each remaining goal count, with negatives shown as 0 and a finished goal as "D". The
	/// first time all four reach 0, it shows the win banner and sets GameData.State to 2, which
	/// stops Update's input.
	/// </summary>
	void IsWin()
	{
		int cCount = 0;
		for (int i = 0; i < LevelMB.GetLength(0); i++) {
			int c = LevelMB[i, 1];
			if(c < 0){
				c = 0;
			}
			string s1 = c.ToString();
			if(c == 0){
				s1 = "D";
			}
			Nums[i].SetText2 (s1);
			if(LevelMB[i, 1] > 0){
				cCount ++;
			}
		}
		if (cCount == 0 && !isWin) {
			ShowWZ(-1);
			isWin = true;
			GameData.State = 2;
		}
	}

	/// <summary>
	/// Hides both cascade banners, then shows Img_SL for -1, Img_BC for 3, or Img_TB for more than
	/// 3. For other counts nothing becomes visible, though Img_BC's animator is still restarted.
	/// </summary>
	void ShowWZ(int count){
		Img_BC.gameObject.SetActive (false);
		Img_TB.gameObject.SetActive (false);
		Image img = Img_BC;
		if(count == -1){
			img = Img_SL;
			Img_SL.gameObject.SetActive(true);
		}
		if (count == 3) {
			Img_BC.gameObject.SetActive (true);
		} else if(count > 3){
			img = Img_TB;
			Img_TB.gameObject.SetActive (true);
		}
		img.GetComponent<Animator>().Play(0);
	}
}
