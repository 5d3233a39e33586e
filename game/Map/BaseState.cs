/*
 * Shared helpers for the minion movement states: finding a typed grid cell around a map object,
 * picking a random eligible map object, choosing one greedy step toward a target, and setting
 * depth from a cell. The states derive from BaseState and call FindPathCell once per step, then
 * UpdateOrder when a move completes. The nav cell status read here is the same status the states
 * close and reopen through MapMinionNavigation, so cells held by other minions are skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Map
{
    public abstract class BaseState
	{
		protected BaseState()
		{
			
		}

		/// <summary>
		/// Converts the target's (y, x) map cell to a nav cell and returns the first ObjectNavCell
		/// of the given type, offset by that start cell. Returns null if no cell matches, and
		/// throws when the target, its level or the level's grid is missing.
		/// </summary>
		protected static Cell GetTargetPosition(MapObject target, MapObjectNavigationGrid.CellType type)
		{
			if (target == null || target.currentLevel == null)
			{
				throw new ArgumentException("Target map object can't be null");
			}
			
			if (target.currentLevel.NavigationGrid == null)
			{
				throw new ArgumentException(string.Format("Target map object - {0} must be have navigation grid", target.name));
			}
			
			var startCell = MapMinionNavigation.MapCell2NavCell2(target.y, target.x);

			foreach (MapObjectNavigationGrid.NavCell navCell in target.currentLevel.NavigationGrid.ObjectNavCell)
			{
				if (navCell.Type == type)
				{
					return new Cell(navCell.Row + startCell.Row, navCell.Column + startCell.Column);
				}
			}

			return null;
		}

		public void UpdateOrder(Transform minion, int row, int column)
		{
			// Depth from cell: row 10, column 20 gives order 870 and z = -0.87. A larger row plus
			// column gives a z closer to zero.
			int order = 900 - (row + column);
			var pos = minion.localPosition;
			pos.z = -order / 1000F;
			minion.localPosition = pos;
		}

		/// <summary>
		/// Collects each map object that passes every filter below and picks one with
		/// Misc.GetRandom, or returns null when none pass. A null or empty identifier means no
		/// identifier filter.
		/// </summary>
		protected static MapObject FindMapObject(bool findWithDoor = false, MapObject excludeObject = null, string identifier = null)
		{
			var objects = new List<MapObject>();
			
			foreach (MapObject mapObject in Singleton<Map>.Instance.MapObjectsController.mapObjects)
			{
				if (findWithDoor && !mapObject.hasDoor)
				{
					continue;
				}

				if (!string.IsNullOrEmpty(identifier)
					&& mapObject.identifier != identifier)
				{
					continue;
				}

				if (mapObject.upgrade.Upgrading())
				{
					continue;
				}

				if (mapObject.newCreated)
				{
					continue;
				}

				if (mapObject.road)
				{
					continue;
				}

				if (mapObject.IsInClosedLocation(Singleton<Map>.Instance.LocationsManager.CurrentLocationId))
				{
					continue;
				}
				
				if (excludeObject != null && mapObject.Equals(excludeObject))
				{
					continue;
				}

				if (mapObject == Singleton<Map>.Instance.MapObjectsController.movingObject)
				{
					continue;
				}

				if (mapObject.isGroundObject)
				{
					continue;
				}

				objects.Add(mapObject);
			}

			return objects.Count == 0 ? null : Misc.GetRandom(objects);
		}

		public static Cell[] CreateAroundCells(int row, int column)
		{
			// Only the four edge neighbours are produced, so diagonal steps never happen.
			return new Cell[]
			{
				new Cell(row, column - 1),// LEFT CELL
				new Cell(row, column + 1),// RIGHT CELL
				new Cell(row - 1, column),// TOP CELL
				new Cell(row + 1, column)// BOTTOM CELL
			};
		}
		
		/// <summary>
		/// Greedy single step. If the target is one of the four neighbours, that cell is returned.
		/// Otherwise it returns the allowed neighbour with the smallest squared distance to the
		/// target, or null when every neighbour is excluded, out of bounds or not open.
		/// </summary>
		public static Cell FindPathCell(int row, int column, int targetRow, int targetColumn, List<Cell> excludePathCells = null, bool forceCloseCell = false)
		{
			var aroundCells = CreateAroundCells(row, column);

			double min = Int32.MaxValue;
			Cell result = null;

			foreach (Cell cell in aroundCells)
			{
				// This test runs before the exclusion, bounds and status tests, so an adjacent
				// target is returned even when its cell is closed.
				if (targetRow == cell.Row && cell.Column == targetColumn)
				{
					return cell;
				}
				
				if (excludePathCells != null && excludePathCells.Contains(cell))
				{
					continue;
				}

				// The bounds are the cells controller's starting row and column, and those plus
				// the row and column counts, all multiplied by 2.
				if (cell.Row < Singleton<Map>.Instance.MapCellsController.m_StartingRow * 2
				    || cell.Column < Singleton<Map>.Instance.MapCellsController.m_StartingColumn * 2)
				{
					continue;
				}

				if (cell.Row > (Singleton<Map>.Instance.MapCellsController.m_StartingRow + Singleton<Map>.Instance.MapCellsController.m_Rows) * 2
				    || cell.Column > (Singleton<Map>.Instance.MapCellsController.m_StartingColumn + Singleton<Map>.Instance.MapCellsController.m_Columns) * 2)
				{
					continue;
				}

				// With forceCloseCell set, cells that are not open still count as candidates.
				if (Singleton<MapMinionNavigation>.Instance.GetNavCellStatus(cell.Row, cell.Column) !=
				    MapObjectNavigationGrid.CellType.Open && !forceCloseCell)
				{
					continue;
				}

				// Squared distances of whole cells differ by at least 1, and the added 0.01 to
				// 0.099 is smaller, so the noise only breaks ties at random. From (5,5) to (5,8),
				// (5,6) scores 4, (4,5) and (6,5) score 10, and (5,4) scores 16, so (5,6) wins.
				double g = Heuristic(cell.Row, cell.Column, targetRow, targetColumn) + GetMagicNumber();

				if (g < min)
				{
					min = g;
					result = cell;
				}
			}

			return result;
		}
		
		private static double Heuristic(int minionX, int minionY, int targetX, int targetY)
		{
			return Math.Pow((double)(targetX - minionX), 2) + Math.Pow((double)(targetY - minionY), 2);
		}
		
		private static double GetMagicNumber()
		{
			return Random.Range(0.01f, 0.099f);
		}
		
		public class Cell
		{
			public Cell(int row, int column)
			{
				Row = row;
				Column = column;
			}
			
			public int Row { get; set; }
			public int Column { get; set; }

			/// <summary>
			/// Two cells are equal when row and column match. List.Contains and Remove in the
			/// states rely on this.
			/// </summary>
			public override bool Equals(object obj)
			{
				var cell = obj as Cell;

				if (cell == null)
				{
					return false;
				}

				return Row == cell.Row && cell.Column == Column;
			}
		}
	}
}
