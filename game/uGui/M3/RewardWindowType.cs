/*
 * Reward window variants: none, magic dust, star, or both.
 */
namespace uGui.M3
{
    public enum RewardWindowType
    {
        None,
        
        MagicDust,
        
        Star,
        
        StarAndMagicDust
    }
}
