/*
 * Tween lifecycle states, and whether stopping a tween leaves its values as they are or completes
 * it.
 */
namespace DigitalRuby.Tween
{
    

    public enum TweenState
    {
        Running,
        Paused,
        Stopped
    }


    public enum TweenStopBehavior
    {
        DoNotModify,
        Complete
    }
}
