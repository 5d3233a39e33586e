/*
 * Plain data holders that the server controllers fill from decoded JSON replies. GameState carries
 * a loaded game. LeaderboardItem is one ranked row, filled either from leaderboard replies (score
 * and help counts) or from prestige-board replies (prestige, category and interval bounds).
 */
using System.Collections;

namespace Server
{
	public class ServerModels
	{
		public ServerModels ()
		{
		}
		
		public class GameState
		{
			/// <summary>
			/// Server time parsed from the time field of a load reply.
			/// </summary>
			public double time;
			public string id;
			public string deviceid;
			public string name;
			public Hashtable connectedServices;
			/// <summary>
			/// Unpacked state table; both loaders replace a missing one with an empty table.
			/// </summary>
			public Hashtable gamestate;
			public ArrayList resources;
			public ArrayList guests;
		}
		
		public class GameStateSocial
		{
			public string stateid;
			public string deviceid;
			public string name;
			public int level;
			public Hashtable gameState;
		}
	
		/// <summary>
		/// Sent as the lower-cased name, e.g. Week becomes week.
		/// </summary>
		public enum TimeInterval
		{
			Day,
			Week,
			Month,
			Year,
			All
		}
		
		public class LeaderboardItem 
		{
			public string name;
			public string gameid;
			public int rank;
            public int category;
			public int delta;
			public int level;
			public int score;
            public int prestige;
			public int helpgiven;
			public int helpreceived;
            public int startInterval;
            public int endInterval;
            /// <summary>
            /// Set when the row's gameid matches a cached friend, otherwise null.
            /// </summary>
            public Game.Social.Friend friend;
		}
	}
}
