/*
 * Shows an icon over a map object: on Start it sets the localized text, optionally bobs the icon,
 * fades it and any listed extra sprites in, and passes taps to the object's building.
 */
using Game.Windows.UnityGui;
using UnityEngine;

namespace Map.MapObjectHUD
{
	public class Informer : Base
	{
		public SpriteRenderer icon;
		public bool isUpgradeInformer;

		/// <summary>
		/// Информер анимировано прыгает вверх/вниз
		/// </summary>
		[SerializeField] private bool m_IsHopping = true;

		[Header("Текст для локализации")]
		public TMPro.TextMeshPro m_textLabel;

		public UnityUISimpleTouch m_InformerTouch;

		/// <summary>
		/// Закидываем сюда все spriteRender на которых хотим что была анимация
		/// </summary>
		[Tooltip("Закидываем сюда все spriteRender на которых хотим что была анимация")]
		public SpriteRenderer[] spriteSetAlphaAnim;
		Tween.Base spritesTweenAlpha;

		// The hopping tween is the one Base stops on destroy.
		Tween.Base tween { get { return akz; } set { akz = value; } }

		protected override void Start()
		{
			UpdateLanguage();

			if (m_IsHopping)
			{
				tween = Tween.Move(icon, 0.6f).ToY(0.03f).Ease(Tween.Ease.easeInQuad).PingPong.Start();
			}

			// alphaColor keeps the icon's RGB and is shared by both fade callbacks, so the extra
			// sprites take the icon's tint and the same alpha, animated from 0.25 to 1.
			Color alphaColor = icon.color;
			alphaColor.a = 0f;
			mainIconTweenAlpha = Tween.Value(0.5f, 0.0f).From(0.25f).To(1f).OnUpdate((alpha) =>
			{
				alphaColor.a = alpha;
				icon.color = alphaColor;
			}).Start();

			if(spriteSetAlphaAnim.Length > 0)
			spritesTweenAlpha = Tween.Value(0.5f, 0.0f).From(0.25f).To(1f).OnUpdate((alpha) =>
			{
				alphaColor.a = alpha;

				for(int i = 0 ; i < spriteSetAlphaAnim.Length; i++)
				if(spriteSetAlphaAnim[i]!=null)
				{
					spriteSetAlphaAnim[i].color = alphaColor;
				}
			}).Start();

			if (m_InformerTouch != null)
			{
				m_InformerTouch.SetCallback(() =>
				{
					// Taps on objects without a building do nothing.
					if (mapObject.building != null)
					{
						mapObject.building.OnInformerClicked();
					}
				});
			}
		}

		public override void UpdateLanguage()
		{
			if (m_textLabel != null)
			{
				// Every informer uses this one fixed term.
				m_textLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("map_informer_collectioner");
			}
		}
	}
}
