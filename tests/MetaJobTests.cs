using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using Game;
using Game.Windows.UnityGui;
using Game.Windows.UnityGui.Currency;
using MatchGame;
using Quests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Meta-progression jobs from the host's start through the game's own buttons: the finisher once the quest line is done,
// the timed events and the win-counter event, the leaderboards with a visit to another player's town, the achievements,
// a prestige rank reached.
[Collection("Engine")]
public class MetaJobTests
{
    // A player whose quest line is done. The game's own way there (the quests' rewards with their windows and cut-scenes)
    // is the quest line's job, so the saved state holds the two puzzles of default_quests as done.
    static void QuestLineDone() { State.player.UsedQuests = new Hashtable { { "loc00", "1" }, { "loc01", "1" } }; }

    // The win-counter event ("magictree") on the server's event list, open from yesterday to tomorrow.
    static string MagicTree()
    {
        Func<int, string> at = d => DateTime.Now.AddDays(d).ToString(CultureInfo.CurrentCulture);
        return "{\"events\":[{\"code\":\"magictree\",\"name\":\"WinCounter\",\"start_time\":\"" + at(-1) + "\",\"end_time\":\"" + at(1) + "\"}]}";
    }

    // A tap on a level item's button: the level's task window.
    static void Start(BaseQuestLevelItem level)
    {
        level.GetComponent<Button>().onClick.Invoke();
        Play.Frames(2);
    }

    // The task window's play button, then the swap that wins level_0001 (its reds beside the stone): the win window.
    static GameCompleteUnityUI Win()
    {
        Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Match3GameTaskWindow>(), "m_okBtn"));
        Play.Swap(Play.Cell(0, 2), Play.Cell(0, 3));
        Assert.True(GameControllerBase.Instance.IsLevelWin);
        Play.Frames(3);
        return Play.Shown<GameCompleteUnityUI>();
    }

    // The win window's continue, then the reward window's button back to the town; a level that gave neither points (its
    // remaining moves' blasts, which fall at random) nor stars goes back at once, as DialogAdapter.ShowFinalDialog does.
    static void BackToTown(GameCompleteUnityUI complete)
    {
        Play.Tap(complete.CloseButton);
        Play.Settle();
        if (GameControllerBase.ScoreController.Points > 0 || GameController.MatchParams.Stars > 0)
            Play.Shown<uGui.M3.M3RewardGameWindow>().transform.Find("ReturnToTown").GetComponent<Button>().onClick.Invoke();
        Play.Frames(5);
    }

    // A tap on the cut-scene dialog: its next line, or its end.
    static void NextLine()
    {
        Play.Part<Button>(CutSceneManager.Instance, "m_ShowNextDialogButton").onClick.Invoke();
        Play.Frames(2);
    }

    [Fact]
    public void FinisherOffersItsLevelsOnceTheQuestLineIsDoneAndAWonFinisherGivesItsReward()
    {
        using (var play = new Play(saved: QuestLineDone))
        {
            Play.Tap(Map.Map.Instance.m_HUD.m_QuestsButton);
            Assert.True(State.player.Finisher.IsFinisherStarted);
            Assert.True(CutSceneManager.Instance.IsDialogPlaying);   // the finisher's start dialog, once
            NextLine();
            var finisher = Play.Shown<FinisherWindowUGUI>();
            Start(Play.Part<FinisherLevelItem[]>(finisher, "_levels")[0]);
            Assert.Equal(QuestType.Finisher, GameController.MatchParams.QuestType);
            BackToTown(Win());
            Assert.True(GameFinisherController.Instance.IsCurrentFinisherComplete());

            // The finisher window comes back complete; its scroll flies to the reward window (default_finisher: a bush,
            // a hammer, five coins and a start bonus).
            Play.Frames(3);
            var reward = Play.Shown<FinisherRewardWindow>();
            int hammers = State.player.BombBonusCount.Val, coins = State.player.PremiumCurrency.Val, bonuses = State.player.ThirdStartingBonusCount.Val;
            Play.Part<Button>(reward, "m_RewardButton").onClick.Invoke();
            Play.Frames(3);
            Assert.Equal((hammers + 1, coins + 5, bonuses + 1), (State.player.BombBonusCount.Val, State.player.PremiumCurrency.Val, State.player.ThirdStartingBonusCount.Val));
            Assert.Equal(1, State.player.Finisher.GetRewardDecorCount("d_bush"));
            NextLine();   // its finish dialog; then the finisher starts again from its first level
            Assert.False(CutSceneManager.Instance.IsDialogPlaying);
            Assert.False(GameFinisherController.Instance.IsCurrentFinisherComplete());
            play.NoFaults();
        }
    }

    [Fact]
    public void TimedEventOpensItsLevelsAndTheWinCounterEventCountsWinsUpToItsReward()
    {
        using (var play = new Play(saved: QuestLineDone, server: MagicTree()))
        {
            // default_events' event_00, running now and open once the quest loc00q01 is done: its button on the HUD.
            Play.Tap(Map.Map.Instance.m_HUD.RootDynamicButtons.GetComponentsInChildren<EventCounter>().Single().GetComponent<UnityUISimpleButton>());
            var events = Play.Shown<EventWindow>();
            Assert.Equal("Town Festival", Play.Part<Text>(events, "_titleText").text);
            Start(Play.Part<Transform>(events, "_eventLevelsRoot").GetComponentsInChildren<EventQuestLevelItem>().Single());
            Assert.Equal(("level_0001", "event_00"), (GameController.MatchParams.LevelPath, GameController.MatchParams.EventId));

            // The win window shows the win-counter event's panel with the first win; its first milestone's button shows
            // that milestone's reward (CfgWinCounterEvent: fifty dust at two wins).
            GameCompleteUnityUI complete = Win();
            var counter = complete.GetComponentInChildren<WinCounterEventUnityUI>();
            Assert.True(counter.gameObject.activeInHierarchy);
            Assert.Equal(1, RenvevoAdapter.instance.userBehaviorInfo.winCounter);
            Play.Tap(Play.Part<UnityUISimpleButton>(counter, "btnReward0"));
            Assert.Equal("x50", Play.Part<CommonPropWidget[]>(counter, "rewardWidgets")[0].propAmount.text);
            BackToTown(complete);

            // Back in the town the event's window shows its level done and its finish button.
            Assert.True(State.player.Events.IsCompleteLevel("event_00", "level_0001"));
            events = Play.Shown<EventWindow>();
            Assert.True(Play.Part<Button>(events, "_finishButton").gameObject.activeInHierarchy);
            Play.Tap(events.transform.Find("Window/CloseButton").GetComponent<Button>());
            Assert.False(Play.Open(events));

            // The second win (the finisher's level, from the quests button) reaches the counter's first milestone: its
            // reward is given and shown in the reward window.
            Play.Tap(Map.Map.Instance.m_HUD.m_QuestsButton);
            NextLine();
            Start(Play.Part<FinisherLevelItem[]>(Play.Shown<FinisherWindowUGUI>(), "_levels")[0]);
            int dust = State.player.GameCurrency.Val;
            complete = Win();
            Assert.Equal(2, RenvevoAdapter.instance.userBehaviorInfo.winCounter);
            Assert.Equal(dust + 50, State.player.GameCurrency.Val);
            Assert.False(complete.CloseButton.gameObject.activeInHierarchy);   // the win window waits for the reward window
            Play.Part<GameObject>(Play.Shown<CommonRewardWindow>(), "GetRewardButton").GetComponent<Button>().onClick.Invoke();
            Play.Frames(1);
            Assert.True(complete.CloseButton.gameObject.activeInHierarchy);
            play.NoFaults();
        }
    }

    // Two other players on the server, on the prestige board: Alice, whose town is default-state_nice's (the tavern and
    // the town hall whole), and Bob, who has saved no town.
    static string OtherPlayers()
    {
        var nice = BinMsg.Decode(UnityEngine.Resources.Load<TextAsset>("default-state_nice").bytes);
        string town = Convert.ToBase64String(Lzf.LZF.Compress(BinMsg.Encode(new Hashtable { { "map", nice } })));
        return "{\"players\":{\"g-alice\":{\"name\":\"Alice\",\"deviceid\":\"\",\"level\":5,\"prestige\":120,\"state\":\"" + town
            + "\"},\"g-bob\":{\"name\":\"Bob\",\"deviceid\":\"\",\"level\":3,\"prestige\":60}}}";
    }

    static string[] Town() { return Map.Map.Instance.MapObjectsController.mapObjects.Select(o => o.identifier + "@" + o.x + "," + o.y).OrderBy(o => o).ToArray(); }

    // Play until the HUD shows the button, after a switch of towns.
    static void Until(Func<UnityUISimpleBase> button)
    {
        var deadline = DateTime.UtcNow.AddSeconds(20);
        EngineLoop.Run(() => button().gameObject.activeInHierarchy || DateTime.UtcNow > deadline);
        Play.Frames(1);
    }

    [Fact]
    public void LeaderboardListsThePrestigeBoardAndVisitsAnotherPlayersTownReadOnly()
    {
        using (var play = new Play(server: OtherPlayers()))
        {
            string[] own = Town();
            int coins = State.player.PremiumCurrency.Val;
            // The HUD keeps its leaderboards button hidden (UguiHud.Activate); its click, as the HUD wires it, opens the window.
            Map.Map.Instance.m_HUD.m_LeaderboardsButton.GetComponent<Button>().onClick.Invoke();
            Play.Frames(2);
            var board = Play.Shown<LeaderboardPrestigeTab>();
            Play.Frames(2);   // the board's answer
            var rows = board.GetComponentsInChildren<LeaderboardItem>();
            Assert.Equal(new[] { "Alice 120", "Bob 60" }, rows.Take(2).Select(r => Play.Part<Text>(r, "m_Username").text + " " + Play.Part<Text>(r, "m_ScoreText").text));
            Assert.Contains(play.GameServer.Requests, r => r.StartsWith("prestigeboards?"));

            // A tap on Alice's row: her town, only to look at.
            Play.Tap(rows[0].Button);
            Until(() => Map.Map.Instance.m_HUD.m_BackToHomeButton);
            Assert.True(State.current.isAlien);
            Assert.Equal("g-alice", State.current.gameId);
            Assert.Contains("b_tavern", Town().Select(o => o.Split('@')[0]));
            Assert.False(Map.Map.Instance.m_HUD.m_QuestsButton.gameObject.activeInHierarchy);

            // The way back: the player's own town as it was.
            Play.Tap(Map.Map.Instance.m_HUD.m_BackToHomeButton);
            Until(() => Map.Map.Instance.m_HUD.m_QuestsButton);
            Assert.Same(State.player, State.current);
            Assert.Equal(own, Town());
            Assert.Equal(coins, State.player.PremiumCurrency.Val);

            // The friends' tab shows only its notice.
            Map.Map.Instance.m_HUD.m_LeaderboardsButton.GetComponent<Button>().onClick.Invoke();
            Play.Shown<LeaderboardPrestigeTab>().transform.parent.Find("Tabs/LeaderboardFriendsTabToggle").GetComponent<Toggle>()
                .OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            Play.Frames(1);
            Assert.True(Play.Part<Text>(Play.Shown<LeaderboardFriendsTab>(), "m_FriendsInDevelopment").gameObject.activeInHierarchy);
            Assert.Null(UnityEngine.Object.FindObjectOfType<LeaderboardPrestigeTab>());
            play.NoFaults();
        }
    }

    // The prestige the server stand-in holds for the player, once it holds the one expected (or ten seconds are past).
    static int Published(Play play, int expected)
    {
        Func<int> held = () => (int)System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(play.Data, "server", "server.json")))["players"][State.player.gameId]["prestige"];
        for (var deadline = DateTime.UtcNow.AddSeconds(10); held() != expected && DateTime.UtcNow < deadline; ) Play.Frames(0.1f);
        return held();
    }

    [Fact]
    public void DecorationsPlacedReachARankWhoseWindowTheNextStartShowsAndItsButtonTakesAndPublishes()
    {
        using (var play = new Play())
        {
            // The town's objects give 40 prestige (default-prestige_ranks: rank 2 at 50); a tree bought in the store and
            // placed gives 5.
            Assert.Equal((40, 1), (State.current.Prestige.Val, State.current.PrestigeRank));
            for (int i = 0; i < 2; i++)
            {
                Play.Tap(Map.Map.Instance.m_HUD.m_BuildingsStoreButton);
                Play.Shown<DecorationsWindow>().GetDecorationItem(0).m_BuyButtonGreen.onClick.Invoke();
                Play.Frames(2);
                Play.Touch(((Map.MapObjectHUD.Build)Map.Map.Instance.MapObjectsController.movingObject.GetHUD("Build")).yesButton.gameObject);
            }
            Assert.Equal((50, 1), (State.current.Prestige.Val, State.current.PrestigeRank));

            // The rank is checked as the town is switched on: the next start shows rank 2's window with its prize (five
            // coins); its button closes it, which gives the prize, saves the rank as seen and publishes the prestige.
            Application.Quit();
            play.Boot();
            Play.Frames(2);
            var window = Play.Shown<RankUpWindow>();
            Assert.Equal(("2", "5"), (Play.Part<Text>(window, "m_playerLevelText").text, Play.Part<Text>(window, "m_CurrencyCountText").text));
            Assert.Equal(40, Published(play, 40));   // as the last start published it
            int coins = State.current.PremiumCurrency.Val;
            Play.Tap(window.transform.Find("OkButton").GetComponent<UnityUISimpleButton>());
            Play.Frames(1);
            Assert.False(Play.Open(window));
            Assert.Equal((2, 2, coins + 5), (State.current.PrestigeRank, State.current.HighestPrestigeRank, State.current.PremiumCurrency.Val));
            Assert.Single((ArrayList)State.current.UsedPrestigeRanks["data"]);
            Assert.Equal(2, Map.Map.Instance.m_HUD.m_PrestigeProgress.ShownRank);
            Assert.Equal(50, Published(play, 50));
            play.NoFaults();
        }
    }

    [Fact]
    public void AchievementsWindowListsTheConfigsAchievementsAndALevelIsDoneAtItsCount()
    {
        using (var play = new Play())
        {
            // The HUD keeps its achievements button hidden (UguiHud.Activate); its click, as the HUD wires it, opens the window.
            Map.Map.Instance.m_HUD.m_AchievementsButton.GetComponent<Button>().onClick.Invoke();
            var items = Play.Shown<Game.Windows.UnityGui.Achievements.AchievementsUnityUI>().ScrollContent.GetComponentsInChildren<Game.Windows.UnityGui.Achievements.AchievementsItemUnityUI>();
            Assert.Equal(new[] { "Builder Build 3 buildings 0 / 3", "Builder Build 10 buildings 0 / 10", "Winner Win 5 levels 0 / 5", "Winner Win 20 levels 0 / 20" },
                items.Select(i => i.Title.text + " " + i.Description.text + " " + i.ProgressText.text));

            // The window shows no progress (always "0 / n"), and the first commit pays no achievement's prize: the progress is
            // the config's counters, a level done once its counter reaches its count (a new building counts, as Upgradeable
            // reports it; default-puzzle_gameachivment: three and ten built).
            GameAchievementManager achievements = GameQuestsSingleton.Instance.AchievementManager;
            achievements.AddBuiltCount();
            achievements.AddBuiltCount();
            Assert.Equal(0, achievements.GetAchievementsDoneCount());
            achievements.AddBuiltCount();
            Assert.Equal(1, achievements.GetAchievementsDoneCount());
            Assert.Equal(GameEditor.GameAchievementLevel.LevelStatus.Done, achievements.GetStatus("ach_buildings_0"));
            Assert.Equal(GameEditor.GameAchievementLevel.LevelStatus.Active, achievements.GetStatus("ach_buildings_1"));
            Assert.Equal(1, ((Hashtable)State.current.UsedGameAchivments["status"])["ach_buildings_0"]);
            play.NoFaults();
        }
    }
}
