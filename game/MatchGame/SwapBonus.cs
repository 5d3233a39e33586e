/*
 * A bonus that swaps the elements of two cells chosen by two taps. The first Do picks and
 * highlights a source cell, and the second checks the target and calls Swap. Swap exchanges the
 * element views, queues move tasks for both cells and spends one use. When the task manager
 * finishes, Deactivate clears the selection. The string fields are localization keys, not display
 * text.
 */
using Adapters;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

namespace MatchGame
{
    public class SwapBonus : BonusBase
    {
        public string Message1 = "match3.bonuses.swap_bonus.msg_1";
        public string Message2 = "match3.bonuses.swap_bonus.msg_2";
        public string Name = "match3.bonuses.swap_bonus.name";

        private CellView m_cellFrom;
        private CellView m_cellTo;

        public SwapBonus()
        {

        }
        
        public override void SetCountTakenFromGameState()
        {
            base.SetCountTakenFromGameState();
        }

        public override void Activate()
        {
            base.Activate();
            if (IsActive())
            {
                GameControllerBase.BonusController.UpdateMessageBox(LocalizationAdapter.GetString(Message1));;
            }
        }

        /// <summary>
        /// Until a source exists, only non-empty cells that pass one of these Common checks are
        /// accepted; any other tap is ignored and no source is kept.
        /// </summary>
        public override void Do(CellView cell)
        {
            if (m_cellFrom == null)
            {
                if (cell.IsCellEmpty) return;

                if (Common.IsColor6InCell(cell) || Common.IsStoneInCell(cell) || Common.IsSuperInCell(cell) || Common.IsBonusStarInCell(cell) || Common.IsBoxInCell(cell) || Common.isMultiStone(cell))
                {
                    GameControllerBase.BonusController.UpdateMessageBox(LocalizationAdapter.GetString(Message2));;
                    m_cellFrom = cell;
                    m_cellFrom.OnSelect();
                }

                return;
            }
            
            if (m_cellFrom.IsEqual(cell))
            {
                return;
            }

			// A target is taken when it is empty or the source model allows the swap; otherwise
			// the tap is ignored and the source stays selected.
			if (cell.IsCellEmpty || m_cellFrom.ElementView.ElementModel.CanSwapWithViaBonus(cell.ElementView.ElementModel))
            {
                m_cellTo = cell;
                Swap();
            }
        }

        private void Swap()
        {
            Unselect();
            // Views are exchanged first, so each task then gets a cell holding its new element,
            // along with that cell's local position.
            var temp = m_cellFrom.ElementView;
            m_cellFrom.ElementView = m_cellTo.ElementView;
            m_cellTo.ElementView = temp;
            
            GameControllerBase.TaskManager.AddTask(new SwapBonusTask(m_cellTo, m_cellTo.gameObject.transform.localPosition));
            GameControllerBase.TaskManager.AddTask(new SwapBonusTask(m_cellFrom, m_cellFrom.gameObject.transform.localPosition));
            
            m_count--;
            
            // The counter text shows "+" once no uses remain.
            UpdateTextCount(m_count.GetValue() == 0 ? "+" : m_count.ToString());
            GameControllerBase.TaskManager.ProcessTask (SwapElementViews);
        }

        private void SwapElementViews()
        {
            Deactivate ();
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Unselect();
            m_cellFrom = m_cellTo = null;
        }

        private void Unselect()
        {
            if (m_cellFrom != null && !m_cellFrom.IsCellEmpty)
            {
                m_cellFrom.OnDeselect();
            }
        }
        
        public override string NameKey() {
            return Name;
        }
    }
}
