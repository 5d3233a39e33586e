/*
 * Stages of the match-three flow, puzzles and quests, each listed in order with its first stage as
 * the zero default.
 */
namespace Quests
{
	public enum Match3State
	{
		StartGame,
		InTown,
		Match3Finished
	}

	public enum PuzzleState
	{
		NotFullfilled,
		NeedApprove,
		Started,
		NeedDigging,
		DiggedAndRewarded,
		ReadComics,
		CompletedWithNoComics
	}

	public enum QuestState
	{
		WaitingDialog,
		Started,
		Completed,
		Rewarding,
		Rewarded,
		FinalDialog,
		Finished
	}
}
