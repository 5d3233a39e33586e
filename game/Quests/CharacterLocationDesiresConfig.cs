/*
 * Holds character location desires as a lazily created singleton. Load first restores the used
 * list from State.current.UsedLocationDesires, then calls LoadDefault. LoadDefault tries the
 * server config, then the A/B testing file, then a Resources asset, each only when the earlier
 * sources gave nothing. It passes the text to LoadString, which rebuilds the full list and sorts
 * it by quest id. SaveUsed writes the used list back to the state, and SaveDefault writes the full
 * list into the Resources folder.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Game;

namespace Quests
{
	public class CharacterLocationDesiresConfig
   {
       private static CharacterLocationDesiresConfig _instance = null;
       public static CharacterLocationDesiresConfig Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new CharacterLocationDesiresConfig();
                    _instance.Load();
                }
                return _instance;
            }
        }
        public List<CharacterLocationDesireDescription> allList = new List<CharacterLocationDesireDescription>();
        public List<CharacterLocationDesireDescription> usedList = new List<CharacterLocationDesireDescription>();

        /// <summary>
        /// The same name serves as the server config key, the A/B file name and the Resources asset
        /// name.
        /// </summary>
        private const string m_Path = "default-characters_location_desires";
       public string Name {
            get {
               return m_Path;
           }
       }
       public void Sort()
       {
           allList.Sort((CharacterLocationDesireDescription x, CharacterLocationDesireDescription y) =>
           {
               // Ids are compared as strings, so "q10" sorts before "q2".
               return x.m_QuestId.CompareTo(y.m_QuestId);
           });
       }

       /// <summary>
       /// A linear search that returns the first entry whose quest id matches, or null when none
       /// does.
       /// </summary>
       public CharacterLocationDesireDescription GetByID(string id)
       {
           for (int i = 0; i < allList.Count; i++)
               if (allList[i].m_QuestId == id)
                   return allList[i];
           return null;
       }

       public List<string> GetNames()
       {
           List<string> ret = new List<string>();
           for (int i = 0; i < allList.Count; i++)
               ret.Add(allList[i].m_QuestId);
           return ret;
       }

       public void SaveUsed()
       {
           Hashtable date = State.current.UsedLocationDesires;
           ArrayList result = new ArrayList();
           // When the used list is null, nothing is written and the state is left untouched.
           if (usedList != null)
           {
               foreach (CharacterLocationDesireDescription inf in usedList)
               {
                   Hashtable h = inf.ToHashtable();
                   result.Add(h);
               }
               date["data"] = result;
               State.current.UsedLocationDesires = date;
           }
       }

       public void SaveDefault()
       {
           string jsonString = GetString();
           File.WriteAllText("Assets/Resources/default-characters_location_desires.json", jsonString);

       }
       public string GetString()
       {
           ArrayList data = new ArrayList();

           for (int i = 0; i < allList.Count; i++)
               data.Add(allList[i].ToHashtable());

           // The JSON holds only the "data" list, with no version or other keys.
           string jsonString = JSON.JsonEncode(new Hashtable(1){{"data", data}});

           return jsonString;
       }

       public void Load()
       {
           Hashtable date = State.current.UsedLocationDesires;
           // A missing or non-list "data" leaves the used list unchanged. Elements that are not
           // Hashtables throw on the cast.
           ArrayList data = date["data"] as ArrayList;
           if (data != null)
           {
               foreach (Hashtable h in data)
               {
                   CharacterLocationDesireDescription inf = new CharacterLocationDesireDescription();
                   inf.SetHashtable(h);
                   usedList.Add(inf);
               }
           }
           // The full list is loaded after the used list. The two do not depend on each other.
           LoadDefault();
       }

       public static void Clear()
       {
           _instance = null;
       }

       public void LoadDefault()
       {
           string json = string.Empty;

           json = Server.ServerIO.Instance.ServerGameConfigController.GetConfig(m_Path);

           if(string.IsNullOrEmpty(json))
            {
                string path = ABTestingData.GetPathToRootConfigsDirectory();
                path = Path.Combine (path, string.Format ("{0}.json", m_Path));
                if (File.Exists (path))
                {
                    string text = File.ReadAllText(path);
                    json = text;
                }
            }

            if(string.IsNullOrEmpty(json))
            {
                TextAsset text = UnityEngine.Resources.Load<TextAsset>(m_Path);
                // When every source fails, this returns before LoadString runs, so allList keeps
                // whatever it held before.
                if(text == null)
                    return;
                json = text.text;
            }

            LoadString(json);
       }

       public void LoadString(string json)
       {
           // The list is cleared before decoding, so text that does not decode, or that has no
           // "data" list, leaves allList empty.
           allList.Clear();

           var hash = JSON.JsonDecode(json);
           if(hash == null)
           {
                return;
           }

            ArrayList data = hash.Get<ArrayList>("data");

            if(data == null)
                return;

            for (int i = 0; i < data.Count; i++)
            {
                CharacterLocationDesireDescription desire = new CharacterLocationDesireDescription();
                desire.SetHashtable((Hashtable)data[i]);
                allList.Add(desire);
            }
            // Sorting after each load keeps allList in quest-id order for GetNames and GetByID.
            Sort();
        }
   }
}
