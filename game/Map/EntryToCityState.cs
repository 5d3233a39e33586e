/*
 * Walks a newly arrived minion in a straight line from one fixed nav cell to another, facing
 * south-east, then hands it to the travel state. DoAction starts a single value tween from 0 to 1.
 * Its update callback moves x and y while keeping the current z, and its completion sets the
 * minion's cell, recomputes depth and switches state through IMoveLogic.
 */
using System;
using UnityEngine;
using Object = System.Object;
using Random = UnityEngine.Random;

namespace Map
{
	public class EntryToCityState : BaseState, IMoveState
	{
		private readonly MinionMoveModel _minionModel;
		private readonly IMoveLogic _moveLogic;
		private Tween.Base _tween;
		private readonly string _tweenName;

		private readonly Cell _startMoveCell;
		private readonly Cell _finishMoveCell;

		public EntryToCityState(MinionMoveModel minionModel, IMoveLogic moveLogic)
		{
			_minionModel = minionModel;
			_moveLogic = moveLogic;

			_tweenName = "MinionEntryToCityState";
			// Fixed start and finish nav cells. Both use column 82, so the move changes the row
			// only.
			_startMoveCell = new Cell(168, 82);
			_finishMoveCell = new Cell(154, 82);
		}
		
		public void DoAction()
		{
			_minionModel.State = MinionMoveModel.MoveState.Travel;
			
			var fromVector = MapMinionNavigation.NavCell2WorldPosition(_startMoveCell.Row, _startMoveCell.Column);
			var fromPosition = fromVector + _minionModel.DeltaPosition;
			var toVector = MapMinionNavigation.NavCell2WorldPosition(_finishMoveCell.Row, _finishMoveCell.Column);
			var toPosition = toVector + _minionModel.DeltaPosition;

			_minionModel.UpdateDirection(MinionMoveModel.MinionDirection.SouthEast);

			_tween = Tween.Value(_minionModel.EntryToCitySpeed, 0)
				.From(0).To(1)
				.OnUpdate(f =>
				{
					var newPosition = Vector2.Lerp(fromPosition, toPosition, f);

					// Vector2.Lerp drops z, so the depth set by UpdateOrder is read back and kept.
					var z = _minionModel.transform.localPosition.z;
					
					_minionModel.transform.localPosition = new Vector3(newPosition.x, newPosition.y, z);
				})
				.OnComplete(() =>
				{
					_minionModel.Minion.Row = _finishMoveCell.Row;
					_minionModel.Minion.Column = _finishMoveCell.Column;
					
					UpdateOrder(_minionModel.transform, _minionModel.Minion.Row, _minionModel.Minion.Column);
					
					_moveLogic.SetState(_moveLogic.GetTravelState());
					_moveLogic.DoAction();
				});
			
			_tween.Target(_minionModel).Tags(_tweenName);
			_tween.Start();
		}

		/// <summary>
		/// Only the tween is stopped. The minion's Row and Column are not moved to the finish cell.
		/// </summary>
		public void ForceStop()
		{
			if (_tween != null)
			{
				_tween.Stop();
			}
		}

		public StateType GetStateType()
		{
			return StateType.EntryToCity;
		}
	}
}
