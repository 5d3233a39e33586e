/*
 * Movement state kinds; None is zero, the default for unset fields.
 */
namespace Map
{
	public enum StateType
	{
		None,
		Sleep,
		Spawn,
		Travel,
		Work,
		GoHome,
		HomeLife,
		ExitFromHome,
		Talk,
		EntryToCity,
		Meeting,
		Stand,
	}
}
