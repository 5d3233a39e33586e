/*
 * Prompts the player to open the puzzle window after a puzzle is completed. Run repeats MainCycle
 * until m_PuzzleWindowOpened is set. Then it waits for the QuestStartDialogStarted signal and
 * switches the town UI. Each cycle waits until no transition is running, the map is active, the
 * HUD is shown and still and no window is active. It then highlights the puzzle button with a
 * message and waits for the puzzle window, a play-button click or any window opening. The flags
 * are shared with the SomeWindowOpened and SomeWindowClosed handlers, each of which unsubscribes
 * itself on its first call.
 */
using Game;
using Game.Windows.UnityGui;
using Map;
using static Map.MapPanZoom;
using Quests;
using System.Collections;
using UnityEngine;

namespace Tutorials
{
    public class PuzzleCompleted : Base
    {
        private bool m_PuzzleWindowOpened;
        private bool m_PlayButtonClicked;
        /// <summary>
        /// Set by SomeWindowOpened, cleared by SomeWindowClosed and reset to false at the start of
        /// each cycle.
        /// </summary>
        private bool m_AnyWindowOpened;
        private bool m_AnyWindowClosed;

        protected override int TutorialAnalyticsId
        {
            get
            {
                return 90;
            }
        }

        protected override IEnumerator Run()
        {
            StartCoroutine(WaitForPlayButtonClick());
            // Subscribing before the first cycle means a window opened before MainCycle subscribes
            // still sets the flags.
            DialogsManager.onSomeWindowOpened += SomeWindowOpened;
            while (!m_PuzzleWindowOpened)
            {
                yield return StartCoroutine(MainCycle());
            }

            yield return WaitForSignal(Tutorial.Signal.QuestStartDialogStarted);
            map.TownUISwitcher.SwitchUI(false, true, false);
        }

        private IEnumerator MainCycle()
        {
            CloudsTransition clouds = Singleton<Main>.Instance.synchronizer.cloudsTransition;
            CaseTransition caseTransition = Singleton<Main>.Instance.synchronizer.caseTransition;
            // Waits for both the cloud and case transitions to finish, and for the map object to
            // be active in the hierarchy.
            while (clouds.AreMoving ||
                caseTransition.IsRunning ||
                !map.gameObject.activeInHierarchy)
            {
                yield return null;
            }

            // The prompt appears only when the HUD is fully shown, not moving, and no dialog
            // window is open.
            while (!map.m_HUD.IsHudShown ||
                map.m_HUD.IsHudMoving ||
                DialogsManager.IsAnyWindowActive())
            {
                yield return null;
            }

            SendPassedStepToAnalytics(10);

            tutorial.arrow.Highlight(
                map.m_HUD.m_PuzzleButton.AttachedButton.image,
                TutorialArrow.Side.Right,
                30);
            
            tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_90.10",
                0.75f, -400, true);

            m_PlayButtonClicked = false;
            m_AnyWindowOpened = false;
            var waitForPlayButtonClickCoroutine = WaitForPlayButtonClick();
            StartCoroutine(waitForPlayButtonClickCoroutine);
            DialogsManager.onSomeWindowOpened += SomeWindowOpened;
            // Ends on the first of three events. For example, if the play button is clicked
            // without the puzzle window opening, the arrow is hidden and Run loops into another
            // cycle.
            while (!m_PuzzleWindowOpened && !m_PlayButtonClicked && !m_AnyWindowOpened)
            {
                yield return null;
            }

            tutorial.message.Hide();

            StopCoroutine(waitForPlayButtonClickCoroutine);
            DialogsManager.onSomeWindowOpened -= SomeWindowOpened;
            if (m_PuzzleWindowOpened)
            {
                // Touch is locked for the half second before the arrow moves to the puzzle
                // window's dig button.
                TouchLocker.Lock();
                yield return new WaitForSeconds(0.5f);

                // true includes inactive children in the search for PuzzleWindowUGUI.
                var puzzleWindow = DialogsManager.GetWindowFSMUnityUI("PuzzleWindow").GetComponentInChildren<PuzzleWindowUGUI>(true);
                tutorial.arrow.Highlight(
                    puzzleWindow.DigButton.image,
                    TutorialArrow.Side.Left,
                    -30);

                TouchLocker.Unlock();

                DialogsManager.onSomeWindowClosed += SomeWindowClosed;
                // The arrow stays on the dig button until SomeWindowClosed fires for any window.
                while (!m_AnyWindowClosed)
                {
                    yield return null;
                }
                DialogsManager.onSomeWindowClosed -= SomeWindowClosed;

                tutorial.arrow.Hide();
            }
            else
            {
                tutorial.arrow.Hide();
            }
        }

        protected override void Complete()
        {
            Tutorial.StartTutorial(Tutorial.Type.RestoreAllDecoration);
        }

        private IEnumerator WaitForPuzzleWindowOpened()
        {
            yield return WaitForSignal(Tutorial.Signal.PuzzleWindowOpened);
            m_PuzzleWindowOpened = true;
        }

        private IEnumerator WaitForPlayButtonClick()
        {
            yield return WaitForSignal(Tutorial.Signal.QuestMatchGame);
            m_PlayButtonClicked = true;
        }

        /// <summary>
        /// Unsubscribes on its first call, so only the first window opened is handled. A name
        /// starting with "PuzzleWindow" also sets m_PuzzleWindowOpened, which ends Run's loop.
        /// </summary>
        private void SomeWindowOpened(string windowName)
        {
            DialogsManager.onSomeWindowOpened -= SomeWindowOpened;
            m_AnyWindowOpened = true;
            if (windowName.StartsWith("PuzzleWindow"))
            {
                m_PuzzleWindowOpened = true;
            }
        }

        /// <summary>
        /// Handles only the first close after subscribing, since it unsubscribes immediately, and
        /// also clears the any-window-opened flag.
        /// </summary>
        private void SomeWindowClosed(string windowName)
        {
            DialogsManager.onSomeWindowClosed -= SomeWindowClosed;
            m_AnyWindowOpened = false;
            m_AnyWindowClosed = true;
        }
    }
}
