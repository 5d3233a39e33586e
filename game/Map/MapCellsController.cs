/*
 * Holds the town's cell grid, recording which map object occupies each cell and which location
 * each cell belongs to. The grid is built once from a serialized array of cell descriptors. Cells
 * live in a dictionary keyed by MapKey(row = y, column = x), so the x, y order of the public
 * methods is swapped whenever a key is built. The other methods answer occupancy, walkability and
 * openness queries. They also search for a free spot to place a decoration, starting near the
 * camera and falling back to the screen corners and the opened darkness parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Map
{
    public partial class MapCellsController
    {
        /// <summary>
        /// Compact serialized cell. The absolute coordinates are packed into one int as |x| +
        /// |y|*256, and the signs go into m_CellQuarter, with bit 0 set for negative x and bit 1
        /// for negative y. The packing holds only while |x| stays below 256. For example, x = -3, y
        /// = 5 gives number 1283 and quarter 1, which decodes back to X = 3 * -1 = -3 and Y = 5 * 1
        /// = 5.
        /// </summary>
        [Serializable]
        public struct MapCellInfoDescr
        {
            [SerializeField] private int m_CellNumber;
            [SerializeField] private byte m_CellQuarter;
            [SerializeField] private bool m_IsUnavailable;
            [SerializeField] private byte m_LocationId;

            public MapCellInfoDescr(int x, int y, bool isUnavailable, byte location)
            {
                m_CellNumber = Mathf.Abs(x) + Mathf.Abs(y)*256;
                // Mathf.Sign returns 1 for zero, so a zero coordinate is stored as positive: sign
                // 1 gives 0 and sign -1 gives 1.
                int sx = (-Mathf.RoundToInt(Mathf.Sign(x)) + 1)/2;
                int sy = (-Mathf.RoundToInt(Mathf.Sign(y)) + 1)/2;
                m_CellQuarter = (byte)(sx + 2*sy);
                m_IsUnavailable = isUnavailable;
                m_LocationId = location;
            }

            private int SignX
            {
                get { return 1 - 2*(m_CellQuarter%2); }
            }

            private int SignY
            {
                get { return 1 - 2*(m_CellQuarter/2); }
            }

            public int X
            {
                get { return (m_CellNumber%256)*SignX; }
            }

            public int Y
            {
                get { return (m_CellNumber/256)*SignY; }
            }

            public bool IsUnavailable
            {
                get { return m_IsUnavailable; }
            }

            public byte LocationId
            {
                get { return m_LocationId; }
            }
        }

        /// <summary>
        /// Per-location group of cells. The List is a reference, so adding to it through a
        /// dictionary copy of this struct still updates the stored group.
        /// </summary>
        public struct LocationCells
        {
            public List<MapCellInfo> _mapCellInfos;

        }

        /// <summary>
        /// Runtime cell state. As a struct it is copied on every read, so changing a cell means
        /// writing a new value back with SetCell.
        /// </summary>
        public struct MapCellInfo
        {
            public MapObject m_MapObject;
            public byte m_LocationId;
            public int x;
            public int y;
        }


        /// <summary>
        /// Keyed by MapKey(y, x) and sized for m_Columns * m_Rows entries, though only cells listed
        /// in the town descriptors exist.
        /// </summary>
        public Dictionary<MapKey, MapCellInfo> m_CellsDictionary;
        public int m_Columns;
        public int m_Rows;
        public int m_StartingColumn;
        public int m_StartingRow;
        public MapObject m_UnavailableCellObject;
        private Map m_Map;


        /// <summary>
        /// Cells grouped by location id. The entries are struct copies made in Init, so later
        /// SetCell calls are not reflected here.
        /// </summary>
        private Dictionary<byte, LocationCells> _locationCellsObjects = new Dictionary<byte, LocationCells>();
        private MapCellInfoDescr[] m_TownCells;


        public MapCellsController(Map map, MapCellInfoDescr[] townCells, int columns, int rows, int startingColumn,
            int startingRow, MapObject unavailableCellObject)
        {
            m_Map = map;
            m_TownCells = townCells;
            m_Columns = columns;
            m_Rows = rows;
            m_StartingColumn = startingColumn;
            m_StartingRow = startingRow;
            m_UnavailableCellObject = unavailableCellObject;

            Init();
        }

        void Init()
        {
            // Builds both lookups from m_TownCells. Unavailable cells hold
            // m_UnavailableCellObject, so they read as occupied; all other cells start empty. A
            // descriptor repeated for the same x, y overwrites the dictionary entry but is added
            // to its location list a second time.
            m_CellsDictionary = new Dictionary<MapKey, MapCellInfo>(m_Columns*m_Rows);
            foreach (MapCellInfoDescr cell in m_TownCells)
            {
                MapCellInfo cellInfo = new MapCellInfo();

                if (cell.IsUnavailable)
                {
                    cellInfo.m_MapObject = m_UnavailableCellObject;
                }
                else
                {
                    cellInfo.m_MapObject = null;
                }
                cellInfo.m_LocationId = cell.LocationId;

                int x = cell.X, y = cell.Y;
                cellInfo.x = x;
                cellInfo.y = y;
                var key = new MapKey(y, x);
                m_CellsDictionary[key] = cellInfo;

                if (_locationCellsObjects.ContainsKey(cell.LocationId))
                {
                    _locationCellsObjects[cell.LocationId]._mapCellInfos.Add(cellInfo);
                }
                else
                {
                    var ld = new LocationCells {_mapCellInfos = new List<MapCellInfo> {cellInfo}};
                    _locationCellsObjects.Add(cell.LocationId, ld);
                }
            }
        }


        /// <summary>
        /// Throws KeyNotFoundException for a cell that is not in the map; call IsCellExisting first
        /// when the cell may lie outside it.
        /// </summary>
        public MapCellInfo GetCell(int x, int y)
        {
            var key = new MapKey(y, x);
            return m_CellsDictionary[key];
        }

        public void SetCell(int x, int y, MapCellInfo cellInfo)
        {
            var key = new MapKey(y, x);

            m_CellsDictionary[key] = cellInfo;
        }

        public bool IsCellExisting(int x, int y)
        {
            var key = new MapKey(y, x);
            MapCellInfo ci;
            return m_CellsDictionary.TryGetValue(key, out ci);
        }

        public bool IsEmpty(int x, int y)
        {
            return GetCell(x, y).m_MapObject == null;
        }

        /// <summary>
        /// A cell is open when its location id is at most the current location id; like GetCell,
        /// this throws for a missing cell.
        /// </summary>
        public bool IsOpen(int x, int y)
        {
            return GetCell(x, y).m_LocationId <= m_Map.LocationsManager.CurrentLocationId;
        }

        /// <summary>
        /// Missing cells are not walkable. An existing cell is walkable when it is empty or when
        /// its object is a ground object or a road.
        /// </summary>
        public bool IsWalkable(int x, int y)
        {
            if (!IsCellExisting(x, y))
                return false;

            MapObject mo = GetCell(x, y).m_MapObject;
            return mo == null || mo.isGroundObject || mo.road;
        }
	
        /// <summary>
        /// Isometric projection of cell coordinates: (1, 0) maps to (0.36, 0.21), (0, 1) maps to
        /// (-0.36, 0.21), and (1, 1) maps to (0, 0.42).
        /// </summary>
        public Vector2 CreateCellByWorldPosition(float x, float y)
        {
            var pos = new Vector2(x*0.36f - y*0.36f, x*0.21f + y*0.21f);
            return pos;
        }

        /// <summary>
        /// Like IsOpen, but it also rejects location 0 and missing cells. The location id is
        /// written through the ref whenever the cell exists, even when the result is false.
        /// </summary>
        private bool IsOpenForBuilding(int x, int y, ref byte m_LocationId)
        {
            if (!IsCellExisting(x, y))
            {
                return false;
            }
            m_LocationId = GetCell(x, y).m_LocationId;
            return m_LocationId <= m_Map.LocationsManager.CurrentLocationId && m_LocationId != 0;
        }


        /// <summary>
        /// Looks for a free area of the given size and returns its cell in pos. It tries, in order:
        /// GetSpaceAroundCell within 20 cells of the cell under the camera; the location of that
        /// cell; the locations under the four screen corners; and finally the current location's
        /// last darkness part. Each GetSpace call also walks back through the opened darkness
        /// parts, so the first hit anywhere wins.
        /// </summary>
        public bool FindFreeSpaceAroundCameraViewCenter(int columns, int rows, out Vector2 pos)
        {
            // Derived from the camera transform; for an unrotated, unscaled camera this is the
            // camera's world position, which is then converted to a cell.
            Vector2 v = -m_Map.mapPanZoom.mapCamera.transform.InverseTransformPoint(Vector3.zero);
            Vector2 v2 = m_Map.World2CellPosition(v.x, v.y);

	        // Shared by the fallbacks below; each corner test overwrites it only when the cell
	        // under that corner exists.
	        byte m_LocationId = 0;
	        if(GetSpaceAroundCell(columns, rows, 20, v2, out pos))
	        {
	            return true;
	        }

	        // GetSpace runs only when the cell under the camera is open for building.
	        if(IsOpenForBuilding(Mathf.RoundToInt(v2.x), Mathf.RoundToInt(v2.y), ref m_LocationId))
	        if(GetSpace(columns, rows, out pos, v2, 0, m_LocationId))
	        {
	            return true;
	        }

	        if(FindLocationInScreenPoint( Screen.width, Screen.height, ref m_LocationId ))
            if(GetSpace(columns, rows, out pos, v2, 0, m_LocationId))
	        {
	            return true;
	        }
	        
	        if(FindLocationInScreenPoint( 0, Screen.height, ref m_LocationId ))
            if(GetSpace(columns, rows, out pos, v2, 0, m_LocationId))
	        {
	            return true;
	        }
	        
	        if(FindLocationInScreenPoint( Screen.width, 0, ref m_LocationId ))
            if(GetSpace(columns, rows, out pos, v2, 0, m_LocationId))
	        {
	            return true;
	        }
	        if(FindLocationInScreenPoint( 0, 0, ref m_LocationId ))
            if(GetSpace(columns, rows, out pos, v2, 0, m_LocationId))
	        {
	            return true;
	        }
	        
	        var darknessPart = m_Map.LocationsManager.GetLastDarknessPart(m_Map.LocationsManager.CurrentLocationId);
	        v2.x = darknessPart.m_CameraPointX;
	        v2.y = darknessPart.m_CameraPointY;
	        // Passing v1 = 1 starts the darkness walk in GetSpace one part lower than the other
	        // calls do.
	        if(GetSpace(columns, rows, out pos, v2, 1, m_Map.LocationsManager.CurrentLocationId))
	        {
	            return true;
	        }

	        return false;
        }

        /// <summary>
        /// Only cells that exist and hold an object block placement; cells outside the map count as
        /// free.
        /// </summary>
        bool CanPlaceBuildInCell(int x, int y, int rows, int columns)
        {
            for (var dy = 0; dy < columns; dy++)
            {
                for (var dx = 0; dx < rows; dx++)
                {
                    int currentY = dy + y;
                    int currentX = dx + x;
                    if (IsCellExisting(currentX, currentY) && !IsEmpty(currentX, currentY))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
	
        bool FindLocationInScreenPoint(int width,int height,ref byte locationId)
        {
            Vector2 screenCenter = m_Map.mapPanZoom.mapCamera.ScreenToWorldPoint(new Vector3(width,height));
            var v2 = m_Map.World2CellPosition(screenCenter.x, screenCenter.y);
            return IsOpenForBuilding(Mathf.RoundToInt(v2.x), Mathf.RoundToInt(v2.y),ref locationId);
        }
	
        /// <summary>
        /// Tries point v in location Location first. It then tries each darkness part's camera
        /// point from index GetAllOpenedLocation() - v1 down to 1, passing that part's id as the
        /// location; index 0 is never tried. For example, with 4 opened locations and v1 = 0, parts
        /// 4, 3, 2 and 1 are tried; with v1 = 1, parts 3, 2 and 1 are tried.
        /// </summary>
        bool GetSpace(int columns, int rows, out Vector2 pos,Vector2 v,int v1,byte Location)
        {
            if(FindFreeSpaceForDecoration(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y),columns, rows,Location, out pos))
            {
                return true;
            }
            for(int i = m_Map.LocationsManager.GetAllOpenedLocation() - v1; i >= 1; --i)
            {
                var currentDarknessPart = m_Map.LocationsManager.Darkness.m_DynamicDarknessParts[i];
                   
                v.x = currentDarknessPart.m_CameraPointX;
                v.y = currentDarknessPart.m_CameraPointY;
                if(FindFreeSpaceForDecoration(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), columns, rows, (byte)currentDarknessPart.m_PartId, out pos))
                {
                    return true;
                }
            }	
            return false;
        }
    }

}
