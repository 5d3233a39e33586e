/*
 * Models a fixed diamond that carries a level. Every move, swap, selection, shuffle and teleport
 * query returns false, but a hammer can destroy it. DropDownDiamondLevel advances the level one
 * step toward Level4. GetDescription stores the level, so a rebuilt diamond keeps it.
 */
namespace MatchGame
{
    public class GameElementDiamond : GameElementBase
    {


        public enum DiamondLevels
        {
            None,
            Level1,
            Level2,
            Level3,
            Level4,
        }

        /// <summary>
        /// Any level is accepted here, including None, which makes a later DropDownDiamondLevel
        /// call throw.
        /// </summary>
        public GameElementDiamond(DiamondLevels diamondLevel)
        {
            Level = diamondLevel;
        }

        public DiamondLevels Level { get; private set; }

        /// <summary>
        /// Each call moves one step: Level1 becomes Level2, and Level3 becomes Level4. At Level4 or
        /// None the call throws ArgumentOutOfRangeException and leaves Level unchanged, so callers
        /// must stop once Level4 is reached.
        /// </summary>
        public void DropDownDiamondLevel()
        {
            if (Level == DiamondLevels.Level1)
            {
                this.Level = GameElementDiamond.DiamondLevels.Level2;
            }
            else if (Level == DiamondLevels.Level2)
            {
                this.Level = GameElementDiamond.DiamondLevels.Level3;
            }
            else if (Level == DiamondLevels.Level3)
            {
                this.Level = GameElementDiamond.DiamondLevels.Level4;
            }
            else if (Level == DiamondLevels.None)
            {
                // Both this branch and the final else throw the same exception, so None and Level4
                // are handled alike.
                throw new global::System.ArgumentOutOfRangeException();
            }
            else
            {
                throw new global::System.ArgumentOutOfRangeException();
            }
        }

        public override ElementType GetElementType()
        {
            return ElementType.Diamond;
        }
        // The view decides and carries out the kill (see its TryKill).
        public override bool TryKill() => false;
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

        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            GameObjectsFactory.ElementDescription desc = new GameObjectsFactory.ElementDescription();
            desc.m_type = ElementType.Diamond;
            // The current level is written, so a diamond rebuilt after two DropDownDiamondLevel
            // calls from Level1 starts at Level3.
            desc.m_diamondLevel = this.Level;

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
            // The hammer is the only tool this diamond reports it can be destroyed by.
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

    }
}
