/*
 * Shows the push notification settings window and collects four on/off choices, one per push
 * category, from the toggle controller. Each toggle change updates its flag and an on-count, and
 * the complete button is enabled only while the count is above zero. Complete stores the choices
 * in the player's GamePush settings, grants the premium reward and fires OnCompleteButtonClick.
 * Exit stores the same choices without the reward and fires OnExitButtonClick. Both send one
 * analytics event with the flags.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace uGui.M3
{
    /// <summary>
    /// Window for configuring push settings.
    /// </summary>
    public class M3LocalPushWindow : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Buttons push controller")]
        private M3LocalPushWindowButtonSetting _buttonsController;
        [SerializeField]
        [Tooltip("Exit push setting button")]
        private Button _exitButton;
        [SerializeField]
        [Tooltip("Complete push setting button")]
        private Button _completeButton;

        [SerializeField]
        [Tooltip("Active complete button sprite")]
        private Sprite _activeButtonSprite;
        [SerializeField]
        [Tooltip("None active complete button sprite")]
        private Sprite _noneActiveButtonSprite;

        /// <summary>
        /// Chosen state per category, copied into Game.State.player.GamePush by SendAnalytics and
        /// by the complete handler.
        /// </summary>
        private bool _isLifePushOn;
        private bool _isResourcePushOn;
        private bool _isEventPushOn;
        private bool _isGiftPushOn;

        /// <summary>
        /// Active buttons count.
        /// </summary>
        private int _countOnButtons;

        #region Properties
        /// <summary>
        /// Callback on complere button click.
        /// </summary>
        public System.Action OnCompleteButtonClick { get; set; }
        /// <summary>
        /// Callback on exit button click.
        /// </summary>
        public System.Action OnExitButtonClick { get; set; }
        #endregion

        /// <summary>
        /// Event Awakes this instance.
        /// </summary>
        private void Awake()
        {
            // Starts from zero so that only the toggle callbacks assigned below move the count, by
            // one per change.
            _countOnButtons = 0;

            // _isLifePushOn still holds its default false here, since only the callback assigned
            // below changes it, so the complete button starts disabled and shows the inactive
            // sprite.
            _completeButton.image.sprite = _isLifePushOn ? 
                _activeButtonSprite : _noneActiveButtonSprite;
            _completeButton.interactable = _isLifePushOn;

            _completeButton.onClick.AddListener(() =>
            {
                Game.State.player.GamePush.IsLifePushOn = _isLifePushOn;
                Game.State.player.GamePush.IsResourcePushOn = _isResourcePushOn;
                Game.State.player.GamePush.IsEventPushOn = _isEventPushOn;
                Game.State.player.GamePush.IsGiftPushOn = _isGiftPushOn;
                Game.State.player.GamePush.IsSettingsOn = true;

                // The reward is added on each complete click; exit grants nothing.
                Game.State.player.PremiumCurrency += Game.LocalPushNotificationController.Instance.rewardAmount;

                SendAnalytics();

                if (OnCompleteButtonClick != null)
                {
                    OnCompleteButtonClick();
                }
                // Cleared after use so the callback fires at most once until it is assigned again.
                OnCompleteButtonClick = null;
            }
            );

            _exitButton.onClick.AddListener(() =>
            {
                // SendAnalytics also writes the flags and IsSettingsOn to player state, so closing
                // saves the choices too.
                SendAnalytics();

                if (OnExitButtonClick != null)
                {
                    OnExitButtonClick();
                }
                OnExitButtonClick = null;

            }
            );

            // Each category callback stores its own flag and then updates the count shared by all
            // four.
            _buttonsController.OnLifeButtonChanged = (bool value) => 
            {
                _isLifePushOn = value;
                OnCliclAction(value);
            };
            _buttonsController.OnResourceButtonChanged = (bool value) =>
            {
                _isResourcePushOn = value;
                OnCliclAction(value);
            };
            _buttonsController.OnEventButtonChanged = (bool value) =>
            {
                _isEventPushOn = value;
                OnCliclAction(value);
            };
            _buttonsController.OnGiftButtonChanged = (bool value) =>
            {
                _isGiftPushOn = value;
                OnCliclAction(value);
            };
        }

        /// <summary>
        /// Updates the active buttons count and the complete button state.
        /// </summary>
        /// <param name="value">If set to <c>true</c> setting enable.</param>
        private void OnCliclAction(bool value)
        {
            // For example, turning two toggles on and one off leaves the count at 1, so the button
            // stays active; the count does not track which toggle changed.
            if (value)
            {
                _countOnButtons++;
            }
            else
            {
                _countOnButtons--;
            }
            _completeButton.image.sprite = _countOnButtons > 0 ?
                _activeButtonSprite : _noneActiveButtonSprite;
            _completeButton.interactable = _countOnButtons > 0;
        }

        /// <summary>
        /// Sends the analytics.
        /// </summary>
        private void SendAnalytics()
        {
            // The complete handler writes these same values before calling here; the exit path
            // relies on this copy.
            Game.State.player.GamePush.IsLifePushOn = _isLifePushOn;
            Game.State.player.GamePush.IsResourcePushOn = _isResourcePushOn;
            Game.State.player.GamePush.IsEventPushOn = _isEventPushOn;
            Game.State.player.GamePush.IsGiftPushOn = _isGiftPushOn;
            Game.State.player.GamePush.IsSettingsOn = true;

            Hashtable analyticsData = new Hashtable()
            {
                { "LifePush", Game.State.player.GamePush.IsLifePushOn },
                { "ResourcePush", Game.State.player.GamePush.IsResourcePushOn },
                { "EventPush", Game.State.player.GamePush.IsEventPushOn },
                { "GiftPush", Game.State.player.GamePush.IsGiftPushOn },
                { "SettingsPush", Game.State.player.GamePush.IsSettingsOn }
            };

            Analytics.SendCityAnalytic(Analytics.CityEventCategory.PushNotification, analyticsData);
        }
    }
}
