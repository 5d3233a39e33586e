/*
 * A singleton reward window shown at the end of a Match-3 level. It shows magic dust, a star or
 * both, offers rewarded ads, then flies reward icons into HUD counters before going back to town
 * or on to the next level. Instance loads the window through DialogsManager on first use and
 * caches it together with its animation controller, which Start then uses to slide the HUD panel
 * in and out. Initialize must run before either click handler: it stores the reward amount, picks
 * the layout and the rewards to fly, and chooses dialog or tap-to-continue mode. Both click
 * handlers go through CreateFlyReward, which counts finished flights in FlyEnd and runs the
 * completion action after the last one.
 */
using System;
using static Analytics;
using Game;
using Game.Social;
using Game.Windows.UnityGui;
using JetBrains.Annotations;
using MatchGame;
using Newtonsoft.Json;
using Quests;
using static Tween;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace uGui.M3
{
    public class M3RewardGameWindow : MonoBehaviour
    {
        private M3RewardGameWindow()
        {
        }

        private static M3RewardGameWindow _instance;
        public static M3RewardGameWindow Instance
        {
            get
            {
                // Loading through this getter also sets the static _animationController, which
                // Start relies on, so the window has to be obtained via Instance before Start
                // runs.
                if(_instance != null)
                    return _instance;
                _animationController = DialogsManager.GetWindowFSMUnityUI("RenvevoM3RewardGameWindow", "Match3/");
                _instance = _animationController.GetComponent<M3RewardGameWindow>();
                return _instance;
            }
        }
        private static WindowAnimationController _animationController;

        [SerializeField] private UnityUISimpleButton _renvevoAdsButton;
        /// <summary>
        /// Set to true only after a successful double-magic-dust ad; Start and each Initialize call
        /// reset it.
        /// </summary>
        private bool doubleMagicDust;
        private int magicDustAmount;
        private RewardWindowType rewardType;
        
        [Header("Only Star Reward")]
        [SerializeField, Tooltip("Root star object")] private GameObject _starObject;

        [Header("Only Magic Dust Reward")] 
        [SerializeField, Tooltip("Root magic dust object")] private GameObject _magicDustObject;
        [SerializeField, Tooltip("Magic dust text")] private Text _magicDustCountText;

        [Header("Star And Magic Dust Reward")] 
        [SerializeField, Tooltip("Root star and magic dust object")] private GameObject _starAndMagicDustObject;
        [SerializeField, Tooltip("Magic dust text")] private Text _magicDustCountWithStarText;

        [Space]
        [SerializeField, Tooltip("Root dialog box")] private GameObject _dialogGameObject;

        [Space]
        [SerializeField] private GameObject _tapToContinueText;

        [Space]
        [SerializeField, Tooltip("Next level number text")] private Text _nextLevelText;

        [Header("For ads")]
        [SerializeField, Tooltip("ID rewards from ads config")] private string AdsRewardID = "M3";

        [SerializeField, Tooltip("reward panel")] private RectTransform _panelHud;

        /// <summary>
        /// The code uses fixed indexes: 0 is magic dust (game currency), 1 is quest stars, 2 is
        /// premium currency and 3 is energy, so at least four entries are required.
        /// </summary>
        [SerializeField, Tooltip("rewards are configured in the inspector")] private RewardParam[] _flyRewardsParams;

        [Tooltip("The rewards that will be created and fly")]
        private RewardParam[] _createReward;
        [SerializeField]
        private Transform _windowTitle;
        
        [SerializeField, Tooltip("We change positions for awards so that they are in the center")]
        private Transform[] _gameObjectsPosition;

        private string _nextLevel;

        private Base _hideCoins;
        private Base _showCoins;

        [SerializeField]
        private Animator _starAnimator;

        [SerializeField]
        private Map.EnergyTimerCounter _energyTimer;
        private int _questStarsVal;
        private int _gameCurrencyVal;
        /// <summary>
        /// Becomes true once a reward starts flying and blocks further button clicks; Initialize
        /// clears it.
        /// </summary>
        private bool isFly;
        private int currentEnergy;
        private RectTransform _mainRect;
        /// <summary>
        /// Vertical offset chosen per reward type in Initialize(type) and applied by ChangePostion.
        /// </summary>
        private float _newPosY;

        [SerializeField]
        private UnityEngine.UI.Button _adsButton;

        [SerializeField]
        private GameObject _adsPanel;

        [SerializeField]
        private GameObject _characterGameObject;
        [SerializeField, Tooltip("reward Count")]
        private Text _adsCount;

        [SerializeField, Tooltip("reward icon")]
        private Image _adsRewardIcon;

        [Serializable]
        public struct RewardParam
        {
            public Map.Prizes.M3Reward Prize;
            public RectTransform Target;
            public RectTransform[] StartPosition;
            public CustomCounter CustomCounter;
            public bool UseCustomSettings;
            public RewardWindowType _type;
        }

        private void Start()
        {
            _mainRect = Main.Instance.map.m_uGuiCanvas.GetComponent<RectTransform>();
            doubleMagicDust = false;
            UguiHud hud = Map.Map.Instance.m_HUD;
            // The panel is registered with the HUD and set to the hidden Y at once, so the show
            // tween slides it in from off screen.
            hud.CreateHUDPosition(_panelHud.gameObject, TutorialArrow.Side.TopRoot);
            _panelHud.anchoredPosition = new Vector2(_panelHud.anchoredPosition.x,
                hud.GetHUDPosition(_panelHud.gameObject, true));
            _showCoins = Tween.Move(_panelHud, 0.45f, 0f).ToY(hud.GetHUDPosition(_panelHud.gameObject, false))
                .Ease(EaseType.BackOut);
            _hideCoins = Tween.Move(_panelHud, 0.45f, 0f).ToY(hud.GetHUDPosition(_panelHud.gameObject, true))
                .Ease(EaseType.BackOut);

            _animationController.OnStartShowWindow = () => _showCoins.RealTime.Start();
            _animationController.OnStartHideWindow = () => _hideCoins.RealTime.Start();
            
            // These are snapshots of the starting balances; CreateFlyReward adds the level's
            // rewards to these copies so the counters animate up to the new totals.
            _gameCurrencyVal = State.player.GameCurrency.Val;
            _questStarsVal = State.player.QuestStars.Val;
            
            _flyRewardsParams[2].CustomCounter.m_label.text = Game.State.player.PremiumCurrency.Val.ToString();
            _flyRewardsParams[0].CustomCounter.m_label.text = _gameCurrencyVal.ToString();
            _flyRewardsParams[1].CustomCounter.m_label.text = _questStarsVal.ToString();
            
            // The parent of the tap-to-continue text is hidden while the ad plays and restored in
            // all three callbacks; only the first callback also applies the ad bonus and shows the
            // character again when the dialog is active.
            _adsButton.onClick.AddListener(() =>
            {
                _tapToContinueText.transform.parent.gameObject.SetActive(false);
                AdsController.Instance.ShowRewardedAd(() =>
                {
                    _characterGameObject.SetActive(_dialogGameObject.activeInHierarchy);
                    _tapToContinueText.transform.parent.gameObject.SetActive(true);

                    AdsController.Instance.BonusApply();
                }, () =>
                {
                    _tapToContinueText.transform.parent.gameObject.SetActive(true);

                }, () =>
                {
                    _tapToContinueText.transform.parent.gameObject.SetActive(true);
                });
            });

            _renvevoAdsButton.NotFsmAction = () =>
            {
                OnClickRewardAds();
            };
        }

        public void Initialize(RewardWindowType type, string value, bool showDilog, bool showTapToContinue)
        {
            rewardType = type;
            // int.Parse throws on non-numeric text; for a value of "15" the amount is 15, and the
            // labels show 30 after a doubling ad.
            magicDustAmount = int.Parse(value);
            doubleMagicDust = false;
            _magicDustCountText.text = value;
            _magicDustCountWithStarText.text = value;

            _nextLevel = Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager.GetNextLevelId(GameControllerBase.Instance.m_levelID);
            _flyRewardsParams[2].CustomCounter.m_label.text = Game.State.player.PremiumCurrency.Val.ToString();

            currentEnergy = Game.State.player.energyState.GetCurrentEnergy();
            _flyRewardsParams[3].CustomCounter.SetValue(currentEnergy);
            (_flyRewardsParams[0].Target).transform.parent.gameObject.SetActive(GameControllerBase.TutorialController.IsCalculatePoints());
            
            // All three layouts are hidden first, and Initialize(type) then turns on the one that
            // matches the reward.
            _magicDustObject.SetActive(false);
            _starObject.SetActive(false);
            _starAndMagicDustObject.SetActive(false);

            AdsRewardsSettings();
            
            Initialize(type);
            isFly = false;
            
            // With a dialog requested and a next level, the dialog shows without moving anything;
            // when tap-to-continue is requested or no next level exists, the prompt shows and
            // positions move; otherwise the dialog shows and positions move. The ads panel shows
            // only when an ad is ready and the quest type is neither Finisher nor GameEvent.
            if (showDilog && !String.IsNullOrEmpty(_nextLevel))
            {
                _tapToContinueText.SetActive(false);
                _dialogGameObject.SetActive(true);
                _adsPanel.SetActive(AdsController.Instance.IsReady() && GameControllerBase.Instance.QuestType != QuestType.Finisher && GameControllerBase.Instance.QuestType != QuestType.GameEvent);
                _characterGameObject.SetActive(true);
                ChangePostion(false);
            }
            else if (showTapToContinue || String.IsNullOrEmpty(_nextLevel))
            {
                _dialogGameObject.SetActive(false);
                _tapToContinueText.SetActive(true);
                _adsPanel.SetActive(AdsController.Instance.IsReady() && GameControllerBase.Instance.QuestType != QuestType.Finisher && GameControllerBase.Instance.QuestType != QuestType.GameEvent);
                _characterGameObject.SetActive(AdsController.Instance.IsReady() && GameControllerBase.Instance.QuestType != QuestType.Finisher && GameControllerBase.Instance.QuestType != QuestType.GameEvent);
                ChangePostion(true);
            }
            else
            {
                _tapToContinueText.SetActive(false);
                _dialogGameObject.SetActive(true);
                _adsPanel.SetActive(AdsController.Instance.IsReady() && GameControllerBase.Instance.QuestType != QuestType.Finisher && GameControllerBase.Instance.QuestType != QuestType.GameEvent);
                _characterGameObject.SetActive(true);
                ChangePostion(true);
            }
            AdsController.Instance.SetAnalyticsStart(GameControllerBase.Instance.m_levelID, AdsController.Instance.IsReady());
            
            CheckRenvevoAds();
        }
        
        private void CheckRenvevoAds()
        {
            // Whenever the window is initialized, the double-magic-dust button is switched off.
            _renvevoAdsButton.gameObject.SetActive(false);
        }

        private void OnClickRewardAds()
        {
            Debug.Log("====>>Play DoubleMagicDust Ads");
            // The window's canvas is turned off while the ad plays and turned back on in both
            // callbacks; the failure callback is passed before the success callback.
            _animationController.GetComponent<Canvas>().enabled = false;
            AdsHelper.instance.ShowAndroidRewardAd("RewardDoubleMagicDust",PlayAdsFail ,PlayAdsSuccess);
        }
        
        private void PlayAdsFail()
        {
            _animationController.GetComponent<Canvas>().enabled = true;
            RenvevoManagerHint.EnqueueTask("激励视频播放失败");
        }
        
        private void PlayAdsSuccess()
        {
            _animationController.GetComponent<Canvas>().enabled = true;
            _renvevoAdsButton.gameObject.SetActive(false);
            RenvevoAdapter.instance.PlayRewardAdDoubleMagicDustSuccess();
            // The doubled flag is read later by CreateFlyReward; the labels show twice the stored
            // amount, so 15 becomes 30.
            doubleMagicDust = true;
            _magicDustCountText.text = (magicDustAmount * 2).ToString();
            _magicDustCountWithStarText.text = (magicDustAmount * 2).ToString();
        }

        private void AdsRewardsSettings()
        {
            AdsController.Instance.SetID(AdsRewardID);

            string count = string.Empty;

            // GetRewardSetting returns the icon name and gives the count through its out
            // parameter; the sprite is loaded from the Prizes folder under Resources.
            string image = AdsController.Instance.GetRewardSetting(out count);

            _adsRewardIcon.sprite = UnityEngine.Resources.Load<Sprite>(string.Format("Prizes/{0}", image));
            _adsCount.text = count;
        }

        

        /// <summary>
        /// Only the Y of each listed object is replaced by _newPosY, and the title moves by half
        /// that amount relative to where it is now; for StarAndMagicDust (-35) the title drops by
        /// 17.5.
        /// </summary>
        private void ChangePostion(bool toChange)
        {
            if( toChange == false)
                return;
            
            for(int i = 0; i < _gameObjectsPosition.Length; i++)
                _gameObjectsPosition[i].localPosition = new Vector3(_gameObjectsPosition[i].localPosition.x, _newPosY);
            _windowTitle.localPosition = new Vector3(_windowTitle.localPosition.x, _windowTitle.localPosition.y + 
            _newPosY/2);
        }

        private void Initialize(RewardWindowType type)
        {
            // None turns on no layout; an unlisted value throws ArgumentOutOfRangeException.
            switch (type)
            {
                case RewardWindowType.None:
                    break;
                case RewardWindowType.MagicDust:
                    // Custom settings make CreateFlyReward start the magic dust flight from
                    // StartPosition[1] instead of StartPosition[0].
                    _flyRewardsParams[0].UseCustomSettings = true;
                    _createReward = new[]
                    {
                        _flyRewardsParams[0]
                    };
                    _newPosY = -72f;
                    _magicDustObject.SetActive(true);
                    break;
                case RewardWindowType.Star:
                    _createReward = new[]
                    {
                        _flyRewardsParams[1]
                    };
                    _starObject.SetActive(true);
                    _newPosY = -72f;
                    break;
                case RewardWindowType.StarAndMagicDust:
                    _createReward = new[]
                    {
                        _flyRewardsParams[0], _flyRewardsParams[1]
                    };
                    _newPosY = -35f;
                    _starAndMagicDustObject.SetActive(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        [UsedImplicitly]
        public void ReturnToTownClick()
        {
            // Once flights have started, further clicks are ignored, so the completion action runs
            // at most once per Initialize.
            if (isFly) return;
            _characterGameObject.SetActive(false);
            CreateFlyReward(() =>
            {
                GameControllerBase.Instance.OnBackToTownClick();
                Singleton<EnergyTimer>.Instance.Unsubscribe(_energyTimer);
            });
        }

        [UsedImplicitly]
        public void RunNextLevelClick()
        {
            if (isFly) return;
            // The next level's parameters are set before the flight, and the restart runs only
            // after the last reward lands.
            MatchGame.GameController.MatchParams = GetNextLevelParam();
            MatchGame.GameController.InitFromTown(MatchGame.GameController.MatchParams);
            _characterGameObject.SetActive(false);
            CreateFlyReward(Main.Instance.synchronizer.RestartMatchGame);
        }

        private LoadMatch3Game GetNextLevelParam()
        {
            QuestLevel nextLevel =Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager.GetLevelFromConfig(_nextLevel);
            Quests.GameQuestsSingleton.Instance.QuestsManager.SendStartGameAnalytic(CityEventCategory.ContinueGame,
                _nextLevel);
            LoadMatch3Game nextLevelParameters = new LoadMatch3Game
            {
                LevelPath = _nextLevel,
                Number = GameQuestsSingleton.Instance.QuestsManager.GetLevelNumber(_nextLevel),
                m_BlueElementLevel = MatchGame.GameController.MatchParams.m_BlueElementLevel,
                m_GreenElementLevel = MatchGame.GameController.MatchParams.m_GreenElementLevel,
                m_RedElementLevel = MatchGame.GameController.MatchParams.m_RedElementLevel,
                m_YellowElementLevel = MatchGame.GameController.MatchParams.m_YellowElementLevel,
                m_BlackElementLevel = MatchGame.GameController.MatchParams.m_BlackElementLevel,
                m_WhiteElementLevel = MatchGame.GameController.MatchParams.m_WhiteElementLevel,
                QuestType = GameControllerBase.Instance.QuestType,
                EventId = GameController.MatchParams.EventId,
                LevelIndex = GameController.MatchParams.LevelIndex + 1,
                Stars = nextLevel.Stars,
                ShowExitToTownButton = nextLevel.ExitToTownButton,
                ShowPlayNextLevelButton = nextLevel.PlayNextLevelButton
            };
            return nextLevelParameters;
        }

        private void CreateFlyReward(Action complete)
        {
            _starAnimator.SetTrigger("Hide_Star");
            _magicDustObject.SetActive(false);
            _renvevoAdsButton.gameObject.SetActive(false);
            // The level's stars are added to the snapshot so the star counter counts up to the new
            // total.
            _questStarsVal += GameController.MatchParams.Stars;

            int magicDust = GameControllerBase.Instance.ReceivedGameCurrency;
            // When doubled, the flying counter counts up by twice ReceivedGameCurrency, and
            // State.current.GameCurrency has magicDustAmount added; for example, with 15 received
            // and an amount of 15, the counter rises by 30 and the state rises by 15.
            if (doubleMagicDust == true)
            {
                magicDust = magicDust * 2;
                Game.State.current.GameCurrency = Game.State.current.GameCurrency + magicDustAmount;
            }
            _gameCurrencyVal += magicDust;

            _flyRewardsParams[2].CustomCounter.m_label.text = Game.State.player.PremiumCurrency.Val.ToString();

            int value = 0;
            // With nothing to fly, the window hides and the completion action runs at once.
            if (_createReward.Length == 0)
            {
                _animationController.Hide(false, true);
                complete();
            }
            _dialogGameObject.SetActive(false);

            int rewardsCount = _createReward.Length;

            // Each reward is spawned under this window at its start position and sent to its HUD
            // target; when it arrives, its counter is given the new total, and FlyEnd runs when
            // that counter finishes.
            for (int i = 0; i < _createReward.Length; i++)
            {
                var startPos = _createReward[i].UseCustomSettings == false ? 0 : 1;
                Map.Prizes.M3Reward go = Object.Instantiate(_createReward[i].Prize, _createReward[i].StartPosition[startPos].position, Quaternion.identity, transform);
                go.SetTarget(_createReward[i].Target, _createReward[i].Target, _createReward[i].StartPosition[startPos].position, transform, _createReward[i].UseCustomSettings);
                go.Collect();
                isFly = true;
                // Copying i gives each completion lambda its own index instead of the loop
                // variable.
                int index = i;
                go.complete += () =>
                {
                    // MagicDust entries count up to the game currency total, and every other entry
                    // counts up to the star total.
                    value = (_createReward[index]._type == RewardWindowType.MagicDust) ? _gameCurrencyVal : _questStarsVal;
                    _createReward[index].CustomCounter.SetValue(value);
                    
                    // One rewardsCount variable is shared by all the closures and overwritten with
                    // what FlyEnd returns; with two rewards, the first landing leaves 1 and the
                    // second reaches 0 and finishes.
                    _createReward[index].CustomCounter.completeAction += () => { rewardsCount = FlyEnd(complete, rewardsCount); };
                };
            }
        }

        private void Update()
        {
            // Energy is polled every frame, and the counter is updated only when the value has
            // changed.
            if (currentEnergy != Game.State.player.energyState.GetCurrentEnergy())
            {
                currentEnergy = Game.State.player.energyState.GetCurrentEnergy();
                _flyRewardsParams[3].CustomCounter.SetValue(currentEnergy);
            }
        }

        /// <summary>
        /// The decremented count is returned so the shared caller variable keeps track; when it
        /// reaches zero, the window hides and the completion action runs.
        /// </summary>
        private int FlyEnd(Action complete, int rewardsCount)
        {
            rewardsCount--;
            if (rewardsCount == 0)
            {
                _animationController.Hide(false, true);
                complete();
            }
            return rewardsCount;
        }
    }
}
