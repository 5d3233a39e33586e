/*
 * Keeps a minion in the talk state for a random time and then sends it back to traveling. The
 * delay tween is tagged and targeted at the model. ForceStop cancels the delay without switching
 * state.
 */
using UnityEngine;

namespace Map
{
    public class TalkState : BaseState, IMoveState
    {
        private readonly MinionMoveModel _minionModel;
        private readonly IMoveLogic _moveLogic;
        private Tween.Base _tween;
        private readonly string _tweenName;

        public TalkState(MinionMoveModel minionModel, IMoveLogic moveLogic)
        {
            _minionModel = minionModel;
            _moveLogic = moveLogic;
            _tweenName = "MinionTalkState";
        }
        
        public void DoAction()
        {
            _minionModel.State = MinionMoveModel.MoveState.Talk;
            // The talk length is drawn from the model's sleep time bounds.
            var duration = Random.Range(_minionModel.SleepMinTime, _minionModel.SleepMaxTime);
            _tween = Tween.Delay(duration, OnCompleteSleep);
            _tween.Tags(_tweenName).Target(_minionModel);
            _tween.Start();
        }
        
        /// <summary>
        /// Called when the delay tween ends and moves the minion on to the travel state.
        /// </summary>
        private void OnCompleteSleep()
        {
            _moveLogic.SetState(_moveLogic.GetTravelState());
            _moveLogic.DoAction();
        }

        /// <summary>
        /// Only cancels the pending delay; the controller stays in the talk state until something
        /// else sets a new state.
        /// </summary>
        public void ForceStop()
        {
            if(_tween != null)
                _tween.Stop();
        }

        public StateType GetStateType()
        {
            return StateType.Talk;
        }
    }
}
