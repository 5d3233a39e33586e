/*
 * Puts a minion in a standing state with no timer. The minion stays there until ForceStop, which
 * sends it back to the travel state and runs that state at once.
 */
using UnityEngine;

namespace Map
{
    public class StandState : BaseState, IMoveState
    {
        private readonly MinionMoveModel _minionModel;
        private readonly IMoveLogic _moveLogic;
        private Tween.Base _tween;
        private readonly string _tweenName;

        public StandState(MinionMoveModel minionModel, IMoveLogic moveLogic)
        {
            _minionModel = minionModel;
            _moveLogic = moveLogic;
            _tweenName = "MinionStandState";
        }
        
        public void DoAction()
        {
            // Only the model's state flag changes, and no tween is started, so leaving this state
            // depends on ForceStop.
            _minionModel.State = MinionMoveModel.MoveState.Stand;
        }

        /// <summary>
        /// ForceStop here performs a transition, unlike the other states, where it only stops a
        /// tween.
        /// </summary>
        public void ForceStop()
        {
            _moveLogic.SetState(_moveLogic.GetTravelState());
            _moveLogic.DoAction();
        }

        public StateType GetStateType()
        {
            return StateType.Stand;
        }
    }
}
