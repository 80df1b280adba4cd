/*
 * Plays boss fights through the UI state. StartFight sets level 19, completes its stage with the
 * DebugManager and steps through the boss intro into the live fight of level 20; each fight test
 * starts from there. The tests then win by completing the stage again, let the timer run out,
 * pause and resume, or restart from the saved server data. After each step they check the level
 * number, the open menu and the boss timer. The last two theories call the difficulty and NPC
 * lookups directly.
 */
using Big;
using UnityEngine;
using Xunit;

// Boss fights: the level before a boss leads into the intro and the live fight; likes in time win,
// running out of time fails, leaving the game leaves; the difficulty of a boss.
public class BossTests
{
    // Level 19 needs 1900 likes, the boss of level 20 4 × 2000 = 8000 and pays 5 × 8000 coins.
    const string Settings = "{\"LikeGradient\":100,\"LikeExponent\":1,\"LikeIntersect\":0,\"CoinsPerLike\":1,\"MinimumLikesPerTap\":10}";

    // Into the live fight of level 20 (MenuTests' fight music starts from it too).
    internal static PlayerData StartFight()
    {
        // The tutorial step is set past the tutorials before the first second is run.
        PlayerData player = Play.Main(Settings);
        player.Level.LevelNumber.Value = 19;
        player.TutorialStep.Value = 22;
        EngineHost.Run(1f, 0.1f);

        // Completing level 19 moves straight to level 20 and opens the boss intro.
        GameHost.Find<DebugManager>().CompleteStage();
        EngineHost.Step(0.1f);
        var ui = GameHost.Resolve<UIState>();
        Assert.Equal((20L, Menu.BossInit), (player.Level.LevelNumber.Value, ui.MenuOpen.Value));
        // After 4.5 s of intro the fight is live and its timer has counted down less than a second
        // from 30.
        EngineHost.Run(4.5f, 0.1f);
        Assert.Equal(Menu.BossActive, ui.MenuOpen.Value);
        Assert.InRange(GameHost.Resolve<BossRunner>().BossTimer.Value, 29f, 29.9f);
        return player;
    }

    [Fact]
    public void LikesInTimeBeatTheBoss()
    {
        PlayerData player = StartFight();
        var ui = GameHost.Resolve<UIState>();
        Avatar boss = GameHost.Resolve<BossRunner>().LevelBosses[20].avatar;
        BigDouble coins = player.Coins.Value;

        // Completing the stage in time wins: the boss joins PrestigeBosses and pays 5 × 8000 =
        // 40000 coins from the Settings above.
        GameHost.Find<DebugManager>().CompleteStage();
        Assert.Equal(new[] { boss }, player.PrestigeBosses);
        Assert.Equal(1, player.LifeTimeBossesBeat.Value);
        Assert.Equal(coins + 40000L, player.Coins.Value);
        Assert.Equal((21L, Menu.BossComplete), (player.Level.LevelNumber.Value, ui.MenuOpen.Value));
        // BossComplete stays open for at least 5.4 s and closes within the next 0.3 s.
        EngineHost.Run(5.4f, 0.1f);
        Assert.Equal(Menu.BossComplete, ui.MenuOpen.Value);
        EngineHost.Run(0.3f, 0.1f);
        Assert.Equal(Menu.None, ui.MenuOpen.Value);
        Assert.False(player.Level.BossLevelAvailable.Value);
    }

    [Fact]
    public void RunningOutOfTimeFailsAndGoesBackBeforeTheBoss()
    {
        PlayerData player = StartFight();
        var ui = GameHost.Resolve<UIState>();
        // Running the full 30 s without enough likes opens the fail menu and counts no win.
        EngineHost.Run(30f, 0.1f);
        Assert.Equal(Menu.BossLevelFail, ui.MenuOpen.Value);
        Assert.Equal(0, player.LifeTimeBossesBeat.Value);

        EngineHost.Click(GameObject.Find("CloseButton"));
        EngineHost.Run(1f, 0.1f);
        Assert.Equal((Menu.None, 19L), (ui.MenuOpen.Value, player.Level.LevelNumber.Value));
        // Back on level 19 with its 1900 likes already buffered, so the stage is full.
        Assert.Equal((BigDouble)1900L, player.BufferedLikes.Value);
        // The full stage waits for the player to enter the boss again from the timeline.
        EngineHost.Run(2f, 0.1f);
        Assert.Equal(19L, player.Level.LevelNumber.Value);
        // The timeline's BossLevelItem button starts the boss again.
        EngineHost.Click(GameHost.Find<BossLevelItem>().transform.Find("Button").gameObject);
        EngineHost.Step(0.1f);
        Assert.Equal((20L, Menu.BossInit), (player.Level.LevelNumber.Value, ui.MenuOpen.Value));
    }

    [Fact]
    public void LeavingTheGameDuringTheFightLeavesIt()
    {
        PlayerData player = StartFight();
        var ui = GameHost.Resolve<UIState>();
        // A pause followed by a resume counts as leaving the fight: it returns to level 19 without
        // the failed level state.
        EngineHost.Pause();
        EngineHost.Resume();
        EngineHost.Run(1f, 0.1f);
        Assert.True(GameHost.Resolve<LevelRunner>().LeftBossFight.Value);
        Assert.Equal((Menu.None, 19L), (ui.MenuOpen.Value, player.Level.LevelNumber.Value));
        Assert.NotEqual(UILevelState.BOSS_LEVEL_FAILED, ui.LevelState.Value);
    }

    [Fact]
    public void AGameClosedDuringTheFightRestartsAtItsIntro()
    {
        StartFight();
        // After the save, two frames pass before the game is started again from the same server
        // data.
        EngineHost.Pause(); // saves level 20
        EngineHost.Step();
        EngineHost.Step();
        PlayerData player = Play.Main(Settings, GameHost.Server);
        var ui = GameHost.Resolve<UIState>();
        EngineHost.Step(0.1f);
        // The restarted game opens the intro again with the timer at 0, not the fight that was
        // running.
        Assert.Equal((20L, Menu.BossInit), (player.Level.LevelNumber.Value, ui.MenuOpen.Value));
        Assert.Equal(0f, GameHost.Resolve<BossRunner>().BossTimer.Value);
        EngineHost.Run(4.5f, 0.1f);
        Assert.Equal(Menu.BossActive, ui.MenuOpen.Value);
        Assert.InRange(GameHost.Resolve<BossRunner>().BossTimer.Value, 29f, 29.9f);
    }

    // Thresholds with 10 likes a tap, 5 likes a second and a 30 s fight: taps a second × 30 × 10 + 150.
    [Theory]
    [InlineData(450, BossDifficulty.veryEasy)]
    [InlineData(451, BossDifficulty.easy)]
    [InlineData(2551, BossDifficulty.normal)]
    [InlineData(3751, BossDifficulty.hard)]
    [InlineData(5551, BossDifficulty.impossible)]
    public void BossDifficultyComparesTheLikesNeededWithWhatTheFightCanEarn(long likes, BossDifficulty difficulty)
    {
        Play.Main(Settings);
        // Using the formula above, the boundaries are 1, 8, 12 and 18 taps a second: 450 = 1 × 300
        // + 150, 2550 = 8 × 300 + 150, 3750 = 12 × 300 + 150, 5550 = 18 × 300 + 150, each case at
        // or one past them.
        Assert.Equal(difficulty, GameHost.Resolve<BossRunner>().getBossDifficulty(likes, 5L));
    }

    // The player has 50 followers: fame tier W2.
    [Theory]
    [InlineData(BossDifficulty.veryEasy, TierID.W1)]
    [InlineData(BossDifficulty.impossible, TierID.D1)]
    public void AHarderBossIsAnNpcOfAHigherFameTier(BossDifficulty difficulty, TierID tier)
    {
        // The chosen boss has the expected tier and its display name is one of the NPC keys.
        Play.Main().Followers.Value = 50;
        PublicPlayerData boss = GameHost.Resolve<SocialPlatformService>().GetNextBossByDifficulty(difficulty);
        Assert.Equal(tier, boss.leaderboardTier);
        Assert.Contains(boss.avatar.DisplayName.Value, GameHost.Resolve<AvatarAssetManager>().Npcs.Keys);
    }
}
