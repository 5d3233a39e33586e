using System;
using System.Linq;
using Adapters;
using Game;
using Game.Windows.UnityGui;
using Game.Windows.UnityGui.Currency;
using MatchGame;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jobs of lives, coins, dust, ads, the daily bonus, coupons and gifts from the host's start through the HUD's buttons
// and the windows they open, with the publisher SDK's and the server's stand-ins.
[Collection("Engine")]
public class EconomyJobTests
{
    static UguiHud Hud => Map.Map.Instance.m_HUD;

    // A press of a button the editor wires (its click event), then a second of play.
    static void Press(GameObject button)
    {
        Assert.True(button.activeInHierarchy, button.name + " is not on the screen");
        button.GetComponent<Button>().onClick.Invoke();
        Play.Frames(1);
    }

    // Play until done answers true (an answer of the server stand-in has come), within a few seconds.
    static bool Until(Func<bool> done)
    {
        var deadline = DateTime.UtcNow.AddSeconds(5);
        EngineLoop.Run(() => done() || DateTime.UtcNow > deadline);
        return done();
    }

    // The message line the game shows (RenvevoManagerHint).
    static bool Hinted(string message)
    {
        return Until(() => GameObject.Find("RenvevoManagerHint").GetComponentsInChildren<Text>(true).Any(t => t.text == message));
    }

    static int Coins => State.player.PremiumCurrency.Val;
    static int Dust => State.player.GameCurrency.Val;

    [Fact]
    public void LifeButtonsOpenTheFullOrTheRegeneratingLivesWindowAndARefillCostsCoins()
    {
        using (var play = new Play())
        {
            Play.Tap(Hud.m_LifeButton);
            var full = Play.Shown<HealthCompleteWindow>();
            Play.Tap(Play.Part<UnityUISimpleButton>(full, "m_CloseButton"));
            Assert.False(full.isActiveAndEnabled);

            // A level left after a move costs a life: the life buttons open the regenerating window, its timer running.
            Play.StartLevel();
            var (from, to, _) = Play.FindSwap(3, GameElementColor.Color.Red);
            Play.Swap(from, to);
            GameObject.Find("MatchGame/UI/SettingsButton").GetComponent<Button>().onClick.Invoke();
            Play.Frames(1);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<ExitWindow>(), "m_exitAfterActionButton"));
            Play.Frames(2);
            Assert.Equal(4, State.player.energyState.GetCurrentEnergy());
            Play.Tap(Hud.m_LifePlusButton);
            var regenerating = Play.Shown<LifesUnityUI>();
            string time = Play.Part<Text>(regenerating, "m_timerText").text;
            Play.Frames(2);
            Assert.Matches("^00:2[45]:[0-5][0-9]$", time);
            Assert.NotEqual(time, Play.Part<Text>(regenerating, "m_timerText").text);
            Assert.Equal("18", Play.Part<Text>(regenerating, "m_speedUpButtonText").text);   // one life's refill

            // The offer beside it: its buy goes to the publisher SDK, which does not take the payment.
            int coins = Coins;
            var offer = regenerating.GetComponentInChildren<IAPSideInfoUnityUI>();
            Assert.Equal("100 Coins", Play.Part<Text>(offer, "title").text);
            Play.Tap(Play.Part<UnityUISimpleButton>(offer, "m_IAPButton"));
            Assert.Equal("coins_small", RenvevoAdapter.instance.lastPaymentItem.id);
            Assert.Equal(coins, Coins);

            // The refill: the missing life for its coins, and the window gives way to the full one.
            Play.Tap(Play.Part<UnityUISimpleButton>(regenerating, "m_speedUpButton"));
            Play.Frames(1);
            Assert.Equal(5, State.player.energyState.GetCurrentEnergy());
            Assert.Equal(coins - 18, Coins);
            Assert.False(regenerating.isActiveAndEnabled);
            Play.Shown<HealthCompleteWindow>();
            play.NoFaults();
        }
    }

    // The rules the lives rest on: each spent life comes back after 1500 s, up to five; infinite lives cost none and leave
    // the lives full when they end.
    [Fact]
    public void LivesComeBackOneEach1500SecondsUpToFiveAndInfiniteLivesCostNone()
    {
        using (var play = new Play(pastTutorials: false))
        {
            EnergyState energy = State.player.energyState;
            SaveDataAtapter.ChangeGameLife(1);   // as a level's first move does
            SaveDataAtapter.ChangeGameLife(1);
            Assert.Equal(3, energy.GetCurrentEnergy());
            Assert.InRange(energy.TimeLeftForFullEnergy, 2 * Game.GameConfig.LifeRestoreTime - 1, 2 * Game.GameConfig.LifeRestoreTime);
            EngineLoop.RunFrames(16, 100f);   // 1600 s: one life back, 100 s into the next
            Assert.Equal(4, energy.GetCurrentEnergy());
            EngineLoop.RunFrames(40, 100f);
            Assert.True(energy.IsEnergyFull);

            SaveDataAtapter.ChangeGameLife(5);
            Assert.True(energy.IsEnergyOver());
            energy.OnEnergyInfinity(600);   // as a reward of infinite lives does
            SaveDataAtapter.ChangeGameLife(1);
            Assert.Equal(Game.GameConfig.MaxLifeCount, energy.GetCurrentEnergy());
            EngineLoop.RunFrames(7, 100f);   // past the 600 s
            Assert.False(energy.IsEnergyInfinity);
            Assert.Equal(Game.GameConfig.MaxLifeCount, energy.GetCurrentEnergy());
            play.NoFaults();
        }
    }

    [Fact]
    public void CoinShopListsTheConfiguredProductsAndAnUnpaidBuyGivesNoCoinsNorDoesTheOrderCheckAtTheNextStart()
    {
        using (var play = new Play())
        {
            Play.Tap(Hud.m_CoinsButton);
            var shop = Play.Shown<CoinsUnityUI>();
            Assert.Equal(new[] { "100 Coins", "Coin Pack: 300 Coins and 2 Boosters" }, shop.Items.Select(i => i.Title.text));
            Assert.Equal(new[] { "¥6", "¥18" }, shop.Items.Select(i => i.Cost.text));

            // A buy: the publisher SDK is asked for the product's payment and answers that it is not paid.
            int coins = Coins;
            Play.Tap(shop.Items[0].AcceptButton);
            Assert.Equal("coins_small", RenvevoAdapter.instance.lastPaymentItem.id);
            Assert.Equal("pay", AndroidJavaObject.Calls.Last(c => c.ClassName == "currentActivity" && c.Member != "sendKVEvent").Member);
            Assert.Null(GameObject.Find("RenvevoManagerHint/Block"));   // the wait for the payment is over
            Assert.Equal(coins, Coins);
            Assert.Empty(RenvevoAdapter.instance.userBehaviorInfo.uncheckPayOrders);
            Assert.True(shop.isActiveAndEnabled);

            // The player leaves while paying: the order's number is kept unchecked; on a channel that checks orders the next
            // start checks it, and it is not paid either.
            shop.Items[1].AcceptButton.GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            string order = RenvevoAdapter.instance.userBehaviorInfo.uncheckPayOrders.Single().orderNo;
            Application.Quit();
            AndroidJavaObject.Answers["getSdkChannel"] = "huawei";
            play.Boot();
            Play.Frames(1);
            Assert.Contains(AndroidJavaObject.Calls, c => c.Member == "checkPay" && (string)c.Args[0] == order);
            Assert.Equal(coins, Coins);
            Assert.True(RenvevoAdapter.instance.completePopupTask);
            play.NoFaults();
        }
    }

    // The start-up popups of a player past level 13: the daily bonus, then an offer; the HUD's offer buttons; the reward
    // window used again for a coupon.
    [Fact]
    public void StartPopupsGiveTheDaysBonusOnceAndOfferAProductThatTheHudButtonsOfferToo()
    {
        using (var play = new Play(levelsWon: 13, server: "{\"coupons\":{\"SPRING50\":{\"coin_icon\":50,\"dust_icon\":20}}}"))
        {
            var daily = Play.Shown<DailyBonusUnityUI>();
            Assert.Equal("第1天", Play.Part<Text>(daily, "describe").text);
            Assert.False(Play.Part<UnityUISimpleButton>(daily, "m_adsRewardButton").gameObject.activeSelf);   // no ad for double
            int dust = Dust;
            Play.Tap(Play.Part<UnityUISimpleButton>(daily, "m_rewardButton"));
            Play.Frames(1);
            var chest = Play.Shown<CommonRewardWindow>();
            Assert.Equal("签到奖励", Play.Part<Text>(chest, "ChestLabel").text);
            Assert.Equal(dust, Dust);
            Press(Play.Part<GameObject>(chest, "GetRewardButton"));
            Assert.Equal(dust + 100, Dust);   // the first day's
            Assert.Equal(2, RenvevoAdapter.instance.userBehaviorInfo.dailyBonusIndex);

            // The offer that follows: the first of its chain; a buy is not paid.
            Play.Frames(1);
            var offer = Play.Shown<CoinsIconUnityUI>();
            Assert.Equal("100 Coins", Play.Part<Text>(offer, "title").text);
            int coins = Coins;
            Play.Tap(Play.Part<UnityUISimpleButton>(offer, "m_iapButton"));
            Assert.Equal("coins_small", RenvevoAdapter.instance.lastPaymentItem.id);
            Assert.Equal(coins, Coins);
            Play.Tap(offer.CloseButton);
            Play.Frames(1);
            Assert.True(RenvevoAdapter.instance.completePopupTask);

            // The HUD's two offer buttons: the first product of each one's chain, opening its details.
            var buttons = Hud.RootDynamicButtons.GetComponentsInChildren<IAPHudButton>();
            Assert.Equal(new[] { "100 Coins", "100 Coins" }, buttons.Select(b => b.m_IAPButton_title.text));
            Play.Tap(buttons[1].m_IAPButton);
            Assert.Equal("100 Coins", Play.Part<Text>(Play.Shown<CoinsIconUnityUI>(), "title").text);
            Play.Tap(Play.Shown<CoinsIconUnityUI>().CloseButton);
            Play.Frames(1);

            // The reward window shows a coupon's reward next: taking it gives nothing more, the day's bonus included.
            Play.Tap(Hud.m_SettingsButton);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<SettingsButtonsWindow>(), "m_licenseAgreementButton"));
            var coupon = Play.Shown<CouponUnityUI>();
            Play.Part<InputField>(coupon, "inputField").text = "SPRING50";
            Play.Tap(Play.Part<UnityUISimpleButton>(coupon, "m_drawButton"));
            Assert.True(Until(() => Play.Part<GameObject>(chest, "GetRewardButton").activeSelf));
            Assert.Equal(dust + 120, Dust);
            Press(Play.Part<GameObject>(chest, "GetRewardButton"));
            Assert.Equal(dust + 120, Dust);

            // The day's bonus is given once: the next start offers the product again but no bonus.
            Application.Quit();
            play.Boot();
            Play.Frames(1);
            Assert.Null(UnityEngine.Object.FindObjectOfType<DailyBonusUnityUI>());
            Play.Shown<CoinsIconUnityUI>();
            Assert.Equal(dust + 120, Dust);
            play.NoFaults();
        }
    }

    // The daily bonus's cycle: day 7 is followed by day 1; a start the next day goes on with the days, one after a day
    // missed starts them again.
    [Fact]
    public void DailyBonusCycleWrapsAfterDaySevenAndStartsAgainAfterADayMissed()
    {
        using (var play = new Play(pastTutorials: false))
        {
            RenvevoAdapter sdk = RenvevoAdapter.instance;
            for (int day = 1; day <= 7; day++) sdk.GetDailyBonusSuccess();   // as the bonus window does with each day's
            Assert.Equal(1, sdk.userBehaviorInfo.dailyBonusIndex);
            DateTime now = ResourceLoadHelper.GetStandardTime();
            foreach (int gap in new[] { 1, 3 })
            {
                sdk.GetDailyBonusSuccess();
                sdk.userBehaviorInfo.lastDailyBonusTime = now.AddDays(-gap).ToString();
                State.current.UserBehaviorInfo = JsonConvert.SerializeObject(sdk.userBehaviorInfo);
                Application.Quit();
                play.Boot();
                sdk = RenvevoAdapter.instance;
                Assert.False(sdk.userBehaviorInfo.getDailyBonus);
                Assert.Equal(gap == 1 ? 2 : 1, sdk.userBehaviorInfo.dailyBonusIndex);
            }
        }
    }

    [Fact]
    public void DustShopSellsMagicDustForCoinsAndTooFewCoinsOpenTheNoCoinsWindow()
    {
        using (var play = new Play(levelsWon: 13))   // the dust counter shows from level 7 on
        {
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<DailyBonusUnityUI>(), "m_closeButton"));
            int coins = Coins, dust = Dust;
            for (int buy = 1; buy <= 3; buy++)
            {
                Play.Tap(Hud.m_DustAreaButton);
                var shop = Play.Shown<Game.Windows.UnityGui.Currency.MagicDustUnityUI>();
                var items = shop.ScrollContent.GetComponentsInChildren<MagicDustItemUnityUI>();
                Assert.Equal(new[] { "10", "45", "80" }, items.Select(i => i.Cost.text));
                Play.Tap(items[2].BuyButton);
                Assert.Equal(coins - 80 * buy, Coins);
                Assert.Equal(dust + 1000 * buy, Dust);
            }

            // 60 coins left: the fourth is 20 short, which the no-coins window shows; its button opens the coin shop, whose
            // close goes back to the dust shop.
            Play.Tap(Hud.m_DustAreaButton);
            Play.Tap(Play.Shown<Game.Windows.UnityGui.Currency.MagicDustUnityUI>().ScrollContent.GetComponentsInChildren<MagicDustItemUnityUI>()[2].BuyButton);
            Assert.Equal(coins - 240, Coins);
            var noCoins = Play.Shown<Map.Store.NoCoins>();
            Assert.Equal("20", Play.Part<Text>(noCoins, "m_notEnoughCoins").text);
            Play.Tap(noCoins.BuyButton);
            Play.Tap(Play.Shown<CoinsUnityUI>().CloseButton);
            Play.Shown<Game.Windows.UnityGui.Currency.MagicDustUnityUI>();
            Assert.Equal(dust + 3000, Dust);
            play.NoFaults();
        }
    }

    [Fact]
    public void NoButtonOffersARewardedAdSoNoneIsAskedFor()
    {
        using (var play = new Play())
        {
            Assert.False(Hud.m_RewardAdsButton.gameObject.activeInHierarchy);
            // A level lost: its window offers more moves for coins only.
            Play.StartLevel();
            for (int move = 0; move < 3; move++)
            {
                var (from, to, _) = Play.FindSwap(3, GameElementColor.Color.Red);
                Play.Swap(from, to);
            }
            var lost = Play.Shown<Match3GameLostWindow>();
            Assert.False(Play.Part<UnityUISimpleButton>(lost, "m_addStepsViewAd").gameObject.activeInHierarchy);
            Assert.True(Play.Part<UnityUISimpleButton>(lost, "m_addStepsButton").gameObject.activeInHierarchy);
            Assert.Empty(Polymer.PolyBaseApi.ShowRequests);
            Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Member == "ShowVideoAd");
            play.NoFaults();
        }
    }

    [Fact]
    public void CouponFromTheSettingsIsCheckedByTheServerAndOnlyAStoredCodeGivesItsReward()
    {
        using (var play = new Play(server: "{\"coupons\":{\"SPRING50\":{\"coin_icon\":50,\"dust_icon\":20}}}"))
        {
            Play.Tap(Hud.m_SettingsButton);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<SettingsButtonsWindow>(), "m_licenseAgreementButton"));
            var coupon = Play.Shown<CouponUnityUI>();
            var code = Play.Part<InputField>(coupon, "inputField");
            var draw = Play.Part<UnityUISimpleButton>(coupon, "m_drawButton");
            int coins = Coins, dust = Dust;

            Play.Tap(draw);
            Assert.True(Hinted("兑换码不能为空"));   // an empty code: asked for one, nothing sent
            code.text = "NOSUCHCODE";
            Play.Tap(draw);
            Assert.True(Hinted("兑换码无效"));   // the server knows no such code
            Assert.Equal(coins, Coins);
            Assert.True(coupon.isActiveAndEnabled);

            // A stored code gives its reward at once; the reward window shows it and gives nothing more.
            code.text = "SPRING50";
            Play.Tap(draw);
            Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<CommonRewardWindow>() is CommonRewardWindow shown
                && Play.Part<GameObject>(shown, "GetRewardButton").activeSelf));
            Assert.Equal((coins + 50, dust + 20), (Coins, Dust));
            var chest = Play.Shown<CommonRewardWindow>();
            Assert.Equal("兑换成功", Play.Part<Text>(chest, "ChestLabel").text);
            Press(Play.Part<GameObject>(chest, "GetRewardButton"));
            Assert.Equal((coins + 50, dust + 20), (Coins, Dust));
            Assert.Equal(2, play.GameServer.Requests.Count(r => r.StartsWith("get_gift_info?")));
            play.NoFaults();
        }
    }

    [Fact]
    public void GiftStoredOnTheServerReachesTheMailOnceAndTakingItGivesIt()
    {
        using (var play = new Play(server: "{\"gifts\":[{\"bonus_type\":\"premium currency\",\"bonus_count\":30,\"create_bonus_at\":\"2024-05-01 10:00:00\"}]}"))
        {
            // Taken on the server at the first start, so the second gets it no more.
            Assert.Single(State.player.GameMails.Mails);
            int coins = Coins;
            Play.Tap(Hud.m_MailsButton);
            var mail = Play.Shown<MailsWindow>();
            Assert.EndsWith(":30", Play.Part<Text>(mail, "_addBonusText").text);
            Press(mail.transform.Find("Ok").gameObject);
            Assert.Equal(coins + 30, Coins);
            Assert.Empty(State.player.GameMails.Mails);
            Assert.False(Hud.m_MailsButton.gameObject.activeSelf);
            Assert.False(mail.isActiveAndEnabled);
            play.NoFaults();
        }
    }
}
