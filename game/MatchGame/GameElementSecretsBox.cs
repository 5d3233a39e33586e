/*
 * Models a secrets box, a coloured container that can drop, move, be shuffled, be swapped and be
 * teleported. It matches by its own BoxColor, while ControlColor is a separate, settable colour.
 * CanHideElement lists the types allowed inside. GetDescription returns the description the box
 * was built from, so ControlColor is never written into it.
 */
namespace MatchGame
{
    public class GameElementSecretsBox : GameElementBase
    {
        /// <summary>
        /// Returned as received by GetDescription. Changes made later through ControlColor do not
        /// reach it.
        /// </summary>
        private readonly GameObjectsFactory.ElementDescription _description;

        public GameElementSecretsBox(GameObjectsFactory.ElementDescription description)
        {
            _description = description;
            // The box colour comes from m_containerColour, not m_colour.
            BoxColor = description.m_containerColour;
            Row = description.m_Row;
            Column = description.m_Column;
        }

        // Color of secret box
        public GameElementColor.Color BoxColor { get; private set; }

        // Color of what it cell contains
        public GameElementColor.Color ControlColor { get; set; }

        // Row, i.e. place in field
        public int Row { get; private set; }

        // Column, i.e. place in field
        public int Column { get; private set; }
        /// <summary>
        /// Eighteen types may be hidden. SecretsBox and Sand are not among them, so a box cannot
        /// hold another box or sand.
        /// </summary>
        public static bool CanHideElement(ElementType other)
        {
            return
                other == ElementType.Color6 ||
                other == ElementType.Granite ||
                other == ElementType.Super ||
                other == ElementType.StarBonus ||
                other == ElementType.MultilevelStone ||
                other == ElementType.Stone ||
                other == ElementType.SandBank ||
                other == ElementType.Bear ||
                other == ElementType.ChipMoves ||
                other == ElementType.CrystalBall ||
                other == ElementType.Flower ||
                other == ElementType.Weight ||
                other == ElementType.Lamp ||
                other == ElementType.Diamond ||
                other == ElementType.RandomColor ||
                other == ElementType.RandomColorAndBear ||
                other == ElementType.RandomElement ||
                other == ElementType.PearlBank;
        }

        public override ElementType GetElementType()
        {
            return ElementType.SecretsBox;
        }

        /// <summary>
        /// Always returns false, so a hit never reports the box as killed.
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
            return true;
        }

        public override bool CanSelectable()
        {
            return true;
        }

        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return _description;
        }

        /// <summary>
        /// Thirteen types are allowed, including another SecretsBox and Generator, which the Stone
        /// list does not include.
        /// </summary>
        public override bool CanSwapWith(GameElementBase other)
        {
            ElementType otherType = other.GetElementType();
            return otherType == ElementType.Color6 ||
                   otherType == ElementType.Super ||
                   otherType == ElementType.Stone ||
                   otherType == ElementType.MultilevelStone ||
                   otherType == ElementType.Balloon ||
                   otherType == ElementType.Weight ||
                   otherType == ElementType.CrystalBall ||
                   otherType == ElementType.SandBank ||
                   otherType == ElementType.Generator ||
                   otherType == ElementType.ChipMoves ||
                   otherType == ElementType.Flower ||
                   otherType == ElementType.SecretsBox ||
                   otherType == ElementType.StarBonus;
        }

        /// <summary>
        /// Bonus swaps are accepted with any element.
        /// </summary>
        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            return true;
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
            return true;
        }

        public override bool CanTouchOthers()
        {
            return true;
        }

        /// <summary>
        /// The box can touch its neighbours but is never touched itself.
        /// </summary>
        public override bool CanBeTouched()
        {
            return false;
        }

        public override bool IsHammerDestroy()
        {
            return true;
        }

        /// <summary>
        /// Matches use BoxColor, not the colour of the contents held in ControlColor.
        /// </summary>
        public override GameElementColor.Color GetColorForMatch()
        {
            return BoxColor;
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
}
