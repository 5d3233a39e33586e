using Game;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


namespace Map
{
    /// <summary>
    /// Менеджер рангов.
    /// Занимается конвертацией престига в звездочки (нужно только если считаем, что активен рейтинг),
    /// определяет, когда нужно показать окно нового ранга.
    /// </summary>
    public class PrestigeRanksManager
    {
        /// <summary>
        /// Все ранги
        /// </summary>
        private List<PrestigeRankDescription> m_AllRanks;

        /// <summary>
        /// Использованные ранги
        /// </summary>
        private List<PrestigeRankDescription> m_UsedRanks;

        /// <summary>
        /// Идет ли проверка ранга
        /// </summary>
        private bool m_IsChecking = false;

        /// <summary>
        /// Идет ли проверка ранга
        /// </summary>
        public bool IsChecking
        {
            get
            {
                return m_IsChecking;
            }
        }

        public PrestigeRankDescription CurrentRankDescription
        {
            get
            {
                // Rank numbers start at 1, so rank N is at index N-1; a rank of 0 or above the
                // list size throws.
                return m_AllRanks[Game.State.current.PrestigeRank - 1];
            }
        }

        #region Load/Save
        public void Load()
        {
            // These lists are shared with the config, so entries added here also change the config
            // lists.
            m_AllRanks = PrestigeRanksConfig.Instance.allList;
            m_UsedRanks = PrestigeRanksConfig.Instance.usedList;
            m_IsChecking = false;
        }
        #endregion

        #region Check
        public void CheckRank(bool onEnabled = false)
        {
            int prestige = Game.State.current.Prestige.Val;
            int rank = ComputeRank(prestige);
            UpdateIndicators(rank, prestige, onEnabled);
            Singleton<Map>.Instance.StartCoroutine(CheckRankCoroutine(rank));
        }

        /// <summary>
        /// Обновляем индикаторы
        /// </summary>
        /// <param name="prestige"></param>
        private void UpdateIndicators(int newRank, int prestige, bool onEnabled)
    	{
            // При входе показываем анимацию фулл/сброс
            if (onEnabled)
                Singleton<Map>.Instance.m_HUD.m_PrestigeProgress.OuterUpdate(prestige);

            // The HUD is only told about the new rank when it differs from the shown rank or on
            // entry.
            if (Singleton<Map>.Instance.m_HUD.m_PrestigeProgress.ShownRank != newRank || onEnabled)
                Singleton<Map>.Instance.m_HUD.m_PrestigeProgress.NewRankReached(newRank);
        }

        /// <summary>
        /// Корутина проверки и вызова выдачи ранга
        /// </summary>
        private IEnumerator CheckRankCoroutine(int rankByPrestige)
        {
            // Если мы уже проверяем, то ждем окончания проверки и выходим
            if (m_IsChecking)
            {
                // A second request waits for the running check and then runs its own, so checks
                // never overlap.
                yield return Singleton<Map>.Instance.StartCoroutine(WaitForCurrentCheckEnd(rankByPrestige));
            }
            else
            {
                yield return Singleton<Map>.Instance.StartCoroutine(CheckRankThread(rankByPrestige));
            }
        }

        /// <summary>
        /// Корутина для выполнения одной из проверок
        /// Рекурсивный алгоритм, пока звездочки не станут равны реальному рангу
        /// Проверяет ранг, только если мы на точке останова
        /// </summary>
        private IEnumerator CheckRankThread(int rankByPrestige)
        {		
            // Выставляем флаг проверки
            m_IsChecking = true;

            // Рекурсивный вызов
            yield return Singleton<Map>.Instance.StartCoroutine(CheckRankRecursive(rankByPrestige));

            // Отпускаем флаг проверки
            m_IsChecking = false;
        }

        /// <summary>
        /// Корутина для выполнения одной из проверок
        /// Рекурсивный алгоритм, пока звездочки не станут равны реальному рангу
        /// </summary>
        private IEnumerator CheckRankRecursive(int rankByPrestige)
        {
            // Подсчитываем ранги
            bool doNotDealWithPrestige = !Singleton<Map>.Instance.IsTownBroken;

            // The rank is only recalculated while IsTownBroken is true.
            if (!doNotDealWithPrestige)
            {
                // Порядковый ранг
                int rankByOrder = Game.State.current.PrestigeRank;
                // Округление престижного ранга
                if (rankByPrestige != rankByOrder)
                {
                    // Для большей частоты запусков дергаем ранг по 1
                    if (rankByPrestige > rankByOrder)
                        ++rankByOrder;
                    else
                        rankByOrder = rankByPrestige;
                }

                // Рекурсивный пересчет ранга:
                // Если достигли самого верхнего ранга, отдаем его и вываливаемся
                // Иначе, поднимаем ранг, отдаем его и запускаем проверку еще раз
                if (Game.State.player.HighestPrestigeRank < rankByOrder)
                {
                    // Only ranks above the highest rank the player has seen get the rank-up
                    // window; when stepping one at a time, isSingle is true only on the last step.
                    yield return Singleton<Map>.Instance.StartCoroutine(WaitAndShowRankUp(rankByPrestige, rankByOrder, rankByOrder == rankByPrestige));
                }
                // Текущие ранги не равны, пересчитываем
                else if (Game.State.current.PrestigeRank != rankByPrestige)
                {
                    // Otherwise the rank has been seen before, so it is set without a window and
                    // the loop repeats until it matches.
                    Game.State.current.PrestigeRank = rankByOrder;
                    yield return Singleton<Map>.Instance.StartCoroutine(CheckRankRecursive(rankByPrestige));
                }
            }

            if (!doNotDealWithPrestige)
            {
                // Prestige is published after every pass, including each recursive step.
                Singleton<Server.ServerIO>.Instance.ServerPrestigeController.PublishPrestige(Game.State.current.Prestige, null);
            }
            yield return null;
        }

        /// <summary>
        /// Корутина ожидания окончания текущей проверки и повторного запуска проверки
        /// </summary>
        private IEnumerator WaitForCurrentCheckEnd(int rankByPrestige)
        {
            // Polls every 0.1 s until the current check clears the flag.
            while (m_IsChecking)
                yield return new WaitForSeconds(0.1f);

            yield return Singleton<Map>.Instance.StartCoroutine(CheckRankThread(rankByPrestige));
        }
        #endregion

        #region Convert
        /// <summary>
        /// Расчет ранга по престижу
        /// </summary>
        private int ComputeRank(int prestigeAmount)
        {
            int rank = 1;
            bool onTheMap = !Singleton<Map>.Instance.IsTownBroken;

            for (int i = 0; i < m_AllRanks.Count; ++i)
            {
                // Below the rank 2 threshold the result is rank 1; at or above the last threshold
                // it is the top rank.
                if (prestigeAmount < m_AllRanks[1].m_PrestigeAmount.Val)
                {
                    rank = 1;
                    break;
                }
                else if (prestigeAmount >= m_AllRanks[m_AllRanks.Count - 1].m_PrestigeAmount.Val)
                {
                    rank = m_AllRanks.Count;
                    break;
                }
                else if (prestigeAmount < m_AllRanks[i].m_PrestigeAmount.Val)
                {
                    // Index i is the first threshold above the prestige, so the rank number is i,
                    // e.g. thresholds 0,100,250 and prestige 150 give rank 2.
                    rank = i;
                    break;
                }
            }

            // With an empty list the loop never runs and rank 1 is returned; reading index 1 needs
            // at least two ranks.
            return rank;
        }
        #endregion

        #region RankUp
        /// <summary>
        /// Запускаем проверку на новый ранг с задержкой
        /// </summary>
        private IEnumerator WaitAndShowRankUp(int rankByPrestige, int rankToShow, bool isSingle)
        {
            // Ждем окончания анимации
            yield return new WaitForSeconds(Singleton<Map>.Instance.m_HUD.m_PrestigeProgress.m_scaleTime * 2);

            // Ссылки на блокирующие объекты
            var cloudsTransition = Singleton<Game.Main>.Instance.synchronizer.cloudsTransition;
            // The window waits until every one of these blockers is idle, so the rank-up never
            // covers another transition.
            var caseTransition = Singleton<Game.Main>.Instance.synchronizer.caseTransition;
            var poemTransition = Singleton<Map>.Instance;
            var questsWindow = Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager;

            // Пережидаем их
            while (DialogsManager.IsAnyWindowActive() || // На показе окошек
                  poemTransition.m_HUD.ForceBlockHud || poemTransition.m_HUD.IsHudShown == false || // не ждем появления HUD
                  poemTransition.m_HUD.IsHudMoving || // или появления стрелки HUD'а
                  questsWindow.IsAnyWindowWaitingAfterM3 || // ждем, пока отскачет окно после матча 3
                  Tutorial.Instance != null && Tutorial.Instance.message.m_IsDisplaying || // или ждем показа сообщения туториала
                  caseTransition.State != Game.CaseTransition.CaseState.Hidden || // а ну да, чемодан
                  cloudsTransition.AreMoving || // переезд
                  Game.State.current.isAlien ||
                  Singleton<Minions.SpecialCitizensController>.Instance.IsPlaying || Singleton<Minions.SpecialCitizensController>.Instance.WaitingDialog) // персонажи
                yield return new WaitForSeconds(0.1f);

            // Если новый ранг не был найден в списке использованных, значит игрок его еще не видел
            if (m_UsedRanks.Find( (rank) => { return rank.m_RankNumber == rankToShow; }) == null)
            {
                // Only ranks not yet in the used list are shown, so each rank-up window appears
                // once.
                Game.State.current.PrestigeRank = rankToShow;

                // Чтобы не было друг на друга
                Adapters.DialogAdapter.HideAllWindows();

                // Дожидаемся клика пользователя
                bool continueRanking = false;
                // The coroutine waits here until the window's callback fires.
                Game.Windows.UnityGui.RankUpWindow.ShowWindow(CurrentRankDescription, delegate { continueRanking = true; });
                while (!continueRanking)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                
                // Обновляем значение наиболее высокого с учетом нажатия
                Game.State.current.HighestPrestigeRank = rankToShow;

                // Рекурсивно проверяем правильность ранга, если не надо проверить одну
                m_UsedRanks.Add(m_AllRanks.Find((rank) => { return rank.m_RankNumber == rankToShow; }));
                // Saved right after adding so a shown reward isn't shown again after a restart.
                Save();
                if (!isSingle)
                    yield return Singleton<Map>.Instance.StartCoroutine(CheckRankRecursive(rankByPrestige));
            }
        }
        #endregion

        #region RankComplete
        public int RankPrestige(int rank)
        {
            // Out-of-range ranks are clamped to the first or last entry.
            int rankIndex = Mathf.Clamp(rank - 1, 0, m_AllRanks.Count - 1);
            return m_AllRanks[rankIndex].m_PrestigeAmount.Val;
        }

        /// <summary>
        /// Number of rank by current prestige amount.
        /// </summary>
        /// <returns>Rank number.</returns>
        public float GetRankProgress(SafeInt prestige)
        {
            // Returns the rank plus the fraction reached toward the next, e.g. thresholds 100 and
            // 200 at index 1 with prestige 150 give 1.5.
            for (int i = 1; i < m_AllRanks.Count; i++)
            {
                int minPrestige = m_AllRanks[i - 1].m_PrestigeAmount.Val;
                int maxPrestige = m_AllRanks[i].m_PrestigeAmount.Val;

                if (minPrestige <= prestige && maxPrestige > prestige.Val)
                    return i + (float)(prestige.Val - minPrestige) / (maxPrestige - minPrestige);
            }

            // At or above the last threshold the top rank is returned without a fraction.
            return m_AllRanks.Count;
        }

        public Vector2Int GetRankAmountProgress(SafeInt prestige)
        {
            // Returns (progress within the rank, size of the rank's prestige span); stays (-1,-1)
            // when the prestige is beyond the last threshold.
            Vector2Int res = new Vector2Int(-1, -1);

            for (int i = 1; i < m_AllRanks.Count; i++)
            {
                int minPrestige = m_AllRanks[i - 1].m_PrestigeAmount.Val;
                int maxPrestige = m_AllRanks[i].m_PrestigeAmount.Val;

                if (minPrestige <= prestige && maxPrestige > prestige.Val)
                {
                    res.x = prestige.Val - minPrestige;
                    res.y = maxPrestige - minPrestige;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns count of building prize from ranks.
        /// </summary>
        /// <param name="buildingId"></param>
        /// <returns></returns>
        public int GetBuildingPrizeAmount(string buildingId)
        {
            int result = 0;

            // Adds decoration prizes from every rank the player has already been shown.
            foreach (PrestigeRankDescription d in m_UsedRanks)
            {
                if (d.m_DecorationId == buildingId)
                    result += d.m_DecorationCount;
            }

            return result;
        }
        #endregion

        #region Save
        private void Save()
        {
            PrestigeRanksConfig.Instance.usedList = m_UsedRanks;
            PrestigeRanksConfig.Instance.SaveUsed();
        }
        #endregion
    }
}
