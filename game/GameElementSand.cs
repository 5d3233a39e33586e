/*
 * Models a sand tile that covers a cell and may hold another element, recorded in StoredType. The
 * constructor copies its fields from a factory description and keeps that description.
 * GetDescription later rebuilds a description from the properties plus that saved original. Apart
 * from hammer destruction, sand refuses every movement, swap, shuffle, teleport and match query.
 * Removing the sand is left to GameElementSandView.
 */
using MatchGame;

public class GameElementSand : GameElementBase
{
    /// <summary>
    /// Kept so GetDescription can copy m_SuperType, m_levelChipMoves and m_flowerLevel, which have
    /// no property of their own.
    /// </summary>
    private readonly GameObjectsFactory.ElementDescription _description;

    public GameElementSand(GameObjectsFactory.ElementDescription description)
    {
        // Type is read from m_sandType, not m_type. The element type itself is fixed to Sand by
        // GetElementType.
        Type = description.m_sandType;
        StoredType = description.m_storedType;
        Color = description.m_colour;
        Row = description.m_Row;
        Column = description.m_Column;
        _description = description;
    }

    /// <summary>
    /// StoredType is the element kept under the sand. GameElementSandView.GetElementFromSand turns
    /// it into the m_type of the element it releases.
    /// </summary>
    public ElementType StoredType { get; private set; }
    public GameElementColor.Color Color { get; private set; }
    public SandType Type { get; private set; }
    public int Row { get; private set; }
    public int Column { get; private set; }

    /// <summary>
    /// GameElementSandView treats these values differently: Generative sand makes TryKill return
    /// without removing anything, and None throws in SetTypeImage.
    /// </summary>
    public enum SandType
    {
        None,
        Simple,
        Generative
    }

    /// <summary>
    /// Only these nine types may be stored in sand. Any other type, for example Stone, returns
    /// false.
    /// </summary>
    public static bool CanHideInSand(ElementType type)
    {
        return type == ElementType.Color6 ||
               type == ElementType.Super ||
               type == ElementType.StarBonus ||
               type == ElementType.Generator ||
               type == ElementType.RandomColor ||
               type == ElementType.Bear ||
               type == ElementType.ChipMoves ||
               type == ElementType.Flower ||
               type == ElementType.RandomColorAndBear;
    }

    public override ElementType GetElementType()
    {
        return ElementType.Sand;
    }
    // The view decides and carries out the kill (see its TryKill).
    public override bool TryKill() => false;

    public override bool CanDropDown()
    {
        return false;
    }

    public override bool CanMoveDown()
    {
        return false;
    }

    public override bool CanSelectable()
    {
        return false;
    }

    /// <summary>
    /// Builds a new description on each call, with m_type always Sand. A round trip through the
    /// factory therefore gives sand again with the same stored type, colour and levels.
    /// </summary>
    public override GameObjectsFactory.ElementDescription GetDescription()
    {
        return new GameObjectsFactory.ElementDescription
        {
            m_storedType = StoredType,
            m_type = GetElementType(),
            m_colour = Color,
            m_SuperType = _description.m_SuperType,
            m_sandType = Type,
            m_Row = Row,
            m_Column = Column,
            m_levelChipMoves = _description.m_levelChipMoves,
            m_flowerLevel = _description.m_flowerLevel
        };
    }

    public override bool CanSwapWith(GameElementBase other)
    {
        return false;
    }

    public override bool CanSwapWithViaBonus(GameElementBase other)
    {
        return false;
    }

    public override bool CanShuffled()
    {
        return false;
    }

    public override bool CanUseInTeleport()
    {
        return false;
    }

    public override bool CanUseOutTeleport()
    {
        return false;
    }

    public override bool CanDestroyElementUnder()
    {
        return false;
    }

    /// <summary>
    /// The hammer can destroy sand even though it cannot be swapped, shuffled or matched.
    /// </summary>
    public override bool IsHammerDestroy()
    {
        return true;
    }

    /// <summary>
    /// Returns None even though Color holds the stored element's colour, so sand never joins a
    /// colour match.
    /// </summary>
    public override GameElementColor.Color GetColorForMatch()
    {
        return GameElementColor.Color.None;
    }

    public override bool CanFlySunToElement()
    {
        return false;
    }

    public override bool CanStarFallOnThisElement()
    {
        return false;
    }

    public override bool CanBeUsePossibleMatch()
    {
        return false;
    }

    public override bool CanBeShaken()
    {
        return false;
    }
}
