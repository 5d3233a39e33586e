/*
 * Declares per-node pathfinding queries, a float walkability and diagonal passage, both taking a
 * user context.
 */
namespace Pathfinding
{
	public interface IPathNode<TUserContext>
	{
		float IsWalkable(TUserContext inContext);
		bool CanPassDiagonally(TUserContext inContext);
	}
}
