/*
 * Keeps a minion inside its house for a random time between SleepMinTime and SleepMaxTime, then
 * switches to the exit-from-house state. While it waits, the model's State reads Sleep.
 */
using UnityEngine;

namespace Map
{
	public class HomeLifeState : BaseState, IMoveState
	{
		private readonly MinionMoveModel _minionModel;
		private readonly IMoveLogic _moveLogic;
		private Tween.Base _tween;
		private readonly string _tweenName;

		public HomeLifeState(MinionMoveModel minionModel, IMoveLogic moveLogic)
		{
			_minionModel = minionModel;
			_moveLogic = moveLogic;

			_tweenName = "MinionSleepState";
		}
		
		public void DoAction()
		{
			_minionModel.State = MinionMoveModel.MoveState.Sleep;

			// Random.Range for floats includes both ends, so equal min and max give a fixed delay.
			float delay = Random.Range(_minionModel.SleepMinTime, _minionModel.SleepMaxTime);

			_tween = Tween.Delay(delay, OnCompleteSleep);

			_tween.Tags(_tweenName).Target(_minionModel);
			_tween.Start();
		}

		private void OnCompleteSleep()
		{
			_moveLogic.SetState(_moveLogic.GetExitFromHomeState());
			_moveLogic.DoAction();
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
			return StateType.HomeLife;
		}
	}
}
