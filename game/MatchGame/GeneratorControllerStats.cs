/*
 * Per-key counter of dropped elements. AddToStatistic starts an unseen key at zero and then
 * increments it. GetCountFromStatistic reports zero for unseen keys, and null keys throw
 * ArgumentNullException.
 */
using System;
using System.Collections.Generic;

namespace MatchGame {
    public class GeneratorControllerStats
    {
        private readonly Dictionary<string, int> m_Stats = new Dictionary<string, int>();
        
        /// <summary>
        /// Keys come from GameFieldControllerStatsKeyGenerator, so drops of the same element
        /// description share one counter.
        /// </summary>
        public void AddToStatistic(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            
            if (!m_Stats.ContainsKey(key))
            {
                m_Stats.Add(key, 0);
            }

            m_Stats[key]++;
        }

        public int GetCountFromStatistic(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            
            if (!m_Stats.ContainsKey(key))
            {
                return 0;
            }

            return m_Stats[key];
        }

        public void Clear()
        {
            m_Stats.Clear();
        }
    }
}
