/*
 * Shows an event's details in a window: its localized texts, event-specific artwork, a
 * snake-shaped path of level items, the reward amounts and a finish button. Init is the single
 * entry point and must run before the button is clicked, because it stores the model that
 * FinishEvent later reads. Init rebuilds the level list on each call by destroying the old items
 * and instantiating new ones from the prefab. Two index helpers map each level's list position to
 * a displayed number and a path-piece type. Once every level is complete, the finish button opens
 * the chest reward dialog, sends analytics and records the event as finished.
 */
using Standard_Assets.Utils;
using System;
using System.Collections;
using Quests;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.Windows.UnityGui;

namespace Game
{
    public class EventWindow : MonoBehaviour
    {
        [SerializeField, Tooltip("Prefab for create levels")]
        private GameObject _eventLevelPrefab;

        [SerializeField, Tooltip("Root for create levels")]
        private Transform _eventLevelsRoot;

        [SerializeField, Tooltip("Character Icon Image")]
        private Image _characterImage;

        [SerializeField, Tooltip("Background Image")]
        private Image _bgImage;


        //Localization Texts
        [Header("Localization texts")]
        [SerializeField, Tooltip("Tittle")]
        private Text _titleText;

        [SerializeField, Tooltip("Headline")]
        private Text _headlineText;

        [SerializeField, Tooltip("Description")]
        private Text _descriptionText;

        //Finish button 
        [Space]
        [Header("Finish button setting")]
        [SerializeField, Tooltip("Finish button")]
        private Button _finishButton;

        [SerializeField, Tooltip("")]
        private Outline _finishButtonOutline;

        /// <summary>
        /// Look applied to the finish button only when all levels are complete; otherwise the
        /// button is hidden rather than restyled.
        /// </summary>
        [SerializeField]
        private FinishButtonSetting _enableSetting;

        [Serializable]
        public struct FinishButtonSetting
        {
            [SerializeField]
            public Sprite ButtonSprite;

            [SerializeField]
            public Color OutlineTextColor;
        }

        [Space]

        [SerializeField, Header("Text amount of premium currency per pass"), Tooltip("Text amount of premium currency per pass")]
        private Text _premiumCoinCount;

        [SerializeField, Tooltip("Text amount of game currency per pass")]
        private Text _gameCoinCount;

        [SerializeField, Tooltip("Text amount of first start bonus per pass")]
        private Text _firstStartBonusCount;

        [SerializeField, Tooltip("Text amount of second start bonus per pass")]
        private Text _secondStartBonusCount;

        [SerializeField, Tooltip("Text amount of third start bonus per pass")]
        private Text _thirdStartBonusCount;

        [SerializeField, Tooltip("Text amount of hummer bonus per pass")]
        private Text _hammerCount;

        [SerializeField, Tooltip("Text amount of infinity life per pass")]
        private Text _lifeCount;

        [SerializeField, Tooltip("Text amount of game prestige per pass")]
        private Text _prestigeCount;

        [Space]
        [SerializeField, Tooltip("Chest Animator Controller")]
        private ChestController _chestController;


        /// <summary>
        /// Set by Init and read again by FinishEvent when the finish button is clicked.
        /// </summary>
        private GameEventModel _showEventModel;


        private void OnEnable()
        {
        }

        /// <summary>
        /// Fills the whole window for one event, then rebuilds levels, reward cells and the finish
        /// button in that order.
        /// </summary>
        public void Init(GameEventModel showEventModel)
        {
            _chestController.SetColor(ChestController.ChestColor.Birch);

            _showEventModel = showEventModel;
            _titleText.text = showEventModel.EventWindowLocalization.TitleText;
            _headlineText.text = showEventModel.EventWindowLocalization.HeadlineText;
            _descriptionText.text = showEventModel.EventWindowLocalization.DescriptionText;

            // Artwork is looked up by event id, e.g. "event_decorate_" plus the id; a missing
            // sprite falls back to the shared default resource.
            var spriteEventCharacterIcon = ResourceLoadHelper.GetInstance().GetRenvevoRes("event_decorate_" + _showEventModel.EventId);
            if (spriteEventCharacterIcon == null)
            {
                spriteEventCharacterIcon = UnityEngine.Resources.Load<Sprite>("RenvevoRes/event_decorate_default");
            }
            _characterImage.sprite = spriteEventCharacterIcon;

            var eventCharacterIcon = ResourceLoadHelper.GetInstance().GetRenvevoRes("event_bg_" + _showEventModel.EventId);
            if (eventCharacterIcon == null)
            {
                eventCharacterIcon = UnityEngine.Resources.Load<Sprite>("RenvevoRes/event_bg_default");
            }
            _bgImage.sprite = eventCharacterIcon;

            // Old level items are cleared first so that reopening the window does not stack a
            // second set under the root.
            ClearLevels();

            InitLevels();

            InitRewards();

            InitFinishButton();

            // Listeners are removed first so that repeated Init calls leave exactly one
            // FinishEvent handler.
            _finishButton.onClick.RemoveAllListeners();
            _finishButton.onClick.AddListener(FinishEvent);
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so childCount and the child indices stay
        /// stable while this loop runs and every child is removed.
        /// </summary>
        private void ClearLevels()
        {
            for (int i = 0; i < _eventLevelsRoot.childCount; i++)
            {
                Destroy(_eventLevelsRoot.GetChild(i).gameObject);
            }
        }

        private void FinishEvent()
        {
            // The button is only active when all levels are complete, but the check is repeated
            // here before any reward is granted.
            if (!State.player.Events.IsEventCompleteAllLevel(_showEventModel))
            {
                return;
            }

            DialogsManager.GetWindowFSMUnityUI("RenvevoEventsWindow").Hide(false, true);

            // The analytics payload carries the event id under "success" and the reward summary
            // under "Reward".
            var chestRewardDialog = DialogsManager.GetWindowReference<ChestRewardWindow>("ChestReward");
            Hashtable PropertyWithParams = new Hashtable();
            PropertyWithParams.Add("success", _showEventModel.EventId);
            PropertyWithParams.Add("Reward", _showEventModel.EventReward.GetRewardForAnalytic());
            Analytics.SendCityAnalytic(Analytics.CityEventCategory.EventWindow, PropertyWithParams);

            // The callback passed to the chest dialog marks the event finished for the player and
            // re-initializes the event controller.
            chestRewardDialog.Init(_showEventModel.EventReward, ChestController.ChestColor.Birch, () =>
            {
                State.player.Events.AddFinishEvent(_showEventModel.EventId);
                Singleton<GameEventController>.Instance.Init();
            });

            DialogsManager.GetWindowFSMUnityUI("ChestReward").Show(0.43f);
        }

        private void InitRewards()
        {
            var reward = _showEventModel.EventReward;
            InitOneReward(_premiumCoinCount, reward.PremiumCoins.RewardCount);
            InitOneReward(_gameCoinCount, reward.GameCoins.RewardCount);
            InitOneReward(_firstStartBonusCount, reward.FirstStartBonus.RewardCount);
            InitOneReward(_secondStartBonusCount, reward.SecondStartBonus.RewardCount);
            InitOneReward(_thirdStartBonusCount, reward.ThirdStartBonus.RewardCount);
            InitOneReward(_hammerCount, reward.HammerBonus.RewardCount);
            InitOneReward(_prestigeCount, reward.Prestige.RewardCount);
            // Only the infinite-life reward is shown as a duration via Misc.GetTime; the other
            // counts are plain numbers.
            InitOneReward(_lifeCount, reward.InfinityLife.RewardCount, true);
        }

        /// <summary>
        /// Each count text sits inside a reward cell (its parent object), and the whole cell is
        /// shown or hidden.
        /// </summary>
        private static void InitOneReward(Text countText, int rewardCount, bool convertToDate = false)
        {
            // A zero or negative count hides the cell entirely.
            if (rewardCount <= 0)
            {
                countText.transform.parent.gameObject.SetActive(false);
                return;
            }

            if (!convertToDate)
            {
                countText.text = rewardCount.ToString();
            }
            else
            {
                countText.text = Misc.GetTime(rewardCount);
            }
            // The cell is re-activated explicitly because an earlier Init may have hidden it.
            countText.transform.parent.gameObject.SetActive(true);
        }

        private void InitLevels()
        {
            // find first incomplete level
            var firstIncompleteIndex = int.MaxValue;
            // First pass: find the smallest displayed number among incomplete levels; it stays
            // int.MaxValue when every level is complete, so no item matches it.
            for (int i = 0; i < _showEventModel.EventLevels.Length; i++)
            {
                var model = _showEventModel.EventLevels[i];
                var isComplete = State.player.Events.IsCompleteLevel(_showEventModel.EventId, model.LevelName);

                if (isComplete)
                    continue;

                // Display numbers are compared, not list indices, because the two orders differ;
                // list index 2 shows number 4 while index 3 shows number 3.
                var index = GetIndexBySnake(i);
                if (index < firstIncompleteIndex)
                    firstIncompleteIndex = index;
            }

            for (int i = 0; i < _showEventModel.EventLevels.Length; i++)
            {
                var model = _showEventModel.EventLevels[i];
                var isComplete = State.player.Events.IsCompleteLevel(_showEventModel.EventId, model.LevelName);

                var levelObject = Instantiate(_eventLevelPrefab, _eventLevelsRoot);
                var levelItem = levelObject.GetComponent<EventQuestLevelItem>();
                levelItem.CurrentEvent = _showEventModel;
                var index = GetIndexBySnake(i);
                // The second argument is false only for the level at the first incomplete display
                // number and true for every other level.
                var questLevel = new QuestLevel(model.LevelName, firstIncompleteIndex != index);
                // The pictograph is shown for completed levels and for the first incomplete one.
                var levelSetting = new EventQuestLevelItem.LevelSetting()
                {
                    ItemType = GetTypeByItemIndex(i, _showEventModel.EventLevels.Length),
                    ItemNumber = index,
                    IsNeedShowPictograph = (firstIncompleteIndex == index) || isComplete,
                    EventItemCount = _showEventModel.EventLevels.Length
                };
                levelItem.Init(questLevel, MatchGame.QuestType.GameEvent, levelSetting);
            }
        }

        /// <summary>
        /// Picks the path piece for list index `index`; for 8 levels the result runs Right,
        /// LeftBottom, RightBottom, LeftTop, RightTop, LeftBottom, Right, LeftTop.
        /// </summary>
        private static EventQuestLevelItem.ItemType GetTypeByItemIndex(int index, int itemCount)
        {
            if (index == 0)
                return EventQuestLevelItem.ItemType.Right;

            // An odd count is only logged, and the layout is still computed.
            if (itemCount % 2 != 0)
            {
                Debug.LogError("The number of levels can not be odd!");
            }
            // last item position depend of count items (even or not)
            int lastItem;
            var halfItems = itemCount / 2;
            // lastItem is the list index that gets the highest display number: for 8 levels (half
            // 4, even) it is 6, which shows 8; for 6 levels (half 3, odd) it is 5, which shows 6.
            if (halfItems % 2 == 0)
            {
                lastItem = itemCount - 2;
                if (index == lastItem)
                    return EventQuestLevelItem.ItemType.Right;
            }
            else
            {
                lastItem = itemCount - 1;
                if (index == lastItem)
                    return EventQuestLevelItem.ItemType.Left;
            }

            // for snake algoritm
            if (index % 4 == 0 && lastItem != index)
                return EventQuestLevelItem.ItemType.RightTop;

            // The checks are ordered so that multiples of 4 are caught before other even indices,
            // and index+1 divisible by 4 before other odd indices.
            if (index % 2 == 0 && lastItem != index)
                return EventQuestLevelItem.ItemType.RightBottom;

            if ((index + 1) % 4 == 0 && lastItem != index)
                return EventQuestLevelItem.ItemType.LeftTop;

            if ((index + 1) % 2 == 0 && lastItem != index)
                return EventQuestLevelItem.ItemType.LeftBottom;

            return EventQuestLevelItem.ItemType.Left;
        }

        /// <summary>
        /// Maps a list index to its 1-based display number, swapping the middle pair of each group
        /// of four so that rows alternate direction: indices 0 to 7 give 1, 2, 4, 3, 5, 6, 8, 7.
        /// </summary>
        private static int GetIndexBySnake(int index)
        {
            if (index <= 0)
                return 1;

            // right
            if (index % 4 == 0)
                return index + 1;

            // left bot
            if (index % 2 == 0)
                return index + 2;

            // left top
            if ((index + 1) % 4 == 0)
                return index;

            // right bot
            if ((index + 1) % 2 == 0)
                return index + 1;

            return index;
        }

        /// <summary>
        /// The button is restyled and enabled only when the player has completed every level of the
        /// event; otherwise it is hidden.
        /// </summary>
        private void InitFinishButton()
        {
            if (State.player.Events.IsEventCompleteAllLevel(_showEventModel))
            {
                _finishButton.image.sprite = _enableSetting.ButtonSprite;
                _finishButtonOutline.effectColor = _enableSetting.OutlineTextColor;
                _finishButton.interactable = true;
                _finishButton.gameObject.SetActive(true);
            }
            else
            {
                _finishButton.gameObject.SetActive(false);
            }

        }

    }
}
