/*
 * Holds the currency packages in a privately constructed singleton and reads and writes them as a
 * "data" array of GameCurrency.Item hashtables. It also prices an amount of dust by picking a
 * dust-per-cost ratio from those packages.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using Map.Minions;
using UnityEngine;

namespace Map.Store
{
    public class GameCurrencyConfig : BaseGameConfig
    {
        private static GameCurrencyConfig _gameCurrencyConfigInstance;

        private GameCurrencyConfig() { }

        public static GameCurrencyConfig Instance
        {
            get
            {
                if (_gameCurrencyConfigInstance != null)
                {
                    return _gameCurrencyConfigInstance;
                }

                _gameCurrencyConfigInstance = new GameCurrencyConfig();
                _gameCurrencyConfigInstance.LoadInGame();
                return _gameCurrencyConfigInstance;
            }
        }
        
        public readonly List<GameCurrency.Item> List = new List<GameCurrency.Item>();


        public override string GetName()
        {
            return "default-gamecurrency";
        }
        
        public override string GetJsonData()
        {
            ArrayList array = new ArrayList();
            foreach (GameCurrency.Item description in List)
            {
                array.Add(description.ToHashtable());
            }

            string json = JSON.JsonEncode(new Hashtable(1) { { "data", array } });
            return json;
        }

        public override void ParseJsonData(string jsonData)
        {
            List.Clear();

            Hashtable jsonObject = JSON.JsonDecode(jsonData) as Hashtable;
            if (jsonObject == null)
                return;

            ArrayList array = jsonObject.Get<ArrayList>("data", new ArrayList());
            foreach (var obj in array)
            {
                GameCurrency.Item item = new GameCurrency.Item();
                item.SetHashtable((Hashtable)obj);
                List.Add(item);
            }
        }


        /// <summary>
        /// Expects a non-empty list sorted by ascending amount. Below the smallest package, the
        /// rate is 80% of that package's rate, so small buys cost more. For example, with packages
        /// (100 dust, cost 10) and (500, 50), 50 dust uses 0.8*100/10 = 8 and costs ceil(6.25) = 7.
        /// </summary>
        public int GetPriceForDust(int dustCount)
        {
            int cost = 0;
            float perfectRatio = 1f;
            if (dustCount < List[0].amount) {
                perfectRatio = 0.8f * List[0].amount / List[0].cost;
            }
            else if (dustCount >= List[List.Count - 1].amount) {
                // dust is more than perfectly fit in any of the available packages
                perfectRatio = 1f * List[List.Count - 1].amount / List[List.Count - 1].cost;
            }
            else {
                for (int i = 0; i < List.Count - 1; i++) {
                    // Finds the package whose amount is at or below dustCount while the next
                    // package's amount is above it. With the packages above, 300 dust uses 100/10
                    // = 10 and costs 30.
                    if ((dustCount >= List[i].amount)&&(dustCount < List[i+1].amount)) {                   
                        // Multiplying by 1f first makes this a float division. Integer division
                        // would drop the fraction, so 500/40 would give 12 instead of 12.5.
                        perfectRatio = 1f * List[i].amount / List[i].cost;
                        break;
                    }
                }
            }
            cost = Mathf.CeilToInt(dustCount / perfectRatio);
            return cost;
        }
    }
}
