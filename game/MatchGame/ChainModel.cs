namespace MatchGame
{
    /// <summary>
    /// Chain model: a blocker binding two cells. Each hit takes one level off; at None the chain is
    /// gone and both cells are free again.
    /// </summary>
    public class ChainModel
    {
        public enum ChainLevels
        {
            None = 0,
            Level1 = 1,
            Level2 = 2
        }

        public ChainModel(GameObjectsFactory.ChainDescription chainDescription)
        {
            Level = chainDescription.m_Level;
            FirstElementRow = chainDescription.m_FirstElementRow;
            FirstElementColumn = chainDescription.m_FirstElementColumn;
            SecondElementRow = chainDescription.m_SecondElementRow;
            SecondElementColumn = chainDescription.m_SecondElementColumn;
        }

        public ChainLevels Level { get; private set; }

        public int FirstElementRow { get; private set; }

        public int FirstElementColumn { get; private set; }

        public int SecondElementRow { get; private set; }

        public int SecondElementColumn { get; private set; }

        /// <summary>
        /// Level2 goes to Level1, Level1 goes to None; None stays None.
        /// </summary>
        public void DropDownLevel()
        {
            if (Level > ChainLevels.None)
                Level = Level - 1;
        }
    }
}
