/*
 * Shows the building currently selected on the map: its icon, localized name and description, and
 * prestige value. While the building is being upgraded, it also shows a countdown, a progress bar
 * and a premium-coin price for finishing at once. OnEnable reads the selection from the map's
 * object controller and builds the icon if none is held, and OnDisable clears that icon and resets
 * the texts, so each opening rebuilds it. Update throttles against UpdatePerSecons, refreshes the
 * time, price and slider, and stores the price in _coinsToSpeedUp for the button handler set up in
 * Awake to charge.
 */
using UnityEngine;
using UnityEngine.UI;
using Quests;
using I2.Loc;
using Game;
using Game.Windows.UnityGui;

namespace Map.UnityGui
{
	/// <summary>
	/// Script for window with information about building.
	/// </summary>
	public class BuildInformationUUI : MonoBehaviour
    {
        [Tooltip("Отображает на окне название здания.")]
        [SerializeField] private Localize Title;
        [Tooltip("Отображает на окне описание здания.")]
        [SerializeField] private Localize Description;
        [Tooltip("Отображает на окне величину престижа здания.")]
        [SerializeField] private Text PrestigePoints;
        [Tooltip("Отображает на окне величину престижа здания, если оно соединено дорогой с домом игрока.")]
        [SerializeField] private Text PrestigePointsX2;

        [Tooltip("Отображает на окне оставшееся время до окончания постройки.")]
        [SerializeField] private Localize TimeLeftText;
        [Tooltip("Необходим для отображает на окне эконки здания.")]
        [SerializeField] private RectTransform Icon;
        [Tooltip("Контент, по улучшению здания.")]
        [SerializeField] private GameObject SpeedUpContent;
        [Tooltip("Отображат кол-во монет.")]
        [SerializeField] private Text SpeedUpCoins;
        [Tooltip("Отображает на окне оставшееся время до окончания постройки формате - чч:мм:сс")]
        [SerializeField] private Text TimeLeftValue;
        [SerializeField] private Slider TimeLeftSlide;
        [Tooltip("Кнопка, на которую по клику происходит улучшение здания.")]
        [SerializeField] private UnityUISimpleButton SpeedUpButton;

        private MapObjectIcon m_mapObjectIcon;
        /// <summary>
        /// Threshold in seconds compared with the accumulated _count in Update; until _count
        /// reaches it, Update returns without refreshing, and the default of 0 lets every frame
        /// refresh.
        /// </summary>
        public float UpdatePerSecons { get; set; }

        private MapObject _building;
        /// <summary>
        /// Premium-coin price last computed by Update from the remaining upgrade time; the speed-up
        /// click compares it with the player's premium currency and subtracts it, and it stays 0
        /// until Update has run during an upgrade.
        /// </summary>
        private SafeInt _coinsToSpeedUp;

        /// <summary>
        /// Seconds accumulated from Time.deltaTime and compared with UpdatePerSecons.
        /// </summary>
        private float _count = 0;

        [SerializeField]
        private Image _background;
        private void Awake()
        {
            _coinsToSpeedUp = new SafeInt(0);
            
            // Pays for and finishes an upgrade in progress, then separately finishes a demolition
            // in progress, then fires the tutorial speed-up signal unless the currency check
            // returned early.
            SpeedUpButton.NotFsmAction += () =>
            {
                if(_building == null)
                    return;
                
                //if we speedup upgrade
                if (_building.upgrade.Upgrading())
                {
                    // Not enough premium currency: a warning is logged and the upgrade keeps
                    // running, and the tutorial signal below is skipped too. With 40 coins and a
                    // price of 50, nothing is spent.
                    if (Game.State.current.PremiumCurrency.Val < _coinsToSpeedUp.Val)
                    {
                        Debug.LogWarning("Здесь должно вызыватся окно нехватки монет!");
                        return;
                    }
                    Game.State.current.PremiumCurrency -= _coinsToSpeedUp;
                    _building.upgrade.FinishNow();
                    SoundManager.PlaySFX("map_coins_use");
                }
                    
                // Checked independently of the upgrade branch, and finished with no charge.
                if(_building.destroy.Destroying())
                    _building.destroy.FinishNow();
                
                Tutorial.Trigger(Tutorial.Signal.Speedup); // for tut
            };
        }

        private void Update()
        {
            _count += Time.deltaTime;
            if (_count < UpdatePerSecons)
                return;

            // Only upgrades drive the countdown; during a demolition or when idle, the texts are
            // left as they were.
            if(_building == null || !_building.upgrade.Upgrading())
                return;
            
            // Remaining time in whole seconds, rounded: EndTime 1000.6 and RealTime 990.2 give
            // 10.4, which becomes 10.
            int leftTime = Mathf.RoundToInt((float)(_building.upgrade.EndTime - Game.State.current.RealTime));
            
            // Price comes from the next level's cost for the rounded remaining seconds; this is
            // the amount the button charges.
            _coinsToSpeedUp = _building.GetNextLevel().cost.LastTimeToCoins(leftTime);
            
            TimeLeftValue.text = Misc.LeftTimeToString(leftTime);
            SpeedUpCoins.text = _coinsToSpeedUp.Val.ToString();
            
            // Progress is elapsed time over total upgrade time: StartTime 900, EndTime 1000 and
            // RealTime 950 give 50/100 = 0.5 on the slider.
            float totalTime = (float)(_building.upgrade.EndTime - _building.upgrade.StartTime);
            float curTime = (float)(Game.State.current.RealTime - _building.upgrade.StartTime);
            TimeLeftSlide.value = curTime / totalTime;
            
            // Once the rounded remaining time reaches 0, the speed-up content and button are
            // hidden.
            if(leftTime == 0)
                ShowSpeedUpStuff(false);
        }

        private void OnEnable()
        {
            // Must be non-null, because the lines below read its upgrade state and levels without
            // checks.
            _building = Singleton<Game.Main>.Instance.map.MapObjectsController.selectedObject;
            
            // Built only when no icon is held; during an upgrade it shows the level being built,
            // otherwise the current level.
            if (m_mapObjectIcon == null)
            {
                int mapObjectLevel = _building.upgrade.Upgrading() ? _building.GetNextLevel().level : _building.currentLevel.level;
                m_mapObjectIcon = MapObjectIcon.CreateIconDublicate(_building, mapObjectLevel, Icon);
                MapObjectIcon.Resize(m_mapObjectIcon, _background, 2.0f, 0f);

                ShowSpeedUpStuff(_building.upgrade.Upgrading());
            }
            
            Description.SetTerm(_building.DescriptionTerm);
            Title.SetTerm(_building.NameTerm);
			
            // With prestige, only the X2 block is shown, filled with either the doubled or the
            // plain value; the plain block is hidden in both branches.
            if(_building.currentLevel.cost.prestige.Val > 0)
            {
                PrestigePointsX2.transform.parent.gameObject.SetActive(true);
                PrestigePoints.transform.parent.gameObject.SetActive(false);
                
                int price = 0;
                // A road connection doubles prestige except for the player's own house, so 15
                // prestige when connected shows 30.
                if (_building.connect.IsConnected && _building.identifier != "b_playerHouse")
                    price = _building.currentLevel.cost.prestige.Val * 2;
                else
                    price = _building.currentLevel.cost.prestige.Val;

                PrestigePointsX2.text =price.ToString();
            }
            else
            {
                PrestigePoints.transform.parent.gameObject.SetActive(false);
                PrestigePointsX2.transform.parent.gameObject.SetActive(false);
            }
        }

		private void OnDisable()
		{
			// Releases the icon and resets the texts so the next OnEnable builds everything anew.
			MapObjectIcon.ClearIcon(m_mapObjectIcon);
			m_mapObjectIcon = null;
			Title.gameObject.GetComponent<Text>().text = "[None title]";
			Description.gameObject.GetComponent<Text>().text = "" + LocalizationManager.GetTermTranslation("alert_no_description");
		}

        private void ShowSpeedUpStuff(bool isActive)
        {
            SpeedUpContent.SetActive(isActive);            
            SpeedUpButton.gameObject.SetActive(isActive);
        }
    }

}
