/*
 * Tracks achievement progress and keeps it in the saved game state. Level statuses live in dict,
 * counters such as coins or steps live in htValues, and counted buildings live in htConnected.
 * SaveUsed puts all of them in one root table, writes it to State.current.UsedGameAchivments and
 * marks the state dirty. LoadUsed rebuilds them from that state and needs config loaded first.
 * Most mutators save at once, and most of those then push the done count from config to the HUD.
 */
using Game;
using GameEditor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Quests
{
    public class GameAchievementManager
    {
        public GameAchievementConfig config;

        /// <summary>
        /// Root table stored in the game state; holds the sub-tables under "status", "values" and
        /// "connected", plus the "AchievShow" flag.
        /// </summary>
        Hashtable htUsed;
        Hashtable htStatus;
        Hashtable htValues;
        Hashtable htConnected;

        /// <summary>
        /// Working copy of level statuses, keyed "&lt;achievement id&gt;_&lt;level&gt;"; htStatus
        /// is rebuilt from it as int values on every save.
        /// </summary>
        Dictionary<string, GameAchievementLevel.LevelStatus> dict = new Dictionary<string, GameAchievementLevel.LevelStatus>();
        

        public GameAchievementManager()
        {
            config = new GameAchievementConfig();
            // config must be loaded before LoadUsed, which reads config.IsEmpty and config.list to
            // decide which saved statuses to keep.
            config.Load();

            LoadUsed();
        }

        public void Reset()
        {
            // Every table is emptied in place, so SaveUsed then stores a root holding only three
            // empty sub-tables.
            dict.Clear();

            htStatus.Clear();
            htValues.Clear();
            htConnected.Clear();
            
            htUsed.Clear();
            
            config = null;
            config = new GameAchievementConfig();
            config.Load();

            SaveUsed();
        }

        public void SetStatus(string id, GameAchievementLevel.LevelStatus status)
        {
            // Only dict changes here; SaveUsed copies it into htStatus before the HUD gets the new
            // done count.
            dict[id] = status;

            SaveUsed();

            Singleton<Main>.Instance.map.m_HUD.UpdateAchievementsCount(GetAchievementsDoneCount());
        }

        public GameAchievementLevel.LevelStatus GetStatus(string id)
        {
            if(dict == null)
            {
                LoadUsed();
            }

            // Levels with no recorded status count as Active.
            if (dict.ContainsKey(id) == false)
            {
                return GameAchievementLevel.LevelStatus.Active;
            }

            return dict[id];
        }

        public int GetAchievementsDoneCount()
        {
            config.UpdateStatus();
            return config.GetDoneCount();
        }

        public int GetCoinsCount()
        {
            return GetValue("coins");
        }

        public void AddCoinsCount(int count)
        {
            AddValue("coins", count);
            
            Singleton<Main>.Instance.map.m_HUD.UpdateAchievementsCount(GetAchievementsDoneCount());
        }

        public int GetBuiltCount()
        {
            return GetValue("built");
        }

        public void AddBuiltCount(int count = 1)
        {
            UnityEngine.Debug.Log("AddBuiltCount");

            AddValue("built", count);

            Singleton<Main>.Instance.map.m_HUD.UpdateAchievementsCount(GetAchievementsDoneCount());
        }

        public void AddDecorCount(int count)
        {
            UnityEngine.Debug.Log("AddDecorCount");

            AddValue("decor", count);

            Singleton<Main>.Instance.map.m_HUD.UpdateAchievementsCount(GetAchievementsDoneCount());
        }

        public int GetDecorCount()
        {
            return GetValue("decor");
        }


        public int GetBuildingsUpgrateCount()
        {
            return GetValue("buildingsUpgrate");
        }

        public void AddBuildingsUpgradedCount(int count = 1)
        {
            AddValue("buildingsUpgrate", count);

            Singleton<Main>.Instance.map.m_HUD.UpdateAchievementsCount(GetAchievementsDoneCount());
        }

        public int GetConnectCount()
        {
            return GetValue("connected");
        }

        /// <summary>
        /// Each buildingID is counted once; a repeat call returns before adding, saving or
        /// refreshing the HUD. The "connected" counter in htValues is separate from the htConnected
        /// table that htUsed stores under the same key.
        /// </summary>
        public void AddConnectCount(string buildingID, int count)
        {
            if (htConnected.ContainsKey(buildingID) == true)
            {
                return;
            }
            
            AddValue("connected", count);
            htConnected[buildingID] = true;

            Singleton<Main>.Instance.map.m_HUD.UpdateAchievementsCount(GetAchievementsDoneCount());
        }

        public int GetGameCount()
        {
            return GetValue("game");
        }

        /// <summary>
        /// Game, win and step counters are saved but, unlike the other counters, do not refresh the
        /// HUD.
        /// </summary>
        public void AddGameCount(int count)
        {
            AddValue("game", count);
        }

        public int GetWinCount()
        {
            return GetValue("win");
        }

        public void AddWinCount(int count)
        {
            AddValue("win", count);
        }

        public int GetStepCount()
        {
            return GetValue("steps");
        }

        public void AddStepCount(int count)
        {
            AddValue("steps", count);
        }

        /// <summary>
        /// Stored values are read through ToString and int.TryParse, so both an int and its text
        /// form work; a missing or unparsable entry gives 0, e.g. "12" reads as 12.
        /// </summary>
        public int GetValue(string key)
        {
            int value = 0;
            if(htValues.ContainsKey(key) == true)
            {
                int.TryParse(htValues[key].ToString(), out value);
            }

            return value;
        }

        public void AddValue(string key, int count)
        {
            int value = 0;
            if (htValues.ContainsKey(key) == true)
            {
                int.TryParse(htValues[key].ToString(), out value);
            }

            // A missing key starts from 0, so the first AddBuiltCount() stores 1, and a stored 3
            // becomes 4.
            value += count;
            htValues[key] = value;

            SaveUsed();
        }

        public void LoadUsed()
        {
            dict.Clear();

            htUsed = State.current.UsedGameAchivments;

            if(htUsed == null)
            {
                htUsed = new Hashtable();
            }

            // Statuses are looked up only for keys built from the current config, e.g. achievement
            // id "a" at level 2 gives "a_2". Saved entries that match no configured level stay out
            // of dict and are therefore not written back by the next SaveUsed.
            if (config.IsEmpty == false)
            {
                if (htUsed.ContainsKey("status") == true)
                {
                    htStatus = (Hashtable)htUsed["status"];

                    foreach (GameAchievement question in config.list)
                    {
                        foreach (GameAchievementLevel level in question.listLevels)
                        {
                            string key = string.Format("{0}_{1}", question.id, level.level);

                            if (htStatus.ContainsKey(key) == true)
                            {
                                // Statuses are stored as ints and parsed back through their text
                                // form before the cast to the enum.
                                GameAchievementLevel.LevelStatus levelStatus = (GameAchievementLevel.LevelStatus)int.Parse(htStatus[key].ToString());

                                dict.Add(key, levelStatus);
                            }
                        }
                    }
                }
            }

            if (htStatus == null)
            {
                htStatus = new Hashtable();
            }

            
            if (htUsed.ContainsKey("values") == true)
            {
                htValues = (Hashtable)htUsed["values"];
            }
            else
            {
                htValues = new Hashtable();
            }

            if (htUsed.ContainsKey("connected") == true)
            {
                htConnected = (Hashtable)htUsed["connected"];
            }
            else
            {
                htConnected = new Hashtable();
            }
        }

        public void SaveUsed()
        {
            htStatus.Clear();

            foreach (KeyValuePair<string, GameAchievementLevel.LevelStatus> pair in dict)
            {
                htStatus[pair.Key] = (int)pair.Value;
            }

            htUsed["status"] = htStatus;
            htUsed["values"] = htValues;
            htUsed["connected"] = htConnected;

            State.current.UsedGameAchivments = htUsed;
            State.current.MarkAsDirty();
        }

        public bool AchievShow
        {
            get
            {
                // The getter only tests whether the key exists in htUsed; the stored bool is never
                // read.
                if(htUsed.Contains("AchievShow") == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                htUsed["AchievShow"] = value;
            }
        }
    }
}
