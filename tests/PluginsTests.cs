using System;
using System.Collections;
using System.IO;
using cn.sharesdk.unity3d;
using DG.Tweening;
using DigitalRuby.Tween;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[Collection("Engine")]
public class PluginsTests
{
    const float Dt = 0.1f;

    static void FreshEngine()
    {
        EngineLoop.Reset();
        Application.DataRoot = Path.Combine(Path.GetTempPath(), "plugins-tests-" + Guid.NewGuid().ToString("N"));
    }

    // The game's own JSON codec: config files save with JSON.JsonEncode and load with JSON.JsonDecode, reading numbers through ToString and
    // nested tables through the game's HashtableExtensions.Get (as Coins.Item.ToHashtable/SetHashtable do).
    class Reward { public int coin_icon = 25; public int dust_icon; }

    [Fact]
    public void JsonRoundTripsAConfigTheWayTheGameReadsIt()
    {
        var item = new Hashtable { ["index"] = 3, ["okp"] = 199, ["cost"] = "0,99 \"$\"\n", ["isfbl"] = false, ["rewards"] = new Reward(),
            ["pic_icon"] = new Hashtable { ["name"] = "icon_01" }, ["list"] = new[] { 1, 2 } };
        string json = JSON.JsonEncode(new Hashtable(1) { { "data", new ArrayList { item } } });

        Hashtable back = (Hashtable)JSON.JsonDecode(json).Get<ArrayList>("data")[0];
        Assert.Equal(3, int.Parse(back["index"].ToString()));
        Assert.IsType<float>(back["okp"]);
        Assert.Equal("0,99 \"$\"\n", back["cost"]);
        Assert.False(bool.Parse(back["isfbl"].ToString()));
        Assert.Equal(25, int.Parse(back.Get<Hashtable>("rewards")["coin_icon"].ToString()));
        Assert.Equal("icon_01", back.Get<Hashtable>("pic_icon")["name"]);
        Assert.Equal(2, back.Get<ArrayList>("list").Count);
        // Callers treat null as "server returned nothing": bad text and non-object text decode to null.
        Assert.Null(JSON.JsonDecode("{\"a\":"));
        Assert.Null(JSON.JsonDecode("[1,2]"));
    }

    // RenvevoManagerHint: a label rises over 1.5 s, a callback at 1 s starts its fade, onComplete recycles it.
    [Fact]
    public void DOTweenSequenceMovesFrameByFrameAndCallsBackOnTime()
    {
        FreshEngine();
        Transform label = new GameObject("label").transform;
        int faded = 0, completed = 0;
        Sequence sq = DOTween.Sequence();
        sq.Append(label.DOLocalMoveY(30f, 1.5f, false).SetEase(Ease.Linear));
        sq.InsertCallback(1f, () => faded++);
        sq.onComplete = () => completed++;
        sq.Play();

        EngineLoop.RunFrames(5, Dt);
        Assert.Equal(10f, label.localPosition.y, 3);
        Assert.Equal(0, faded);
        EngineLoop.RunFrames(5, Dt);
        Assert.Equal(1, faded);
        Assert.Equal(0, completed);
        EngineLoop.RunFrames(10, Dt);
        Assert.Equal(30f, label.localPosition.y, 3);
        Assert.Equal(1, faded);
        Assert.Equal(1, completed);
    }

    // MoveObjectTask moves a piece through the progress callback; ForceStop paths remove a keyed tween with Complete,
    // which must still jump to the end and run completion once.
    [Fact]
    public void DigitalRubyTweenMovesItsTargetAndCompletesOnce()
    {
        FreshEngine();
        var go = new GameObject("piece");
        int done = 0;
        go.Tween("move_1", Vector3.zero, new Vector3(10f, 0f, 0f), 1f, TweenScaleFunctions.Linear,
            t => go.transform.localPosition = t.CurrentValue, t => done++);
        EngineLoop.RunFrames(5, Dt);
        Assert.Equal(5f, go.transform.localPosition.x, 3);
        EngineLoop.RunFrames(10, Dt);
        Assert.Equal(10f, go.transform.localPosition.x, 3);
        Assert.Equal(1, done);

        int killed = 0;
        go.Tween("kill_1", Vector2.zero, Vector2.zero, 5f, TweenScaleFunctions.Linear, null, t => killed++);
        EngineLoop.RunFrames(2, Dt);
        TweenFactory.RemoveTweenKey("kill_1", TweenStopBehavior.Complete);
        EngineLoop.RunFrames(60, Dt);
        Assert.Equal(1, killed);
    }

    // The splash tips and the settings window read terms from the shipped source; the settings window offers three codes.
    [Fact]
    public void I2ReadsTermsFromTheShippedLanguageSource()
    {
        FreshEngine();
        Assert.Equal(new[] { "English", "Russian", "Chinese (Simplified)" }, LocalizationManager.GetAllLanguages());
        LocalizationManager.CurrentLanguageCode = "en";
        for (int i = 0; i < 14; i++) Assert.False(string.IsNullOrEmpty(LocalizationManager.GetTermTranslation("splash_screen_tip_" + i)));
        LocalizationManager.CurrentLanguageCode = "ru-RU";
        Assert.Equal("Russian", LocalizationManager.CurrentLanguage);
        Assert.Equal("Отключить", LocalizationManager.GetTermTranslation("settings_fb_disconnect"));
        string body = string.Format(LocalizationManager.GetTermTranslation("report_error_body"), "1.0", 7, "Android", "None", 12, "dev", "model");
        Assert.Contains("Устройство: model", body);
        Assert.Null(LocalizationManager.GetTermTranslation("no_such_term"));
        Assert.False(LocalizationManager.TryGetTranslation("no_such_term", out _));
        LocalizationManager.CurrentLanguageCode = "zh-CHS";
        Assert.Equal("断开", LocalizationManager.GetTermTranslation("settings_fb_disconnect"));
    }

    class Store : IStoreListener
    {
        public IStoreController controller; public PurchaseFailureReason? failed; public int processed;
        public void OnInitialized(IStoreController c, IExtensionProvider e) { controller = c; }
        public void OnInitializeFailed(InitializationFailureReason error) { }
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) { processed++; return PurchaseProcessingResult.Complete; }
        public void OnPurchaseFailed(Product p, PurchaseFailureReason r) { failed = r; }
    }

    // Billing stays unpaid: a purchase succeeds only after the test itself approves it.
    [Fact]
    public void StoreTakesNoPaymentUnlessATestApprovesIt()
    {
        FreshEngine();
        var store = new Store();
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct("coins_1", ProductType.Consumable, new IDs { { "sku_coins_1", "GooglePlay" } });
        UnityPurchasing.Initialize(store, builder);
        EngineLoop.RunFrames(1, Dt);
        Product product = store.controller.products.WithID("coins_1");
        store.controller.InitiatePurchase(product);
        EngineLoop.RunFrames(1, Dt);
        Assert.Equal(PurchaseFailureReason.PurchasingUnavailable, store.failed);
        Assert.Equal(0, store.processed);

        UnityPurchasing.ApproveForTest("coins_1");
        store.controller.InitiatePurchase(product);
        EngineLoop.RunFrames(1, Dt);
        Assert.Equal(1, store.processed);
        Assert.True(product.hasReceipt);
    }

    // ShareHelper (the game's share job) gets "not completed" back from the unreachable share service.
    [Fact]
    public void ShareHelperHearsTheShareFailed()
    {
        FreshEngine();
        var go = new GameObject("share");
        go.AddComponent<ShareSDK>();
        go.AddComponent<ShareHelper>();
        EngineLoop.RunFrames(1, Dt);
        ResponseState? state = null;
        ShareHelper.instance.Share(s => state = s);
        EngineLoop.RunFrames(1, Dt);
        Assert.Equal(ResponseState.Fail, state);
        Assert.Equal((int)ContentType.Image, ShareSDK.Shares[ShareSDK.Shares.Count - 1]["type"]);
    }
}
