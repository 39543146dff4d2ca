// A fresh start of the Player for one test: the game's statics as at launch, a new PlayerPrefs
// file, Random seeded, and what the game and the stand-ins print kept in Out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share the game's statics and Console, hence no parallel runs.
/// </summary>
public sealed class Session : IDisposable
{
    public readonly StringWriter Out = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string prefs = Path.GetTempFileName();

    // The game's static fields as they are when it launches.
    static readonly List<KeyValuePair<FieldInfo, object>> Launch = new List<KeyValuePair<FieldInfo, object>>();

    /// <summary>
    /// Taken once, at first use, before any test runs game code: every static field but const and
    /// readonly ones.
    /// </summary>
    static Session()
    {
        foreach (Type t in typeof(GameData).Assembly.GetTypes())
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) Launch.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
    }

    // played: a run after the tutorial ("IsFrist" saved); more lines of saved PlayerPrefs may follow.
    public Session(bool played = false, params string[] saved)
    {
        foreach (KeyValuePair<FieldInfo, object> field in Launch)
            field.Key.SetValue(null, field.Value is ICloneable c ? c.Clone() : field.Value);
        // timeScale is not a field of the game, so it is reset by hand.
        Time.timeScale = 1;
        // One saved pref per line, key and value split by a tab.
        File.WriteAllLines(prefs, played ? Append(saved, "IsFrist\t99") : saved);
        Console.SetOut(Out);
        Commands.Start(prefs, 1);
    }

    static T[] Append<T>(T[] items, T item)
    {
        T[] all = new T[items.Length + 1];
        items.CopyTo(all, 0);
        all[items.Length] = item;
        return all;
    }

    public void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
    }

    /// <summary>
    /// The first one found, or null.
    /// </summary>
    public static T Find<T>() where T : UnityEngine.Object { T[] all = UnityEngine.Object.FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
    public static GameObject Obj(string name) { return GameObject.Find(name); }
    public static string Text(string name) { return Obj(name).GetComponent<Num>().text; }

    public static T Get<T>(object target, string field)
    {
        // If the type has no such field, GetField gives null and this throws
        // NullReferenceException.
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    public static Animal[,] Board { get { return Commands.Board(); } }

    // A played run in a level, its first fill and clears done.
    public static Session InGame(params string[] saved)
    {
        Session s = new Session(true, saved);
        s.Run("press ButtonEvent BeginGame");
        s.Idle();
        return s;
    }

    // Game time passes until the board takes moves again.
    public void Idle()
    {
        // Learn runs the board during the tutorial.
        MonoBehaviour board = (MonoBehaviour)Find<Game>() ?? Find<Learn>();
        // At most 100 waits of 0.1 s, 10 s of game time. It returns then even if the board is
        // still busy.
        for (int i = 0; i < 100 && (Get<bool>(board, "isMove") || GameData.State != 1); i++) Run("wait 0.1");
    }

    // Every cell given a colour by f, none of them special or hindered.
    public static void Paint(Func<int, int, int> f)
    {
        Animal[,] b = Board;
        for (int x = 0; x < b.GetLength(0); x++)
            for (int y = 0; y < b.GetLength(1); y++)
            {
                b[x, y].id = f(x, y);
                b[x, y].state = 1;
            }
    }

    // A board with no three alike anywhere, from the colours other than those given.
    public static void PaintPlain(params int[] except)
    {
        int[] palette = Array.FindAll(new[] { 1, 2, 3, 4, 5, 6 }, c => Array.IndexOf(except, c) < 0);
        // x+2y mod 4 differs between row neighbours and repeats only every second cell in a
        // column, so no three alike line up. With 5 and 6 left out, (1,2) gets palette[1], colour
        // 2. At most two colours may be left out.
        Paint((x, y) => palette[(x + 2 * y) % 4]);
    }

    // A plain board where the swap "drag 21 20" lines up three of the colour in the bottom row.
    public static Animal[,] PaintRow(int colour, params int[] except)
    {
        // The colour is left out of the palette, so the three set below are its only pieces.
        PaintPlain(Append(except, colour));
        Animal[,] b = Board;
        b[0, 0].id = b[1, 0].id = b[2, 1].id = colour;
        return b;
    }

    // A swap that lines up three alike, as a player would find it.
    public static string Move()
    {
        Animal[,] b = Board;
        for (int x = 0; x < b.GetLength(0); x++)
            for (int y = 0; y < b.GetLength(1); y++)
                foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
                {
                    int u = x + d[0], v = y + d[1];
                    // Only right and up neighbours are tried, so each pair is tried once. Pieces
                    // that can't move are skipped.
                    if (u >= b.GetLength(0) || v >= b.GetLength(1) || !b[x, y].isMove || !b[u, v].isMove) continue;
                    int[,] ids = new int[b.GetLength(0), b.GetLength(1)];
                    for (int i = 0; i < ids.GetLength(0); i++)
                        for (int j = 0; j < ids.GetLength(1); j++) ids[i, j] = b[i, j].id;
                    ids[x, y] = b[u, v].id;
                    ids[u, v] = b[x, y].id;
                    // Cells are written as single digits, so x and y must stay under 10.
                    if (Lines(ids, x, y) || Lines(ids, u, v)) return "drag " + x + y + " " + u + v;
                }
        return null;
    }

    static bool Lines(int[,] ids, int x, int y)
    {
        foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
        {
            int n = 1;
            for (int s = -1; s <= 1; s += 2)
                for (int k = 1; Inside(ids, x + s * k * d[0], y + s * k * d[1]) && ids[x + s * k * d[0], y + s * k * d[1]] == ids[x, y]; k++) n++;
            // Ids above 6 are not colours and never count as a line.
            if (n >= 3 && ids[x, y] <= 6) return true;
        }
        return false;
    }

    static bool Inside(int[,] ids, int x, int y) { return x >= 0 && y >= 0 && x < ids.GetLength(0) && y < ids.GetLength(1); }

    // Moves until every goal is met and the win popup is up.
    public void PlayToWin()
    {
        // Capped at 60 moves. A SaveMe popup is accepted so the run goes on.
        for (int i = 0; i < 60 && Obj("Win") == null; i++)
        {
            if (Obj("SaveMe") != null) Run("press GameScreen SaveMeYes");
            string move = Move();
            if (move != null) Run(move);
            Idle();
            Run("wait 0.5");
        }
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
    }
}
