/*
 * Holds a generator slot's list of settings, each tagged with the turn from which it applies, and
 * tracks which one is current. The constructor sorts the list by that turn and starts from the
 * earliest entry. UpdateSettings then moves to the latest entry whose turn has been reached.
 */
using System;
using System.Collections.Generic;

namespace MatchGame
{
    [Serializable]
    public class GeneratorModel
    {
        private List<GeneratorSlotSettings> m_settings;
        private GeneratorSlotSettings m_current;

        public GeneratorModel(List<GeneratorSlotSettings> settings)
        {
            m_settings = settings;
            
            if (HasSettings())
            {
                // Sorting reorders the caller's list in place, since m_settings is the same list
                // reference.
                m_settings.Sort((GeneratorSlotSettings x, GeneratorSlotSettings y) =>
                {
                    return x.m_turnToApply.CompareTo(y.m_turnToApply);
                });
                m_current = m_settings[0];
                
            }
        }

        public List<GeneratorSlotSettings> Settings => m_settings;

        public GeneratorSlotSettings CurrentSettings => m_current;

        //Обновляем моделю. Проверяем не нужно ли переопределить данные для спавна. Зависит от того на каком ходу мы сейчас находимся.
        public void UpdateSettings(int turn)
        {
            // Example: entries for turns 0, 5 and 10 pick the 5 entry at turn 7. If no entry has a
            // turn at or below the given turn, m_current stays as it was.
            GeneratorSlotSettings suitableSettings = null;
            for (int i = 0; i < m_settings.Count; ++i)
            {
                if (m_settings[i].m_turnToApply <= turn)
                {
                    if (suitableSettings == null || (suitableSettings != null && suitableSettings.m_turnToApply < m_settings[i].m_turnToApply))
                    {
                        suitableSettings = m_settings[i];
                        m_current = suitableSettings;
                    }
                }
            }
        }
        
        public bool HasSettings()
        {
            return m_settings != null && m_settings.Count != 0;
        }
    }
}
