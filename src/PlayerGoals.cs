/*
 * Keeps goal progression in PlayerData: PlayerGoalStates holds goals keyed by their row in
 * player_goals, and PlayerGoalsCompleted is the id of the next goal to start. refresh runs every
 * second and whenever either driver changes; it prunes, seeds and activates states. activate
 * watches each goal until it is reached. complete then records the goal, schedules the next row
 * and rewards the player through claim. Active items live only in memory and are rebuilt from the
 * saved states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's goals: the active ones, the one the banner shows (null for none), and the goals
/// completed or skipped. Goals come in the order of the table player_goals once the initial
/// tutorial is complete; the goal after a completed one waits GoalCooldown, except in the goals
/// tutorial. A completed goal is claimed at once: a mini reward, and every
/// GoalClothOrActivityRewardInterval-th claim the mega reward with a cloth.
/// </summary>
public class PlayerGoals
{
    [Inject] PlayerData player;
    [Inject] GameSettings settings;
    [Inject] TutorialService tut;
    [Inject] TimeService timeService;
    [Inject] UIState uiState;
    [Inject] RewardService rewards;
    [Inject] SocialPlatformService social;
    [Inject] AvatarAssetManager assets;
    [Inject(Id = "Root")] GameObject root;

    public ReactiveCollection<PlayerGoalItem> CurrentActiveGoals = new ReactiveCollection<PlayerGoalItem>();
    public ReactiveProperty<PlayerGoalItem> CurrentBannerGoalItem = new ReactiveProperty<PlayerGoalItem>();
    public Subject<PlayerGoalItem> GoalCompleted = new Subject<PlayerGoalItem>();
    public Subject<PlayerGoalItem> GoalSkipped = new Subject<PlayerGoalItem>();

    List<string[]> table;

    [Inject]
    void Init()
    {
        // A row's index after the header is the goal id; columns 1 to 4 hold the type, the agent
        // or menu, the target amount and the description key.
        table = TSVParser.parser.parseResource("player_goals").Skip(1).ToList();
        if (player.PlayerGoalStates == null) player.PlayerGoalStates = new Dictionary<int, PlayerGoalState>();
        // The first look comes a second in, once the screens and services have subscribed.
        Observable.Merge(tut.InitialTutorialComplete.Skip(1).AsUnitObservable(), player.PlayerGoalsCompleted.Skip(1).AsUnitObservable(),
                Observable.Interval(TimeSpan.FromSeconds(1)).AsUnitObservable())
            .Subscribe(_ => refresh())
            .AddTo(root);
    }

    /// <summary>
    /// Skips the goals behind PlayerGoalsCompleted (the tutorial skip moves it), starts the next
    /// goal when none waits, and activates the goals whose time has come.
    /// </summary>
    void refresh()
    {
        if (!tut.InitialTutorialComplete.Value) return;
        var states = player.PlayerGoalStates;
        // Example: with states for goals 3 and 4 and PlayerGoalsCompleted moved to 5, both states
        // are dropped and their active items are announced as skipped. The keys are copied first
        // because the dictionary changes inside the loop.
        foreach (int id in states.Keys.Where(id => id < player.PlayerGoalsCompleted.Value).ToList())
        {
            states.Remove(id);
            var skipped = CurrentActiveGoals.FirstOrDefault(g => g.Data.id == id);
            if (skipped != null)
            {
                CurrentActiveGoals.Remove(skipped);
                GoalSkipped.OnNext(skipped);
            }
        }
        // Seeds the next goal with no delay when nothing is waiting. Past the table's end addState
        // adds nothing, so this runs again each second without effect.
        if (states.Count == 0) addState(player.PlayerGoalsCompleted.Value, 0);
        long now = timeService.NowTicks();
        // The snapshot keeps the loop valid if activating a goal completes it at once and so
        // changes the dictionary.
        foreach (var state in states.Where(s => s.Value.CreatedTimeStamp <= now && !CurrentActiveGoals.Any(g => g.Data.id == s.Key)).ToList())
        {
            activate(state.Key, state.Value);
        }
        CurrentBannerGoalItem.Value = CurrentActiveGoals.FirstOrDefault();
    }

    void addState(int id, float delaySeconds)
    {
        if (id >= table.Count) return;
        var row = table[id];
        // The start time is now plus the delay in ticks: a 30-second cooldown puts it 300,000,000
        // ticks (30 × 10,000,000) ahead. Only invest rows keep an agent name.
        player.PlayerGoalStates[id] = new PlayerGoalState
        {
            AgentName = row[1] == PlayerGoalType.invest.ToString() ? row[2] : null,
            TargetAmount = row.asBigDouble(3, row.toError<BigDouble>()),
            CreatedTimeStamp = timeService.NowTicks() + (long)(delaySeconds * TimeSpan.TicksPerSecond),
        };
    }

    void activate(int id, PlayerGoalState state)
    {
        var row = table[id];
        var type = row.asEnum<PlayerGoalType>(1, row.toError<PlayerGoalType>());
        var item = new PlayerGoalItem
        {
            Data = new PlayerGoalData
            {
                id = id,
                Goal = type == PlayerGoalType.uistate ? new UIStateGoal { Menu = row.asEnum<Menu>(2, row.toError<Menu>()) } : new PlayerGoal { Type = type },
                DescLocKey = row[4],
            },
            State = state,
            Avatar = Observable.Return(social.GetSuperstarAvatar()),
        };
        var completed = new ReactiveProperty<bool>(false);
        item.Completed = completed;
        CurrentActiveGoals.Add(item);
        // Only the first true completes the goal; Completed turns true before complete runs.
        reached(item).Where(done => done).Take(1).Subscribe(_ =>
        {
            completed.Value = true;
            complete(item);
        }).AddTo(root);
    }

    IObservable<bool> reached(PlayerGoalItem item)
    {
        if (item.Data.Goal.Type == PlayerGoalType.invest)
        {
            // An invest goal is reached when the slot whose agent id matches AgentName has an
            // investment level at or above the target.
            return player.SlotStates.Find(s => s.Agent?.id == item.State.AgentName).InvestmentLevel.Select(level => level >= item.State.TargetAmount);
        }
        var menu = ((UIStateGoal)item.Data.Goal).Menu;
        return uiState.MenuOpen.Merge(uiState.ParentMenuOpen).Select(m => m == menu);
    }

    void complete(PlayerGoalItem item)
    {
        // A goal already removed, for example by a skip, is neither completed nor rewarded again.
        if (!CurrentActiveGoals.Remove(item)) return;
        player.PlayerGoalStates.Remove(item.Data.id);
        // The next state is added before PlayerGoalsCompleted rises, because the rise runs refresh
        // at once. If the state were still missing, refresh would seed that goal with no cooldown.
        addState(item.Data.id + 1, tut.PlayerGoalsTutorialComplete.Value ? settings.GoalCooldown : 0);
        player.PlayerGoalsCompleted.Value++;
        GoalCompleted.OnNext(item);
        claim();
    }

    void claim()
    {
        player.PlayerGoalsClaimed.Value++;
        // With an interval of 5 the step runs 1, 2, 3, 4, 0 and so on, so the mega reward comes on
        // the 4th claim and then on every 5th one (9th, 14th).
        player.PlayerGoalsMegaRewardStep.Value = (player.PlayerGoalsMegaRewardStep.Value + 1) % settings.GoalClothOrActivityRewardInterval;
        bool mega = player.PlayerGoalsMegaRewardStep.Value == settings.GoalClothOrActivityRewardInterval - 1;
        var income = mega ? IncomeType.MegaGoalReward : IncomeType.MiniGoalReward;
        if (mega) player.PlayerGoalsRewardsClaimed.Value++;
        rewards.GiveReward(new Reward { Type = RewardType.addToGems, Amount = mega ? settings.MegaGoalGemRewardAmount : settings.MiniGoalGemRewardAmount }, income);
        rewards.GiveReward(new Reward { Type = RewardType.addToCoins, Amount = player.Coins.Value * (mega ? settings.MegaGoalCoinMultiplierAmount : settings.MiniGoalCoinMultiplierAmount) }, income);
        if (!mega) return;
        rewards.GiveReward(new Reward { Type = RewardType.addToPrestigeLikes, Amount = player.PrestigeLikes.Value * settings.MegaGoalLikeMultiplierAmount }, income);
        // The cloth is the first equippable item for the player's avatar that is not yet owned;
        // when every one is owned, no cloth is given.
        var cloth = assets.GetPlayerEquippableItems(player.Avatar).Keys.FirstOrDefault(id => !player.OwnedItems.Contains(id));
        if (cloth != null) rewards.GiveReward(new Reward { Type = RewardType.cloth, Parameter = cloth }, income);
    }
}
