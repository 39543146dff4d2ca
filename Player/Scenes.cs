// The game's scenes and prefabs as code: what Unity would load from the scene and prefab files,
// each object with the components and the wired fields that the scripts read. Art is blank.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds every scene as code and registers it with Host under its name, together with the
    /// prefabs and sounds that scripts fetch through Resources.Load. The scene builders read
    /// addSound and sjSound. Register sets both, and it is also where the scenes are added, so no
    /// builder can run before they are filled.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Count of level buttons that Map makes, named Btn1 to Btn120.
        /// </summary>
        public const int Levels = 120;
        /// <summary>
        /// The same names that the builders below pass to Popup and ToolPopup for objects that
        /// start inactive.
        /// </summary>
        public static readonly string[] Popups = { "SaveMe", "Over", "Win", "Pause", "CZScreen", "JSScreen", "CPScreen", "XGScreen", "Login", "THLB" };

        // "Component.Method" -> the buttons that call it: a press goes through only while one of them is shown.
        public static readonly Dictionary<string, List<Button>> Gates = new Dictionary<string, List<Button>>();

        /// <summary>
        /// A file URI for iosurl.xml in the program's base directory. It is handed to both
        /// ButtonEvent and GameButtonEvent as xmlUrl.
        /// </summary>
        static readonly string MoreGamesUrl = new Uri(Path.Combine(AppContext.BaseDirectory, "iosurl.xml")).AbsoluteUri;
        /// <summary>
        /// When Game builds a level, it wires these same objects that Resources hands out under
        /// Sound/AddSound and Sound/SJSound.
        /// </summary>
        static GameObject addSound, sjSound;

        /// <summary>
        /// Scenes are only stored here and built later by Host.LoadScene. The prefabs are made now
        /// and passed to AddResource, which takes them out of the live list. A scene load therefore
        /// does not destroy them, and frames never update them; scripts get working copies through
        /// Instantiate.
        /// </summary>
        public static void Register()
        {
            Scene("BeginScene", BeginScene);
            Scene("Learn", Learn);
            Scene("Map", Map);
            // The loading scene holds only a camera and a LoadScene script, whose Start asks for
            // Map.
            Scene("LoadScene", () => { Cam(); Make<LoadScene>("LoadScene"); });
            Scene("Game", Game);
            // Animal1 to Animal8 get id 1 to 8, and state 8 for the eighth with 1 for the rest.
            // Each also gets a blank 80×80 sprite named animalN, which XGTeXiao copies by loading
            // Animal/AnimalN.
            for (int i = 1; i <= 8; i++)
            {
                Animal animal = Make<Animal>("Animal" + i);
                animal.id = i;
                animal.state = i == 8 ? 8 : 1;
                animal.gameObject.AddComponent<SpriteRenderer>().sprite = Art("animal" + i);
                Host.AddResource("Animal/Animal" + i, animal.gameObject);
            }
            for (int i = 1; i <= 6; i++)
                Host.AddResource("Animal/AnIcon" + i, Make<Image>("AnIcon" + i).gameObject);
            // TeXiao's Start plays this AudioSource when sound is on, so the prefab must carry
            // one.
            GameObject teXiao = Make<TeXiao>("TeXiao").gameObject;
            teXiao.AddComponent<AudioSource>();
            teXiao.AddComponent<SpriteRenderer>();
            Host.AddResource("Animal/TeXiao", teXiao);
            GameObject boom = Make<Boom3>("Boom3").gameObject;
            boom.AddComponent<SpriteRenderer>();
            Host.AddResource("Animal/Boom3", boom);
            // XGTeXiao.init sets this SpriteRenderer's sprite from an animal prefab.
            GameObject xg = Make<XGTeXiao>("XG").gameObject;
            xg.AddComponent<SpriteRenderer>();
            Host.AddResource("Animal/XG", xg);
            // Each sound prefab is a lone AudioSource marked playOnAwake.
            Host.AddResource("Sound/IceSound1", Sound("IceSound1"));
            Host.AddResource("Sound/AddSound", addSound = Sound("AddSound"));
            Host.AddResource("Sound/SJSound", sjSound = Sound("SJSound"));
        }

        /// <summary>
        /// Gates is emptied before each build, so only buttons made for the new scene can let a
        /// call through.
        /// </summary>
        static void Scene(string name, Action build)
        {
            Host.AddScene(name, () => { Gates.Clear(); Make<IAP>("IAP"); build(); });   // the store answers to "IAP" in every scene
        }

        static void BeginScene()
        {
            // Every scene begins with Cam: a main camera plus the click-sound object.
            Cam();
            Make<ButtonEvent>("ButtonEvent").xmlUrl = MoreGamesUrl;
            Make<BeginScene>("BeginScene");
            BgSound();
        }

        static void Learn()
        {
            Cam();
            GameObject hand = Make<Hand>("Hand").gameObject;   // its Start hides it before the tutorial first shows it
            Learn learn = Make<Learn>("Learn");
            learn.gameObject.AddComponent<AudioSource>();
            // The tutorial reuses GameScreen's top bar. Learn's fields point at the same score,
            // mask and hourglass objects that gs holds, so both scripts drive one display.
            GameScreen gs = Screen();
            learn.m_GameScreen = gs.gameObject;
            learn.ScoreNum = gs.ScoreNum;
            learn.m_Mask = gs.m_Mask;
            learn.m_Hourglass = gs.m_Hourglass;
            // Learn.AddTime goes through only while the hourglass button is shown.
            Gate("Learn.AddTime", gs.m_Hourglass);
            learn.m_HandObejct = hand;
            learn.num = Make<Num4>("Goal");
            learn.canvas = Make("Canvas");
            learn.man1 = Make("Man1");
            learn.man2 = Make("Man2");
        }

        static void Map()
        {
            Cam();
            GameMap map = Make<GameMap>("GameMap");
            Transform canvas = Make("MapCanvas").transform;
            // Scales the map canvas down to 0.01, so 46 canvas units between rows are 0.46 world
            // units.
            canvas.localScale = new Vector3(0.01f, 0.01f, 1);
            map.Layers = new[] { Make("MapLayer", canvas), Make("CloudLayer", canvas) };
            map.Offsets = new float[] { 5680, 100 };
            for (int i = 1; i <= Levels; i++)
            {
                MapBtn btn = Make<MapBtn>("Btn" + i, map.Layers[0].transform);
                // Buttons zigzag over four columns and climb 46 a level. For example, i = 1 gives
                // x = (1 − 1.5)·120 = −60 and y = 100, i = 4 gives x = −180, and i = 120 gives y =
                // 100 + 119·46 = 5574.
                btn.transform.localPosition = new Vector3((i % 4 - 1.5f) * 120, 100 + (i - 1) * 46, 0);
                // Every level starts locked with no stars; MapBtn.SetBtn later opens it and lights
                // stars.
                btn.gameObject.AddComponent<Button>().interactable = false;
                btn.Stars = new Image[3];
                for (int s = 0; s < 3; s++)
                    (btn.Stars[s] = Make<Image>("Star" + (s + 1), btn.transform)).enabled = false;
            }
            // The Login popup holds seven hidden Day images and an LQBtn that gates
            // GameMap.ShowLQ.
            map.Login = Popup("Login", map.transform);
            map.m_LQS = new Image[7];
            for (int i = 0; i < 7; i++)
                (map.m_LQS[i] = Make<Image>("Day" + (i + 1), map.Login.transform)).enabled = false;
            map.LQBtn = Button("LQBtn", map.Login, "GameMap.ShowLQ").gameObject;
            map.THLB = Popup("THLB", map.transform);
            map.SelectBtn = Make<Image>("SelectBtn");
            map.Yun = Make<Image>("Yun");
            map.myAD = Make<MyAD>("MyAD");
        }

        static void Game()
        {
            Cam();
            GameScreen gs = Screen();   // it starts first: its Start sets the level's score to 0 before Game reads it
            Game game = gs.game = Make<Game>("Game");
            game.gameObject.AddComponent<AudioSource>();
            game.m_GameScreen = gs.gameObject;
            game.ScoreNum = gs.ScoreNum;
            game.m_SBSound_GameObject = Make<AudioSource>("SBSound").gameObject;
            game.addSoundPrefab = addSound;
            game.SJSound = sjSound;
            game.HammerNum = Make<Num2>("HammerNum");
            game.HourglassNum = Make<Num2>("HourglassNum");
            game.RefreshNum = Make<Num2>("RefreshNum");
            game.ChangeNum = Make<Num2>("ChangeNum");
            game.Nums = new Num4[4];
            for (int i = 0; i < 4; i++) game.Nums[i] = Make<Num4>("Goal" + (i + 1));
            game.canvas = Make("Canvas");
            game.MoveIcon = Make("MoveIcon");
            // Scaled 0.01 like the map canvas.
            game.MoveIcon.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            game.gril = Make<Gril>("Gril");
            game.gril.grils = new GameObject[3];
            for (int i = 0; i < 3; i++)
                (game.gril.grils[i] = Make("Gril" + (i + 1), game.gril.transform, i == 2)).AddComponent<Animator>();
            game.gameBG = Make<SpriteRenderer>("GameBG").gameObject;
            game.BG = Make<Image>("BG");
            // These three images start inactive, each with an Animator.
            game.Img_BC = Animated("Img_BC");
            game.Img_TB = Animated("Img_TB");
            game.Img_SL = Animated("Img_SL");
            game.delSoundClips = new AudioClip[7];
            // Seven clips named del0 to del6, with no sound data.
            for (int i = 0; i < 7; i++) game.delSoundClips[i] = new AudioClip { name = "del" + i };

            GameButtonEvent events = Make<GameButtonEvent>("GameButtonEvent");
            events.xmlUrl = MoreGamesUrl;
            events.m_Mask = gs.m_Mask;
            // The pause popup hangs under the GameScreen object. Its buttons are named from the
            // call, for example BtnResumeGame.
            events.m_PauseScreen = Popup("Pause", gs.transform);
            events.m_NoSound = Make<Image>("NoSound", events.m_PauseScreen.transform);
            Buttons(events.m_PauseScreen, "GameButtonEvent.ResumeGame", "GameButtonEvent.ResetGame", "GameButtonEvent.BackHome", "GameButtonEvent.SetSoundPlay");
            BgSound();
        }

        // The top bar and the popups that GameScreen drives, in the tutorial and in a level.
        static GameScreen Screen()
        {
            GameScreen gs = Make<GameScreen>("GameScreen");
            GameObject top = gs.gameObject;
            gs.m_Pause = Make<Button>("BtnPause", top.transform);
            gs.m_Hammer = Make<Button>("BtnHammer", top.transform);
            gs.m_Hourglass = Make<Button>("BtnHourglass", top.transform);
            gs.m_Refresh = Make<Button>("BtnRefresh", top.transform);
            gs.m_Change = Make<Button>("BtnChange", top.transform);
            gs.m_Mask = Make<Image>("Mask", top.transform);
            gs.timeImage = Make<Image>("TimeBar", top.transform);
            gs.ScoreNum = Make<Num>("Score", top.transform);
            gs.levelNum2 = Make<Num5>("Level", top.transform);
            gs.m_SaveMeScreen = Popup("SaveMe", top.transform);
            Buttons(gs.m_SaveMeScreen, "GameScreen.SaveMeYes", "GameScreen.SaveMeNo");
            gs.m_OverScreen = Popup("Over", top.transform);
            // OverScreen is added to the popup itself, and its two score displays are children of
            // it.
            OverScreen over = gs.m_OverScreen.AddComponent<OverScreen>();
            over.ScoreNum = Make<Num>("OverScore", over.transform);
            over.MaxScoreNum = Make<Num>("OverBest", over.transform);
            // ResetGame is also gated by the pause screen's button in Game, so it passes while
            // either popup is shown.
            Buttons(gs.m_OverScreen, "GameButtonEvent.ResetGame", "GameScreen.BackMap");
            gs.WinScreen = Popup("Win", top.transform);
            gs.WinScoreNum = Make<Num3>("WinScore", gs.WinScreen.transform);
            Buttons(gs.WinScreen, "GameScreen.NextLevel", "GameScreen.RePlayGame", "GameScreen.BackMap");
            // All four tool popups share one call list each for HideScreen and ShowCD. A press
            // therefore goes through while any of those popups is open.
            gs.CZScreen = ToolPopup("CZScreen", top.transform, 1);
            gs.JSScreen = ToolPopup("JSScreen", top.transform, 2);
            gs.CPScreen = ToolPopup("CPScreen", top.transform, 3);
            gs.XGScreen = ToolPopup("XGScreen", top.transform, 4);
            // BianKuang starts inactive and needs the Animator that its Init plays.
            gs.BianKuang = Make<BianKuang>("BianKuang", top.transform, false).gameObject;
            gs.BianKuang.AddComponent<Animator>();
            gs.m_ADAndIAP = Make("ADAndIAP", top.transform, false);
            gs.WinAnim = Make("WinAnim", top.transform);
            gs.myAD = Make<MyAD>("MyAD", top.transform);
            return gs;
        }

        // A tool's popup: its close button, and BtnAD with the cool-down image.
        static GameObject ToolPopup(string name, Transform parent, int id)
        {
            GameObject popup = Popup(name, parent);
            Buttons(popup, "GameScreen.HideScreen");
            Button ad = Button("BtnAD", popup, "GameScreen.ShowCD");
            // The cool-down image starts empty.
            Make<Image>("CDImage", ad.transform).fillAmount = 0;
            return popup;
        }

        /// <summary>
        /// An inactive popup is skipped by Host.Wake, so its scripts get Awake only on the first
        /// SetActive(true).
        /// </summary>
        static GameObject Popup(string name, Transform parent) { return Make(name, parent, false); }

        static void Buttons(GameObject popup, params string[] calls)
        {
            // The button's name is "Btn" plus the text after the first dot: "GameScreen.SaveMeYes"
            // gives BtnSaveMeYes. With no dot, IndexOf gives −1, so the whole call is used.
            foreach (string call in calls) Button("Btn" + call.Substring(call.IndexOf('.') + 1), popup, call);
        }

        static Button Button(string name, GameObject parent, string call)
        {
            Button button = Make<Button>(name, parent.transform);
            Gate(call, button);
            return button;
        }

        /// <summary>
        /// One call may collect many buttons, and a repeated button is simply appended again.
        /// </summary>
        static void Gate(string call, Button button)
        {
            if (!Gates.ContainsKey(call)) Gates[call] = new List<Button>();
            Gates[call].Add(button);
        }

        static void Cam()
        {
            // The camera sits at z −10, behind the scene's objects at z 0.
            Make<Camera>("Main Camera").transform.position = new Vector3(0, 0, -10);
            Make<ButtonClickSound>("ClickSound").gameObject.AddComponent<AudioSource>();
        }

        static void BgSound()
        {
            DelAudio bg = Make<DelAudio>("BgSound");
            // DelAudio's music source is the AudioSource on its own object.
            bg.m_Music = bg.gameObject.AddComponent<AudioSource>();
        }

        static Image Animated(string name)
        {
            // Made without a parent and inactive.
            Image image = Make<Image>(name, null, false);
            image.gameObject.AddComponent<Animator>();
            return image;
        }

        static GameObject Sound(string name)
        {
            AudioSource source = Make<AudioSource>(name);
            source.playOnAwake = true;
            return source.gameObject;
        }

        static Sprite Art(string name)
        {
            // A blank 80×80 texture carries the name; the sprite covers all of it, with the pivot
            // at the centre.
            return Sprite.Create(new Texture2D(80, 80) { name = name }, new Rect(0, 0, 80, 80), new Vector2(0.5f, 0.5f));
        }

        static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            // The constructor already puts the object in Host's live list.
            GameObject go = new GameObject(name);
            // SetParent keeps the world position, so callers that need a place set localPosition
            // afterwards.
            if (parent != null) go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }

        static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
        {
            // AddComponent calls Host.Wake, which does nothing while a scene is being built. Awake
            // then comes after the whole build.
            return Make(name, parent, active).AddComponent<T>();
        }
    }
}
