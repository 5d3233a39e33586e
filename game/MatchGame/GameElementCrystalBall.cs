/*
 * Models a crystal ball that starts transparent with no colour and becomes coloured through
 * SetColoredType. Shuffling, sun flights and star falls are allowed only once it is coloured.
 * Dropping, teleporting, hammering and destroying the element under it are allowed in either
 * state. GetColorForMatch returns whatever colour is stored.
 */
namespace MatchGame
{
    public class GameElementCrystalBall : GameElementBase
    {

        public enum CrystalBallType
        {
            None,
            Colored,
            Transparent,
        }

        /// <summary>
        /// A new ball is always transparent and colourless. Only SetColoredType changes this.
        /// </summary>
        public GameElementCrystalBall()
        {
            this.Type = CrystalBallType.Transparent;
            this.Color = GameElementColor.Color.None;
        }

        public CrystalBallType Type { get; private set; }
        public GameElementColor.Color Color { get; private set; }

        /// <summary>
        /// Later calls overwrite the colour. No method here turns a ball transparent again.
        /// </summary>
        public void SetColoredType(GameElementColor.Color color)
        {
            this.Type = CrystalBallType.Colored;
            this.Color = color;
        }

        public override ElementType GetElementType()
        {
            return ElementType.CrystalBall;
        }
        // The view decides and carries out the kill (see its TryKill).
        public override bool TryKill() => false;
        public override bool CanDropDown()
        {
            return true;
        }
        /// <summary>
        /// The ball may drop down but reports that it can't move down.
        /// </summary>
        public override bool CanMoveDown()
        {
            return false;
        }
        public override bool CanSelectable()
        {
            return true;
        }

        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            // Neither type nor colour is stored, so a ball rebuilt from this description starts
            // transparent again.
            GameObjectsFactory.ElementDescription desc = new GameObjectsFactory.ElementDescription();
            desc.m_type = ElementType.CrystalBall;
            return desc;
        }

        public override bool CanSwapWith(GameElementBase other)
        {
            // StarBonus appears twice in this list; the second test never changes the result.
            ElementType typeBlocker = other.GetElementType();
            // Any type not listed gives false. Box and Diamond are absent, while Empty is allowed.
            bool result = (typeBlocker == ElementType.Color6 ||
                typeBlocker == ElementType.StarBonus ||
                typeBlocker == ElementType.Super ||
                typeBlocker == ElementType.SandBank ||
                typeBlocker == ElementType.Stone ||
                typeBlocker == ElementType.MultilevelStone ||
                typeBlocker == ElementType.Balloon ||
                typeBlocker == ElementType.Weight ||
                typeBlocker == ElementType.CrystalBall ||
                typeBlocker == ElementType.ChipMoves ||
                typeBlocker == ElementType.Flower ||
                typeBlocker == ElementType.SecretsBox ||
                typeBlocker == ElementType.StarBonus ||
                typeBlocker == ElementType.Empty);
            return result;
        }

        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            // A ball is never swapped through a bonus, whatever the other element is.
            return false;
        }

        public override bool CanShuffled()
        {
            // A transparent ball answers false here and is not shuffled.
            return this.Type == CrystalBallType.Colored;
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

        public override bool IsHammerDestroy()
        {
            return true;
        }

        public override GameElementColor.Color GetColorForMatch()
        {
            // A transparent ball returns Color.None, because the constructor sets it and only
            // SetColoredType replaces it.
            return this.Color;
        }

        public override bool CanFlySunToElement()
        {
            return this.Type == CrystalBallType.Colored;
        }

        public override bool CanStarFallOnThisElement()
        {
            return this.Type == CrystalBallType.Colored;
        }

        public override bool CanBeUsePossibleMatch()
        {
            return true;
        }
    }
}
