/*
 * Drives the row of context buttons along the bottom of the map HUD, showing and wiring only those
 * that fit the currently selected map object or location. Init stores the HUD and map and attaches
 * click handlers once, and each handler reads the map's selected object at click time rather than
 * capturing it. On a building selection CheckButtonsOnBuildingSelected shows buttons from the
 * object's state, tutorial flags and quest progress, and it clones the first upgrade and skin
 * buttons when there are several choices. Hide animates everything out and trims those cloned
 * lists back to their single template, which the next selection relies on. Purchases go through
 * Cost, with fallbacks to currency-shortage windows and analytics hashtables sent on success.
 */
using System;
using System.Collections.Generic;
using static Game.Currency;
using Game.Cutscenes;
using Game.Social;
using I2.Loc;
using Map;
using Map.Store;
using Quests;
using UnityEngine;
using Map.Prizes;
using Map.Buildings;

namespace Game.Windows.UnityGui
{
    /// <summary>
    /// Unity component that owns the bottom-panel buttons; Init must run before any button is
    /// clicked, because every handler dereferences the map and HUD fields it sets.
    /// </summary>
    public class BottomPanelController : MonoBehaviour
    {
        [Header("Simple building's buttons")]
        [Tooltip("Кнопка перехода в окно академии.")]
        [SerializeField]
        private UnityUIAnimatedButton m_AcademyButton;

        [Tooltip("Кнопка перехода в окно информации о здании.")]
        [SerializeField]
        private UnityUIAnimatedButton m_InfoButton;

        [Tooltip("Кнопка перехода в окно лаборатории.")]
        [SerializeField]
        private UnityUIAnimatedButton m_LaboratoryButton;

        [Tooltip("Кнопка перехода в окно коллекций.")]
        [SerializeField]
        private UnityUIAnimatedButton m_CollectionsButton;

        [Tooltip("Кнопка перехода в окно библиотеки.")]
        [SerializeField]
        private UnityUIAnimatedButton m_LibraryButton;

        [Tooltip("Кнопка уничтожения объекта на карте.")]
        [SerializeField]
        private UnityUIButtonWithPrice m_DestroyButton;

        [Tooltip("Кнопка ускорения постройки здания.")]
        [SerializeField]
        private UnityUIButtonWithPrice m_SpeedUpButton;

        [Tooltip("Кнопка сбора ресурсов из огорода.")]
        [SerializeField]
        private UnityUIButtonWithPrice m_GardenButton;

        [Tooltip("Кнопка отмены постройки здания.")]
        [SerializeField]
        private UnityUIAnimatedButton m_CancelButton;

        [Tooltip("Кнопка изменения скина элемента")]
        [SerializeField]
        private UnityUIAnimatedButton m_ChangeElementSkinButton;

        /// <summary>
        /// Public instead of SerializeField, but Unity still serializes public fields, so the
        /// inspector reference is set the same way as the private buttons.
        /// </summary>
        [Tooltip("Кнопка дейли бонуса")]
        public UnityUIAnimatedButton m_DailyButton;

        [Tooltip("Кнопка перехода в окно паззла")]
        public UnityUIAnimatedButton m_PuzzleButton;

        /// <summary>
        /// Index 0 is the scene-assigned template; CheckButtonsOnBuildingSelected appends clones
        /// for extra upgrade choices and Hide removes them again, so between selections the list
        /// should hold just the template.
        /// </summary>
        [Tooltip("Кнопки ремонта или улучшения здания.")]
        [SerializeField]
        private List<UnityUIButtonWithPrice> m_UpgradeButtons;

        /// <summary>
        /// Same template-plus-clones scheme as m_UpgradeButtons, used for alternative skins of the
        /// selected object.
        /// </summary>
        [Tooltip("Кнопки изменения скина здания.")]
        [SerializeField]
        private List<UnityUIButtonWithPrice> m_ChangeSkinButtons;

        [Tooltip("Кнопка поворота постройки декорации.")]
        [SerializeField]
        private UnityUIAnimatedButton m_RotateButton;

		[Tooltip("decoration button")]
		[SerializeField]
		private UnityUIAnimatedButton m_decorationButton;
        

        /// <summary>
        /// Window controllers resolved by name through DialogsManager on first click and cached;
        /// each handler re-resolves while the field is still null, so a failed lookup is retried on
        /// the next click.
        /// </summary>
        private WindowAnimationController _academyWindowFsm;
        private WindowAnimationController _buildingInfoWindowFsm;
        private WindowAnimationController _locationInfoWindowFsm;
        private WindowAnimationController _laboratoryWindowFsm;
        private WindowAnimationController _collectionsWindowFsm;
        private WindowAnimationController _libraryWindowFsm;
        private WindowAnimationController _changeElementsSkinWindowFsm;
        private WindowAnimationController _cancelWindowFsm;
        private WindowAnimationController _upgradeWindowFsm;
        private WindowAnimationController _puzzleWindowFsm;
        private WindowAnimationController _buildingsStoreWindowFsm;

        /// <summary>
        /// Set only by Init; every handler reads MapObjectsController.selectedObject through this
        /// at click time.
        /// </summary>
        private Map.Map m_Map;
        private UguiHud m_Hud;

        /// <summary>
        /// Entry point: stores the HUD and map, then attaches all static click handlers; calling it
        /// again replaces the handlers rather than adding to them, since they are assigned with =.
        /// </summary>
        public void Init(UguiHud hud, Map.Map map)
        {
            m_Hud = hud;
            m_Map = map;
            InitButtons();
        }

        /// <summary>
        /// Attaches one NotFsmAction per fixed button; the garden, upgrade and skin buttons get
        /// their handlers later, per selection, because those depend on the chosen object.
        /// </summary>
        private void InitButtons()
        {
            // Lazily fetches the AcademyWindow controller and shows it with 0.43; if the lookup
            // returns null nothing is shown.
            m_AcademyButton.NotFsmAction = () =>
            {
                if (_academyWindowFsm == null)
                {
                    _academyWindowFsm = DialogsManager.GetWindowFSMUnityUI("AcademyWindow");
                }

                if (_academyWindowFsm != null)
                {
                    _academyWindowFsm.Show(0.43f);
                }
            };

            // A selected map object takes precedence over a selected location: the building info
            // window opens when an object is selected, otherwise the location info window if a
            // location is selected, and nothing happens when neither is.
            m_InfoButton.NotFsmAction = () =>
            {
                 if (m_Map.MapObjectsController.selectedObject != null)
                {
                    if (_buildingInfoWindowFsm == null)
                        _buildingInfoWindowFsm = DialogsManager.GetWindowFSMUnityUI("BuildingInfoWindow");

                    if (_buildingInfoWindowFsm != null)
                        _buildingInfoWindowFsm.Show(0.43f);
                }
                else if (m_Map.m_SelectedLocation != null)
                {
                    if (_locationInfoWindowFsm == null)
                        _locationInfoWindowFsm = DialogsManager.GetWindowFSMUnityUI("LocationInfoWindow");

                    if (_locationInfoWindowFsm != null)
                        _locationInfoWindowFsm.Show(0.43f);
                }
            };

            m_DailyButton.NotFsmAction = () =>
            {
                // Only acts while a map object is selected; it initialises the daily controller
                // with false, then shows the translated daily alert only if a reward can be taken
                // now.
                if (m_Map.MapObjectsController.selectedObject != null)
                {
                    var _dailyController = MonoSingleton<DailyController>.Instance;
                    _dailyController.Init(false);
                   
                    if (_dailyController.CanToTakeReward())
                    {
                        m_Hud.ShowAlertTranslate("DailyBonus/daily_allert", true);
                    }
                }
            };

            m_PuzzleButton.NotFsmAction = () =>
            {
                // Map interactions are stopped before the puzzle window is looked up and shown.
                m_Hud.StopMapInteractions();
                if (_puzzleWindowFsm == null)
                    _puzzleWindowFsm = DialogsManager.GetWindowFSMUnityUI("PuzzleWindow");

                if (_puzzleWindowFsm != null)
                    _puzzleWindowFsm.Show(0.43f);
            };

            m_LaboratoryButton.NotFsmAction = () =>
            {
                if (_laboratoryWindowFsm == null)
                    _laboratoryWindowFsm = DialogsManager.GetWindowFSMUnityUI("LaboratoryWindow");

                if (_laboratoryWindowFsm != null)
                    _laboratoryWindowFsm.Show(0.43f);
            };

            m_CollectionsButton.NotFsmAction = () =>
            {
                if (_collectionsWindowFsm == null)
                    _collectionsWindowFsm = DialogsManager.GetWindowFSMUnityUI("CollectionsWindow");

                if (_collectionsWindowFsm != null)
                    _collectionsWindowFsm.Show(0.43f);
            };

            m_LibraryButton.NotFsmAction = () =>
            {
                if (_libraryWindowFsm == null)
                    _libraryWindowFsm = DialogsManager.GetWindowFSMUnityUI("LibraryWindow");

                if (_libraryWindowFsm != null)
                    _libraryWindowFsm.Show(0.43f);
            };

            // Opens the element selection window; before showing it, a MasterHouse component on
            // the selected object, if present, gets SetNewElment called, so the window opens after
            // that state change.
            m_ChangeElementSkinButton.NotFsmAction = () =>
            {
                if (_changeElementsSkinWindowFsm == null)
                {
                    _changeElementsSkinWindowFsm = DialogsManager.GetWindowFSMUnityUI("SelectElementsWindow");
                }

                if (_changeElementsSkinWindowFsm != null)
                {
                    // The selected object is read without a null test here, so this path assumes
                    // the button is only visible while an object is selected, which
                    // CheckButtonsOnBuildingSelected arranges.
                    var masterHouse = m_Map.MapObjectsController.selectedObject.GetComponent<MasterHouse>();
                    if(masterHouse != null)
                        masterHouse.SetNewElment();
                    
                    _changeElementsSkinWindowFsm.Show(0.43f);
                }
            };

            // Destroys the selected object if it is destroyable and its current level's destroy
            // cost can be paid; on a failed payment it routes to the window for the currency that
            // is short.
            m_DestroyButton.NotFsmAction = () =>
            {
                var mo = m_Map.MapObjectsController.selectedObject;

                if (mo != null && mo.destroyable)
                {
                    // Buy returns whether the payment went through; only the true branch destroys
                    // the object immediately and reports analytics.
                    if (mo.currentLevel.destroyCost.Buy())
                    {
                        // With no current quest the analytics record uses the literal "endgame" as
                        // the quest id.
                        PuzzleQuest questModel = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
                        string questId;
                        if (questModel != null)
                            questId = questModel.ID;
                        else
                            questId = "endgame";
                        
                        // The analytics payload nests a price table (type and cost) inside the
                        // city table; the balances are read after Buy has succeeded, so they
                        // reflect the already-reduced amounts.
                        var hstCity = new System.Collections.Hashtable();
                        hstCity.Add("Object", mo.identifier);
                        hstCity.Add("Quest", questId);
                        int cost = mo.currentLevel.destroyCost.Currency.Cost.Val;
                        System.Collections.Hashtable hstPrice = new System.Collections.Hashtable();
                        hstPrice.Add("type", mo.currentLevel.destroyCost.Currency.Type.ToString());
                        hstPrice.Add("cost", cost);
                        hstCity.Add("price", hstPrice);
                        hstCity.Add("after premiumCoin", State.current.PremiumCurrency.Val);
                        hstCity.Add("after gameCoin", State.current.GameCurrency.Val);
                        Analytics.SendCityAnalytic(Analytics.CityEventCategory.Remove, hstCity);
                        mo.destroy.DestroyObject(false);
                    }
                    else
                    {
                        // Game-currency shortage: the deficit and its price from
                        // GameCurrencyConfig.GetPriceForDust are passed to the
                        // NoGameCurrencyWindow component found on the looked-up window.
                        if (mo.currentLevel.destroyCost.Currency.Type == CurrencyType.Game)
                        {
                            var deficit = mo.currentLevel.destroyCost.GetDeficit();
                            var dialogFsm = DialogsManager.GetWindowFSMUnityUI("NoGameCurrencyWindow");
                            var noGameCurrency = dialogFsm.GetComponent<NoGameCurrencyWindow>();
                            noGameCurrency.SetUpNoGameCurrencyEvent(deficit, GameCurrencyConfig.Instance.GetPriceForDust(deficit));
                        }
                        else if (mo.currentLevel.destroyCost.Currency.Type == CurrencyType.Premium)
                        {
                            // Premium shortage: the no-coins window shows the deficit, and a
                            // purchase-cycle callback is registered that retries Buy after a
                            // purchase, destroys the object only if it now succeeds, and always
                            // clears ForceBlockHud.
                            NoCoins.ShowWindow(mo.currentLevel.destroyCost.GetDeficit());
                            Singleton<PurchaseManager>.Instance.SetBuyingCycleForPremiumCurrency(null, () =>
                            {
                                if (mo.currentLevel.destroyCost.Buy())
                                {
                                    mo.destroy.DestroyObject(false);
                                }
                                
                                m_Hud.ForceBlockHud = false;
                            });
                        }

                        // Played after any failed Buy, including currency types handled by neither
                        // branch above.
                        SoundManager.PlaySFX("not_enought_resources");
                    }
                }
            };

            // Rotates the sprite of the current level only when the selected object has
            // m_ObjectRotation set; otherwise the click does nothing.
            m_RotateButton.NotFsmAction = () =>
            {
                var mo = m_Map.MapObjectsController.selectedObject;
                if (mo != null)
                {
                    if (mo.m_ObjectRotation) // check if can rotate
                        mo.currentLevel.RotateSprite();
                }
            };

			// Unselects the selected object first, which hides this panel through the unselect
			// path, then opens the DecorShopWindow; the selected object is used without a null
			// test, so the button is expected to be visible only with a selection.
			m_decorationButton.NotFsmAction = () =>
			{
				var mo =m_Map.MapObjectsController.selectedObject;
                // Unselect the building:
                mo.select.UnSelect();
                
                if (_buildingsStoreWindowFsm == null)
                {
                    _buildingsStoreWindowFsm = DialogsManager.GetWindowFSMUnityUI("DecorShopWindow");
                }

                if (_buildingsStoreWindowFsm != null)
                {
                    _buildingsStoreWindowFsm.Show(0.43f);
                }
			};

            // Finishes an in-progress upgrade at once for premium currency and finishes any
            // in-progress destruction for free, then fires the Speedup tutorial signal whenever an
            // object is selected.
            m_SpeedUpButton.NotFsmAction = () =>
            {
                // Get current building:
                var mo = m_Map.MapObjectsController.selectedObject;

                if (mo != null)
                {
                    // Check if building is upgrading:
                    if (mo.upgrade.Upgrading())
                    {
                        // Remaining time is EndTime minus the current RealTime, rounded to whole
                        // units before conversion; for example 90.4 remaining becomes 90, which
                        // LastTimeToCoins of the next level's cost turns into the coin price.
                        int coins = mo.GetNextLevel().cost.LastTimeToCoins(Mathf.RoundToInt((float)(mo.upgrade.EndTime - State.current.RealTime)));

                        // Check whether player has enough coins or not:
                        if (State.current.PremiumCurrency.Val < coins)
                        {
                            // With too little premium currency only a warning is logged and the
                            // handler returns, so neither the destruction finish nor the tutorial
                            // signal below runs in that case.
                            Debug.LogWarning("Здесь должно вызыватся окно нехватки монет!");
                            return;
                        }
                        
                        // The price is deducted directly from the premium balance rather than
                        // through Cost.Buy, before the upgrade is completed.
                        State.current.PremiumCurrency -= coins;
                        mo.upgrade.FinishNow();
                        SoundManager.PlaySFX("map_coins_use");
                    }

                    // Check if building is destroying:
                    if (mo.destroy.Destroying())
                    {
                        // Runs independently of the upgrade branch, so both finish if an object
                        // were upgrading and destroying at once.
                        mo.destroy.FinishNow();
                    }

                    // Reached whether or not anything was actually sped up, as long as an object
                    // is selected.
                    Tutorial.Trigger(Tutorial.Signal.Speedup);
                }
            };

            // Cancels an in-progress upgrade, or else an in-progress destruction, and credits back
            // the coin cost returned by the matching Cost.
            m_CancelButton.NotFsmAction = () =>
            {
                // Get current building:
                var mo = m_Map.MapObjectsController.selectedObject;

                if (mo != null)
                {
                    // Stays 0 when the object is neither upgrading nor destroying, so nothing is
                    // credited.
                    int freedCoins = 0;
                    if (mo.upgrade.Upgrading()) //if building is upgrading
                    {
                        // An upgrade's refund comes from the next level's cost, a destruction's
                        // from the current level's destroy cost.
                        freedCoins = mo.GetNextLevel().cost.GetCoinsCost();
                        mo.upgrade.Cancel();
                    }
                    else if (mo.destroy.Destroying()) //if building is being destroyed
                    {
                        freedCoins = mo.currentLevel.destroyCost.GetCoinsCost();
                        mo.destroy.Cancel();
                    }
                    if (freedCoins > 0)
                    {
                        // The refund currency is picked from the current level's destroy cost type
                        // for both cases: Game goes to game currency, any other type to premium.
                        if (mo.currentLevel.destroyCost.Currency.Type == CurrencyType.Game)
                        {
                            State.current.GameCurrency += freedCoins;
                        }
                        else
                        {
                            State.current.PremiumCurrency += freedCoins;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Hides every button instantly with SetActive(false), bypassing the animators; only the
        /// template entries of the upgrade and skin lists are included, since clones exist only
        /// between a selection and Hide.
        /// </summary>
        public void OnHudActivate()
        {
            // The array is typed by UnityUISimpleButton, so both animated and price buttons are
            // treated as that shared type here.
            var buttons = new UnityUISimpleButton[]
            {
                m_AcademyButton,
                m_InfoButton,
                m_RotateButton,
                m_LaboratoryButton,
                m_CollectionsButton,
                m_LibraryButton,
                m_ChangeElementSkinButton,
                m_DailyButton,
                m_PuzzleButton,
                m_DestroyButton,
                m_SpeedUpButton,
                m_GardenButton,
                m_CancelButton,
                m_UpgradeButtons[0],
                m_ChangeSkinButtons[0],
				m_decorationButton,
            };

            // Hide all buttons:
            foreach (var b in buttons)
            {
                b.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows each button whose conditions hold for the selected object; it only shows and never
        /// hides, so Hide is expected to have run first, and it reads both the mo argument and the
        /// map's selected object, expecting them to be the same.
        /// </summary>
        public void CheckButtonsOnBuildingSelected(MapObject mo)
        {
            // Level 0 is treated below as not yet built: the collections, element-skin and garden
            // buttons all need level above 0.
            int level = mo.currentLevel.level;
            // True while the selected object is upgrading or being destroyed; it suppresses the
            // collections, element-skin and destroy buttons and enables cancel.
            bool isUpgradeOrDestroy = m_Map.MapObjectsController.selectedObject.upgrade.Upgrading() || m_Map.MapObjectsController.selectedObject.destroy.Destroying();

            //click on completed buildings, that has info , but do not have levels & upgrades
            if (!mo.road || mo.identifier == "road_goddess")
            {
                // The info button needs a non-road object (the road_goddess road is let through),
                // one that is not appearing, and either a non-decoration or a completed loc01q00
                // quest.
                if (!mo.isAppearing)
                {
                    if (!mo.isDecoration || Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetQuestCompleteTotalCount("loc01q00") > 0)
                    {
                        // Every listed tutorial must be inactive; one active tutorial hides the
                        // info button.
                        if (!Tutorial.IsTutorialActive(Tutorial.Type.ToDoList) &&
                            !Tutorial.IsTutorialActive(Tutorial.Type.Decoration) &&
                            !Tutorial.IsTutorialActive(Tutorial.Type.RewardHouses) &&
                            !Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) &&
                            !Tutorial.IsTutorialActive(Tutorial.Type.Dust) &&
                            !Tutorial.IsTutorialActive(Tutorial.Type.Restoration) &&
                            !Tutorial.IsTutorialActive(Tutorial.Type.Prestige) &&
                            !Tutorial.IsTutorialActive(Tutorial.Type.PuzzleCompleted)
                            )
                        {
                            m_InfoButton.Animator.Show();
                        }
                    }   
                }
            }

            //click on completed buildings that has the ability to rotate. masterhouses.
            if (mo.m_ObjectRotation && !mo.road)
            {
                // Shown for rotatable objects except roads; the rotate handler checks
                // m_ObjectRotation again at click time.
                m_RotateButton.Animator.Show();
            }

            //if collectorhouse -> show collections feature.
            if (m_Map.MapObjectsController.selectedObject.identifier == "b_collectorHouse" && level > 0 && !isUpgradeOrDestroy)
            {
                // Only the b_collectorHouse object gets the collections button, and only once
                // built and while not upgrading or destroying.
                m_CollectionsButton.Animator.Show();
            }

            //if wondertower -> show decoration feature.
            if (!Tutorial.IsTutorialActive(Tutorial.Type.Decoration) && 
                Tutorial.IsTutorialPlayed(Tutorial.Type.Decoration) && 
                m_Map.MapObjectsController.selectedObject.identifier == "b_wonderTower")
            {
				// The b_wonderTower gets the decoration shop button only after the Decoration
				// tutorial has been played and while it is not running.
				m_decorationButton.Animator.Show();
            }

            //if masterhouse or masterhouse_water -> show change element skin feature.
            if (level > 0 && !isUpgradeOrDestroy)
            {
                // Shown for objects with a MasterHouse component or with the b_masterHouse_water
                // identifier.
                if (m_Map.MapObjectsController.selectedObject.GetComponent<MasterHouse>() != null || 
                    m_Map.MapObjectsController.selectedObject.identifier == "b_masterHouse_water")
                {
                    m_ChangeElementSkinButton.Animator.Show();
                }
            }

            //if heartPond & add weekday daily bonus -> show daily button.
            if (Tutorial.IsTutorialPlayed(Tutorial.Type.DailyBonus) && 
                m_Map.MapObjectsController.selectedObject.identifier == "d_heartPond")
            {
                // Only the d_heartPond object, and only after the DailyBonus tutorial has been
                // played.
                m_DailyButton.Animator.Show();
            }

            //if has puzzle -> show puzzle button.
            var puzzleMonoObject = m_Map.MapObjectsController.selectedObject.gameObject.GetComponent<MapObjectPuzzle>();
            // A MapObjectPuzzle component is required, and none of the listed tutorials may be
            // active.
            if (puzzleMonoObject != null &&
                !Tutorial.IsTutorialActive(Tutorial.Type.PuzzleCompleted) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.ToDoList) && 
                !Tutorial.IsTutorialActive(Tutorial.Type.Decoration) && 
                !Tutorial.IsTutorialActive(Tutorial.Type.RewardHouses) && 
                !Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) && 
                !Tutorial.IsTutorialActive(Tutorial.Type.Dust) && 
                !Tutorial.IsTutorialActive(Tutorial.Type.Restoration) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.Prestige))
            {
                m_PuzzleButton.Animator.Show();
            }

            //if has garden -> process garden's feature.
            var garden = m_Map.MapObjectsController.selectedObject.gameObject.GetComponent<PrizeBuilding>();
            // Objects with a PrizeBuilding component get the garden button once built, while not
            // upgrading and outside the RewardHouses tutorial; the icons follow the prize's
            // currency type.
            if (garden != null && 
                !m_Map.MapObjectsController.selectedObject.upgrade.Upgrading() &&
                m_Map.MapObjectsController.selectedObject.currentLevel.level > 0 && 
                !Tutorial.IsTutorialActive(Tutorial.Type.RewardHouses))
            {
                m_GardenButton.m_GameCurrencyIcon.gameObject.SetActive(garden.CraftResourceType == CurrencyType.Game);
                m_GardenButton.m_PremiumCurrencyIcon.gameObject.SetActive(garden.CraftResourceType == CurrencyType.Premium);
                // The handler is cleared before adding, so each selection leaves exactly one
                // DropPrize handler bound to this garden; without the reset, handlers from earlier
                // selections would also fire.
                m_GardenButton.NotFsmAction = null;
                m_GardenButton.NotFsmAction += () =>
                {
                    garden.DropPrize();
                };

                m_GardenButton.Animator.Show();
            }

            //if building is upgrading -> show and setup speedUpButton.
            if (m_Map.MapObjectsController.selectedObject.upgrade.Upgrading())
            {
                m_SpeedUpButton.Animator.Show();

                // Same remaining-time-to-coins conversion as the speed-up click, so the label
                // shows the price charged if clicked at this moment; it is not refreshed here
                // while the time runs down.
                int coins = mo.GetNextLevel().cost.LastTimeToCoins(Mathf.RoundToInt((float)(mo.upgrade.EndTime - State.current.RealTime)));
                m_SpeedUpButton.m_PriceLabel.text = coins.ToString();
                m_SpeedUpButton.m_PriceBackground.gameObject.SetActive(true);
            }

            //if building is cancelable -> show cancelButton
            if (isUpgradeOrDestroy)
            {
                // Cancel appears whenever an upgrade or destruction is in progress.
                m_CancelButton.Animator.Show();
            }
            
            // Check if object has possible upgrade:
            if (mo.reconstructable && 
                !mo.upgrade.Upgrading() && 
                !mo.destroy.Destroying() && 
                mo.isDecoration && 
                Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetQuestCompleteTotalCount("loc01q00") > 0)
            {
                // Get possible objects and costs:
                List<MapObject> resultObjects = new List<MapObject>();
                // Parallel to resultObjects: entry k of each list describes the same choice.
                List<Cost> resultCosts = new List<Cost>();
                // Becomes false when the first possible upgrade cannot be built, which makes the
                // template button at index 0 unused and shifts result indices by one.
                bool showOriginal = true;
                
                // Only the template is reused for i == 0; each buildable choice at i > 0 gets a
                // clone, and choices not found by FindObject or with a zero buildable count add
                // nothing.
                for (int i = 0; i < mo.possibleUpgrades.Length; ++i)
                {
                    MapObject possibleObj = m_Map.MapObjectsController.FindObject(mo.possibleUpgrades[i]);
                    
                    if (possibleObj != null)
                    {
                        Cost possibleCost = new Cost();
                        // The cost is copied from the config for the target's first level, so
                        // later changes to this Cost do not touch the config entry.
                        possibleCost.Copy(GameMapObjectsConfig.Instance.GetCost(possibleObj.identifier, possibleObj.GetFirstLevel().level, false));
                        
                        // A result of 0 means the choice is dropped; any other value keeps it.
                        int maxBuildingCountPossible = DecorationDescription.GetDecorationCountPossibleToBuild(possibleObj, possibleCost);
                        if (maxBuildingCountPossible == 0 && i == 0)
                        {
                            showOriginal = false;
                        }
                        else if (maxBuildingCountPossible != 0)
                        {
                            resultObjects.Add(possibleObj);
                            resultCosts.Add(possibleCost);
                            // Assigned but used only as the variable that receives the clone when
                            // i > 0.
                            UnityUIButtonWithPrice targetButton = m_UpgradeButtons[0];
                        
                            if (i > 0)
                            {
                                // The clone is placed under the template's parent with unit scale
                                // and the template's local position, at sibling index template
                                // index plus i, and appended to the list.
                                targetButton = Instantiate(m_UpgradeButtons[0]);
                                targetButton.transform.SetParent(m_UpgradeButtons[0].transform.parent);
                                targetButton.transform.localScale = Vector3.one;
                                targetButton.transform.localPosition = m_UpgradeButtons[0].transform.localPosition;
                                targetButton.transform.SetSiblingIndex(m_UpgradeButtons[0].transform.GetSiblingIndex() + i);
                                m_UpgradeButtons.Add(targetButton);
                            }
                        }
                    }
                }
                
                // Example: three possible upgrades where the first has a zero count and the other
                // two do not; showOriginal is false, clones are added at i = 1 and 2, the list is
                // [template, clone1, clone2], j = 0 is skipped, and j = 1 and 2 use results 0 and
                // 1.
                for (int j = 0; j < m_UpgradeButtons.Count; ++j)
                {
                    if (j == 0 && !showOriginal)
                        continue;
                    
                    // With showOriginal true, button j matches result j directly; with it false,
                    // button j matches result j - 1 because the template holds no result.
                    int resultIndex = showOriginal ? j : j - 1;
                    SetUpUpgradeButton(m_UpgradeButtons[j], resultObjects[resultIndex], resultCosts[resultIndex]);
                    m_UpgradeButtons[j].Animator.Show();
                }
            }
            
            // Check if object has possible skins:
            if (mo.hasSkins && 
                !mo.upgrade.Upgrading() && 
                !mo.destroy.Destroying() &&
                !Tutorial.IsTutorialActive(Tutorial.Type.Prestige))
            {
                // Get possible skins and costs:
                List<MapObject> resultSkins = new List<MapObject>();
                List<Cost> resultCosts = new List<Cost>();
                // Same role as in the upgrade block: false when the first skin cannot be built, so
                // the template is skipped and indices shift by one.
                bool showOriginal = true;
                
                for (int i = 0; i < mo.possibleSkins.Length; ++i)
                {
                    MapObject possibleSkin = m_Map.MapObjectsController.FindObject(mo.possibleSkins[i]);
                    if (possibleSkin != null)
                    {
                        Cost skinCost = new Cost();
                        skinCost.Copy(GameMapObjectsConfig.Instance.GetCost(possibleSkin.identifier, possibleSkin.GetFirstLevel().level, false));
                        // The skin's currency price is forced to 0 after copying, so
                        // SetUpBuildingChangeButton hides its price background; requiredQuestId
                        // and the other copied fields still apply.
                        skinCost.Currency.Cost = new SafeInt(0);
                        
                        // Counted with the zeroed cost, so the result reflects limits other than
                        // price.
                        int maxSkinsCountPossible = DecorationDescription.GetDecorationCountPossibleToBuild(possibleSkin, skinCost);
                        if(maxSkinsCountPossible == 0 && i == 0)
                        {
                            showOriginal = false;
                        }
                        else if (maxSkinsCountPossible != 0)
                        {
                            resultSkins.Add(possibleSkin);
                            resultCosts.Add(skinCost);
                            
                            // Cloning and index mapping follow the upgrade-button scheme above,
                            // using the skin template at index 0.
                            UnityUIButtonWithPrice targetButton = m_ChangeSkinButtons[0];
                        
                            if (i > 0)
                            {
                                targetButton = Instantiate(m_ChangeSkinButtons[0]);
                                targetButton.transform.SetParent(m_ChangeSkinButtons[0].transform.parent);
                                targetButton.transform.localScale = Vector3.one;
                                targetButton.transform.localPosition = m_ChangeSkinButtons[0].transform.localPosition;
                                targetButton.transform.SetSiblingIndex(m_ChangeSkinButtons[0].transform.GetSiblingIndex() + i);
                                m_ChangeSkinButtons.Add(targetButton);
                            }
                        }
                    }
                }
                
                // With showOriginal false, j = 0 is skipped and button j takes skin j - 1, as with
                // the upgrade buttons.
                for (int j = 0; j < m_ChangeSkinButtons.Count; ++j)
                {
                    if (j == 0 && !showOriginal)
                        continue;
                    
                    int resultIndex = showOriginal ? j : j - 1;
                    SetUpChangeSkinButton(m_ChangeSkinButtons[j], resultSkins[resultIndex], resultCosts[resultIndex]);
                    m_ChangeSkinButtons[j].Animator.Show();
                }
            }
            

            //if building is destroyable -> show destroyButton.
            if (mo.destroyable && 
                !isUpgradeOrDestroy && 
                !Tutorial.IsTutorialActive(Tutorial.Type.Restoration) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.Dust) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.Decoration) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.Prestige) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.SecondQuestNew) &&
            	!Tutorial.IsTutorialActive(Tutorial.Type.ThirdQuestNew) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.RestoreAllDecoration) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew))
            {
                m_DestroyButton.Animator.Show();
                
                // The price icons and label are updated only for a non-negative destroy cost; with
                // a negative one the button shows with whatever it displayed before.
                if (mo.currentLevel.destroyCost.Currency.Cost.Val >= 0)
                {
                    m_DestroyButton.m_GameCurrencyIcon.gameObject.SetActive(mo.currentLevel.destroyCost.Currency.Type == CurrencyType.Game);
                    m_DestroyButton.m_PremiumCurrencyIcon.gameObject.SetActive(mo.currentLevel.destroyCost.Currency.Type == CurrencyType.Premium);
                    m_DestroyButton.m_PriceLabel.text = Misc.CountToString(mo.currentLevel.destroyCost.Currency.Cost.Val);
                }
            }
        }

        /// <summary>
        /// Fills a price button shared by upgrades and skins, then asks the HUD to draw the target
        /// building's icon, passing the quest availability on.
        /// </summary>
        private void SetUpBuildingChangeButton(UnityUIButtonWithPrice buildingChangeButton, MapObject targetBuilding, Cost cost, bool availableByQuest, bool isCollectionPrize)
        {
            // Example: a cost of 150 in Game currency that is not a collection prize shows the
            // game icon and label 150, yet the background is visible only if availableByQuest; a
            // cost of 0 or a collection prize hides the background.
            if (cost.Currency.Cost.Val > 0 && !isCollectionPrize)
            {
                buildingChangeButton.m_PriceBackground.gameObject.SetActive(availableByQuest);
                buildingChangeButton.m_GameCurrencyIcon.gameObject.SetActive(cost.Currency.Type == CurrencyType.Game);
                buildingChangeButton.m_PremiumCurrencyIcon.gameObject.SetActive(cost.Currency.Type == CurrencyType.Premium);
                buildingChangeButton.m_PriceLabel.text = Misc.CountToString(cost.Currency.Cost.Val);
            }
            else
            {
                buildingChangeButton.m_PriceBackground.gameObject.SetActive(false);
            }

            // Runs on both branches, so the icon is always refreshed even when no price is
            // displayed.
            m_Hud.CreateAndResizeBuildingIcon(buildingChangeButton, targetBuilding, availableByQuest);
        }

        /// <summary>
        /// Sets up one skin choice; availability is computed once here, so a quest completed while
        /// the panel is open is not seen until the next selection.
        /// </summary>
        private void SetUpChangeSkinButton(UnityUIButtonWithPrice changeSkinButton, MapObject targetBuilding, Cost cost)
        {
            // No required quest means available; otherwise the quest must have at least one
            // recorded completion.
            bool availableByQuest = string.IsNullOrEmpty(cost.requiredQuestId) ||
                                    (!string.IsNullOrEmpty(cost.requiredQuestId) && Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetQuestCompleteTotalCount(cost.requiredQuestId) > 0);
            
            SetUpBuildingChangeButton(changeSkinButton, targetBuilding, cost, availableByQuest, false);

            // On click the selected object is captured as the object being replaced, and
            // targetBuilding is the skin to switch to.
            changeSkinButton.NotFsmAction = () =>
            {
                var upgradableBuilding = m_Map.MapObjectsController.selectedObject;
                
                var hstCity = new System.Collections.Hashtable();
                hstCity.Add("Name", targetBuilding.identifier);
                PuzzleQuest questModel = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
                string questId = string.Empty;
                if (questModel != null)
                    questId = questModel.ID;
                else
                    questId = "endgame";

                hstCity.Add("Quest", questId);
                
                if (targetBuilding != null)
                {
                    // When available: unselect, wait 0.7, then run the cutscene from the current
                    // object to the skin, with Buy called inside the cutscene callback rather than
                    // on the click.
                    if (availableByQuest)
                    {
                        m_Map.MapObjectsController.selectedObject.select.UnSelect();
                        hstCity.Add("Status", "Success");
                        
                        float delayFirst = 0.7f;
                        Tween.Delay(delayFirst, () =>
                        {
                            CutsceneCaller.Run(targetBuilding, upgradableBuilding, () =>
                            {
                                cost.Buy();
                            }, null);
                        }).Start();
                        
                    }
                    else
                    {
                        // Level IDs have leading 'X' and '0' characters trimmed before parsing, so
                        // for example "X012" becomes 12; the first and last entries give the level
                        // range shown in the alert.
                        var quests = Singleton<GameQuestsSingleton>.Instance.QuestsManager.Config.GetQuestById(cost.requiredQuestId).Levels;
                        var minLevel = int.Parse(quests[0].ID.TrimStart('X', '0'));
                        var maxLevel = int.Parse(quests[quests.Count - 1].ID.TrimStart('X', '0'));
                        
                        // Equal first and last levels use the single-level message with one
                        // argument; otherwise the multiple-level message gets both.
                        if (maxLevel != minLevel)
                        {
                            string localizationString = LocalizationManager.GetTermTranslation("alert_decoration_required_levels_multiple");
                            m_Hud.ShowAlertTranslate(string.Format(localizationString, minLevel, maxLevel), false);
                        }
                        else
                        {
                            string localizationString = LocalizationManager.GetTermTranslation("alert_decoration_required_levels_single");
                            m_Hud.ShowAlertTranslate(string.Format(localizationString, minLevel), false);
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Sets up one upgrade choice; a target that is a collection prize opens the collections
        /// window instead of buying, and its price is never shown.
        /// </summary>
        private void SetUpUpgradeButton(UnityUIButtonWithPrice upgradeButton, MapObject targetBuilding, Cost cost)
        {
            bool availableByQuest = string.IsNullOrEmpty(cost.requiredQuestId) || (!string.IsNullOrEmpty(cost.requiredQuestId) && Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetQuestCompleteTotalCount(cost.requiredQuestId) > 0);
            // A non-null composite item means the target is obtained through a collection, which
            // also hides the price in SetUpBuildingChangeButton.
            var compositeItem = Singleton<GameQuestsSingleton>.Instance.GameCollectionsManager.GetCompositeItemWithBuildingPrize(targetBuilding.identifier);
            var isCollectionPrize = compositeItem != null;
            SetUpBuildingChangeButton(upgradeButton, targetBuilding, cost, availableByQuest, isCollectionPrize);

            upgradeButton.NotFsmAction = () =>
            {
                // The collection path returns early, so it never fires the Restorate tutorial
                // signal and never spends currency.
                if (isCollectionPrize)
                {
                    if (Singleton<GameQuestsSingleton>.Instance.GameCollectionsManager.CanAssembleComposite(compositeItem))
                    {
                        m_Hud.StopMapInteractions();
                        if (_collectionsWindowFsm == null)
                            _collectionsWindowFsm = DialogsManager.GetWindowFSMUnityUI("CollectionsWindow");
                        // The component is read before Show, and the composite item is selected
                        // after Show, so the window is open when the selection is applied.
                        var collectionWindow = _collectionsWindowFsm.GetComponent<Map.CollectionsWindow>();
                        _collectionsWindowFsm.Show(0.43f);
                        collectionWindow.SelectCompositeItemByDescription(compositeItem);
                    }
                    else
                    {
                        var localizationString = LocalizationManager.GetTermTranslation("alert_decoration_required_collection_to_assemble");
                        m_Hud.ShowAlertTranslate(localizationString, false);
                    }

                    return;
                }

                // Fired on every non-collection click, before availability or payment are checked.
                Tutorial.Trigger(Tutorial.Signal.Restorate);

                var upgradableBuilding = m_Map.MapObjectsController.selectedObject;

                PuzzleQuest questModel = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
                string questId = string.Empty;
                if (questModel != null)
                    questId = questModel.ID;
                else
                    questId = "endgame";
                
                if (targetBuilding == null)
                    return;
                
                // Available targets are unselected and paid for; unavailable ones get a
                // required-level alert.
                if (availableByQuest)
                {
                    m_Map.MapObjectsController.selectedObject.select.UnSelect();
                    // On success the cutscene runs after 0.35, and Buy plus the bonus-coin drop
                    // happen inside the cutscene callback.
                    if (cost.TryBuy())
                    {
                        var gameCurrencyCount = State.current.GameCurrency.Val;
                        var hstCity = new System.Collections.Hashtable();
                        hstCity.Add("current object", upgradableBuilding.identifier);
                        hstCity.Add("target object", targetBuilding.identifier);
                        hstCity.Add("Quest", questId);
                        hstCity.Add("gameCoin", gameCurrencyCount);
                        int cost_tmp = cost.Currency.Cost.Val;
                        hstCity.Add("cost", cost_tmp);
                        hstCity.Add("premiumCoin", State.current.PremiumCurrency.Val);
                        // This balance is computed by subtracting the cost from the current
                        // balance, since Buy has not yet run at this point.
                        hstCity.Add("after gameCoin", State.current.GameCurrency.Val - cost_tmp);
                        Analytics.SendCityAnalytic(Analytics.CityEventCategory.Restore, hstCity);
                        float delayFirst = 0.35f;
                        Tween.Delay(delayFirst, () =>
                        {
                            CutsceneCaller.Run(targetBuilding, upgradableBuilding, () =>
                            {
                                cost.Buy();
                                DropCoins(cost, upgradableBuilding);
                            }, null);
                        }).Start();
                    }
                    else
                    {
                        // Game shortage opens the HUD's no-game-currency window with the deficit;
                        // a premium shortage opens the no-coins window and registers a
                        // purchase-cycle callback.
                        if (cost.Currency.Type == CurrencyType.Game)
                        {
                            var deficit = cost.GetDeficit();
                            m_Hud.ShowNoGameCurrencyWindow(deficit);
                        }
                        else if (cost.Currency.Type == CurrencyType.Premium)
                        {
                            NoCoins.ShowWindow(cost.GetDeficit());
                            // After a premium purchase the callback runs the same 0.7-delayed
                            // cutscene, Buy and coin drop without checking Buy's result, and
                            // clears ForceBlockHud.
                            Singleton<PurchaseManager>.Instance.SetBuyingCycleForPremiumCurrency(null, () =>
                            {
                                float delayFirst = 0.7f;
                                Tween.Delay(delayFirst, () =>
                                {
                                    CutsceneCaller.Run(targetBuilding, upgradableBuilding, () =>
                                    {
                                        cost.Buy();
                                        DropCoins(cost, upgradableBuilding);
                                    }, null);
                                }).Start();
                                
                                m_Hud.ForceBlockHud = false;
                            });
                        }

                        // Played on any failed TryBuy, whichever currency branch ran.
                        SoundManager.PlaySFX("not_enought_resources");
                    }
                }
                else
                {
                    // Unlike the skin button, this path tests for a missing quest and falls back
                    // to a coming-soon alert plus an error log.
                    var quest = Singleton<GameQuestsSingleton>.Instance.QuestsManager.Config.GetQuestById(cost.requiredQuestId);
                    
                    // Same trimming and parsing of the first and last level IDs as in
                    // SetUpChangeSkinButton, choosing the single or multiple message.
                    if (quest != null)
                    {
                        var quests = quest.Levels;
                        var minLevel = int.Parse(quests[0].ID.TrimStart('X', '0'));
                        var maxLevel = int.Parse(quests[quests.Count - 1].ID.TrimStart('X', '0'));

                        if (maxLevel != minLevel)
                        {
                            string localizationString = LocalizationManager.GetTermTranslation("alert_decoration_required_levels_multiple");
                            m_Hud.ShowAlertTranslate(string.Format(localizationString, minLevel, maxLevel), false);
                        }
                        else
                        {
                            string localizationString = LocalizationManager.GetTermTranslation("alert_decoration_required_levels_single");
                            m_Hud.ShowAlertTranslate(string.Format(localizationString, minLevel), false);
                        }
                    }
                    else
                    {
                        string localizationString = LocalizationManager.GetTermTranslation("alert_decoration_required_levels_to_appear_soon");
                        m_Hud.ShowAlertTranslate(localizationString, false);
                        Debug.LogError("Decoration " + targetBuilding.identifier + " wanted quest " + cost.requiredQuestId + " to be completed, but it's not presented in config (yet).");
                    }
                }
            };
        }


        /// <summary>
        /// Spawns a coins prize on the building only when the cost carries bonus coins above 0; in
        /// the Restoration tutorial it is collected immediately.
        /// </summary>
        private void DropCoins(Cost cost, MapObject upgradableBuilding)
        {
            if (cost.bonusCoins.Val > 0)
            {
                var drop = upgradableBuilding.map.prizes.Create(upgradableBuilding, "coins", false) as Map.Prizes.Coins;
                if (drop != null)
                {
                    drop.SetCount(cost.bonusCoins.Val);
                    Debug.Log(Tutorial.currentTutorial);
                    if (Tutorial.IsTutorialActive(Tutorial.Type.Restoration))
                    {
                        drop.Collect();
                    }

                    // Sets the static Autocollect flag on the Coins type, so it affects coin
                    // prizes generally, not only this drop.
                    Map.Prizes.Coins.Autocollect = true;
                }
            }
        }

        /// <summary>
        /// Animates every button out; the upgrade and skin clones get Hide(true) and the templates
        /// Hide(false), then the clones are removed from the lists.
        /// </summary>
        public void Hide()
        {
            m_AcademyButton.Animator.Hide();
            m_InfoButton.Animator.Hide();
            m_RotateButton.Animator.Hide();
            m_LaboratoryButton.Animator.Hide();
            m_CollectionsButton.Animator.Hide();
            m_LibraryButton.Animator.Hide();
            m_ChangeElementSkinButton.Animator.Hide();
            m_DailyButton.Animator.Hide();
            m_PuzzleButton.Animator.Hide();
            m_DestroyButton.Animator.Hide();
            m_SpeedUpButton.Animator.Hide();
            m_GardenButton.Animator.Hide();
            m_CancelButton.Animator.Hide();
            m_decorationButton.Animator.Hide();

            // IndexOf identifies the template at index 0, since each clone is a distinct object.
            foreach (var btn in m_UpgradeButtons)
                btn.Animator.Hide(m_UpgradeButtons.IndexOf(btn) > 0);

            // Removes everything after index 0, restoring the one-template state that
            // CheckButtonsOnBuildingSelected builds on.
            if (m_UpgradeButtons.Count > 1)
                m_UpgradeButtons.RemoveRange(1, m_UpgradeButtons.Count - 1);

            foreach (var btn in m_ChangeSkinButtons)
                btn.Animator.Hide(m_ChangeSkinButtons.IndexOf(btn) > 0);

            if (m_ChangeSkinButtons.Count > 1)
                m_ChangeSkinButtons.RemoveRange(1, m_ChangeSkinButtons.Count - 1);
        }

        /// <summary>
        /// Delegates to Hide, so unselecting a building also drops the cloned upgrade and skin
        /// buttons.
        /// </summary>
        public void CheckButtonsOnBuildingUnselected()
        {
            Hide();
        }

        /// <summary>
        /// Shows only the info button, and only when the quest config has a puzzle for the
        /// location's DesignName and none of the listed tutorials is active.
        /// </summary>
        public void CheckButtonsOnLocationSelected(DarknessPart location)
        {
            if (Singleton<GameQuestsSingleton>.Instance.QuestsManager.Config.GetPuzzleById(location.DesignName) != null &&
                !Tutorial.IsTutorialActive(Tutorial.Type.MapIntro) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.ToDoList) && 
                !Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew) && 
                !Tutorial.IsTutorialActive(Tutorial.Type.RestoreAllDecoration) && 
                !Tutorial.IsTutorialActive(Tutorial.Type.SecondQuestNew) &&
                !Tutorial.IsTutorialActive(Tutorial.Type.ThirdQuestNew)
                )
            {
                m_InfoButton.Animator.Show();
            }
        }

        /// <summary>
        /// Hides just the info button; other buttons keep their state.
        /// </summary>
        public void CheckButtonsOnLocationUnselected()
        {
            m_InfoButton.Animator.Hide();
        }

        /// <summary>
        /// The price label carries the given timer text, and the active flag controls the price
        /// background.
        /// </summary>
        public void UpdateGardenButton(bool active, string timerText)
        {
            m_GardenButton.m_PriceLabel.text = timerText;
            m_GardenButton.m_PriceBackground.gameObject.SetActive(active);
        }

        /// <summary>
        /// Returns the collections button under its base type for callers outside this panel.
        /// </summary>
        public UnityUISimpleButton GetCollectionsButton()
        {
            return m_CollectionsButton;
        }

        /// <summary>
        /// Returns the template at index 0, which Hide always keeps, not any clone.
        /// </summary>
        public UnityUISimpleButton GetFirstUpgradeButton()
        {
            return m_UpgradeButtons[0];
        }

    }
}
