/*
 * Routes a hit on a board cell either to a chain lying over it or to the cell itself. Both public
 * hit methods skip holes and build kill parameters from the cell's row and column. They then let
 * TryChangeAllBlockersLevels absorb the hit when a chain covers the cell. Only an uncovered cell
 * is emptied, through either the plain or the bomb variant. Chain lookups go through a
 * ChainController that this component creates on first use.
 */
using MatchGame;
using UnityEngine;

namespace MatchGame
{
    public class BlockerController : MonoBehaviour
    {
        private ChainController _chainController;
        /// <summary>
        /// Created lazily on the first read, so callers never see null; Clear skips it when it was
        /// never created.
        /// </summary>
        public ChainController ChainController
        {
            get
            {
                if (_chainController == null)
                {
                    _chainController = new ChainController();
                }

                return _chainController;
            }
        }

        public bool IsCellUnderBlocker(CellView cell)
        {
            if (ChainController.IsCellUnderChain(cell))
                return true;
            return false;
        }

        /// <summary>
        /// Returns true whenever a chain covers the cell, even if that chain survives the hit, so
        /// the caller leaves the cell's contents alone. Only when TryKill reports the chain
        /// destroyed is the chain unregistered and killed, its visual state recorded and its view
        /// offered for recycling.
        /// </summary>
        private bool TryChangeAllBlockersLevels(CellView cell,
            CellView.KillEnemyParams killEnemyParams = new CellView.KillEnemyParams())
        {
            var isChanged = false;

            if (ChainController.IsCellUnderChain(cell))
            {
                // The field is read directly here because the ChainController getter in the
                // condition above has already created it.
                var chain = _chainController.GetChain(cell);
                if (chain.TryKill(killEnemyParams))
                {
                    GameControllerBase.BlockerController.ChainController.RemoveChain(chain);
                    chain.Kill(killEnemyParams);
                    if (killEnemyParams.VisualState != null)
                        cell.VisualStates.Add(killEnemyParams.VisualState);

                    GameControllerBase.RecycleController.TryAddView
                        (killEnemyParams.Row, killEnemyParams.Column, chain);
                }

                isChanged = true;
            }

            return isChanged;
        }

        /// <summary>
        /// A null VisualState means nothing is recorded; passing true makes both a destroyed chain
        /// and an emptied cell keep a visual state.
        /// </summary>
        public void ChangeBlockersLevels
            (CellView cell, bool isSaveVisualStates = false)
        {
            if (cell.CellModel.IsHole())
                return;
            var killEnemyParams = new CellView.KillEnemyParams();
            killEnemyParams.Row = cell.CellModel.m_row;
            killEnemyParams.Column = cell.CellModel.m_column;
            killEnemyParams.VisualState = null;
            // A fresh VisualState per call, so two hits never share one record.
            if (isSaveVisualStates)
                killEnemyParams.VisualState = new VisualState();

            if (TryChangeAllBlockersLevels
                (cell, killEnemyParams))
                return;
            cell.EmptyCell(isSaveVisualStates);
        }

        public void ChangeBlockersLevelsByBomb
            (CellView cell, bool isSaveVisualStates = false)
        {
            if (cell.CellModel.IsHole())
                return;
            var killEnemyParams = new CellView.KillEnemyParams();
            killEnemyParams.Row = cell.CellModel.m_row;
            killEnemyParams.Column = cell.CellModel.m_column;
            killEnemyParams.VisualState = null;
            if (isSaveVisualStates)
                killEnemyParams.VisualState = new VisualState();

            if (TryChangeAllBlockersLevels
                (cell, killEnemyParams))
                return;
            // This is the only step that differs from ChangeBlockersLevels: an uncovered cell is
            // emptied through the bomb path.
            cell.BombEmptyCell(isSaveVisualStates);
        }

        public void Clear()
        {
            if (_chainController != null)
                _chainController.Clear();
        }
    }
}
