/*
 * Releases weights and balloons that have reached a catcher. For each registered catcher,
 * CheckCatchers looks up the cell the catcher describes. If no blocker covers that cell, it
 * unlocks and kills a weight when the catcher has a bottom part, or a balloon when it has a top
 * part. AddCatcher and RemoveCatcher maintain the list, and RemoveCatcher and Clear also destroy
 * the catcher objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class CatchersController : MonoBehaviour
    {
        private List<CatcherView> m_catchers = new List<CatcherView>();

        public bool CheckCatchers()
        {
            var isObjectAdded = false;
            CellView c;
            foreach (var catcher in m_catchers)
            {
                c = GameControllerBase.GameFieldController.
                    GetCellView(catcher.m_CatcherDescr.m_Row, catcher.m_CatcherDescr.m_Column);
                // The weight case is tested first, and the else-if means a cell is handled by at
                // most one branch per pass.
                if (Common.IsWeightInCell(c)
                    &&!GameControllerBase.BlockerController.IsCellUnderBlocker(c)
                    && catcher.m_CatcherDescr.m_HasBottomCatcher)
                {
                    var weightModel = c.ElementView.ElementModel as GameElementWeight;
                    weightModel.Unlock();
                    DeleteElement(c);
                    isObjectAdded = true;
                }
                else if (Common.IsBallonInCell(c)
                         &&!GameControllerBase.BlockerController.IsCellUnderBlocker(c)
                         && catcher.m_CatcherDescr.m_HasTopCatcher)
                {
                    var balloonModel = c.ElementView.ElementModel as GameElementBalloon;
                    balloonModel.Unlock();
                    DeleteElement(c);
                    isObjectAdded = true;
                }
            }

            // True when at least one element was unlocked and passed to DeleteElement during this
            // pass.
            return isObjectAdded;
        }

        private void DeleteElement(CellView cell)
        {
            var killEnemyParams = new CellView.KillEnemyParams();
            killEnemyParams.Column = cell.CellModel.m_column;
            killEnemyParams.Row = cell.CellModel.m_row;
            killEnemyParams.VisualState = null;
            // If TryKill refuses, the element stays in the cell, though it has already been
            // unlocked.
            if (cell.ElementView.TryKill(killEnemyParams))
            {
                var view = cell.ElementView;
                // The cell drops its reference before Kill runs on the saved view.
                cell.ElementView = null;
                view.Kill(killEnemyParams);
            }
        }

        public void AddCatcher(CatcherView catcher)
        {
            m_catchers.Add(catcher);
        }

        public void RemoveCatcher(CatcherView catcher)
        {
            m_catchers.Remove(catcher);
            Destroy(catcher.gameObject);
        }

        public void Clear()
        {
            foreach (var m_catcher in m_catchers)
            {
                Destroy(m_catcher.gameObject);
            }
            m_catchers.Clear();
        }
    }
}
