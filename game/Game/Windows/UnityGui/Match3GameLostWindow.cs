/*
 * Shows the match-3 lost window offered when the player runs out of moves. It lists the level
 * targets, sells a pack of extra moves for premium currency or for a reward ad, and handles
 * closing according to the quest type. Awake binds the buttons once, builds the coin panel tweens
 * that follow the window's show and hide, and sets up the side info. OnEnable re-runs
 * InitializeWindow on every showing to refresh the targets, the price tier and the coin count.
 * m_AdditionalStepsBoughtTimes carries over between showings: each purchase or ad reward raises
 * the tier, and closing or Clear resets it.
 */
using System;
using Adapters;
using Game;
using Game.Social;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Game.Windows.UnityGui
{
    public class Match3GameLostWindow : Match3GameFormattersWindow
    {
        /// <summary>
        /// Animation controller of this window; its show and hide callbacks start the coin panel
        /// tweens, and the close, retry and ad paths hide or reshow the window through it.
        /// </summary>
        [SerializeField] private WindowAnimationController m_windowFSM;
        /// <summary>
        /// Divider that is visible only while the second target formatter is visible.
        /// </summary>
        [SerializeField] private GameObject m_borderBetweenFormatters;
        [SerializeField] private UnityUISimpleButton m_addStepsButton;
        [SerializeField] private Text m_addStepsCostText;
        [SerializeField] private UnityUISimpleButton m_closeButton;
        /// <summary>
        /// Appears after the first close click in Finisher or GameEvent quests; the second click
        /// leaves the level.
        /// </summary>
        [SerializeField] private GameObject m_MotivationBlock;

        /// <summary>
        /// Root of the single and double bonus markers; hidden while no extra-step pack has been
        /// bought yet.
        /// </summary>
        [SerializeField] private GameObject m_BonusesRoot;
        [SerializeField] private GameObject m_SingleBonus;
        [SerializeField] private GameObject m_DoubleBonus;

        /// <summary>
        /// Close clicks since the last InitializeWindow; the count 1 shows the motivation block and
        /// the count 2 leaves to town.
        /// </summary>
        private int m_CloseButtonClicksCount = 0;

        /// <summary>
        /// Extra-step packs bought, by coins or by ad, since the last close or Clear;
        /// InitializeWindow maps 0, 1 and 2 or more to the first, second and third price tiers.
        /// </summary>
        private int m_AdditionalStepsBoughtTimes = 0;
        /// <summary>
        /// Per-step price of the current tier; the pack costs this value times
        /// GameConfig.m_additionStepsAmount.
        /// </summary>
        private int m_CurrentAdditionalStepCost = 0;
        /// <summary>
        /// Flags handed to ActivateAdditionalStepsBonus; InitializeWindow sets at most one of them,
        /// according to the tier.
        /// </summary>
        private bool m_DoActivateFirstAdditionalStepsBonus = false;
        private bool m_DoActivateSecondAdditionalStepsBonus = false;

        [SerializeField]
        private RectTransform _panelIcon;
        [SerializeField]
        private Text _coinsText;

        [SerializeField]
        private UnityUISimpleButton m_addStepsViewAd;

        [SerializeField]
        private GameObject iapSideInfoRoot;
        /// <summary>
        /// Found or created by InitIAPSideInfo during Awake; CheckIAPInfo initialises it on each
        /// enable.
        /// </summary>
        IAPSideInfoUnityUI iapSidInfo;

        /// <summary>
        /// Both positions are computed in Awake; only OffScreenPosition is applied there, to the
        /// coin panel.
        /// </summary>
        private Vector3 defaultPosition;
        private Vector3 OffScreenPosition;

        private void Awake()
        {
            // Buttons are bound only here, once; the view-ad button is rebound in InitializeWindow
            // instead.
            InitializeButtons();

            // Registers the coin panel with the HUD so GetHUDPosition can return its start, shown
            // and hidden X values.
            UguiHud hud = Map.Map.Instance.m_HUD;
            hud.CreateHUDPosition(_panelIcon.gameObject, TutorialArrow.Side.Left);

            // Places the panel at the HUD's X for it while keeping its current Y.
            _panelIcon.anchoredPosition = new Vector2(
                hud.GetHUDPosition(_panelIcon.gameObject),
                _panelIcon.anchoredPosition.y);

            // Both tweens are built once and restarted on each show or hide; each runs 0.45 s with
            // BackOut easing, the show tween moving to the X for flag false and the hide tween to
            // the X for flag true.
            var showCoins = Tween.Move(_panelIcon, 0.45f)
                .ToX(hud.GetHUDPosition(_panelIcon.gameObject, false))
                .Ease(Tween.EaseType.BackOut);

            var hideCoins = Tween.Move(_panelIcon, 0.45f)
                .ToX(hud.GetHUDPosition(_panelIcon.gameObject, true))
                .Ease(Tween.EaseType.BackOut);

            // The coin panel slides in and out at the same moment the window starts its own show
            // and hide animation.
            m_windowFSM.OnStartShowWindow = () => showCoins.RealTime.Start();
            m_windowFSM.OnStartHideWindow = () => hideCoins.RealTime.Start();

            // defaultPosition shifts the anchored X left by half the canvas reference width, and
            // OffScreenPosition moves it further left by twice the anchored X; for example,
            // anchored X 100 and reference width 1080 give -440, then -640.
            CanvasScaler canvasScaler = Main.Instance.map.m_uGuiCanvas.gameObject.GetComponent<CanvasScaler>();
            defaultPosition = new Vector2(_panelIcon.anchoredPosition.x - (canvasScaler.referenceResolution.x / 2), _panelIcon.position.y);
            OffScreenPosition = new Vector2(defaultPosition.x - (_panelIcon.anchoredPosition.x * 2), _panelIcon.position.y);
            _panelIcon.position = OffScreenPosition;

            // Runs after the panel setup and before the first OnEnable call uses iapSidInfo.
            InitIAPSideInfo();
        }

        private void OnEnable()
        {
            // Runs on every enable, so the price tier, bonus markers and coin text match the
            // purchases made before this showing.
            InitializeWindow();

            CheckIAPInfo();
        }

        private void IncreaseWindowShowTimes()
        {
            m_AdditionalStepsBoughtTimes++;
        }

        private void InitializeWindow()
        {
            // All formatters start hidden; only targets that exist and that InitializeFormatter
            // reports as visible are shown again.
            HideFormatters();

            m_borderBetweenFormatters.SetActive(false);

            TargetBase firstTarget =
                GameControllerBase.TargetController.GetTarget(TargetController.TargetType.Target1);
            TargetBase secondTarget =
                GameControllerBase.TargetController.GetTarget(TargetController.TargetType.Target2);
            // A level with neither target cannot be shown, so initialisation stops here with an
            // exception.
            if (firstTarget == null && secondTarget == null)
            {
                throw new NullReferenceException("No one target found.");
            }

            if (firstTarget != null)
            {
                m_firstTargetFormatter.Clear();
                // The override below decides visibility and also marks a target that is already
                // complete.
                m_firstTargetFormatter.gameObject.SetActive(InitializeFormatter(m_firstTargetFormatter, firstTarget));
            }

            if (secondTarget != null)
            {
                m_secondTargetFormatter.Clear();
                bool formatterVisible = InitializeFormatter(m_secondTargetFormatter, secondTarget);
                m_secondTargetFormatter.gameObject.SetActive(formatterVisible);
                // The divider follows the second formatter, so a window with one visible target
                // shows no divider.
                m_borderBetweenFormatters.SetActive(formatterVisible);
            }

            m_MotivationBlock.SetActive(false);
            // Resetting the counter means each new showing needs two more close clicks again in
            // Finisher and GameEvent quests.
            m_CloseButtonClicksCount = 0;

            // Picks the tier from earlier purchases; for example, after one purchase the
            // second-tier price applies, the single bonus marker shows, and only the first bonus
            // flag is set.
            if (m_AdditionalStepsBoughtTimes == 0)
            {
                m_BonusesRoot.SetActive(false);
                m_SingleBonus.SetActive(false);
                m_DoubleBonus.SetActive(false);

                m_CurrentAdditionalStepCost = GameConfig.m_oneStepCostFirstPurchase;
                m_DoActivateFirstAdditionalStepsBonus = false;
                m_DoActivateSecondAdditionalStepsBonus = false;
            }
            else if (m_AdditionalStepsBoughtTimes == 1)
            {
                m_BonusesRoot.SetActive(true);
                m_SingleBonus.SetActive(true);
                m_DoubleBonus.SetActive(false);

                m_CurrentAdditionalStepCost = GameConfig.m_oneStepCostSecondPurchase;
                m_DoActivateFirstAdditionalStepsBonus = true;
                m_DoActivateSecondAdditionalStepsBonus = false;
            }
            else if (m_AdditionalStepsBoughtTimes >= 2)
            {
                m_BonusesRoot.SetActive(true);
                m_SingleBonus.SetActive(false);
                m_DoubleBonus.SetActive(true);

                m_CurrentAdditionalStepCost = GameConfig.m_oneStepCostThirdAndFurtherPurchase;
                m_DoActivateFirstAdditionalStepsBonus = false;
                m_DoActivateSecondAdditionalStepsBonus = true;
            }

            // Shows the price of the whole pack; for example, a pack of 5 steps at a per-step cost
            // of 10 shows "50".
            m_addStepsCostText.text = (GameConfig.m_additionStepsAmount * m_CurrentAdditionalStepCost).ToString();

            _coinsText.text = State.player.PremiumCurrency.Val.ToString();


            // Hides the ad button and centres the buy button, then rebinds the ad button's click
            // for this showing.
            InitAddStepsViewAD();
            m_addStepsViewAd.NotFsmAction = () => OnClickBtnViewAd(false);
        }

        private void InitializeButtons()
        {
            // The first attempt passes false, which allows one trip to the store if coins run
            // short.
            m_addStepsButton.NotFsmAction = () => BuySteps(false);
            // Closing always costs energy through DecrementPlayerEnergy and resets the bought
            // count, so the next loss starts again at the first tier.
            m_closeButton.NotFsmAction = () =>
            {
                GameControllerBase.Instance.DecrementPlayerEnergy();
                m_AdditionalStepsBoughtTimes = 0;

                // In PlayLine quests the window hides; with infinite energy the result is sent and
                // the match restarts, otherwise the lost-life window opens and is told whether
                // energy is over.
                if (GameControllerBase.Instance.QuestType == QuestType.PlayLine)
                {
                    m_windowFSM.Hide(false, true);

                    if (State.player.energyState.IsEnergyInfinity)
                    {
                        GameControllerBase.Instance.SendLevelResult();
                        Main.Instance.synchronizer.RestartMatchGame();
                        return;
                    }

                    WindowAnimationController window =
                        DialogsManager.GetWindowFSMUnityUI("LostLiveWindow");

                    window.GetComponent<LostLiveWindow>().InitializeWindow(GameControllerBase.Instance.IsEnergyOver);

                    window.Show();
                }
                else if (GameControllerBase.Instance.QuestType == QuestType.Finisher
                         || GameControllerBase.Instance.QuestType == QuestType.GameEvent)
                {
                    // Quest types other than PlayLine, Finisher and GameEvent get only the energy
                    // decrement and the reset above.
                    m_CloseButtonClicksCount++;

                    if (m_CloseButtonClicksCount == 1)
                    {
                        m_MotivationBlock.SetActive(true);
                    }
                    else if (m_CloseButtonClicksCount == 2)
                    {
                        m_windowFSM.Hide(false, true);
                        GameControllerBase.Instance.OnBackToTownClick();
                    }
                }
            };
        }

        private void BuySteps(bool isRepeating)
        {
            int notEnoughSum;
            // TryBuy reports the missing amount through notEnoughSum when the balance is below the
            // pack price.
            bool canBuy = PurchaseManager.Instance.TryBuy(Game.Currency.CurrencyType.Premium,
                    m_CurrentAdditionalStepCost * GameConfig.m_additionStepsAmount, out notEnoughSum);

            if (!canBuy)
            {
                // On the first failure, BuySteps(true) is registered as this window's callback for
                // the premium buying cycle, and the store opens with the shortfall; if that retry
                // also fails, the window is shown again instead of reopening the store.
                if (!isRepeating)
                {
                    PurchaseManager.Instance.SetBuyingCycleForPremiumCurrency(m_windowFSM,
                        delegate { BuySteps(true); });

                    Map.Store.NoCoins.ShowWindow(notEnoughSum);
                }
                else
                {
                    m_windowFSM.Show();
                }
            }
            else
            {
                ByeStepsComplete();
            }
        }

        private void ByeStepsComplete()
        {
            // Order of grant: analytics, the tier counter, the added turns, the turn action, then
            // the bonus activation with the swap controller's Unlock as its callback.
            AnalyticsAdapter.AddBuySteps();

            // The tier rises now, but the bonus flags used below were set in InitializeWindow, so
            // the bonus matches the tier shown when the player bought.
            IncreaseWindowShowTimes();

            GameControllerBase.Instance.BuyTurns(GameConfig.m_additionStepsAmount);
            GameControllerBase.Instance.OnTurnAction(GameConfig.m_additionStepsAmount);

            SoundManager.PlaySFX("map_coins_use");

            MatchLogic.Instance.ActivateAdditionalStepsBonus(
                m_DoActivateFirstAdditionalStepsBonus,
                m_DoActivateSecondAdditionalStepsBonus,
                GameControllerBase.SwapElementsController.Unlock);
        }

        protected override bool InitializeFormatter(TargetUIFormatter formatter, TargetBase target)
        {
            // A formatter shown for a finished target also gets its complete state.
            bool visible = base.InitializeFormatter(formatter, target);

            if (visible && target.IsComplete())
            {
                formatter.Complete();
            }

            return visible;
        }

        public void Clear()
        {
            // Returns to the first tier without the energy cost that the close button applies.
            m_AdditionalStepsBoughtTimes = 0;
            m_CloseButtonClicksCount = 0;
            m_CurrentAdditionalStepCost = 0;
            m_DoActivateFirstAdditionalStepsBonus = false;
            m_DoActivateSecondAdditionalStepsBonus = false;
        }

        #region Add steps view ad
        
        private void InitAddStepsViewAD()
        {
            // Only false is passed in this class, so each showing starts with the ad button
            // hidden.
            SetAddStepsButtonsPosition(false);
        }

        //Отрабатываем смещение кнопок
        private void SetAddStepsButtonsPosition(bool _viewAdVisible)
        {
            // With the ad button visible, the buy button moves to local X -133 to make room;
            // otherwise it returns to X 0 and the ad button hides, keeping Y and Z either way.
            Vector3 pos = m_addStepsButton.transform.localPosition;
            if (_viewAdVisible)
            {
                m_addStepsViewAd.gameObject.SetActive(true);
                pos.x = -133;
            }
            else
            {
                m_addStepsViewAd.gameObject.SetActive(false);
                pos.x = 0;
            }
            m_addStepsButton.transform.localPosition = pos;
        }

        //Запуск рекламы
        private void OnClickBtnViewAd(bool _value)
        {
            // Windows stay locked while the ad runs; AdsClose and AdsGiven both unlock them.
            WindowsLocker.Lock();
            AdsHelper.instance.ShowRewardAd("panduolajiabushu_shipin", AdsClose, AdsGiven);
        }

        private void AdsClose()
        {
            WindowsLocker.Unlock();
            // After the ad closes, the ad button is hidden again.
            SetAddStepsButtonsPosition(false);
        }

        private void AdsGiven()
        {
            // Grants the same pack as ByeStepsComplete but costs no currency, hides the window
            // first, reports to RenvevoAdapter and plays no coin sound.
            WindowsLocker.Unlock();
            RenvevoAdapter.instance.PlayRewardAdBuyStepsSuccess();
            m_windowFSM.Hide(false, true);
            AnalyticsAdapter.AddBuySteps();
            IncreaseWindowShowTimes();
            GameControllerBase.Instance.BuyTurns(GameConfig.m_additionStepsAmount);
            GameControllerBase.Instance.OnTurnAction(GameConfig.m_additionStepsAmount);

            MatchLogic.Instance.ActivateAdditionalStepsBonus(
                m_DoActivateFirstAdditionalStepsBonus,
                m_DoActivateSecondAdditionalStepsBonus,
                GameControllerBase.SwapElementsController.Unlock);
        }

        void InitIAPSideInfo()
        {
            // Instantiates the side-info prefab only if the root is empty, so re-running Awake
            // does not add copies. When the root already has children, their side info is used.
            if(iapSideInfoRoot.transform.childCount == 0) {
                // The prefab loads from Resources and is parented under the root, with local
                // position and scale reset so it sits at the root's origin at its native size.
                GameObject go = Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Windows/UUI/IAPSideInfo")) as GameObject;
                go.transform.parent = iapSideInfoRoot.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                iapSidInfo = go.GetComponent<IAPSideInfoUnityUI>();
            }
            else {
                // includeInactive true finds the component even while the root is inactive, as
                // CheckIAPInfo may have left it.
                iapSidInfo = iapSideInfoRoot.GetComponentInChildren<IAPSideInfoUnityUI>(true);
            }
        }

        void CheckIAPInfo()
        {
            // The side info shows only when CheckLevel(13) passes; otherwise the root is hidden
            // and Init is skipped.
            if(!RenvevoAdapter.instance.CheckLevel(13)) {
                iapSideInfoRoot.SetActive(false);
                return;
            }
            iapSideInfoRoot.SetActive(true);

            iapSidInfo.Init(IAPLinkFileType.LostWin);

        }
        #endregion
    }
}
