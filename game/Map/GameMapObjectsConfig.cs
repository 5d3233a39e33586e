/*
 * Lazily created singleton config for map objects, loaded on first access through LoadInGame.
 * Parsing fills a flat list of costs and a table of descriptions keyed by name. Each description
 * holds, per level, one index into the cost list for building and one for destruction, and GetCost
 * follows it to return the Cost.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Map
{
	public class GameMapObjectsConfig : BaseGameConfig
	{
		public readonly List<Cost> Costs = new List<Cost>();
		public readonly Dictionary<string, Description> Descrs = new Dictionary<string, Description>();

		private static GameMapObjectsConfig _gameMapObjectsConfigInstance;

		private GameMapObjectsConfig()
		{
		}

		public static GameMapObjectsConfig Instance
		{
			get
			{
				if (_gameMapObjectsConfigInstance != null)
					return _gameMapObjectsConfigInstance;
				_gameMapObjectsConfigInstance = new GameMapObjectsConfig();
				_gameMapObjectsConfigInstance.LoadInGame();
				return _gameMapObjectsConfigInstance;
			}
		}

		public override string GetName()
		{
			return "default-mapobjects";
		}

		public override string GetJsonData()
		{
			var jsonData = string.Empty;
			return jsonData;
		}

		public override void ParseJsonData(string jsonData)
		{
			// Clearing first makes each parse replace earlier data; if either array is missing,
			// both stay empty.
			Costs.Clear();
			Descrs.Clear();
			var hashtable1 = (Hashtable) JSON.JsonDecode(jsonData);
			if (hashtable1 == null)
				return;
			var arrayList1 = hashtable1.Get<ArrayList>("costs");
			var arrayList2 = hashtable1.Get<ArrayList>("descrs");
			if (arrayList1 == null || arrayList2 == null)
				return;
			foreach (Hashtable hashtable2 in arrayList1)
			{
				var cost = new Cost();
				cost.SetHashtable(hashtable2);
				Costs.Add(cost);
			}

			foreach (Hashtable hashtable2 in arrayList2)
			{
				var key = hashtable2.Get("name", string.Empty);
				// Entries without a name are logged and skipped.
				if (key == string.Empty)
				{
					Debug.LogError("Something gone wrong: null key");
					continue;
				}

				var list = hashtable2.Get("desc", new ArrayList());
				var description = new Description();
				description.SetArr(list);
				// Dictionary.Add throws on a repeated name.
				Descrs.Add(key, description);
			}
		}

		public Cost GetCost(string name, int level, bool isDestr = false)
		{
			Description description;
			if (!Descrs.TryGetValue(name, out description))
			{
				Debug.LogError("Cost description for ID " + name + " not found");
				return null;
			}

			// SetArr fills both lists to the same length, so checking Cost also bounds DestrCost.
			if (description.Cost.Count <= level)
			{
				Debug.LogError("Level " + level + " is too big for " + name);
				return null;
			}

			// Example: desc [3, 7, 4, 9] gives Cost [3, 4] and DestrCost [7, 9], so level 1 with
			// isDestr returns Costs[9].
			return isDestr ? Costs[description.DestrCost[level]] : Costs[description.Cost[level]];
		}

		public class Description
		{
			public readonly List<int> Cost = new List<int>();
			public readonly List<int> DestrCost = new List<int>();

			public ArrayList GetArr()
			{
				var arrayList = new ArrayList();
				// Interleaves the pairs back into the flat form SetArr reads, stopping at the
				// shorter list.
				var pairCount = Mathf.Min(Cost.Count, DestrCost.Count);
				for (var index = 0; index < pairCount; ++index)
				{
					arrayList.Add(Cost[index]);
					arrayList.Add(DestrCost[index]);
				}

				return arrayList;
			}

			public void SetArr(ArrayList arr)
			{
				Cost.Clear();
				DestrCost.Clear();
				// Reads the flat array two entries per step, so it expects an even count; an odd
				// trailing entry makes the second read run past the end and throw.
				for (var index = 0; index < arr.Count; ++index)
				{
					Cost.Add(int.Parse(arr[index].ToString()));
					++index;
					DestrCost.Add(int.Parse(arr[index].ToString()));
				}
			}
		}
	}
}
