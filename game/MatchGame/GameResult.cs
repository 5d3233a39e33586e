/*
 * Match outcome; Lose is zero, so an unset result reads as a loss.
 */
namespace MatchGame
{
	public enum GameResult
	{
		Lose,
		Win
	}
}
