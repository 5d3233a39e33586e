/*
 * Pauses a minion for a random time between SleepMinTime and SleepMaxTime, then resumes the state
 * it came from. Only a previous Spawn or Travel state is resumed. Any other previous state logs an
 * error, and no new state is started.
 */
using UnityEngine;

namespace Map
{
	public class SleepState : BaseState, IMoveState
	{
		private readonly MinionMoveModel _minionModel;
		private readonly IMoveLogic _moveLogic;
		private Tween.Base _tween;
		private readonly string _tweenName;

		public SleepState(MinionMoveModel minionModel, IMoveLogic moveLogic)
		{
			_minionModel = minionModel;
			_moveLogic = moveLogic;

			_tweenName = "MinionSleepState";
		}
		
		public void DoAction()
		{
			_minionModel.State = MinionMoveModel.MoveState.Sleep;

			float delay = Random.Range(_minionModel.SleepMinTime, _minionModel.SleepMaxTime);

			_tween = Tween.Delay(delay, OnCompleteSleep);

			_tween.Tags(_tweenName).Target(_minionModel);
			_tween.Start();
		}

		private void OnCompleteSleep()
		{
			// Runs when the delay tween finishes, and picks the next state by the type of the
			// state active before this one.
			if (_moveLogic.GetPreviousState().GetStateType() == StateType.Spawn)
			{
				_moveLogic.SetState(_moveLogic.GetSpawnState());
				_moveLogic.DoAction();
			}else if (_moveLogic.GetPreviousState().GetStateType() == StateType.Travel)
			{
				_moveLogic.SetState(_moveLogic.GetTravelState());
				_moveLogic.DoAction();
			}else
			{
				Debug.LogError("Unknown transition from sleep state");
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
			return StateType.Sleep;
		}
	}
}
