/*
 * Walks the player through the first puzzle quest and its reward. Until a match-3 level of the
 * current quest is won, it repeats a town step. That step re-shows the HUD and the quest building
 * popup, points at the quests button until play is pressed, then waits for a quit and the finished
 * match-3 state. Once the quest is completed, a reward step zooms onto the quest building and
 * points at its popup until the reward signal arrives, then waits for the dialog signals. Small
 * coroutines turn signals into the m_ flags, and the window handlers unsubscribe themselves after
 * one call.
 */
using System.Collections;
using Quests;
using UnityEngine;
namespace Tutorials
{
    public class FirstQuestNew:Base
    {
	    private bool m_QuestLevelItemClicked;
	    private bool m_QuestWindowClosed;
	    private bool m_PlayButtonClicked;
	    private bool m_AnyWindowOpened;
	    private bool m_AnyWindowClosed;
	    private bool m_RewardTaken;

		protected override int TutorialAnalyticsId { get { return 30; } }

	    /// <summary>
	    /// Static, so a recorded win carries over to later instances of this class within the
	    /// running process.
	    /// </summary>
	    static bool wonM3 = false;
	    protected override IEnumerator Run()
        {
            GameQuestsManager questManager = GameQuestsSingleton.Instance.QuestsManager;
			PuzzleQuest firstQuest = questManager.CurrentQuest;

			if (firstQuest.State < QuestState.Completed)
			{
				// The |= keeps an earlier true value, and a quest whose first level is already
				// done skips the town loop entirely.
				wonM3 |= firstQuest.Levels[0].IsDone;

				while (!wonM3)
				{
					// Start - Show objects with animation.
					yield return StartCoroutine(TownPart());
					// End - Show objects with animation.

					// Wait for M3 game quit without win.
					yield return WaitForSignal(Tutorial.Signal.PuzzleQuit);

					// Polled once per second until the quest manager reports the match-3 session
					// finished, so the level result below is read only after that.
					while (questManager.M3State != Match3State.Match3Finished)
						yield return new UnityEngine.WaitForSeconds(1.0f);

					// A win means the level result holds at least one completed game.
					wonM3 = GameQuestsSingleton.LevelResult.CompletedGames.Length > 0;
				}

				while (firstQuest.State < QuestState.Completed)
					yield return new WaitForSeconds(0.1f);
			}

			// Takes a reward if needed.
			if (firstQuest.State >= QuestState.Completed)
            {
                yield return StartCoroutine(RewardPart());
            }
        }

	    IEnumerator TownPart()
	    {
		    Game.CloudsTransition cloudsTransition = Game.Main.Instance.synchronizer.cloudsTransition;
		    Game.CaseTransition caseTransition = Game.Main.Instance.synchronizer.caseTransition;
		    // Read before the wait. A case transition that is not hidden means the player is
		    // returning from match-3, and touch is then left locked as it is.
		    bool cameFromM3 = caseTransition.State != Game.CaseTransition.CaseState.Hidden;

		    while (cloudsTransition.AreMoving || caseTransition.State != Game.CaseTransition.CaseState.Hidden || map.mapPanZoom.IsZooming)
			    yield return null;
			
			PuzzleQuest currentQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
			if (currentQuest.State == QuestState.Started)
			{
				if (!cameFromM3)
					TouchLocker.Unlock(false);
				yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
				var questBuilding = map.MapObjectsController.FindExistingObject(currentQuest.InitBuilding).GetComponent<Map.MapObjectQuest>();
				if (questBuilding != null)
				{
					questBuilding.SetPopupQuestLayer(Map.Minions.SpecialCitizensController.Instance.LayersController.GetLayerForQuestPopup());
					questBuilding.PrepareQuestTouchActivation(() => { }, isQuestComplete: false, doneLevels: currentQuest.DoneLevelsCount, totalLevels: currentQuest.Levels.Count);
				}
			}

			// Pointing at the quests button is skipped once the quest is completed, rewarded or
			// finished.
			if (currentQuest.State != QuestState.Completed && currentQuest.State != QuestState.Rewarded && currentQuest.State != QuestState.Finished)
				yield return StartCoroutine(WaitForMatch3Start());
	    }

	    IEnumerator RewardPart()
	    {
		    Game.CloudsTransition cloudsTransition = Game.Main.Instance.synchronizer.cloudsTransition;
		    Game.CaseTransition caseTransition = Game.Main.Instance.synchronizer.caseTransition;

		    while (cloudsTransition.AreMoving || caseTransition.State != Game.CaseTransition.CaseState.Hidden || map.mapPanZoom.IsZooming)
			    yield return null;

			PuzzleQuest currentQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;

			if (currentQuest.State < QuestState.Rewarded)
			{
				// Each pass resets the flags, re-subscribes the window handlers and restarts the
				// signal watchers. Leaving through an opened window or the play button waits until
				// windows close and the HUD is back, then points at the popup again.
				while (!m_RewardTaken)
				{
					m_AnyWindowOpened = false;
					m_AnyWindowClosed = false;
					m_PlayButtonClicked = false;

					DialogsManager.onSomeWindowOpened += SomeWindowOpened;
					DialogsManager.onSomeWindowClosed += SomeWindowClosed;

					StartCoroutine(WaitForRewardTaken());
					StartCoroutine(WaitForPlayButtonClick());

					var questBuilding = map.MapObjectsController.FindExistingObject(currentQuest.InitBuilding).GetComponent<Map.MapObjectQuest>();

					// Zooms on the cell four steps up in both axes from the building origin. For
					// example, a building at (12, 30) gives (16, 34).
					Vector2 zoomPosition = map.Cell2WorldPosition(questBuilding.m_Building.x + 4, questBuilding.m_Building.y + 4);
					map.mapPanZoom.ZoomTo(4, zoomPosition, 1.0f);

					SendPassedStepToAnalytics("40", 10);

					questBuilding.PopupQuestTouchInstance.Show();
					questBuilding.PopupQuestTouchInstance.ShowArrow(TutorialArrow.Side.Left);
					tutorial.message.Show(Quests.CitizenName.Councillor, "Tutorial/tutorial_step_40.10", 0.75f, -600f, true, string.Empty);

					while (!m_RewardTaken && !m_AnyWindowOpened && !m_PlayButtonClicked)
						yield return null;

					tutorial.message.Hide();
					questBuilding.PopupQuestTouchInstance.DisableArrow();

					if (m_AnyWindowOpened || m_PlayButtonClicked)
					{
						while (DialogsManager.IsAnyWindowActive() || !map.m_HUD.IsHudShown)
							yield return null;
					}

				}
			}

			if (currentQuest.State < QuestState.Finished)
			{
				yield return WaitForSignal(Tutorial.Signal.QuestFinishDialogStarted);
				SendPassedStepToAnalytics("40", 20);
			}

			// Run ends only after the quest start dialog signal arrives.
			yield return WaitForSignal(Tutorial.Signal.QuestStartDialogStarted);
		}

		IEnumerator WaitForDialogEnd()
		{
			Game.Windows.UnityGui.CutSceneManager cutSceneManager = Singleton<Game.Windows.UnityGui.CutSceneManager>.Instance;
			while (cutSceneManager.IsDialogPlaying)
				yield return new UnityEngine.WaitForSeconds(0.1f);
		}

		IEnumerator WaitForMatch3Start()
	    {
		    m_PlayButtonClicked = false;
		    // Loops until the QuestMatchGame signal sets m_PlayButtonClicked. Opening any other
		    // window instead restarts the hint once windows close and the HUD is shown.
		    while (!m_PlayButtonClicked)
		    {
			    m_AnyWindowOpened = false;
			    m_AnyWindowClosed = false;

			    DialogsManager.onSomeWindowOpened += SomeWindowOpened;
			    DialogsManager.onSomeWindowClosed += SomeWindowClosed;

			    StartCoroutine(WaitForPlayButtonClick());

			    SendPassedStepToAnalytics(10);

			    tutorial.arrow.Highlight(map.m_HUD.m_QuestsButton.AttachedButton.image, TutorialArrow.Side.Left, -30);
			    tutorial.message.Show(Quests.CitizenName.Councillor, "Tutorial/tutorial_step_30.10", 0.75f, -600f, true, string.Empty);

			    while (!m_AnyWindowOpened && !m_PlayButtonClicked)
				    yield return null;

			    tutorial.message.Hide();
			    tutorial.arrow.Hide();

			    if (m_AnyWindowOpened)
			    {
				    while (DialogsManager.IsAnyWindowActive() || !map.m_HUD.IsHudShown)
					    yield return null;
			    }
		    }
		}

	    IEnumerator WaitForPlayButtonClick()
	    {
		    yield return WaitForSignal(Tutorial.Signal.QuestMatchGame);
		    m_PlayButtonClicked = true;
	    }

	    /// <summary>
	    /// Unsubscribes itself, so each subscription reacts to one window opening. The loops
	    /// subscribe again on every pass.
	    /// </summary>
	    void SomeWindowOpened(string windowName)
	    {
		    DialogsManager.onSomeWindowOpened -= SomeWindowOpened;
		    m_AnyWindowOpened = true;
	    }

	    void SomeWindowClosed(string windowName)
	    {
		    DialogsManager.onSomeWindowClosed -= SomeWindowClosed;
		    // A close also clears the opened flag.
		    m_AnyWindowOpened = false;
		    m_AnyWindowClosed = true;
	    }

	    IEnumerator WaitForRewardTaken()
	    {
		    yield return StartCoroutine(WaitForSignal(Tutorial.Signal.QuestRewardTaken));
		    m_RewardTaken = true;
	    }

	    protected override void Complete()
	    {
		    // Finishing this tutorial starts the puzzle tutorial.
		    Tutorial.StartTutorial(Tutorial.Type.Puzzle);
	    }
    }
}
