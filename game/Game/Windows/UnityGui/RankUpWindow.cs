using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;
using Map;
using static Game.Currency;

namespace Game.Windows.UnityGui
{
	/// <summary>
	/// Окно поздравленя с повышением ранга.
	/// </summary>
	public class RankUpWindow: MonoBehaviour
	{
		// Экземпляр класса.
		private static RankUpWindow m_Instance;

		// Машина состояний.
		private WindowAnimationController m_Fsm;

		// Поле с информацией о наборе текущего уровня
		[SerializeField]
		private Text m_playerLevelText;

		// Поле с информацией о количестве выручки за текущий уровень.
		[SerializeField]
		private Text m_CurrencyCountText;

		//Описание ранга
		private Map.PrestigeRankDescription m_RankDescription;

		// Экшн при закрытии
		private Action m_OnCloseAction;

        //------------------------------------------------------------
        /// <summary>
        /// Задать параметры окна после загрузки его.
        /// </summary>
        private void OnEnable()
        {
            // Заполнение текущим уровнем
			m_playerLevelText.text = m_RankDescription.m_RankNumber.Val.ToString();
            // Заполнение текущей выручкой
			m_CurrencyCountText.text = m_RankDescription.m_CurrencyAmount.Val.ToString();
        }
        //------------------------------------------------------------------
        /// <summary>
        /// Очищает запись о текущем окне при закрытии его.
        /// </summary>
        private void OnDisable()
        {
            // The reward is credited whenever the object is disabled, so any disable, not only a
            // close button, pays out once per disable.
            TakeReward();

            if (m_OnCloseAction != null)
            {
                m_OnCloseAction();
            }

            // Cleared after the call so a later disable without a new ShowWindow does not run the
            // same callback again.
            m_OnCloseAction = null;
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Зачисление на счёт игрока.
        /// </summary>
        private void TakeReward() 
		{
			// Currency types other than Game and Premium credit nothing.
			if (m_RankDescription.m_CurrencyType == CurrencyType.Game) 
			{
				State.current.GameCurrency += m_RankDescription.m_CurrencyAmount;
			}
			else if (m_RankDescription.m_CurrencyType == CurrencyType.Premium) 
			{
				State.current.PremiumCurrency += m_RankDescription.m_CurrencyAmount;
			}
		}
        //------------------------------------------------------------
        /// <summary>
        /// Отображение окна.
        /// </summary>
		public static void ShowWindow(PrestigeRankDescription rankDescription, Action onCloseAction)
        {
            // The instance and its state machine are cached on first call; later calls reuse them
            // and only overwrite description and close action.
            if(m_Instance == null)
            {
                var windows = DialogsManager.GetWindowFSMUnityUI("RankUpWindow");
                m_Instance = windows.gameObject.GetComponentInChildren<RankUpWindow>(true);
                m_Instance.m_Fsm = windows;
            }

			// Must be set before Show, because OnEnable reads m_RankDescription when the window
			// becomes active.
			m_Instance.m_RankDescription = rankDescription;
            m_Instance.m_OnCloseAction = onCloseAction;
			m_Instance.m_Fsm.Show();
        }
        //------------------------------------------------------------
    }
}
