/*
 * Keeps a uGUI Slider, a rotating handle and particle start colours in sync with one value between
 * 0 and 1. Setting Value clamps it and pushes it to all three, and OnValidate repeats this in the
 * editor when the inspector field changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Скрипт работы слайдера шаблон
/// </summary>
public class CircleSlider : MonoBehaviour, ISlider
{
	#region Поля
	[Tooltip("Объект - ручка слайдера")]
	[SerializeField]
	private RectTransform m_Handle;

	[Tooltip("Объект слайдер")]
	[SerializeField]
	private Slider m_Slider;

	[Tooltip("Градиент изменения цвет систем частиц")]
	public Gradient m_ColorGradient;
	
	[Tooltip("Системы частиц")]
	public ParticleSystem[] m_particleSystem;

	[Tooltip("Значение слайдера")]
	[Range(0, 1)][SerializeField]
	private float m_Value;

	private void OnValidate()
    {
		ValueChanged();
	}
	#endregion

	#region Свойства
	/// <summary>
	/// Assigned values are clamped, so 1.3 becomes 1.
	/// </summary>
	public float Value { get => m_Value; set { m_Value = value; m_Value = Mathf.Clamp(m_Value, MinValue, MaxValue); ValueChanged(); } }

	public float MaxValue => 1f;
	public float MinValue => 0f;
	public RectTransform FillRect => m_Slider ? m_Slider.fillRect : null;
	public RectTransform HandleRect => m_Handle;
	#endregion

	#region Приватные методы
	private void SetValue(float value)
	{
		this.Value = value;
	}
	private void ValueChanged()
	{
		if (m_Slider)
			m_Slider.value = m_Value;
		if (m_Handle)
			m_Handle.localRotation = Quaternion.Euler(0, 0, 360f * (0f - m_Value));
		foreach (ParticleSystem part in m_particleSystem)
        {
			// startColor is copied, its colorMax is changed, and the copy is written back through
			// the module. Only the maximum follows the gradient; colorMin is kept.
			var main = part.main;
		    var startColor = part.main.startColor;
			startColor.colorMax = m_ColorGradient.Evaluate(m_Value);
			main.startColor = startColor;
		}
	}
	#endregion
}
