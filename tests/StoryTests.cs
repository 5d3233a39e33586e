using System;
using System.Collections;
using System.Collections.Generic;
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
    public void WinningAQuestsLastLevelCompletesTheQuestAndSavesIt()
    {
        using var server = Boot();
        var fresh = new GameQuestsManager();
        fresh.GeneralLoad();   // a new player: the first puzzle of default_quests
        Assert.Equal("loc00", fresh.CurrentPuzzle.ID);
        Assert.Equal("loc00", ((Hashtable)State.current.UsedQuests["__current"])["__puzzle"]);

        // The saved progress of a player who has taken the first quest.
        State.current.UsedQuests = new Hashtable { { "__state", (int)PuzzleState.Started },
            { "__current", new Hashtable { { "__puzzle", "loc00" }, { "__quest", "loc00q00" }, { "__qstate", (int)QuestState.Started } } } };
        GameQuestsManager quests = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
        quests.GeneralLoad();
        quests.QuestObjectsController.Clear();   // the town's quest objects (popups) are art: not loaded
        Assert.Equal(QuestState.Started, quests.CurrentQuest.State);
        int coins = State.current.GameCurrency.Val, stars = State.current.QuestStars.Val;

        Played("level_0001", QuestType.PlayLine);
        Assert.Equal(coins + 30, State.current.GameCurrency.Val);
        Assert.Equal(stars + 1, State.current.QuestStars.Val);
        Assert.True(quests.CurrentQuest.Levels[0].IsDone);
        Assert.Equal(QuestState.Completed, quests.CurrentQuest.State);   // the town's next Update starts the reward
        var saved = (Hashtable)State.current.UsedQuests["__current"];
        Assert.Equal("1", saved["level_0001"]);
        Assert.Equal((int)QuestState.Completed, Convert.ToInt32(saved["__qstate"]));
        Assert.Empty(m_Errors);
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
    public void HelpDesiresWaitForTheirTimerAndFullEnergyAndAMissedOneIsRescheduled()
    {
        using var server = Boot();
        State.current.UsedQuests = new Hashtable { { "loc00", "1" } };   // the story is done: desires may come
        Singleton<GameQuestsSingleton>.Instance.QuestsManager.GeneralLoad();
        CharacterHelpDesiresManager help = Singleton<GameQuestsSingleton>.Instance.CharacterHelpDesiresManager;
        help.GeneralLoad();   // as OnSpecialCitizensControllerAwaken/Enabled
        help.SpecialLoad();
        CharacterHelpDesiresConfig config = CharacterHelpDesiresConfig.Instance;
        double now = State.current.RealTime;

        config.SetNextDesireGenerationTime(now - 1);
        help.UpdateDesires();   // full energy: no desire
        Assert.Equal(now - 1, config.NextDesireGenerationTime);
        Assert.True(help.AreHelpDesiresMuted);

        State.current.energyState.ChangeEnergy(3, false);
        config.SetNextDesireGenerationTime(now + 60);
        help.UpdateDesires();   // the timer has not run out
        Assert.Equal(now + 60, config.NextDesireGenerationTime);
        Assert.False(help.AreHelpDesiresMuted);

        config.SetNextDesireGenerationTime(now - 1);
        help.UpdateDesires();   // no citizen is free on the unloaded map
        Assert.InRange(config.NextDesireGenerationTime - State.current.RealTime, 600, 1200);
        Assert.Empty(config.UsedList);
        Assert.Empty(m_Errors);
    }

    [Fact]
    public void CompositeIsAssembledOnceWhenAllItsPartsAreCollectedAndItsBuildingIsPlaced()
    {
        using var server = Boot();
        // The boot stops at the synchronised state, before the town: the map is switched on here and emptied, as a map
        // load starts, then switched off again while Main is alive (its OnDisable reads Main).
        Main.Instance.map.gameObject.SetActive(true);
        Main.Instance.map.MapObjectsController.DestroyAll(true);
        Main.Instance.map.gameObject.SetActive(false);
        m_Errors.Clear();   // the map came up before the warm-up made the clouds its phrases wait for
        GameCollectionsManager collections = Singleton<GameQuestsSingleton>.Instance.GameCollectionsManager;
        collections.Load();   // default-collections: col_pond = shell + pearl
        CollectionCompositeItemDescription pond = collections.CurrentCollectionCompositeItems.Find(c => c.Id == "col_pond");
        Assert.False(collections.CanAssembleComposite(pond));
        collections.RevealNewCollectionItem("col_shell");
        Assert.False(collections.CanAssembleComposite(pond));
        collections.RevealNewCollectionItem("col_pearl");
        Assert.True(collections.CanAssembleComposite(pond));

        collections.StartRewardBuildingProcess(pond);   // the reward building is being placed...
        collections.CancelRewardBuildingProcess();   // ...and the placing is cancelled
        collections.CompleteRewardBuildingProcess();
        Assert.Equal(0, pond.Count);
        collections.StartRewardBuildingProcess(pond);
        collections.CompleteRewardBuildingProcess();
        Assert.Equal(1, pond.Count);
        Assert.False(collections.CanAssembleComposite(pond));
        Assert.Equal(1, collections.GetBuildingPrizeAmount("d_heartPond"));
        Assert.Contains("col_pond", JSON.JsonEncode(State.current.UsedCompositeItemsCollections));
        Assert.Empty(m_Errors);
    }
}
