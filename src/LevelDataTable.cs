using System;
using Big;

/// <summary>
/// The data of every level, from the settings: every BOSS_LEVEL_INTERVAL-th level is a boss level.
/// A normal level needs LikeGradient × level^LikeExponent + LikeIntersect likes per stage (at
/// least 1) over StagesInNormalLevels stages; a boss level is one stage needing
/// BossLevelLikeReqMultiplier times the likes of a normal level at the same number.
/// </summary>
public class LevelDataTable
{
    private readonly GameSettings settings;

    public LevelDataTable(GameSettings settings)
    {
        this.settings = settings;
    }

    public LevelData Data(long level)
    {
        bool boss = level % GameSettings.BOSS_LEVEL_INTERVAL == 0;
        BigDouble likes = NormalStageLikes(level);
        return new LevelData {
            Level = level,
            Type = boss ? LevelType.boss : LevelType.normal,
            LikesToCompleteStage = boss ? likes * settings.BossLevelLikeReqMultiplier : likes,
            Stages = boss ? 1 : settings.StagesInNormalLevels
        };
    }

    /// <summary>
    /// The level after level.
    /// </summary>
    public LevelData next(long level)
    {
        return Data(level + 1);
    }

    /// <summary>
    /// The coins a completed stage of ld pays: CoinsPerLike for each like it needed, times
    /// BossLevelCoinRewardMultiplier for a boss.
    /// </summary>
    public BigDouble CoinReward(LevelData ld)
    {
        BigDouble coins = ld.LikesToCompleteStage * settings.CoinsPerLike;
        return ld.Type == LevelType.boss ? coins * settings.BossLevelCoinRewardMultiplier : coins;
    }

    private BigDouble NormalStageLikes(long level)
    {
        double likes = settings.LikeGradient * Math.Pow(Math.Max(1L, level), settings.LikeExponent) + settings.LikeIntersect;
        return Math.Max(1.0, Math.Floor(likes));
    }
}
