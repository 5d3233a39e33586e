/*
 * Fetches friend data from the server. The given table is JSON-encoded, URL-escaped and POSTed as
 * the form field data to the get_friends endpoint, and the decoded JSON reply is returned as it
 * is. Transport errors, a reply that does not decode and a reply carrying an error key each end in
 * an exception, so a returned table has no error key.
 */
using System.Collections;
using UnityEngine;
using Game;

namespace Server
{
	public class ServerFriendsController
	{
		public ServerFriendsController ()
		{		
		}

		public Hashtable GetFriends (Hashtable friendsList)
		{
			var postData = "data=" + ServerUtils.EscapeURL (JSON.JsonEncode (friendsList));
			var url = ServerUtils.GetUrl ("get_friends", new Hashtable ());
			var www = new WWW (url, System.Text.Encoding.ASCII.GetBytes (postData));
			ServerUtils.WaitingResponseFromServer (www);
			if (!string.IsNullOrEmpty (www.error)) {
				throw new ServerConnectionProblemException ("GetFriends: error connecting to server:" + www.error);
			}
			var data = JSON.JsonDecode (www.text);
			if (data == null) {
				throw new ServerErrorException ("GetFriends: server error - server return null data");
			} else {
				if (data ["error"] != null) {
					throw new ServerErrorException ("GetFriends: server error - " + data ["error"].ToString ());
				}
			}
			return data;
		}
	}
}
