/*
 * Bridges Unity to native iOS purchase code through __Internal P/Invoke. Init stores the instance,
 * initializes the native SDK and registers static callbacks for the native side to call. Pay
 * records the product id and the caller's done and failed actions in static fields, then starts
 * the native payment. The success callback stores the transaction id, receipt and sandbox flag
 * before invoking the done action. Only one pending pair of actions is kept, since Pay and
 * DKVerifyTransaction overwrite it. Other callbacks queue unverified transaction ids, request
 * verification for receipts of the last product, start a popup task for unchecked orders and store
 * the currency symbol.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using AOT;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing;
using Map.Store;
using static Map.Store.Coins;
using LitJson;

public class RenvevoManageriOS : MonoBehaviour
{
	
	public static RenvevoManageriOS instance;

	public static string lastOrderNo;

	public static bool isSandbox;

	public static string lastReceipt;

	public static string lastIapId;

	public static string currencySymbol;

	/// <summary>
	/// Set by Pay or DKVerifyTransaction and invoked by the native success callback; it is null
	/// until one of them runs.
	/// </summary>
	private static Action payDone;
	
	private static Action<PurchaseFailureReason> payFailed;

	internal delegate void DKPurchaseSuccessExternalCallback(string iapId, string transactionId, string receipt);

	internal delegate void DKPurchaseFailExternalCallback(string error);

	internal delegate void SearchTransactionsCallback(string transactionIds);

	internal delegate void ReceiveReceiptCallback(string iapId, string transactionId);

	internal delegate void HandleUncheckOrderCallback(string iapId, string transactionId);

	internal delegate void DKCurrencySymbolCallback(string symbol);

	private static DKPurchaseSuccessExternalCallback purchaseSuccessHandler;

	private static DKPurchaseFailExternalCallback purchaseFailHandler;

	private static SearchTransactionsCallback searchTransactionsHandler;

	private static ReceiveReceiptCallback receiveReceiptHandler;

	private static HandleUncheckOrderCallback handleUncheckOrderHandler;

	private static DKCurrencySymbolCallback currencySymbolHandler;

	[DllImport("__Internal")]
	private static extern void initSDK(string appID, string appKey, string appIdentifier, string mtaKey);

	[DllImport("__Internal")]
	private static extern void paySDK(string id);

	[DllImport("__Internal")]
	private static extern void sendCustomKeyValueEvent(string name, string value);

	/// <summary>
	/// Native code can only call static methods marked MonoPInvokeCallback under AOT compilation,
	/// which is why every callback here is static and keeps its state in static fields.
	/// </summary>
	[AOT.MonoPInvokeCallback(typeof(DKPurchaseSuccessExternalCallback))]
	private static void mDKPurchaseSuccessExternalCallback(string iapId, string transactionId, string receipt)
	{
		Debug.Log("====>>:购买成功！！！！:" + iapId + " - " + transactionId + " - " + receipt);
		lastOrderNo = transactionId;
		lastReceipt = receipt;
		lastIapId = iapId;
		// The receipt is parsed as JSON; isSandbox is true only when its environment value is
		// exactly "Sandbox", and a missing key leaves it false.
		JObject jo = JObject.Parse(receipt);
		JToken jt;
		string env = string.Empty;
		if (jo.TryGetValue("environment", out jt))
		{
			env = jo["environment"].ToString();
		}
		isSandbox = (env == "Sandbox" ? true : false);
		Debug.Log("====>Sandbox:" + isSandbox + " - " + env);

		payDone();
	}

	[AOT.MonoPInvokeCallback(typeof(DKPurchaseFailExternalCallback))]
	private static void mDKPurchaseFailExternalCallback(string error)
	{
		Debug.Log("====>>:购买失败 - " + error);
		// The native error text is only logged; the caller always receives Unknown.
		payFailed(PurchaseFailureReason.Unknown);
	}

	[AOT.MonoPInvokeCallback(typeof(SearchTransactionsCallback))]
	private static void mSearchTransactionsCallback(string result)
	{
		Debug.Log("====>>:获取所有TransactionIds - " + result);
		string[] array = null;
		if (!string.IsNullOrEmpty(result))
		{
			array = Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(result);
		}
		if (array != null && array.Length > 0)
		{
			for (int i = 0; i < array.Length; i++)
			{
				UncheckPayOrder _data = new UncheckPayOrder();
				_data.orderNo = array[i];
				_data.iapID = string.Empty;
				_data.time = ResourceLoadHelper.GetStandardTime().ToString();
				RenvevoAdapter.instance.AddUncheckOrder(_data);
			}
		}
	}

	[AOT.MonoPInvokeCallback(typeof(ReceiveReceiptCallback))]
	private static void mReceiveReceiptCallback(string iapId, string transactionId)
	{
		Debug.Log("====>>:收到票据 - " + iapId + " | " + transactionId);
		// Verification is requested only for the product of the last Pay and only while a done
		// action is stored.
		if (lastIapId == iapId && payDone != null)
		{
			VerifyTransaction(transactionId);
		}
	}

	[DllImport("__Internal")]
	private static extern void SetPaymentDelegate();

	/// <summary>
	/// Must run before Pay, since it both initializes the SDK and registers the callbacks the
	/// payment reports through.
	/// </summary>
	public void Init()
	{
		instance = this;
		string appID = "YOUR_APP_ID";
		string appKey = "YOUR_APP_KEY";
		string appIdentifier = "com.example.match3";
		string mtaKey = "YOUR_MTA_KEY";
		initSDK(appID, appKey, appIdentifier, mtaKey);
		SetDKPurchaseSuccessCallback(mDKPurchaseSuccessExternalCallback);
		SetDKPurchaseFailCallback(mDKPurchaseFailExternalCallback);
		SetSearchTransactionsCallback(mSearchTransactionsCallback);
		SetReceiveReceiptCallback(mReceiveReceiptCallback);
		SetHandleUncheckOrderCallback(mHandleUncheckOrderCallback);
        SetDKCurrencySymbolCallback(mDKCurrencySymbolCallback);
	}

	[DllImport("__Internal")]
	private static extern void GetAllTransactionIds();

	[DllImport("__Internal")]
	private static extern void VerifyTransaction(string iapId);

	[DllImport("__Internal")]
	private static extern void RemoveTransactionWithId(string ipaId, string transactionId);

	[AOT.MonoPInvokeCallback(typeof(HandleUncheckOrderCallback))]
	private static void mHandleUncheckOrderCallback(string iapId, string transactionId)
	{
		// Builds an unchecked order from the native ids and the current standard time, then starts
		// a popup task for it.
		Debug.Log("====>>:补单 - " + iapId + " | " + transactionId);
		UncheckPayOrder _data = new UncheckPayOrder();
		_data.iapID = iapId;
		_data.orderNo = transactionId;
		_data.time = ResourceLoadHelper.GetStandardTime().ToString();
		
		TaskPopupUncheckOrder task = new TaskPopupUncheckOrder();
		task.Init(_data);
		task.Start();
	}

	/// <summary>
	/// lastIapId is stored before paying so mReceiveReceiptCallback can match the receipt's product
	/// against it.
	/// </summary>
	public void Pay(Item _itemModel, Action _payDone, Action<PurchaseFailureReason> _payFailed)
	{
		lastIapId = _itemModel.iOSID;
		payDone = _payDone;
		payFailed = _payFailed;
		paySDK(_itemModel.iOSID);
	}

	/// <summary>
	/// Replaces the pending actions but keeps lastIapId, then asks native code to verify the given
	/// transaction.
	/// </summary>
	public void DKVerifyTransaction(string _transactionId, Action _payDone, Action<PurchaseFailureReason> _payFailed)
	{
		payDone = _payDone;
		payFailed = _payFailed;
		VerifyTransaction(_transactionId);
	}

	public void DKGetAllTransactionIds()
	{
		GetAllTransactionIds();
	}

	[DllImport("__Internal")]
	private static extern void SetDKPurchaseSuccessCallback(DKPurchaseSuccessExternalCallback callback);

	[DllImport("__Internal")]
	private static extern void SetDKPurchaseFailCallback(DKPurchaseFailExternalCallback callback);

	[DllImport("__Internal")]
	private static extern void SetSearchTransactionsCallback(SearchTransactionsCallback callback);

	[DllImport("__Internal")]
	private static extern void SetReceiveReceiptCallback(ReceiveReceiptCallback callback);
	
	[DllImport("__Internal")]
	private static extern void SetHandleUncheckOrderCallback(HandleUncheckOrderCallback callback);

    [DllImport("__Internal")]
    private static extern void SetDKCurrencySymbolCallback(DKCurrencySymbolCallback callback);

    [AOT.MonoPInvokeCallback(typeof(DKCurrencySymbolCallback))]
    private static void mDKCurrencySymbolCallback(string symbol)
    {
        Debug.Log("====>>:货比单位 - " + symbol);
        currencySymbol = symbol;
    }

	/// <summary>
	/// The dictionary is sent as one JSON object string, so {a: 1} arrives as "{\"a\":\"1\"}" under
	/// eventName.
	/// </summary>
	public void SendCustomKeyValueEvent(string eventName, Dictionary<string, string> eventValues)
	{
		string eventValue = JsonMapper.ToJson(eventValues);
		Debug.Log("====>>SendCustomKeyValueEvent:" + eventValue);
		sendCustomKeyValueEvent(eventName, eventValue);
	}
}
