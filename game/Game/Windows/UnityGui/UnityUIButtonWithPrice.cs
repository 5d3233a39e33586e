/*
 * Extends the animated button with inspector-set references to a price label, game and premium
 * currency icons, a price background and a building icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
    /// <summary>
    /// Кнопка с отображаемой ценой.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class UnityUIButtonWithPrice : UnityUIAnimatedButton
    {
        [Header("Price fields")]
        public Text m_PriceLabel;
        public Image m_GameCurrencyIcon;
        public Image m_PremiumCurrencyIcon;
        public Image m_PriceBackground;
        public Transform m_BuildingIcon;
    }
}
