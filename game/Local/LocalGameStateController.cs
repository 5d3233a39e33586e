/*
 * Reads and writes a snapshot of player state as JSON in PlayerPrefs under the key GameState.
 * SaveGameState serializes fields of Game.State. GetGameState decodes the stored JSON, or a
 * built-in default when nothing is stored, into a LocalGameStateData.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Local
{
    /// <summary>
    /// Сохранение и получение данных из устройства
    /// </summary>
    public class LocalGameStateController
    {
        /// <summary>
        /// Структура данных
        /// </summary>
        public class LocalGameStateData
        {
            public double time; // Серверное время
            public string id; // ID в базе данных
            public string deviceid; // Идентификатор устройства
            public string name; // ID Пользователя
            public Hashtable connectedServices; // Подключенные сервисы соц. сетей
            public Hashtable gamestate;
            public ArrayList resources;
            public ArrayList guests;
        }

        /// <summary>
        /// Запросить игровой стейт
        /// </summary>
        /// <returns></returns>
        public static LocalGameStateData GetGameState()
        {
            System.DateTime time1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            string json = PlayerPrefs.GetString("GameState");
            if (string.IsNullOrEmpty(json))
            {
                // Fallback used when the key is empty or missing; it embeds the current device's
                // unique identifier as the id.
                json = "{\"time\":\"1516183760\", \"name\":\"Создатель\", \"services\":{}, \"guests\":[], \"helpgiven\":\"0\", \"helpreceived\":\"0\", \"level\":\"1\", \"id\":\"" + SystemInfo.deviceUniqueIdentifier + "\", \"resources\":\"\", \"language\":\"ru\", \"deviceid\":\"924a6ad2caa33231194d4c1a5610999ff8f85688\"}";
            }

            var data = JSON.JsonDecode(json);
            var result = new LocalGameStateData();
            // Only name, services, resources and guests come from the JSON; id, deviceid and time
            // are rebuilt from the device and the clock on each call.
            result.id = SystemInfo.deviceUniqueIdentifier;
            result.name = data["name"] as string;
            result.deviceid = SystemInfo.deviceName + "+" + SystemInfo.deviceModel + "+" + SystemInfo.deviceType;
            result.connectedServices = data["services"] as Hashtable;
            result.resources = data["resources"] as ArrayList;
            result.guests = data["guests"] as ArrayList;
            result.gamestate = null;
            // Seconds since the Unix epoch by the device's UTC clock, as a fractional double.
            result.time = ((System.DateTime.UtcNow - time1970).TotalSeconds);
            return result;
        }

        /// <summary>
        /// Сохранить игровой стейт на устройстве
        /// </summary>
        public static void SaveGameState(string[] resources = null)
        {
            Hashtable saveData = new Hashtable();
            saveData["id"] = Game.State.GameID;
            saveData["deviceid"] = Game.State.DeviceID;
            saveData["name"] = Game.State.player.Name;
            saveData["level"] = Game.State.player.Level.ToString();
            saveData["helpgiven"] = Game.State.player.HelpGiven.ToString();
            saveData["helpreceived"] = Game.State.player.HelpReceived.ToString();
            // Two-letter lower-case code, so en-US becomes en; a code shorter than two characters
            // makes Substring throw.
            saveData["language"] = I2.Loc.LocalizationManager.CurrentLanguageCode.ToLower().Substring(0, 2);
            saveData["services"] = Game.State.player.connectedServices;
            // Resources are stored as one comma-joined string, so wood and stone become
            // wood,stone; null gives an empty string.
            if (resources != null)
                saveData["resources"] = string.Join(",", resources);
            else
                saveData["resources"] = string.Empty;
            // Guests are always written as an empty list.
            saveData["guests"] = new ArrayList();
            saveData["time"] = "1516183760";
            string saveJson = JSON.JsonEncode(saveData);
            // Only sets the PlayerPrefs value; nothing here calls PlayerPrefs.Save.
            PlayerPrefs.SetString("GameState", saveJson);
        }
    }
}
