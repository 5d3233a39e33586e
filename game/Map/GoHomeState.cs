/*
 * Moves a minion one nav cell onto its target cell while fading it out, then hides it and switches
 * to the home-life state. The move is made only when FindPathCell returns the target itself, which
 * happens only when the target is one of the four neighbours. Any other result logs an error and
 * falls back to the sleep state. Touch is locked while the tween runs.
 */
using UnityEngine;

namespace Map
{
    public class GoHomeState : BaseState, IMoveState
    {
		private readonly MinionMoveModel _minionModel;
	    private readonly IMoveLogic _moveLogic;
		private Tween.Base _tween;
		private readonly string _tweenName;

		public GoHomeState(MinionMoveModel minionModel, IMoveLogic moveLogic)
		{
			_minionModel = minionModel;
			_moveLogic = moveLogic;

			_tweenName = "MinionGoHomeState";
		}
		
		public void DoAction()
		{
			var nextPathCell = FindPathCell(_minionModel.Minion.Row, _minionModel.Minion.Column,
				_minionModel.Target.Row, _minionModel.Target.Column);

			if (nextPathCell == null)
			{
				Debug.LogError("Don't find free path cell");
				
				_moveLogic.SetState(_moveLogic.GetSleepState());
				_moveLogic.DoAction();
				
				return;
			}

			// A result that is not null but is not the target means the minion is not beside the
			// door. This state never takes a partial step.
			if (nextPathCell.Row != _minionModel.Target.Row || nextPathCell.Column != _minionModel.Target.Column)
			{
				Debug.LogError("Don't find door cell");
				
				_moveLogic.SetState(_moveLogic.GetSleepState());
				_moveLogic.DoAction();
				
				return;
			}
			
			_minionModel.TouchLock = true;
			
			Vector3 fromPosition = _minionModel.transform.localPosition;
			var toVector = MapMinionNavigation.NavCell2WorldPosition(nextPathCell.Row, nextPathCell.Column);
			var toPosition = toVector + _minionModel.DeltaPosition;

			var dColumn = nextPathCell.Column - _minionModel.Minion.Column;
			var dRow = nextPathCell.Row - _minionModel.Minion.Row;
			
			_minionModel.UpdateDirection(dColumn, dRow);

			_tween = Tween.Value(_minionModel.TravelSpeed, 0)
				.From(0).To(1)
				.OnUpdate(f =>
				{
					var newPosition = Vector2.Lerp(fromPosition, toPosition, f);

					var z = _minionModel.transform.localPosition.z;
					
					_minionModel.transform.localPosition = new Vector3(newPosition.x, newPosition.y, z);
					
					tk2dTools.SetAlpha(_minionModel.Sprite, 1 - f);
				})
				.OnComplete(() =>
				{
					// Reopens the cell being left before Row and Column are overwritten, because
					// the old cell is read from the model.
					Singleton<MapMinionNavigation>.Instance.SetNavCellStatus(_minionModel.Minion.Row, _minionModel.Minion.Column, MapObjectNavigationGrid.CellType.Open);
					
					_minionModel.Minion.Row = nextPathCell.Row;
					_minionModel.Minion.Column = nextPathCell.Column;

					_minionModel.NumberObjectsPassed = 0;
					
					UpdateOrder( _minionModel.transform,  _minionModel.Minion.Row,  _minionModel.Minion.Column);
					
					// The minion stays inactive while at home, and ExitFromHouseState activates it
					// again.
					_minionModel.gameObject.SetActive(false);

					_minionModel.TouchLock = false;
					_moveLogic.SetState(_moveLogic.GetHomeLifeState());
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
		}

		public StateType GetStateType()
		{
			return StateType.GoHome;
		}
    }
}
