/*
 * Runs a minion's movement as a state machine. It builds one instance of each movement state, and
 * all of them share the same MinionMoveModel and this controller as their IMoveLogic. A state ends
 * its own work by fetching the next state through a getter, passing it to SetState and then
 * calling DoAction, which runs the new current state. Nothing here decides transitions; the states
 * do. The machine starts in the spawn-in-house state.
 */
namespace Map
{
    public class MinionStateController : IMoveLogic
    {
        private readonly IMoveState _spawnInHouseState;
        private readonly IMoveState _travelState;
        private readonly IMoveState _sleepState;
        private readonly IMoveState _workState;
        private readonly IMoveState _goHomeState;
        private readonly IMoveState _exitFromHomeState;
        private readonly IMoveState _homeLifeState;
        private readonly IMoveState _talkState;
        private readonly IMoveState _entryToCityState;
        private readonly IMoveState _meetingState;
        /// <summary>
        /// Any state's DoAction runs through this field, so it must point to the intended state
        /// before DoAction is called.
        /// </summary>
        private IMoveState _currentState;
        private readonly IMoveState _standState;
        private IMoveState _previousState;
        
        /// <summary>
        /// Each state is created once and reused for every transition, so state objects keep their
        /// own fields (tweens, paths) between visits.
        /// </summary>
        public MinionStateController(MinionMoveModel minionMoveModel)
        {
            _spawnInHouseState = new SpawnInHouseState(minionMoveModel, this);
            _sleepState = new SleepState(minionMoveModel, this);
            _travelState = new TravelState(minionMoveModel, this);
            _workState = new WorkState(minionMoveModel, this);
            _goHomeState = new GoHomeState(minionMoveModel, this);
            _exitFromHomeState = new ExitFromHouseState(minionMoveModel, this);
            _homeLifeState = new HomeLifeState(minionMoveModel, this);
            _talkState = new TalkState(minionMoveModel, this);
            _entryToCityState = new EntryToCityState(minionMoveModel, this);
            _meetingState = new MeetingState(minionMoveModel, this);
            _standState = new StandState(minionMoveModel, this);
            _currentState = _spawnInHouseState;
        }
        
        public void DoAction()
        {
            _currentState.DoAction();
        }

        /// <summary>
        /// Only switches the reference and does not run the new state; callers follow it with
        /// DoAction. Setting the state it already holds still overwrites the previous state with
        /// that same state.
        /// </summary>
        public void SetState(IMoveState state)
        {
            _previousState = _currentState;
            _currentState = state;
        }

        public IMoveState GetSpawnState()
        {
            return _spawnInHouseState;
        }

        public IMoveState GetSleepState()
        {
            return _sleepState;
        }

        public IMoveState GetTravelState()
        {
            return _travelState;
        }

        public IMoveState GetWorkState()
        {
            return _workState;
        }
        
        public IMoveState GetGoHomeState()
        {
            return _goHomeState;
        }

        public IMoveState GetExitFromHomeState()
        {
            return _exitFromHomeState;
        }
        
        public IMoveState GetHomeLifeState()
        {
            return _homeLifeState;
        }
        
        public IMoveState GetTalkState()
        {
            return _talkState;
        }

        public IMoveState GetEntryToCityState()
        {
            return _entryToCityState;
        }
        
        public IMoveState GetMeetingState()
        {
            return _meetingState;
        }

        public IMoveState GetStandState()
        {
            return _standState;
        }

        public IMoveState GetCurrentState()
        {
            return _currentState;
        }

        /// <summary>
        /// Stays null until the first SetState call.
        /// </summary>
        public IMoveState GetPreviousState()
        {
            return _previousState;
        }
    }
}
