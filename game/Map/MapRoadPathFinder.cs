/*
 * Runs A* over road cells to test whether two map points are joined by road. Grid nodes hold
 * offsets from the starting column and row rather than absolute coordinates. HasPath and
 * IsRoadConnectable therefore subtract the starting offsets, Search expects offsets already, and
 * SearchRoads adds the offsets back to look up the map objects along a path.
 */
using Pathfinding;
using System.Collections.Generic;
using System.Linq;

namespace Map
{
    public class MapRoadPathFinder
    {
        private readonly Map map;
        private readonly PathNodeRoad[,] grid;
        private readonly SpatialAStar<PathNodeRoad, Map> aStar;

        public MapRoadPathFinder(Map map)
        {
            this.map = map;
            grid = new PathNodeRoad[map.MapCellsController.m_Columns, map.MapCellsController.m_Rows];
            for (int i = 0; i < map.MapCellsController.m_Columns; ++i)
            {
                for (int j = 0; j < map.MapCellsController.m_Rows; ++j)
                    grid[i, j] = new PathNodeRoad { x = i, y = j };
            }
            aStar = new SpatialAStar<PathNodeRoad, Map>(grid);
        }

        public LinkedList<PathNodeRoad> Search(int startX, int startY, int endX, int endY)
        {
            return aStar.Search(startX, startY, endX, endY, map);
        }

        public List<MapObject> SearchRoads(int startX, int startY, int endX, int endY)
        {
            var path = Search(startX, startY, endX, endY);
            // Converts each node's offsets back to an absolute cell and returns that cell's
            // object, in path order.
            return path.Select(s => map.MapCellsController.GetCell(map.MapCellsController.m_StartingColumn + s.x,
            map.MapCellsController.m_StartingRow + s.y).m_MapObject).ToList();
        }

        public bool HasPath(int startX, int startY, int endX, int endY)
        {
            var path = aStar.Search(-map.MapCellsController.m_StartingColumn + startX, -map.MapCellsController.m_StartingRow + startY,
                -map.MapCellsController.m_StartingColumn + endX, -map.MapCellsController.m_StartingRow + endY, map);
            // Both a null result and an empty path count as no path.
            return path != null && path.Count != 0;
        }

        public bool IsRoadConnectable(int x, int y)
        {
            // Uses the same walkability rule as the search, so a point accepted here is one the
            // search can step on.
            return grid[x - map.MapCellsController.m_StartingColumn, y - map.MapCellsController.m_StartingRow].IsWalkable(map) > 0.0f;
        }

        public class PathNodeRoad : IPathNode<Map>
        {
            public int x;
            public int y;

            /// <summary>
            /// Road cells are walkable. A cell of a hasPassage object is walkable where its current
            /// level marks it so, indexed by row and column relative to the object's origin. Cells
            /// outside the map and all others are blocked.
            /// </summary>
            public float IsWalkable(Map map)
            {
                int colmnPlusStart = map.MapCellsController.m_StartingColumn + x;
                int rowPlusStart = map.MapCellsController.m_StartingRow + y;
                if (!map.MapCellsController.IsCellExisting(colmnPlusStart, rowPlusStart))
                    return 0.0f;

                var o = map.MapCellsController.GetCell(colmnPlusStart, rowPlusStart).m_MapObject;

                if (o != null)
                    if (o.road)
                        return 1.0f;

                if (o != null && o.hasPassage)
                    if (o.currentLevel.IsMapCellWalkable(rowPlusStart - o.y, colmnPlusStart - o.x))
                        return 1.0f;

                return 0.0f;
            }

            public bool CanPassDiagonally(Map map)
            {
                return false;
            }
        }
    }
}
