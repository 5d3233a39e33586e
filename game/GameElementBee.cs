/*
 * Models a coloured board element whose colour is fixed in the constructor and reported both in
 * its factory description and as its match colour. Every rule query returns a constant, except
 * CanSwapWith, which checks the other element's type against a fixed list.
 */
using DG.Tweening;
using MatchGame;
using UnityEngine;

public class GameElementBee : GameElementBase
{
    public GameElementBee(GameElementColor.Color beeColor)
    {
        BeeColor = beeColor;
    }

    public GameElementColor.Color BeeColor { get; private set; }

    public override GameElementBase.ElementType GetElementType()
    {
        return GameElementBase.ElementType.Bee;
    }

    /// <summary>
    /// Always false, so a kill request through this model never removes the bee.
    /// </summary>
    public override bool TryKill()
    {
        return false;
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
    /// Unlike the balloon, bear and star descriptions, this one sets m_colour as well as the type.
    /// </summary>
    public override GameObjectsFactory.ElementDescription GetDescription()
    {
        var description = new GameObjectsFactory.ElementDescription();
        description.m_type = GetElementType();
        description.m_colour = BeeColor;
        return description;
    }

    /// <summary>
    /// Only the listed types allow a swap. For example, a bee beside another bee gives true, while
    /// a bee beside a Balloon, Bear or Box gives false.
    /// </summary>
    public override bool CanSwapWith(GameElementBase other)
    {
        var type = other.GetElementType();
        return type == GameElementBase.ElementType.Color6 ||
               GameElementBase.ElementType.CrystalBall == type ||
               type == GameElementBase.ElementType.Bee ||
               type == GameElementBase.ElementType.Empty ||
               type == GameElementBase.ElementType.StarBonus ||
               type == GameElementBase.ElementType.Stone ||
               type == GameElementBase.ElementType.MultilevelStone ||
               type == GameElementBase.ElementType.ChipMoves || 
               type == ElementType.Flower ||
               type == GameElementBase.ElementType.Super;

    }

    public override bool CanSwapWithViaBonus(GameElementBase other)
    {
        return false;
    }

    public override bool CanShuffled()
    {
        return true;
    }

    public override bool CanUseInTeleport()
    {
        return true;
    }

    public override bool CanUseOutTeleport()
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
        return BeeColor;
    }

    public override bool CanFlySunToElement()
    {
        return true;
    }

    public override bool CanStarFallOnThisElement()
    {
        return false;
    }

    public override bool CanBeUsePossibleMatch()
    {
        return true;
    }
}
