/*
 * Shows or hides a quest button's active part and, while active, labels it with the first
 * uncompleted level from the quest manager, hiding that label once the quest is finished.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
	/// <summary>
	/// Кнопка квеста.
	/// </summary>
	public class QuestButtonUGUI : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_active;

		[SerializeField]
		private GameObject m_search;

		[SerializeField]
		private Text m_label;

		/// <summary>
		/// Обновить состояние.
		/// </summary>
		/// <param name="isActive">Флаг активности.</param>
		/// <param name="isFinisher">Флаг завершенности квеста.</param>
		public void UpdateState(bool isActive, bool isFinisher)
		{
			m_active.SetActive(isActive);
			// An inactive button returns here, so its label keeps the level and visibility it had
			// last.
			if (isActive == false)
			{
				return;
			}
			//Отображение уровня
			UpdateLevelNumber(Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager.GetFirstUncompletedLevel());
			//Отображение уведомления
			((Component)m_label).gameObject.SetActive(isFinisher == false);
		}

		//---------------------------------------------------------------------
		private void UpdateLevelNumber(int number)
		{
			m_label.text = number.ToString();
		}
		//---------------------------------------------------------------------
	}
}
