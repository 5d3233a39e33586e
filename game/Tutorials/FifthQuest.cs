/*
 * Guides the player through the two match-3 levels of quest loc00q04 and chains the digging
 * tutorial afterwards. Run loops until both levels are won. Each pass runs TownPart, which ends
 * only once a level item is clicked, then waits for the puzzle to quit and the match-3 to finish,
 * and records a win by level id. TownPart starts helper coroutines that report back through the
 * instance flags. Arrows appear only after idle delays, so a player who acts quickly never sees
 * them.
 */
using System.Collections;

using Game;
using Game.Windows.UnityGui;
using Quests;

using UnityEngine;
using UnityEngine.UI;

using Map.Prizes;

using Coins = Map.Prizes.Coins;
using Main = Game.Main;
using static Tutorial;

namespace Tutorials
{
    /// <summary>
    /// Class for FifthQuest tutorial
    /// </summary>
    public class FifthQuest : Base
    {
        // true, wheh QuestsButton clicked
        private bool m_QuestButtonClicked = false;

        // true, when quest taken
        private bool m_QuestTaken = false;

        //true, when Match3 game for quest selected
        private bool m_QuestLevelItemClicked = false;

        //true, if QuestsWindow closed
        private bool m_QuestWindowClosed = false;

        //true, if coin prize collected
        private bool m_CoinCollected = false;

        /// <summary>
        /// Static, so a recorded win carries into later runs of this tutorial; these flags are only
        /// ever raised to true.
        /// </summary>
        private static bool wonFirstM3 = false;
        private static bool wonSecondM3 = false;

        #region Local variables

        /// <summary>
        /// Index, 0 or 1, of the level item that the in-window arrow points at.
        /// </summary>
        int m_CurrentLevel;
        /// <summary>
        /// Seconds spent idle in the quests window, counted in 0.1 s steps and reset on each visit.
        /// </summary>
        float m_InWindowTimer;
        /// <summary>
        /// Set while a DialogListener is subscribed, so a second one is not started.
        /// </summary>
        bool m_IsWaitingForDialog;

        #endregion

        /// <summary>
        /// If first match3 won we should show helper arrow on second match3
        /// If second match3 won we should show helper arrow on first match3
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Run()
        {
            Quests.GameQuestsManager questManager = Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager;
            PuzzleQuest fifthQuest = questManager.CurrentPuzzle.GetQuest("loc00q04");

            if (fifthQuest.State != Quests.QuestState.Finished)
            {
                // Seeds the flags from saved level progress, so a level that is already done is
                // not asked for again.
                wonFirstM3 |= fifthQuest.Levels[0].IsDone;
                wonSecondM3 |= fifthQuest.Levels[1].IsDone;

                while(wonFirstM3 == false || wonSecondM3 == false)
                {
                    yield return StartCoroutine(TownPart());

                    yield return WaitForSignal(Signal.PuzzleQuit);
                    // Polled once a second; the result is read only after the match-3 reports
                    // Match3Finished.
                    while (questManager.M3State != Quests.Match3State.Match3Finished)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    // An empty CompletedGames counts as no win, and the loop runs TownPart again.
                    bool currentM3Result = Quests.GameQuestsSingleton.LevelResult.CompletedGames.Length > 0;

                    if (currentM3Result)
                    {
                        var result = Quests.GameQuestsSingleton.LevelResult.CompletedGames[0];
                        // The win is credited by level id, so winning the same level twice still
                        // leaves the other flag false.
                        if(result.LevelId == fifthQuest.Levels[0].ID)
                        {
                            wonFirstM3 = currentM3Result;
                        }else if(result.LevelId == fifthQuest.Levels[1].ID)
                        {
                            wonSecondM3 = currentM3Result;
                        }
                    }
                }

                // Once both wins are in, Run still waits for the quest itself to report
                // completion.
                yield return WaitForSignal(Signal.QuestCompleted);
            }
        }

        protected override void Complete()
        {            
            // Hands over to the digging tutorial.
            Tutorial.StartTutorial(Tutorial.Type.Digging);
        }

        /// <summary>
        /// Tutorial part in town
        /// </summary>
        /// <returns></returns>
        private IEnumerator TownPart()
        {
            var cloudsTransition = Main.Instance.synchronizer.cloudsTransition;
            var caseTransition = Main.Instance.synchronizer.caseTransition;

            // Waits for the cloud and case transitions back from match-3 to settle before the HUD
            // is touched.
            while (cloudsTransition.AreMoving || caseTransition.State != CaseTransition.CaseState.Hidden)
            {
                yield return null;
            }

            // Cleared on each visit so that flags left by the previous pass don't end the loop at
            // once.
            m_QuestLevelItemClicked = false;
            m_QuestWindowClosed = false;
            m_CoinCollected = false;

            while (!m_QuestLevelItemClicked)
            {
                // Looked up including inactive children, because the window may be closed when its
                // state is tested below.
                QuestWindowUGUI questsWindow = DialogsManager.GetWindowFSMUnityUI("QuestWindow").GetComponentInChildren<QuestWindowUGUI>(true);
                Button questsButtonImage = map.m_HUD.m_QuestsButton.AttachedButton;

                //if quest not taken
                if (Quests.GameQuestsSingleton.Instance.QuestsManager.CurrentQuest.State == Quests.QuestState.WaitingDialog)
                {
                    // If the HUD is hidden or animating, retry every 0.1 s instead of pointing at
                    // a moving button.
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
                        // Started only once per pending dialog. It marks the button as clicked and
                        // the quest as taken, and that lets the arrow coroutine below return.
                        StartCoroutine(DialogListener());
                    }
                    StartCoroutine(CoinListener());
                    // Blocks until DialogListener reports the quest taken, provided the HUD was
                    // stable when the delay ended.
                    yield return StartCoroutine(WaitAndShowHelperArrowForQuestsButton(questsButtonImage));
                    yield return new WaitForSeconds(0.3f);
                }
                else
                {
                    // If the window is not open yet, wait for the QuestsOpened signal before
                    // starting the window helpers.
                    if (questsWindow.gameObject.activeInHierarchy == false)
                    {
                        if (map.m_HUD.IsHudShown == false || map.m_HUD.IsHudMoving == true)
                        {
                            yield return new WaitForSeconds(0.1f);
                            continue;
                        }
                        yield return StartCoroutine(WaitForSignal(Signal.QuestsOpened));
                    }
                    //Reset timer for each level setj
                    m_InWindowTimer = 0;
                    // These three run at the same time. The two waiters only set flags, and the
                    // loop below polls those flags every frame.
                    StartCoroutine(WaitAndShowHelperArrowInQuestsWindow());
                    StartCoroutine(WaitForLevelItemClick());
                    StartCoroutine(WaitForQuestWindowClosed());

                    while (m_QuestLevelItemClicked == false && m_QuestWindowClosed == false)
                    {
                        yield return null;
                    }
                    // Whichever flag fired, any arrow shown in the window is removed.
                    tutorial.arrow.Hide();

                    yield return new WaitForSeconds(0.3f);
                    // A close clears its flag so the next pass can wait for it again. A level
                    // click leaves m_QuestLevelItemClicked true, which ends the outer loop.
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
            // Waits for a stable HUD, then gives the player 4.5 s to find the button unaided.
            while (map.m_HUD.IsHudShown == false || map.m_HUD.IsHudMoving == true)
            {
                yield return null;
            }

            yield return new WaitForSeconds(4.5f);

            // The HUD is checked again after the delay. If it is hidden or moving then, no arrow
            // is shown and the method returns without waiting for the quest.
            if (map.m_HUD.IsHudShown == true && map.m_HUD.IsHudMoving == false)
            {
                // No arrow is drawn if the dialog has already started, another arrow is running or
                // the button is disabled.
                if (m_QuestButtonClicked == false && tutorial.arrow.IsRunning == false && questsButton.enabled)
                {
                    tutorial.arrow.Highlight(questsButton.image, TutorialArrow.Side.Left, 0, 0, 1.5f);
                    while (m_QuestButtonClicked == false)
                    {
                        yield return null;
                    }
                    tutorial.arrow.Hide();
                }

                // Reached even when no arrow was drawn, so TownPart stays blocked until the quest
                // is taken.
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
            Quests.GameQuestsManager questManager = Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager;
            // Refreshes both flags from saved progress before choosing the target: level 1 once
            // the first level is won, otherwise level 0.
            wonFirstM3 |= questManager.CurrentPuzzle.GetQuest("loc00q04").Levels[0].IsDone;
            wonSecondM3 |= questManager.CurrentPuzzle.GetQuest("loc00q04").Levels[1].IsDone;
            if (wonFirstM3 == false)
            {
                m_CurrentLevel = 0;
            }
            else
            {
                m_CurrentLevel = 1;
            }

            QuestWindowUGUI questsWindow = DialogsManager.GetWindowFSMUnityUI("QuestWindow").GetComponentInChildren<QuestWindowUGUI>(true);

            // Waits up to three seconds of idle time, about 30 steps of 0.1 s from zero. A click,
            // a close or the window going inactive ends the wait early.
            while (m_InWindowTimer < 3 && m_QuestLevelItemClicked == false && m_QuestWindowClosed == false && questsWindow.gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(0.1f);
                m_InWindowTimer += 0.1f;
            }

            // The arrow is drawn only if the window is still open and the player has done nothing.
            if (m_QuestLevelItemClicked == false && m_QuestWindowClosed == false && questsWindow.gameObject.activeInHierarchy)
            {
                QuestLevelItem questLevelItemWithoutDialogs = questsWindow.GetQuestLevelItem(m_CurrentLevel);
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
            // While the quest dialog is pending, other windows opening or closing are passed to
            // PauseHelperArrow and WaitAndContinueHelperArrow.
            DialogsManager.onSomeWindowOpened += PauseHelperArrow;
            DialogsManager.onSomeWindowClosed += WaitAndContinueHelperArrow;
            m_IsWaitingForDialog = true;

            yield return StartCoroutine(WaitForSignal(Signal.QuestStartDialogStarted));

            DialogsManager.onSomeWindowOpened -= PauseHelperArrow;
            DialogsManager.onSomeWindowClosed -= WaitAndContinueHelperArrow;
            m_IsWaitingForDialog = false;

            tutorial.arrow.Hide();
            // Starting the dialog counts as the button click, which releases the loop in
            // WaitAndShowHelperArrowForQuestsButton.
            m_QuestButtonClicked = true;

            yield return StartCoroutine(WaitForSignal(Signal.QuestTaken));

            // Releases the final wait in WaitAndShowHelperArrowForQuestsButton.
            m_QuestTaken = true;
        }

        /// <summary>
        /// Listens to clicks on coins
        /// </summary>
        /// <returns></returns>
        IEnumerator CoinListener()
        {
            // Acts only when the map holds a prize whose identifier is coins; otherwise the
            // coroutine ends at once.
            Map.Prizes.Coins coin = map.prizes.prizes.Find(prize => prize.identifier == "coins") as Map.Prizes.Coins;
            if(coin != null)
            {
                yield return StartCoroutine(WaitForSignal(Signal.CoinRewardCollected));

                // Stays true from collection until the cut-scene dialog has finished and a further
                // 0.45 s has passed.
                m_CoinCollected = true;

                tutorial.arrow.Hide();
                CutSceneManager cutSceneManager = CutSceneManager.Instance;
                while (cutSceneManager.IsDialogPlaying == true)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                yield return new WaitForSeconds(0.45f);

                m_CoinCollected = false;
            }
        }

        /// <summary>
        /// Waiting for level item click
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitForLevelItemClick()
        {
            // TownPart polls this flag to leave both of its loops.
            yield return StartCoroutine(WaitForSignal(Signal.QuestMatchGame));

            m_QuestLevelItemClicked = true;
        }

        /// <summary>
        /// Waiting for QuestsWindow closing
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitForQuestWindowClosed()
        {
            yield return StartCoroutine(WaitForSignal(Signal.QuestsClosed));

            m_QuestWindowClosed = true;
        }
    }
}
