/*
 * Runs the game's heads-up display. Init stores the map and builds the smooth switcher. Start then
 * sets up the top and bottom panel controllers, subscribes to dialog open and close events, gives
 * each button its click action and slides the HUD away. Activate decides which buttons exist for
 * the current town, using State.current.isAlien and tutorial progress, and may slide the HUD back
 * in. SmoothSwitchAllHUDButtons is the shared path that moves edge elements on or off screen and
 * blocks clicks while they move. Window controllers are looked up by name and cached in fields,
 * and _hudPos keeps on-screen and off-screen coordinates for each element name.
 */
using GameServices;
using Map;
using Map.Prizes;
using Map.Store;
using static Map.Store.Coins;
using Quests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using uGui;
using uGui.HUD;


namespace Game.Windows.UnityGui
{
	/// <summary>
	/// Init must be called before Start runs, because Start hands m_Map and the switcher that Init
	/// creates to the panel controllers.
	/// </summary>
	public class UguiHud : MonoBehaviour
	{
		[Header("Complex buttons")]
		[Tooltip("Кнопка, показывающая окно покупки жизней - окно с сердечками.")]
		public UnityUISimpleButton m_LifeButton;

		/// <summary>
		/// The plus, icon and area variants get the same action as m_LifeButton in InitButtons:
		/// stop map interactions, then open the lives window.
		/// </summary>
		public UnityUISimpleButton m_LifePlusButton;
		public UnityUISimpleButton m_LifeIconButton;
		public UnityUISimpleButton m_LifeAreaButton;


		[Tooltip("Кнопка, показывающая окно покупки валюты - окно с монетами.")]
		public UnityUISimpleButton m_CoinsButton;

		/// <summary>
		/// Both coin variants open the same coins window as m_CoinsButton.
		/// </summary>
		public UnityUISimpleButton m_CoinsPlusButton;
		public UnityUISimpleButton m_CoinsAreaButton;


		[Tooltip("Кнопка, показывающая окно покупки валюты - окно с магической пылью.")]
		public UnityUISimpleButton m_DustButton;

		/// <summary>
		/// Both dust variants open the same dust window as m_DustButton. Activate shows the area
		/// button only after the map flashback tutorial and enough level progress.
		/// </summary>
		public UnityUISimpleButton m_DustPlusButton;
		public UnityUISimpleButton m_DustAreaButton;


		[Tooltip("Кнопка, показывающая окно звёзд - окно со звёздами.")]
		public UnityUISimpleButton m_QuestStarsButton;

		/// <summary>
		/// Activate calls CheckRewardAdsStatus, which deactivates this button. It is deactivated
		/// again after an ad reward is shown.
		/// </summary>
		public UnityUISimpleButton m_RewardAdsButton;
		/// <summary>
		/// Activate sets this dot's alpha to 1 when the resource loader reports updated in-app
		/// purchases, and to 0 otherwise.
		/// </summary>
		[SerializeField] private Image m_mallNoticeDot;


		[Tooltip("Кнопка, показывающая окно покупки валюты - окно с магической пылью.")]
		public PrestigeCounter m_PrestigeProgress;

		public UnityUISimpleButton m_LeaderboardsButton;


		[Header("Simple buttons")]
		[Tooltip("Кнопка перехода в окно списка желаний на локацию.")]
		public UnityUISimpleButton m_ToDoListButton;

		[Tooltip("Кнопка перехода в окно паззла.")]
		public UnityUISimpleButton m_PuzzleButton;

		[Tooltip("Кнопка перехода в магазин зданий.")]
		public UnityUISimpleButton m_BuildingsStoreButton;

		/// <summary>
		/// Active only while visiting another town. Its house icon is built once from the map
		/// object b_playerHouse.
		/// </summary>
		[Tooltip("Кнопка возврата из гостей в свой город.")]
		public UnityUIButtonWithPrice m_BackToHomeButton;

		[Tooltip("Кнопка перехода в окно настроек.")]
		public UnityUISimpleButton m_SettingsButton;

		[Tooltip("Кнопка перехода в окно сообщений.")]
		public UnityUISimpleButton m_MailsButton;

		[Tooltip("Кнопка перехода в достижения.")]
		public UnityUISimpleButton m_AchievementsButton;

		[Tooltip("Кнопка перехода в окно помощников.")]
		public UnityUISimpleButton m_WorkersButton;

		[Tooltip("Кнопка перехода в квесты.")]
		public UnityUISimpleButton m_QuestsButton;


		[Header("Labels on several buttons")]
		public Text m_PuzzleProgressLabel;

		public GameObject m_PuzzleCompleteIcon;
		public Text m_AchievementCountLabel;


		[Header("Miscellaneous")]
		public Map.Avatar m_Avatar;

		[Tooltip("Рутовый игровой объект куда будут создаваться алерты")]
		private GameObject m_alertsRoot;


		[Header("Tooltip")]
		public ToolTip m_ToolTip;


		/// <summary>
		/// Activate hides this root in a visited town. SmoothSwitchAllHUDButtons slides it using
		/// the RigthRoot side.
		/// </summary>
		[SerializeField] [Tooltip("Root for dynamic buttons")] private Transform _createdButtonRoot;

		[SerializeField] [Tooltip("Follow object button")]
		private FollowButtonLogic _followButton;

		[Header("Panels")]
		[SerializeField]
		[Tooltip("Script on TopPanelController")]
		public TopPanelController m_TopPanelController;

		[SerializeField]
		[Tooltip("Script on BottomPanelController")]
		private BottomPanelController m_BottomPanelController;

		/// <summary>
		/// Created in Init with this HUD as owner. Start passes it to the top panel, and the
		/// reveal/hide wrappers delegate to it.
		/// </summary>
		private HudElementSmoothSwitcher m_HudElementSmoothSwitcher;


		// Длительность анимации жёлтой кнопки с паззлом
		public float m_PuzzleButtonAnimationTime = .3f;


		// Длительность анимации окна с анимацией прилетающих монет
		public float m_CoinsIndicatorAnimationTime = 1.8f;


		// Задержка АвтоСбора кликом по кнопки задания
		public float m_CoinsDelayBeforeAutocollect = .5f;


		// Блокируем кнопки HUD в  момент перехода на другую сцену
		private bool m_ForceBlockHud;

		/// <summary>
		/// True only during the 0.45-second wait inside SmoothSwitchAllHUDButtons.
		/// </summary>
		private bool m_IsHudMoving;

		// Показан ли Худ в обычном режиме
		private bool m_IsHudShown = true;


		// Это ссылки на ФСМ окон, которые вызываются из худа - магазины, окно подковы, окно настроек и т.п.
		private WindowAnimationController _livesStoreWindowFsm;

		/// <summary>
		/// Each cached controller is fetched by window name on the first click and reused
		/// afterwards. If the lookup returns null, that click does nothing and the next click tries
		/// again.
		/// </summary>
		private WindowAnimationController _coinsStoreWindowFsm;
		private WindowAnimationController _dustStoreWindowFsm;
		private WindowAnimationController _toDoListInfoWindowFSM;
		private WindowAnimationController _puzzleWindowFSM;

		private WindowAnimationController _buildingsStoreWindowFsm;

		private WindowAnimationController _settingsWindowFsm;

		private WindowAnimationController _mailsWindowFsm;

		private WindowAnimationController _achievementsWindowFsm;
		private WindowAnimationController _leaderboardsWindowFsm;


		// Смещение текста под призывок создать карту, чтобы влезал
		private Vector2 m_VillageNameStartOffset = Vector2.zero;
		private Map.Map m_Map;
		/// <summary>
		/// Keyed by GameObject name. Two elements with the same name share one entry, and the first
		/// registration is kept.
		/// </summary>
		private Dictionary<string, HudPosition> _hudPos = new Dictionary<string, HudPosition>();


		/// <summary>
		/// Кнопка следования за объектом.
		/// </summary>
		public FollowButtonLogic FollowButton
		{
			get { return _followButton; }
		}

		/// <summary>
		/// Динамическое создание кнопок
		/// </summary>
		public Transform RootDynamicButtons
		{
			get { return _createdButtonRoot; }
		}

		/// <summary>
		/// Блокируем кнопки HUD в  момент перехода на другую сцену
		/// </summary>
		public bool ForceBlockHud
		{
			get { return m_ForceBlockHud; }
			set { m_ForceBlockHud = value; }
		}

		/// <summary>
		/// Показан ли HUD в обычном режиме
		/// </summary>
		public bool IsHudShown
		{
			get { return m_IsHudShown; }
		}

		public bool IsHudMoving
		{
			get { return m_IsHudMoving; }
		}

		/// <summary>
		/// Saves state that later calls rely on.
		/// </summary>
		public void Init(Map.Map map)
		{
			m_Map = map;

			m_HudElementSmoothSwitcher = new HudElementSmoothSwitcher(this);

			// Keeps the original left/bottom offset so Activate can restore it in visited towns
			// after zeroing it for the own town.
			m_VillageNameStartOffset = m_PrestigeProgress.m_VillageNameBackgroundRight.rectTransform.offsetMin;
			// GameObject.Find only finds active objects. If Canvas/Alerts is missing or inactive
			// now, alerts stay disabled for this HUD.
			m_alertsRoot = GameObject.Find("Canvas/Alerts");
		}

		/// <summary>
		/// ПОШЛО ПОЕХАЛО!!!
		/// </summary>
		private void Start()
		{
			// Panels are initialised before the subscriptions and button actions, so event
			// handlers and clicks find them ready.
			m_BottomPanelController.Init(this, m_Map);
			m_TopPanelController.Init(this, m_HudElementSmoothSwitcher);
			MakeSubscriptions();
			InitButtons();
			// m_IsHudShown starts as true, so this call really slides the HUD off screen, unless
			// ForceBlockHud is already set.
			StartCoroutine(SmoothSwitchAllHUDButtons(false));
		}

		/// <summary>
		/// Handlers are anonymous lambdas capturing this HUD. They react to every dialog opened or
		/// closed through DialogsManager.
		/// </summary>
		private void MakeSubscriptions()
		{
			DialogsManager.onSomeWindowOpened += windowName =>
			{
				// Nothing moves until the quest HUD is loaded. Windows whose name starts with
				// QuestRewardWindow leave the HUD where it is.
				if (GameQuestsSingleton.Instance.QuestsManager.IsHUDLoaded &&
				    !windowName.StartsWith("QuestRewardWindow"))
					StartCoroutine(SmoothSwitchAllHUDButtons(false));

				// Alerts are cleared on every window opening, even when the HUD itself does not
				// move.
				AlertMessage.DeleteAllAlerts();
			};
			DialogsManager.onSomeWindowClosed += windowName =>
			{
				if (GameQuestsSingleton.Instance.QuestsManager.IsHUDLoaded &&
				    !windowName.StartsWith("QuestRewardWindow"))
				{
					StartCoroutine(SmoothSwitchAllHUDButtons(true));
					// After a window closes, the bottom panel's building buttons are restored if a
					// building is still selected and the HUD is not blocked.
					if (m_Map.MapObjectsController.selectedObject != null &&
					    !ForceBlockHud)
						OnSelectBuilding();
				}
			};
		}

		/// <summary>
		/// Инициализируем каждую кнопку HUD
		/// </summary>
		private void InitButtons()
		{
			// Every window-opening action calls StopMapInteractions first, so a building drag,
			// selection or camera follow does not continue behind the window.
			m_LifeButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowHealthWindow();
			};
			m_LifePlusButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowHealthWindow();
			};
			m_LifeIconButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowHealthWindow();
			};

			m_LifeAreaButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowHealthWindow();
			};

			m_CoinsButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowCoinsWindow();
			};
			m_CoinsPlusButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowCoinsWindow();
			};
			m_CoinsAreaButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowCoinsWindow();
			};

			m_DustButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowDustWindow();
			};
			m_DustPlusButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowDustWindow();
			};
			m_DustAreaButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				ShowDustWindow();
			};

			// The stars button is given an empty action, so clicking it does nothing.
			m_QuestStarsButton.NotFsmAction = () => { };
			m_LeaderboardsButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				// Lazy lookup with a null guard: if the window is not found, the click has no
				// effect.
				if (_leaderboardsWindowFsm == null) _leaderboardsWindowFsm =
					DialogsManager.GetWindowFSMUnityUI("LeaderboardWindow");
				if (_leaderboardsWindowFsm != null)
					_leaderboardsWindowFsm.Show();
			};

			m_PuzzleButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				Puzzle puzzle = GameQuestsSingleton.Instance.QuestsManager.CurrentPuzzle;
				PuzzleState puzzleState = GameQuestsSingleton.Instance.QuestsManager.CurrentState;

				if (_puzzleWindowFSM == null)
					_puzzleWindowFSM = DialogsManager.GetWindowFSMUnityUI("PuzzleWindow");

				if (_puzzleWindowFSM != null)
					_puzzleWindowFSM.Show();
			};

			m_ToDoListButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				CharacterLocationDesire desire = GameQuestsSingleton.Instance.CharacterLocationDesiresManager.ActiveDesire;

				if (_toDoListInfoWindowFSM == null)
					_toDoListInfoWindowFSM = DialogsManager.GetWindowFSMUnityUI("CharacterLocationDesireInfoWindow");

				// The window opens only when there is an active desire. Without one, the click
				// only cancels map interactions.
				if (_toDoListInfoWindowFSM != null && desire != null)
				{
					// Shown first: the task items find their icons' sprites only in an active window.
					_toDoListInfoWindowFSM.Show();
					// Passing true makes GetComponentInChildren also search inactive children.
					_toDoListInfoWindowFSM.GetComponentInChildren<Map.UnityGui.CharacterLocationDesireInformationWindow>(true).SetDesire(desire);
				}
			};

			m_BuildingsStoreButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				if (_buildingsStoreWindowFsm == null)
					_buildingsStoreWindowFsm = DialogsManager.GetWindowFSMUnityUI("DecorShopWindow");

				if (_buildingsStoreWindowFsm != null)
					_buildingsStoreWindowFsm.Show();
			};

			m_BackToHomeButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				// The analytics key is the current quest ID, or endgame when no quest is current.
				// For example, quest ID q12 sends {Leaderboard: {q12: home}}.
				PuzzleQuest currentQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
				string tempData = string.Empty;
				if (currentQuest != null)
				{
					tempData = currentQuest.ID;
				}
				else
				{
					tempData = "endgame";
				}

				Hashtable temp1 = new Hashtable() { { tempData, "home" } };
				Hashtable temp2 = new Hashtable() { { "Leaderboard", temp1 } };
				Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, temp2);


				// The HUD starts sliding out before the town switch begins.
				StartCoroutine(SmoothSwitchAllHUDButtons(false));
				State.Instance.SwitchToPlayer();
			};

			m_SettingsButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				if (_settingsWindowFsm == null)
				{
					_settingsWindowFsm = DialogsManager.GetWindowFSMUnityUI("RenvevoSettingsWindow");
				}

				if (_settingsWindowFsm != null)
					_settingsWindowFsm.Show();
			};

			m_MailsButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				if (_mailsWindowFsm == null) _mailsWindowFsm = DialogsManager.GetWindowFSMUnityUI("MailWindow");
				if (_mailsWindowFsm != null)
					_mailsWindowFsm.Show();
			};

			m_AchievementsButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				if (_achievementsWindowFsm == null)
					_achievementsWindowFsm = DialogsManager.GetWindowFSMUnityUI("AchievementsWindow");
				if (_achievementsWindowFsm != null)
					_achievementsWindowFsm.Show();
			};

			m_QuestsButton.NotFsmAction = () =>
			{
				StopMapInteractions();
				PlayQuests();
			};

			// Opens a rewarded ad with PlayAdsFail and PlayAdsSuccess as callbacks.
			m_RewardAdsButton.NotFsmAction = () => { OnClickRewardAds(); };
		}

		/// <summary>
		/// Отменить события связанные с камерой и зданиями.
		/// </summary>
		public void StopMapInteractions()
		{
			m_Map.MapObjectsController.CancelMovingAndSelection();
			m_Map.mapPanZoom.StopFollowing();
		}


		public void HideMailButton()
		{
			m_MailsButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Показываем худ, проверяем бэктотаун и гардентаун, показываем останвливаем таймеры если нужно
		/// </summary>
		public void Activate()
		{
			// Rebuilds which HUD buttons exist for the current town and tutorial progress, then
			// may slide the HUD in.
			gameObject.SetActive(true);
			// Clears the bottom panel's building-selected state before the buttons are
			// reconfigured.
			OnUnselectBuilding();

			// isAlien selects the visiting layout. isFriend only controls whether the avatar is
			// shown.
			bool isAlienGardenumState = State.current.isAlien;
			bool isFriendGardenumState = State.current.isFriend;

			m_LifeAreaButton.transform.gameObject.SetActive(!isAlienGardenumState);
			m_CoinsAreaButton.transform.gameObject.SetActive(!isAlienGardenumState);

			RootDynamicButtons.gameObject.SetActive(!isAlienGardenumState);

			GameQuestsManager questManager = GameQuestsSingleton.Instance.QuestsManager;
			CharacterLocationDesiresManager characterLocationDesiresManager =
				GameQuestsSingleton.Instance.CharacterLocationDesiresManager;
			// Requires the map flashback tutorial to have been played, and either a first
			// uncompleted level above 6 or all levels complete. A first uncompleted level of 7
			// shows the button; 6 hides it.
			m_DustAreaButton.transform.gameObject.SetActive(!isAlienGardenumState &&
			                                                Tutorial.IsTutorialPlayed(Tutorial.Type.MapFlashback) &&
			                                                (questManager.GetFirstUncompletedLevel() > 6 ||
			                                                 questManager.IsLevelsComplete));
			m_QuestStarsButton.transform.parent.gameObject.SetActive(!isAlienGardenumState);

			// The puzzle and store buttons appear only after their tutorial has been played and
			// while it is not running. UpdateQuestUI may later hide the puzzle button again.
			m_PuzzleButton.gameObject.SetActive(!isAlienGardenumState &&
			                                    Tutorial.IsTutorialPlayed(Tutorial.Type.Puzzle) &&
			                                    !Tutorial.IsTutorialActive(Tutorial.Type.Puzzle));
			m_BuildingsStoreButton.gameObject.SetActive(!isAlienGardenumState &&
			                                            Tutorial.IsTutorialPlayed(Tutorial.Type.Decoration) &&
			                                            !Tutorial.IsTutorialActive(Tutorial.Type.Decoration));
			m_BackToHomeButton.gameObject.SetActive(isAlienGardenumState);
			m_SettingsButton.gameObject.SetActive(!isAlienGardenumState);
			m_MailsButton.gameObject.SetActive(!isAlienGardenumState && State.player.GameMails.IsHaveMails);
			// The achievements button is deactivated here in every town.
			m_AchievementsButton.gameObject.SetActive(false);
			m_QuestsButton.gameObject.SetActive(!isAlienGardenumState);


			m_Avatar.gameObject.SetActive(isFriendGardenumState);


			// Both branches hide the leaderboards button. They differ in whether its Button
			// component stays enabled, and in the prestige layout.
			if (!isAlienGardenumState)
			{
				m_LeaderboardsButton.gameObject.SetActive(false);
				m_LeaderboardsButton.AttachedButton.enabled = true;
				m_PrestigeProgress.m_ProgressBar.transform.parent.gameObject.SetActive(true);
				m_PrestigeProgress.m_Rank.transform.parent.gameObject.SetActive(true);

				m_PrestigeProgress.m_VillageNameBackgroundLeft.gameObject.SetActive(false);
				// Zeroing offsetMin stretches the right background over the area used by the left
				// one, which is hidden here.
				m_PrestigeProgress.m_VillageNameBackgroundRight.rectTransform.offsetMin = Vector2.zero;
			}
			else
			{
				m_LeaderboardsButton.gameObject.SetActive(false);
				m_LeaderboardsButton.AttachedButton.enabled = false;
				m_PrestigeProgress.m_ProgressBar.transform.parent.gameObject.SetActive(false);
				m_PrestigeProgress.m_Rank.transform.parent.gameObject.SetActive(false);

				m_PrestigeProgress.m_VillageNameBackgroundLeft.gameObject.SetActive(true);
				m_PrestigeProgress.m_VillageNameBackgroundRight.rectTransform.offsetMin = m_VillageNameStartOffset;
			}

			// The child-count check makes sure the house icon is created only once.
			if (isAlienGardenumState && m_BackToHomeButton.m_BuildingIcon.transform.childCount == 0)
			{
				MapObject playerHouse = m_Map.MapObjectsController.FindObject("b_playerHouse");
				CreateAndResizeBuildingIcon(m_BackToHomeButton, playerHouse, true);
			}

			// Cleared before the slide below, because SmoothSwitchAllHUDButtons does nothing while
			// ForceBlockHud is true.
			ForceBlockHud = false;

			// A visited town always slides the HUD in. The own town does so only after both the
			// intro and flashback tutorials have been played and neither is running.
			if (isAlienGardenumState ||
			    (!Tutorial.IsTutorialActive(Tutorial.Type.MapIntro) && Tutorial.IsTutorialPlayed(Tutorial.Type.MapIntro) &&
			     !Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback) &&
			     Tutorial.IsTutorialPlayed(Tutorial.Type.MapFlashback)))
			{
				StartCoroutine(SmoothSwitchAllHUDButtons(true));
				m_Map.TownUISwitcher.SwitchUI(true, true, true);
			}

			m_BottomPanelController.OnHudActivate();
			UpdateGameTitle();

			// Achievement and quest UI are refreshed only in the own town.
			if (!State.current.isAlien)
			{
				UpdateAchievementsCount(GameQuestsSingleton.Instance.AchievementManager.GetAchievementsDoneCount());
				UpdateQuestUI();
			}
			m_mallNoticeDot.color = new Color(1 , 1 , 1 , ResourceLoadHelper.GetInstance().isIAPUpdated ? 1 : 0);
			CheckRewardAdsStatus();
		}

		/// <summary>
		/// Показываем худ, позволяем нажимать на кнопки, или запрещаем.
		/// touchAllowedWidgets - разрешение на нажатие кнопки
		/// </summary>
		public void SwitchHUDButtons(bool enabled, Image[] touchAllowedWidgets = null)
		{
			m_LifeButton.AttachedButton.enabled = enabled;
			m_LifePlusButton.AttachedButton.enabled = enabled;
			m_LifeIconButton.AttachedButton.enabled = enabled;
			m_LifeAreaButton.AttachedButton.enabled = enabled;

			m_CoinsButton.AttachedButton.enabled = enabled;
			m_CoinsPlusButton.AttachedButton.enabled = enabled;
			m_CoinsAreaButton.AttachedButton.enabled = enabled;

			m_DustButton.AttachedButton.enabled = enabled;
			m_DustPlusButton.AttachedButton.enabled = enabled;
			m_DustAreaButton.AttachedButton.enabled = enabled;


			m_QuestStarsButton.AttachedButton.enabled = enabled;
			m_LeaderboardsButton.AttachedButton.enabled = enabled;


			m_PuzzleButton.AttachedButton.enabled = enabled;
			m_BuildingsStoreButton.AttachedButton.enabled = enabled;
			m_BackToHomeButton.AttachedButton.enabled = enabled;

			m_SettingsButton.AttachedButton.enabled = enabled;
			m_MailsButton.AttachedButton.enabled = enabled;
			m_AchievementsButton.AttachedButton.enabled = enabled;
			m_QuestsButton.AttachedButton.enabled = enabled;

			// Only when disabling: each listed widget that has a Button is re-enabled after the
			// mass disable. Widgets without a Button are skipped.
			if (!enabled && touchAllowedWidgets != null)
				for (int i = 0; i < touchAllowedWidgets.Length; i++)
				{
					Button b = touchAllowedWidgets[i].gameObject.GetComponent<Button>();
					if (b != null) b.enabled = true;
				}
		}

		/// <summary>
		/// Repeated requests for the state the HUD is already in, or any request while
		/// ForceBlockHud is set, fall through to the final yield.
		/// </summary>
		public IEnumerator SmoothSwitchAllHUDButtons(bool enabled)
		{
			/* Если нужный режим уже выбран, то не переехали */
			if (m_IsHudShown != enabled && !ForceBlockHud)
			{
				StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(m_PuzzleButton.gameObject,
					TutorialArrow.Side.Left));
				StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(m_BuildingsStoreButton.gameObject,
					TutorialArrow.Side.Left));
				StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(m_BackToHomeButton.gameObject,
					TutorialArrow.Side.Left));
				StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(m_BackToHomeButton.gameObject,
					TutorialArrow.Side.Left));
				// The top panel is told to switch rather than given the target state, so it
				// depends on this guard to stay in step with m_IsHudShown.
				m_TopPanelController.SwitchStatePanel();
				StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(m_SettingsButton.gameObject,
					TutorialArrow.Side.Right));
				StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(m_AchievementsButton.gameObject,
					TutorialArrow.Side.Right));
				StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(m_QuestsButton.gameObject,
					TutorialArrow.Side.Right));

				StartCoroutine(m_HudElementSmoothSwitcher.SmoothlySwitchHudElement(RootDynamicButtons.gameObject,
					TutorialArrow.Side.RigthRoot));

				// The state flips before the wait, so a second call during the move sees the new
				// state and does nothing.
				m_IsHudShown = enabled;
				m_IsHudMoving = true;
				// Clicks are blocked during the move in both directions. The bottom panel is
				// hidden at once when the HUD is leaving.
				SwitchHUDButtons(false, null);
				/* Переводим кнопки HUD в неактивное состояние если HUD убираем */
				if (!enabled)
					m_BottomPanelController.Hide();

				/* Ждём пока пройдёт переезд */
				yield return new WaitForSeconds(0.45f);

				// The 0.45-second wait gives the slide time to finish.
				m_IsHudMoving = false;

				/* Если очень нужно, то двигаем весь HUD */
				if (enabled)
				{
					// Buttons are re-enabled only when the HUD comes back, and the purchase HUD
					// button controller is initialised again at that point.
					SwitchHUDButtons(true);
					Singleton<IAPHudButtonController>.Instance.Init();
				}

				// Town UI follows the HUD only in the own town.
				if (!State.current.isAlien)
				{
					m_Map.TownUISwitcher.SwitchUI(enabled, true, enabled);
				}
			}

			yield return null;
		}

		/// <summary>
		/// yield return StartCoroutine makes the caller wait until the switcher's reveal coroutine
		/// completes.
		/// </summary>
		public IEnumerator SmoothlyRevealHudElement(GameObject hudElement, TutorialArrow.Side side,
			System.Action onStartAction = null, System.Action onFinishAction = null, bool despiteHud = false)
		{
			yield return StartCoroutine(m_HudElementSmoothSwitcher.SmoothlyRevealHudElement(hudElement, side,
				onStartAction, onFinishAction, despiteHud));
		}

		/// <summary>
		/// Waits until the switcher's hide coroutine completes, like the reveal wrapper above.
		/// </summary>
		public IEnumerator SmoothlyHideHudElement(GameObject hudElement, TutorialArrow.Side side,
			System.Action onStartAction = null, System.Action onFinishAction = null)
		{
			yield return StartCoroutine(m_HudElementSmoothSwitcher.SmoothlyHideHudElement(hudElement, side,
				onStartAction, onFinishAction));
		}


		/// <summary>
		/// Returns the world-space centre of the element's rect, so uiElement must carry a
		/// RectTransform.
		/// </summary>
		public Vector3 GetPosition(Transform uiElement)
		{
			RectTransform mRectUIElement = uiElement.GetComponent<RectTransform>();
			return mRectUIElement.TransformPoint(mRectUIElement.rect.center);
		}


		/// <summary>
		/// Вызывается, когда выбрано здание конкретно
		/// </summary>
		public void OnSelectBuilding()
		{
			// In a visited town the bottom panel is not updated for a selection.
			if (State.current.isAlien)
			{
				return;
			}
			MapObject selected = m_Map.MapObjectsController.selectedObject;
			m_BottomPanelController.CheckButtonsOnBuildingSelected(selected);
		}

		/// <summary>
		/// Вызывается, когда выбрано здание конкретно
		/// </summary>
		public void OnSelectLocation()
		{
			DarknessPart selected = m_Map.m_SelectedLocation;
			m_BottomPanelController.CheckButtonsOnLocationSelected(selected);
		}

		public void CreateAndResizeBuildingIcon(UnityUIButtonWithPrice button, MapObject targetBuilding,
			bool availableByQuest = true)
		{
			// Any previous icon under the button is cleared first, so repeated calls replace the
			// icon instead of stacking them.
			MapObjectIcon.ClearIcon(button.m_BuildingIcon.GetComponentInChildren<MapObjectIcon>());
			MapObjectIcon icon = MapObjectIcon.CreateDecorationIcon(targetBuilding.identifier, button.m_BuildingIcon);
			// Scaled to 120. Unavailable buildings are faded to alpha 100/255, about 0.39.
			MapObjectIcon.Resize(icon, 120, true);
			if (!availableByQuest)
				MapObjectIcon.SetAlpha(icon, 100.0f / 255.0f);
		}

		public void OnUnselectBuilding()
		{
			m_BottomPanelController.CheckButtonsOnBuildingUnselected();
		}

		public void OnUnselectLocation()
		{
			m_BottomPanelController.CheckButtonsOnLocationUnselected();
		}


		public void UpdateQuestUI()
		{
			// The quest button is marked unseen while the finisher has started or all levels are
			// complete.
			bool isUnseen = State.player.Finisher.IsFinisherStarted ||
			                GameQuestsSingleton.Instance.QuestsManager.IsLevelsComplete;
			m_QuestsButton.GetComponent<QuestButtonUGUI>().UpdateState(true, isUnseen);


			// The puzzle button is shown and its counter updated only when a puzzle reward exists
			// and the puzzle tutorial has been played and is not running; otherwise it is hidden.
			if (GameQuestsSingleton.Instance.QuestsManager.HasPuzzleReward() &&
			    Tutorial.IsTutorialPlayed(Tutorial.Type.Puzzle)
			    && !Tutorial.IsTutorialActive(Tutorial.Type.Puzzle))
			{
				UpdateUndoneQuestsCount();
			}
			else
			{
				m_PuzzleButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Does nothing in a visited town. Otherwise shows the puzzle button with either a
		/// done/total label or the completion icon.
		/// </summary>
		public void UpdateUndoneQuestsCount()
		{
			if (!State.current.isAlien)
			{
				m_PuzzleButton.gameObject.SetActive(true);
				GameQuestsManager questManager = GameQuestsSingleton.Instance.QuestsManager;

				int completedCount = questManager.GetCompleteQuestPieces(true);
				int remainCount = questManager.GetMaxQuestPieces(true);
				
				// Если пазл не собран, то вычитаем одного, так как вместо фигуры в квесте лежит кнопка перехода к сбору паззла
                if (questManager.CurrentQuest == null || 
                    (questManager.CurrentQuest != null && questManager.CurrentQuest.State == QuestState.Finished))
                {
                    // Find's result is used as a condition, which is true when a prize with
                    // identifier puzzlereward exists. For example, 5 pieces complete out of 8, no
                    // quest running and that prize present gives the label 4/8.
                    if (m_Map.prizes.prizes.Find(p=>p.identifier=="puzzlereward"))
                            completedCount--;
                }
                    

				// Once completed reaches the maximum, for example 8 of 8, the label is hidden and
				// the completion icon shown.
				if (completedCount < remainCount)
				{
					m_PuzzleProgressLabel.text = String.Format("{0}/{1}", completedCount, remainCount);
					m_PuzzleProgressLabel.gameObject.SetActive(true);
					m_PuzzleCompleteIcon.SetActive(false);
				}
				else
				{
					m_PuzzleProgressLabel.gameObject.SetActive(false);
					m_PuzzleCompleteIcon.SetActive(true);
				}
			}
		}

		public void UpdateAchievementsCount(int cnt)
		{
		}

		public void UpdateGameTitle()
		{
			m_PrestigeProgress.UpdateName();
		}

		public void UpdateGardenButton(bool active, string timerText = "")
		{
			// Passes the call straight to the bottom panel's garden button.
			m_BottomPanelController.UpdateGardenButton(active, timerText);
		}

		public void ShowAlert(string term, float posX = 0f, float posY = 0f)
		{
			// Translated, with no format arguments, at the given position, and existing alerts are
			// kept.
			ShowAlertTranslate(term, true, null, posX, posY);
		}

		/// <summary>
		/// This function will translate terminology defined by 'term' field and translat it to human language.
		/// strs used to format given template to the new format with {N}, where N is the index of parameter from strs array
		/// posX and posY define a where ALert will be shown on screen. By default it is on the center of the screen.
		/// clearOldAlerts forces all alerts presented on screen to be destroyed before new Alert creation
		/// </summary>
		/// <param name="term"></param>
		/// <param name="translate"></param>
		/// <param name="strs"></param>
		/// <param name="posX"></param>
		/// <param name="posY"></param>
		/// <param name="clearOldAlerts"></param>
		public void ShowAlertTranslate(string term, bool translate = true, string[] strs = null, float posX = 0f,
			float posY = 0f, bool clearOldAlerts = false)
		{
			if (m_alertsRoot == null)
				return;
			// With translate false, the term is shown exactly as given.
			var copy = translate ? I2.Loc.LocalizationManager.GetTermTranslation(term) : term;
			if (strs != null)
			{
		        // strs fills the {0}, {1}, … slots. A template that needs more arguments than strs
		        // provides makes string.Format throw FormatException.
		        copy = string.Format(copy, strs);
			}
			    
			AlertMessage.CreateAlert(copy, m_alertsRoot, posX, posY, clearOldAlerts);
		}

		/// <summary>
		/// Deletes all alert labels that are presented at the moment. 
		/// </summary>
		private void OnDisable()
		{
			// Alerts do not survive the HUD being disabled.
			AlertMessage.DeleteAllAlerts();
		}

		/// <summary>
		/// Показываем окно жизней
		/// </summary>
		private void ShowHealthWindow()
		{
			// The window is chosen on every call: full or infinite energy shows the complete
			// window, otherwise the in-progress window. The field is overwritten each time.
			if (State.player.energyState.IsEnergyFull || State.player.energyState.IsEnergyInfinity)
			{
				_livesStoreWindowFsm = DialogsManager.GetWindowFSMUnityUI("HealthCompleteWindow");
			}
			else
			{
				_livesStoreWindowFsm = DialogsManager.GetWindowFSMUnityUI("RenvevoHealthInProgressWindow");
			}

			_livesStoreWindowFsm.Show();
		}

		/// <summary>
		/// Показываем окно монеток
		/// </summary>
		private void ShowCoinsWindow()
		{
			// Lazy lookup, cached after the first success.
			if (_coinsStoreWindowFsm == null)
				_coinsStoreWindowFsm = DialogsManager.GetWindowFSMUnityUI("RenvevoCoinsShopWindow");
			if (_coinsStoreWindowFsm != null)
				_coinsStoreWindowFsm.Show();
		}

		/// <summary>
		/// Показываем окно магической пыли
		/// </summary>
		private void ShowDustWindow()
		{
			if (_dustStoreWindowFsm == null)
				_dustStoreWindowFsm = DialogsManager.GetWindowFSMUnityUI("CurrencyShopWindow");
			if (_dustStoreWindowFsm != null)
				_dustStoreWindowFsm.Show();
		}

		/// <summary>
		/// Возврат на остров
		/// </summary>
		private void PlayQuests()
		{
			// Routes the quests button: no energy, levels done, or start a match-3 level.
			GameQuestsManager questManager = GameQuestsSingleton.Instance.QuestsManager;
			PuzzleQuest currentQuest = questManager.CurrentQuest;
			Puzzle puzzle = questManager.CurrentPuzzle;
			PuzzleState puzzleState = questManager.CurrentState;

			// The tutorial signal fires before any branch is taken.
			Tutorial.Trigger(Tutorial.Signal.QuestMatchGame);
			// Spent energy opens the lives window. Otherwise all levels complete, or a finisher
			// already running, starts the finisher. In every other case the HUD slides out and the
			// first available match-3 level starts.
			if (State.player.energyState.IsEnergyOver())
				DialogsManager.GetWindowFSMUnityUI("RenvevoHealthInProgressWindow").Show();
			else if (questManager.IsLevelsComplete ||
			         State.player.Finisher.IsFinisherStarted)
				GameFinisherController.Instance.StartFinisher();
			else
			{
				// This slide is run through the map's StartCoroutine rather than this HUD's.
				m_Map.StartCoroutine(SmoothSwitchAllHUDButtons(false));
				questManager.StartFirstPossibleMatch3Level();
			}
		}

		/// <summary>
		/// Показывается окно остуствия. В окне показывается дефицит переданной игровой валюты.
		/// </summary>
		public void ShowNoGameCurrencyWindow(int dustDeficit)
		{
			// Slides the HUD out, converts the dust deficit into a price through the currency
			// config, and gives both values to the window with no callback.
			StartCoroutine(SmoothSwitchAllHUDButtons(false));
			int dust = GameCurrencyConfig.Instance.GetPriceForDust(dustDeficit);
			DialogsManager.GetWindowFSMUnityUI("NoGameCurrencyWindow").GetComponent<NoGameCurrencyWindow>()
				.SetUpNoGameCurrencyEvent(dustDeficit, dust, null);
		}

		/// <summary>
		/// Records on-screen and off-screen coordinates along one axis. For Left with anchored x
		/// 100, reference width 1080 and canvas width 1200: default = 100 − 540 = −440 and
		/// offscreen = 100 − 600 − 200 = −700.
		/// </summary>
		public void CreateHUDPosition(GameObject hud, TutorialArrow.Side side)
		{
			// A name that is already registered keeps its first coordinates, even if the element
			// has moved since.
			if (_hudPos.ContainsKey(hud.name))
				return;

			RectTransform screen = m_Map.m_uGuiCanvas.GetComponent<RectTransform>();
			CanvasScaler scaler = m_Map.m_uGuiCanvas.GetComponent<CanvasScaler>();

			RectTransform hudCurrent = (RectTransform)hud.transform;

			HudPosition tempHud = new HudPosition();
			switch (side)
			{
				case TutorialArrow.Side.Bottom:
					// Top and bottom use half the anchored y. Sides not listed in this switch
					// store no entry.
					tempHud.defaultPos = hudCurrent.anchoredPosition.y / 2 - scaler.referenceResolution.y / 2;
					tempHud.OffscreenPos =
						(hudCurrent.anchoredPosition.y / 2 - screen.sizeDelta.y / 2 - hudCurrent.anchoredPosition.y * 2);
					_hudPos.Add(hud.name, tempHud);
					break;
				case TutorialArrow.Side.Top:
					tempHud.defaultPos = hudCurrent.anchoredPosition.y / 2 + scaler.referenceResolution.y / 2;
					tempHud.OffscreenPos =
						(hudCurrent.anchoredPosition.y / 2 + screen.sizeDelta.y / 2 - hudCurrent.anchoredPosition.y * 2);
					_hudPos.Add(hud.name, tempHud);
					break;
				case TutorialArrow.Side.Left:
					tempHud.defaultPos = hudCurrent.anchoredPosition.x - scaler.referenceResolution.x / 2;
					tempHud.OffscreenPos =
						(hudCurrent.anchoredPosition.x - screen.sizeDelta.x / 2 - hudCurrent.anchoredPosition.x * 2);
					_hudPos.Add(hud.name, tempHud);
					break;
				case TutorialArrow.Side.Right:
					tempHud.defaultPos = hudCurrent.anchoredPosition.x + scaler.referenceResolution.x / 2;
					tempHud.OffscreenPos =
						(hudCurrent.anchoredPosition.x + screen.sizeDelta.x / 2 - hudCurrent.anchoredPosition.x * 2);
					_hudPos.Add(hud.name, tempHud);
					break;
				case TutorialArrow.Side.RigthRoot:
					tempHud.defaultPos = hudCurrent.anchoredPosition.x + scaler.referenceResolution.x / 2;
					tempHud.OffscreenPos = (hudCurrent.anchoredPosition.x + screen.sizeDelta.x / 2 + hudCurrent.sizeDelta.x);
					_hudPos.Add(hud.name, tempHud);
					break;
				case TutorialArrow.Side.TopRoot:
					// TopRoot needs at least one child; the offscreen position is the default
					// raised by twice that child's height.
					RectTransform child = ((RectTransform)hudCurrent.transform.GetChild(0)).GetComponent<RectTransform>();
					tempHud.defaultPos = hudCurrent.anchoredPosition.y + screen.sizeDelta.y / 2;
					tempHud.OffscreenPos = tempHud.defaultPos + child.sizeDelta.y * 2;
					_hudPos.Add(hud.name, tempHud);
					break;
			}
		}

		/// <summary>
		/// Returns 0 for a name that was never registered, otherwise the offscreen or default
		/// coordinate.
		/// </summary>
		public float GetHUDPosition(GameObject hud, bool hidePos = false)
		{
			if (!_hudPos.ContainsKey(hud.name))
				return 0;

			if (hidePos)
				return _hudPos[hud.name].OffscreenPos;
			return _hudPos[hud.name].defaultPos;
		}

		public UnityUISimpleButton GetCollectionsButton()
		{
			return m_BottomPanelController.GetCollectionsButton();
		}

		public UnityUISimpleButton GetFirstUpgradeButton()
		{
			return m_BottomPanelController.GetFirstUpgradeButton();
		}

		private void CheckRewardAdsStatus()
		{
			m_RewardAdsButton.gameObject.SetActive(false);
		}

		private void OnClickRewardAds()
		{
			// The first callback handles failure and the second handles success.
			AdsHelper.instance.ShowAndroidRewardAd("RewardCoinsHUD", PlayAdsFail, PlayAdsSuccess);
		}

		private void PlayAdsFail()
		{
			RenvevoManagerHint.EnqueueTask("激励视频播放失败");
		}

		/// <summary>
		/// Builds a reward with coin_icon set to 10, notifies the adapter, then shows it in the
		/// common reward window. Closing the window runs CheckRewardAdsStatus.
		/// </summary>
		private void PlayAdsSuccess()
		{
			Map.Store.Coins.Item.Reward temp = new Map.Store.Coins.Item.Reward();
			temp.coin_icon = 10;
			CommonRewardWindow window = DialogsManager.GetWindowReference<CommonRewardWindow>("CommonRewardWindow");
			RenvevoAdapter.instance.PlayRewardAdHUDSuccess();
			window.SetReward(temp, "观看视频奖励", () => { CheckRewardAdsStatus(); }, true);
		}

		/// <summary>
		/// One axis value per element: where it rests on screen and where it sits when hidden.
		/// </summary>
		private struct HudPosition
		{
			public float defaultPos;
			public float OffscreenPos;
		}
	}
}
