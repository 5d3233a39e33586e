/*
 * Declares an empty PlayerTurn class in the MatchGame namespace.
 */
namespace MatchGame
{
    public class PlayerTurn
    {
    }
}
