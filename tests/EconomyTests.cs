using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Adapters;
using Game;
using Game.Social;
using Game.Windows.UnityGui;
using Game.Windows.UnityGui.Currency;
using Map;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

// Lives, coins and player-service jobs, each on a game started through the host with the server stand-in.
[Collection("Engine")]
public class EconomyTests : IDisposable
{
    readonly string m_Data = Path.Combine(Path.GetTempPath(), "economy-tests-" + Guid.NewGuid().ToString("N"));
    readonly string m_Url;
    readonly List<string> m_Errors = new List<string>();
    GameServerStandIn.GameServer m_Server;

    public EconomyTests()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        m_Url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
        l.Stop();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string c, string s, LogType t) { if (t == LogType.Exception) m_Errors.Add(c + "\n" + s); }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        m_Server?.Dispose();
    }

    // A fresh start of the game process (as StartTests does it); the server keeps its data between starts.
    void Boot()
    {
        if (m_Server == null) m_Server = MatchGameHost.Program.StartServer(m_Url, m_Data);
        StartTests.NewProcess();
        m_Errors.Clear();   // the last run's objects are torn down by the reset, not by a quitting player
        MatchGameHost.Program.Start(m_Data, m_Url);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        EngineLoop.Run(() => (SceneManager.GetActiveScene().name == "game" && State.current.Synchronized) || DateTime.UtcNow > deadline);
        Assert.True(State.current.Synchronized);
        Assert.Empty(m_Errors);
    }

    // A part of a window that would come from an art prefab: a child object carrying the scripts the code looks for.
    static T Part<T>(GameObject parent, params Type[] with) where T : Component
    {
        var go = new GameObject(typeof(T).Name, with);
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }

    // The boot stops before the town makes the map's HUD; the parts the jobs below reach are given to the map bare.
    static void Hud()
    {
        var go = new GameObject("HUD");
        go.SetActive(false);
        UguiHud hud = go.AddComponent<UguiHud>();
        hud.m_LifeButton = Part<UnityUISimpleButton>(go, typeof(Button));
        hud.m_PrestigeProgress = Part<PrestigeCounter>(go);
        hud.m_PrestigeProgress.m_VillageName = Part<Text>(go);
        Singleton<Map.Map>.Instance.m_HUD = hud;
    }

    [Fact]
    public void LivesAreSpentOnALevelStartRegenerateUpToFiveAndInfiniteLivesCostNothing()
    {
        Boot();
        Hud();
        EngineLoop.RunFrames(1);  // a frame at full lives: no restore clock runs
        EnergyState energy = State.player.energyState;
        Assert.Equal(GameConfig.MaxLifeCount, energy.GetCurrentEnergy());
        SaveDataAtapter.ChangeGameLife(1);  // as GameController.MakeTurn does on a level's first move
        SaveDataAtapter.ChangeGameLife(1);
        Assert.Equal(3, energy.GetCurrentEnergy());
        Assert.InRange(energy.TimeLeftForFullEnergy, 2 * GameConfig.LifeRestoreTime - 1, 2 * GameConfig.LifeRestoreTime);

        EngineLoop.RunFrames(16, 100f);  // 1600 s: one life back, 100 s into the next
        Assert.Equal(4, energy.GetCurrentEnergy());
        EngineLoop.RunFrames(40, 100f);
        Assert.True(energy.IsEnergyFull);

        SaveDataAtapter.ChangeGameLife(5);
        Assert.True(energy.IsEnergyOver());
        energy.OnEnergyInfinity(600);  // as RenvevoAdapter.RewardApply grants heart_infinite
        Assert.True(energy.IsEnergyInfinity);
        SaveDataAtapter.ChangeGameLife(1);
        Assert.Equal(GameConfig.MaxLifeCount, energy.GetCurrentEnergy());
        EngineLoop.RunFrames(7, 100f);  // past the 600 s granted
        Assert.False(energy.IsEnergyInfinity);
        Assert.Equal(GameConfig.MaxLifeCount, energy.GetCurrentEnergy());  // topped up when infinity began
        Assert.Empty(m_Errors);
    }

    [Fact]
    public void CoinsBuyOnlyWhatTheyCoverAndAShortfallLeavesTheBalance()
    {
        Boot();
        State.player.PremiumCurrency = 30;
        PurchaseManager shop = PurchaseManager.Instance;
        Assert.True(shop.TryBuy(Currency.CurrencyType.Premium, 18, out int wantage));  // as MagicDustItemUnityUI buys dust
        Assert.Equal(0, wantage);
        Assert.Equal(12, State.player.PremiumCurrency.Val);
        Assert.False(shop.TryBuy(Currency.CurrencyType.Premium, 18, out wantage));
        Assert.Equal(6, wantage);  // what the no-coins window asks for
        Assert.Equal(12, State.player.PremiumCurrency.Val);
        Assert.True(shop.TryBuy(Currency.CurrencyType.Premium, 12, out wantage));
        Assert.Equal(0, State.player.PremiumCurrency.Val);
        Assert.Throws<NotImplementedException>(() => shop.TryBuy(Currency.CurrencyType.Game, 1, out wantage));
    }

    [Fact]
    public void DailyBonusRunsASevenDayCycleFromTheConfigAndAMissedDayStartsItAgain()
    {
        Boot();
        RenvevoAdapter sdk = RenvevoAdapter.instance;
        var days = JsonConvert.DeserializeObject<Dictionary<int, Map.Store.Coins.Item.Reward>>(
            ResourceLoadHelper.GetInstance().GetRenvevoCfg("CfgDailyBonus").text);  // as DailyBonusUnityUI reads it
        Assert.Equal(Enumerable.Range(1, 7), days.Keys.OrderBy(k => k));
        Assert.Equal(1, sdk.userBehaviorInfo.dailyBonusIndex);
        Assert.False(sdk.userBehaviorInfo.getDailyBonus);

        int dust = State.player.GameCurrency.Val;
        sdk.RewardApply(days[sdk.userBehaviorInfo.dailyBonusIndex]);  // the reward window applies the day's reward
        sdk.GetDailyBonusSuccess();
        Assert.Equal(dust + days[1].dust_icon, State.player.GameCurrency.Val);
        Assert.True(sdk.userBehaviorInfo.getDailyBonus);
        Assert.Equal(2, sdk.userBehaviorInfo.dailyBonusIndex);
        for (int day = 2; day <= 7; day++) sdk.GetDailyBonusSuccess();
        Assert.Equal(1, sdk.userBehaviorInfo.dailyBonusIndex);  // day 7 wraps to day 1

        // The next day: claimable again, the streak goes on. Two days later: back to day 1.
        DateTime now = ResourceLoadHelper.GetStandardTime();
        foreach (int gap in new[] { 1, 3 })
        {
            sdk.GetDailyBonusSuccess();
            sdk.userBehaviorInfo.lastDailyBonusTime = now.AddDays(-gap).ToString();
            State.current.UserBehaviorInfo = JsonConvert.SerializeObject(sdk.userBehaviorInfo);
            Application.Quit();
            Boot();
            sdk = RenvevoAdapter.instance;
            Assert.False(sdk.userBehaviorInfo.getDailyBonus);
            Assert.Equal(gap == 1 ? 2 : 1, sdk.userBehaviorInfo.dailyBonusIndex);
        }
    }

    [Fact]
    public void CouponCodeIsCheckedByTheServerAndOnlyAStoredCodeGivesItsReward()
    {
        Directory.CreateDirectory(Path.Combine(m_Data, "server"));
        File.WriteAllText(Path.Combine(m_Data, "server", "server.json"),
            "{\"coupons\":{\"SPRING50\":{\"coin_icon\":50,\"dust_icon\":20}}}");
        Boot();

        // The coupon window (an art prefab) as its parts.
        var root = new GameObject("CouponWindow", typeof(Animator));
        root.SetActive(false);
        var fsm = root.AddComponent<WindowAnimationController>();
        GameObject window = Part<Transform>(root).gameObject;
        Set(fsm, "window", window);
        var coupon = window.AddComponent<CouponUnityUI>();
        var draw = Part<UnityUISimpleButton>(window, typeof(Button));
        var input = Part<InputField>(window);
        Set(coupon, "m_Fade", Part<Image>(window));
        Set(coupon, "inputField", input);
        Set(coupon, "m_closeButton", Part<UnityUISimpleButton>(window, typeof(Button)));
        Set(coupon, "m_drawButton", draw);
        root.SetActive(true);
        fsm.Show();

        Func<bool> refused = () => GameObject.Find("RenvevoManagerHint").GetComponentsInChildren<Text>(true).Any(t => t.text == "兑换码无效");
        int coins = State.player.PremiumCurrency.Val, dust = State.player.GameCurrency.Val;
        input.text = "NOSUCHCODE";
        draw.AttachedButton.onClick.Invoke();
        var deadline = DateTime.UtcNow.AddSeconds(10);
        EngineLoop.Run(() => refused() || DateTime.UtcNow > deadline);
        Assert.True(refused());  // the hint the window shows for an unknown code
        Assert.Equal(coins, State.player.PremiumCurrency.Val);
        Assert.True(fsm.isActiveWindow());

        input.text = "SPRING50";
        draw.AttachedButton.onClick.Invoke();
        EngineLoop.Run(() => !fsm.isActiveWindow() || DateTime.UtcNow > deadline);
        Assert.False(fsm.isActiveWindow());
        Assert.Equal(coins + 50, State.player.PremiumCurrency.Val);
        Assert.Equal(dust + 20, State.player.GameCurrency.Val);
        Assert.Equal(2, m_Server.Requests.Count(r => r.StartsWith("get_gift_info?")));
        Assert.Empty(m_Errors);
    }

    [Fact]
    public void PremiumCoinsAreNotGivenWhileThePublisherSdkReportsNoPayment()
    {
        Boot();
        RenvevoAdapter sdk = RenvevoAdapter.instance;
        Assert.True(sdk.IsInitialized);
        Map.Store.Coins.Item item = Map.Store.CoinsSettings.Instance.list[0];
        int coins = State.player.PremiumCurrency.Val, paid = 0;
        PurchaseFailureReason? failed = null;

        // As CoinItemUnityUI.OnBuyClick: the reward is applied only when the SDK reports the payment done.
        sdk.Pay(item, () => { paid++; sdk.RewardApply(item.rewards); }, r => failed = r);
        EngineLoop.RunFrames(60);
        var pay = AndroidJavaObject.Calls.Last(c => c.Member == "pay");
        Assert.Equal("currentActivity", pay.ClassName);
        Assert.Equal(0, paid);
        Assert.Null(failed);
        Assert.Equal(coins, State.player.PremiumCurrency.Val);

        GameObject.Find("Renvevo").SendMessage("PayCallback", "{\"code\":33,\"msg\":\"fail\"}");  // the SDK's answer: payment failed
        Assert.Equal(PurchaseFailureReason.Unknown, failed);
        Assert.Equal(0, paid);
        Assert.Equal(coins, State.player.PremiumCurrency.Val);
        Assert.Empty(m_Errors);
    }
}
