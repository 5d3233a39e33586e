/*
 * Reward data for a puzzle: a building, currencies, lives and bonuses, each paired with a prize
 * place, plus camera and territory-clearing settings. ToHashtable writes everything into the
 * building's own table. SetHashtable reads it back and overwrites only the fields whose keys are
 * present, so any missing key keeps its current value. GetChestRewards copies the reward subset
 * into chest settings, titled with the current puzzle's goal.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using Game.Windows.UnityGui;
using UnityEngine;

namespace Quests
{
	public class PuzzleRewardDescription : IRewards
	{
		public BuildingDescription BuildingInfo = new BuildingDescription();

		/// <summary>
		/// Each Count field is paired with a PrizePlace field that travels with it through both
		/// tables and the chest settings.
		/// </summary>
		public int ScrollPrizePlace;

		public Vector2 ZoomPosition = Vector2.zero;

		public bool IsCameraFollowingBuilding;

		public bool IsCleanTerritory;

		public bool DoFillCleanedCells;

		public List<Vector2> CleanTerritoryPositions = new List<Vector2>();

		public int PremiumCurrencyCount;

		public int PremiumCurrencyPrizePlace;

		public int GameCurrencyCount;

		public int GameCurrencyPrizePlace;

		public int LifesCount;

		public int LifesPrizePlace;

		/// <summary>
		/// Unlimited lives have no prize place of their own. They are stored under infLifesTime.
		/// </summary>
		public int UnlimitedLifesTime;

		public int IntroFirstBonusCount;

		public int IntroFirstBonusPrizePlace;

		public int IntroSecondBonusCount;

		public int IntroSecondBonusPrizePlace;

		public int IntroThirdBonusCount;

		public int IntroThirdBonusPrizePlace;
		
		public int InMatchBonusCount;

		public int InMatchBonusPrizePlace;

		/// <summary>
		/// These defaults of 1 and 0.5 stay in place when SetHashtable finds no pinch or zoomTime
		/// key.
		/// </summary>
		public float PinchZoom = 1f;

		public float ZoomTime = 0.5f;

		/// <summary>
		/// This field is neither written by ToHashtable nor read by SetHashtable.
		/// </summary>
		public bool buildingEditorFields = true;

		public Hashtable ToHashtable()
		{
			// Reward keys are added onto the building's table. Any same-named key from the
			// building is overwritten by the reward value.
			Hashtable hashtable = BuildingInfo.ToHashtable();
			hashtable["scrollPlace"] = ScrollPrizePlace;
			hashtable["coins"] = PremiumCurrencyCount;
			hashtable["coinsPlace"] = PremiumCurrencyPrizePlace;
			hashtable["dust"] = GameCurrencyCount;
			hashtable["dustPlace"] = GameCurrencyPrizePlace;

			hashtable["lifes"] = LifesCount;
			hashtable["infLifesTime"] = UnlimitedLifesTime;
			hashtable["lifesPlace"] = LifesPrizePlace;

			hashtable["IntroThirdBonusCount"] = IntroThirdBonusCount;
			hashtable["IntroThirdBonusPrizePlace"] = IntroThirdBonusPrizePlace;
			hashtable["IntroFirstBonusCount"] = IntroFirstBonusCount;
			hashtable["IntroFirstBonusPrizePlace"] = IntroFirstBonusPrizePlace;
			hashtable["IntroSecondBonusCount"] = IntroSecondBonusCount;
			hashtable["IntroSecondBonusPrizePlace"] = IntroSecondBonusPrizePlace;
			hashtable["InMatchBonusCount"] = InMatchBonusCount;
			hashtable["InMatchBonusPrizePlace"] = InMatchBonusPrizePlace;
			hashtable["zoomX"] = ZoomPosition.x;
			hashtable["zoomY"] = ZoomPosition.y;
			hashtable["camFollowBuild"] = IsCameraFollowingBuilding;
			hashtable["pinch"] = PinchZoom;
			hashtable["zoomTime"] = ZoomTime;
			hashtable["isclean"] = IsCleanTerritory;
			hashtable["fillCleanedCells"] = DoFillCleanedCells;

			// Each clean position becomes a small table with ct_x and ct_y entries, collected in
			// an ArrayList.
			var positions = new ArrayList();
			foreach (var position in CleanTerritoryPositions)
			{
				positions.Add(new Hashtable
				{
					{"ct_x", position.x},
					{"ct_y", position.y}
				});
			}
			hashtable["ctpositions"] = positions;    
			return hashtable;
		}

		public void SetHashtable(Hashtable ht)
		{
			BuildingInfo.SetHashtable(ht);

			if (ht.ContainsKey("scrollPlace"))
			{
				// Values are parsed from ToString, so both boxed numbers and numeric strings are
				// accepted. Text that is not a number throws FormatException.
				ScrollPrizePlace = int.Parse(ht["scrollPlace"].ToString());
			}

			if (ht.ContainsKey("coins"))
			{
				PremiumCurrencyCount = int.Parse(ht["coins"].ToString());
			}
			if (ht.ContainsKey("coinsPlace"))
			{
				PremiumCurrencyPrizePlace = int.Parse(ht["coinsPlace"].ToString());
			}
			if (ht.ContainsKey("dust"))
			{
				GameCurrencyCount = int.Parse(ht["dust"].ToString());
			}
			if (ht.ContainsKey("dustPlace"))
			{
				GameCurrencyPrizePlace = int.Parse(ht["dustPlace"].ToString());
			}
			if (ht.ContainsKey("lifes"))
			{
				LifesCount = int.Parse(ht["lifes"].ToString());
			}
			if (ht.ContainsKey("infLifesTime"))
			{
				UnlimitedLifesTime = int.Parse(ht["infLifesTime"].ToString());
			}
			if (ht.ContainsKey("lifesPlace"))
			{
				LifesPrizePlace = int.Parse(ht["lifesPlace"].ToString());
			}
			if ( ht.ContainsKey("IntroFirstBonusCount") )
			{
				IntroFirstBonusCount = int.Parse(ht["IntroFirstBonusCount"].ToString());
			}
			if ( ht.ContainsKey("IntroFirstBonusPrizePlace") )
			{
				IntroFirstBonusPrizePlace = int.Parse(ht["IntroFirstBonusPrizePlace"].ToString());
			}
			if ( ht.ContainsKey("IntroSecondBonusCount") )
			{
				IntroSecondBonusCount = int.Parse(ht["IntroSecondBonusCount"].ToString());
			}
			if ( ht.ContainsKey("IntroSecondBonusPrizePlace") )
			{
				IntroSecondBonusPrizePlace = int.Parse(ht["IntroSecondBonusPrizePlace"].ToString());
			}
			if ( ht.ContainsKey("IntroThirdBonusCount") )
			{
				IntroThirdBonusCount = int.Parse(ht["IntroThirdBonusCount"].ToString());
			}
			if ( ht.ContainsKey("IntroThirdBonusPrizePlace") )
			{
				IntroThirdBonusPrizePlace = int.Parse(ht["IntroThirdBonusPrizePlace"].ToString());
			}
			if ( ht.ContainsKey("InMatchBonusCount") )
			{
				InMatchBonusCount = int.Parse(ht["InMatchBonusCount"].ToString());
			}
			if ( ht.ContainsKey("InMatchBonusPrizePlace") )
			{
				InMatchBonusPrizePlace = int.Parse(ht["InMatchBonusPrizePlace"].ToString());
			}
			if ( ht.ContainsKey("zoomX") )
			{
				ZoomPosition.x = float.Parse(ht["zoomX"].ToString());
			}
			if ( ht.ContainsKey("zoomY") )
			{
				ZoomPosition.y = float.Parse(ht["zoomY"].ToString());
			}
			if ( ht.ContainsKey("camFollowBuild") )
			{
				IsCameraFollowingBuilding = bool.Parse(ht["camFollowBuild"].ToString());
			}
			if ( ht.ContainsKey("pinch") )
			{
				PinchZoom = float.Parse(ht["pinch"].ToString());
			}
			if ( ht.ContainsKey("zoomTime") )
			{
				ZoomTime = float.Parse(ht["zoomTime"].ToString());
			}
			if (ht.ContainsKey("ctpositions"))
			{
				var positions = ht.Get<ArrayList>("ctpositions", new ArrayList());
				foreach (Hashtable c in positions)
				{
					// Unlike the other fields, the coordinates are cast directly, so ct_x and ct_y
					// must be boxed floats as ToHashtable writes them. Each position is appended
					// to CleanTerritoryPositions.
					CleanTerritoryPositions.Add( new Vector2( (float)c["ct_x"], (float)c["ct_y"] ) );
				}
			}
			if ( ht.ContainsKey("isclean") )
			{
				IsCleanTerritory = bool.Parse(ht["isclean"].ToString());
			}
			if ( ht.ContainsKey("fillCleanedCells") )
			{
				DoFillCleanedCells = bool.Parse(ht["fillCleanedCells"].ToString());
			}
		}

		/// <summary>
		/// The title comes from the quests manager's current puzzle, so one must be loaded. The
		/// camera and territory fields are not carried over.
		/// </summary>
		public ChestRewardSettings GetChestRewards()
		{
			return new ChestRewardSettings
			{
				Title = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentPuzzle.Goal,
				PremiumCurrencyCount = PremiumCurrencyCount,
				PremiumCurrencyPrizePlace = PremiumCurrencyPrizePlace,
				GameCurrencyCount = GameCurrencyCount,
				GameCurrencyPrizePlace = GameCurrencyPrizePlace,
				IntroFirstBonusCount = IntroFirstBonusCount,
				IntroFirstBonusPrizePlace = IntroFirstBonusPrizePlace,
				IntroSecondBonusCount = IntroSecondBonusCount,
				IntroSecondBonusPrizePlace = IntroSecondBonusPrizePlace,
				IntroThirdBonusCount = IntroThirdBonusCount,
				IntroThirdBonusPrizePlace = IntroThirdBonusPrizePlace,
				InMatchBonusCount = InMatchBonusCount,
				InMatchBonusPrizePlace = InMatchBonusPrizePlace,
				LifesCount = LifesCount,
				UnlimitedLifesTime = UnlimitedLifesTime,
				LifesPrizePlace = LifesPrizePlace,
				Builds = BuildingInfo.Id,
				ScrollPrizePlace = ScrollPrizePlace
			};
		}

		/// <summary>
		/// Shows the building ID, the building level and the clean-territory flag.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} lvl: {1}, clean territory: {2}", BuildingInfo.Id, BuildingInfo.Level, IsCleanTerritory);
		}
	}
}
