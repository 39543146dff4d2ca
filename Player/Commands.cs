// The user's side of the Player: typed commands that press buttons, drag and tap with the mouse,
// let game time pass, and print what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        /// <summary>
        /// One simulated frame is 0.02 seconds of game time, so Wait(1) runs 50 frames, and each
        /// press or drag step advances the game by one such frame.
        /// </summary>
        public const float FrameTime = 0.02f;

        // A fresh start: the scenes registered, PlayerPrefs read from the file, the first scene loaded.
        public static void Start(string prefsFile, int? seed)
        {
            // Seeding before any scene loads makes the first board's deal repeat for the same
            // --seed.
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            Host.UsePlayerPrefs(prefsFile);
            Scenes.Register();
            Host.LoadScene("BeginScene");
            // Five frames (0.1 / 0.02) let the first scene's objects start before the first
            // command is read.
            Wait(0.1f);
        }

        // Runs one command line; false when it asks to quit.
        public static bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            // Only format, overflow and cast errors are caught and printed here, which is what the
            // argument conversion in Press can throw; any other exception reaches the caller.
            try
            {
                // The key joins the verb and the word count, so the word count picks the case:
                // "press Game CZAnimal" is press/3, while "tap 12 13" falls through to the usage
                // line.
                switch (words[0] + "/" + words.Length)
                {
                    case "press/3": Press(words[1], words[2], null); break;
                    case "press/4": Press(words[1], words[2], words[3]); break;
                    case "drag/3": Drag(words[1], words[2]); break;
                    case "tap/2": Drag(words[1], words[1]); break;
                    // Seconds parse with the invariant culture, so "0.5" works under any locale; a
                    // value that does not parse fails the guard and also prints the usage line.
                    case "wait/2" when float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds): Wait(seconds); break;
                    case "show/1": Host.Print(Show()); break;
                    case "quit/1": PlayerPrefs.Save(); return false;
                    default: Host.Print("commands: press OBJECT METHOD [ARG] | drag FROM TO | tap OBJECT | wait SECONDS | show | quit"); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException) { Host.Print(e.Message); }
            return true;
        }

        public static void Wait(float seconds)
        {
            // A negative or very short time rounds to zero frames, so the game does not advance.
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Host.Frame(FrameTime);
        }

        // What a UI button's OnClick does: a public method of a component on the named active object.
        static void Press(string objectName, string methodName, string arg)
        {
            GameObject target = GameObject.Find(objectName);
            if (target == null) { Host.Print("no active object " + objectName); return; }
            foreach (Component c in target.GetComponents<Component>())
            {
                MethodInfo m = c.GetType().GetMethod(methodName);
                ParameterInfo[] ps = m == null ? null : m.GetParameters();
                // A method is skipped when it takes more than one parameter, when no argument is
                // given but its parameter is required, or when an argument is given but it takes
                // none; the first component with a fitting method is the one invoked.
                if (m == null || ps.Length > 1 || (arg == null ? ps.Length == 1 && !ps[0].IsOptional : ps.Length == 0)) continue;
                // A call listed in Scenes.Gates is refused unless one of its buttons is active in
                // the hierarchy and interactable, so a command cannot do what the screen offers no
                // way to do.
                if (!Shown(c.GetType().Name + "." + methodName))
                {
                    Host.Print(methodName + ": its button is not shown");
                    return;
                }
                // With no argument, an optional parameter gets its declared default, as Foo(int n
                // = 3) gets 3.
                object[] args = ps.Length == 0 ? null : new[] { ps[0].DefaultValue };
                if (arg != null)
                {
                    Type type = ps[0].ParameterType;
                    // A GameObject argument is looked up among inactive objects too, and a string
                    // passes through unchanged; anything else is converted, so "3" becomes 3 for
                    // an int, while "x" throws a FormatException that Run prints.
                    object value = type == typeof(GameObject) ? Any(arg) : type == typeof(string) ? arg : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
                    if (value == null) { Host.Print("no object " + arg); return; }
                    Button button = type == typeof(GameObject) ? ((GameObject)value).GetComponent<Button>() : null;
                    // A GameObject argument that carries a Button which is not interactable is
                    // refused, so pressing LoadGame with a locked level's button prints "is shut"
                    // and the scene stays.
                    if (button != null && !button.interactable) { Host.Print(arg + " is shut"); return; }
                    args = new[] { value };
                }
                foreach (ButtonClickSound click in UnityEngine.Object.FindObjectsOfType<ButtonClickSound>()) click.PlaySound();
                // Exceptions from the handler are printed through Debug.LogException, starting
                // with "Exception:", and the Player keeps running.
                try { m.Invoke(c, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                Host.Frame(FrameTime);
                return;
            }
            Host.Print("no method " + methodName + " on " + objectName);
        }

        static bool Shown(string call)
        {
            if (!Scenes.Gates.TryGetValue(call, out List<Button> buttons)) return true;
            return buttons.Exists(b => b.gameObject.activeInHierarchy && b.interactable);
        }

        // Mouse down on one object, moved, and up on the other (the same one for a tap).
        static void Drag(string from, string to)
        {
            GameObject a = Find(from), b = Find(to);
            if (a == null || b == null) { Host.Print("no active object " + (a == null ? from : to)); return; }
            Camera cam = Camera.allCameras[0];
            // Down, move and up each get their own frame, so scripts see the press, the drag and
            // the release in separate updates.
            Host.MouseDown(cam.WorldToScreenPoint(a.transform.position));
            Host.Frame(FrameTime);
            Host.MouseMove(cam.WorldToScreenPoint(b.transform.position));
            Host.Frame(FrameTime);
            Host.MouseUp(cam.WorldToScreenPoint(b.transform.position));
            Host.Frame(FrameTime);
        }

        // A board cell "xy" is where the board's animal of that cell stands; else the object of that name.
        static GameObject Find(string name)
        {
            Animal[,] board = Board();
            // Only a two-character name made of two digits counts as a cell: "53" gives x 5, y 3,
            // while "Btn1" leaves -1 and falls through to a lookup by name.
            int x = name.Length == 2 && char.IsDigit(name[0]) ? name[0] - '0' : -1, y = name.Length == 2 && char.IsDigit(name[1]) ? name[1] - '0' : -1;
            // An empty cell gives null, which Drag reports as no active object; a cell beyond the
            // board, such as "99" on a 6 by 6 board, is looked up as a name.
            if (board != null && x >= 0 && y >= 0 && x < board.GetLength(0) && y < board.GetLength(1)) return board[x, y] == null ? null : board[x, y].gameObject;
            return GameObject.Find(name);
        }

        // An object named in a press, shown or not, as a button's OnClick holds it.
        static GameObject Any(string name)
        {
            // Unlike GameObject.Find, this lookup also sees inactive objects; the first Transform
            // with exactly that name wins.
            Transform t = Array.Find(Resources.FindObjectsOfTypeAll<Transform>(), x => x.name == name);
            return t == null ? null : t.gameObject;
        }

        public static Animal[,] Board()
        {
            // The first Game or Learn component found supplies its private animals field by
            // reflection, so renaming that field breaks both this method and the tests; in a scene
            // with neither, the result is null and Show prints no board.
            foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
                if (b is Game || b is Learn)
                    return (Animal[,])b.GetType().GetField("animals", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b);
            return null;
        }

        // What the renderer would show, as text.
        public static string Show()
        {
            StringBuilder text = new StringBuilder("scene: " + Host.sceneName + "\npopups:");
            // The first pass lists the open popups on one line; the second lists what each of them
            // shows.
            foreach (string popup in Scenes.Popups)
                if (GameObject.Find(popup) != null) text.Append(" " + popup);
            foreach (string popup in Scenes.Popups)
                if (GameObject.Find(popup) != null)
                {
                    text.Append("\n" + popup + " shows:");
                    // Only direct children count, and only while their own active flag is set; a
                    // child that has an Image counts only while that Image is enabled.
                    foreach (Transform child in Resources.FindObjectsOfTypeAll<Transform>())
                        if (child.parent == GameObject.Find(popup).transform && child.gameObject.activeSelf && (child.GetComponent<Image>() == null || child.GetComponent<Image>().enabled))
                            text.Append(" " + child.name);
                }
            foreach (GameScreen gs in UnityEngine.Object.FindObjectsOfType<GameScreen>())
                text.Append("\ntime: " + gs.allTime.ToString("0.0", CultureInfo.InvariantCulture));
            // Locked map buttons are left out; an open one reads like "Btn2: open, stars 2".
            foreach (MapBtn btn in UnityEngine.Object.FindObjectsOfType<MapBtn>())
                if (btn.GetComponent<Button>().interactable)
                    text.Append("\n" + btn.name + ": open, stars " + Array.FindAll(btn.Stars, star => star.enabled).Length);
            foreach (Num num in UnityEngine.Object.FindObjectsOfType<Num>())
                text.Append("\n" + num.name + ": " + num.text);
            Animal[,] board = Board();
            if (board != null)
            {
                text.Append("\nboard (id:state, row y from the top, column x from the left):");
                // Rows print from the highest y down to 0; each cell is " id:state", as " 3:1" for
                // id 3 in state 1, or "  -" when empty.
                for (int y = board.GetLength(1) - 1; y >= 0; y--)
                {
                    text.Append("\n" + y + " |");
                    for (int x = 0; x < board.GetLength(0); x++)
                        text.Append(board[x, y] == null ? "  -" : " " + board[x, y].id + ":" + board[x, y].state);
                }
            }
            return text.ToString();
        }
    }
}
