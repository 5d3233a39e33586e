/*
 * Keeps every character desire description from the JSON config, plus a separate list of used
 * descriptions stored in the current game state. The first Instance access builds the object and
 * runs Load, which fills UsedList from Game.State.current.UsedDesires before calling LoadInGame.
 * SaveUsed writes UsedList back to the same place. Clear drops the shared instance, so the next
 * access rebuilds it.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Quests
{
    public class GameCharacterDesiresConfig : BaseGameConfig
    {
        private static GameCharacterDesiresConfig _instance;
        public static GameCharacterDesiresConfig Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                _instance = new GameCharacterDesiresConfig();
                _instance.Load();
                return _instance;
            }
        }
        
        /// <summary>
        /// Filled by ParseJsonData and sorted there by quest id.
        /// </summary>
        public readonly List<CharacterDesireDescription> AllList = new List<CharacterDesireDescription>();
        public List<CharacterDesireDescription> UsedList = new List<CharacterDesireDescription>();
        public override string GetName()
        {
            return "default-characters_desires";
        }

        public override string GetJsonData()
        {
            ArrayList array = new ArrayList();
            foreach (CharacterDesireDescription description in AllList)
            {
                array.Add(description.ToHashtable());
            }

            string json = JSON.JsonEncode(new Hashtable(1) { { "data", array } });
            return json;
        }

        public override void ParseJsonData(string jsonData)
        {
            // Only AllList is cleared; UsedList comes from game state and is not touched by
            // parsing.
            AllList.Clear();

            Hashtable jsonObject = JSON.JsonDecode(jsonData) as Hashtable;
            if (jsonObject == null)
                return;

            ArrayList data = jsonObject.Get<ArrayList>("data");
            if (data == null)
            {
                return;
            }

            foreach (var obj in data)
            {
                CharacterDesireDescription description = new CharacterDesireDescription();
                description.SetHashtable((Hashtable)obj);
                AllList.Add(description);
            }
            
            Sort();
        }

        public void Sort()
        {
            AllList.Sort(delegate (CharacterDesireDescription x, CharacterDesireDescription y)
            {
                // Ordinal comparison sorts by character codes, so the order does not depend on the
                // device culture; for example, "Q10" comes before "q02" because uppercase letters
                // have lower codes.
                return string.Compare(x.m_QuestId, y.m_QuestId, System.StringComparison.Ordinal);
            });
        }
       
        /// <summary>
        /// Linear search over AllList for the first description with this quest id; returns null if
        /// none matches.
        /// </summary>
        public CharacterDesireDescription GetById(string id)
        {
            for (int k = 0; k < AllList.Count; k++)
            {
                if (AllList[k].m_QuestId == id)
                {
                    return AllList[k];
                }
            }

            return null;
        }

        public List<string> GetNames()
        {
            List<string> desires = new List<string>();
            foreach (CharacterDesireDescription description in AllList)
            {
                desires.Add(description.m_QuestId);
            }
            return desires;
        }

        /// <summary>
        /// Reuses the Hashtable already held by the state, replaces its "data" entry with one
        /// hashtable per used description, then assigns the table back to the state property.
        /// </summary>
        public void SaveUsed()
        {
            Hashtable containerUsed = Game.State.current.UsedDesires;
            ArrayList arrayUsed = new ArrayList();
            if (UsedList == null)
            {
                return;
            }
            foreach (CharacterDesireDescription collection in UsedList)
            {
                Hashtable item = collection.ToHashtable();
                arrayUsed.Add(item);
            }
            containerUsed["data"] = arrayUsed;
            Game.State.current.UsedDesires = containerUsed;
        }
        
        
        /// <summary>
        /// Game.State.current and its UsedDesires table must exist before the first Instance
        /// access. Entries are appended without clearing UsedList, so calling Load a second time on
        /// one instance adds them again.
        /// </summary>
        public void Load()
        {
            Hashtable containerUsed = Game.State.current.UsedDesires;
            ArrayList arrayUsed = containerUsed["data"] as ArrayList;
            if (arrayUsed != null)
            {
                foreach (Hashtable item in arrayUsed)
                {
                    CharacterDesireDescription description = new CharacterDesireDescription();
                    description.SetHashtable(item);
                    UsedList.Add(description);
                }
            }
            LoadInGame();
        }

        /// <summary>
        /// The next Instance access creates a new object and runs Load on it.
        /// </summary>
        public static void Clear()
        {
            _instance = null;
        }
    }
}
