/*
 * Movement state machine contract: one getter for each StateType other than None, plus the current
 * and previous states and SetState to switch between them.
 */
namespace Map
{
	public interface IMoveLogic
	{
		void DoAction();

		void SetState(IMoveState state);
		
		IMoveState GetSpawnState();
		IMoveState GetSleepState();
		IMoveState GetTravelState();
		IMoveState GetWorkState();
		IMoveState GetGoHomeState();
		IMoveState GetExitFromHomeState();
		IMoveState GetHomeLifeState();
		IMoveState GetTalkState();
		IMoveState GetEntryToCityState();
		IMoveState GetMeetingState();
		IMoveState GetStandState();
		IMoveState GetCurrentState();
		IMoveState GetPreviousState();
	}
}
