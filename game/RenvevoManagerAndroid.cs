/*
 * Bridges the game to an Android-side payment, analytics and ads layer through AndroidJavaObject
 * calls on the current Unity activity and an SDK singleton. SDKInit must run first: it fetches
 * both Java handles, builds the product template, reads the SDK channel and starts a coroutine
 * that may replace the pay channel with one from the game server. Pay and CheckPay store the
 * caller's success/failure callbacks in shared fields; ReturnOrderNo and PayCallback, which
 * receive JSON strings, later record the pending order and then clear it and fire one of those
 * callbacks. Reward ads follow the same pattern, with PlayRewardAds storing a callback that
 * AdsResult invokes.
 */
using static Map.Store.Coins;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using LitJson;

public class RenvevoManagerAndroid : MonoBehaviour {

	/// <summary>
	/// Both handles stay null until SDKInit; almost every call below goes through currentActivityJO
	/// and is only usable after that.
	/// </summary>
	private AndroidJavaObject currentActivityJO;
	private AndroidJavaObject OneSDKJO;
    private AndroidJavaObject adsManagerJO;
	/// <summary>
	/// Lazily reads the activity's "adsManager" field and caches it once non-null; while the field
	/// is still null, each access asks the activity again.
	/// </summary>
	private AndroidJavaObject AdsManagerJO
	{
		get {
			if (adsManagerJO == null) {
				adsManagerJO = currentActivityJO.Get<AndroidJavaObject> ("adsManager");
			}
            return adsManagerJO;
		}
	}

	public string sdkChannel;
	/// <summary>
	/// Starts equal to sdkChannel and is overwritten only if the server lookup in GetPayChannel
	/// succeeds, so a Pay made before that request finishes uses the SDK channel.
	/// </summary>
	private string payChannel;
    /// <summary>
    /// Role info as a Java HashMap, built by ExtendInfoSubmit and merged into every payment request
    /// by Pay, so ExtendInfoSubmit is expected to run before any purchase.
    /// </summary>
    private AndroidJavaObject mRoleInfo;
	private AndroidJavaObject mProductionInfo;
	/// <summary>
	/// Built once in InitData; getProductionInfo overwrites its entries in place for each purchase,
	/// so it always holds the last item's values.
	/// </summary>
	private Dictionary<string, string> productionInfoTemplate;
	/// <summary>
	/// Only one pending purchase is tracked: a new Pay or CheckPay replaces these callbacks before
	/// the previous result arrives.
	/// </summary>
	private Action payDone;
	private Action<PurchaseFailureReason> payFailed;

	public static RenvevoManagerAndroid instance = null;
	public string lastOrderNo;
	/// <summary>
	/// Order number reported by the Java side; PayCallback uses it to remove the matching entry
	/// from the unchecked-order list.
	/// </summary>
	public string lastOneSdkOrderNo;
	/// <summary>
	/// Set in SDKInit, true only when the SDK channel name contains one particular vendor
	/// substring.
	/// </summary>
	public bool isSupportCheckPay;
	private Action<bool> callbackForAndroidRewardAd;

	/// <summary>
	/// Result codes sent back from the Java side, grouped by tens per operation; this class only
	/// checks the payment codes, in PayCallback.
	/// </summary>
	public const int PARAM_ERROR = -1;

	public const int INIT_SUCCESS = 1;
	public const int INIT_FAIL = 2;

	public const int LOGIN_SUCCESS = 11;
	public const int LOGIN_FAIL = 12;
	public const int LOGIN_CANCEL = 13;

	public const int LOGOUT_SUCCESS = 21;
	public const int LOGOUT_FAIL = 22;
	public const int LOGOUT_CANCEL = 23;

	public const int PAYMENT_SUCCESS = 31;
	public const int REPLACEMENT_SUCCESS = 32;
	public const int PAYMENT_FAIL = 33;
	public const int PAYMENT_FAIL_GET_ORDERNO = 34;
	public const int PAYMENT_FAIL_REPEAT = 35;
	public const int PAYMENT_FAIL_UNKNOWN = 36;
	public const int PAYMENT_WAITING = 41;
	public const int PAYMENT_CANCEL = 42;
	public const int PAYMENT_WANDOUJIA_MOBILE = 43;

	public const int REALNAME_REGISTER = 51;
	public const int ANTIADDICTION_QUERY = 52;

	public const int USERINFO_VALID = 61;
	public const int USERINFO_SUCCESS = 62;
	public const int USERINFO_FAIL = 63;

	public const int PLATFORM_ENTER = 71;
	public const int PLATFORM_ENTER_FAIL = 72;
	public const int PLATFORM_BACK = 73;

	public const int ACCOUNTSWITCH_SUCCESS = 81;
	public const int ACCOUNTSWITCH_FAIL = 82;
	public const int ACCOUNTSWITCH_CANCEL = 83;

	public const int EXIT_GAME = 91;

	public const int QUERY_ORDER_STATUS_SUCCESS = 101;
	public const int QUERY_ORDER_STATUS_FAIL = 102;
	public const int QUERY_ORDER_STATUS_DEALING = 103;
	public const int QUERY_ORDER_STATUS_UNKNOWN = 104;

	public const int SUBMITROLEINFO_SUCCESS = 110;
	public const int SUBMIRTOLEINFO_FAIL = 111;

	public const int EXITGAME_SUCCESS = 107;
	public const int EXITGAME_FAIL = 108;

	public const int PUSH_RECEIVED = 201;
	public const int PUSH_BIND = 202;

	private string nextSceneName = "game";
	

	void Awake()
	{
        // Exposes the component through the static instance as soon as it awakes, before SDKInit
        // has run.
        instance = this;
	}

	void InitData()
	{
		// Template defaults; every field except count is overwritten per purchase by
		// getProductionInfo, so count stays "1".
		productionInfoTemplate = new Dictionary<string, string>();
		string orderNo1 = "Temp Order Num";
		productionInfoTemplate.Add ("orderNo", orderNo1);	//需传商户订单号，每次订单必须唯一
		productionInfoTemplate.Add("productId","1234567890");	//可传商品ID
		productionInfoTemplate.Add("productName","商品名称");
		productionInfoTemplate.Add("productDesc","productdesc支付描述");
		productionInfoTemplate.Add ("count", 1 + "");	//必须传大于零的整数
		productionInfoTemplate.Add("productUnit","个");	//可传商品单位
		productionInfoTemplate.Add("extendInfo",SystemInfo.deviceUniqueIdentifier);	//可传支付备注说明
        Debug.Log("====>>InitData:InitComplete");
        // Signals the adapter only after the template exists, so Pay cannot run against an empty
        // template once the adapter reports init done.
        RenvevoAdapter.instance.InitComplete();
	}

	/// <summary>
	/// Builds a java.util.HashMap payment request and hands it to the activity's pay method; the
	/// outcome comes back later through ReturnOrderNo and PayCallback.
	/// </summary>
	public void Pay(Item _itemModel, Action _payDone, Action<PurchaseFailureReason> _payFailed)
	{
		payDone = _payDone;
		payFailed = _payFailed;

		AndroidJavaObject productionInfo=getProductionInfo (_itemModel);
		AndroidJavaObject paymentInfo=new AndroidJavaObject("java.util.HashMap");
		// Price in hundredths as a string, e.g. okPrice 6 gives "600".
		paymentInfo.Call<string>("put","money", (_itemModel.okPrice * 100).ToString());	//必须传大于零的整数，推荐(比如1元传100)

		paymentInfo.Call<string> ("put", "paychannel", payChannel);
		Debug.Log ("====>>SDK request payment :" + _itemModel.id + "," + payChannel);
		paymentInfo.Call("putAll", productionInfo);
		// putAll order means later maps win on duplicate keys: role info entries override product
		// entries, and the serverId put next overrides both with "1".
		paymentInfo.Call ("putAll", mRoleInfo);
		paymentInfo.Call<string>("put","serverId","1");
		currentActivityJO.Call ("pay",paymentInfo);
	}

	public string GetSdkChannel(){
		OutLog.LogNormal ("====>>SDK getSdkChannel");
		return currentActivityJO.Call<string> ("getSdkChannel");
	}

	public string GetCustomParam(){
		OutLog.LogNormal ("====>>SDK getCustomParam");
		return currentActivityJO.Call<string> ("getCustomParam");
	}

	public void ExtendInfoSubmit()
	{	
		//创建角色信息上报
		//保存登录区服信息 
	
		Dictionary<string, string> _roleInfo = new Dictionary<string, string>();
		// Role id and name are both the device's unique identifier, so each device acts as a
		// single role.
		_roleInfo.Add ("roleId", SystemInfo.deviceUniqueIdentifier);
		_roleInfo.Add ("roleName", SystemInfo.deviceUniqueIdentifier);
		_roleInfo.Add ("roleLevel", "0");
		_roleInfo.Add ("roleCTimeroleCTime", MatchGame.Common.DateTimeToUnixTimeStamp(ResourceLoadHelper.GetStandardTime()).ToString());
		_roleInfo.Add ("serverId", "0");
		_roleInfo.Add ("serverName", "无");
		_roleInfo.Add ("type", "createRole"); //roleInfo 当前值仅用于区分@"createRole"(创建角色)，@"levelUp"（等级提升），@"crossLine"(切换线路)
	   	// Replaces any earlier role map; Pay and getRoleInfo return this newest object.
	   	mRoleInfo = new AndroidJavaObject ("java.util.HashMap");
        foreach (var item in _roleInfo)
        {
            mRoleInfo.Call<string>("put", item.Key, item.Value);
        }
        Debug.Log("====>>IsSupportFunction extendInfoSubmit 0");
        // The role map is stored locally either way, but is submitted to the SDK only when the
        // activity reports support for extendInfoSubmit.
        if (IsSupportFunction("extendInfoSubmit"))
            {
            Debug.Log("====>>IsSupportFunction extendInfoSubmit 2");
            AndroidJavaObject args = new AndroidJavaObject("java.util.HashMap");
            args.Call("putAll", mRoleInfo);
            OutLog.LogNormal("====>>Submit RoleInfo");
            OneSDKJO.Call("callFunction", "extendInfoSubmit", args);}
   	}

	/// <summary>
	/// A "false" message is only logged; setup still continues and only null Java handles abort it,
	/// after showing an error box.
	/// </summary>
	public void SDKInit(string msg)
	{
		Debug.Log ("====>>SDKInit:" + msg);
		if (msg == "false")
			Debug.LogError ("====>>SDK Init Failed!!!!!");
		
        AndroidJavaClass jcUPP = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivityJO = jcUPP.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaClass jcUA = new AndroidJavaClass("com.baidu.mgame.onesdk.OneSDK");
        OneSDKJO = jcUA.CallStatic<AndroidJavaObject>("getInstance");
		if (currentActivityJO == null || OneSDKJO == null) {
			Debug.LogError ("SDK Activity is null.");
			Game.Windows.UnityGui.MessageBox.Show (Game.Windows.UnityGui.MessageBox.Error.Unkown, null);
			return;
		}
			
		// InitData must precede reading the channel because it signals init complete to the
		// adapter; the pay channel lookup then runs asynchronously.
		InitData ();
        Debug.Log("====>>SDKInit:InitChannel");
        sdkChannel = GetSdkChannel ();
		payChannel = sdkChannel;
        CheckMultiPay ();
		// Marks the build official unless the channel is the literal text "NULL".
		RenvevoAdapter.instance.IsOfficiallyVersion = sdkChannel != "NULL";
		RenvevoAdapter.instance.renvevoAnalysisData.channel = sdkChannel;
		RenvevoAdapter.instance.renvevoAnalysisData.deviceid = GetIMEI ();
		// Channel analytics and device id are filled here, so analytics sent before SDKInit lack
		// them.
		isSupportCheckPay = sdkChannel.Contains ("huawei") ? true : false;
		Debug.Log ("====>>isSupportCheckPay:" + sdkChannel + " - " + isSupportCheckPay);
	}

    void CheckMultiPay()
	{
        StartCoroutine(GetPayChannel());
    }

    /// <summary>
    /// Asks the server's get_channel endpoint for a pay channel mapped to sdkChannel, with a
    /// 5-second timeout; network or HTTP errors only log and leave payChannel as sdkChannel.
    /// </summary>
    IEnumerator GetPayChannel()
    {
        Hashtable parameters = new Hashtable();
        parameters["channel"] = sdkChannel;
        string _url = Server.ServerUtils.GetUrl("get_channel", parameters);
        using (UnityWebRequest www = UnityWebRequest.Get (_url))
		{
			www.timeout = 5;
			yield return www.SendWebRequest ();

			if (www.isNetworkError || www.isHttpError) {
                Debug.LogError("====>>get_pay_channel:" + www.error + "|" + www.responseCode);
			} else {
                Debug.Log("====>>get_pay_channel:" + www.downloadHandler.text);
				JObject results = JObject.Parse(www.downloadHandler.text);
				int errorCode = int.Parse (results["errcode"].ToString());
                if (errorCode == 0)
                {
                    JObject _channel = (JObject)results["channel"];
                    // Example: with sdkChannel "a" and a response
                    // {"errcode":0,"channel":{"a":"b"}}, payChannel becomes "b"; an empty channel
                    // object keeps "a".
                    if (_channel.HasValues)
                    {
                        payChannel = _channel[sdkChannel].ToString();
                        Debug.Log("====>>get_pay_channel:" + payChannel);
                    }
                    else
                    {
                        Debug.Log("====>>pay_channel is empty");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-queries an existing order by number; its result arrives through PayCallback using the
    /// callbacks stored here.
    /// </summary>
    public void CheckPay(string _orderNo, Action _payDone, Action<PurchaseFailureReason> _payFailed)
	{
        OutLog.LogNormal("====>>CheckPay:" + _orderNo);
		lastOneSdkOrderNo = _orderNo;
		payDone = _payDone;
		payFailed = _payFailed;
		currentActivityJO.Call ("checkPay", _orderNo);
	}

	/// <summary>
	/// Receives JSON whose "msg" is the order number and records it with the adapter's last payment
	/// item and current standard time, so an unfinished payment can be checked later.
	/// </summary>
	public void ReturnOrderNo(string orderInfo)
	{
		JsonData msgObj = JsonMapper.ToObject (orderInfo);
		lastOneSdkOrderNo = msgObj ["msg"].ToString ();

		OutLog.LogNormal ("====>>ReturnOrderNo:" + lastOneSdkOrderNo + " - " + orderInfo);

		UncheckPayOrder _order = new UncheckPayOrder ();
		_order.orderNo = lastOneSdkOrderNo;
		_order.iapID = RenvevoAdapter.instance.lastPaymentItem.id;
		_order.time = ResourceLoadHelper.GetStandardTime().ToString();
		RenvevoAdapter.instance.AddUncheckOrder (_order);
	}

	/// <summary>
	/// Receives JSON with an integer "code" and a "msg"; the pending order is removed before the
	/// outcome is examined, so both success and failure clear it.
	/// </summary>
	public void PayCallback(string paymentResult)
    {
		JsonData msgObj = JsonMapper.ToObject (paymentResult);
		Int32 code = (Int32)msgObj ["code"];
		string msg = msgObj ["msg"].ToString ();

		OutLog.LogNormal ("====>>Payment Result:" + code + " - " + msg + " - " + paymentResult);
		RenvevoAdapter.instance.RemoveUncheckOrder (lastOneSdkOrderNo);

		// Only 31 (payment) and 32 (replacement) count as success; every other code, including
		// waiting and cancel, is reported as PurchaseFailureReason.Unknown.
		if ((code == PAYMENT_SUCCESS || code == REPLACEMENT_SUCCESS) && payDone != null) {
			payDone ();
		} else {
			payFailed (PurchaseFailureReason.Unknown);
		}
    }

	/// <summary>
	/// This and the lifecycle handlers below only log the message they receive.
	/// </summary>
	public void ReceiveSDKMsg(string msg)
	{
        OutLog.LogNormal("====>>SDK Msg:" + msg);
	}

	public void onRestart(string _msg)
	{
        OutLog.LogNormal("====>>SDK onRestart");
	}

	public void onPause(string _msg)
	{
		OutLog.LogNormal("====>>SDK onPause");
	}
	public void onResume(string _msg)
	{
		OutLog.LogNormal("====>>SDK onResume");
	}
	public void onActivityResult(string _msg)
	{
		OutLog.LogNormal("====>>SDK onActivityResult");
	}
	public void onNewIntent(string _msg)
	{
		OutLog.LogNormal("====>>SDK onNewIntent");
	}
	public void ExitSDK()
	{
	}

	/// <summary>
	/// Shows the waiting overlay before asking for a video; when no ads manager exists, the
	/// callback gets false immediately.
	/// </summary>
	public void PlayRewardAds(Action<bool> _callback)
	{
		RenvevoManagerHint.ShowConnectionWaiting ();
		callbackForAndroidRewardAd = _callback;
		if (AdsManagerJO == null) {
            Debug.LogError("====>>PlayRewardAds");
			callbackForAndroidRewardAd (false);
		} else {
			AdsManagerJO.Call ("ShowVideoAd");
        }
	}

	/// <summary>
	/// Parses JSON with integer "type" and "result" and always hides the waiting overlay.
	/// </summary>
	public void AdsResult(string _msg)
	{
		Debug.LogError ("====>>AdsResult:" + _msg);
		JObject results = JObject.Parse(_msg);
		int type = int.Parse (results["type"].ToString());
		int result = int.Parse (results["result"].ToString());
		RenvevoManagerHint.HideConnectionWaiting ();

		// Only type 2 is handled: result 2 reports a finished ad (true), result 4 a failed one
		// (false); any other pair leaves the stored callback uninvoked.
		if (type == 2) {
			if (result == 2) {
				callbackForAndroidRewardAd (true);
			} else if (result == 4) {
				callbackForAndroidRewardAd (false);
			}
		}
	}

	/// <summary>
	/// Generates a new GUID order number on each call, so calling it twice for one purchase
	/// produces two different order numbers.
	/// </summary>
	public AndroidJavaObject getProductionInfo(Item _itemModel)
	{
		lastOrderNo=Guid.NewGuid ().ToString ();
		productionInfoTemplate["orderNo"]=lastOrderNo;
		productionInfoTemplate["productId"]=_itemModel.androidID;
		productionInfoTemplate["extendInfo"]=SystemInfo.deviceUniqueIdentifier;
		productionInfoTemplate["productName"]=_itemModel.name;
		productionInfoTemplate["productDesc"]=_itemModel.name;
		// A new Java map is built each call from the shared template and kept in mProductionInfo.
		mProductionInfo=new AndroidJavaObject("java.util.HashMap");
        foreach (var item in productionInfoTemplate)
        {
            mProductionInfo.Call<string>("put", item.Key, item.Value);
        }
		return mProductionInfo;
	}

    public AndroidJavaObject getRoleInfo() {
        return mRoleInfo;
    }

    /// <summary>
    /// Copies the values into a java.util.Properties object and passes it to the activity's
    /// sendKVEvent.
    /// </summary>
    public void SendCustomKeyValueEvent(string eventName, Dictionary<string, string> eventValues)
    {
		AndroidJavaObject kvEvents = new AndroidJavaObject ("java.util.Properties");
		foreach (var item in eventValues)
        {
			// Entries with an empty key or value are dropped, so the event may be sent with fewer
			// properties, or none.
			if (string.IsNullOrEmpty(item.Key)||string.IsNullOrEmpty(item.Value))
				continue;
			kvEvents.Call<string> ("setProperty", item.Key, item.Value);
        }
		currentActivityJO.Call ("sendKVEvent", eventName, kvEvents);
    }

    public void SetDebugMode(bool _value)
    {
        Debug.Log("====>>SetDebugMode:" + _value);
        currentActivityJO.Call("setMTADebug", _value);
    }

    /// <summary>
    /// Falls back to the Unity device identifier when the activity returns null or an empty string.
    /// </summary>
    string GetIMEI()
    {
        string _imei = currentActivityJO.Call<string>("getIMEI");
        if (string.IsNullOrEmpty(_imei))
        {
            Debug.Log("====>>IMEI is deviceUniqueIdentifier");
            _imei = SystemInfo.deviceUniqueIdentifier;
        }
        Debug.Log("====>>IMEI=" + _imei);
        return _imei;
    }

	/// <summary>
	/// Asks for video readiness only after IsPermissionsReady returns true; without an ads manager
	/// or permissions the result is false.
	/// </summary>
	public bool IsVideoAdsReady()
	{
		bool _value = false;
		if (AdsManagerJO != null)
		{
			bool _b = AdsManagerJO.Call<bool>("IsPermissionsReady");
            Debug.Log("====>>IsPermissionsReady=" + _b);
			if (_b)
			{
				_value = AdsManagerJO.Call<bool>("IsVideoAdsReady");
			}
		}
        Debug.Log("====>>IsVideoAdsReady=" + _value);
		return _value;
	}

    /// <summary>
    /// Guards against a call before SDKInit by returning false when the activity handle is null.
    /// </summary>
    private bool IsSupportFunction(string _methodName)
	{
        if (currentActivityJO == null)
        {
            Debug.Log("====>>IsSupportFunction error - currentActivityJO is null");
            return false;
        }
        bool _value = currentActivityJO.Call<bool> ("isSupportFunction", _methodName);
        Debug.Log("====>>IsSupportFunction:" + _methodName + " - " + _value);
		return _value;
	}
}
