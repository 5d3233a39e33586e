/*
 * Quest details window. On enable it locks touches, reads the current quest, and fills in the
 * character portrait, the localized title and description, the reward icon and one level item per
 * quest level. The finish button is shown only when the quest is done. Pressing finish blocks the
 * HUD, hides this window through the dialogs manager, starts the puzzle-piece flight on the Map's
 * runner and zooms to the reward; the reward cutscene starts only when the zoom completes.
 * OnDisable releases the icon, resets the Image, unlocks touches, fires QuestsClosed and
 * reactivates the magic scroll object. The close button sends an analytics event and clears the
 * HUD block set by the finish path.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Windows.UnityGui;
using UnityEngine;
using UnityEngine.UI;

namespace Quests
{
    public class QuestWindowUGUI : MonoBehaviour
    {
        [SerializeField] private UnityUISimpleButton m_CloseButton;

        [SerializeField] private Image m_characterIcon;

        [SerializeField] private Text m_questTitle;

        [SerializeField] private Text m_questDescription;
		/// <summary>
		/// Reactivated every time this window is disabled.
		/// </summary>
		[SerializeField] private GameObject m_MagicScroll;

        /// <summary>
        /// World position from which PuzzleAnimation spawns the puzzle-piece prize.
        /// </summary>
        [SerializeField] private Transform m_puzzleTransform;

        [SerializeField] private GameObject m_puzzleReward;

        /// <summary>
        /// Parent for the tk2d map-object icon.
        /// </summary>
        [SerializeField] private Transform m_rewardIcon;

        [SerializeField] private Image m_RewardIconUgui;

        /// <summary>
        /// Level items currently shown. InitLevels destroys any items in the list, including ones
        /// assigned in the inspector, and rebuilds it from _levelPrefab.
        /// </summary>
        [SerializeField] private List<QuestLevelItem> m_levels;

        [SerializeField] private Sprite m_CellPrefabAvailable;
        [SerializeField] private Sprite m_CellPrefabComplete;

        [SerializeField] private Transform _levelRoot;
        [SerializeField] private GameObject _levelPrefab;

        private PuzzleQuest m_CurrentQuest;

        private Map.MapObjectIcon m_mapObjectIcon;

        /// <summary>
        /// One root per level count. InitLevels keeps only the root for the current count active.
        /// </summary>
        [Space]
        [SerializeField] private Transform _rootForOneElement;
        [SerializeField] private Transform _rootForTwoElement;

        [SerializeField] private Transform _rootForThreeElement;

        [SerializeField] private Transform _rootForFourElement;

        [SerializeField] private Transform _rootForOtherElement;

        /// <summary>
        /// Image of the finish button, exposed to callers.
        /// </summary>
        public Image TakeRewardImage
        {
            get { return _finishQuestButton.image; }
        }


        [SerializeField] private Button _finishQuestButton;

        /// <summary>
        /// Counts 1 to 4 get their own root, and 5 uses the "other" root. Any other count,
        /// including 0 or 7, falls back to the one-element root.
        /// </summary>
        public Transform GetRoot(int elementCount)
        {
            if (elementCount == 1)
            {
                return _rootForOneElement;
            }

            if (elementCount == 2)
            {
                return _rootForTwoElement;
            }

            if (elementCount == 3)
            {
                return _rootForThreeElement;
            }

            if (elementCount == 4)
            {
                return _rootForFourElement;
            }

            if (elementCount == 5)
            {
                return _rootForOtherElement;
            }

            return _rootForOneElement;
        }

        /// <summary>
        /// Returns null when the list is missing or empty, or when the index is at or past the end;
        /// for example, index 3 with 3 items gives null.
        /// </summary>
        public QuestLevelItem GetQuestLevelItem(int index)
        {
            if (m_levels == null || m_levels.Count == 0 || m_levels.Count <= index)
            {
                return null;
            }

            return m_levels[index];
        }

        /// <summary>
        /// The close action reads m_CurrentQuest.ID only at click time, so it reports whichever
        /// quest the window currently shows. It also clears ForceBlockHud, which FinishButtonAction
        /// sets.
        /// </summary>
        private void Awake()
        {
            m_CloseButton.NotFsmAction = () =>
            {
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button,
                    new Hashtable {{"Quest", new Hashtable {{m_CurrentQuest.ID, "close"}}}});
                Map.Map.Instance.m_HUD.ForceBlockHud = false;
            };
        }

        private void OnEnable()
        {
            // This lock is paired with the Unlock in OnDisable.
            TouchLocker.Lock();
            m_CurrentQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            // With no current quest the sections keep their previous content, but the QuestsOpened
            // signal still fires.
            if (m_CurrentQuest != null)
            {
                InitDescriptionSection();
                InitLevels();
                InitFinishButton();
            }
            Tutorial.Trigger(Tutorial.Signal.QuestsOpened);
        }

        private void OnDisable()
        {
            Map.MapObjectIcon.ClearIcon(m_mapObjectIcon);
            m_mapObjectIcon = null;

            TouchLocker.Unlock();
            m_RewardIconUgui.sprite = null;
            Transform t = m_RewardIconUgui.transform;
            t.localPosition = Vector3.zero;
            t.localScale = Vector3.one;
            Tutorial.Trigger(Tutorial.Signal.QuestsClosed);
            // Reactivates the magic scroll object on every close.
            m_MagicScroll.SetActive(true);
        }

        private void InitDescriptionSection()
        {
            // The portrait sprite is looked up by the character's name under Characters in
            // Resources.
            m_characterIcon.sprite =
                Resources.Load<Sprite>(string.Format("Characters/{0}", m_CurrentQuest.InitCharacter.ToString()));
            m_questTitle.text = I2.Loc.LocalizationManager.GetTermTranslation(m_CurrentQuest.TitleID);
            m_questDescription.text = I2.Loc.LocalizationManager.GetTermTranslation(m_CurrentQuest.InfoID);
            m_puzzleReward.SetActive(m_CurrentQuest.RewardPuzzlePiece);

            InitIcon();
        }
        
        /// <summary>
        /// Same icon rules as the reward window, but the tk2d icon is parented to m_rewardIcon.
        /// Location with None creates no icon.
        /// </summary>
        private void InitIcon()
        {
            switch (m_CurrentQuest.CustomIcon.Type)
            {
                case PuzzleQuestCustomIconDescription.IconType.None:
                    switch (m_CurrentQuest.Reward.Type)
                    {
                        case PuzzleQuestRewardDescription.RewardType.Building:
                        case PuzzleQuestRewardDescription.RewardType.Decoration:
                        case PuzzleQuestRewardDescription.RewardType.Custom:
                            m_mapObjectIcon = Map.MapObjectIcon.CreateQuestIcon(m_CurrentQuest.Reward.BuildingInfo,
                                m_rewardIcon);
                            m_RewardIconUgui.gameObject.SetActive(false);
                            break;
                        case PuzzleQuestRewardDescription.RewardType.Collection:
                            m_RewardIconUgui.sprite =
                                Resources.Load<Sprite>(
                                    "WindowsUnityGUI/Sprites/ContentItems/Collections/" +
                                    m_CurrentQuest.Reward.CollectionItemId);
                            m_RewardIconUgui.SetNativeSize();
                            m_RewardIconUgui.gameObject.SetActive(true);
                            break;
                    }
                    break;
                case PuzzleQuestCustomIconDescription.IconType.Tk2dAtlas:
                    m_mapObjectIcon = Map.MapObjectIcon.CreateIcon3(m_CurrentQuest.CustomIcon.AtlasName,
                        m_CurrentQuest.CustomIcon.NameInAtlas, m_rewardIcon);
                    m_RewardIconUgui.gameObject.SetActive(false);
                    break;
                case PuzzleQuestCustomIconDescription.IconType.NonAtlas:
                    m_RewardIconUgui.sprite = Resources.Load<Sprite>(m_CurrentQuest.CustomIcon.Path);
                    m_RewardIconUgui.SetNativeSize();
                    m_RewardIconUgui.gameObject.SetActive(true);
                    // The shift is added to the position in UI units, so repeated enables depend
                    // on OnDisable zeroing it.
                    Transform t = m_RewardIconUgui.transform;
                    t.localScale = m_CurrentQuest.CustomIcon.Scale * Vector3.one;
                    t.localPosition += new Vector3(m_CurrentQuest.CustomIcon.ShiftPosition.x, 
                        m_CurrentQuest.CustomIcon.ShiftPosition.y);

                    break;
            }

            // Map-object icons use the shift scaled by 0.01, so a shift of (30,10) moves the icon
            // by (0.3,0.1).
            if (m_mapObjectIcon != null)
            {
                Transform t = m_mapObjectIcon.transform;
                t.localPosition +=
                    new Vector3(m_CurrentQuest.CustomIcon.ShiftPosition.x, 
                        m_CurrentQuest.CustomIcon.ShiftPosition.y) * 0.01f;
                t.localScale = m_CurrentQuest.CustomIcon.Scale * Vector3.one;
            }
        }

        /// <summary>
        /// Public, so it re-reads the current quest itself. The old root is hidden before the old
        /// items are destroyed, because a different level count may select a different root.
        /// </summary>
        public void InitLevels()
        {
            m_CurrentQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            if (m_CurrentQuest == null)
            {
                return;
            }
            if (m_levels != null && m_levels.Count > 0)
            {
                GetRoot(m_levels.Count).gameObject.SetActive(false);
                foreach (var q in m_levels)
                {
                    Destroy(q.gameObject);
                }
            }
            
            // When the old and new counts match, the same root is simply reactivated.
            var root = GetRoot(m_CurrentQuest.Levels.Count);
            root.gameObject.SetActive(true);
            
            m_levels = new List<QuestLevelItem>();
            // Creates all items first, then initialises each with its matching quest level as a
            // PlayLine quest.
            for (int i = 0; i < m_CurrentQuest.Levels.Count; i++)
            {
                GameObject go = Instantiate(_levelPrefab, root);
                m_levels.Add(go.GetComponent<QuestLevelItem>());
            }
            
            for (int i = 0; i < m_CurrentQuest.Levels.Count; i++)
            {
                m_levels[i].Init(m_CurrentQuest.Levels[i], MatchGame.QuestType.PlayLine);
            }
        }

        /// <summary>
        /// RemoveAllListeners runs before AddListener, so repeated enables never stack more than
        /// one FinishButtonAction.
        /// </summary>
        private void InitFinishButton()
        {
            m_CurrentQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            if (!m_CurrentQuest.IsDone)
            {
                _finishQuestButton.gameObject.SetActive(false);
                return;
            }

            _finishQuestButton.gameObject.SetActive(true);
            _finishQuestButton.onClick.RemoveAllListeners();
            _finishQuestButton.onClick.AddListener(FinishButtonAction);
        }

        /// <summary>
        /// The window is hidden first, then the puzzle flight and camera zoom run from the Map,
        /// because this window's own coroutines would stop once it is deactivated.
        /// </summary>
        private void FinishButtonAction()
        {
            Map.Map.Instance.m_HUD.ForceBlockHud = true;
            DialogsManager.GetWindowFSMUnityUI("QuestWindow").Hide();
            Map.Map.Instance.StartCoroutine(PuzzleAnimation());
            // The camera target is worked out as in the reward window: an absolute cell, or an
            // offset from the followed building's cell. It stays (0,0) when that building is not
            // found.
            Vector2 position = new Vector2();
            if (!m_CurrentQuest.IsCameraFollowingBuilding)
            {
                position = Map.Map.Instance.Cell2WorldPosition(m_CurrentQuest.CameraPosition.x,
                    m_CurrentQuest.CameraPosition.y);
            }
            else
            {
                var mapObject =
                    Map.Map.Instance.MapObjectsController.FindExistingObject(m_CurrentQuest.Reward.BuildingInfo.Id);
                if (mapObject != null)
                {
                    position =
                        Map.Map.Instance.Cell2WorldPosition(mapObject.x + m_CurrentQuest.CameraPosition.x,
                            mapObject.y + m_CurrentQuest.CameraPosition.y);
                }
            }
            Map.Map.Instance.mapPanZoom.ZoomTo(m_CurrentQuest.Reward.PinchZoom,
                new Vector2(position.x, position.y),m_CurrentQuest.Time, 0f)
                .OnComplete(() =>
                {
                    // Collection passes no callback: its scene calls OnPuzzleQuestRewarded itself
                    // once its windows close. Custom plays the cutscene named by the building id.
                    switch (m_CurrentQuest.Reward.Type)
                    {
                        case PuzzleQuestRewardDescription.RewardType.Building:
                            Game.Cutscenes.CutsceneCaller.Run(m_CurrentQuest.Reward, OnPuzzleQuestRewarded);
                            break;
                        case PuzzleQuestRewardDescription.RewardType.Collection:
                            Game.Cutscenes.CutsceneCaller.RunDropCollection(m_CurrentQuest.Reward.CollectionItemId);
                            break;
                        case PuzzleQuestRewardDescription.RewardType.Custom:
                            Game.Cutscenes.CutsceneCaller.Run(m_CurrentQuest.Reward.BuildingInfo.Id, OnPuzzleQuestRewarded);
                            break;
                        case PuzzleQuestRewardDescription.RewardType.Decoration:
                            Game.Cutscenes.CutsceneCaller.Run(m_CurrentQuest.Reward.BuildingInfo, m_CurrentQuest.Reward.BuildingInfo.Count,
                                (int) m_CurrentQuest.ScrollPosition.x, (int) m_CurrentQuest.ScrollPosition.y,
                                OnPuzzleQuestRewarded);
                            break;
                        case PuzzleQuestRewardDescription.RewardType.Location:
                            Game.Cutscenes.CutsceneCaller.Run(
                                (GameLocationsManager.LocationNumber) m_CurrentQuest.Reward.Location,
                                OnPuzzleQuestRewarded);
                            break;
                    }
                });
        }

        /// <summary>
        /// Exits at once without a puzzle-piece reward. Otherwise it reveals the HUD puzzle button,
        /// locks touches, flies the prize from m_puzzleTransform, and waits the collection time
        /// plus the button animation time before unlocking.
        /// </summary>
        private IEnumerator PuzzleAnimation()
        {
            Map.Map map = Map.Map.Instance;

            if (!m_CurrentQuest.RewardPuzzlePiece)
            {
                yield break;
            }
            Button puzzleButton = map.m_HUD.m_PuzzleButton.AttachedButton;
            RectTransform puzzleButtonRt = puzzleButton.GetComponent<RectTransform>();
            map.StartCoroutine(Tutorials.Base.RevealNewHudElement(puzzleButtonRt, TutorialArrow.Side.Left,
                () => { map.m_HUD.UpdateUndoneQuestsCount(); }));

            TouchLocker.Lock(0);
            var puzzleDrop =
                map.prizes.Create(m_puzzleTransform.position, "puzzlereward", false, 1, 1) as
                    Map.Prizes.PuzzleReward;
            puzzleDrop.Collect();
            yield return new WaitForSeconds(puzzleDrop.m_CollectionTime);
            yield return new WaitForSeconds(map.m_HUD.m_PuzzleButtonAnimationTime);
            TouchLocker.Unlock();

            // While the puzzle tutorial is active, the button is left visible and enabled.
            if (Tutorial.IsTutorialActive(Tutorial.Type.Puzzle))
            {
                yield break;
            }

            var puzzleButtonRectTransform = puzzleButton.GetComponent<RectTransform>();

            // Waits for the hide animation, whose callback disables the button.
            yield return map.StartCoroutine(Tutorials.Base.HideHudElement(puzzleButtonRectTransform, TutorialArrow.Side.Left, () =>
            {
                puzzleButton.enabled = false;
            }));
        }

        /// <summary>
        /// Completion callback for the cutscenes: it tells the quests manager first, then refreshes
        /// the HUD's undone-quest count.
        /// </summary>
        private void OnPuzzleQuestRewarded()
        {
            GameQuestsSingleton.Instance.QuestsManager.OnPuzzleQuestRewarded();
            Map.Map map = Map.Map.Instance;
            map.m_HUD.UpdateUndoneQuestsCount();
        }

        public void ClearIconCache()
        {
        }
    }
}
