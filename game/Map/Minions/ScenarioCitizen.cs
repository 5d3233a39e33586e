using UnityEngine;
using System;
using Quests;
using I2.Loc;
using Map.Minions;

namespace Map.Minions
{
	/// <summary>
	/// This class represents minions that can act as map characters, like act scenario character, give a quest and request desires.
	/// </summary>
	public class ScenarioCitizen: Citizen, IQuestObject
	{
		//PUBLIC VARIABLES--------------------------------------
		public CitizenName charName;

		/// <summary>
		/// Instantiated quest popup.
		/// </summary>
		private PopupQuestTouch m_PopupQuestTouchInstance;

		/// <summary>
		/// Instantiated desire popup.
		/// </summary>
		private PopupDesireTouch m_PopupDesireTouchInstance;

		/// <summary>
		/// Instantiated help desire popup.
		/// </summary>
		private PopupHelpDesireTouch m_PopupHelpDesireTouchInstance;

		/// <summary>
		/// Popup container height above the citizen.
		/// </summary>
		[NonSerialized]
		public float m_PopupsHeight = 1.7f;

		/// <summary>
		/// Popup shift delta that is used as position offset for popup container.
		/// </summary>
		static private Vector2 m_PopupShiftDelta = new Vector2(-0.25f, -0.8f);
		/// <summary>
		/// Shared container for every bubble of this citizen, including the talk bubble. It is
		/// created lazily by whichever popup getter runs first. GetCellPosition reads its position,
		/// so it must exist before that call.
		/// </summary>
		[NonSerialized]
		public Transform m_PopupsTransform;

		/// <summary>
		/// Popup activation flags, popups are activated in Update.
		/// </summary>
		private bool m_ActivateQuestInProgressTouch;
		private bool m_ActivateQuestCompleteTouch;
		private bool m_ActivateDesireBuildingTouch;
		private bool m_ActivateDesirePrestigeTouch;
		private bool m_ActivateHelpDesireTouch;

		/// <summary>
		/// Is desire popup hidden because quest popup is shown.
		/// </summary>
		private bool m_IsQuestOverridingDesire;

		/// <summary>
		/// Mute flags.
		/// </summary>
		private bool m_IsDesireMuted;
		private bool m_IsHelpDesireMuted;

		/// <summary>
		/// Quest levels progress shown in quest popup.
		/// </summary>
		private int m_LevelsDone;
		private int m_LevelsTotal;

		/// <summary>
		/// Popup callbacks passed on activation.
		/// </summary>
		private Action m_QuestCallback;
		private Action m_DesireBuildingCallback;
		private Action m_DesirePrestigeCallback;
		private Action m_HelpDesireCallback;
		private Action m_HelpDesireCollapsedCallback;

		/// <summary>
		/// Talk component of this citizen.
		/// </summary>
		private ScenarioCitizenTalk m_TalkComponent;

		/// <summary>
		/// Currently showing quest popup sorting layer.
		/// </summary>
		private int m_PopupQuestLayer = -1;

		/// <summary>
		/// Currently showing desire popup sorting layer.
		/// </summary>
		private int m_PopupDesireLayer = -1;

		/// <summary>
		/// Currently showing help desire popup sorting layer.
		/// </summary>
		private int m_PopupHelpDesireLayer = -1;
		// CLASS METHODS-----------------------------------------
		public PopupQuestTouch PopupQuestTouchInstance
		{
			get
			{
				// Lazy creation means reading this property always spawns the popup. Awake reads
				// it to guarantee the instance exists from the start.
				if (m_PopupQuestTouchInstance == null)
				{
					if (m_PopupsTransform == null)
					{
						CreatePopupsContainer();
					}

					// Instantiated under the shared container, so the popup moves with the citizen
					// and inherits the zoom scale set in LateUpdate.
					m_PopupQuestTouchInstance = Instantiate<PopupQuestTouch>(Singleton<SpecialCitizensController>.Instance.m_PopupQuestTouchPrefab, m_PopupsTransform);
					m_PopupQuestTouchInstance.SetShiftDelta(m_PopupShiftDelta.x, m_PopupShiftDelta.y);
					// The level counter mesh is put on the Buildings sorting layer so that
					// SetPopupQuestLayer's sortingOrder values compete with building sprites.
					m_PopupQuestTouchInstance.m_LevelsCount.GetComponent<MeshRenderer>().sortingLayerName = "Buildings";
					m_PopupQuestTouchInstance.m_PopupVisible.SetType(uGui.FollowButtonLogic.FollowingButtonType.Star);
				}

				return m_PopupQuestTouchInstance;
			}
		}

		public PopupDesireTouch PopupDesireTouchInstance
		{
			get
			{
				if (m_PopupDesireTouchInstance == null)
				{
					if (m_PopupsTransform == null)
					{
						CreatePopupsContainer();
					}

					m_PopupDesireTouchInstance = Instantiate<PopupDesireTouch>(Singleton<SpecialCitizensController>.Instance.m_PopupDesireTouchPrefab, m_PopupsTransform);
					m_PopupDesireTouchInstance.SetShiftDelta(m_PopupShiftDelta.x, m_PopupShiftDelta.y);
				}

				return m_PopupDesireTouchInstance;
			}
		}
		
		public PopupHelpDesireTouch PopupHelpDesireTouchInstance
		{
			get
			{
				if (m_PopupHelpDesireTouchInstance == null)
				{
					if (m_PopupsTransform == null)
					{
						CreatePopupsContainer();
					}

					m_PopupHelpDesireTouchInstance = Instantiate<PopupHelpDesireTouch>(Singleton<SpecialCitizensController>.Instance.m_PopupHelpDesireTouchPrefab, m_PopupsTransform);
					m_PopupHelpDesireTouchInstance.SetShiftDelta(m_PopupShiftDelta.x, m_PopupShiftDelta.y);
				}

				return m_PopupHelpDesireTouchInstance;
			}
		}

		/// <summary>
		/// Object transform.
		/// </summary>
		/// <value>The object transform.</value>
		public Transform ObjectTransform
		{
			get
			{
				return transform;
			}
		}

		public int PopupQuestLayer { get { return m_PopupQuestLayer; } }
		public int PopupDesireLayer{ get { return m_PopupDesireLayer; } }
		public int PopupHelpDesireLayer{ get { return m_PopupHelpDesireLayer; } }

		protected void Awake()
		{
			// Reading the three getters here creates the container and all popups up front. Each
			// starts hidden until a Prepare/Activate pair shows it.
			PopupQuestTouchInstance.Hide();
			PopupDesireTouchInstance.gameObject.SetActive(false);
			PopupHelpDesireTouchInstance.gameObject.SetActive(false);

			// Lets a desire bubble that was pushed aside by the quest bubble come back once the
			// quest bubble hides.
			PopupQuestTouchInstance.OnPopupHidden += this.OnQuestPopupHidden;
			m_TalkComponent = GetComponent<ScenarioCitizenTalk>();
		}

		/// <summary>
		/// Update this instance. Currently used to unify update calls for popups.
		/// </summary>
		private void Update()
		{
			//check if any of popup activators are active
			if (m_ActivateQuestInProgressTouch == true || m_ActivateQuestCompleteTouch == true || m_ActivateDesireBuildingTouch == true || m_ActivateDesirePrestigeTouch == true || m_ActivateHelpDesireTouch == true)
			{
				// Prepared popups wait here while the controller is playing and are shown on the
				// first frame after it stops. Only one popup is activated per frame, in priority
				// order quest, building desire, prestige desire, help desire. Lower-priority
				// requests keep their flags and run on later frames.
				if (Singleton<SpecialCitizensController>.Instance.IsPlaying == false)
				{
					//activate popup that has been prepared
					if (m_ActivateQuestInProgressTouch == true || m_ActivateQuestCompleteTouch == true)
					{
						ActivateQuestTouch();
					}
					else
						if (m_ActivateDesireBuildingTouch == true)
						{
							ActivateDesireBuildingTouch();
						}
						else
							if (m_ActivateDesirePrestigeTouch == true)
							{
								ActivateDesirePrestigeTouch();
							}
							else
								if (m_ActivateHelpDesireTouch == true)
								{
									ActivateHelpDesireTouch();
								}

					//setup popup views
					if (Singleton<GameQuestsSingleton>.Instance.CharacterDesiresManager.HideDesiresBubbles == true)
					{
						// Mute state is reapplied after activation, so a desire activated this
						// frame is hidden again right away while bubbles are globally hidden.
						MuteDesire();
					}

					if (Singleton<GameQuestsSingleton>.Instance.CharacterHelpDesiresManager.AreHelpDesiresMuted == true)
					{
						MuteHelpDesire();
					}
				}
			}
		}

		private void LateUpdate()
		{
			//check if popup are right next after it's parent citizen
			if (m_PopupsTransform != null)
			{
				//check if any of popups are showing
				if (PopupQuestTouchInstance.gameObject.activeInHierarchy == true || 
					PopupDesireTouchInstance.gameObject.activeInHierarchy == true || 
					PopupHelpDesireTouchInstance.gameObject.activeInHierarchy == true ||
					m_TalkComponent.PopupTalkInstance.gameObject.gameObject.activeInHierarchy == true)
				{
					// The container takes the map's object scale so bubbles keep a constant
					// on-screen size. The shift is divided by that scale to keep the same offset.
					// For example, at scale 0.5 the shift (-0.25, -0.8) becomes (-0.5, -1.6).
					m_PopupsTransform.localScale = Singleton<Map>.Instance.mapPanZoom.GetObjectsScale();
					float r = m_PopupShiftDelta.x / m_PopupsTransform.localScale.x;
					float m = m_PopupShiftDelta.y / m_PopupsTransform.localScale.y;

					PopupQuestTouchInstance.SetShiftDelta(r, m);
					PopupDesireTouchInstance.SetShiftDelta(r, m);
					PopupHelpDesireTouchInstance.SetShiftDelta(r, m);
					m_TalkComponent.PopupTalkInstance.SetShiftDelta(r, m);
				}
			}
		}

		private void CreatePopupsContainer()
		{
			m_PopupsTransform = new GameObject("popups").transform;
			m_PopupsTransform.SetParent(this.transform);
			// The container sits m_PopupsHeight units above the citizen's pivot. Changing
			// m_PopupsHeight after the container exists has no effect.
			m_PopupsTransform.localPosition = new Vector3(0f, m_PopupsHeight, 0f);
			m_PopupsTransform.localScale = Vector3.one;
		}

		#region quest touch popup

		public void SetupQuestCallback()
		{
			//if quest popups are silenced, not activated
			if (m_ActivateQuestInProgressTouch == false && m_ActivateQuestCompleteTouch == false)
			{
				return;
			}

			//hide desire popup if it was shown
			m_IsQuestOverridingDesire = PopupDesireTouchInstance.gameObject.activeInHierarchy;
			PopupQuestTouchInstance.SetCallback(m_QuestCallback);
			PopupQuestTouchInstance.Hide();
			PopupDesireTouchInstance.gameObject.SetActive(false);
			m_ActivateQuestInProgressTouch = false;
			m_ActivateQuestCompleteTouch = false;
			m_QuestCallback = null;
		}

		/// <summary>
		/// Prepares the quest touch view.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="isQuestComplete">If set to <c>true</c> is quest complete.</param>
		/// <param name="doneLevels">Done levels.</param>
		/// <param name="totalLevels">Total levels.</param>
		public void PrepareQuestTouchActivation(Action callback, bool isQuestComplete, int doneLevels, int totalLevels)
		{
			// The in-progress and complete flags are always opposite, so exactly one quest request
			// is pending after this call.
			m_ActivateQuestInProgressTouch = isQuestComplete == false;
			m_ActivateQuestCompleteTouch = isQuestComplete;
			m_LevelsDone = doneLevels;
			m_LevelsTotal = totalLevels;
			m_QuestCallback = callback;
		}

		/// <summary>
		/// Actually enables popup touch token.
		/// </summary>
		private void ActivateQuestTouch()
		{
			//determine if quest touch should be shown
			bool isTutorialActive = Tutorial.IsTutorialActive(Tutorial.Type.MapIntro) || Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback) || Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew);
			bool isMainGameComplete = Singleton<GameQuestsSingleton>.Instance.QuestsManager.IsMainGameComplete;

			m_IsQuestOverridingDesire = PopupDesireTouchInstance.gameObject.activeInHierarchy;
			bool isOverridingHelpDesire = PopupHelpDesireTouchInstance.gameObject.activeInHierarchy;
			PopupQuestTouchInstance.SetCallback(m_QuestCallback);

			// The quest bubble stays hidden during the intro, flashback and first-quest tutorials,
			// and after the main game is complete. The callback and counters are still set.
			if (isTutorialActive == false && isMainGameComplete == false)
			{
				PopupQuestTouchInstance.Show();
			}
			else
			{
				PopupQuestTouchInstance.Hide();
			}

			//hide desire popup if it was shown
			PopupDesireTouchInstance.gameObject.SetActive(false);

			//hide help desire popup if it was shown
			PopupHelpDesireTouchInstance.gameObject.SetActive(false);

			//notify about desire popup collapse
			if (isOverridingHelpDesire == true && m_HelpDesireCollapsedCallback != null)
			{
				m_HelpDesireCollapsedCallback();
				m_HelpDesireCollapsedCallback = null;
			}

			// Particles play only when every level is done. For example, "3/3" plays them and
			// "2/3" does not.
			PopupQuestTouchInstance.m_PopupVisible.SetShowParticles(m_LevelsDone == m_LevelsTotal);
			PopupQuestTouchInstance.m_StarSprite.gameObject.SetActive(true);
			PopupQuestTouchInstance.m_LevelsCount.text = string.Format("{0}/{1}", m_LevelsDone, m_LevelsTotal);
			
			//set activation flags
			m_ActivateQuestInProgressTouch = false;
			m_ActivateQuestCompleteTouch = false;
			m_QuestCallback = null;
			// Set on every quest activation and never cleared in this class.
			Model.LockGoHome = true;
		}
		#endregion

		#region desire touch popup
		/// <summary>
		/// Prepare desire touch popup to be activated.
		/// </summary>
		/// <param name="desire">Desire.</param>
		/// <param name="callback">Callback.</param>
		public void PrepareDesireBuildingTouchActivation(CharacterDesire desire, Action callback)
		{
			//when icon sprite is instantiated, destroy previous icon
			if (PopupDesireTouchInstance.m_DecorationSprite.transform.childCount > 0)
			{
				Transform[] icons = PopupDesireTouchInstance.m_DecorationSprite.GetComponentsInChildren<Transform>();
				foreach (var icon in icons)
				{
					if (icon != PopupDesireTouchInstance.m_DecorationSprite.transform)
					{
						GameObject.Destroy(icon.gameObject);
					}
				}
			}

			//instantiate building icon in container
			MapObject building = Singleton<Map>.Instance.MapObjectsController.FindObject(desire.m_Description.m_BuildingId);
			// Roads always show the fixed sprite "r_1010" at 90% of the usual bounds, instead of
			// the building's current sprite.
			if (building.road)
			{
				PopupDesireTouchInstance.m_DecorationSprite.SetSprite(building.levels[0].sprites[0].Collection, "r_1010");
				PopupDesireTouchInstance.m_DecorationSprite.SetBoundsAndScaleRatio(PopupDesireTouchInstance.m_DecorationBoundsAndScaleRatio * 0.9f);
			}
			else
			{
				PopupDesireTouchInstance.m_DecorationSprite.SetSprite(building.levels[0].sprites[0].Collection, building.levels[0].sprites[0].CurrentSprite.name);
				PopupDesireTouchInstance.m_DecorationSprite.SetBoundsAndScaleRatio(PopupDesireTouchInstance.m_DecorationBoundsAndScaleRatio);
			}
			
			PopupDesireTouchInstance.m_DecorationSprite.transform.localPosition = Vector3.zero;
			// Multi-sprite buildings are rebuilt from extra tk2dSprite children stacked at the
			// same origin, with the same scale as the main sprite. They are removed by the cleanup
			// above on the next call.
			if (building.levels[0].sprites.Length > 1)
			{
				for (int i = 1; i < building.levels[0].sprites.Length; ++i)
				{
					GameObject part = new GameObject("iconPart" + i);
					part.transform.SetParent(PopupDesireTouchInstance.m_DecorationSprite.transform);
					part.transform.localPosition = Vector3.zero;
					part.transform.localScale = PopupDesireTouchInstance.m_DecorationSprite.transform.localScale;

					tk2dSprite partSprite = part.AddComponent<tk2dSprite>();
					partSprite.SetSprite(building.levels[0].sprites[i].Collection, building.levels[0].sprites[i].CurrentSprite.name);
					partSprite.scale = PopupDesireTouchInstance.m_DecorationSprite.scale;
				}
			}

			// Shows the remaining count. For example, 5 to create with 2 created shows "3".
			m_PopupDesireTouchInstance.m_CountLeft.text = (desire.m_Description.m_BuildingsToCreateCount - desire.m_Description.m_BuildingsCreatedCount).ToString();
			PopupDesireTouchInstance.m_BuildingVariantGO.SetActive(true);
			PopupDesireTouchInstance.m_RewardVariantGO.SetActive(false);
			
			//set activation flags, pass callback
			m_ActivateDesireBuildingTouch = true;
			m_DesireBuildingCallback = callback;
		}

		/// <summary>
		/// Actually enables desire touch popup.
		/// </summary>
		private void ActivateDesireBuildingTouch()
		{
			//show desire if no quest is activated, else let quest popup show in future
			m_IsQuestOverridingDesire = PopupQuestTouchInstance.gameObject.activeInHierarchy;
			PopupDesireTouchInstance.SetCallback(m_DesireBuildingCallback);
			if (m_IsQuestOverridingDesire == false)
			{
				PopupQuestTouchInstance.Hide();
				PopupDesireTouchInstance.gameObject.SetActive(true);
			}

			//set deactivation flag
			m_ActivateDesireBuildingTouch = false;
			m_DesireBuildingCallback = null;
		}

		/// <summary>
		/// Prepares the desire prestige touch activation.
		/// </summary>
		/// <param name="desire">Desire.</param>
		/// <param name="callback">Callback.</param>
		public void PrepareDesirePrestigeTouchActivation(CharacterDesire desire, Action callback)
		{
			PopupDesireTouchInstance.m_BuildingVariantGO.SetActive(false);
			PopupDesireTouchInstance.m_RewardVariantGO.SetActive(true);
			// The prestige and premium icons follow the reward type. For any other type, both stay
			// hidden.
			PopupDesireTouchInstance.m_PrestigeSprite.gameObject.SetActive(desire.m_Description.m_RewardType == CharacterDesireDescription.DesireRewardType.Prestige);
			PopupDesireTouchInstance.m_PremiumCurrencySprite.gameObject.SetActive(desire.m_Description.m_RewardType == CharacterDesireDescription.DesireRewardType.PremiumCurrency);

			//set activation flags, pass callback
			m_ActivateDesirePrestigeTouch = true;
			m_DesirePrestigeCallback = callback;
		}

		/// <summary>
		/// Actually enables desire touch popup.
		/// </summary>
		private void ActivateDesirePrestigeTouch()
		{
			//show desire if no quest is activated, else let quest popup show in future
			m_IsQuestOverridingDesire = PopupQuestTouchInstance.gameObject.activeInHierarchy;
			PopupDesireTouchInstance.SetCallback(m_DesirePrestigeCallback);
			if (m_IsQuestOverridingDesire == false)
			{
				PopupQuestTouchInstance.Hide();
				PopupDesireTouchInstance.gameObject.SetActive(true);
			}

			//set deactivation flag
			m_ActivateDesirePrestigeTouch = false;
			m_DesirePrestigeCallback = null;
		}
		#endregion

		#region help desire token
		/// <summary>
		/// Activates the help desire touch.
		/// </summary>
		public void PrepareHelpDesireTouchActivation(CharacterHelpDesire desire, Action callback, Action desireCollapsedCallback)
		{
			string iconName = desire.RightSolution.IconTextureName.ToString();

			// Loads from Resources by the solution's icon name. The sprite becomes null if no
			// asset exists at that path.
			PopupHelpDesireTouchInstance.m_DesiredObjectIcon.sprite = Resources.Load<Sprite>(String.Format("WindowsUnityGUI/Sprites/ContentItems/HelpDesires/{0}", iconName));
			m_ActivateHelpDesireTouch = true;
			m_HelpDesireCallback = callback;
			m_HelpDesireCollapsedCallback = desireCollapsedCallback;
		}

		/// <summary>
		/// Enables help desire touch object.
		/// </summary>
		private void ActivateHelpDesireTouch()
		{
			// Unlike desires, the help bubble shows even when the quest bubble is visible. Mute
			// flags are not checked here, but Update re-mutes it in the same frame.
			PopupHelpDesireTouchInstance.SetCallback(m_HelpDesireCallback);
			PopupHelpDesireTouchInstance.gameObject.SetActive(true);

			//set deactivation flag
			m_ActivateHelpDesireTouch = false;
			m_HelpDesireCallback = null;
		}
		#endregion

		/// <summary>
		/// Called when quest popup hides. Used to show desire popup if there is one.
		/// </summary>
		public void OnQuestPopupHidden()
		{
			if (m_IsQuestOverridingDesire == true)
			{
				PopupDesireTouchInstance.gameObject.SetActive(true);
			}
		}

		#region sorting layers
		/// <summary>
		/// Setups popup sorting layers. Works for only for int container and still used for quest popup. Should be removed when popup containers fully introduced.
		/// </summary>
		/// <param name="layer">Layer.</param>
		public void SetPopupQuestLayer(int layer)
		{
			m_PopupQuestLayer = layer;
			// Clouds use the given order, and the star and counter use the order one above, so
			// text draws over the cloud.
			for (int i = 0; i < PopupQuestTouchInstance.m_CloudAnimationGO.Length; ++i)
			{
				tk2dSprite[] cloudSprites = PopupQuestTouchInstance.m_CloudAnimationGO[i].transform.GetComponentsInChildren<tk2dSprite>();
				foreach (tk2dSprite cloudSprite in cloudSprites)
				{
					cloudSprite.SortingOrder = m_PopupQuestLayer;
				}
			}

			PopupQuestTouchInstance.m_StarSprite.sortingOrder = m_PopupQuestLayer + 1;
			PopupQuestTouchInstance.m_LevelsCount.sortingOrder = layer + 1;
		}

		/// <summary>
		/// Setups popup sorting layers. Works for only for int container and still used for quest popup. Should be removed when popup containers fully introduced.
		/// </summary>
		/// <param name="layer">Layer.</param>
		public void SetPopupDesireLayer(int layer)
		{
			m_PopupDesireLayer = layer;
			// The layer is stored even when it is zero or negative, but sprite orders change only
			// for positive values.
			if (layer > 0)
			{
				for (int i = 0; i < PopupDesireTouchInstance.m_CloudAnimationGO.Length; ++i)
				{
					tk2dSprite[] cloudSprites = PopupDesireTouchInstance.m_CloudAnimationGO[i].transform.GetComponentsInChildren<tk2dSprite>();
					foreach (tk2dSprite cloudSprite in cloudSprites)
					{
						cloudSprite.SortingOrder = m_PopupDesireLayer;
					}
				}

				PopupDesireTouchInstance.m_CountCloud.SortingOrder = m_PopupDesireLayer;
				PopupDesireTouchInstance.m_CountLeft.sortingOrder = m_PopupDesireLayer + 1;
				PopupDesireTouchInstance.m_DecorationSprite.SortingOrder = m_PopupDesireLayer + 1;

				PopupDesireTouchInstance.m_PrestigeSprite.SortingOrder = m_PopupDesireLayer + 1;
				PopupDesireTouchInstance.m_PremiumCurrencySprite.SortingOrder = m_PopupDesireLayer + 1;
			}
		}

		/// <summary>
		/// Setups help desire popup sorting layer. Used when help desire puzzle is active.
		/// </summary>
		/// <param name="layer">Layer.</param>
		public void SetPopupHelpDesireLayer(int layer)
		{
			m_PopupHelpDesireLayer = layer;
			if (layer > 0)
			{
				for (int i = 0; i < PopupHelpDesireTouchInstance.m_CloudAnimationGO.Length; ++i)
				{
					tk2dSprite[] cloudSprites = PopupHelpDesireTouchInstance.m_CloudAnimationGO[i].transform.GetComponentsInChildren<tk2dSprite>();
					foreach (tk2dSprite cloudSprite in cloudSprites)
					{
						cloudSprite.SortingOrder = m_PopupHelpDesireLayer;
					}
				}

				PopupHelpDesireTouchInstance.m_DesiredObjectIcon.sortingOrder = m_PopupHelpDesireLayer + 1;
			}
		}
		#endregion

		#region muting
		/// <summary>
		/// Mutes this instance. Sets mute flag, hides desire popup if it was shown. It can't be shown when muted.
		/// </summary>
		public void MuteDesire()
		{
			m_IsDesireMuted = true;
			PopupDesireTouchInstance.gameObject.SetActive(false);
		}

		/// <summary>
		/// Unmutes this instance. Sets mute flag, show desire popup if it wasn't shown. It will be able to be shown when unmuted.
		/// </summary>
		public void UnmuteDesire()
		{
			m_IsDesireMuted = false;
			PopupDesireTouchInstance.gameObject.SetActive(true);
		}

		/// <summary>
		/// Mutes this help desire. Sets mute flag, hides desire help popup if it was shown. It can't be shown when muted.
		/// </summary>
		public void MuteHelpDesire()
		{
			m_IsHelpDesireMuted = true;
			PopupHelpDesireTouchInstance.gameObject.SetActive(false);
		}

		/// <summary>
		/// Unmutes this instance. Sets mute flag, show desire help popup if it wasn't shown. It will be able to be shown when unmuted.
		/// </summary>
		public void UnmuteHelpDesire()
		{
			m_IsHelpDesireMuted = false;
			PopupHelpDesireTouchInstance.gameObject.SetActive(true);
		}
		#endregion

		/// <summary>
		/// Gets the map reference point for camera transition.
		/// </summary>
		/// <returns>The cell position.</returns>
		public Vector2 GetCellPosition()
		{
			// Returns the container position, not the citizen's own position. This is the point
			// the bubble is anchored above.
			return new Vector2(m_PopupsTransform.position.x, m_PopupsTransform.position.y);
		}
	}
}
