/*
 * Links a field cell view to its cell model, to the element view standing in it and to an optional
 * carpet view. Assigning the model runs Init, which hides the game object for hole cells.
 * Assigning the element keeps IsCellEmpty in step, so null marks the cell empty. Cells are
 * compared by their models' row and column, and a cell has a carpet exactly when its carpet link
 * is set.
 */
using UnityEngine;

namespace MatchGame
{
    public class CellViewBase : MonoBehaviour
    {
        [Tooltip("Readonly field, use it to quick navigete to object that it holds")]
        protected GameElementBaseView m_ElementView;
        protected CarpetView m_CarpetView;
        [HideInInspector]
        protected CellBase m_CellModel;

        public virtual CellBase CellModel 
        {
            get
            {
                return m_CellModel;
            }
            set
            {
                m_CellModel = value;
                Init();
            }
        }             

        public virtual GameElementBaseView ElementView 
        {
            get 
            {
                return m_ElementView;
            }
            set
            {
                m_ElementView = value;
                // IsCellEmpty has a private setter and changes only here, so setting ElementView
                // is the way to mark a cell filled or emptied.
                IsCellEmpty = value == null;
            }
        }

        public virtual CarpetView CarpetView 
        {
            get
            {
                return m_CarpetView;
            }
            set
            {
                m_CarpetView = value;
            }
        }
        
        public bool IsCellEmpty { get; private set; }

        protected void Init()
        {
            if (m_CellModel.IsHole())
            {
                gameObject.SetActive(false);
            }
        }

        public bool IsEqual(CellView other)
        {
            // Compares model coordinates, so two views for the same row and column count as equal.
            return CellModel.m_row == other.CellModel.m_row &&
                   CellModel.m_column == other.CellModel.m_column;
        }

        public bool IsCellHasCarpet()
        {
            return CarpetView != null;
        }
    }
}
