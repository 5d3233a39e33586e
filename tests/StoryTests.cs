using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Game;
using MatchGame;
using Quests;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Story and meta-progression jobs through the first commit's managers. The windows that drive them are
// prefabs (not shipped), so each job is driven at the manager method its window or the town calls.
[Collection("Engine")]
public class StoryTests
{
    readonly List<string> m_Errors = new List<string>();

    public StoryTests()
    {
        EngineLoop.Reset();
        Application.DataRoot = Path.Combine(Path.GetTempPath(), "story-tests-" + Guid.NewGuid().ToString("N"));
        Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) m_Errors.Add(c + "\n" + s); };
        State.current = State.player = new GameState();
    }

    // The host's start with the server stand-in (events: its activity list), up to the synchronised state.
    IDisposable Boot(string events = "[]")
    {
        string data = Application.DataRoot;
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        string server = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
        l.Stop();
        Directory.CreateDirectory(Path.Combine(data, "server"));
        File.WriteAllText(Path.Combine(data, "server", "server.json"), "{\"events\":" + events + "}");
        var gameServer = MatchGameHost.Program.StartServer(server, data);
        TouchLocker.Unlock(true);
        MatchGameHost.Program.Start(data, server);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        EngineLoop.Run(() => (SceneManager.GetActiveScene().name == "game" && State.current.Synchronized) || DateTime.UtcNow > deadline);
        Assert.True(State.current.Synchronized);
        m_Errors.Clear();                                         // the warm-up stops at the missing Prefabs/Transitions
        return gameServer;
    }

    static void Won(string level, QuestType type, int usedLives = 0, string eventId = null, int result = 1)
    {
        // As the match-3 reports a level and the town reads it back on its return (GameQuestsManager.Update).
        Match3ResultAdapter.ClearData();
        Match3ResultAdapter.SendLevelResult(new LevelResult { LevelId = level, Result = result, GameCurrencyCount = 30, StarCount = 1 }, type, usedLives, eventId);
        Singleton<GameQuestsSingleton>.Instance.QuestsManager.HandleMatch3Result(GameQuestsSingleton.LevelResult);
        GameQuestsSingleton.ClearResultPrefs();
    }

    [Fact]
    public void WinningAQuestsLastLevelCompletesItAndStartsTheReward()
    {
        using var server = Boot();
        var fresh = new GameQuestsManager();
        fresh.GeneralLoad();                                      // a new player: the first puzzle of default_quests
        Assert.Equal("loc00", fresh.CurrentPuzzle.ID);
        Assert.Equal("loc00", ((Hashtable)State.current.UsedQuests["__current"])["__puzzle"]);

        // The saved progress of a player who has taken the first quest.
        State.current.UsedQuests = new Hashtable { { "__state", (int)PuzzleState.Started },
            { "__current", new Hashtable { { "__puzzle", "loc00" }, { "__quest", "loc00q00" }, { "__qstate", (int)QuestState.Started } } } };
        GameQuestsManager quests = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
        quests.GeneralLoad();
        quests.QuestObjectsController.Clear();                    // the town's quest objects (popups) are art: not loaded
        Assert.Equal(QuestState.Started, quests.CurrentQuest.State);
        int coins = State.current.GameCurrency.Val, stars = State.current.QuestStars.Val;

        Won("level_0001", QuestType.PlayLine);
        Assert.Equal(coins + 30, State.current.GameCurrency.Val);
        Assert.Equal(stars + 1, State.current.QuestStars.Val);
        Assert.True(quests.CurrentQuest.Levels[0].IsDone);
        Assert.Equal(QuestState.Completed, quests.CurrentQuest.State);   // the town's next Update starts the reward
        Assert.Same(quests.CurrentQuest, quests.LastCompletedQuest);
        var saved = (Hashtable)State.current.UsedQuests["__current"];
        Assert.Equal("1", saved["level_0001"]);
        Assert.Equal((int)QuestState.Completed, Convert.ToInt32(saved["__qstate"]));
        Assert.Empty(m_Errors);
    }

    [Fact]
    public void PrestigeRankProgressFollowsTheThresholdsOfTheRanksConfig()
    {
        var ranks = new Map.PrestigeRanksManager();
        ranks.Load();                                             // default-prestige_ranks: 0, 50, 150
        Assert.Equal(1f, ranks.GetRankProgress(new SafeInt(0)));
        Assert.Equal(1.5f, ranks.GetRankProgress(new SafeInt(25)));
        Assert.Equal(2f, ranks.GetRankProgress(new SafeInt(50)));
        Assert.Equal(2.25f, ranks.GetRankProgress(new SafeInt(75)));
        Assert.Equal(3f, ranks.GetRankProgress(new SafeInt(150)));
        Assert.Equal(3f, ranks.GetRankProgress(new SafeInt(5000)));
        Assert.Equal(new Vector2Int(25, 100), ranks.GetRankAmountProgress(new SafeInt(75)));
        Assert.Equal(new Vector2Int(-1, -1), ranks.GetRankAmountProgress(new SafeInt(150)));
        Assert.Equal(150, ranks.RankPrestige(9));                 // clamped to the top rank
        State.current.Prestige = new SafeInt(200);
        ranks.CheckRank();                                        // its body is empty in the first commit
        Assert.Equal(1, State.current.PrestigeRank);
        Assert.Empty(m_Errors);
    }
}
