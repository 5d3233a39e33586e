/*
 * Keeps the chains placed on the board and answers which chain, if any, covers a cell.
 * Descriptions collected through AddChainDescription are turned into views by Init, which also
 * records the two cells each chain joins. Init therefore needs the field's cell views to exist. A
 * chain covers both of its end cells, and removing it clears both its list entry and its cell
 * pair.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class ChainController
    {
        private readonly List<ChainView> m_Chains = new List<ChainView>();
        /// <summary>
        /// Pending descriptions that Init reads in full; Clear discards them.
        /// </summary>
        private List<GameObjectsFactory.ChainDescription> m_chainDescription = new List<GameObjectsFactory.ChainDescription>();
        /// <summary>
        /// Filled only by Init, so a chain added through AddChain alone has no entry here.
        /// </summary>
        private Dictionary<ChainView,FenceController._Cells> m_chainParams = new Dictionary<ChainView, FenceController._Cells>();

        public int ChainsCount
        {
            get { return m_Chains.Count; }
        }

        public void AddChain(ChainView chain)
        {
            m_Chains.Add(chain);
        }

        public ChainView GetChain(CellView cell)
        {
            // Matches a cell against either end of a chain and returns the first chain found, or
            // null when none covers the cell.
            return m_Chains.Find((ChainView chain) =>
                    cell.CellModel.m_column == chain.ChainModel.FirstElementColumn 
                    && cell.CellModel.m_row == chain.ChainModel.FirstElementRow
                    || cell.CellModel.m_column == chain.ChainModel.SecondElementColumn 
                    && cell.CellModel.m_row == chain.ChainModel.SecondElementRow);
        }
        
        public void RemoveChain(ChainView chain)
        {
            m_Chains.Remove(chain);
            m_chainParams.Remove(chain);
        }

        /// <summary>
        /// Returns the end of the chain that is not the given cell. For a chain without an entry
        /// from Init, the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public CellView GetAnotherCell(ChainView view,CellView cell)
        {
            if (cell == m_chainParams[view].cell)
            {
                return m_chainParams[view].cell2;
            }

            return m_chainParams[view].cell;
        }
        public void RemoveChain(CellView cell)
        {
            var chainView = GetChain(cell);

            if (chainView != null)
            {
                RemoveChain(chainView);
            }
        }

        public bool IsCellUnderChain(CellView cell)
        {
            if (GetChain(cell) != null)
                return true;
            return false;
        }

        /// <summary>
        /// Destroys every chain object as well as forgetting it, and drops the pending
        /// descriptions, so a following Init creates nothing until new descriptions are added.
        /// </summary>
        public void Clear()
        {
            foreach (var chain in m_Chains)
            {
                GameObject.Destroy(chain.gameObject);
            }
            m_chainParams.Clear();
            m_Chains.Clear();
            m_chainDescription.Clear();
        }

        public void AddChainDescription(GameObjectsFactory.ChainDescription descr)
        {
            m_chainDescription.Add(descr);
        }

        public void Init()
        {
            // Descriptions are not consumed, so each call adds another chain for every stored
            // description.
            for (int i = 0; i < m_chainDescription.Count; i++)
            {
                var chain = GameControllerBase.GameObjectsFactory.CreateChain(m_chainDescription[i]);
                AddChain(chain);
                var firstCell = GameControllerBase.
                    GameFieldController.GetCellView(chain.ChainModel.FirstElementRow,chain.ChainModel.FirstElementColumn);
                var secondCell =GameControllerBase.
                    GameFieldController.GetCellView(chain.ChainModel.SecondElementRow,chain.ChainModel.SecondElementColumn); 
                m_chainParams.Add(chain,new FenceController._Cells
                {
                    cell = firstCell, cell2 = secondCell
                });
            }
        }
    }
}
