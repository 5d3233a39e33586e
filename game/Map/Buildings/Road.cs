/*
 * Picks and renders road sprites on the cell grid from each road's connections to neighbouring
 * cells. UpdateRoad builds a sprite name from a four-bit side mask, adds an optional four-bit
 * corner suffix through GetUsingCorners and UpdateCorners, asks Connectable about each neighbour
 * cell, and can re-render neighbours through UpdateNeighbor. While the road is picked and dragged,
 * the saved cell fields remember the last previewed cell, so UpdateNeighborRoads can re-render
 * that cell's neighbours once the road leaves it. CreateNewNeighborRoad extends a road by buying a
 * copy of it in an empty adjacent cell.
 */
using UnityEngine;
using Game;

namespace Map.Buildings
{
	public class Road : Base
	{
		/// <summary>
		/// Sprite name stem; UpdateRoad appends the side mask and corner suffix to it, and a
		/// blocked or off-grid drag preview uses prefix + "0000".
		/// </summary>
		public string prefix;
		/// <summary>
		/// True only while savedCellX/savedCellY hold a cell whose neighbours may still show a
		/// connection to this road; UpdateNeighborRoads does nothing when it is false.
		/// </summary>
		private bool hasSavedCell = false;
		private int savedCellX = -1;
		private int savedCellY = -1;

		/// <summary>
		/// Prefers to continue a straight line. If the same road type lies at y-1 and y+1 is empty,
		/// it extends to y+1, and the mirror case extends to y-1; this is checked only when y is
		/// off the grid's outer rows. For example, a road at (5,5) with the same road at (5,4) and
		/// nothing at (5,6) places the new one at (5,6). Nothing is bought when no cell is chosen.
		/// </summary>
		public void CreateNewNeighborRoad()
		{
			Map map = this.mapObject.map;
			MapObject gameObject = map.MapObjectsController.FindObject(this.mapObject.identifier);
			// Affordability is checked against the first level cost of this object type before any
			// cell is searched.
			if(gameObject.GetFirstLevel().cost.IsAffordable(1))
			{
				int x = this.mapObject.x;
				int y = this.mapObject.y;
				if(this.mapObject.y > map.MapCellsController.m_StartingRow && this.mapObject.y < map.MapCellsController.m_StartingRow + map.MapCellsController.m_Rows - 1)
				{
					MapObject cellLeft = map.MapCellsController.GetCell(this.mapObject.x, this.mapObject.y - 1).m_MapObject;
					if(cellLeft != null && cellLeft.identifier == this.mapObject.identifier)
					{
						if(map.MapCellsController.GetCell(this.mapObject.x, this.mapObject.y + 1).m_MapObject == null)
						{
							y = this.mapObject.y + 1;
						}
					}
					else
					{
						MapObject cellRight = map.MapCellsController.GetCell(this.mapObject.x, this.mapObject.y + 1).m_MapObject;
						if(cellRight != null && cellRight.identifier == this.mapObject.identifier)
						{
							if(map.MapCellsController.GetCell(this.mapObject.x, this.mapObject.y - 1).m_MapObject == null)
							{
								y = this.mapObject.y - 1;
							}
						}
					}
				}
				// Runs only when the row check above left y unchanged, so a y extension wins over
				// any x choice.
				if(y == this.mapObject.y && this.mapObject.x > map.MapCellsController.m_StartingColumn && this.mapObject.x < map.MapCellsController.m_StartingColumn + map.MapCellsController.m_Columns - 1)
				{
					MapObject cellUp = map.MapCellsController.GetCell(this.mapObject.x - 1, this.mapObject.y).m_MapObject;
					if(cellUp != null && cellUp.identifier == this.mapObject.identifier
						&& map.MapCellsController.GetCell(this.mapObject.x + 1, this.mapObject.y).m_MapObject == null)
					{
						x = this.mapObject.x + 1;
					}
					else
					{
						MapObject cellDown = map.MapCellsController.GetCell(this.mapObject.x + 1, this.mapObject.y).m_MapObject;
						if(cellDown != null && cellDown.identifier == this.mapObject.identifier
							&& map.MapCellsController.GetCell(this.mapObject.x - 1, this.mapObject.y).m_MapObject == null)
						{
							x = this.mapObject.x - 1;
						}
						else
						{
							// When there is no straight continuation, the first empty cell in the
							// order y-1, y+1, x-1, x+1 is chosen.
							if(this.mapObject.y > map.MapCellsController.m_StartingRow && map.MapCellsController.GetCell(this.mapObject.x, this.mapObject.y - 1).m_MapObject == null)
							{
								y = this.mapObject.y - 1;
							}
							else 	if(this.mapObject.y < map.MapCellsController.m_StartingRow + map.MapCellsController.m_Rows - 1 && map.MapCellsController.GetCell(this.mapObject.x, this.mapObject.y + 1).m_MapObject == null)
							{
								y = this.mapObject.y + 1;
							}
							else 	if(map.MapCellsController.GetCell(this.mapObject.x - 1, this.mapObject.y).m_MapObject == null)
							{
								x = this.mapObject.x - 1;
							}
							else 	if(map.MapCellsController.GetCell(this.mapObject.x + 1, this.mapObject.y).m_MapObject == null)
							{
								x = this.mapObject.x + 1;
							}
						}
					}
				}
				// x and y still equal the road's own cell when every candidate was occupied or out
				// of range.
				if(x != this.mapObject.x || y != this.mapObject.y)
				{
					// The purchase is started before the object is added at the chosen cell.
					map.StartPurchaseProcess(gameObject.identifier);
					map.MapObjectsController.AddObject(gameObject, x, y);
				}
			}
		}

		public override bool OnSelect()
		{
			base.OnSelect();
			SoundManager.PlaySFX("building_road_select");
			return true;
		}

		public override void OnUnselect()
		{
			base.OnUnselect();
			UpdateNeighborRoads(mapObject.x, mapObject.y);
		}

		/// <summary>
		/// Restores the neighbours of any earlier preview, then remembers the cell the road was
		/// picked from, so the first drag refreshes the neighbours it leaves.
		/// </summary>
		public override void OnPick()
		{
			UpdateNeighborRoads(savedCellX, savedCellY);
			savedCellX = mapObject.x;
			savedCellY = mapObject.y;
			hasSavedCell = true;
		}

		/// <summary>
		/// Each drag step first restores the neighbours of the last previewed cell. For an
		/// existing, empty inner cell, it briefly writes this object into the cell so neighbouring
		/// roads, re-rendered through UpdateRoad(true, ...), see it as connectable. It then empties
		/// the cell again and records it as the new saved cell. Otherwise the road shows its
		/// unconnected sprite and no cell is saved.
		/// </summary>
		public override void OnDrag(int x, int y)
		{
			UpdateNeighborRoads(savedCellX, savedCellY);
			hasSavedCell = false;
			Map map = mapObject.map;
			bool existing = map.MapCellsController.IsCellExisting(x, y);

			if (existing)
			{
				MapCellsController.MapCellInfo info = map.MapCellsController.GetCell(x, y);

				if(x > map.MapCellsController.m_StartingColumn && x < map.MapCellsController.m_StartingColumn + map.MapCellsController.m_Columns -1
					&& y > map.MapCellsController.m_StartingRow && y < map.MapCellsController.m_StartingRow + map.MapCellsController.m_Rows -1
					&& info.m_MapObject == null)
				{
					// The temporary occupancy must be in place before UpdateRoad, because
					// neighbouring roads call Connectable on this cell when they recompute.
					info.m_MapObject = mapObject;
					map.MapCellsController.SetCell(x, y, info);
					UpdateRoad(true, x, y);
					info.m_MapObject = null;
					map.MapCellsController.SetCell(x, y, info);
					savedCellX = x;
					savedCellY = y;
					hasSavedCell = true;
				}
				else
				{
					mapObject.currentLevel.sprites[0].SetSprite(prefix + "0000");
				}
			}
			else
			{
				mapObject.currentLevel.sprites[0].SetSprite(prefix + "0000");
			}
		}

		/// <summary>
		/// Restores the neighbours of the last preview cell, then renders the road at its placed
		/// cell and re-renders its connectable neighbours.
		/// </summary>
		public override void OnPlace()
		{
			UpdateNeighborRoads(savedCellX, savedCellY);
			hasSavedCell = false;
			OnPlaceRoad(true);
		}

		public override void OnRemove()
		{
			UpdateNeighborRoads(savedCellX, savedCellY);
			hasSavedCell = false;
		}

		/// <summary>
		/// Roads on the grid's outer ring of rows or columns are not re-rendered here, which keeps
		/// every neighbour lookup in UpdateRoad inside the grid.
		/// </summary>
		public void OnPlaceRoad(bool updateNeighbors)
		{
			if(mapObject.x > mapObject.map.MapCellsController.m_StartingColumn && mapObject.x < mapObject.map.MapCellsController.m_StartingColumn + mapObject.map.MapCellsController.m_Columns - 1
				&& mapObject.y > mapObject.map.MapCellsController.m_StartingRow && mapObject.y < mapObject.map.MapCellsController.m_StartingRow + mapObject.map.MapCellsController.m_Rows - 1)
				UpdateRoad(updateNeighbors, mapObject.x, mapObject.y);
		}

		/// <summary>
		/// Refreshes all eight cells around a previously previewed cell, sides first and then
		/// diagonals; it skips cells on the outer ring.
		/// </summary>
		private void UpdateNeighborRoads(int x, int y)
		{
			Map map = mapObject.map;

			if(!hasSavedCell)
				return;

			if(x > map.MapCellsController.m_StartingColumn && x < map.MapCellsController.m_StartingColumn + map.MapCellsController.m_Columns - 1
				&& y > map.MapCellsController.m_StartingRow && y < map.MapCellsController.m_StartingRow + map.MapCellsController.m_Rows - 1)
			{
				MapObject neighbor;
				if((neighbor = Connectable(x+1, y)) != null) UpdateNeighbor(neighbor);
				if((neighbor = Connectable(x, y-1)) != null) UpdateNeighbor(neighbor);
				if((neighbor = Connectable(x-1, y)) != null) UpdateNeighbor(neighbor);
				if((neighbor = Connectable(x, y+1)) != null) UpdateNeighbor(neighbor);
				if((neighbor = Connectable(x+1, y+1)) != null) UpdateNeighbor(neighbor);
				if((neighbor = Connectable(x+1, y-1)) != null) UpdateNeighbor(neighbor);
				if((neighbor = Connectable(x-1, y-1)) != null) UpdateNeighbor(neighbor);
				if((neighbor = Connectable(x-1, y+1)) != null) UpdateNeighbor(neighbor);
			}
		}

		/// <summary>
		/// Builds the side mask: 8 for (x+1,y), 4 for (x,y-1), 2 for (x-1,y) and 1 for (x,y+1).
		/// With roads at (x+1,y) and (x,y-1) the mask is 12, giving prefix + "1100";
		/// GetUsingCorners(12) allows only the (x+1,y-1) corner, so a road there adds "_0100". When
		/// updateNeighbors is true, each connected side neighbour is re-rendered too.
		/// </summary>
		private void UpdateRoad(bool updateNeighbors, int x, int y)
		{
			MapObject neighbor;
			int calculation = 0;


			if((calculation & 8) == 0)
			{
				if((neighbor = Connectable(x+1, y)) != null)
				{
					calculation += 8;
					if(updateNeighbors) UpdateNeighbor(neighbor);
				}
			}

			if((calculation & 4) == 0)
			{
				if((neighbor = Connectable(x, y-1)) != null)
				{
					calculation += 4;
					if(updateNeighbors) UpdateNeighbor(neighbor);
				}
			}

			if((calculation & 2) == 0)
			{
				if((neighbor = Connectable(x-1, y)) != null)
				{
					calculation += 2;
					if(updateNeighbors) UpdateNeighbor(neighbor);
				}
			}

			if((calculation & 1) == 0)
			{
				if((neighbor = Connectable(x, y+1)) != null)
				{
					calculation += 1;
					if(updateNeighbors) UpdateNeighbor(neighbor);
				}
			}

			// Convert.ToString(value, 2) drops leading zeros, so PadLeft keeps the name at four
			// digits; for example, 3 becomes "0011".
			string val = prefix + System.Convert.ToString(calculation, 2).PadLeft(4,'0');
			string sep = UpdateCorners(updateNeighbors, x, y, GetUsingCorners(calculation));

			if(sep != string.Empty) val += sep;
			mapObject.currentLevel.sprites[0].SetSprite(val);
		}

		/// <summary>
		/// Uses the same scheme for diagonals: 8 for (x+1,y+1), 4 for (x+1,y-1), 2 for (x-1,y-1)
		/// and 1 for (x-1,y+1). Only corners set in the corners mask are looked up. Returns an
		/// empty string when no allowed corner connects, so plain side sprites get no suffix.
		/// </summary>
		private string UpdateCorners(bool updateNeighbors, int x, int y, int corners)
		{
			MapObject neighbor;
			int calculation = 0;

			if((calculation & 8) == 0 && (corners & 8) != 0)
			{
				if((neighbor = Connectable(x+1, y+1)) != null)
				{
					calculation += 8;
					if(updateNeighbors) UpdateNeighbor(neighbor);
				}
			}

			if((calculation & 4) == 0 && (corners & 4) != 0)
			{
				if((neighbor = Connectable(x+1, y-1)) != null)
				{
					calculation += 4;
					if(updateNeighbors) UpdateNeighbor(neighbor);
				}
			}

			if((calculation & 2) == 0 && (corners & 2) != 0)
			{
				if((neighbor = Connectable(x-1, y-1)) != null)
				{
					calculation += 2;
					if(updateNeighbors) UpdateNeighbor(neighbor);
				}
			}

			if((calculation & 1) == 0 && (corners & 1) != 0)
			{
				if((neighbor = Connectable(x-1, y+1)) != null)
				{
					calculation += 1;
					if(updateNeighbors) UpdateNeighbor(neighbor);
				}
			}

			if(calculation == 0)
				return string.Empty;
			return "_" + System.Convert.ToString(calculation, 2).PadLeft(4,'0');
		}

		/// <summary>
		/// Maps a side mask to the corners whose two adjacent sides are both connected; masks
		/// without two adjacent sides, such as 5 or 10, give 0. For example, 7 (sides y-1, x-1 and
		/// y+1) gives 3, the corners (x-1,y-1) and (x-1,y+1).
		/// </summary>
		private int GetUsingCorners(int num)
		{
			int calculation = 0;
			switch (num)
			{
			case 3:
				{
					calculation = 1;
					break;
				}
			case 6:
				{
					calculation = 2;
					break;
				}
			case 12:
				{
					calculation = 4;
					break;
				}
			case 9:
				{
					calculation = 8;
					break;
				}
			case 7:
				{
					calculation = 3;
					break;
				}
			case 11:
				{
					calculation = 9;
					break;
				}
			case 13:
				{
					calculation = 12;
					break;
				}
			case 14:
				{
					calculation = 6;
					break;
				}
			case 15:
				{
					calculation = 15;
					break;
				}
			}
			return calculation;
		}

		/// <summary>
		/// Returns the object in (x, y) if this road may connect to it. Any two objects whose
		/// identifiers start with "road" connect. Other objects connect only if they have road
		/// connections, are not broken below level 1, and one connection offset added to their
		/// origin lands exactly on (x, y), so only that cell of a larger building counts.
		/// </summary>
		private MapObject Connectable(int x, int y)
		{
			MapObject info = mapObject.map.MapCellsController.GetCell(x, y).m_MapObject;
			if(info == null) return null;
			if(info.identifier.StartsWith("road") && mapObject.identifier.StartsWith("road"))
				return info;

			if(info.roadConnections == null || info.roadConnections.Length == 0)
				return null;

			if(info.broken && info.currentLevel.level < 1)
				return null;

			foreach(MapObjectRoadConnection conn in info.roadConnections)
			{
				if(info.x + conn.x == x && info.y + conn.y == y)
				{
					return info;
				}
			}

			return null;
		}

		/// <summary>
		/// Roads are re-rendered with updateNeighbors false, so a neighbour's refresh does not
		/// cascade back across the network. Other buildings with road connections re-run OnPlace on
		/// each connection, except while they are moving or are broken at level 0.
		/// </summary>
		private void UpdateNeighbor(MapObject o)
		{
			if(o.building != null && o.building is Road)
			{
				((Road)o.building).OnPlaceRoad(false);
			}
			else if (o.roadConnections != null)
			{
				if(o.move.Moving() == false)
				{
					if(o.broken && o.currentLevel.level == 0)
					{
					}
					else
					{
						foreach(var val in o.roadConnections)
						{
							val.OnPlace(o);
						}
					}
				}
			}
		}
	}
}
