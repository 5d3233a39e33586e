using UnityEngine;
using System;
using UnityEngine.UI;

namespace uGui.M3
{
    /// <summary>
    /// Sets up the four push toggle sliders, forwards their changes to the window and shows the
    /// reward amount.
    /// </summary>
    public class M3LocalPushWindowButtonSetting : MonoBehaviour
    {
        /// <summary>
        /// Structure contains all necesary elements for configurating single push button.
        /// </summary>
        [System.Serializable]
        public struct ButtonComponents
        {
            [SerializeField]
            public Toggle Toggle;
            [SerializeField]
            public Slider Slider;

            [SerializeField]
            public string DisableAlertLocalizationID;
            [SerializeField]
            public string EnabledAlertLocalizationID;
        }
        [SerializeField]
        [Tooltip("Life button")]
        private ButtonComponents _lifeButton;
        [SerializeField]
        [Tooltip("Resources button")]
        private ButtonComponents _resourceButton;
        [SerializeField]
        [Tooltip("Game event button")]
        private ButtonComponents _eventButton;
        [SerializeField]
        [Tooltip("Gift button")]
        private ButtonComponents _giftButton;

        [SerializeField]
        [Tooltip("Reward amount")]
        private Text _reward;

        /// <summary>
        /// Sets callback what send to high level when Life button state changes.
        /// </summary>
        /// <value>The callback.</value>
        public System.Action<bool> OnLifeButtonChanged { private get; set; }
        /// <summary>
        /// Sets callback what send to high level when Resource button state changes.
        /// </summary>
        /// <value>The callback.</value>
        public System.Action<bool> OnResourceButtonChanged { private get; set; }
        /// <summary>
        /// Sets callback what send to high level when Event button state changes.
        /// </summary>
        /// <value>The callback.</value>
        public System.Action<bool> OnEventButtonChanged { private get; set; }
        /// <summary>
        /// Sets callback what send to high level when Gift button state changes.
        /// </summary>
        /// <value>The callback.</value>
        public System.Action<bool> OnGiftButtonChanged { private get; set; }

        private Game.Windows.UnityGui.Components.ToggleSliderController _lifeToggleSlider;
        private Game.Windows.UnityGui.Components.ToggleSliderController _resourceToggleSlider;
        private Game.Windows.UnityGui.Components.ToggleSliderController _eventToggleSlider;
        private Game.Windows.UnityGui.Components.ToggleSliderController _giftToggleSlider;

        /// <summary>
        /// Event Awakes this instance.
        /// </summary>
        private void Awake()
        {
            // Callbacks are read now, so they must already be assigned when this Awake runs;
            // otherwise these toggles never report to the window.
            InitializeButton(out _lifeToggleSlider, _lifeButton, OnLifeButtonChanged, true);
            InitializeButton(out _resourceToggleSlider, _resourceButton, OnResourceButtonChanged, true);
            InitializeButton(out _eventToggleSlider, _eventButton, OnEventButtonChanged, true);
            InitializeButton(out _giftToggleSlider, _giftButton, OnGiftButtonChanged, true);

            _reward.text = Game.LocalPushNotificationController.Instance.rewardAmount.ToString();
        }

        /// <summary>
        /// Inits the button.
        /// </summary>
        /// <param name="controller">Controller.</param>
        /// <param name="button">Button.</param>
        /// <param name="onChange">On change.</param>
        /// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
        private static void InitializeButton(out Game.Windows.UnityGui.Components.ToggleSliderController controller,
            ButtonComponents button, System.Action<bool> onChange, bool isEnabled)
        {
            // The callback captures the struct copy and onChange as they are now; assigning a
            // property later does not reach this toggle.
            controller = new Game.Windows.UnityGui.Components.ToggleSliderController(button.Slider, button.Toggle, () =>
            {
                bool isOn = button.Toggle.isOn;

                string alertLocalizationId = isOn ?
                    button.EnabledAlertLocalizationID :  button.DisableAlertLocalizationID;

                // Alert is optional; an empty ID for a state shows nothing.
                if (!string.IsNullOrEmpty(alertLocalizationId))
                {
                    Map.Map.Instance.m_HUD.ShowAlertTranslate(alertLocalizationId, true);
                }

                if (onChange != null)
                {
                    onChange(isOn);
                }
            });

            // Init takes the inverse of isEnabled, and onChange is then told the enabled state
            // once so listeners start in sync.
            controller.Init(!isEnabled);
            if (onChange != null)
            {
                onChange(isEnabled);
            }
        }
    }
}
