using System.Collections;

using Game;
using Game.Windows.UnityGui;

using MatchGame;

using UnityEngine;
using UnityEngine.UI;

using Loc = I2.Loc.LocalizationManager;
using static Tutorial;

namespace Tutorials
{
    /// <summary>
    /// Class for Match3IntroBonuses tutorial.
    /// </summary>
    public class Match3IntroBonuses : Base
    {
        /// <summary>
        /// Did the user exit Match3
        /// </summary>
        private bool m_ExitedMatch3 = false;

        /// <summary>
        /// Did the user click the highlighted bonus
        /// </summary>
        private bool m_ClickedBonus = false;

        /// <summary>
        /// Match3 task window
        /// </summary>
        private Match3GameTaskWindow m_Match3TaskWindow;

        /// <summary>
        /// Current tutorial bonus type
        /// </summary>
        private BonusActivityModel.BonusType m_CurrentTutorialBonusType;

        /// <summary>
        /// Count of time tutorial has been shown
        /// </summary>
        private int m_TutorialCountTimesShown;

        /// <summary>
        /// Called when the tutorial should start.
        /// </summary>
        public override IEnumerator StartTutorial()
        {
            // The window is fetched once here; Run uses this field, so Run only works after
            // StartTutorial has set it.
            m_Match3TaskWindow = DialogsManager.GetWindowFSMUnityUI("M3GameTaskWindow", "Match3/").GetComponent<Match3GameTaskWindow>();

            m_CurrentTutorialBonusType = m_Match3TaskWindow.m_IntroductoryBonusTutorial.BonusTypeAsBonusActivityModelType;
            m_TutorialCountTimesShown = GetTutorialShownTimes(m_CurrentTutorialBonusType);
            // Shown at most 3 times per bonus type; with a count of 3 or more it goes straight to
            // completion.
            if (m_TutorialCountTimesShown < 3)
            {
                // At this point user might've exited Match3 and not be able to see message in the Match3Entry, so he needs another chance to seen the tutorial next time.
                // This is not an issue with Map tutorials, because when user exits Map/Town tutorial will be shown from the beginning.

                yield return StartCoroutine(Run());

                // The count goes up only after Run ends, whether the bonus was clicked or match-3
                // was left.
                IncreaseTutorialShownTimesCount(m_CurrentTutorialBonusType);
            }

            // Completion always runs, even when the tutorial was skipped.
            tutorial.CompleteInMatch3();
            Complete();
        }

        /// <summary>
        /// Shows arrow over bonus and waits until user either clicks bonus or exits Match3.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Run()
        {
            if (m_TutorialCountTimesShown == 0)
            {
                // Bonuses are granted only on the very first showing; later showings add none.
                AddBonusesOnFirstLaunch(m_CurrentTutorialBonusType);
            }
            
            m_ExitedMatch3 = false;
            m_ClickedBonus = false;

            // We have to wait for Match3Entry to appear. Animations also take some time :)
            Transform windowContainer = m_Match3TaskWindow.transform.GetChild(0);
            // Waits in 0.1 s steps until the window container reaches full scale, i.e. its open
            // animation is done, before placing the arrow.
            while (windowContainer.localScale.magnitude < Vector3.one.magnitude)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Setting up bonus arrow
            Image bonusIcon = m_Match3TaskWindow.m_IntroductoryBonusTutorial.m_IconAvailable.GetComponent<Image>();

            // Setting up dialog
            string tutorialTerm = GameControllerBase.TutorialController.GetStartingBonusTutorialTerm(m_Match3TaskWindow.m_IntroductoryBonusTutorial.BonusTypeAsBonusActivityModelType);
            // The dialog text comes from a localization term that depends on the bonus type.
            m_Match3TaskWindow.ShowDialog(Loc.GetTermTranslation(tutorialTerm));

            // Show helper arrow
            tutorial.arrow.Highlight(bonusIcon, TutorialArrow.Side.Top, 0, 40, 1f);

            // Ends when the bonus is clicked or match-3 is left, whichever comes first.
            yield return StartCoroutine(WaitForBonusClickOrMatch3Exit());

            // Hide dialog and arrow
            m_Match3TaskWindow.HideDialog();
            tutorial.arrow.Hide();
        }

        /// <summary>
        /// Get tutorial has been shown times count from state instance
        /// </summary>
        /// <param name="bonusType">Bonus type from incoming window</param>
        /// <returns></returns>
        private int GetTutorialShownTimes(BonusActivityModel.BonusType bonusType)
        {
            int count = 0;
            // A bonus type not listed here gives 0, so it is always shown and always gets bonuses
            // on first launch.
            switch (bonusType)
            {
                case BonusActivityModel.BonusType.FirstInroductoryBonus:
                    count = Game.State.current.FirstStartingBonusTutorialShownCount;
                    break;

                case BonusActivityModel.BonusType.SecondIntroductoryBonus:
                    count = Game.State.current.SecondStartingBonusTutorialShownCount;
                    break;

                case BonusActivityModel.BonusType.ThirdIntroductoryBonus:
                    count = Game.State.current.ThirdStartingBonusTutorialShownCount;
                    break;

            }
            return count;
        }

        /// <summary>
        /// Adding 3 bonuses on first launch to avoid situation when user won`t get full experience of the tutorial
        /// </summary>
        /// <param name="bonusType">Bonus type from incoming window</param>
        private void AddBonusesOnFirstLaunch(BonusActivityModel.BonusType bonusType)
        {
            switch (bonusType)
            {
                case BonusActivityModel.BonusType.FirstInroductoryBonus:
                    // A fixed +3 of the starting bonus for this type.
                    Game.State.current.FirstStartingBonusCount += 3;
                    break;

                case BonusActivityModel.BonusType.SecondIntroductoryBonus:
                    Game.State.current.SecondStartingBonusCount += 3;
                    break;

                case BonusActivityModel.BonusType.ThirdIntroductoryBonus:
                    Game.State.current.ThirdStartingBonusCount += 3;
                    break;
            }
        }

        /// <summary>
        /// Incrementing of count property on 1 if tutorial shown successfully
        /// </summary>
        /// <param name="bonusType">Bonus type from incoming window</param>
        private void IncreaseTutorialShownTimesCount(BonusActivityModel.BonusType bonusType)
        {
            switch (bonusType)
            {
                case BonusActivityModel.BonusType.FirstInroductoryBonus:
                    Game.State.current.FirstStartingBonusTutorialShownCount += 1;
                    break;

                case BonusActivityModel.BonusType.SecondIntroductoryBonus:
                    Game.State.current.SecondStartingBonusTutorialShownCount += 1;
                    break;

                case BonusActivityModel.BonusType.ThirdIntroductoryBonus:
                    Game.State.current.ThirdStartingBonusTutorialShownCount += 1;
                    break;
            }
        }

        /// <summary>
        /// Both listeners keep running after this returns; their flags are reset at the start of
        /// each Run.
        /// </summary>
        private IEnumerator WaitForBonusClickOrMatch3Exit()
        {
            StartCoroutine(WaitForMatch3Quit());
            StartCoroutine(WaitForBonusClick());

            while (m_ExitedMatch3 == false && m_ClickedBonus == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Listens for Match3GameController to send us a signal.
        /// </summary>
        private IEnumerator WaitForBonusClick()
        {
            yield return StartCoroutine(WaitForSignal(Signal.Match3IntroBonusClicked));
            m_ClickedBonus = true;
        }

        /// <summary>
        /// Listens for Match3Menu before exiting.
        /// </summary>
        private IEnumerator WaitForMatch3Quit()
        {
            yield return StartCoroutine(WaitForSignal(Signal.PuzzleQuit));
            m_ExitedMatch3 = true;
        }
    }
}
