using System.Linq;
using Game.Windows.UnityGui;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What a level offers in play, each from level_0001 (or the level after it) started in the town through the game's own
// buttons and windows: super pieces and their combo, the boosters, the start boosters, moves bought after a loss, hints
// and the match-3 tutorial.
[Collection("Engine")]
public class Match3PlayTests
{
    // Three moves that line up three pieces each, none of them red: level_0001 is lost.
    static Match3GameLostWindow LoseLevel()
    {
        for (int move = 0; move < 3; move++)
        {
            var (from, to, _) = Play.FindSwap(3, GameElementColor.Color.Red);
            Play.Swap(from, to);
        }
        // The level ends once the targets' counters catch up with what the moves took.
        var game = (GameController)GameControllerBase.Instance;
        for (int wait = 0; wait < 10 && game.State != GameController.GameState.FinishGame; wait++) Play.Frames(1);
        Assert.True(game.State == GameController.GameState.FinishGame && !game.IsLevelWin, "not lost: " + game.State + " won " + game.IsLevelWin + " moves " + game.TurnsLeftLogic
            + " counters caught up " + GameControllerBase.TargetController.AreVisualStatesUpdated());
        return Play.Shown<Match3GameLostWindow>();
    }

    static int Count<T>() => Enumerable.Range(0, 108).Count(i => Play.Cell(i / 12, i % 12).ElementView is T);

    // level_0001's column 6 holds blacks at rows 0, 1, 3 and 4 and a black beside the gap at (2, 5); above them a red and two
    // whites, which fall beside the whites at (1, 4) and (1, 5) with a white at (1, 7) to swap in.
    [Fact]
    public void FiveAndLMatchesMakeTheirSuperPiecesAndSwappingTheTwoBlowsUpBoth()
    {
        using (var play = new Play())
        {
            GameController game = Play.StartLevel();
            // Five in a column: the big lightning where the swap put the black, fallen to the bottom; the five pieces go.
            var five = new[] { (0, 6), (1, 6), (3, 6), (4, 6), (2, 5) }.Select(p => Play.Cell(p.Item1, p.Item2).ElementView).ToArray();
            Play.Swap(Play.Cell(2, 5), Play.Cell(2, 6));
            Assert.All(five, v => Assert.True(v.IsGameObjectDestroy));
            Assert.IsType<BigLightningHView>(Play.Cell(0, 6).ElementView);
            Assert.Equal(2, game.TurnsLeftLogic);

            // An L of whites around (1, 6): the fire ring there, on the lightning.
            var ell = new[] { (1, 4), (1, 5), (2, 6), (3, 6), (1, 7) }.Select(p => Play.Cell(p.Item1, p.Item2).ElementView).ToArray();
            Play.Swap(Play.Cell(1, 7), Play.Cell(1, 6));
            Assert.All(ell, v => Assert.True(v.IsGameObjectDestroy));
            Assert.IsType<FireRingView>(Play.Cell(1, 6).ElementView);

            // The two swapped: the lightning, now at (1, 6), clears its row and the block around it and sets off the ring at
            // (0, 6), which clears two cells each way in a cross three cells thick.
            var supers = new[] { Play.Cell(0, 6).ElementView, Play.Cell(1, 6).ElementView };
            var hit = Enumerable.Range(0, 108).Select(i => (r: i / 12, c: i % 12))
                .Where(p => p.r == 1 || (p.r <= 2 && p.c >= 5 && p.c <= 7) || (p.r == 0 && p.c >= 4 && p.c <= 8))
                .Select(p => Play.Cell(p.r, p.c).ElementView).ToArray();
            Play.Swap(Play.Cell(1, 6), Play.Cell(0, 6));
            Assert.All(supers, v => Assert.True(v.IsGameObjectDestroy));
            Assert.All(hit, v => Assert.True(v.IsGameObjectDestroy));
            Assert.Equal(0, game.TurnsLeftLogic);
            play.NoFaults();
        }
    }

    [Fact]
    public void HammerBoughtForCoinsBreaksAPieceAndTooFewCoinsOpenTheNoCoinsWindow()
    {
        using (var play = new Play())
        {
            GameController game = Play.StartLevel();
            var hammer = GameObject.Find("MatchGame/UI/BombBonus").GetComponent<BombBonus>();
            Assert.Equal(0, Game.State.player.BombBonusCount.Val);
            int coins = Game.State.player.PremiumCurrency.Val;
            // With none left the hammer's button opens the booster shop; each buy spends its price and gives one hammer,
            // which breaks the piece tapped without taking a move. The coins last for as many as they pay for.
            for (; coins >= 50; coins -= 50)
            {
                Play.Tap(hammer.GetComponent<Button>());
                var shop = Play.Shown<Match3BuyBonusesWindow>();
                Assert.Equal("50", Play.Part<Text>(shop, "m_BonusPriceLabel").text);
                Play.Tap(Play.Part<Button>(shop, "m_BuyButton"));
                Assert.False(Play.Open(shop));
                Assert.Equal(coins - 50, Game.State.player.PremiumCurrency.Val);
                Assert.Equal(1, Game.State.player.BombBonusCount.Val);
                Assert.Equal("1", Play.Part<Text>(hammer, "m_countText").text);

                Play.Tap(hammer.GetComponent<Button>());
                GameElementBaseView piece = Play.Cell(6, 11).ElementView;
                Play.Cell(6, 11).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
                Play.Settle();
                Assert.True(piece.IsGameObjectDestroy);
                Assert.Equal(0, Game.State.player.BombBonusCount.Val);
                Assert.Equal(3, game.TurnsLeftLogic);
            }

            // Too few coins: the shop gives way to the no-coins window, which shows what is missing; nothing is spent.
            Play.Tap(hammer.GetComponent<Button>());
            var last = Play.Shown<Match3BuyBonusesWindow>();
            Play.Tap(Play.Part<Button>(last, "m_BuyButton"));
            Assert.False(Play.Open(last));
            var noCoins = Play.Shown<Map.Store.NoCoins>();
            Assert.Equal((50 - coins).ToString(), Play.Part<Text>(noCoins, "m_notEnoughCoins").text);
            Assert.Equal(coins, Game.State.player.PremiumCurrency.Val);
            Assert.Equal(0, Game.State.player.BombBonusCount.Val);
            Play.Tap(noCoins.CloseButton);
            Assert.True(Play.Open(last));   // back to the shop the cycle started from
            Play.Tap(Play.Part<UnityUISimpleButton>(last, "m_CloseButton"));

            // The swap booster: the game gives it no count (SwapBonus reads none from the state and no code adds any), so
            // its button opens the shop as well, on the hammer (the only booster the shop maps).
            Play.Tap(GameObject.Find("MatchGame/UI/SwapBonus").GetComponent<Button>());
            Assert.True(Play.Open(last));
            Assert.Equal("1", Play.Part<Text>(last, "m_BonusCountLabel").text);
            play.NoFaults();
        }
    }

    [Fact]
    public void StartBoosterBoughtInTheTaskWindowIsPlacedOnTheFieldAndTheLastLifesReplayOffersIt()
    {
        using (var play = new Play())
        {
            // The first start booster (two lightnings) has none in stock: its button opens the shop, whose buy returns to
            // the task window with the booster chosen; the level starts with a lightning of each way on the field.
            int coins = Game.State.player.PremiumCurrency.Val;
            var task = Play.OpenLevel();
            Match3StartingBonusItemView lightnings = task.m_IntroductoryBonuses[0];
            Assert.True(lightnings.m_AddBadge.gameObject.activeInHierarchy);
            Play.Tap(lightnings.m_BonusButton);
            Play.Tap(Play.Part<Button>(Play.Shown<Match3BuyBonusesWindow>(), "m_BuyButton"));
            Assert.Equal(coins - 50, Game.State.player.PremiumCurrency.Val);
            Assert.True(Play.Open(task));
            Assert.True(lightnings.m_ActiveBadge.gameObject.activeInHierarchy);
            Play.Tap(Play.Part<UnityUISimpleButton>(task, "m_okBtn"));
            var game = (GameController)GameControllerBase.Instance;
            Assert.Equal(GameController.GameState.Playing, game.State);
            Assert.Equal(1, Count<BigLightningHView>());
            Assert.Equal(1, Count<BigLightningVView>());

            // Lost and replayed from the lost-life window: each try costs a life; on the last one the replay offers the
            // booster again, for coins as none is left, and the level starts again with it.
            for (int lives = 4; ; lives--)
            {
                Play.Tap(Play.Part<UnityUISimpleButton>(LoseLevel(), "m_closeButton"));
                Assert.Equal(lives, Game.State.player.energyState.GetCurrentEnergy());
                Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<LostLiveWindow>(), "m_replayButton"));
                Play.Frames(1);
                if (lives == 1) break;
                Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Match3GameTaskWindow>(), "m_okBtn"));
            }
            Assert.Equal(0, Game.State.player.FirstStartingBonusCount.Val);
            var offer = Play.Shown<Match3UseIntroBonusOnReplayWindow>();
            Assert.Equal("50", Play.Part<Text>(offer, "m_BuyBonusCostText").text);
            Play.Tap(Play.Part<UnityUISimpleButton>(offer, "m_BuyBonusButton"));
            Assert.Equal(coins - 100, Game.State.player.PremiumCurrency.Val);
            task = Play.Shown<Match3GameTaskWindow>();
            Assert.True(task.m_IntroductoryBonuses[0].m_ActiveBadge.gameObject.activeInHierarchy);
            Play.Tap(Play.Part<UnityUISimpleButton>(task, "m_okBtn"));
            Assert.Equal(1, Count<BigLightningHView>());
            Assert.Equal(1, Count<BigLightningVView>());
            play.NoFaults();
        }
    }

    [Fact]
    public void StarStartBoosterBoughtInTheTaskWindowFliesToTheFieldOnOneTapOfPlay()
    {
        using (var play = new Play())
        {
            var task = Play.OpenLevel();
            Play.Tap(task.m_IntroductoryBonuses[1].m_BonusButton);
            Play.Tap(Play.Part<Button>(Play.Shown<Match3BuyBonusesWindow>(), "m_BuyButton"));
            Play.Tap(Play.Part<UnityUISimpleButton>(task, "m_okBtn"));
            // The level plays once the star has flown to its cell.
            var game = (GameController)GameControllerBase.Instance;
            for (int wait = 0; wait < 10 && game.State != GameController.GameState.Playing; wait++) Play.Frames(1);
            Assert.Equal(GameController.GameState.Playing, game.State);
            Assert.Equal(1, Count<BonusStarElementView>());
            play.NoFaults();
        }
    }

    [Fact]
    public void LostLevelGoesOnWithMovesBoughtForCoinsAndOffersNoAd()
    {
        using (var play = new Play())
        {
            GameController game = Play.StartLevel();
            int coins = Game.State.player.PremiumCurrency.Val;
            Match3GameLostWindow lost = LoseLevel();
            Assert.Equal(GameController.GameState.FinishGame, game.State);
            // The window hides its ad offer each time it shows, so the ad stand-in is never asked.
            Assert.False(Play.Part<UnityUISimpleButton>(lost, "m_addStepsViewAd").gameObject.activeInHierarchy);
            // Five moves at 18 coins each.
            Assert.Equal("90", Play.Part<Text>(lost, "m_addStepsCostText").text);
            Play.Tap(Play.Part<UnityUISimpleButton>(lost, "m_addStepsButton"));
            Assert.False(Play.Open(lost));
            Assert.Equal(coins - 90, Game.State.player.PremiumCurrency.Val);
            Assert.Equal(5, game.TurnsLeftLogic);
            Assert.Equal(GameController.GameState.Playing, game.State);

            var (from, to, three) = Play.FindSwap(3, GameElementColor.Color.Red);
            Play.Swap(from, to);
            Assert.All(three, v => Assert.True(v.IsGameObjectDestroy));
            Assert.Equal(4, game.TurnsLeftLogic);
            play.NoFaults();
        }
    }

    // level_0001 won, the reward window's next level is the second quest's, level_0002, whose file holds the tutorial's
    // first step in two parts: a dialog that waits for a tap, then the swap it shows, (1, 2) down to (0, 2).
    [Fact]
    public void IdlePlayerIsShownAPossibleMatchAndTheNextLevelRunsItsTutorial()
    {
        using (var play = new Play())
        {
            GameController game = Play.StartLevel();
            // The helper shows a possible match after five seconds of play without a move (one has gone by the play tap).
            var helper = GameControllerBase.MatchHelperController;
            Play.Frames(3.5f);
            Assert.Null(Play.Part<HintEffect>(helper, "m_hintEffect"));
            Play.Frames(1);
            Assert.NotNull(Play.Part<HintEffect>(helper, "m_hintEffect"));
            var hint = Play.Part<PossibleMatch>(helper, "m_possibleMatch");
            var shown = hint.BaseCells.Append(hint.PossibleCell).Select(c => c.ElementView).ToArray();
            Play.Swap(hint.PossibleCell, hint.MissingCell);
            // The hinted move matches the moved piece with at least two of the pieces shown: the hint shows every piece of its
            // colour in line around the gap, where the match takes one known shape (of two beside the gap, two above and one below, the L of five).
            Assert.True(shown.Last().IsGameObjectDestroy);
            Assert.True(shown.Distinct().Count(v => v.IsGameObjectDestroy) >= 3);

            Play.Swap(Play.Cell(0, 2), Play.Cell(0, 3));
            Assert.True(game.IsLevelWin);
            Play.Tap(Play.Shown<Game.Windows.UnityGui.Currency.GameCompleteUnityUI>().CloseButton);
            Play.Settle();
            Play.Tap(Play.Shown<uGui.M3.M3RewardGameWindow>().transform.Find("NextLevel").GetComponent<Button>());
            Play.Frames(2);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Match3GameTaskWindow>(), "m_okBtn"));
            Assert.Equal("level_0002", game.m_levelID);

            var dialog = Play.Shown<TutorialDialogBox>();
            Assert.Equal("Line up three pieces of one colour to clear them.", Play.Part<Text>(dialog, "m_messageText").text);
            GameElementBaseView blue = Play.Cell(1, 2).ElementView;
            Play.Swap(Play.Cell(1, 2), Play.Cell(0, 2));
            Assert.Same(blue, Play.Cell(1, 2).ElementView);   // no move while the dialog waits
            Play.Tap(GameObject.Find("MatchGame/Tutorial/m_clickableBcg").GetComponent<Button>());
            Assert.Equal("Swap these two pieces.", Play.Part<Text>(dialog, "m_messageText").text);
            Play.Swap(Play.Cell(1, 2), Play.Cell(0, 2));
            Assert.True(blue.IsGameObjectDestroy);
            Assert.False(Play.Open(dialog));
            Assert.False(GameControllerBase.TutorialController.IsActivate);
            Assert.Equal(4, game.TurnsLeftLogic);
            play.NoFaults();
        }
    }
}
