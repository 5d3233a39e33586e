using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
	/// <summary>
	/// Окно замены сохранений
	/// </summary>
	public class ReplaceProfileWindow : MonoBehaviour
	{
		[SerializeField]
		private Text m_FacebookProgressLabel;

		[SerializeField]
		private Text m_CurrentProgressLabel;

		[SerializeField]
		private UnityUISimpleButton m_LoadFacebookProgressButton;

		[SerializeField]
		private UnityUISimpleButton m_LeaveCurrentProgressButton;

		private int m_CurrentProgress;

		private int m_FbProgress;

		private void Awake()
		{
			// Awake runs once when the window object first wakes, before Init has set either
			// field, so these labels may show the default of 0 until Init sets them again.
			m_FacebookProgressLabel.text = m_FbProgress.ToString();
			m_CurrentProgressLabel.text = m_CurrentProgress.ToString();
		}

		/// <summary>
		/// Показать окно.
		/// </summary>
		/// <param name="currentProgress">Текущий прогресс игрока.</param>
		/// <param name="socialProgress">Прогрес соц.сети.</param>
		/// <param name="leaveCurrentButtonAction">Что делать если нажали на кнопку 'Оставить текущий'.</param>
		/// <param name="loadNewButtonAction">Что делать если нажали на кнопку 'Загрузить сохранение'.</param>
		public static void ShowWindow(int currentProgress, int socialProgress, Action leaveCurrentButtonAction, Action loadNewButtonAction)
		{
			// The component is searched with includeInactive, so it is found even while the window
			// object is disabled.
			var windows = DialogsManager.GetWindowFSMUnityUI("ReplaceProfileWindow");
			var window = windows.gameObject.GetComponentInChildren<ReplaceProfileWindow>(true);
			window.Init(currentProgress, socialProgress, leaveCurrentButtonAction, loadNewButtonAction);
			windows.Show();
		}

		/// <summary>
		/// Stores values and button actions and fills the labels.
		/// </summary>
		private void Init(int currentProgress, int socialProgress, Action leaveCurrentButtonAction, Action loadNewButtonAction)
		{
			m_CurrentProgress = currentProgress;
			m_FbProgress = socialProgress;
			m_FacebookProgressLabel.text = m_FbProgress.ToString();
			m_CurrentProgressLabel.text = m_CurrentProgress.ToString();
			// NotFsmAction is reassigned on every show, so callbacks from an earlier show are
			// replaced, not stacked.
			m_LeaveCurrentProgressButton.NotFsmAction = leaveCurrentButtonAction;
			m_LoadFacebookProgressButton.NotFsmAction = loadNewButtonAction;
		}
	}
}
