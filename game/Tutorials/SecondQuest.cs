/*
 * Two tutorial steps that lead the player into a quest's first match-3 level. Each Run loops until
 * a match-3 game is won: it calls its TownPart to steer the player, waits for the puzzle to be
 * quit and the match-3 state to finish, then checks the result. Once won, it waits for quest
 * completion. TownPart points the tutorial arrow at the HUD quests button and at the first level
 * item, and learns what the player did from two flags set by small coroutines that wait for
 * tutorial signals. SecondQuest also plays a warlock cutscene and the town destruction when the
 * broken town hall is not yet on the map.
 */
using Map;
using static Map.MapPanZoom;
using Map.Minions;
using Quests;
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using Game.Windows.UnityGui;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorials
{
	public class SecondQuest : Base
	{
		private bool m_QuestLevelItemClicked;
		private bool m_QuestWindowClosed;
		/// <summary>
		/// Static, so a win seen once stays recorded for later instances of this step.
		/// </summary>
		private static bool wonM3 = false;

		protected override IEnumerator Run()
		{
			GameQuestsManager questManager = GameQuestsSingleton.Instance.QuestsManager;
			PuzzleQuest secondQuest = questManager.CurrentPuzzle.GetQuest("loc00q01");
			if (secondQuest.State != QuestState.Finished)
			{
				// A done first level counts as a win, and with |= a true value from earlier is not
				// cleared here.
				wonM3 |= secondQuest.Levels[0].IsDone;
				// HUD buttons are hidden only when the level still has to be played.
				if (!wonM3)
				{
					yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
				}
				while (!wonM3)
				{
					yield return StartCoroutine(TownPart());
					yield return WaitForSignal(Tutorial.Signal.PuzzleQuit);
					// Polls once a second until the match-3 session reports finished, so the
					// result read below belongs to that game.
					while (questManager.M3State != Match3State.Match3Finished)
					{
						yield return new WaitForSeconds(1f);
					}
					// Quitting with no completed game leaves this false, and the loop runs
					// TownPart again.
					wonM3 = GameQuestsSingleton.LevelResult.CompletedGames.Length > 0;
				}
				yield return WaitForSignal(Tutorial.Signal.QuestCompleted);
			}
		}

		protected override void Complete()
		{
		}

		private IEnumerator TownPart()
		{
			// Touch stays locked through the transition wait and any cutscene, until just before
			// the quest start below.
			TouchLocker.Lock();
			CloudsTransition cloudsTransition = Main.Instance.synchronizer.cloudsTransition;
			CaseTransition caseTransition = Main.Instance.synchronizer.caseTransition;
			while (cloudsTransition.AreMoving || caseTransition.State != CaseTransition.CaseState.Hidden || map.mapPanZoom.IsZooming)
			{
				yield return null;
			}
			// If the broken town hall is not on the map yet, the cutscene plays now and
			// DarkCaseAnimation loads the destruction. Otherwise the second location is opened
			// when LastOpenLocationId exceeds 20.
			MapObject brokenTownHall = map.MapObjectsController.FindExistingObject("b_townHall_broken");
			if (brokenTownHall == null)
			{
				yield return StartCoroutine(DialogWithWarlock());
				yield return StartCoroutine(DarkCaseAnimation());
			}
			else if (Game.State.current.LastOpenLocationId > 20)
			{
				GameQuestsSingleton.Instance.GameLocationsManager.OpenLocation(GameLocationsManager.LocationNumber.Second);
			}
			TouchLocker.Unlock();
			PuzzleQuest secondQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
			// Runs the citizen quest-start sequence for the current quest, with ApproveQuest as
			// the callback.
			yield return StartCoroutine(SpecialCitizensController.Instance.TutorialQuestStart(secondQuest, GameQuestsSingleton.Instance.QuestsManager.ApproveQuest, false));
			// The first pass opens the quest window directly. Later passes, after the window was
			// closed or not found, point at the HUD quests button and wait for the player to open
			// it.
			bool isFirstAttemptAfterDialog = true;
			m_QuestLevelItemClicked = false;
			m_QuestWindowClosed = false;
			WindowAnimationController questWindowFsm = DialogsManager.GetWindowFSMUnityUI("QuestWindow", string.Empty);
			while (!m_QuestLevelItemClicked)
			{
				if (!isFirstAttemptAfterDialog)
				{
                    // The arrow cannot point at a hidden or moving HUD, so this retries every 0.1
                    // seconds.
                    if (!map.m_HUD.IsHudShown || map.m_HUD.IsHudMoving)
                    {
                        yield return new WaitForSeconds(0.1f);
                        continue;
                    }
                    Image questsButtonImage = map.m_HUD.m_QuestsButton.AttachedButton.GetComponent<Image>();
                    tutorial.arrow.Highlight(questsButtonImage, TutorialArrow.Side.Left, 0, 0, 1.5f);
                    // The arrow handlers stay subscribed only during this wait, so other windows
                    // pause and resume the arrow now but not afterwards.
                    DialogsManager.onSomeWindowOpened += PauseHelperArrow;
                    DialogsManager.onSomeWindowClosed += WaitAndContinueHelperArrow;
                    yield return StartCoroutine(WaitForSignal(Tutorial.Signal.QuestsOpened));
                    DialogsManager.onSomeWindowOpened -= PauseHelperArrow;
                    DialogsManager.onSomeWindowClosed -= WaitAndContinueHelperArrow;
                }
                else
                {
                    questWindowFsm.Show(0.43f);
                    isFirstAttemptAfterDialog = false;
                }
				// Half a second lets the window finish opening before its level item is looked up.
				yield return new WaitForSeconds(0.5f);
				QuestWindowUGUI questWindow = questWindowFsm.GetComponentInChildren<QuestWindowUGUI>();
				// A window that is not found yet means another pass, which goes through the HUD
				// button branch.
				if (questWindow != null)
				{
					QuestLevelItem levelItem = questWindowFsm.GetComponentInChildren<QuestWindowUGUI>().GetQuestLevelItem(0);
					Image taskToHighlight = levelItem.EnableLevel.transform.parent.GetComponent<Image>();
					tutorial.arrow.Highlight(taskToHighlight, TutorialArrow.Side.Bottom, 0, -20, 1f);
					// Both waits run alongside this loop and each sets its own flag; the loop
					// polls every frame until either flag is set.
					base.StartCoroutine(WaitForLevelItemClick());
					base.StartCoroutine(WaitForQuestWindowClosed());
					while (!m_QuestLevelItemClicked && !m_QuestWindowClosed)
					{
						yield return null;
					}
					tutorial.arrow.Hide();
					// Closing the window clears the flag and restarts the pass at the HUD button.
					if (m_QuestWindowClosed)
					{
						m_QuestWindowClosed = false;
						continue;
					}
					// The level item was clicked, so the second location opens; the loop then ends
					// because its condition is now false.
					GameQuestsSingleton.Instance.GameLocationsManager.OpenLocation(GameLocationsManager.LocationNumber.Second);
					continue;
				}
				continue;
			}
		}

		private IEnumerator WaitForLevelItemClick()
		{
            yield return StartCoroutine(WaitForSignal(Tutorial.Signal.QuestMatchGame));            
            m_QuestLevelItemClicked = true;
		}

		private IEnumerator WaitForQuestWindowClosed()
		{
			yield return StartCoroutine(WaitForSignal(Tutorial.Signal.QuestsClosed));
            m_QuestWindowClosed = true;
        }

		/// <summary>
		/// Polls every 0.1 seconds so the dialog can finish before the cutscene goes on.
		/// </summary>
		private IEnumerator WaitForDialogEnd()
		{
			CutSceneManager cutSceneManager = CutSceneManager.Instance;
			while (cutSceneManager.IsDialogPlaying)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		private IEnumerator DialogWithWarlock()
		{
			DialogDescription dialogDescr = new DialogDescription();
			dialogDescr.Dialog = new List<DialogMessage>
			{
				new DialogMessage(CitizenName.Goddess, "tutorial_town_curse_1", DialogMessage.MessageEmotion.Narrative)
			};
			CutSceneManager cutSceneManager = CutSceneManager.Instance;
			cutSceneManager.PlayDialog(DialogType.Tutorial, dialogDescr, true, null);
			yield return map.StartCoroutine(WaitForDialogEnd());
			PlayWarlockAppearEffect();
			Singleton<SoundController>.Instance.SwitchSoundEnvironmentToTownDestroy();
			// SFX volume stays at 0.1 through the cutscene until DarkCaseAnimation sets it back to
			// 1.
			SoundManager.SetVolumeSFX(0.1f);
			SoundManager.PlaySFX("antagonist", false, 0f, 4f);
			yield return new WaitForSeconds(0.5f);
			// The warlock starts invisible at nav cell (138, 82) and fades in below; its position
			// is that cell's world position plus the model's DeltaPosition.
			ScenarioCitizen warlock = SpecialCitizensController.Instance.CreateCitizen(CitizenName.Warlock, 138, 82);
			tk2dTools.SetAlpha(warlock.Model.Sprite, 0f);
			warlock.gameObject.SetActive(true);
			warlock.MoveLogic.ForceStop();
			Vector2 worldPosition = MapMinionNavigation.NavCell2WorldPosition(138, 82);
			warlock.transform.localPosition = worldPosition + warlock.Model.DeltaPosition;
			// Depth comes from a sort order: 685 gives z = -0.685.
			int order = 685;
			Vector3 v = warlock.transform.localPosition;
			v.z = (float)(-order) / 1000f;
			warlock.transform.localPosition = v;
			warlock.Model.UpdateDirection(MinionMoveModel.MinionDirection.SouthEast);
			ValueTween tween = Tween.Value(1f, 0f)
				.From(0f)
				.To(1f)
				.OnUpdate(delegate(float f)
				{
					tk2dTools.SetAlpha(warlock.Model.Sprite, f);
				});
			tween.Start();
			Vector2 toWorldPosition = MapMinionNavigation.NavCell2WorldPosition(133, 82);
			Vector2 toPosition = toWorldPosition + warlock.Model.DeltaPosition;
			Vector3 fromPosition = warlock.transform.localPosition;
			// Walks the warlock from its current spot to nav cell (133, 82) and keeps its z. The
			// model is in the travel state while moving and the sleep state at the end.
			ValueTween tween2 = Tween.Value(4.0f, 1f)
				.From(0f)
				.To(1f)
				.OnUpdate(delegate(float f)
				{
					warlock.Model.State = MinionMoveModel.MoveState.Travel;
					// f runs from 0 to 1, so f = 0.5 puts the warlock halfway along the straight
					// path.
					Vector2 vector = Vector2.Lerp((Vector2)fromPosition, toPosition, f);
					float z = warlock.transform.localPosition.z;
					warlock.transform.localPosition = new Vector3(vector.x, vector.y, z);
				})
				.OnComplete(delegate
				{
					warlock.Model.State = MinionMoveModel.MoveState.Sleep;
				})
				.Target(warlock)
				.Tags("MinionGoToGoddessMain");
			tween2.Start();
			// The second dialog starts 0.3 seconds after the walk begins, so the two play
			// together.
			yield return new WaitForSeconds(0.3f);
			dialogDescr = new DialogDescription();
			dialogDescr.Dialog = new List<DialogMessage>
			{
				new DialogMessage(CitizenName.Goddess, "tutorial_town_curse_2", DialogMessage.MessageEmotion.Narrative),
				new DialogMessage(CitizenName.Warlock, "tutorial_town_curse_3", DialogMessage.MessageEmotion.Narrative)
			};
			cutSceneManager.PlayDialog(DialogType.Tutorial, dialogDescr, true, null);
			yield return map.StartCoroutine(WaitForDialogEnd());
			// Zooms the map onto cell (50, 50); the 2.5 second wait lets the zoom end before
			// TownPart goes on.
			map.mapPanZoom.ZoomTo(9f, map.Cell2WorldPosition(50f, 50f), 2f, 0f);
			yield return new WaitForSeconds(2.5f);
			yield break;
		}

		private IEnumerator DarkCaseAnimation()
		{
			SoundManager.PlaySFX("purple_haze", false, 0f, 4f);
			CaseTransition transition = Main.Instance.synchronizer.caseTransition;
			// The dark overlay is parented under the case transition. The town destruction loads
			// halfway through its 8.5 seconds, while the overlay still exists.
			Transform darkCase = NGUIUtils.Instantiate<Transform>(transition.transform, "Prefabs/DarkCaseTransition");
			yield return new WaitForSeconds(4.25f);
			map.MapArrangementActionsController.LoadTownDestruction();
			yield return new WaitForSeconds(4.25f);
			Destroy(darkCase.gameObject);
			SoundManager.SetVolumeSFX(1f);
			// Seven rounds of closing the current location, each with its sound and a 0.3 second
			// gap.
			GameQuestsSingleton.Instance.GameLocationsManager.CloseCurrentLocation();
			SoundManager.PlaySFX("evil_spread", false, 0f, float.MaxValue);
			yield return new WaitForSeconds(0.3f);
			GameQuestsSingleton.Instance.GameLocationsManager.CloseCurrentLocation();
			SoundManager.PlaySFX("evil_spread", false, 0f, float.MaxValue);
			yield return new WaitForSeconds(0.3f);
			GameQuestsSingleton.Instance.GameLocationsManager.CloseCurrentLocation();
			SoundManager.PlaySFX("evil_spread", false, 0f, float.MaxValue);
			yield return new WaitForSeconds(0.3f);
			GameQuestsSingleton.Instance.GameLocationsManager.CloseCurrentLocation();
			SoundManager.PlaySFX("evil_spread", false, 0f, float.MaxValue);
			yield return new WaitForSeconds(0.3f);
			GameQuestsSingleton.Instance.GameLocationsManager.CloseCurrentLocation();
			SoundManager.PlaySFX("evil_spread", false, 0f, float.MaxValue);
			yield return new WaitForSeconds(0.3f);
			GameQuestsSingleton.Instance.GameLocationsManager.CloseCurrentLocation();
			SoundManager.PlaySFX("evil_spread", false, 0f, float.MaxValue);
			yield return new WaitForSeconds(0.3f);
			GameQuestsSingleton.Instance.GameLocationsManager.CloseCurrentLocation();
			SoundManager.PlaySFX("evil_spread", false, 0f, float.MaxValue);
			yield return new WaitForSeconds(0.3f);
			yield break;
		}

		private void PlayWarlockAppearEffect()
		{
			float ScaleFactor = 1.3f;
			// Spawned under the HUD's parent so it draws in canvas space, at town cell (41, 69)
			// converted to a canvas position.
			GameObject appearEffect = UnityEngine.Object.Instantiate(this.map.m_WarlockAppearEffect) as GameObject;
			appearEffect.transform.SetParent(this.map.m_HUD.transform.parent);
			appearEffect.transform.localScale = Vector3.one * ScaleFactor;
			appearEffect.transform.position = this.map.FromTownToCanvas(this.map.Cell2WorldPosition(41f, 69f));
			// Passing true includes inactive children, so every particle system gets the 1.3 scale
			// before the effect is enabled.
			ParticleSystem[] componentsInChildren = appearEffect.GetComponentsInChildren<ParticleSystem>(true);
			foreach (ParticleSystem particleSystem in componentsInChildren)
			{
				particleSystem.transform.localScale = Vector3.one * ScaleFactor;
			}
			appearEffect.SetActive(true);
			// A 5 second delay tween destroys the effect.
			Tween.Delay(5f, delegate
			{
				UnityEngine.Object.Destroy(appearEffect);
			}).Start();
		}
	}

	/// <summary>
	/// Same win loop as SecondQuest, but it first waits for the clouds transition and its TownPart
	/// plays no cutscene; on completion it starts the Restoration tutorial.
	/// </summary>
	public class ThirdQuest : Base
	{
		private bool m_QuestLevelItemClicked;
		private bool m_QuestWindowClosed;
		private static bool wonM3 = false;
		/// <summary>
		/// Seconds spent with the quest window open in the current pass; reset before each
		/// helper-arrow wait.
		/// </summary>
		private float m_InWindowTimer;
		protected override IEnumerator Run()
		{
			CloudsTransition cloudsTransition = Main.Instance.synchronizer.cloudsTransition;
			while (cloudsTransition.AreMoving)
			{
				yield return null;
			}
			GameQuestsManager questManager = GameQuestsSingleton.Instance.QuestsManager;
			PuzzleQuest thirdQuest = questManager.CurrentPuzzle.GetQuest("loc00q02");
			if (thirdQuest.State != QuestState.Finished)
			{
				wonM3 |= thirdQuest.Levels[0].IsDone;
				while (!wonM3)
				{
					yield return StartCoroutine(TownPart());
					yield return WaitForSignal(Tutorial.Signal.PuzzleQuit);
					while (questManager.M3State != Match3State.Match3Finished)
					{
						yield return new WaitForSeconds(1f);
					}
					wonM3 = GameQuestsSingleton.LevelResult.CompletedGames.Length > 0;
				}
				yield return WaitForSignal(Tutorial.Signal.QuestCompleted);
			}
		}

		protected override void Complete()
		{
			Tutorial.StartTutorial(Tutorial.Type.Restoration);
		}

		private IEnumerator TownPart()
		{
			CloudsTransition cloudsTransition = Main.Instance.synchronizer.cloudsTransition;
			CaseTransition caseTransition = Main.Instance.synchronizer.caseTransition;
			while (cloudsTransition.AreMoving || caseTransition.State != CaseTransition.CaseState.Hidden)
			{
				yield return null;
			}
			m_QuestLevelItemClicked = false;
			m_QuestWindowClosed = false;
			while (!m_QuestLevelItemClicked)
			{
				QuestWindowUGUI questsWindow = DialogsManager.GetWindowFSMUnityUI("QuestWindow", string.Empty).GetComponentInChildren<QuestWindowUGUI>(true);
				Image questsButtonImage = map.m_HUD.m_QuestsButton.AttachedButton.GetComponent<Image>();
				// While the current quest still waits for its start dialog, the arrow points at
				// the quests button until that dialog starts. The step then waits for the quest to
				// be taken and checks again.
				if (GameQuestsSingleton.Instance.QuestsManager.CurrentQuest.State == QuestState.WaitingDialog)
				{
					if (!map.m_HUD.IsHudShown || map.m_HUD.IsHudMoving)
					{
						yield return new WaitForSeconds(0.1f);
						continue;
					}
                    tutorial.arrow.Highlight(questsButtonImage, TutorialArrow.Side.Left, 0, 0, 1.5f);
                    DialogsManager.onSomeWindowOpened += PauseHelperArrow;
                    DialogsManager.onSomeWindowClosed += WaitAndContinueHelperArrow;
                    yield return StartCoroutine(WaitForSignal(Tutorial.Signal.QuestStartDialogStarted));
                    DialogsManager.onSomeWindowOpened -= PauseHelperArrow;
                    DialogsManager.onSomeWindowClosed -= WaitAndContinueHelperArrow;
                    tutorial.arrow.Hide();
                    yield return StartCoroutine(WaitForSignal(Tutorial.Signal.QuestTaken));
					yield return new WaitForSeconds(0.3f);
					continue;
				}
				// The window was looked up with inactive children included, so it is found even
				// when closed; if it is closed, the player is first pointed at the quests button.
				if (!questsWindow.gameObject.activeInHierarchy)
				{
					if (!map.m_HUD.IsHudShown || map.m_HUD.IsHudMoving)
					{
						yield return new WaitForSeconds(0.1f);
						continue;
					}
					tutorial.arrow.Highlight(questsButtonImage, TutorialArrow.Side.Left, 0, 0, 1.5f);
					DialogsManager.onSomeWindowOpened += PauseHelperArrow;
					DialogsManager.onSomeWindowClosed += WaitAndContinueHelperArrow;
					yield return base.StartCoroutine(WaitForSignal(Tutorial.Signal.QuestsOpened));
					DialogsManager.onSomeWindowOpened -= PauseHelperArrow;
					DialogsManager.onSomeWindowClosed -= WaitAndContinueHelperArrow;
					yield return new WaitForSeconds(0.5f);
				}
				m_InWindowTimer = 0f;
				// Three coroutines run together: a delayed helper arrow and the two flag setters.
				// The outer loop ends once the level item is clicked.
				base.StartCoroutine(WaitAndShowHelperArrowInQuestsWindow());
				base.StartCoroutine(WaitForLevelItemClick());
				base.StartCoroutine(WaitForQuestWindowClosed());
				while (!m_QuestLevelItemClicked && !m_QuestWindowClosed)
				{
					yield return null;
				}
				tutorial.arrow.Hide();
				yield return new WaitForSeconds(0.3f);
				// A closed window only clears its flag, and the next pass points at the quests
				// button again.
				if (m_QuestWindowClosed)
				{
					m_QuestWindowClosed = false;
				}
			}
		}

		private IEnumerator WaitAndShowHelperArrowInQuestsWindow()
		{
			QuestWindowUGUI questsWindow = DialogsManager.GetWindowFSMUnityUI("QuestWindow", string.Empty).GetComponentInChildren<QuestWindowUGUI>(true);
			// Adds 0.1 seconds per tick, so after about 30 ticks (3 seconds) with the window still
			// open and no click, the first level item is highlighted.
			while (m_InWindowTimer < 3f && !m_QuestLevelItemClicked && !m_QuestWindowClosed && questsWindow.gameObject.activeInHierarchy)
			{
				yield return new WaitForSeconds(0.1f);
				m_InWindowTimer += 0.1f;
			}
			if (!m_QuestLevelItemClicked && !m_QuestWindowClosed && questsWindow.gameObject.activeInHierarchy)
			{
				QuestLevelItem levelItem = questsWindow.GetQuestLevelItem(0);
				Image taskToHighlight = levelItem.EnableLevel.parent.GetComponent<Image>();
				tutorial.arrow.Highlight(taskToHighlight, TutorialArrow.Side.Bottom, 0, -20, 1f);
			}
			yield break;
		}

		private IEnumerator WaitForLevelItemClick()
		{
            yield return StartCoroutine(WaitForSignal(Tutorial.Signal.QuestMatchGame));
            m_QuestLevelItemClicked = true;
		}

		private IEnumerator WaitForQuestWindowClosed()
		{
			yield return StartCoroutine(WaitForSignal(Tutorial.Signal.QuestsClosed));
			m_QuestWindowClosed = true;
            yield break;
        }
	}
}
