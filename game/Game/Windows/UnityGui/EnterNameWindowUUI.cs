using System;
using System.Text.RegularExpressions;
using Adapters;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
    /// <summary>
    /// Класс логики окна ввода имени в GUI для UnityEngine.UI.
    /// </summary>
    public class EnterNameWindowUUI : MonoBehaviour
    {
        #region UNITY_EDITOR fields

        [Tooltip("FSM окна ввода имени.")]
        // ReSharper disable once InconsistentNaming
        public GameObject AlertSubwindow;

        /// <summary>
        /// Кнопка входа через Одноклассники.
        /// </summary>
        [Tooltip("Кнопка входа через Одноклассники.")]
        public UnityUISimpleButton m_LoginOKButton;

        /// <summary>
        /// Кнопка входа через Facebook.
        /// </summary>
        [Tooltip("Кнопка входа через Facebook.")]
        public UnityUISimpleButton m_LoginFBButton;

        /// <summary>
        /// Текст на кнопке входа через Facebook.
        /// </summary>
        [Tooltip("Надпись на кнопке входа через Facebook.")]
        public Text m_LoginFBButtonLabel;

        /// <summary>
        /// Кнопка для входа через ввод никнейма в состояние, когда никнейм корректен.
        /// </summary>
        [Tooltip("Кнопка для входа через ввод никнейма в состояние, когда никнейм корректен.")]
        public GameObject EnabledLoginNicknameButton;

        /// <summary>
        /// Кнопка для входа через ввод никнейма в состояние, когда никнейм некорректен.
        /// </summary>
        [Tooltip("Кнопка для входа через ввод никнейма в состояние, когда никнейм некорректен.")]
        [SerializeField]
        public GameObject DisabledLoginNicknameButton;

        /// <summary>
        /// Цвет активного текста на кнопке логина через Facebook.
        /// </summary>
        [SerializeField]
        private UITextColors m_FacebookEnabledTextColor;

        /// <summary>
        /// Цвет недоступного состояния текста на кнопке логина через Facebook;
        /// </summary>
        [SerializeField]
        private UITextColors m_SocialDisabledTextColor;

        /// <summary>
        /// Поле ввода логина.
        /// </summary>
        [Tooltip("Поле ввода логина.")]
        public InputField InputField;

        public GameObject LoginDisabled;

        #endregion UNITY_EDITOR fields

        #region Fields

        private float _elapsedTime;

        /// <summary>
        /// Время, после которого нужно показать окно с предупреждением о неподходящем логине.
        /// </summary>
        [Tooltip("Время, после которого нужно показать окно с предупреждением о неподходящем логине.")]
        [SerializeField]
        private float AlertTime = 5.0f;

        [SerializeField]
        [Tooltip("Локализация текста, отображаемого на окне над никнеймом.")]
        private Localize _alertWindowCaptionLocalaze;

        private bool _isNicknameLessThanMinLenght;

        private int MinLenghtOfNickname = 3;
        private int MaxLenghtOfNickname = 12;

        /// <summary>
        /// Предыдущее значение поля ввода.
        /// </summary>
        private String m_PrevNameValue = string.Empty;

        [SerializeField]
        [Tooltip("Root social connect content")]
        private GameObject _rootConnectSocial;

        #endregion Fields

        #region Unity methods

        private void Awake()
        {
            EnabledLoginNicknameButton.GetComponent<UnityUISimpleButton>().NotFsmAction = SetPlayerName;
            InputField.characterLimit = MaxLenghtOfNickname;
            EnabledLoginNicknameButton.SetActive(false);
            DisabledLoginNicknameButton.SetActive(true);
            AlertSubwindow.SetActive(false);

            sensitiveWords = UnityEngine.Resources.Load<TextAsset>("SensitiveWord").text.Split('、');
            alertText = _alertWindowCaptionLocalaze.GetComponent<Text>();
        }

        private void Start()
        {
            bool isSocialLoggedIn = Social.SocialService.CurrentSocial.IsLoggedIn;
            if (Singleton<Main>.Instance.m_SocialPlatform == SocialType.OK)
            {
                UnityUISimpleBase.SetActiveButtons(
                    false,
                    m_LoginOKButton,
                    m_LoginFBButton
                    );

                m_LoginOKButton.gameObject.SetActive(true);

                m_LoginOKButton.enabled = !isSocialLoggedIn;
            }

            if (Singleton<Main>.Instance.m_SocialPlatform == SocialType.Facebook)
            {
                UnityUISimpleBase.SetActiveButtons(
                    false,
                    m_LoginOKButton,
                    m_LoginFBButton
                    );

                m_LoginFBButton.gameObject.SetActive(true);
                m_LoginFBButton.enabled = !isSocialLoggedIn;

                m_LoginFBButtonLabel.color = isSocialLoggedIn
                    ? m_SocialDisabledTextColor.TextColor
                    : m_FacebookEnabledTextColor.TextColor;

                m_LoginFBButtonLabel.GetComponent<Outline>().effectColor = isSocialLoggedIn
                    ? m_SocialDisabledTextColor.OutlineColor
                    : m_FacebookEnabledTextColor.OutlineColor;

                LoginDisabled.gameObject.SetActive(isSocialLoggedIn);
            }

            if (Singleton<Main>.Instance.m_SocialPlatform == SocialType.Renvevo)
            {
                _rootConnectSocial.SetActive(false);
            }

            m_LoginOKButton.NotFsmAction = ConnectSocial;
            m_LoginFBButton.NotFsmAction = ConnectSocial;
        }

        private void Update()
        {
            _elapsedTime += Time.deltaTime;

            if (_elapsedTime > AlertTime && _isNicknameLessThanMinLenght)
            {
                alertText.text = String.Format(LocalizationManager.GetTermTranslation(AlertSubwindowLocalize.EnterName.ToString()), MinLenghtOfNickname + 1);
                AlertSubwindow.SetActive(true);
            }

            if (m_PrevNameValue != InputField.text)
            {
                InputField.text = Regex.Replace(InputField.text, @"[1234567890`~!@#$%^&*()_\-+=<>?:""{}|,.\/;'\\[\]·~！@#￥%……&*（）——\-+={}|《》？：“”【】、；‘’，。、]", string.Empty);

                if (InputField.text.Length >= MaxLenghtOfNickname)
                    InputField.text = InputField.text.Substring(0, MaxLenghtOfNickname);

                OnNameInput();
                m_PrevNameValue = InputField.text;
            }
        }

        #endregion Unity methods

        #region Methods

        // Вызывается при каждом добавлении/удалении символа в поле ввода имени (при каждом изменении значения).
        public void OnNameInput()
        {
            AlertSubwindow.SetActive(false);
            _elapsedTime = 0;

            foreach (string sensitiveWord in sensitiveWords)
            {
                if (InputField.text.Contains(sensitiveWord) && !sensitiveWord.Equals(string.Empty))
                {
                    _alertWindowCaptionLocalaze.SetTerm(AlertSubwindowLocalize.AlertSensitiveWord.ToString());
                    DisabledLoginNicknameButton.SetActive(true);
                    EnabledLoginNicknameButton.SetActive(false);
                    AlertSubwindow.SetActive(true);
                    InputField.text = Regex.Replace(InputField.text, @"\s+", " ");

                    return;
                }
            }

            if ((!Regex.IsMatch(InputField.text, @"^[\u4e00-\u9fa5]+$") && !Regex.IsMatch(InputField.text, @"^[A-Za-z]+$")))
            {
                _alertWindowCaptionLocalaze.SetTerm(AlertSubwindowLocalize.AlertOnlyCNorEN.ToString());
                AlertSubwindow.SetActive(true);
                DisabledLoginNicknameButton.SetActive(true);
                EnabledLoginNicknameButton.SetActive(false);
                InputField.text = Regex.Replace(InputField.text, @"\s+", " ");

                return;
            }

            if (Regex.IsMatch(InputField.text, @"^[\u4e00-\u9fa5]+$"))
            {
                MinLenghtOfNickname = 1;
                MaxLenghtOfNickname = 6;
            }

            if (Regex.IsMatch(InputField.text, @"^[A-Za-z]+$"))
            {
                MinLenghtOfNickname = 3;
                MaxLenghtOfNickname = 12;
            }

            _isNicknameLessThanMinLenght = InputField.text.Length <= MinLenghtOfNickname;

            if (_isNicknameLessThanMinLenght)
            {
                DisabledLoginNicknameButton.SetActive(true);
                EnabledLoginNicknameButton.SetActive(false);
            }
            else
            {
                DisabledLoginNicknameButton.SetActive(false);
                EnabledLoginNicknameButton.SetActive(true);
            }

            if (InputField.text.Length == MaxLenghtOfNickname)
            {
                _alertWindowCaptionLocalaze.SetTerm(AlertSubwindowLocalize.MaxLengthName.ToString());
                AlertSubwindow.SetActive(true);
            }

            InputField.text = Regex.Replace(InputField.text, @"\s+", " ");

            return;
        }

        // Вызывается когда пользователь сделал сабмит поля (нажал Enter или Done).
        public void OnNameSubmit()
        {
            InputField.text = InputField.text.Trim();
        }

        // Запись имени в стейт и закрытие окна.
        public void SetPlayerName()
        {
            State.player.EnteredName = InputField.text;
            State.player.Name = InputField.text;

            Singleton<Main>.Instance.map.m_HUD.UpdateGameTitle();

            Tutorial.Trigger(Tutorial.Signal.NameEntered);

            #if UNITY_ANDROID
            if (Application.platform == RuntimePlatform.Android)
            {
                RenvevoManagerAndroid.instance.ExtendInfoSubmit();
            }
            #endif

            OnWindowClosed();
        }

        // Выполняется при закрытии окна ввода никнейма.
        public void OnWindowClosed()
        {
            _elapsedTime = 0;
            InputField.text = String.Empty;
            DialogAdapter.HideAllWindows();
        }

        #region Methods for Social

        private void ConnectSocial()
        {
            switch (Singleton<Main>.Instance.m_SocialPlatform)
            {
                case SocialType.OK:
                    ConnectOK();
                    break;
                case SocialType.Facebook:
                    ConnectFB();
                    break;
            }
        }

        private void ConnectOK()
        {
            Debug.LogError("EnterNameWindowUUI.cs: odnoklasniki not implemented");
        }

        private void ConnectFB()
        {
            Social.SocialService.CurrentSocial.Connect(OnWindowClosed);
        }

        #endregion Methods for Social

        #endregion Methods

        private UnityEngine.UI.Text alertText;

        private String[] sensitiveWords;
    }

    public sealed class AlertSubwindowLocalize
    {
        public override string ToString()
        {
            return _termKey;
        }

        private readonly string _termKey;

        private AlertSubwindowLocalize(string termKey)
        {
            _termKey = termKey;
        }

        public static readonly AlertSubwindowLocalize EnterName = new AlertSubwindowLocalize("enter_name_alert");
        public static readonly AlertSubwindowLocalize MaxLengthName = new AlertSubwindowLocalize("enter_name_max_length_name_alert");
        public static readonly AlertSubwindowLocalize AlertOnlyCNorEN = new AlertSubwindowLocalize("input_alert_onlyCNorEN");
        public static readonly AlertSubwindowLocalize AlertSensitiveWord = new AlertSubwindowLocalize("alert_sensitive_word");
    }
}
