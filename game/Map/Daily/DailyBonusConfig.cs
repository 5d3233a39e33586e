/*
 * Keeps the daily bonus descriptions in a shared instance that Instance creates and loads on first
 * access. It converts them to and from a JSON object whose "data" array holds one hashtable per
 * DailyBonusDescription, in list order.
 */
using System.Collections;
using System.Collections.Generic;
using Map.Minions;

namespace Map.Daily
{
    public class DailyBonusConfig : Game.BaseGameConfig
    {
        private static DailyBonusConfig _dailyBonusConfig;
        public string Quest = "loc00q04 ";
        public static DailyBonusConfig Instance {
            get
            {
                if (_dailyBonusConfig != null) {
                    return _dailyBonusConfig;
                }

                _dailyBonusConfig = new DailyBonusConfig();
                _dailyBonusConfig.LoadInGame();
                return _dailyBonusConfig;
            }
        }
        
        public readonly List<DailyBonusDescription> List = new List<DailyBonusDescription>();

        public override string GetName()
        {
            return "default-Dailysettings";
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
            // The list is cleared before decoding, so text that does not decode to a JSON object
            // leaves the config empty rather than keeping the old entries.
            List.Clear();

            Hashtable jsonObject = JSON.JsonDecode(jsonData) as Hashtable;
            if (jsonObject == null)
                return;

            // The empty ArrayList is the fallback handed to Get; when it is used, the loop below
            // runs zero times.
            ArrayList array = jsonObject.Get<ArrayList>("data", new ArrayList());
            for (int i = 0; i < array.Count; i++)
            {
                DailyBonusDescription dailyBonusDescription = new DailyBonusDescription();
                // Each element must be a Hashtable, because the cast throws on any other JSON
                // value.
                dailyBonusDescription.SetHashtable((Hashtable)array[i]);
                List.Add(dailyBonusDescription);
            }
        }
    }
}
