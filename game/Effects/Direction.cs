/*
 * Four directions, listed clockwise from Left, with ordinals zero to three.
 */
namespace Effects
{
	public enum Direction
	{
		Left,
		Up,
		Right,
		Down
	}
}
