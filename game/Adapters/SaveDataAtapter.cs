/*
 * Wraps saving and life handling: SaveData writes a Hashtable under a key through Prefs.Data, and
 * the life methods read the player's energy and lower it unless energy is infinite.
 */
using Prefs = Game.Prefs;
using Newtonsoft.Json;
using UnityEngine;

namespace Adapters
{
    public class SaveDataAtapter
    {
        public static void SaveData(string key, System.Collections.Hashtable data)
        {
            var dataObj = new Prefs.Data(key, false);
            dataObj.SetData(data);
            dataObj.Save(false);
        }

        public static void ChangeGameLife(int minusValue)
        {
            //тут происходит списание жизней у игрока
            if (Game.State.player.energyState.IsEnergyInfinity)
            {
                return;
            }
            // The new energy is the current energy minus minusValue, so 5 and 1 give 4.
            Game.State.player.energyState.ChangeEnergy(Game.State.current.energyState.GetCurrentEnergy() - minusValue, false);
        }

        public static int GetGameLife()
        {
            return Game.State.player.energyState.GetCurrentEnergy();
        }
    }
}
