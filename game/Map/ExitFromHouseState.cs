/*
 * Moves a minion out of its house by one nav cell toward its target while fading it in, then hands
 * over to the travel state. DoAction picks the neighbour cell with FindPathCell, closes it so
 * other minions skip it, shows the game object and locks touch while the tween runs. On completion
 * it records the new cell, resets the passed-object counter, reorders depth and unlocks touch.
 * ForceStop stops the tween and reopens the claimed cell.
 */
using UnityEngine;

namespace Map
{
	public class ExitFromHouseState : BaseState, IMoveState
	{
		private readonly MinionMoveModel _minionModel;
		private readonly IMoveLogic _moveLogic;
		private readonly string _tweenName;
		private Tween.Base _tween;
		private Cell _exitCell;

		public ExitFromHouseState(MinionMoveModel minionModel, IMoveLogic moveLogic)
		{
			_minionModel = minionModel;
			_moveLogic = moveLogic;

			_tweenName = "MinionExitFromHouseState";
		}
		
		public void DoAction()
		{
			_minionModel.State = MinionMoveModel.MoveState.Travel;
			
			_exitCell = FindPathCell(_minionModel.Minion.Row, _minionModel.Minion.Column,
				_minionModel.Target.Row, _minionModel.Target.Column);

			// With no free neighbour the minion goes back to HomeLifeState, which waits and then
			// runs this state again.
			if (_exitCell == null)
			{
				Debug.LogError("Don't find free path cell");

				_moveLogic.SetState(_moveLogic.GetHomeLifeState());
				_moveLogic.DoAction();
				
				return;
			}
			
			_minionModel.TouchLock = true;
			
			Singleton<MapMinionNavigation>.Instance.SetNavCellStatus(_exitCell.Row, _exitCell.Column, MapObjectNavigationGrid.CellType.Close);
			
			_minionModel.gameObject.SetActive(true);

			Vector3 fromPosition = _minionModel.transform.localPosition;
			var toVector = MapMinionNavigation.NavCell2WorldPosition(_exitCell.Row, _exitCell.Column);
			var toPosition = toVector + _minionModel.DeltaPosition;

			var dColumn = _exitCell.Column - _minionModel.Minion.Column;
			var dRow = _exitCell.Row - _minionModel.Minion.Row;
			
			_minionModel.UpdateDirection(dColumn, dRow);

			_tween = Tween.Value(_minionModel.TravelSpeed, 0)
				.From(0).To(1)
				.OnUpdate(f =>
				{
					var newPosition = Vector2.Lerp(fromPosition, toPosition, f);

					var z = _minionModel.transform.localPosition.z;
					
					_minionModel.transform.localPosition = new Vector3(newPosition.x, newPosition.y, z);
					
					// Alpha follows tween progress, going from 0 to 1 as the minion leaves the
					// house.
					tk2dTools.SetAlpha(_minionModel.Sprite, f);
				})
				.OnComplete(() =>
				{
					_minionModel.Minion.Row = _exitCell.Row;
					_minionModel.Minion.Column = _exitCell.Column;

					// NumberObjectsPassed restarts at zero on each exit.
					_minionModel.NumberObjectsPassed = 0;
					
					UpdateOrder(_minionModel.transform, _minionModel.Minion.Row, _minionModel.Minion.Column);

					_minionModel.TouchLock = false;
					_moveLogic.SetState(_moveLogic.GetTravelState());
					_moveLogic.DoAction();
				});
			
			_tween.Target(_minionModel).Tags(_tweenName);
			_tween.Start();
		}

		public void ForceStop()
		{
			if (_tween != null)
			{
				_tween.Stop();
			}

			if (_exitCell != null)
			{
				Singleton<MapMinionNavigation>.Instance.SetNavCellStatus(_exitCell.Row, _exitCell.Column, MapObjectNavigationGrid.CellType.Open);
			}
		}

		public StateType GetStateType()
		{
			return StateType.ExitFromHome;
		}
	}
}
