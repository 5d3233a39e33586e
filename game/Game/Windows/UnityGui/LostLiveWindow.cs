/*
 * Sets up the window shown when the player runs out of lives in a match: close returns to town and
 * replay restarts the level. Replay first reports the level result, then restarts directly or,
 * when this is the last energy and an intro bonus is still on offer, goes through a window that
 * offers the bonus and restarts afterwards. InitializeWindow can hide the replay button.
 */
using Game.Windows.UnityGui;
using MatchGame;
using UnityEngine;

namespace Game.Windows.UnityGui
{
    /// <summary>
    /// Window of no life
    /// </summary>
    public class LostLiveWindow :MonoBehaviour
    {
        [SerializeField]
        private UnityUISimpleButton m_replayButton;

        [SerializeField]
        private UnityUISimpleButton m_closeButton;

        private static System.Action OnApplyCallback;
        private static System.Action OnAnnulCallback;

        void Awake()
        {
            StartInitialization ();
        }

        private void StartInitialization()
        {
            m_closeButton.NotFsmAction = () => GameControllerBase.Instance.OnBackToTownClick();

            m_replayButton.NotFsmAction = () =>
            {
                // The result is sent before either branch, so it is reported whether the restart
                // is immediate or goes through the bonus window.
                GameControllerBase.Instance.SendLevelResult();
                // Restart goes straight through unless all of these hold: it is the last energy,
                // no intro bonus is starting in the tutorial, and at least one of the three intro
                // bonuses is available.
                if (!GameControllerBase.Instance.IsLastEnergy ||
                    GameControllerBase.TutorialController.IsStartingBonusInTutorial(BonusActivityModel.BonusType.FirstInroductoryBonus) ||
                    GameControllerBase.TutorialController.IsStartingBonusInTutorial(BonusActivityModel.BonusType.SecondIntroductoryBonus) ||
                    GameControllerBase.TutorialController.IsStartingBonusInTutorial(BonusActivityModel.BonusType.ThirdIntroductoryBonus) ||
                        (!GameControllerBase.TutorialController.IsBonusAvailable(BonusActivityModel.BonusType.FirstInroductoryBonus) &&
                         !GameControllerBase.TutorialController.IsBonusAvailable(BonusActivityModel.BonusType.SecondIntroductoryBonus) &&
                         !GameControllerBase.TutorialController.IsBonusAvailable(BonusActivityModel.BonusType.ThirdIntroductoryBonus)))
                {
                    Main.Instance.synchronizer.RestartMatchGame();
                }
                else
                {
                    var window = DialogsManager.GetWindowFSMUnityUI("M3UseIntroBonusOnReplayWindow", "Match3/");
                    // The bonus window receives the restart as its callback, so the match restarts
                    // from there.
                    window.GetComponent<Match3UseIntroBonusOnReplayWindow>().InitializeWindow(Main.Instance.synchronizer.RestartMatchGame);
                    window.Show(0.43f);
                }
            };
        }

        /// <summary>
        /// Initializes the window.
        /// </summary>
        /// <param name="isReplayButtonNotActive">If set to <c>true</c> the replay button is hidden.</param>
        public void InitializeWindow(bool isReplayButtonNotActive = false)
        {
            // Hides the button's whole GameObject rather than just disabling interaction.
            m_replayButton.AttachedButton.gameObject.SetActive(!isReplayButtonNotActive);
        }

    }
}
