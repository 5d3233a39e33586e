/*
 * When it starts, this trims a prefab's full grid of edge sprites down to the size of the map
 * object it belongs to. mapObject must be set before Start runs, since Start reads its rows and
 * columns.
 */
using UnityEngine;

namespace Map
{
	public class MapObjectUpgrade : MonoBehaviour
	{
		[System.NonSerialized]
		public MapObject mapObject;
		public tk2dSprite[] columnSprites;
		public tk2dSprite[] rowSprites;
		public tk2dSprite[] columnSpritesBack;
		public tk2dSprite[] rowSpritesBack;
		public tk2dSprite[] sprites;

		public void StartAnimation()
		{
		}

		public void StopAnimation()
		{
		}

		protected virtual void Start()
		{
			// Each shift measures how far the last sprite of a list lies from the last one kept;
			// with 2 columns and 4 row sprites, rowShift is sprite 1 minus sprite 3. The shifts
			// are applied crosswise: columnSpritesBack moves by rowShift and rowSpritesBack by
			// columnShift.
			Vector3 rowShift = rowSprites[mapObject.columns - 1].transform.localPosition - rowSprites[rowSprites.Length - 1].transform.localPosition;
			Vector3 columnShift = columnSprites[mapObject.rows].transform.localPosition - columnSprites[columnSprites.Length - 1].transform.localPosition;

			for (int i = mapObject.columns; i < rowSprites.Length; ++i)
			{
				Destroy(rowSprites[i].gameObject);
				Destroy(rowSpritesBack[i].gameObject);
			}
			for (int i = mapObject.rows + 1; i < columnSprites.Length; ++i)
			{
				Destroy(columnSprites[i].gameObject);
				Destroy(columnSpritesBack[i-1].gameObject);
			}

			for (int i = 0; i < mapObject.rows; ++i)
			{
				var pos = columnSpritesBack[i].transform.localPosition;
				columnSpritesBack[i].transform.localPosition = pos + rowShift;
			}

			for (int i = 0; i < mapObject.columns; ++i)
			{
				var pos = rowSpritesBack[i].transform.localPosition;
				rowSpritesBack[i].transform.localPosition = pos + columnShift;
			}
		}
	}
}
