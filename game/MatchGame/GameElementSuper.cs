/*
 * Models a super element whose variant is held in m_SuperElementType and saved in its description,
 * so a recreated element keeps its variant. It dies from a single hit, drops, can be shuffled and
 * swaps with thirteen types, including Generator and SecretsBox. EmptyCellAfterRemove is virtual
 * and returns true here.
 */
namespace MatchGame
{
    public class GameElementSuper : GameElementBase
    {
        /// <summary>
        /// None exists as a value, but a new element defaults to SmallLightning_h.
        /// </summary>
        public enum SuperElementType
        {
            None,
            SmallLightning_h,
            SmallLightning_v,
            FireSpark,
            FireRing,
            BigLightning_h,
            BigLightning_v,
            SphereOfFire,
            TwoStarBonus
        };

        /// <summary>
        /// The constructor takes no arguments, so the variant must be assigned after construction.
        /// GetDescription reads it at call time.
        /// </summary>
        public SuperElementType m_SuperElementType = SuperElementType.SmallLightning_h;

        public GameElementSuper()
        {
        }

        public override ElementType GetElementType()
        {
            return ElementType.Super;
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
        /// Thirteen types are accepted, including Super itself, so two super elements can swap.
        /// </summary>
        public override bool CanSwapWith(GameElementBase other)
        {
            ElementType type = other.GetElementType();
            return type == ElementType.Color6 ||
                   type == ElementType.Super ||
                   type == ElementType.Weight ||
                   type == ElementType.SandBank ||
                   type == ElementType.Balloon ||
                   type == ElementType.Stone ||
                   type == ElementType.MultilevelStone ||
                   type == ElementType.Generator ||
                   type == ElementType.CrystalBall ||
                   type == ElementType.ChipMoves ||
                   type == ElementType.Flower ||
                   type == ElementType.SecretsBox ||
                   type == ElementType.StarBonus;
        }

        /// <summary>
        /// Uses the same list as Stone: Box is added, and SandBank, Weight, Balloon, CrystalBall,
        /// SecretsBox and Generator are left out.
        /// </summary>
        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            ElementType otherType = other.GetElementType();
            return otherType == ElementType.Color6 ||
                   otherType == ElementType.Stone ||
                   otherType == ElementType.MultilevelStone ||
                   otherType == ElementType.Super ||
                   otherType == ElementType.StarBonus ||
                   otherType == ElementType.ChipMoves ||
                   otherType == ElementType.Flower ||
                   otherType == ElementType.Box;
        }

        /// <summary>
        /// For example, an element set to FireRing yields a description of Super with FireRing.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return new GameObjectsFactory.ElementDescription
            {
                m_type = ElementType.Super,
                m_SuperType = m_SuperElementType
            };
        }

        public override bool CanUseInTeleport()
        {
            return true;
        }

        public override bool CanUseOutTeleport()
        {
            return false;
        }

        /// <summary>
        /// Can be shuffled, unlike the stone and the weight.
        /// </summary>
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
            return true;
        }

        /// <summary>
        /// Returns true in this class. As a virtual method, a subclass may override it.
        /// </summary>
        public virtual bool EmptyCellAfterRemove()
        {
            return true;
        }
    }
}
