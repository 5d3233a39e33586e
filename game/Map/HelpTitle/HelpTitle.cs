/*
 * Turns the object it sits on into a clickable help hint. On Start it makes sure an Image and a
 * Button are set up, and each click asks the map HUD to show a translated alert at a configured
 * position. If a parent has a window animation controller, the button's colour tint is switched
 * off while the window starts showing or hiding and is turned back on once showing ends. All
 * alerts are cleared whenever the object is enabled or disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Map.HelpTitle
{
    public class HelpTitle : MonoBehaviour
    {
        public enum ButtonAnim
        {
            withColorAnim = 0,
            WithOut = 1
        }

        [Tooltip("расположение title")]
        [SerializeField]
        Vector2 m_TitlePos = Vector2.zero;

        [Tooltip("ID локализации")]
        public string m_IDLocalization = "cancel";

        [Tooltip("проигрывать анимацию нажатия")]
        public ButtonAnim m_ButtonAnim;

        Image image;
        Button alphaButton;

        IHelpTitleParams m_helpParams;

        void Start()
        {
            alphaButton = GetComponent<Button>();
            image = GetComponent<Image>();
            // An Image must be on the same object. Its raycast target lets the button receive
            // clicks.
            image.raycastTarget = true;

            if (alphaButton == null) alphaButton = gameObject.AddComponent<Button>();
            // The transition starts as None. WindowAnimation may later switch it to ColorTint when
            // the window finishes showing.
            alphaButton.transition = Selectable.Transition.None;
            alphaButton.interactable = true;

            WindowAnimation(GetComponentInParent<WindowAnimationController>());
            // With WithOut, every button colour state is painted white, so pressing shows no tint
            // change even when ColorTint is active.
            if (m_ButtonAnim == ButtonAnim.WithOut) SetWhiteColor();
            // This is looked up once at Start. When no parent provides title params, clicks pass
            // null to the alert.
            m_helpParams = GetComponentInParent<IHelpTitleParams>();

            alphaButton.onClick.AddListener(() => GetWindow(m_IDLocalization));
        }

        void OnEnable()
        {
            Game.Windows.UnityGui.AlertMessage.DeleteAllAlerts();
        }

        void OnDisable()
        {
            Game.Windows.UnityGui.AlertMessage.DeleteAllAlerts();
        }

        void WindowAnimation(WindowAnimationController _windowAnimationController)
        {
            if (_windowAnimationController == null) return;
            _windowAnimationController.OnStartShowWindow += () => alphaButton.transition = Selectable.Transition.None;
            _windowAnimationController.OnEndShowWindow += () => alphaButton.transition = Selectable.Transition.ColorTint;
            _windowAnimationController.OnStartHideWindow += () => alphaButton.transition = Selectable.Transition.None;
        }

        void SetWhiteColor()
        {
            ColorBlock colors = alphaButton.colors;
            colors.normalColor = Color.white;
            colors.highlightedColor = Color.white;
            colors.pressedColor = Color.white;
            colors.disabledColor = Color.white;
            alphaButton.colors = colors;
        }

        void GetWindow(string localization)
        {
            // m_TitlePos is passed unchanged as the alert's x and y position. Only the params
            // argument differs between the two branches.
            if (m_helpParams == null) Map.Instance.m_HUD.ShowAlertTranslate(localization, true, null, m_TitlePos.x, m_TitlePos.y);
            else Map.Instance.m_HUD.ShowAlertTranslate(localization, true, m_helpParams.GetTitleParams(), m_TitlePos.x, m_TitlePos.y);
        }
    }
}
