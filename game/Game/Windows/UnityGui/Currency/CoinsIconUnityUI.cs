/*
 * Detail window for one coin store pack. Each time it is enabled, it reads the pack selected in
 * RenvevoAdapter and fills in the title, picture, price, discount and up to six reward slots. The
 * close button only hides the parent WindowAnimationController. The buy button first checks that
 * the store SDK is initialized. On success the pack goes to CoinsSettings and the IAP HUD button
 * is reinitialized; on failure the reason is passed on; without the SDK, a connection error box
 * appears.
 */
using System;
using System.Collections.Generic;
using static Map.Store.Coins;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace Game.Windows.UnityGui.Currency
{
	public class CoinsIconUnityUI : WindowUnityUI
	{
		[SerializeField]
		private Image m_Fade;

		[SerializeField] 
		private Text title;

		[SerializeField] 
		private Image detailImg;
		
		[SerializeField] 
		private Text price;
		
		[SerializeField] 
		private Text discount;
		
		[SerializeField]
		private UnityUISimpleButton m_closeButton;
		
		[SerializeField]
		private UnityUISimpleButton m_iapButton;
		
		[SerializeField] 
		private CoinItemUnityUI.PropUILayout[] layouts;

		
		private Item data;
		
		private WindowAnimationController m_WindowAC;

		public UnityUISimpleButton CloseButton
		{
			get
			{
				return this.m_closeButton;
			}
		}

		private void Awake ()
		{
			// Looked up in the parent hierarchy, so the window must sit under a
			// WindowAnimationController.
			this.m_WindowAC = base.GetComponentInParent<WindowAnimationController>();
			this.m_closeButton.NotFsmAction = delegate()
			{
				this.m_WindowAC.Hide(true);
			};
			this.m_iapButton.NotFsmAction = delegate()
			{
				this.OnClick(false);
			};
		}

		private void OnEnable ()
		{
			// Read again on every enable, so the page shows the last pack selected before the
			// window opened.
			data = RenvevoAdapter.instance.selectCoinButtonData;
			m_Fade.gameObject.SetActive(true);
			RefreshPage();
		}

		private void RefreshPage()
		{
			title.text = data.name;
			// Falls back to "default" when pic_detail has no name.
			detailImg.overrideSprite = ResourceLoadHelper.GetInstance().GetIAPIcon((string) data.pic_detail.Get<string>("name", "default"));
			detailImg.SetNativeSize();
			// The x and y entries of pic_detail must parse as integers, or int.Parse throws.
			detailImg.rectTransform.localPosition = new Vector3(int.Parse(data.pic_detail["x"].ToString()), int.Parse(data.pic_detail["y"].ToString()), 0);
			
			// A non-zero limitation hides the price, the discount and the whole reward area.
			if (data.limitation != 0)
			{
				price.gameObject.SetActive(false);
				discount.transform.parent.gameObject.SetActive(false);
				
				layouts[0].root.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				price.gameObject.SetActive(true);
				layouts[0].root.transform.parent.gameObject.SetActive(true);
				
				price.text = string.Format("¥{0}", data.okPrice);
				discount.transform.parent.gameObject.SetActive(false);
				if (data.regularPrice > 0)
				{
					discount.transform.parent.gameObject.SetActive(true);
					// The discount is expressed in tenths of the regular price and rounded to one
					// decimal. okPrice 6 with regularPrice 10 gives 6, shown as "6折". 3 of 8 gives
					// 3.75, which rounds to 3.8.
					double _ratio = data.okPrice * 10f / data.regularPrice;
					_ratio = System.Math.Round(_ratio, 1);
					discount.text = string.Format("{0}折", _ratio);
				}
			}
			
			
			
			Dictionary<PropType, int> _rewards = data.GetAllRewards();
					
			// Offsets are given for reward counts of one to six; any other count leaves every
			// offset at zero.
			Vector2[] _posArr = new Vector2[6];
			if (_rewards.Count == 1)
			{
				_posArr[0] = new Vector2(0, 0);
			}
			else if (_rewards.Count == 2)
			{
				_posArr[0] = new Vector2(-60, 10);
				_posArr[1] = new Vector2(60, 10);
			}
			else if (_rewards.Count == 3)
			{
				_posArr[0] = new Vector2(-60, 65);
				_posArr[1] = new Vector2(60, 65);
				_posArr[2] = new Vector2(0, -35);
			}
			else if (_rewards.Count == 4)
			{
				_posArr[0] = new Vector2(-60, 65);
				_posArr[1] = new Vector2(60, 65);
				_posArr[2] = new Vector2(-60, -35);
				_posArr[3] = new Vector2(60, -35);
			}
			else if (_rewards.Count == 5)
			{
				_posArr[0] = new Vector2(-60, -90);
				_posArr[1] = new Vector2(60, -90);
				_posArr[2] = new Vector2(-60, 10);
				_posArr[3] = new Vector2(60, 10);
				_posArr[4] = new Vector2(0, 110);
			}
			else if(_rewards.Count == 6)
			{
				_posArr[0] = new Vector2(-60, -90);
				_posArr[1] = new Vector2(60, -90);
				_posArr[2] = new Vector2(-60, 10);
				_posArr[3] = new Vector2(60, 10);
				_posArr[4] = new Vector2(-60, 110);
				_posArr[5] = new Vector2(60, 110);
			}
					
			PropType[] _keys = new PropType[_rewards.Count];
			// The dictionary's key order decides which reward takes which slot.
			_rewards.Keys.CopyTo(_keys,0);
					
			for (int _i = 0; _i < layouts.Length; _i++)
			{
				if (_i >= _rewards.Count)
				{
					layouts[_i].root.SetActive(false);
					continue;
				}

				layouts[_i].root.SetActive(true);
				layouts[_i].iconPos = _posArr[_i];
				RefreshPropUI(layouts[_i], _keys[_i], _rewards[_keys[_i]]);
			}
		}

		private void RefreshPropUI(CoinItemUnityUI.PropUILayout _layout, PropType _type, int _amount)
		{
			_layout.root.SetActive(true);
			Sprite _icon = ResourceLoadHelper.GetInstance().GetPropIcon(_type);
			_layout.icon.overrideSprite = _icon;
					
			_layout.root.transform.localPosition = new Vector3(_layout.iconPos.x, _layout.iconPos.y, 0);
			// Width is fixed at 64 and height follows the sprite's aspect ratio, so a 128 by 96
			// sprite gets 64 by 48.
			_layout.icon.rectTransform.sizeDelta = new Vector2(64, 64 / _icon.textureRect.width * _icon.textureRect.height);
					
			int _rewardAmount = _type == PropType.health ? _amount / 60 : _amount;
			
			if (_type == PropType.health)
			{
				// Health amounts are in seconds and shown as minutes with an infinity sign: 3600
				// shows "∞60min".
				_layout.text.text = string.Format("∞{0}min", _amount / 60);
			}
			else
			{
				_layout.text.text = string.Format("x{0}", _amount);
			}
		}

		private void OnClick(bool _value)
		{
			bool _isIAPSdkInitialized = RenvevoAdapter.instance.IsInitialized;

			// Without an initialized store SDK, no purchase is attempted and only the error box
			// appears.
			if (_isIAPSdkInitialized)
			{
				RenvevoAdapter.instance.Pay(data,
					delegate
					{
						Map.Store.CoinsSettings.Instance.OnPurchaceDone(data);

						Singleton<IAPHudButtonController>.Instance.Init();
					},
					delegate(PurchaseFailureReason error)
					{
						Map.Store.CoinsSettings.Instance.OnPurchaceFailed(data, error);
					});
			}
			else
			{
				MessageBox.Show(MessageBox.Error.ConnectionProblem, delegate()
				{
				});
			}
		}

		private void OnDisable()
		{
			m_Fade.gameObject.SetActive(false);
		}
	}
}
