/*
 * Shows a road-connection sprite at offset (x, y) from its map object only while a road lies next
 * to that spot. OnPlace looks up neighbouring map cells and fades the sprite in when one holds a
 * road, telling that road's building via OnPlaceRoad(false); OnPick fades it out and notifies the
 * neighbour the same way. Both share one tween field, so a new fade stops the previous one. Darken
 * and Lighten tint the sprite and toggle its colliders, while the temporary variants only animate
 * the tint.
 */
using UnityEngine;

namespace Map
{
	public class MapObjectRoadConnection : MonoBehaviour
	{
		public int x;
		public int y;
		public bool alwaysShow = false;

		[System.NonSerialized]
		public tk2dSprite sprite;

		private Tween.Base tween;

		const float m_AnimationTime = 0.70f;

		private void Awake()
		{
			sprite = GetComponent<tk2dSprite>();
			// Connectors start invisible unless alwaysShow is set; OnPlace makes them visible.
			sprite.SetAlpha(alwaysShow ? 1 : 0);
		}

		void OnDestroy()
		{
			// Stopping the fade keeps its callbacks from touching the sprite and game object after
			// destruction.
			if (tween != null)
			{
				tween.Stop();
				tween = null;
			}
		}

		public void OnPick(MapObject mapObject)
		{
			if (tween != null)
			{
				tween.Stop();
			}

			// Without a sprite there is nothing to fade, so the connector is hidden at once.
			if (sprite == null)
			{
				gameObject.SetActive(false);
				return;
			}
			if (!alwaysShow)
			{
				tween =
				Tween.Value(0.2f, 0)
					.From(sprite.GetAlpha())
					.To(0)
					.OnUpdate((f) => sprite.SetAlpha(f))
					.OnComplete(() => gameObject.SetActive(false))
					.Start();
			}
			else
				gameObject.SetActive(true);

			// Only one neighbour cell is checked. An x of 0 steps back along x, otherwise a y of 0
			// steps back along y, otherwise the step is forward along x. For example, an object at
			// (10, 4) with offset (0, 2) checks cell (9, 6).
			int nx = mapObject.x + x;
			int ny = mapObject.y + y;
			if (x == 0)
			{
				nx--;
			}
			else if (y == 0)
			{
				ny--;
			}
			else if (x != 0)
			{
				nx++;
			}
			else if (y != 0)
			{
				ny++;
			}
			var cell = mapObject.map.MapCellsController.GetCell(nx, ny);
			var hasNeighbour = cell.m_MapObject != null && cell.m_MapObject.road;
			if (hasNeighbour)
				if (cell.m_MapObject.building != null && cell.m_MapObject.building is global::Map.Buildings.Road)
					(cell.m_MapObject.building as global::Map.Buildings.Road).OnPlaceRoad(false);
		}

		public void OnPlace(MapObject mapObject)
		{
			int nx = mapObject.x + x;
			int ny = mapObject.y + y;
			bool hasNeighbour = false;
			MapObject neighbourMapObject = null;
			// The side choice matches OnPick, except that when both offsets are nonzero four sides
			// are tried in the order +x, +y, -x, -y, and the first road found becomes
			// neighbourMapObject. For example, an object at (3, 3) with offset (1, 2) tries cells
			// (5, 5), (4, 6), (3, 5) and (4, 4).
			if (x == 0)
			{
				hasNeighbour = CheckSideRoadConnection(mapObject, nx - 1, ny, out neighbourMapObject);
			}
			else if (y == 0)
			{
				hasNeighbour = CheckSideRoadConnection(mapObject, nx, ny - 1, out neighbourMapObject);
			}
			else if (x != 0 || y != 0)
			{
				hasNeighbour = CheckSideRoadConnection(mapObject, nx + 1, ny, out neighbourMapObject)
					|| CheckSideRoadConnection(mapObject, nx, ny + 1, out neighbourMapObject)
					|| CheckSideRoadConnection(mapObject, nx - 1, ny, out neighbourMapObject)
					|| CheckSideRoadConnection(mapObject, nx, ny - 1, out neighbourMapObject);
			}

			if (hasNeighbour)
			{
				if (tween != null)
				{
					tween.Stop();
				}
				gameObject.SetActive(hasNeighbour);
				if (!alwaysShow)
				{
					tween =
					Tween.Value(0.2f, 0)
						.From(sprite.GetAlpha())
						.To(1)
						.OnUpdate((f) => sprite.SetAlpha(f))
						.Start();
				}
				
				((global::Map.Buildings.Road)(object)neighbourMapObject.building).OnPlaceRoad(false);
			}
			else
			{
				// With no road beside it, an active connector is faded out through OnPick, which
				// also notifies the cell that OnPick checks.
				if (gameObject.activeSelf)
				{
					this.OnPick(mapObject);
				}
			}
		}

		/// <summary>
		/// Reports whether the cell at (x, y) holds a map object flagged as road, and returns that
		/// object or null.
		/// </summary>
		private bool CheckSideRoadConnection(MapObject mapObject, int x, int y, out MapObject road)
		{
			var cell = mapObject.map.MapCellsController.GetCell(x, y);
			bool hasNeighbour = cell.m_MapObject != null && cell.m_MapObject.road;
			road = (hasNeighbour) ? cell.m_MapObject : null;
			return hasNeighbour;
		}

		public void Darken()
		{
			if (sprite != null)
			{
				sprite.color = new Color(0.5f, 0.5f, 0.5f);
				foreach (var collider in sprite.polygonCollider2D)
				{
					if (collider != null)
						collider.enabled = false;
				}
			}
		}
		/// <summary>
		/// Animates only the grey level to 0.5; unlike Darken it leaves the colliders as they are
		/// and does not store the tween.
		/// </summary>
		public void DarkenFromTemporaryLighten()
		{
			float newValue = 0.5f;
			if (sprite != null)
			{
				Tween.Value(m_AnimationTime, 0).To(newValue).OnUpdate((val) => { sprite.color = new Color(val, val, val); }).Start();
			}
		}
		public void Lighten()
		{
			if (sprite != null)
			{
				sprite.color = new Color(1, 1, 1);
				foreach (var collider in sprite.polygonCollider2D)
				{
					if (collider != null)
						collider.enabled = true;
				}
			}
		}
		public void TemporaryLighten(float colorComponentValue = 1f)
		{
			if (sprite != null)
			{
				Tween.Value(m_AnimationTime, 0).To(colorComponentValue).OnUpdate((val) => { sprite.color = new Color(val, val, val); }).Start();
			}
		}
	}
}
