/*
 * Source of a match-three quest; None is zero and the default.
 */
namespace MatchGame
{
	public enum QuestType
	{
		None,
		PlayLine,
		Finisher,
		GameEvent
	}
}
