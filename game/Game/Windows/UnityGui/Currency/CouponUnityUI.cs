/*
 * Redeem-code window. The draw button checks the input, then posts the code and game state id to
 * the server's get_gift_info URL. When errcode is zero, it applies the returned reward, hides the
 * window, and then opens CommonRewardWindow with that reward. Network errors and non-zero errcodes
 * only enqueue a hint. The waiting indicator shown before the request is hidden once the request
 * returns.
 */
using System.Collections;
using System.Collections.Generic;
using static Map.Store.Coins;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui.Currency
{
	public class CouponUnityUI : WindowUnityUI
	{
		[SerializeField]
		private Image m_Fade;

		[SerializeField] 
		private Text title;
		
		[SerializeField] 
		private InputField inputField;
		
		[SerializeField]
		private UnityUISimpleButton m_closeButton;
		
		[SerializeField]
		private UnityUISimpleButton m_drawButton;
		
		private WindowAnimationController m_WindowAC;

		private Item.Reward currentReward;
		
		public UnityUISimpleButton CloseButton
		{
			get
			{
				return this.m_closeButton;
			}
		}

		private void Awake ()
		{
			this.m_WindowAC = base.GetComponentInParent<WindowAnimationController>();
			this.m_closeButton.NotFsmAction = delegate()
			{
				this.m_WindowAC.Hide(true);
			};
			this.m_drawButton.NotFsmAction = delegate()
			{
				this.OnClick(false);
			};

		}

		private void OnEnable ()
		{
			// Clears any after-hide action left by a previous redemption, so an ordinary close
			// opens no reward window.
			m_WindowAC.OnEndHideWindow = delegate
			{
				
			};
			inputField.text = string.Empty;
		}

		private void OnClick(bool _value)
		{
			if (string.IsNullOrEmpty(inputField.text))
			{
				// Empty input stops here with a hint, and no request is sent.
				RenvevoManagerHint.EnqueueTask("兑换码不能为空");
				return;
			}
			
			RenvevoManagerHint.ShowConnectionWaiting();
			StartCoroutine(RequestCouponResult(inputField.text));
		}

		private IEnumerator RequestCouponResult(string _code)
		{
			Hashtable parameters = new Hashtable();
			parameters["id"] = State.GameID;
			string _url = Server.ServerUtils.GetUrl("get_gift_info", parameters);
			
			WWWForm form = new WWWForm();
			form.AddField("key","YOUR_GIFT_API_KEY");
			form.AddField("code",_code);
			form.AddField("game_state_id",State.GameID);
			
			using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(_url, form))
			{
				www.timeout = 5;
				www.SetRequestHeader("id", State.GameID);
				// Send request and wait for reply
				yield return www.SendWebRequest();
				// Runs for every outcome, before the result is checked.
				RenvevoManagerHint.HideConnectionWaiting();

				if (www.isNetworkError || www.isHttpError) {
					Debug.LogError("====>>RequestCouponResult Error:" + www.error+"|"+www.responseCode);
					RenvevoManagerHint.EnqueueTask("网络出错");
				} else {
					// The body must be JSON shaped like CouponResult; an errcode of 0 means the
					// code was accepted.
					CouponResult _result = JsonConvert.DeserializeObject<CouponResult>(www.downloadHandler.text);
					if (_result.errcode != 0)
					{
						RenvevoManagerHint.EnqueueTask("兑换码无效");
					}
					else
					{
						currentReward = _result.res;
						// The reward is applied before the window hides, so it is granted whether
						// or not the popup is shown.
						RenvevoAdapter.instance.RewardApply(currentReward);
				
						// Set before Hide so the reward window opens only once the hide animation
						// has ended.
						m_WindowAC.OnEndHideWindow = delegate
						{
							CommonRewardWindow _window = DialogsManager.GetWindowReference<CommonRewardWindow>("CommonRewardWindow");
							_window.SetReward(currentReward, "兑换成功", delegate { }, false); 
						};

						m_WindowAC.Hide(true);
					}
				}
			}
		}

		private void OnDisable()
		{
			m_Fade.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Shape of the server's JSON reply.
		/// </summary>
		public class CouponResult
		{
			public int errcode;
			public Item.Reward res;
			public string errmsg;
		}
	}
}
