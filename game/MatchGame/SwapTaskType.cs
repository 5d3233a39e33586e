/*
 * Swap orderings and swap task kinds; SwapType is declared outside the namespace, so it is global.
 */
namespace MatchGame
{
  public enum SwapWithShakeType
  {
    ShakeFirst,
    SwapFirst
  }


	public enum SwapGameElementsTaskType
	{
		SwapWithEmpty,
		SwapWithElement
	}
}

public enum SwapType
{
	OneWay,
	OneWayEmptyElement,
	InOut
}
