/*
 * Fans each game event out to several analytics sinks. The public helpers build nested Hashtables
 * and pass a category, a subcategory and the data to TagEvent. TagEvent wraps the data under the
 * A/B test name when the player is a tester and reports it to AppMetrica when an API key is
 * configured. It then forwards it to RenvevoAdapter, mirrors a few subcategories as DK_SoP_
 * events, and finally hands the unwrapped data to SendDataToAppsflyer, whose four filters each
 * emit for at most one matching entry. ReportRevenue is a separate path that turns a Unity IAP
 * Product into an AppMetrica revenue record.
 */
using Game;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public static class Analytics
{
    /// <summary>
    /// Every public Send* helper ends here. The payload always starts as a one-entry dictionary
    /// keyed by subCategoryName, and originalCategoryName keeps the caller's category for the
    /// AppsFlyer filters.
    /// </summary>
    private static void TagEvent(string categoryName, string subCategoryName, object attributes)
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>() { { subCategoryName, attributes } };
        string originalCategoryName = categoryName;
        // A/B wrapping example: category CityEvent, subcategory BuyDust, test name T gives
        // category T and payload {CityEvent: {BuyDust: attributes}}.
        if (Singleton<ABTestingData>.Instance.IsAbTester)
        {
            dictionary = new Dictionary<string, object>() { { categoryName, dictionary } };
            categoryName = Singleton<ABTestingData>.Instance.AbTestName;
        }

        YandexAppMetricaConfig? activationConfig = AppMetrica.Instance.ActivationConfig;
        // AppMetrica is skipped when it has no activation config or an empty ApiKey. The other
        // sinks below are called regardless.
        if (activationConfig != null && !string.IsNullOrEmpty(activationConfig.Value.ApiKey))
        {
            AppMetrica.Instance.ReportEvent(categoryName, dictionary);
        }

        RenvevoAdapter.instance.SendAnalyticsEvent(categoryName, dictionary);

        // These mirrors use the raw attributes, not the A/B-wrapped dictionary. They expect a
        // Hashtable, since any other type becomes null through the as cast before ParseHashtable.
        if (subCategoryName == CityEventCategory.BuyDust.ToString() && attributes != null)
        {
            Dictionary<string, string> t = RenvevoAdapter.ParseHashtable(attributes as Hashtable);
            if (t.Count > 0)
                RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_BuyDust", t);
        }

        if (subCategoryName == CityEventCategory.BuyHealth.ToString() && attributes != null)
        {
            Dictionary<string, string> t = RenvevoAdapter.ParseHashtable(attributes as Hashtable);
            if (t.Count > 0)
                RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_BuyHealth", t);
        }

        if (subCategoryName == CityEventCategory.EmptyLife.ToString() && attributes != null)
        {
            Dictionary<string, string> t = RenvevoAdapter.ParseHashtable(attributes as Hashtable);
            if (t.Count > 0)
                RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_EmptyLife", t);
        }

        // Quest is only matched when the subcategory text is exactly Quest. The QuestIID overload
        // of SendCityAnalytic passes the quest id instead, so those calls skip this mirror. The
        // whole attributes object is serialized into one Detail string.
        if (subCategoryName == CityEventCategory.Quest.ToString() && attributes != null)
        {
            Dictionary<string, string> t = new Dictionary<string, string>();
            t.Add("Detail", JsonMapper.ToJson(attributes));
            if (t.Count > 0)
                RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_Quest", t);
        }

        // The BI and AppsFlyer paths get a Hashtable built from the unwrapped subcategory and
        // attributes. They do not see the A/B dictionary. The BI category name may still be the
        // test name, while AppsFlyer always gets the original category so the Match3 and Tutorial
        // filters in SendDataToAppsflyer match.
        RenvevoAdapter.instance.SendDataToRenvevoBI(categoryName, subCategoryName, new Hashtable() { { subCategoryName, attributes } });

        SendDataToAppsflyer(originalCategoryName, new Hashtable() { { subCategoryName, attributes } });
    }

    public enum AnalyticsCategory
    {
        Match3Events,
        CityEvent,
        Tutorial,
    }
    public enum CityEventCategory
    {
        StartGame,
        Button,
        Quest,
        InitGameState,
        BuyDecoration,
        UpdateBuilding,
        BuyHealth,
        BuyDust,
        BuyNoDustWindow,
        BuyPremiumCoin,
        Restore,
        Remove,
        MillDust,
        StarterPack,
        DailyBonus,
        characterHelpDesire,
        EventWindow,
        Ads,
        Todo,
        ContinueGame,
        PushNotification,
        EmptyLife,
    }

    /// <summary>
    /// Errors go only to AppMetrica, under the same API-key gate as TagEvent. No other sink sees
    /// them.
    /// </summary>
    public static void TagError(string name, string stackTrace)
    {
        YandexAppMetricaConfig? activationConfig = AppMetrica.Instance.ActivationConfig;
        if (activationConfig != null && !string.IsNullOrEmpty(activationConfig.Value.ApiKey))
        {
            AppMetrica.Instance.ReportError(name, stackTrace);
        }
    }
    /// <summary>
    /// All three counts are sent as strings under fixed keys premiumCoin, gameCoin and star.
    /// </summary>
    public static void SendUserResources(CityEventCategory categoryName, int premiumCoin, int gameCoin, int currentStar)
    {
        Hashtable eventHashtable = new Hashtable(){
            { "premiumCoin", premiumCoin.ToString()},
            { "gameCoin", gameCoin.ToString()},
            { "star", currentStar.ToString()},
        };
        SendCityAnalytic(categoryName, eventHashtable);
    }

    /// <summary>
    /// The payload is nested under the level name, for example {L12: {premiumCoin, gameCoin,
    /// StartBonuses: {First, Second, Third}, InGameBonuses: {Hammer}}}. Here the numbers stay ints,
    /// unlike SendUserResources.
    /// </summary>
    public static void SendCityLevelEvent(CityEventCategory categoryName, string levelName, int premiumCoin, int gameCoin, int hummerCount, int firstStartBonusCount, int secondStartBonusCount, int thirdStartBonusCount)
    {
        Hashtable StartBonuses = new Hashtable() {
            { "First", firstStartBonusCount },
            { "Second", secondStartBonusCount },
            { "Third",  thirdStartBonusCount },
        };

        Hashtable InGameBonuses = new Hashtable() {
            { "Hammer", hummerCount },
        };
        Hashtable eventHashtable = new Hashtable(){
            {levelName, new Hashtable() {
                { "premiumCoin",premiumCoin},
                { "gameCoin",   gameCoin},
                { "StartBonuses",  StartBonuses},
                { "InGameBonuses",  InGameBonuses},
        }},
        };

        SendCityAnalytic(categoryName, eventHashtable);
    }


    // Sending custom events
    public static void SendMatch3Analytic(string categoryName, object eventData)
    {
        // The caller's string becomes the subcategory key. For the StartGame and FinishGame
        // filters that key is the level id, and eventData must hold a StartGame, FinishGame,
        // CompleteTargets or FailGame_ entry.
        TagEvent(AnalyticsCategory.Match3Events.ToString(), categoryName, eventData);
    }

    public static void SendCityAnalytic(CityEventCategory categoryName, object eventData)
    {
        // The enum name is the subcategory, so BuyDust, BuyHealth, EmptyLife and Quest trigger
        // their mirrors in TagEvent.
        TagEvent(AnalyticsCategory.CityEvent.ToString(), categoryName.ToString(), eventData);
    }

    /// <summary>
    /// The category enum is ignored here. Only QuestIID reaches TagEvent, as the subcategory.
    /// </summary>
    public static void SendCityAnalytic(CityEventCategory categoryName, string QuestIID, object eventData)
    {
        TagEvent(AnalyticsCategory.CityEvent.ToString(), QuestIID, eventData);
    }

    public static void SendTutorialAnalytic(string categoryName, object eventData)
    {
        TagEvent(AnalyticsCategory.Tutorial.ToString(), categoryName, eventData);
    }
    /// <summary>
    /// Google Play path. The receipt's transactionID is always set, while signature and data come
    /// from the Payload string that the shared helper pulls out of the product receipt.
    /// </summary>
    public static void ReportRevenue(Product purchasedProduct, UnityEngine.Purchasing.Security.GooglePlayReceipt google)
    {
        YandexAppMetricaReceipt yandexAppMetricaReceiptItem = new YandexAppMetricaReceipt();
        string PayLoad = string.Empty;

        YandexAppMetricaRevenue yandexAppMetricaRevenueItem = YandexAppMetricaRevenue(purchasedProduct, out PayLoad);

        yandexAppMetricaReceiptItem.TransactionID = google.transactionID;
        Hashtable PayLoadHashtable = new Hashtable();
        // Payload is expected to be JSON holding signature and json fields. If decoding or either
        // lookup throws, the error is logged and the revenue is still reported, but without a
        // Receipt attached.
        try
        {
            PayLoadHashtable = JSON.JsonDecode(PayLoad);
            yandexAppMetricaReceiptItem.Signature = PayLoadHashtable["signature"].ToString();
            yandexAppMetricaReceiptItem.Data = PayLoadHashtable["json"].ToString();

            yandexAppMetricaRevenueItem.Receipt = yandexAppMetricaReceiptItem;
        }
        catch (Exception)
        {
            Debug.LogError("receipt is null");
        }


        AppMetrica.Instance.ReportRevenue(yandexAppMetricaRevenueItem);
    }

    /// <summary>
    /// Apple path. No receipt is attached; only price, currency, product id, payload and quantity
    /// from the helper are reported.
    /// </summary>
    public static void ReportRevenue(Product purchasedProduct, UnityEngine.Purchasing.Security.AppleInAppPurchaseReceipt apple)
    {
        string PayLoad = string.Empty;
        YandexAppMetricaRevenue yandexAppMetricaRevenueItem = YandexAppMetricaRevenue(purchasedProduct, out PayLoad);

        AppMetrica.Instance.ReportRevenue(yandexAppMetricaRevenueItem);
    }

    /// <summary>
    /// Builds the shared revenue record from the product's localized price and ISO currency code.
    /// The decimal price is converted to double for the revenue constructor.
    /// </summary>
    private static YandexAppMetricaRevenue YandexAppMetricaRevenue(Product purchasedProduct, out string PayLoad)
    {
        double localizedPriceDouble = (double)purchasedProduct.metadata.localizedPrice;
        string currencyCode = purchasedProduct.metadata.isoCurrencyCode;
        YandexAppMetricaRevenue yandexAppMetricaRevenueItem = new YandexAppMetricaRevenue(localizedPriceDouble, currencyCode);
        yandexAppMetricaRevenueItem.ProductID = purchasedProduct.definition.id;
        Hashtable receiptMap = JSON.JsonDecode(purchasedProduct.receipt);

        PayLoad = string.Empty;
        // If the receipt has no Payload field or decoded to null, the lookup throws. It is caught
        // here, so PayLoad stays empty and the record carries no Payload.
        try
        {
            PayLoad = receiptMap["Payload"].ToString();
            yandexAppMetricaRevenueItem.Payload = PayLoad;
        }
        catch (Exception)
        {
            Debug.LogError("Payload is null");
        }


        // Quantity is fixed at one per reported purchase.
        yandexAppMetricaRevenueItem.Quantity = 1;
        return yandexAppMetricaRevenueItem;
    }

    /// <summary>
    /// The Hashtable payload lets TagEvent's EmptyLife mirror parse it when categoryName is
    /// EmptyLife.
    /// </summary>
    public static void SendEmptyLife(CityEventCategory categoryName, string levelName, int premiumCoin, int gameCoin)
    {
        Hashtable Detail = new Hashtable(){
            { "level", levelName},
            { "premiumCoin", premiumCoin.ToString()},
            { "gameCoin", gameCoin.ToString()}
        };
        SendCityAnalytic(categoryName, Detail);
    }

    #region Appsflyer
    /// <summary>
    /// The order is fixed but the filters are independent. The first three return at once unless
    /// the category matches, while SendAppsflyerPayment checks only keys, so it runs for every
    /// category.
    /// </summary>
    private static void SendDataToAppsflyer(string name, Hashtable attributes)
    {
        SendAppsflyerStartgame(name, attributes);
        SendAppsflyerTutorial(name, attributes);
        SendAppsflyerEndGame(name, attributes);
        SendAppsflyerPayment(name, attributes);
    }

    /// <summary>
    /// attributes comes from TagEvent with one entry, {subcategory: eventData}, so the loop runs at
    /// most once. The subcategory key doubles as the level id.
    /// </summary>
    private static void SendAppsflyerStartgame(string name, Hashtable attributes)
    {
        if (name.Equals(AnalyticsCategory.Match3Events.ToString()) == false)
            return;

        var keys = attributes.Keys;
        foreach (var key in keys)
        {
            Hashtable itemTable = attributes[key] as Hashtable;

            if (itemTable == null)
                continue;
            if (itemTable.Contains("StartGame") == false)
                continue;

            Hashtable dicRoot = itemTable["StartGame"] as Hashtable;
            if (dicRoot == null)
                continue;
            if (dicRoot.Contains("LevelSessionID") == false)
                continue;

            // AppsFlyer gets a one-entry dictionary, for example {L5: ""}. The same dictionary
            // object is then extended for the RenvevoAdapter event.
            Dictionary<string, string> itemDictionary = new Dictionary<string, string>();
            string string_key = string.Format("{0}", key);
            itemDictionary.Add(string_key, string.Empty);
            AppsFlyer.trackRichEvent("StartGame", itemDictionary);

            #region send start game to appsFlyer
            itemDictionary.Add("LevelID", string_key);
            itemDictionary.Add("LevelSessionID", dicRoot["LevelSessionID"].ToString());

            if (dicRoot.Contains("StartBonuses"))
            {
                // Each start bonus pair is flattened with a prefix, so a key First becomes
                // StartBonusesFirst. Dictionary.Add throws if a flattened key repeats an existing
                // one.
                Dictionary<string, string> dic = RenvevoAdapter.ParseHashtable(dicRoot["StartBonuses"] as Hashtable);
                foreach (KeyValuePair<string, string> pair in dic)
                {
                    itemDictionary.Add("StartBonuses" + pair.Key, pair.Value);
                }
            }
            if (dicRoot.Contains("BuyBonusesCount"))
            {
                itemDictionary.Add("BuyBonusesCount", JsonMapper.ToJson(dicRoot["BuyBonusesCount"]));
            }
            if (dicRoot.Contains("Lives"))
            {
                itemDictionary.Add("Lives", dicRoot["Lives"].ToString());
            }

            // The Detail JSON has the shape {levelId: {StartBonuses: ...}}. A missing StartBonuses
            // entry reads as null from the Hashtable and is stored as null.
            Hashtable item = new Hashtable();
            item.Add("StartBonuses", dicRoot["StartBonuses"]);
            Dictionary<string, object> dicObject = new Dictionary<string, object>();
            dicObject.Add(string_key, item);

            itemDictionary.Add("Detail", RenvevoAdapter.JsonStringFromDictionary(dicObject));
            #endregion
            RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_StartGame", itemDictionary);
            return;
        }
    }

    /// <summary>
    /// Unlike the Match3 filters, this needs no nested structure. The first key is reported and
    /// TutorialEvent holds the JSON of the whole {subcategory: data} table.
    /// </summary>
    private static void SendAppsflyerTutorial(string name, Hashtable attributes)
    {
        if (name.Equals(AnalyticsCategory.Tutorial.ToString()) == false)
            return;

        var keys = attributes.Keys;
        foreach (var key in keys)
        {
            Dictionary<string, string> itemDictionary = new Dictionary<string, string>();
            string string_key = string.Format("{0}", key);
            itemDictionary.Add(string_key, string.Empty);
            AppsFlyer.trackRichEvent("Tutorial", itemDictionary);
            #region send Tutorial  to appsFlyer
            itemDictionary.Add("TutorialEvent", JsonMapper.ToJson(attributes));
            #endregion
            RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_Tutorial", itemDictionary);
            break;
        }
    }

    /// <summary>
    /// Checks three outcomes in priority order: FinishGame, then CompleteTargets, then any key
    /// containing FailGame_. Each path needs a LevelSessionID and stops after its first send.
    /// </summary>
    private static void SendAppsflyerEndGame(string name, Hashtable attributes)
    {
        if (name.Equals(AnalyticsCategory.Match3Events.ToString()) == false)
            return;

        var keys = attributes.Keys;
        foreach (var key in keys)
        {
            Hashtable itemTable = attributes[key] as Hashtable;
            if (itemTable == null)
                continue;
            if (itemTable.Contains("FinishGame"))
            {
                Hashtable dicRoot = itemTable["FinishGame"] as Hashtable;
                if (dicRoot == null)
                    continue;
                if (dicRoot.Contains("LevelSessionID") == false)
                    continue;

                Dictionary<string, string> itemDictionary = new Dictionary<string, string>();
                string string_key = string.Format("{0}", key);
                itemDictionary.Add(string_key, string.Empty);
                AppsFlyer.trackRichEvent("FinishGame", itemDictionary);

                #region send end game to appsFlyer
                itemDictionary.Add("LevelID", string_key);
                itemDictionary.Add("LevelSessionID", dicRoot["LevelSessionID"].ToString());

                if (dicRoot.Contains("GameCurrencyCount"))
                    itemDictionary.Add("GameCurrencyCount", dicRoot["GameCurrencyCount"].ToString());
                #endregion
                RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_FinishGame", itemDictionary);
                break;
            }
            else
            {
                // CompleteTargets sends only the RenvevoAdapter event, not an AppsFlyer rich
                // event. Its bonus keys are added unprefixed, so one named LevelID or
                // LevelSessionID would make Add throw.
                if (itemTable.Contains("CompleteTargets"))
                {
                    Hashtable dicRoot = itemTable["CompleteTargets"] as Hashtable;

                    if (dicRoot != null)
                    {
                        if (dicRoot.Contains("LevelSessionID") == false)
                            continue;

                        Dictionary<string, string> itemDictionary = new Dictionary<string, string>();
                        string string_key = string.Format("{0}", key);
                        itemDictionary.Add(string_key, string.Empty);

                        itemDictionary.Add("LevelID", string_key);
                        itemDictionary.Add("LevelSessionID", dicRoot["LevelSessionID"].ToString());

                        if (dicRoot.Contains("GameCurrencyCount"))
                            itemDictionary.Add("GameCurrencyCount", dicRoot["GameCurrencyCount"].ToString());


                        if (dicRoot.Contains("BuyStepsCount"))
                            itemDictionary.Add("BuyStepsCount", dicRoot["BuyStepsCount"].ToString());

                        if (dicRoot.Contains("InGameBonuses"))
                        {
                            Dictionary<string, string> dic = RenvevoAdapter.ParseHashtable(dicRoot["InGameBonuses"] as Hashtable);
                            foreach (KeyValuePair<string, string> pair in dic)
                            {
                                itemDictionary.Add(pair.Key, pair.Value);
                            }
                        }
                        if (dicRoot.Contains("ElementsCount"))
                        {
                            itemDictionary.Add("ElementsCount", JsonMapper.ToJson(dicRoot["ElementsCount"]));
                        }


                        Hashtable item = new Hashtable();
                        item.Add("InGameBonuses", dicRoot["InGameBonuses"]);
                        item.Add("BuyStepsCount", dicRoot["BuyStepsCount"]);
                        Dictionary<string, object> dicObject = new Dictionary<string, object>();
                        dicObject.Add(string_key, item);

                        itemDictionary.Add("Detail", RenvevoAdapter.JsonStringFromDictionary(dicObject));

                        RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_CompleteTargets", itemDictionary);

                        break;
                    }
                }
                else
                {
                    // Fail entries are found by substring, so a key such as FailGame_3 matches.
                    // That whole key is reported as FailCounter.
                    var keys2 = itemTable.Keys;
                    foreach (var key2 in keys2)
                    {
                        string string_key2 = string.Format("{0}", key2);
                        if (string_key2.Contains("FailGame_"))
                        {
                            Hashtable dicRoot = itemTable[string_key2] as Hashtable;

                            if (dicRoot != null)
                            {
                                if (dicRoot.Contains("LevelSessionID") == false)
                                    continue;

                                Dictionary<string, string> itemDictionary = new Dictionary<string, string>();
                                string string_key = string.Format("{0}", key);

                                itemDictionary.Add("LevelID", string_key);
                                itemDictionary.Add("FailCounter", string_key2);
                                itemDictionary.Add("LevelSessionID", dicRoot["LevelSessionID"].ToString());

                                if (dicRoot.Contains("Lives"))
                                    itemDictionary.Add("Lives", dicRoot["Lives"].ToString());

                                if (dicRoot.Contains("BuyStepsCount"))
                                    itemDictionary.Add("BuyStepsCount", dicRoot["BuyStepsCount"].ToString());

                                if (dicRoot.Contains("InGameBonuses"))
                                {
                                    Dictionary<string, string> dic = RenvevoAdapter.ParseHashtable(dicRoot["InGameBonuses"] as Hashtable);
                                    foreach (KeyValuePair<string, string> pair in dic)
                                    {
                                        itemDictionary.Add(pair.Key, pair.Value);
                                    }
                                }
                                if (dicRoot.Contains("ElementsCount"))
                                {
                                    itemDictionary.Add("ElementsCount", JsonMapper.ToJson(dicRoot["ElementsCount"]));
                                }


                                Hashtable item = new Hashtable();
                                item.Add("InGameBonuses", dicRoot["InGameBonuses"]);
                                item.Add("BuyStepsCount", dicRoot["BuyStepsCount"]);
                                item.Add("FailCounter", string_key2);
                                Dictionary<string, object> dicObject = new Dictionary<string, object>();
                                dicObject.Add(string_key, item);

                                itemDictionary.Add("Detail", RenvevoAdapter.JsonStringFromDictionary(dicObject));
                                RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_FailGame", itemDictionary);
                                // Return, not break, ends the outer loop too, so only the first
                                // matching fail entry is reported.
                                return;
                            }
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Two shapes are recognized. A city event whose subcategory is BuyPremiumCoin carries the
    /// purchase table directly, while a Match3 event carries it under BuyPremiumCoinM3 inside its
    /// data.
    /// </summary>
    private static void SendAppsflyerPayment(string name, Hashtable attributes)
    {
        Hashtable itemTable = null;

        var keys = attributes.Keys;
        foreach (var key in keys)
        {
            if (attributes.Contains("BuyPremiumCoin"))
            {
                itemTable = attributes["BuyPremiumCoin"] as Hashtable;
                if (itemTable != null)
                    break;

            }

            Hashtable item = attributes[key] as Hashtable;
            if (item != null && item.Contains("BuyPremiumCoinM3"))
            {
                itemTable = item["BuyPremiumCoinM3"] as Hashtable;
                if (itemTable != null)
                    break;
            }
        }
        if (itemTable == null)
            return;

        if (itemTable.Contains("AppPurchaseSKU") == false)
            return;

        string appPurchaseSKU = itemTable["AppPurchaseSKU"] as string;
        if (appPurchaseSKU == null)
            return;


        if (itemTable.Contains("AppPurchasePrice") == false)
            return;

        // The price must be integer text. A value like 4.99 makes int.Parse throw, and nothing
        // here catches it, so the exception leaves TagEvent.
        int appPurchasePrice = int.Parse(itemTable["AppPurchasePrice"].ToString());

        // Stays empty when no Status key exists. It becomes null if Status is present but is not a
        // string.
        string status = "empty";
        if (itemTable.Contains("Status"))
            status = itemTable["Status"] as string;

        bool IsOfficiallyOrder = false;

        IsOfficiallyOrder = RenvevoAdapter.instance.IsOfficiallyVersion;

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // The currency is fixed text and the revenue is the parsed integer price, for example 30
        // becomes af_revenue 30.
        parameters.Add("af_currency", "RMB");
        parameters.Add("af_revenue", appPurchasePrice.ToString());
        parameters.Add("af_quantity", "1");
        parameters.Add(appPurchaseSKU, string.Empty);
        parameters.Add("af_GameIapName", appPurchaseSKU);
        parameters.Add("Status", status);
        // Detail is the JSON of the parameters added so far, so it excludes IsOfficiallyOrder,
        // which is added after it.
        parameters.Add("Detail", RenvevoAdapter.JsonStringFromDictionary(parameters));
        parameters.Add("IsOfficiallyOrder", IsOfficiallyOrder.ToString());

        // Only an exact Success status updates the IAP user data. The events below are sent for
        // every status.
        if (status == "Success")
        {
            RenvevoAdapter.instance.UpdateIAPUserData(appPurchaseSKU);
        }

        AppsFlyer.trackRichEvent("BuyPremiumCoin", parameters);

        // The same parameters go to the BI sink as a Hashtable under CityEvent/Payment. This is in
        // addition to the BI call TagEvent already makes with the raw event.
        Hashtable tItem = new Hashtable();
        foreach (KeyValuePair<string, string> kv in parameters)
            tItem.Add(kv.Key, kv.Value);
        RenvevoAdapter.instance.SendDataToRenvevoBI(AnalyticsCategory.CityEvent.ToString(), "Payment", new Hashtable() {
            {
                    "Payment" , tItem
            }
        });

        RenvevoAdapter.instance.SendAnalyticsEvent("DK_SoP_BuyPremiumCoin", parameters);
    }
    #endregion
}
