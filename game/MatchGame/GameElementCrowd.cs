/*
 * A fixed obstacle that stores its own row and column and moves through three states. It starts at
 * Level1, the first ChangeCrowdLevel moves it to Level_Destroy, the second to Level_Kill, and
 * there it stays. It can be touched at any state, but it touches others only at Level_Kill. It
 * cannot drop, move, be selected, swap, shuffle or use teleports, though a hammer can destroy it.
 */
namespace MatchGame
{
    public class GameElementCrowd : GameElementBase
    {
        /// <summary>
        /// The declared order gives Level_Kill = 0, Level_Destroy = 1 and Level1 = 2, so the states
        /// run from the highest underlying value to the lowest. The default value is Level_Kill,
        /// which is why the constructor has to set Level1 explicitly.
        /// </summary>
        public enum CrowdLevels
        {
            Level_Kill,
            Level_Destroy,
            Level1,
        }

        /// <summary>
        /// Row and column are stored without bounds checks and stay settable afterwards. The
        /// starting state is always Level1.
        /// </summary>
        public GameElementCrowd(int row, int column)
        {
            Row = row;
            Column = column;
            this.Level = CrowdLevels.Level1;
        }

        public CrowdLevels Level { get; private set; }
        public int Row { get; set; }
        public int Column { get; set; }

        public override ElementType GetElementType()
        {
            return ElementType.Crowd;
        }
        public override bool TryKill()
        {
            return true;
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
        /// Only the type is recorded; row, column and the current state are not kept in the
        /// description.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            GameObjectsFactory.ElementDescription desc = new GameObjectsFactory.ElementDescription();
            desc.m_type = ElementType.Crowd;

            return desc;
        }

        /// <summary>
        /// Steps once per call: Level1 becomes Level_Destroy, and Level_Destroy becomes Level_Kill.
        /// Once at Level_Kill, further calls hit the default branch and change nothing.
        /// </summary>
        public void ChangeCrowdLevel()
        {
            switch (Level)
            {
                case CrowdLevels.Level1:
                    Level = CrowdLevels.Level_Destroy;
                    break;

                case CrowdLevels.Level_Destroy:
                    Level = CrowdLevels.Level_Kill;
                    break;

                default:
                    break;
            };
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

        /// <summary>
        /// This is true only after two ChangeCrowdLevel calls have brought the crowd to Level_Kill.
        /// </summary>
        public override bool CanTouchOthers()
        {
            return (Level == CrowdLevels.Level_Kill);
        }

        /// <summary>
        /// The answer does not depend on Level, so the crowd can be touched from its first state
        /// on.
        /// </summary>
        public override bool CanBeTouched()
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
            return false;
        }
    }
}
