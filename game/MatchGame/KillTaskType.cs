/*
 * Kinds of kill task, one set for carpets and one for game elements.
 */
namespace MatchGame
{
	public enum KillCarpetTaskType
	{
		Change,
		Kill
	}

	public enum KillGameElementTaskType
	{
		Destroy,
		DestroyByExplosion,
		FlyToTarget,
		FlyToTurn,
		FlyToTargetBear
	}
}
