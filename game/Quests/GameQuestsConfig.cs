/*
 * Holds the quest puzzles and a map from each puzzle ID to its first quest ID, with a JSON cache
 * file under the persistent data path. Data comes from the cache, from resources or through
 * LoadInGame, and ParseJsonData rebuilds the puzzles and sorts them by the number in their "loc"
 * IDs. Callers clear ConfigParams before parsing, because ParseJsonData only adds to it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Game;
using UnityEngine;

namespace Quests
{
	public class GameQuestsConfig : BaseGameConfig
	{
		private readonly string _cacheFilePath;
		public GameQuestsConfig()
		{
			// GetName is sealed, so this call in the constructor always gets "default_quests", the
			// same name ForceClearQuestCache uses.
			_cacheFilePath = Path.Combine(Application.persistentDataPath, string.Format("{0}.json", GetName()));

			Puzzles = new List<Puzzle>();
			ConfigParams = new Dictionary<string, string>();
		}

		public bool IsEmpty => Puzzles.Count == 0;

		public List<Puzzle> Puzzles { get; private set; }
		public Dictionary<string, string> ConfigParams { get; private set; }

		public sealed override string GetName()
		{
			return "default_quests";
		}

		public override string GetJsonData()
		{
			var arrayList = new ArrayList();
			foreach (Puzzle puzzle in Puzzles)
				arrayList.Add(puzzle.ToHashtable());
			var s = JSON.JsonEncode(new Hashtable(1)
			{
				{"quest", arrayList}
				
			});
			return s;
		}

		public override void ParseJsonData(string jsonData)
		{
			Puzzles.Clear();
			var hashtable1 = (Hashtable) JSON.JsonDecode(jsonData);
			if (hashtable1 == null) return;
			var arrayList1 = hashtable1.Get<ArrayList>("quest");
			if (arrayList1 == null) return;
			foreach (Hashtable hashtable2 in arrayList1)
			{
				var puzzle = new Puzzle();
				puzzle.SetHashtable(hashtable2);
				// Each puzzle needs at least one quest, and Dictionary.Add throws on a repeated
				// puzzle ID.
				ConfigParams.Add(puzzle.ID, puzzle.Quests[0].ID);
				Puzzles.Add(puzzle);
			}
			Sort();
		}

		public void LoadDataFromCache()
		{
			ConfigParams.Clear();
			if (File.Exists(_cacheFilePath))
			{
				var jsonData = File.ReadAllText(_cacheFilePath);
				ParseJsonData(jsonData);
			}
			else
			{
				// With no cache yet, the file is written first so later runs read it, and this run
				// then loads through LoadInGame.
				OverwritingFromResourcesToCache();
				LoadInGame();
			}
		}

		public void LoadDataFromResources()
		{
			ConfigParams.Clear();
			var jsonData = TryGetFromResources();
			if (!string.IsNullOrEmpty(jsonData))
			{
				ParseJsonData(jsonData);
			}
			else
			{
				LoadInGame();
			}
		}

		public Puzzle AddNewPuzzle()
		{
			var puzzle = new Puzzle();
			Puzzles.Add(puzzle);
			return puzzle;
		}

		public PuzzleQuest GetQuestById(string id)
		{
			foreach (var puzzle in Puzzles)
				foreach (var puzzleQuest in puzzle.Quests)
					if (puzzleQuest.ID == id)
						return puzzleQuest;
			return null;
		}

		public List<string> GetListIds()
		{
			var res = new List<string>();
			for (var i = 0; i < Puzzles.Count; i++)
				res.Add(Puzzles[i].ID);
			return res;
		}

		public Puzzle GetPuzzleById(string id)
		{
			// Matching ignores case, while GetQuestById needs an exact ID.
			id = id.ToLower();
			for (var i = 0; i < Puzzles.Count; i++)
				if (Puzzles[i].ID.ToLower() == id)
					return Puzzles[i];
			return null;
		}

		public void Sort()
		{
			Puzzles.Sort((x, y) =>
			{
				var valueA = x.ID;
				var valueB = y.ID;

				var objA = valueA.Replace("loc", string.Empty);
				var objB = valueB.Replace("loc", string.Empty);
				var numA = -1;
				var numB = -1;

				if (!int.TryParse(objA, out numA) || !int.TryParse(objB, out numB))
				{
					Debug.LogError("Error puzzle id, check form loc{num}");
				}

				// Example: loc10 against loc2 gives 10 - 2 = 8, so loc2 sorts first, by number
				// rather than as text.
				return numA - numB;
			});
		}

		public static void ForceClearQuestCache()
		{
			var quests_cache = Path.Combine(Application.persistentDataPath, "default_quests.json");
			if (File.Exists(quests_cache))
			{
				File.Delete(quests_cache);
			}
		}

		public void OverwritingFromResourcesToCache()
		{
			Debug.LogError ("OverwritingFromResourcesToCache");
			// A/B test data wins over the bundled resource.
			var jsonData = TryGetFromAbTest();
			if(string.IsNullOrEmpty(jsonData))
				jsonData = TryGetFromResources ();
			File.WriteAllText(_cacheFilePath, jsonData);
		}
	}
}
