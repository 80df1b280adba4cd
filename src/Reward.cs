/*
 * A reward is a type, a big-number amount and an optional string parameter, parsed from text of
 * the form type, "X", amount. Extension methods sort reward types into resource rewards and other
 * rewards, which callers use to decide how a reward is applied.
 */
using System.Collections.Generic;
using Big;
using UnityEngine;
using Zenject;

public class Reward
{
    public RewardType Type;
    public static Reward NOT_IMPLEMENTED = new Reward() { Type = RewardType.none, Amount = 0 };
    public BigDouble Amount;
    public string Parameter;
    
    public static Reward parseReward(string raw)
    {
        // Splits on the character X, e.g. "addToCoinsX500" gives type addToCoins and amount 500;
        // parts after the second are ignored.
        var parts = raw.Split("X".ToCharArray());
        var rType = parts.asEnum<RewardType>(0, parts.toError<RewardType>());
        var rAmount = parts.asBigDouble(1, parts.toError<BigDouble>());
        // Parameter is never set by parsing and stays null.
        return new Reward() { Type = rType, Amount = rAmount };
    }

    public Dictionary<string, string> asDictionary()
    {
        var ret = new Dictionary<string, string>();
        ret.Add("Type", Type.ToString());
        ret.Add("Amount", Amount.ToString());
        // Parameter is only added when it is non-empty, so consumers must treat the key as
        // optional.
        if (!string.IsNullOrEmpty(Parameter))
        {
            ret.Add("Parameter", Parameter);
        }
        return ret;
    }
}

public static class RewardExt
{
    public static bool isMultiplyReward(this Reward reward)
    {
        // Returns false for every reward, whatever its type.
        return false;
    }

    public static bool isOtherReward(this Reward reward)
    {
        // Only these three types count as other rewards; none and any unlisted type return false
        // from both this check and isResourceReward.
        switch (reward.Type)
        {
            case RewardType.multiplyCat:
            case RewardType.activity:
            case RewardType.cloth:
                return true;
            default:
                return false;
        }
    }

    public static bool isResourceReward(this Reward reward)
    {
        switch (reward.Type)
        {
            case RewardType.addToGems:
            case RewardType.addToCoins:
            case RewardType.addToLikes:
            case RewardType.addToPrestigeLikes:
            case RewardType.addToFollowers:
                return true;
            default:
                return false;
        }
    }

    public static int IntAmount(this Reward reward)
    {
        return reward.Amount.ToInt();
    }
}
