/*
 * Performs a prestige reset. It saves current earnings per second and prestige likes into player
 * fields, then resets every slot's investment while keeping its unlock count. Follower, clothing,
 * gem and starting-coin rewards go through the reward service, and the level returns to 1, stage
 * 1. Incrementing PrestigesDone last raises the Prestige analytics event.
 */
using Big;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;

public class FametubeService
{
	[Inject]
	PlayerData player;

	[Inject]
	GameSettings settings;

	[Inject]
	GameService game;

	[Inject]
	Economies economies;

	[Inject]
	StateLoader stateLoader;

	[Inject]
	RewardService rewards;

	[Inject]
	LevelRunner levelRunner;

	public ReactiveProperty<bool> PrestigeOnGoing = new ReactiveProperty<bool>();

	public void Prestige(List<string> clothRewards, int gemRwrd)
	{
		player.TEPSN = Convert.ToSingle(game.TotalEarningsPerSecond.Value.numerator);
		player.TEPSX = game.TotalEarningsPerSecond.Value.exponent;

		player.SlotStates.ForEach(slotState =>
		{
			// Each slot is rebuilt by serializing a fresh state and parsing it into the existing
			// object: investment 0, same unlock count, and agent Agents[Slot - 1], so slot numbers
			// are 1-based.
			stateLoader.parseSlotState(new SlotState()
			{
				InvestmentLevel = new LongReactiveProperty(0),
				Agent = economies.Agents[slotState.Slot - 1],
				Slot = slotState.Slot,
				UnlockedTimes = new LongReactiveProperty(slotState.UnlockedTimes.Value)
			}
			.toJSON(), slotState);
		});

		// Negative earned followers are clamped to 0.
		rewards.GiveReward(new Reward() { Type = RewardType.addToFollowers, Amount = Math.Max(0, game.EarnedFollowers.Value) }, IncomeType.Prestige);

		for (int i = 0; i < clothRewards.Count; i++)
		{
			if (!player.OwnedItems.Contains(clothRewards[i]))
			{
				rewards.GiveReward(new Reward() { Type = RewardType.cloth, Amount = 1, Parameter = clothRewards[i] }, IncomeType.Prestige);
			}
		}

		if (gemRwrd > 0)
		{
			rewards.GiveReward(new Reward() { Type = RewardType.addToGems, Amount = gemRwrd }, IncomeType.Prestige);
		}

		levelRunner.LeftBossFight.Value = false;
		player.Coins.Value = 0;
		rewards.GiveReward(new Reward() { Type = RewardType.addToCoins, Amount = settings.InitialCoinsAfterPrestige }, IncomeType.Prestige);
		player.CoinUpgrades.Value = 0;
		player.LPLN = player.PrestigeLikes.Value.numerator;
		player.LPLX = player.PrestigeLikes.Value.exponent;
		player.PrestigeLikes.Value = 0;
		player.PrestigeBosses.Clear();
		player.BufferedLikes.Value = 0;
		// ReactiveProperty ignores equal values, so a player already on level 1 is moved to 2
		// first so that setting 1 notifies; StageNumber is force-notified for the same reason.
		if (player.Level.LevelNumber.Value == 1)
		{
			player.Level.LevelNumber.Value = 2;
		}
		player.Level.LevelNumber.Value = 1;
		player.Level.StageNumber.SetValueAndForceNotify(1);
		PrestigeOnGoing.Value = false;
		player.PrestigesDone.Value += 1;
	}
}
