/*
 * Panel for a share window. While enabled it shows a fade image. The close button hides the parent
 * window through its animation controller. The share button hands off to ShareHelper, and
 * ShareResult grants two energy only when the share comes back as a success, then reports that
 * success to the adapter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace Game.Windows.UnityGui.Currency
{
	public class ShareUnityUI : WindowUnityUI
	{
		
		[SerializeField]
		private Image m_Fade;
		
		[SerializeField]
		private Text title;
		
		[SerializeField]
		private Image detailImg;
		
		[SerializeField]
		private Text describe;
		
		[SerializeField]
		private UnityUISimpleButton m_closeButton;
		
		[SerializeField]
		private UnityUISimpleButton m_shareButton;
		
		
		public UnityUISimpleButton CloseButton
		{ 
			get 
			{
				return m_closeButton;
			}
		}
		
		private WindowAnimationController m_WindowAC;
		
		
		void Awake()
		{
			// Fetched once here and used by the close delegate, so this panel must sit under a
			// WindowAnimationController or closing fails.
			m_WindowAC = GetComponentInParent<WindowAnimationController>();
			
			m_closeButton.NotFsmAction = delegate
			{
				m_WindowAC.Hide(false, true);
			};
			
			m_shareButton.NotFsmAction = delegate
			{
				OnClick(false);
			};
		}
		
		void OnEnable()
		{
			m_Fade.gameObject.SetActive(true);
		}
		
		void OnClick(bool _value) 
		{
			// ShareResult runs later, when the share flow reports back. Any other result leaves
			// energy unchanged.
			ShareHelper.instance.Share(ShareResult);
		}

		void OnDisable()
		{
			m_Fade.gameObject.SetActive(false);
		}

		void ShareResult(cn.sharesdk.unity3d.ResponseState _state)
		{
			if(_state == cn.sharesdk.unity3d.ResponseState.Success)
			{
				// Adds 2 to the current energy. For example, 3 becomes 5.
				Game.State.current.energyState.ChangeEnergy(Game.State.current.energyState.GetCurrentEnergy() + 2, false);
				RenvevoAdapter.instance.ShareSuccess();
			}
		}

	}

}
