/*
 * Moves a minion across the navigation grid one cell per tween toward a chosen map object.
 * DoAction picks the object and a target cell next to it. StartTravel then asks for the next cell,
 * reserves it, tweens the minion onto it and calls itself again when the tween completes. The trip
 * ends in the GoHome or Work state when the next cell is the target, and in the Sleep state when
 * no object, no cell or no path is found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Map
{
    public class TravelState : BaseState, IMoveState
    {
        private readonly MinionMoveModel _minionModel;
        private readonly IMoveLogic _moveLogic;
        private Tween.Base _tween;
        private readonly string _tweenName;
        /// <summary>
        /// Cells visited on the current trip, passed to FindPathCell at every step. It is cleared
        /// when the minion arrives or no path is found.
        /// </summary>
        private readonly List<Cell> _completePath;
        /// <summary>
        /// The cell the minion is moving onto or has reserved; ForceStop reopens it.
        /// </summary>
        private Cell _pathCell;

        public TravelState(MinionMoveModel minionModel, IMoveLogic moveLogic)
        {
            _minionModel = minionModel;
            _moveLogic = moveLogic;
            _completePath = new List<Cell>();
            _tweenName = "MinionTravelState";
        }
        
        public void DoAction()
        {
            _completePath.Add(new Cell(_minionModel.Minion.Row, _minionModel.Minion.Column));
            _minionModel.State = MinionMoveModel.MoveState.Travel;
            // Example: with NumberTravelObjects 3 and NumberObjectsPassed 3, goHome is true unless
            // LockGoHome is set.
            var goHome = _minionModel.NumberTravelObjects <= _minionModel.NumberObjectsPassed &&
                         !_minionModel.LockGoHome;
            var obj = FindMapObject(goHome, _minionModel.HouseObject);
            if (obj == null)
            {
                Debug.LogError("Don't find target travel object");
                // The count of passed objects is reset here, but not on the failure paths for a
                // missing cell or path.
                _minionModel.NumberObjectsPassed = 0;
                _moveLogic.SetState(_moveLogic.GetSleepState());
                _moveLogic.DoAction();
                return;
            }

            // Door cells are preferred over Open cells as the target.
            var position = GetTargetPosition(obj, MapObjectNavigationGrid.CellType.Door);

            if (position == null)
            {
                position = GetTargetPosition(obj, MapObjectNavigationGrid.CellType.Open);
               
                if (position == null)
                {
                    _moveLogic.SetState(_moveLogic.GetSleepState());
                    _moveLogic.DoAction();
                    return;
                }
            }

            // The count rises only once a target cell has been found.
            _minionModel.NumberObjectsPassed++;

            _minionModel.Target = position;
            _minionModel.TargetObject = obj;
            // The house is set only by the spawn state and is used for one selection here.
            _minionModel.HouseObject = null;
            StartTravel();
        }

        private void StartTravel()
        {
            _pathCell = FindPathCell(_minionModel.Minion.Row, _minionModel.Minion.Column, 
                _minionModel.Target.Row, _minionModel.Target.Column, _completePath);
            if (_pathCell == null)
            {
                _completePath.Clear();
                _moveLogic.SetState(_moveLogic.GetSleepState());
                _moveLogic.DoAction();
                return;
            }

            // When the next step equals the target cell, the minion stops on its current cell and
            // does not step onto the target.
            if (_pathCell.Row == _minionModel.Target.Row && _pathCell.Column == _minionModel.Target.Column)
            {
                _completePath.Clear();
                // An object with a door leads to GoHome unless going home is locked; otherwise the
                // minion works at the object.
                var state = _minionModel.TargetObject.hasDoor && !_minionModel.LockGoHome ? _moveLogic.GetGoHomeState() :
                    _moveLogic.GetWorkState();
                _moveLogic.SetState(state);
                _moveLogic.DoAction();
                return;
            }

            _completePath.Add(_pathCell);
            
            // The next cell is reserved as Close before the move, so other minions route around it
            // while the tween runs.
            Singleton<MapMinionNavigation>.Instance.SetNavCellStatus(_pathCell.Row, _pathCell.Column, MapObjectNavigationGrid.CellType.Close);
            
            var fromPosition = _minionModel.transform.localPosition;
            var resPosition = MapMinionNavigation.NavCell2WorldPosition(_pathCell.Row, _pathCell.Column);
            var toPosition = resPosition + _minionModel.DeltaPosition;
            
            DebugTravel(toPosition);

            // Example: moving from (row 4, column 2) to (row 4, column 3) gives dirX 1 and dirY 0.
            var dirX = _pathCell.Column - _minionModel.Minion.Column;
            var dirY = _pathCell.Row - _minionModel.Minion.Row;
            _minionModel.UpdateDirection(dirX, dirY);

            // TravelSpeed is used as the duration of one cell step, so a larger value moves the
            // minion more slowly.
            _tween = Tween.Value(_minionModel.TravelSpeed, 0f)
                .From(0f).To(1f).OnUpdate(f =>
                {
                    var position = Vector2.Lerp(fromPosition, toPosition, f);
                    // Only x and y are interpolated; z is kept because UpdateOrder sets it.
                    var z = _minionModel.transform.localPosition.z;
                    _minionModel.transform.localPosition = new Vector3(position.x, position.y,z);
                }).OnComplete(() =>
                {
                    // The cell being left is reopened only after the minion arrives on the new
                    // cell, so the minion holds both cells during the step.
                    Singleton<MapMinionNavigation>.Instance.SetNavCellStatus(_minionModel.Minion.Row, _minionModel.Minion.Column, 
                    MapObjectNavigationGrid.CellType.Open);
                    _minionModel.Minion.Row = _pathCell.Row;
                    _minionModel.Minion.Column = _pathCell.Column;
                    UpdateOrder(_minionModel.transform, _minionModel.Minion.Row, _minionModel.Minion.Column);
                    // Each completed step starts the next one, which chains the whole trip without
                    // a loop.
                    StartTravel();
                });
            _tween.Target(_minionModel).Tags(_tweenName);
            _tween.Start();
        }

        public void ForceStop()
        {
            if(_tween != null)
                _tween.Stop();
            if (_pathCell != null)
            {
                // Only the reserved next cell is reopened; the minion's current cell stays Close.
                Singleton<MapMinionNavigation>.Instance.SetNavCellStatus(_pathCell.Row, _pathCell.Column, 
                    MapObjectNavigationGrid.CellType.Open);
            }
        }

        public StateType GetStateType()
        {
            return StateType.Travel;
        }

        private void DebugTravel(Vector3 toPosition)
        {
        }
    }
}
