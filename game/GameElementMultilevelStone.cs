/*
 * A board stone with three levels that can be lowered one step at a time, from Level3 to Level2 to
 * Level1, and then stays at Level1. The current Level is copied into the element's description and
 * decides whether a star can fall on the stone. The other overrides are fixed yes/no answers about
 * dropping, swapping, teleports, shuffling and hammer use, plus two allow-lists of element types
 * it may swap with.
 */
using MatchGame;

public class GameElementMultilevelStone : GameElementBase
{
    public enum StoneLevels
    {
        Level1,
        Level2,
        Level3,
    }

    /// <summary>
    /// The level given here is the starting level, and only DropDownStoneLevel changes it later;
    /// the value is stored without any check.
    /// </summary>
    public GameElementMultilevelStone(StoneLevels level)
    {
        this.Level = level;
    }

    public StoneLevels Level { get; private set; }

    /// <summary>
    /// Lowers the level by one step: Level3 becomes Level2 and Level2 becomes Level1. At Level1
    /// neither branch matches, so repeated calls never go below Level1. The method only changes
    /// Level; it never removes the stone.
    /// </summary>
    public void DropDownStoneLevel()
    {
        if (Level == StoneLevels.Level3)
        {
            this.Level = GameElementMultilevelStone.StoneLevels.Level2;
        }
        else if (Level == StoneLevels.Level2)
        {
            this.Level = GameElementMultilevelStone.StoneLevels.Level1;
        }
    }

    public override ElementType GetElementType()
    {
        return ElementType.MultilevelStone;
    }
    public override bool TryKill()
    {
        return true;
    }
    public override bool CanDropDown()
    {
        return true;
    }
    public override bool CanMoveDown()
    {
        return false;
    }
    public override bool CanSelectable()
    {
        return true;
    }

    /// <summary>
    /// A null neighbour returns true before GetElementType is called. A non-null neighbour passes
    /// only if its type is in this allow-list. Empty is not in the list, so an element whose type
    /// is Empty is refused even though null is accepted.
    /// </summary>
    public override bool CanSwapWith(GameElementBase other)
    {
        if (other == null)
            return true;

        ElementType type = other.GetElementType();
        bool result = (type == ElementType.Color6 ||
            type == ElementType.Super ||
            type == ElementType.SandBank ||
            type == ElementType.Stone ||
            type == ElementType.Balloon ||
            type == ElementType.Weight ||
            type == ElementType.SecretsBox ||
            type == ElementType.MultilevelStone||
            type == ElementType.CrystalBall||
            type == ElementType.ChipMoves||
            type == ElementType.Flower||
            type == ElementType.StarBonus);
        return result;
    }

    /// <summary>
    /// Unlike CanSwapWith, this method has no null check, so other must be non-null. Box is allowed
    /// here but not in the plain swap list.
    /// </summary>
    public override bool CanSwapWithViaBonus(GameElementBase other)
    {
        ElementType type = other.GetElementType();
        bool result = (type == ElementType.Color6 ||
            type == ElementType.Stone ||
            type == ElementType.MultilevelStone ||
            type == ElementType.Super ||
            type == ElementType.StarBonus ||
            type == ElementType.ChipMoves ||
            type == ElementType.Flower ||
            type == ElementType.Box);
        return result;
    }

    /// <summary>
    /// Copies the current Level into m_stoneLevel, so the description shows every drop made since
    /// construction. No colour is set.
    /// </summary>
    public override GameObjectsFactory.ElementDescription GetDescription()
    {
        GameObjectsFactory.ElementDescription desc = new GameObjectsFactory.ElementDescription();
        desc.m_type = ElementType.MultilevelStone;
        desc.m_stoneLevel = this.Level;

        return desc;
    }

    public override bool CanUseInTeleport()
    {
        return true;
    }

    public override bool CanUseOutTeleport()
    {
        return false;
    }

    public override bool CanShuffled()
    {
        return false;
    }
    
    public override bool CanDestroyElementUnder()
    {
        return false;
    }

    public override bool IsHammerDestroy()
    {
        return true;
    }

    /// <summary>
    /// The stone reports no colour (Color.None) to match checks.
    /// </summary>
    public override GameElementColor.Color GetColorForMatch()
    {
        return GameElementColor.Color.None;
    }

    public override bool CanFlySunToElement()
    {
        return false;
    }

    /// <summary>
    /// Only Level1 allows a star. For example, a stone built at Level3 returns false, still returns
    /// false after one DropDownStoneLevel (Level2), and returns true after a second call.
    /// </summary>
    public override bool CanStarFallOnThisElement()
    {
        return Level == StoneLevels.Level1;
    }

    public override bool CanBeUsePossibleMatch()
    {
        return true;
    }
}
