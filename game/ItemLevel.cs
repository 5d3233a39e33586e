/*
 * Stores per-element levels for a game state in the prefs Hashtable "element_levels", creating it
 * with all six elements at 0 when it is absent. The same table also records which master-house
 * element reminders were shown, under keys built from the house color and level. Each write stores
 * the table back into prefs.
 */
using System.Collections;
using Prefs = Game.Prefs;

public class ItemLevel
{
    public enum ElementKey
    {
        Green,
        Red,
        Blue,
        Yellow,
        Black,
        White
    }

    Hashtable _elementLevels;
    Prefs.Data _prefs;

    public ItemLevel(Prefs.Data prefs)
    {
        _prefs = prefs;

        _elementLevels = prefs.Get<Hashtable>("element_levels", null);

        if (_elementLevels == null)
        {
            _elementLevels = new Hashtable()
            {
                { ElementKey.Red.ToString(), 0 },
                { ElementKey.Green.ToString(), 0 },
                { ElementKey.Blue.ToString(), 0 },
                { ElementKey.Yellow.ToString(), 0 },
                { ElementKey.White.ToString(), 0 },
                { ElementKey.Black.ToString(), 0 },
            };

            prefs.Set("element_levels", _elementLevels);
        }
    }

    public int GetLevelByKey(ElementKey key)
    {
        // The key must be present, because a missing key yields null and the int cast then throws.
        return (int)_elementLevels[key.ToString()];
    }

    public void SetLevelByKey(ElementKey key, int level)
    {
        _elementLevels[key.ToString()] = level;
        _prefs.Set("element_levels", _elementLevels);
    }

    public bool IsShowElementReminder(Map.MapObjectHUD.InformerMaster.InformerColor houseColor, int houseLevel)
    {
        return _elementLevels.ContainsKey(string.Format("MasterHouse_c{0}l{1}", houseColor, houseLevel));
    }

    public void AddShowElementReminder(Map.MapObjectHUD.InformerMaster.InformerColor houseColor, int houseLevel)
    {
        string houseKey = string.Format("MasterHouse_c{0}l{1}", houseColor, houseLevel);
        // Hashtable.Add throws on a duplicate key, so check IsShowElementReminder first.
        _elementLevels.Add(houseKey, houseKey);
        _prefs.Set("element_levels", _elementLevels);
    }
}
