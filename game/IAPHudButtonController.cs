/*
 * Manages two HUD purchase buttons cloned from one template under the map HUD's dynamic-button
 * root. Init creates them on the first call and only refreshes them on later calls.
 * RefreshIAPButton reloads the adapter's button data, then either hides both buttons or fills each
 * one's icon and title from that data. A click first tells the adapter which slot, 1 or 2, was
 * chosen, then opens IAPDetailWindow, so the window reads the selected slot.
 */
using UnityEngine;
using Map;
using Game.Windows.UnityGui;

public class IAPHudButtonController : Singleton<IAPHudButtonController>
{
	/// <summary>
	/// Set only after both buttons exist; RefreshIAPButton dereferences btn1 and btn2, so it must
	/// not run before Init.
	/// </summary>
	private bool _isInit;

	[SerializeField] private GameObject btnTemplate;
	private Game.Windows.UnityGui.IAPHudButton btn1;
	private Game.Windows.UnityGui.IAPHudButton btn2;

    #region Public members.
    public void Init()
    {
        if (_isInit)
        {
			this.RefreshIAPButton();
            return;
        }
		this.CreateIAPButtons();
		this.RefreshIAPButton();
    }

	private void CreateIAPButtons()
	{
		// create 1
		GameObject go1 = Instantiate<GameObject>(this.btnTemplate, Map.Map.Instance.m_HUD.RootDynamicButtons);
		this.btn1 = go1.GetComponent<Game.Windows.UnityGui.IAPHudButton>();
		this.btn1.m_IAPButton.NotFsmAction = this.IAPAction1;

		// create 2
		GameObject go2 = Instantiate<GameObject>(this.btnTemplate, Map.Map.Instance.m_HUD.RootDynamicButtons);
		this.btn2 = go2.GetComponent<Game.Windows.UnityGui.IAPHudButton>();
		this.btn2.m_IAPButton.NotFsmAction = this.IAPAction2;
		this._isInit = true;
	}

	private void IAPAction1()
	{
		// Slot selection must come before Show so the detail window opens on this button's data.
		RenvevoAdapter.instance.SelectIAPDetailData(1);
		var window1 = DialogsManager.GetWindowFSMUnityUI("IAPDetailWindow");
		window1.Show(0.43f);
	}

	private void IAPAction2()
	{
		RenvevoAdapter.instance.SelectIAPDetailData(2);
		var window1 = DialogsManager.GetWindowFSMUnityUI("IAPDetailWindow");
		window1.Show(0.43f);
	}

	public void RefreshIAPButton()
	{
		// Adapter data is refreshed first so the reads below see the current m_IAPButton1_data and
		// m_IAPButton2_data.
		RenvevoAdapter.instance.RefreshIAPButtonData();
		// When the adapter's CheckLevel(13) is false, both buttons are hidden and no icons are
		// loaded.
		if(!RenvevoAdapter.instance.CheckLevel(13))
		{
			this.btn1.gameObject.SetActive(false);
			this.btn2.gameObject.SetActive(false);
			return;
		}
		this.btn1.gameObject.SetActive(true);
		this.btn2.gameObject.SetActive(true);
		// The icon name comes from the pic_icon table's "name" entry, with "default" as the
		// fallback.
		var sprite1 = ResourceLoadHelper.GetInstance().GetIAPIcon(RenvevoAdapter.instance.m_IAPButton1_data.pic_icon.Get<string>("name", "default"));
		this.btn1.m_IAPButton_icon.overrideSprite = sprite1;
		// Width is fixed at 80 and height keeps the sprite's aspect ratio, so a 160×120 sprite
		// becomes 80×60.
		this.btn1.m_IAPButton_icon.rectTransform.sizeDelta = new Vector2(80f, 80f / sprite1.textureRect.width * sprite1.textureRect.height);
		this.btn1.m_IAPButton_title.text = RenvevoAdapter.instance.m_IAPButton1_data.name;

		var sprite2 = ResourceLoadHelper.GetInstance().GetIAPIcon(RenvevoAdapter.instance.m_IAPButton2_data.pic_icon.Get<string>("name", "default"));
		this.btn2.m_IAPButton_icon.overrideSprite = sprite2;
		this.btn2.m_IAPButton_icon.rectTransform.sizeDelta = new Vector2(80f, 80f / sprite2.textureRect.width * sprite2.textureRect.height);
		this.btn2.m_IAPButton_title.text = RenvevoAdapter.instance.m_IAPButton2_data.name;
	}

    #endregion // Public members.
}
