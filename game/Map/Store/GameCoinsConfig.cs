/*
 * Holds the coin store items in a singleton that only Instance can create, since the constructor
 * is private. The items are converted to and from a JSON object whose "data" array has one
 * hashtable per Coins.Item, and GetModelByID finds an item by its id.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using Map.Minions;
using UnityEngine;

namespace Map.Store
{
    public class GameCoinsConfig : BaseGameConfig
    {
        private static GameCoinsConfig _gameCoinsConfigInstance;

        private GameCoinsConfig() { }

        public static GameCoinsConfig Instance
        {
            get
            {
                if (_gameCoinsConfigInstance != null)
                {
                    return _gameCoinsConfigInstance;
                }

                _gameCoinsConfigInstance = new GameCoinsConfig();
                _gameCoinsConfigInstance.LoadInGame();
                return _gameCoinsConfigInstance;
            }
        }

        public readonly List<Coins.Item> List = new List<Coins.Item>();
        /// <summary>
        /// Static and not touched by GetJsonData or ParseJsonData, so it keeps this value unless
        /// other code sets it.
        /// </summary>
        public static int StarterPerDay = 5;
        

        public override string GetName()
        {
            return "default-coinssettings";
        }
        
        public override string GetJsonData()
        {
            ArrayList array = new ArrayList();
            for (int i = 0, ii = List.Count; i < ii; i++)
            {
                array.Add(List[i].ToHashtable());
            }

            string json = JSON.JsonEncode(new Hashtable(1) { { "data", array } });
            return json;
        }

        public override void ParseJsonData(string jsonData)
        {
            // Clearing first means undecodable text leaves the store with no items.
            List.Clear();

            Hashtable jsonObject = JSON.JsonDecode(jsonData) as Hashtable;
            if (jsonObject == null)
                return;

            ArrayList array = jsonObject.Get<ArrayList>("data", new ArrayList());
            for (int i = 0; i < array.Count; i++)
            {
                Coins.Item item = new Coins.Item();
                item.SetHashtable((Hashtable)array[i]);
                List.Add(item);
            }
        }
        
        /// <summary>
        /// Linear search that returns the first item whose id matches, or null when none does; with
        /// duplicate ids, later items are never returned.
        /// </summary>
        public Coins.Item GetModelByID(string id)
        {
            for (int i = 0;  i < List.Count; i++) {
                if (List[i].id == id) {
                    return List[i];
                }
            }
            return null;
        }
    }
}
