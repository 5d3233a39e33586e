/*
 * Shared modal message window, opened through static Show overloads that lazily cache the one
 * MessageBox instance and its animation controller, found by the dialog name "MessageBoxWindow".
 * Error codes map to fixed title and description terms. The other overloads set up a single middle
 * button, a left and right pair, or no buttons at all. Button clicks hide the window and then wait
 * 0.75 real-time seconds before running the caller's callback, skipping it if the window has been
 * shown again in the meantime. IsComplete lets callers check whether the last single-button
 * message has been dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

namespace Game.Windows.UnityGui
{
    public class MessageBox : MonoBehaviour
    {
        /// <summary>
        /// Shared by every static Show overload. The first Show fills them, and they are reused
        /// after that.
        /// </summary>
        static MessageBox m_window = null;
        static WindowAnimationController m_fsm;

        [Tooltip("Заголовок окна")]
        public Text m_title; //Заголовок окна.               
        [Tooltip("Описание")]
        public Text m_description; //Описание.
        [Tooltip("Текст на левой кнопке")]
        public Text m_leftButtonText; //Текст на левой кнопке.
        [Tooltip("Текст на правой кнопке")]
        public Text m_rightButtonText; //Текст на правой кнопке.
        [Tooltip("Текст на средней кнопке")]
        public Text m_middleButtonText; //Текст на средней кнопке.
        [Tooltip("Левая кнопка")]
        public UnityUISimpleButton m_leftButton; //Левая кнопка.
        [Tooltip("Средняя кнопка")]
        public UnityUISimpleButton m_middleButton; //Средняя кнопка.
        [Tooltip("Правая кнопка")]
        public UnityUISimpleButton m_rightButton; //Правая кнопка.
        [Tooltip("citizen Icon")]
        public Image m_icon; //citizen Icon.
        [Tooltip("Window Transform")]
        public RectTransform m_windowTransform; //Window Transform.
        [Tooltip("Фон, блокирующий клики мимо окна")]
        public Image m_Fade; //Фон, блокирующий клики мимо окна.
        [Tooltip("Кнопка закрытия окна")]
        public UnityUISimpleButton m_ExitButton; // Кнопка закрытия окна.

        //Имя вызываемого окна.
        const string m_windowName = "MessageBoxWindow";

        /// <summary>
        /// Only some values have their own text. Unkown, ServerError, InjectionDetected and any
        /// other value fall back to the generic "error_internal" description.
        /// </summary>
        public enum Error
        {
            Unkown = 0,
            ConnectionProblem = 1,
            ServerError = 2,
            AnotherDeviceConnected = 3,
            UpdateRequired = 4,
            SpeedHackDetected = 5,
            InjectionDetected = 6,
            ObscuredCheatingDetected = 7,
        }

        /// <summary>
        /// The values are window heights. ShowMessage casts the chosen value to the vertical size
        /// of the window transform.
        /// </summary>
        public enum WindowSize
        {
            defaultSize = 370,
            minSize = 345
        }

        /// <summary>
        /// Asks the dialogs manager directly instead of using the cached instance, so it works
        /// before the first Show.
        /// </summary>
        public static bool Visible { get { return DialogsManager.IsWindowActive(m_windowName); } }

        /// <summary>
        /// Set false when a single-button message opens. Set true when its exit button is pressed,
        /// or after the middle button's delay has passed without the window reappearing. The
        /// two-button and no-button variants leave it unchanged.
        /// </summary>
        private static bool _isComplete;
        public static bool IsComplete { get { return _isComplete; } }

        /// <summary>
        /// The exit button is hidden and the fade is shown, with an "okey" middle button. For
        /// UpdateRequired, the button first calls onClose and then opens the store URL whose store
        /// matches Version.Instance.store, if one is found.
        /// </summary>
        public static void Show(Error error, Action onClose = null)
        {
            string title, description;
            Action callback = onClose;

            switch (error)
            {
                case Error.ConnectionProblem:
                {
                    title = "error_title";
                    description = "error_no_internet";
                    break;
                }

                case Error.AnotherDeviceConnected:
                {
                    title = "error_title";
                    description = "error_another_device";
                    break;
                }

                case Error.UpdateRequired:
                {
                    title = "attention_title";
                    description = "error_update_required";
                    callback = () =>
                    {
                        if (onClose != null)
                            onClose();
                        var storeURL = Array.Find(Version.Instance.storeUrls, s => s.store == Version.Instance.store);
                        if (storeURL != null)
                            Application.OpenURL(storeURL.url);
                    };
                    break;
                }

                case Error.SpeedHackDetected:
                {
                    title = "error_title";
                    description = "cheating_speedup";
                    break;
                }

                case Error.ObscuredCheatingDetected:
                {
                    title = "error_title";
                    description = "cheating_obscured";
                    break;
                }

                default:
                {
                    title = "error_title";
                    description = "error_internal";
                    break;
                }
            }

            Show(title, description, "okey", callback, false, null, true);
        }

        /// <summary>
        /// Single middle button. citizenIcon and size keep their defaults, so the icon is shown and
        /// the height is 370.
        /// </summary>
        public static void Show(string titleTerm, string descriptionTerm, string buttonTerm, Action callback, bool showExitButton, Action closeCallback, bool showFade = true)
        {
            if (m_window == null)
            {
                m_fsm = DialogsManager.GetWindowFSMUnityUI(m_windowName);
                m_window = m_fsm.gameObject.GetComponent<MessageBox>();
            }

            m_window.ShowMessage(titleTerm, descriptionTerm, buttonTerm, callback, showExitButton, closeCallback, showFade);
        }

        /// <summary>
        /// Single-button variant that always shows the exit button and fade, and also lets the
        /// caller choose whether the icon is shown and which window height to use.
        /// </summary>
        public static void Show(string titleTerm, string descriptionTerm, string buttonTerm, Action callback,  Action closeCallback, bool citizenIcon, WindowSize size)
        {
            if (m_window == null)
            {
                m_fsm = DialogsManager.GetWindowFSMUnityUI(m_windowName);
                m_window = m_fsm.gameObject.GetComponent<MessageBox>();
            }

            m_window.ShowMessage(titleTerm, descriptionTerm, buttonTerm, callback, true, closeCallback, true, citizenIcon, size);
        }

        /// <summary>
        /// Two-button variant, with a separate callback for each of the left and right buttons.
        /// </summary>
        public static void Show(string titleTerm, string descriptionTerm, string leftButtonTerm, string rightButtonTerm, Action leftCallback, Action rightCallback, bool showExitButton, Action closeCallback, bool showFade)
        {
            if (m_window == null)
            {
                m_fsm = DialogsManager.GetWindowFSMUnityUI(m_windowName);
                m_window = m_fsm.gameObject.GetComponent<MessageBox>();
            }

            m_window.ShowMessage(titleTerm, descriptionTerm, leftButtonTerm, rightButtonTerm, leftCallback, rightCallback, showExitButton, closeCallback, showFade);
        }

        /// <summary>
        /// Shows message and title as given, without localization, and hides all three buttons.
        /// Only the exit button, if shown, can close it, and _isComplete is not touched.
        /// </summary>
        public static void Show(string message, string title, bool showExitButton, Action closeCallback, bool showFade)
        {
            if (m_window == null)
            {
                m_fsm = DialogsManager.GetWindowFSMUnityUI(m_windowName);
                m_window = m_fsm.gameObject.GetComponent<MessageBox>();
            }

            m_window.m_leftButton.gameObject.SetActive(false);
            m_window.m_rightButton.gameObject.SetActive(false);
            m_window.m_middleButton.gameObject.SetActive(false);

            // The exit button's parent object is toggled, so the whole container around the button
            // appears or disappears.
            m_window.m_ExitButton.transform.parent.gameObject.SetActive(showExitButton);
            m_window.m_ExitButton.NotFsmAction = () =>
            {
                closeCallback();
                m_window.m_Fade.gameObject.SetActive(false);
            };

            m_window.m_Fade.gameObject.SetActive(showFade);

            m_window.m_description.text = message;
            m_window.m_title.text = title;
            m_fsm.Show(0.43f);
        }

        /// <summary>
        /// The window height comes from the WindowSize value; for example, minSize sets the height
        /// to 345 and keeps the current width.
        /// </summary>
        protected void ShowMessage(string titleTerm, string descriptionTerm, string buttonTerm, Action callback, bool showExitButton, Action closeCallback, bool showFade, bool citizenIcon = true, WindowSize size = WindowSize.defaultSize)
        {
            _isComplete = false;

            m_title.text = titleTerm.Localize();
            m_description.text = descriptionTerm.Localize();
            m_middleButtonText.text = buttonTerm.Localize();

            m_leftButton.gameObject.SetActive(false);
            m_rightButton.gameObject.SetActive(false);
            m_middleButton.gameObject.SetActive(true);
            m_windowTransform.sizeDelta = new Vector2(m_windowTransform.sizeDelta.x, (int)size);
            m_icon.gameObject.SetActive(citizenIcon);

            m_ExitButton.transform.parent.gameObject.SetActive(showExitButton);
            m_ExitButton.NotFsmAction = () =>
            {
                closeCallback();
                m_Fade.gameObject.SetActive(false);
                _isComplete = true;
            };

            m_Fade.gameObject.SetActive(showFade);

            // The action clears itself first, so a second click during the hide animation cannot
            // run the callback twice.
            m_middleButton.NotFsmAction = () =>
            {
                m_middleButton.NotFsmAction = null;
                m_fsm.Hide();

                m_window.m_Fade.gameObject.SetActive(false);

                // NOTE: Adding a delay for a proper startup of some requests after closing MessageBox
                Tween.Delay(0.75f, () =>
                {
                    // If another message has opened within the 0.75 seconds, this message's
                    // callback and completion flag are dropped so they don't act on the new
                    // message.
                    if (Visible)
                        return;

                    _isComplete = true;
                    
                    if (callback != null)
                        callback();
                }).RealTime.Start();
            };

            m_fsm.Show(0.43f);
        }

        /// <summary>
        /// Works like the single-button variant. Each side button clears only its own action before
        /// hiding, and neither of them changes IsComplete.
        /// </summary>
        protected void ShowMessage(string titleTerm, string descriptionTerm, string leftButtonTerm, string rightButtonTerm, Action leftCallback, Action rightCallback, bool showExitButton, Action closeCallback, bool showFade)
        {
            m_title.text = titleTerm.Localize();
            m_description.text = descriptionTerm.Localize();
            m_leftButtonText.text = leftButtonTerm.Localize();
            m_rightButtonText.text = rightButtonTerm.Localize();

            m_leftButton.gameObject.SetActive(true);
            m_rightButton.gameObject.SetActive(true);
            m_middleButton.gameObject.SetActive(false);

            m_ExitButton.transform.parent.gameObject.SetActive(showExitButton);
            m_ExitButton.NotFsmAction = () =>
            {
                closeCallback();
                m_Fade.gameObject.SetActive(false);
            };

            m_Fade.gameObject.SetActive(showFade);

            m_leftButton.NotFsmAction = () =>
            {
                m_leftButton.NotFsmAction = null;
                m_fsm.Hide();

                m_window.m_Fade.gameObject.SetActive(false);

                // NOTE: Adding a delay for a proper startup of some requests after closing MessageBox
                Tween.Delay(0.75f, () =>
                {
                    if (Visible)
                        return;

                    if (leftCallback != null)
                        leftCallback();
                }).RealTime.Start();
            };

            m_rightButton.NotFsmAction = () =>
            {
                m_rightButton.NotFsmAction = null;
                m_fsm.Hide();

                m_window.m_Fade.gameObject.SetActive(false);

                // NOTE: Adding a delay for a proper startup of some requests after closing MessageBox
                Tween.Delay(0.75f, () =>
                {
                    if (Visible)
                        return;

                    if (rightCallback != null)
                        rightCallback();
                }).RealTime.Start();
            };

            m_fsm.Show(0.43f);
        }

        /// <summary>
        /// Does nothing until some Show has cached the instance. After that it looks the window up
        /// again by name and hides it.
        /// </summary>
        public static void Close()
        {
            if (m_window == null)
                return;

            var windowFSM = DialogsManager.GetWindowFSMUnityUI(m_windowName);

            windowFSM.Hide();
        }

    }
}
