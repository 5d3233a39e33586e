/*
 * An ice layer that sits on a board cell and takes its level and row and column from an
 * IceDescription. It can drop down and enter a teleport but cannot leave one, and it cannot be
 * moved, swapped, selected, shuffled or touched. DropDownLevel wears it down one level at a time
 * until Kill. The IceDescription property rebuilds a full description from the current state,
 * while GetDescription carries only the type. Its match colour is whatever was last set in
 * ControlColor.
 */
namespace MatchGame
{
    public class IceModel : GameElementBase
    {
        public enum IceLevels
        {
            Kill = 0,
            Level1 = 1,
            Level2 = 2
        }

        /// <summary>
        /// The level comes from data, unlike granite, so ice can start at Level2, Level1 or even
        /// Kill.
        /// </summary>
        public IceModel(GameObjectsFactory.IceDescription descr)
        {
            Level = descr.m_Level;
            Row = descr.m_row;
            Column = descr.m_column;
        }

        public IceLevels Level { get; private set; }
        /// <summary>
        /// Holds the enum's zero value until it is assigned. GetColorForMatch returns it as it
        /// stands.
        /// </summary>
        public GameElementColor.Color ControlColor { get; set; }

        public override ElementType GetElementType()
        {
            return ElementType.Ice;
        }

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
            return false;
        }

        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return new GameObjectsFactory.ElementDescription { m_type = ElementType.Ice };
        }

        public override bool CanSwapWith(GameElementBase other)
        {
            return false;
        }

        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            return false;
        }

        /// <summary>
        /// Ice may go into a teleport, but CanUseOutTeleport is false.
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
        
        public int Row { get; private set; }

        public int Column { get; private set; }

        /// <summary>
        /// Builds a new description on every read from the current Level, Row and Column, so it
        /// includes any level drops. Passing it back to the constructor recreates the same ice at
        /// the same cell.
        /// </summary>
        public GameObjectsFactory.IceDescription IceDescription
        {
            get
            {
                return new GameObjectsFactory.IceDescription { m_Level = Level, m_row = Row, m_column = Column };
            }
        }
        
        /// <summary>
        /// Same one-step wear as granite: Level2 to Level1, then Level1 to Kill. At Kill no case
        /// matches and the level stays unchanged.
        /// </summary>
        public void DropDownLevel()
        {
            switch (Level)
            {
                case IceLevels.Level2:
                    Level = IceLevels.Level1;
                    break;
                case IceLevels.Level1:
                    Level = IceLevels.Kill;
                    break;
            }
        }

        #region Interface of CanBeDamageByBlast

        public override bool CanDestroyElementUnder()
        {
            return false;
        }

        public override bool IsHammerDestroy()
        {
            return true;
        }

        #endregion

        public override bool CanTouchOthers()
        {
            return false;
        }

        public override bool CanBeTouched()
        {
            return false;
        }

        /// <summary>
        /// Returns ControlColor rather than a fixed None, so ice can take part in colour matching.
        /// CanBeUsePossibleMatch is also true for ice.
        /// </summary>
        public override GameElementColor.Color GetColorForMatch()
        {
            return ControlColor;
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
