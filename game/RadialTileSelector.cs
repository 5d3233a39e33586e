/*
 * Run gathers every grid cell whose straight-line distance from the center lies between the start
 * and end radius, sorts them nearest first and keeps them in the settings. A coroutine on
 * CoroutineManager then grows a radius from start to end over the duration, calling Selector once
 * for each cell the growing ring reaches, and finally OnComplete. Each new Run stops the previous
 * selection of the same instance. Coordinates are not clamped to any field, so Selector can
 * receive cells outside it.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Выбиралка ячеек по радиусу.
/// </summary>
public class RadialTileSelector
{
	/// <summary>
	/// Настрйоки прогрессивного выделения.
	/// </summary>
    [Serializable]
	public class Settings 
	{
		/// <summary>
		/// Радиус взрывва.
		/// </summary>
		public float m_startRadius;
		/// <summary>
		/// Радиус взрывва.
		/// </summary>
		public float m_endRadius = 8f;
		/// <summary>
		/// Продолжительность взрывва.
		/// </summary>
		public float m_duration = 1f;
		/// <summary>
		/// Данные ячеек.
		/// </summary>
		[NonSerialized]
		public List<TileData> m_tilesData;
		
		// Центр.
		public int CenterX { get; set; }
		public int CenterY { get; set; }
		
		/// <summary>
		/// SkipBottom and SkipTop keep x on one side of CenterX, while SkipLeft and SkipRight keep
		/// y on one side of CenterY, as set in Run.
		/// </summary>
		public bool SkipBottom;
		public bool SkipTop;
		public bool SkipLeft;
		public bool SkipRight;
	}
	
	/// <summary>
	/// Данные ячейки.
	/// </summary>
	public class TileData 
	{
		public int m_X = -1;
		public int m_Y = -1;
		
		/// <summary>
		/// Расстояние до центра.
		/// </summary>
		public float m_Dist = -1;
	}
	
	/// <summary>
	/// Объект корутину выделения.
	/// </summary>
	protected Coroutine m_coroutine;

	/// <summary>
	/// Запуск.
	/// </summary>
	/// <param name="settings">Настройки.</param>
	public virtual void Run(Settings settings, Action<int, int> Selector, Action OnComplete = null)
	{
		// The search box spans the rounded end radius on each side. For example, end radius 8
		// gives a 17 by 17 box before the skip flags trim it.
		var tilesData = new List<TileData>();
		
		// Вычисляем максимальный плоский радиус
		int flatRadius = Mathf.RoundToInt(settings.m_endRadius);

		// Вычисляем границы для перебора
		int minX = settings.SkipBottom ? settings.CenterX : (settings.CenterX - flatRadius);
		int maxX = settings.SkipTop ? settings.CenterX : (settings.CenterX + flatRadius);
		int minY = settings.SkipLeft ? settings.CenterY : (settings.CenterY - flatRadius);
		int maxY = settings.SkipRight ? settings.CenterY : (settings.CenterY + flatRadius);
		
		for (int x = minX; x <= maxX; x++)
			for (int y = minY; y <= maxY; y++)
			{
				int flatR_X = x - settings.CenterX;
				int flatR_Y = y - settings.CenterY;
				
				var dist = 1f * Mathf.Sqrt(flatR_X * flatR_X + flatR_Y * flatR_Y);
				
				// The cell at offset (3, 4) has distance 5 and is kept only when start ≤ 5 ≤ end.
				if (dist >= settings.m_startRadius && dist <= settings.m_endRadius)
					tilesData.Add(new TileData() {
						m_X = x, m_Y = y, m_Dist = dist
					});
			}
					
		tilesData.Sort((a, b) => a.m_Dist.CompareTo(b.m_Dist));
			
		settings.m_tilesData = tilesData;
		
		// The old coroutine must be stopped first, because m_coroutine holds only one handle.
		if (m_coroutine != null)
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_coroutine);
			
		m_coroutine = MonoSingleton<CoroutineManager>.Instance
											.SetCoroutine(UnityEngine.Random.value, 
														  SelectorCoroutine(settings, Selector, OnComplete));
	}
	
	/// <summary>
	/// Корутина выделения.
	/// </summary>
	/// <param name="settings">Настройки.</param>
	private IEnumerator SelectorCoroutine(Settings settings, Action<int, int> Selector, Action OnComplete = null)
	{
		float curRad = settings.m_startRadius;
		float t = 0;
		float lastRad = curRad;

		// Each frame selects cells in the half-open band [lastRad, curRad). With a zero duration,
		// t becomes infinite after one frame and Lerp clamps to the end radius.
		while(t <= 1f)
		{
			t += Time.deltaTime / settings.m_duration;
			
			curRad = Mathf.Lerp(settings.m_startRadius, settings.m_endRadius, t);
			
			foreach(var tile in settings.m_tilesData.Where(e => e.m_Dist >= lastRad && e.m_Dist < curRad))
				Selector(tile.m_X, tile.m_Y);
				
			lastRad = curRad;

			yield return null;
		}
		
		// Cells lying exactly on the end radius, such as (3, 4) with end 5, fail the strict check
		// in the loop, so they are selected here.
		foreach(var tile in settings.m_tilesData.Where(e => e.m_Dist == settings.m_endRadius))
				Selector(tile.m_X, tile.m_Y);
		
		if (OnComplete != null) OnComplete();
	}
}
