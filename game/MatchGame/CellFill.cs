/*
 * Cell model for a filled cell: the constructor fixes its type to Fill, and its description
 * carries row, column and that type.
 */
namespace MatchGame
{
    public class CellFill : CellBase
    {
        public object m_Carpet;

        public CellFill() : base()
        {
            m_type = CellBase.CellType.Fill;
        }

        public override GameObjectsFactory.CellDescription GetDescription()
        {
            return new GameObjectsFactory.CellDescription()
            {
                m_column = m_column,
                m_row = m_row,
                m_type = m_type
            };
        }
    }
}
