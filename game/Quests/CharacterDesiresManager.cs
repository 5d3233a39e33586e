/*
 * Manages character desires, where a quest's character asks the player to build a number of a
 * chosen decoration. A rewarded quest creates a timed waiting desire. Pushed desires wait in a
 * queue, and TryToPopDesire moves them one at a time into a capped active list, with
 * GenerateDesire choosing the building and count. A newly placed building updates matching active
 * desires. Gathering the reward or cancelling frees a slot and pops the next queued desire. Every
 * state change goes through SaveDesire, which mirrors it into the persisted used-desire list, and
 * GeneralLoad must run before SpecialLoad, which rebuilds the runtime lists from that saved state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Map.Minions;
using Game.Windows.UnityGui;
using Map;

namespace Quests
{
	public class CharacterDesiresManager
	{
		/// <summary>
		/// Every configured desire description; OnQuestRewarded looks up a quest's desire here by
		/// quest ID.
		/// </summary>
		private CharacterDesireDescription[] m_AllDesires;
		/// <summary>
		/// Persisted per-quest desire state, matched by quest ID; SaveDesire keeps it in step with
		/// the config's UsedList.
		/// </summary>
		private CharacterDesireDescription[] m_UsedDesires;
		/// <summary>
		/// Desires currently on the map; TryToPopDesire keeps it at most m_ActiveDesiresMax long
		/// and with at most one desire per character.
		/// </summary>
		private List<CharacterDesire> m_ActiveDesires;
		private List<CharacterDesire> m_DesiresQueue;
		/// <summary>
		/// Desires running a timer; each is ticked by UpdateWaitingDesires.
		/// </summary>
		private List<CharacterDesire> m_WaitingDesires;
		/// <summary>
		/// Removal buffer: desires listed here are taken out of m_WaitingDesires only after
		/// UpdateWaitingDesires has finished iterating it.
		/// </summary>
		private List<CharacterDesire> m_WaitingDesiresTrash;
		private bool m_HideDesiresBubbles = false;

		public event Action<CharacterDesire> OnDesireActivated;
		public event Action<CharacterDesire> OnDesireConditionUpdated;
		public event Action<CharacterDesire> OnDesireSatisfied;
		public event Action<CharacterDesire> OnDesireCanceled;

		public bool HideDesiresBubbles		{ get { return m_HideDesiresBubbles; } set { m_HideDesiresBubbles = value; } }

		/// <summary>
		/// Upper limit checked both when popping from the queue and when restoring Active or
		/// Satisfied desires in SpecialLoad.
		/// </summary>
		[Tooltip("Number of simultaneous desires on map")]
		public int m_ActiveDesiresMax = 3;

		// PUBLIC METHODS --------------------------------------------------------	

		/// <summary>
		/// Push quest/character desire to queue and generate if possible. 
		/// </summary>
		public void PushDesire(CharacterDesire desire)
		{
			// The queue and trash lists exist only after SpecialLoad, so this must not run before
			// it.
			m_DesiresQueue.Add(desire);
			desire.m_Description.m_State = CharacterDesire.CharacterDesireState.Queued;
			// Listing the desire here makes the next UpdateWaitingDesires drop it from the waiting
			// list.
			m_WaitingDesiresTrash.Add(desire);
			TryToPopDesire();
		}

		/// <summary>
		/// Try to pop desire from queue if we have place in active desires list and any desires in queue.
		/// </summary>
		private void TryToPopDesire()
		{
			if (m_ActiveDesires != null && m_ActiveDesires.Count < m_ActiveDesiresMax)
			{
				if (m_DesiresQueue != null && m_DesiresQueue.Count > 0)
				{
					// Scans in queue order but skips any desire whose character already has an
					// active one, so a character never shows two desires; e.g. with active
					// characters A and B and queue [A2, C], C is activated and A2 stays queued.
					for (int i = 0; i < m_DesiresQueue.Count; ++i)
					{
						CharacterDesire currentDesire = m_DesiresQueue[i];
						if (m_ActiveDesires.Find(d => d.m_Description.m_Character == currentDesire.m_Description.m_Character) == null)
						{
							if (GenerateDesire(currentDesire))
							{
								m_ActiveDesires.Add(currentDesire);
								if (OnDesireActivated != null)
									OnDesireActivated(currentDesire);
							}
							// The chosen desire leaves the queue whether or not generation
							// succeeded; a failed one has already been saved as Missed by
							// GenerateDesire.
							m_DesiresQueue.RemoveAt(i);
							// At most one desire is popped per call; callers call again whenever a
							// slot frees.
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Try to choose building to (re)position and other building to level up.
		/// </summary>
		private bool GenerateDesire(CharacterDesire desire)
		{
			// Picks random candidates from the desire's possible buildings until one works,
			// dropping each failed candidate, so every candidate is tried at most once.
			var map = Singleton<Map.Map>.Instance;
			bool desireGenerated = false;

			List<CharacterDesireDescription.DesireBuildingDescription> possibleBuildings = new List<CharacterDesireDescription.DesireBuildingDescription>(desire.m_Description.m_PossibleBuildings);
			CharacterDesireDescription.DesireBuildingDescription chosenPossibleBuildingDescription = new CharacterDesireDescription.DesireBuildingDescription();
			int desiredBuildingsInLocationCount = 0;

			while (!desireGenerated && possibleBuildings.Count > 0)
			{
				chosenPossibleBuildingDescription = possibleBuildings[UnityEngine.Random.Range(0, possibleBuildings.Count - 1)];
				Map.MapObject chosenPossibleBuilding = map.MapObjectsController.FindObject(chosenPossibleBuildingDescription.m_BuildingId);

				if (chosenPossibleBuilding != null)
				{
					// The cost of the building's first level supplies the store visibility and the
					// quest and prestige requirements checked below.
					Game.Cost upgradeCost = GameMapObjectsConfig.Instance.GetCost(chosenPossibleBuilding.identifier, chosenPossibleBuilding.GetFirstLevel().level, false);

					// How many of this building the character will ask for, drawn from the
					// candidate's min/max range.
					desiredBuildingsInLocationCount = UnityEngine.Random.Range(chosenPossibleBuildingDescription.m_MinBuildingsCount, chosenPossibleBuildingDescription.m_MaxBuildingsCount);

					bool isSelectedDecorationPossibleToBuild = CanDecorationBeBuilt(chosenPossibleBuilding, upgradeCost, desiredBuildingsInLocationCount);

					//in case we cannot build selected building - try skins if there is any
					if (isSelectedDecorationPossibleToBuild)
					{
						// A buildable building shown in the store succeeds at once; otherwise it
						// may still succeed through a skin, or through existing objects that can
						// turn into it.
						if (upgradeCost.showInStore)
						{
							desireGenerated = true;
						}
						else
						{
							if (chosenPossibleBuilding.hasSkins)
							{
								foreach (string decorationId in chosenPossibleBuilding.possibleSkins)
								{
									Map.MapObject chosenDecoration = map.MapObjectsController.FindObject(decorationId);
									Game.Cost decorationCost = GameMapObjectsConfig.Instance.GetCost(chosenDecoration.identifier, chosenDecoration.GetFirstLevel().level, false);
									
									// A skin counts only if it is itself shown in the store and
									// passes the same slot, quest and prestige checks for the same
									// count.
									desireGenerated = decorationCost.showInStore && CanDecorationBeBuilt(chosenDecoration, decorationCost, desiredBuildingsInLocationCount);
									if (desireGenerated)
										break;
								}
							}

							if (!desireGenerated)
							{
								//find objects that have selected object as possible skin
								int availableForReplaceCount = 0;
								// Counts objects in the open location, not being destroyed, that
								// can be upgraded or reskinned into the chosen building; success
								// needs as many of them as the desired count.
								foreach (MapObject obj in map.MapObjectsController.mapObjects)
								{
									if (obj.IsInClosedLocation(map.LocationsManager.CurrentLocationId) || obj.destroy.Destroying())
										continue;

									if ((obj.reconstructable && Array.Find(obj.possibleUpgrades, b => b == chosenPossibleBuilding.identifier) != null)
										|| (obj.hasSkins && Array.Find(obj.possibleSkins, b => b == chosenPossibleBuilding.identifier) != null))
									{
										availableForReplaceCount++;
										if (availableForReplaceCount == desiredBuildingsInLocationCount)
										{
											desireGenerated = true;
											break;
										}
									}
								}
							}
						}
					}
				}
				else
				{
					Debug.LogError("Desire for quest " + desire.m_Description.m_QuestId + " contains unexisting building " + chosenPossibleBuildingDescription.m_BuildingId);
				}

				//if this building was not used - remove it from diapason
				if (!desireGenerated)
					possibleBuildings.Remove(chosenPossibleBuildingDescription);
			}

			// The outcome is written into the runtime description in both cases, so a missed
			// desire is also saved, with an empty building ID.
			if (desireGenerated)
			{
				desire.m_Description.m_BuildingId = chosenPossibleBuildingDescription.m_BuildingId;
				desire.m_Description.m_BuildingsCreatedCount = 0;
				desire.m_Description.m_BuildingsToCreateCount = desiredBuildingsInLocationCount;
				desire.m_Description.m_CharacterPhrase = chosenPossibleBuildingDescription.m_CitizenPhraseLocalizationId;
				desire.m_Description.m_State = CharacterDesire.CharacterDesireState.Active;
			}
			else
			{
				desire.m_Description.m_BuildingId = string.Empty;
				desire.m_Description.m_BuildingsToCreateCount = desiredBuildingsInLocationCount;
				desire.m_Description.m_State = CharacterDesire.CharacterDesireState.Missed;
			}
			SaveDesire(desire);
			return desireGenerated;
		}

		/// <summary>
		/// Check if decoration can be build: there are any free slots and all requirements for decorations are set.
		/// </summary>
		/// <returns><c>true</c>, if decoration be built was caned, <c>false</c> otherwise.</returns>
		/// <param name="possibleBuilding">Decoration object.</param>
		/// <param name="cost">The description of requirements to build decoration.</param>
		/// <param name="desiredDecorationsNeedToBuildCount">Desired number of decorations of this type on the map.</param>
		private bool CanDecorationBeBuilt(MapObject possibleBuilding, Game.Cost cost, int desiredDecorationsNeedToBuildCount)
		{
			bool available = false;

			// A count of -1 from this call is treated as unlimited slots; otherwise e.g. 2 free
			// slots against a desired 3 fails.
			int possibleBuildingCount = Game.Windows.UnityGui.DecorationDescription.GetDecorationCountPossibleToBuild(possibleBuilding, cost);

			bool thereAreSlotsForBuilding = possibleBuildingCount >= desiredDecorationsNeedToBuildCount || possibleBuildingCount == -1;

			// Check quests and prestiges here, because they are not checked in generation
			bool questsCompleted = String.IsNullOrEmpty(cost.requiredQuestId) || Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetQuestCompleteTotalCount(cost.requiredQuestId) > 0;

			// A prestige rank of 0 means there is no requirement. Otherwise the check passes only
			// when the current rank is greater than or equal to the required rank.
			bool prestigesDone = cost.requiredPrestigeRank == 0;
			if (!prestigesDone)
				prestigesDone = cost.requiredPrestigeRank > 0 && Game.State.current.PrestigeRank >= cost.requiredPrestigeRank;

			available = questsCompleted && prestigesDone && thereAreSlotsForBuilding;

			return available;
		}

		private DialogMessage GetDialogMessageLocalizationKey(CitizenName characterName, string decorationdId)
		{
			// The key joins the character name and the decoration ID, e.g.
			// character_desire_<name>_<decorationId>.
			return new DialogMessage(characterName, "character_desire_" + characterName + "_" + decorationdId, 
				DialogMessage.MessageEmotion.Narrative, false, null, true, null);
		}

		public void Reset()
		{
			// Clears the config and reloads both description arrays from it; the runtime lists are
			// left untouched.
			GameCharacterDesiresConfig.Clear();

			m_AllDesires = GameCharacterDesiresConfig.Instance.AllList.ToArray();
			m_UsedDesires = GameCharacterDesiresConfig.Instance.UsedList.ToArray();
		}

		// LOAD/SAVE METHODS -------------------------------------------------------- 
		public void GeneralLoad()
		{
			// Subscribes OnQuestRewarded, so that finishing a quest can start that quest's desire
			// timer.
			Singleton<GameQuestsSingleton>.Instance.QuestsManager.QuestRewardedCallback += OnQuestRewarded;

			m_AllDesires = GameCharacterDesiresConfig.Instance.AllList.ToArray();
			m_UsedDesires = GameCharacterDesiresConfig.Instance.UsedList.ToArray();
		}

		public void SpecialLoad()
		{
			// Rebuilds every runtime list from scratch, so events fire again for each restored
			// desire.
			m_ActiveDesires = new List<CharacterDesire>();
			m_DesiresQueue = new List<CharacterDesire>();
			m_WaitingDesires = new List<CharacterDesire>();
			m_WaitingDesiresTrash = new List<CharacterDesire>();

			int activeCount = 0;
			foreach (var usedDesire in m_UsedDesires)
			{
				// Active and Satisfied desires share the cap; any beyond it match none of the
				// branches and are not restored.
				if (usedDesire.m_State == CharacterDesire.CharacterDesireState.Active && activeCount < m_ActiveDesiresMax)
				{
					var desire = new CharacterDesire(usedDesire);
					m_ActiveDesires.Add(desire);
					if (OnDesireActivated != null)
						OnDesireActivated(desire);
					activeCount ++;
				}
				else if (usedDesire.m_State == CharacterDesire.CharacterDesireState.Satisfied && activeCount < m_ActiveDesiresMax)
				{
					var desire = new CharacterDesire(usedDesire);
					m_ActiveDesires.Add(desire);
					if (OnDesireSatisfied != null)
						OnDesireSatisfied(desire);
					activeCount ++;
				}
				else if (usedDesire.m_State == CharacterDesire.CharacterDesireState.Queued)
				{
					var desire = new CharacterDesire(usedDesire);
					m_DesiresQueue.Add(desire);
				}
				else if (usedDesire.m_State == CharacterDesire.CharacterDesireState.OnTimer)
				{
					var desire = new CharacterDesire(usedDesire);
					m_WaitingDesires.Add(desire);
					// Resumes the saved timer instead of starting a new one.
					desire.ProceedTimer();
				}
				else if (usedDesire.m_State == CharacterDesire.CharacterDesireState.Rewarded && !Game.State.current.isAlien && usedDesire.m_RewardType == CharacterDesireDescription.DesireRewardType.Prestige)
				{
					// The prestige reward of each rewarded desire is added again each time this
					// runs, unless the current state is alien.
					Game.State.current.Prestige += usedDesire.m_RewardAmount;
				}
			}
		}

		public void OnQuestRewarded(PuzzleQuest quest, Action action)
		{
			// Only quests that own a desire description start one; the new desire's state is saved
			// right away.
			var desire = Array.Find(m_AllDesires, q => q.m_QuestId == quest.ID);
			if (desire != null)
			{
				var wDesire = new CharacterDesire(desire);
				wDesire.StartTimer();
				m_WaitingDesires.Add(wDesire);
				SaveDesire(wDesire);
			}
		}

		public void UpdateWaitingDesires()
		{
			if (m_WaitingDesires != null)
			{
				foreach (var desire in m_WaitingDesires)
				{
					desire.UpdateDesire();
				}
				// Removal happens after the loop because a List changed inside a foreach over it
				// throws.
				if (m_WaitingDesiresTrash != null && m_WaitingDesiresTrash.Count > 0)
				{
					foreach (var trashDesire in m_WaitingDesiresTrash)
					{
						m_WaitingDesires.Remove(trashDesire);
					}
					m_WaitingDesiresTrash.Clear();
				}
			}
		}

		public void UpdateActiveDesires(MapObject newBuilding = null)
		{
			if (m_ActiveDesires != null)
			{
				foreach (CharacterDesire desire in m_ActiveDesires)
				{
					// Only a building whose identifier matches the desire's building triggers a
					// check, so calling with no building changes nothing.
					if (newBuilding != null && newBuilding.identifier == desire.m_Description.m_BuildingId)
					{
						// A desire that is not yet satisfied, or that has no satisfied listener,
						// raises the condition-updated event instead.
						bool newSatisfaction = desire.CheckSatisfaction();
						SaveDesire(desire);
						// Send event to episode to launch dialog
						if (newSatisfaction && OnDesireSatisfied != null)
							OnDesireSatisfied(desire);
						else if (OnDesireConditionUpdated != null)
							OnDesireConditionUpdated(desire);
					}
				}
			}
		}

		/// <summary>
		/// Callback after player gathered reward - this desire will not be active anymore, or appear in queue.
		/// </summary>
		public void OnGatheredDesireReward(CharacterDesire desire)
		{
			// Rewarded desires are no longer restored as active by SpecialLoad, and removing this
			// one frees a slot for the queue.
			desire.m_Description.m_State = CharacterDesire.CharacterDesireState.Rewarded;
			SaveDesire(desire);
			m_ActiveDesires.Remove(desire);
			TryToPopDesire();
		}

		public void CancelDesire(CharacterDesire desire)
		{
			OnDesireCanceled(desire);
			desire.m_Description.m_State = CharacterDesire.CharacterDesireState.Canceled;
			SaveDesire(desire);
			m_ActiveDesires.Remove(desire);
			TryToPopDesire();
		}

		private void SaveDesire(CharacterDesire desire)
		{
			// Existing entries are updated in place, keeping their character and reward fields;
			// new entries are appended, and m_UsedDesires is rebuilt so later lookups find them.
			var curDesire = Array.Find(m_UsedDesires, d => d.m_QuestId == desire.m_Description.m_QuestId);
			if (curDesire != null)
			{
				curDesire.m_State = desire.m_Description.m_State;
				curDesire.m_BuildingId = desire.m_Description.m_BuildingId;
				curDesire.m_BuildingsCreatedCount = desire.m_Description.m_BuildingsCreatedCount;
				curDesire.m_BuildingsToCreateCount = desire.m_Description.m_BuildingsToCreateCount;
				curDesire.m_CharacterPhrase = desire.m_Description.m_CharacterPhrase;
				curDesire.m_TimerStartTime = desire.m_Description.m_TimerStartTime;
				curDesire.m_TimerEndTime = desire.m_Description.m_TimerEndTime;

				GameCharacterDesiresConfig.Instance.UsedList = new List<CharacterDesireDescription>(m_UsedDesires);
			}
			else
			{
				curDesire = new CharacterDesireDescription();
				curDesire.m_QuestId = desire.m_Description.m_QuestId;
				curDesire.m_State = desire.m_Description.m_State;
				curDesire.m_Character = desire.m_Description.m_Character;				
				curDesire.m_RewardType = desire.m_Description.m_RewardType;
				curDesire.m_RewardAmount = desire.m_Description.m_RewardAmount;				
				if (desire.m_Description.m_PossibleBuildings != null)
				{
					curDesire.m_PossibleBuildings = new CharacterDesireDescription.DesireBuildingDescription[desire.m_Description.m_PossibleBuildings.Length];
					for (int i = 0; i < desire.m_Description.m_PossibleBuildings.Length; i ++)
					{
						curDesire.m_PossibleBuildings[i] = desire.m_Description.m_PossibleBuildings[i];
					}	
				} 
				curDesire.m_PossibleBuildings = desire.m_Description.m_PossibleBuildings;
				curDesire.m_TimerStartTime = desire.m_Description.m_TimerStartTime;
				curDesire.m_TimerEndTime = desire.m_Description.m_TimerEndTime;

				GameCharacterDesiresConfig.Instance.UsedList = new List<CharacterDesireDescription>(m_UsedDesires);
				GameCharacterDesiresConfig.Instance.UsedList.Add(curDesire);

				m_UsedDesires = GameCharacterDesiresConfig.Instance.UsedList.ToArray();
			}

			// Each call persists the whole used list.
			GameCharacterDesiresConfig.Instance.SaveUsed();
		}

		public bool DoesCharacterHaveDesire(CitizenName character)
		{
			bool doesCharacterHaveDesire = false;
			// Satisfied desires stay in the active list until their reward is gathered, so they
			// count here too.
			foreach (var desire in m_ActiveDesires)
			{
				if (desire.m_Description.m_Character == character)
				{
					doesCharacterHaveDesire = true;
					break;
				}
			}
			return doesCharacterHaveDesire;
		}

		public void MuteDesires()
		{
			// Each active desire's citizen is muted, and the flag tells other code to keep desire
			// bubbles hidden.
			foreach (var desire in m_ActiveDesires)
			{
				ScenarioCitizen citizen = Singleton<SpecialCitizensController>.Instance.GetCitizen(desire.m_Description.m_Character);
				citizen.MuteDesire();
			}
			HideDesiresBubbles = true;
		}

		public void UnmuteDesires()
		{
			foreach (var desire in m_ActiveDesires)
			{
				ScenarioCitizen citizen = Singleton<SpecialCitizensController>.Instance.GetCitizen(desire.m_Description.m_Character);
				citizen.UnmuteDesire();
			}
			HideDesiresBubbles = false;
		}
	}
}
