/*
 * Keeps at most one ScenarioCitizen instance per CitizenName in a dictionary, creating each one on
 * first lookup from a prefab. AwakeFromMap must run first: it caches the quest managers, builds
 * the meetings and popup-layer controllers, and subscribes to desire and help-desire events. Each
 * desire event looks up (or spawns) the citizen, takes or returns a popup sort layer from a shared
 * pool, and arms touch popups whose clicks open an info window, collect a reward or raise this
 * controller's events. Dialog scenes run as coroutines on this component and are handed to the
 * meetings controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quests;
using Game;
using Map.Minions;
using Map.Prizes;
using Map.UnityGui;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Game.Windows.UnityGui;

namespace Map.Minions
{
	public class SpecialCitizensController : Singleton<SpecialCitizensController>
	{
		/// <summary>
		/// names and prefabs are parallel lists: the index of a name in names selects the prefab at
		/// the same index. For example, if Scientist is at index 2, prefabs[2] is instantiated for
		/// it.
		/// </summary>
		public List<CitizenName>			names = new List<CitizenName>();
		public List<ScenarioCitizen>		prefabs = new List<ScenarioCitizen>();

		// Participants prefabs
		public PopupQuestTouch				m_PopupQuestTouchPrefab;
		public PopupPuzzleTouch				m_PopupPuzzleTouchPrefab;
		public PopupDesireTouch				m_PopupDesireTouchPrefab;
		public PopupHelpDesireTouch			m_PopupHelpDesireTouchPrefab;
		public PopupTalkTouch				m_PopupTalkPrefab;
		public StopTalkTouch				m_StopTalkTouchPrefab;
		public GoddessStopTalkTouch			m_GoddessStopTalkTouchPrefab;

		public event Action<CitizenName>	OnCharacterHelpDesireClicked;
		public event Action<CitizenName>	OnCharacterHelpDesireCollapsed;

		/// <summary>
		/// Spawned instances keyed by the requested name. The Scientist key may hold an instance of
		/// the Creature prefab.
		/// </summary>
		private Dictionary<CitizenName, ScenarioCitizen>	citizens = new Dictionary<CitizenName, ScenarioCitizen>();

		// Controllers
		private CitizensMeetingsController		m_MeetingsController;
		private CitizensPopupLayersController	m_LayersController;
		
		// Cache
		private Map								m_Map;
		private CharacterDesiresManager			m_CharacterDesiresManager;
		private CharacterLocationDesiresManager	m_CharacterLocationDesiresManager;
		private CharacterHelpDesiresManager		m_CharacterHelpDesiresManager;

		public CitizensPopupLayersController LayersController
		{
			get { return m_LayersController; }
		}

		public event Action OnSceneStarted;
		public event Action OnSceneEnded;

		public bool IsPlaying
		{
			get { return m_MeetingsController.IsPlaying; }
		}

		public bool WaitingDialog
		{
			get { return m_MeetingsController.WaitingForDialogue; }
		}

		/// <summary>
		/// Every member that uses the controllers or cached managers depends on this having run,
		/// since those fields are null until then. The layer pool is sized by the help-desire
		/// manager's MaxActiveDesires.
		/// </summary>
		public void AwakeFromMap()
		{
			m_Map							= Singleton<Map>.Instance;
			m_CharacterDesiresManager		= GameQuestsSingleton.Instance.CharacterDesiresManager;
			m_CharacterLocationDesiresManager = GameQuestsSingleton.Instance.CharacterLocationDesiresManager;
			m_CharacterHelpDesiresManager	= GameQuestsSingleton.Instance.CharacterHelpDesiresManager;
			m_MeetingsController			= new CitizensMeetingsController(this, m_Map);
			m_LayersController				= new CitizensPopupLayersController(m_CharacterHelpDesiresManager.MaxActiveDesires);
			
			// Subscription to manager events
			m_CharacterDesiresManager.OnDesireActivated			+= OnDesireReadyToActivate;
			m_CharacterDesiresManager.OnDesireConditionUpdated	+= OnDesireConditionUpdated;
			m_CharacterDesiresManager.OnDesireSatisfied			+= OnDesireSatisfied;
			m_CharacterDesiresManager.OnDesireCanceled			+= OnDesireCanceled;
			m_CharacterHelpDesiresManager.OnHelpDesireActivated += OnHelpDesireActivated;
			m_CharacterHelpDesiresManager.OnHelpDesireCanceled	+= OnHelpDesireCanceled;
			m_CharacterHelpDesiresManager.OnHelpDesireCompleted += OnHelpDesireCompleted;
			
			// Subscription to controller events
			m_MeetingsController.OnCitizensMeetingStarted		+= () => { if (OnSceneStarted != null) OnSceneStarted(); };
			m_MeetingsController.OnCitizensMeetingEnded			+= () => { if (OnSceneEnded != null) OnSceneEnded(); };

			// The quest singleton is told the controller is awake only after every subscription
			// above is in place.
			GameQuestsSingleton.Instance.OnSpecialCitizensControllerAwaken();
		}

		public void OnEnableFromMap()
		{
			GameQuestsSingleton.Instance.OnSpecialCitizensControllerEnabled();
		}

        void Update()
        {
        }

        #region Dialog Scenes
        /// <summary>
        /// Callers yield on this to wait until the meetings controller's start dialog has finished.
        /// </summary>
        public IEnumerator PlayStartDialog(PuzzleQuest q, Action a = null)
		{
			yield return StartCoroutine(m_MeetingsController.PlayStartDialog(q, a));
		}
		
		/// <summary>
		/// Returns at once; the end of the dialog is signalled only through the callbacks.
		/// </summary>
		public void PlayFinishDialog(PuzzleQuest q, Action<PuzzleQuest> prestartAction, Action a = null)
		{
			StartCoroutine(m_MeetingsController.PlayFinishDialog(q, prestartAction, a));
		}

		public int GetLayerForQuestPopup()
		{
			return m_LayersController.GetLayerForQuestPopup();
		}

		/// <summary>
		/// Polls once per frame until the case transition reports it is not running and the clouds
		/// have stopped moving, then waits another 0.3 s before invoking the callback.
		/// </summary>
		IEnumerator DoSomethingAfterTransitionsEnd(Action callback)
		{
			var caseTransition	= Main.Instance.synchronizer.caseTransition;
			var cloudsTransition = Main.Instance.synchronizer.cloudsTransition;

			while (caseTransition.IsRunning || cloudsTransition.AreMoving)
			{
				yield return null;
			}

			yield return new WaitForSeconds(0.3f);

			if (callback != null)
			{
				callback();
			}
		}
		#endregion
		
		#region Methods for different types of quests

		#region Desires
		
		/// <summary>
		/// A layer is taken here every time, unlike OnDesireSatisfied, which reuses one it already
		/// holds. A click first stops map interactions and then opens the desire coroutine.
		/// </summary>
		void OnDesireReadyToActivate(CharacterDesire desire)
		{
			var scCit = GetCitizenByName(desire.m_Description.m_Character);

			scCit.SetPopupDesireLayer(m_LayersController.GetLayerForDesirePopup());
			scCit.PrepareDesireBuildingTouchActivation(desire, () =>
			{
				m_Map.m_HUD.StopMapInteractions();
				StartCoroutine(OnCharacterDesireClicked(scCit, desire));
			});
		}

		void OnDesireConditionUpdated(CharacterDesire desire)
		{
			var scCit = GetCitizenByName(desire.m_Description.m_Character);

			// Shows the remaining count: for example, 5 to create with 3 created displays "2".
			scCit.PopupDesireTouchInstance.m_CountLeft.text = (desire.m_Description.m_BuildingsToCreateCount - desire.m_Description.m_BuildingsCreatedCount).ToString();
		}

		void OnDesireSatisfied(CharacterDesire desire)
		{
			var scCit = GetCitizenByName(desire.m_Description.m_Character);

			// A negative layer (-1 after a release) means none is held, so a layer kept from
			// activation is reused and the pool is asked only otherwise.
			if (scCit.PopupDesireLayer < 0)
			{
				scCit.SetPopupDesireLayer(m_LayersController.GetLayerForDesirePopup());
			}
			scCit.PrepareDesirePrestigeTouchActivation(desire, () =>
			{
				StartCoroutine(OnCharacterDesireClicked(scCit, desire));
			});
		}

		/// <summary>
		/// Hides the popup and returns its layer to the pool; -1 marks the citizen as holding none.
		/// </summary>
		void OnDesireCanceled(CharacterDesire desire)
		{
			var scCit = GetCitizenByName(desire.m_Description.m_Character);

			scCit.PopupDesireTouchInstance.gameObject.SetActive(false);

			m_LayersController.ReleaseLayer(scCit.PopupDesireLayer);
			scCit.SetPopupDesireLayer(-1);
		}
		
		/// <summary>
		/// Fades out the HUD buttons and sets ForceBlockHud while the message box is open. The
		/// first callback passed opens the info window for the active location desire and locks
		/// windows for 0.3 s; the second callback clears ForceBlockHud.
		/// </summary>
		private void ShowCharacterLocationDesireBlocker()
		{
			StartCoroutine(m_Map.m_HUD.SmoothSwitchAllHUDButtons(false));
			m_Map.m_HUD.ForceBlockHud = true;
			MessageBox.Show("attention_title", "location_desire_todo_list_not_completed_text", "all_right", () =>
			{
				var window = DialogsManager.GetWindowFSMUnityUI("CharacterLocationDesireInfoWindow");
				var win = window.GetComponentInChildren<global::Map.UnityGui.CharacterLocationDesireInformationWindow>(true);
				win.SetDesire(m_CharacterLocationDesiresManager.ActiveDesire);
				window.Show(0.43f);
				WindowsLocker.Lock(0);
				Tween.Delay(0.3f, () =>
				{
					WindowsLocker.Unlock();
				}).Start();
			}, () =>
			{
				m_Map.m_HUD.ForceBlockHud = false;
			},true,MessageBox.WindowSize.minSize);
		}

		/// <summary>
		/// An Active desire opens its info window. A Satisfied desire spawns its reward at the
		/// citizen's local position, hides the popup, frees the layer and reports the reward as
		/// gathered. A null desire or any other state only waits 0.2 s.
		/// </summary>
		private IEnumerator OnCharacterDesireClicked(ScenarioCitizen scCit, CharacterDesire desire)
		{
			if (desire != null)
			{
				if (desire.m_Description.m_State == CharacterDesire.CharacterDesireState.Active)
				{
					var window = DialogsManager.GetWindowFSMUnityUI("CharacterDesireInfoWindow");
					var win    = window.GetComponentInChildren<global::Map.UnityGui.CharacterDesireInformationWindow>(true);
					win.SetDesire(desire);
					window.Show(0.43f);
				}
				else if (desire.m_Description.m_State == CharacterDesire.CharacterDesireState.Satisfied)
				{
					// Collect reward
					if (desire.m_Description.m_RewardType == CharacterDesireDescription.DesireRewardType.Prestige)
					{
						// The as-cast gives null when the created prize is of another type; then
						// no count is set, autocollect stays unchanged and the 0.1 s wait is
						// skipped.
						var prestigeCup = m_Map.prizes.Create(scCit.transform.localPosition, "prestige") as Prestige;
						if (prestigeCup != null)
						{
							prestigeCup.SetCount(desire.m_Description.m_RewardAmount.Val);
							Prestige.Autocollect = true;
							yield return new WaitForSeconds(0.1f);
						}
					}
					else if (desire.m_Description.m_RewardType == CharacterDesireDescription.DesireRewardType.PremiumCurrency)
					{
						var coins = m_Map.prizes.Create(scCit.transform.localPosition, "coins") as Coins;
						if (coins != null)
						{
							coins.SetCount(desire.m_Description.m_RewardAmount.Val);
						}
					}
					scCit.PopupDesireTouchInstance.gameObject.SetActive(false);

					m_LayersController.ReleaseLayer(scCit.PopupDesireLayer);
					scCit.SetPopupDesireLayer(-1);

					m_CharacterDesiresManager.OnGatheredDesireReward(desire);
				}
			}

			yield return new WaitForSeconds(0.2f);
		}
		#endregion

		#region Tutorial Specific Methods

		/// <summary>
		/// Runs the same start dialog as PlayStartDialog.
		/// </summary>
		public IEnumerator TutorialQuestStart(PuzzleQuest q, Action a = null, bool skipQuestsWindow = false)
		{
			yield return StartCoroutine(m_MeetingsController.PlayStartDialog(q, a));
		}

		#endregion

		#region HelpDesire methods

		private void OnHelpDesireActivated(CharacterHelpDesire activatedDesire)
		{
			var scCit = GetCitizenByName(activatedDesire.Description.Character);

			// Help desires keep a layer field separate from the desire popup's, but draw it from
			// the same pool; a layer that is still held is reused.
			if (scCit.PopupHelpDesireLayer < 0)
			{
				scCit.SetPopupHelpDesireLayer(m_LayersController.GetLayerForDesirePopup());
			}
			// The click and collapse callbacks only raise this controller's events, passing the
			// citizen's name.
			scCit.PrepareHelpDesireTouchActivation(activatedDesire, () =>
			{
				if (OnCharacterHelpDesireClicked != null)
				{
					OnCharacterHelpDesireClicked(scCit.charName);
				}
			},
			() =>
			{
				if (OnCharacterHelpDesireCollapsed != null)
				{
					OnCharacterHelpDesireCollapsed(scCit.charName);
				}
			});
		}

		/// <summary>
		/// Releases the layer and marks the citizen's stored layer index unassigned with -1, so a
		/// later activation requests a fresh one from the pool.
		/// </summary>
		private void OnHelpDesireCanceled(CharacterHelpDesire canceledDesire)
		{
			var scCit = GetCitizenByName(canceledDesire.Description.Character);
			scCit.PopupHelpDesireTouchInstance.gameObject.SetActive(false);

			m_LayersController.ReleaseLayer(scCit.PopupHelpDesireLayer);
			scCit.SetPopupHelpDesireLayer(-1);
		}

		/// <summary>
		/// Cleans up exactly as cancellation does.
		/// </summary>
		private void OnHelpDesireCompleted(CharacterHelpDesire completedDesire)
		{
			var scCit = GetCitizenByName(completedDesire.Description.Character);
			scCit.PopupHelpDesireTouchInstance.gameObject.SetActive(false);

			m_LayersController.ReleaseLayer(scCit.PopupHelpDesireLayer);
			scCit.SetPopupHelpDesireLayer(-1);
		}
		#endregion

		#endregion

		#region Citizens Methods

		/// <summary>
		/// GetCitizenByName checks the dictionary itself and instantiates the citizen when it is
		/// missing, so the result is null only when the name is absent from names.
		/// </summary>
		public ScenarioCitizen CreateCitizen(CitizenName name, int row, int column)
		{
			ScenarioCitizen newCitizen = null;

			if (!citizens.TryGetValue(name, out newCitizen))
			{
				newCitizen = GetCitizenByName(name);
			}

			if (newCitizen != null)
			{
				Debug.LogError("Calling the disabled code");
			}

			return newCitizen;
		}

		/// <summary>
		/// A new citizen whose model does not spawn from its house enters the city; in every other
		/// case it spawns at the map object, so mo must then be non-null.
		/// </summary>
		public void PutCharacter(CitizenName name, MapObject mo, bool isNew = false)
		{
			ScenarioCitizen cit = GetCitizenByName(name);
			if (cit != null)
			{
				if (isNew && !cit.Model.SpawnFromHisHouse)
				{
					cit.MoveLogic.EntryToCity();
				}
				else
				{
					cit.MoveLogic.Spawn(mo.identifier);
				}
			}
		}

		/// <summary>
		/// Does nothing when the flag already matches. Otherwise it stores the flag, destroys any
		/// Scientist instance and respawns it at the scientist house, where GetCitizenByName now
		/// picks the prefab that matches the flag. If no instance existed, only the flag changes;
		/// if the house is missing, the instance is not recreated until the next lookup.
		/// </summary>
		public void SwitchCreature(bool isCreature)
		{

			if (State.current.IsScientistCreature != isCreature)
			{
				State.current.IsScientistCreature = isCreature;

				ScenarioCitizen cit;
				if (citizens.TryGetValue(CitizenName.Scientist, out cit))
				{
					citizens.Remove(CitizenName.Scientist);
					Destroy(cit.gameObject);
					var mo = m_Map.MapObjectsController.FindExistingObject("b_scientistHouse");
					if (mo != null)
					{
						PutCharacter(CitizenName.Scientist, mo);
					}
				}
			}
		}

		public void RefreshCitizens()
		{
			foreach (var cit in citizens)
			{
			}
		}

		/// <summary>
		/// A full clear destroys the game objects, resets the layer pool and notifies the quest
		/// singleton when it exists. With onMapLoad set, the dictionary entries are forgotten
		/// without destroying objects or touching the layers.
		/// </summary>
		public void ClearCitizens(bool onMapLoad = false)
		{
			if (!onMapLoad)
			{
				foreach (KeyValuePair<CitizenName, ScenarioCitizen> kv in citizens)
				{
					GameObject.Destroy(kv.Value.gameObject);
				}

				m_LayersController.Clear();
				citizens.Clear();

				GameQuestsSingleton gm = GameQuestsSingleton.Instance;
				if (gm != null)
				{
					gm.OnSpecialCitizensControllerCleared();
				}
			}
			else
			{
				citizens.Clear();
			}
		}

		/// <summary>
		/// The dictionary is rebuilt with each kept instance's charName as the key rather than its
		/// old key; Dictionary.Add throws if two kept instances share a charName.
		/// </summary>
		public void ClearAllCitizensExceptSome(List<CitizenName> remainingCitizensNames)
		{
			List<ScenarioCitizen> remainingCitizens = new List<ScenarioCitizen>();

			foreach (var kvp in citizens)
			{
				if (!remainingCitizensNames.Contains(kvp.Key))
				{
					GameObject.Destroy(kvp.Value.gameObject);
				}
				else
				{
					remainingCitizens.Add(kvp.Value);
				}
			}

			citizens.Clear();
			foreach (var c in remainingCitizens)
			{
				citizens.Add(c.charName, c);
			}
		}

		/// <summary>
		/// Creates instances on demand, parented under the map transform and stored under the
		/// requested name. When the creature flag is set, Scientist resolves to the Creature
		/// prefab. The desire handlers use the result without a null check.
		/// </summary>
		private ScenarioCitizen GetCitizenByName(CitizenName name)
		{
			ScenarioCitizen cit;
			if (citizens.TryGetValue(name, out cit))
			{
				return cit;
			}
			else
			{
				int i;
				if ((name == CitizenName.Scientist) && (State.current.IsScientistCreature))
				{
					i = names.IndexOf(CitizenName.Creature);
				}
				else
				{
					i = names.IndexOf(name);
				}

				if (i >= 0)
				{
					cit = GameObject.Instantiate(prefabs[i]);
					cit.transform.SetParent(m_Map.transform);
					citizens.Add(name, cit);
					return cit;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Lookup only: unlike GetCitizenByName, this never instantiates.
		/// </summary>
		public ScenarioCitizen GetCitizen(CitizenName name)
		{
			if (citizens.ContainsKey(name))
			{
				return citizens[name];
			}
			return null;
		}
		
		/// <summary>
		/// Removes the character from the map and the data structure of characters.
		/// </summary>
		public void DestroyCitizen(CitizenName citizenName)
		{
			if (!citizens.ContainsKey(citizenName))
			{
				return;
			}

			var citizen = citizens[citizenName];
			citizens.Remove(citizenName);
			GameObject.Destroy(citizen.gameObject);
		}

		/// <summary>
		/// Gets all citizen at map.
		/// </summary>
		/// <returns>The of all citizen.</returns>
		public List<ScenarioCitizen> GetAllCitizens()
		{
            // Returns a new list, so changing it leaves the dictionary untouched.
            var result = new List<ScenarioCitizen>();
            foreach (var kv in citizens)
            {
                result.Add(kv.Value);
            }
            return result;
		}

        public List<CitizenName> GetAllCitizenNames()
        {
            var result = new List<CitizenName>();
            foreach (var kv in citizens)
            {
                result.Add(kv.Key);
            }
            return result;
        }
        #endregion
	}
}
