// One short test for each job of shared/JOBS.md, run through the Player as a user would.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test works inside a using Session, and prefs are given as "key\tvalue" strings, the line
/// form that PlayerPrefs.Use reads; the Tutorial steps above are split at index 5 by one test so
/// that a stray tap can be inserted mid-way.
/// </summary>
public class JobTests
{
    // The tutorial after BeginGame: a swap, the hammer, the colour pick, the refresh and a swap, the special fired.
    public static readonly string[] Tutorial = {
        "wait 1", "drag 53 54", "wait 5", "tap 43", "wait 4", "tap 43", "wait 5",
        "press Learn ResetAnimals", "wait 2", "drag 33 43", "wait 4", "drag 23 24", "wait 6", "drag 43 53", "wait 4" };

    [Fact]
    public void Start_OpensTheMenu_PlaysMusic_AndReadsBackWhatWasSaved()
    {
        // The saved counts and date must come back through GameData exactly as written, which
        // checks that the prefs file is read at start.
        using (new Session(false, "CZCount\t5", "SLCount\t0", "SXCount\t7", "YHCount\t1", "LoginDay\t4", "DayString\t12/10/2026"))
        {
            Assert.Equal("BeginScene", Host.sceneName);
            Assert.True(Session.Obj("BgSound").GetComponent<AudioSource>().isPlaying);
            Assert.Equal(new object[] { 5, 0, 7, 1, 4, "12/10/2026" },
                new object[] { GameData.CZCount, GameData.SLCount, GameData.SXCount, GameData.YHCount, GameData.LoginDay, GameData.DayString });
            // With IsPlay off, reloading BeginScene and running one 0.02-second frame must leave
            // the background music silent.
            BeginScene.IsPlay = false;
            Host.LoadScene("BeginScene");
            Host.Frame(0.02f);
            Assert.False(Session.Obj("BgSound").GetComponent<AudioSource>().isPlaying);
        }
    }

    [Fact]
    public void BeginGame_OpensTheTutorialOnTheFirstRun_ThenALevel()
    {
        using (Session s = new Session())
        {
            // A Session made without true goes from BeginGame to the Learn scene with level 0; one
            // made with true goes straight to Game.
            s.Run("press ButtonEvent BeginGame");
            Assert.Equal("Learn", Host.sceneName);
            Assert.Equal(0, GameData.Level);
        }
        using (Session s = new Session(true))
        {
            s.Run("press ButtonEvent BeginGame");
            Assert.Equal("Game", Host.sceneName);
        }
    }

    [Fact]
    public void LoadMap_OpensTheTutorialOnTheFirstRun_ThenLoadSceneAndTheMap()
    {
        using (Session s = new Session())
        {
            s.Run("press ButtonEvent LoadMap");
            Assert.Equal("Learn", Host.sceneName);
        }
        using (Session s = new Session(true))
        {
            s.Run("press ButtonEvent LoadMap");
            Assert.Equal("LoadScene", Host.sceneName);
            // 0.1 seconds is five frames, enough for LoadScene's Start to ask for the Map scene
            // through Application.LoadLevel.
            s.Run("wait 0.1");
            Assert.Equal("Map", Host.sceneName);
        }
    }

    [Fact]
    public void MoreGame_OpensTheAddressFromTheAddressFile()
    {
        using (Session s = new Session())
        {
            s.Run("press ButtonEvent MoreGame");
            // The expected address comes from iosurl.xml beside the test binaries, and the stub's
            // OpenURL prints it followed by a newline.
            string address = XElement.Load(Path.Combine(AppContext.BaseDirectory, "iosurl.xml")).Value;
            Assert.Contains("OpenURL: " + address + "\n", s.Out.ToString());
            Assert.Equal(1, GameData.M);
        }
    }

    [Fact]
    public void GameCenter_AsksThePlatformForTheLeaderboard()
    {
        using (Session s = new Session())
        {
            s.Run("press ButtonEvent GameCenter");
            Assert.Contains("Social: ShowLeaderboardUI", s.Out.ToString());
        }
    }

    [Fact]
    public void Tutorial_GuidesEachStep_ThenTheHourglassSavesAndOpensTheMap()
    {
        using (Session s = new Session())
        {
            s.Run("press ButtonEvent BeginGame", "wait 0.5");
            Assert.InRange(Session.Obj("Hand").transform.position.y, -0.8f, -0.1f);
            s.Run("wait 2");
            Assert.Null(Session.Obj("Hand"));
            // Tutorial[..5] runs "wait 1" through "wait 4" after the first hammer tap, and
            // Tutorial[5..] resumes with the second "tap 43", so the raw tap at screen point (0,
            // 0) below falls between the two.
            s.Run(Tutorial[..5]);
            Host.MouseDown(Vector3.zero);   // a tap below the board while the colour pick is on
            s.Run("wait 0.1");
            Host.MouseUp(Vector3.zero);
            s.Run("wait 0.1");
            s.Run(Tutorial[5..]);
            // Press prints any exception a handler throws with an "Exception:" prefix, so the
            // absence of that prefix shows that no tutorial step threw.
            Assert.DoesNotContain("Exception", s.Out.ToString());
            s.Run("press Learn AddTime", "wait 1");
            Assert.Equal("Map", Host.sceneName);
            Assert.True(PlayerPrefs.HasKey("IsFrist"));
            Assert.Equal(1, GameData.Level);
        }
    }

    [Fact]
    public void Map_ShowsOpenedLevelsWithStars_Scrolls_AndPlaysALevel()
    {
        // "3-2-0-" opens three levels with 3, 2 and 0 stars; the fourth stays locked, which the
        // array records as -1.
        using (Session s = new Session(true, "MapData\t3-2-0-"))
        {
            s.Run("press ButtonEvent LoadMap", "wait 0.1");
            int[] stars = new int[4];
            for (int i = 0; i < 4; i++)
            {
                MapBtn btn = Session.Obj("Btn" + (i + 1)).GetComponent<MapBtn>();
                stars[i] = btn.GetComponent<Button>().interactable ? Array.FindAll(btn.Stars, star => star.enabled).Length : -1;
            }
            Assert.Equal(new[] { 3, 2, 0, -1 }, stars);
            float y = Session.Obj("MapLayer").transform.localPosition.y;
            s.Run("drag Btn1 Btn3", "wait 0.6");
            Assert.NotEqual(y, Session.Obj("MapLayer").transform.localPosition.y);
            s.Run("press GameMap ShowScreen THLB");
            Assert.NotNull(Session.Obj("THLB"));
            // Btn4 is locked, so Press refuses it with "is shut" and the scene must still be Map.
            s.Run("press GameMap HideScreen THLB", "press GameMap LoadGame Btn4");
            Assert.Null(Session.Obj("THLB"));
            Assert.Equal("Map", Host.sceneName);
            s.Run("press GameMap LoadGame Btn3", "wait 0.1");
            Assert.Equal("Game", Host.sceneName);
            Assert.Equal("03", Session.Text("Level"));
            // Returns to the map directly through the host, without any command.
            Host.LoadScene("Map");
            s.Run("press GameMap BackHome");
            Assert.Equal("BeginScene", Host.sceneName);
        }
    }

    [Fact]
    public void DailyReward_GivesTheDaysToolsOnceADay_AndSavesThem()
    {
        // An old DayString makes today's reward claimable; LoginDay 2 should show Day1's image and
        // hide Day2's.
        using (Session s = new Session(true, "DayString\t1/1/2000", "LoginDay\t2"))
        {
            s.Run("press ButtonEvent LoadMap", "wait 0.1", "press GameMap ShowLoginPage");
            Assert.Equal(new[] { true, false }, new[] { Session.Obj("Day1") != null && Session.Obj("Day1").GetComponent<Image>().enabled, Session.Obj("Day2").GetComponent<Image>().enabled });
            s.Run("press GameMap ShowLQ", "wait 1");
            Assert.Equal(4, GameData.SXCount);
            // The prefs are read back at once, so the claim must be saved as it happens, not only
            // at quit.
            Assert.Equal(new[] { 3, 4 }, new[] { PlayerPrefs.GetInt("LoginDay"), PlayerPrefs.GetInt("SXCount") });
            Assert.Null(Session.Obj("Login"));
            // A second claim on the same day must leave SXCount at 4.
            s.Run("press GameMap ShowLoginPage", "press GameMap ShowLQ", "wait 1");
            Assert.Equal(4, GameData.SXCount);
        }
    }

    [Fact]
    public void Level_DealsABoardWithGoals_AndAMatchScoresAndCountsDown()
    {
        using (Session s = Session.InGame())
        {
            Animal[,] board = Session.Board;
            Assert.Equal(new[] { 6, 6 }, new[] { board.GetLength(0), board.GetLength(1) });
            // A fresh level deals only ids 1 to 4 and 7.
            Assert.All(Flat(board), a => Assert.True(a.id <= 4 || a.id == 7));
            // The goals array is read from the game's private LevelMB field, so later reads see
            // the game's counts as long as it updates that array in place.
            int[,] goals = Session.Get<int[,]>(Find<Game>(), "LevelMB");
            IComparer order = new MyCompare();
            for (int a = 1; a <= 4; a++)
                for (int b = 1; b <= 4; b++)
                    Assert.Equal(a == b ? 0 : -order.Compare(b, a), order.Compare(a, b));
            int g = 0;
            while (goals[g, 1] < 3) g++;
            int colour = goals[g, 0], left = goals[g, 1], score = GameData.score;
            Session.PaintRow(colour);
            s.Run("drag 21 20");
            s.Idle();
            // The swap of cells (2,1) and (2,0) must add at least 30 points and take at least
            // three pieces off the goal.
            Assert.True(GameData.score >= score + 30);
            Assert.Equal(GameData.score.ToString(), Session.Text("Score"));
            Assert.True(goals[g, 1] <= left - 3);
            // A goal label shows the count still left, or "D" once it reaches zero or below.
            Assert.Equal(goals[g, 1] > 0 ? goals[g, 1].ToString() : "D", Session.Text("Goal" + (g + 1)));
        }
    }

    [Fact]
    public void Tools_HammerColourPickRefreshAndHourglass_DoTheirWork_AndCount()
    {
        using (Session s = Session.InGame())
        {
            // Two presses of CZAnimal with no tap between them must leave DJCZ at 0.
            s.Run("press Game CZAnimal", "press Game CZAnimal");
            Assert.Equal(0, GameData.DJCZ);
            Animal hit = Session.Board[2, 3];
            s.Run("press Game CZAnimal", "tap 23", "wait 1");
            Assert.True(hit == null);
            s.Idle();
            Animal[,] board = Session.Board;
            int colour = board[0, 0].id;
            Animal[] same = Array.FindAll(Flat(board), a => a.id == colour);
            s.Run("press Game IsChangeAnimal", "tap 00");
            Assert.Equal("animal" + colour, Find<XGTeXiao>().GetComponent<SpriteRenderer>().sprite.name);
            s.Run("wait 1");
            Assert.All(same, a => Assert.True(a == null));
            s.Idle();
            Animal[] before = Flat(Session.Board);
            s.Run("press Game ResetAnimals");
            // Assert.NotEqual compares the two arrays element by element, so at least one cell
            // must hold a different Animal after the refresh.
            Assert.NotEqual(before, Flat(Session.Board));
            s.Idle();
            // From 20 seconds, AddTime adds 10, less the one 0.02-second frame that Press runs,
            // giving 29.98, inside the range asserted below.
            Find<GameScreen>().allTime = 20;
            s.Run("press GameScreen AddTime");
            Assert.InRange(Find<GameScreen>().allTime, 29.9f, 30f);
            Assert.Equal(new[] { "1", "2", "1", "1" }, new[] { Session.Text("HammerNum"), Session.Text("HourglassNum"), Session.Text("RefreshNum"), Session.Text("ChangeNum") });
            // Each tool's label and its saved count must agree after one use of each.
            Assert.Equal(new[] { 1, 2, 1, 1 }, new[] { PlayerPrefs.GetInt("CZCount"), PlayerPrefs.GetInt("SLCount"), PlayerPrefs.GetInt("SXCount"), PlayerPrefs.GetInt("YHCount") });
        }
    }

    [Fact]
    public void Timer_AtZeroOffersSaveMe_YesAddsTime_NoEndsTheGameWithTheScore()
    {
        using (Session s = Session.InGame("Gold\t100", "MaxScore\t99999"))
        {
            // 40 seconds is 2000 frames, long enough for the level timer to reach zero and bring
            // up SaveMe.
            s.Run("wait 40");
            Assert.NotNull(Session.Obj("SaveMe"));
            s.Run("press GameScreen SaveMeYes");
            Assert.Null(Session.Obj("SaveMe"));
            Assert.InRange(Find<GameScreen>().allTime, 9f, 10f);
            Assert.Equal(2, GameData.SLCount);
            // Refusing the second SaveMe ends the game; the Over popup must show this game's score
            // and GameData.maxScore.
            s.Run("wait 10", "press GameScreen SaveMeNo");
            Assert.NotNull(Session.Obj("Over"));
            Assert.Equal(new[] { GameData.score.ToString(), GameData.maxScore.ToString() }, new[] { Session.Text("OverScore"), Session.Text("OverBest") });
            Assert.Equal(1, GameData.O);
        }
    }

    [Fact]
    public void Win_ShowsTheScore_SavesTheStars_OpensTheNextLevel()
    {
        using (Session s = Session.InGame())
        {
            s.PlayToWin();
            Assert.NotNull(Session.Obj("Win"));
            Assert.Equal(Session.Text("Score"), Session.Text("WinScore"));
            Assert.True(int.Parse(Session.Text("WinScore")) > GameData.score);
            // Winning level 1 saves its stars followed by "0-" for level 2, now open with no
            // stars, in the same form as the "3-2-0-" used by the map test.
            Assert.Equal(GameData.Star + "-0-", PlayerPrefs.GetString("MapData"));
            Assert.InRange(GameData.Star, 1, 3);
            s.Run("press GameScreen NextLevel", "wait 0.1");
            Assert.Equal("02", Session.Text("Level"));
            // The next level must start from a private score of 0.
            Assert.Equal(0, Session.Get<int>(Find<Game>(), "score"));
        }
    }

    [Fact]
    public void Pause_StopsTheClock_AndSoundTurnsOffAndOn()
    {
        using (Session s = Session.InGame())
        {
            s.Run("press GameButtonEvent PauseGame");
            float time = Find<GameScreen>().allTime;
            // With timeScale at 0, two seconds of frames must leave allTime unchanged.
            s.Run("wait 2");
            Assert.Equal(time, Find<GameScreen>().allTime);
            Assert.Equal(0, Time.timeScale);
            Assert.NotNull(Session.Obj("Pause"));
            s.Run("press GameButtonEvent SetSoundPlay");
            Assert.False(BeginScene.IsPlay);
            Assert.False(Session.Obj("BgSound").GetComponent<AudioSource>().isPlaying);
            // Press asks every ButtonClickSound to play before invoking the handler, so a silent
            // ClickSound after this press shows that the click sound stays off while sound is off.
            s.Run("press GameButtonEvent ResetGame", "wait 0.1", "press Game CZAnimal");
            Assert.False(Session.Obj("ClickSound").GetComponent<AudioSource>().isPlaying);
            Assert.False(Session.Obj("BgSound").GetComponent<AudioSource>().isPlaying);
            s.Run("press GameButtonEvent PauseGame", "press GameButtonEvent SetSoundPlay", "press GameButtonEvent ResumeGame");
            Assert.True(BeginScene.IsPlay);
            Assert.True(Session.Obj("BgSound").GetComponent<AudioSource>().isPlaying);
            time = Find<GameScreen>().allTime;
            s.Run("wait 1");
            Assert.True(Find<GameScreen>().allTime < time);
        }
    }

    /// <summary>
    /// A native hook of the store under test; per the asserts, setting 1 makes the next purchase
    /// report paid.
    /// </summary>
    [DllImport("__Internal")]
    static extern void StoreSetPaid(int paid);

    [Fact]
    public void Purchase_ReachesTheStore_WhichAnswersUnpaid()
    {
        using (Session s = Session.InGame())
        {
            bool? paid = null;
            string reason = null;
            IAP.purchaseConsumableProduct("tools", (ok, why) => { paid = ok; reason = why; });
            s.Run("wait 0.1");
            Assert.False(paid);
            Assert.Contains("payment not completed", reason);
            IAP.restoreProduct((ok, why) => { paid = ok; reason = why; });
            s.Run("wait 0.1");
            Assert.Contains("nothing to restore", reason);
            // The finally block puts the store back to unpaid even if the wait throws, so later
            // tests see the default answer.
            StoreSetPaid(1);
            try
            {
                IAP.purchaseConsumableProduct("tools", (ok, why) => { paid = ok; reason = why; });
                s.Run("wait 0.1");
            }
            finally { StoreSetPaid(0); }
            Assert.True(paid);
        }
    }

    [Fact]
    public void PlayReport_HoldsTheSessionsFigures_AndResetsItsCounters()
    {
        using (Session s = Session.InGame())
        {
            // One hammer press and one MoreGame press should appear in the report as DJ锤子:1 and
            // M:1.
            s.Run("press Game CZAnimal", "press GameButtonEvent MoreGame", "wait 2");
            string report = GameData.GetData();
            Assert.Contains("DJ锤子:1,", report);
            Assert.Contains(",S:" + GameData.maxScore + ",T:", report);
            Assert.Contains(",M:1,", report);
            Assert.Contains(",E:" + GameData.score + ",", report);
            // GetData must also zero the counters it reports and empty the string E.
            Assert.Equal(new[] { 0, 0 }, new[] { GameData.DJCZ, GameData.M });
            Assert.Equal(string.Empty, GameData.E);
        }
    }

    static T Find<T>() where T : UnityEngine.Object { return Session.Find<T>(); }

    /// <summary>
    /// foreach over a two-dimensional array runs with the last index fastest, so a 6 by 6 board
    /// gives 36 entries with (x, y) at index x * 6 + y, and two flattened boards compare cell by
    /// cell.
    /// </summary>
    public static Animal[] Flat(Animal[,] board)
    {
        Animal[] all = new Animal[board.Length];
        int n = 0;
        foreach (Animal a in board) all[n++] = a;
        return all;
    }
}
