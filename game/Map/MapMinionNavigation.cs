/*
 * Keeps a navigation grid for minions at twice the map's resolution, so each map cell covers 2x2
 * nav cells. It stores an Open, Close, Door or Spawn type per nav cell, keyed by MapKey(row,
 * column). Init fills the whole map rectangle from the cell controller's walkability and openness.
 * AddOnNavMap and RemoveOnNavMap then stamp or clear a placed object's footprint, running Init on
 * first use. OnDisable drops the grid, so the next add or remove rebuilds it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Map
{
    public class MapMinionNavigation : Singleton<MapMinionNavigation>
    {
        [Space]
        [Header("Debug settings")]
        [SerializeField]
        [Tooltip("Debug navigation cells")]
        private bool _showNavigationCell = false;

        [SerializeField]
        [Tooltip("Debug map cells")]
        private bool _showMapCell = false;

        [SerializeField]
        [Tooltip("Debug close navigation cells position")]
        private bool _showCloseCellPosition = false;

        [SerializeField]
        [Tooltip("Debug door navigation cells position")]
        private bool _showDoorCellPosition = false;

        [SerializeField]
        [Tooltip("Debug open navigation cells position")]
        private bool _showOpenCellPosition = false;

        [SerializeField]
        [Tooltip("Minion Offset Position")]
        private Vector3 _offsetPos;

        [SerializeField]
        [Tooltip("Debug Minion Path")]
        public bool ShowMinionPath = false;

        /// <summary>
        /// Nav cell types; any key that was never set reads as Close.
        /// </summary>
        private Dictionary<MapKey, MapObjectNavigationGrid.CellType> _navigationCells;
        private bool _isInit;

        public MapMinionNavigation()
        {
            _navigationCells = new Dictionary<MapKey, MapObjectNavigationGrid.CellType>();
        }

        public void SetNavCellStatus(int row, int column, MapObjectNavigationGrid.CellType status)
        {
            var mapKey = new MapKey(row, column);
            if(_navigationCells.ContainsKey(mapKey))
            {
                _navigationCells[mapKey] = status;
            }
            else
            {
                _navigationCells.Add(mapKey, status);
            }
        }

        /// <summary>
        /// An unknown cell is recorded as Close on its first read, so lookups outside the map grow
        /// the dictionary.
        /// </summary>
        public MapObjectNavigationGrid.CellType GetNavCellStatus(int row, int column)
        {
            var mapKey = new MapKey(row, column);
            if (!_navigationCells.ContainsKey(mapKey))
            {   
                _navigationCells.Add(mapKey, MapObjectNavigationGrid.CellType.Close);
            }
            return _navigationCells[mapKey];
        }

        /// <summary>
        /// Walks nav rows from m_StartingRow*2 up to (m_StartingRow + m_Rows)*2, exclusive, and
        /// columns the same way. Each nav cell takes the state of its map cell and is Open only if
        /// that cell is walkable and open. For example, with m_StartingRow 0 and m_Rows 10, nav
        /// rows 0 to 19 are set.
        /// </summary>
        public void Init()
        {
            _isInit = true;
            Map map = Map.Instance;

            for(int startRow = map.MapCellsController.m_StartingRow*2; startRow < (map.MapCellsController.m_StartingRow + map.MapCellsController.m_Rows) * 2; startRow++)
            {
                for(int startColumn = map.MapCellsController.m_StartingColumn*2; startColumn < (map.MapCellsController.m_StartingColumn + map.MapCellsController.m_Columns)*2; startColumn++)
                {
                    // Integer division maps nav rows 2k and 2k+1 to map row k.
                    Cell c = NavCell2MapCell2(startRow, startColumn);
                    if (map.MapCellsController.IsWalkable(c.Column, c.Row) && map.MapCellsController.IsOpen(c.Column, c.Row))
                    {
                        SetNavCellStatus(startRow, startColumn, MapObjectNavigationGrid.CellType.Open);
                    }
                    else
                    {
                        SetNavCellStatus(startRow, startColumn, MapObjectNavigationGrid.CellType.Close);
                    }
                }
            }
        }

        /// <summary>
        /// Stamps an object's footprint onto the nav grid, unless the object's map cell belongs to
        /// a location that is not yet open. The footprint is mo.columns*2 by mo.rows*2 nav cells,
        /// starting at nav column x*2 and row y*2. The whole footprint is closed first, then each
        /// entry of the level's NavigationGrid is written at that corner plus the entry's own row
        /// and column offset. For example, an object at x 3, y 4 with 2 columns and 1 row covers
        /// nav columns 6 to 9 and rows 8 to 9.
        /// </summary>
        public void AddOnNavMap(MapObject mo)
        {
            if(!_isInit)
            {
                Init();
            }

            if(!Map.Instance.MapCellsController.IsOpen(mo.x, mo.y))
            {
                return;
            }

            // The nav cell at row y*2, column x*2; the grid entries' offsets are added to it.
            var boCenter = MapMinionNavigation.MapCell2NavCell2(mo.y, mo.x);
            bool objectNavGridIsEmpty = mo.currentLevel.NavigationGrid == null ||
                                        mo.currentLevel.NavigationGrid.ObjectNavCell == null ||
                                        mo.currentLevel.NavigationGrid.ObjectNavCell.Length == 0;
            if (objectNavGridIsEmpty)
            {
                PlaceOnNavMapDefaultValues(mo);
                return;
            }

            //Close non projected cell
            for(int startColumn = mo.x*2; startColumn < mo.x*2 + mo.columns * 2; startColumn++)
            {
                for(int startRow = mo.y*2; startRow < mo.y*2 + mo.rows * 2; startRow++)
                {
                    SetNavCellStatus(startRow, startColumn, MapObjectNavigationGrid.CellType.Close);
                }
            }

            foreach (var obj in mo.currentLevel.NavigationGrid.ObjectNavCell)
            {
                // Open, Door and Spawn are copied as they are; any other type is written as Close.
                MapObjectNavigationGrid.CellType pcs = MapObjectNavigationGrid.CellType.Close;
                if (obj.Type == MapObjectNavigationGrid.CellType.Open)
                {
                    pcs = MapObjectNavigationGrid.CellType.Open;
                }
                else if (obj.Type == MapObjectNavigationGrid.CellType.Door)
                {
                    pcs = MapObjectNavigationGrid.CellType.Door;
                }
                else if (obj.Type == MapObjectNavigationGrid.CellType.Spawn)
                {
                    pcs = MapObjectNavigationGrid.CellType.Spawn;
                }                

                SetNavCellStatus(boCenter.Row + obj.Row, boCenter.Column + obj.Column, pcs);
            }
        }

        /// <summary>
        /// Reopens the whole footprint as Open without rechecking whether the map cells beneath are
        /// walkable, and does nothing when the object's cell is not open.
        /// </summary>
        public void RemoveOnNavMap(MapObject mo)
        {
            if(!_isInit)
            {
                Init();
            }

            if(!Map.Instance.MapCellsController.IsOpen(mo.x, mo.y))
            {
                return;
            }        

            for(int startColumn = mo.x*2; startColumn < mo.x*2 + mo.columns * 2; startColumn++)
            {
                for(int startRow = mo.y*2; startRow < mo.y*2 + mo.rows * 2; startRow++)
                {
                    SetNavCellStatus(startRow, startColumn, MapObjectNavigationGrid.CellType.Open);
                }
            }
        }

        /// <summary>
        /// Used when a level has no nav grid. It closes the whole footprint and stores a matching
        /// all-Close grid on the level, with offsets relative to the footprint corner, adding a
        /// MapObjectNavigationGrid component if there is none. Later adds of this level then take
        /// the regular path.
        /// </summary>
        private void PlaceOnNavMapDefaultValues(MapObject mo)
        {
            if (!Map.Instance.MapCellsController.IsOpen(mo.x, mo.y))
            {
                return;
            }

            List<MapObjectNavigationGrid.NavCell> objNavCell = new List<MapObjectNavigationGrid.NavCell>();
            for (int startColumn = mo.x * 2; startColumn < mo.x * 2 + mo.columns * 2; startColumn++)
            {
                for (int startRow = mo.y * 2; startRow < mo.y * 2 + mo.rows * 2; startRow++)
                {
                    objNavCell.Add(new MapObjectNavigationGrid.NavCell() { Row = startRow - mo.y * 2, Column = startColumn - mo.x * 2, Type = MapObjectNavigationGrid.CellType.Close });
                    SetNavCellStatus(startRow, startColumn, MapObjectNavigationGrid.CellType.Close);
                }
            }

            if (mo.currentLevel.NavigationGrid == null)
            {
                mo.currentLevel.NavigationGrid = mo.currentLevel.gameObject.AddComponent<MapObjectNavigationGrid>();
            }

            mo.currentLevel.NavigationGrid.ObjectNavCell = objNavCell.ToArray();
        }

        /// <summary>
        /// Halves nav coordinates into fractional map cells before converting, so nav row 3, column
        /// 5 goes to map x 2.5, y 1.5.
        /// </summary>
        public static Vector2 NavCell2WorldPosition(float row, float column)
        {
            return Map.Instance.Cell2WorldPosition(column / 2f, row / 2f);
        }

        /// <summary>
        /// C# integer division truncates toward zero, so nav -1 maps to map cell 0, the same as nav
        /// 1.
        /// </summary>
        public static Cell NavCell2MapCell2(int row, int column)
        {
            return new Cell(row/2, column/2);
        }
        
        public static Cell MapCell2NavCell2(int row, int column)
        {
            return new Cell(row * 2, column * 2);
        }

        /// <summary>
        /// Clears the grid and the init flag, so the next add or remove re-runs Init.
        /// </summary>
        void OnDisable()
        {
            _isInit = false;
            _navigationCells.Clear();
        }

        public class Cell
        {
            public Cell(int row, int column)
            {
                Row = row;
                Column = column;
            }

            public int Row { get; private set; }

            public int Column { get; private set; }
        }
    }
}
