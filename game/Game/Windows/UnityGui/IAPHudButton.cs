/*
 * Holds references to one HUD purchase button's clickable part, icon and title.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
	public class IAPHudButton : MonoBehaviour
	{
		public UnityUISimpleButton m_IAPButton;
		public Image m_IAPButton_icon;
		public Text m_IAPButton_title;
	}
}
