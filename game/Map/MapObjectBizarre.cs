/*
 * A map object whose footprint is a mask inside its rows × columns box: only cells flagged in
 * m_OccupiedCells are claimed, freed or checked for location. The overrides repeat the base cell
 * loops with that test added and call the same shared meta-action steps, so draw order, placement
 * hooks and road handling are unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Map.Buildings;

namespace Map
{
	public class MapObjectBizarre : MapObject
	{
        /// <summary>
        /// Row-major mask of length rows × columns, where cell (r, c) sits at index r × columns +
        /// c; for example, with 3 columns the cell at row 1, column 2 is index 5. The array must be
        /// at least that long.
        /// </summary>
        [HideInInspector]
        public bool[] m_OccupiedCells;

        /// <summary>
        /// Cells whose flag is false are skipped entirely, so they keep any owner they have,
        /// including ground objects.
        /// </summary>
        public override void SetCells(bool placedBefore, bool replace)
		{
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < columns; c++)
				{
                    if (m_OccupiedCells[r * columns + c])
                    {
                        MapCellsController.MapCellInfo currentCell = map.MapCellsController.GetCell(c + x, r + y);
                        MapObject cellObject = currentCell.m_MapObject;
                        if (cellObject != null && cellObject.isGroundObject)
                        {
                            map.MapObjectsController.mapObjects.Remove(cellObject);
                            cellObject.ClearCells();
                            Destroy(cellObject.gameObject);
                            cellObject = null;
                        }
                        if (cellObject == null || replace)
                        {
                            currentCell.m_MapObject = this;
                            map.MapCellsController.SetCell(c + x, r + y, currentCell);
                        }
                    }					
				}
			}

            SetCellsMetaActions(placedBefore);
        }

        public override void ClearCells()
		{
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < columns; c++)
				{
                    if (m_OccupiedCells[r * columns + c])
                    {
                        MapCellsController.MapCellInfo currentCell = map.MapCellsController.GetCell(c + x, r + y);
                        if (currentCell.m_MapObject == this)
                        {
                            currentCell.m_MapObject = null;
                            map.MapCellsController.SetCell(c + x, r + y, currentCell);
                        }
                    }						
				}
			}

            ClearCellsMetaActions();
        }

        protected override void CheckLocation(byte lastOpenLocationId)
        {
            byte currentLocation = 0;

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    if (m_OccupiedCells[r * columns + c])
                    {
                        byte cellLocation = map.MapCellsController.GetCell(c + x, r + y).m_LocationId;
                        if (cellLocation > currentLocation)
                        {
                            currentLocation = cellLocation;
                        }
                    }
                }
            }

            m_LocationId = currentLocation;
        }

        /// <summary>
        /// Unflagged cells do not count toward the highest id. An object whose flagged cells all
        /// lie in open locations is therefore not Hidden, even if its box reaches into a closed
        /// one.
        /// </summary>
        public override MapObject.GeneralPosition GetGeneralPosition(Map mapInstance, int startX, int startY, byte lastOpenedLocation)
        {
            GeneralPosition position = GeneralPosition.InGame;
            byte currentLocation = 0;

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    if (m_OccupiedCells[r * columns + c])
                    {
                        byte cellLocation = mapInstance.MapCellsController.GetCell(c + startX, r + startY).m_LocationId;
                        if (cellLocation > currentLocation)
                        {
                            currentLocation = cellLocation;
                        }
                    }
                }
            }

            if (currentLocation > lastOpenedLocation)
            {
                position = GeneralPosition.Hidden;
            }
            else if (currentLocation == 0)
            {
                position = GeneralPosition.Unassigned;
            }

            return position;
        }
    }
}
