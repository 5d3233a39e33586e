/*
 * Lazily created singleton holding every prestige rank description, sorted by rank number, plus
 * the ranks the player has used, which are kept in the save state under a "data" array. Instance
 * runs Load, which reads the used list from state and then calls LoadInGame. ParseJsonData fills
 * and sorts the full list, and SaveUsed writes the used list back.
 */
using Game;
using Hashtable = System.Collections.Hashtable;
using ArrayList = System.Collections.ArrayList;
using System.Collections.Generic;
using System;
using UnityEngine;
using Quests;

namespace Map
{
	public class PrestigeRanksConfig : BaseGameConfig
	{
		public List<PrestigeRankDescription> allList = new List<PrestigeRankDescription>();
		public List<PrestigeRankDescription> usedList = new List<PrestigeRankDescription>();
		public static PrestigeRanksConfig Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new PrestigeRanksConfig();
					_instance.Load();
				}
				
				return _instance;
			}
		}

		public void Sort()
		{
			// Orders ascending by rank number, so ranks 3, 1, 2 become 1, 2, 3.
			allList.Sort((x, y) =>
			{
				var valueA = x.m_RankNumber.Val;
				var valueB = y.m_RankNumber.Val;			

				return valueA.CompareTo(valueB);
			});
		}

		public PrestigeRankDescription GetByID(string id)
		{
			for(var i = 0 ; i < allList.Count; i++)
			{
				// IDs are rank numbers compared as text, so "5" matches rank 5; no match returns
				// null.
				if(allList[i].m_RankNumber.Val.ToString() == id)
				{
					return allList[i];
				}
			}
			return null;
		}

		public List<string> GetNames()
		{
			List<string> res = new List<string>();
			for(var i = 0; i < allList.Count; i++)
				res.Add(allList[i].m_RankNumber.Val.ToString());			
			return res;
		}

		public void SaveUsed()
		{
			// The existing state table is reused, so its other keys are kept and only "data" is
			// replaced.
			var hash = State.current.UsedPrestigeRanks;
			var arrr = new ArrayList();
			if (usedList != null)
			{
				foreach (PrestigeRankDescription prestigeRankDescription in usedList)
				{
					Hashtable hash1 = prestigeRankDescription.ToHashtable();
					arrr.Add(hash1);
				}

				hash["data"] = arrr;
				State.current.UsedPrestigeRanks = hash; 
			}
		}

		public void Load()
		{
			var hash = State.current.UsedPrestigeRanks;
			// A missing or non-list "data" entry leaves usedList unchanged.
			var arr = hash["data"] as ArrayList;
			if (arr != null)
			{
				foreach (Hashtable hashtable in arr)
				{
					PrestigeRankDescription rankDescr = new PrestigeRankDescription();
					rankDescr.SetHashtable(hashtable);
					usedList.Add(rankDescr);
				}
			}
			LoadInGame();
		}

		public int [] GetCategories() {
			
			int[] categ = new int[allList.Count];
			if(categ.Length > 0)
			{
				for (int i = 0; i < categ.Length; i++)
					categ [i] = (int)allList [i].m_PrestigeAmount;
			}
			return categ;
		}

		public override string GetName()
		{
			return "default-prestige_ranks";
		}

		public override string GetJsonData()
		{
			var arrayList = new ArrayList();
			foreach (var item in allList)
				arrayList.Add(item.ToHashtable());
			// Wraps the ranks under "data", the same key ParseJsonData reads.
			var data = JSON.JsonEncode(new Hashtable(1)
			{
				{"data", arrayList}
			});
			return data;
		}



		public override void ParseJsonData(string jsonData)
		{
			allList.Clear();
			var hashtable1 = (Hashtable)JSON.JsonDecode(jsonData);
			if (hashtable1 == null) return;
			var arrayList1 = hashtable1.Get<ArrayList>("data");
			if (arrayList1 == null) return;
			foreach (Hashtable hashtable2 in arrayList1)
			{
				PrestigeRankDescription rankDescr = new PrestigeRankDescription();
				rankDescr.SetHashtable(hashtable2);
				allList.Add(rankDescr);
			}
			Sort();
		}

		private static PrestigeRanksConfig _instance = null;
	}
}
