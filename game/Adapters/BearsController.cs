using System.Collections.Generic;
using MatchGame;
using UnityEngine;

namespace Adapters
{
    /// <summary>
    /// Keeps the bears on the field (a bear under ice or sand is not tracked until it is released).
    /// A bear that has reached the bottom of its column is freed: unlocked and killed, so it flies
    /// to the bear goal. Bears move down only by falling, so the bottom is a cell with no playable
    /// cell below it and no entry portal on it.
    /// </summary>
    public class BearsController : MonoBehaviour
    {
        private readonly List<GameElementBearView> m_bears = new List<GameElementBearView>();

        public void Add(GameElementBearView bear)
        {
            if (bear != null && !m_bears.Contains(bear))
                m_bears.Add(bear);
        }

        public void Remove(GameElementBearView bear)
        {
            m_bears.Remove(bear);
        }

        public void Clear()
        {
            m_bears.Clear();
        }

        /// <summary>
        /// Frees every bear standing at the bottom of its column and not held by a blocker. True
        /// when at least one bear was freed, so the caller plays the queued tasks.
        /// </summary>
        public bool CheckFreeBears()
        {
            var isFreed = false;
            foreach (var bear in m_bears.ToArray())
            {
                if (bear == null)
                {
                    m_bears.Remove(bear);
                    continue;
                }

                CellView cell = FindCell(bear);
                if (cell == null || !IsBottomCell(cell) || GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
                    continue;

                var model = bear.ElementModel as GameElementBear;
                if (model == null)
                    continue;

                model.Unlock();
                var killParams = new CellView.KillEnemyParams
                {
                    Row = cell.CellModel.m_row,
                    Column = cell.CellModel.m_column,
                    VisualState = null
                };
                if (bear.TryKill(killParams))
                {
                    // The cell is emptied before Kill, so the bear is already gone from the field
                    // while its fly task plays.
                    cell.ElementView = null;
                    m_bears.Remove(bear);
                    bear.Kill(killParams);
                    isFreed = true;
                }
            }

            return isFreed;
        }

        private static CellView FindCell(GameElementBaseView element)
        {
            var field = GameControllerBase.GameFieldController;
            int rows = 0;
            int columns = 0;
            field.GetLevelDimensions(ref rows, ref columns);
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    CellView cell = field.GetCellView(row, column);
                    if (cell != null && cell.ElementView == element)
                        return cell;
                }
            }

            return null;
        }

        /// <summary>
        /// Rows grow upwards: the cell below is row - 1.
        /// </summary>
        private static bool IsBottomCell(CellView cell)
        {
            int row = cell.CellModel.m_row;
            int column = cell.CellModel.m_column;

            PortalView portal = GameControllerBase.PortalsController.GetPortal(row, column);
            if (portal != null && portal.m_PortalModel.m_IsEntry
                && portal.m_PortalModel.EntryRow == row && portal.m_PortalModel.EntryColumn == column)
                return false;

            CellView below = GameControllerBase.GameFieldController.GetCellView(row - 1, column);
            return below == null || below.CellModel.IsHole();
        }
    }
}
