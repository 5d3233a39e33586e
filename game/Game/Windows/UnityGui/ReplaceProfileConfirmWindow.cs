/*
 * Confirmation window for replacing the player's profile. The load button is usable only while the
 * input, ignoring case, equals "confirm". Update watches the input each frame, removes disallowed
 * characters, cuts it to 24 characters and re-evaluates the button. ShowWindow finds the window by
 * dialog name, attaches the load and close callbacks through Init and plays the show animation.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using System;

namespace Game.Windows.UnityGui
{
    public class ReplaceProfileConfirmWindow : MonoBehaviour
    {
        [SerializeField] private InputField m_ConfirmInput;
        [SerializeField] private UnityUISimpleButton m_LoadButton;
        [SerializeField] private Image m_LoadButtonGrey;
        [SerializeField] private Text m_LoadButtonText;
        [SerializeField] private UITextColors m_LoadButtonTextActiveColor;
        [SerializeField] private UITextColors m_LoadButtonTextInactiveColor;
        [SerializeField] private UnityUISimpleButton m_CloseButton;

        private const string m_ConfirmTargetText = "confirm";

        private const int MaxLenghtOfConfirmText = 24;

        /// <summary>
        /// The last text Update processed. Storing the filtered text means the frame's own rewrite
        /// does not count as a new change on the next frame.
        /// </summary>
        private string m_PrevConfirmTextValue = string.Empty;

        private void Awake()
        {
            
        }

        private void Update()
        {
            if (m_PrevConfirmTextValue != m_ConfirmInput.text)
            {
                // NOTE: Correcting for input FF
                m_ConfirmInput.text = Regex.Replace(m_ConfirmInput.text, @"[^\u0020-\u007e\u0410-\u044f]+", string.Empty);
                // Any text of 24 or more characters is cut to its first 24, so that is the maximum
                // length.
                if (m_ConfirmInput.text.Length >= MaxLenghtOfConfirmText)
                    m_ConfirmInput.text = m_ConfirmInput.text.Substring(0, MaxLenghtOfConfirmText);

                OnNameInput();
                m_PrevConfirmTextValue = m_ConfirmInput.text;
            }
        }

        /// <summary>
        /// A match shows the button as active: the grey overlay is hidden, the underlying Button
        /// component is enabled and the active outline colour is used. Any other text, including an
        /// empty field, reverses all three.
        /// </summary>
        public void OnNameInput()
        {
            if (m_ConfirmInput.text.ToLower() == m_ConfirmTargetText)
            {
                m_LoadButtonGrey.gameObject.SetActive(false);
                m_LoadButton.AttachedButton.enabled = true;
                m_LoadButtonText.GetComponent<UnityEngine.UI.Outline>().effectColor = (Color) m_LoadButtonTextActiveColor.OutlineColor;
            }
            else
            {
                m_LoadButtonGrey.gameObject.SetActive(true);
                m_LoadButton.AttachedButton.enabled = false;
                m_LoadButtonText.GetComponent<UnityEngine.UI.Outline>().effectColor = (Color)m_LoadButtonTextInactiveColor.OutlineColor ;
            }
        }

        public void Init(Action onLoadClick, Action onCloseClick)
        {
            m_LoadButton.NotFsmAction = onLoadClick;
            m_CloseButton.NotFsmAction = onCloseClick;
        }

        public static void ShowWindow(Action onLoadClick, Action onCloseClick)
        {
            var fsm = DialogsManager.GetWindowFSMUnityUI("ReplaceProfileConfirmWindow");
            // Searches inactive children as well, since the window may be hidden when this is
            // called.
            var windowUGUI = fsm.gameObject.GetComponentInChildren<ReplaceProfileConfirmWindow>(true);
            windowUGUI.Init(onLoadClick, onCloseClick);
            fsm.Show(0.43f);
        }
    }
}
