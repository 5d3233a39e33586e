/*
 * Models a pearl bank: a fixed element that cannot be swapped, shuffled, teleported, selected or
 * matched. It carries two pearl counters that start equal and are lowered by separate methods, so
 * the logic count can run ahead of the displayed count. Only the logic count is written into its
 * description.
 */
namespace MatchGame
{
    // Pearl banc like a element, that show possible number of pearl, that can kill
    public class GameElementPearlBank : GameElementBase
    {
        public GameElementPearlBank(int logicPearlCount)
        {
            LogicPearlCount = logicPearlCount;
            ViewPearlCount = logicPearlCount;
        }

        // Logic counter for pearl
        public int LogicPearlCount { get; private set; }
        // View counter for pearl
        public int ViewPearlCount { get; private set; }

        /// <summary>
        /// Has no lower bound; calls made after it reaches zero make it negative.
        /// </summary>
        public void DownGradeLogicCount()
        {
            LogicPearlCount--;
        }

        public void DownGradeViewCount()
        {
            ViewPearlCount--;
        }

        public override ElementType GetElementType()
        {
            return ElementType.PearlBank;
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

        /// <summary>
        /// Saves only LogicPearlCount, so a recreated bank starts with both counters at that value.
        /// For example, logic 2 and view 3 give a new bank with 2 and 2.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return new GameObjectsFactory.ElementDescription
            {
                m_type = ElementType.PearlBank,
                m_pearlCount = LogicPearlCount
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
        /// Hammer destruction is allowed while every other interaction query here returns false.
        /// </summary>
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
