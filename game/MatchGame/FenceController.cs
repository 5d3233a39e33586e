/*
 * Tracks fences that sit between two neighbouring cells, answers whether two cells are separated,
 * and removes fences hit by matches or super elements. Init builds the descriptions queued by
 * AddFenceDescription and fills three lookups. SandFence maps a string key for each direction of a
 * cell pair to its fence, _singleCell maps a cell to the fences touching it, and mFenceCell maps
 * each live fence to its two cells. TryKillFence and DestroyFence take a fence out of mFenceCell
 * and queue it in deleteFence; Clear then drops queued fences from the other lookups.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace MatchGame
{
    public class FenceController : MonoBehaviour
    {
        /// <summary>
        /// Connector prefab that Init places at the ends of every fence whose type is not
        /// Destructible.
        /// </summary>
        [SerializeField] [Tooltip("connecting for fence")]
        private GameObject Romb;

        /// <summary>
        /// Filled by AddFenceDescription and read by Init; only ForceClear empties it, so
        /// descriptions build up across repeated adds.
        /// </summary>
        private List<GameObjectsFactory.FenceDescription> m_fenceDescription =
            new List<GameObjectsFactory.FenceDescription>();

        /// <summary>
        /// Holds a cell only while at least one fence touches it, because Init adds non-empty lists
        /// and Clear removes entries whose list empties.
        /// </summary>
        private Dictionary<CellView, FenceCells> _singleCell = new Dictionary<CellView, FenceCells>();
        /// <summary>
        /// Holds live fences only. A fence leaves this map as soon as it is killed or scheduled,
        /// which keeps it from being processed twice, and GetFenceCount counts what remains.
        /// </summary>
        private Dictionary<FenceView, _Cells> mFenceCell = new Dictionary<FenceView, _Cells>();
        /// <summary>
        /// Local positions that already hold a connector, so an end shared by two fences gets one
        /// connector.
        /// </summary>
        private Dictionary<Vector3, bool> RombsPos = new Dictionary<Vector3, bool>();
        private List<GameObject> m_rombs = new List<GameObject>();
        /// <summary>
        /// Fences already out of mFenceCell but still listed in _singleCell and SandFence until
        /// Clear runs; the value's cell is the one that was hit.
        /// </summary>
        private Dictionary<FenceView, _Cells> deleteFence = new Dictionary<FenceView, _Cells>();
        private Dictionary<string, FenceView> SandFence = new Dictionary<string, FenceView>();
        /// <summary>
        /// Cells marked by AddEpicenter, which DestroyFence accepts as the far side of a fence;
        /// only the keys are read, and Clear empties the set.
        /// </summary>
        private Dictionary<CellView, bool> _EpicenterCell = new Dictionary<CellView, bool>();


        public void AddFenceDescription(GameObjectsFactory.FenceDescription descr)
        {
            m_fenceDescription.Add(descr);
        }

        public void AddEpicenter(CellView cell)
        {
            // Dictionary.Add throws if the same cell is added twice before Clear or ForceClear.
            _EpicenterCell.Add(cell, false);
        }

        private bool IsCellUnderFence(CellView cell)
        {
            // GetFenceView yields a default struct with a null list for a cell with no entry, so
            // null means no fence touches the cell.
            if (GetFenceView(cell).m_listFences != null)
                return true;
            return false;
        }

        public void Clear()
        {
            _EpicenterCell.Clear();
            for (int i = 0; i < deleteFence.Count; i++)
            {
                var t = deleteFence.ElementAt(i);
                // FenceCells is a struct, but its list is a reference, so removing through the
                // copy returned by the indexer changes the stored list.
                _singleCell[t.Value.cell].m_listFences.Remove(t.Key);
                _singleCell[t.Value.cell2].m_listFences.Remove(t.Key);
                // Both direction keys are rebuilt column first, as Init built them; for example
                // cells at column 2, row 3 and column 2, row 4 give "r2_c3_c22_r24" and
                // "r2_c4_c22_r23".
                var k = ConvertToKey(t.Value.cell.CellModel.m_column, t.Value.cell.CellModel.m_row,
                    t.Value.cell2.CellModel.m_column, t.Value.cell2.CellModel.m_row);
                var k2 = ConvertToKey(t.Value.cell2.CellModel.m_column, t.Value.cell2.CellModel.m_row,
                    t.Value.cell.CellModel.m_column, t.Value.cell.CellModel.m_row);
                if (SandFence.ContainsKey(k))
                {
                    SandFence.Remove(k);
                }

                if (SandFence.ContainsKey(k2))
                {
                    SandFence.Remove(k2);
                }

                // A cell with no fences left is dropped, so IsCellUnderFence and CheckFence then
                // see a null list for it.
                if (_singleCell[t.Value.cell].m_listFences.Count == 0)
                {
                    _singleCell.Remove(t.Value.cell);
                }

                if (_singleCell[t.Value.cell2].m_listFences.Count == 0)
                {
                    _singleCell.Remove(t.Value.cell2);
                }
            }

            deleteFence.Clear();
        }

        public void TryKillFence(CellView cell)
        {
            if (IsCellUnderFence(cell))
            {
                var fenceList = GetFenceView(cell);
                // The list is only read in this loop; Clear, which edits it, runs after the loop
                // ends.
                for (int i = 0; i < fenceList.m_listFences.Count; i++)
                {
                    var fenceView = fenceList.m_listFences[i];
                    if (!mFenceCell.ContainsKey(fenceView))
                        continue;
                    // Indestructible fences stay in place and in every lookup.
                    if (fenceView.FenceModel.Type == FenceModel.FenceType.Indestructible)
                        continue;
                    // outCell ends up as whichever of the fence's two cells is not the hit cell.
                    var outCell = mFenceCell[fenceView].cell;
                    if (outCell == cell)
                    {
                        outCell = mFenceCell[fenceView].cell2;
                    }

                    var cell1 = cell;
                    var param3 = new CellView.KillEnemyParams()
                    {
                        Row = cell1.CellModel.m_row,
                        Column = cell1.CellModel.m_column,
                        VisualState = null,
                    };
                    // The kill parameters carry the hit cell's row and column, with no visual
                    // state.
                    fenceView.Kill(param3);
                    mFenceCell.Remove(fenceView);
                    // Queuing here instead of editing _singleCell now keeps fenceList unchanged
                    // while it is being iterated.
                    deleteFence.Add(fenceView, new _Cells() {cell = cell, cell2 = outCell});
                }

                // Unlike DestroyFence, this method completes its own removal at once; Clear also
                // empties the epicenter set.
                Clear();
            }
        }

        public void ForceClear()
        {
            // Only fences still in mFenceCell have their GameObjects destroyed here.
            foreach (var e in mFenceCell.Keys)
            {
                Destroy(e.gameObject);
            }

            m_fenceDescription.Clear();
            _singleCell.Clear();
            mFenceCell.Clear();
            RombsPos.Clear();
            _EpicenterCell.Clear();
            SandFence.Clear();
            deleteFence.Clear();
            foreach (var r in m_rombs)
            {
                Destroy(r);
            }

            m_rombs.Clear();
        }

        /// <summary>
        /// True when both cells list the same FenceView, meaning a fence sits between them; a null
        /// cell or a cell without fences gives false. Fences queued in deleteFence still count
        /// until Clear runs.
        /// </summary>
        public bool CheckFence(CellView from, CellView to)
        {
            if (from == null || to == null)
                return false;
            if (GetFenceView(from).m_listFences == null ||
                GetFenceView(to).m_listFences == null)
                return false;
            for (int i = 0; i < GetFenceView(from).m_listFences.Count; i++)
            {
                for (int j = 0; j < GetFenceView(to).m_listFences.Count; j++)
                {
                    if (GetFenceView(from).m_listFences[i] == GetFenceView(to).m_listFences[j])
                        return true;
                }
            }

            return false;
        }

        public bool CheckFence(int fromColumn, int fromRow, int toColumn, int toRow)
        {
            // Init stores the key in both directions, so the answer does not depend on which cell
            // is passed as from.
            if (SandFence.ContainsKey(ConvertToKey(fromColumn, fromRow, toColumn, toRow)))
                return true;
            return false;
        }

        public int GetFenceCount()
        {
            return mFenceCell.Count;
        }

        public void DestroyFence(CellView cell, SuperElementBaseView _elementBaseView)
        {
            // Hole cells never remove a fence.
            if (cell.CellModel.IsHole())
                return;
            if (IsCellUnderFence(cell))
            {
                var fenceList = GetFenceView(cell);
                // Acts only when the super element's delete set includes this cell.
                if (_elementBaseView.ContaineDeleteCell(cell))
                {
                    for (int i = 0; i < fenceList.m_listFences.Count; i++)
                    {
                        var fenceView = fenceList.m_listFences[i];
                        if (!mFenceCell.ContainsKey(fenceView))
                            continue;
                        if (fenceView.FenceModel.Type == FenceModel.FenceType.Indestructible)
                            continue;
                        var outCell = mFenceCell[fenceView].cell;
                        if (outCell == cell)
                        {
                            outCell = mFenceCell[fenceView].cell2;
                        }

                        // A fence goes only when its other side is also hit, either as an
                        // epicenter or as a cell in the same delete set; a one-sided hit leaves it
                        // standing.
                        if (!_EpicenterCell.ContainsKey(outCell) && !_elementBaseView.ContaineDeleteCell(outCell))
                            continue;
                        // The fence is not killed here: a KillFenceTask is attached to the cell,
                        // and _singleCell and SandFence keep the fence until Clear runs.
                        CreateParams(cell, outCell, fenceView);
                        deleteFence.Add(fenceView, new _Cells() {cell = cell, cell2 = outCell});
                        mFenceCell.Remove(fenceView);
                    }
                }
            }
        }


        /// <summary>
        /// Adds nothing if either cell already reports this task through
        /// CheckingTasksInVisualState; otherwise the task goes to the first cell only.
        /// </summary>
        void CreateParams(CellView cell, CellView secondCell, FenceView fence)
        {
            var task = new KillFenceTask(fence);
            if (cell.CheckingTasksInVisualState(task) || secondCell.CheckingTasksInVisualState(task))
                return;
            cell.AddOtherTasks(task);
        }

        FenceCells GetFenceView(CellView cell)
        {
            if (_singleCell.ContainsKey(cell))
                return _singleCell[cell];
            return default(FenceCells);
        }

        struct FenceCells
        {
            public List<FenceView> m_listFences;
        }

        public struct _Cells
        {
            public CellView cell;
            public CellView cell2;
        }

        public void Init()
        {
            mFenceCell.Clear();
            _singleCell.Clear();
            for (int i = 0; i < m_fenceDescription.Count; i++)
            {
                var fence = GameControllerBase.GameObjectsFactory.CreateFence(m_fenceDescription[i]);
                // GetCellView takes the row first, then the column.
                var cell = GameControllerBase.GameFieldController.GetCellView(fence.FenceModel.FirstElementRow,
                    fence.FenceModel.FirstElementColumn);
                var cell2 = GameControllerBase.GameFieldController.GetCellView(fence.FenceModel.SecondElementRow,
                    fence.FenceModel.SecondElementColumn);

                // SandFence is not cleared here and Dictionary.Add throws on a repeated key. Each
                // cell pair may therefore carry only one fence, and ForceClear must run before
                // Init is repeated.
                SandFence.Add(ConvertToKey(cell, cell2), fence);
                SandFence.Add(ConvertToKey(cell2, cell), fence);

                if (_singleCell.ContainsKey(cell))
                {
                    _singleCell[cell].m_listFences.Add(fence);
                }
                else
                {
                    _singleCell.Add(cell, new FenceCells()
                    {
                        m_listFences = new List<FenceView>()
                        {
                            fence
                        }
                    });
                }

                if (_singleCell.ContainsKey(cell2))
                {
                    _singleCell[cell2].m_listFences.Add(fence);
                }
                else
                {
                    _singleCell.Add(cell2, new FenceCells()
                    {
                        m_listFences = new List<FenceView>()
                        {
                            fence
                        }
                    });
                }

                mFenceCell.Add(fence, new _Cells() {cell = cell, cell2 = cell2});
            }

            // Connectors go at both ends of every fence that is not Destructible. For example, a
            // vertical fence at local (100, 50) with height 80 gets them at (100, 90) and (100,
            // 10); a horizontal fence uses half its width along x instead.
            foreach (var elem in mFenceCell.Keys)
            {
                if (elem.FenceModel.Type == FenceModel.FenceType.Destructible)
                    continue;

                var romb = Instantiate(Romb, UiController.Instance.m_FenceView.transform);

                var rect = elem.GetComponent<RectTransform>();
                var ElemPos = elem.transform.localPosition;
                if (elem.FenceModel.GetOrientation() == FenceModel.Orientation.Vertical)
                {
                    romb.transform.localPosition = new Vector3(ElemPos.x, rect.sizeDelta.y / 2 + ElemPos.y);
                    var nextPos = new Vector3(ElemPos.x, ElemPos.y - rect.sizeDelta.y / 2);
                    // The far end gets a connector only when none already occupies that position.
                    if (!RombsPos.ContainsKey(nextPos))
                    {
                        var secondRomb = Instantiate(Romb, UiController.Instance.m_FenceView.transform);
                        m_rombs.Add(secondRomb);
                        secondRomb.transform.localPosition = nextPos;
                        RombsPos.Add(nextPos, true);
                    }
                }
                else
                {
                    romb.transform.localPosition = new Vector3(ElemPos.x + rect.sizeDelta.x / 2, ElemPos.y);
                    var nextPos = new Vector3(ElemPos.x - rect.sizeDelta.x / 2, ElemPos.y);
                    if (!RombsPos.ContainsKey(nextPos))
                    {
                        var secondRomb = Instantiate(Romb, UiController.Instance.m_FenceView.transform);
                        m_rombs.Add(secondRomb);
                        secondRomb.transform.localPosition = nextPos;
                        RombsPos.Add(nextPos, true);
                    }
                }

                // The near-end connector is always instantiated first and destroyed again if its
                // spot is taken, so shared ends keep a single connector.
                if (RombsPos.ContainsKey(romb.transform.localPosition))
                {
                    Destroy(romb.gameObject);
                    continue;
                }

                m_rombs.Add(romb);
                RombsPos.Add(romb.transform.localPosition, true);
            }
        }

        /// <summary>
        /// Builds the key from the from cell's column and row, then the to cell's column and row.
        /// The int overload below uses the same format, so keys from Init, Clear and CheckFence
        /// match.
        /// </summary>
        string ConvertToKey(CellView from, CellView to)
        {
            return string.Format("r{0}_c{1}_c2{2}_r2{3}", from.CellModel.m_column.ToString(),
                from.CellModel.m_row.ToString(), to.CellModel.m_column.ToString(), to.CellModel.m_row.ToString());
        }

        string ConvertToKey(int fromColumn, int fromRow, int toColumn, int toRow)
        {
            return string.Format("r{0}_c{1}_c2{2}_r2{3}", fromColumn.ToString(), fromRow.ToString(),
                toColumn.ToString(), toRow.ToString());
        }
    }
}
