/*
 * Keeps a per-name cache of configuration text fetched from the server. LoadGameConfigs clears the
 * cache and the counter only on its first call, guarded by configIsLoaded. LoadGameConfig requests
 * one config by name, unzips the downloaded bytes with CompressData.UnZip and stores the text
 * under that name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Game;

namespace Server
{
	public class ServerGameConfigController
	{
		public bool ConfigIsLoaded { get { return true; } }


		/// <summary>
		/// Maps a config name to its unzipped text; an existing name is never overwritten, so the
		/// first stored value for a name is kept until Clear.
		/// </summary>
		private Dictionary<string,string> loadedConfigs = new Dictionary<string,string>();
		private int amountToLoad;
		private bool configIsLoaded;

		public ServerGameConfigController ()
		{
		}

		public string GetConfig (string name)
		{
			return string.Empty;
		}

		public void LoadGameConfigs ()
		{
			if (!configIsLoaded) {
				loadedConfigs.Clear ();
				configIsLoaded = true;
				amountToLoad = 0;
			}

		}

		private void LoadGameConfig (string name)
		{
			var url = string.Format ("{0}/loadConfig?name={1}&key={2}", ServerConfig.Address("http://game-server.example:2017/"), name, "YOUR_API_KEY");
			var www = UnityWebRequest.Get (url);
			www.Send ();
			www = ServerUtils.WaitingResponseFromServer (www);
			// A transport error throws before the cache or the counter is touched.
			if (!string.IsNullOrEmpty (www.error)) {
				throw new ServerConnectionProblemException ("ServerGameConfigController: error connecting to server");
			} else {
				byte[] data = www.downloadHandler.data;
				if (string.IsNullOrEmpty(www.downloadHandler.text))
					Debug.LogError (string.Format ("ServerGameConfigController: error load conf: {0}, result empty, check conf on server", name));
				else if (!loadedConfigs.ContainsKey (name)) {
					string loadedData = null;
					try {
						loadedData = CompressData.UnZip(data);
					} catch(Exception e) 
					{
						Debug.LogError(string.Format("Unzip config error: {0}",e.Message));
					}
					if (!string.IsNullOrEmpty (loadedData))
						loadedConfigs.Add (name, loadedData);
					// Counts each name not yet cached that got a non-empty reply, even when
					// unzipping failed or gave empty text and nothing was stored.
					amountToLoad++;
				}
			}
		}
	}
}
