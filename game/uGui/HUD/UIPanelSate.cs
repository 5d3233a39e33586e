/*
 * Panel visibility states, either settled (Show, Hide) or in transition (Showing, Hiding).
 */
namespace uGui.HUD
{
    public enum UIPanelSate
    {
        Show,
        Hide,
        Showing,
        Hiding
    }
}
