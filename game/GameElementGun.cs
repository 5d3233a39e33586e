/*
 * Models a board gun. Its description holds the kind, facing, touch colour and full charge, and
 * CurrentCharge counts down from that full charge. The view spends one charge per hit with
 * ReduceCharge, reloads with UpdateCharge after a shot, and calls Rotate to turn a rotating gun a
 * quarter turn. The overrides return fixed answers, so the gun never falls, moves, swaps,
 * shuffles, teleports, matches or takes a star, but a hammer can destroy it.
 */
using UnityEngine;

using MatchGame;
using System;

public class GameElementGun : GameElementSuper
{
    public enum GunType
    {
        None,
        Static,
        RotateClockwise,
        RotateAntiClockwise
    }


    public enum GunRotate
    {
        None,
        North,
        South,
        East,
        West
    }

    /// <summary>
    /// Serializable so Unity can store the description and show it in the inspector.
    /// </summary>
    [Serializable]
    public struct GunDescription
    {
        [SerializeField]
        public GunType Type;
        [SerializeField]
        public GunRotate Rotate;
        [SerializeField]
        public GameElementColor.Color TouchColor;
        [SerializeField]
        public int ChargeCount;
    }

    /// <summary>
    /// The gun starts fully charged.
    /// </summary>
    public GameElementGun(GunDescription gunData)
    {
        this.Description = gunData;
        this.CurrentCharge = Description.ChargeCount;
    }


    public int CurrentCharge { get; private set; }

    public GunDescription Description { get; private set; }


    /// <summary>
    /// There is no lower bound here; the view checks for zero after each call and reloads.
    /// </summary>
    public void ReduceCharge()
    {
        CurrentCharge--;
    }

    public void UpdateCharge()
    {
        CurrentCharge = Description.ChargeCount;
    }

    /// <summary>
    /// Clockwise runs North, East, South, West and back to North; anticlockwise runs the other way.
    /// For example, a clockwise gun facing West turns North. A Static gun keeps its facing.
    /// </summary>
    public void Rotate()
    {

        // Description is a struct property, so the facing is changed on a copy that is written
        // back at the end; assigning Description.Rotate directly would not compile.
        GunDescription desc = Description;
        if (Description.Type == GunType.RotateAntiClockwise)
        {
            switch (Description.Rotate)
            {
                case GunRotate.North:
                    desc.Rotate = GunRotate.West;
                    break;
                case GunRotate.South:
                    desc.Rotate = GunRotate.East;
                    break;
                case GunRotate.East:
                    desc.Rotate = GunRotate.North;
                    break;
                case GunRotate.West:
                    desc.Rotate = GunRotate.South;
                    break;
                // Facing None throws before the write-back, so the stored description stays
                // unchanged.
                case GunRotate.None:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        if (Description.Type == GunType.RotateClockwise)
        {
            switch (Description.Rotate)
            {
                case GunRotate.North:
                    desc.Rotate = GunRotate.East;
                    break;
                case GunRotate.South:
                    desc.Rotate = GunRotate.West;
                    break;
                case GunRotate.East:
                    desc.Rotate = GunRotate.South;
                    break;
                case GunRotate.West:
                    desc.Rotate = GunRotate.North;
                    break;
                case GunRotate.None:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        Description = desc;
    }

    public override ElementType GetElementType()
    {
        return ElementType.Gun;
    }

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
    /// The factory description carries the facing as it is after any rotations, but not
    /// CurrentCharge.
    /// </summary>
    public override GameObjectsFactory.ElementDescription GetDescription()
    {
        GameObjectsFactory.ElementDescription desc = new GameObjectsFactory.ElementDescription();
        desc.m_gunDescription = this.Description;
        desc.m_type = ElementType.Gun;

        return desc;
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
    public override bool IsHammerDestroy()
    {
        return true;
    }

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

    public override bool EmptyCellAfterRemove()
    {
        return false;
    }
}
