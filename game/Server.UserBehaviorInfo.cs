/*
 * Serializable per-user counters for logins, shares, reward ads, daily bonus and win events, plus
 * payment orders awaiting confirmation.
 */
using System.Collections.Generic;

[System.Serializable]
public class DailyLoginInfo {
    public string time;
    public int dailyAmount;
    public int totalAmount;
}

[System.Serializable]
public class UserBehaviorInfo {
    public string lastShareTime;
    public int dailyShareAmount;
    public string lastRewardAdTime;
    public int dailyRewardAdAmount;
    public int dailyRewardAdBuyStepsAmount;
    public int dailyRewardAdExitShopAmount;
    public int dailyRewardAdHUDAmount;
    public int dailyRewardAdLiveAmount;
    public int dailyRewardAdDoubleMagicDustAmount;
    public string lastDailyBonusTime;
    public int dailyBonusIndex;
    public bool getDailyBonus;
    public string lastLoginTime;
    public int dailyLoginAmount;
    public int totalLoginAmount;
    public int winCounter;
    public string winCounterEventOpen = "01/01/1970 00:00:00";
    public string winCounterEventClose = "01/01/1970 00:00:00";
    /// <summary>
    /// Initialized so a new or deserialized record without this field starts with an empty list,
    /// not null.
    /// </summary>
    public List<UncheckPayOrder> uncheckPayOrders = new List<UncheckPayOrder>();
}
