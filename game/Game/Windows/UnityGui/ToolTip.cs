using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
	/// <summary>
	/// Всплавающая подсказка.
	/// </summary>
	public class ToolTip : MonoBehaviour
	{
		/// <summary>
		/// Ссылка на текст подсказки.
		/// </summary>
		[SerializeField]
		private Text m_toolTipText;

		/// <summary>
		/// Текст на подсказке.
		/// </summary>
		public string Text
		{
			get
			{
				return m_toolTipText.text;
			}
			set
			{
				// An empty string is accepted; only null throws.
				if (value == null)
				{
					throw new NullReferenceException("String for tooltip is empty.");
				}
				m_toolTipText.text = value;
			}
		}

		/// <summary>
		/// Отображается или нет.
		/// </summary>
		public bool IsVisiable
		{
			get
			{
				return gameObject.activeSelf;
			}
		}

		/// <summary>
		/// Показать.
		/// </summary>
		public void Show(string text = null)
		{
			if (text != null)
			{
				m_toolTipText.text = text;
			}

			gameObject.SetActive(true);
		}

		/// <summary>
		/// Показать по точке.
		/// </summary>
		public void Show(Vector3 point, string text = null)
		{
			// The point is taken in the parent's local space, not screen or world space.
			gameObject.transform.localPosition = point;
			Show(text);
		}

		/// <summary>
		/// Спрятать.
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive(false);
		}

		//---------------------------------------------------------------------
		/* Unity methods
		 * */
		//---------------------------------------------------------------------
		private void Awake()
		{
			StartInitialization();
		}
		//---------------------------------------------------------------------
		/* Private methods
		 * */
		//---------------------------------------------------------------------
		private void StartInitialization()
		{
			// Awake clears the text and hides the tooltip, so it starts hidden until Show is
			// called.
			m_toolTipText.text = string.Empty;
			Hide();
		}
		//---------------------------------------------------------------------
	}
}
