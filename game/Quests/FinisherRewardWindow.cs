/*
 * Presents the finisher reward: it zooms the map camera to the reward cell, shows the decoration
 * icon and reward counts, and on click plays a build cutscene and credits the player.
 * SetMagicScroll must be called before the window is enabled, because OnEnable reads the model and
 * scroll object it stores. Enabling the window blocks the HUD, destroys the flying scroll copy
 * passed in and reveals the reward button only after the zoom finishes. When the cutscene ends,
 * CompleteQuest hides the window and tells the finisher controller that the finisher is complete.
 */
using Map;
using UnityEngine;
using UnityEngine.UI;
using Game;
using Game.Cutscenes;
using Game.Windows.UnityGui;

namespace Quests
{
    public class FinisherRewardWindow : MonoBehaviour
    {
        [SerializeField] private GameObject m_Title;
        [SerializeField] private Text m_PrizeHammerCount;
        [SerializeField] private Text m_PrizeCoinsCount;
        [SerializeField] private Text m_PrizeBurstStarCount;
        [Tooltip("Root для tk2d иконки")][SerializeField] private Transform m_iconTransform;
        [SerializeField] private Button m_RewardButton;
        [SerializeField] private Animator m_BuildEffectAnimator;

        private Vector2 m_position;
        private MapObjectIcon _mapObjectIcon;
        public Transform m_IconPuzzle;
        private GameObject m_MagicScroll;
        private Vector2 _cameraPosition;
        /// <summary>
        /// Assigned only through SetMagicScroll and required by OnEnable, InitIcon and
        /// OnGetRewardClick.
        /// </summary>
        private Game.GameFinisherModel _showFinisherInWindow;

        private void Init()
        {
        }

        private void OnEnable()
        {
            Map.Map.Instance.m_HUD.SwitchHUDButtons(false);
            Map.Map.Instance.m_HUD.ForceBlockHud = true;
            m_position = Vector2.zero;
            gameObject.transform.localScale = Vector3.one;
            m_PrizeHammerCount.text = _showFinisherInWindow.Reward.HummerCount.ToString();
            m_PrizeCoinsCount.text = _showFinisherInWindow.Reward.CoinsCount.ToString();
            m_PrizeBurstStarCount.text = _showFinisherInWindow.Reward.StartBonusCount.ToString();
            // The reward's camera cell coordinates are converted to a world position; the reward
            // button stays hidden until the zoom tween completes.
            m_position = Map.Map.Instance.Cell2WorldPosition(_showFinisherInWindow.Reward.Camera.PositionX, _showFinisherInWindow.Reward.Camera.PositionY);

            Map.Map.Instance.mapPanZoom.ZoomTo(_showFinisherInWindow.Reward.Camera.Zoom, new Vector2(m_position.x, m_position.y), _showFinisherInWindow.Reward.Camera.Pinch, 0f)
                .OnComplete(() =>
                {
                    m_RewardButton.gameObject.SetActive(true);
                });

            InitIcon();
            ShowHideMagicScrollAnimation();
        }

        private void InitIcon()
        {
            var reward = _showFinisherInWindow.Reward;

            var mapObject = Map.Map.Instance.MapObjectsController.FindObject(reward.Decoration.Id);
            _mapObjectIcon = MapObjectIcon.CreateIcon2(mapObject, 1, m_iconTransform);
            _mapObjectIcon.transform.localScale = _showFinisherInWindow.Reward.Decoration.Scale * Vector3.one;
            // Decoration shift values are scaled by 0.01 before being added to the icon's local
            // position.
            _mapObjectIcon.transform.localPosition += new Vector3(reward.Decoration.ShiftPositionX, reward.Decoration.ShiftPositionX) * 0.01f;
        }

        public void SetMagicScroll(GameObject magicScrollGo, GameFinisherModel showFinisherInWindow)
        {
            m_MagicScroll = magicScrollGo;
            _showFinisherInWindow = showFinisherInWindow;

        }

        /// <summary>
        /// Stops the scroll's tween before destroying the object, so the flight animation started
        /// by FinisherWindowUGUI no longer updates it.
        /// </summary>
        private void ShowHideMagicScrollAnimation()
        {
            Tween.Stop(m_MagicScroll);
            Destroy(m_MagicScroll);
        }

        private void OnDisable()
        {
            MapObjectIcon.ClearIcon(_mapObjectIcon);
            _mapObjectIcon = null;
            var rectTransform = GetComponent<RectTransform>();
            // Anchors are reset to the centre, and the title, which OnGetRewardClick hides, is
            // shown again for the next opening.
            rectTransform.anchorMin = Vector2.one * 0.5f;
            rectTransform.anchorMax = Vector2.one * 0.5f;
            m_Title.SetActive(true);
        }

        public void OnGetRewardClick()
        {
            // The cutscene is started with CompleteQuest as its callback, while the rewards are
            // credited and saved right away: hammers to BombBonusCount, coins to PremiumCurrency
            // and start bonuses to ThirdStartingBonusCount.
            CutsceneCaller.Run(new BuildingDescription { Id = _showFinisherInWindow.Reward.Decoration.Id }, 1, _showFinisherInWindow.Reward.Camera.PositionX, _showFinisherInWindow.Reward.Camera.PositionY, CompleteQuest);
            State.current.BombBonusCount += _showFinisherInWindow.Reward.HummerCount;
            State.current.PremiumCurrency += _showFinisherInWindow.Reward.CoinsCount;
            State.current.ThirdStartingBonusCount += _showFinisherInWindow.Reward.StartBonusCount;
            State.player.Finisher.AddReward(_showFinisherInWindow.Reward.Decoration.Id);
            State.current.Save();
            // Releases the touch lock taken by FinisherWindowUGUI when it showed the completion
            // animation.
            TouchLocker.Unlock();
            m_RewardButton.gameObject.SetActive(false);
            m_Title.SetActive(false);
        }

        private void CompleteQuest()
        {
            var fsm = DialogsManager.GetWindowFSMUnityUI("FinisherRewardWindow");
            fsm.Hide(false, true);
            Singleton<GameFinisherController>.Instance.CompleteFinisher();
        }

    }
}
