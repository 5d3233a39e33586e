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

// Story and meta-progression jobs through the first commit's managers. The boot stops at the synchronised state, and
// each job is driven at the manager method its window or the town calls.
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
        StartTests.NewProcess();
        string data = Application.DataRoot = Path.Combine(Path.GetTempPath(), "story-tests-" + Guid.NewGuid().ToString("N"));
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        string server = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
        l.Stop();
        Directory.CreateDirectory(Path.Combine(data, "server"));
        File.WriteAllText(Path.Combine(data, "server", "server.json"), "{\"events\":" + events + "}");
        var gameServer = MatchGameHost.Program.StartServer(server, data);
        MatchGameHost.Program.Start(data, server);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        EngineLoop.Run(() => (SceneManager.GetActiveScene().name == "game" && State.current.Synchronized) || DateTime.UtcNow > deadline);
        Assert.True(State.current.Synchronized);
        return gameServer;
    }

    // As the match-3 reports a level and the town reads it back on its return (GameQuestsManager.Update).
    static void Played(string level, QuestType type, int result = 1, int usedLives = 0)
    {
        Match3ResultAdapter.ClearData();
        Match3ResultAdapter.SendLevelResult(new LevelResult { LevelId = level, Result = result, GameCurrencyCount = 30, StarCount = 1 }, type, usedLives);
        Singleton<GameQuestsSingleton>.Instance.QuestsManager.HandleMatch3Result(GameQuestsSingleton.LevelResult);
        GameQuestsSingleton.ClearResultPrefs();
    }

    [Fact]
    public void PrestigeRankProgressFollowsTheThresholdsOfTheRanksConfig()
    {
        // What the HUD's prestige counter shows; CheckRank, which would raise the rank, is empty in the first commit.
        var ranks = new Map.PrestigeRanksManager();
        ranks.Load();   // default-prestige_ranks: 0, 50, 150
        Assert.Equal(1f, ranks.GetRankProgress(new SafeInt(0)));
        Assert.Equal(1.5f, ranks.GetRankProgress(new SafeInt(25)));
        Assert.Equal(2.25f, ranks.GetRankProgress(new SafeInt(75)));
        Assert.Equal(3f, ranks.GetRankProgress(new SafeInt(150)));
        Assert.Equal(new Vector2Int(25, 100), ranks.GetRankAmountProgress(new SafeInt(75)));
        Assert.Equal(new Vector2Int(-1, -1), ranks.GetRankAmountProgress(new SafeInt(150)));
        Assert.Equal(150, ranks.RankPrestige(9));   // clamped to the top rank
        Assert.Empty(m_Errors);
    }

    [Fact]
    public void FinisherHoldsBackTheStoryAndCountsItsLevelsUntilALostLevel()
    {
        using var server = Boot();
        GameFinisherController finisher = Singleton<GameFinisherController>.Instance;
        finisher.Init();   // default_finisher: finisher_00, one level
        finisher.StartFinisher();
        Assert.True(State.player.Finisher.IsFinisherStarted);
        Assert.Equal("finisher_00", State.player.Finisher.CurrentPlayFinisherId);
        m_Errors.Clear();   // its start dialog needs the map's HUD, made when the town comes up after the boot stops

        GameQuestsManager quests = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
        quests.GeneralLoad();
        Assert.Null(quests.CurrentPuzzle);   // no story puzzle while it runs
        int dust = State.player.GameCurrency.Val;
        Played("level_0001", QuestType.Finisher);
        Assert.True(finisher.IsCurrentFinisherComplete());
        Assert.Equal(dust + 30, State.player.GameCurrency.Val);
        Played("level_0001", QuestType.Finisher, 0, 1);   // a lost level that cost a life
        Assert.False(finisher.IsCurrentFinisherComplete());

        quests.StopFinisherAndStartNewPuzzle();
        Assert.False(State.player.Finisher.IsFinisherStarted);
        Assert.Equal("loc00", quests.CurrentPuzzle.ID);
        Assert.Empty(m_Errors);
    }

    static string MagicTree(int startDays, int endDays)
    {
        Func<int, string> at = d => DateTime.Now.AddDays(d).ToString(CultureInfo.CurrentCulture);
        return "[{\"code\":\"magictree\",\"name\":\"WinCounter\",\"start_time\":\"" + at(startDays) + "\",\"end_time\":\"" + at(endDays) + "\"}]";
    }

    [Fact]
    public void WinCounterEventIsOpenOnlyInsideItsWindowAndClosesAtTwentyWins()
    {
        using (Boot(MagicTree(-1, 1)))
        {
            Assert.True(RenvevoAdapter.instance.winCounterEventActive);
            for (int i = 0; i < 19; i++) RenvevoAdapter.instance.WinCounterSuccess();   // as GameCompleteUnityUI on a won level
            Assert.True(RenvevoAdapter.instance.winCounterEventActive);
            RenvevoAdapter.instance.WinCounterSuccess();
            Assert.False(RenvevoAdapter.instance.winCounterEventActive);
        }
        using (Boot(MagicTree(-3, -1)))
            Assert.False(RenvevoAdapter.instance.winCounterEventActive);
        using (Boot(MagicTree(1, 3)))
            Assert.False(RenvevoAdapter.instance.winCounterEventActive);
        Assert.Empty(m_Errors);
    }

    [Fact]
    public void AchievementLevelIsDoneWhenItsCounterReachesTheConfiguredCount()
    {
        using var server = Boot();
        var hud = new GameObject("HUD");   // the HUD's script: the boot stops before the town makes it
        hud.SetActive(false);
        Main.Instance.map.m_HUD = hud.AddComponent<Game.Windows.UnityGui.UguiHud>();
        GameAchievementManager achievements = Singleton<GameQuestsSingleton>.Instance.AchievementManager;

        achievements.AddBuiltCount();   // as Upgradeable on a new building; default-puzzle_gameachivment: 3 and 10 built
        achievements.AddBuiltCount();
        Assert.Equal(0, achievements.GetAchievementsDoneCount());
        achievements.AddBuiltCount();
        Assert.Equal(1, achievements.GetAchievementsDoneCount());
        Assert.Equal(GameEditor.GameAchievementLevel.LevelStatus.Done, achievements.GetStatus("ach_buildings_0"));
        Assert.Equal(GameEditor.GameAchievementLevel.LevelStatus.Active, achievements.GetStatus("ach_buildings_1"));
        Assert.Equal(1, ((Hashtable)State.current.UsedGameAchivments["status"])["ach_buildings_0"]);
        Assert.Empty(m_Errors);
    }
}
