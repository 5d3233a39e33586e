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
        Assert.True(done(), "still waiting for " + what);
    }

    // The town is the player's again; a tutorial that guides the next step has said what to do.
    static bool Ready(bool guided) => Hud.IsHudShown && !TouchLocker.Locked() && (!guided || Tutorial.Instance.message.m_IsDisplaying);

    /// <summary>The quests button starts the level of the quest at hand, won as the level tests win it.</summary>
    static void WinQuestLevel(string level)
    {
        Until(() => Ready(true), "the tutorial's word to play");
        Play.Tap(Hud.m_QuestsButton);
        Play.WinLevel(level);
    }

    /// <summary>A tap on the done quest's popup over its building (as the map's camera hands it on) takes the reward (a
    /// collection item is shown in the grab window and the collections window, each closed by its button); the finish
    /// dialog is read, and the next quest is taken.</summary>
    static void TakeReward(string quest, bool guided)
    {
        GameQuestsManager quests = GameQuestsSingleton.Instance.QuestsManager;
        Func<Map.Minions.PopupQuestTouch> popup = () => quests.GetCurrentQuestObject()?.PopupQuestTouchInstance;
        Until(() => quests.CurrentQuest.ID == quest && quests.CurrentQuest.State == QuestState.Rewarding && popup() != null
            && popup().gameObject.activeInHierarchy && popup().m_LevelsCount.text == "1/1" && Ready(guided), "the reward of " + quest);
        popup().OnClick();
        if (quests.CurrentQuest.Reward.Type == PuzzleQuestRewardDescription.RewardType.Collection)
        {
            Until(() => UnityEngine.Object.FindObjectOfType<uGui.CollectionGrabWindow>() is var grab && grab != null && Play.Open(grab), "the found item");
            Play.Part<Button>(Play.Shown<uGui.CollectionGrabWindow>(), "_tapToContinueButton").onClick.Invoke();
            Until(() => UnityEngine.Object.FindObjectOfType<Map.CollectionsWindow>() is var all && all != null && Play.Open(all), "the collections");
            Play.Frames(5);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Map.CollectionsWindow>(), "m_CloseButton"));
        }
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

            // The first quest: its level from the quests button, its reward, a collection item, from the tavern's popup.
            WinQuestLevel("level_0001");
            TakeReward("loc00q00", true);
            // The puzzle: its button opens the window the tutorial explains.
            Until(() => Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) && Tutorial.Instance.message.m_IsDisplaying
                && Hud.m_PuzzleButton.gameObject.activeInHierarchy && Hud.m_PuzzleButton.AttachedButton.enabled, "the puzzle button");
            Play.Tap(Hud.m_PuzzleButton);
            Until(() => Tutorial.IsTutorialActive(Tutorial.Type.SecondQuestNew), "the second quest's tutorial");
            Assert.False(DialogsManager.IsAnyWindowActive());
            Played(Tutorial.Type.MapIntro, Tutorial.Type.MapFlashback, Tutorial.Type.FirstQuestNew, Tutorial.Type.Puzzle);

            // The second quest's tutorial: loc00q01's level won (a quest with no reward, over with it), then loc00q02's, and
            // loc00q02's reward.
            WinQuestLevel("level_0002");
            WinQuestLevel("level_0003");
            TakeReward("loc00q02", true);
            // Back from that level the town's prestige (60) is past rank 2's threshold: its window opens once the town is
            // free, and its button closes it.
            Until(() => UnityEngine.Object.FindObjectOfType<RankUpWindow>() is var rank && rank != null && Play.Open(rank), "the rank-up window");
            Play.Tap(Play.Shown<RankUpWindow>().transform.Find("OkButton").GetComponent<UnityUISimpleButton>());
            // The third: loc00q03's level won.
            Until(() => Tutorial.IsTutorialActive(Tutorial.Type.ThirdQuestNew), "the third quest's tutorial");
            WinQuestLevel("level_0004");
            Until(() => !Tutorial.IsTutorialActive(), "the end of the tutorials");
            Played(Tutorial.Type.MapIntro, Tutorial.Type.MapFlashback, Tutorial.Type.FirstQuestNew, Tutorial.Type.Puzzle,
                Tutorial.Type.SecondQuestNew, Tutorial.Type.ThirdQuestNew);
            play.NoFaults();
        }
    }

    // A tap on a switch, as the event system hands it on.
    static void Click(Component target)
    {
        ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Play.Frames(0.5f);
    }

    [Fact]
    public void SettingsSwitchSoundVibrationAndLanguageForThisAndTheNextStartAndTheAlertsFollowTheLanguage()
    {
        using (var play = new Play())
        {
            Play.Tap(Hud.m_SettingsButton);
            var buttons = Play.Shown<SettingsButtonsWindow>();
            var sound = Play.Shown<SettingsGUI>();
            Assert.Equal("ver. " + Application.version, Play.Part<Text>(buttons, "m_versionText").text);
            Assert.False(Play.Part<UnityUISimpleButton>(buttons, "m_reportErrorButton").gameObject.activeSelf);   // the support mail is hidden

            // Music and sound off, vibration (off until it is switched on) on; the slider beside it switches it off again.
            // Each change is saved at once.
            Func<bool> vibrates = () => (bool)typeof(Adapters.DeviceAdapter).GetField("_enableVibration", Play.Fields | System.Reflection.BindingFlags.Static).GetValue(null);
            Assert.False(vibrates());
            foreach (string toggle in new[] { "m_musicToggle", "m_sfxToggle", "m_VibrationToggle" }) Click(Play.Part<Toggle>(sound, toggle));
            Assert.True(SoundManager.MusicMuted && SoundManager.SFXMuted && vibrates());
            Click(Play.Part<Slider>(sound, "m_VibrationSlider"));
            Assert.False(vibrates());
            var saved = Prefs.Load("global");   // the file, not the live store
            Assert.True(saved.Get<bool>("isMusicMuted") && saved.Get<bool>("isSoundMuted") && saved.Get<bool>("isVibrationDisable"));

            // The language popup: Russian.
            Play.Tap(Play.Part<UnityUISimpleButton>(buttons, "m_switchLanguageButton"));
            GameObject popup = Play.Part<GameObject>(buttons, "m_switchLanguagePopup");
            Play.Tap(Play.Part<UnityUISimpleButton>(popup.transform.Find("ru-RU").GetComponent<SettingsLanguage>(), "m_languageButton"));
            Assert.Equal("ru-RU", I2.Loc.LocalizationManager.CurrentLanguageCode);
            Assert.False(popup.activeSelf);

            // The licence button closes the settings window (the coupon window it names waits on the end of its hide animation).
            Play.Tap(Play.Part<UnityUISimpleButton>(buttons, "m_licenseAgreementButton"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<SettingsButtonsWindow>());

            // The texts the game shows from now on are Russian: the alert of the puzzle window's play button.
            Play.Tap(Hud.m_PuzzleButton);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<PuzzleWindowUGUI>(), "PlayQuest"));
            var alert = GameObject.Find("Canvas/Alerts").GetComponentInChildren<AlertMessage>();
            Assert.Equal("Выполните задания, чтобы собрать пазл.", alert.m_text.text);

            // The next start: sound off, vibration off, Russian.
            Application.Quit();
            play.Boot();
            Assert.True(SoundManager.MusicMuted && SoundManager.SFXMuted && !vibrates());
            Assert.Equal("ru-RU", I2.Loc.LocalizationManager.CurrentLanguageCode);
            play.NoFaults();
        }
    }
}
