using System.Collections.Generic;
using UnityEngine;

namespace Map
{
    public partial class MapCellsController
    {
        /// <summary>
        /// Finds the free footprint of columns x rows nearest to (x, y) whose cells all belong to the
        /// given location, exist, are empty and are open for building. pos is its corner cell.
        /// </summary>
        public bool FindFreeSpaceForDecoration(int x, int y, int columns, int rows, byte location, out Vector2 pos)
        {
            pos = new Vector2(x, y);
            LocationCells cells;
            if (!_locationCellsObjects.TryGetValue(location, out cells) || cells._mapCellInfos == null) return false;

            var candidates = new List<MapCellInfo>(cells._mapCellInfos);
            candidates.Sort((a, b) => SquaredDistance(a, x, y).CompareTo(SquaredDistance(b, x, y)));
            foreach (MapCellInfo cell in candidates)
            {
                if (IsFootprintFree(cell.x, cell.y, columns, rows, location))
                {
                    pos = new Vector2(cell.x, cell.y);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches rings of growing size around center, up to radius cells away, for a free
        /// footprint in any location open for building. pos is its corner cell.
        /// </summary>
        public bool GetSpaceAroundCell(int columns, int rows, int radius, Vector2 center, out Vector2 pos)
        {
            int cx = Mathf.RoundToInt(center.x), cy = Mathf.RoundToInt(center.y);
            pos = new Vector2(cx, cy);
            for (int r = 0; r <= radius; r++)
            {
                for (int dy = -r; dy <= r; dy++)
                {
                    for (int dx = -r; dx <= r; dx++)
                    {
                        // Only the ring itself; inner cells were tried with a smaller r.
                        if (Mathf.Abs(dx) != r && Mathf.Abs(dy) != r) continue;
                        if (IsFootprintFree(cx + dx, cy + dy, columns, rows, null))
                        {
                            pos = new Vector2(cx + dx, cy + dy);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        static int SquaredDistance(MapCellInfo cell, int x, int y)
        {
            return (cell.x - x) * (cell.x - x) + (cell.y - y) * (cell.y - y);
        }

        /// <summary>With a location given, every cell must lie in it; otherwise in any open location.</summary>
        bool IsFootprintFree(int x, int y, int columns, int rows, byte? location)
        {
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    byte cellLocation = 0;
                    if (!IsOpenForBuilding(x + c, y + r, ref cellLocation) || !IsEmpty(x + c, y + r)) return false;
                    if (location.HasValue && cellLocation != location.Value) return false;
                }
            }
            return true;
        }
    }
}
