using System.Collections;
using System.Linq;
using Game.Windows.UnityGui;
using Quests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Story jobs from the host's start through the game's own buttons: the quest line (default_quests: loc00, a collection
// quest, a quest with no reward and two building quests, the three with rewards each with a piece of the puzzle) to the
// dug puzzle, the collections, the character's help desire, building desire and the location's desire.
[Collection("Engine")]
public class StoryJobTests
{
    static GameQuestsManager Quests => GameQuestsSingleton.Instance.QuestsManager;
    static Game.Windows.UnityGui.UguiHud Hud => Map.Map.Instance.m_HUD;

    // The quest window from the HUD's quest-stars button.
    static QuestWindowUGUI QuestWindow()
    {
        Play.Tap(Hud.m_QuestStarsButton);
        return Play.Shown<QuestWindowUGUI>();
    }

    static void Click(Button button) { button.onClick.Invoke(); Play.Frames(1); }

    // Bernardo out in the town, waited for as a player waits while he is in his tavern (he goes in after three visits).
    static Map.Minions.ScenarioCitizen Bernardo()
    {
        var bernardo = Map.Minions.SpecialCitizensController.Instance.GetCitizen(CitizenName.Bernardo);
        for (int wait = 0; wait < 20 && !bernardo.gameObject.activeInHierarchy; wait++) Play.Frames(0.5f);
        return bernardo;
    }

    // The quest's finish dialog, once it comes, read line by line to its end.
    static void ReadDialog()
    {
        var dialogs = Game.Windows.UnityGui.CutSceneManager.Instance;
        for (int wait = 0; wait < 10 && !dialogs.IsDialogPlaying; wait++) Play.Frames(0.5f);
        for (int line = 0; line < 10 && dialogs.IsDialogPlaying; line++) Click(Play.Part<Button>(dialogs, "m_ShowNextDialogButton"));
        Assert.False(dialogs.IsDialogPlaying);
        Play.Frames(1);
    }

    // The quest at hand played from the HUD's quests button and its reward given by the quest window's finish button.
    // The quest window's finish button gives the first quest's reward: its collection item, shown and listed; then its
    // finish dialog.
    static void TakeFirstReward()
    {
        Click(Play.Part<Button>(QuestWindow(), "_finishQuestButton"));
        Play.Frames(3);
        Click(Play.Part<Button>(Play.Shown<uGui.CollectionGrabWindow>(), "_tapToContinueButton"));
        Play.Frames(5);
        Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Map.CollectionsWindow>(), "m_CloseButton"));
        ReadDialog();
    }

    static void PlayQuest(string quest)
    {
        Assert.Equal((quest, QuestState.Started), (Quests.CurrentQuest.ID, Quests.CurrentQuest.State));
        Play.Tap(Hud.m_QuestsButton);
        Play.WinLevel();
        if (!Quests.CurrentQuest.HasReward()) return;
        Click(Play.Part<Button>(QuestWindow(), "_finishQuestButton"));
        Play.Frames(8);
        ReadDialog();
    }

    [Fact]
    public void QuestLineFromTheQuestWindowFillsThePuzzleWhoseDiggingGivesItsBuildingAndComic()
    {
        using (var play = new Play())
        {
            // The first quest is taken on the start; its window lists its level, whose button plays it.
            Assert.Equal(("loc00q00", QuestState.Started), (Quests.CurrentQuest.ID, Quests.CurrentQuest.State));
            QuestLevelItem level = Assert.Single(QuestWindow().GetComponentsInChildren<QuestLevelItem>());
            Click(level.GetComponent<Button>());
            Play.WinLevel();
            Assert.True(Quests.CurrentQuest.Levels[0].IsDone);
            Assert.Equal(QuestState.Rewarding, Quests.CurrentQuest.State);

            // The quest window's finish button gives the reward: the collection item, shown and listed, and a piece.
            TakeFirstReward();
            Assert.Equal((1, 3), (Quests.GetCompleteQuestPieces(), Quests.GetMaxQuestPieces()));
            // The puzzle's window has nothing to dig yet; its close button closes it.
            Play.Tap(Hud.m_PuzzleButton);
            var puzzle = Play.Shown<PuzzleWindowUGUI>();
            Assert.False(puzzle.DigButton.gameObject.activeInHierarchy);
            Play.Tap(puzzle.transform.Find("CloseButton").GetComponent<Button>());
            Assert.False(Play.Open(puzzle));

            // The next quests, played from the HUD's quests button: the second has no reward; the third's, the player's house
            // one level up, and the fourth's, the town hall one level up, bring the last pieces and the puzzle waits to be dug.
            PlayQuest("loc00q01");
            PlayQuest("loc00q02");
            Assert.Equal(2, Map.Map.Instance.MapObjectsController.FindExistingObject("b_playerHouse").currentLevel.level);
            PlayQuest("loc00q03");
            Assert.Equal(2, Map.Map.Instance.MapObjectsController.FindExistingObject("b_townHall").currentLevel.level);
            Assert.Equal(PuzzleState.NeedDigging, Quests.CurrentState);

            // The full puzzle's window digs: the chest's prize, the puzzle's building by its cut-scene, then its comic, read.
            Play.Tap(Hud.m_PuzzleButton);
            puzzle = Play.Shown<PuzzleWindowUGUI>();
            Assert.Equal("3/3", Play.Part<Text>(puzzle, "_progressText").text + Play.Part<Text>(puzzle, "_total").text);
            Play.Tap(puzzle.DigButton);
            Play.Frames(2);
            Click(Play.Part<GameObject>(Play.Shown<ChestRewardWindow>(), "GetRewardButton").GetComponent<Button>());
            Play.Frames(8);
            Assert.NotNull(Map.Map.Instance.MapObjectsController.FindExistingObject("d_heartPond"));
            var comics = Play.Shown<Map.ComicsWindowUGUI>();
            Assert.True(comics.transform.Find("loc00_comics").gameObject.activeSelf);   // the puzzle's comic, read as it opens
            Assert.True(Quests.IsPuzzleComplete("loc00"));
            Play.Tap(comics.ComicsButton);
            Assert.False(comics.gameObject.activeInHierarchy);
            Assert.Equal("loc01", Quests.CurrentPuzzle.ID);   // the next puzzle, whose first quest opens the third location

            Application.Quit();   // the game saves on quit
            play.ServerState(state => (string)((Hashtable)state["citizenTasks"])["loc00"] == "1");
            play.NoFaults();
        }
    }

    [Fact]
    public void FoundCollectionItemIsShownAndListedAndItsCompleteCollectionBuildsItsReward()
    {
        using (var play = new Play())
        {
            GameCollectionsManager collections = GameQuestsSingleton.Instance.GameCollectionsManager;
            Play.Tap(Hud.m_QuestsButton);
            Play.WinLevel();

            // The done quest's popup over its building, tapped, flies its star and drops the quest's collection item.
            var popup = Map.Map.Instance.MapObjectsController.FindExistingObject("b_tavern_broken").GetComponent<Map.MapObjectQuest>().PopupQuestTouchInstance;
            Assert.True(popup.gameObject.activeInHierarchy);
            popup.gameObject.SendMessage("OnClick");
            Play.Frames(5);
            var grab = Play.Shown<uGui.CollectionGrabWindow>();
            Assert.Equal("Found: Shell", Play.Part<Text>(grab, "_collectionName").text);
            Assert.Equal(1, collections.CurrentCollectionSingleItems.Find(i => i.Id == "col_shell").Count);

            // The collections window lists default-collections' items; the one whose only part was found can be assembled.
            Click(Play.Part<Button>(grab, "_tapToContinueButton"));
            Play.Frames(2);
            var window = Play.Shown<Map.CollectionsWindow>();
            Assert.Equal(new[] { "col_shell", "col_pearl" }, window.GetComponentsInChildren<CollectionSingleItem>().Select(i => i.Description.Id));
            Assert.Equal(new[] { "col_pond", "col_grove" }, window.GetComponentsInChildren<CollectionCompositeItem>(true).Select(i => i.Descr.Id));
            Play.Frames(4);
            Play.Tap(Play.Part<UnityUISimpleButton>(window, "m_AssembleButtonEnabled"));
            Play.Frames(5);
            Map.MapObject pond = Map.Map.Instance.MapObjectsController.FindExistingObject("d_heartPond");
            Assert.Equal((56, 40), (pond.x, pond.y));
            Assert.Equal(1, collections.CurrentCollectionCompositeItems.Find(c => c.Id == "col_pond").Count);
            ReadDialog();   // the quest is rewarded once the windows are closed: its finish dialog, then the next quest
            Assert.Equal("loc00q01", Quests.CurrentQuest.ID);

            Application.Quit();
            play.ServerState(state => JSON.JsonEncode(state).Contains("col_pond"));
            play.NoFaults();
        }
    }

    [Fact]
    public void IncompleteCollectionsAssembleButtonAlertsThatItsPartsAreMissing()
    {
        using (var play = new Play())
        {
            // The first quest's reward opens the collections window (the town has no collector's house, whose button would);
            // its down button selects the grove, whose one part is not found, and its assemble button says so.
            Play.Tap(Hud.m_QuestsButton);
            Play.WinLevel();
            Click(Play.Part<Button>(QuestWindow(), "_finishQuestButton"));
            Play.Frames(3);
            Click(Play.Part<Button>(Play.Shown<uGui.CollectionGrabWindow>(), "_tapToContinueButton"));
            Play.Frames(6);
            var window = Play.Shown<Map.CollectionsWindow>();
            Play.Tap(Play.Part<UnityUISimpleButton>(window, "m_CompositeItemsShiftDownButton"));
            Assert.Equal("col_grove", Play.Part<CollectionCompositeItem>(window, "m_SelectedCompositeItem").Descr.Id);
            Play.Tap(Play.Part<UnityUISimpleButton>(window, "m_AssembleButtonDisabled"));
            var alert = GameObject.Find("Canvas/Alerts").GetComponentInChildren<AlertMessage>();
            Assert.Equal("Not all parts found yet. Parts needed: 1.", alert.m_text.text);
            play.NoFaults();
        }
    }

    [Fact]
    public void HelpDesireComesDueOnItsCharacterOnceALifeIsLostAndItsRightAnswerGivesTheLifeBack()
    {
        using (var play = new Play())
        {
            // Bernardo, the tavern's keeper, is out in the town; with full lives he asks for nothing.
            var bernardo = Bernardo();
            Assert.True(bernardo.gameObject.activeInHierarchy);
            Play.Frames(2);
            Assert.False(bernardo.PopupHelpDesireTouchInstance.gameObject.activeInHierarchy);

            // A level left after a move costs a life; back in the town his help desire comes due and shows over him.
            Play.Tap(Hud.m_QuestsButton);
            Play.Frames(2);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Match3GameTaskWindow>(), "m_okBtn"));
            var (from, to, _) = Play.FindSwap(3, MatchGame.GameElementColor.Color.Red);
            Play.Swap(from, to);
            GameObject.Find("MatchGame/UI/SettingsButton").GetComponent<Button>().onClick.Invoke();
            Play.Frames(1);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<ExitWindow>(), "m_exitAfterActionButton"));
            Play.Frames(5);
            Assert.Equal(4, Game.State.player.energyState.GetCurrentEnergy());
            bernardo = Bernardo();   // put in the town again
            var popup = bernardo.PopupHelpDesireTouchInstance;
            Assert.True(popup.gameObject.activeInHierarchy);
            CharacterHelpDesiresConfig desires = CharacterHelpDesiresConfig.Instance;
            Assert.InRange(desires.NextDesireGenerationTime - Game.State.current.RealTime, 590, 1200);   // the next one in 10 to 20 minutes

            // His popup, tapped, opens the window of answers: the cancel and the three others, one of them right.
            popup.gameObject.SendMessage("OnClick");
            Play.Frames(1);
            var window = Play.Shown<Map.UnityGui.CharacterHelpDesireInfoWindow>();
            var answers = window.GetComponentsInChildren<Map.UnityGui.CharacterHelpDesireSolutionItem>();
            Assert.Equal(4, answers.Length);
            var right = Play.Part<CharacterHelpDesireSolutionDescription>(window, "m_RewardableSolution");
            int dust = Game.State.player.GameCurrency.Val;

            // A wrong answer costs its dust, and he says so; his popup, tapped again while he talks, opens the window again.
            var wrong = answers.First(a => !Play.Part<GameObject>(a, "m_CancelVariantGO").activeSelf && Play.Part<Text>(a, "m_CostText").text != right.DustPrice.ToString());
            dust -= int.Parse(Play.Part<Text>(wrong, "m_CostText").text);
            Play.Tap(Play.Part<UnityUISimpleButton>(wrong, "m_UseSolutionButton"));
            Play.Frames(1);   // the camera goes to him
            Assert.Equal(dust, Game.State.player.GameCurrency.Val);
            Assert.True(bernardo.GetComponent<Map.Minions.ScenarioCitizenTalk>().IsTalking);
            popup.gameObject.SendMessage("OnClick");
            Play.Frames(1);
            answers = Play.Shown<Map.UnityGui.CharacterHelpDesireInfoWindow>().GetComponentsInChildren<Map.UnityGui.CharacterHelpDesireSolutionItem>();

            // The right answer, paid in dust, is thanked for with a life that flies to the lives' counter.
            Play.Tap(Play.Part<UnityUISimpleButton>(answers.Single(a => Play.Part<Text>(a, "m_CostText").text == right.DustPrice.ToString()), "m_UseSolutionButton"));
            Play.Frames(3);
            Assert.Equal(dust - right.DustPrice, Game.State.player.GameCurrency.Val);
            Assert.Equal(5, Game.State.player.energyState.GetCurrentEnergy());
            Assert.False(popup.gameObject.activeInHierarchy);
            Assert.Empty(desires.UsedList);
            play.NoFaults();
        }
    }

    [Fact]
    public void BuildingAndLocationDesiresComeDueAfterTheirQuestAndAreMetInTheTown()
    {
        using (var play = new Play(levelsWon: 1))
        {
            // The first quest's reward taken, the second quest (loc00q01) played: its reward starts both desires' timers.
            TakeFirstReward();
            PlayQuest("loc00q01");
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<QuestWindowUGUI>(), "m_CloseButton"));   // the next quest's, shown
            Play.Frames(10);

            // Due after their ten seconds: Bernardo asks for a tree, shown over him; the HUD's to-do button counts the
            // location's task (two trees cleared, one of them standing) not done.
            var popup = Bernardo().PopupDesireTouchInstance;
            Assert.True(popup.gameObject.activeInHierarchy);
            Assert.True(popup.m_BuildingVariantGO.activeSelf);
            var todo = Hud.m_ToDoListButton.GetComponent<uGui.HUD.ToDoListButton>();
            Assert.True(todo.gameObject.activeInHierarchy);
            Assert.Equal("0/1", Play.Part<Text>(todo, "_progressButton").text);

            // The to-do button opens the location's window: a task item for its one group of buildings (the trees cleared), no reward
            // to take yet; its exit button closes it.
            Play.Tap(Hud.m_ToDoListButton);
            var tasks = Play.Shown<Map.UnityGui.CharacterLocationDesireInformationWindow>();
            Assert.Equal(1, tasks.TaskItemsCount());
            Assert.Equal("Clear the trees in the town", Play.Part<Text>(tasks.GetComponentInChildren<Map.UnityGui.CharacterLocationDesireTaskItem>(), "m_TaskLabel").text);
            Assert.False(Play.Part<UnityUISimpleButton>(tasks, "m_TakeRewardButton").gameObject.activeSelf);
            Play.Tap(Play.Part<UnityUISimpleButton>(tasks, "_buttonExit"));
            Assert.False(Play.Open(tasks));

            // His popup opens the desire's window (none of one tree built, two premium coins); its help button the store,
            // where a tree is bought and placed: the desire is met and his popup shows its reward.
            popup.gameObject.SendMessage("OnClick");
            Play.Frames(1);
            var window = Play.Shown<Map.UnityGui.CharacterDesireInformationWindow>();
            Assert.Equal("0/1 2", Play.Part<Text>(window, "m_CurrentBuildingsCount").text + Play.Part<Text>(window, "m_DesiredBuildingsCount").text
                + " " + Play.Part<Text>(window, "m_CoinsAmount").text);
            Play.Tap(Play.Part<UnityUISimpleButton>(window, "m_HelpButton"));
            Play.Frames(1);
            Play.Shown<DecorationsWindow>().GetDecorationItem(0).m_BuyButtonGreen.onClick.Invoke();
            Play.Frames(2);
            var tree = Map.Map.Instance.MapObjectsController.movingObject;
            Assert.Equal("d_tree", tree.identifier);
            Play.Touch(((Map.MapObjectHUD.Build)tree.GetHUD("Build")).yesButton.gameObject);
            Assert.True(popup.m_RewardVariantGO.activeSelf);

            // The popup tapped drops the coins at his feet; a tap on them takes them.
            int coins = Game.State.current.PremiumCurrency.Val;
            Bernardo();
            popup.gameObject.SendMessage("OnClick");
            Play.Frames(1);
            Assert.False(popup.gameObject.activeInHierarchy);
            var prize = Assert.IsType<Map.Prizes.Coins>(Map.Map.Instance.prizes.prizes.Last());
            prize.SendMessage("OnMouseUpAsButton");
            Play.Frames(1);
            Assert.Equal(coins + 2, Game.State.current.PremiumCurrency.Val);
            Assert.Equal(CharacterDesire.CharacterDesireState.Rewarded, GameCharacterDesiresConfig.Instance.UsedList.Single().m_State);

            // The old tree demolished meets the location's task: the to-do button checks it.
            Play.Touch(Map.Map.Instance.MapObjectsController.mapObjects.First(m => m.identifier == "d_tree" && m != tree).gameObject);
            Play.Tap(Play.Part<UnityUIButtonWithPrice>(Hud.GetComponentInChildren<BottomPanelController>(true), "m_DestroyButton"));
            Play.Frames(14);
            Assert.Equal(CharacterDesire.CharacterDesireState.Satisfied, GameQuestsSingleton.Instance.CharacterLocationDesiresManager.ActiveDesire.m_Description.m_State);
            Assert.True(Play.Part<Image>(todo, "_checkMark").gameObject.activeSelf);

            // The location's window, opened again, gives its reward: the chest's button sends its premium coins flying.
            Play.Tap(Hud.m_ToDoListButton);
            coins = Game.State.current.PremiumCurrency.Val;
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Map.UnityGui.CharacterLocationDesireInformationWindow>(), "m_TakeRewardButton"));
            Click(Play.Part<GameObject>(Play.Shown<ChestRewardWindow>(), "GetRewardButton").GetComponent<Button>());
            Play.Frames(8);
            Assert.Equal(coins + 5, Game.State.current.PremiumCurrency.Val);
            Assert.Equal(CharacterDesire.CharacterDesireState.Rewarded, GameQuestsSingleton.Instance.CharacterLocationDesiresManager.ActiveDesire.m_Description.m_State);
            play.NoFaults();

            // The next start loads both as they were left.
            Application.Quit();
            play.Boot();
            Play.Frames(2);
            Assert.Equal(CharacterDesire.CharacterDesireState.Rewarded, GameQuestsSingleton.Instance.CharacterLocationDesiresManager.ActiveDesire.m_Description.m_State);
            Assert.Equal(coins + 5, Game.State.current.PremiumCurrency.Val);
            Assert.False(GameQuestsSingleton.Instance.CharacterDesiresManager.DoesCharacterHaveDesire(CitizenName.Bernardo));
            play.NoFaults();
        }
    }
}
