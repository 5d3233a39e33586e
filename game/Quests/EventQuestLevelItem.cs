/*
 * Button for one node on an event route. Init stores the LevelSetting and passes its pictograph
 * flag to the base class. InitItemView then picks the substrate sprite and turns on edge objects
 * by direction, and marks the last node as the finish. OnClick ignores finished levels and closes
 * the events window. It then either shows the out-of-energy window or launches the match tagged
 * with the event ID and the node number. CurrentEvent must be set before a click.
 */
using System;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;
using Map;
using Game;

namespace Quests
{
    public class EventQuestLevelItem : BaseQuestLevelItem
    {
        public GameEventModel CurrentEvent { get; set; }

        [Space, SerializeField]
        private ItemSetting _itemSetting;

        [SerializeField]
        private Image _substrateImage;

        [SerializeField]
        private Text _nodeNumberText;

        [SerializeField]
        private Image _nodeImage;

        public LevelSetting Setting { get; private set; }

        /// <summary>
        /// Setting is stored first because InitItemView reads it.
        /// </summary>
        public void Init(QuestLevel levelModel, QuestType questType, LevelSetting setting)
        {
            Setting = setting;
            base.Init(levelModel, questType, Setting.IsNeedShowPictograph);
            InitItemView();
        }

        public override void OnClick()
        {
            // A finished node does nothing: the events window stays open.
            if (LevelModel.IsDone)
            {
                return;
            }
            DialogsManager.GetWindowFSMUnityUI("RenvevoEventsWindow").Hide(false, true);
            // When energy is over, the HUD is blocked and a window is shown instead of starting
            // the match.
            if (State.player.energyState.IsEnergyOver())
            {
                Singleton<Map.Map>.Instance.m_HUD.ForceBlockHud = true;
                DialogsManager.GetWindowFSMUnityUI("RenvevoHealthInProgressWindow").Show(0.43f);
                return;
            }
            // Both loaded flags are cleared before the switch to match-3.
            GameQuestsSingleton.Instance.QuestsManager.IsMapLoaded = false;
            GameQuestsSingleton.Instance.QuestsManager.IsHUDLoaded = false;
            var matchSettings = CreateMatchParam();
            matchSettings.EventId = CurrentEvent.EventId;
            // The node's position on the route replaces the quest manager's level number for both
            // the index and the displayed number.
            matchSettings.LevelIndex = Setting.ItemNumber;
            matchSettings.Number = Setting.ItemNumber;
            matchSettings.ShowPlayNextLevelButton = false;
            matchSettings.ShowExitToTownButton = true;
            
            // The game controller is initialised from these settings before the switch to the
            // match scene. The tutorial signal and the analytics follow.
            GameController.InitFromTown(matchSettings);
            Singleton<Main>.Instance.synchronizer.SwitchToMatch3();
            Tutorial.Trigger(Tutorial.Signal.QuestMatchGame);
            SendStartGameAnalytic();
        }

        public void InitItemView()
        {
            _nodeNumberText.text = Setting.ItemNumber.ToString();
            // Each direction only switches edges on. Any edge already active stays active.
            switch (Setting.ItemType)
            {
                case ItemType.Right:
                    _substrateImage.sprite = _itemSetting.Substrate.RightDirection;
                    _itemSetting.Edges.RightEdge.SetActive(true);
                break;
                case ItemType.Left:
                    _substrateImage.sprite = _itemSetting.Substrate.LeftDirection;
                    _itemSetting.Edges.LeftEdge.SetActive(true);
                break;
                case ItemType.LeftTop:
                    _substrateImage.sprite = _itemSetting.Substrate.LeftTopDirection;
                    _itemSetting.Edges.LeftEdge.SetActive(true);
                    _itemSetting.Edges.TopEdge.SetActive(true);
                    break;
                case ItemType.LeftBottom:
                    _substrateImage.sprite = _itemSetting.Substrate.LeftBottomDirection;
                    _itemSetting.Edges.LeftEdge.SetActive(true);
                    _itemSetting.Edges.BottomEdge.SetActive(true);
                    break;
                case ItemType.RightTop:
                    _substrateImage.sprite = _itemSetting.Substrate.RightTopDirection;
                    _itemSetting.Edges.RightEdge.SetActive(true);
                    _itemSetting.Edges.TopEdge.SetActive(true);
                    break;
                case ItemType.RightBottom:
                    _substrateImage.sprite = _itemSetting.Substrate.RightBottomDirection;
                    _itemSetting.Edges.RightEdge.SetActive(true);
                    _itemSetting.Edges.BottomEdge.SetActive(true);
                    break;
                default:
                    // An ItemType outside the six listed values throws.
                    throw new ArgumentOutOfRangeException("itemType", Setting.ItemType, null);
            }

            // The last node shows the finish sprite, with no number, scaled by 1.4. For example,
            // with EventItemCount 10, node 10 takes this branch.
            if (Setting.EventItemCount == Setting.ItemNumber)
            {
                _nodeImage.sprite = _itemSetting.FinishLevelNode;
                _nodeNumberText.text = string.Empty;
                _nodeImage.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            }
         
        }    

        public enum ItemType
        {
            Right,
            Left,
            LeftTop,
            LeftBottom,
            RightTop,
            RightBottom,
        }

        /// <summary>
        /// Per-node data for the route: its direction, its 1-based position, whether to draw the
        /// pictograph, and the route length used to detect the finish node.
        /// </summary>
        [Serializable]
        public struct LevelSetting
        {
            public ItemType ItemType;
            public int ItemNumber;
            public bool IsNeedShowPictograph;
            public int EventItemCount;
        }

        /// <summary>
        /// Read-only wrappers around the inspector-set sprites and edge objects used by
        /// InitItemView.
        /// </summary>
        [Serializable]
        public class ItemSetting
        {
            [SerializeField]
            private SubstrateDirection _substrateDirection;

            [SerializeField]
            private EdgesDirection _edgesDirection;

            [SerializeField]
            private Sprite _finishLevelNode;

            public SubstrateDirection Substrate { get { return _substrateDirection; }}

            public EdgesDirection Edges { get { return _edgesDirection; }}

            public Sprite FinishLevelNode { get { return _finishLevelNode; } }

            [Serializable]
            public class SubstrateDirection
            {
                [SerializeField]
                public Sprite RightDirection;

                [SerializeField]
                public Sprite LeftDirection;

                [SerializeField]
                public Sprite LeftBottomDirection;

                [SerializeField]
                public Sprite LeftTopDirection;

                [SerializeField]
                public Sprite RightBottomDirection;

                [SerializeField]
                public Sprite RightTopDirection;
            }

            [Serializable]
            public class EdgesDirection
            {
                [SerializeField]
                public GameObject RightEdge;

                [SerializeField]
                public GameObject LeftEdge;

                [SerializeField]
                public GameObject TopEdge;

                [SerializeField]
                public GameObject BottomEdge;
            }
        }
    }
}
