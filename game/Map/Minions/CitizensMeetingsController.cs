/*
 * Plays quest start and finish dialogs on the map as coroutines, coordinating the camera, HUD
 * buttons, touch locking and scripted citizen movements. Both Play methods wait for clouds and HUD
 * to settle, hide the HUD buttons and pass the dialog to TryPlayingMeetingDialog. That method
 * refuses while a dialog is playing or in alien, friend or finisher states, and otherwise starts a
 * coroutine on the map. The coroutine raises the start event, runs the dialog's start meeting
 * actions, lets CutSceneManager play the lines, runs the finish actions and raises the end event.
 * Meeting actions either place a citizen on a building's meeting path and walk it, or put a
 * citizen to sleep.
 */
using System.Collections;
using System.Collections.Generic;
using Quests;
using UnityEngine;
using Game;
using Game.Windows.UnityGui;
using I2.Loc;
using Tutorials;

namespace Map.Minions
{
	public class CitizensMeetingsController
	{
	    private SpecialCitizensController m_SpecialCitizensController;
	    private Map m_Map;

	    /// <summary>
	    /// True only while PlayeMeetingDialogDelayedLogged is running, and read by the Play methods
	    /// to know when the dialog is over.
	    /// </summary>
	    private bool somethingIsPlaying;
	    /// <summary>
	    /// Also raised early by the Play methods, before their waits, so WaitingForDialogue reports
	    /// true during the cloud and HUD delays.
	    /// </summary>
	    private bool _waitDialog;

		public CitizensMeetingsController(SpecialCitizensController specialCitizensController, Map map) {
            this.m_SpecialCitizensController = specialCitizensController;
            this.m_Map = map;
		}

        public event System.Action OnCitizensMeetingStarted;
        public event System.Action OnCitizensMeetingEnded;

        public bool IsPlaying { get { return this.somethingIsPlaying; } }
        public bool WaitingForDialogue { get { return this._waitDialog; } }

        /// <summary>
        /// When the quest has no start lines the whole block is skipped, and only the quest-object
        /// follow, HUD restore, callback and skip reset run.
        /// </summary>
        public IEnumerator PlayStartDialog(PuzzleQuest q, System.Action a = null) {
		    if (q != null && q.StartDialog != null && q.StartDialog.Dialog.Count > 0) {
		        this._waitDialog = true;

		        CloudsTransition cloudsTransition = Main.Instance.synchronizer.cloudsTransition;
		        while (cloudsTransition.AreMoving) {
		            yield return null;
		        }

		        while (DialogsManager.IsAnyWindowActive() || m_Map.m_HUD.IsHudMoving) {
		            yield return null;
		        }

                // Touches stay locked while the camera zooms and are unlocked after the zoom
                // duration has passed.
                TouchLocker.Lock(-1);
		        yield return this.m_Map.StartCoroutine(this.m_Map.m_HUD.SmoothSwitchAllHUDButtons(false));

                Vector2 zoomPosition = this.m_Map.Cell2WorldPosition(q.StartDialogCameraPosition.m_PositionX, q.StartDialogCameraPosition.m_PositionY);
                this.m_Map.mapPanZoom.ZoomTo(q.StartDialogCameraPosition.m_Zoom, new Vector2(zoomPosition.x, zoomPosition.y), q.StartDialogCameraPosition.m_Duration, 0.0f);

		        // If no dialog coroutine was started and none is playing, nothing else would clear
		        // the flag, so it is cleared here.
		        if (!this.TryPlayingMeetingDialog(q.StartDialog) && !this.somethingIsPlaying) {
		            this._waitDialog = false;
		        }
		        // The full zoom duration is waited out even when the dialog did not start.
		        yield return new WaitForSeconds(q.StartDialogCameraPosition.m_Duration);

                TouchLocker.Unlock();

		        // Polls at each frame end until the dialog coroutine clears the flag.
		        while (this.somethingIsPlaying) {
		            yield return new WaitForEndOfFrame();
		        }
            }

			this.TryToFollowQuestObject(q, m_Map);

		    // For quest loc00q02 during an active tutorial, the HUD buttons stay hidden.
		    if (q.ID == "loc00q02" && Tutorial.IsTutorialActive()) {
                // nothing to do
            } else {
                // HUD buttons return only after the map intro tutorial has been played and while
                // the puzzle-completed tutorial is not active.
                if (Tutorial.IsTutorialPlayed(Tutorial.Type.MapIntro) && !Tutorial.IsTutorialActive(Tutorial.Type.PuzzleCompleted) ) {
                    yield return Tutorials.Base.HideAllCombineHUD();
		            yield return this.m_Map.StartCoroutine(this.m_Map.m_HUD.SmoothSwitchAllHUDButtons(true));
		        }
            }

			if (a != null) {
			    a();
			}
            Singleton<CutSceneManager>.Instance.ClearSkipValue(DialogType.PlayLine);
        }

		/// <summary>
		/// Runs in order: unblock the HUD, maybe hide the puzzle button, wait out the daily bonus
		/// tutorial, prestartAction, the dialog, a conditional HUD restore, the callback, then a
		/// 0.2 s pause.
		/// </summary>
		public IEnumerator PlayFinishDialog(PuzzleQuest q, System.Action<PuzzleQuest> prestartAction, System.Action a = null) {
            if (!Tutorial.IsTutorialActive(Tutorial.Type.Puzzle)) {
                m_Map.m_HUD.ForceBlockHud = false;
            }

            if (!Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew) && !m_Map.m_HUD.IsHudShown) {
                // After a short pause the puzzle button is hidden with an arrow animation and
                // disabled once that finishes.
                yield return new WaitForSeconds(0.3f);

                var puzzleButton = m_Map.m_HUD.m_PuzzleButton.AttachedButton;
                yield return this.m_Map.StartCoroutine(Tutorials.Base.HideHudElement(puzzleButton.image.rectTransform, TutorialArrow.Side.Left, () => {
                    puzzleButton.enabled = false;
                }, null));
            }

            // Polls each frame until the daily bonus tutorial is over.
            while (Tutorial.IsTutorialActive(Tutorial.Type.DailyBonus)) {
                yield return null;
            }

		    if (prestartAction != null) {
		        prestartAction(q);
		    }

            if (q != null && q.FinishDialog != null && q.FinishDialog.Dialog.Count > 0) {
                this._waitDialog = true;

		        CloudsTransition cloudsTransition = Main.Instance.synchronizer.cloudsTransition;
                while (cloudsTransition.AreMoving) {
                    yield return null;
                }

				yield return this.m_Map.StartCoroutine(this.m_Map.m_HUD.SmoothSwitchAllHUDButtons(false));
                if (!this.TryPlayingMeetingDialog(q.FinishDialog) && !this.somethingIsPlaying) {
                    this._waitDialog = false;
                }

                while (this.somethingIsPlaying) {
                    yield return new WaitForEndOfFrame();
                }
		    } else {
		        // Even a zero-second wait suspends the coroutine, so both branches yield before
		        // the HUD check.
		        yield return new WaitForSeconds(0.0f);
		    }

		    var questsManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;

		    // HUD buttons come back only if the HUD is hidden, not animating, and the count of
		    // completed quest pieces equals the count of pieces with a puzzle.
		    if (!m_Map.m_HUD.IsHudShown && !m_Map.m_HUD.IsHudMoving &&
		        questsManager.GetCompleteQuestPieces(true) == questsManager.GetPiecesWithPuzzle()) {
		        yield return Tutorials.Base.HideAllCombineHUD();
                yield return this.m_Map.StartCoroutine(this.m_Map.m_HUD.SmoothSwitchAllHUDButtons(true));
            }

			if (a != null) {
			    a();
			}

		    yield return new WaitForSeconds(0.2f);
        }

        /// <summary>
        /// Returns false without starting anything. True means the dialog coroutine was started on
        /// the Map component, so it runs under the Map's lifetime.
        /// </summary>
        private bool TryPlayingMeetingDialog(DialogDescription dialog, System.Action callback = null) {
            if (this.somethingIsPlaying || State.current.isAlien || State.current.isFriend ||
                State.player.Finisher.IsFinisherStarted) {
                return false;
            }

            m_Map.StartCoroutine(this.PlayeMeetingDialogDelayedLogged(dialog, callback));

            return true;
        }

        /// <summary>
        /// Both flags are held for the whole dialog and cleared before the callback runs.
        /// </summary>
        private IEnumerator PlayeMeetingDialogDelayedLogged(DialogDescription dialog, System.Action callback = null) {
            this.somethingIsPlaying = true;
            this._waitDialog = true;

            yield return this.PlayMeetingDialogSceneCoroutine(dialog);

            this.somethingIsPlaying = false;
            this._waitDialog = false;

            if (callback != null) {
                callback();
            }
        }

        private IEnumerator PlayMeetingDialogSceneCoroutine(DialogDescription dialog) {
            if (this.OnCitizensMeetingStarted != null) {
                this.OnCitizensMeetingStarted();
            }

            if (dialog.HasStartMeeting) {
                yield return this.ProcessMeetingActions(dialog.m_StartMeetingDescription);
            }

            Quests.Puzzle puzzle = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentPuzzle;
            // Skipping is allowed only when a current puzzle exists and its ID is not loc00.
            bool canSkipDialog = puzzle != null && puzzle.ID != "loc00";
            CutSceneManager cutSceneManager = Singleton<CutSceneManager>.Instance;
            // Meeting actions attached to single messages come back through
            // ProcessDialogMessageMeetingActions while lines play.
            cutSceneManager.PlayDialog(DialogType.PlayLine, dialog, canSkipDialog, this.ProcessDialogMessageMeetingActions);

            while (cutSceneManager.IsDialogPlaying) {
                yield return new WaitForEndOfFrame();
            }

            if (dialog.HasFinishMeeting) {
                yield return this.ProcessMeetingActions(dialog.m_FinishMeetingDescription);
            }

            if (this.OnCitizensMeetingEnded != null) {
                this.OnCitizensMeetingEnded();
            }
        }

        /// <summary>
        /// Starts the actions as a separate coroutine, so the dialog line does not wait for them.
        /// </summary>
        private void ProcessDialogMessageMeetingActions(CitizensMeetingDescription meeting) {
            this.m_Map.StartCoroutine(this.ProcessMeetingActions(meeting));
        }

        /// <summary>
        /// Touches are locked while all actions are started at once. If any walk coroutine still
        /// reports running, one end-of-frame wait follows before unlocking.
        /// </summary>
        private IEnumerator ProcessMeetingActions(CitizensMeetingDescription meeting) {
            TouchLocker.Lock(-1);

            List<CoroutineWrapper> meetingActionsCoroutines = this.InitiateMeetingActions(meeting);

            if (meetingActionsCoroutines.Count > 0) {
                bool someActionIsRunning = false;
                foreach (CoroutineWrapper meetingActionCoroutine in meetingActionsCoroutines) {
                    someActionIsRunning |= meetingActionCoroutine.IsRunning;
                }

                if (someActionIsRunning) {
                    yield return new WaitForEndOfFrame();
                }
            }

            TouchLocker.Unlock();
        }

        /// <summary>
        /// Walk actions are started here and returned as wrappers. Removals take effect at once and
        /// are not in the list. Other action types are ignored.
        /// </summary>
        private List<CoroutineWrapper> InitiateMeetingActions(CitizensMeetingDescription meeting) {
            List<CoroutineWrapper> actions = new List<CoroutineWrapper>();
            foreach (CitizensMeetingDescription.CitizenMeetingActionDescription actionDescription in meeting.m_Actions) {
                if (actionDescription.m_Action == CitizensMeetingDescription.CitizenMeetingActionDescription.CitizenMeetingActionType.TeleportOnPrefab) {
                    IEnumerator infoMoveCoroutine = this.ProcessWalkAction(actionDescription);
                    CoroutineWrapper meetingWalkCoroutine = new CoroutineWrapper(this.m_Map, infoMoveCoroutine);
                    meetingWalkCoroutine.Execute();

                    actions.Add(meetingWalkCoroutine);
                }
                else if (actionDescription.m_Action == CitizensMeetingDescription.CitizenMeetingActionDescription.CitizenMeetingActionType.RemoveFromPrefab) {
                    this.ProcessRemoveFromBuildingAction(actionDescription);
                }
            } // foreach action

            return actions;
        }

        /// <summary>
        /// Creates the citizen on the path and waits while its state stays Meeting, that is while
        /// it walks. It then applies the final facing.
        /// </summary>
        private IEnumerator ProcessWalkAction(CitizensMeetingDescription.CitizenMeetingActionDescription walkAction) {
            ScenarioCitizen meetingCharacter = this.PrepareCitizenForMeeting(walkAction.m_Character, walkAction.m_BuildingId, walkAction.m_PathType,
                walkAction.m_StartDirection);

            while (meetingCharacter.Model.State == MinionMoveModel.MoveState.Meeting) {
                yield return new WaitForEndOfFrame();
            }

            meetingCharacter.Model.Direction = walkAction.m_FinalDirection;
        }

        private void ProcessRemoveFromBuildingAction(CitizensMeetingDescription.CitizenMeetingActionDescription removeAction) {
            ScenarioCitizen meetingCharacter = this.m_SpecialCitizensController.GetCitizen(removeAction.m_Character);

            // Sleep makes MinionDirectionLogic pin this citizen to frame 0.
            meetingCharacter.Model.State = MinionMoveModel.MoveState.Sleep;
        }

        /// <summary>
        /// Path cells are relative to the building. The anchor is the building's map cell converted
        /// to navigation coordinates, with y as row and x as column. Example: path cell (1, 2) plus
        /// anchor (10, 20) gives (11, 22). The citizen is created on the first cell, turned to
        /// startDirection, then sent along the whole path, which must not be empty.
        /// </summary>
        private ScenarioCitizen PrepareCitizenForMeeting(CitizenName characterName, string buildingId, MapObjectMeetingNavigationGrid.MeetingNavCellType pathType,
                                                         MinionMoveModel.MinionDirection startDirection) {
            MapObject building = m_Map.MapObjectsController.FindExistingObject(buildingId);
            List<MapObjectMeetingNavigationGrid.MeetingNavCell> pathCells = building.currentLevel.MeetingNavigationGrid.GetPath(pathType);
            MapMinionNavigation.Cell buildingAnchor = MapMinionNavigation.MapCell2NavCell2(building.y, building.x);

            int firstRow = pathCells[0].Row + buildingAnchor.Row;
            int firstColumn = pathCells[0].Column + buildingAnchor.Column;

            ScenarioCitizen meetingCharacter = this.m_SpecialCitizensController.CreateCitizen(characterName, firstColumn, firstRow);
            meetingCharacter.Model.Direction = startDirection;
            List<BaseState.Cell> cells = new List<BaseState.Cell>();
            foreach (MapObjectMeetingNavigationGrid.MeetingNavCell cell in pathCells) {
                cells.Add(new BaseState.Cell(cell.Row + buildingAnchor.Row, cell.Column + buildingAnchor.Column));
            }

            meetingCharacter.MoveLogic.GoToMeeting(cells);

            return meetingCharacter;
        }

        private void TryToFollowQuestObject(PuzzleQuest q, Map map) {
            IQuestObject currentQO = Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetCurrentQuestObject();
			map.TryToFollowQuestObject(q, currentQO);
        }
	}
}
