/*
 * Shows one location desire and its building-group tasks. SetDesire fills the description, the
 * group counters, the reward controls and the character icon according to the desire's state, then
 * creates one task item per possible building group inside the scroll content. While the window is
 * enabled, Update scales each item's icon by how much of the item is visible in the scroll
 * viewport, and copies the parent CanvasGroup's alpha to the icons while that alpha is changing.
 * OnEnable caches the canvas group and the viewport height that Update reads, and OnDisable
 * destroys every task item and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Quests;
using Standard_Assets.Utils;

namespace Map.UnityGui
{
    /// <summary>
    ///     Window show information about one certain desire.
    /// </summary>
    public class CharacterLocationDesireInformationWindow: MonoBehaviour
    {
        #region Constants & Statics

        /// <summary>
        /// Found lazily in PrepareTaskItems from the parent hierarchy and handed to every task
        /// item's Init.
        /// </summary>
        WindowAnimationController m_Window;

        #endregion
        
        #region Inspector's fields
        
        [Tooltip("Displays icon of character generated this desire.")] 
        [SerializeField]
        private Image m_CharacterIcon;
        
        [Tooltip("Displays the description of the desire.")] 
        [SerializeField]
        private Text m_Description;
        
        [Tooltip("Displays current number of buildings' groups.")]
        [SerializeField] 
        private Text m_CurrentDecorNumberLabel;
        
        [Tooltip("Displays total number of buildings' groups.")]
        [SerializeField] 
        private Text m_TotalDecorNumberLabel;

        [Header("Reward stuff"), Space]
        [Tooltip("Carries all reward stuff.")]
        [SerializeField]
        private GameObject m_RewardStuffGO;
        
        [Tooltip("Carries task counters stuff.")]
        [SerializeField]
        private GameObject m_TaskCountersStuffGO;
        
        [Tooltip("Text appearing when desire is rewarded.")]
        [SerializeField]
        private Text m_NewTasksText;
        
        [Tooltip("Leads to Chest Reward Window.")]
        [SerializeField]
        private Game.Windows.UnityGui.UnityUISimpleButton m_TakeRewardButton;

        [Tooltip("Prefab of Task Item.")]
        [SerializeField]
        private CharacterLocationDesireTaskItem m_TaskItemPrefab;

        [Tooltip("Scroll content with Task Items.")] [SerializeField]
        private RectTransform m_TaskItemsContent;

        [Tooltip("chest tutorial")]
        [SerializeField]
        private Image m_chestIcon;

        [SerializeField]
        private Game.Windows.UnityGui.UnityUISimpleButton _buttonExit;
        [Space]
        [SerializeField, Tooltip("Chest Animator Controller")]
        private ChestController _chestController;

        [Space]
        [SerializeField, Tooltip("Item Settings")]
        private Game.Windows.UnityGui.DescriptionItemSetting[] _descriptionItemSetting;
        #endregion

        #region Fields

        private CanvasGroup m_WindowCanvasGroup;

        /// <summary>
        /// True while icon alpha must follow the canvas group's fade; OnEnable sets it, and Update
        /// switches it off and on around full opacity.
        /// </summary>
        private bool m_DoUpdateTk2dIconsAlpha;

        /// <summary>
        /// Height of the viewport that holds the content, cached in OnEnable and passed to each
        /// item's visibility check.
        /// </summary>
        private float m_ScrollHeight;
        
        /// <summary>
        ///     Desire the window shows information about.
        /// </summary>
        private CharacterLocationDesire m_Desire;

        /// <summary>
        ///     Lists all built Task Items to be able to destroy them.
        /// </summary>
        private List<CharacterLocationDesireTaskItem> m_TaskItems = new List<CharacterLocationDesireTaskItem>();

        #endregion

        #region MonoBehaviour's methods

        private void OnEnable()
        {
            _chestController.SetColor(ChestController.ChestColor.Blue);
            Singleton<Map>.Instance.m_HUD.ForceBlockHud = false;
            if (m_WindowCanvasGroup == null)
            {
                // Looked up once and kept, because Update reads its alpha every frame and needs
                // the parent to carry a CanvasGroup.
                m_WindowCanvasGroup = transform.parent.GetComponent<CanvasGroup>();
            }

            // Start by syncing icon alpha, since the window may be fading in when it is enabled.
            m_DoUpdateTk2dIconsAlpha = true;
            m_ScrollHeight = (m_TaskItemsContent.parent as RectTransform).rect.height;
            Tutorial.Trigger(Tutorial.Signal.TODOWindowOpened);
        }

        private void Update()
        {
            var alpha = m_WindowCanvasGroup.alpha;
            
            foreach (var taskItem in m_TaskItems)
            {
                // The visible part is computed from the viewport height and the content's current
                // scroll offset, so icons rescale as the list scrolls.
                var visibilityPart = taskItem.GetShownPartSize(m_ScrollHeight, m_TaskItemsContent.anchoredPosition.y);
                taskItem.ScaleIconOnMovement(visibilityPart);
                
                if (m_DoUpdateTk2dIconsAlpha)
                {
                    taskItem.SetIconAlpha(alpha);
                }
            }

            if (m_DoUpdateTk2dIconsAlpha)
            {
                // The flag turns off when alpha goes above 0.99 and turns back on on a later frame
                // when alpha is below 1, so an alpha of exactly 1 keeps SetIconAlpha from running.
                if (alpha > .99f)
                {
                    m_DoUpdateTk2dIconsAlpha = false;
                }
            }
            else
            {
                if (alpha < 1f)
                {
                    m_DoUpdateTk2dIconsAlpha = true;
                }
            }
        }

        public RectTransform GetaskItemsContent()
        {
             return m_TaskItemsContent;
        }

        /// <summary>
        /// Passing false disables the exit button, the take-reward button, the scroll rect and its
        /// vertical scrollbar; passing true enables them again.
        /// </summary>
        public void DisableButton(bool active)
        {
             _buttonExit.AttachedButton.enabled = active;
             m_TakeRewardButton.AttachedButton.enabled = active;
            // The ScrollRect is expected on the content's grandparent, one level above the
            // viewport.
            var scroll = m_TaskItemsContent.parent.parent.GetComponent<ScrollRect>();
            scroll.enabled = active;
            scroll.verticalScrollbar.enabled = active;
        }

        public int TaskItemsCount()
        {
            return m_TaskItems.Count;
        }

        public Image GetChestIcon()
        {
            return m_chestIcon;
        }
        #endregion
        
        #region Public Methods

        /// <summary>
        ///     Sets desire to show information about him.
        /// </summary>
        public void SetDesire(CharacterLocationDesire desire)
        {
            m_Desire = desire;

            // Only Active and Satisfied set the description; in any other state the label keeps
            // whatever text it had before.
            if (desire.m_Description.m_State == CharacterDesire.CharacterDesireState.Active) 
            {
                m_Description.text = LocalizationManager.GetTermTranslation("win_location_desire_info_tasks_left");
            }
            else if(desire.m_Description.m_State == CharacterDesire.CharacterDesireState.Satisfied)
            {
                m_Description.text = LocalizationManager.GetTermTranslation("win_location_desire_info_tasks_completed");
            }
            
            // For example, two finished groups out of five show as "2" and "/5".
            m_CurrentDecorNumberLabel.text = desire.m_Description.GetCompletedGroupsCount().ToString();
            m_TotalDecorNumberLabel.text = "/" + desire.m_Description.m_PossibleBuildings.Length;

            // This depends on the enum order: the reward block is shown for every state declared
            // before Rewarded.
            m_RewardStuffGO.SetActive(desire.m_Description.m_State < CharacterDesire.CharacterDesireState.Rewarded);
            m_TaskCountersStuffGO.SetActive(desire.m_Description.m_State == CharacterDesire.CharacterDesireState.Active);
            m_NewTasksText.gameObject.SetActive (desire.m_Description.m_State == CharacterDesire.CharacterDesireState.Rewarded);
            
            // The sprite path is built from the character's enum name under the Characters
            // resources folder.
            m_CharacterIcon.sprite = Resources.Load<Sprite>($"Characters/{m_Desire.m_Description.m_Character.ToString()}");
            m_TakeRewardButton.gameObject.SetActive(desire.m_Description.m_State == CharacterDesire.CharacterDesireState.Satisfied);
            // The callback reads the field rather than the parameter, so it reports whichever
            // desire was set most recently.
            m_TakeRewardButton.NotFsmAction = () =>
            {
                Singleton<GameQuestsSingleton>.Instance.CharacterLocationDesiresManager.OnGatheredDesireReward(m_Desire);
            };
            
            PrepareTaskItems();
        }
        
        /// <summary>
        ///     Prepares Task Items to display info about building groups
        ///     that can be restorated to complete this desire.
        /// </summary>
        void PrepareTaskItems()
        {
            if (m_Window == null)
            {
                m_Window = GetComponentInParent<WindowAnimationController>();
            }
            // One item is created per possible building group, in array order, and parented to the
            // content so the scroll layout includes it.
            foreach(var buildingsGroupToRestorate in m_Desire.m_Description.m_PossibleBuildings)
            {   
                var taskItem = Instantiate(m_TaskItemPrefab, m_TaskItemsContent);
                taskItem.Init(buildingsGroupToRestorate, m_Window);
                m_TaskItems.Add(taskItem);
            }
        }

        public CharacterLocationDesireTaskItem GetItem(int index)
        {
            // An empty list yields null; otherwise the index is not range-checked, and the List
            // indexer throws for an out-of-range index.
            if(m_TaskItems == null|| m_TaskItems.Count == 0)
            {
                return null;
            }
            return m_TaskItems[index];
        }
        
        #endregion

        #region Private Methods

        /// <summary>
        /// Destroying and clearing the items here lets a later enable and SetDesire start from an
        /// empty list instead of adding to old items.
        /// </summary>
        private void OnDisable()
        {
            foreach (var taskItem in m_TaskItems)
            {
                Destroy(taskItem.gameObject);
            }
            
            m_TaskItems.Clear();
            
            m_DoUpdateTk2dIconsAlpha = false;
        }

        #endregion
    }
}
