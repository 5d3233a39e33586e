/*
 * Tracks a top panel's show or hide state and slides the panel with the switcher's TopRoot motion.
 * The in-between state is set at once, and the final state is set from the tween's finish
 * callback. Init must run before Hide, Show or SwitchStatePanel, because they use the hud and
 * switcher it stores.
 */
using System;
using Game.Windows.UnityGui;
using UnityEngine;

namespace uGui.HUD
{
	public class TopPanelController : MonoBehaviour
	{
        public UIPanelSate State { get; private set; }
        private float _delta;
        
        private HudElementSmoothSwitcher m_HudElementSmoothSwitcher;
		private UguiHud m_Hud;

	    public void Init(UguiHud hud, HudElementSmoothSwitcher hudElementSmoothSwitcher)
		{
			m_Hud = hud;
			m_HudElementSmoothSwitcher = hudElementSmoothSwitcher;
			InitState();
		}

		private void InitState()
		{
			State = UIPanelSate.Show;
		}

		public void Hide()
		{
			State = UIPanelSate.Hiding;
			// Hide and Show make the same switcher call, so where the panel ends up depends on the
			// hud state read inside SmoothlySwitchHudElement, not on which of the two was called.
			m_Hud.StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(this.gameObject, TutorialArrow.Side.TopRoot, null, () => { State = UIPanelSate.Hide; }));
		}

		public void Show()
        {
			State = UIPanelSate.Showing;
			m_Hud.StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(this.gameObject, TutorialArrow.Side.TopRoot, null, () => { State = UIPanelSate.Show; }));
		}

		public void SwitchStatePanel()
        {
            // A toggle during a transition reverses it: Showing leads to Hide and Hiding to Show,
            // so quick presses alternate direction. Any other enum value throws.
            switch (State)
            {
                case UIPanelSate.Show:
                    Hide();
                    break;
                case UIPanelSate.Hide:
                    Show();
                    break;
                case UIPanelSate.Showing:
                    Hide();
                    break;
                case UIPanelSate.Hiding:
                    Show();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
