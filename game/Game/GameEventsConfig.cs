/*
 * Holds the list of game event models, loaded from the JSON named by GetName and serialized back
 * with JsonHelper.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Game
{
	public class GameEventsConfig : BaseGameConfig
	{
		public GameEventsConfig()
		{
		}

		public List<GameEventModel> Events { get; private set; }

		public override string GetName()
		{
			return "RenvevoCfg/default_events";
		}

		/// <summary>
		/// Picks the first non-empty source in order: server config, A/B test data, then the
		/// bundled default_events resource.
		/// </summary>
		public override void LoadInGame()
		{
			string jsonDataFromServer = string.Empty;
			jsonDataFromServer = Server.ServerIO.Instance.ServerGameConfigController.GetConfig(GetName());
			if (string.IsNullOrEmpty(jsonDataFromServer))
				jsonDataFromServer = TryGetFromAbTest();
			if (string.IsNullOrEmpty(jsonDataFromServer))
				jsonDataFromServer = ResourceLoadHelper.GetInstance().GetRenvevoCfg("default_events").text;
			ParseJsonData(jsonDataFromServer);
		}

		public override string GetJsonData()
		{
			return JsonHelper.ToJson<GameEventModel>(Events.ToArray());
		}

		public override void ParseJsonData(string jsonData)
		{
			// Empty or null input yields an empty list rather than leaving Events unset.
			if (string.IsNullOrEmpty(jsonData))
				Events = new List<GameEventModel>();
			else
				Events = JsonHelper.FromJson<GameEventModel>(jsonData).ToList();
		}
	}
}
