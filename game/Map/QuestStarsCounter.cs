/*
 * Reports the player's quest star count as the counter value.
 */
using Game;

namespace Map
{
    public class QuestStarsCounter : Counter
    {
        protected override int GetValue()
        {
	      return  State.player.QuestStars.Val;
        }
    }
}
