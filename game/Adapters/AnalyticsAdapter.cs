/*
 * Collects per-level match-3 counters (bomb bonus uses, bought steps and bought bonuses by type)
 * in static fields and sends them, together with target and turn data, as nested Hashtables
 * through Analytics.SendMatch3Analytic. Each send method builds a shared base table with
 * GetStandartTable, adds its own keys, and wraps the result under one event name. The start,
 * complete and finish events reset the counters and the field's destroy statistics through
 * ClearAnalyticData after sending. The fail event does not reset them, so its counts keep growing
 * across repeated fails until one of those events.
 */
using System.Collections;
using System.Collections.Generic;
using MatchGame;

namespace Adapters
{
    public static class AnalyticsAdapter
    {
        /// <summary>
        /// Holds the purchase count per bonus type string, with values stored as boxed ints; the
        /// start event puts this same instance into its table.
        /// </summary>
        private static readonly Hashtable m_BuyBonusesCount = new Hashtable();
        private static int m_countUseBombBonys;
        private static int m_buyStepsCount;

        /// <summary>
        /// The body is empty, so calling it records nothing.
        /// </summary>
        public static void SubmitAnalytics(string id)
        {
        }

        public static void AddUseBombBonys()
        {
            m_countUseBombBonys++;
        }
        public static void AddBuyBonuses(string type)
        {
            if (!m_BuyBonusesCount.ContainsKey(type))
            {
                m_BuyBonusesCount.Add(type, 0);
            }
            // Hashtable values are objects, so the count is read back through ToString and
            // int.Parse. For example, the first "Hammer" purchase stores 0 and then raises it to
            // 1, and the second raises it to 2.
            m_BuyBonusesCount[type] = int.Parse(m_BuyBonusesCount[type].ToString()) + 1;
        }
        public static void AddBuySteps()
        {
            m_buyStepsCount++;
        }
        
        
        public static void SendBuyPremiumCoinInMatch3(string levelId, Hashtable data)
        {
            // Wraps the caller's data under "BuyPremiumCoinM3"; it neither reads nor resets the
            // counters.
            Hashtable table = new Hashtable { {"BuyPremiumCoinM3", data } };
            
            Analytics.SendMatch3Analytic(levelId, table);
        }

        public static void SendStartEvent(string levelId, List<TargetBase> targets, int turns, string levelSessionId, int lives, Hashtable bonuses, Hashtable stats)
        {
            Hashtable table = GetStandartTable(targets, turns, levelSessionId);
            table["StartBonuses"] = bonuses;
            table["BuyBonusesCount"] = m_BuyBonusesCount;
            // Lives is added only when energy is infinite; otherwise the start table has no Lives
            // key.
            if (Game.State.current.energyState.IsEnergyInfinity)
            {
                table["Lives"] = lives;
            }
            Hashtable full = new Hashtable { { "StartGame", table } };

            Analytics.SendMatch3Analytic(levelId, full);
            // The reset happens after sending, so purchases made before the start are reported
            // here and counting for the level begins at zero.
            ClearAnalyticData();
        }

        public static void SendFailEvent(string levelId, List<TargetBase> targets, int turns, string levelSessionId, int lives, Hashtable stats)
        {
            Hashtable table = GetStandartTable(targets, turns, levelSessionId);

            table["ElementsCount"] = stats;
            // Bomb bonus uses are reported under the "Hammer" key.
            Hashtable inGameBonuses = new Hashtable { { "Hammer", m_countUseBombBonys } };
            table["InGameBonuses"] = inGameBonuses;
            table["BuyStepsCount"] = m_buyStepsCount;
            table["Lives"] = lives;
            // The event name includes the number of bought steps, so two step purchases give
            // "FailGame_2". Counters are not cleared here, so a retry keeps adding to them.
            Hashtable full = new Hashtable { { string.Format("FailGame_{0}", m_buyStepsCount), table } };

            Analytics.SendMatch3Analytic(levelId, full);
        }
        
        public static void SendCompleteEvent(string levelId, List<TargetBase> targets, int turns, string levelSessionId, int gameCurrencyCount, Hashtable stats, int currentStar, int addedStar)
        {
            Hashtable table = GetStandartTable(targets, turns, levelSessionId);

            Hashtable inGameBonuses = new Hashtable { { "Hammer", m_countUseBombBonys } };

            table["currentStar"] = currentStar;
            table["addedStar"] = addedStar;
            table["InGameBonuses"] = inGameBonuses;
            // A negative count becomes a marker text instead of a number.
            table["GameCurrencyCount"] = CheckGameCurrency(gameCurrencyCount);
            table["ElementsCount"] = stats;
            table["BuyStepsCount"] = m_buyStepsCount;
            Hashtable full = new Hashtable { { "CompleteTargets", table } };

            Analytics.SendMatch3Analytic(levelId, full);
            ClearAnalyticData();
        }
        
        public static void SendFinishLevelEvent(string levelId, List<TargetBase> targets, int turns, string levelSessionId, int gameCurrencyCount, Hashtable stats, string eventId)
        {
            Hashtable table = GetStandartTable(targets, turns, levelSessionId);
            table["GameCurrencyCount"] = CheckGameCurrency(gameCurrencyCount);
            // eventId is added only when it is neither null nor empty.
            if (!string.IsNullOrEmpty(eventId))
            {
                table["eventId"] = eventId;
            }
            Hashtable full = new Hashtable { { "FinishGame", table } };

            Analytics.SendMatch3Analytic(levelId, full);
            ClearAnalyticData();
        }

        static string CheckGameCurrency(int gameCurrencyCount)
        {
            // Any value of -1 or below gives the fixed marker; 0 gives "0" and 35 gives "35".
            if (gameCurrencyCount <= -1)
            {
                return "not calculate points";
            }
            return gameCurrencyCount.ToString();
        }

        private static Hashtable GetStandartTable(List<TargetBase> targets, int turns, string levelSessionId)
        {
            Hashtable firstTarget = null;
            Hashtable secondTarget = null;
            // Only the first two targets are reported. With one target, SecondTarget stays null,
            // and with an empty list both targets are null.
            if (targets.Count > 0)
            {
                firstTarget = GetTargetInfo(targets[0]);
            }
            if (targets.Count > 1)
            {
                secondTarget = GetTargetInfo(targets[1]);
            }
            Hashtable table = new Hashtable { { "FirstTarget", firstTarget }, { "SecondTarget", secondTarget }, { "TurnCount", turns }, { "LevelSessionID", levelSessionId } };

            return table;
        }

        private static void ClearAnalyticData()
        {
            m_countUseBombBonys = 0;
            m_buyStepsCount = 0;
            m_BuyBonusesCount.Clear();
            // Also clears the field's destroy statistics, so GameFieldController and its Stats
            // must exist whenever an event that resets is sent.
            GameControllerBase.GameFieldController.Stats.ClearStatDestroy();
        }

        private static Hashtable GetTargetInfo(TargetBase target)
        {
            // OverflowTargetCount is CountLogic plus OverflowCount; for example, 3 and 2 give 5.
            Hashtable targetNameValue = new Hashtable { { "Target", LevelTargetToString(target) }, { "TargetCount", target.Quantity }, { "OverflowTargetCount", target.CountLogic + target.OverflowCount } };
            return targetNameValue;
        }

        private static string LevelTargetToString(TargetBase target)
        {
            var targetType = target.TargetType.ToString();
            // Only Color6 targets get their colour appended, as "Color6:" followed by the colour.
            // If the object is not a Color6Target, the plain type name is kept.
            if (target.TargetType != TargetBase.Type.Color6)
                return targetType;
            var targetColor6 = target as Color6Target;
            if (targetColor6 != null)
                targetType = string.Format("Color6:{0}", targetColor6.Color);

            return targetType;
        }
    }
}
