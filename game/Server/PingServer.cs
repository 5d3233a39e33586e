/*
 * MonoBehaviour that runs one polling coroutine at a time. Every two seconds the coroutine checks
 * that the map is active, the player is synchronized and touch is not locked. After sixty such
 * rounds, if the last check passed, it asks the server's ping endpoint whether this game is bound
 * to a different device ID. StartPing stops any earlier run first, and the coroutine handle is a
 * static field shared by every instance.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Server
{
	public class PingServer : MonoBehaviour
	{
		static private IEnumerator pingCoroutine = null;

		public void StartPing()
		{
			StopPing();

			pingCoroutine = Ping();
			StartCoroutine(pingCoroutine);
		}

		public void StopPing()
		{
			if (pingCoroutine == null) return;

			StopCoroutine(pingCoroutine);
			pingCoroutine = null;
		}

		public void StopAll()
		{
			StopAllCoroutines();
			pingCoroutine = null;
		}

		IEnumerator Ping()
		{
			while (true)
			{
				bool check = false;
				// Runs sixty two-second rounds. A failed check waits ten more seconds and moves
				// on, and only the final round's result decides whether the request is sent.
				for (int i = 0; i < 120 / 2; ++i)
				{
					yield return new WaitForSeconds(2);
					check = Singleton<Game.Main>.Instance.map.gameObject.activeInHierarchy && Game.State.player.Synchronized && !TouchLocker.Locked();
					if (check == false)
					{
						yield return new WaitForSeconds(10);
						continue;
					}
					if (Application.internetReachability == NetworkReachability.NotReachable)
						throw new ServerConnectionProblemException("PingServer: error connecting to server");
				}
				if (check == false) continue;

				var api = "ping";
				var param = new Hashtable();
				param.Add("id", Game.State.GameID);

				var url = ServerUtils.GetUrl(api, param);

				var www = new WWW(url);

				yield return www;

				if (!String.IsNullOrEmpty(www.error))
				{
					throw new ServerConnectionProblemException("PingServer: error connecting to server");
				}
				else
				{
					Hashtable hash = (Hashtable)JSON.JsonDecode(www.text);
					if (hash == null)
					{
						throw new ServerErrorException("PingServer: error server - server return null data");
					}
					if (hash["error"] != null)
					{
						throw new ServerErrorException("PingServer: error server - " + hash["error"]);
					}
					// A missing or empty device ID is accepted; only a different one throws.
					var deviceID = hash["deviceid"] as string;
					if (!String.IsNullOrEmpty(deviceID))
					{
						if (deviceID != Game.State.DeviceID)
						{
							throw new ServerAnotherDeviceConnectedException();
						}
					}
				}
			}
		}
	}
}
