/*
 * Applies rewards to the player's state and publishes each one on the RewardGiven subject.
 * Resource rewards capture the currency value before and after the change; other rewards (cat
 * multiplier, activity, cloth) are simply applied. Completed in-app purchases arrive through
 * IAPCompleted. Consumables are always granted, while durables are granted only when their product
 * ID is not yet owned, and the ID is then recorded so later events for it are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

public class RewardService
{
    [Inject] private GameService game;
    [Inject(Id = "Root")] private GameObject root;
    [Inject] private IAPService IAPs;

    public Subject<RewardGiven> RewardGiven = new Subject<RewardGiven>();

    [Inject]
    private void Init()
    {
        IAPs.IAPCompleted.Where(iap => iap.Item.IAPType == IAPType.consumable).Subscribe(iap => AddIAPReward(iap.Item, IncomeType.Iap)).AddTo(root);
        // Ownership is checked when the event arrives; AddIAPReward adds the ID afterwards, so
        // each durable product is granted once.
        IAPs.IAPCompleted.Where(iap => iap.Item.IAPType == IAPType.durable).Where(iap => !game.Player.OwnedDurableBundleIDs.Contains(iap.Item.ProductID))
                        .Subscribe(iap => AddIAPReward(iap.Item, IncomeType.Iap)).AddTo(root);
    }

    /// <summary>
    /// Routes by category; any type that is neither a resource nor an other reward, including none,
    /// throws before anything is published.
    /// </summary>
    public RewardGiven GiveReward(Reward reward, IncomeType incomeType)
    {
        RewardGiven rewardGiven;
        if (reward.isResourceReward())
        {
            rewardGiven = AddResourceReward(reward, incomeType);
        }
        else if (reward.isOtherReward())
        {
            rewardGiven = AddReward(reward, incomeType);
        }
        else
        {
            throw new SystemException("Don't know what to do with reward: " + reward.Type);
        }
        
        RewardGiven.OnNext(rewardGiven);
        return rewardGiven;
    }

    private void AddIAPReward(IAPItem item, IncomeType incomeType)
    {
        // IAP rewards must be resource rewards; any other type throws here, which also skips the
        // extras and leaves a durable unrecorded.
        AddOneIAPReward(item.Reward, incomeType);
        foreach (Reward r in item.ExtraRewards)
        {
            // Empty or none extras are skipped instead of throwing.
            if (r == null || r.Type == RewardType.none)
            {
                continue;
            }
            AddOneIAPReward(r, incomeType);
        }
        if (item.IAPType == IAPType.durable)
        {
            if (!game.Player.OwnedDurableBundleIDs.Contains(item.ProductID))
            {
                game.Player.OwnedDurableBundleIDs.Add(item.ProductID);
            }
        }
    }

    private void AddOneIAPReward(Reward reward, IncomeType incomeType)
    {
        RewardGiven rewardGiven;
        if (reward.isResourceReward())
        {
            rewardGiven = AddResourceReward(reward, incomeType);
        }
        else
        {
            throw new SystemException("Don't know what to do with reward: " + reward.Type);
        }

        RewardGiven.OnNext(rewardGiven);
    }

    private RewardGiven AddResourceReward(Reward reward, IncomeType incomeType)
    {
        switch (reward.Type)
        {
            case RewardType.addToLikes:
                {
                    // For addToLikes, Before and After are read from PrestigeLikes while the
                    // amount goes into the buffered likes.
                    return AddResourceReward(reward, incomeType, CurrencyType.Like, () => game.Player.PrestigeLikes.Value, () => { game.AddFundsBufferedLikes(reward.Amount, incomeType.ToString()); });
                }
            case RewardType.addToPrestigeLikes:
                {
                    return AddResourceReward(reward, incomeType, CurrencyType.Like, () => game.Player.PrestigeLikes.Value, () => { game.AddFundsPrestigeLikes(reward.Amount, incomeType.ToString()); });
                }
            case RewardType.addToCoins:
                {
                    return AddResourceReward(reward, incomeType, CurrencyType.Coin, () => game.Player.Coins.Value, () => { game.AddFundsCoins(reward.Amount, incomeType.ToString()); });
                }
            case RewardType.addToFollowers:
                {
                    // The follower amount is truncated to an int before it is added.
                    return AddResourceReward(reward, incomeType, CurrencyType.Follower, () => (new BigDouble(game.Player.Followers.Value)), () => { game.AddFundsFollowers(reward.Amount.ToInt(), incomeType.ToString()); });
                }
            case RewardType.addToGems:
                {
                    return AddResourceReward(reward, incomeType, CurrencyType.Gem, () => new BigDouble(game.Player.Gems.Value), () => { game.AddFundsGems(reward.IntAmount(), incomeType.ToString()); });
                }
            default:
                throw new SystemException("Don't know what to do with reward: " + reward.Type);
        }
    }

    private RewardGiven AddReward(Reward reward, IncomeType incomeType)
    {
        switch (reward.Type)
        {
            case RewardType.multiplyCat:
                {
                    // Assigns the multiplier rather than adding to it, so a later multiplyCat
                    // reward replaces an earlier one.
                    return AddReward(reward, incomeType, () => { game.Player.DurableCatMultiplier.Value = reward.Amount.ToFloat(); });
                }
            case RewardType.activity:
                {
                    return AddReward(reward, incomeType, () => { game.AddActivity(reward.Parameter); });
                }
            case RewardType.cloth:
                {
                    return AddReward(reward, incomeType, () => { game.AddCloth(reward.Parameter); });
                }
            default:
                throw new SystemException("Don't know what to do with reward: " + reward.Type);
        }
    }

    private RewardGiven AddResourceReward(Reward reward, IncomeType incomeType, CurrencyType currency, Func<BigDouble> getter, System.Action rewardAction)
    {
        // Reading the value on both sides of the action records the change as it happened; e.g.
        // 100 coins plus a reward of 50 gives Before 100 and After 150 if the add is applied
        // immediately.
        BigDouble before = getter();
        rewardAction(); // this triggers the change
        BigDouble after = getter();
        return new RewardGiven()
        {
            Reward = reward,
            Before = before,
            After = after,
            Source = incomeType,
            Currency = currency
        };
    }

    private RewardGiven AddReward(Reward reward, IncomeType incomeType, System.Action rewardAction)
    {
        rewardAction(); // this triggers the change
        // Before, After and Currency keep their default values for these rewards.
        return new RewardGiven()
        {
            Reward = reward,
            Source = incomeType
        };
    }
}

public class RewardGiven
{
    public BigDouble Before;
    public BigDouble After;
    public Reward Reward;
    public IncomeType Source;
    public CurrencyType Currency;

    /// <summary>
    /// Currency holds its default value for non-resource rewards, so the entry is only meaningful
    /// for resource ones.
    /// </summary>
    public Dictionary<string, string> asDictionary()
    {
        var ret = new Dictionary<string, string>();
        ret.Add("Amount", Reward.Amount.ToString());
        ret.Add("Currency", Currency.ToString());
        ret.Add("IncomeType", Source.ToString());
        return ret;
    }
}
