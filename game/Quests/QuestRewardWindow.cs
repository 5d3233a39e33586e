/*
 * Shows the reward for the current puzzle quest and hands it out. On enable it reads the current
 * quest from the quests manager, sets the count badge and puzzle-piece marker, builds either a
 * map-object icon or a uGUI sprite, and zooms the map camera to the reward spot; the reward button
 * appears only when that zoom completes. Clicking the button runs the cutscene for the reward
 * type, starts the puzzle-piece flight on the Map's coroutine runner, and hides the button and
 * title. OnDisable puts the icon, sprite transform, anchors and title back to defaults, so the
 * next OnEnable starts clean.
 */
using System.Collections;
using Game.Cutscenes;
using UnityEngine;
using UnityEngine.UI;

namespace Quests
{
    public class QuestRewardWindow : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Title;

        [SerializeField]
        private Text m_count;

        [SerializeField]
        private GameObject m_FinisherPrizes;

        [SerializeField]
        private Text m_PrizeHammerCount;

        [SerializeField]
        private Text m_PrizeCoinsCount;

        [SerializeField]
        private Text m_PrizeBurstStarCount;

        [SerializeField]
        private GameObject m_puzzleReward;

        [Tooltip("Root для tk2d иконки")]
        [SerializeField]
        private Transform m_iconTransform;

        [Tooltip("ugui иконка")]
        [SerializeField]
        private Image m_RewardIconUgui;


        [SerializeField]
        private Button m_RewardButton;

        private Puzzle m_CurrentPuzzle;

        [SerializeField]
        private Animator m_BuildEffectAnimator;

        private PuzzleQuest m_CurrentQuest;
        /// <summary>
        /// World point the camera zooms to. It is reset to zero on each enable and stays zero when
        /// the followed building is not found.
        /// </summary>
        private Vector2 m_position;
        /// <summary>
        /// Icon created by Map.MapObjectIcon for building-like rewards or tk2d atlas icons. It
        /// stays null when the uGUI Image is used instead, and is released in OnDisable.
        /// </summary>
        private Map.MapObjectIcon m_mapObjectIcon;

        /// <summary>
        /// World position where PuzzleAnimation spawns the puzzle-piece prize.
        /// </summary>
        public Transform m_IconPuzzle;
        /// <summary>
        /// Set from outside through SetMagicScroll, then stopped and destroyed on the next
        /// OnEnable.
        /// </summary>
        private GameObject m_MagicScroll;

        private void OnEnable()
        {
            // Quest state is read again on every enable, so one window instance can show
            // successive quests.
            m_CurrentPuzzle = GameQuestsSingleton.Instance.QuestsManager.CurrentPuzzle;
            m_CurrentQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            m_position = Vector2.zero;
            gameObject.transform.localScale = Vector3.one;
            // Without a current quest nothing is set up, including the zoom, so the reward button
            // is never activated.
            if (m_CurrentQuest == null)
            {
                Debug.Log("LOGIC FATAL ERROR!");
                return;
            }
            m_puzzleReward.SetActive(m_CurrentQuest.RewardPuzzlePiece);
            // Only Decoration rewards use BuildingInfo.Count; every other type counts as 1. For
            // example, a decoration with Count 3 shows "x3", while a building hides the badge.
            int count = (m_CurrentQuest.Reward.Type == PuzzleQuestRewardDescription.RewardType.Decoration)
                ? m_CurrentQuest.Reward.BuildingInfo.Count
                : 1;
            if (count == 1)
            {
                // The parent object carries the badge background, so the whole badge is hidden,
                // not just the text.
                m_count.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                m_count.transform.parent.gameObject.SetActive(true);
                m_count.text = "x" + count;
            }
            m_FinisherPrizes.SetActive(false);
            // With a fixed camera, CameraPosition is an absolute cell. When following, it is an
            // offset from the building's cell: a building at (10,4) with offset (1,-2) targets
            // cell (11,2).
            if (!m_CurrentQuest.IsCameraFollowingBuilding)
            {
                m_position = Map.Map.Instance.Cell2WorldPosition(m_CurrentQuest.CameraPosition.x,
                    m_CurrentQuest.CameraPosition.y);
            }
            else
            {
                var mapObject =
                    Map.Map.Instance.MapObjectsController.FindExistingObject(m_CurrentQuest.Reward.BuildingInfo.Id);
                if (mapObject != null)
                {
                    m_position =
                        Map.Map.Instance.Cell2WorldPosition(mapObject.x + m_CurrentQuest.CameraPosition.x,
                            mapObject.y + m_CurrentQuest.CameraPosition.y);
                }
            }
            // The reward button is shown only in OnComplete, so the reward cannot be claimed
            // before the camera arrives.
            Map.Map.Instance.mapPanZoom.ZoomTo(m_CurrentQuest.Reward.PinchZoom,
                new Vector2(m_position.x, m_position.y), m_CurrentQuest.Time, 0f)
                .OnComplete(() => m_RewardButton.gameObject.SetActive(true));
            InitIcon();
            // Runs on every enable and disposes of whatever scroll was handed in through
            // SetMagicScroll.
            ShowHideMagicScrollAnimation();
        }

        /// <summary>
        /// A non-None custom icon type takes precedence over the reward type. With None, Building,
        /// Decoration and Custom get a tk2d icon under m_iconTransform, and Collection gets a uGUI
        /// sprite. Location creates no icon and leaves the Image's active state as it was.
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
                                m_iconTransform);
                            m_RewardIconUgui.gameObject.SetActive(false);
                            break;
                        case PuzzleQuestRewardDescription.RewardType.Collection:
                            // The Collection sprite is loaded from Resources by the collection
                            // item id.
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
                        m_CurrentQuest.CustomIcon.NameInAtlas, m_iconTransform);
                    m_RewardIconUgui.gameObject.SetActive(false);
                    break;
                case PuzzleQuestCustomIconDescription.IconType.NonAtlas:
                    m_RewardIconUgui.sprite = Resources.Load<Sprite>(m_CurrentQuest.CustomIcon.Path);
                    m_RewardIconUgui.SetNativeSize();
                    m_RewardIconUgui.gameObject.SetActive(true);
                    // Scale replaces the Image's scale, while the shift is added to its position
                    // in UI units. This relies on OnDisable resetting the position to zero.
                    m_RewardIconUgui.transform.localScale = m_CurrentQuest.CustomIcon.Scale * Vector3.one;
                    m_RewardIconUgui.transform.localPosition += new Vector3(m_CurrentQuest.CustomIcon.ShiftPosition.x,
                        m_CurrentQuest.CustomIcon.ShiftPosition.y);

                    break;
            }
            // Map-object icons take the same ShiftPosition scaled by 0.01: a shift of (50,-20)
            // moves the icon by (0.5,-0.2) local units. Scale is replaced, not multiplied.
            if (m_mapObjectIcon != null)
            {
                m_mapObjectIcon.transform.localPosition +=
                    new Vector3(m_CurrentQuest.CustomIcon.ShiftPosition.x, m_CurrentQuest.CustomIcon.ShiftPosition.y)*
                    0.01f;
                m_mapObjectIcon.transform.localScale = m_CurrentQuest.CustomIcon.Scale*Vector3.one;
            }
        }


        public void SetMagicScroll(GameObject magicScrollGO)
        {
            m_MagicScroll = magicScrollGO;
        }

        private void ShowHideMagicScrollAnimation()
        {
			// The tween is stopped before the object is destroyed.
			Tween.Stop(m_MagicScroll);
			Destroy(m_MagicScroll);
        }

        /// <summary>
        /// Releases the icon, resets the Image, re-centres both anchors at (0.5,0.5) and shows the
        /// title again after OnGetRewardClick hid it.
        /// </summary>
        private void OnDisable()
        {
            Map.MapObjectIcon.ClearIcon(m_mapObjectIcon);
            m_mapObjectIcon = null;
            m_RewardIconUgui.sprite = null;
            m_RewardIconUgui.transform.localPosition = Vector3.zero;
            m_RewardIconUgui.transform.localScale = Vector3.one;

            RectTransform rt = GetComponent<RectTransform>();
            rt.anchorMin = Vector2.one * 0.5f;
            rt.anchorMax = Vector2.one * 0.5f;
            m_Title.SetActive(true);
        }

        /// <summary>
        /// Every listed type starts its cutscene and then PuzzleAnimation. Every type except
        /// Collection passes CompleteQuest, so the quests manager is told when the cutscene ends.
        /// </summary>
        public void OnGetRewardClick()
        {
            switch (m_CurrentQuest.Reward.Type)
            {
                case PuzzleQuestRewardDescription.RewardType.Building:
                    CutsceneCaller.Run(m_CurrentQuest.Reward, CompleteQuest);
                    OnQuestRewarded();
                    break;
                case PuzzleQuestRewardDescription.RewardType.Collection:
                    CutsceneCaller.RunDropCollection(m_CurrentQuest.Reward.CollectionItemId);
                    OnQuestRewarded();
                    break;
                case PuzzleQuestRewardDescription.RewardType.Decoration:
                    CutsceneCaller.Run(m_CurrentQuest.Reward.BuildingInfo, m_CurrentQuest.Reward.BuildingInfo.Count,
                        (int) m_CurrentQuest.ScrollPosition.x, (int) m_CurrentQuest.ScrollPosition.y, CompleteQuest);
                    OnQuestRewarded();
                    break;
                case PuzzleQuestRewardDescription.RewardType.Location:
                    CutsceneCaller.Run((GameLocationsManager.LocationNumber) m_CurrentQuest.Reward.Location,
                        CompleteQuest);
                    OnQuestRewarded();
                    break;
                case PuzzleQuestRewardDescription.RewardType.Custom:
                    CutsceneCaller.Run(m_CurrentQuest.Reward.BuildingInfo.Id, CompleteQuest);
                    OnQuestRewarded();
                    break;
            }

            // Whatever the reward type, when BuildingInfo flags m_dropScroll a decoration-style
            // cutscene at ScrollPosition also runs, with no completion callback.
            if (m_CurrentQuest.Reward.BuildingInfo.m_dropScroll)
            {
                CutsceneCaller.Run(m_CurrentQuest.Reward.BuildingInfo, m_CurrentQuest.Reward.BuildingInfo.Count,
                    (int)m_CurrentQuest.ScrollPosition.x, (int)m_CurrentQuest.ScrollPosition.y, null);
            }

            // The button and title are hidden so the reward cannot be claimed twice. OnDisable
            // re-shows the title.
            TouchLocker.Unlock();
            m_RewardButton.gameObject.SetActive(false);
            m_Title.SetActive(false);
        }

        /// <summary>
        /// The animator object is activated before the trigger is set. IsBuildEffectActive then
        /// reports true until EndBuildEffectAnimation deactivates it.
        /// </summary>
        public void StartBuildEffectAnimation(bool isDecoration)
        {
            string trigger = isDecoration ? "HightDust" : "HightStar";
            m_BuildEffectAnimator.gameObject.SetActive(true);
            m_BuildEffectAnimator.SetTrigger(trigger);
        }

        public bool IsBuildEffectActive()
        {
            return m_BuildEffectAnimator.gameObject.activeInHierarchy;
        }

        public void EndBuildEffectAnimation()
        {
            m_BuildEffectAnimator.gameObject.SetActive(false);
        }

        /// <summary>
        /// The coroutine runs on the Map instance, so it keeps going even if this window's
        /// GameObject is deactivated.
        /// </summary>
        private void OnQuestRewarded()
        {
            Map.Map.Instance.StartCoroutine(PuzzleAnimation());
        }

        /// <summary>
        /// Runs only when the quest rewards a puzzle piece. It reveals the HUD puzzle button,
        /// refreshing the undone-quest count on reveal, locks touches, and flies a "puzzlereward"
        /// prize from m_IconPuzzle. After waiting the collection time plus the button animation
        /// time it unlocks, and outside the puzzle tutorial it hides the button and disables it.
        /// </summary>
        private IEnumerator PuzzleAnimation()
        {
            Map.Map map = Map.Map.Instance;

            if (m_CurrentQuest.RewardPuzzlePiece)
            {
                Button puzzleButton = map.m_HUD.m_PuzzleButton.AttachedButton;
                RectTransform puzzleButtonRt = puzzleButton.GetComponent<RectTransform>();
                map.StartCoroutine(Tutorials.Base.RevealNewHudElement(puzzleButtonRt, TutorialArrow.Side.Left,
                    () => { map.m_HUD.UpdateUndoneQuestsCount(); }));

                TouchLocker.Lock(0);
                var puzzleDrop =
                    map.prizes.Create(m_IconPuzzle.position, "puzzlereward", false, 1, 1) as Map.Prizes.PuzzleReward;
                puzzleDrop.Collect();
                yield return new WaitForSeconds(puzzleDrop.m_CollectionTime);
                yield return new WaitForSeconds(map.m_HUD.m_PuzzleButtonAnimationTime);
                TouchLocker.Unlock();

                if (!Tutorial.IsTutorialActive(Tutorial.Type.Puzzle))
                {
                    var puzzleButtonRectTransform = puzzleButton.GetComponent<RectTransform>();

                    yield return map.StartCoroutine(Tutorials.Base.HideHudElement(puzzleButtonRectTransform, TutorialArrow.Side.Left, () =>
                    {
                        puzzleButton.enabled = false;
                    }));
                }
            }
        }

        /// <summary>
        /// Completion callback handed to the cutscenes in OnGetRewardClick.
        /// </summary>
        private void CompleteQuest()
        {
            GameQuestsSingleton.Instance.QuestsManager.OnPuzzleQuestRewarded();
        }
    }
}
