using UnityEngine;

namespace Server
{
	/// <summary>
	/// Server endpoints and client settings; server selects the prod address at compile time.
	/// </summary>
	public class ServerConfig
	{
		public const string localServerAddress = "http://127.0.0.1:9999/";
		public const string prodServerAddress = "http://game.example:2017/";
		public const string devServerAddress = "http://203.0.113.10:2017/";
		public const string hotfixAddress = "http://cdn.example/ResHotfix/";

		public const string server = prodServerAddress;

		/// <summary>
		/// Where every server address named in the code points: empty keeps the code's own address;
		/// a base such as "http://127.0.0.1:2017/" sends each one, with its path, to that host.
		/// </summary>
		public static string addressOverride = "";

		public static string Address(string codeAddress)
		{
			if (string.IsNullOrEmpty(addressOverride)) return codeAddress;
			var uri = new System.Uri(codeAddress);
			return addressOverride.TrimEnd('/') + uri.PathAndQuery;
		}

		public const string accessKey = "ACCESS_KEY_PLACEHOLDER";
		public const float timeWait = 5.0f;

		/// <summary>
		/// A const, so changing it needs a rebuild.
		/// </summary>
		public const bool useLocalGameConfigs = true;

		/// <summary>
		/// Names of configs the client loads.
		/// </summary>
		public static string[] loadConfigs = new string[] { 
			"default-puzzle_gameachivment",
			"default-characters_desires",
			"default-mapobjects",
			"default-coinssettings",
			"default_quests",
			"default-gamecurrency",
			"default-collections",
			"default-characters_phrases",
			"default_events"
		};
	}
}
