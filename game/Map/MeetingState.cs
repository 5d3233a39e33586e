/*
 * Makes a minion appear on the first cell of a supplied path, walk the rest of it cell by cell,
 * then go to the sleep state. SetWalkingPath must be called before DoAction, because GetNextCell
 * reads the path list and consumes it from the front. Each step closes the next cell, tweens
 * toward it, reopens the cell left behind and calls WalkToMeeting again. The walk is therefore a
 * chain of tween completions rather than a loop. When the path runs out, Stand clears it and
 * switches state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Map
{
	public class MeetingState : BaseState, IMoveState
	{
	    private readonly MinionMoveModel _minionModel;
		private readonly IMoveLogic _moveLogic;
		private Tween.Base _tween;
		private readonly string _tweenName;
		private List<Cell> _pathToWalk;
		private Cell _pathCell;

		public MeetingState(MinionMoveModel minionModel, IMoveLogic moveLogic)
		{
			_minionModel = minionModel;
			_moveLogic = moveLogic;
			_tweenName = "MinionMeetingState";
		}
		
		public void DoAction()
		{
			_minionModel.State = MinionMoveModel.MoveState.Meeting;

			Appear();
			
			WalkToMeeting();
		}

		private void Appear()
		{
			_pathCell = GetNextCell();

			// The minion is placed invisibly at the first path cell and faded in by a separate
			// tween, while WalkToMeeting starts the first step at once.
			tk2dTools.SetAlpha(_minionModel.Sprite, 0);
			
			var worldPosition = MapMinionNavigation.NavCell2WorldPosition(_pathCell.Row, _pathCell.Column);
			_minionModel.transform.localPosition = worldPosition + _minionModel.DeltaPosition;
			_minionModel.Minion.Row = _pathCell.Row;
			_minionModel.Minion.Column = _pathCell.Column;

			// This follows the same depth rule as UpdateOrder, so cell (10, 20) gives z = -0.87.
			var order = 900 - (_pathCell.Column + _pathCell.Row);
			var pos = _minionModel.transform.localPosition;
			pos.z = -order / 1000F;
			_minionModel.transform.localPosition = pos;
			
			Tween.Value(1, 0)
				.From(0).To(1)
				.OnUpdate(f =>
				{
					tk2dTools.SetAlpha(_minionModel.Sprite, f);
				})
				.OnComplete(() =>
				{
					
				})
				.Start();
		}

		private void WalkToMeeting()
		{
			_pathCell = GetNextCell();

			if (_pathCell != null)
			{
				Singleton<MapMinionNavigation>.Instance.SetNavCellStatus(_pathCell.Row, _pathCell.Column, MapObjectNavigationGrid.CellType.Close);

				// From (10,10) to (10,11), dColumn is 1 and dRow is 0, so UpdateDirection picks
				// NorthEast.
				var dColumn = _pathCell.Column - _minionModel.Minion.Column;
				var dRow = _pathCell.Row - _minionModel.Minion.Row;
			
				_minionModel.UpdateDirection(dColumn, dRow);
			
				AnimateWalkingToNeighboorCell();
			}else
			{
				Stand();
			}
		}

		public void ForceStop()
		{
			if (_tween != null)
			{
				_tween.Stop();
			}
		}

		public StateType GetStateType()
		{
			return StateType.Meeting;
		}
        
        private Cell GetNextCell()
        {
            Cell pathCell = null;

            if (_pathToWalk.Count > 0)
            {
                pathCell = _pathToWalk[0];
                // Removes the first equal cell, which is the one at index 0, so the caller's list
                // shrinks as the minion walks.
                _pathToWalk.Remove(pathCell);
            }

            return pathCell;
        }

        private void Stand()
        {
            _pathToWalk.Clear();

            _moveLogic.SetState(_moveLogic.GetSleepState());
            _moveLogic.DoAction();
        }

        private void AnimateWalkingToNeighboorCell()
		{
			Vector3 fromPosition = _minionModel.transform.localPosition;
			var toVector = MapMinionNavigation.NavCell2WorldPosition(_pathCell.Row, _pathCell.Column);
			var toPosition = toVector + _minionModel.DeltaPosition;

			_tween = Tween.Value(_minionModel.TravelSpeed, 0)
				.From(0).To(1)
				.OnUpdate(f =>
				{
					var newPosition = Vector2.Lerp(fromPosition, toPosition, f);
					
					var z = _minionModel.transform.localPosition.z;
					
					_minionModel.transform.localPosition = new Vector3(newPosition.x, newPosition.y, z);
				})
				.OnComplete(() =>
				{
					// The cell being left is reopened only after the move finishes, so the minion
					// holds two cells during each step.
					Singleton<MapMinionNavigation>.Instance.SetNavCellStatus(_minionModel.Minion.Row, _minionModel.Minion.Column,
						MapObjectNavigationGrid.CellType.Open);
					
					_minionModel.Minion.Row = _pathCell.Row;
					_minionModel.Minion.Column = _pathCell.Column;
					
					UpdateOrder(_minionModel.transform, _minionModel.Minion.Row, _minionModel.Minion.Column);

					WalkToMeeting();
				});
			
			_tween.Target(_minionModel).Tags(_tweenName);
			_tween.Start();
		}

		/// <summary>
		/// Stores the list itself, and GetNextCell and Stand change it in place.
		/// </summary>
		public void SetWalkingPath(List<Cell> path)
		{
			_pathToWalk = path;
		}
	}
}
