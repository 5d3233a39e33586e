using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using LitJson;

/// <summary>
/// Правила игрового поля.
/// </summary>
public class GameField : MonoBehaviour
{
	#region Nested

	/// <summary>
	/// Структура, обозначающая ячейку на поле.
	/// </summary>
	public struct Point
	{
		/// <summary>
		/// Grid coordinate pair. Equality compares both coordinates; the != operator is its exact
		/// negation.
		/// </summary>
		public Point(int x, int y)
		{
			_x = x;
			_y = y;
		}
		
		#region private parts

		private int _x;
		private int _y;

		#endregion
		
		#region public parts

		public int X { get { return _x; } }
		public int Y { get { return _y; } }

		public static bool operator == (Point p1, Point p2)
		{
			return p1.X == p2.X && p1.Y == p2.Y;
		}
		public static bool operator != (Point p1, Point p2) 
		{
			return p1.X != p2.X || p1.Y != p2.Y;
		}

		#endregion
	}
	
	#endregion
	
	/// <summary>
	/// Ширина поля.
	/// </summary>
	[Tooltip("Ширина поля")]
	public int m_Width;
	
	/// <summary>
	/// Высота поля.
	/// </summary>
	[Tooltip("Высота поля")]
	public int m_Height;
	
	/// <summary>
	/// Префаб ячеек игрового поля.
	/// </summary>
	[Tooltip("Префаб ячеек игрового поля")]
	public RectTransform m_cellPrefab;
	/// <summary>
	/// Корень ячеек.
	/// </summary>
	[Tooltip("Корень ячеек")]
	public RectTransform m_CellsView;
	
	/// <summary>
	/// Контейнер для ячеек.
	/// </summary>
	[Tooltip("Контейнер для ячеек")]
	[SerializeField, ReadOnly]
	private RectTransform[] m_Cells;
	
	/// <summary>
	/// Префаб элементов-покрытий.
	/// </summary>
	[Tooltip("Префаб элементов-покрытий")]
	public RectTransform m_CarpetsPrefab;
	/// <summary>
	/// Корень покрытия.
	/// </summary>
	[Tooltip("Корень покрытия")]
	public RectTransform m_CarpetsView;
	
	/// <summary>
	/// Контейнер для элементов-покрытий.
	/// </summary>
	[Tooltip("Контейнер для элементов-покрытий")]
	[SerializeField, ReadOnly]
	private RectTransform[] m_Carpets;
	
	/// <summary>
	/// Префаб игровых объектов.
	/// </summary>
	[Tooltip("Префаб игровых объектов")]
	public RectTransform m_GameObjectsPrefab;
	/// <summary>
	/// Корень игровых объектов.
	/// </summary>
	[Tooltip("Корень игровых объектов")]
	public RectTransform m_GameObjectsView;
	
	/// <summary>
	/// Контейнер для игровых объектов.
	/// </summary>
	[Tooltip("Контейнер для игровых объектов")]
	[SerializeField, ReadOnly]
	private RectTransform[] m_gameObjects;
	
	/// <summary>
	/// Префаб стрелочки вниз.
	/// </summary>
	[Tooltip("Префаб стрелочки вниз")]
	public RectTransform m_ArrowPrefab;
	/// <summary>
	/// Корень стрелочек.
	/// </summary>
	[Tooltip("Корень игровых объектов")]
	public RectTransform m_ArrowObjectsView;
	
	/// <summary>
	/// Контейнер для стрелочек.
	/// </summary>
	[Tooltip("Контейнер для стрелочек")]
	[SerializeField, ReadOnly]
	private RectTransform[] m_arrowObjects;

	/// <summary>
	/// Valid range is 0 &lt;= x &lt; m_Width and 0 &lt;= y &lt; m_Height.
	/// </summary>
	public bool IsValidPos (int x, int y)
	{
		return 	x >= 0
				&& y >= 0
				&& x < m_Width
				&& y < m_Height;
	}
	public RectTransform[] ArrowObjects { get{ return m_arrowObjects; } }
	
	/// <summary>
	/// Width of one cell in the objects root's local units. A root 800 wide with m_Width 8 gives
	/// 100.
	/// </summary>
	public float Step { get { return m_GameObjectsView.rect.width / m_Width; } }

	public RectTransform this[Point position] { get { return this[position.X, position.Y]; } }

	public RectTransform this[int x, int y]
	{
		get
		{
			// Storage is column-major: index = x * m_Height + y. With m_Height 8, cell (2, 3) is
			// slot 19. Out-of-range positions return null instead of throwing.
			return IsValidPos(x, y) ? m_gameObjects[x * m_Height + y] : null;
		}
		private set
		{
			// Writes outside the grid are ignored.
			if (IsValidPos(x, y)) m_gameObjects[x * m_Height + y] = value;
		}
	}
	
	/// <summary>
	/// Получение положения указанной точки в мировой системе координат.
	/// </summary>
	/// <returns>Мировая точка.</returns>
	/// <param name="x">Координата X.</param>
	/// <param name="y">Координата Y.</param>
	public Vector3 GetWorldPosition (int x, int y)
	{
		var Root = m_GameObjectsView;
		var step = new Vector2(Root.rect.width / m_Width, 
							   Root.rect.height / m_Height);
		// With a root of 800 by 800 and an 8 by 8 grid, the step is 100, so cell (3, 2) maps to
		// (300 - 400, 200 - 400) = (-100, -200).
		var localPosition = step.ScaleBy(new Vector2(x, y))
								- (Root.rect.size / 2f);
								
        // TransformPoint maps from the root's local space, so the result follows the root's
        // position, rotation and scale.
        return Root.TransformPoint(localPosition);
	}
	
	/// <summary>
	/// Ссылка на контейнер.
	/// </summary>
	/// <value>Контейнер.</value>
	public RectTransform[] GameObjects { get { return m_gameObjects; } }

	#region Context

	/// <summary>
	/// Восстановление поля в исходное состояние.
	/// </summary>
	public void Refill ()
	{
		// Both roots are cleared first, and then both arrays are rebuilt with one slot per cell.
		m_CellsView.ClearChilds();
		m_GameObjectsView.ClearChilds();
		
		m_Cells = new RectTransform[m_Width * m_Height];
		m_gameObjects = new RectTransform[m_Width * m_Height];

		// Caps on special pieces per refill: at most 5 of sprite type 12 and 7 of type 16. Once a
		// cap is reached, that branch can no longer fire.
		int maxLioCount = 5;
		int Leo = 0;
		
		int maxMapleCount = 7;
		int Maple = 0;
		
		for (int i = 0; i < m_Width; i++)
		{
			for (int j = 0; j < m_Height; j++)
			{
				var cell = InstantiateObject(m_cellPrefab, m_CellsView, i, j);
				cell.name = string.Format("Cell [{0}, {1}]", i, j);
				m_Cells[i * m_Height + j] = cell;
				
				// FillSingleObject also stores the object in m_gameObjects.
				var gameObject = FillSingleObject(i, j);
				 
				// The second roll happens only when this condition fails, so type 16 is tried only
				// for cells that did not become type 12.
				if (Rand.Logic.Next(0, 100) > 90 && Leo < maxLioCount)
				{
					Leo++;
					gameObject.GetComponent<SpriteRndSelector>().SetType(12);
				}
				else  if (Rand.Logic.Next(0, 100) > 90 && Maple < maxMapleCount)
				{
					Maple++;
					gameObject.GetComponent<SpriteRndSelector>().SetType(16);
				}
				else
					gameObject.GetComponent<SpriteRndSelector>().SetRandomGem();
			}
		}
	}

	/// <summary>
	/// Добавляем стрелочки
	/// </summary>
	[ContextMenu("Add Arrows")]
	public void AddArrows ()
	{
		// There is one arrow per column.
		m_ArrowObjectsView.ClearChilds();
		
		m_arrowObjects = new RectTransform[m_Width];

		for (int i = 0; i < m_Width; i++)
		{
			// Row -1 places the arrow one step below row 0.
			var obj = InstantiateObject(m_ArrowPrefab, m_ArrowObjectsView, i, -1);
			obj.name = "Arrow " + i;
			
			// Raised by 20 units after grid placement.
			obj.anchoredPosition += new Vector2(0, 20);
			
			m_arrowObjects[i] = obj;
		}
	}

	/// <summary>
	/// Заполнение игрового объекта ячейки.
	/// </summary>
	public RectTransform FillSingleObject (Point p)
	{
		return FillSingleObject(p.X, p.Y);
	}
	/// <summary>
	/// Заполнение игрового объекта ячейки.
	/// </summary>
	public RectTransform FillSingleObject (int x, int y)
	{
		var obj = InstantiateObject(m_GameObjectsPrefab, m_GameObjectsView, x, y);
		obj.name = string.Format("Cell [{0}, {1}]", x, y);
		m_gameObjects[x * m_Height + y] = obj;
		
		return obj;
	}
	/// <summary>
	/// Заполнение игрового объекта ячейки готовым объектом.
	/// </summary>
	public void SetSingleObject (RectTransform obj, Point p)
	{
		SetSingleObject(obj, p.X, p.Y);
	}
	/// <summary>
	/// Заполнение игрового объекта ячейки готовым объектом.
	/// </summary>
	public void SetSingleObject (RectTransform obj, int x, int y)
	{
		obj.name = string.Format("Cell [{0}, {1}]", x, y);
		obj.SetParent(m_GameObjectsView);
		m_gameObjects[x * m_Height + y] = obj;
	}

	/// <summary>
	/// Заполнение указанных координат объектов.
	/// </summary>
	/// <param name="positions">Позиции.</param>
	public void FillObjects (IEnumerable<Point> positions)
	{
		foreach(var point in positions)
		{
			// Destroy is deferred to the end of the frame, but the slot is overwritten immediately
			// below.
			if (this[point] != null) Destroy(this[point].gameObject);
			
			FillSingleObject(point.X, point.Y);
		}
	}
	/// <summary>
	/// Заполнение указанной позиции объектом.
	/// </summary>
	/// <param name="position">Позиция.</param>
	public RectTransform FillObject (Point position)
	{
		if (this[position] != null) Destroy(this[position].gameObject);
		
		return FillSingleObject(position.X, position.Y);
	}
	
	/// <summary>
	/// Спавн объекта на верхней линии.
	/// </summary>
	public RectTransform SpawnSigleObject (int x)
	{
		var yPosition = m_Height - 1;
		
		var result = InstantiateObject(m_GameObjectsPrefab, m_GameObjectsView, x, yPosition);
		
		foreach(var image in result.GetComponentsInChildren<Image>())
		{
			var col = image.color;
			col.a = 0;
			image.color = col;
		}
		
		return result;
	}
	
	#endregion
	
	/// <summary>
	/// Создание префаба ячейки на сцене
	/// </summary>
	private T InstantiateObject<T> (T prefab, RectTransform parent, int x, int y)
		where T: Component
	{
		// One cell of the parent. A parent of 600 by 900 with a 6 by 9 grid gives a 100 by 100
		// step.
		var step = new Vector2(parent.rect.width / m_Width, 
							   parent.rect.height / m_Height);
							   
		var obj = Instantiate(prefab);
		obj.name = string.Format("Cell [{0}, {1}]", x, y);
		var trans = obj.transform as RectTransform;						   

		trans.SetParent(parent);
		
		// Anchors and pivot are centred, so anchoredPosition is measured from the parent's centre.
		trans.anchorMin = Vector2.one / 2;
		trans.anchorMax = Vector2.one / 2;
		trans.pivot = Vector2.one / 2;
		trans.sizeDelta = step;
		// Resetting localPosition clears z. anchoredPosition then sets only x and y.
		trans.localPosition = Vector3.zero;
		
		// In the 600 by 900 example, cell (2, 4) lands at (200 - 300, 400 - 450) = (-100, -50).
		var position =  step.ScaleBy(new Vector2(x, y))
								- (parent.rect.size / 2);
		trans.anchoredPosition = position;
		
		// SetParent with world position kept can change localScale to compensate for the parent's
		// scale, so it is reset here.
		trans.localScale = Vector3.one;
		
		return obj;
	}
}
