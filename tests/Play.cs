using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Game.Windows.UnityGui;
using MatchGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The player's side of the job tests: the host's start with the server stand-in on this machine, taps on the game's own
// buttons and cells, and the exceptions the game logs.
sealed class Play : IDisposable
{
    public const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public readonly string Data = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
    public readonly string Server;
    public readonly GameServerStandIn.GameServer GameServer;
    public readonly List<string> Faults = new List<string>();
    static Play s_current;

    /// <summary>The host's start into the town (a player past the tutorials has played a first start and quit, having won
    /// the first levelsWon levels of the quests and with what saved adds to the game state before quitting), or into the
    /// scene named (the host's --scene). server: what the server stand-in holds before the start (its data file's JSON).</summary>
    public Play(bool pastTutorials = true, int levelsWon = 0, string server = null, string scene = null, Action saved = null)
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Server = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
        l.Stop();
        s_current = this;
        Application.logMessageReceived += OnLog;
        if (server != null)
        {
            Directory.CreateDirectory(Path.Combine(Data, "server"));
            File.WriteAllText(Path.Combine(Data, "server", "server.json"), server);
        }
        GameServer = MatchGameHost.Program.StartServer(Server, Data);
        Boot(scene);
        if (!pastTutorials || scene != null) return;
        Tutorial.CompleteAllTutorials();
        // The levels' results as a level's end hands them to the quests, which take them back in the town.
        if (levelsWon > 0)
        {
            for (int level = 1; level <= levelsWon; level++)
                Match3ResultAdapter.SendLevelResult(new LevelResult { LevelId = "level_" + level.ToString("0000"), Result = 1 }, QuestType.PlayLine, 0);
            Match3ResultAdapter.ExitFromMatch();
            Match3ResultAdapter.ClearData();
            Frames(1);
        }
        saved?.Invoke();
        Application.Quit();
        Boot();
        Frames(1);
    }

    void OnLog(string condition, string stackTrace, LogType type) { if (type == LogType.Exception) Faults.Add(condition + "\n" + stackTrace); }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        GameServer?.Dispose();
        AndroidJavaObject.Answers.Clear();
    }

    /// <summary>A start as a new process makes it, run until the town is up (synchronised, the clouds gone) or the scene
    /// named is loaded.</summary>
    public void Boot(string scene = null)
    {
        StartTests.NewProcess();
        Faults.Clear();   // the last run's objects are torn down by the reset, not by a quitting player
        MatchGameHost.Program.Start(Data, Server, scene);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        EngineLoop.Run(() => (scene != null ? SceneManager.GetActiveScene().name == scene : SceneManager.GetActiveScene().name == "game"
            && Game.State.current.Synchronized && Game.Main.Instance.synchronizer.cloudsTransition != null
            && !Game.Main.Instance.synchronizer.IsSynchronizing) || DateTime.UtcNow > deadline);
        Assert.True(scene != null ? SceneManager.GetActiveScene().name == scene : Game.State.current.Synchronized);
        NoFaults();
    }

    /// <summary>The game state the server stand-in holds for the player (as the game posts it: Base64 of LZF of BinMsg),
    /// once it holds one that passes the check.</summary>
    public System.Collections.Hashtable ServerState(Func<System.Collections.Hashtable, bool> check)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (true)
        {
            string file = Path.Combine(Data, "server", "server.json");
            var players = File.Exists(file) ? System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file))["players"].AsObject() : null;
            string posted = players?.Select(p => (string)p.Value["state"]).FirstOrDefault(x => x != null);
            var state = posted == null ? null : BinMsg.Decode(Lzf.LZF.Decompress(Convert.FromBase64String(posted))) as System.Collections.Hashtable;
            if (state != null && check(state)) return state;
            Assert.True(DateTime.UtcNow < deadline, "the server holds no such state");
            System.Threading.Thread.Sleep(100);
        }
    }

    public void NoFaults() { Assert.True(Faults.Count == 0, string.Join("\n----\n", Faults)); }

    /// <summary>The given seconds of play, a frame each twentieth of a second.</summary>
    public static void Frames(float seconds) { EngineLoop.RunFrames((int)(seconds * 20), 0.05f); }

    /// <summary>A tap on the button: its click event, then a second of play.</summary>
    public static void Tap(UnityUISimpleBase button) { Tap(button.GetComponent<UnityEngine.UI.Button>()); }

    public static void Tap(UnityEngine.UI.Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy, button.name + " is not on the screen");
        button.onClick.Invoke();
        Frames(1);
    }

    /// <summary>A touch on a town object, the map or a panel above it, as NGUI's event camera hands it to the object under
    /// the finger: its touch state set, then press, the finger dragged by the given screen pixels (a frame a step), release,
    /// and a click when it did not move.</summary>
    public static void Touch(GameObject target, Vector2 drag = default(Vector2), int steps = 5)
    {
        var touch = new UICamera.MouseOrTouch { pos = new Vector2(Screen.width / 2f, Screen.height / 2f), current = target, pressed = target };
        UICamera.currentTouch = touch;
        UICamera.currentTouchID = 0;
        UICamera.currentCamera = Game.Main.Instance.camera3D;
        target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Frames(0.1f);
        for (int i = 1; drag != Vector2.zero && i <= steps; i++)
        {
            touch.delta = drag / steps;
            touch.totalDelta = drag * i / steps;
            touch.pos += touch.delta;
            target.SendMessage("OnDrag", touch.delta, SendMessageOptions.DontRequireReceiver);
            Frames(0.1f);
        }
        target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (drag == Vector2.zero) target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        UICamera.currentTouchID = -1;
        Frames(1);
    }

    /// <summary>A script's own field (a button or a part the player sees on its window).</summary>
    public static T Part<T>(object owner, string field)
    {
        for (Type t = owner.GetType(); ; t = t.BaseType)
            if (t.GetField(field, Fields | BindingFlags.DeclaredOnly) is FieldInfo f) return (T)f.GetValue(owner);
    }

    /// <summary>Whether the window with the script is on the screen (its animation controller shows it).</summary>
    public static bool Open(Component window) { return window.gameObject.GetComponentInParent<WindowAnimationController>(true).isActiveWindow(); }

    /// <summary>The window on the screen with the script.</summary>
    public static T Shown<T>() where T : Component
    {
        T window = UnityEngine.Object.FindObjectOfType<T>();
        Assert.True(window != null && Open(window), typeof(T).Name + " is not shown");
        return window;
    }

    /// <summary>The HUD's quests button opens the first quest's level: its task window.</summary>
    public static Match3GameTaskWindow OpenLevel()
    {
        Tap(Map.Map.Instance.m_HUD.m_QuestsButton);
        Frames(2);
        var task = Shown<Match3GameTaskWindow>();
        Assert.Equal(GameController.GameState.Inited, ((GameController)GameControllerBase.Instance).State);
        return task;
    }

    /// <summary>The first quest's level opened from the HUD and started by its task window's play button, which hides the
    /// window and lets go of its touch lock.</summary>
    public static GameController StartLevel()
    {
        var task = OpenLevel();
        Tap(Part<UnityUISimpleButton>(task, "m_okBtn"));
        var game = (GameController)GameControllerBase.Instance;
        Assert.Equal(GameController.GameState.Playing, game.State);
        Assert.False(Open(task) || TouchLocker.Locked());
        return game;
    }

    /// <summary>A level opened from the town won: its task window's play button, the swap that wins it (level_0001's reds
    /// beside the stone, as its copies' are; level_0002's the one its tutorial shows after a tap on its fade), the win
    /// window and the reward window's button back to the town, until the HUD is back. level: the one the quest should start.</summary>
    public static void WinLevel(string level = null)
    {
        Frames(2);
        Tap(Part<UnityUISimpleButton>(Shown<Match3GameTaskWindow>(), "m_okBtn"));
        if (level != null) Assert.Equal(level, GameControllerBase.Instance.m_levelID);
        if (GameControllerBase.Instance.m_levelID == "level_0002")
        {
            Tap(GameObject.Find("MatchGame/Tutorial/m_clickableBcg").GetComponent<UnityEngine.UI.Button>());
            Swap(Cell(1, 2), Cell(0, 2));
        }
        else Swap(Cell(0, 2), Cell(0, 3));
        Tap(Shown<Game.Windows.UnityGui.Currency.GameCompleteUnityUI>().CloseButton);
        Settle();
        Shown<uGui.M3.M3RewardGameWindow>().transform.Find("ReturnToTown").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Frames(5);
    }

    // ---- the match-3 field: 9 rows (row 0 at the bottom) of 12 cells ----

    public static CellView Cell(int r, int c) { return GameControllerBase.GameFieldController.GetCellView(r, c); }

    public static GameElementColor.Color? Colour(int r, int c) { return (Cell(r, c).ElementView as GameElementColorView)?.ColorElementModel.m_Color; }

    /// <summary>Two taps, on one cell and on its neighbour, as the event system hands them to the cells.</summary>
    public static void Swap(CellView from, CellView to)
    {
        var tap = new PointerEventData(EventSystem.current);
        from.OnPointerClick(tap);
        to.OnPointerClick(tap);
        Settle();
    }

    /// <summary>Play until the field is still.</summary>
    public static void Settle()
    {
        var deadline = DateTime.UtcNow.AddSeconds(20);
        Frames(0.2f);
        while (MatchLogic.Instance.IsActive && DateTime.UtcNow < deadline) Frames(0.1f);
        Assert.False(MatchLogic.Instance.IsActive, "the field did not settle\n" + string.Join("\n----\n", s_current.Faults));
        Frames(2);
    }

    // The cells of the colour at (r, c) that line up through it: three or more in a row or a column, or a square.
    static IEnumerable<(int, int)> Lined(GameElementColor.Color?[,] g, int r, int c)
    {
        Func<int, int, bool> same = (y, x) => y >= 0 && x >= 0 && y < 9 && x < 12 && g[r, c] != null && g[y, x] == g[r, c];
        var cells = new List<(int, int)>();
        foreach (var (dy, dx) in new[] { (0, 1), (1, 0) })
        {
            var run = Enumerable.Range(-2, 5).Select(k => (r + k * dy, c + k * dx)).ToList();
            int lo = 2, hi = 2;
            while (lo > 0 && same(run[lo - 1].Item1, run[lo - 1].Item2)) lo--;
            while (hi < 4 && same(run[hi + 1].Item1, run[hi + 1].Item2)) hi++;
            if (hi - lo >= 2) cells.AddRange(run.GetRange(lo, hi - lo + 1));
        }
        foreach (var (dy, dx) in new[] { (-1, -1), (-1, 1), (1, -1), (1, 1) })
            if (same(r + dy, c) && same(r, c + dx) && same(r + dy, c + dx)) cells.AddRange(new[] { (r, c), (r + dy, c), (r, c + dx), (r + dy, c + dx) });
        return cells;
    }

    /// <summary>The first swap of two neighbouring free colour pieces, neither of the colour left alone, that lines up count
    /// pieces (0: a swap that matches nothing), with the pieces it lines up.</summary>
    public static (CellView, CellView, GameElementBaseView[]) FindSwap(int count, GameElementColor.Color? leave = null)
    {
        var g = new GameElementColor.Color?[9, 12];
        for (int r = 0; r < 9; r++) for (int c = 0; c < 12; c++) g[r, c] = Colour(r, c);
        Func<int, int, bool> free = (r, c) => !GameControllerBase.BlockerController.IsCellUnderBlocker(Cell(r, c));
        for (int r = 0; r < 9; r++)
            for (int c = 0; c < 12; c++)
                foreach (var (r2, c2) in new[] { (r, c + 1), (r + 1, c) })
                {
                    if (r2 > 8 || c2 > 11 || g[r, c] == null || g[r2, c2] == null || g[r, c] == g[r2, c2] || g[r, c] == leave || g[r2, c2] == leave
                        || !free(r, c) || !free(r2, c2)) continue;
                    (g[r, c], g[r2, c2]) = (g[r2, c2], g[r, c]);
                    var lined = Lined(g, r, c).Concat(Lined(g, r2, c2)).Distinct().ToList();
                    (g[r, c], g[r2, c2]) = (g[r2, c2], g[r, c]);
                    Func<(int, int), (int, int)> before = p => p == (r, c) ? (r2, c2) : p == (r2, c2) ? (r, c) : p;
                    if (lined.Count == count && lined.All(p => free(p.Item1, p.Item2)))   // a chained piece is shielded, not removed
                        return (Cell(r, c), Cell(r2, c2), lined.Select(before).Select(p => Cell(p.Item1, p.Item2).ElementView).ToArray());
                }
        throw new InvalidOperationException("no such swap");
    }
}
