/*
 * Toggle-driven control: on Awake it subscribes to the required Toggle's value changes, and every
 * change, on or off, runs StartEvents with the value ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
	[RequireComponent(typeof(Toggle))]
	public class UnityUISimpleToggle : UnityUISimpleBase
	{
		public Toggle AttachedToggle
		{
			get
			{
				if(m_attachedToggle == null)
				{
					m_attachedToggle = GetComponent<Toggle>();
				}
				return m_attachedToggle;
			}
		}

		protected override void StartInitialization()
		{
			AttachedToggle.onValueChanged.AddListener((bool value) => { handleCheckbox(value); });
		}

		private void handleCheckbox(bool isOn)
		{
			StartEvents();
		}

		private Toggle m_attachedToggle;
	}
}
