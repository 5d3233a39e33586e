/*
 * Runs a quest tutorial as a coroutine loop while the quest's first level is not done. TownPart
 * waits for transitions, zoom and rank checks to settle and prepares the quest building. Unless
 * the quest is already completed, rewarded or finished, it then points the player at the quests
 * button until the match game is launched. Run waits for the puzzle to be quit and the match to
 * finish, then judges the win from the level result. The three bool fields are shared by
 * WaitForMatch3Start and the window and signal callbacks that set them.
 */
namespace Tutorials
{
	using UnityEngine;
	using System.Collections;
	using Game;
	using Game.Windows.UnityGui;
	using Quests;
	using Map;
	using Map.Minions;

	/// <summary>
	/// Same win loop as SecondQuestNew, for quest loc00q03, without a reward part.
	/// </summary>
	public class ThirdQuestNew : Base
	{
		protected override int TutorialAnalyticsId
		{
			// Analytics id, also the number in the message key tutorial_step_80.10.
			get { return 80; }
		}

		/// <summary>
		/// Static and separate from SecondQuestNew's flag, so each quest tracks its own win.
		/// </summary>
		private static bool wonM3 = false;

		protected override IEnumerator Run()
		{
			GameQuestsManager questManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
			PuzzleQuest secondQuest = questManager.CurrentPuzzle.GetQuest("loc00q03");
			// Runs only when the quest has not yet started; otherwise the tutorial ends at once.
			if(secondQuest.State < QuestState.Started)
			{
				// A level already done counts as won and skips the loop.
				wonM3 |= secondQuest.Levels[0].IsDone;
				while (!wonM3)
				{
					yield return StartCoroutine(TownPart());
					yield return WaitForSignal(Tutorial.Signal.PuzzleQuit);
					
					// Polled once a second until the quests manager reports Match3Finished.
					while(questManager.M3State != Match3State.Match3Finished)
					{
						yield return new WaitForSeconds(1f);
					}
					
					// Any completed game in the last result counts as a win; none sends the player
					// round again.
					wonM3 = Quests.GameQuestsSingleton.LevelResult.CompletedGames.Length > 0;
				}
			}
		}

		private IEnumerator TownPart ()
		{
			CloudsTransition cloudsTransition = Singleton<Main>.Instance.synchronizer.cloudsTransition;
			CaseTransition caseTransition = Singleton<Main>.Instance.synchronizer.caseTransition;
			// Every condition must clear in the same frame before guiding starts.
			while (cloudsTransition.AreMoving || 
				caseTransition.State != CaseTransition.CaseState.Hidden || 
				map.mapPanZoom.IsZooming ||
				Singleton<GameQuestsSingleton>.Instance.PrestigeRanksManager.IsChecking) {
				yield return null;
			}
			
			// Uses the current quest rather than loc00q03 by name.
			PuzzleQuest currentQuest = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
			if (currentQuest.State == QuestState.Started) 
			{
				// Touch may still be locked by an earlier tutorial, so it is released before
				// guiding.
				TouchLocker.Unlock();
				yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
				MapObjectQuest questBuilding = map.MapObjectsController.FindExistingObject(currentQuest.InitBuilding).GetComponent<MapObjectQuest>();
				
				if (questBuilding != null)
				{
					questBuilding.SetPopupQuestLayer(Singleton<SpecialCitizensController>.Instance.LayersController.GetLayerForQuestPopup());
					// The empty callback means activating the quest touch does nothing extra here.
					questBuilding.PrepareQuestTouchActivation(
						() => {

						},
						false,
						currentQuest.DoneLevelsCount,
						currentQuest.Levels.Count);
				}
			}
			
			// Quests already completed, rewarded or finished need no push towards the match.
			if (currentQuest.State != QuestState.Completed && 
				currentQuest.State != QuestState.Rewarded && 
				currentQuest.State != QuestState.Finished) 
			{
				yield return StartCoroutine(WaitForMatch3Start());
			}
		}

		private IEnumerator WaitForMatch3Start ()
		{
			m_PlayButtonClicked = false;
			while(!m_PlayButtonClicked)
			{
				// Flags and handlers are reset every round; each handler removes itself after its
				// first call.
				m_AnyWindowOpened = false;
				m_AnyWindowClosed = false;
				DialogsManager.onSomeWindowOpened += SomeWindowOpened;
				DialogsManager.onSomeWindowClosed += SomeWindowClosed;
				StartCoroutine(WaitForPlayButtonClick());

				SendPassedStepToAnalytics(10);
				
				// Short delay so the highlight appears after the HUD buttons have settled.
				yield return new WaitForSeconds(0.3f);
				
				tutorial.arrow.Highlight(map.m_HUD.m_QuestsButton.AttachedButton.image, TutorialArrow.Side.Left, -30, 0);
				tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_80.10", 0.75f, -500, true, string.Empty);
				
				// The guidance stays up until a window opens or the play signal arrives.
				while (!m_AnyWindowOpened && !m_PlayButtonClicked)
				{
					yield return null;
				}
				
				tutorial.message.Hide();
				tutorial.arrow.Hide();
				
				if(m_AnyWindowOpened)
				{
					// Waits for every dialog to close and the HUD to come back before the arrow is
					// shown again.
					while(DialogsManager.IsAnyWindowActive() || !map.m_HUD.IsHudShown)
					{
						yield return null;
					}
				}
			}
		}

		private IEnumerator WaitForDialogEnd ()
		{
			CutSceneManager cutSceneManager = Singleton<CutSceneManager>.Instance;
			while(cutSceneManager.IsDialogPlaying)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		private IEnumerator WaitForPlayButtonClick ()
		{
			yield return WaitForSignal(Tutorial.Signal.QuestMatchGame);
			// Set once QuestMatchGame arrives, ending the loop in WaitForMatch3Start.
			m_PlayButtonClicked = true;
		}

		private void SomeWindowOpened (string windowName)
		{
			DialogsManager.onSomeWindowOpened -= SomeWindowOpened;
			m_AnyWindowOpened = true;
		}

		private void SomeWindowClosed (string windowName)
		{
			DialogsManager.onSomeWindowClosed -= SomeWindowClosed;
			// Closing a window clears the opened flag set by SomeWindowOpened.
			m_AnyWindowOpened = false;
			m_AnyWindowClosed = true;
		}

		bool m_PlayButtonClicked;
		bool m_AnyWindowOpened;
		bool m_AnyWindowClosed;
	}
}
