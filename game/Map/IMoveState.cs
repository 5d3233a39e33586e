/*
 * One movement state: it runs its action, can be stopped at once, and reports its StateType.
 */
namespace Map
{
	public interface IMoveState
	{
		void DoAction();

		void ForceStop();
		
		StateType GetStateType();
}
}
