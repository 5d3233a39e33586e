/*
 * Holds the character help desire config as a lazily created singleton. The first access to
 * Instance runs Load. Load first runs LoadInGame, which fills the full desire list and the tuning
 * values through ParseJsonData and then sorts the list. Load then restores the used desires, the
 * current generation range and the next generation time from State.current.HelpDesires. SaveUsed
 * writes those values back. The current range starts at the defaults, is moved by
 * ShiftCurrentDesireGenerationRange and is reset by DropCurrentDesireGenerationSerie. Clear drops
 * the instance, so the next access reloads everything.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Game;

namespace Quests
{
	public class CharacterHelpDesiresConfig : BaseGameConfig
	{
		/// <summary>
		/// This version is written both to saves and to the config JSON. Load accepts saved used
		/// desires only when the saved version does not sort after it.
		/// </summary>
		private const string m_Version = "1.0";

        /// <summary>
        /// Created on the first access to Instance; Clear resets it to null.
        /// </summary>
        private static CharacterHelpDesiresConfig m_Instance = null;
        public static CharacterHelpDesiresConfig Instance
        {
            get
            {
                if(m_Instance == null)
                {
                    m_Instance = new CharacterHelpDesiresConfig();
                    // Load reads State.current, so a current state must exist before the first
                    // access.
                    m_Instance.Load();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Every desire in the config, sorted by character name after each parse.
        /// </summary>
        private List<CharacterHelpDesireDescription> m_AllList = new List<CharacterHelpDesireDescription>();
        public List<CharacterHelpDesireDescription> AllList
        {
            get { return m_AllList; }
        }

        /// <summary>
        /// Desires restored from the save and written back by SaveUsed.
        /// </summary>
        private List<CharacterHelpDesireDescription> m_UsedList = new List<CharacterHelpDesireDescription>();
        public List<CharacterHelpDesireDescription> UsedList
        {
            get { return m_UsedList; }
        }

        private int m_DesireGenerationInitLevel;
        public int DesireGenerationInitLevel
        {
            get { return m_DesireGenerationInitLevel; }
        }
        public void SetInitLevel(int initLevel)
        {
            m_DesireGenerationInitLevel = initLevel;
        }

        private float m_DefaultDesireGenerationTimeRangeMin;
        public float DefaultDesireGenerationTimeRangeMin
        {
            get { return m_DefaultDesireGenerationTimeRangeMin; }
        }
        public void SetDefaultDesireGenerationTimeRangeMin(float genTimeRangeMin)
        {
            m_DefaultDesireGenerationTimeRangeMin = genTimeRangeMin;
        }

        /// <summary>
        /// The current minimum comes from the save when present, and otherwise from the default.
        /// Shift and Drop then change it.
        /// </summary>
        private float m_CurrentDesireGenerationTimeRangeMin;
        public float CurrentDesireGenerationTimeRangeMin
        {
            get { return m_CurrentDesireGenerationTimeRangeMin; }
        }

        private float m_DefaultDesireGenerationTimeRangeMax;
        public float DefaultDesireGenerationTimeRangeMax
        {
            get { return m_DefaultDesireGenerationTimeRangeMax; }
        }
        public void SetDefaultDesireGenerationTimeRangeMax(float genTimeRangeMax)
        {
            m_DefaultDesireGenerationTimeRangeMax = genTimeRangeMax;
        }

        private float m_CurrentDesireGenerationTimeRangeMax;
        public float CurrentDesireGenerationTimeRangeMax
        {
            get { return m_CurrentDesireGenerationTimeRangeMax; }
        }

        /// <summary>
        /// Restored from the save, or 0 when the save has none. The config JSON never carries it.
        /// </summary>
        private double m_NextDesireGenerationTime;
        public double NextDesireGenerationTime
        {
            get { return m_NextDesireGenerationTime; }
        }
        public void SetNextDesireGenerationTime(double nextGenerationTime)
        {
            m_NextDesireGenerationTime = nextGenerationTime;
        }

        private float m_DesireGenerationTimeShiftDelta;
        public float DesireGenerationTimeShiftDelta
        {
            get { return m_DesireGenerationTimeShiftDelta; }
        }
        public void SetDesireGenerationTimeShiftDelta(float genTimeShiftDelta)
        {
            m_DesireGenerationTimeShiftDelta = genTimeShiftDelta;
        }

        /// <summary>
        /// Read from the config key "genSerieDropTime" and written back by GetJsonData.
        /// </summary>
        private float m_DesireGenerationSerieDropTime;
        public float DesireGenerationSerieDropTime
        {
            get { return m_DesireGenerationSerieDropTime; }
        }
        public void SetDesireGenerationSerieDropTime(float serieDropTime)
        {
            m_DesireGenerationSerieDropTime = serieDropTime;
        }

        private int m_ActiveDesiresMax;
        public int ActiveDesiresMax
        {
            get { return m_ActiveDesiresMax; }
        }
        public void SetActiveDesiresMax(int activeDesiresMax)
        {
            m_ActiveDesiresMax = activeDesiresMax;
        }
        /// <summary>
        /// This fixed value of 3 is separate from the configured ActiveDesiresMax.
        /// </summary>
        public static int ActiveDesiresMaxStatic { get { return 3; } }

        private int m_SessionDesiresMax;
        public int SessionDesiresMax
        {
            get { return m_SessionDesiresMax; }
        }
        public void SetSessionDesiresMax(int sessionMaxDesires)
        {
            m_SessionDesiresMax = sessionMaxDesires;
        }

        // ------ methods

        public void ShiftCurrentDesireGenerationRange()
        {
            // Both ends of the range move by the same delta. For example, a range of 60..120 with
            // a delta of 30 becomes 90..150. Repeated calls keep adding, with no cap in this
            // class.
            m_CurrentDesireGenerationTimeRangeMin += m_DesireGenerationTimeShiftDelta;
            m_CurrentDesireGenerationTimeRangeMax += m_DesireGenerationTimeShiftDelta;
        }

        public void DropCurrentDesireGenerationSerie()
        {
            // Restores the range to the configured defaults, undoing every shift so far.
            m_CurrentDesireGenerationTimeRangeMin = m_DefaultDesireGenerationTimeRangeMin;
            m_CurrentDesireGenerationTimeRangeMax = m_DefaultDesireGenerationTimeRangeMax;
        }

        public override string GetName()
        {
            // The name BaseGameConfig uses for the server config, the A/B file name and the
            // Resources asset.
            return "default-characters_help_desires";
        }

        public void Sort()
        {
            m_AllList.Sort((CharacterHelpDesireDescription x, CharacterHelpDesireDescription y) =>
            {
                // Entries are ordered by the character's name text, not by its numeric value.
                // List.Sort is not stable, so entries for the same character may change order.
                return x.Character.ToString().CompareTo(y.Character.ToString());
            });
        }

        public List<string> GetNames()
        {
            List<string> ret = new List<string>();
            for (int i = 0; i < m_AllList.Count; i++)
            {
                ret.Add(m_AllList[i].Id);
            }
            return ret;
        }

        public void SaveUsed()
        {
            // The save Hashtable is changed in place and then assigned back.
            var date = State.current.HelpDesires;
            date["version"] = m_Version;

            ArrayList result = new ArrayList();
            if (m_UsedList != null)
            {
                foreach (CharacterHelpDesireDescription inf in m_UsedList)
                {
                    Hashtable h = inf.ToHashtable();
                    result.Add(h);
                }
                // "desires" is written only when the used list exists. The range and next-time
                // keys are written every time.
                date["desires"] = result;
            }
            date["curGenTimeRangeMin"] = m_CurrentDesireGenerationTimeRangeMin;
            date["curGenTimeRangeMax"] = m_CurrentDesireGenerationTimeRangeMax;
            date["nextGenTime"] = m_NextDesireGenerationTime;

            State.current.HelpDesires = date;
        }

        public override string GetJsonData()
        {
            ArrayList data = new ArrayList();

            for (int i = 0; i < m_AllList.Count; i++)
                data.Add(m_AllList[i].ToHashtable());

            // These keys must match the ones ParseJsonData reads back.
            string jsonString = JSON.JsonEncode(new Hashtable()
                {
                    {"version", m_Version},
                    {"data", data},
                    {"initLevel", m_DesireGenerationInitLevel},
                    {"defGenTimeRangeMin", m_DefaultDesireGenerationTimeRangeMin},
                    {"defGenTimeRangeMax", m_DefaultDesireGenerationTimeRangeMax},
                    {"genTimeShiftDelta", m_DesireGenerationTimeShiftDelta},
                    {"genSerieDropTime", m_DesireGenerationSerieDropTime},
                    {"activeDesiresMax", m_ActiveDesiresMax},
                    {"sessionDesiresMax", m_SessionDesiresMax}
                });

            return jsonString;
        }

        public void Load()
        {
            LoadInGame();

            var date = State.current.HelpDesires;
            if (date["version"] != null)
            {
                string ver = date["version"].ToString();
                // The comparison is a string comparison. A saved "1.0" is accepted, while a saved
                // "2.0" is skipped and leaves the used list empty.
                if (string.Compare(m_Version, ver) >= 0)
                {
                    var data = date["desires"] as ArrayList;
                    if (data != null)
                    {
                        // Each saved entry is cast to Hashtable, so any other element type throws.
                        // Entries are added to the existing used list.
                        foreach (Hashtable h in data)
                        {
                            CharacterHelpDesireDescription inf = new CharacterHelpDesireDescription();
                            inf.SetHashtable(h);
                            m_UsedList.Add(inf);
                        }
                    }
                }
            }
            // The fallback uses the defaults just set by ParseJsonData. This is why LoadInGame has
            // to run first.
            if(date["curGenTimeRangeMin"] != null)
            {
                m_CurrentDesireGenerationTimeRangeMin = float.Parse(date["curGenTimeRangeMin"].ToString());
            }
            else
            {
                m_CurrentDesireGenerationTimeRangeMin = m_DefaultDesireGenerationTimeRangeMin;
            }
            if (date["curGenTimeRangeMax"] != null)
            {
                m_CurrentDesireGenerationTimeRangeMax = float.Parse(date["curGenTimeRangeMax"].ToString());
            }
            else
            {
                m_CurrentDesireGenerationTimeRangeMax = m_DefaultDesireGenerationTimeRangeMax;
            }
            if (date["nextGenTime"] != null)
            {
                m_NextDesireGenerationTime = double.Parse(date["nextGenTime"].ToString());
            }
            else
            {
                m_NextDesireGenerationTime = 0.0f;
            }
        }

        public override void ParseJsonData(string jsonData)
        {
            // The full list is cleared before decoding, so text that does not decode leaves it
            // empty while the tuning values keep their previous values.
            m_AllList.Clear();

            var hash = JSON.JsonDecode(jsonData);
            if(hash == null)
            {
                return;
            }

            ArrayList data = hash.Get<ArrayList>("data");
            for (int i = 0; i < data.Count; i++)
            {
                CharacterHelpDesireDescription desire = new CharacterHelpDesireDescription();
                desire.SetHashtable((Hashtable)data[i]);
                
                m_AllList.Add(desire);
            }

            // Every tuning key must be present, because a missing key throws on ToString.
            m_DesireGenerationInitLevel = int.Parse(hash["initLevel"].ToString());
            m_DefaultDesireGenerationTimeRangeMin = float.Parse(hash["defGenTimeRangeMin"].ToString());
            m_DefaultDesireGenerationTimeRangeMax = float.Parse(hash["defGenTimeRangeMax"].ToString());
            m_DesireGenerationTimeShiftDelta = float.Parse(hash["genTimeShiftDelta"].ToString());
            m_DesireGenerationSerieDropTime = float.Parse(hash["genSerieDropTime"].ToString());
            m_ActiveDesiresMax = int.Parse(hash["activeDesiresMax"].ToString());
            m_SessionDesiresMax = int.Parse(hash["sessionDesiresMax"].ToString());
            // Sorting runs after every successful parse, so AllList always comes out in
            // character-name order.
            Sort();
        }

        public static void Clear()
        {
            // The next access to Instance builds a fresh object and loads it again.
            m_Instance = null;
        }
    }
}
