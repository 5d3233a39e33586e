/*
 * Window for a character's wish to own a number of a given building: it shows the portrait, the
 * built and required counts, the reward (prestige or premium coins), the localized phrase and the
 * building's icon. SetDesire must run before the window is enabled: it stores the desire, looks up
 * the desired building on the map and wires the cancel and help buttons, and Init, called from
 * OnEnable, reads them. Cancel hides the window and asks for confirmation in a message box,
 * reshowing the window if declined. Help searches the map for an object that can be rebuilt or
 * reskinned into the desired building and zooms to it; failing that, it opens the decoration shop
 * at that item when the item is sold there.
 */
using System;
using Game;
using Game.Windows.UnityGui;
using I2.Loc;
using Quests;
using UnityEngine;
using UnityEngine.UI;

namespace Map.UnityGui
{
    public class CharacterDesireInformationWindow : MonoBehaviour
    {
        /// <summary>
        /// Found among the parents in Awake; the button handlers hide and reshow it.
        /// </summary>
        private WindowAnimationController m_Window;
        [Tooltip("Displays icon of character generated this desire.")] [SerializeField]
        private Image m_CharacterIcon;

        [Tooltip("Displays number of buildings that have already been built.")] [SerializeField]
        private Text m_CurrentBuildingsCount;

        [Tooltip("Displays total number of buildings that should be build to complete the desire.")] [SerializeField]
        private Text m_DesiredBuildingsCount;

        [Tooltip("Displays the description of the desire.")] [SerializeField]
        private Text m_Description;

        [Tooltip("Carries Gameobject with all stuff for prestige reward.")] [SerializeField]
        private GameObject m_PrestigePrizeVariant;

        [Tooltip("Displays the amount of prestige given for desire completion.")] [SerializeField]
        private Text m_PrestigeAmount;

        [Tooltip("Carries Gameobject with all stuff for coins reward.")] [SerializeField]
        private GameObject m_CoinsPrizeVariant;

        [Tooltip("Displays the amount of coins given for desire completion.")] [SerializeField]
        private Text m_CoinsAmount;

        [Tooltip("Carries all sprites for building's icon.")] [SerializeField]
        private Transform m_Icon;

        /// <summary>
        /// Passed to the icon helper to scale very large and very small building icons.
        /// </summary>
        [Tooltip(
            "Ratio of icon's sides to its scale. Needed for scaling of very large and very small buildings.")]
        [SerializeField]
        private Vector2 m_DecorationBoundsAndScaleRatio;

        [Tooltip("Button, which cancels the desire.")] [SerializeField]
        private UnityUISimpleButton m_CancelDesireButton;

        [Tooltip(
            "Button, which navigates to desired decoration in Decorations Store to broken decoration on map.")]
        [SerializeField]
        private UnityUISimpleButton m_HelpButton;

        private MapObject m_DesirableBuilding;

        private MapObjectIcon m_MapObjectIcon;
        private CharacterDesire m_Desire;

        private void Awake()
        {
            m_Window = GetComponentInParent<WindowAnimationController>();
        }

        private void OnEnable()
        {
            // Unblocks the HUD, which the cancel and shop paths block while they run.
            Map.Instance.m_HUD.ForceBlockHud = false;
            Init();
        }

        private void Init()
        {
            // Built once per opening and cleared in OnDisable; the desired building is drawn at
            // its first level.
            if (m_MapObjectIcon == null)
            {
                int mapObjectLevel = m_DesirableBuilding.GetFirstLevel().level;
                m_MapObjectIcon = MapObjectIcon.CreateIcon2(m_DesirableBuilding, mapObjectLevel, m_Icon);
                MapObjectIcon.SetBoundsAndScaleRatio(m_MapObjectIcon, m_DecorationBoundsAndScaleRatio);
            }
            int buildingCount = Map.Instance.MapObjectsController.GetBuildingCount(m_DesirableBuilding.identifier);
            // Both counts come from the desire description, so 2 built of 5 shows "2" and "/5".
            m_CurrentBuildingsCount.text = m_Desire.m_Description.m_BuildingsCreatedCount.ToString();
            m_DesiredBuildingsCount.text = "/" + m_Desire.m_Description.m_BuildingsToCreateCount.ToString();
            // Only the matching reward block is toggled; for any other reward type, neither block
            // changes and the previous state remains.
            if (m_Desire.m_Description.m_RewardType == CharacterDesireDescription.DesireRewardType.Prestige)
            {
                m_PrestigePrizeVariant.gameObject.SetActive(true);
                m_CoinsPrizeVariant.gameObject.SetActive(false);
                m_PrestigeAmount.text = m_Desire.m_Description.m_RewardAmount.Val.ToString();
            }
            else if (m_Desire.m_Description.m_RewardType == CharacterDesireDescription.DesireRewardType.PremiumCurrency)
            {
                m_PrestigePrizeVariant.gameObject.SetActive(false);
                m_CoinsPrizeVariant.gameObject.SetActive(true);
                m_CoinsAmount.text = m_Desire.m_Description.m_RewardAmount.Val.ToString();
            }
            // Portrait loaded from Resources under Characters/, using the character enum's name.
            m_CharacterIcon.sprite = UnityEngine.Resources.Load<Sprite>(string.Format("Characters/{0}", m_Desire.m_Description.m_Character.ToString()));
            var text = "";
            // Falls back to the generic no-description term when the phrase term has no
            // translation.
            if (LocalizationManager.TryGetTranslation(m_Desire.m_Description.m_CharacterPhrase, out text))
            {
                m_Description.text = text;
            }
            else
            {
                m_Description.text = "" + LocalizationManager.GetTermTranslation("alert_no_description");
            }

        }       


        private void OnDisable()
        {
            MapObjectIcon.ClearIcon(m_MapObjectIcon);
            m_MapObjectIcon = null;
            // Puts the fallback text back so stale text is not shown before the next Init.
            m_Description.text = "" + LocalizationManager.GetTermTranslation("alert_no_description");
        }

        public void SetDesire(CharacterDesire desire)
        {
            var map = Map.Instance;
            m_Desire = desire;
            // Map object matching the desire's building id; Init and the help handler read its
            // identifier and levels.
            m_DesirableBuilding = map.MapObjectsController.FindObject(m_Desire.m_Description.m_BuildingId);
            // Assigned with = rather than +=, so repeated SetDesire calls replace the handlers
            // instead of stacking them.
            m_CancelDesireButton.NotFsmAction = () =>
            {
                // The HUD stays blocked while the confirmation box is up. On confirm, the desire
                // is cancelled and the HUD is unblocked and faded back in; on decline, the window
                // reappears after 0.3 s.
                map.m_HUD.ForceBlockHud = true;
                m_Window.Hide(false, true);
                MessageBox.Show("win_cancel_desire_title","win_cancel_desire_description","win_cancel_desire_button", () =>
                {
                    GameQuestsSingleton.Instance.CharacterDesiresManager.CancelDesire(m_Desire);
                    map.m_HUD.ForceBlockHud = false;
                    map.StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
                },
                    true,
                () =>
                {
                    Tween.Delay(0.3f, () => { m_Window.Show(0.43f); }).Start();
                });
            };
            m_HelpButton.NotFsmAction = () =>
            {
                bool isFoundInMapDecorations = false;

                // search in world decorations
                var mapObjects = map.MapObjectsController.mapObjects;
                foreach (MapObject mapObject in mapObjects)
                {
                    // Objects in a closed location or being demolished are skipped.
                    if (mapObject.IsInClosedLocation(map.LocationsManager.CurrentLocationId) || mapObject.destroy.Destroying())
                        continue;

                    // Matches an object that can be reconstructed into the desired building or has
                    // it as a skin; the first match ends the search.
                    if (mapObject.reconstructable && Array.Find(mapObject.possibleUpgrades, (string dname) => dname == m_DesirableBuilding.identifier) != null
                        || (mapObject.hasSkins && Array.Find(mapObject.possibleSkins, (string dname) => dname == m_DesirableBuilding.identifier) != null))
                    {
                        isFoundInMapDecorations = true;
                        ShowDecorationOnMap(mapObject);
                        break;
                    }
                }

                // search in store decorations
                if (!isFoundInMapDecorations && m_DesirableBuilding.isDecoration && !m_DesirableBuilding.isAppearing 
                    && !m_DesirableBuilding.isGroundObject)
                {
                    Cost cost = GameMapObjectsConfig.Instance.GetCost(m_DesirableBuilding.identifier,
                    m_DesirableBuilding.GetFirstLevel().level);
                    if (cost.showInStore)
                        ShowDecorationInStore(m_DesirableBuilding);
                }
            };
        }

        /// <summary>
        /// The zoom waits for the hide animation: it is stored in OnEndHideWindow and clears itself
        /// once the zoom ends, and touch stays locked until then.
        /// </summary>
        private void ShowDecorationOnMap(MapObject decorationToShow)
        {
            var map = Map.Instance;
            m_Window.Hide(false, true);
            TouchLocker.Lock(-1f);
            System.Action toExecute = () =>
            {
                Tween.Delay(0f, () =>
                {
                    decorationToShow.select.Select();
                    // Selects the object, then zooms the camera to 4 over 0.5 s, centred two cells
                    // past the object's x and y.
                    map.mapPanZoom.ZoomTo(4f, map.Cell2WorldPosition(decorationToShow.x+2, decorationToShow.y+2), 0.5f).OnFinal(() =>
                    {
                        TouchLocker.Unlock(false);
                        m_Window.OnEndHideWindow = null;
                    });
                }).Start();
            };
            m_Window.OnEndHideWindow = toExecute;
        }       

        /// <summary>
        /// Hides this window and locks windows, shows the shop window after 0.3 s, and scrolls it
        /// to the decoration after another 0.3 s; the HUD block and the window lock are released
        /// only in the scroll callback.
        /// </summary>
        private void ShowDecorationInStore(MapObject decorationToShow)
        {
            var map = Map.Instance;
            map.m_HUD.ForceBlockHud = true;
            m_Window.Hide(false, true);
            WindowsLocker.Lock(0f);
            Tween.Delay(0.3f, () =>
            {
                WindowAnimationController winAnimCont = DialogsManager.GetWindowFSMUnityUI("DecorShopWindow");

                var decorationsStoreWindow = winAnimCont.GetComponentInChildren<DecorationsWindow>(true);
                winAnimCont.Show(0.43f);
                Tween.Delay(0.3f, () =>
                {
                    decorationsStoreWindow.ScrollToDecoration(decorationToShow.identifier, () =>
                    {
                        map.m_HUD.ForceBlockHud = false;
                        WindowsLocker.Unlock(false);
                    });
                }).Start();                
            }).Start();
        }
    }
}
