/*
 * Keeps a minion in the work state for a random time between the model's work time bounds and then
 * sends it back to traveling. The delay tween is tagged and targeted at the model, and ForceStop
 * cancels it without switching state.
 */
using UnityEngine;

namespace Map
{
    public class WorkState : BaseState, IMoveState
    {
        private readonly MinionMoveModel _minionModel;
        private readonly IMoveLogic _moveLogic;
        private Tween.Base _tween;
        private readonly string _tweenName;

        public WorkState(MinionMoveModel minionModel, IMoveLogic moveLogic)
        {
            _minionModel = minionModel;
            _moveLogic = moveLogic;
            _tweenName = "MinionWorkState";
        }
        
        public void DoAction()
        {
            _minionModel.State = MinionMoveModel.MoveState.Work;
            var duration = Random.Range(_minionModel.WorkMinTime, _minionModel.WorkMaxTime);
            // OnCompleteWork runs only if the tween is not stopped first.
            _tween = Tween.Delay(duration, OnCompleteWork);
            _tween.Tags(_tweenName).Target(_minionModel);
            _tween.Start();
        }
        
        private void OnCompleteWork()
        {
            _moveLogic.SetState(_moveLogic.GetTravelState());
            _moveLogic.DoAction();
        }

        /// <summary>
        /// Only cancels the pending delay; the controller stays in the work state until something
        /// else sets a new state.
        /// </summary>
        public void ForceStop()
        {
            if(_tween != null)
                _tween.Stop();
        }

        public StateType GetStateType()
        {
            return StateType.Work;
        }
    }
}
