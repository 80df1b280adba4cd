/*
 * Builds one SlotEconomyRunner per agent slot during injection and folds their reactive values
 * into game-wide totals such as earnings per second, unlocked agents and viewers. Zenject runs the
 * [Inject] method Init first and Initialize later, which wires the start-up subscriptions.
 * Currency enters through the AddFunds methods and leaves through the buy helpers, which publish
 * each payment on Spend. The idle and prestige formulas read the current totals and player data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Big;
using DG.Tweening;
using UnityEngine.Purchasing;
using UniRx;
using TinyLife;
using System.Timers;

public class GameService : IInitializable
{
    [Inject]
    public GameSettings settings;

    [Inject] public PlayerData Player;
    [Inject] private Economies economies;
    [Inject] private DiContainer Container;
    [Inject(Id = "Root")] public GameObject root;
    [Inject] private ApplicationStateService applicationStateService;
    [Inject] private AvatarAssetManager avatarAssetManager;
    [Inject] private LevelRunner levelRunner;
    [Inject] private CatAdRunner catRunner;
    [Inject] private TimeService timeService;
    [Inject] private FametubeService fametubeService;
    [Inject] private RewardService rewards;
    [Inject] private TappingService tapping;

    /// <summary>
    /// Built from a source that never emits, so it holds no value and notifies no one until
    /// assigned; the one-second unload in Initialize waits for that first assignment.
    /// </summary>
    public ReactiveProperty<bool> SceneStarted = Observable.Never<bool>().ToReactiveProperty();
    public Dictionary<int, SlotEconomyRunner> EconomyRunners;
    public ReactiveProperty<int> UnlockedAgents;
    public ReadOnlyReactiveProperty<int> MostAgentsUnlocked;
    public ReactiveProperty<BigDouble> TotalEarningsPerSecond;
    public ReactiveProperty<BigDouble> TotalLikesWhileAway;
    public ReactiveProperty<BigDouble> Viewers;
    public ReactiveProperty<int> EarnedFollowers;
    /// <summary>
    /// Initialize replaces this whole property, so subscribe only after Initialize.
    /// </summary>
    public ReactiveProperty<Dictionary<EquippableItemType, List<string>>> EquippedTags = Observable.Never<Dictionary<EquippableItemType, List<string>>>().ToReactiveProperty();
    /// <summary>
    /// A purchase publishes here after its price is deducted and before its action runs.
    /// </summary>
    public Subject<FundsSpent> Spend = new Subject<FundsSpent>();

    [Inject]
    private void Init()
    {
        // Keyed by agent slot, so ToDictionary throws if two agents share a slot; each runner is
        // injected before its Initialize call.
        EconomyRunners = economies.Agents
            .ToDictionary(agent => agent.slot, agent =>
            {
                var r = new SlotEconomyRunner(agent.slot);
                Container.Inject(r);
                r.Initialize();
                return r;
            });

        TotalEarningsPerSecond = EconomyRunners.Values.Select(r => r.EarningsPerSecond.AsObservable()).CombineLatest((a, b) => a+b).ToReactiveProperty();
        // Active runners count 1 and inactive ones 0, so three active slots give 3.
        UnlockedAgents = EconomyRunners.Values.Select(r => r.myState.Active.Select(a => a ? 1 : 0).AsObservable()).CombineLatest((a, b) => a+b).ToReactiveProperty();
        // Each slot's UnlockedTimes is clamped to 1, so a slot counts once however often it was
        // unlocked: counts 0, 2 and 5 give 0 + 1 + 1 = 2.
        MostAgentsUnlocked = EconomyRunners.Values.Select(r => r.myState.UnlockedTimes.Select(e => (int) Math.Min(1L, e)).AsObservable()).CombineLatest((a, b) => a+b).ToReadOnlyReactiveProperty();
        TotalLikesWhileAway = catRunner.LastSecsAwayWithCat.Select(s => calculateIdleProfits((long) s)).ToReactiveProperty();
        EarnedFollowers = Player.PrestigeLikes.Select(pl => calculateNewPrestigePoints(pl)).ToReactiveProperty();
        // v = max(3, earnings × 5), then Followers + v + tapping × 2 × v: earnings 10, tapping 0.5
        // and 100 followers give 100 + 50 + 50 = 200. Followers is only read when earnings or
        // tapping emit, so a follower change alone does not update Viewers.
        Viewers = TotalEarningsPerSecond
            .Select(e => BigDouble.Max(3L, e * 5L))
            .CombineLatest(tapping.TappingIntensity, (v, t) => Player.Followers.Value + v + t * 2f * v)
            .ToReactiveProperty();

    }

    public void Initialize() {
        if(settings.DebugBuild) {
            Debuggable.debug(this, "Initialize");

            var start = SceneStarted.Subscribe(_ => {
                Debuggable.debug(this, "Game started");
            }) .AddTo(root);
        }


        // Take(1) starts like generation once, the first time the tutorial step reaches 17.
        var starterLikes = Player.TutorialStep.Select(ts => ts >= 17).Where(start => start).Take(1).Subscribe(_ => {
            startGeneratingLikesFromAgents();
        }).AddTo(root);

        // Frees unused assets one second after the scene first reports started.
        SceneStarted.Delay(System.TimeSpan.FromSeconds(1)).Take(1).Subscribe(_ => Resources.UnloadUnusedAssets()).AddTo(root);

        // Defers start handling by one frame.
        Observable.TimerFrame(1).Subscribe(_ => {
            applicationStateService.HandleStart();
        }).AddTo(root);

        // Tags are recomputed on each replaced equipped item and once when the tutorial first
        // reaches step 2.
        EquippedTags = Observable.Merge(
            Player.Avatar.EquippedItems.ObserveReplace().Select(_ => true),
            Player.TutorialStep.Where(ts => ts >= 2).Select(_ => true).Take(1)
        ).Select(_ => GetEquippedTags())
        .ToReactiveProperty();

    }



    public BigDouble calculateIdleProfits(long secsAwayWithCat)
    {
        // Ticks since the last save, clamped at zero when the clock reads earlier than the save,
        // then truncated to whole seconds.
        var totalSecsAway = (long) TimeSpan.FromTicks(Math.Max(0, timeService.NowTicks() - Player.LastSaved)).TotalSeconds;

        if(settings.DebugBuild) {
            Debuggable.debug(this, "Seconds away from the game : " + totalSecsAway);
        }

        return calculateProfits(secsAwayWithCat, totalSecsAway);
    }

    public BigDouble calculateFutureProfits(long secsAwayWithCat, long secsAway) {
        return calculateProfits(secsAwayWithCat, secsAway);
    }

    /// <summary>
    /// Earnings divided by the cat multiplier (at least 1) give the base rate; cat time earns base
    /// rate times each per-level contribution, the remaining seconds earn base rate. Example:
    /// earnings 100, multiplier 2, contributions 200 and 400, 1000 seconds away with 300 with the
    /// cat: 50 × 600 + 50 × 700 = 65000.
    /// </summary>
    private BigDouble calculateProfits(long secsAwayWithCat, long secsAway) {
        var profit = new BigDouble(0);
        var earningsPerSecond = TotalEarningsPerSecond.Value / Math.Max(1, this.catRunner.CatProfitMultiplier.Value);

        if (secsAwayWithCat > 0)
        {
            var catProfitContributions =
                this.catRunner.GetCatProfitContributionsPerLevel(Player.CatTimer.Value, secsAwayWithCat);

            for (var i = 0; i < catProfitContributions.Count(); i++)
            {
                profit += earningsPerSecond * catProfitContributions[i];
            }

            profit += earningsPerSecond * (secsAway - secsAwayWithCat);
        }
        else
        {
            profit = earningsPerSecond * secsAway;
        }

        return profit;

    }

    /// <summary>
    /// Each frame grants deltaTime × earnings per second as agent likes, skipping zero amounts and
    /// frames where the stage is inactive or a prestige runs; the subscription ends when root is
    /// destroyed.
    /// </summary>
    private void startGeneratingLikesFromAgents()
    {
        Observable.EveryUpdate()
            .Select(_ => (BigDouble) Time.deltaTime * TotalEarningsPerSecond.Value)
            .Where(likeAmount => likeAmount > 0L)
            .Where(likeAmount => levelRunner.StageActivated.Value && !fametubeService.PrestigeOnGoing.Value)
            .Subscribe(likeAmount => {
                rewards.GiveReward(
                    new Reward {
                        Type = RewardType.addToLikes,
                        Amount = likeAmount
                    },
                    IncomeType.Agents
                );
            })
            .AddTo(root);
    }

    /// <summary>
    /// With a known outfit equipped, only Outfit, Accessories and Hair keep their tags and other
    /// types get empty lists; otherwise every known item keeps its tags. Unknown ids are skipped,
    /// and two items of one type make ToDictionary throw.
    /// </summary>
    private Dictionary<EquippableItemType, List<string>> GetEquippedTags() {
        var items = avatarAssetManager.GetPlayerEquippableItems(Player.Avatar);

        if(!string.IsNullOrEmpty(Player.Avatar.EquippedItems[EquippableItemType.Outfit]) && items.ContainsKey(Player.Avatar.EquippedItems[EquippableItemType.Outfit])) {
            return Player.Avatar.EquippedItems
            .Select(i => i.Value)
            .Where(iv => items.ContainsKey(iv))
            .Select(iv => items[iv])
            .ToDictionary(item => item.type, item => item.type == EquippableItemType.Outfit || item.type == EquippableItemType.Accessories || item.type == EquippableItemType.Hair ? item.tags : new List<string>());
        }

        return Player.Avatar.EquippedItems
            .Select(i => i.Value)
            .Where(iv => items.ContainsKey(iv))
            .Select(iv => items[iv])
            .ToDictionary(item => item.type, item => item.tags);

    }

    /// <summary>
    /// Likes count only while the stage is active and no prestige runs, raising lifetime, prestige
    /// and buffered totals together.
    /// </summary>
    public void AddFundsBufferedLikes(BigDouble amount, string reason) {

        if(levelRunner.StageActivated.Value && !fametubeService.PrestigeOnGoing.Value) {
            Player.LifetimeLikes.Value += amount;
            Player.PrestigeLikes.Value += amount;
            Player.BufferedLikes.Value += amount;
        }

    }

    /// <summary>
    /// Unlike the buffered variant, this ignores stage state and leaves buffered likes untouched.
    /// </summary>
    public void AddFundsPrestigeLikes(BigDouble amount, string reason) {
        if (!fametubeService.PrestigeOnGoing.Value)
        {
            Player.LifetimeLikes.Value += amount;
            Player.PrestigeLikes.Value += amount;
        }
    }

    public void AddFundsCoins(BigDouble amount, string reason) {
        Player.Coins.Value += amount;
    }

    public void AddFundsFollowers(int amount, string reason) {
        // Summing in long avoids wrapping: 2,147,483,000 followers plus 1,000 caps at
        // 2,147,483,647.
        var cappedValue = Math.Min((long) amount + Player.Followers.Value, int.MaxValue);
        Player.Followers.Value = (int) cappedValue;
    }

    public void AddFundsGems(long amount, string reason) {
        Player.LifetimeGems.Value += amount;
        Player.Gems.Value += amount;
    }

    /// <summary>
    /// Duplicates are ignored, so each activity is owned once.
    /// </summary>
    public void AddActivity(string a) {
        if(!Player.OwnedActivities.Contains(a)) {
            Player.OwnedActivities.Add(a);
        }
    }

    public void AddCloth(string id) {
        if (!Player.OwnedItems.Contains(id)) {
            Player.OwnedItems.Add(id);
        }
    }

    /// <summary>
    /// Buys only if the balance covers the price: deducts it, publishes the payment, runs the
    /// action and returns true; otherwise nothing changes and it returns false.
    /// </summary>
    private bool buyWith(BigDoubleReactiveProperty currency, BigDouble price, CurrencyType ct, string reason, Action a) {
        if (currency.Value >= price) {
            currency.Value -= price;

            Spend.OnNext(new FundsSpent(price, ct, reason));
            a();
            return true;
        }
        return false;

    }

    private bool buyWith(LongReactiveProperty currency, long price, CurrencyType ct, string reason, Action a) {
        if (currency.Value >= price) {
            currency.Value -= price;
            Spend.OnNext(new FundsSpent(price, ct, reason));
            a();
            return true;
        }
        return false;

    }

    public bool BuyWithGold(BigDouble amount, string reason, Action action)
    {
        return buyWith(Player.Coins, amount, CurrencyType.Coin, reason, action);
    }

    public bool BuyWithGems(long amount, string reason, Action action)
    {
        return buyWith(Player.Gems, amount, CurrencyType.Gem, reason, action);
    }

    /// <summary>
    /// Exponent plus log10(numerator) is log10 of the likes; points are Step times that, as int,
    /// plus Intersect, and likes below 1 count as 1. Example: 1e6 likes, step 2, intersect 5 give 2
    /// × 6 + 5 = 17.
    /// </summary>
    public int calculateNewPrestigePoints(BigDouble prestigeLikes)
    {
        var count = BigDouble.Max(1, prestigeLikes);

        var PrestigePointFormulaIntersect = settings.PrestigePointFormulaIntersect;

        var PrestigePointFormulaStep = (BigDouble) this.settings.PrestigePointFormulaStep;

        return (PrestigePointFormulaStep * (count.exponent + Mathf.Log10((float) count.numerator))).ToInt() +
                      PrestigePointFormulaIntersect;
    }

    /// <summary>
    /// Each Random has its own lock because System.Random is not thread-safe.
    /// </summary>
    private static object syncLock = new object();
    private static System.Random random = new System.Random();
    private static object syncLockDouble = new object();
    private static System.Random randomDouble = new System.Random();

    public static int RandomNumber(int min, int max)
    {
        lock(syncLock) {
            return random.Next(min, max);
        }
    }

    public static double RandomDouble(double min, double max)
    {
        lock(syncLockDouble) { // synchronize
            // NextDouble lies in [0, 1), so the result lies in [min, max).
            return min + randomDouble.NextDouble() * (max - min);
        }
    }
}
