using System;
using System.Linq;
using Game;
using Game.Windows.UnityGui;
using MatchGame;
using Quests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Player services from the host's start through the game's own buttons: the tutorials a new player plays from the intro
// on, the settings window, the HUD's alerts.
[Collection("Engine")]
public class ServicesTests
{
    static UguiHud Hud => Map.Map.Instance.m_HUD;

    /// <summary>Play on until done, reading on as a player does: a tap on the dialog's next button while a dialog
    /// plays, a tap on the tutorial's screen while it asks for one.</summary>
    static void Until(Func<bool> done, string what)
    {
        var next = Play.Part<Button>(CutSceneManager.Instance, "m_ShowNextDialogButton");
        for (int i = 0; i < 60 && !done(); i++)
        {
            if (CutSceneManager.Instance.IsDialogPlaying) next.onClick.Invoke();
            else if (Tutorial.IsTutorialActive() && Tutorial.Instance.pressToContinue.transform.parent.gameObject.activeInHierarchy)
                Tutorial.Instance.tutorialHud.GetComponent<Button>().onClick.Invoke();
            Play.Frames(0.5f);
        }
        Assert.True(done(), "still waiting for " + what + " hud=" + Hud.IsHudShown + " lock=" + TouchLocker.Locked() + " msg=" + Tutorial.Instance.message.m_IsDisplaying + " tut=" + Tutorial.currentTutorialType + " q=" + GameQuestsSingleton.Instance.QuestsManager.CurrentQuest.State);
    }

    // The town is the player's again; a tutorial that guides the next step has said what to do.
    static bool Ready(bool guided) => Hud.IsHudShown && !TouchLocker.Locked() && (!guided || Tutorial.Instance.message.m_IsDisplaying);

    /// <summary>The quests button starts the current quest's level, won as level_0001 is won (three reds beside the
    /// stone); the reward window goes back to the town.</summary>
    static void WinQuestLevel(string level)
    {
        Until(() => Ready(true), "the tutorial's word to play");
        Play.Tap(Hud.m_QuestsButton);
        Play.Frames(2);
        Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Match3GameTaskWindow>(), "m_okBtn"));
        Assert.Equal(level, GameControllerBase.Instance.m_levelID);
        var (from, to, _) = Play.FindSwap(3, GameElementColor.Color.Red);
        Play.Swap(from, to);
        Play.Swap(Play.Cell(0, 2), Play.Cell(0, 3));
        Play.Tap(Play.Shown<Game.Windows.UnityGui.Currency.GameCompleteUnityUI>().CloseButton);
        Play.Settle();
        Play.Shown<uGui.M3.M3RewardGameWindow>().transform.Find("ReturnToTown").GetComponent<Button>().onClick.Invoke();
        Play.Frames(3);
    }

    /// <summary>A tap on the done quest's popup over its building (as the map's camera hands it on) takes the reward;
    /// the finish dialog is read, and the next quest is taken.</summary>
    static void TakeReward(string quest, bool guided)
    {
        GameQuestsManager quests = GameQuestsSingleton.Instance.QuestsManager;
        Func<Map.Minions.PopupQuestTouch> popup = () => quests.GetCurrentQuestObject()?.PopupQuestTouchInstance;
        Until(() => quests.CurrentQuest.ID == quest && quests.CurrentQuest.State == QuestState.Rewarding && popup() != null
            && popup().gameObject.activeInHierarchy && popup().m_LevelsCount.text == "1/1" && Ready(guided), "the reward of " + quest);
        popup().OnClick();
        Until(() => quests.CurrentQuest.ID != quest && quests.CurrentQuest.State == QuestState.Started, "the quest after " + quest);
        Assert.True(quests.IsQuestCompleteInCurrentPuzzle(quest));
    }

    static void Played(params Tutorial.Type[] tutorials)
    {
        Assert.Equal(tutorials.Select(t => (int)t), State.player.Get<int[]>("tutorials"));
    }

    [Fact]
    public void NewPlayersTutorialsRunFromTheIntroThroughTheFirstQuestsTapByTap()
    {
        using (var play = new Play(pastTutorials: false))
        {
            // The intro's dialog, the flashback (the warlock, the dark case over the town's destruction), their dialogs.
            Until(() => Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew), "the first quest's tutorial");
            Played(Tutorial.Type.MapIntro, Tutorial.Type.MapFlashback);
            Assert.NotNull(Map.Map.Instance.MapObjectsController.FindExistingObject("b_townHall_broken"));

            // The first quest: its level from the quests button, its reward from the tavern's popup.
            WinQuestLevel("level_0001");
            TakeReward("loc00q00", true);
            // The puzzle: its button opens the window the tutorial explains.
            Until(() => Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) && Tutorial.Instance.message.m_IsDisplaying
                && Hud.m_PuzzleButton.gameObject.activeInHierarchy && Hud.m_PuzzleButton.AttachedButton.enabled, "the puzzle button");
            Play.Tap(Hud.m_PuzzleButton);
            Until(() => Tutorial.IsTutorialActive(Tutorial.Type.SecondQuestNew), "the second quest's tutorial");
            Assert.False(DialogsManager.IsAnyWindowActive());
            Played(Tutorial.Type.MapIntro, Tutorial.Type.MapFlashback, Tutorial.Type.FirstQuestNew, Tutorial.Type.Puzzle);

            // The second quest's tutorial: loc00q01's level won (the quest ends with it), then loc00q02's, and its reward.
            WinQuestLevel("level_0002");
            WinQuestLevel("level_0003");
            TakeReward("loc00q02", true);
            // The third: loc00q03's level won.
            Until(() => Tutorial.IsTutorialActive(Tutorial.Type.ThirdQuestNew), "the third quest's tutorial");
            WinQuestLevel("level_0004");
            Until(() => !Tutorial.IsTutorialActive(), "the end of the tutorials");
            Played(Tutorial.Type.MapIntro, Tutorial.Type.MapFlashback, Tutorial.Type.FirstQuestNew, Tutorial.Type.Puzzle,
                Tutorial.Type.SecondQuestNew, Tutorial.Type.ThirdQuestNew);
            play.NoFaults();
        }
    }
}
