/*
 * Teaches the puzzle button. After the clouds stop, it hides the town UI and HUD buttons,
 * activates the puzzle button and slides it in if it is positioned off to the left. It then shows
 * a councillor message and highlights the button until the PuzzleWindowOpened signal arrives. A
 * second message waits for a tap, after which the puzzle window is hidden and the town UI and HUD
 * are restored. WaitForPuzzleWindow sets m_PuzzleWindowOpened, which WaitAndHighlightPuzzleButton
 * polls. Complete starts SecondQuestNew.
 */
using Game;
using Game.Windows.UnityGui;
using Map;
using Quests;
using System.Collections;
using UnityEngine;

namespace Tutorials
{
    public class Puzzle : Base
    {
        /// <summary>
        /// Set only by WaitForPuzzleWindow once the signal arrives; WaitAndHighlightPuzzleButton
        /// reads it to decide whether to show the arrow and when to stop waiting.
        /// </summary>
        private bool m_PuzzleWindowOpened;

        protected override int TutorialAnalyticsId
        {
            get
            {
                return 50;
            }
        }

        protected override IEnumerator Run()
        {
            CloudsTransition clouds = Singleton<Main>.Instance.synchronizer.cloudsTransition;
            while (clouds.AreMoving)
            {
                yield return null;
            }
            map.TownUISwitcher.SwitchUI(false, false, false);

            yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
            map.m_HUD.ForceBlockHud = false;

            TouchLocker.Unlock();

            map.m_HUD.m_PuzzleButton.gameObject.SetActive(true);
            var puzzleButtonRt = map.m_HUD.m_PuzzleButton.AttachedButton.GetComponent<RectTransform>();
            // A negative anchored x counts as off-screen; for example, x = -120 triggers the
            // reveal from the left side.
            bool puzzleButtonIsAway = puzzleButtonRt.anchoredPosition.x < 0;
            if (puzzleButtonIsAway)
            {
                yield return StartCoroutine(
                    RevealNewHudElement(puzzleButtonRt,
                        TutorialArrow.Side.Left,
                        () =>
                        {
                            // Inside the reveal callback the button is activated but disabled;
                            // WaitAndHighlightPuzzleButton re-enables it 0.225 seconds after it
                            // starts.
                            map.m_HUD.UpdateUndoneQuestsCount();
                            map.m_HUD.m_PuzzleButton.gameObject.SetActive(true);
                            map.m_HUD.m_PuzzleButton.AttachedButton.enabled = false;
                        }));
            }

            tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_50.10",
                0.75f, -486, true);
            yield return StartCoroutine(WaitAndHighlightPuzzleButton());

            // Windows stay locked for the half second right after the puzzle window opened, before
            // the second message appears.
            WindowsLocker.Lock(0);
            yield return new WaitForSeconds(0.5f);
            WindowsLocker.Unlock();

            tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_50.20",
                0.75f, -640, true);
            // The tap wait is given the message's appear time.
            yield return map.StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));
            tutorial.message.Hide();

            // The puzzle window is hidden before the town UI and HUD buttons come back.
            DialogsManager.GetWindowFSMUnityUI("PuzzleWindow").Hide(false, true);

            map.TownUISwitcher.SwitchUI(true, true, true);

            yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
            yield return new WaitForSeconds(0.3f);
            TouchLocker.Unlock();
        }

        private IEnumerator WaitAndHighlightPuzzleButton()
        {
            // The signal wait runs in parallel. If the window opens within the 0.225-second delay,
            // the arrow is skipped entirely.
            StartCoroutine(WaitForPuzzleWindow());
            yield return new WaitForSeconds(0.225f);
            map.m_HUD.m_PuzzleButton.AttachedButton.enabled = true;
            SendPassedStepToAnalytics(10);
            // Otherwise the arrow stays on the button, checked every 0.1 seconds, until the
            // window-opened flag turns true.
            if (!m_PuzzleWindowOpened)
            {
                tutorial.arrow.Highlight(
                    map.m_HUD.m_PuzzleButton.AttachedButton.image,
                    TutorialArrow.Side.Top, 0, 20);
                while (!m_PuzzleWindowOpened)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                tutorial.arrow.Hide();
                map.m_HUD.ForceBlockHud = false;
            }
            var attachedButtonRt = map.m_HUD.m_PuzzleButton.AttachedButton.GetComponent<RectTransform>();
            // Not awaited: the button slides away to the left and is disabled in the callback
            // while Run moves on to the next message.
            StartCoroutine(HideHudElement(attachedButtonRt,
                TutorialArrow.Side.Left,
                () =>
                {
                    map.m_HUD.m_PuzzleButton.AttachedButton.enabled = false;
                }));
        }

        /// <summary>
        /// Sends step 30 before setting the flag, so the polling loop sees the flag only after the
        /// step is reported.
        /// </summary>
        private IEnumerator WaitForPuzzleWindow()
        {
            yield return StartCoroutine(WaitForSignal(Tutorial.Signal.PuzzleWindowOpened));
            SendPassedStepToAnalytics(30);
            m_PuzzleWindowOpened = true;
        }

        private IEnumerator WaitForDialogEnd()
        {
            CutSceneManager cutScene = Singleton<CutSceneManager>.Instance;
            while (cutScene.IsDialogPlaying)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Chains to SecondQuestNew and clears the HUD force-block.
        /// </summary>
        protected override void Complete()
        {
            Tutorial.StartTutorial(Tutorial.Type.SecondQuestNew);
            map.m_HUD.ForceBlockHud = false;
        }
    }
}
