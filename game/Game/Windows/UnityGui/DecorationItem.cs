/*
 * Drives one card in the decoration store. Setting Description fills the title, prestige value and
 * icon, then picks one display state. A card locked by an uncompleted required quest or by a low
 * prestige rank shows only its lock message. Otherwise it shows the price, the remaining count or
 * an all-built mark, and a green or grey buy button depending on affordability. The owning window
 * calls GetShownPartSize, ScaleIcon and SetIconAlpha each frame to shrink icons at the scroll
 * edges and fade them with the window. OnBuyClick hides the store, tries the purchase, and then
 * either starts placement or opens the currency shortfall window.
 */
using Game.Cutscenes;
using I2.Loc;
using Map;
using Map.Store;
using Quests;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui {

    /// <summary>
    /// Item in "Store housewarming" window
    /// </summary>
    public class DecorationItem : MonoBehaviour {
        #region INSPECTOR PROPERTIES
        [Tooltip("название декорации")]
        [SerializeField]
        private Text m_title;
        
        /// <summary>
        /// Not serialized. It is created on the first Initialize and reused when Description is
        /// assigned again.
        /// </summary>
        [Tooltip("иконка декорации")]
        MapObjectIcon m_Icon;
        [SerializeField]
        Transform m_IconTransform;

        [Tooltip("стоимость декорации")]
        [SerializeField]
        private GameObject m_CostGO;

        [SerializeField]
        private Text m_costText;

        [SerializeField]
        private Outline m_costOutline;

        [SerializeField]
        private Shadow m_costShadow;

        [Tooltip("иконка премиум валюты")]
        [SerializeField]
        private GameObject m_premiumCurrency;

        [Tooltip("иконка игровой валюты")]
        [SerializeField]
        private GameObject m_gameCurrency;
        
        [Tooltip("заблокировано по квесту")]
        [SerializeField]
        private Text m_LockedByQuest;

        [Tooltip("заблокировано по рангу престижа")]
        [SerializeField]
        private Text m_LockedByPrestigeRank;

        [Tooltip("доступное количество")]
        [SerializeField]
        private Text m_amount;

        [Tooltip("все декорации построены")]
        [SerializeField]
        private GameObject m_AllBuildedGO;

        /// <summary>
        /// Public so the owning window can toggle its enabled flag in DisableButton.
        /// </summary>
        [Tooltip("кнопка покупки")]
        public Button m_BuyButtonGreen;

        [Tooltip("заблокированная кнопка покупки")]
        public Button m_BuyButtonGrey;

        [Tooltip("кнопка информации")]
        [SerializeField]
        private Button m_InfoButton;

        [Tooltip("величина престижа у декорации")]
        [SerializeField]
        private Text m_PrestigeCount;

        /// <summary>
        /// Colour sets for the price text, outline and shadow. The enabled set is used when the
        /// card is buyable and affordable; the disabled set is used in every other case.
        /// </summary>
        [SerializeField]
        private UITextColors m_enableCurrColor;

        [SerializeField]
        private UITextColors m_disableCurrColor;
        #endregion

        private DecorationDescription m_descr;
        private RectTransform m_RectTransform;
        /// <summary>
        /// tk2d sprites under the icon holder, gathered in Initialize so scale and alpha can be
        /// applied to them every frame.
        /// </summary>
        List<tk2dSprite> m_IconTk2dSprites = new List<tk2dSprite>();

        private float m_ItemPositionX;
        /// <summary>
        /// Cached in Initialize and used as the card's full width when computing its visible
        /// fraction.
        /// </summary>
        private float m_ItemWidth;

        /// <summary>
        /// Assigning runs Initialize, so every assignment rebuilds the whole card, including the
        /// refreshes done by the window.
        /// </summary>
        public DecorationDescription Description {
            get {
                return m_descr;
            }
            set {
                m_descr = value;
                Initialize();
            }
        }

        /// <summary>
        /// Applies a uniform scale and an x/y offset to the icon holder, keeping its current z.
        /// </summary>
        public DescriptionItemSetting SetIconPosition{
            set{
                m_IconTransform.localScale = new Vector3(value.Scale, value.Scale, value.Scale);
                m_IconTransform.localPosition = new Vector3(value.Position.x, value.Position.y, m_IconTransform.localPosition.z);
            }
        }

        /// <summary>
        /// The visible strip of the scroll content runs from -scrollPositionX to -scrollPositionX +
        /// scrollWidth, and the card spans its x plus or minus half its width. Returns the fraction
        /// inside the strip when the card crosses the left or right edge, and 1 otherwise. For
        /// example, with width 200 and scroll -100, a card at 150 starts at 50, left of 100, giving
        /// (150+100-100)/200 = 0.75.
        /// </summary>
        public float GetShownPartSize(float scrollWidth, float scrollPositionX)
        {    
            float itemShownPart = 1f; //от 0 до 1, показывается скролом
            // Re-read on every call because the card moves as the content scrolls.
            m_ItemPositionX = m_RectTransform.anchoredPosition.x;
            if (m_ItemPositionX - (m_ItemWidth / 2) < -scrollPositionX) {
                itemShownPart = Mathf.Clamp((m_ItemPositionX + (m_ItemWidth / 2) + scrollPositionX) / m_ItemWidth, 0f, 1f);
            }
            else if (m_ItemPositionX + (m_ItemWidth / 2) > -scrollPositionX + scrollWidth) {
                itemShownPart = Mathf.Clamp(((-scrollPositionX + scrollWidth) - m_ItemPositionX + (m_ItemWidth / 2)) / m_ItemWidth, 0f, 1f);
            }

            return itemShownPart;
        }

        private void Initialize() {
            m_RectTransform = transform as RectTransform;
            m_ItemWidth = m_RectTransform.rect.width;
            m_title.text = m_descr.Name;

            if (m_descr.Cost.prestige.Val > 0) {
                m_PrestigeCount.transform.parent.gameObject.SetActive(true);
                m_PrestigeCount.text = m_descr.Cost.prestige.Val.ToString();
            }
            else {
                m_PrestigeCount.transform.parent.gameObject.SetActive(false);
            }

            // Only the first Initialize creates the icon; later calls keep the existing one.
            if (m_Icon == null) {
                m_Icon = MapObjectIcon.CreateDecorationIcon(m_descr.Id, m_IconTransform);
            }
            //Собираем tk2d спрайты для прозрачности в анимации
            Transform iconHolder = m_IconTransform;
            // Icons start fully transparent, and the window's Update fades them in through
            // SetIconAlpha.
            tk2dSprite[] tk2dSprites = iconHolder.GetComponentsInChildren<tk2dSprite>();
            foreach (tk2dSprite sprite in tk2dSprites) {
                m_IconTk2dSprites.Add(sprite);
                tk2dTools.SetAlpha(sprite, 0f);
            }

            GameQuestsManager gameQuestsManager = GameQuestsSingleton.Instance.QuestsManager;
            // True when the map's prize list holds one with identifier scrollreward, via the prize
            // type's conversion to bool.
            bool scrollPrizeGranted = (bool)Map.Map.Instance.prizes.prizes.Find(p => p.identifier == "scrollreward");
            bool hasQuestRequirements = !string.IsNullOrEmpty(m_descr.Cost.requiredQuestId);
            bool buildingLocked = false;
            int lastQuestCompleteCount = 0;
            PuzzleQuest requiredQuest = hasQuestRequirements ? gameQuestsManager.Config.GetQuestById(m_descr.Cost.requiredQuestId) : null;
            // The completion count is only read when the quest exists in config; otherwise it
            // stays 0.
            if (hasQuestRequirements && requiredQuest != null) {
                lastQuestCompleteCount = gameQuestsManager.GetQuestCompleteTotalCount(m_descr.Cost.requiredQuestId);
            }

            // A decoration granted by a finisher reward skips the quest lock entirely.
            bool isUnlockByFinisher = State.player.Finisher.GetRewardDecorCount(m_descr.Id) > 0;
            if (hasQuestRequirements && !isUnlockByFinisher) {
                // The card also stays locked when the required quest was completed exactly once,
                // is the most recently completed quest, and the scrollreward prize is present.
                bool lastCompletedIsCurrentRequirement =
                          lastQuestCompleteCount == 1 &&
                          gameQuestsManager.LastCompletedQuest != null &&
                          gameQuestsManager.LastCompletedQuest.ID == m_descr.Cost.requiredQuestId &&
                          scrollPrizeGranted;

                if (lastQuestCompleteCount == 0 || lastCompletedIsCurrentRequirement) {
                    //hide store item UI, block building
                    if (!Misc.IsQuestFinisher(m_descr.Cost.requiredQuestId)) {
                        if (requiredQuest != null) {
                            List<QuestLevel> questLevels = requiredQuest.Levels;
                            // Level ids are reduced by stripping leading X and 0 characters, so
                            // X012 becomes 12. The first and last levels give the range shown, or
                            // a single level when both are equal.
                            int minLevel = int.Parse(questLevels[0].ID.TrimStart('X', '0'));
                            int maxLevel = int.Parse(questLevels[questLevels.Count - 1].ID.TrimStart('X', '0'));
                            if (maxLevel != minLevel) {
                                string lockedMessage = LocalizationManager.GetTermTranslation("alert_decoration_required_levels_multiple_short");
                                m_LockedByQuest.text = string.Format(lockedMessage, minLevel, maxLevel);
                            }
                            else {
                                string lockedMessage = LocalizationManager.GetTermTranslation("alert_decoration_required_levels_single_short");
                                m_LockedByQuest.text = string.Format(lockedMessage, minLevel);
                            }
                        }
                        else {
                            // A required quest that is absent from config gets a generic message
                            // and an error log instead of a level range.
                            string lockedMessage = LocalizationManager.GetTermTranslation("alert_decoration_required_levels_to_appear_soon");
                            m_LockedByQuest.text = lockedMessage;
                            Debug.LogError($"Decoration {m_descr.Id} wanted quest {m_descr.Cost.requiredQuestId} to be completed, but it's not presented in config (yet).");
                        }
                    }
                    else {
                        m_LockedByQuest.text = LocalizationManager.GetTermTranslation("decorations_item_locked_by_finisher");
                    }
                    // Only the lock text remains visible. Returning here skips the prestige check
                    // and the price setup.
                    m_LockedByQuest.gameObject.SetActive(true);
                    m_LockedByPrestigeRank.gameObject.SetActive(false);
                    m_CostGO.SetActive(false);
                    m_amount.transform.parent.gameObject.SetActive(false);
                    m_AllBuildedGO.SetActive(false);
                    m_BuyButtonGreen.gameObject.SetActive(false);
                    m_BuyButtonGrey.gameObject.SetActive(false);
                    return;
                }
            }

            // A rank of 0 means no prestige requirement. The comparison locks the item only when
            // the player's PrestigeRank is strictly below the required value.
            if (m_descr.Cost.requiredPrestigeRank.Val > 0 && m_descr.Cost.requiredPrestigeRank.Val > State.current.PrestigeRank) {
                string lockedMessage = LocalizationManager.GetTermTranslation("decorations_item_locked_by_prestige_rank");
                string romanRank = Misc.GetPrestigeRankRomanNumber(m_descr.Cost.requiredPrestigeRank.Val);
                m_LockedByPrestigeRank.text = string.Format(lockedMessage, romanRank);
                // Same layout as the quest lock, but the rank message is shown as a roman numeral.
                m_LockedByQuest.gameObject.SetActive(false);
                m_LockedByPrestigeRank.gameObject.SetActive(true);
                m_CostGO.SetActive(false);
                m_amount.transform.parent.gameObject.SetActive(false);
                m_AllBuildedGO.SetActive(false);
                m_BuyButtonGreen.gameObject.SetActive(false);
                m_BuyButtonGrey.gameObject.SetActive(false);
                return;
            }

            m_LockedByQuest.gameObject.SetActive(false);
            m_LockedByPrestigeRank.gameObject.SetActive(false);
            //enable custom cost
            m_CostGO.SetActive(true);

            // The price is written before the count check, and its container is hidden again below
            // if everything is built.
            m_costText.text = m_descr.Cost.Currency.Cost.Val.ToString();

            // Hides the other currency's icon. The card counts as locked when the player's balance
            // in the price's currency is below the price.
            if (m_descr.Cost.Currency.Type == Game.Currency.CurrencyType.Game) {
                m_premiumCurrency.SetActive(false);
                buildingLocked = (State.player.GameCurrency.Val) < m_descr.Cost.Currency.Cost.Val;
            }
            else {
                m_gameCurrency.SetActive(false);
                buildingLocked = (State.player.PremiumCurrency.Val) < m_descr.Cost.Currency.Cost.Val;
            }

            bool showDecoration = false;

            //если количество декораций неограниченно
            if (m_descr.Count == DecorationDescription.INFINITY) {
                showDecoration = true;
                m_amount.transform.parent.gameObject.SetActive(false);
                m_AllBuildedGO.SetActive(false);
                m_BuyButtonGreen.gameObject.SetActive(!buildingLocked);
                m_BuyButtonGrey.gameObject.SetActive(buildingLocked);

            }
            //если количество декораций ограничено и не все декорации построены
            else if (m_descr.Count > 0) {
                showDecoration = true;
                m_amount.transform.parent.gameObject.SetActive(true);
                m_amount.text = m_descr.Count.ToString();
                m_AllBuildedGO.SetActive(false);
                m_BuyButtonGreen.gameObject.SetActive(!buildingLocked);
                m_BuyButtonGrey.gameObject.SetActive(buildingLocked);
            }
            else {
                m_CostGO.SetActive(false);
                m_amount.transform.parent.gameObject.SetActive(false);
                m_AllBuildedGO.SetActive(true);
                m_BuyButtonGreen.gameObject.SetActive(false);
                m_BuyButtonGrey.gameObject.SetActive(false);
            }

            //включенная и выключенная валюта
            if (!buildingLocked && showDecoration) {
                m_costText.color = m_enableCurrColor.TextColor;
                m_costOutline.effectColor = m_enableCurrColor.OutlineColor;
                m_costShadow.effectColor = m_enableCurrColor.ShadowColor;
            }
            else {
                m_costText.color = m_disableCurrColor.TextColor;
                m_costOutline.effectColor = m_disableCurrColor.OutlineColor;
                m_costShadow.effectColor = m_disableCurrColor.ShadowColor;
            }
        }

        public void OnBuyClick() {
            Hashtable eventParams = new Hashtable();
            eventParams.Add("Name", m_descr.Id);
            // Analytics tag the purchase with the current quest, or with endgame when no quest is
            // active.
            PuzzleQuest quest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            string currentQuest = string.Empty;
            if (quest != null) {
                currentQuest = quest.ID;
            }
            else {
                currentQuest = "endgame";
            }
            eventParams.Add("Quest", currentQuest);

            WindowAnimationController storeWindow = DialogsManager.GetWindowFSMUnityUI("DecorShopWindow");
            var window = storeWindow.GetComponentInChildren<DecorationsWindow>();
            if (storeWindow != null) {
                // The store is hidden before the purchase is attempted, whatever its outcome.
                storeWindow.Hide(false, true);
            }
            
            // On success, the HUD block is lifted unless the decoration tutorial is active. The
            // cutscene for this id then runs and map placement starts.
            if (m_descr.Cost.TryBuy()) {
                if (!Tutorial.IsTutorialActive(Tutorial.Type.Decoration)) {
                    Map.Map.Instance.m_HUD.ForceBlockHud = false;
                }
                CutsceneCaller.Run(m_descr.Id);
                Map.Map.Instance.StartPurchaseProcess(m_descr.Id);
            }
            else {
                eventParams.Add("gameCoin", State.current.GameCurrency.Val);
                eventParams.Add("Status", "Fail");

                // On failure, the shortfall from GetDeficit is passed with its dust price to the
                // no-currency window, together with the store window.
                int deficit = m_descr.Cost.GetDeficit();
                DialogsManager
                    .GetWindowFSMUnityUI("NoGameCurrencyWindow")
                    .GetComponent<Map.Store.NoGameCurrencyWindow>()
                    .SetUpNoGameCurrencyEvent(
                    deficit,
                    GameCurrencyConfig.Instance.GetPriceForDust(deficit),
                    DialogsManager.GetWindowFSMUnityUI("DecorShopWindow"));
            }
            // Sent for both outcomes. A failure also carries the game currency balance and a Fail
            // status.
            Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyDecoration, eventParams);

        }

        public void ScaleIcon(float shownPart) {
            // Maps a visible fraction of 0.5 to 1 onto a scale of 0 to 1, so a card less than half
            // visible has no icon. For example, 0.75 gives a scale of 0.5.
            float iconScaleMultiplyer = Mathf.Clamp((shownPart - 0.5f) * 2, 0f, 1f);
            foreach (tk2dSprite sprite in m_IconTk2dSprites) {
                sprite.scale = Vector3.one * iconScaleMultiplyer;
            }
        }

        public void SetIconAlpha(float alpha) {
            foreach (tk2dSprite sprite in m_IconTk2dSprites) {
                tk2dTools.SetAlpha(sprite, alpha);
            }
        }

        /// <summary>
        /// A value of true shows the info button and false hides it.
        /// </summary>
        public void HideInfo(bool active) {
            m_InfoButton.gameObject.SetActive(active);
        }

    }
}
