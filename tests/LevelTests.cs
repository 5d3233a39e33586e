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

// Level jobs through the host's start, the game's switch to the match-3 and its load of the shipped level_0001,
// and the server jobs of levels and A/B tests against the server stand-in.
[Collection("Engine")]
public class LevelTests
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    readonly List<string> m_Errors = new List<string>();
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
        Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) m_Errors.Add(c + "\n" + s); };
    }

    // Every empty object reference of the script becomes a bare inactive object carrying the script its users expect.
    static void Fill(Component owner, Transform store, Func<string, Type> script)
    {
        foreach (FieldInfo f in owner.GetType().GetFields(Fields))
            if (f.FieldType == typeof(GameObject) && (GameObject)f.GetValue(owner) == null)
            {
                var go = new GameObject(f.Name);
                go.transform.SetParent(store, false);
                Type t = script(f.Name);
                if (t != null) go.AddComponent(t);
                f.SetValue(owner, go);
            }
    }

    static Type FactoryScript(string field) => field == "m_cellViewPrefab" ? typeof(CellView) : field == "m_generatorPrefab" ? typeof(GeneratorView)
        : field == "m_framePrefab" ? typeof(Image) : field.EndsWith("ColorPrefab") ? typeof(GameElementColorView) : null;

    // The host's start, then level_0001 as GameQuestsManager.StartMatch3 starts it. The scene's art is not shipped:
    // the views, prefabs and element sprites the code looks for are bare objects; the transition prefab is absent, so
    // SwitchToMatch3 stops before its own call of TestSyncronizeTown, made here. The colour target's icon texture is
    // absent too, so the level set-up stops at the target (Color6Target); the steps the load takes after it, as far
    // as these jobs need them, are run as GameFieldController.LoadFromJsonData and GameController.OnEnable run them.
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
        Assert.All(m_Errors, e => Assert.Contains("Color6Target..ctor", e));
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
            || (same(r - 1, c) && (same(r - 2, c) || same(r + 1, c))) || (same(r + 1, c) && same(r + 2, c));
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

    static void Settle() { EngineLoop.RunFrames(2); EngineLoop.Run(() => !MatchLogic.Instance.IsActive); EngineLoop.RunFrames(30); }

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
}
