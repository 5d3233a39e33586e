/*
 * Holds the ad settings in a shared instance that Instance creates and loads on first access. The
 * settings are a static daily ad count plus a list of AdsSettigns.Item entries. Both go into one
 * JSON "data" array that stores the count first and the items after it.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using Map.Minions;
using UnityEngine;

public class GameAdsConfig : BaseGameConfig
{
    private static GameAdsConfig _gameCoinsConfigInstance;

    public static GameAdsConfig Instance
    {
        get
        {
            if (_gameCoinsConfigInstance != null)
            {
                return _gameCoinsConfigInstance;
            }

            _gameCoinsConfigInstance = new GameAdsConfig();
            _gameCoinsConfigInstance.LoadInGame();
            return _gameCoinsConfigInstance;
        }
    }

    public readonly List<AdsSettigns.Item> List = new List<AdsSettigns.Item>();
    /// <summary>
    /// Static, so parsing into any instance overwrites the one value that every caller sees.
    /// </summary>
    public static int AdsPerDay = 5;

    public override string GetName()
    {
        return "default-Adssettings";
    }
    
    public override string GetJsonData()
    {
        ArrayList array = new ArrayList();
        array.Add(AdsPerDay);
        for (int i = 0, ii = List.Count; i < ii; i++)
        {
            array.Add(List[i].ToHashtable());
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
        // Index 0 must hold the count. For example, {"data":[5,{...},{...}]} sets AdsPerDay to 5,
        // and the loop below builds two items starting at index 1.
        AdsPerDay = int.Parse(array[0].ToString());
        for (int i = 1; i < array.Count; i++)
        {
            AdsSettigns.Item item = new AdsSettigns.Item();
            item.SetHashtable((Hashtable)array[i]);
            List.Add(item);
        }
    }
}
