/*
 * Builds a sprite that shows the playable shape of a level's field. The level JSON is read from
 * the persistent data folder first, then from the bundled resources. Every non-hole cell is marked
 * in a 9×12 grid, and fully empty border rows and columns are trimmed away. The cell texture is
 * then stamped once per remaining cell, centred on a transparent canvas. A null sprite is returned
 * when the level text is missing or cannot be parsed.
 */
using System.IO;
using MatchGame;
using static MatchGame.GameObjectsFactory;
using UnityEngine;

namespace Game
{
	public static class FieldPictographManager
	{
		/// <summary>
		/// Width and height set the canvas size in pixels. Each stamp writes a cellSize×cellSize
		/// block taken from the start of the texture's pixel array, so a square cell texture maps
		/// one to one onto a block.
		/// </summary>
		public static Sprite GetPictographSprite(string levelName, Texture2D texture2D, int width, int height)
		{
			var text = TryReadLevel(levelName);
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}

			bool[,] fieldMass = GetFieldMass(text);
			if (fieldMass == null)
			{
				return null;
			}
			int rowCount = fieldMass.GetLength(0);
			int columnCount = fieldMass.GetLength(1);
			// The pixels are read once and reused for every stamped cell.
			Color32[] pixels = texture2D.GetPixels32();
			Texture2D destTex = CreateTexture(width, height);
			float cellWidth_ = texture2D.width;
			float cellHeight_ = texture2D.height;
			int cellSize = Mathf.FloorToInt(Mathf.Min(cellWidth_, cellHeight_));
			// This centres the grid on the canvas. For example, a 240-wide canvas with a 20-wide
			// cell and 10 columns gives (240 - 200) / 2 = 20, so column 3 starts at x = 20 + 60 =
			// 80.
			float offsetX = (destTex.width - texture2D.width * columnCount) / 2f;
			float offsetY = (destTex.height - texture2D.width * rowCount) / 2f;
			for (int i = 0; i < rowCount; i++)
			{
				for (int j = 0; j < columnCount; j++)
				{
					if (fieldMass[i, j])
					{
						destTex.SetPixels32((int)(offsetX + cellWidth_ * j), (int)(offsetY + cellWidth_ * i), cellSize, cellSize, pixels);
					}
				}
			}
			// Uploads the stamped pixels to the texture without recalculating mipmaps. The texture
			// is created without mipmaps anyway.
			destTex.Apply(false);
			return CreateSprite(destTex);
		}

		private static Sprite CreateSprite(Texture2D tex)
		{
			// The sprite covers the whole texture, with a centre pivot and 100 pixels per unit.
			return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100f);
		}

		private static Texture2D CreateTexture(int width, int height)
		{
			var texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
			// The canvas starts fully transparent, so any area not covered by a cell stays
			// see-through.
			FillAlphaPixels(texture);
			return texture;
		}

		private static void FillAlphaPixels(Texture2D destTex)
		{
			var color = Color.clear;
			Color[] array = new Color[destTex.width * destTex.height];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = color;
			}
			destTex.SetPixels(array);
		}

		/// <summary>
		/// A file in the persistent folder takes precedence over the bundled resource of the same
		/// name. An empty string means "no level", and the caller turns that into a null sprite.
		/// </summary>
		private static string TryReadLevel(string levelName)
		{
			if (string.IsNullOrEmpty(levelName))
			{
				return string.Empty;
			}
			var persistentLevelPath = Path.Combine(Application.persistentDataPath, "ab_testing_LEVELs");
			persistentLevelPath = Path.Combine(persistentLevelPath, string.Format("{0}.json", levelName));
			if (File.Exists(persistentLevelPath))
			{
				return File.ReadAllText(persistentLevelPath);
			}
			var resourceLevelPath = string.Format("Match3Levels/{0}", levelName);
			var textAsset = UnityEngine.Resources.Load(resourceLevelPath) as TextAsset;
			return textAsset != null ? textAsset.text : string.Empty;
		}

		private static bool[,] GetFieldMass(string levelInJson)
		{
			GameFieldDescription gameFieldDescription;
			try
			{
				// JsonUtility throws on malformed text. The exception is caught here, logged, and
				// turned into a null result.
				gameFieldDescription = JsonUtility.FromJson<GameFieldDescription>(levelInJson);
			}
			catch
			{
				Debug.LogError("Bad file format");
				return null;
			}
			if (gameFieldDescription == null || gameFieldDescription.m_Cells == null)
			{
				return null;
			}
			int rowCount = 9;
			int columnCount = 12;
			bool[,] array = new bool[rowCount, columnCount];
			for (int i = 0; i < gameFieldDescription.m_Cells.Length; i++)
			{
				// Cells are laid out row-major across 12 columns. For example, cell 13 goes to row
				// 1, column 1, and a cell is true unless its type is Hole.
				array[i / columnCount, i % columnCount] = gameFieldDescription.m_Cells[i].m_type != CellBase.CellType.Hole;
			}
			return CheckHols(array);
		}

		/// <summary>
		/// Checks the edges in this order: left column, right column, top row, bottom row. It
		/// removes the first edge that holds no true cell and recurses, stopping once all four
		/// edges hold at least one cell. For example, a 9×12 field whose outer columns are all
		/// holes ends as 9×10.
		/// </summary>
		private static bool[,] CheckHols(bool[,] level)
		{
			bool[,] result = level;
			bool isEmptyLine = true;
			for (int i = 0; i < level.GetLength(0); i++)
			{
				if (level[i, 0])
				{
					isEmptyLine = false;
				}
			}
			if (isEmptyLine)
			{
				return CheckHols(DelColumn(level, 0));
			}
			isEmptyLine = true;
			for (int j = 0; j < level.GetLength(0); j++)
			{
				if (level[j, level.GetLength(1) - 1])
				{
					isEmptyLine = false;
				}
			}
			if (isEmptyLine)
			{
				return CheckHols(DelColumn(level, level.GetLength(1) - 1));
			}
			isEmptyLine = true;
			for (int k = 0; k < level.GetLength(1); k++)
			{
				if (level[0, k])
				{
					isEmptyLine = false;
				}
			}
			if (isEmptyLine)
			{
				return CheckHols(DelRow(level, 0));
			}
			isEmptyLine = true;
			for (int l = 0; l < level.GetLength(1); l++)
			{
				if (level[level.GetLength(0) - 1, l])
				{
					isEmptyLine = false;
				}
			}
			if (isEmptyLine)
			{
				return CheckHols(DelRow(level, level.GetLength(0) - 1));
			}
			return result;
		}

		/// <summary>
		/// Returns a copy with one fewer column, skipping index delColumn in every row.
		/// </summary>
		private static bool[,] DelColumn(bool[,] level, int delColumn)
		{
			var array = new bool[level.GetLength(0),  level.GetLength(1) - 1];
			int i = 0;
			int newRow = 0;
			for (; i < level.GetLength(0); i++)
			{
				int j = 0;
				int newColumn = 0;
				for (; j < level.GetLength(1); j++)
				{
					if (j == delColumn)
					{
						continue;
					}
					array[newRow, newColumn] = level[i, j];
					newColumn++;
				}
				newRow++;
			}
			return array;
		}

		/// <summary>
		/// Returns a copy with one fewer row, skipping row delRow entirely.
		/// </summary>
		private static bool[,] DelRow(bool[,] level, int delRow)
		{
			var array = new bool[level.GetLength(0) - 1, level.GetLength(1)];
			int i = 0;
			int newRow = 0;
			for (; i < level.GetLength(0); i++)
			{
				if (i == delRow)
				{
					continue;
				}
				int j = 0;
				int newColumn = 0;
				for (; j < level.GetLength(1); j++)
				{
					array[newRow, newColumn] = level[i, j];
					newColumn++;
				}
				newRow++;
			}
			return array;
		}
	}
}
