/*
 * Models achievements and their levels and loads them from a JSON config.
 * GameAchievementConfig.Load takes the config text from the first non-empty source, trying in turn
 * the server config controller, a file in the root configs directory, and a Resources text asset.
 * LoadString parses the "achivment" array into GameAchievement objects, each with its levels, and
 * sorts them by sortNumber. Each level's status is persisted through the AchievementManager under
 * the key "<achievement id>_<level>". UpdateStatus marks a level Done once the achievement's
 * Progress reaches its count, and an achievement is Closed when all its levels are Closed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Json = LitJson.JsonMapper;
using System.Collections;
using Server;
using Map;
using Map.Buildings;


namespace GameEditor
{
   public class GameAchievementLevel
    {
        public int level = 1;
        public string infoId ="test_info";
        public int count;
        public int prize;
        /// <summary>
        /// The prize is held as a SafeInt, which is what ToHashtable writes and SetHashtable fills.
        /// Neither method touches the plain prize field.
        /// </summary>
        public SafeInt prizeS;
        public GameAchievement gameAchievement;
        public enum LevelStatus
        {
            Active,
            Done,
            Closed
        }
        /// <summary>
        /// Cached status, refreshed from the AchievementManager by UpdateStatus.
        /// </summary>
        private LevelStatus status;

        /// <summary>
        /// The level number and the plain prize are not written. On load, the level comes from the
        /// entry's position in the list.
        /// </summary>
        public Hashtable ToHashtable()
        {
            return new Hashtable
            {
                { "count", count },
                { "prizeSafe", prizeS.ToString() },
                {"infoId",infoId }
            };
        }

        public void SetHashtable(Hashtable ht)
        {
            if (ht["count"] != null)
                count = int.Parse(ht["count"].ToString());
           
             // The prize starts at 0 and is taken from "prizeSafe" if that parses. Otherwise the
             // integer under "prize" is written into it, and with neither key present it stays 0.
             bool success = false;
             prizeS = new SafeInt(0);
            if (ht["prizeSafe"] != null)
            {
                success = SafeInt.TryParse(ht["prizeSafe"].ToString(), out prizeS);
            }
            if (!success && ht["prize"] != null)
            {
                prizeS.Val = int.Parse(ht["prize"].ToString());
            }
            if (ht["infoId"] != null)
                infoId = (string)ht["infoId"];
        }

        public LevelStatus Status
        {
            set
            {
                // Setting a new value persists it at once; setting the same value does nothing.
                if (value != status)
                {
                    status = value;
                    SaveStatus();
                }


            }

            get
            {
                return status;
            }
        }

        public void SaveStatus()
        {
            // For example, achievement id "a" at level 2 uses the key "a_2".
            Quests.GameQuestsSingleton.Instance.AchievementManager.SetStatus(string.Format("{0}_{1}",gameAchievement.id,level) ,status );
        }

        public void UpdateStatus()
        {
            // A Closed level keeps its cached status and is never reloaded here.
            if (status == LevelStatus.Closed)
                return;

            // The stored status replaces the cached one, and a Done level stays Done without its
            // progress being checked.
            status = Quests.GameQuestsSingleton.Instance.AchievementManager.GetStatus(string.Format("{0}_{1}", gameAchievement.id, level));
            if (status == LevelStatus.Done)
                return;
            int progress = gameAchievement.Progress();
            // Going through Status rather than the field saves the new Done status. For example,
            // with count 10 and progress 12, an Active level turns Done.
            if (progress >= count && Status == LevelStatus.Active)
            {
                Status = LevelStatus.Done;
            }
        }
    }

    public class GameAchievement
    {
        public string id;
        public int sortNumber;
        public string titleId;
        public string iconId;
        public GameAchievementType type  = GameAchievementType.Buildings;
        public string buildingID; 
        public GameAchievementConfig config;

        /// <summary>
        /// Cache of the computed Status; once it is Closed it stays Closed.
        /// </summary>
        private AchievemenStatus status;

        public List<GameAchievementLevel> listLevels = new List<GameAchievementLevel>();

        public GameAchievementLevel AddNew()
        {

            // The new level is not linked back to this achievement. SaveStatus and UpdateStatus
            // read gameAchievement, so set it before using them.
            GameAchievementLevel newLevel = new GameAchievementLevel();
            listLevels.Add(newLevel);
            return newLevel;
        }
        

        public enum GameAchievementType
        {
            Buildings,//0
            Coins,//1
            Connections, //2
            BuildingsUpgrate,//3
            Steps, //4
            Games, //5
            Wins, //6
            BuildingsID, //7,
            Decor,//8
        }

        public enum AchievemenStatus
        {
            Active,
            Closed
        }

        /// <summary>
        /// Counterpart of SetHashtable. config is not stored, and levels are written in list order.
        /// </summary>
        public Hashtable ToHashtable()
        {
            Hashtable ht = new Hashtable();
            ht["sortNumber"] = sortNumber;
            ht["id"] = id;
            ht["titleId"] = titleId;
            ht["type"] = (int)type;
            ht["buildingID"] = buildingID;
            ArrayList ar = new ArrayList();
            for (int i = 0; i < listLevels.Count; i++)
            {
                ar.Add(listLevels[i].ToHashtable());
            }

            ht["listLevels"] = ar;


            ht["iconId"] = iconId;
            return ht;
        }

        public void SetHashtable(Hashtable ht)
        {
            // sortNumber, id, titleId and type are required; the remaining keys are optional.
            sortNumber = int.Parse(ht["sortNumber"].ToString());
            id = (string)ht["id"];
            titleId = (string)ht["titleId"];
            type = (GameAchievementType)int.Parse(ht["type"].ToString());
            if (ht["iconId"] != null)
                iconId = (string)ht["iconId"];
            if (ht["buildingID"] != null)
                buildingID = (string)ht["buildingID"];
            if (ht["listLevels"] != null)
            {
                var htl = ht.Get<ArrayList>("listLevels");
                listLevels.Clear();
                if (htl != null)
                {
                    for (int i = 0; i < htl.Count; i++)
                    {
                        var htleval = (Hashtable)htl[i];
                        var leval = new GameAchievementLevel();
                        // Levels are numbered by position starting from 0, so reordering the
                        // entries changes each level's status key.
                        leval.level = i;
                        leval.gameAchievement = this;
                        leval.SetHashtable(htleval);


                        listLevels.Add(leval);
                    }

                }



            }
           
        }

        public AchievemenStatus Status
        {
            get
            {
                // Any level that is not Closed keeps the achievement Active. When every level is
                // Closed, or there are no levels at all, the achievement becomes Closed.
                if (status != AchievemenStatus.Closed)
                {
                    for (int i = 0; i < listLevels.Count; i++)
                    {
                        if (listLevels[i].Status != GameAchievementLevel.LevelStatus.Closed)
                        {
                            status = AchievemenStatus.Active;
                            return status;
                        }
                    }
                }
                status = AchievemenStatus.Closed;
                return status;

            }
        }

        public bool IsEmpty
        {
            get { return listLevels.Count == 0; }

        }

        public GameAchievementLevel CurentLevel
        {
            get
            {
                // Returns the first level not yet Closed, or the last level when all are Closed.
                // An empty list makes Last throw.
                foreach (var cur in listLevels)
                {
                    if (cur.Status != GameAchievementLevel.LevelStatus.Closed)
                        return cur;
                }

                return listLevels.Last();
            }
        }

        public int Progress()
        {
            // Each type reads its counter from the AchievementManager, except BuildingsID, which
            // counts map buildings with buildingID. Any type not listed yields 0.
            switch (type)
            {
                case GameAchievement.GameAchievementType.Coins:
                    return Quests.GameQuestsSingleton.Instance.AchievementManager.GetCoinsCount();
                case GameAchievement.GameAchievementType.Buildings:
                    return Quests.GameQuestsSingleton.Instance.AchievementManager.GetBuiltCount();
                case GameAchievement.GameAchievementType.Connections:
                    return Quests.GameQuestsSingleton.Instance.AchievementManager.GetConnectCount();
                case GameAchievement.GameAchievementType.BuildingsUpgrate:
                    return Quests.GameQuestsSingleton.Instance.AchievementManager.GetBuildingsUpgrateCount();
                case GameAchievement.GameAchievementType.Games:
                    return Quests.GameQuestsSingleton.Instance.AchievementManager.GetGameCount();
                case GameAchievement.GameAchievementType.Wins:
                    return Quests.GameQuestsSingleton.Instance.AchievementManager.GetWinCount();
                case GameAchievement.GameAchievementType.Steps:
                    return Quests.GameQuestsSingleton.Instance.AchievementManager.GetStepCount();
                case GameAchievement.GameAchievementType.BuildingsID:
                    return Game.Main.Instance.map.MapObjectsController.GetBuildingCount(buildingID);
                case GameAchievement.GameAchievementType.Decor:
                    return Quests.GameQuestsSingleton.Instance.AchievementManager.GetDecorCount();

                default:
                    return 0;
            }
        }
    }

    public class GameAchievementConfig
    {
        private const string FileName = "default-puzzle_gameachivment";
       

        public List<GameAchievement> list = new List<GameAchievement>();

        /// <summary>
        /// Latch for HasAchiev: once it is true it is not recomputed.
        /// </summary>
        bool hasAchiev = false;


        public bool IsEmpty
        {
            get { return list.Count == 0; }
        }

        public string name
        {
            get { return FileName; }
        }

        public GameAchievement AddNew()
        {

            GameAchievement newLevel = new GameAchievement();
            list.Add(newLevel);
            return newLevel;
        }

        public List<string> GetListIds()
        {
            return list.Select(s => s.id).ToList();
        }
        public GameAchievement GetDesc(string id)
        {
            // Matching ignores case because both ids are lowered.
            return list.Find(f => f.id.ToLower() == id.ToLower());
        }
        public void Sort()
        {
            // Orders by sortNumber ascending; lists with zero or one entry are left as they are.
            if (list != null && 1 < list.Count)
            {
                list = (from s in list orderby s.sortNumber ascending select s).ToList();
            }
        }

        public void Save()
        {
            string res = GetString();
            // Writes into the project's Assets/Resources folder, which Load's last fallback reads
            // as a text asset.
            File.WriteAllText("Assets/Resources/" + FileName + ".json", res);
        }

        public string GetString()
        {
            ArrayList resAr = new ArrayList();
            for (int i = 0; i < list.Count; i++)
            {
                resAr.Add(list[i].ToHashtable());
            }
            var resHash = new Hashtable { { "achivment", resAr } };
            string res = JSON.JsonEncode(resHash);
            return res;
        }

        public void Load()
        {
            string res = string.Empty;

            // The server copy takes priority over local copies whenever it is non-empty.
            res = Singleton<Server.ServerIO>.Instance.ServerGameConfigController.GetConfig(FileName);


            if(string.IsNullOrEmpty(res))
            {
                string path = Game.ABTestingData.GetPathToRootConfigsDirectory();
                path = Path.Combine(path, string.Format("{0}.json", FileName));
                if (File.Exists(path))
                {
                    res = File.ReadAllText(path);
                }
            }

            if (string.IsNullOrEmpty(res))
            {
                TextAsset asset = UnityEngine.Resources.Load<TextAsset>(FileName);
                if (asset == null)
                {
                    // With no source at all, the current list is kept unchanged.
                    return;
                }
                res = asset.text;
            }

            LoadString(res);
        }

        public void LoadString(string csv)
        {
            // The list is cleared before parsing, so text that fails to decode or lacks
            // "achivment" leaves it empty.
            list.Clear();
            var data = JSON.JsonDecode(csv);
            if (data == null)
            {
                return;
            }

            var arin = data.Get<ArrayList>("achivment");
            if (null == arin)
            {
                return;
            }

            for (int i = 0; i < arin.Count; i++)
            {
                GameAchievement eq = new GameAchievement();
                eq.SetHashtable((Hashtable)arin[i]);
                // The back reference is set after SetHashtable, though the levels already get
                // their achievement inside it.
                eq.config = this;
                list.Add(eq);

            }

            Sort();
        }


        public void UpdateStatus()
        {
            // Refreshes every level of every achievement through
            // GameAchievementLevel.UpdateStatus.
            list.ForEach(l =>
            {
                l.listLevels.ForEach(f => f.UpdateStatus());
            });
            
        }

        public bool HasAchiev
        {
            get
            {
                if (hasAchiev)
                {
                    return true;
                }
                // True when any level of any achievement is Done or Closed.
                hasAchiev = list.Sum(s => s.listLevels.Count(c=>c.Status ==GameAchievementLevel.LevelStatus.Done || c.Status == GameAchievementLevel.LevelStatus.Closed)) > 0;
                return hasAchiev;
           
            }
        }

        public int GetDoneCount()
        {
            // Counts only Done levels; Closed ones are not included.
            return list.Sum(s => s.listLevels.Count(c => c.Status == GameAchievementLevel.LevelStatus.Done));
        }
    }


}
