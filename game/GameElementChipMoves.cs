/*
 * Holds a coloured piece that also carries one of five levels. The constructor takes colour and
 * level from a factory description, and GetDescription writes both back, so a piece rebuilt from
 * its own description keeps them. The overrides answer the GameElementBase rule queries, almost
 * all with fixed values. Matching uses the stored colour, and GetTurnCountByLevel turns a level
 * into a count from 1 to 5.
 */
using System;

using MatchGame;

/// <summary>
/// A coloured piece that also carries a level; it falls, swaps and matches like an ordinary colour
/// piece but cannot leave through an out teleport.
/// </summary>
public class GameElementChipMoves : GameElementBase
{
    public enum ChipMovesLevels
    {
        Level1,
        Level2,
        Level3,
        Level4,
        Level5
    }

    public GameElementColor.Color Color { get; private set; }
    public ChipMovesLevels Level { get; private set; }


    public GameElementChipMoves(GameObjectsFactory.ElementDescription desc)
    {
        this.Color = desc.m_colour;
        // Only colour and level are read from the description, and these are the same two fields
        // GetDescription sets besides the type.
        this.Level = desc.m_levelChipMoves;
    }

    /// <summary>
    /// Each level maps to its ordinal plus one, so Level3 gives 3. A value outside the enum, such
    /// as (ChipMovesLevels)7, reaches the default branch and throws ArgumentOutOfRangeException.
    /// </summary>
    public static int GetTurnCountByLevel(ChipMovesLevels level)
    {
        switch (level)
        {
            case ChipMovesLevels.Level1:
                return 1;

            case ChipMovesLevels.Level2:
                return 2;

            case ChipMovesLevels.Level3:
                return 3;

            case ChipMovesLevels.Level4:
                return 4;

            case ChipMovesLevels.Level5:
                return 5;

            default:
                throw new ArgumentOutOfRangeException("level", level, null);
        }
    }

    public override ElementType GetElementType()
    {
        return ElementType.ChipMoves;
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
        return true;
    }
    public override bool CanSelectable()
    {
        return true;
    }

    public override GameObjectsFactory.ElementDescription GetDescription()
    {
        GameObjectsFactory.ElementDescription desc = new GameObjectsFactory.ElementDescription();
        desc.m_type = GameElementBase.ElementType.ChipMoves;
        desc.m_colour = this.Color;
        desc.m_levelChipMoves = this.Level;

        return desc;
    }

    public override bool CanSwapWith(GameElementBase other)
    {
        // Reads the type of other before any check, so a null other throws here.
        ElementType type = other.GetElementType();
        // Any type not listed gives false, so Box and Diamond can't be swapped with directly.
        // Empty is listed, so a swap into an empty cell is allowed.
        bool result = (type == ElementType.Color6 ||
            type == ElementType.Super ||
            type == ElementType.Stone ||
            type == ElementType.MultilevelStone ||
            type == ElementType.Balloon ||
            type == ElementType.Weight ||
            type == ElementType.SandBank ||
            type == ElementType.SecretsBox ||
            type == ElementType.CrystalBall ||
            type == ElementType.ChipMoves ||
            type == ElementType.Empty ||
            type == ElementType.Flower ||
            type == ElementType.StarBonus);
        return result;
    }

    // Swaps via a bonus like an ordinary colour piece (GameElementColor.CanSwapWithViaBonus).
    public override bool CanSwapWithViaBonus(GameElementBase other)
    {
        ElementType type = other.GetElementType();
        // This list differs from CanSwapWith: Box is allowed here, but Empty, Balloon, Weight,
        // SandBank, SecretsBox and CrystalBall are not. A null other throws here too.
        return type == ElementType.Color6 || type == ElementType.Stone || type == ElementType.MultilevelStone || type == ElementType.Super ||
               type == ElementType.StarBonus || type == ElementType.ChipMoves || type == ElementType.Flower || type == ElementType.Box;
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
        return true;
    }

    public override bool CanDestroyElementUnder()
    {
        return false;
    }

    public override bool IsHammerDestroy()
    {
        return true;
    }

    public override GameElementColor.Color GetColorForMatch()
    {
        // The stored colour is returned unchanged, so this piece matches by colour alone and its
        // level plays no part.
        return this.Color;
    }

    public override bool CanFlySunToElement()
    {
        return true;
    }

    public override bool CanStarFallOnThisElement()
    {
        // Star falls are refused even though a sun may fly to this piece.
        return false;
    }


    public override bool CanBeUsePossibleMatch()
    {
        return true;
    }


}
