using UnityEngine;

/// <summary>
/// Интерфейс обертки над стандартным Unity Slider
/// </summary>
public interface ISlider
{
	/// <summary>
	/// Value is expected to stay within MinValue..MaxValue, as on the wrapped Unity Slider.
	/// </summary>
	float Value { get; set; }
	float MaxValue { get; }
	float MinValue { get; }
	RectTransform FillRect { get; }
	RectTransform HandleRect { get; }
}
