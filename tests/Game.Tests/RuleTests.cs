// The rules that the jobs rest on, on boards painted for the case and played through the Player.
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts a fresh Session, paints the board with Session's helpers, and drives play with
/// "drag xy uv" commands that swap cell (x,y) with cell (u,v), where y 0 is the bottom row. Pieces
/// are checked with a == null because a destroyed Unity object compares equal to null while the
/// reference stays set.
/// </summary>
public class RuleTests
{
    [Fact]
    public void Matching_ThreeInARowOrAColumnClear_ElseTheSwapGoesBack()
    {
        using (Session s = Session.InGame())
        {
            Animal[,] b = Session.PaintRow(5, 6);
            // PaintRow put colour 5 at (0,0), (1,0) and (2,1); the drag swaps (2,1) into (2,0),
            // which completes three along the bottom row.
            Animal[] row = { b[0, 0], b[1, 0], b[2, 1] };
            s.Run("drag 21 20");
            s.Idle();
            Assert.All(row, a => Assert.True(a == null));

            Session.PaintPlain(5, 6);
            b = Session.Board;
            // On the plain board, column 5 holds no colour 6. Setting these three cells lets the
            // drag from (4,4) to (5,4) stack 6 at (5,2), (5,3) and (5,4).
            b[5, 2].id = b[5, 3].id = b[4, 4].id = 6;
            Animal[] column = { b[5, 2], b[5, 3], b[4, 4] };
            s.Run("drag 44 54");
            s.Idle();
            Assert.All(column, a => Assert.True(a == null));

            Session.PaintPlain(5, 6);
            b = Session.Board;
            // PaintPlain cycles four colours by (x + 2y) % 4, so along a row no colour repeats
            // within four cells and a column alternates two colours. Swapping (3,3) and (3,4)
            // therefore makes no line, and after a second both pieces are back, the upper one 0.8
            // units higher.
            Animal down = b[3, 3], up = b[3, 4];
            s.Run("drag 33 34", "wait 1");
            Assert.Same(down, Session.Board[3, 3]);
            Assert.Same(up, Session.Board[3, 4]);
            Assert.Equal(down.transform.position.y + 0.8f, up.transform.position.y, 3);
        }
    }

    [Fact]
    public void Matching_AChainClearsAgain_TheComboRaisesTheScore_AndIsShown()
    {
        using (Session s = Session.InGame())
        {
            Session.PaintPlain(5, 6);
            Animal[,] b = Session.Board;
            // The drag swaps 5 into (0,2), clearing column 0 from (0,0) to (0,2) for 30. The 6 at
            // (0,3) then falls three cells to (0,0), beside the 6s at (1,0) and (2,0), and this
            // chained clear adds 60, twice the first.
            b[0, 0].id = b[0, 1].id = b[1, 2].id = 5;
            b[0, 3].id = b[1, 0].id = b[2, 0].id = 6;
            int score = GameData.score;
            s.Run("drag 12 02", "wait 0.4");
            Assert.Equal(score + 30, GameData.score);
            Assert.True(Session.Obj("Gril2") != null);
            s.Idle();
            Assert.Equal(score + 30 + 60, GameData.score);
            Assert.NotNull(Session.Obj("Img_BC"));
            s.Run("wait 1");
            Assert.NotNull(Session.Obj("Gril3"));
        }
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    [InlineData(6)]
    public void Special_FiresByItsId(int id)
    {
        using (Session s = Session.InGame())
        {
            Animal[,] b = Session.PaintRow(id);
            b[0, 0].state = 2;
            // For id 5, these two cells share the special's colour and must go with it. For id 4,
            // (5,5) ends the diagonal through (0,0).
            b[5, 5].id = b[4, 2].id = 5;
            // Indexed by id, with slot 0 unused. Id 1 expects the rest of the bottom row, 2 cells
            // up column 0, 3 nothing beyond the line, 4 the diagonal through (0,0), 5 every piece
            // of colour 5, and 6 the cells above (0,0) and (1,0).
            Animal[][] expected = {
                null,
                new[] { b[3, 0], b[4, 0], b[5, 0] },
                new[] { b[0, 1], b[0, 2], b[0, 5] },
                new Animal[0],
                new[] { b[1, 1], b[3, 3], b[5, 5] },
                new[] { b[5, 5], b[4, 2] },
                new[] { b[0, 1], b[1, 1] } };
            GameScreen gs = Session.Find<GameScreen>();
            // allTime is set to 20 so the ranges below measure the change: id 3 must add roughly 8
            // to 10 seconds, while the other ids leave it between 18 and 20 after about 1.4
            // seconds of play.
            gs.allTime = 20;
            s.Run("drag 21 20", "wait 0.4");
            if (id == 1) Assert.True(Session.Find<TeXiao>().GetComponent<AudioSource>().isPlaying);
            s.Run("wait 1");
            Assert.All(expected[id], a => Assert.True(a == null));
            if (id == 3) Assert.InRange(gs.allTime, 28f, 29.9f);
            else Assert.InRange(gs.allTime, 18f, 20f);
        }
    }

    [Fact]
    public void Hinders_ALockAndIceAreFreedByAMatchBeside_TheStoneTakesTwoHits()
    {
        using (Session s = Session.InGame())
        {
            Animal[,] b = Session.PaintRow(5);
            // The locked piece (0,1) sits above (0,0) and the iced piece (1,1) above (1,0), beside
            // the bottom-row line; the stone at (3,0) is next to (2,0), where the swap lands.
            Animal locked = b[0, 1], iced = b[1, 1], stone = b[3, 0];
            locked.state = 3;
            iced.state = 4;
            stone.id = stone.state = 8;
            Animal stuck = b[4, 4];
            // stuck is locked, and moving it to (4,5) would line up 5s with (3,5) and (5,5). Its
            // staying at (4,4) shows that a locked piece cannot be dragged.
            stuck.state = 3;
            stuck.id = b[3, 5].id = b[5, 5].id = 5;
            s.Run("drag 44 45", "wait 1");
            Assert.Same(stuck, Session.Board[4, 4]);
            s.Run("drag 21 20");
            s.Idle();
            // One match beside them frees the lock and the ice to state 1 and turns the stone from
            // 8 to 7 while it stays in place; a stone at 7 is cleared by the next match.
            Assert.Equal(new[] { 1, 1, 7 }, new[] { locked.state, iced.state, stone.state });
            Assert.Same(stone, Session.Board[3, 0]);

            Session.PaintRow(5);
            stone.id = 8;
            stone.state = 7;
            s.Run("drag 21 20");
            s.Idle();
            Assert.True(stone == null);

            // Each stone and lock dropped is counted, so that the level's cap holds.
            Game game = Session.Find<Game>();
            // The count is checked over twenty rounds of refills, with HinderCount zeroed before
            // each so it holds only that round's drops.
            for (int i = 0; i < 20; i++)
            {
                Session.PaintRow(5);
                Session.Set(game, "HinderCount", 0);
                s.Run("drag 21 20");
                s.Idle();
                Assert.Equal(Array.FindAll(JobTests.Flat(Session.Board), a => a.state == 7 || a.state == 3).Length, Session.Get<int>(game, "HinderCount"));
            }

            // Ice fills the line of the direction drawn: a column here.
            Session.PaintPlain();
            Session.Set(game, "IceXY", 1);
            // SetIce is started through Invoke with no delay, and the short wait lets it run
            // before the board is read; six ice cells sharing one ax make a whole column.
            game.Invoke("SetIce", 0);
            s.Run("wait 0.02");
            Animal[] ice = Array.FindAll(JobTests.Flat(Session.Board), a => a.state == 4);
            Assert.Equal(6, ice.Length);
            Assert.All(ice, a => Assert.Equal(ice[0].ax, a.ax));
        }
    }

    [Fact]
    public void Board_WithNoMoveLeft_IsReshuffled()
    {
        using (Session s = Session.InGame())
        {
            // With colour (x + 3y) % 6 + 1, row neighbours differ by one and column neighbours by
            // three, so no swap can line up three; a reshuffle must then change the order of
            // pieces.
            Session.Paint((x, y) => (x + 3 * y) % 6 + 1);
            Animal[] before = JobTests.Flat(Session.Board);
            s.Run("drag 00 10", "wait 2");
            Assert.NotEqual(before, JobTests.Flat(Session.Board));
        }
    }

    [Fact]
    public void Win_StarsFollowTheTimeLeft_WithTheTimeBonus()
    {
        using (Session s = Session.InGame())
        {
            // LevelMB is read by reflection and edited in place. Only the first goal, three of
            // colour goals[0,0], stays, and a single PaintRow match meets it.
            int[,] goals = Session.Get<int[,]>(Session.Find<Game>(), "LevelMB");
            for (int i = 1; i < 4; i++) goals[i, 1] = 0;
            goals[0, 1] = 3;
            Session.Find<GameScreen>().allTime = 10;
            Session.PaintRow(goals[0, 0]);
            s.Run("drag 21 20", "wait 3");
            Assert.NotNull(Session.Obj("Win"));
            // With allTime at 10, the win comes with about 8 to 10 seconds left, which gives 2
            // stars; WinScore exceeds the score by 50 for each second left.
            Assert.Equal(2, GameData.Star);
            Assert.Equal("2-0-", PlayerPrefs.GetString("MapData"));
            Assert.InRange(int.Parse(Session.Text("WinScore")) - GameData.score, 8 * 50, 10 * 50);
        }
    }

    [Fact]
    public void MapData_KeepsTheBestStars_OpensTheNext_AndIgnoresALevelOutOfReach()
    {
        using (new Session(true, "MapData\t3-0-"))
        {
            // From "3-0-", level 1 keeps its best 3 over the new 2 and level 2 rises to 3. Level 3
            // ends open at 0, and level 5, beyond the next level, changes nothing, giving "3-3-0-"
            // and MaxLevel 3.
            GameMap.SetMapData(1, 2);
            GameMap.SetMapData(2, 3);
            GameMap.SetMapData(3, 0);
            GameMap.SetMapData(5, 1);
            Assert.Equal("3-3-0-", PlayerPrefs.GetString("MapData"));
            Assert.Equal(3, GameData.MaxLevel);
        }
    }

    [Fact]
    public void DailyReward_EachDaysTools_Day7ThenDay1()
    {
        // hammer, refresh, hourglass, colour pick given on days 1 to 7
        int[][] gifts = { new[] { 2, 0, 0, 0 }, new[] { 0, 2, 0, 0 }, new[] { 3, 0, 0, 0 }, new[] { 0, 0, 2, 0 },
            new[] { 0, 1, 0, 0 }, new[] { 0, 0, 0, 2 }, new[] { 0, 2, 0, 0 } };
        using (Session s = new Session(true))
        {
            // Eight rounds let day 8 wrap to day 1's gifts through (day - 1) % 7. DayString is
            // reset before each load so each round counts as a new day's login, and LoginDay ends
            // at 2.
            for (int day = 1; day <= 8; day++)
            {
                GameData.DayString = "1/1/2000";
                Host.LoadScene("Map");
                int[] before = { GameData.CZCount, GameData.SXCount, GameData.SLCount, GameData.YHCount };
                s.Run("wait 0.1", "press GameMap ShowLoginPage", "press GameMap ShowLQ", "wait 1");
                int[] given = { GameData.CZCount - before[0], GameData.SXCount - before[1], GameData.SLCount - before[2], GameData.YHCount - before[3] };
                Assert.Equal(gifts[(day - 1) % 7], given);
            }
            Assert.Equal(2, PlayerPrefs.GetInt("LoginDay"));
        }
    }

    [Fact]
    public void Tutorial_RefusesMovesOtherThanTheOneItShows()
    {
        using (Session s = new Session())
        {
            s.Run("press ButtonEvent BeginGame", "wait 1");
            Animal piece = Session.Board[3, 3];
            // Both drags differ from the move the tutorial shows and are refused: (3,3) keeps its
            // piece, and (4,3) and (5,3) keep ids 1 and 2. The drag from (5,3) to (5,4) is played
            // next.
            s.Run("drag 33 34", "wait 1", "drag 43 53", "wait 2");
            Assert.Same(piece, Session.Board[3, 3]);
            Assert.Equal(new[] { 1, 2 }, new[] { Session.Board[4, 3].id, Session.Board[5, 3].id });
            s.Run("drag 53 54", "wait 5");
            Animal other = Session.Board[3, 3];
            // A tap on (3,3) is refused as well.
            s.Run("tap 33", "wait 1");
            Assert.Same(other, Session.Board[3, 3]);
            Assert.Equal("3", Session.Text("Goal"));
            s.Run(JobTests.Tutorial);
            Assert.NotNull(Session.Obj("BtnHourglass"));
            // After the remaining tutorial steps, AddTime on Learn ends in the Map scene.
            s.Run("press Learn AddTime", "wait 1");
            Assert.Equal("Map", Host.sceneName);
        }
    }

    [Fact]
    public void Tools_AtNone_OpenTheirPopups_WhichCloseAndStartACoolDown()
    {
        using (Session s = new Session(true, "CZCount\t0", "SLCount\t0", "SXCount\t0", "YHCount\t0"))
        {
            s.Run("press ButtonEvent BeginGame");
            s.Idle();
            // All four tool counts are saved as 0, and the hammer count shows as "X".
            Assert.Equal("X", Session.Text("HammerNum"));
            // Each pair is a button command and the popup it opens. Opening a popup sets
            // GameData.State to 2, and HideScreen returns it to 1.
            string[][] tools = { new[] { "Game CZAnimal", "CZScreen" }, new[] { "Game IsChangeAnimal", "XGScreen" },
                new[] { "Game ResetAnimals", "CPScreen" }, new[] { "GameScreen AddTime", "JSScreen" } };
            foreach (string[] tool in tools)
            {
                s.Run("press " + tool[0]);
                Assert.NotNull(Session.Obj(tool[1]));
                Assert.Equal(2, GameData.State);
                s.Run("press GameScreen HideScreen " + tool[1]);
                Assert.Null(Session.Obj(tool[1]));
                Assert.Equal(1, GameData.State);
            }
            // Once the cooldown is started through ShowCD, the ad button in the hammer popup stays
            // disabled with its cooldown image about full.
            s.Run("press Game CZAnimal", "press GameScreen ShowCD 99999999999", "press GameScreen ShowCD 1", "wait 0.1");
            Transform ad = Session.Obj("CZScreen").transform.Find("BtnAD");
            Assert.False(ad.GetComponent<Button>().interactable);
            Assert.InRange(ad.Find("CDImage").GetComponent<Image>().fillAmount, 0.99f, 1f);
            Assert.NotEqual("621355968000000000", PlayerPrefs.GetString("times1"));
        }
    }
}
