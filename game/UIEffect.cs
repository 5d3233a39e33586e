/*
 * A pooled UI effect that shows a number and updates a counter partway through.
 * SetCountForPointEffect shows the fly value on the effect's own texts and stores the end value
 * and the counter texts. MiddleEffect writes the end value to its own texts and to the counter
 * texts. EndEffect returns the object to the pool. Each step also invokes its optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIEffect: MonoBehaviour
{
	[SerializeField, Tooltip("point")]private Text[] m_textPoints;
	public Action startDustEffect;
	public Action endDustEffect;
	public Action middleAction;

	public struct MagicEffect
	{
		public int oldValue;
		public int newValue;
		public GameObject m_dustEffectGameObject;
		public UIEffect UiEffect;
	}

	private int endValue;
	private Text m_pointsOutline;
	private Text m_points;

	public void SetCountForPointEffect(int endValue, int flyValue, Text m_pointsOutline, Text m_points)
	{
		this.m_pointsOutline = m_pointsOutline;
		this.m_points        = m_points;
		// The fly value is shown first; the end value is stored for MiddleEffect to display later.
		SetCount(flyValue);
		this.endValue = endValue;
	}

	public void StartEffect()
	{
		if (startDustEffect != null)
		{
			startDustEffect.Invoke();
		}
	}

	public void MiddleEffect()
	{
		SetCount( endValue);
		if (m_pointsOutline != null)
			m_pointsOutline.text    = endValue.ToString();
		// m_points is written without a null check, so MiddleEffect needs SetCountForPointEffect
		// to have run first with a text.
		m_points.text               = endValue.ToString();
		if (middleAction != null)
		{
			middleAction.Invoke();
		}
	}

	public void EndEffect()
	{
		// The object is returned to the pool before endDustEffect runs.
		PrefabPoolManager.Instance.RemoveInstance(gameObject);
		if (endDustEffect != null)
		{
			endDustEffect.Invoke();
		}
	}

	private void SetCount(int newValue)
	{
		for (int i = 0; i < m_textPoints.Length; i++)
			m_textPoints[i].text = newValue.ToString();
	}
}
