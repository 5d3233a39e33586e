/*
 * Base for super elements that blow up part of the board. A kill first fixes the epicenter, then
 * walks rows, columns or crosses around it through a callback: PrepareToKill sorts hit cells into
 * ordinary cells and gun/super cells, and CreateArea records effect positions. DeleteElements and
 * DeleteSuperCells then act on those two collections, and DeleteSelf queues this element's own
 * blow-up task. Static pooled animators shared by all instances show a blast preview that chains
 * through the super elements caught inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MatchGame
{
    public abstract class SuperElementBaseView : GameElementBaseView
    {
        public enum KillElementRowType
        {
            Right,
            Left,
            Bottom,
            Top
        }

        /// <summary>
        /// Set by CreateBlowUpTask; another element's DeleteSuperCells reads it to defer this
        /// element's explosion.
        /// </summary>
        public BlowUpSuperCellTask BlowUpTask
        {
            get { return BlowUpSuperCellTask; }
        }

        public abstract int GetStarBonusPoints();

        protected BlowUpSuperCellTask BlowUpSuperCellTask;
        /// <summary>
        /// Epicenter of the current kill; the walk helpers never pass this exact cell to their
        /// callback.
        /// </summary>
        protected CellView.KillEnemyParams m_superCellKillParams;
        private bool isActivate;
        private bool isCreated;
        /// <summary>
        /// Keyed by cell, so a cell reached by two overlapping lines is stored once, with its first
        /// visual state.
        /// </summary>
        protected readonly Dictionary<CellView, CellView.KillEnemyParams> KilledElementsCells = new Dictionary<CellView, CellView.KillEnemyParams>();
        /// <summary>
        /// Gun cells and unblocked super cells, deduplicated by row and column and handled by
        /// DeleteSuperCells.
        /// </summary>
        protected readonly List<CellView.KillEnemyParams> KilledSuperChipsCells = new List<CellView.KillEnemyParams>();
        protected FlySmallStarToBonusStar MFlySmallStarToBonusStar;

        public FlySmallStarToBonusStar FlySmallStarToBonusStar
        {
            get { return MFlySmallStarToBonusStar; }
        }

        /// <summary>
        /// Must run before any walk helper, because they compare against m_superCellKillParams.
        /// </summary>
        protected void SetStartKillparams(CellView.KillEnemyParams startParams)
        {
            m_superCellKillParams = startParams;
            GameControllerBase.FenceController.AddEpicenter(GameControllerBase.GameFieldController.GetCellView(startParams.Row, startParams.Column));
        }

        /// <summary>
        /// Calls code for the start cell, unless it is the epicenter, and for up to radius rows
        /// above and below it, skipping rows outside 0..8; a start cell with no view only logs.
        /// Radius 9 means the whole column: row 2 gives 9-2=7 &gt; 2, so 6, reaching rows 0..8; row
        /// 7 fails 2 &gt; 7 and gives 7, reaching down to row 0.
        /// </summary>
        protected void KillElementsInColumn(CellView.KillEnemyParams killParams, int radius, Action<int, int, VisualState> code)
        {
            if (!GameControllerBase.GameFieldController.GetCellView(killParams.Row, killParams.Column))
            {
                Debug.Log("SuperElementBaseView: try to send illigal parameters " + killParams.Row + ":" + killParams.Column);
                return;
            }
            int radiusToClose;

            if (radius == 9)
            {
                radiusToClose = 9 - killParams.Row > killParams.Row
                    ? 9 - killParams.Row - 1
                    : killParams.Row;
            }
            else
            {
                radiusToClose = radius;
            }

            if (killParams.Row != m_superCellKillParams.Row || killParams.Column != m_superCellKillParams.Column)
                code(killParams.Row, killParams.Column, killParams.VisualState);
            for (int i = 1; i <= radiusToClose; i++)
            {
                var rowInc = killParams.Row + i;
                var rowDec = killParams.Row - i;

                if (rowDec >= 0) code(rowDec, killParams.Column, killParams.VisualState);
                if (rowInc < 9) code(rowInc, killParams.Column, killParams.VisualState);
            }
        }

        /// <summary>
        /// One-sided walk of size cells that always uses PrepareToKill, leaves out the start cell
        /// and skips coordinates with no cell view.
        /// </summary>
        protected void KillElementsInRow(CellView.KillEnemyParams killParams, KillElementRowType type, int size)
        {
            switch (type)
            {
                case KillElementRowType.Right:
                    for (int i = 1; i <= size; i++)
                    {
                        if (GameControllerBase.GameFieldController.GetCellView(killParams.Row,
                            killParams.Column + i))
                        {
                            PrepareToKill(killParams.Row,
                                killParams.Column + i, killParams.VisualState);
                        }
                    }
    	            break;
                case KillElementRowType.Left:
                    for (int i = 1; i <= size; i++)
                    {
                        if (GameControllerBase.GameFieldController.GetCellView(killParams.Row,
                            killParams.Column - i))
                        {
                            PrepareToKill(killParams.Row,
                                killParams.Column - i, killParams.VisualState);
                        }

                    }
                    break;
                case KillElementRowType.Bottom:
                    
                    for (int i = 1; i <= size; i++)
                    {
                        if (GameControllerBase.GameFieldController.GetCellView(killParams.Row - i,
                            killParams.Column))
                        {
                            PrepareToKill(killParams.Row - i, killParams.Column,
                                killParams.VisualState);
                        }

                    }
                    break;
                case KillElementRowType.Top:
                    for (int i = 1; i <= size; i++)
                    {
                        if (GameControllerBase.GameFieldController.GetCellView(killParams.Row + i, killParams.Column))
                        {
                            PrepareToKill(killParams.Row + i,
                                killParams.Column, killParams.VisualState);   
                        }

                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        /// <summary>
        /// Row counterpart of KillElementsInColumn, skipping columns outside 0..11; radius 12 means
        /// the full row, e.g. column 3 gives 12-3=9 &gt; 3, so 8.
        /// </summary>
        protected void KillElementsInRow(CellView.KillEnemyParams killParams, int radius, Action<int, int, VisualState> code)
        {
            if (!GameControllerBase.GameFieldController.GetCellView(killParams.Row, killParams.Column))
            {
                Debug.Log(gameObject + ": try to send illigal parameters " + killParams.Row + ":" + killParams.Column);
                return;
            }
            int radiusToClose;

            if (radius == 12)
            {
                radiusToClose = 12 - killParams.Column > killParams.Column
                    ? 12 - killParams.Column - 1
                    : killParams.Column;
            }
            else
            {
                radiusToClose = radius;
            }
            
            if (killParams.Row != m_superCellKillParams.Row || killParams.Column != m_superCellKillParams.Column)
                code (killParams.Row, killParams.Column, killParams.VisualState);
            
            for (int i = 1; i <= radiusToClose; i ++)
            {
                var columnInc = killParams.Column + i;
                var columnDec = killParams.Column - i;

                if (columnDec >= 0) code(killParams.Row, columnDec, killParams.VisualState);
                if (columnInc < 12) code (killParams.Row, columnInc, killParams.VisualState);
            }
        }

        /// <summary>
        /// Walks parallel rows and columns centred on the start cell; thickness/2 uses integer
        /// division, so thickness 3 gives offsets -1..1 and an even thickness such as 4 gives
        /// -2..2, which is five lines each way.
        /// </summary>
        protected void KillElementsByCross(CellView.KillEnemyParams killParams, int radius, int thickness,
            Action<int, int, VisualState> code)
        {
            var middle = (int) thickness / 2;
            
            for (int i = - middle; i <= middle; i++)
            {
                var hKillParams = killParams;
                hKillParams.Row = killParams.Row + i;
                KillElementsInRow(hKillParams, radius, code);

                var vKillParams = killParams;
                vKillParams.Column = killParams.Column + i;
                KillElementsInColumn(vKillParams, radius, code);
            }
        }

        /// <summary>
        /// Unblocked super cells and gun cells go to KilledSuperChipsCells, and every other
        /// existing cell goes to KilledElementsCells. In both cases CreateArea also records the
        /// cell's effect position.
        /// </summary>
        protected void PrepareToKill(int row, int col, VisualState visualState)
        {
            var cell = GameControllerBase.GameFieldController.GetCellView(row, col);
            
            if (cell == null)
            {
                return;
            }
            
            if (Common.IsGunInCell(cell) || (Common.IsSuperInCell(cell) && !GameControllerBase.BlockerController.IsCellUnderBlocker(cell)))
            {
                var index = KilledSuperChipsCells.FindIndex(kp => kp.Row == row && kp.Column == col);
                if (index == -1) KilledSuperChipsCells.Add(new CellView.KillEnemyParams{Row = row, Column = col, VisualState = visualState});
            }
            else if (!KilledElementsCells.ContainsKey(cell))
            {
                KilledElementsCells.Add(cell, new CellView.KillEnemyParams{Row = row, Column = col, VisualState = visualState});
            }
            CreateArea(row, col, null);
        }

        /// <summary>
        /// For each hit cell, destroys fences, lowers blocker levels, switches the element's kill
        /// task to an explosion kill unless it is a box or lamp, and suspends every visual state
        /// task. The fence controller is cleared even when nothing was hit.
        /// </summary>
        protected void DeleteElements()
        {
            if (KilledElementsCells.Count > 0)
            {
                for (int i = 0; i < KilledElementsCells.Count; i++)
                {
                    var cellByElement = KilledElementsCells.ElementAt(i);
                    var deletedElementView = GameControllerBase.GameFieldController.GetCellView(cellByElement.Value.Row, cellByElement.Value.Column);
                    var gameElementView = deletedElementView.ElementView;
                    var chain = GameControllerBase.BlockerController.ChainController.GetChain(deletedElementView);
                    CellView anotherCellOfChain = null;
                    // A chained cell takes its partner along: fences on both are destroyed, both
                    // entries leave the dictionary and i steps back because ElementAt positions
                    // shift; the current cell is still processed below.
                    if (chain != null)
                    {
                        anotherCellOfChain = GameControllerBase.BlockerController.ChainController.GetAnotherCell(chain, cellByElement.Key);
                        GameControllerBase.FenceController.DestroyFence(anotherCellOfChain, this);
                        GameControllerBase.FenceController.DestroyFence(deletedElementView, this);
                        KilledElementsCells.Remove(cellByElement.Key);
                        KilledElementsCells.Remove(anotherCellOfChain);
                        i--;
                    }
                    GameControllerBase.BlockerController.ChangeBlockersLevels(deletedElementView, true);
                    GameControllerBase.FenceController.DestroyFence(deletedElementView, this);
                    if (gameElementView != null && gameElementView.KillTask != null && !(gameElementView is GameElementBoxView || gameElementView is GameElementLampView))
                    {
                        gameElementView.KillTask.TryChangeType(KillGameElementTaskType.DestroyByExplosion);
                    }

                    foreach (var visualState in deletedElementView.VisualStates)
                    {
                        foreach (var task in visualState.Tasks)
                        {
                            task.Suspend();
                        }                        
                    }
                    
                }
            }
            GameControllerBase.FenceController.Clear();
        }

        /// <summary>
        /// Empties each recorded gun or super cell. For a SuperElementBaseView it also suspends
        /// that element's blow-up task, calculates the star reward, and attaches the task to the
        /// visual state that holds that element's kill task. Does nothing when no cells were
        /// recorded.
        /// </summary>
        protected void DeleteSuperCells()
        {

            if (KilledSuperChipsCells.Count <= 0) return;

            for (int i = 0; i < KilledSuperChipsCells.Count; i++)
            {
                var superElementCell =
                    GameControllerBase.GameFieldController.GetCellView(KilledSuperChipsCells[i].Row,
                        KilledSuperChipsCells[i].Column);
                var superElementView = superElementCell.ElementView as SuperElementBaseView;
                var tempCarpetView = superElementCell.CarpetView;
                GameElementSuper superElementModel = null;
                if (superElementView != null)
                    superElementModel = superElementView.ElementModel as GameElementSuper;
                // EmptyCell(true) runs twice when the model's EmptyCellAfterRemove is true, and
                // once otherwise.
                if (superElementModel != null && superElementModel.EmptyCellAfterRemove())
                {
                    superElementCell.EmptyCell(true);
                    superElementCell.EmptyCell(true);
                }
                else
                {
                    superElementCell.EmptyCell(true);
                }

                if (superElementView != null)
                {
                    var task = superElementView.BlowUpTask;
                    task.Suspend();
                    var visualState = superElementCell.VisualStates.Find(state =>
                        state.Tasks.Exists(stateTask => stateTask == superElementView.m_killGameElementTask));
                    // Without such a visual state, no reward is calculated and the suspended
                    // blow-up task is attached nowhere.
                    if (visualState != null)
                    {
                        GameControllerBase.StarBonusController.CalculateReward(superElementCell, visualState);
                        visualState.Tasks.Add(task);
                    }
                }

                if (tempCarpetView != null && tempCarpetView.KillTask != null)
                {
                    tempCarpetView.KillTask.Suspend();
                }
            }
           
            
        }

        protected virtual void DeleteSelf(ExplosionEffectType explosionEffectType, CellView.KillEnemyParams killParams,
            List<Vector2> cellEffectPos)
        {
            CreateBlowUpTask(explosionEffectType, killParams, cellEffectPos);
            base.Kill(killParams);
            m_killGameElementTask.Suspend();
        }

        public static void ClearDeletedSuperCellsList()
        {

        }

        /// <summary>
        /// Only ordinary hit cells count; gun and super cells return false.
        /// </summary>
        public bool ContaineDeleteCell(CellView cell)
        {
            if (KilledElementsCells.ContainsKey(cell))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// ClearArea hides the blast preview first; the queued task runs only when the task manager
        /// next processes its list.
        /// </summary>
        protected void CreateBlowUpTask(ExplosionEffectType type, CellView.KillEnemyParams killParams,
            List<Vector2> cellEffectPos)
        {
            BlowUpSuperCellTask = new BlowUpSuperCellTask(this, killParams, type, cellEffectPos);
            ClearArea();
            GameControllerBase.TaskManager.AddTask(BlowUpSuperCellTask);
        }

#region NewExp


        /// <summary>
        /// Static state shared by every super element: pooled animators, positions for the current
        /// preview, a dedup set, and the chained super elements with their cells.
        /// </summary>
        private static List<Animator> _poolGameObject = new List<Animator>();
        private static List<Vector2> _poolEffectPos = new List<Vector2>();
        private static Dictionary<Vector2, bool> _checkPos = new Dictionary<Vector2, bool>();
        private static Dictionary<SuperElementBaseView, CellView> _superCells = new Dictionary<SuperElementBaseView, CellView>();

        private enum BlastEffect
        {
            Show,
            Hide
        }

        private static BlastEffect _blastEffect = BlastEffect.Hide;


        private List<Vector2> _destroyCellsEffect = new List<Vector2>();

        /// <summary>
        /// SphereOfFireView's override collects its area through CreateArea and then calls
        /// ShowEffect. This base version does nothing, so an element without an override adds no
        /// area and ends the preview chain.
        /// </summary>
        public virtual void GetExplosionArea(CellView cell)
        {

        }

        /// <summary>
        /// Shared position lists are always cleared, but animators are hidden only if this element
        /// was activated. Each chained element is then reset and cleared, which only clears the
        /// lists because its isActivate is now false. After the last one the flag returns to Hide
        /// and the map empties; an empty map leaves the flag unchanged.
        /// </summary>
        public void ClearArea()
        {
            _checkPos.Clear();
            _poolEffectPos.Clear();

            if (isActivate)
            {
                foreach (var pool in _poolGameObject)
                {
                    pool.gameObject.SetActive(false);
                }

                for (int i = 0; i < _superCells.Count; i++)
                {
                    var kvp = _superCells.ElementAt(i);
                    kvp.Key.isActivate = false;
                    kvp.Key.isCreated = false;
                    kvp.Key.ClearArea();
                    if (i == _superCells.Count - 1)
                    {
                        _blastEffect = BlastEffect.Hide;
                        _superCells.Clear();
                    }
                }



            }



        }

        /// <summary>
        /// Unlike ClearArea, destroys the pooled objects and resets all static state.
        /// </summary>
        public static void CLear()
        {
            foreach (var pool in _poolGameObject)
            {
                Destroy(pool.gameObject);
            }

            _poolEffectPos.Clear();
            _poolGameObject.Clear();
            _checkPos.Clear();
            _superCells.Clear();
            _blastEffect = BlastEffect.Hide;
        }

        /// <summary>
        /// Drives the chained preview, and registers the given cell if the map is empty. Each pass
        /// walks the map. An activated but uncreated entry puts the positions on pooled animators
        /// and marks this element created. An unactivated entry runs its GetExplosionArea, which
        /// re-enters ShowEffect, and this call returns. Only a finished pass sets Show; for
        /// example, a lone sphere registers itself, shows one animator per position and sets Show.
        /// </summary>
        protected void ShowEffect(CellView cell)
        {
            isActivate = true;

            if (_superCells.Count == 0)
            {
                AddSF(cell);
            }

            foreach (var kvp in _superCells)
            {
                if (kvp.Key.isActivate && kvp.Key.isCreated)
                {
                    continue;
                }

                if (kvp.Key.isActivate && !kvp.Key.isCreated)
                {
                    SetPosition();
                    isCreated = true;
                    continue;
                }

                if (!kvp.Key.isCreated)
                {
                    kvp.Key.GetExplosionArea(kvp.Value);
                    return;
                }
            }
            _blastEffect = BlastEffect.Show;
        }

        /// <summary>
        /// Grows the pool to the position count, then activates, places and replays that many
        /// animators; any extra ones are left untouched.
        /// </summary>
        private void SetPosition()
        {
            if (_poolGameObject.Count < _poolEffectPos.Count)
            {
                AddInPool(_poolEffectPos.Count - _poolGameObject.Count);
            }

            for (int i = 0; i < _poolEffectPos.Count; i++)
            {
                _poolGameObject[i].gameObject.SetActive(true);
                _poolGameObject[i].transform.localPosition = _poolEffectPos[i];
                _poolGameObject[i].Play(0);
            }

        }

        /// <summary>
        /// New animators sit under the explosion area, inactive until SetPosition uses them.
        /// </summary>
        private void AddInPool(int count)
        {
            for (int i = 0; i < count; i++)
            {
                var pool = Instantiate(GameControllerBase.GameObjectsFactory.m_SFSelectPrefab, UiController.Instance.m_ExplosionArea.transform);
                pool.gameObject.SetActive(false);
                _poolGameObject.Add(pool);
            }

        }

        /// <summary>
        /// Kill calls this first, so deduplication restarts and _destroyCellsEffect holds only this
        /// blast's positions.
        /// </summary>
        protected void ClearCellAreaPosition()
        {
            _destroyCellsEffect.Clear();
            _checkPos.Clear();
        }

        /// <summary>
        /// Returns the list itself, not a copy, so a later ClearCellAreaPosition also empties it
        /// for whoever holds it.
        /// </summary>
        protected List<Vector2> GetCellPosition()
        {

            return _destroyCellsEffect;

        }

        /// <summary>
        /// Holes and empty cells get no highlight, and an unblocked super element joins the chain
        /// map instead of getting a position. Every other cell adds its position once, to both the
        /// shared preview list and this element's list.
        /// </summary>
        protected void CreateArea(int row, int col, VisualState visualState)
        {
            var cell = GameControllerBase.GameFieldController.GetCellView(row, col);

            if (cell.CellModel.IsHole())
            {
                return;
            }

            if (cell.IsCellEmpty)
            {
                return;
            }

            if (cell.ElementView.ElementModel.GetElementType() == GameElementBase.ElementType.Super && !GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
            {
                AddSF(cell);
                return;
            }

            var pos = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(row, col);
            if (_checkPos.ContainsKey(pos))
            {
                return;
            }
            _checkPos.Add(pos, true);
            _poolEffectPos.Add(pos);
            _destroyCellsEffect.Add(pos);

        }

        private static void AddSF(CellView cell)
        {
            SuperElementBaseView sfCell = cell.ElementView as SuperElementBaseView;
            if (!_superCells.ContainsKey(sfCell))
            {
                _superCells.Add(sfCell, cell);
            }
        }

#endregion

        /// <summary>
        /// Show from a finished ShowEffect pass until ClearArea resets the chain or CLear runs.
        /// </summary>
        public static bool IsEffectPlaying()
        {
            return _blastEffect == BlastEffect.Show;
        }

        public bool isActivateEffect
        {
            get { return isActivate; }
        }

        /// <summary>
        /// Setting isActivate first makes ClearArea hide the animators and reset the chain even if
        /// this element never showed a preview.
        /// </summary>
        public void ForceClear()
        {
            isActivate = true;
            ClearArea();
        }
    }
}
