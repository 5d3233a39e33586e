/*
 * Opens and closes match-3 windows through DialogsManager, looking each one up by name under the
 * "Match3/" path and showing it with an argument of 0.43, or 0 for the complete window. Several
 * methods have empty bodies, and none of the methods shown pass their message or content text to a
 * window. The no-combinations dialog hides itself after a delay and then runs its callback. The
 * final dialog either picks a reward window type from points and stars or goes straight back to
 * town.
 */
using Game.Windows.UnityGui;
using UnityEngine;
using MatchGame;

namespace Adapters
{
    public class DialogAdapter
    {
        public static void ShowAddBombBonusDialog(string message, string content, System.Action onOK = null, System.Action onCancel = null)
        {
        }

        public static void ShowAddSwapBonusDialog(string message, string content, System.Action onOK = null, System.Action onCancel = null)
        {
        }

        public static void ShowNoCombinationsDialog(string message, string content, System.Action onOK = null)
        {
            var noMovesWindowFSM = DialogsManager.GetWindowFSMUnityUI("HelpTitle", "Match3/");

            noMovesWindowFSM.Show(0.43f);
            // After a delay of 1 the help window is hidden, and onOK then runs through a
            // zero-length Tween, so the callback always comes after the hide.
            Tween.Delay(1f,
                () =>
                {
                    noMovesWindowFSM.Hide(false, true);
                    Tween.Delay(0, onOK).Start();
                    
                }).Start();
        }

        public static void ShowErrorDialog(string message, string content, System.Action onOK = null)
        {
        }

        public static void ShowLoseGameDialog(string message, string content, System.Action onOK = null)
        {
            var loseGameWindowFSM = DialogsManager.GetWindowFSMUnityUI("RenvevoM3GameLostWindow", "Match3/");

            var gameWindow = loseGameWindowFSM.GetComponentInChildren<Match3GameLostWindow>(true);
            loseGameWindowFSM.Show(0.43f);
        }


        public static void ShowWinGameDialog(string message, string content, System.Action onOK = null)
        {
            var dialogFadeController = DialogsManager.GetWindowFSMUnityUI("RenvevoM3GameCompleteWindow", "Match3/");
            dialogFadeController.Show(0f);
            DialogsManager.RemoveWindow("RenvevoM3GameCompleteWindow");
        }

        public static void ShowStartTargetsInfoDialog(string message, string content, System.Action onOK = null)
        {
            var startTargetsFSM = DialogsManager.GetWindowFSMUnityUI("M3GameTaskWindow", "Match3/");
            var targetsWindow = startTargetsFSM.GetComponent<Match3GameTaskWindow>();
            // The callback is passed to the task window before it is shown, so the window owns
            // onOK from then on.
            targetsWindow.InitializeWindow(onOK);
            startTargetsFSM.Show(0.43f);
        }

        public static void ShowFinalDialog(string message, string content, System.Action onOK = null)
        {
            var loadingInfo = GameController.MatchParams;

            var type = uGui.M3.RewardWindowType.None;
            var points = GameControllerBase.ScoreController.Points;

            // The type is chosen from points and stars. For example, 120 points and 2 stars give
            // StarAndMagicDust, 0 points and 2 stars give Star, and 50 points and 0 stars give
            // MagicDust. Both values at 0, or negative points, give None.
            if (points > 0 && loadingInfo.Stars > 0)
            {
                type = uGui.M3.RewardWindowType.StarAndMagicDust;
            }
            else if (points == 0 && loadingInfo.Stars > 0)
            {
                type = uGui.M3.RewardWindowType.Star;
            }
            else if (points > 0 && loadingInfo.Stars == 0)
            {
                type = uGui.M3.RewardWindowType.MagicDust;
            }

            if (type != uGui.M3.RewardWindowType.None)
            {
                // The reward window singleton is initialized with the type, the points text and
                // the button flags before its window is shown.
                uGui.M3.M3RewardGameWindow.Instance.Initialize(type, points.ToString(), loadingInfo.ShowPlayNextLevelButton, loadingInfo.ShowExitToTownButton);
                
                var rewardWindowFSM = DialogsManager.GetWindowFSMUnityUI("RenvevoM3RewardGameWindow", "Match3/");
                rewardWindowFSM.Show(0.43f);
            }
            else
            {
                // With nothing to reward, no window opens and control goes straight to the
                // return-to-town handler.
                GameControllerBase.Instance.OnBackToTownClick();
            }
        }

        public static void ShowTutorialStepInfoDialog(string message, Vector3 position)
        {
        }

        public static void ShowBonusStoreDialog(Match3PurchaseableBonusItem.Match3PurchaseableBonusType bonusType)
        {
            // Hides the task window first so the store window opens on its own.
            DialogsManager.GetWindowFSMUnityUI("M3GameTaskWindow", "Match3/").Hide(false, true);
            
            var bonusesFSM = DialogsManager.GetWindowFSMUnityUI("M3BuyBonusesWindow", "Match3/");
            var storeWindow = bonusesFSM.GetComponent<Match3BuyBonusesWindow>();
            storeWindow.SetBonusType(bonusType);
            bonusesFSM.Show(0.43f);
        }

        public static void HideAllWindows()
        {
            // Hides the active window only when one exists and DialogsManager also reports an
            // active window.
            if (DialogsManager.GetActiveWindow() != null && DialogsManager.IsAnyWindowActive())
            {
                DialogsManager.GetActiveWindow().Hide(false, true);
            }
        }

        public static void ClearWindowData()
        {
            // Returns early unless the lost window already exists. Each later lookup is
            // null-checked before Clear is called.
            if (!DialogsManager.IsWindowFSMInstantiated("RenvevoM3GameLostWindow"))
            {
                return;
            }
            var loseGameWindowFSM = DialogsManager.GetWindowFSMUnityUI("RenvevoM3GameLostWindow", "Match3/");
            if (loseGameWindowFSM == null)
            {
                return;
            }
            var gameWindow = loseGameWindowFSM.GetComponentInChildren<Match3GameLostWindow>(true);
            if (gameWindow == null)
            {
                return;
            }
            gameWindow.Clear();
        }
    }
}
