/*
 * Drives a collections window with two areas. Single items are laid out in pages of up to 12, with
 * paging dots. Composite items are shown three at a time (above, selected, below), together with
 * the selected item's parts and an assemble button. Init builds both areas from the collections
 * manager once per enable, and OnDisable destroys everything and resets the flag, so the next
 * enable rebuilds from current data. Assembling hides the window and then, depending on the reward
 * type, runs a cutscene either directly or after a camera zoom, keeping IsStartBuildReward raised
 * until the sequence ends.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Game.Cutscenes;
using Game.Windows.UnityGui;
using Newtonsoft.Json.Linq;
using Debug = UnityEngine.Debug;


namespace Map
{
    public class CollectionsWindow : MonoBehaviour
    {
        /// <summary>
        /// A const field is not serialized, so this stays 12 whatever the inspector shows.
        /// </summary>
        [SerializeField] private const int m_MaxSingleItemsOnPage = 12;
        [SerializeField] private Game.Windows.UnityGui.ContentPaging m_PagingDots;
        
        [Header("Item's prefabs")]
        [SerializeField] private GameObject m_SingleItemsPagePrefab;
        [SerializeField] private GameObject m_SingleItemPrefab;
        [SerializeField] private GameObject m_CompositeItemPrefab;
        [SerializeField] private GameObject m_CompositeItemPartPrefab;
        
        [Header("Scrolls")]
        [Tooltip("Parent of composite item parts content")]
        [SerializeField] private Transform m_CompositeItemPartsContent;
        [Tooltip("Parent of collection composite items content")]
        [SerializeField] private Transform m_CompositeItemsContent;
        [Tooltip("Parent of collection single items content")]
        [SerializeField] private Transform m_SingleItemsContent;
        
        [Header("Details content")]
        [Tooltip("Name of selected composite item")]
        [SerializeField] private Localize m_SelectedCompositeItemTitle;
        [Tooltip("Assemble button green")]
        [SerializeField] private UnityUISimpleButton m_AssembleButtonEnabled;
        [Tooltip("Assemble button grey")]
        [SerializeField] private UnityUISimpleButton m_AssembleButtonDisabled;
        [SerializeField]
        [Tooltip("Prefab effect for show new open collection item")]
        private GameObject _openEffect;
        [Tooltip("")]
        [SerializeField] private Text m_ItemIsAssembled;

        [Header("Composite item content")]
        [Tooltip("Prestige for reward decoration")]
        [SerializeField] private Text m_RewardDecorationPrestigeAmount;
        [SerializeField] private RectTransform m_TopCompositeItemTransform;
        [SerializeField] private RectTransform m_MiddleCompositeItemTransform;
        [SerializeField] private RectTransform m_BottomCompositeItemTransform;
        [Tooltip("Button to shift decorations array")]
        [SerializeField] private UnityUISimpleButton m_CompositeItemsShiftUpButton;
        [Tooltip("Button to shift decorations array")]
        [SerializeField] private UnityUISimpleButton m_CompositeItemsShiftDownButton;
        
        [Header("Exit button")]
        [Tooltip("Exit button")]
        [SerializeField] private UnityUISimpleButton m_CloseButton;

        private readonly List<CollectionSingleItem>            m_SingleElements        = new List<CollectionSingleItem>();
        private readonly List<CollectionCompositeItem>         m_CompositeElements     = new List<CollectionCompositeItem>();
        private readonly List<CollectionCompositeItemPart>     m_CompositeElementParts = new List<CollectionCompositeItemPart>();
        
        /// <summary>
        /// Maps each page index to the ids of the single items on that page. InitSingleItems fills
        /// it and OpenPageWithItem searches it.
        /// </summary>
        private readonly Dictionary<int, List<string>> _pagesElements = new Dictionary<int, List<string>>();
        
        private CollectionCompositeItem  m_SelectedCompositeItem;
        /// <summary>
        /// Index in m_CompositeElements of the selected item, which sits in the middle slot. Its
        /// neighbours at index − 1 and index + 1 fill the top and bottom slots.
        /// </summary>
        private int                      m_CurrentMiddleItemNumber = 1;
        private GameCollectionsManager   m_CollectionsManager;
        private bool _isInit;

        /// <summary>
        /// Set to true when assembly starts. It is cleared by a cutscene callback, or straight away
        /// if the reward type is neither Manual nor Auto.
        /// </summary>
        public bool IsStartBuildReward { get; private set; }
        
        /// <summary>
        /// Fetched lazily on first use. InitCompositeItems and InitCompositeItemDetails read the
        /// backing field directly, so they depend on this getter having run first, which
        /// InitSingleItems does.
        /// </summary>
        private GameCollectionsManager CollectionsManager
        {
            get
            {
                if (m_CollectionsManager == null)
                {
                    m_CollectionsManager = GameQuestsSingleton.Instance.GameCollectionsManager;
                }

                return m_CollectionsManager;
            }
        }

        private void Awake()
        {
            var map = Map.Instance;
            // The close button's handler only clears the HUD block flag.
            m_CloseButton.NotFsmAction = () =>
                                         {
                                             map.m_HUD.ForceBlockHud = false;
                                         };
                                         
            m_AssembleButtonEnabled.NotFsmAction  = AssembleCompositeItem;
            m_AssembleButtonDisabled.NotFsmAction = () =>
                                                    {
                                                        var alertMessage = LocalizationManager.GetTermTranslation("alert_collection_assemble_is_not_complete");
                                                        // The alert text receives the number of parts the
                                                        // selected composite needs as its format argument.
                                                        map.m_HUD.ShowAlertTranslate(string.Format(alertMessage, m_SelectedCompositeItem.Descr.Parts.Count), false);
                                                    };

            // The up button selects the previous item (index − 1) and the down button selects the
            // next one (index + 1).
            m_CompositeItemsShiftUpButton.NotFsmAction = () =>
                                                         {
                                                             ShiftCompositeItemsDown();
                                                         };
            m_CompositeItemsShiftDownButton.NotFsmAction = () =>
                                                           {
                                                               ShiftCompositeItemsUp();
                                                           };
        }

        private void OnEnable()
        {
           // Init is guarded by _isInit, which OnDisable resets, so each enable rebuilds the
           // content exactly once.
           Init();
        }

        public void Init()
        {
            if (_isInit) return;
            
            InitSingleItems();
            InitCompositeItems();

            _isInit = true;
        }
        
        private void InitSingleItems()
        {
            int counter = 0;
            GameObject pageGO = null;
            int pageKey = 0;
            foreach (var description in CollectionsManager.CurrentCollectionSingleItems)
            {
                // A new page object starts whenever pageGO is null, which happens before the first
                // item and after every 12th. For example, 25 items make pages 0, 1 and 2 holding
                // 12, 12 and 1 items, and each page gets a paging dot.
                if (pageGO == null)
                {
                    pageGO = Instantiate(m_SingleItemsPagePrefab, m_SingleItemsContent);
                    _pagesElements[pageKey] = new List<string>();
                    m_PagingDots.AddPage(pageGO);
                }
                
                GameObject go = Instantiate(m_SingleItemPrefab, pageGO.transform);
                CollectionSingleItem item = go.GetComponent<CollectionSingleItem>();
                item.Init(description);
                m_SingleElements.Add(item);
                _pagesElements[pageKey].Add(description.Id);
                counter++;
                
                if (counter == m_MaxSingleItemsOnPage)
                {
                    counter = 0;
                    pageGO = null;
                    pageKey++;
                }
            }
            
            // With no single items there are no dots, so nothing lights up.
            m_PagingDots.SetSelected(0);
        }
        
        private void InitCompositeItems()
        {
            CollectionCompositeItem toSelect = null;
            // Reset before the loop. SelectCompositeItem sets the real index.
            m_CurrentMiddleItemNumber = 0;
            foreach (var description in CollectionsManager.CurrentCollectionCompositeItems)
            {
                GameObject      go   = Instantiate(m_CompositeItemPrefab, m_CompositeItemsContent);
                CollectionCompositeItem item = go.GetComponent<CollectionCompositeItem>();
                item.Init(description);
                m_CompositeElements.Add(item);
                // Every composite starts hidden. Only the selected item and its two neighbours are
                // shown later.
                go.SetActive(false);

                // Keeps the first composite, in manager order, that can be assembled.
                if (toSelect == null)
                {
                    var canAssemble = m_CollectionsManager.CanAssembleComposite(description);
                    if (canAssemble)
                    {
                        toSelect = item;
                    }
                }
            }
            
            // If no composite can be assembled, index 1 is preferred, which gives the middle slot
            // a neighbour both above and below. With only one composite, index 0 is used, and with
            // none, nothing is selected.
            if (toSelect != null)
            {
                SelectCompositeItem(toSelect);
            }
            else if (m_CompositeElements.Count > 1)
            {
                SelectCompositeItem(m_CompositeElements[1]);
            }
            else if (m_CompositeElements.Count > 0)
            {
                SelectCompositeItem(m_CompositeElements[0]);
            }
        }
        
        public void SelectCompositeItem(CollectionCompositeItem compositeItem)
        {
            // The order matters: the old trio is hidden using the old index before the index
            // changes, and only then is the new trio positioned and shown.
            SwitchCurrentShownItemsVisibility(false);
            m_SelectedCompositeItem   = compositeItem;
            m_CurrentMiddleItemNumber = m_CompositeElements.IndexOf(m_SelectedCompositeItem);
            InitCompositeItemDetails();
            SetPositionsToShownCompositeItems();
            SwitchCurrentShownItemsVisibility(true);
        }

        public void SelectCompositeItemByDescription(CollectionCompositeItemDescription compositeItemDescription)
        {
            // Matches on the description id, not on the object reference.
            var compositeItem = m_CompositeElements.Find(c => c.Descr.Id == compositeItemDescription.Id);
            SelectCompositeItem(compositeItem);
        }
        
        public void HighlightSingleItem(CollectionCompositeItemPart compositeItemPart)
        {
            // Matched on the description id. The coroutine scrolls the paging view to the item's
            // page and calls Highlight once the scroll time has passed.
            var singleItemToHighlight = m_SingleElements.Find(item => item.Description.Id == compositeItemPart.Description.Id);
            if (singleItemToHighlight != null)
            {
                StartCoroutine(m_PagingDots.ScrollContentToItem(singleItemToHighlight.gameObject,
                                                                     singleItemToHighlight.Highlight));
            }
        }
        
        public void StopHighlightingSingleItems()
        {
            foreach (var item in m_SingleElements)
            {
                // Stops the tweens keyed to each single item.
                Tween.Stop(item);
            }
        }

        private void SetPositionsToShownCompositeItems()
        {
            // The top and bottom slots are filled only when a neighbour exists, so the first and
            // last items leave one slot empty.
            if (m_CurrentMiddleItemNumber > 0)
            {
                m_CompositeElements[m_CurrentMiddleItemNumber - 1].transform.position = m_TopCompositeItemTransform.position;
            }
            m_CompositeElements[m_CurrentMiddleItemNumber].transform.position = m_MiddleCompositeItemTransform.position;
            if (m_CurrentMiddleItemNumber < m_CompositeElements.Count - 1)
            {
                m_CompositeElements[m_CurrentMiddleItemNumber + 1].transform.position = m_BottomCompositeItemTransform.position;
            }
        }

        private void ShiftCompositeItemsUp()
        {
            if (m_CurrentMiddleItemNumber < m_CompositeElements.Count - 1)
            {
                SelectCompositeItem(m_CompositeElements[m_CurrentMiddleItemNumber + 1]);
            }
        }

        private void ShiftCompositeItemsDown()
        {
            if (m_CurrentMiddleItemNumber > 0)
            {
                SelectCompositeItem(m_CompositeElements[m_CurrentMiddleItemNumber - 1]);
            }
        }
        
        private void SwitchCurrentShownItemsVisibility(bool active)
        {
            // Uses the same three indices as SetPositionsToShownCompositeItems, so exactly the
            // positioned items are shown or hidden.
            if (m_CurrentMiddleItemNumber > 0)
            {
                m_CompositeElements[m_CurrentMiddleItemNumber - 1].gameObject.SetActive(active);
            }
            m_CompositeElements[m_CurrentMiddleItemNumber].gameObject.SetActive(active);
            if (m_CurrentMiddleItemNumber < m_CompositeElements.Count - 1)
            {
                m_CompositeElements[m_CurrentMiddleItemNumber + 1].gameObject.SetActive(active);
            }
        }

        private void InitCompositeItemDetails()
        {
            // Parts from the previous selection are destroyed before the new ones are created.
            foreach (var part in m_CompositeElementParts)
            {
                Destroy(part.gameObject);
            }
            m_CompositeElementParts.Clear();
            // The reward decoration's map object supplies the title term and the identifier used
            // to read the level-1 prestige cost.
            var rewardDecoration = Map.Instance.MapObjectsController.FindObject(m_SelectedCompositeItem.Descr.BuildingReward.Id);
            
            m_SelectedCompositeItemTitle.SetTerm(rewardDecoration.NameTerm);
            m_SelectedCompositeItemTitle.OnLocalize();
            
            m_RewardDecorationPrestigeAmount.text =
                GameMapObjectsConfig.Instance.GetCost(rewardDecoration.identifier, 1).prestige.Val.ToString();
            
            // A count above zero means this composite has already been assembled, and then only
            // the assembled label is shown. Otherwise, CanAssembleComposite decides whether the
            // enabled or the disabled assemble button appears.
            var hasCollected = m_SelectedCompositeItem.Descr.Count > 0;
            var canAssemble = m_CollectionsManager.CanAssembleComposite(m_SelectedCompositeItem.Descr);
            
            foreach (var partId in m_SelectedCompositeItem.Descr.Parts)
            {
                GameObject      partGO = Instantiate(m_CompositeItemPartPrefab,
                                                     m_CompositeItemPartsContent);
                CollectionCompositeItemPart compositeItemPart = partGO.GetComponent<CollectionCompositeItemPart>();
                
                // Each part id is looked up among the current single items. A missing id is
                // logged, and no part entry is added to the list.
                var itemDesc = CollectionsManager.CurrentCollectionSingleItems.Find(element => element.Id == partId);
                if (itemDesc != null)
                {
                    compositeItemPart.Init(itemDesc);
                    m_CompositeElementParts.Add(compositeItemPart);
                }
                else
                {
                    Debug.LogError($"Couldn't find part {partId} of composite item");
                }
            }

            m_AssembleButtonEnabled.gameObject.SetActive(!hasCollected && canAssemble);
            m_AssembleButtonDisabled.gameObject.SetActive(!hasCollected && !canAssemble);
            m_ItemIsAssembled.gameObject.SetActive(hasCollected);
        }
        
        private void AssembleCompositeItem()
        {
            IsStartBuildReward = true;

            var map = Map.Instance;
            map.m_HUD.ForceBlockHud = false;
            
            // The window is hidden through the dialogs manager, by name, before the reward plays.
            var wnd = DialogsManager.GetWindowFSMUnityUI("CollectionsWindow");
            
            wnd.Hide(false, true);
            
            if (Map.Instance.MapObjectsController.selectedObject != null)
            {
                Map.Instance.MapObjectsController.selectedObject.select.UnSelect();
            }

            if (m_SelectedCompositeItem.Descr.BuildingRewardType == CollectionCompositeItemDescription.CollectionBuildingReward.Manual)
            {
                // Manual reward: runs the cutscene keyed by the reward building's id and starts
                // the building process straight away. The flag is cleared when the cutscene's
                // callback runs.
                CutsceneCaller.Run(m_SelectedCompositeItem.Descr.BuildingReward.Id, () => { IsStartBuildReward = false; });
                GameQuestsSingleton.Instance.GameCollectionsManager.StartRewardBuildingProcess(m_SelectedCompositeItem.Descr);
            }
            else if (m_SelectedCompositeItem.Descr.BuildingRewardType == CollectionCompositeItemDescription.CollectionBuildingReward.Auto)
            {
                // The camera target is the reward cell shifted by 2 on both axes. For example, a
                // reward at (10, 7) centres the camera on cell (12, 9).
                var cameraWorldPosition = Map.Instance.Cell2WorldPosition(m_SelectedCompositeItem.Descr.BuildingReward.Position.x + 2,
                                                                           m_SelectedCompositeItem.Descr.BuildingReward.Position.y + 2);
                var     cameraZoomDuration = 0.5f;
                Map.Instance.mapPanZoom.ZoomTo(4.5f, cameraWorldPosition, cameraZoomDuration, 0f);
                // Touch input and the HUD stay locked for the 0.5 s zoom. The delayed callback
                // unlocks both before starting the cutscene.
                TouchLocker.Lock();
                map.m_HUD.ForceBlockHud = true;
                Tween.Delay(cameraZoomDuration, () =>
                                 {
                                     map.m_HUD.ForceBlockHud = false;
                                     TouchLocker.Unlock();
                                     // The cutscene receives two callbacks. The first assembles
                                     // the composite through the manager; the second clears the
                                     // flag and fades all HUD buttons back in.
                                     CutsceneCaller.Run(m_SelectedCompositeItem.Descr, () =>
                                                                                                 {
                                                                                                     GameQuestsSingleton.Instance.GameCollectionsManager.AssembleCompositeItem(m_SelectedCompositeItem.Descr);
                                                                                                 },
                                                                                         () =>
                                                                                         {
                                                                                             IsStartBuildReward = false;
                                                                                             map.StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
                                                                                         });
                                 })
                     .Start();
            }
            else
            {
                // Any other reward type only clears the flag.
                IsStartBuildReward = false;
            }
        }

        public void PlayEffectOnItem(string itemId)
        {
            // Ignored before Init, because no single items exist yet. Only the first item with a
            // matching id gets the effect.
            if (!_isInit) return;

            foreach (var item in m_SingleElements)
            {
                if (item.Description.Id != itemId) continue;
                
                Instantiate(_openEffect, item.transform);
                break;
            }
        }

        /// <summary>
        /// Открывает страницу с нужным пазлом
        /// </summary>
        public float OpenPageWithItem(string itemId)
        {
            // The break leaves only the inner loop, so the outer loop keeps scanning and the last
            // composite listing the id as a part is the one selected.
            CollectionCompositeItem compositeItem = null;
            foreach (var item in m_CompositeElements)
            {
                foreach (var part in item.Descr.Parts)
                {
                    if (part != itemId) continue;
                    
                    compositeItem = item;
                    break;
                }
            }

            if (compositeItem != null)
            {
                SelectCompositeItem(compositeItem);
            }

            // Opens the single-items page that holds the id and returns that scroll's duration, so
            // callers can wait for it. Returns 0 when no page holds the id.
            foreach (var pageKey in _pagesElements.Keys)
            {
                foreach (var element in _pagesElements[pageKey])
                {
                    if (element != itemId) continue;
                    
                    return m_PagingDots.OpenPage(pageKey);
                }
            }

            return 0f;
        }
        
        

        private void OnDisable()
        {
            // Highlight tweens are stopped before the items they act on are destroyed.
            StopHighlightingSingleItems();
            foreach (var item in m_SingleElements)
            {
                Destroy(item.gameObject);
            }
            // Clear also destroys the page objects and dots that InitSingleItems created.
            m_PagingDots.Clear();

            foreach (var item in m_CompositeElements)
            {
                Destroy(item.gameObject);
            }

            foreach (var part in m_CompositeElementParts)
            {
                Destroy(part.gameObject);
            }
            m_SingleElements.Clear();
            m_CompositeElements.Clear();
            m_CompositeElementParts.Clear();
            _pagesElements.Clear();
            // Reset so that the next OnEnable rebuilds everything through Init.
            _isInit = false;
        }
    }
}
