/*
 * Wraps an A* search over every map cell for general movement, with each cell's weight read live
 * from the map. The grid holds one PathNode per cell, stored at offsets from the starting column
 * and row while the node keeps absolute coordinates. Search converts absolute start and end points
 * into those offsets before searching.
 */
using System.Collections.Generic;
using Pathfinding;

namespace Map
{
    public class MapPathFinder
    {
        private readonly Map map;
        private readonly PathNode[,] grid;
        private readonly SpatialAStar<PathNode, Map> aStar;

        public MapPathFinder(Map map)
        {
            this.map = map;
            grid = new PathNode[map.MapCellsController.m_Columns, map.MapCellsController.m_Rows];
            // The grid is indexed relative to the starting column and row, while each node keeps
            // its absolute cell coordinates.
            for (int i = map.MapCellsController.m_StartingColumn; i < map.MapCellsController.m_StartingColumn + map.MapCellsController.m_Columns; ++i)
                for (int j = map.MapCellsController.m_StartingRow; j < map.MapCellsController.m_StartingRow + map.MapCellsController.m_Rows; ++j)
                    grid[i - map.MapCellsController.m_StartingColumn, j - map.MapCellsController.m_StartingRow] = new PathNode {x = i, y = j};
            aStar = new SpatialAStar<PathNode, Map>(grid);
        }

        public LinkedList<PathNode> Search(int startX, int startY, int endX, int endY)
        {
            int sc = map.MapCellsController.m_StartingColumn;
            int sr = map.MapCellsController.m_StartingRow;
            // Example: starting column -5 and startX 2 give grid column 7.
            return aStar.Search(startX - sc, startY - sr, endX - sc, endY - sr, map);
        }

        public class PathNode : IPathNode<Map>
        {
            public int x;
            public int y;

            /// <summary>
            /// Returns the value handed to the search, where 0 blocks the cell. Empty cells give 1,
            /// ground objects 2 and roads 0.5. Any other object blocks the cell, as do navigation
            /// cells marked Close and cells that are not open.
            /// </summary>
            public float IsWalkable(Map map)
            {
                // A cell marked Close in the minion navigation grid is treated as blocked, as is
                // any cell the cells controller reports as not open.
                if (Singleton<MapMinionNavigation>.Instance.GetNavCellStatus(x, y) == MapObjectNavigationGrid.CellType.Close ||
                    !map.MapCellsController.IsOpen(x, y))
                    return 0.0f;

                var o = map.MapCellsController.GetCell(x, y).m_MapObject;
                if (o == null)
                    return 1.0f;
                
                if (o.isGroundObject)
                    return 2.0f;
                
                if (o.road)
                    return 0.5f;
                
                return 0.0f;
            }

            /// <summary>
            /// Stricter rule in which only road cells are passable, with weight 1.
            /// </summary>
            public float IsWalkable2(Map map)
            {
                var o = map.MapCellsController.GetCell(x, y).m_MapObject;

                if (o != null && o.road)
                    return 1.0f;

                return 0.0f;
            }

            public bool CanPassDiagonally(Map map)
            {
                var o = map.MapCellsController.GetCell(x, y).m_MapObject;
                // Diagonal moves are allowed through empty cells, ground objects, roads and
                // objects whose identifier starts with "tree".
                return o == null || o.isGroundObject || o.road || o.identifier.StartsWith("tree");
            }
        }
    }
}
