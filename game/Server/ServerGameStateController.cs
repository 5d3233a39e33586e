/*
 * Loads and saves the player's game state over HTTP. GetGameState builds the query, and
 * LoadGameStateByGameId reads the reply in the same call, copies its fields into a
 * ServerModels.GameState and unpacks the state blob through base64, LZF and BinMsg. SaveGameState
 * runs SaveToServer as a coroutine, which packs the state the reverse way and posts it with player
 * details taken from State. Load failures differ: connection, decode and error-key problems log
 * and return null, while a bad time value or a required update throws.
 */
using System;
using System.Collections;
using UnityEngine;
using Game;
using Lzf;

namespace Server
{
	public class ServerGameStateController : MonoBehaviour
	{
		public ServerGameStateController ()
		{
		}

		/// <summary>
		/// Method perform for getting game state from server
		/// </summary>
		/// <param name='gameId'>
		/// Game identifier.
		/// </param>
		public ServerModels.GameState GetGameState (string gameId)
		{
			Hashtable parameters = new Hashtable ();
			parameters.Add ("id", gameId);
			// guestid carries the local State.GameID, so a request for another game also names the
			// caller's own game.
			parameters.Add ("guestid", State.GameID);
			return LoadGameStateByGameId (parameters);
		}

		/// <summary>
		/// Method save game state in server
		/// </summary>
		/// <param name='gameStateData'>
		/// A code containing game state and some services data.
		/// </param>
		public void SaveGameState (Hashtable gameStateData, string[] resources = null)
		{
			// Returns at once; the upload continues as a coroutine on this component and no
			// outcome is reported back to the caller.
			StartCoroutine (SaveToServer (gameStateData, resources: resources));
		}

		/// <summary>
		/// Load game state by game identifier
		/// </summary>
		/// <returns>The game state by game identifier.</returns>
		/// <param name='parameters'>
		/// Parameters like in GET query
		/// </param>
		private ServerModels.GameState LoadGameStateByGameId (Hashtable parameters)
		{
			ServerModels.GameState result = new ServerModels.GameState ();
			var url = ServerUtils.GetUrl ("load", parameters);
			var www = new WWW (url);
			www = ServerUtils.WaitingResponseFromServer (www);
			// A missing body counts as a connection failure; the method returns null here instead
			// of throwing, so callers must check for null.
			if (!string.IsNullOrEmpty (www.error) || www.bytes == null) {
				Debug.LogError ("ServerGameStateController: error connecting to server");
				return null;
			}
			var data = JSON.JsonDecode (www.text);
			if (data == null) {
				Debug.LogError ("ServerGameStateController: server return null data");
				return null;
			} else {
				if (data ["error"] != null) {
					Debug.LogError ("ServerGameStateController: server error - " + data ["error"].ToString ());
					return null;
				}
			}
			
			// Fields are read with as, so a missing or mistyped value becomes null rather than
			// throwing.
			result.id = data ["id"] as string;
			result.name = data ["name"] as string;
			result.deviceid = data ["deviceid"] as string;
			result.connectedServices = data ["services"] as Hashtable;
			result.resources = data ["resources"] as ArrayList;
			result.guests = data ["guests"] as ArrayList;
			result.gamestate = null;
			bool isUpdateRequired = false;
			Hashtable version = data ["version"] as Hashtable;
			if (version != null) {
				// The version table is keyed by the store name from Game.Version, and only a float
				// value counts, that being the JSON number type the is-float checks assume.
				// Example: a server value of 42.0 with local version 41 gives 41 < 42, so an
				// update is required; 41 against 41 is not.
				object obj = version [Singleton<Game.Version>.Instance.store.ToString ()];
				if (obj != null && obj is float) {
					isUpdateRequired = Singleton<Game.Version>.Instance.version < (int)(float)obj;
				}
			}
			var timestampString = data ["time"] as string;
			// Time is validated before the update check, so a reply lacking a parsable time throws
			// ServerErrorException even when an update is also required.
			if (string.IsNullOrEmpty (timestampString) || !double.TryParse (timestampString, out result.time)) {
				throw new ServerErrorException ("ServerGameStateController: the value of the 'time' can not be empty");
			}
			if (isUpdateRequired) {
				// Thrown before the state blob is decoded, so nothing is unpacked for an outdated
				// client.
				throw new ServerUpdateRequiredException ("ServerGameStateController: an update is required");
			}
			var state = data ["state"] as string;
			if (state != null) {
				// Spaces are turned back into '+', since form encoding can turn '+' in base64 text
				// into spaces. The bytes are then LZF-decompressed and BinMsg-decoded, which
				// mirrors SaveToServer.
				var bytes = Convert.FromBase64String (state.Replace (' ', '+'));
				result.gamestate = BinMsg.Decode (LZF.Decompress (bytes)) as Hashtable;
			}
			// A missing state, or a decode result that is not a Hashtable, leaves an empty table,
			// so a successful load never returns a null gamestate.
			if (result.gamestate == null) {
				result.gamestate = new Hashtable ();
			}

			return result;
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
		private IEnumerator SaveToServer (Hashtable gameStateData, string[] resources = null)
		{
			Hashtable parameters = new Hashtable ();
			parameters ["id"] = State.GameID;
			parameters ["deviceid"] = State.DeviceID;
			parameters ["name"] = State.player.Name;
			parameters ["level"] = State.player.Level.ToString ();
			parameters ["helpgiven"] = State.player.HelpGiven.ToString ();
			parameters ["helpreceived"] = State.player.HelpReceived.ToString ();
			// Keeps the first two letters of the lower-cased language code, e.g. "en-US" becomes
			// "en".
			parameters ["language"] = I2.Loc.LocalizationManager.CurrentLanguageCode.ToLower ().Substring (0, 2);
			if (State.player.connectedServices != null) {
				// Service entries are copied after the fixed keys, so an entry with the same key
				// as id or name replaces that value.
				foreach (DictionaryEntry entry in State.player.connectedServices) {
					parameters [entry.Key] = entry.Value;
				}
			}
			// With no state the body is the placeholder empty=true; a resource list is appended as
			// a comma-joined field in either case.
			String postData = "empty=true";
			if (gameStateData != null) {
				postData = "state=" + ServerUtils.EscapeURL (System.Convert.ToBase64String (LZF.Compress (BinMsg.Encode (gameStateData))));
			}
			if (resources != null) {
				postData += "&resources=" + ServerUtils.EscapeURL (string.Join (",", resources));
			}
			var url = ServerUtils.GetUrl ("save", parameters);
			var www = new WWW (url, System.Text.Encoding.ASCII.GetBytes (postData));
			yield return www;
		}
	}
}
