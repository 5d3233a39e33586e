/*
 * Holds the finisher models as a list, parsed from and serialized to JSON through JsonHelper.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Game
{
	public class GameFinisherConfig : BaseGameConfig
	{
		public GameFinisherConfig()
		{
		}

		public List<GameFinisherModel> Finishers { get; private set; }

		public override string GetName()
		{
			return "default_finisher";
		}

		public override string GetJsonData()
		{
			return JsonHelper.ToJson<GameFinisherModel>(Finishers.ToArray());
		}

		public override void ParseJsonData(string jsonData)
		{
			// Empty or null input gives an empty list, so Finishers is set after any parse.
			if (string.IsNullOrEmpty(jsonData))
				Finishers = new List<GameFinisherModel>();
			else
				Finishers = JsonHelper.FromJson<GameFinisherModel>(jsonData).ToList();
		}
	}
}
