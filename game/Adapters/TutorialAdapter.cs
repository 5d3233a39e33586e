/// <summary>
/// Класс для помощи окотрывания от игры
/// </summary>

using UnityEngine;
using MatchGame;

namespace Adapters
{
	/// <summary>
	/// Static helpers for the match-3 tutorial dialog window. Each one looks the window up by the
	/// same name and prefab path.
	/// </summary>
	public class TutorialAdapter
	{

		public static void TutorialDialogShow(Vector2 worldPos, string message, bool flip = false)
		{
			WindowAnimationController window = DialogsManager.GetWindowFSMUnityUI("TutorialDialogBoxWindow", "Match3/Tutorial/");
			window.Show(0.43f);
			TouchLocker.Unlock(false);
			// The message, world position and flip flag must be assigned before Init, which builds
			// the box from them. Touches are unlocked so the player can interact while the box is
			// shown.
			TutorialDialogBox tutorialBox = window.gameObject.GetComponent<TutorialDialogBox>();
			tutorialBox.m_message = message;
			tutorialBox.m_worldPos = worldPos;
			tutorialBox.m_flip = flip;
			tutorialBox.Init();
		}

		public static void TutorialDialogHide()
		{
			WindowAnimationController window = DialogsManager.GetWindowFSMUnityUI("TutorialDialogBoxWindow", "Match3/Tutorial/");
			// The window hides only once the tutorial controller reports completion. If the window
			// is still active, touches are locked via Lock(0f) before the hide.
			if (GameControllerBase.TutorialController.IsTutorialComplete())
			{
				if (window.isActiveWindow())
				{
					TouchLocker.Lock(0f);
				}
				window.Hide(false, true);
			}
		}

        public static void TutorialDialogForceHide()
        {
            // Hides the window whatever the tutorial progress, and leaves the touch lock as it is.
            WindowAnimationController window = DialogsManager.GetWindowFSMUnityUI("TutorialDialogBoxWindow", "Match3/Tutorial/");
            window.Hide(false, true);
        }

		public static bool IsTutorialDialogCompletelyOpen()
		{
			WindowAnimationController window = DialogsManager.GetWindowFSMUnityUI("TutorialDialogBoxWindow", "Match3/Tutorial/");
			return window.isActiveWindow();
		}
	}
}
