/*
 * Builds and refreshes the decoration store list. On enable it either rebuilds everything or, when
 * items already exist, recomputes each description in place. A rebuild collects store-visible
 * decorations from the map's available objects, sorts them by SortId and creates one
 * DecorationItem per entry. Every frame Update sizes each icon from how much of its card the
 * scroll shows, and copies the window CanvasGroup alpha to the icons while it changes. Tutorial
 * hooks can lock buttons, toggle scrolling and ease the list toward a given decoration; analytics
 * record the window's opening and closing.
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
    /// Store housewarming window
    /// </summary>
    public class DecorationsWindow : WindowUnityUI {
        /// <summary>
        /// Matched to decorations by map object identifier to set each icon's scale and position.
        /// </summary>
        [SerializeField] [Space] [Tooltip("Setting for init items scale and position")]
        private DescriptionItemSetting[] _descriptionItemSettings;

        #region PRIVATE PROPERTIES
        private RectTransform m_ContentRect;
        private float m_ScrollWidth;

        /// <summary>
        /// Kept index-aligned with m_items, so the i-th card shows the i-th description.
        /// UpdateDecoration relies on this.
        /// </summary>
        List<DecorationDescription> m_decorations = new List<DecorationDescription>();
        List<DecorationItem> m_items = new List<DecorationItem>();

        CanvasGroup m_WindowCanvasGroup;
        /// <summary>
        /// True while icon alpha should follow the window's CanvasGroup.
        /// </summary>
        bool m_DoUpdateTk2dIconsAlpha;

        private string m_QuestId = string.Empty;
        #endregion


        #region UNITY METHODS

        private void OnEnable() {
            Tutorial.Trigger(Tutorial.Signal.DecorationsStoreWindowOpened);
            // If either list is empty, OnDestroy is called directly to clear leftovers, so
            // CreateDecoration's early return does not block the rebuild.
            if (m_items.Count == 0 || m_decorations.Count == 0) {
                OnDestroy();
                CreateDecoration();
            }
            else {
                UpdateDecoration();
            }
        }

        [SerializeField] private UnityEngine.UI.Button _exitButton;

        private void Update() {
            float alpha = m_WindowCanvasGroup.alpha;
            foreach (DecorationItem decorItem in m_items) {
                float itemShownPart = decorItem.GetShownPartSize(m_ScrollWidth, m_ContentRect.anchoredPosition.x);
                decorItem.ScaleIcon(itemShownPart);
                if (m_DoUpdateTk2dIconsAlpha) {
                    decorItem.SetIconAlpha(alpha);
                }
            }

            //Остановка анимации прозрачности
            if (m_DoUpdateTk2dIconsAlpha) {
                if (alpha > 0.99f) {
                    m_DoUpdateTk2dIconsAlpha = false;
                }
            }
            else if (alpha < 1f) {
                m_DoUpdateTk2dIconsAlpha = true;
            }
        }
        #endregion

        /// <summary>
        /// Does nothing while any item or description exists, so OnDestroy must run first to force
        /// a rebuild.
        /// </summary>
        public void CreateDecoration() {

            if (m_items.Count > 0 || m_decorations.Count > 0) {
                return;
            }

            m_ContentRect = ScrollContent.transform as RectTransform;
            // The visible width is taken from the content's parent rectangle and is passed to
            // every card's visibility check.
            m_ScrollWidth = (m_ContentRect.parent as RectTransform).rect.width;

            if (m_WindowCanvasGroup == null) {
                m_WindowCanvasGroup = transform.parent.GetComponent<CanvasGroup>();
            }

            Prepare();

            foreach (DecorationDescription descr in m_decorations) {
                GameObject item = CreateItem();

                DecorationItem itemComponent = item.GetComponent<DecorationItem>();

                // Assigning Description runs the card's Initialize.
                itemComponent.Description = descr;

                m_items.Add(itemComponent);
                if (_descriptionItemSettings == null || _descriptionItemSettings.Length == 0) {
                    continue;
                }

                // Every setting with a matching Id is applied in order, so with duplicates the
                // last one wins.
                foreach (var setting in _descriptionItemSettings) {
                    if (descr.m_mapObject.identifier != setting.Id) {
                        continue;
                    }
                    itemComponent.SetIconPosition = setting;
                }
            }

            // Starts alpha tracking so the freshly transparent icons fade in together with the
            // window.
            m_DoUpdateTk2dIconsAlpha = true;
            Tutorial.Trigger(Tutorial.Signal.DecorationsStoreWindowOpened);

            PuzzleQuest quest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            if (quest != null) {
                m_QuestId = quest.ID;
            }
            else {
                m_QuestId = "endgame";

            }

            Hashtable eventQuest = new Hashtable();
            // Sends a payload of the form Decoration mapped to the quest id and enter.
            eventQuest.Add(m_QuestId, "enter");

            Hashtable events = new Hashtable();
            events.Add("Decoration", eventQuest);

            Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, events);
        }

        /// <summary>
        /// Keeps decorations that are neither appearing nor ground objects, costed at their first
        /// level, and only those whose cost is marked showInStore. They are then ordered ascending
        /// by the cost's sort number; List.Sort is unstable, so equal numbers may appear in any
        /// order.
        /// </summary>
        private void Prepare() {
            //Cмотрим доступные для постройки декорации
            Dictionary<string, MapObject> availableObjects = Map.Map.Instance.MapObjectsController.m_AvailableObjectsCollection;
            foreach (var key in availableObjects) {
                if (key.Value.isDecoration && !key.Value.isAppearing && !key.Value.isGroundObject) {
                    Cost c = GameMapObjectsConfig.Instance.GetCost(key.Key, key.Value.GetFirstLevel().level, false);
                    if (c.showInStore) {
                        DecorationDescription descr = new DecorationDescription();
                        descr.Init(key.Value, c);
                        m_decorations.Add(descr);
                    }
                }
            }

            m_decorations.Sort((x, y) => x.SortId.CompareTo(y.SortId));

        }

        private void OnDisable() {
            Tutorial.Trigger(Tutorial.Signal.DecorationsStoreWindowClosed);
        }

        /// <summary>
        /// Recomputes each description from fresh cost data and reassigns it to the matching card,
        /// so counts and lock states reflect recent purchases. The set of decorations is not
        /// re-filtered; that only happens on a full rebuild.
        /// </summary>
        public void UpdateDecoration() {
            for (int i = 0; i < m_decorations.Count; i++) {
                Cost c = GameMapObjectsConfig.Instance.GetCost(m_decorations[i].m_mapObject.identifier, m_decorations[i].m_mapObject.GetFirstLevel().level, false);

                DecorationDescription decorationDescription = new DecorationDescription();
                decorationDescription.Init(m_decorations[i].m_mapObject, c);
                m_items[i].Description = decorationDescription;
            }
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Runs when Unity destroys the window and is also called from OnEnable. Destroys every
        /// card and empties both lists.
        /// </summary>
        private void OnDestroy() {
            m_DoUpdateTk2dIconsAlpha = false;
            foreach (DecorationItem item in m_items) {
                GameObject.Destroy(item.gameObject);
            }
            m_items.Clear();
            m_decorations.Clear();
        }

        #endregion

        #region PUBLIC METHODS


        /// <summary>
        /// Returns null when index is not below the item count.
        /// </summary>
        public DecorationItem GetDecorationItem(int index) {
            DecorationItem findItem = null;
            if (m_items != null && m_items.Count > index) {
                findItem = m_items[index];
            }

            return findItem;
        }

        /// <summary>
        /// Lifts the HUD block unless the decoration tutorial is active, and reports a close event
        /// keyed by the quest id recorded when the list was built.
        /// </summary>
        public void OnCloseButtonClick() {
            if (!Tutorial.IsTutorialActive(Tutorial.Type.Decoration)) {
                Map.Map.Instance.m_HUD.ForceBlockHud = false;
            }
            Hashtable quest = new Hashtable();
            quest.Add(m_QuestId, "close");

            Hashtable events = new Hashtable();
            events.Add("Decoration", quest);

            Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, events);
        }

        public void SwitchScroll(bool enabled) {
            // The ScrollRect is looked up two levels above the content object.
            ScrollContent.transform.parent.parent.GetComponent<ScrollRect>().enabled = enabled;
        }

        public void HideInfo(bool active) {
            for (int i = 0; i < m_items.Count; i++) {
                m_items[i].HideInfo(active);
            }

        }

        /// <summary>
        /// Only the green buy buttons and the exit button are toggled, through their enabled flag
        /// rather than their active state.
        /// </summary>
        public void DisableButton(bool active) {
            for (int i = 0; i < m_items.Count; i++) {
                m_items[i].m_BuyButtonGreen.enabled = active;
            }
            _exitButton.enabled = active;
        }

        #endregion

        #region TUTORIAL METHODS
        /// <summary>
        /// Scroll a list with certain item on center
        /// </summary>
        /// <param name="buildingId">Building ID to scroll on center</param>
        /// <param name="onComplete"></param>
        public void ScrollToDecoration(string buildingId, System.Action onComplete) {

            DecorationItem foundDecorItem = null;

            foreach (DecorationItem decorationItem in m_items) {
                if (decorationItem.Description.Id == buildingId) {
                    foundDecorItem = decorationItem;
                    break;
                }
            }

            if (foundDecorItem != null) {
                StartCoroutine(ScrollContentToDecoration(foundDecorItem, onComplete));
            }
        }

        private IEnumerator ScrollContentToDecoration(DecorationItem itemToScroll, System.Action onComplete) {
            float fromX = 0;
            float toX = 0;

            if (itemToScroll != null) {
                fromX = m_ContentRect.anchoredPosition.x;
                // The target is the negated card x less half its width, clamped between minus the
                // content width and 0. For example, a card at 500 with width 200 gives -400.
                toX = -(itemToScroll.transform.localPosition.x - (itemToScroll.transform as RectTransform).sizeDelta.x / 2);

                toX = Mathf.Clamp(toX, -m_ContentRect.sizeDelta.x, 0);
            }
            else {
                fromX = m_ContentRect.anchoredPosition.x;
                toX = 0;
            }

            Tween.Value(1.0f, 0.0f)
                .From(0)
                .To(1)
                .OnUpdate(v => {
                    // Sine easing: v of 0, 0.5 and 1 gives 0, 0.5 and 1, moving slowly at both
                    // ends.
                    float value = (Mathf.Sin(-Mathf.PI / 2 + (v * Mathf.PI)) + 1) / 2;
                    float x = Mathf.Lerp(fromX, toX, value);
                    m_ContentRect.anchoredPosition = new Vector2(x, m_ContentRect.localPosition.y);
                })
                .RealTime
                .Start();

            // onComplete fires after a fixed one-second real-time wait, not when the tween reports
            // its end.
            yield return new WaitForSecondsRealtime(1.0f);

            if (onComplete != null) {
                onComplete();
            }
        }

        #endregion
    }

}
