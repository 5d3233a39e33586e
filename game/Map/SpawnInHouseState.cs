/*
 * Places a newly spawned minion at its spawn house and hands it to the travel state. The minion is
 * hidden while a house and a free cell are looked up, and on either failure it stays hidden and
 * the controller switches to the sleep state at once. On success the minion is shown on the chosen
 * cell, the cell is marked closed, the house is recorded in the model, and travel starts right
 * away.
 */
using UnityEngine;

namespace Map
{
    public class SpawnInHouseState : BaseState, IMoveState
    {
        private readonly MinionMoveModel _minionModel;
        private readonly IMoveLogic _moveLogic;

        public SpawnInHouseState(MinionMoveModel minionModel, IMoveLogic moveLogic)
        {
            _minionModel = minionModel;
            _moveLogic = moveLogic;
        }

        public void DoAction()
        {
            // The minion stays hidden on both failure paths below, since it is shown again only
            // once a cell has been found.
            _minionModel.gameObject.SetActive(false);
            var obj = FindMapObject(true, null, _minionModel.SpawnObjectIdentifier);
            if (obj == null)
            {
                Debug.LogError("Don't find spawn house");
                _moveLogic.SetState(_moveLogic.GetSleepState());
                _moveLogic.DoAction();
                return;
            }

            // Cells are tried in order of preference: the Spawn cell first, then an Open cell,
            // then a Door cell.
            var position = GetTargetPosition(obj, MapObjectNavigationGrid.CellType.Spawn);

            if (position == null)
            {
                position = GetTargetPosition(obj, MapObjectNavigationGrid.CellType.Open);
                
                if (position == null)
                {
                    position = GetTargetPosition(obj, MapObjectNavigationGrid.CellType.Door);
                   
                    if (position == null)
                    {
                        Debug.LogError("Don't find spawn cell");
                        _moveLogic.SetState(_moveLogic.GetSleepState());
                        _moveLogic.DoAction();
                        return;
                    }
                }
            }
            
            _minionModel.gameObject.SetActive(true);

            var resPosition = MapMinionNavigation.NavCell2WorldPosition(position.Row, position.Column);
            // DeltaPosition offsets the sprite from the cell's world position; TravelState adds
            // the same offset.
            _minionModel.transform.localPosition = resPosition + _minionModel.DeltaPosition;
            _minionModel.Minion.Row = position.Row;
            _minionModel.Minion.Column = position.Column;
            // The travel state passes HouseObject to FindMapObject and then clears it.
            _minionModel.HouseObject = obj;
            // Marks the occupied cell Close so other minions route around it; TravelState reopens
            // it when the minion leaves.
            Singleton<MapMinionNavigation>.Instance.SetNavCellStatus(_minionModel.Minion.Row, _minionModel.Minion.Column,
                MapObjectNavigationGrid.CellType.Close);
            UpdateOrder(_minionModel.transform, position.Row, position.Column);
            _moveLogic.SetState(_moveLogic.GetTravelState());
            _moveLogic.DoAction();
        }

        /// <summary>
        /// Spawning finishes inside DoAction, so nothing is left to stop.
        /// </summary>
        public void ForceStop()
        {
        }

        public StateType GetStateType()
        {
            return StateType.Spawn;
        }
    }
}
