/*
 * Button-driven control: on Awake it registers StartEvents as a click listener on the required
 * Button, which AttachedButton fetches once and caches.
 */
namespace Game.Windows.UnityGui
{
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(Button))]
	public class UnityUISimpleButton : UnityUISimpleBase
	{
		public Button AttachedButton
		{
			get
			{
				if (this.m_attachedButton == null)
				{
					this.m_attachedButton = base.GetComponent<Button>();
				}
				return this.m_attachedButton;
			}
		}

		protected override void StartInitialization()
		{
			this.AttachedButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.StartEvents));
		}

		private Button m_attachedButton;
	}
}
