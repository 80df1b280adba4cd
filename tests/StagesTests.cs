/*
 * Checks stage and level progress against the level table built from settings. The first test
 * boots with settings that make stage sizes easy to work out. It finishes stages with
 * DebugManager, adds likes through RewardService and reads the timeline's LevelItems. The theories
 * read LevelData and activities straight from LevelRunner.
 */
using System.Linq;
using Big;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Stages: likes fill the stage, a full stage pays its coins and moves the player on; the level
// table's rules and the activity of each level.
public class StagesTests
{
    [Fact]
    public void LikesCompleteStagesAndLevelsWithTheirCoins()
    {
        // Two stages per normal level. Each stage of level 1 pays 50 coins, the same as 100 likes
        // at CoinsPerLike 0.5.
        PlayerData player = Play.Main("{\"LikeGradient\":100,\"LikeExponent\":1,\"LikeIntersect\":0,\"CoinsPerLike\":0.5,\"StagesInNormalLevels\":2}");
        player.TutorialStep.Value = 18;
        var debug = GameHost.Find<DebugManager>();
        BigDouble coins = player.Coins.Value;

        debug.CompleteStage();
        EngineHost.Step(0.1f);
        // Finishing the first stage moves the player to stage 2 of level 1 and empties the
        // buffered likes.
        Assert.Equal((1L, 2), (player.Level.LevelNumber.Value, player.Level.StageNumber.Value));
        Assert.Equal(coins + 50L, player.Coins.Value);
        Assert.Equal((BigDouble)0L, player.BufferedLikes.Value);

        debug.CompleteStage();
        EngineHost.Step(0.1f);
        // Finishing the second stage completes level 1, so level 2 stage 1 starts and the highest
        // level reached becomes 2.
        Assert.Equal((2L, 1), (player.Level.LevelNumber.Value, player.Level.StageNumber.Value));
        Assert.Equal(2L, player.MaxLevelAchieved.Value);
        Assert.Equal(coins + 100L, player.Coins.Value);

        // Level 2 needs 200 likes a stage.
        GameHost.Resolve<RewardService>().GiveReward(new Reward { Type = RewardType.addToLikes, Amount = 199L }, IncomeType.Debug);
        EngineHost.Run(1f, 0.1f);
        Assert.Equal((2L, 1), (player.Level.LevelNumber.Value, player.Level.StageNumber.Value));
        // The timeline's active item is the player's level.
        var items = GameHost.Find<LevelManager>().GetComponentsInChildren<LevelItem>(true);
        // Of the 19 timeline items, only the one labelled with the current level has StageActive
        // on.
        Assert.Equal(19, items.Length);
        Assert.Equal(new[] { "2" }, items.Where(i => i.transform.Find("StageActive").gameObject.activeSelf)
            .Select(i => i.transform.Find("LevelNumberText").GetComponent<Text>().text));
    }

    /// <summary>
    /// Uses the default settings; every row expects one stage, and level 20 is of the boss type.
    /// </summary>
    [Theory]
    [InlineData(1, 1, LevelType.normal)]
    [InlineData(19, 48040, LevelType.normal)]
    [InlineData(20, 4 * 51695, LevelType.boss)]
    public void LevelsNeedLikesFromTheSettings(long level, long likes, LevelType type)
    {
        Play.Main();
        LevelData ld = GameHost.Resolve<LevelRunner>().LevelDatas.Data(level);
        Assert.Equal(((BigDouble)likes, type, 1), (ld.LikesToCompleteStage, ld.Type, ld.Stages));
    }

    /// <summary>
    /// With no owned activity every run is Dancing. An owned Singing makes the runs alternate
    /// starting from Dancing, and making Singing the new activity starts the cycle with it instead.
    /// </summary>
    [Theory]
    [InlineData(null, "", "Dancing", "Dancing", "Dancing")]
    [InlineData("Singing", "", "Dancing", "Singing", "Dancing")]
    [InlineData("Singing", "Singing", "Singing", "Dancing", "Singing")]
    public void EachRunOfFiveLevelsStreamsOneActivity(string owned, string newActivity, string level1, string level6, string level11)
    {
        PlayerData player = Play.Main();
        var levels = GameHost.Resolve<LevelRunner>();
        if (owned != null)
            player.OwnedActivities.Add(owned);
        levels.setCurrentActivityCycle(newActivity);
        // Levels 1 and 5 share a run, level 6 starts the second run and level 11 the third.
        Assert.Equal(new[] { level1, level1, level6, level11 }, new[] { 1, 5, 6, 11 }.Select(l => levels.getActivity(l)));
        Assert.Equal(level1, levels.CurrentActivity.Value);
    }
}
