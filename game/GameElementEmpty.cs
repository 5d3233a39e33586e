/*
 * Represents an empty cell. Every rule query returns false, and the match colour is Color.None.
 */
using MatchGame;

public class GameElementEmpty : GameElementBase {
    public override ElementType GetElementType()
    {
        return ElementType.Empty;
    }

    // An empty cell: nothing to kill, move, swap, match or destroy.
    public override bool TryKill() => false;
    public override bool CanDropDown() => false;
    public override bool CanMoveDown() => false;
    public override bool CanSelectable() => false;
    /// <summary>
    /// Only m_type is set, so every other field of the description keeps its default value.
    /// </summary>
    public override GameObjectsFactory.ElementDescription GetDescription() => new GameObjectsFactory.ElementDescription { m_type = ElementType.Empty };
    public override bool CanSwapWith(GameElementBase other) => false;
    public override bool CanSwapWithViaBonus(GameElementBase other) => false;
    public override bool CanShuffled() => false;
    public override bool CanUseInTeleport() => false;
    public override bool CanUseOutTeleport() => false;
    public override bool CanDestroyElementUnder() => false;
    public override bool IsHammerDestroy() => false;
    /// <summary>
    /// Returns Color.None rather than a real colour.
    /// </summary>
    public override GameElementColor.Color GetColorForMatch() => GameElementColor.Color.None;
    public override bool CanFlySunToElement() => false;
    public override bool CanStarFallOnThisElement() => false;
    public override bool CanBeUsePossibleMatch() => false;
}
