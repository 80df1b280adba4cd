/*
 * Builds the reactive economy of one slot: price, cycle length, profit per cycle and earnings per
 * second, from that slot's saved state, its economy data and player-wide boosts. Initialize must
 * run before any public stream is read, since they stay null until then. It finds the state,
 * economy and milestone cycle by Slot, then derives everything from the investment level. Earnings
 * per second divide profit by cycle length in ticks and drop to zero while the slot is inactive.
 * UnlockSlot writes to the shared player state, and the chains react to that change.
 */
using System;
using System.Linq;
using Big;
using Zenject;
using UniRx;
using UnityEngine;

public class SlotEconomyRunner : IInitializable 
{
	[Inject] PlayerData player;
	[Inject] PlayerUpgrades upgrades;
	[Inject] Economies economies;
	[Inject] CatAdRunner catRunner;
	[Inject] ClothStarsService cloths;
	
	public SlotState myState;
	public AgentEconomy Economy;
	public CycledMilestone Milestones;

	public IObservable<System.Collections.Generic.IEnumerable<MilestoneLevel>> AcquiredMilestones;
	public ReactiveProperty<long> fullRoundLength;
	public ReactiveProperty<BigDouble> currentRoundProfit;
	public ReactiveProperty<BigDouble> CurrentInvestPrice;
	public IObservable<BigDouble> CurrentUnlockOrInvestPrice;

	public IObservable<float> MilestoneProfitMultiplier;
	public IObservable<float> MilestoneTimeMultiplier;
	private IObservable<float> ProductionTimeMultiplier;
	public IObservable<float> TimeMultiplier;
	public IObservable<BigDouble> ProfitMultiplier;
	public IObservable<float> CutTimeProfitMultiplier;
	public ReadOnlyReactiveProperty<BigDouble> EarningsPerSecond;
	public ReadOnlyReactiveProperty<BigDouble> EarningsPerSecondIncreaseFromNextInvest;
	
	public BigDouble UnlockPrice;
	public ReadOnlyReactiveProperty<MilestoneLevel> LatestMilestone;
	
	
	/// <summary>
	/// Shortest cycle allowed, in the same unit as Economy.initialTime; time boosts past this limit
	/// raise profit per cycle instead of shortening the cycle.
	/// </summary>
	public const float MinimumCycleLength = 0.05f;
	float MinimumCycleTimeMultiplier;
	
	public int Slot;
	
	public SlotEconomyRunner(int slot)
	{
		Slot = slot;
	}
	
	
	public void Initialize()
	{
		// Slot must match an entry in player.SlotStates and in economies.AgentEconomies, because
		// every later step dereferences these results.
		myState = player.SlotStates.Find(s => s.Slot == Slot);
		Economy = economies.AgentEconomies.Find(b => b.slot == Slot);
		Milestones = economies.Milestones[Slot];

		UnlockPrice = Economy.unlockCost;
		CurrentInvestPrice = myState.InvestmentLevel.Select(l => investPrice(Economy, l)).Select(m => m.RoundSmall(200)).ToReactiveProperty();
		// Comparing by count means downstream multipliers only recompute when a new milestone is
		// crossed, not on every level change.
		AcquiredMilestones = myState.InvestmentLevel.Select(lvl => Milestones.milestoneLevels().owned(lvl)).DistinctUntilChanged(l => l.Count());
		// With no milestone owned yet, the property holds MilestoneLevel.ZERO_LEVEL.
		LatestMilestone = AcquiredMilestones.Select(m => m.LastOr(() => MilestoneLevel.ZERO_LEVEL)).ToReadOnlyReactiveProperty();

		MilestoneProfitMultiplier = acquiredMultiplier(AcquiredMilestones, BoosterType.profit);
		MilestoneTimeMultiplier = acquiredMultiplier(AcquiredMilestones, BoosterType.cutTime);
		ProfitMultiplier = player.CoinUpgrades
			.Select(lvl => AcquiredProfitMultiplier(Slot, economies.CoinUpgrades.upgradeItems().owned(lvl)));

		// Coin-upgrade cut-time factors for this slot and for slot 0 are multiplied by the
		// milestone cut-time factor.
		ProductionTimeMultiplier = Observable.CombineLatest(player.CoinUpgrades
			.Select(lvl => AcquiredProductionTimeMultiplier(Slot, economies.CoinUpgrades.upgradeItems().owned(lvl))),
			MilestoneTimeMultiplier,
			(a, b) => a*b);

		// For example, an initialTime of 2 gives 0.05 / 2 = 0.025.
		MinimumCycleTimeMultiplier = MinimumCycleLength / Economy.initialTime;

		// The clamp and the next chain split one product: with a product of 0.01 and a minimum of
		// 0.025, TimeMultiplier is 0.025 and CutTimeProfitMultiplier is 0.025 / 0.01 = 2.5; with a
		// product above the minimum, the ratio is below 1 and Max keeps it at 1.
		TimeMultiplier = ProductionTimeMultiplier
			.Select(multiplier => Mathf.Max(multiplier, MinimumCycleTimeMultiplier));

		CutTimeProfitMultiplier = ProductionTimeMultiplier
			.Select(multiplier => Mathf.Max(1, MinimumCycleTimeMultiplier / multiplier));
		// Cycle length in ticks, truncated to long, e.g. 0.025 × 2 × 10,000,000 = 500,000 ticks
		// (0.05 s).
		fullRoundLength = TimeMultiplier
			.Select(m => m * Economy.initialTime * TimeSpan.TicksPerSecond)
			.Select(f => (long)f)
			.ToReactiveProperty();

		// Profit per cycle is linear in investment level, scaled by milestone, cat, follower, like
		// and coin upgrade boosts and by CutTimeProfitMultiplier.
		currentRoundProfit = myState.InvestmentLevel
			.CombineLatest(MilestoneProfitMultiplier,
			(a, b) => Economy.initialProfit * a * b)
			.CombineLatest(catRunner.CatProfitMultiplier, (a, b) => a*b)
			.CombineLatest(upgrades.CurrentFollowersMultiplier, (a, b) => a*b)
			.CombineLatest(cloths.TotalLikeboostMultiplier, (a, b) => a*b)
			.CombineLatest(ProfitMultiplier, (a, b) => a*b)
			.CombineLatest(CutTimeProfitMultiplier, (a, b) => a*b)
			.Select(m => m.RoundSmall(200)).ToReactiveProperty();

		// Same milestone lookup as above at level + 1, to preview the effect of the next
		// investment.
		var nextMilestones = myState.InvestmentLevel.Select(lvl => Milestones.milestoneLevels().owned(lvl+1)).DistinctUntilChanged(l => l.Count());
		var MilestoneProfitMultiplierNextLvl = acquiredMultiplier(nextMilestones, BoosterType.profit);

		var nextRoundProfit = myState.InvestmentLevel.Select(lvl => lvl + 1)
			.CombineLatest(MilestoneProfitMultiplierNextLvl,
			(a, b) => Economy.initialProfit * a * b)
			.CombineLatest(catRunner.CatProfitMultiplier, (a, b) => a*b)
			.CombineLatest(upgrades.CurrentFollowersMultiplier, (a, b) => a*b)
			.CombineLatest(cloths.TotalLikeboostMultiplier, (a, b) => a*b)
			.CombineLatest(ProfitMultiplier, (a, b) => a*b)
			.CombineLatest(CutTimeProfitMultiplier, (a, b) => a*b)
			.Select(m => m.RoundSmall(200)).ToReactiveProperty();
		
		// Switch drops the previous inner stream whenever Active changes. Profit per tick is
		// scaled to per second, e.g. 10 / 500,000 × 10,000,000 = 200.
		EarningsPerSecond = myState.Active.Select(active => !active ? Observable.Return((BigDouble)(0))
				: currentRoundProfit.CombineLatest(fullRoundLength, (profit, length) => profit/length)
				)
				.Switch()
				.Select(t => t*TimeSpan.TicksPerSecond)
				.ToReadOnlyReactiveProperty();

		var eps = myState.Active.Select(active => !active ? Observable.Return((BigDouble)(0))
				: nextRoundProfit.CombineLatest(fullRoundLength, (profit, length) => profit/length)
				)
				.Switch()
				.Select(t => t*TimeSpan.TicksPerSecond);
	 
		// Non-positive differences are filtered out, so the property keeps its last positive
		// increase, for example while both rates are 0 on an inactive slot.
		EarningsPerSecondIncreaseFromNextInvest = eps.CombineLatest(EarningsPerSecond, (a, b) => a-b)
			.Where(increase => increase > 0).ToReadOnlyReactiveProperty();

		// An inactive slot shows the unlock price, and an active one shows the current invest
		// price.
		CurrentUnlockOrInvestPrice = myState.Active.CombineLatest(CurrentInvestPrice, (a, b) => !a ? UnlockPrice : b);
	}

	/// <summary>
	/// Price grows geometrically: initial cost 4, multiplier 1.07 and level 10 give 4 × 1.07^10 ≈
	/// 7.87.
	/// </summary>
	BigDouble investPrice(AgentEconomy e, long level)
	{
		return e.investInitialCost * BigDouble.Pow(e.investCostMultiplier, level);
	}

	/// <summary>
	/// Items with slot 0 apply to every slot. The profit boosters are multiplied together, giving 1
	/// when there are none.
	/// </summary>
	BigDouble AcquiredProfitMultiplier(int slot, System.Collections.Generic.IEnumerable<UpgradeItem> items)
	{
		return items.Where(i => (i.slot == 0 || i.slot == slot) && i.booster.Type == BoosterType.profit)
			.Select(i => i.booster.Multiplier)
			.Aggregate(new BigDouble(1), (a, b) => a * b);
	}

	float AcquiredProductionTimeMultiplier(int slot, System.Collections.Generic.IEnumerable<UpgradeItem> items)
	{
		return items.Where(i => (i.slot == 0 || i.slot == slot) && i.booster.Type == BoosterType.cutTime)
			.Select(i => i.booster.Multiplier)
			.Aggregate(1f, (a, b) => a * b);
	}

	/// <summary>
	/// Multiplies the boosters of the given type among the owned milestones, giving 1 when none
	/// match, and keeps the latest value as a property.
	/// </summary>
	ReactiveProperty<float> acquiredMultiplier(IObservable<System.Collections.Generic.IEnumerable<MilestoneLevel>> acquiredMilestones, BoosterType type)
	{
		 return acquiredMilestones
			 .Select(aq =>  aq.ofType(type)
				 .Select(l => l.booster.Multiplier)
				 .Aggregate(1f, (a, b) => a * b))
			 .ToReactiveProperty();
	}

	/// <summary>
	/// Sets the level to 1 rather than incrementing it; this change drives every chain built in
	/// Initialize.
	/// </summary>
	public void UnlockSlot()
	{
		myState.InvestmentLevel.Value = 1;
		myState.UnlockedTimes.Value++;
		player.LifetimeAgentsUnlocked.Value++;
	}
}
