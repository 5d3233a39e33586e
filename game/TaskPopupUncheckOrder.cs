/*
 * Re-verifies one unconfirmed payment order as a popup task. Init stores the order and looks up
 * its store item and reward by IAP id. Start, when the device is online, asks the Android manager
 * to check the payment. On success the reward is applied, the order is removed and a reward window
 * is shown, and closing that window ends the task. On failure the task ends at once. Both outcomes
 * send a purchase analytics event when the item was found.
 */
using System.Collections;
using Game;
using Game.Windows.UnityGui;
using Map.Store;
using static Map.Store.Coins;
using Quests;
using UnityEngine;
using UnityEngine.Purchasing;

public class TaskPopupUncheckOrder : IRenvevoTask
{
	private enum IAP_ID_TYPE
	{
		common = 0,
		iOS = 1,
		android = 2
	}

	private WindowAnimationController _commonRewardWindowFsm;

	private UncheckPayOrder order;

	private Map.Store.Coins.Item purchaseItem;

	private Map.Store.Coins.Item.Reward reward;

	public TaskPopupUncheckOrder()
	{
	}

	public void Init(UncheckPayOrder _order)
	{
		Debug.Log("====>>TaskPopupUncheckOrder Init:" + _order.orderNo);
		order = _order;
		GetReward(order.iapID);
	}

	public void Start()
	{
		// With no network, or no order set through Init, the task ends without any check, so the
		// popup queue keeps moving.
		if (Application.internetReachability == NetworkReachability.NotReachable || order == null)
		{
			Complete();
			return;
		}
		RenvevoManagerAndroid.instance.CheckPay(order.orderNo, CheckPayDone, CheckPayFailed);
	}

	private void CheckPayDone()
	{
		if (reward == null)
		{
			Complete();
			Debug.LogError("====>>UncheckOrder Reward Empty!!!");
		}
		else
		{
			CommonRewardWindow windowReference = DialogsManager.GetWindowReference<CommonRewardWindow>("CommonRewardWindow");
			// The reward is applied and the order dropped before the window opens, so the window's
			// close callback only has to finish the task.
			RenvevoAdapter.instance.RewardApply(reward);
			RenvevoAdapter.instance.RemoveUncheckOrder(order.orderNo);
			windowReference.SetReward(reward, "补单:" + purchaseItem.name, delegate
			{
				Complete();
			}, false);
			if (purchaseItem != null)
			{
				SendAnalysisData("Success");
			}
		}
	}

	private void CheckPayFailed(PurchaseFailureReason failureReason)
	{
		Complete();
		if (purchaseItem != null)
		{
			SendAnalysisData("Fail");
		}
	}

	/// <summary>
	/// Init passes no type, so the lookup goes through GetModelById. When no item matches, reward
	/// keeps its earlier value, which on a fresh task is null and is reported as empty in
	/// CheckPayDone.
	/// </summary>
	private void GetReward(string _iapId, IAP_ID_TYPE _type = IAP_ID_TYPE.common)
	{
		purchaseItem = null;
		if (_type == IAP_ID_TYPE.android)
		{
			purchaseItem = CoinsSettings.Instance.GetModelByAndroidId(_iapId);
		}
		else if (_type == IAP_ID_TYPE.iOS)
		{
			purchaseItem = CoinsSettings.Instance.GetModelByiOSId(_iapId);
		}
		else
		{
			purchaseItem = CoinsSettings.Instance.GetModelById(_iapId);
		}
		if (purchaseItem != null)
		{
			RenvevoAdapter.instance.lastPaymentItem = purchaseItem;
			reward = purchaseItem.rewards;
		}
		else
		{
			Debug.LogError("====>>UncheckOrder PurchaseItem is null!!!!");
		}
	}

	private void SendAnalysisData(string _state)
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("AppPurchaseSKU", purchaseItem.id);
		hashtable.Add("AppPurchasePrice", purchaseItem.okPrice);
		PuzzleQuest currentQuest = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
		// The event is tagged with the current quest id, or "endgame" when no quest is current.
		string obj = string.Empty;
		if (currentQuest != null)
		{
			obj = currentQuest.ID;
		}
		else
		{
			obj = "endgame";
		}
		hashtable.Add("Quest", obj);
		hashtable.Add("Status", _state);
		hashtable.Add("premiumCoin", Game.State.current.PremiumCurrency.Val);
		Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyPremiumCoin, hashtable);
	}

	public void Complete()
	{
		RenvevoAdapter.instance.CheckPopupTask();
	}
}
