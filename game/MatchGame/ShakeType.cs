/*
 * Shake styles, with Default at zero and Inert at one.
 */
namespace MatchGame
{
	public enum ShakeType
	{
		Default,
		Inert
	}
}
