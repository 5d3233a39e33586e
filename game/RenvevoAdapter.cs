/*
 * Acts as a persistent singleton that brokers purchases, analytics uploads, and locally kept
 * player behavior and purchase records. Init must run first: it sets the static instance, builds
 * the shared analysis record and adds the Android manager component that Pay, event sending, order
 * checks and debug mode all delegate to. InitUserData then loads the "gamestate" prefs, rolls
 * daily counters forward by calendar day, decides whether the win-counter event is active, and
 * writes serialized state back into Game.State.current. GetCurrentIAPLinkNode walks a configured
 * chain of offers, using per-item purchase counts and dates to choose what each store button
 * shows. HandlePopupTask fills a stack of popup tasks that callers drain one at a time through
 * CheckPopupTask.
 */
using Map.Store;
using Newtonsoft.Json;
using Quests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Prefs = Game.Prefs;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

public class RenvevoAdapter : MonoBehaviour
{
    /// <summary>
    /// Set by Init, so it stays null until Init has run on some instance.
    /// </summary>
    public static RenvevoAdapter instance;
    // 初始化是否成功
    public bool IsInitialized;

    /// <summary>
    /// Toggled by SetDebugMode and mirrored into the global Unity logger flag and the Android
    /// manager.
    /// </summary>
    public bool debugModeValue;

    /// <summary>
    /// When false, payment reports send order_status "9" and if_suc 0 whatever the real purchase
    /// status was.
    /// </summary>
    public bool IsOfficiallyVersion;

    /// <summary>
    /// Device and build fields are filled once by InitRenvevoAnalysisData, and the per-event fields
    /// are overwritten by SendDataToRenvevoBI on each send.
    /// </summary>
    public RenvevoAnalysisData renvevoAnalysisData;

    /// <summary>
    /// Callbacks from the most recent Pay call; each call replaces them.
    /// </summary>
    private Action payDone;
    private Action<PurchaseFailureReason> payFailed;

    private RenvevoManagerAndroid dkManagerAndroid;
    private RenvevoManageriOS dkManageriOS;

    private Prefs.Data prefs;

    /// <summary>
    /// Purchase records keyed by item id, built in InitIAPInfo. Every change is republished into
    /// Game.State.current.IAPUserData as a Hashtable holding the same record objects.
    /// </summary>
    public Dictionary<string, IAPUserData> IAPUserDataResult;

    /// <summary>
    /// Set by SelectIAPDetailData to one of the two button items below.
    /// </summary>
    public Map.Store.Coins.Item selectCoinButtonData;
    public DailyLoginInfo dailyLoginInfo;
    public UserBehaviorInfo userBehaviorInfo;

    /// <summary>
    /// Filled by RefreshIAPButtonData from the Icon1 chain; the next field comes from the Icon2
    /// chain.
    /// </summary>
    public Map.Store.Coins.Item m_IAPButton1_data;
    public Map.Store.Coins.Item m_IAPButton2_data;

    /// <summary>
    /// Set by Pay and read for item_name in the payment report, so a payment report expects a Pay
    /// call to have happened first.
    /// </summary>
    public Map.Store.Coins.Item lastPaymentItem;

    private WindowAnimationController _iapDetailWindowFsm;

    /// <summary>
    /// A stack, so the task pushed last is the first one shown.
    /// </summary>
    private Stack<IRenvevoTask> popupTasks;

    /// <summary>
    /// Invoked by CheckPopupTask once the stack is empty; HandlePopupTask sets it to raise
    /// completePopupTask.
    /// </summary>
    public Action popupEnd;
    public bool completePopupTask;
    /// <summary>
    /// When true, HandlePopupTask leaves out the Icon1 popup.
    /// </summary>
    public bool autoPopupIAP;
    /// <summary>
    /// Worked out in InitUserBehaviorInfo and cleared by WinCounterSuccess once 20 wins are
    /// reached.
    /// </summary>
    public bool winCounterEventActive;

    /// <summary>
    /// Upload endpoint used by PostData, resolved through the server config.
    /// </summary>
    string biURL = Server.ServerConfig.Address("http://stats.example/alonedudailog");

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        instance = this;
        IsInitialized = false;

        // The analysis record must exist before any BI send, because SendDataToRenvevoBI writes
        // into it without checking for null.
        this.InitRenvevoAnalysisData();

        // Keeps this component alive across scene loads so the static instance stays valid.
        DontDestroyOnLoad(gameObject);

        completePopupTask = false;
        autoPopupIAP = false;
        winCounterEventActive = false;

        // Pay, the analytics senders, ExtendInfoSubmit, the pending-order check and SetDebugMode
        // all go through this component, so they require Init to have run first.
        dkManagerAndroid = gameObject.AddComponent<RenvevoManagerAndroid>();
    }

    /// <summary>
    /// 初始化完成
    /// </summary>
    public void InitComplete()
    {
        // Kept separate from Init; IsInitialized stays false until this is called.
        IsInitialized = true;
    }

    public void Pay(Map.Store.Coins.Item _itemModel, Action _payDone, Action<PurchaseFailureReason> _payFailed)
    {
        payDone = _payDone;
        payFailed = _payFailed;
        lastPaymentItem = _itemModel;

        // Shows the waiting hint before the purchase is handed off; the manager receives the
        // callbacks directly.
        RenvevoManagerHint.ShowConnectionWaiting();

        dkManagerAndroid.Pay(_itemModel, _payDone, _payFailed);
    }

    public void SendAnalyticsEvent(string eventName, Dictionary<string, object> eventValues)
    {
        // The whole dictionary is encoded into one JSON string and sent as a single pair under the
        // event name, with the event renamed. For example, eventName "X" with {a:1} goes out as
        // event "Original_X" carrying {"X": "{\"a\":1}"}.
        string str = JsonStringFromDictionary(eventValues);
        // The JSON is built even when logging is off; only the log line is skipped.
        if (Debug.unityLogger.logEnabled)
        {
            Debug.Log("====>>Analys:" + eventName + " - " + str);
        }

        Dictionary<string, string> tempDic = new Dictionary<string, string>();
        tempDic.Add(eventName, str);

        SendAnalyticsEventAction("Original_" + eventName, tempDic);
    }

    public void SendAnalyticsEvent(string eventName, Dictionary<string, string> eventValues)
    {
        // Unlike the object overload, the values go out unchanged under the original name; the
        // JSON here is only for logging.
        string str = JsonStringFromDictionary(eventValues);
        if (Debug.unityLogger.logEnabled)
        {
            Debug.Log("====>>Analys Single:" + eventName + " - " + str);
        }

        SendAnalyticsEventAction(eventName, eventValues);
    }

    private void SendAnalyticsEventAction(string eventName, Dictionary<string, string> eventValues)
    {
        dkManagerAndroid.SendCustomKeyValueEvent(eventName, eventValues);
    }

    /// <summary>
    /// 自定义事件打点
    /// </summary>
    /// <param name="categoryName">大类型</param>
    /// <param name="subCategoryName">小类型</param>
    /// <param name="attributes">属性数据</param>
    public void SendDataToRenvevoBI(string categoryName, string subCategoryName, Hashtable attributes)
    {
        // Snapshot of player currencies, level and lives taken at send time; lives is -1 while
        // energy is infinite.
        Hashtable roleInfo = new Hashtable()
        {
            {"premiumCoin", Game.State.player.PremiumCurrency.Val.ToString()},
            {"gameCoin", Game.State.player.GameCurrency.Val.ToString()},
            {"lives", Game.State.player.energyState.IsEnergyInfinity?-1:Game.State.player.energyState.GetCurrentEnergy()},
            {"level", Game.State.player.Level}
        };

        // renvevoAnalysisData is shared between calls. Each send overwrites its fields, and the
        // JSON is built right away, so a later call does not change an upload that is already
        // queued.
        renvevoAnalysisData.dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        renvevoAnalysisData.role_info = roleInfo;

        renvevoAnalysisData.action_name = categoryName;
        renvevoAnalysisData.action_result = attributes;

        // Cases are checked in order: an InitGameState subcategory, then the "Payment"
        // subcategory, then the Match3Events category, and anything else counts as plain gameplay.
        string actionValue = string.Empty;
        if (subCategoryName == Analytics.CityEventCategory.InitGameState.ToString())
        {
            actionValue = "login";
            renvevoAnalysisData.action_name = "enter_game";
        }
        else if (subCategoryName == "Payment")
        {
            actionValue = "payment";
            renvevoAnalysisData.action_name = "shop_buy";
            // action_result is replaced only when attributes holds a "Payment" Hashtable;
            // otherwise the raw attributes set above are sent.
            if (attributes.Contains("Payment"))
            {
                Hashtable realData = attributes["Payment"] as Hashtable;
                if (realData != null)
                {
                    Hashtable actionResult = new Hashtable()
                    {
                        { "item_id",realData["af_GameIapName"] as string},
                        { "item_name",lastPaymentItem.name},
                        { "item_count",1},
                    };

                    string orderNo = string.Empty;
                    bool isOfficialVersion = false;
                    // The order number comes from the Android manager's last order.
                    orderNo = dkManagerAndroid.lastOrderNo;
                    isOfficialVersion = IsOfficiallyVersion;

                    actionResult.Add("money_type", "¥");
                    actionResult.Add("item_order_id", orderNo);
                    actionResult.Add("leve_progress", Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetFirstUncompletedLevel().ToString());
                    // af_revenue must be integer text, or int.Parse throws a FormatException and
                    // the whole report is dropped.
                    actionResult.Add("money_paid", int.Parse(realData["af_revenue"].ToString()));

                    string payStatus = realData["Status"] as string;
                    // The real status is reported only in the official version. if_suc is 1 only
                    // when Status is exactly "Success" and the version is official.
                    actionResult.Add("order_status", isOfficialVersion ? payStatus : "9");
                    actionResult.Add("if_suc", (payStatus == "Success" && isOfficialVersion) ? 1 : 0);

                    renvevoAnalysisData.action_result = actionResult;
                }
            }
        }
        else if (categoryName == Analytics.AnalyticsCategory.Match3Events.ToString())
        {
            actionValue = "gameplay";

            // levelID is the subcategory name and levelValue is the attribute stored under that
            // same key, or null if it is absent.
            Hashtable actionResult = new Hashtable
            {
                {"levelID", subCategoryName},
                {"levelValue",attributes[subCategoryName]}
            };
            renvevoAnalysisData.action_result = actionResult;
        }
        else
        {
            actionValue = "gameplay";
        }

        renvevoAnalysisData.action = actionValue;

        // Serialized to JSON, then UTF-8 encoded and Base64 encoded, and posted as the "data" form
        // field next to the action.
        string data = JsonConvert.SerializeObject(renvevoAnalysisData);
        byte[] bytes = Encoding.UTF8.GetBytes(data);
        string value = Convert.ToBase64String(bytes);

        Debug.Log("====>>SendDataToRenvevoBI:" + data);
        // Runs as a coroutine so the upload does not block the frame; the JSON is already captured
        // in value, so later sends cannot change it.
        StartCoroutine(PostData(actionValue, value));
    }

    IEnumerator PostData(string _action, string _value)
    {
        WWWForm form = new WWWForm();
        form.AddField("action", _action);
        form.AddField("data", _value);
        // The using block disposes the request once the response is handled. A failure is only
        // logged, and there is no retry.
        using (UnityWebRequest www = UnityWebRequest.Post(biURL, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError(www.error + "|" + www.responseCode);
            }
            else
            {
                Debug.Log("Form upload complete!");
            }
        }
    }

    /// <summary>
    /// Applies all eight reward fields in turn; BonusApply skips any field whose amount is zero.
    /// </summary>
    public void RewardApply(Map.Store.Coins.Item.Reward reward)
    {
        BonusApply(Game.Windows.UnityGui.RewardName.coin, reward.coin_icon);
        BonusApply(Game.Windows.UnityGui.RewardName.dust, reward.dust_icon);
        BonusApply(Game.Windows.UnityGui.RewardName.heart_infinite, reward.heart_infinite_icon);
        BonusApply(Game.Windows.UnityGui.RewardName.Bonus_sladge, reward.Bonus_sladge);
        BonusApply(Game.Windows.UnityGui.RewardName.Bonus_001, reward.Bonus_001);
        BonusApply(Game.Windows.UnityGui.RewardName.Bonus_002, reward.Bonus_002);
        BonusApply(Game.Windows.UnityGui.RewardName.Bonus_003, reward.Bonus_003);
        BonusApply(Game.Windows.UnityGui.RewardName.heart, reward.heart_icon);
    }

    private void BonusApply(Game.Windows.UnityGui.RewardName type, int amount)
    {
        // Only zero is skipped; a negative amount goes through and subtracts.
        if (amount == 0)
            return;

        switch (type)
        {
            case Game.Windows.UnityGui.RewardName.Bonus_001:
                Game.State.player.FirstStartingBonusCount += amount;
                break;
            case Game.Windows.UnityGui.RewardName.Bonus_002:
                Game.State.player.SecondStartingBonusCount += amount;
                break;
            case Game.Windows.UnityGui.RewardName.Bonus_003:
                Game.State.player.ThirdStartingBonusCount += amount;
                break;
            case Game.Windows.UnityGui.RewardName.Bonus_sladge:
                Game.State.player.BombBonusCount += amount;
                break;
            case Game.Windows.UnityGui.RewardName.coin:
                // The coin reward goes to premium currency and the dust reward goes to game
                // currency.
                Game.State.player.PremiumCurrency += amount;
                break;
            case Game.Windows.UnityGui.RewardName.dust:
                Game.State.player.GameCurrency += amount;
                break;
            case Game.Windows.UnityGui.RewardName.heart:
                // Sets energy to the count read from Game.State.current plus the reward amount,
                // passing false for the second argument.
                Game.State.player.energyState.ChangeEnergy(Game.State.current.energyState.GetCurrentEnergy() + amount, false);
                break;
            case Game.Windows.UnityGui.RewardName.heart_infinite:
                Game.State.player.energyState.OnEnergyInfinity(amount);
                break;
        }
    }

    //用户数据相关
    public void InitUserData()
    {
        // Loaded once here; InitUserBehaviorInfo and InitIAPInfo both read this field, so the load
        // has to come before them.
        prefs = Prefs.Load("gamestate", false);

        Debug.LogError("====>>ExistLocalUserData:" + prefs.HasKey("IAPUserData") + "|" + ResourceLoadHelper.GetStandardTime());

        InitUserBehaviorInfo();
        InitIAPInfo();

        if (Application.platform == RuntimePlatform.Android)
        {
            // The extended info submit happens only on Android.
            dkManagerAndroid.ExtendInfoSubmit();
        }

        // Asset bundles are unloaded only after the config reads above, which go through the same
        // helper.
        ResourceLoadHelper.GetInstance().UnloadAssetBundles();
    }

    private void InitUserBehaviorInfo()
    {
        // Stored as a JSON string; an empty value is treated as a first run.
        string userBehaviorInfoJson = prefs.Get("UserBehaviorInfo", string.Empty);
        var magictree = ResourceLoadHelper.GetInstance().GetRenvevoGameEventConfig("magictree");
        if (string.IsNullOrEmpty(userBehaviorInfoJson))
        {
            userBehaviorInfo = new UserBehaviorInfo();
            // Placeholder old dates make the later CalcDeltaDays checks treat these counters as
            // stale.
            userBehaviorInfo.lastShareTime = "01/01/1970 00:00:00";
            userBehaviorInfo.dailyShareAmount = 0;
            userBehaviorInfo.lastRewardAdTime = "01/01/1970 00:00:00";
            userBehaviorInfo.dailyRewardAdAmount = 0;
            userBehaviorInfo.lastDailyBonusTime = "01/01/1970 00:00:00";
            userBehaviorInfo.dailyBonusIndex = 1;
            userBehaviorInfo.getDailyBonus = false;
            Debug.LogError("========DailyBonus 0:" + userBehaviorInfo.getDailyBonus);
            userBehaviorInfo.lastLoginTime = ResourceLoadHelper.GetStandardTime().ToString();
            userBehaviorInfo.dailyLoginAmount = 1;
            userBehaviorInfo.totalLoginAmount = 1;
            userBehaviorInfo.winCounter = 0;
            // The event window is copied from the magictree config when one exists; otherwise a
            // placeholder one-day window in the past is used.
            userBehaviorInfo.winCounterEventOpen = magictree != null ? magictree.start_time : "01/01/1970 00:00:00";
            userBehaviorInfo.winCounterEventClose = magictree != null ? magictree.end_time : "02/01/1970 00:00:00";
            userBehaviorInfo.uncheckPayOrders = new List<UncheckPayOrder>();
        }
        else
        {
            userBehaviorInfo = JsonConvert.DeserializeObject<UserBehaviorInfo>(userBehaviorInfoJson);

            //如果是用服务器时间则要检测延迟一天的处理
            if (ResourceLoadHelper.isSeverTime)
            {
                // Any positive calendar-day gap since the last share resets the daily share count.
                if (CalcDeltaDays(Convert.ToDateTime(userBehaviorInfo.lastShareTime), ResourceLoadHelper.GetStandardTime()).Days > 0)
                {
                    userBehaviorInfo.lastShareTime = ResourceLoadHelper.GetStandardTime().ToString();
                    userBehaviorInfo.dailyShareAmount = 0;
                }

                // All reward-ad counters share one timestamp, so a new day clears them together.
                if (CalcDeltaDays(Convert.ToDateTime(userBehaviorInfo.lastRewardAdTime), ResourceLoadHelper.GetStandardTime()).Days > 0)
                {
                    userBehaviorInfo.lastRewardAdTime = ResourceLoadHelper.GetStandardTime().ToString();
                    userBehaviorInfo.dailyRewardAdAmount = 0;
                    userBehaviorInfo.dailyRewardAdBuyStepsAmount = 0;
                    userBehaviorInfo.dailyRewardAdExitShopAmount = 0;
                    userBehaviorInfo.dailyRewardAdHUDAmount = 0;
                    userBehaviorInfo.dailyRewardAdLiveAmount = 0;
                    userBehaviorInfo.dailyRewardAdDoubleMagicDustAmount = 0;
                }

                // A gap of exactly one day keeps the bonus streak, and a longer gap restarts it at
                // 1; either way the bonus becomes claimable again. For example, a bonus last taken
                // on Monday and a launch on Wednesday gives a gap of 2, so the index resets to 1.
                TimeSpan dayDelta = CalcDeltaDays(Convert.ToDateTime(userBehaviorInfo.lastDailyBonusTime), ResourceLoadHelper.GetStandardTime());
                if (dayDelta.Days > 0)
                {
                    if (dayDelta.Days > 1)
                    {
                        userBehaviorInfo.dailyBonusIndex = 1;
                    }
                    userBehaviorInfo.lastDailyBonusTime = ResourceLoadHelper.GetStandardTime().ToString();
                    userBehaviorInfo.getDailyBonus = false;
                }
            }

            // Runs whatever the time source. A gap of 0 counts another login today; a positive gap
            // starts a new day and bumps the total; a negative gap (clock set back) changes
            // nothing.
            TimeSpan logDelta = CalcDeltaDays(Convert.ToDateTime(userBehaviorInfo.lastLoginTime), ResourceLoadHelper.GetStandardTime());
            if (logDelta.Days == 0)
            {
                userBehaviorInfo.lastLoginTime = ResourceLoadHelper.GetStandardTime().ToString();
                userBehaviorInfo.dailyLoginAmount++;
            }
            else if (logDelta.Days > 0)
            {
                userBehaviorInfo.lastLoginTime = ResourceLoadHelper.GetStandardTime().ToString();
                userBehaviorInfo.dailyLoginAmount = 1;
                userBehaviorInfo.totalLoginAmount++;
            }
        }

        //处理WinCounter参与事件开启状态
        if (ResourceLoadHelper.isSeverTime && magictree != null)
        {
            // rs > 0 means now is after the start, and re > 0 means the end is after now; both
            // checks are strict.
            int rs = DateTime.Compare(ResourceLoadHelper.GetStandardTime(), Convert.ToDateTime(magictree.start_time));
            int re = DateTime.Compare(Convert.ToDateTime(magictree.end_time), ResourceLoadHelper.GetStandardTime());

            // If the configured window differs from the stored one, it is treated as a new event,
            // so the stored window is replaced and the win count restarts at 0.
            int es = DateTime.Compare(Convert.ToDateTime(magictree.start_time), Convert.ToDateTime(userBehaviorInfo.winCounterEventOpen));
            int ee = DateTime.Compare(Convert.ToDateTime(magictree.end_time), Convert.ToDateTime(userBehaviorInfo.winCounterEventClose));

            if (es != 0 || ee != 0)
            {
                userBehaviorInfo.winCounterEventOpen = magictree.start_time;
                userBehaviorInfo.winCounterEventClose = magictree.end_time;
                userBehaviorInfo.winCounter = 0;
            }

            // The event is active only inside its window and while fewer than 20 wins are
            // recorded, the same cap WinCounterSuccess uses.
            if (rs > 0 && re > 0 && userBehaviorInfo.winCounter < 20)
            {
                winCounterEventActive = true;
            }
            else
            {
                winCounterEventActive = false;
            }
            Debug.Log("====>>WinCounterEventActive 0:" + winCounterEventActive);
        }
        else
        {
            winCounterEventActive = false;
            Debug.Log("====>>WinCounterEventActive 1:" + winCounterEventActive);
        }

        Debug.Log("====>>UserBehaviorInfo:" + JsonConvert.SerializeObject(userBehaviorInfo));
        // Persists the rolled-forward values so the next launch compares against today.
        SaveUserBehaviorInfo();
    }

    private void InitIAPInfo()
    {
        // Stored values are cast with "as", so an entry that is not an IAPUserData becomes a null
        // record.
        Hashtable localIAPInfo = prefs.Get("IAPUserData", (Hashtable)null);
        IAPUserDataResult = new Dictionary<string, IAPUserData>();
        if (localIAPInfo != null)
        {
            Debug.Log("====>>LocalUserData:" + JsonConvert.SerializeObject(localIAPInfo));
            foreach (var key in localIAPInfo.Keys)
            {
                IAPUserDataResult.Add(key.ToString(), localIAPInfo[key] as IAPUserData);
            }
        }
        else
        {
            localIAPInfo = new Hashtable();
            Debug.Log("====>>LocalUserData is null.");
        }

        //Check new Data
        for (int i = 0; i < CoinsSettings.Instance.list.Count; i++)
        {
            // Every configured coin item without a record gets a zeroed one with a placeholder
            // date, so lookups by id succeed for all configured items.
            Map.Store.Coins.Item model = CoinsSettings.Instance.list[i];
            if (!IAPUserDataResult.ContainsKey(model.id))
            {
                IAPUserData info = new IAPUserData
                {
                    iapId = model.id,
                    amount = 0,
                    lastPayTime = "01/01/1970 00:00:00"
                };

                IAPUserDataResult.Add(model.id, info);
            }
        }

        // Republishes the merged records; the Hashtable holds the same record objects as the
        // dictionary.
        localIAPInfo = new Hashtable();
        foreach (KeyValuePair<string, IAPUserData> pair in IAPUserDataResult)
        {
            localIAPInfo.Add(pair.Key, pair.Value);
        }
        Game.State.current.IAPUserData = localIAPInfo;
    }

    public void UpdateIAPUserData(string _id)
    {
        // Records one more purchase and stamps the current standard time, then republishes all
        // records to the game state.
        IAPUserData info = GetIAPUserDataById(_id);

        if (info == null)
        {
            Debug.LogError("====>>Missing IAPUserData");
            return;
        }

        info.amount += 1;
        info.lastPayTime = ResourceLoadHelper.GetStandardTime().ToString();

        Hashtable localIAPInfo = new Hashtable();
        foreach (KeyValuePair<string, IAPUserData> pair in IAPUserDataResult)
        {
            localIAPInfo.Add(pair.Key, pair.Value);
        }
        Game.State.current.IAPUserData = localIAPInfo;
    }

    public IAPLinkNode GetCurrentIAPLinkNode(IAPLinkFileType _type)
    {
        List<IAPLinkNode> list = ResourceLoadHelper.GetInstance().GetIAPLinkFile(_type);

        if (list == null || list.Count <= 0)
        {
            Debug.LogError("====>>GetCurrentIAPLinkNode Error");
            return null;
        }

        // Finds the first node in the chain whose item has never been bought; nodes with no record
        // are skipped.
        int nodeIndex = -1;
        for (int i = 0; i < list.Count; i++)
        {
            IAPUserData data = GetIAPUserDataById(list[i].id);
            if (data != null && data.amount <= 0)
            {
                nodeIndex = i;
                break;
            }
        }

        // Every node has been bought: the counts of items with limitation 0 are cleared and the
        // search runs again.
        if (nodeIndex == -1)
        {
            Debug.Log("====>>GetLastIAPlinkNode");
            ResetIAPLinkNodes(list);
            return GetCurrentIAPLinkNode(_type);
        }
        else if (nodeIndex == 0)
        {
            Debug.Log("====>>GetFirstIAPlinkNode");
            return list[nodeIndex];
        }
        else
        {
            IAPLinkNode curLink = list[nodeIndex];
            IAPLinkNode prevLink = list[nodeIndex - 1];

            IAPUserData prevData = GetIAPUserDataById(prevLink.id);

            if (prevData == null)
            {
                Debug.LogError("====>>PrevUserData invalid");
                return null;
            }

            Map.Store.Coins.Item curModel = CoinsSettings.Instance.GetModelById(curLink.id);
            if (curModel == null)
            {
                Debug.LogError("====>>LastCoinModel invalid");
                return null;
            }

            // Whole calendar days since the previous node's last purchase. Until curLink.interval
            // days have passed the current node is kept; for example, a purchase 2 days ago
            // against an interval of 3 returns curLink.
            TimeSpan delta = CalcDeltaDays(Convert.ToDateTime(prevData.lastPayTime), ResourceLoadHelper.GetStandardTime());
            if (delta.Days < curLink.interval)
            {
                return curLink;
            }

            Map.Store.Coins.Item prevModel = CoinsSettings.Instance.GetModelById(prevLink.id);
            if (prevModel == null)
            {
                Debug.LogError("====>>PrevCoinModel invalid");
                return null;
            }

            // A limitation of -1 or less never falls back, 0 always offers the previous item
            // again, and a positive value falls back once restore days have passed. For example,
            // restore 7 with a purchase 10 days ago returns prevLink.
            if (prevModel.limitation <= -1)
            {
                return curLink;
            }
            else if (prevModel.limitation == 0)
            {
                return prevLink;
            }
            else
            {
                if (delta.Days >= prevModel.restore)
                {
                    return prevLink;
                }
            }

            return curLink;
        }
    }

    public IAPUserData GetIAPUserDataById(string id)
    {
        // Returns null both before InitIAPInfo has run and for ids with no record.
        if (IAPUserDataResult == null || !IAPUserDataResult.ContainsKey(id))
        {
            return null;
        }
        return IAPUserDataResult[id];
    }

    private void ResetIAPLinkNodes(List<IAPLinkNode> _nodes)
    {
        for (int i = 0; i < _nodes.Count; i++)
        {
            IAPUserData userData = GetIAPUserDataById(_nodes[i].id);
            if (userData != null)
            {
                Map.Store.Coins.Item coinModel = CoinsSettings.Instance.GetModelById(_nodes[i].id);
                if (coinModel == null)
                {
                    Debug.LogError("====>>Coin Model invalid");
                    continue;
                }

                // Only items with limitation 0 become purchasable again; the others keep their
                // counts.
                if (coinModel.limitation == 0)
                {
                    userData.amount = 0;
                }
            }
        }

        // Republishes the records so the reset counts reach the game state.
        Hashtable localIAPInfo = new Hashtable();
        foreach (KeyValuePair<string, IAPUserData> pair in IAPUserDataResult)
        {
            localIAPInfo.Add(pair.Key, pair.Value);
        }
        Game.State.current.IAPUserData = localIAPInfo;
    }

    public bool CheckLevel(int _level = 13)
    {
        // True only when the first uncompleted level is strictly above the threshold; with the
        // default 13 that means level 14 and up.
        int levelNumber = Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetFirstUncompletedLevel();
        return levelNumber > _level;
    }

    public void RefreshIAPButtonData()
    {
        // Each button takes the item model of the node its chain currently points at.
        IAPLinkNode iap1 = GetCurrentIAPLinkNode(IAPLinkFileType.Icon1);
        m_IAPButton1_data = CoinsSettings.Instance.GetModelById(iap1.id);

        IAPLinkNode iap2 = GetCurrentIAPLinkNode(IAPLinkFileType.Icon2);
        m_IAPButton2_data = CoinsSettings.Instance.GetModelById(iap2.id);
    }

    public void HandlePopupTask()
    {
        Debug.Log("========HandlePopupTask");
        // Each call rebuilds the queue and resets completion. popupEnd is replaced here, so any
        // earlier end handler is dropped.
        completePopupTask = false;
        popupEnd = delegate ()
        {
            completePopupTask = true;
        };

        // A fresh stack drops tasks left over from an earlier run.
        popupTasks = new Stack<IRenvevoTask>();

        if (!autoPopupIAP)
        {
            this.popupTasks.Push(new TaskPopupIcon1());
        }

        if (!userBehaviorInfo.getDailyBonus)
        {
            this.popupTasks.Push(new TaskPopupDailyBonus());
        }

        // Pending orders are queued only when the Android manager supports checking payments.
        if (userBehaviorInfo.uncheckPayOrders != null &&
            userBehaviorInfo.uncheckPayOrders.Count > 0 &&
            dkManagerAndroid.isSupportCheckPay)
        {
            GenerateUncheckOrderTask();
        }

        Debug.Log("====>>Add CheckPay Task:" + (userBehaviorInfo.uncheckPayOrders != null ? userBehaviorInfo.uncheckPayOrders.Count : 0));

        // Because the stack is last-in first-out, pending-order checks show first, then the daily
        // bonus, and the Icon1 popup last.
        CheckPopupTask();
    }

    private void GenerateUncheckOrderTask()
    {
        // Orders are pushed in list order, so the last stored order pops first.
        foreach (UncheckPayOrder order in userBehaviorInfo.uncheckPayOrders)
        {
            TaskPopupUncheckOrder task = new TaskPopupUncheckOrder();
            task.Init(order);
            popupTasks.Push(task);
        }
    }

    public void CheckPopupTask()
    {
        // An empty or missing stack ends the sequence by calling popupEnd.
        if (popupTasks == null || popupTasks.Count <= 0)
        {
            if (popupEnd != null)
            {
                Debug.Log("Popup Task End");
                popupEnd();
            }
            return;
        }
        // Each call starts at most one task; the next one starts only when CheckPopupTask is
        // called again.
        IRenvevoTask t = popupTasks.Pop();
        t.Start();
    }

    public void SelectIAPDetailData(int _type)
    {
        // Any value other than 1 or 2 leaves the selection unchanged.
        if (_type == 1)
        {
            selectCoinButtonData = m_IAPButton1_data;
        }
        else if (_type == 2)
        {
            selectCoinButtonData = m_IAPButton2_data;
        }
    }

    public void ShareSuccess()
    {
        // The stamp and count are later compared by calendar day in InitUserBehaviorInfo to reset
        // the daily limit.
        userBehaviorInfo.lastShareTime = ResourceLoadHelper.GetStandardTime().ToString();
        userBehaviorInfo.dailyShareAmount += 1;
        SaveUserBehaviorInfo();
    }

    public void PlayRewardAdSuccess()
    {
        // Every reward-ad variant stamps the same lastRewardAdTime, so any of them marks today for
        // the shared daily reset.
        userBehaviorInfo.lastRewardAdTime = ResourceLoadHelper.GetStandardTime().ToString();
        userBehaviorInfo.dailyRewardAdAmount += 1;
        SaveUserBehaviorInfo();
    }

    public void PlayRewardAdBuyStepsSuccess()
    {
        userBehaviorInfo.lastRewardAdTime = ResourceLoadHelper.GetStandardTime().ToString();
        userBehaviorInfo.dailyRewardAdBuyStepsAmount += 1;
        SaveUserBehaviorInfo();
    }

    public void PlayRewardAdExitShopSuccess()
    {
        userBehaviorInfo.lastRewardAdTime = ResourceLoadHelper.GetStandardTime().ToString();
        userBehaviorInfo.dailyRewardAdExitShopAmount += 1;
        SaveUserBehaviorInfo();
    }

    public void PlayRewardAdHUDSuccess()
    {
        userBehaviorInfo.lastRewardAdTime = ResourceLoadHelper.GetStandardTime().ToString();
        userBehaviorInfo.dailyRewardAdHUDAmount += 1;
        SaveUserBehaviorInfo();
    }

    public void PlayRewardAdLiveSuccess()
    {
        userBehaviorInfo.lastRewardAdTime = ResourceLoadHelper.GetStandardTime().ToString();
        userBehaviorInfo.dailyRewardAdLiveAmount += 1;
        SaveUserBehaviorInfo();
    }

    public void PlayRewardAdDoubleMagicDustSuccess()
    {
        userBehaviorInfo.lastRewardAdTime = ResourceLoadHelper.GetStandardTime().ToString();
        userBehaviorInfo.dailyRewardAdDoubleMagicDustAmount += 1;
        SaveUserBehaviorInfo();
    }

    public void GetDailyBonusSuccess()
    {
        // Marks today's bonus as taken. The index cycles through 1 to 7: a claim at 7 goes to 8,
        // which wraps back to 1.
        userBehaviorInfo.lastDailyBonusTime = ResourceLoadHelper.GetStandardTime().ToString();
        userBehaviorInfo.getDailyBonus = true;
        userBehaviorInfo.dailyBonusIndex += 1;
        if (userBehaviorInfo.dailyBonusIndex == 8)
        {
            userBehaviorInfo.dailyBonusIndex = 1;
        }
        SaveUserBehaviorInfo();
    }

    public void WinCounterSuccess()
    {
        // The count keeps rising past 20, but the event is marked inactive from the 20th win on.
        userBehaviorInfo.winCounter += 1;
        if (userBehaviorInfo.winCounter >= 20)
        {
            //Close Event
            winCounterEventActive = false;
        }
        SaveUserBehaviorInfo();
    }

    public void AddUncheckOrder(UncheckPayOrder _order)
    {
        // The order is appended and the whole behavior record is saved at once.
        userBehaviorInfo.uncheckPayOrders.Add(_order);
        SaveUserBehaviorInfo();
    }

    public UncheckPayOrder GetUncheckOrder(string _orderNo)
    {
        // Returns the first order with a matching number, or null when there is none.
        for (int i = 0; i < userBehaviorInfo.uncheckPayOrders.Count; i++)
        {
            if (userBehaviorInfo.uncheckPayOrders[i].orderNo == _orderNo)
            {
                return userBehaviorInfo.uncheckPayOrders[i];
            }
        }
        return null;
    }

    public void RemoveUncheckOrder(string _orderNo)
    {
        // Removes only the first match; the record is saved even when nothing matched.
        for (int i = 0; i < userBehaviorInfo.uncheckPayOrders.Count; i++)
        {
            if (userBehaviorInfo.uncheckPayOrders[i].orderNo == _orderNo)
            {
                userBehaviorInfo.uncheckPayOrders.RemoveAt(i);
                break;
            }
        }
        SaveUserBehaviorInfo();
    }

    private void SaveUserBehaviorInfo()
    {
        // Stored as a JSON string, the same format InitUserBehaviorInfo deserializes.
        Game.State.current.UserBehaviorInfo = JsonConvert.SerializeObject(userBehaviorInfo);
    }

    public void UpdateGameState(Action _callback)
    {
        // The local prefs are read only for their level, which is compared against the server
        // copy.
        Prefs.Data loaclPrefs = Prefs.Load("gamestate", false);

        string uid = SystemInfo.deviceUniqueIdentifier;
        uid = SystemInfo.deviceUniqueIdentifier;
        Debug.Log("====>>LoadStateFromServer 0:" + uid);
        Game.State.GameID = uid;
        // The state is fetched through the helper using the device id; when it returns null, the
        // callback still runs.
        Server.ServerModels.GameState state = ResourceLoadHelper.GetInstance().GetGameState(uid);
        if (state == null)
        {
            Debug.Log("====>>LoadStateFromServer Fail");
            if (_callback != null)
            {
                _callback();
            }
            return;
        }

        // The remote state counts as unstarted when its current citizen task's __puzzle value
        // equals "fin00".
        bool isUnstarted = false;
        Hashtable citizenTasks = new Hashtable();
        if (state.gamestate.ContainsKey("citizenTasks"))
        {
            citizenTasks = state.gamestate.Get<Hashtable>("citizenTasks", (Hashtable)null);
            if (citizenTasks != null && citizenTasks.ContainsKey("__current"))
            {
                Hashtable current = citizenTasks.Get<Hashtable>("__current", (Hashtable)null);
                if (current != null && current.ContainsKey("__puzzle") && current["__puzzle"].Equals("fin00"))
                {
                    isUnstarted = true;
                }
            }
        }

        // A missing remote level counts as 0, and a missing local level counts as 1.
        int remoteLevel = state.gamestate.ContainsKey("level") ? int.Parse(state.gamestate["level"].ToString()) : 0;
        int localLevel = loaclPrefs.Get("level", 1);

        // A local install still at level 1 or below ignores the unstarted flag, so a server state
        // that is further along can replace it.
        if (isUnstarted && localLevel <= 1)
        {
            isUnstarted = false;
        }

        Debug.Log("====>>LoadStateFromServer:" + uid + "," + localLevel + "," + remoteLevel);

        // The local save is overwritten only when the remote level is strictly higher. For
        // example, remote 5 and local 1 replaces it, while a remote marked unstarted against local
        // 3 does not.
        if (!isUnstarted && remoteLevel > localLevel)
        {
            Prefs.Save("gamestate", state.gamestate, false);
            Debug.Log("====>>LoadStateFromServer Success:" + remoteLevel);
        }

        if (_callback != null)
        {
            _callback();
        }
    }

    public static TimeSpan CalcDeltaDays(DateTime _prevTime, DateTime _curTime)
    {
        // Converting through the short date string drops the time of day, so the gap counts
        // calendar days. For example, 23:50 on one day and 00:10 on the next gives 1 day. Parsing
        // follows the current culture.
        DateTime prev = Convert.ToDateTime(_prevTime.ToShortDateString());
        DateTime current = Convert.ToDateTime(_curTime.ToShortDateString());
        TimeSpan delta = current - prev;

        return delta;
    }

    public static string JsonStringFromDictionary(IDictionary dictionary)
    {
        // A null dictionary gives null rather than an encoded empty object.
        return dictionary == null ? null : YMMJSONUtils.JSONEncoder.Encode(dictionary);
    }

    public static Dictionary<string, string> ParseHashtable(Hashtable eventValues)
    {
        Dictionary<string, string> tempDic = new Dictionary<string, string>();
        foreach (var key in eventValues.Keys)
        {
            // Keys are formatted as text. Pairs whose key or value text is empty are left out.
            string keyString = string.Format("{0}", key);
            if (string.IsNullOrEmpty(keyString))
            {
                continue;
            }

            string value = eventValues[key].ToString();
            if (string.IsNullOrEmpty(value))
            {
                continue;
            }
            tempDic.Add(keyString, value);
        }
        return tempDic;
    }

    private void InitRenvevoAnalysisData()
    {
        // Device, build and channel fields are fixed for the session; uid, deviceid and roleid all
        // take the device identifier, and dt is overwritten on each send.
        renvevoAnalysisData = new RenvevoAnalysisData();
        renvevoAnalysisData.dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        renvevoAnalysisData.action = "action";
        renvevoAnalysisData.game = "SecretsOfPandoria";
        renvevoAnalysisData.ver = Application.version;
        renvevoAnalysisData.server = "CN";
        renvevoAnalysisData.serverip = Server.ServerConfig.Address("http://game-server.example:2017/");
        renvevoAnalysisData.deviceid = SystemInfo.deviceUniqueIdentifier;
        renvevoAnalysisData.uid = SystemInfo.deviceUniqueIdentifier;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            renvevoAnalysisData.channel = "iOS";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            renvevoAnalysisData.channel = "Android";
        }
        else
        {
            renvevoAnalysisData.channel = "Others";
        }
        renvevoAnalysisData.roleid = SystemInfo.deviceUniqueIdentifier;
        renvevoAnalysisData.role_info = null;
        renvevoAnalysisData.ua = SystemInfo.deviceModel;
        renvevoAnalysisData.action_name = string.Empty;
        renvevoAnalysisData.action_result = null;
    }

    public void SetDebugMode()
    {
        // Flips the current value rather than setting one, and switches Unity logging on or off
        // globally.
        this.debugModeValue = !this.debugModeValue;
        Debug.unityLogger.logEnabled = this.debugModeValue;
        Debug.Log("====>>DebugMode:" + Debug.unityLogger.logEnabled);
        dkManagerAndroid.SetDebugMode(this.debugModeValue);
    }

    public static string LeftTimeToString(float seconds)
    {
        // Days are folded into the hour field. For example, 90061 seconds (1 day, 1:01:01) gives
        // "25:01:01", and 125 seconds gives "00:02:05".
        TimeSpan ts = TimeSpan.FromSeconds(seconds);
        if (ts.Hours == 0 && ts.Days == 0)
        {
            return string.Format("00:{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
        }
        else
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
        }
    }
}
