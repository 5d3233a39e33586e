/*
 * Shows one purchasable item as a side panel for a given IAP link type. Init asks the adapter for
 * that type's current node and looks up its item. RefreshPage fills the title, a type-specific
 * picture, the price and an optional discount, then lays out up to six reward icons in a
 * two-column grid. It places the buy button below the lowest row and grows the panel to fit. A
 * successful purchase is recorded and Init runs again, so the panel shows whichever node the
 * adapter reports after the purchase.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static Map.Store.Coins;
using Map.Store;

public class IAPSideInfoUnityUI : MonoBehaviour
{
	[SerializeField] private Text title;
	[SerializeField] private Text price;
	[SerializeField] private Text discount;
	[SerializeField] private Image decorate;
	[SerializeField] private Game.Windows.UnityGui.UnityUISimpleButton m_IAPButton;
	[SerializeField] private Game.Windows.UnityGui.Currency.CoinItemUnityUI.PropUILayout[] layouts;
	
	private Item data;

    /// <summary>
    /// Defaults to HealthWin until Init sets the type.
    /// </summary>
    private IAPLinkFileType type = IAPLinkFileType.HealthWin;

    public void Init(IAPLinkFileType _type)
    {
        this.type = _type;
		IAPLinkNode currentNode = RenvevoAdapter.instance.GetCurrentIAPLinkNode(this.type);
        Debug.Log("====>>NodeHealthWin:" + currentNode.id);
        // This local hides the field; the field itself is set inside RefreshPage.
        Item data = CoinsSettings.Instance.GetModelById(currentNode.id);
        RefreshPage(data);
    }

	private void RefreshPage(Item _data)
	{
		this.data = _data;
		this.title.text = this.data.name;
        Hashtable ht = null;
        // HealthWin uses pic_healthwin, LostWin uses pic_lostwin, and every other type falls back
        // to pic_icon.
        if (this.type == IAPLinkFileType.HealthWin)
        {
            ht = this.data.pic_healthwin;
        }
		else if(this.type == IAPLinkFileType.LostWin)
        {
            ht = this.data.pic_lostwin;
        }
		else 
		{
			ht = this.data.pic_icon;
		}
		var key = ht.Get<string>("name", "default");
        var sprite = ResourceLoadHelper.GetInstance().GetIAPIcon(key);
		this.decorate.overrideSprite = sprite;
		this.decorate.SetNativeSize();

		this.price.gameObject.SetActive(true);

		this.layouts[0].root.transform.parent.gameObject.SetActive(true);
		this.price.text = string.Format("¥{0}", this.data.okPrice);
		this.discount.transform.parent.gameObject.SetActive(false);
		// Shown only when regularPrice is positive, which also avoids dividing by zero; the value
		// is okPrice×10/regularPrice to one decimal, so 18 against 30 gives 6.
		if(this.data.regularPrice > 0)
		{
			this.discount.transform.parent.gameObject.SetActive(true);
			double discount = (this.data.okPrice * 10f) / this.data.regularPrice;
			discount = System.Math.Round(discount, 1);
			this.discount.text = string.Format("{0}折", discount);
		}
		
		// Reassigned on every refresh, so only one click handler is ever attached.
		this.m_IAPButton.NotFsmAction = () =>
		{
			this.OnClick();
		};

		// Rewards fill rows two per row at x ±38 and y −30, −110, −190; an odd last reward is
		// centred at x 0. UISub holds the lowest row's y, and stays 0 when there are no rewards.
		var rewards = this.data.GetAllRewards();
		float UISub = 0F;
		Vector2[] arr = new Vector2[6];
		if(rewards.Count == 1) {
			arr[0] = new Vector2 (0f, -30f);
			UISub = -30;
		}
		if(rewards.Count == 2) {
			arr[0] = new Vector2 (-38f, -30f);
			arr [1] = new Vector2 (38f, -30f);
			UISub = -30;
		}
		if(rewards.Count == 3) {
			arr[0] = new Vector2 (-38f, -30f);
			arr [1] = new Vector2 (38f, -30f);
			arr [2] = new Vector2 (0f, -110f);
			UISub = -110;
		}
		if(rewards.Count == 4) {
			arr[0] = new Vector2 (-38f, -30f);
			arr [1] = new Vector2 (38f, -30f);
			arr [2] = new Vector2 (-38f, -110f);
			arr [3] = new Vector2 (38f, -110f);
			UISub = -110;
		}
		if(rewards.Count == 5) {
			arr[0] = new Vector2 (-38f, -30f);
			arr [1] = new Vector2 (38f, -30f);
			arr [2] = new Vector2 (-38f, -110f);
			arr [3] = new Vector2 (38f, -110f);
			arr [4] = new Vector2 (0f, -190f);
			UISub = -190;
		}
		if(rewards.Count == 6) {
			arr[0] = new Vector2 (-38f, -30f);
			arr [1] = new Vector2 (38f, -30f);
			arr [2] = new Vector2 (-38f, -110f);
			arr [3] = new Vector2 (38f, -110f);
			arr [4] = new Vector2 (-38f, -190f);
			arr [5] = new Vector2 (38f, -190f);
			UISub = -190;
		}

		// Reward types keep the dictionary's key order; layouts past the reward count are hidden.
		Game.Windows.UnityGui.Currency.PropType[] array = new Game.Windows.UnityGui.Currency.PropType[rewards.Count];
		rewards.Keys.CopyTo (array, 0);
		for (int i = 0; i < layouts.Length; i++) {
			if (i >= rewards.Count) {
				layouts [i].root.SetActive (false);
				continue;
			}
			layouts [i].root.SetActive (true);
			layouts [i].iconPos = arr[i];
			this.RefreshPropUI(layouts[i], array[i], rewards[array[i]]);
		}
		Vector3 vt3 = m_IAPButton.GetComponent<RectTransform> ().localPosition;
		// The button sits 100 below the lowest row and the panel height grows by the grid depth;
		// with 3 rewards that gives y −210 and height 430.
		vt3.y = UISub - 100f;
		m_IAPButton.GetComponent<RectTransform> ().localPosition = vt3;
		Vector2 vt2 = this.GetComponent<RectTransform> ().sizeDelta;
		vt2.y = 320f + Mathf.Abs(UISub);
		this.GetComponent<RectTransform> ().sizeDelta = vt2;
	}

	private void RefreshPropUI(Game.Windows.UnityGui.Currency.CoinItemUnityUI.PropUILayout _layout,
		Game.Windows.UnityGui.Currency.PropType _type,
		int _amount)
	{
		_layout.root.SetActive(true);
		var sprite = ResourceLoadHelper.GetInstance().GetPropIcon(_type);
		_layout.icon.overrideSprite = sprite;
		_layout.root.transform.localPosition = new Vector3 (_layout.iconPos.x, _layout.iconPos.y, 0);
		_layout.icon.rectTransform.sizeDelta = new Vector2(48f, 48f / sprite.textureRect.width * sprite.textureRect.height);
		// Health amounts are divided by 60 and shown with the min suffix, so 1800 displays as
		// ∞30min; other types show as x plus the amount.
		int _amount2 = (_type == Game.Windows.UnityGui.Currency.PropType.health)?_amount / 60:_amount;
		if (_type == Game.Windows.UnityGui.Currency.PropType.health) {
			_layout.text.text = string.Format ("∞{0}min", _amount / 60);
		} else {
			_layout.text.text = string.Format ("x{0}", _amount);
		}
	}

	private void OnClick(bool _value = false)
	{
        // Without an initialized adapter no payment starts, and a connection-problem message box
        // is shown with an empty close action.
        var isInit = RenvevoAdapter.instance.IsInitialized;
        if (isInit)
        {
			RenvevoAdapter.instance.Pay(this.data, 
				()=>{
					CoinsSettings.Instance.OnPurchaceDone(this.data);
					Init(type);
				}, 
				(error)=>{
					CoinsSettings.Instance.OnPurchaceFailed(this.data, error);
				});
        }
        else
        {
            Game.Windows.UnityGui.MessageBox.Show(Game.Windows.UnityGui.MessageBox.Error.ConnectionProblem, () =>
            {
            });
        }
	}
}
