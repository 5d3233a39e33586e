/*
 * Models a weight that starts locked and cannot be killed until Unlock is called. After that,
 * TryKill returns true. It drops but does not move down, swaps with a fixed list of types, refuses
 * bonus swaps and may enter a teleport but not leave one. It can destroy the element under it.
 */
namespace MatchGame
{
    public class GameElementWeight : GameElementBase
    {
        /// <summary>
        /// Only Unlock changes this flag, and the change is one way: nothing locks the weight
        /// again.
        /// </summary>
        private bool m_isLocked = true;

        public GameElementWeight()
        {
        }

        public override ElementType GetElementType()
        {
            return ElementType.Weight;
        }

        /// <summary>
        /// For example, before Unlock it returns false, and after Unlock it returns true.
        /// </summary>
        public override bool TryKill()
        {
            return !m_isLocked;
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
        /// Ten types are accepted. SecretsBox is not among them, although SecretsBox.CanSwapWith
        /// does accept Weight.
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
                   otherType == ElementType.SandBank ||
                   otherType == ElementType.Stone ||
                   otherType == ElementType.MultilevelStone ||
                   otherType == ElementType.Balloon ||
                   otherType == ElementType.Weight ||
                   otherType == ElementType.ChipMoves ||
                   otherType == ElementType.Flower ||
                   otherType == ElementType.StarBonus;
        }

        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            return false;
        }

        /// <summary>
        /// The lock state is not saved, so a recreated weight starts locked again.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return new GameObjectsFactory.ElementDescription {m_type = ElementType.Weight};
        }

        public void Unlock()
        {
            m_isLocked = false;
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

        /// <summary>
        /// Returns true, unlike the stone and the super element.
        /// </summary>
        public override bool CanDestroyElementUnder()
        {
            return true;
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
    }
}
