/*
 * Keeps two sets of per-key counters for the game field, both keyed by strings from
 * GameFieldControllerStatsKeyGenerator. Stats holds current counts that AddToStatistic raises and
 * DeleteFromStatistic lowers or zeroes. StatsDestroy counts destroyed elements and is filled only
 * outside the Inited game state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MatchGame
{
    public class GameFieldControllerStats
    {
        public Action<string> OnDeleteElement;

        private readonly Dictionary<string, int> m_Stats = new Dictionary<string, int>();
        /// <summary>
        /// A Hashtable of boxed ints, read back by parsing their text.
        /// </summary>
        private Hashtable m_StatsDestroy = new Hashtable();

        public Dictionary<string, int> Stats
        {
            get { return m_Stats; }
        }

        public Hashtable StatsDestroy
        {
            get { return m_StatsDestroy; }
        }

        public void ClearStat()
        {
            m_Stats.Clear();
        }

        public void ClearStatDestroy()
        {
            m_StatsDestroy.Clear();
        }

        public void AddToStatistic(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // A new key starts at 0 and is then raised, so the first add gives 1.
            if (!m_Stats.ContainsKey(key))
            {
                m_Stats.Add(key, 0);
            }

            ++m_Stats[key];
        }

        public void AddDestroyStat(string key)
        {
            // Destroy counts are ignored while the game state is Inited, so nothing counts until
            // that state is left.
            if (GameControllerBase.Instance.State == GameController.GameState.Inited)
            {
                return;
            }

            if (!m_StatsDestroy.ContainsKey(key))
            {
                m_StatsDestroy.Add(key, 0);
            }

            // A stored 2 becomes 3; a key added just above goes from 0 to 1.
            m_StatsDestroy[key] = int.Parse(m_StatsDestroy[key].ToString()) + 1;
        }

        public void DeleteFromStatistic(string key, bool toZero = false)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // Deleting requires an earlier AddToStatistic with the same key; there is no lower
            // bound, so more deletes than adds give negative counts.
            if (!m_Stats.ContainsKey(key))
            {
                throw new InvalidOperationException(string.Format("{0} - Key not found! NOTE: Before deleting, add something using this key.", key));
            }

            if (toZero)
            {
                m_Stats[key] = 0;
            }
            else
            {
                --m_Stats[key];
            }
        }

        public int GetCountFromStatistic(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // An unknown key reads as 0 rather than throwing, unlike DeleteFromStatistic.
            if (!m_Stats.ContainsKey(key))
            {
                return 0;
            }

            return m_Stats[key];
        }
    }
}
