/*
 * Talks to the server's prestige and leaderboard endpoints. PublishPrestige queues uploads in
 * _queuePublishing and runs them one at a time: PublishPrestigeInternal sets _isStartPublishing,
 * posts, waits three seconds and then runs the next queued upload nested inside itself, so the
 * chain drains the queue before the flag clears. GetLeaderboard and GetPrestigeboard each start a
 * coroutine that fetches rows and skips incomplete ones. It then swaps in cached friend names and
 * levels, saves the friend cache if a level changed and passes the rows to onComplete. Numbers in
 * the replies are read as float.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Server
{
	public class ServerPrestigeController : MonoBehaviour
	{
		/// <summary>
		/// One slot shared by every queued upload. Each PublishPrestige call replaces it, so a rank
		/// goes to the callback of the latest call, not of the call that queued that upload.
		/// </summary>
		private Action<int> m_OnRankReceived;
		
		/// <summary>
		/// True while a publish chain runs; it keeps PublishPrestige from starting a second chain
		/// beside it.
		/// </summary>
		private bool _isStartPublishing;
		
		/// <summary>
		/// Pending uploads, each an unstarted coroutine created with the prestige value it was
		/// called with.
		/// </summary>
		private readonly Queue<IEnumerator> _queuePublishing = new Queue<IEnumerator>();

		public void PublishPrestige(SafeInt prestige, Action<int> onRankReceived = null)
		{
			// Stored even when nothing new is queued below.
			m_OnRankReceived = onRankReceived;

			// An upload is queued only for an active object and a synchronized, named, non-bot
			// player. Otherwise nothing new is queued, though an older queued upload may still
			// start below.
			if (gameObject.activeSelf && State.player.Synchronized && !string.IsNullOrEmpty (State.player.Name) && !State.IsBOT) {
				_queuePublishing.Enqueue(PublishPrestigeInternal(prestige));
			}
			
			// While a chain runs, the new upload waits in the queue; the running chain takes it
			// after its three-second pause, or a later call starts it once no chain runs.
			if (!_isStartPublishing && _queuePublishing.Count > 0) {
				var query = _queuePublishing.Dequeue();
				StartCoroutine(query);
			}
		}
		
		private IEnumerator PublishPrestigeInternal (SafeInt prestige)
		{
			// StartCoroutine runs this synchronously up to the first yield, so the flag is set
			// before PublishPrestige returns.
			_isStartPublishing = true;
			// Checked again because a queued upload can run well after it was queued.
			if (!string.IsNullOrEmpty (State.player.Name)) {
				string categories = JSON.JsonEncode(Map.PrestigeRanksConfig.Instance.GetCategories());
				var parameters = new Hashtable ();
				parameters.Add ("gameid", State.player.gameId);
				parameters.Add ("name", State.player.Name);
				parameters.Add ("prestige", prestige.Val.ToString());
				parameters.Add ("level", State.player.Level.ToString());
                parameters.Add ("categories", categories);
                var postData = "data=true";
				var url = ServerUtils.GetUrl ("prestige", parameters);
				var www = new WWW (url, System.Text.Encoding.ASCII.GetBytes (postData));
				yield return www;
				if (!string.IsNullOrEmpty (www.error)) {
					Debug.LogError ("ServerPrestigeController: error connecting to server");
				} else {
					var data = JSON.JsonDecode (www.text);
                    if (data != null) {
                        // A reply without a rank still reports rank 1.
                        int rank = 1;
                        if (data.ContainsKey("rank")) {
                            // The boxed value must be unboxed as float before converting, since a
                            // direct int unbox of a boxed float throws; e.g. 7.0f gives 7.
                            rank = (int)(float)data["rank"];
                        }
                        
                        if (m_OnRankReceived != null) {
                            m_OnRankReceived(rank);
                        }
                    }
				}
			}
			
			// Spacing between uploads; the pause happens even when the upload was skipped or
			// failed.
			yield return new WaitForSeconds (3f);
			if (_queuePublishing.Count > 0) {
				var nextQuery = _queuePublishing.Dequeue();
				// Yielding the enumerator runs the next upload as a nested coroutine and waits for
				// it, and that upload continues the chain from its own end.
				yield return nextQuery;
			}
			
			_isStartPublishing = false;
		}

		public void GetLeaderboard(string leaderboard, ServerModels.TimeInterval timeInterval, bool friendsOnly, Action<ServerModels.LeaderboardItem[]> onComplete = null)
		{
			// With an inactive object or an unsynchronized player, no request is made and
			// onComplete is not called.
			if (gameObject.activeSelf && State.player.Synchronized) {
				StartCoroutine(GetLeaderboardInternal(leaderboard, friendsOnly, timeInterval, onComplete));
			}
		}
		
		private IEnumerator GetLeaderboardInternal(string leaderboard, bool friendsOnly, ServerModels.TimeInterval timeInterval, Action<ServerModels.LeaderboardItem[]> onComplete)
		{
		    string categories = JSON.JsonEncode(Map.PrestigeRanksConfig.Instance.GetCategories());
			var parameters = new Hashtable ();
            parameters.Add("gameid", State.player.gameId);
            parameters.Add("leaderboard", leaderboard);
			// e.g. TimeInterval.Month is sent as month.
			parameters.Add ("timeinterval", timeInterval.ToString ().ToLower ());
            parameters.Add("categories", categories);
            var allFriends = Game.Social.Friends.Get();
			if (allFriends == null) {
				Debug.Log("GetLeaderboardInternal3null");
            }
			String postData = "empty=true";
			// Friends mode adds friendsonly=yes to the query and posts the friends' game ids
			// joined by commas; e.g. ids a1 and b2 give a1,b2 before escaping.
			if (friendsOnly) {
                parameters["friendsonly"] = "yes";
                // With friendsOnly and a null friends list an empty friends list is sent.
                var gameIds = Array.ConvertAll(allFriends ?? new Game.Social.Friend[0], (Game.Social.Friend friend) => {
                    return friend.gameId;
                });
		    	postData = "friends=" + ServerUtils.EscapeURL (string.Join (",", gameIds));
			}
            var url = ServerUtils.GetUrl ("leaderboards", parameters);
            var www = new WWW (url, System.Text.Encoding.ASCII.GetBytes (postData));
            yield return www;
			// An exception thrown here ends the coroutine, so onComplete is not called on errors.
			if (!string.IsNullOrEmpty (www.error)) {
                throw new ServerConnectionProblemException ("ServerPrestigeController: error connecting to server");
            }
			// Without onComplete the reply is not read at all.
			if (onComplete != null) {
				var data = JSON.JsonDecode (www.text);
				if (data == null || !(data ["scores"] is ArrayList)) {
					throw new ServerErrorException ("ServerPrestigeController: server return null data");
				}
				// Built from Friends.Get so each row can be matched to a friend by game id; for
				// duplicate game ids the later friend wins.
				var friendsDictionary = new Dictionary<string, Game.Social.Friend>();
				if (Game.Social.Friends.Get() != null) {
					foreach (var friend in Game.Social.Friends.Get()) {
						friendsDictionary[friend.gameId] = friend;
					}
				}
				// Set when any friend's cached level differs from the server's, so the cache is
				// saved once after the loop instead of once per row.
				bool updateCache = false;
				ArrayList scores = data ["scores"] as ArrayList;
				List<ServerModels.LeaderboardItem> list = new List<ServerModels.LeaderboardItem> ();
				foreach (Hashtable row in scores) {
					string name = row ["name"] as string; 
					string gameId = row ["gameid"] as string;
					// Rows lacking a numeric rank, a name or a game id are dropped and do not
					// reach onComplete.
					if (!(row ["rank"] is float) || string.IsNullOrEmpty (name) || string.IsNullOrEmpty (gameId)) {
						continue;
					}
					int helpGiven = 0;
					int helpReceived = 0;
					// Help counts are optional and default to 0.
					if (row ["helpgiven"] is float) {
						helpGiven = (int)(float)row ["helpgiven"];
					}
					if (row ["helpreceived"] is float) {
						helpReceived = (int)(float)row["helpreceived"];
					}
					int level = (int)(float)row ["level"];
					Game.Social.Friend friend = null;
					if (friendsDictionary.TryGetValue(gameId, out friend)) {
			    		name = friend.name; //если друг, то для него всегда свое имя т.е мое. Друзей имею право переименовывать
			    		if (friend.level != level) {
							friend.level = level;
							updateCache = true;
						}
					}
					list.Add (new ServerModels.LeaderboardItem {
						name      =      name,
						gameid    =    gameId,
				      	level     =     level,
						rank      = (int)(float)row["rank"],
						score     = (int)(float)row["score"],
				      	helpgiven =  helpGiven,
				      	helpreceived = helpReceived,
                        friend         = friend
					});
				}
				if (updateCache) {
					Game.Social.Friends.SaveCache();
				}
				// Rows keep the order the server sent them in.
				onComplete (list.ToArray ());
			}
		}

        public void GetPrestigeboard(string prestigeboard, ServerModels.TimeInterval timeInterval, Action<ServerModels.LeaderboardItem[]> onComplete = null) 
        {
            // Only the player's game id and the category list go into the request, which is a GET
            // with no body.
            if (gameObject.activeSelf && State.player.Synchronized) {
                StartCoroutine(GetPrestigeboardInternal(false, timeInterval, onComplete));
            }
        }
        
        private IEnumerator GetPrestigeboardInternal(bool friendsOnly, ServerModels.TimeInterval timeInterval, Action<ServerModels.LeaderboardItem[]> onComplete)
        {
            string categories = JSON.JsonEncode(Map.PrestigeRanksConfig.Instance.GetCategories());
            var parameters = new Hashtable ();
            parameters.Add("gameid", State.player.gameId);
            parameters.Add("categories", categories);
            var url = ServerUtils.GetUrl ("prestigeboards", parameters);
            var www = new WWW (url);
            yield return www;
            if (!string.IsNullOrEmpty (www.error)) {
                throw new ServerConnectionProblemException (string.Format("ServerPrestigeController: {0}", www.error));
            }
            if (onComplete != null) {
                var data = JSON.JsonDecode (www.text);
                // Only a non-empty string error is raised here, as
                // ServerConnectionProblemException; a reply missing the prestige list fails with
                // ServerErrorException below.
                var error = data != null ? data ["error"] as string : null;
                if (!string.IsNullOrEmpty (error)) {
                    throw new ServerConnectionProblemException (string.Format("ServerPrestigeController: {0}", data ["error"]));
                }
                if (data == null || !(data ["prestige"] is ArrayList)) {
                    throw new ServerErrorException ("ServerPrestigeController: server return null data");
                }
                var friendsDictionary = new Dictionary<string, Game.Social.Friend>();
                if (Game.Social.Friends.Get() != null) {
                    foreach (var friend in Game.Social.Friends.Get()) {
                        friendsDictionary[friend.gameId] = friend;
                    }
                }
                bool updateCache = false;
                ArrayList prestige = data ["prestige"] as ArrayList;
                List<ServerModels.LeaderboardItem> list = new List<ServerModels.LeaderboardItem> ();
                foreach (Hashtable row in prestige) {
                    string name = row ["name"] as string; 
                    string gameId = row ["gameid"] as string;
                    if (!(row ["rank"] is float) || string.IsNullOrEmpty (name) || string.IsNullOrEmpty (gameId)) {
                        continue;
                    }
                    int level = (int)(float)row ["level"];
                    Game.Social.Friend friend = null;
                    if (friendsDictionary.TryGetValue(gameId, out friend)) {
                        name = friend.name; //если друг, то для него всегда свое имя т.е мое. Друзей имею право переименовывать
                        if (friend.level != level) {
                            friend.level = level;
                            updateCache = true;
                        }
                    }
                    
                    // Each numeric field is unboxed from float and then truncated to int, e.g.
                    // 3.0f becomes 3.
                    int rank = (int)(float)row["rank"];
                    // delta is 0 for every prestige row.
                    int delta = 0;
                    int prestigeLvl = (int)(float) row["prestige"];
                    int category = (int)(float) row["category"];
                    int startInterval = (int)(float) row["startInterval"];
                    int endInterval = (int)(float) row["endInterval"];
                    list.Add (new ServerModels.LeaderboardItem {
                        name      =      name,
                        gameid    =    gameId,
                        startInterval = startInterval,
                        endInterval = endInterval,
                        level     =     level,
                        rank      = rank,
                        prestige  = prestigeLvl,
                        category = category,
                        delta     = delta,
                        friend         = friend
                    });
                }
                if (updateCache) {
                    Game.Social.Friends.SaveCache();
                }
                onComplete (list.ToArray ());
            }
        }
	}
}
