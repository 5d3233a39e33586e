/*
 * Fills the puzzle-complete scroll window from the current puzzle each time it is enabled and
 * unblocks the HUD. ReadScroll then sends a button analytic, blocks the HUD again, hides this
 * window and opens the comics window bound to the same current puzzle.
 */
using System.Collections;
using Game.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Quests
{
	public class PuzzleCompleteWindow : MonoBehaviour
	{
#pragma warning disable 649

		[SerializeField]
		private Text m_scrollName;

		[SerializeField]
		private Text m_scrollDescription;

		[SerializeField]
		private Image m_scrollIcon;

		public UnityEngine.UI.Button m_ReadScrollButton;
#pragma warning restore 649

		private Puzzle m_puzzle;

		void OnEnable()
		{
			m_puzzle = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentPuzzle;
			// With no current puzzle it returns before setting texts or unblocking, so labels keep
			// their previous values and the HUD stays blocked.
			if (m_puzzle == null)
			{ 
				Debug.LogError("FATAL LOGIC ERROR");
				return;
			}

			// Runs each time the window opens; the texts come from whatever puzzle is current at
			// that moment.
			m_scrollName.text = I2.Loc.LocalizationManager.GetTermTranslation(m_puzzle.Scroll.Name);
			m_scrollDescription.text = I2.Loc.LocalizationManager.GetTermTranslation(m_puzzle.Scroll.Description);

			Singleton<Map.Map>.Instance.m_HUD.ForceBlockHud = false;
		}

		public void ReadScroll()
		{
			System.Collections.Hashtable analyticsPuzzle = new System.Collections.Hashtable();
			// The puzzle ID is the key and "read" the value; CurrentPuzzle must still be set when
			// the button is pressed.
			analyticsPuzzle.Add(Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentPuzzle.ID, "read");
			System.Collections.Hashtable analyticsQuest = new System.Collections.Hashtable();
			analyticsQuest.Add("Puzzle", analyticsPuzzle);
			Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, analyticsQuest);

			// Kept blocked through the comic; the comic window's end handler must release it.
			Singleton<Map.Map>.Instance.m_HUD.ForceBlockHud = true;

			DialogsManager.GetWindowFSMUnityUI("PuzzleCompleteWindow", string.Empty).Hide(false, true);

			WindowAnimationController comicsWindowFSM = DialogsManager.GetWindowFSMUnityUI("ComicsWindow", string.Empty);
			Map.ComicsWindowUGUI comicsWindow = comicsWindowFSM.GetWindowTransform().GetComponent<Map.ComicsWindowUGUI>();
			comicsWindow.Puzzle = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentPuzzle;
			// Assigned rather than added, so each opening replaces any earlier action on the comic
			// button.
			comicsWindow.ComicsButton.NotFsmAction = comicsWindow.OnEndClick;
			comicsWindowFSM.Show();
		}
	}
}
