/*
 * Uploads a fixed set of bundled JSON-like config text assets to the server's config-saving
 * method. Each listed name is loaded from Resources, compressed with CompressData.Zip and sent
 * with an HTTP PUT carrying the name and keys in the query string. The requests are started and
 * not awaited.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using UnityEngine.Networking;

namespace Server
{
    public class TestZipData : Singleton<TestZipData>
    {
        /// <summary>
        /// Every name must exist as a TextAsset under a Resources folder, since the loaded asset is
        /// used without a null check.
        /// </summary>
        private static string[] LoadConfigs = new string[]{
                                                    "default-puzzle_gameachivment",
                                                    "default-characters_desires",
                                                    "default-mapobjects",
                                                    "default-coinssettings",
                                                    "default_quests",
                                                    "default-gamecurrency",
                                                  };

        public static void uploadOnServer()
        {
            for(int i=0;i<LoadConfigs.Length;i++)
            {
                TextAsset config = Resources.Load<TextAsset>(LoadConfigs[i]); 
                Send(config.text,LoadConfigs[i],"YOUR_API_KEY");
            }
        }
        private static void Send(string data, string name, string secret_key)
        {
            byte[] compresssData = CompressData.Zip(data);

            UnityWebRequest uwr = UnityWebRequest.Put( string.Format("{0}/saveConfig?name={1}&secretkey={2}&key={3}",
                                                                      ServerConfig.Address("http://game-api.example:2017/"),
                                                                      name,
                                                                      secret_key,
                                                                      "YOUR_API_KEY"), compresssData);
            Debug.Log(uwr.method);
            // Logs only the part before '?', so the query parameters are not printed.
            Debug.Log(uwr.url.Split('?')[0]);
            uwr.Send();
        }
            
    }
}
