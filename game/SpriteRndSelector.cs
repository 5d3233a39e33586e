/*
 * Picks a sprite for an Image and exposes that sprite and a matching base color. Because of
 * ExecuteInEditMode, Awake also randomizes it in the editor.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Рандомный рендерер.
/// </summary>
[ExecuteInEditMode]
public class SpriteRndSelector : MonoBehaviour, IBasicColor, IHasTrailForFlyEffect
{
	/// <summary>
	/// Спрайты-кандидаты.
	/// </summary>
	[Tooltip("Спрайты-кандидаты")]
	public Sprite[] m_Sprites;

	/// <summary>
	/// Соответствующие спрайтам базовые цвета.
	/// </summary>
	[Tooltip("Соответствующие спрайтам базовые цвета")]
	public Color[] m_Colors;

	/// <summary>
	/// Рендерер объекта.
	/// </summary>
	[Tooltip("Рендерер объекта")]
	public Image m_Image;

	public Color BasicColor { get; private set; }
	public Sprite BasicSprite { get; private set; }
	public Sprite TrailSprite { get; private set; }

	private void Awake()
	{
		SetRandomGem();
	}

	public void SetRandomGem()
	{
		// The index is drawn by the length of m_Colors but also indexes m_Sprites, so the sprite
		// array must be at least as long.
		var i = Rand.Range(0, m_Colors.Length);

		SetType(i);

		BasicColor = m_Colors[i];
	}

	/// <summary>
	/// SetType leaves BasicColor unchanged. Calling it alone keeps the color of the earlier pick.
	/// </summary>
	public void SetType(int type)
	{
		m_Image.sprite = m_Sprites[type];
		BasicSprite = m_Sprites[type];
		TrailSprite = m_Sprites[type];
	}
}
