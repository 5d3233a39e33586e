/*
 * A board block that stays in place and takes no part in play: it cannot be killed directly,
 * moved, swapped, selected, shuffled, sent through teleports or matched by colour. Its only change
 * of state is wear: the constructor always starts it at Level2, and each DropDownGraniteLevel call
 * lowers it one step toward Level_Kill. A hammer is the one tool whose check reports that it can
 * destroy granite.
 */
namespace MatchGame
{
    public class GraniteModel : GameElementBase
    {
        public enum GraniteLevels
        {
            Level_Kill = 0,
            Level1 = 1,
            Level2 = 2
        }

        /// <summary>
        /// The description argument is never read, so every granite starts at Level2 and needs two
        /// DropDownGraniteLevel calls to reach Level_Kill.
        /// </summary>
        public GraniteModel(GameObjectsFactory.ElementDescription graniteDescription)
        {
            Level = GraniteLevels.Level2;
        }

        public GraniteLevels Level { get; private set; }

        /// <summary>
        /// Lowers the level one step, Level2 to Level1 and then Level1 to Level_Kill. At Level_Kill
        /// no case matches, so further calls leave it there.
        /// </summary>
        public void DropDownGraniteLevel()
        {
            switch (Level)
            {
                case GraniteLevels.Level2:
                    Level = GraniteLevels.Level1;
                    break;
                case GraniteLevels.Level1:
                    Level = GraniteLevels.Level_Kill;
                    break;
            }
        }

        public override ElementType GetElementType()
        {
            return ElementType.Granite;
        }

        /// <summary>
        /// A direct kill always reports failure, so in this class only DropDownGraniteLevel changes
        /// the granite.
        /// </summary>
        public override bool TryKill()
        {
            return false;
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
        /// Only the type goes into the description, not the level, so a worn granite rebuilt from
        /// it comes back at Level2.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return new GameObjectsFactory.ElementDescription { m_type = ElementType.Granite };
        }

        public override bool CanSwapWith(GameElementBase other)
        {
            return false;
        }

        public override bool CanSwapWithViaBonus(GameElementBase other)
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

        /// <summary>
        /// None as the match colour keeps granite out of every colour match.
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
    }
}
