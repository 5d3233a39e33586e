/*
 * Keeps the game state of the local player, or of a visited game, in a Prefs.Data key-value store.
 * Most properties read their key on first access, cache the value in a field and write it back on
 * set. Some setters only mark the store dirty, and others save at once. Synchronize loads data
 * from the server for visited states, or from the device record through SynchronizeLoadLocally,
 * and then InitializeGameState clears the cached fields and builds the subsystems from the same
 * store. Update and Save do nothing until Synchronized is true, and time values count forward from
 * the moment of loading using Unity's realtime clock.
 */
using System.Collections;
using static Map.Buildings.TreeOfLife;
using UnityEngine;

namespace Game
{
	using System;
	using System.Collections.Generic;


	using InternalMessages;

	using Map;
	using Map.Buildings;

	using Server;
	using static Server.ServerModels;

	using Social;

	using MessageBox = Windows.UnityGui.MessageBox;

	/// <summary>
	/// The constructor chosen sets the kind of state. The parameterless one loads the player's own
	/// persisted store. The other two start with an empty store for another game, which Synchronize
	/// fills later, and mark the state as alien.
	/// </summary>
	public class GameState
	{
		/// <summary>
		/// Premium currency used when neither the string key "premiumCurrencySafe" nor the older
		/// int key "premiumCurrency" is stored.
		/// </summary>
		public const int DEFAULT_COINS = 300;
		/// <summary>
		/// Game currency used when neither "gameCurrencySafe" nor "gameCurrency" is stored.
		/// </summary>
		public const int DEFAULT_GAMECURRENCY = 400;
		/// <summary>
		/// Fallback for LastOpenLocationId when "lastOpenLocation" is absent.
		/// </summary>
		public const byte DEFAULT_LOCATION = 80;

		public const int MIN_CATEGORY_RANK = 1;

		/// <summary>
		/// Seconds in one day: 60 * 60 * 24 = 86400.
		/// </summary>
		public const float DATE_TO_TIME = 60 * 60 * 24; //sec
		/// <summary>
		/// Converts seconds to fractional days, so 129600 seconds times this gives 1.5.
		/// </summary>
		public const float TIME_TO_DATE = 1 / DATE_TO_TIME; //days

		/// <summary>
		/// Set only by the Friend constructor.
		/// </summary>
		public Friend friend;

		public string gameId;

		/// <summary>
		/// The player's own state keeps all three flags false. The game-id constructor sets
		/// isAlien, and the Friend constructor sets isAlien plus either isBot or isFriend.
		/// Synchronize can also set isBot later from the device id.
		/// </summary>
		public bool isFriend;
		public bool isAlien;
		public bool isBot;

		/// <summary>
		/// Filled by SynchronizeLoadLocally from the record's resources list. Save uploads the ids
		/// of the entries marked consumed.
		/// </summary>
		public FriendsResources[] friendsResources;

		/// <summary>
		/// One visitor entry parsed by SynchronizeLoadLocally. time comes from a numeric string,
		/// and level is 0 unless the record holds an int.
		/// </summary>
		public class Guest
		{
			public string gameid;
			public double time;
			public int level;
		}

		/// <summary>
		/// Replaced on every local sync, and it becomes an empty array when the record has no
		/// guests.
		/// </summary>
		public Guest[] guests;

		public class FriendsResources
		{
			public string id;
			public string gameId;

			/// <summary>
			/// Keys are ResourceType values parsed from the record's string keys, and amounts are
			/// floats cast to int.
			/// </summary>
			public Dictionary<ResourceType, int> resources;
			public int count;

			/// <summary>
			/// Save collects the id of every entry with this flag set and sends them with the
			/// upload.
			/// </summary>
			public bool consumed;

			public Friend friend;
		}

		/// <summary>
		/// The subsystems below are all built in InitializeGameState from the same prefs store.
		/// energyState is built only for the player's own state.
		/// </summary>
		public Bonuses bonuses;
		public EnergyState energyState;

		public PassiveBonuses passiveBonuses;
		public Resources resources;

		/// <summary>
		/// Never null after a local sync, because an empty table is used when the record has none.
		/// </summary>
		public Hashtable connectedServices;

		public ItemLevel elementLevels;
		public GameMails GameMails; 
		public GameEventsState Events;
		public GameFinisherState Finisher;
		public GamePushState GamePush;

		/// <summary>
		/// Backing store that nearly every property and subsystem in this class reads and writes.
		/// </summary>
		Prefs.Data prefs;

		/// <summary>
		/// Time of the loaded state in seconds from the Unix epoch, in UTC. RealTime adds the
		/// elapsed realtime to it.
		/// </summary>
		double loadGameStateTime;
		/// <summary>
		/// The same moment shifted by the local time-zone offset. InitializeGameState derives it
		/// from loadGameStateTime.
		/// </summary>
		double localTime;
		/// <summary>
		/// Value of Time.realtimeSinceStartup when the state was loaded. It is subtracted so the
		/// clocks move forward from the load.
		/// </summary>
		double syncTime;

		bool syncWithFb;

		/// <summary>
		/// The setter writes through to "sync_with_fb" at once. InitializeGameState reloads the
		/// field from the store.
		/// </summary>
		public bool IsSynchronizedWithFb
		{
			get { return this.syncWithFb; }
			set
			{
				this.syncWithFb = value;
				this.prefs.Set("sync_with_fb", this.syncWithFb);
			}
		}

		string _enteredName;

		public string EnteredName
		{
			// A null field means the value is not loaded yet. The empty-string default is cached
			// too, so prefs is read once.
			get { return this._enteredName ?? (this._enteredName = this.prefs.Get("entered_name", string.Empty)); }
			set
			{
				this._enteredName = value;
				this.prefs.Set("entered_name", value);
			}
		}

		string _name;

		public string Name
		{
			// Same lazy load as EnteredName. The setter writes only when the value actually
			// changes.
			get { return this._name ?? (this._name = this.prefs.Get("name", string.Empty)); }
			set
			{
				if (this._name != value)
				{
					this._name = value;
					this.prefs.Set("name", value);
				}
			}
		}

		private SafeInt _prestige;
		private bool _prestigeDefined;

		/// <summary>
		/// On first read, the string key "safePrest" is tried first. If it is missing or fails to
		/// parse, the older int key "prestige" (default 0) is used. Either way the value is then
		/// marked as loaded. The setter writes only "safePrest", so the older key is only ever
		/// read. Example: a store holding prestige = 5 and no "safePrest" returns 5.
		/// </summary>
		public SafeInt Prestige
		{
			get
			{
				if (!this._prestigeDefined)
				{
					this._prestige = 0;
					if (this.prefs.HasKey("safePrest"))
					{
						this._prestigeDefined = SafeInt.TryParse(this.prefs.Get<string>("safePrest"), out this._prestige);
					}
					
					if (!this._prestigeDefined)
					{
						this._prestige.Val = this.prefs.Get("prestige", 0);
					}
					
					this._prestigeDefined = true;
				}

				return this._prestige;
			}

			set
			{
				if (!this._prestigeDefined || this._prestige.Val != value.Val)
				{
					this._prestige = value;
					this.prefs.Set("safePrest", value.ToString());
					this._prestigeDefined = true;
				}
			}
		}
		
		/// <summary>
		/// -1 means not loaded yet. A stored value of -1 would simply be read again from prefs on
		/// every call.
		/// </summary>
		SafeInt _bonusPrestige = -1;

		public int BonusPrestige
		{
			get { return this._bonusPrestige == -1 ? (this._bonusPrestige = this.prefs.Get("bonus_prestige", 0)) : this._bonusPrestige; }
			set
			{
				this._bonusPrestige = value;
				this.prefs.Set("bonus_prestige", value);
			}
		}

		int _prestigeRank = int.MinValue;

		public int PrestigeRank
		{
			// int.MinValue means not loaded. When the key is missing, the rank defaults to 1.
			get { return this._prestigeRank == int.MinValue ? (this._prestigeRank = this.prefs.Get("prestige_rank", 1)) : this._prestigeRank; }
			set
			{
				if (this._prestigeRank != value)
				{
					this._prestigeRank = value;
					this.prefs.Set("prestige_rank", value);
				}
			}
		}

		int _highestRank = int.MinValue;

		public int HighestPrestigeRank
		{
			// Same sentinel and default as PrestigeRank, but the setter writes even when the value
			// has not changed.
			get { return this._highestRank == int.MinValue ? (this._highestRank = this.prefs.Get("highest_prestige_rank_ever", 1)) : this._highestRank; }
			set
			{
				this._highestRank = value;
				this.prefs.Set("highest_prestige_rank_ever", value);
			}
		}

		/// <summary>
		/// When the key is missing, a new empty table is returned each time and nothing is stored.
		/// Changes made to it persist only when the table is assigned back through the setter.
		/// </summary>
		public Hashtable UsedPrestigeRanks
		{
			get
			{
				Hashtable hashtable = this.prefs.Get<Hashtable>("usedRanks", null);
				if (hashtable == null)
				{
					hashtable = new Hashtable();
				}

				return hashtable;
			}

			set
			{
				this.prefs.Set("usedRanks", value);
				this.prefs.dirty = true;
			}
		}
		
		private SafeInt _questStars;
		private bool _questStarsDefined;

		/// <summary>
		/// Follows the Prestige pattern but has no older int key. The value is 0 when
		/// "safeQuestStars" is absent.
		/// </summary>
		public SafeInt QuestStars
		{
			get
			{
				if (!this._questStarsDefined)
				{
					this._questStars = 0;
					if (this.prefs.HasKey("safeQuestStars"))
					{
						this._questStarsDefined = SafeInt.TryParse(this.prefs.Get<string>("safeQuestStars"), out this._questStars);
					}
					
					this._questStarsDefined = true;
				}

				return this._questStars;
			}

			set
			{
				if (!this._questStarsDefined || this._questStars.Val != value.Val)
				{
					this._questStars = value;
					this.prefs.Set("safeQuestStars", value.ToString());
					this._questStarsDefined = true;
				}
			}
		}
		
		bool m_WasCurrentQuestRewarded = false;

		public bool WasCurrentQuestRewarded
		{
			get
			{
				// Once the key exists, every read goes to prefs, so the field matters only before
				// the first write.
				if (this.prefs.HasKey("wasCurrentQuestRewarded"))
				{
					this.m_WasCurrentQuestRewarded = this.prefs.Get("wasCurrentQuestRewarded", false);
				}

				return this.m_WasCurrentQuestRewarded;
			}

			set
			{
				this.m_WasCurrentQuestRewarded = value;
				this.prefs.Set("wasCurrentQuestRewarded", this.m_WasCurrentQuestRewarded);
			}
		}

		private bool _seenCinematic;

		public bool SeenCinematic
		{
			// A cached true short-circuits. While the value is false, each read goes to prefs
			// again.
			get { return this._seenCinematic || (this._seenCinematic = this.prefs.Get("seen_cinematic", false)); }
			set
			{
				this._seenCinematic = value;
				this.prefs.Set("seen_cinematic", this._seenCinematic);
			}
		}

		int _level = int.MinValue;

		public int Level
		{
			// Any negative cached value triggers a reload, with a default of 1.
			get { return this._level < 0 ? (this._level = this.prefs.Get("level", 1)) : this._level; }
			set
			{
				this._level = value;
				this.prefs.Set("level", value);
			}
		}

		byte _lastOpenLocationID;

		public byte LastOpenLocationId
		{
			// 0 is the "not loaded" sentinel, so a location id of 0 is never cached and every read
			// goes back to prefs.
			get { return this._lastOpenLocationID == 0 ? (this._lastOpenLocationID = this.prefs.Get("lastOpenLocation", DEFAULT_LOCATION)) : this._lastOpenLocationID; }
			set
			{
				if (this._lastOpenLocationID != value)
				{
					this._lastOpenLocationID = value;
					this.prefs.Set("lastOpenLocation", this._lastOpenLocationID);
				}
			}
		}

		string _mapVersion = string.Empty;

		public string MapVersion
		{
			// An empty string is the sentinel, so an empty stored version is read again on each
			// access.
			get { return string.IsNullOrEmpty(this._mapVersion) ? (this._mapVersion = this.prefs.Get("mapVersion", string.Empty)) : this._mapVersion; }	
			set
			{
				if (this._mapVersion != value)
				{
					this._mapVersion = value;
					this.prefs.Set("mapVersion", this._mapVersion);
				}
			}
		}

		#region Currencies

		/// <summary>
		/// Each count has a flag saying it is loaded. InitializeGameState clears the flags so the
		/// next read parses the newly set store.
		/// </summary>
		SafeInt m_BombBonusCount = new SafeInt(0);
		bool m_BombBonusDefined = false;

		SafeInt m_FirstStartingBonusCount = new SafeInt(0);
		bool m_FirstStartingBonusDefined = false;

		SafeInt m_SecondStartingBonusCount = new SafeInt(0);
		bool m_SecondStartingBonusDefined = false;

		SafeInt m_ThirdStartingBonusCount = new SafeInt(0);
		bool m_ThirdStartingBonusDefined = false;

		/// <summary>
		/// The premium amount is held as the Cost of a Currency object, and the getter hands out
		/// that Cost.
		/// </summary>
		Currency m_premiumCurrency = null;
		bool m_premiumCurrencyDefined = false;

		Currency m_gameCurrency = null;
		bool m_gameCurrencyDefined = false;

		/// <summary>
		/// Kept in memory only and never written to prefs.
		/// </summary>
		Currency m_lastBuildingCost = null;

		///<summary>! returns a copy of the actual cost.</summary>
		public SafeInt PremiumCurrency
		{
			get
			{
				if (!this.m_premiumCurrencyDefined)
				{
					this.m_premiumCurrency = new Currency(Currency.CurrencyType.Premium);

					if (this.prefs.HasKey("premiumCurrencySafe"))
					{
						// The string key is tried first. If it is absent or fails to parse, the
						// older int key (default 300) is used instead.
						this.m_premiumCurrencyDefined = SafeInt.TryParse(this.prefs.Get<string>("premiumCurrencySafe"), out this.m_premiumCurrency.Cost);
					}

					if (!this.m_premiumCurrencyDefined)
					{
						this.m_premiumCurrency.Cost.Val = this.prefs.Get("premiumCurrency", DEFAULT_COINS);
					}

					this.m_premiumCurrencyDefined = true;
				}

				return this.m_premiumCurrency.Cost;
			}
			set
			{
				// If the getter has not run yet, a fresh Currency is made but the flag stays
				// false. The next read then parses the string that was just written.
				if (!this.m_premiumCurrencyDefined)
				{
					this.m_premiumCurrency = new Currency(Currency.CurrencyType.Premium);
				}

				if (this.m_premiumCurrency.Cost != value)
				{
					this.m_premiumCurrency.Cost = value;
					this.prefs.Set("premiumCurrencySafe", (value).ToString());
					// Premium changes are saved at once, unlike the bonus counts, which only mark
					// the store dirty.
					this.prefs.Save(false);
				}
			}
		}

		///<summary>! returns a copy of the actual cost.</summary>
		public SafeInt GameCurrency
		{
			get
			{
				// Same lookup order as PremiumCurrency, with DEFAULT_GAMECURRENCY (400) as the
				// last fallback.
				if (!this.m_gameCurrencyDefined)
				{
					this.m_gameCurrency = new Currency(Currency.CurrencyType.Game);

					if (this.prefs.HasKey("gameCurrencySafe"))
					{
						this.m_gameCurrencyDefined = SafeInt.TryParse(this.prefs.Get<string>("gameCurrencySafe"), out this.m_gameCurrency.Cost);
					}

					if (!this.m_gameCurrencyDefined)
					{
						this.m_gameCurrency.Cost.Val = this.prefs.Get("gameCurrency", DEFAULT_GAMECURRENCY);
					}

					this.m_gameCurrencyDefined = true;
				}

				return this.m_gameCurrency.Cost;
			}
			set
			{
				if (!this.m_gameCurrencyDefined)
				{
					this.m_gameCurrency = new Currency(Currency.CurrencyType.Game);
				}

				if (this.m_gameCurrency.Cost != value)
				{
					if (value.Val > this.GameCurrency.Val && !Tutorial.IsTutorialActive())
					{
					}
					
					// The change is written under the string key and saved at once, as in
					// PremiumCurrency.
					this.m_gameCurrency.Cost = value;
					this.prefs.Set("gameCurrencySafe", (value).ToString());
					this.prefs.Save(false);
				}
			}
		}

		/// <summary>
		/// Write-only: it stores the table and saves straight away.
		/// </summary>
		public Hashtable IAPUserData
		{
			set
			{
				this.prefs.Set("IAPUserData", value);
				this.prefs.Save();
			}
		}

		public String UserBehaviorInfo
		{
			// Read from prefs on every access, with no cache.
			get { return this.prefs.Get("UserBehaviorInfo", string.Empty); }
			set
			{
				this.prefs.Set("UserBehaviorInfo", value);
				this.prefs.Save();
			}
		}

		public Currency LastBuildingCost
		{
			get { return this.m_lastBuildingCost; }
			set { this.m_lastBuildingCost = value; }
		}

		/// <summary>
		/// Loads "bombBonusCount" once and is 0 when the key is absent. The setter writes only on a
		/// change and marks the store dirty, so the value reaches disk on the next Save.
		/// </summary>
		public SafeInt BombBonusCount
		{
			get
			{
				if (!this.m_BombBonusDefined)
				{
					if (this.prefs.HasKey("bombBonusCount"))
					{
						SafeInt.TryParse(this.prefs.Get<string>("bombBonusCount"), out this.m_BombBonusCount);
					}
					else
					{
						this.m_BombBonusCount = new SafeInt(0);
					}	
					
					this.m_BombBonusDefined = true;
				}

				return this.m_BombBonusCount;
			}
			
			set
			{
				if (this.m_BombBonusCount != value)
				{
					this.m_BombBonusCount = value;
					this.prefs.Set("bombBonusCount", value.ToString());
					this.prefs.dirty = true;
				}
			}
		}

		/// <summary>
		/// Same lazy load and dirty-on-change write as BombBonusCount, under
		/// "firstStartingBonusCount".
		/// </summary>
		public SafeInt FirstStartingBonusCount
		{
			get
			{
				if (!this.m_FirstStartingBonusDefined)
				{
					if (this.prefs.HasKey("firstStartingBonusCount"))
					{
						SafeInt.TryParse(this.prefs.Get<string>("firstStartingBonusCount"), out this.m_FirstStartingBonusCount);
					}
					else
					{
						this.m_FirstStartingBonusCount = new SafeInt(0);
					}

					this.m_FirstStartingBonusDefined = true;
				}

				return this.m_FirstStartingBonusCount;
			}

			set
			{
				if (this.m_FirstStartingBonusCount != value)
				{
					this.m_FirstStartingBonusCount = value;
					this.prefs.Set("firstStartingBonusCount", value.ToString());
					this.prefs.dirty = true;
				}
			}
		}
		
		/// <summary>
		/// Same pattern under "secondStartingBonusCount".
		/// </summary>
		public SafeInt SecondStartingBonusCount
		{
			get
			{
				if (!this.m_SecondStartingBonusDefined)
				{
					if (this.prefs.HasKey("secondStartingBonusCount"))
					{
						SafeInt.TryParse(this.prefs.Get<string>("secondStartingBonusCount"), out this.m_SecondStartingBonusCount);
					}
					else
					{
						this.m_SecondStartingBonusCount = new SafeInt(0);
					}	
					
					this.m_SecondStartingBonusDefined = true;
				}

				return this.m_SecondStartingBonusCount;
			}

			set
			{
				if (this.m_SecondStartingBonusCount != value)
				{
					this.m_SecondStartingBonusCount = value;
					this.prefs.Set("secondStartingBonusCount", value.ToString());
					this.prefs.dirty = true;
				}
			}
		}

		/// <summary>
		/// Same pattern under "thirdStartingBonusCount".
		/// </summary>
		public SafeInt ThirdStartingBonusCount
		{
			get
			{
				if (!this.m_ThirdStartingBonusDefined)
				{
					if (this.prefs.HasKey("thirdStartingBonusCount"))
					{
						SafeInt.TryParse(this.prefs.Get<string>("thirdStartingBonusCount"), out this.m_ThirdStartingBonusCount);
					}
					else
					{
						this.m_ThirdStartingBonusCount = new SafeInt(0);
					}	
					
					this.m_ThirdStartingBonusDefined = true;
				}

				return this.m_ThirdStartingBonusCount;
			}
			
			set
			{
				if (this.m_ThirdStartingBonusCount != value)
				{
					this.m_ThirdStartingBonusCount = value;
					this.prefs.Set("thirdStartingBonusCount", value.ToString());
					this.prefs.dirty = true;
				}
			}
		}

		SafeInt m_FirstStartingBonusTutorialShownCount = new SafeInt(0);

		/// <summary>
		/// Has no loaded flag, so every read parses prefs again. The setter still compares against
		/// the cached field, so a write is skipped when != reports no difference from that field.
		/// </summary>
		public SafeInt FirstStartingBonusTutorialShownCount
		{
			get
			{
				if (this.prefs.HasKey("firstStartingBonusTutorialShownCount"))
				{
					SafeInt.TryParse(this.prefs.Get<string>("firstStartingBonusTutorialShownCount"), out this.m_FirstStartingBonusTutorialShownCount);
				}
				else
				{
					this.m_FirstStartingBonusTutorialShownCount = new SafeInt(0);
				}

				return this.m_FirstStartingBonusTutorialShownCount;
			}

			set
			{
				if (this.m_FirstStartingBonusTutorialShownCount != value)
				{
					this.m_FirstStartingBonusTutorialShownCount = value;
					this.prefs.Set("firstStartingBonusTutorialShownCount", value.ToString());
					this.prefs.dirty = true;
				}
			}
		}

		SafeInt m_SecondStartingBonusTutorialShownCount = new SafeInt(0);

		/// <summary>
		/// Same read-every-time pattern as FirstStartingBonusTutorialShownCount.
		/// </summary>
		public SafeInt SecondStartingBonusTutorialShownCount
		{
			get
			{
				if (this.prefs.HasKey("secondStartingBonusTutorialShownCount"))
				{
					SafeInt.TryParse(this.prefs.Get<string>("secondStartingBonusTutorialShownCount"), out this.m_SecondStartingBonusTutorialShownCount);
				}
				else
				{
					this.m_SecondStartingBonusTutorialShownCount = new SafeInt(0);
				}	

				return this.m_SecondStartingBonusTutorialShownCount;
			}

			set
			{
				if (this.m_SecondStartingBonusTutorialShownCount != value)
				{
					this.m_SecondStartingBonusTutorialShownCount = value;
					this.prefs.Set("secondStartingBonusTutorialShownCount", value.ToString());
					this.prefs.dirty = true;
				}
			}
		}

		SafeInt m_ThirdStartingBonusTutorialShownCount = new SafeInt(0);

		/// <summary>
		/// Same read-every-time pattern as FirstStartingBonusTutorialShownCount.
		/// </summary>
		public SafeInt ThirdStartingBonusTutorialShownCount
		{
			get
			{
				if (this.prefs.HasKey("thirdStartingBonusTutorialShownCount"))
				{
					SafeInt.TryParse(this.prefs.Get<string>("thirdStartingBonusTutorialShownCount"), out this.m_ThirdStartingBonusTutorialShownCount);
				}
				else
				{
					this.m_ThirdStartingBonusTutorialShownCount = new SafeInt(0);
				}	
				
				return this.m_ThirdStartingBonusTutorialShownCount;
			}

			set
			{
				if (this.m_ThirdStartingBonusTutorialShownCount != value)
				{
					this.m_ThirdStartingBonusTutorialShownCount = value;
					this.prefs.Set("thirdStartingBonusTutorialShownCount", value.ToString());
					this.prefs.dirty = true;
				}
			}
		}

		#endregion

		/// <summary>
		/// Keep track of gifts given
		/// </summary>
		public bool GotRewardForAction(string action)
		{
			// Actions are stored as string hash codes in an int array under "coins4action". Any
			// two strings with equal hash codes count as the same action.
			int actionCode = action.GetHashCode();

			int[] actions = prefs.Get("coins4action", (int[])null);
			return actions != null && Array.Exists(actions, i => i == actionCode);
		}

		/// <summary>
		/// Keep track of gifts given
		/// This is written in such a way that it may also be useful for tracking
		/// free resource rewards for actions.  By making a call to GiveRewardForAction
		/// with a special case of text as an input, we can have this also be used to give
		/// out free resources for completing certain actions (connect to FB, etc)
		/// </summary>
		public bool GiveRewardForAction(string action)
		{
			// Returns true only the first time an action is recorded and false afterwards. The
			// code array grows by one entry for each new action.
			if (!this.GotRewardForAction(action))
			{
				int actionCode = action.GetHashCode();

				// Check for a special case (connect to facebook)
				if (action == "facebook-login")
				{
					// Goes through the PremiumCurrency getter and setter, so the 20 extra coins
					// are saved immediately.
					this.PremiumCurrency += 20;
				}

				int[] actions = prefs.Get("coins4action", (int[])null);

				if (actions == null)
				{
					actions = new int[] { actionCode };
				}
				else
				{
					Array.Resize(ref actions, actions.Length + 1);
					actions[actions.Length - 1] = actionCode;
				}

				prefs.Set("coins4action", actions);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Is the user being bribed to rate the app
		/// </summary>
		public bool RatedApp
		{
			get
			{
				// Read from prefs on every access. The same holds for the other plain flag and
				// counter properties below.
				return prefs.Get("rated_app", false);
			}

			set
			{
				prefs.Set("rated_app", value);
			}
		}

		/// <summary>
		/// Is the user being bribed to use the tree
		/// </summary>
		public bool IsTreeAvailable
		{
			get
			{
				return prefs.Get("tree_is_available", false);
			}

			set
			{
				prefs.Set("tree_is_available", value);
			}
		}

		/// <summary>
		/// Is the tree currently being used
		/// </summary>
		public bool IsTreeActive
		{
			get
			{
				return prefs.Get("tree_is_active", false);
			}

			set
			{
				prefs.Set("tree_is_active", value);
			}
		}

		/// <summary>
		/// Return the current value of the tree bonus
		/// </summary>
		private TreeItemInfo m_CurrentTreeBonus = null;
		/// <summary>
		/// Kept in memory only. On first read it is created with zero resource, coin and solar
		/// values and an upgrade time value of 1.
		/// </summary>
		public TreeItemInfo CurrentTreeBonus {
			get {
				if (m_CurrentTreeBonus == null) {
					m_CurrentTreeBonus = new TreeItemInfo() {
						m_ResourcesBonus  = new SafeFloat(0.0f),
						m_CoinsDailyBonus = new SafeInt(0),
						m_SolarDailyBonus = new SafeInt(0),
						m_UpgradeTimeBonus= new SafeFloat(1.0f)
					};
				}
				return m_CurrentTreeBonus;
			}
			set {
				m_CurrentTreeBonus = value;
			}
		}

		/// <summary>
		/// Is the user being bribed to use the helpers feature
		/// </summary>
		public bool AreHelpersAvailable
		{
			get
			{
				return prefs.Get("helpers_are_available", false);
			}

			set
			{
				prefs.Set("helpers_are_available", value);
			}
		}

		/// <summary>
		/// Is the helper feature active
		/// </summary>
		public bool AreHelpersActive
		{
			get
			{
				return prefs.Get("helpers_are_active", false);
			}

			set
			{
				prefs.Set("helpers_are_active", value);
			}
		}

		/// <summary>
		/// How many days have you been playing since the first day
		/// </summary>
		public int DaysSinceFirstRun()
		{
			// The first call stores the current day number, rounded down, under "first-run-date";
			// 0 means it has not been set yet. The result rounds the current day, so with a stored
			// 19000 and a current 19000.6 it returns 1.
			int firstRunTime = prefs.Get("first-run-date", 0);
			if (firstRunTime == 0)
			{
				firstRunTime = Mathf.FloorToInt((float)(this.RealTime * GameState.TIME_TO_DATE));
				prefs.Set("first-run-date", firstRunTime);
			}

			return Mathf.RoundToInt((float)(this.RealTime * GameState.TIME_TO_DATE)) - firstRunTime;
		}

		/// <summary>
		/// Count purchases made
		/// </summary>
		public int PurchasesCount
		{
			get { return prefs.Get("purchases", 0); }

			set
			{
				prefs.Set("purchases", value);
			}
		}

		/// <summary>
		/// Mark how many times you have given help to other players
		/// </summary>
		public int HelpGiven
		{
			get { return prefs.Get("helpgiven", 0); }

			set
			{
				prefs.Set("helpgiven", value);
			}
		}

		/// <summary>
		/// Mark how many times you have received help from other players
		/// </summary>
		public int HelpReceived
		{
			get { return prefs.Get("helpreceived", 0); }

			set
			{
				prefs.Set("helpreceived", value);
			}
		}

		/// <summary>
		/// How many times you have watched a video for a coin bonus
		/// </summary>
		public int RewardVideosShown
		{
			get
			{
				return prefs.Get("interstitial_videos_watched", 0);
			}

			set
			{
				prefs.Set("interstitial_videos_watched", value);
			}
		}

		public bool IsScientistCreature
		{
			get
			{
				return prefs.Get("isScientistCreature", false);
			}

			set
			{
				prefs.Set("isScientistCreature", value);
			}
		}
		private SafeInt _globalScore;
		bool globalScoreDefined;
		/// <summary>
		/// Same loading order as Prestige, with the older int key "globalscore". The setter always
		/// writes "safeglobalscore".
		/// </summary>
		public SafeInt GlobalScore
		{
			get
			{
				if (!this.globalScoreDefined)
				{
					this._globalScore = 0;
					
					if (this.prefs.HasKey("safeglobalscore"))
					{
						this.globalScoreDefined = SafeInt.TryParse(this.prefs.Get<string>("safeglobalscore"), out this._globalScore);
					}

					if (!this.globalScoreDefined)
					{
						this._globalScore.Val = this.prefs.Get("globalscore", (int)0);
					}

					this.globalScoreDefined = true;
				}

				return this._globalScore;
			}
			
			set
			{
				this._globalScore = value;
				this.globalScoreDefined = true;
				this.prefs.Set("safeglobalscore", this._globalScore.ToString());
			}
		}

		public GameState()
		{
			// Loads the player's own persisted store by the name "gamestate".
			this.prefs = Prefs.Load("gamestate");
			this.gameId = State.GameID;
			this.isFriend = this.isAlien = this.isBot = false;
		}

		public GameState(string gameId)
		{
			this.gameId = gameId;
			this.isAlien = true;
			this.isFriend = this.isBot = false;
			// Starts empty. Synchronize fills it from the server with SetData.
			this.prefs = new Prefs.Data(null, false);
		}

		public GameState(Friend friend)
		{
			this.friend = friend;
			this.gameId = friend.gameId;
			// A friend whose serviceId is "bot" becomes a bot rather than a friend, but it is
			// still alien.
			this.isBot = friend.serviceId == "bot";
			this.isFriend = !this.isBot;
			this.isAlien = true;
			this.prefs = new Prefs.Data(null, false);
		}

		public double RealTime
		{
			// Before any sync, both times are 0, so this is simply seconds since startup. Example:
			// loaded at 1000 and synced at 5 seconds, it reads 1060 at 65 seconds.
			get { return this.loadGameStateTime + (Time.realtimeSinceStartup - this.syncTime); }
		}


		public double LocalTime
		{
			// Same as RealTime but based on the local-zone time.
			get { return this.localTime + (Time.realtimeSinceStartup - this.syncTime); }
		}

		/// <summary>
		/// Fractional local day number: a LocalTime of 129600 gives 1.5.
		/// </summary>
		public float Today { get { return (float)(this.LocalTime * GameState.TIME_TO_DATE); } }

		public double LastSaveTime
		{
			// Save writes "lastsavetime". Until it has, the default is RealTime, so
			// TimeOutsideTheGame is 0.
			get { return this.prefs.Get("lastsavetime", this.RealTime); }
		}

		public double TimeOutsideTheGame { get { return RealTime - LastSaveTime; } }

		Hashtable timesTable;
		/// <summary>
		/// On first use the table is cached. If it is missing, a new one is created and stored
		/// under "times". Entries are keyed by the hash code of the event id.
		/// </summary>
		Hashtable TimesTable
		{
			get
			{
				if (this.timesTable == null)
				{
					this.timesTable = this.prefs.Get<Hashtable>("times");

					if (this.timesTable == null)
					{
						this.timesTable = new Hashtable();
						this.prefs.Set("times", this.timesTable);
					}
				}

				return this.timesTable;
			}
		}

		public float GetEventTime(string id)
		{
			object o = this.TimesTable[id.GetHashCode()];

			// Returns 0 when nothing was recorded or the stored value is not a float.
			if (o == null || !(o is float))
			{
				return 0;
			}

			return (float)o;
		}

		public void UpdateEventTime(string id)
		{
			// Records the current local day number and marks the store dirty so the next Save
			// persists it.
			this.TimesTable[id.GetHashCode()] = this.Today;
			prefs.dirty = true;
		}

		public void ResetEventTime(string id)
		{
			int code = id.GetHashCode();
			if (this.TimesTable.ContainsKey(code))
			{
				this.TimesTable.Remove(code);
			}
		}

		public int TimeLeftForNextDay(string id)
		{
			// Returns 0 when the event was never recorded or was recorded on another day.
			// Otherwise it returns the seconds left until the next local midnight, e.g. today =
			// 100.75 gives (1 - 0.75) * 86400 = 21600.
			float t = this.GetEventTime(id), now = this.Today;
			if (t == 0 || Mathf.FloorToInt(t) != Mathf.FloorToInt(this.Today))
			{
				return 0;
			}

			return Mathf.RoundToInt((1f - (now - Mathf.Floor(now))) * GameState.DATE_TO_TIME);
		}

		public bool IsNewDate(string id)
		{
			// An event that was never recorded reads as day 0, so this is true on any later day.
			return Mathf.FloorToInt(this.GetEventTime(id)) != Mathf.FloorToInt(this.Today);
		}

		public bool IsNextDay(string id)
		{
			// True only for the day right after the recorded one; two days later it is false
			// again.
			return (Mathf.FloorToInt(this.GetEventTime(id)) + 1) == Mathf.FloorToInt(this.Today);
		}

		public Hashtable Map
		{
			get
			{
				Hashtable map = this.prefs.Get<Hashtable>("map", null);

				// When no map is stored, the bundled asset "default-state_broken" is decoded,
				// stored through the setter, and the asset is unloaded.
				if (map == null)
				{
					TextAsset txt = UnityEngine.Resources.Load<TextAsset>("default-state_broken");
					Map = map = InternalMessages.BinMsg.Decode(txt.bytes) as Hashtable;
					UnityEngine.Resources.UnloadAsset(txt);
				}

				if (map == null)
				{
					// If decoding does not produce a Hashtable, an empty table is returned and
					// nothing is stored.
					map = new Hashtable();
				}

				return map;
			}
			set
			{
				this.prefs.Set("map", value);
			}
		}
		public Hashtable UsedGameAchivments
		{
			get { return this.prefs.Get<Hashtable>("usedGameAchivments"); }
			set
			{
				this.prefs.Set("usedGameAchivments", value);
				this.prefs.dirty = true;
			}
		}
		
		public Hashtable UsedQuests{
			get{
				// The default table is a new object on every call and is not stored, so edits must
				// be assigned back through the setter.
				return this.prefs.Get<Hashtable>("citizenTasks", new Hashtable());
			}
			set{
				this.prefs.Set("citizenTasks", value);	
				prefs.dirty = true;
			}
		}
		public Hashtable UsedDesires{
			get{
				// Same missing-key handling as UsedPrestigeRanks: an unstored empty table. The
				// setter marks the store dirty.
				Hashtable usedDesires = this.prefs.Get<Hashtable>("usedDesires", null);
				if (usedDesires == null){
					usedDesires = new Hashtable();
				}
				return usedDesires;
			}
			set{
				this.prefs.Set("usedDesires", value);	
				prefs.dirty = true;
			}
		}
		
		public Hashtable UsedLocationDesires{
			get{
				// Same pattern as UsedDesires, under "usedLocationDesires".
				Hashtable usedLocDesires = this.prefs.Get<Hashtable>("usedLocationDesires", null);
				if (usedLocDesires == null){
					usedLocDesires = new Hashtable();
				}
				return usedLocDesires;
			}
			set{
				this.prefs.Set("usedLocationDesires", value);	
				prefs.dirty = true;
			}
		}
		
		public Hashtable HelpDesires{
			get{
				// Same pattern as UsedDesires, under "helpDesires".
				Hashtable helpDesires = this.prefs.Get<Hashtable>("helpDesires", null);
				if (helpDesires == null){
					helpDesires = new Hashtable();
				}
				return helpDesires;
			}
			set{
				this.prefs.Set("helpDesires", value);	
				prefs.dirty = true;
			}
		}
		
		public Hashtable UsedSingleItemsCollections{
			get{
				// Same pattern as UsedDesires, under "usedCollections".
				Hashtable singleItemsCollectionTasks = this.prefs.Get<Hashtable>("usedCollections", null);
				if (singleItemsCollectionTasks == null){
					singleItemsCollectionTasks = new Hashtable();
				}
				return singleItemsCollectionTasks;
			}
			set{
				this.prefs.Set("usedCollections", value);	
				this.prefs.dirty = true;
			}
		}
		public Hashtable UsedCompositeItemsCollections{
			get{
				// Same pattern as UsedDesires, under "usedCompositeCollections".
				Hashtable compositeItemsCollectionTasks= this.prefs.Get<Hashtable>("usedCompositeCollections", null);
				if (compositeItemsCollectionTasks == null){
					compositeItemsCollectionTasks = new Hashtable();
				}
				return compositeItemsCollectionTasks;
			}
			set{
				this.prefs.Set("usedCompositeCollections", value);	
				this.prefs.dirty = true;
			}
		}
		
		
		public bool GetFlagValues(string key)
		{
			bool result = false;
			if( PrefsFlagsValues != null && PrefsFlagsValues.ContainsKey(key))
			{
				// The stored value is parsed from its text. A missing table, a missing key or text
				// that is not a bool all give false.
				bool.TryParse(PrefsFlagsValues[key].ToString(), out result);
			}
			else
				return false;
			
			return result;
		}
		
		public void SetFlagValue(bool value,string key)
		{
			// Read-modify-write: the whole table is assigned back through PrefsFlagsValues, which
			// marks the store dirty.
			Hashtable PrefsFlagsValues = this.PrefsFlagsValues;
			if(PrefsFlagsValues==null)
				PrefsFlagsValues = new Hashtable();
			
			PrefsFlagsValues[key] = value;
			
			this.PrefsFlagsValues = PrefsFlagsValues;
		}
		
		public ArrayList ArrayFlags
		{
			get
			{
				Hashtable PrefsFlagsValues = this.PrefsFlagsValues;
				if(PrefsFlagsValues!=null)
				{
					// The list shares the flags table, under the key "flagList". When it is
					// absent, a new unstored list is returned.
					if(PrefsFlagsValues["flagList"] == null)
						return new ArrayList();
					
					return (ArrayList)PrefsFlagsValues["flagList"];
				}
				else
					return new ArrayList();
				
			}
				
			set

			{
			
			// Written into the same table that SetFlagValue uses, then assigned back so the store
			// is marked dirty.
			Hashtable PrefsFlagsValues = this.PrefsFlagsValues;
			if(PrefsFlagsValues==null)
				PrefsFlagsValues = new Hashtable();
			
			PrefsFlagsValues["flagList"] = value;
			
			this.PrefsFlagsValues = PrefsFlagsValues;
			
			}
		}
		
		public Hashtable PrefsFlagsValues
		{
			get
			{
				return this.prefs.Get<Hashtable>("PrefsFlagsValues");
			}
			set
			{
				this.prefs.Set("PrefsFlagsValues", value);	
				prefs.dirty = true;
			}
		}

		/// <summary>
		/// Generic access to the same store the typed properties use. MarkAsDirty forces the next
		/// Save to write.
		/// </summary>
		public void Set(string key, object value)
		{
			this.prefs.Set(key, value);
		}

		public T Get<T>(string key)
		{
			return this.prefs.Get<T>(key);
		}

		public T Get<T>(string key, T defaultValue)
		{
			return this.prefs.Get(key, defaultValue);
		}

		public void MarkAsDirty()
		{
			prefs.dirty = true;
		}

		bool _synchronized;

		public bool Synchronized
		{
			get { return this._synchronized; }
			// Setting it to false stops all server pings. Setting it to true only sets the flag.
			set
			{
				this._synchronized = value;
				if (!this._synchronized)
				{
					ServerIO.Instance.PingServer.StopAll();
				}
			}
		}

		void InitializeGameState()
		{			
			// loadGameStateTime is read as seconds from the Unix epoch in UTC and converted to
			// local time. Measuring from a local-kind epoch then shifts the seconds by the local
			// offset, so a UTC+2 zone gives loadGameStateTime + 7200.
			DateTime networkTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(loadGameStateTime).ToLocalTime();
			this.localTime = (networkTime.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local).Ticks)/ TimeSpan.TicksPerSecond;



			// The currency objects are replaced and their flags cleared, so the next read parses
			// the newly loaded store.
			this.m_premiumCurrencyDefined = false;
			this.m_premiumCurrency = new Currency(Currency.CurrencyType.Premium);

			this.m_gameCurrencyDefined = false;
			this.m_gameCurrency = new Currency(Currency.CurrencyType.Game);

			if (!this.isAlien)
			{
				// Visited states get no energy state. Update skips them, so it is never used for
				// them.
				this.energyState = new EnergyState(prefs);
			}

			// The subsystems are built only after the store holds the synchronized data, because
			// each one reads from prefs.
			this.bonuses = new Bonuses(this, prefs);
			this.elementLevels = new ItemLevel(prefs);
			this.GameMails = new GameMails(prefs);
			this.Events = new GameEventsState(prefs);
			this.Finisher = new GameFinisherState(prefs);
			this.GamePush = new GamePushState(prefs);
			this.passiveBonuses = new PassiveBonuses(this, prefs);
			this.resources = new Resources(prefs);

			// Resetting each sentinel forces the next property read to load from the new store
			// instead of the previous state.
			this._lastOpenLocationID = 0;
			this._mapVersion = string.Empty;
			this._prestigeRank = int.MinValue;
			this._highestRank = int.MinValue;
			this._prestigeDefined = false;
			this._prestige = (SafeInt)int.MinValue;
			this._questStarsDefined = false;
			this._questStars = (SafeInt)int.MinValue;
			this.m_FirstStartingBonusDefined = false;
			this.m_SecondStartingBonusDefined = false;
			this.m_ThirdStartingBonusDefined = false;
			this.m_BombBonusDefined = false;

			// These go through the setters, so a 0 is written only when the cached field differs.
			this.FirstStartingBonusTutorialShownCount = new SafeInt(0);
			this.SecondStartingBonusTutorialShownCount = new SafeInt(0);
			this.ThirdStartingBonusTutorialShownCount = new SafeInt(0);

			this.syncWithFb = prefs.Get("sync_with_fb", false);

			RenvevoAdapter.instance.InitUserData();
		}

		public void Update()
		{
			// Only the player's own synchronized state ticks energy, bonuses and passive bonuses.
			if (!this.Synchronized || this.isAlien)
			{
				return;
			}

			this.energyState.DoUpdate();
			this.bonuses.Update();
			this.passiveBonuses.Update();
		}

		public void SetStateData(Hashtable data)
		{
			// Replaces the store's data without resetting any cached property values.
			this.prefs.SetData(data);
		}

		public void Synchronize(Action onComplete, Action<MessageBox.Error> onFail, Action<float> onProgress)
		{
			// Already synchronized: onComplete runs at once and nothing is reloaded.
			if (this.Synchronized)
			{
				onComplete();
				return;
			}

			Singleton<ServerIO>.Instance.PingServer.StopPing();

			if (isAlien)
			{
				try
				{
					// A visited state is fetched by gameId in one call. The times are set before
					// InitializeGameState so localTime uses the fetched time. onProgress is not
					// called on this path.
					var gamestate = Singleton<ServerIO>.Instance.ServerGameStateController.GetGameState(gameId);
					this.loadGameStateTime = gamestate.time;
					this.syncTime = Time.realtimeSinceStartup;
					this.prefs.SetData(gamestate.gamestate);
					this.connectedServices = gamestate.connectedServices;
					InitializeGameState();

                    // The bot check runs after initialization and only ever adds the flag.
                    if (gamestate.deviceid != null && gamestate.deviceid.StartsWith("[BOT]"))
                    {
                        this.isBot = true;
                    }	

					this.Synchronized = true;
					onComplete();
				}
				catch (ServerConnectionProblemException)
				{
					onFail(MessageBox.Error.ConnectionProblem);
				}
				catch (ServerErrorException)
				{
					onFail(MessageBox.Error.ServerError);
				}
			}
			else
			{
				this.SynchronizeLoadLocally(onComplete, onFail, onProgress);
			}
		}

		private void SynchronizeLoadLocally(Action onComplete, Action<MessageBox.Error> onFail, Action<float> onProgress)
		{
			try
			{
				// Reads the device's stored record. Server failures raised along the way are
				// mapped to error codes by the catches below.
				var localgamestate = Local.LocalGameStateController.GetGameState();
                
				this.loadGameStateTime = localgamestate.time;
				this.syncTime = Time.realtimeSinceStartup;
				// Adopts the record's id both here and in the global State.GameID.
				State.GameID = this.gameId = localgamestate.id;
				if (localgamestate.connectedServices != null)
				{
					this.connectedServices = localgamestate.connectedServices;
				}
				else
				{
					this.connectedServices = new Hashtable();
				}

				// Stays null unless the record has no state data, in which case it takes the
				// device store's data. The server save in the callback therefore gets either that
				// data or null.
				Hashtable gamestate = null;
				if (localgamestate.gamestate == null)
				{
					gamestate = prefs.GetData();
				}
				// If we have null map on our device, we must to sync.
				// It means that sync couldn't be performed in previuos time.
				// To resolve this problem, we using data from server.
				// It will work only if server has game state with map.
				else if (localgamestate.deviceid != State.DeviceID || prefs.Get<Hashtable>("map", null) == null)
				{
					// Taken when the record has data and either came from another device or the
					// device store has no map. The record then overwrites the store, which is
					// saved at once, and further synchronization is allowed.
					prefs.SetData(localgamestate.gamestate);
					this.prefs.Save();
					Synchronizer.SynchronizationPossible = true;
				}

				// Runs only after the store content is settled, since the caches and subsystems
				// load from it.
				InitializeGameState();

				// A stored name is kept. Otherwise the record's name is used, unless it is empty
				// or "uninitialized" in any case. Failing that the typed name is used, and last
				// the localized "element_rush" term.
				if (string.IsNullOrEmpty(this.Name))
				{
					if (string.IsNullOrEmpty(localgamestate.name) || localgamestate.name.ToLower() == "uninitialized")
					{
						if (!string.IsNullOrEmpty(this.EnteredName))
						{
							this.Name = this.EnteredName;
						}
						else
						{
							this.Name = I2.Loc.LocalizationManager.GetTermTranslation("element_rush");
						}
					}
					else
					{
						this.Name = localgamestate.name;
					}
				}

				List<FriendsResources> res = null;
				// friendsResources changes only when the record lists at least one entry.
				if (localgamestate.resources != null && localgamestate.resources.Count > 0)
				{
					res = new List<FriendsResources>(localgamestate.resources.Count);

					for (int i = 0; i < localgamestate.resources.Count; i++)
					{
						var hash = localgamestate.resources[i] as Hashtable;

						if (hash == null)
						{
							continue;
						}

						var fr = new FriendsResources()
						{
							id = hash["id"] as string,
							gameId = hash["friend"] as string,
							count = (int)(float)hash["count"],
							resources = new Dictionary<ResourceType, int>()
						};

						var resources = hash["resources"] as Hashtable;

						if (resources != null)
						{
							foreach (DictionaryEntry r in resources)
							{
								int type;
								// Keys that do not parse as int, and values that are not floats,
								// are skipped.
								if (int.TryParse(r.Key as string, out type) && r.Value is float)
								{
									fr.resources[(ResourceType)type] = (int)(float)r.Value;
								}
							}
						}

						// Entries missing an id or a friend game id are dropped.
						if (fr.id != null && fr.gameId != null)
						{
							res.Add(fr);
						}
					}

					this.friendsResources = res.ToArray();
				}

				List<Guest> g = new List<Guest>();

				if (localgamestate.guests != null)
				{
					foreach (Hashtable gt in localgamestate.guests)
					{
						if (gt == null)
						{
							continue;
						}

						var gid = gt["guest"] as string;
						var ts = gt["time"] as string;
						var lv = gt["level"];

						double sec;
						// A guest is kept only when it has an id and a time string that parses as
						// a number.
						if (gid != null && double.TryParse(ts, out sec))
						{
							var level = 0;
							if (lv != null && lv is int)
							{
								level = (int)lv;
							}

							g.Add(new Guest() { gameid = gid, time = sec, level = level });
						}
					}
				}

				this.guests = g.ToArray();

				// Called for its side effect of storing the first-run day if it is not set yet.
				this.DaysSinceFirstRun();

				onProgress(0.75f);

				// The last steps run in the callback. Synchronized becomes true only there, so
				// Save and Update stay no-ops until it fires.
				ServerIO.Instance.ServerAbTestingController.CheckUserIsTester(
					delegate
					{
						Local.LocalGameStateController.SaveGameState(null);
						ServerIO.Instance.ServerGameStateController.SaveGameState(gamestate, null);
						this.Synchronized = true;
						Achievements.Instance.Initialize();
	
						onProgress(1f);
						onComplete();
					});
			}
			catch (ServerConnectionProblemException)
			{
				onFail(MessageBox.Error.ConnectionProblem);
			}
			catch (ServerErrorException)
			{
				onFail(MessageBox.Error.ServerError);
			}
			catch (ServerAnotherDeviceConnectedException)
			{
				onFail(MessageBox.Error.AnotherDeviceConnected);
			}
			catch (ServerUpdateRequiredException)
			{
				onFail(MessageBox.Error.UpdateRequired);
			}
		}

		public void Reset()
		{
			// Runs only for the player's own synchronized state, and not for bots or during the
			// tutorial.
			if (!this.Synchronized || this.isAlien || State.IsBOT || Tutorial.IsTutorialActive())
			{
				return;
			}

			Singleton<Notifications>.Instance.CancelAll();

			// Assigned through the setter before the wipe, so the store is marked dirty.
			this.UsedQuests = new Hashtable();

			var synchronizer = Singleton<Main>.Instance.synchronizer;

			// The wipe runs inside ShowSync and acts on State.current, which need not be this
			// instance.
			synchronizer.ShowSync(() =>
			{
				State.DeviceID = null;
				// Cleared first so Save and Update on the current state return early while the
				// store is emptied.
				State.current.Synchronized = false;

				prefs.DeleteAll();
				prefs.Save(false); 
				Prefs.DeleteAll();
				Prefs.Save(false, false);

				Local.LocalGameStateController.SaveGameState(null);
				// Uploads the data of the just-emptied store.
				ServerIO.Instance.ServerGameStateController.SaveGameState(prefs.GetData(), null);

				PlayerPrefs.SetString("GameState", string.Empty);
			});
		}

		public void SilentReset()
		{

			// Same wipe as Reset but with no guard, no dialog, no notification cancel and no local
			// or server save.
			State.DeviceID = null;
			State.current.Synchronized = false;
			
			prefs.DeleteAll();
			prefs.Save(false); 
			Prefs.DeleteAll();
			Prefs.Save(false, false);
			
			PlayerPrefs.SetString("GameState", string.Empty);
		}

		public void ChangeDeviceID(string deviceId)
		{
			// This guard stops a state that is not synchronized and any visited state.
			if (!this.Synchronized || this.isAlien)
			{
				return;
			}

			var synchronizer = Singleton<Main>.Instance.synchronizer;

			synchronizer.ShowSync(() =>
			{
				// Clears Synchronized before wiping so saves on the old state stop.
				State.current.Synchronized = false;

				prefs.DeleteAll();
				prefs.Save(false);
				Prefs.DeleteAll();
				Prefs.Save(false, false);

				State.DeviceID = deviceId;
				// A new player state loads "gamestate", which was just deleted, and becomes
				// current before the synchronizer runs.
				State.player = new GameState();
				State.current = State.player;

				synchronizer.Synchronize();
			});
		}

		public void SaveGameState(bool otherPath=false)
		{
			// Unlike Save, there is no Synchronized guard, and the device store is always written.
			if (!State.current.isAlien && (Singleton<Main>.Instance.map) != null)
			{
				Singleton<Main>.Instance.map.Save();
			}
			this.prefs["savecounter"] = this.prefs.Get("savecounter", 0) + 1;
			this.prefs.Save(otherPath);
			// Marked dirty after saving, so the next Save call writes and uploads again.
			prefs.dirty = true;
		}
		
		public bool IsFileRecorded(){
			return Prefs.CheckGameState();
		}

		/// <summary>
		/// Store the current game state into the global state data id
		/// </summary>
		/// <param name="level">Level.</param>
		public void SaveLevelToServer(string level)
		{
			// Sends the whole store data along with the level id.
			ServerIO.Instance.ServerLoadLevelController.SaveLevels(prefs.GetData(), level);
		}

		/// <summary>
		/// Get and set the global state data id field.
		/// This will essentially jump you entirely to this world.
		/// </summary>
		/// <param name="level">Level.</param>
		public void LoadLevel(string level)
		{
			// Writes the fetched data under "gamestate" with the static Prefs.Save and leaves this
			// instance's store unchanged. Nothing is written when the server returns no state.
			Server.ServerModels.GameState gamestate = ServerIO.Instance.ServerLoadLevelController.GetGameStateFromServer(level);

			if (gamestate.gamestate != null)
			{
				Prefs.Save("gamestate", gamestate.gamestate);
			}
		}

		/// <summary>
		/// Save current game state to the users device
		/// </summary>
		public void Save(bool force = false)
		{
			if (!this.Synchronized || this.isAlien)
			{
				return;
			}

			// The map is saved on every call, even when the store is not dirty.
			if (!State.current.isAlien && (Singleton<Main>.Instance.map) != null)
			{
				Singleton<Main>.Instance.map.Save();
			}

			if (this.prefs.dirty || force)
			{
				this.prefs["savecounter"] = this.prefs.Get("savecounter", 0) + 1;
				// This timestamp feeds LastSaveTime and TimeOutsideTheGame.
				this.prefs["lastsavetime"] = this.RealTime;

				this.prefs.Save(false);
				string[] consumed = null;
				if (friendsResources != null && friendsResources.Length > 0)
				{
					// Collects the ids of the friend resource entries marked consumed. The value
					// stays null when there are none.
					consumed = Array.ConvertAll(
						Array.FindAll(friendsResources, (FriendsResources fr) => fr.consumed),
						fr => fr.id);
				}

				Local.LocalGameStateController.SaveGameState(null);

				// Uploads the store data together with the consumed ids.
				ServerIO.Instance.ServerGameStateController.SaveGameState(this.prefs.GetData(), consumed);

				consumed = null;
			}
		}
	}
}
