/*
 * Holds a map object's navigation data at twice the map resolution, so each map cell covers a 2x2
 * block of nav cells. Any type other than Close counts as walkable.
 */
namespace Map
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MapObjectNavigationGrid : MonoBehaviour
    {
        [HideInInspector]
        public NavCell[] ObjectNavCell;

        /// <summary>
        /// Fills the grid only when it is empty, reading columns and rows from a MapObject in the
        /// parent chain. All cells start Close and are added column by column: 2 columns by 3 rows
        /// gives 4 * 6 = 24 cells.
        /// </summary>
        public void CreateNavCells()
        {
            if ((ObjectNavCell == null) || (ObjectNavCell.Length == 0))
            {
                List<NavCell> list = new List<NavCell>();
                MapObject componentInParent = base.transform.GetComponentInParent<MapObject>();
                for (int i = 0; i < (componentInParent.columns * 2); i++)
                {
                    for (int j = 0; j < (componentInParent.rows * 2); j++)
                    {
                        list.Add(new NavCell { 
                            Row = j,
                            Column = i,
                            Type = CellType.Close
                        });
                    }
                }
                this.ObjectNavCell = list.ToArray();
            }
        }

        /// <summary>
        /// Scans linearly for the top-left (2r, 2c) or bottom-right (2r+1, 2c+1) cell of the map
        /// cell's block; row 1, column 2 checks (2, 4) and (3, 5). The other two cells are not
        /// checked, and no match returns false.
        /// </summary>
        public bool IsMapCellWalkable(int row, int column)
        {
            int navRow = row * 2;
            int navColumn = column * 2;
            for (int i = 0; i < this.ObjectNavCell.Length; i++)
            {
                if (this.ObjectNavCell[i].Row == navRow && this.ObjectNavCell[i].Column == navColumn && this.ObjectNavCell[i].Type != CellType.Close)
                {
                    return true;
                }
                if (this.ObjectNavCell[i].Row == navRow + 1 && this.ObjectNavCell[i].Column == navColumn + 1 && this.ObjectNavCell[i].Type != CellType.Close)
                {
                    return true;
                }
            }
            return false;
        }

        [Serializable]
        public enum CellType
        {
            Close,
            Open,
            Door,
            Spawn
        }

        [Serializable]
        public struct NavCell
        {
            [SerializeField]
            public int Row;
            [SerializeField]
            public int Column;
            [SerializeField]
            public MapObjectNavigationGrid.CellType Type;
        }
    }
}
