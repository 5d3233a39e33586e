/*
 * Drives the settings window: language switching, social connect and disconnect, the license
 * window, the error report mail and the console code panel. Awake wires the button actions and the
 * localisation callback once. OnEnable refreshes captions, visibility and version text each time
 * the window opens. OnDisable closes the console panel and the language popup so they start closed
 * next time.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Windows;
using Game.Windows.UnityGui;
using I2.Loc;

/// <summary>
/// Окно опций
/// </summary>
public class SettingsButtonsWindow : MonoBehaviour
{
	[SerializeField]
	private Image m_currentLanguageFlagIcon;

	[SerializeField]
	private UnityUISimpleButton m_switchLanguageButton;

	[SerializeField]
	private UnityUISimpleButton m_connectSocialButton;

	[SerializeField]
	private UnityUISimpleButton m_licenseAgreementButton;

	[SerializeField]
	private UnityUISimpleButton m_reportErrorButton;

	[SerializeField]
	private UnityUISimpleButton m_socialGroupButton;

	[SerializeField]
	private Localize m_switchLanguageButtonLocalize;

	[SerializeField]
	private GameObject m_switchLanguagePopup;

	[SerializeField] 
	private Text m_versionText;

	[SerializeField]
	private Text m_bundleText;

	[SerializeField]
	private string m_emailForReports;

	[Header("Resources:")]
	[SerializeField]
	private Sprite[] m_AvailableSpritesForSwitchLanguageButton;

	[SerializeField]
	[Tooltip("Кнопка ввода кода")]
	private EnableConsoleButton m_enableConsoleButton;


	private WindowAnimationController m_WindowAC;

	//------------------------------------------------------------
	private void Awake()
	{
		// Set in Awake, so this value replaces whatever was serialized in the inspector.
		m_emailForReports = "support@gamestudio.example";
		// The animation controller is looked up on this object or a parent; ShowEULA needs it to
		// hide this window and chain the next one.
		m_WindowAC = GetComponentInParent<WindowAnimationController>();
		InitializeWindow();
	}
	//------------------------------------------------------------
	private void OnEnable()
	{
		SetCaptionsToSocialButtons();
		// Activating the console panel runs its OnEnable, which gives it fresh input and a full
		// countdown; deactivating it in OnDisable discards the typed digits.
		m_enableConsoleButton.gameObject.SetActive(true);
		m_reportErrorButton.gameObject.SetActive(false);
		m_licenseAgreementButton.gameObject.SetActive(true);        
		m_versionText.text = string.Format("ver. {0}", Application.version);
		m_bundleText.text = string.Format("bundle version {0}", Game.Main.Instance.BundleVersion); 
	}
	//------------------------------------------------------------
	private void OnDisable()
	{
		m_enableConsoleButton.gameObject.SetActive(false);
		m_switchLanguagePopup.gameObject.SetActive(false);
	}
	//------------------------------------------------------------
	private void InitializeWindow()
	{
		SetActionOnLocaleChange();
		SetActionsToButtons();
	}
	//------------------------------------------------------------
	private void SetActionOnLocaleChange()
	{
		// The Localize component calls back by target and method name, so renaming
		// OnLanguageChanged breaks the link without a compile error.
		m_switchLanguageButtonLocalize.LocalizeCallBack.Target = this;
		m_switchLanguageButtonLocalize.LocalizeCallBack.MethodName = "OnLanguageChanged";
	}
	//------------------------------------------------------------
	public void OnLanguageChanged()
	{
		SetCaptionsToSocialButtons();
		// Index 0 is shared by zh-CHS and ru-RU and index 1 is en, so the sprite array needs at
		// least two entries; any other code keeps the old flag and logs a warning.
		switch (LocalizationManager.CurrentLanguageCode)
		{
			case "zh-CHS":
			case "ru-RU":
				m_currentLanguageFlagIcon.sprite = m_AvailableSpritesForSwitchLanguageButton[0];
				break;
			case "en":
				m_currentLanguageFlagIcon.sprite = m_AvailableSpritesForSwitchLanguageButton[1];
				break;
			default:
				Debug.LogWarning("Спрайт для иконки не найден!");
				break;
		}
	}
	//------------------------------------------------------------
	/// <summary>
	/// Установить надписи на кнопки состояния социальных сетей.
	/// </summary>
	private void SetCaptionsToSocialButtons()
	{
		switch (Game.Main.Instance.m_SocialPlatform)
		{
			case Game.SocialType.Ok:
				// The group caption is given the term key itself, while the connect caption below
				// is translated through LocalizationManager.
				m_socialGroupButton.GetComponentInChildren<Text>().text = "settings_to_ok_group";
				break;
			case Game.SocialType.Facebook:
				m_socialGroupButton.GetComponentInChildren<Text>().text = "settings_to_fb_group";
				if (Game.Social.SocialService.CurrentSocial.IsLoggedIn)
				{
					m_connectSocialButton.GetComponentInChildren<Text>().text = LocalizationManager.GetTermTranslation("settings_fb_disconnect");                            
				}
				else
				{
					m_connectSocialButton.GetComponentInChildren<Text>().text = LocalizationManager.GetTermTranslation("settings_fb_connect");                            
				}
				break;
			case Game.SocialType.None:
				// With no platform the connect button is hidden, and nothing in this class turns
				// it back on.
				if (m_connectSocialButton.gameObject.activeSelf)
				{
					m_connectSocialButton.gameObject.SetActive(false);
				}

				break;
		}
	}
	//------------------------------------------------------------
	/// <summary>
	/// Установить действия на кнопки.
	/// </summary>
	private void SetActionsToButtons()
	{
		m_switchLanguageButton.NotFsmAction = () =>
		{
			m_switchLanguagePopup.gameObject.SetActive(true);         
		};
		 
		m_connectSocialButton.NotFsmAction = () =>
		{
			// Login state is checked at click time: logging in closes every dialog when done,
			// while logging out only refreshes the captions so the button reads connect again.
			if (Game.Social.SocialService.CurrentSocial.IsLoggedIn == false)
			{
				ConnectSocial(() =>
				{
					Adapters.DialogAdapter.HideAllWindows();
				});
			}
			else
			{
				DisconnectSocial(() => { SetCaptionsToSocialButtons(); });
			}
		};        

		m_licenseAgreementButton.NotFsmAction = ShowEULA;
		m_socialGroupButton.NotFsmAction = OpenGroupPageInSocialNetwork;

		m_reportErrorButton.NotFsmAction = () =>
		{
			Application.OpenURL(FormErrorReport());
		};
	}
	//----------------------------------------------------------
	/// <summary>
	/// Открыть группу в соц.сетях.
	/// </summary>
	private void OpenGroupPageInSocialNetwork()
	{
		switch (Game.Main.Instance.m_SocialPlatform)
		{
			case Game.SocialType.Ok:
				break;
			case Game.SocialType.Facebook:
				Debug.LogError("Facebook.Unity.FB.OpenGroupPage() not implemented");
				break;
		}        
	}
	//----------------------------------------------------------
	private void ShowEULA()
	{
		m_WindowAC.OnEndHideWindow = () =>
		{
			// The callback clears itself first so it runs only for this one hide; the coupon
			// window is shown after the settings window has finished hiding.
			m_WindowAC.OnEndHideWindow = null;//Очистка экшна закрытия
			var fsm = DialogsManager.GetWindowFSMUnityUI("CouponWindow");//Получить машину состояний окна
			fsm.Show();
		};
		m_WindowAC.Hide(false, true);//Закрыть окно настроек
	}
	//-------------------------------------------------------------
    public string FormErrorReport()
    {
		var subject = LocalizationManager.GetTermTranslation("report_error_title");
		// The translated body template takes seven positional arguments, {0} the app version
		// through {6} the device model, in the order passed here.
		var body = string.Format(LocalizationManager.GetTermTranslation("report_error_body"),
            Application.version,
            Game.State.current.gameId,
            Application.platform,
            Game.Main.Instance.m_SocialPlatform,
            Game.State.current.Level,
            Game.State.DeviceID,
            SystemInfo.deviceModel); 

        string result = string.Format("mailto:{0}?subject={1}&body={2}",
            m_emailForReports,
            ConvertToUrl(subject),
            ConvertToUrl(body));
        return result;
    }
    //-------------------------------------------------------------
    private static string ConvertToUrl(string value)
    {
        // EscapeURL uses form encoding and turns spaces into '+', which a mailto body doesn't read
        // as a space, so each '+' becomes %20; e.g. "Error report" gives "Error%20report". A
        // literal plus is already encoded as %2B, so the swap doesn't touch it.
        return WWW.EscapeURL(value).Replace("+", "%20");
    }
    //-------------------------------------------------------------
    private void ConnectSocial(System.Action OnComplite)
	{
		// The completion callback is passed straight to the social service, which decides when it
		// runs.
		Game.Social.SocialService.CurrentSocial.Connect(OnComplite);
	}
	//-------------------------------------------------------------

	private void ConnectOK()
	{
		Debug.LogError("SettingsButtons.cs odnoklasniki not implemented");
	}
    //-------------------------------------------------------------
    private void DisconnectSocial(System.Action OnComplite)
	{
		Game.Social.SocialService.CurrentSocial.Disconnect(OnComplite);
	}
	//-------------------------------------------------------------

}
