/*
 * Currency and bonus prop kinds, numbered from coin at zero in declaration order.
 */
namespace Game.Windows.UnityGui.Currency
{
    public enum PropType
    {
        coin,
        dust,
        health,
        sladge,
        bonus1,
        bonus2,
        bonus3
    }
}
