using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Adapters;
using Game;
using MatchGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Level jobs through the host's start, the game's switch to the match-3 and its load of the shipped level_0001,
// and the server jobs of levels and A/B tests against the server stand-in.
[Collection("Engine")]
public class LevelTests
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    readonly List<string> m_Errors = new List<string>();
    static List<string> s_Log;
    readonly string m_Data = Path.Combine(Path.GetTempPath(), "level-tests-" + Guid.NewGuid().ToString("N"));
    readonly string m_Server;

    public LevelTests()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        m_Server = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
        l.Stop();
        EngineLoop.Reset();
        Application.DataRoot = m_Data;
        s_Log = m_Errors;
        Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) m_Errors.Add(c + "\n" + s); };
    }


    // Every empty object reference of the script becomes a bare inactive object carrying the script its users expect.
    static void Fill(Component owner, Transform store, Func<string, Type> script)
    {
        foreach (FieldInfo f in owner.GetType().GetFields(Fields))
            if ((f.FieldType == typeof(GameObject) || f.FieldType == typeof(RectTransform)) && (Object)f.GetValue(owner) == null)
            {
                var go = new GameObject(f.Name, typeof(RectTransform));
                go.transform.SetParent(store, false);
                Type t = script(f.Name);
                if (t != null) go.AddComponent(t);
                f.SetValue(owner, f.FieldType == typeof(GameObject) ? (object)go : go.transform);
            }
    }

    static Type FactoryScript(string field) => field == "m_cellViewPrefab" ? typeof(CellView) : field == "m_generatorPrefab" ? typeof(GeneratorView)
        : field == "m_framePrefab" ? typeof(Image) : field.EndsWith("ColorPrefab") ? typeof(GameElementColorView)
        : field.EndsWith("SuperPrefab") ? typeof(CellView).Assembly.GetType("MatchGame." + field.Replace("m_", "").Replace("SuperPrefab", "View")
            .Replace("orizontal", "").Replace("ertical", "").Replace("FireSphere", "SphereOfFire").Replace("TwoStarBonus", "TwoStarLightning"), true) : null;

    // The host's start, then level_0001 as GameQuestsManager.StartMatch3 starts it. The scene's art is not shipped:
    // the views, prefabs (the generator's mask, the effects' and windows' prefabs) and element sprites the code looks
    // for are bare objects; the boot stops at the synchronised state, before the warm-up makes the transitions, so
    // SwitchToMatch3 stops before its own call of TestSyncronizeTown, made here. The colour target loads its icon texture untyped (Resources.Load(path) as
    // Texture2D), which gets no placeholder, so the level set-up stops at the target (Color6Target): the steps the load
    // takes after it, as far as these jobs need them, are run as GameFieldController.LoadFromJsonData and
    // GameController.OnEnable run them, and the target (20 red) is a plain TargetBase fed by the field's delete events.
    GameController StartLevel(GameServerStandIn.GameServer server)
    {
        StartTests.NewProcess();
        MatchGameHost.Program.Start(m_Data, m_Server);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        EngineLoop.Run(() => (SceneManager.GetActiveScene().name == "game" && Game.State.current.Synchronized) || DateTime.UtcNow > deadline);
        Assert.True(Game.State.current.Synchronized);
        Assert.Empty(m_Errors);

        var store = new GameObject("prefabs");
        store.SetActive(false);
        Fill(UiController.Instance, null, n => null);
        GameObject root = Main.Instance.synchronizer.matchGame.transform.Find("GameController").gameObject;
        var factory = root.GetComponent<GameObjectsFactory>();
        Fill(factory, store.transform, FactoryScript);
        Fill(factory.m_generatorPrefab.GetComponent<GeneratorView>(), factory.m_generatorPrefab.transform, n => null);
        Fill(root.GetComponent<EffectController>(), store.transform, n => null);
        Fill(root.GetComponent<EffectsManager>(), null, n => null);
        Fill(root.GetComponent<LockGameFieldController>(), null, n => null);
        FieldInfo intro = typeof(IntroductoryBonusesController).GetField("m_bonusSettings", Fields);
        intro.SetValue(root.GetComponent<IntroductoryBonusesController>(), Array.CreateInstance(intro.FieldType.GetElementType(), 0));
        var sprites = new Dictionary<string, Sprite>();
        foreach (string colour in new[] { "blue", "red", "green", "yellow", "black", "white" })
        {
            var view = ((GameObject)typeof(GameObjectsFactory).GetField("m_" + colour + "ColorPrefab", Fields | BindingFlags.IgnoreCase).GetValue(factory)).GetComponent<GameElementColorView>();
            typeof(GameElementColorView).GetField("spriteName", Fields).SetValue(view, colour);
            view.m_Background = new GameObject("bg").AddComponent<Image>();
            sprites[colour + "_0"] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        }
        typeof(GameObjectsFactory).GetField("m_elementsColor6Sprites", Fields).SetValue(factory, sprites);

        GameController.InitFromTown(new LoadMatch3Game { LevelPath = "level_0001", Number = 1, QuestType = QuestType.PlayLine });
        Synchronizer sync = Main.Instance.synchronizer;
        sync.SwitchToMatch3();
        bool switched = false;
        sync.TestSyncronizeTown(() => switched = true);
        EngineLoop.Run(() => switched);
        Assert.Contains("Color6Target..ctor", Assert.Single(m_Errors));
        m_Errors.Clear();
        GameControllerBase.TransporterController.Init(null, null);
        GameControllerBase.RandomColorsController.Init();
        GameControllerBase.MusicEditor.Init();
        Target(GameElementColor.Color.Red, 20);
        GameControllerBase.StarBonusController.BonusStarEnergy = MatchGame.GameConfig.m_BonusStarTiers[0];
        GameControllerBase.LampsController.SetLightStars(0);
        GameControllerBase.GameFieldController.Stats.OnDeleteElement += GameControllerBase.TargetController.UpdateLogicStateTargets;
        GameControllerBase.GameFieldController.Stats.OnDeleteElement += GameControllerBase.TargetController.UpdateViewStateTargets;
        var effects = (Dictionary<string, BaseEffect>)typeof(EffectsManager).GetField("_effects", Fields).GetValue(root.GetComponent<EffectsManager>());
        foreach (Type t in typeof(BaseEffect).Assembly.GetTypes().Where(t => typeof(BaseEffect).IsAssignableFrom(t) && !t.IsAbstract))
        {
            BaseEffect effect = effects[t.Name] = (BaseEffect)ScriptableObject.CreateInstance(t);
            foreach (FieldInfo f in t.GetFields(Fields).Where(f => typeof(Object).IsAssignableFrom(f.FieldType)))
            {
                var go = new GameObject(f.Name, typeof(RectTransform));
                go.transform.SetParent(store.transform, false);
                Object value = typeof(BaseEffect).IsAssignableFrom(f.FieldType) ? ScriptableObject.CreateInstance(f.FieldType) : go.GetComponent(f.FieldType) ?? go.AddComponent(f.FieldType);
                value.name = f.FieldType.Name;
                f.SetValue(effect, value);
            }
        }
        var windows = (Dictionary<string, WindowAnimationController>)typeof(DialogsManager).GetProperty("Windows", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        foreach (string name in new[] { "ExitWindow", "RenvevoM3GameCompleteWindow", "RenvevoM3GameLostWindow" })
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Animator));
            go.SetActive(false);
            windows[name] = go.AddComponent<WindowAnimationController>();
            typeof(WindowAnimationController).GetField("window", Fields).SetValue(windows[name], new GameObject("window"));
            go.SetActive(true);
        }
        var game = (GameController)GameControllerBase.Instance;
        // GameController.StartGame, as the start window's callback (TargetController.ActiveControllers) runs it, less its
        // start event to the publisher's SDK, which in this process leaves the SDK stand-in unusable for later tests.
        typeof(GameController).GetField("m_state", Fields).SetValue(game, GameController.GameState.Playing);
        return game;
    }

    static GameElementColor.Color? Colour(int r, int c) => (GameControllerBase.GameFieldController.GetCellElementViewBase(r, c) as GameElementColorView)?.ColorElementModel.m_Color;

    static void Target(GameElementColor.Color colour, int count)
    {
        var targets = (Dictionary<TargetController.TargetType, TargetBase>)typeof(TargetController).GetField("m_targets", Fields).GetValue(GameControllerBase.TargetController);
        var goal = new GameObjectsFactory.TargetDescription { m_type = TargetBase.Type.Color6, m_color = colour, m_quantity = count };
        targets[TargetController.TargetType.Target1] = new TargetBase(count) { Key = GameFieldControllerStatsKeyGenerator.GenerateKey(goal) };
    }

    // The cells of colour that line up (three or more in a row or a column, or a square) through (r, c).
    static IEnumerable<(int, int)> Lined(GameElementColor.Color?[,] g, int r, int c)
    {
        Func<int, int, bool> same = (y, x) => y >= 0 && x >= 0 && y < 9 && x < 12 && g[y, x] == g[r, c];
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

    // The first neighbouring pair whose swap lines up exactly count pieces (none, or three: one line), and those pieces.
    static (CellView, CellView, GameElementBaseView[]) FindSwap(int count)
    {
        var g = new GameElementColor.Color?[9, 12];
        for (int r = 0; r < 9; r++) for (int c = 0; c < 12; c++) g[r, c] = Colour(r, c);
        for (int r = 0; r < 9; r++)
            for (int c = 0; c < 12; c++)
                foreach (var (r2, c2) in new[] { (r, c + 1), (r + 1, c) })
                {
                    if (r2 > 8 || c2 > 11 || g[r, c] == g[r2, c2]) continue;
                    (g[r, c], g[r2, c2]) = (g[r2, c2], g[r, c]);
                    var lined = Lined(g, r, c).Concat(Lined(g, r2, c2)).Distinct().ToList();
                    (g[r, c], g[r2, c2]) = (g[r2, c2], g[r, c]);
                    Func<(int, int), (int, int)> before = p => p == (r, c) ? (r2, c2) : p == (r2, c2) ? (r, c) : p;
                    if (lined.Count == count)
                        return (Cell(r, c), Cell(r2, c2), lined.Select(before).Select(p => Cell(p.Item1, p.Item2).ElementView).ToArray());
                }
        throw new InvalidOperationException("no such swap");
    }

    static CellView Cell(int r, int c) => GameControllerBase.GameFieldController.GetCellView(r, c);

    static void Settle()
    {
        var deadline = DateTime.UtcNow.AddSeconds(20);
        EngineLoop.RunFrames(2);
        EngineLoop.Run(() => !MatchLogic.Instance.IsActive || DateTime.UtcNow > deadline);
        Assert.False(MatchLogic.Instance.IsActive, string.Join("\n", s_Log.Take(3)));
        EngineLoop.RunFrames(30);
    }

    [Fact]
    public void StartingALevelBuildsTheShippedFieldItsGeneratorsAndMoves()
    {
        using (var server = MatchGameHost.Program.StartServer(m_Server, m_Data))
        {
            GameController game = StartLevel(server);
            int rows = 0, columns = 0;
            GameControllerBase.GameFieldController.GetLevelDimensions(ref rows, ref columns);
            Assert.Equal((9, 12), (rows, columns));
            for (int r = 0; r < 9; r++)
                for (int c = 0; c < 12; c++)
                {
                    Assert.IsType<CellFill>(GameControllerBase.GameFieldController.GetCellModel(r, c));
                    Assert.NotNull(Colour(r, c));                         // a random colour from the level's four
                }
            Assert.Equal(4, Enumerable.Range(0, 108).Select(i => Colour(i / 12, i % 12)).Distinct().Count());
            Assert.Equal(12, GameControllerBase.GeneratorController.Generators.Count);
            Assert.Equal(20, game.TurnsLeftLogic);
            Assert.Equal("level_0001", game.m_levelID);
            Assert.Equal(GameController.GameState.Playing, game.State);
            Assert.Empty(m_Errors);
        }
    }

    [Fact]
    public void SwapThatMakesThreeRemovesThemRefillsTheFieldAndTakesAMoveAndOneThatMakesNoneIsSwappedBack()
    {
        using (var server = MatchGameHost.Program.StartServer(m_Server, m_Data))
        {
            GameController game = StartLevel(server);
            var (from, to, none) = FindSwap(0);
            GameElementBaseView a = from.ElementView, b = to.ElementView;
            MatchLogic.Instance.Turn(from, to);                          // as SwapElementsController.DetectClick does
            Settle();
            Assert.Same(a, from.ElementView);
            Assert.Same(b, to.ElementView);
            Assert.True(game.IsZeroTurn);

            var (from3, to3, three) = FindSwap(3);
            MatchLogic.Instance.Turn(from3, to3);
            Settle();
            Assert.All(three, v => Assert.True(v.IsGameObjectDestroy));
            var field = Enumerable.Range(0, 108).Select(i => Cell(i / 12, i % 12)).ToList();
            Assert.All(field, c => Assert.False(c.IsCellEmpty));         // fallen and refilled from the top row
            Assert.DoesNotContain(field, c => three.Contains(c.ElementView));
            Assert.Null(Matcher.FindMatch());                           // cascades resolved
            Assert.Equal(19, game.TurnsLeftLogic);
            Assert.Equal(GameController.GameState.Playing, game.State);
            Assert.Empty(m_Errors);
        }
    }

    [Fact]
    public void LevelIsWonWhenItsTargetIsReached()
    {
        using (var server = MatchGameHost.Program.StartServer(m_Server, m_Data))
        {
            GameController game = StartLevel(server);
            var (from, to, three) = FindSwap(3);
            MatchLogic.Instance.Turn(from, to);
            Settle();
            Assert.Equal(GameController.GameState.Playing, game.State);
            // The colour target counts only as a Color6Target flying to its target window, neither of which can be
            // built here (see StartLevel): its last piece arriving is TargetBase.UpdateViewTargetBase completing it.
            GameControllerBase.TargetController.ForceCompleteTargets();
            EngineLoop.RunFrames(2);
            Assert.True(game.IsLevelWin);
            // EndLevel's win branch then needs TutorialController.Init, which the start window's callback runs and which
            // needs the tutorial's art: it stops there, before its state change.
            Assert.All(m_Errors, e => Assert.Contains("GameController.EndLevel", e));
        }
    }

    [Fact]
    public void LevelIsLostWhenTheMovesRunOut()
    {
        using (var server = MatchGameHost.Program.StartServer(m_Server, m_Data))
        {
            GameController game = StartLevel(server);
            game.SetupLevelTurns(1);
            var (from, to, three) = FindSwap(3);
            MatchLogic.Instance.Turn(from, to);
            Settle();
            Assert.False(game.IsLevelWin);
            Assert.Equal(0, game.TurnsLeftLogic);
            Assert.Equal(GameController.GameState.FinishGame, game.State);
            Assert.Empty(m_Errors);
        }
    }

    [Fact]
    public void BombRemovesThePieceItHitsAndTheFieldRefills()
    {
        using (var server = MatchGameHost.Program.StartServer(m_Server, m_Data))
        {
            GameController game = StartLevel(server);
            CellView hit = Cell(4, 5);
            GameElementBaseView piece = hit.ElementView;
            MatchLogic.Instance.BombActivate(hit);                      // as BombBonus.Do does once its hammer lands
            Settle();
            Assert.True(piece.IsGameObjectDestroy);
            Assert.False(hit.IsCellEmpty);
            Assert.Equal(20, game.TurnsLeftLogic);
            Assert.Empty(m_Errors);
        }
    }

    [Fact]
    public void LevelSavedOnTheServerLoadsBackAndAnUnknownLevelIsAServerError()
    {
        using (var server = MatchGameHost.Program.StartServer(m_Server, m_Data))
        {
            Server.ServerConfig.addressOverride = m_Server;
            Game.State.current = Game.State.player = new GameState();
            var levels = new GameObject("ServerIO").AddComponent<Server.ServerLoadLevelController>();
            var state = new Hashtable { ["m_Turns"] = 20, ["name"] = "level_0001" };
            levels.SaveLevels(state, "level_0001");                      // as SavePanel.Savelevel does
            EngineLoop.Run(() => server.Requests.Any(r => r.StartsWith("save_levels?")));
            Hashtable loaded = levels.GetGameStateFromServer("level_0001").gamestate;
            Assert.Equal(20, Convert.ToInt32(loaded["m_Turns"]));
            Assert.Equal("level_0001", loaded["name"]);
            Assert.Throws<Server.ServerErrorException>(() => levels.GetGameStateFromServer("level_9999"));
            Assert.Empty(m_Errors);
        }
    }

    [Fact]
    public void TesterCheckWithNoTestOnTheServerCompletesOnceAndKeepsNoTest()
    {
        using (var server = MatchGameHost.Program.StartServer(m_Server, m_Data))
        {
            Server.ServerConfig.addressOverride = m_Server;
            Game.State.current = Game.State.player = new GameState();
            var ab = new GameObject("ServerIO").AddComponent<Server.ServerABTestingController>();
            int completed = 0;
            ab.CheckUserIsTester(() => completed++);                     // as the start's synchronisation does
            Assert.Equal(1, completed);
            Assert.Contains(server.Requests, r => r.StartsWith("check_ab_testing?"));
            Assert.False(ABTestingData.Instance.IsAbTester);
            Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "ab_testing_LEVELs")));
            Assert.Empty(m_Errors);
        }
    }
}
