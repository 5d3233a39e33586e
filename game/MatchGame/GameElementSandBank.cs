/*
 * Models a sand bank, a movable element that can drop, move down, be selected, be teleported in or
 * out, be touched and be matched through possible matches. It dies from a single hit.
 * GameElementSandBankView plays the kill and decides whether sand replaces it.
 */
namespace MatchGame
{
    public class GameElementSandBank : GameElementBase
    {
        public GameElementSandBank()
        {
        }

        public override ElementType GetElementType()
        {
            return ElementType.SandBank;
        }

        /// <summary>
        /// A single hit is enough to kill it. The view's TryKill then decides what is left behind.
        /// </summary>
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

        /// <summary>
        /// Only the type is saved because a sand bank carries no state.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return new GameObjectsFactory.ElementDescription
            {
                m_type = ElementType.SandBank
            };
        }

        /// <summary>
        /// A null partner is accepted. Otherwise only the eleven listed types pass, and SandBank is
        /// not one of them, so two sand banks cannot swap.
        /// </summary>
        public override bool CanSwapWith(GameElementBase other)
        {
            if (other == null)
            {
                return true;
            }

            var otherType = other.GetElementType();

            return otherType == ElementType.Color6 ||
                   otherType == ElementType.Super ||
                   otherType == ElementType.Stone ||
                   otherType == ElementType.Balloon ||
                   otherType == ElementType.Weight ||
                   otherType == ElementType.SecretsBox ||
                   otherType == ElementType.MultilevelStone ||
                   otherType == ElementType.CrystalBall ||
                   otherType == ElementType.ChipMoves ||
                   otherType == ElementType.Flower ||
                   otherType == ElementType.StarBonus;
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
            return true;
        }

        public override bool CanUseOutTeleport()
        {
            return true;
        }

        public override bool CanDestroyElementUnder()
        {
            return true;
        }

        /// <summary>
        /// Touching works in both directions. The view's Touch sends the touch to its TryKill.
        /// </summary>
        public override bool CanTouchOthers()
        {
            return true;
        }

        public override bool CanBeTouched()
        {
            return true;
        }

        public override bool IsHammerDestroy()
        {
            return true;
        }

        /// <summary>
        /// It has no match colour, but CanBeUsePossibleMatch still returns true.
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
            return true;
        }
    }
}
