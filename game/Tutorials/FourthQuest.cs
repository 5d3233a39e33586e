/*
 * Guides the player through the two match-3 levels of quest loc00q03 and then starts the
 * fifth-quest tutorial. Run repeats three steps until both levels are won: TownPart, a wait for
 * the puzzle to quit and the match-3 to finish, and a win check by level id. TownPart first points
 * at the quests button, then after three idle seconds at the next unwon level. Helper coroutines
 * report clicks, closes and dialog progress through shared flags. Coming back from match-3
 * suppresses the immediate quests-button arrow.
 */
using System.Collections;

using Game;
using Game.Windows.UnityGui;
using Quests;

using UnityEngine;
using UnityEngine.UI;

using Main = Game.Main;
using static Tutorial;

namespace Tutorials
{
    /// <summary>
    /// Class for FourthQuest tutorial
    /// </summary>
    public class FourthQuest : Base
    {
        // true, wheh QuestsButton clicked
        private bool m_QuestButtonClicked = false;

        // true, when quest taken
        private bool m_QuestTaken = false;

        //true, when Match3 game for quest selected
        private bool m_QuestLevelItemClicked = false;

        //true, if QuestsWindow closed
        private bool m_QuestWindowClosed = false;

        /// <summary>
        /// Static, so wins carry into later runs of this tutorial; these flags only ever become
        /// true.
        /// </summary>
        private static bool wonFirstM3 = false;
        private static bool wonSecondM3 = false;
        /// <summary>
        /// Which level item, 0 or 1, the in-window arrow targets.
        /// </summary>
        private int m_CurrentLevel;
        /// <summary>
        /// Idle time in the quests window, in 0.1 s steps, reset on each visit.
        /// </summary>
        private float m_InWindowTimer;
        /// <summary>
        /// Set while a DialogListener is subscribed, so a second one is not started.
        /// </summary>
        private bool m_IsWaitingForDialog;

        /// <summary>
        /// Local flag
        ///Came from Match3 or FullScreen animation of match or QuestsWindow after reward collected
        /// </summary>
        private bool m_CameFromM3;

        /// <summary>
        /// Show helper arrow on QuestsButton
        /// After start of Match3 show helper arrow in QuestsWindow on some level
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Run()
        {
			var questManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
			var fourthQuest = questManager.CurrentPuzzle.GetQuest("loc00q03");

            if (fourthQuest.State != QuestState.Finished)
            {
                // Levels already done in saved progress count as won before the loop starts.
                wonFirstM3 |= fourthQuest.Levels[0].IsDone;
                wonSecondM3 |= fourthQuest.Levels[1].IsDone;

                while (wonFirstM3 == false || wonSecondM3 == false)
                {
                    yield return StartCoroutine(TownPart());
                    yield return WaitForSignal(Signal.PuzzleQuit);
                    // Polls once a second until the match-3 reports that it has finished.
                    while (questManager.M3State != Match3State.Match3Finished)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    // No completed game means no win, and the next pass sends the player back
                    // through TownPart.
                    bool currentM3Result = GameQuestsSingleton.LevelResult.CompletedGames.Length > 0;
                    if (currentM3Result)
                    {
                        var result = Quests.GameQuestsSingleton.LevelResult.CompletedGames[0];
                        // A win is matched to a level by id. For example, winning level 0 twice
                        // leaves wonSecondM3 false and keeps the loop going.
                        if (result.LevelId == fourthQuest.Levels[0].ID)
                        {
                            wonFirstM3 = currentM3Result;
                        }
                        else if (result.LevelId == fourthQuest.Levels[1].ID)
                        {
                            wonSecondM3 = currentM3Result;
                        }
                    }
                }
                // With both levels won, wait for the quest to report completion before ending.
                yield return WaitForSignal(Signal.QuestCompleted);
            }
        }

        protected override void Complete()
        {
            // Hands over to the fifth-quest tutorial.
            Tutorial.StartTutorial(Tutorial.Type.FifthQuest);
        }

        /// <summary>
        /// Tutorial part in town
        /// </summary>
        /// <returns></returns>
        IEnumerator TownPart()
        {
            var cloudsTransition = Main.Instance.synchronizer.cloudsTransition;
            var caseTransition = Main.Instance.synchronizer.caseTransition;

            // Captured before waiting: a case transition that is not yet hidden means the player
            // is coming back from match-3.
            m_CameFromM3 = caseTransition.State != CaseTransition.CaseState.Hidden;

            while (cloudsTransition.AreMoving || caseTransition.State != CaseTransition.CaseState.Hidden)
            {
                yield return null;
            }

            // Per-visit flags are cleared so the previous pass can't end this one immediately.
            m_QuestLevelItemClicked = false;
            m_QuestWindowClosed = false;

            while (m_QuestLevelItemClicked == false)
            {
                // Fetched including inactive children so the closed window can still be checked.
                QuestWindowUGUI questsWindow = DialogsManager.GetWindowFSMUnityUI("QuestWindow").GetComponentInChildren<QuestWindowUGUI>(true);
                Button questsButton = map.m_HUD.m_QuestsButton.AttachedButton;

                //if quest not taken
                if (GameQuestsSingleton.Instance.QuestsManager.CurrentQuest.State == QuestState.WaitingDialog)
                {
                    // If the HUD is hidden or animating, retry in 0.1 s.
                    if (map.m_HUD.IsHudShown == false || map.m_HUD.IsHudMoving == true)
                    {
                        yield return new WaitForSeconds(0.1f);
                        continue;
                    }

                    m_QuestButtonClicked = false;
                    m_QuestTaken = false;

                    //Setting subscription for dialog event
                    if (m_IsWaitingForDialog == false)
                    {
                        // Only one DialogListener runs at a time; it reports the button click and
                        // the quest being taken.
                        StartCoroutine(DialogListener());
                    }

                    // Returns once the quest is taken, or straight away if the HUD was unstable
                    // after the 3 s delay.
                    yield return StartCoroutine(WaitAndShowHelperArrowForQuestsButton(questsButton));
                    yield return new WaitForSeconds(0.3f);
                }
                else
                {
                    if (questsWindow.gameObject.activeInHierarchy == false)
                    {
                        if (map.m_HUD.IsHudShown == false || map.m_HUD.IsHudMoving == true)
                        {
                            yield return new WaitForSeconds(0.1f);
                            continue;
                        }
                        // The button arrow is skipped right after a match-3 and while another
                        // arrow is running.
                        if (tutorial.arrow.IsRunning == false && m_CameFromM3 == false)
                        {
                            tutorial.arrow.Highlight(questsButton.image, TutorialArrow.Side.Left, 0, 0, 1.5f);
                        }
                        // These handlers are attached only while waiting for the quests window,
                        // then removed.
                        DialogsManager.onSomeWindowOpened += PauseHelperArrow;
                        DialogsManager.onSomeWindowClosed += WaitAndContinueHelperArrow;
                        yield return StartCoroutine(WaitForSignal(Signal.QuestsOpened));
                        DialogsManager.onSomeWindowOpened -= PauseHelperArrow;
                        DialogsManager.onSomeWindowClosed -= WaitAndContinueHelperArrow;

                        // A 0.45 s pause after the window opens, before the in-window helpers
                        // start.
                        yield return new WaitForSeconds(0.45f);
                    }

                    //Reset timer for each level set
                    m_InWindowTimer = 0;
                    // Three coroutines run at the same time. The two waiters set the flags that
                    // the loop below polls every frame.
                    StartCoroutine(WaitAndShowHelperArrowInQuestsWindow());
                    StartCoroutine(WaitForLevelItemClick());
                    StartCoroutine(WaitForQuestWindowClosed());

                    while (m_QuestLevelItemClicked == false && m_QuestWindowClosed == false)
                    {
                        yield return null;
                    }
                    // Clears whichever arrow is showing once a level is clicked or the window
                    // closes.
                    tutorial.arrow.Hide();

                    yield return new WaitForSeconds(0.3f);
                    // A close resets its flag so the next pass waits again. A level click keeps
                    // m_QuestLevelItemClicked true and ends the loop.
                    if (m_QuestWindowClosed == true)
                    {
                        m_QuestWindowClosed = false;
                    }
                }
            }
        }

        /// <summary>
        /// Waiting for start and after that show arrow
        /// </summary>
        /// <param name="questsButton"></param>
        /// <returns></returns>
        IEnumerator WaitAndShowHelperArrowForQuestsButton(Button questsButton)
        {
            // Waits for a stable HUD, then gives the player three seconds unaided.
            while (map.m_HUD.IsHudShown == false || map.m_HUD.IsHudMoving == true)
            {
                yield return null;
            }

            yield return new WaitForSeconds(3f);

            // If the HUD is hidden or moving after the delay, nothing is shown and the method
            // returns without waiting for the quest.
            if (map.m_HUD.IsHudShown == true && map.m_HUD.IsHudMoving == false)
            {
                // The arrow appears only if the dialog hasn't started and no other arrow is
                // running.
                if (m_QuestButtonClicked == false && tutorial.arrow.IsRunning == false)
                {
                    tutorial.arrow.Highlight(questsButton.image, TutorialArrow.Side.Left, 0, 0, 1.5f);
                    while (m_QuestButtonClicked == false)
                    {
                        yield return null;
                    }
                    tutorial.arrow.Hide();
                }

                // Keeps TownPart blocked until DialogListener reports the quest taken.
                while (m_QuestTaken == false)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Show helper arrow in QuestsWindow on some level item
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitAndShowHelperArrowInQuestsWindow()
        {
            Quests.GameQuestsManager questManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
            // Refreshes both flags from saved progress. The arrow goes to level 1 once level 0 is
            // won, otherwise to level 0.
            wonFirstM3 |= questManager.CurrentPuzzle.GetQuest("loc00q03").Levels[0].IsDone;
            wonSecondM3 |= questManager.CurrentPuzzle.GetQuest("loc00q03").Levels[1].IsDone;
            if (wonFirstM3 == false)
            {
                m_CurrentLevel = 0;
            }
            else
            {
                m_CurrentLevel = 1;
            }

            QuestWindowUGUI questsWindow = DialogsManager.GetWindowFSMUnityUI("QuestWindow").GetComponentInChildren<QuestWindowUGUI>(true);

            // Waits up to three idle seconds, about 30 steps of 0.1 s. A click, a close or the
            // window going inactive ends the wait early.
            while (m_InWindowTimer < 3 && m_QuestLevelItemClicked == false && m_QuestWindowClosed == false && questsWindow.gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(0.1f);
                m_InWindowTimer += 0.1f;
            }

            // Draws the arrow only if the player is still idle in the open window.
            if (m_QuestLevelItemClicked == false && m_QuestWindowClosed == false && questsWindow.gameObject.activeInHierarchy)
            {
                QuestLevelItem questLevelItemWithoutDialogs = questsWindow.GetQuestLevelItem(m_CurrentLevel);
                // Targets the Image on the parent of the item's EnableLevel.
                Image questLevelItemWithoutDialogsImage = questLevelItemWithoutDialogs.EnableLevel.parent.GetComponent<Image>();
                tutorial.arrow.Highlight(questLevelItemWithoutDialogsImage, TutorialArrow.Side.Bottom, 0, -20, 1f);
            }
        }

        /// <summary>
        /// Listens to quest dialog start
        /// </summary>
        /// <returns></returns>
        IEnumerator DialogListener()
        {
            // While the dialog is pending, other windows opening or closing are passed to
            // PauseHelperArrow and WaitAndContinueHelperArrow.
            DialogsManager.onSomeWindowOpened += PauseHelperArrow;
            DialogsManager.onSomeWindowClosed += WaitAndContinueHelperArrow;
            m_IsWaitingForDialog = true;

            yield return StartCoroutine(WaitForSignal(Signal.QuestStartDialogStarted));

            DialogsManager.onSomeWindowOpened -= PauseHelperArrow;
            DialogsManager.onSomeWindowClosed -= WaitAndContinueHelperArrow;
            m_IsWaitingForDialog = false;

            tutorial.arrow.Hide();
            // The dialog starting counts as the button click and ends the arrow wait.
            m_QuestButtonClicked = true;

            yield return StartCoroutine(WaitForSignal(Signal.QuestTaken));

            // Releases the final wait in WaitAndShowHelperArrowForQuestsButton.
            m_QuestTaken = true;
        }

        /// <summary>
        /// Waiting for level item click
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitForLevelItemClick()
        {
            yield return StartCoroutine(WaitForSignal(Signal.QuestMatchGame));
            // TownPart polls this flag to end both of its loops.
            m_QuestLevelItemClicked = true;
        }

        /// <summary>
        /// Waiting for QuestsWindow closing
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitForQuestWindowClosed()
        {
            yield return StartCoroutine(WaitForSignal(Signal.QuestsClosed));
            // TownPart polls this flag and resets it before the next pass.
            m_QuestWindowClosed = true;
        }
    }
}
