/*
 * Drives the tutorial for quest "loc00q02" in two phases. While the quest has not started, the
 * town phase repeats until a match-3 win is recorded, and then the code waits for the quest to
 * start. The town phase waits for transitions to settle, then prompts the player toward the quests
 * button until a match-3 game is launched. The reward phase points at the quest building's popup
 * until the quest reward is taken, then waits for the quest dialogs. Short coroutines and
 * self-removing window handlers turn signals and window events into the bool fields at the end of
 * the class. The loops poll those fields each frame. Complete starts ThirdQuestNew.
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

	public class SecondQuestNew : Base
	{
		protected override int TutorialAnalyticsId
		{
			get { return 60; }
		}

		/// <summary>
		/// Static, so a recorded win is shared by every instance of this tutorial for the rest of
		/// the process. Once it is true, the town loop is skipped.
		/// </summary>
		private static bool wonM3 = false;

		protected override IEnumerator Run()
		{
			GameQuestsManager questManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
			PuzzleQuest secondQuest = questManager.CurrentPuzzle.GetQuest("loc00q02");
			if(secondQuest.State < QuestState.Started)
			{
				// The |= keeps an earlier win, and the quest's first level being done also counts
				// as a win.
				wonM3 |= secondQuest.Levels[0].IsDone;
				while (!wonM3)
				{
					yield return StartCoroutine(TownPart());
					yield return WaitForSignal(Tutorial.Signal.PuzzleQuit);

					// The level result is read only after the match-3 state reaches
					// Match3Finished, polled once a second.
					while(questManager.M3State != Match3State.Match3Finished)
					{
						yield return new WaitForSeconds(1f);
					}

					// Any completed game in the last level result counts as a win. With none, the
					// loop runs the town phase again.
					wonM3 = Quests.GameQuestsSingleton.LevelResult.CompletedGames.Length > 0;
				}

				// After a win, the quest state is polled every 0.1 seconds until it reaches
				// Started.
				while(secondQuest.State < QuestState.Started)
				{
					yield return new WaitForSeconds(0.1f);
				}
			}

			// Checked again so the reward phase runs both when the quest was already started on
			// entry and after the wait above.
			if(secondQuest.State >= QuestState.Started)
			{
				yield return StartCoroutine(RewardPart());
			}
		}

		private IEnumerator TownPart ()
		{
			CloudsTransition cloudsTransition = Singleton<Main>.Instance.synchronizer.cloudsTransition;
			CaseTransition caseTransition = Singleton<Main>.Instance.synchronizer.caseTransition;
			// The prompt waits until the clouds are still, the case transition is hidden, and the
			// camera has stopped zooming.
			while (cloudsTransition.AreMoving || 
				caseTransition.State != CaseTransition.CaseState.Hidden ||
				map.mapPanZoom.IsZooming) {
				yield return null;
			}
			
			GameQuestsManager questsManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
			PuzzleQuest currentQuest = questsManager.CurrentPuzzle.GetQuest("loc00q02");
			
			if (currentQuest.State == QuestState.Started) 
			{
				MapObjectQuest questBuilding = map.MapObjectsController.FindExistingObject(currentQuest.InitBuilding).GetComponent<MapObjectQuest>();
				questBuilding.PopupQuestTouchInstance.Show();
				yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
			}

			// For a quest that is already Completed, Rewarded or Finished, there is no play
			// prompt.
			if (currentQuest.State != QuestState.Completed && 
				currentQuest.State != QuestState.Rewarded && 
				currentQuest.State != QuestState.Finished) 
			{
				yield return StartCoroutine(WaitForMatch3Start());
			}
		}

		private IEnumerator RewardPart ()
		{
			CloudsTransition cloudsTransition = Singleton<Main>.Instance.synchronizer.cloudsTransition;
			CaseTransition caseTransition = Singleton<Main>.Instance.synchronizer.caseTransition;
			while (cloudsTransition.AreMoving || 
				caseTransition.State != CaseTransition.CaseState.Hidden || 
				map.mapPanZoom.IsZooming) {
				yield return null;
			}

			GameQuestsManager questManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
			PuzzleQuest currentQuest = questManager.CurrentPuzzle.GetQuest("loc00q02");
			// The reward prompt is shown only for states before Finished. It repeats until the
			// QuestRewardTaken signal sets m_RewardTaken.
			if (currentQuest.State < QuestState.Finished)
			{
				while(!m_RewardTaken)
				{
					// The flags are cleared and the handlers added on every pass. Each handler
					// removes itself on its first call, so it reports one event per subscription.
					m_AnyWindowOpened = false;
					m_AnyWindowClosed = false;
					m_PlayButtonClicked = false;
					DialogsManager.onSomeWindowOpened += SomeWindowOpened;
					DialogsManager.onSomeWindowClosed += SomeWindowClosed;
					StartCoroutine(WaitForRewardTaken());
					StartCoroutine(WaitForPlayButtonClick());

					MapObjectQuest questBuilding = map.MapObjectsController.FindExistingObject(currentQuest.InitBuilding).GetComponent<MapObjectQuest>();
					// Zooms 6 cells right and 5 cells up from the quest building's cell.
					Vector2 zoomPosition = map.Cell2WorldPosition(questBuilding.m_Building.x + 6, questBuilding.m_Building.y + 5);
					SendPassedStepToAnalytics("70", 10);
					map.mapPanZoom.ZoomTo(5f, zoomPosition, 1f);
					questBuilding.PopupQuestTouchInstance.Show();
					questBuilding.PopupQuestTouchInstance.ShowArrow(TutorialArrow.Side.Left);
					tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_70.10", 0.75f, -500, true, string.Empty);

					// Leaves this wait when the reward is taken, any window opens, or a match-3
					// game is launched.
					while (!m_RewardTaken && !m_AnyWindowOpened && !m_PlayButtonClicked)
					{
						yield return null;
					}
					
					tutorial.message.Hide();
					questBuilding.PopupQuestTouchInstance.DisableArrow();

					// If the player opened a window or started play, the code waits until no
					// window is active and the HUD is shown again before re-prompting or moving
					// on.
					if(m_AnyWindowOpened || m_PlayButtonClicked)
					{
						while(DialogsManager.IsAnyWindowActive() || !map.m_HUD.IsHudShown)
						{
							yield return null;
						}
					}

					SendPassedStepToAnalytics("70", 20);

				}
			}
			// The finish-dialog signal is awaited only for states before FinalDialog. The
			// start-dialog signal is then always awaited.
			if (currentQuest.State < QuestState.FinalDialog)
			{
				yield return WaitForSignal(Tutorial.Signal.QuestFinishDialogStarted);
			}
			yield return WaitForSignal(Tutorial.Signal.QuestStartDialogStarted);
		}

		/// <summary>
		/// Polls every 0.1 seconds until the cutscene manager reports that no dialog is playing.
		/// </summary>
		private IEnumerator WaitForDialogEnd ()
		{
			CutSceneManager cutSceneManager = Singleton<CutSceneManager>.Instance;
			while(cutSceneManager.IsDialogPlaying)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		private IEnumerator WaitForMatch3Start ()
		{
			// Repeats the quests-button prompt until the QuestMatchGame signal sets
			// m_PlayButtonClicked.
			m_PlayButtonClicked = false;
			while(!m_PlayButtonClicked)
			{
				m_AnyWindowOpened = false;
				m_AnyWindowClosed = false;
				DialogsManager.onSomeWindowOpened += SomeWindowOpened;
				DialogsManager.onSomeWindowClosed += SomeWindowClosed;
				StartCoroutine(WaitForPlayButtonClick());

				SendPassedStepToAnalytics(10);
				GameQuestsManager questsManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
				PuzzleQuest currentQuest = questsManager.CurrentPuzzle.GetQuest("loc00q02");
				MapObjectQuest questBuilding = map.MapObjectsController.FindExistingObject(currentQuest.InitBuilding).GetComponent<MapObjectQuest>();
				Vector2 zoomPosition = map.Cell2WorldPosition(questBuilding.m_Building.x + 6, questBuilding.m_Building.y + 5);
				map.mapPanZoom.ZoomTo(5f, zoomPosition, 1f);

				// Highlights the quests button with the arrow on its left, offset by -30 and 0.
				tutorial.arrow.Highlight(map.m_HUD.m_QuestsButton.AttachedButton.image, TutorialArrow.Side.Left, -30, 0);
				tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_60.10", 0.75f, -500, true, string.Empty);

				while (!m_AnyWindowOpened && !m_PlayButtonClicked)
				{
					yield return null;
				}
				
				tutorial.message.Hide();
				tutorial.arrow.Hide();

				// Only a window opening needs the wait for windows to close. A play click ends the
				// loop directly.
				if(m_AnyWindowOpened)
				{
					while(DialogsManager.IsAnyWindowActive() || !map.m_HUD.IsHudShown)
					{
						yield return null;
					}
				}
			}
		}

		private IEnumerator WaitForPlayButtonClick ()
		{
			yield return WaitForSignal(Tutorial.Signal.QuestMatchGame);
			m_PlayButtonClicked = true;
		}

		/// <summary>
		/// Unsubscribes itself so one window opening is reported once per subscription.
		/// </summary>
		private void SomeWindowOpened (string windowName)
		{
			DialogsManager.onSomeWindowOpened -= SomeWindowOpened;
			m_AnyWindowOpened = true;
		}

		/// <summary>
		/// A closing window clears m_AnyWindowOpened and sets m_AnyWindowClosed, and the handler
		/// unsubscribes itself.
		/// </summary>
		private void SomeWindowClosed (string windowName)
		{
			DialogsManager.onSomeWindowClosed -= SomeWindowClosed;
			m_AnyWindowOpened = false;
			m_AnyWindowClosed = true;
		}

		/// <summary>
		/// Sets m_RewardTaken once QuestRewardTaken arrives; RewardPart's loop polls this flag.
		/// </summary>
		private IEnumerator WaitForRewardTaken ()
		{
			yield return StartCoroutine(WaitForSignal(Tutorial.Signal.QuestRewardTaken));
			m_RewardTaken = true;
		}

		private IEnumerator WaitForQuestDialogStart()
		{
			yield return WaitForSignal(Tutorial.Signal.QuestStartDialogStarted);
			m_QuestStartDialogStarted = true;
		}

		/// <summary>
		/// Flags written by the signal coroutines and window handlers and read by the polling loops
		/// above.
		/// </summary>
		bool m_QuestLevelItemClicked;
		bool m_QuestWindowClosed;
		bool m_PlayButtonClicked;
		bool m_AnyWindowOpened;
		bool m_AnyWindowClosed;
		bool m_RewardTaken;
		bool m_ShownPlayButtonPartBeforeTheEnd;
		bool m_QuestStartDialogStarted;

		protected override void Complete()
		{
			Tutorial.StartTutorial(Tutorial.Type.ThirdQuestNew);
		}
	}
}
