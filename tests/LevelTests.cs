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
        : field == "m_framePrefab" ? typeof(Image) : field.EndsWith("ColorPrefab") ? typeof(GameElementColorView) : null;

    // The host's start, then level_0001 as GameQuestsManager.StartMatch3 starts it. The scene's art is not shipped:
    // the views, prefabs and element sprites the code looks for are bare objects; the transition prefab is absent, so
    // SwitchToMatch3 stops before its own call of TestSyncronizeTown, made here. The colour target loads its icon
    // texture untyped (Resources.Load(path) as Texture2D), which gets no placeholder, so the level set-up stops at the
    // target (Color6Target); the steps the load takes after it, as far as these jobs need them, are run as
    // GameFieldController.LoadFromJsonData and GameController.OnEnable run them. Effects load as blank assets.
    GameController StartLevel(GameServerStandIn.GameServer server)
    {
        TouchLocker.Unlock(true);
        MatchGameHost.Program.Start(m_Data, m_Server);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        EngineLoop.Run(() => (SceneManager.GetActiveScene().name == "game" && Game.State.current.Synchronized) || DateTime.UtcNow > deadline);
        Assert.True(Game.State.current.Synchronized);
        m_Errors.Clear();                                        // the town's own missing art

        var store = new GameObject("prefabs");
        store.SetActive(false);
        Fill(UiController.Instance, null, n => null);
        GameObject root = Main.Instance.synchronizer.matchGame.transform.Find("GameController").gameObject;
        var factory = root.GetComponent<GameObjectsFactory>();
        Fill(factory, store.transform, FactoryScript);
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
        return (GameController)GameControllerBase.Instance;
    }

    static GameElementColor.Color? Colour(int r, int c) => (GameControllerBase.GameFieldController.GetCellElementViewBase(r, c) as GameElementColorView)?.ColorElementModel.m_Color;

    static bool InLine(GameElementColor.Color?[,] g, int r, int c)
    {
        Func<int, int, bool> same = (y, x) => y >= 0 && x >= 0 && y < 9 && x < 12 && g[y, x] == g[r, c];
        return (same(r, c - 1) && (same(r, c - 2) || same(r, c + 1))) || (same(r, c + 1) && same(r, c + 2))
            || (same(r - 1, c) && (same(r - 2, c) || same(r + 1, c))) || (same(r + 1, c) && same(r + 2, c))
            || new[] { (-1, -1), (-1, 1), (1, -1), (1, 1) }.Any(d => same(r + d.Item1, c) && same(r, c + d.Item2) && same(r + d.Item1, c + d.Item2));   // squares
    }

    // The first neighbouring pair whose swap does (or does not) line up three of a colour.
    static (CellView, CellView) FindSwap(bool matching)
    {
        var g = new GameElementColor.Color?[9, 12];
        for (int r = 0; r < 9; r++) for (int c = 0; c < 12; c++) g[r, c] = Colour(r, c);
        for (int r = 0; r < 9; r++)
            for (int c = 0; c < 12; c++)
                foreach (var (r2, c2) in new[] { (r, c + 1), (r + 1, c) })
                {
                    if (r2 > 8 || c2 > 11 || g[r, c] == g[r2, c2]) continue;
                    (g[r, c], g[r2, c2]) = (g[r2, c2], g[r, c]);
                    bool match = InLine(g, r, c) || InLine(g, r2, c2);
                    (g[r, c], g[r2, c2]) = (g[r2, c2], g[r, c]);
                    if (match == matching) return (GameControllerBase.GameFieldController.GetCellView(r, c), GameControllerBase.GameFieldController.GetCellView(r2, c2));
                }
        throw new InvalidOperationException("no such swap");
    }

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
            Assert.Equal(GameController.GameState.Inited, game.State);
            Assert.Empty(m_Errors);
        }
    }

    // The swap that matches goes on into the destroy effects (DestroyObjectEffect and the other effect assets), whose
    // settings are art not shipped; the swap that does not match goes through the swap effects as bare instances.
    [Fact]
    public void SwapThatMakesNoMatchIsSwappedBackAndTakesNoMove()
    {
        using (var server = MatchGameHost.Program.StartServer(m_Server, m_Data))
        {
            GameController game = StartLevel(server);
            var (from, to) = FindSwap(false);
            GameElementBaseView a = from.ElementView, b = to.ElementView;
            MatchLogic.Instance.Turn(from, to);                          // as SwapElementsController.DetectClick does
            Settle();
            Assert.Same(a, from.ElementView);
            Assert.Same(b, to.ElementView);
            Assert.Equal(20, game.TurnsLeftLogic);
            Assert.True(game.IsZeroTurn);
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
