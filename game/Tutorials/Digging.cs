/*
 * Walks the player through digging on puzzle loc00: first an arrow to the puzzle button, then to
 * the dig button, until the reward is taken. Two helper coroutines turn the DigButtonClicked and
 * RewardTaken signals into flags. DialogsManager window open and close events set further flags.
 * The nested loops in Run poll all of these flags, resetting some of them before each prompt.
 */
using System.Collections;
using UnityEngine;
using System;
using Game;
using DG.Tweening;
using Quests;
using UnityEngine.UI;
using Game.Windows.UnityGui;

namespace Tutorials
{
    public class Digging : Base
    {
        #region Fields

        /// <summary>
        /// Set when the dig-button signal arrives; Run clears it at the start of each outer pass.
        /// </summary>
        private bool m_DigButtonClicked;
        /// <summary>
        /// Starts true when the puzzle is already DiggedAndRewarded, which skips the dig-button
        /// prompt.
        /// </summary>
        private bool m_ScrollWasDigged;
        private bool m_RewardTaken;

        /// <summary>
        /// Window flags written by the event handlers and cleared by Run before each puzzle-button
        /// prompt.
        /// </summary>
        private bool m_SomeWindowOpened;
        private bool m_SomePuzzleWindowOpened;

        private bool m_SomeWindowClosed;
        private bool m_SomePuzzleWindowClosed;

        #endregion

         protected override int TutorialAnalyticsId { get { return 9; } }

        #region Overridings

        protected override IEnumerator Run()
        {
            CloudsTransition clouds = Singleton<Game.Main>.Instance.synchronizer.cloudsTransition;
            while (clouds.AreMoving)
                yield return null;

            GameQuestsManager questManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;

            // On any other puzzle, Run ends at once and the step completes.
            if (questManager.CurrentPuzzle.ID == "loc00")
            {
                m_ScrollWasDigged = questManager.CurrentState == PuzzleState.DiggedAndRewarded;

                StartCoroutine(WaitForDigButtonClicked());
                StartCoroutine(WaitForRewardTaken());
            
                // The handlers are removed only when Run reaches the unsubscribe lines after the
                // reward loop.
                DialogsManager.onSomeWindowOpened += OnSomeWindowOpened;
                DialogsManager.onSomeWindowClosed += OnSomeWindowClosed;
            
                while (!m_RewardTaken)
                {
                    m_DigButtonClicked = false;
                
                    while (!m_DigButtonClicked)
                    {
                        // Repeats the puzzle-button prompt until a puzzle window is opened.
                        while (!m_SomePuzzleWindowOpened) //Ждем открытия окна с поиском, степлинг
                        {
                            m_SomeWindowOpened = false;
                            m_SomePuzzleWindowOpened = false;
                            m_SomeWindowClosed = false;
                            m_SomePuzzleWindowClosed = false;

                            Image puzzleButton = map.m_HUD.m_PuzzleButton.AttachedButton.image;
                            tutorial.arrow.Highlight(puzzleButton, TutorialArrow.Side.Right, 20, 0, 1);
                            tutorial.message.Show(CitizenName.Goddess, "tutorial_digging_1", 0.75f, -450);

                            while (!m_SomeWindowOpened)
                                yield return new WaitForSeconds(0.1f);

                            // Jump above device while() if opened window is not puzzle
                            if (!m_SomePuzzleWindowOpened)
                            {
                                tutorial.message.Hide();
                                tutorial.arrow.Hide();

                                while (!m_SomeWindowClosed)
                                    yield return new WaitForSeconds(0.1f);
                                yield return new WaitForSeconds(0.3f);
                            }
                            else
                                yield return new WaitForSeconds(0.45f);
                        }

                        // Do not hide message and arrow if the tutorial scroll was dug. User navigated to the first quest
                        if (!m_ScrollWasDigged)
                        {
                            // Includes inactive children when searching for the puzzle window
                            // component.
                            PuzzleWindowUGUI puzzleWindow = DialogsManager.GetWindowFSMUnityUI
                                ("PuzzleWindow").GetComponentInChildren<PuzzleWindowUGUI>(true);

                            Image digButton = ((Image)puzzleWindow.DigButton.image);
                        
                            tutorial.message.Show(CitizenName.Goddess, "tutorial_digging_2", 0.75f, -640);
                            tutorial.arrow.Highlight(digButton, TutorialArrow.Side.Right, 20, 0, 1);

                            // If the window closes without a dig, m_DigButtonClicked stays false
                            // and the outer loop prompts from the puzzle button again.
                            while (!m_SomePuzzleWindowClosed) //Ждем закрытия окна со степлингом
                                yield return new WaitForSeconds(0.1f);
                            tutorial.arrow.Hide();

                            if (m_DigButtonClicked)
                            {
                                //Если поиск был осуществлен прячем сообщение и стрелочку
                                tutorial.message.Hide();                            
                            }
                            else
                                yield return new WaitForSeconds(0.3f); // if the window was closed, wait for the open again.

                            yield return new WaitForSeconds(0.15f); // wait when the closing animation of the window will be finished
                        }
                        else
                        {
                            // The scroll is already dug, so the dig step is treated as done.
                            m_DigButtonClicked = true;
                            tutorial.arrow.Hide();
                        }
                    }
                    
                    if (!m_ScrollWasDigged)
                    {
                        // After the first dig, waits for the chest reward window before marking
                        // the scroll as dug.
                        yield return StartCoroutine(WaitForSignal(Tutorial.Signal.ChestRewardWindowOpened));
                        m_ScrollWasDigged = true;
                    }
                
                    while (!m_RewardTaken)
                        yield return new WaitForSeconds(0.1f);
                }

                DialogsManager.onSomeWindowOpened -= OnSomeWindowOpened;
                DialogsManager.onSomeWindowClosed -= OnSomeWindowClosed;
            }
        }

        #endregion

        /// <summary>
        /// The puzzle flag is set even while the HUD is force-blocked, but the general flag is not.
        /// For example, a PuzzleWindow opened under ForceBlockHud leaves m_SomeWindowOpened false,
        /// so Run keeps waiting. Opening a window clears both close flags.
        /// </summary>
        private void OnSomeWindowOpened(string window)
        {
            if (window.StartsWith("PuzzleWindow"))
            {
                m_SomePuzzleWindowOpened = true;
            }

            if (!map.m_HUD.ForceBlockHud)
            {
                m_SomeWindowOpened = true;
                m_SomeWindowClosed = false;
                m_SomePuzzleWindowClosed = false;
            }
        }

        /// <summary>
        /// Mirror of OnSomeWindowOpened: closing a window sets the close flags and clears both open
        /// flags.
        /// </summary>
        private void OnSomeWindowClosed(string window)
        {
            if (window.StartsWith("PuzzleWindow"))
            {
                m_SomePuzzleWindowClosed = true;
            }

            if (!map.m_HUD.ForceBlockHud)
            {
                m_SomeWindowClosed = true;
                m_SomeWindowOpened = false;
                m_SomePuzzleWindowOpened = false;
            }
        }

        private IEnumerator WaitForDigButtonClicked()
        {
            yield return StartCoroutine (WaitForSignal (Tutorial.Signal.PuzzleWindowDigButtonClicked));
            m_DigButtonClicked = true;
        }
        
        private IEnumerator WaitForRewardTaken()
        {
            yield return StartCoroutine(WaitForSignal(Tutorial.Signal.RewardTaken));
            m_RewardTaken = true;
        }
    }
}
