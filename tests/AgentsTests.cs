/*
 * Drives the whole game through Play.Main, GameHost and EngineHost, and checks the agent slots'
 * economy against values recomputed from the slot's own settings. Each test starts a fresh game,
 * takes one slot's runner, then sets player data or investment levels directly or clicks the
 * agent's buttons. It advances simulated time in 0.1 s steps and compares the resulting likes,
 * coins and rates. Expected earnings are built from PerLevel, so the cat and clothes boosts in
 * effect are part of every expectation.
 */
using System;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Agents earn likes; slots are unlocked and invested in with coins; taps add likes.
public class AgentsTests
{
    /// <summary>
    /// Starts a fresh game and returns the economy runner at the given slot index of GameService.
    /// </summary>
    static SlotEconomyRunner Start(int slot)
    {
        Play.Main();
        return GameHost.Resolve<GameService>().EconomyRunners[slot];
    }

    /// <summary>
    /// Reads the current value of an observable by subscribing and disposing at once; it returns
    /// default(T) unless the source emits during Subscribe.
    /// </summary>
    static T Now<T>(IObservable<T> s) { T v = default; s.Subscribe(x => v = x).Dispose(); return v; }

    // Likes a second of one level of the slot, with the boosts of the cat and the clothes.
    static double PerLevel(SlotEconomyRunner r) => r.Economy.initialProfit.ToDouble() / r.Economy.initialTime
        * GameHost.Resolve<CatAdRunner>().CatProfitMultiplier.Value * GameHost.Resolve<ClothStarsService>().TotalLikeboostMultiplier.Value;

    /// <summary>
    /// Relative tolerance of one part in a million, so rounding from BigDouble and float
    /// multipliers does not fail exact comparisons.
    /// </summary>
    static void Near(double expected, BigDouble actual) => Assert.InRange(actual.ToDouble(), expected * 0.999999, expected * 1.000001);

    /// <summary>
    /// Clicks the first Button under the container; the true argument finds it even on an inactive
    /// child.
    /// </summary>
    static void Click(Transform container) => EngineHost.Click(container.GetComponentInChildren<Button>(true).gameObject);

    [Fact]
    public void UnlockedAndInvestedAgentsEarnLikesAndTapsAddLikes()
    {
        var r = Start(1);
        var player = GameHost.Resolve<PlayerData>();
        var game = GameHost.Resolve<GameService>();
        var settings = GameHost.Resolve<GameSettings>();
        var tapping = GameHost.Resolve<TappingService>();
        // Tutorials are skipped before any click or tap below.
        GameHost.Resolve<TutorialService>().SkipAllTutorials();
        var agent = GameHost.Find<AgentInstantiator>().GetComponentsInChildren<AgentManager>(true).First();

        // One coin short of the unlock price: the click must neither unlock the slot nor spend
        // anything.
        player.Coins.Value = r.UnlockPrice - 1;
        Click(agent.UnlockContainer);
        Assert.Equal(0L, r.myState.InvestmentLevel.Value);
        Assert.Equal(r.UnlockPrice - 1, player.Coins.Value);

        BigDouble likes = player.PrestigeLikes.Value;
        // With no agent earning yet, one tap gives exactly MinimumLikesPerTap and raises the
        // tapping intensity.
        EngineHost.QueueTap(Vector2.zero);
        EngineHost.Step(0.1f);
        Assert.Equal(likes + settings.MinimumLikesPerTap, player.PrestigeLikes.Value);
        Assert.True(tapping.TappingIntensity.Value > 0f);

        // The unlock click takes the slot to level 1 and each invest click adds one, hence level 3
        // after two invests; the second price is the first times investCostMultiplier.
        player.Coins.Value = 100;
        Click(agent.UnlockContainer);
        BigDouble first = r.CurrentInvestPrice.Value, second = first * r.Economy.investCostMultiplier;
        // The invest button shows the first price formatted by BigString with 2 decimals.
        Assert.Equal(BigString.ToString(first, 2), agent.InvestContainer.GetComponentInChildren<Text>(true).text);
        Click(agent.InvestContainer);
        Click(agent.InvestContainer);
        Assert.Equal(3L, r.myState.InvestmentLevel.Value);
        Near((100 - r.UnlockPrice - first - second).ToDouble(), player.Coins.Value);

        player.Followers.Value = 50;
        EngineHost.Run(2f, 0.1f);
        // Three levels' earnings scaled by the followers: with 50 followers and a base percentage
        // p, the factor is 1 + 50 × p / 100, for example 1.5 when p is 1.
        double eps = 3 * PerLevel(r) * (1 + 50 * settings.PrestigeProfitMultiplierBasePercentage / 100);
        Near(eps, game.TotalEarningsPerSecond.Value);
        // After 2 s without taps the intensity has decayed back to 0.
        Assert.Equal(0f, tapping.TappingIntensity.Value);
        // Viewers are the followers plus at least 3, or five times the earnings a second when that
        // is larger.
        Near(player.Followers.Value + Math.Max(3, 5 * eps), game.Viewers.Value);
        Assert.Single(GameHost.Find<BackdropController>().transform.Find("BG_" + player.Location.Value).GetComponentsInChildren<OtherAvatarController>());

        likes = player.PrestigeLikes.Value;
        BigDouble buffered = player.BufferedLikes.Value;
        EngineHost.Run(60f, 0.1f);
        // Sixty seconds of running add 60 × eps likes to both totals, within a tenth of a second's
        // earnings either way.
        Assert.InRange((player.PrestigeLikes.Value - likes).ToDouble(), 59.9 * eps, 60.1 * eps);
        Assert.InRange((player.BufferedLikes.Value - buffered).ToDouble(), 59.9 * eps, 60.1 * eps);

        likes = player.PrestigeLikes.Value;
        EngineHost.QueueTap(Vector2.zero);
        EngineHost.Step(0.1f);
        // A tap pays the larger of MinimumLikesPerTap and TappingLPSMultiplier × eps; the 0.1 s
        // step adds its own idle earnings on top.
        Near(Math.Max(settings.MinimumLikesPerTap, settings.TappingLPSMultiplier * eps) + 0.1 * eps, player.PrestigeLikes.Value - likes);
    }

    // Milestones (every slot's column of initial_milestones, then milestonecycle every
    // MilestoneCycleInterval levels from the last initial level) multiply profit and cycle time.
    [Theory]
    [InlineData(24, 1, 1f)]
    [InlineData(25, 1, 0.5f)]
    [InlineData(400, 24, 0.125f)]
    public void MilestonesMultiplyProfitAndCutTime(long level, float profit, float time)
    {
        // Expected earnings are level × profit ÷ time × PerLevel; at level 400 that is 400 × 24 ÷
        // 0.125 = 76800 levels' worth.
        var r = Start(2);
        r.myState.InvestmentLevel.Value = level;
        Assert.Equal(profit, Now(r.MilestoneProfitMultiplier));
        Assert.Equal(time, Now(r.MilestoneTimeMultiplier));
        Near(level * profit / time * PerLevel(r), r.EarningsPerSecond.Value);
    }

    // Coin upgrades of slot 0 boost every slot, the others their own slot; a cycle cut below
    // MinimumCycleLength stays at that length and pays the rest as profit.
    [Theory]
    [InlineData(1, 2, 1, 1f)]
    [InlineData(10, 2, 9, 0.5f)]
    [InlineData(18, 1, 144, 0.03125f)]
    public void CoinUpgradesBoostTheirSlotOrEverySlot(int upgrades, int slot, double profit, float cut)
    {
        var r = Start(slot);
        r.myState.InvestmentLevel.Value = 1;
        GameHost.Resolve<PlayerData>().CoinUpgrades.Value = upgrades;
        Near(profit, Now(r.ProfitMultiplier));
        // The time multiplier cannot go below MinimumCycleLength ÷ initialTime, yet earnings still
        // use the full cut: with 18 upgrades, 144 ÷ 0.03125 = 4608 × PerLevel.
        float floor = SlotEconomyRunner.MinimumCycleLength / r.Economy.initialTime;
        Assert.Equal(Mathf.Max(cut, floor), Now(r.TimeMultiplier), 5);
        Near(profit / cut * PerLevel(r), r.EarningsPerSecond.Value);
    }

    [Theory]
    [InlineData(1, 0)]
    [InlineData(8, 25)]
    public void InvestPriceGrowsByTheCostMultiplierEachLevel(int slot, long level)
    {
        // Before any investment the next price shown is the unlock price; after it, the invest
        // price.
        var r = Start(slot);
        Assert.Equal(r.UnlockPrice, Now(r.CurrentUnlockOrInvestPrice));
        r.myState.InvestmentLevel.Value = level;
        // Price at level n is investInitialCost × investCostMultiplier^n, for example the
        // multiplier to the 25th power at level 25.
        Near(r.Economy.investInitialCost.ToDouble() * Math.Pow(r.Economy.investCostMultiplier, level), r.CurrentInvestPrice.Value);
        if (level > 0) Assert.Equal(r.CurrentInvestPrice.Value, Now(r.CurrentUnlockOrInvestPrice));
    }
}
