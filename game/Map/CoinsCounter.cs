/*
 * Reports the player's premium currency amount as the counter value.
 */
using Game;

namespace Map
{
	public class CoinsCounter : Counter
	{
		protected override int GetValue()
		{
			return State.player.PremiumCurrency.Val;
		}
	}
}
