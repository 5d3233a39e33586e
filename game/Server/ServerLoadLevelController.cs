/*
 * Loads and saves level data on the server and keeps a list of level names. GetGameStateFromServer
 * reads a level's state in the same call and throws on any failure, and SaveLevels uploads a level
 * through a coroutine that only logs failures. GetLevelsName starts LoadAllLevelsName, which calls
 * LevelsName when the reply arrives. LevelsName then refills LevelName and stops the coroutine
 * stored in coroutine, so these methods share that field and the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Lzf;

namespace Server
{
    public class ServerLoadLevelController : MonoBehaviour
    {
        /// <summary>
        /// Handle of the latest level-name request; GetLevelsName sets it and LevelsName stops it.
        /// </summary>
        private Coroutine coroutine;
        /// <summary>
        /// Level names from the last reply that reached LevelsName; empty until then.
        /// </summary>
        private List<string> LevelName = new List<string>();

        /// <summary>
        /// Method perform for getting game state from server
        /// </summary>
        /// <param name='level'>
        /// Level name.
        /// </param>
        public ServerModels.GameState GetGameStateFromServer(string level)
        {
            Hashtable parameters = new Hashtable();
            parameters.Add("level", level);            
            return LoadGameStateByLevel(parameters);
        }

        public string[] GetLevelsName()
        {         
            // StartCoroutine runs up to the first yield at once, so the request is sent before
            // this returns, but the reply is handled on a later frame.
            coroutine = StartCoroutine(LoadAllLevelsName(LevelsName));
            // Returns the names present at call time, which come from an earlier completed request
            // (empty on the first call); this request's reply updates the list afterwards.
            return LevelName.ToArray();
        }

        /// <summary>
        /// Method save game state in server
        /// </summary>
        /// <param name='gameStateData'>
        /// A code containing game state and some services data.
        /// </param>
        public void SaveLevels(Hashtable gameStateData, string level)
        {
            StartCoroutine(SaveLevelsToServer(gameStateData, level));
        }

        public void LevelsName(ArrayList levels)
        {
            // A null list leaves both the stored names and the running coroutine untouched.
            if (levels == null)
            {
                return;
            }
            // Names are replaced, not merged, and each item is stored through ToString.
            LevelName.Clear();
            foreach (var item in levels)
            {                
                LevelName.Add(item.ToString());
            }            
            // LevelsName runs as the callback inside LoadAllLevelsName, so this stops the
            // coroutine that called it.
            StopCoroutine(coroutine);
        }

        /// <summary>
        /// Load game state by level
        /// </summary>
        /// <returns>The game state by level.</returns>
        /// <param name='parameters'>
        /// Parameters like in GET query
        /// </param>
        private ServerModels.GameState LoadGameStateByLevel(Hashtable parameters)
        {
            ServerModels.GameState result = new ServerModels.GameState();
            var url = ServerUtils.GetUrl("load_level", parameters);
            var www = new WWW(url);
            www = ServerUtils.WaitingResponseFromServer(www);
            // Unlike game-state loading, every failure here throws, so callers must catch
            // ServerConnectionProblemException and ServerErrorException.
            if (!string.IsNullOrEmpty (www.error) || www.bytes == null) {
                throw new ServerConnectionProblemException ("ServerLoadLevelController: error connecting to server");
			}
			var data = JSON.JsonDecode (www.text);
			if (data == null) {
				throw new ServerErrorException ("ServerLoadLevelController: server return null data");
			} else {
				if (data ["error"] != null) {
					throw new ServerErrorException ("ServerLoadLevelController: server error - " + data ["error"].ToString ());
				}
			}
			// Only gamestate is filled; the other GameState fields keep their defaults.
			var state = data ["state"] as string;
			if (state != null) {
				// Same unpacking that saving reverses: spaces become '+' again, then base64
				// decoding, LZF decompression and BinMsg decoding.
				var bytes = Convert.FromBase64String (state.Replace (' ', '+'));
				result.gamestate = BinMsg.Decode (LZF.Decompress (bytes)) as Hashtable;
			}
			// A missing or non-Hashtable state still yields an empty table.
			if (result.gamestate == null) {
				result.gamestate = new Hashtable ();
			}

			return result;
		}

		/// <summary>
		/// complete receives the reply's result list; it is not called when the request or the JSON
		/// decoding fails, or when the reply has no result key.
		/// </summary>
		private IEnumerator LoadAllLevelsName (Action<ArrayList> complete)
		{	  
            Hashtable parameters = new Hashtable ();
            var url = ServerUtils.GetUrl ("load_levels", parameters);
			var www = new WWW (url);
			yield return www;
			if (!string.IsNullOrEmpty (www.error) || www.bytes == null) {
				Debug.LogError ("ServerLoadLevelController: error connecting to server");
				yield return null;
				yield break;
            }
			// The parameters variable is reused to hold the decoded reply.
			parameters = JSON.JsonDecode (www.text);
			if (parameters == null) {
				Debug.LogError ("ServerLoadLevelController: server return null data");
				yield return null;
				yield break;
            }
			if (parameters ["error"] != null) {
				Debug.LogError("ServerLoadLevelController: server error - " + parameters ["error"]);
				yield return null;                
			}

			if (parameters.ContainsKey ("result")) {
				ArrayList levels= (ArrayList)parameters ["result"];
				if (levels == null) {
					yield return null;
				}
				complete(levels);
			}			

		}    

        /// <summary>
        /// Method for saving game state to server
        /// </summary>
        /// <returns>
        /// The to server.
        /// </returns>
        /// <param name='gameStateData'>
        /// Game state data to save in server
        /// </param>
        private IEnumerator SaveLevelsToServer(Hashtable gameStateData , string level)
        {
            Hashtable parameters = new Hashtable();
            parameters["id"] = State.GameID;
            parameters["level"] = level;
            // Connected-service entries are added after id and level, so an entry with the same
            // key replaces them.
            if (Game.State.player.connectedServices != null) {
                foreach (DictionaryEntry entry in State.player.connectedServices) {
                    parameters[entry.Key] = entry.Value;
                }
            }
            // A null state is sent as the empty=true placeholder; otherwise BinMsg, LZF and base64
            // pack it as LoadGameStateByLevel expects to unpack it.
            String postData = "empty=true";
            if (gameStateData != null)
            {
                postData = "state=" + ServerUtils.EscapeURL(System.Convert.ToBase64String(LZF.Compress(BinMsg.Encode(gameStateData))));
            }
            var url = ServerUtils.GetUrl("save_levels", parameters);
            var www = new WWW(url, System.Text.Encoding.ASCII.GetBytes(postData));          
            yield return www;
            // Failures are only logged; the caller of SaveLevels gets no result either way.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("ServerLoadLevelController: error saving levels to server - " + www.error);
                yield break;
            }
            var data = JSON.JsonDecode(www.text);
            if (data != null && data["error"] != null)
            {
                Debug.LogError("ServerLoadLevelController: server error - " + data["error"]);
            }
        }
    }
    }
