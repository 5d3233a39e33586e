/*
 * Models a stone obstacle that dies from a single hit, falls into empty space but does not move
 * down, and can be selected and swapped with a fixed list of types. It may enter a teleport but
 * not leave one. It cannot be shuffled, has no match colour and is one of the elements a star can
 * fall onto.
 */
namespace MatchGame
{
    public class GameElementStone : GameElementBase
    {
        public GameElementStone()
        {
        }

        public override ElementType GetElementType()
        {
            return ElementType.Stone;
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
        /// A null partner is accepted. Otherwise only the twelve listed types pass.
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
                   otherType == ElementType.MultilevelStone ||
                   otherType == ElementType.Balloon ||
                   otherType == ElementType.Weight ||
                   otherType == ElementType.SecretsBox ||
                   otherType == ElementType.SandBank ||
                   otherType == ElementType.CrystalBall ||
                   otherType == ElementType.ChipMoves ||
                   otherType == ElementType.Flower ||
                   otherType == ElementType.StarBonus;
        }

        /// <summary>
        /// The bonus list adds Box, which plain swaps exclude. It drops Balloon, Weight,
        /// SecretsBox, SandBank and CrystalBall.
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
        /// Only the type is saved because a stone has no state.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return new GameObjectsFactory.ElementDescription {m_type = ElementType.Stone};
        }

        /// <summary>
        /// It can enter a teleport, but CanUseOutTeleport is false.
        /// </summary>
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

        public override GameElementColor.Color GetColorForMatch()
        {
            return GameElementColor.Color.None;
        }

        public override bool CanFlySunToElement()
        {
            return false;
        }

        /// <summary>
        /// Returns true here, unlike sand, the sand bank, the weight, the secrets box and the super
        /// element.
        /// </summary>
        public override bool CanStarFallOnThisElement()
        {
            return true;
        }

        public override bool CanBeUsePossibleMatch()
        {
            return true;
        }
    }
}
