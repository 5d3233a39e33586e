/*
 * Reports the player's game currency amount as the counter value.
 */
using Game;

namespace Map
{
    public class GameCurrencyCounter : Counter
    {
        protected override int GetValue()
        {
	        return State.player.GameCurrency.Val;
        }
    }
}
