/*
 * Plays the Fametube prestige end to end in the Main scene. The test sets up a run, opens the
 * entry screen, taps through to the breakdown, reveals the rewards, and continues, then checks
 * every granted reward and every reset field. Further tests check the followers formula at zero
 * likes, which tier a follower count selects, and the display-name rules against a stub PlayFab
 * server with one account already named.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PlayFab.Stub;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Fametube: the prestige through the breakdown screen, the prestige points, the fame tiers and the
// account name rules.
public class FametubeTests
{
    /// <summary>
    /// Transform.Find with a plain name searches only direct children. A missing child makes
    /// GetComponent fail with a NullReferenceException.
    /// </summary>
    static T Child<T>(Component screen, string name) where T : Component => screen.transform.Find(name).GetComponent<T>();

    [Fact]
    public void APrestigeGrantsTheNewTiersRewardsAndResetsTheRun()
    {
        PlayerData player = Play.Main();
        var ui = GameHost.Resolve<UIState>();
        var settings = GameHost.Resolve<GameSettings>();
        // These are the locations of the tiers crossed by going from W1 up to D1.
        var unlocks = GameHost.Resolve<MapService>().LocationUnlocks.Where(l => l.TierReq > TierID.W1 && l.TierReq <= TierID.D1).ToList();
        bool female = player.Avatar.gender == Avatar.Gender.FEMALE;
        List<string> clothes = unlocks.Select(l => female ? l.FemaleClothID : l.MaleClothID).ToList();
        // Fills the bosses list to its maximum so that the prestige is seen to empty it.
        for (int i = 0; i < Avatar.MaxPrestigeBosses; i++)
            player.PrestigeBosses.Add(new Avatar());
        player.PrestigeLikes.Value = 1e8; // 200 * 8 - 1300 = 300 followers: tiers W2, W3 and D1
        player.Coins.Value = 5000;
        player.CoinUpgrades.Value = 3;
        player.Level.LevelNumber.Value = 7;
        SlotState slot = player.SlotStates[0];
        slot.InvestmentLevel.Value = 9;
        slot.UnlockedTimes.Value = 2;
        long gems = player.Gems.Value;

        // The entry screen is reached through the Fametube menu. After three seconds, a tap
        // anywhere moves on to the breakdown.
        ui.OpenMenu(Menu.Fametube);
        ui.OpenMenu(Menu.PrestigeEntry);
        EngineHost.Run(3f, 0.1f);
        Assert.Equal(Menu.PrestigeEntry, ui.MenuOpen.Value);
        EngineHost.QueueTap(Vector2.zero);
        EngineHost.Run(1f, 0.1f);
        Assert.Equal(Menu.PrestigeBreakdown, ui.MenuOpen.Value);

        var breakdown = GameHost.Find<FametubeBreakdownManager>();
        // After 15 seconds, the breakdown shows the likes spent down to 0 and the 300 followers
        // gained.
        EngineHost.Run(15f, 0.1f);
        Assert.Equal("0", Child<Text>(breakdown, "LikeText").text);
        Assert.Equal("300", Child<Text>(breakdown, "FollowersText").text);
        Transform rewards = Child<Transform>(breakdown, "RewardsNode");
        // After ten clicks on the unlocks button, the rewards node must hold, in order, three
        // children for each unlocked tier.
        for (int i = 0; i < 10; i++)
            EngineHost.Click(Child<Button>(breakdown, "UnlocksButton").gameObject);
        // Per tier from W2 to D1: the location, the cloth, the gems.
        Assert.Equal(unlocks.SelectMany(l => new[] { l.Location, "ClothReward", "GemReward" }),
            Enumerable.Range(0, rewards.childCount).Select(i => rewards.GetChild(i).name.Replace("(Clone)", "")));

        // Continuing applies the prestige: rewards are granted and the run is reset.
        breakdown.ContinueFromButton();
        Assert.Equal(300, player.Followers.Value);
        Assert.All(clothes, c => Assert.Contains(c, player.OwnedItems));
        Assert.Equal(gems + unlocks.Sum(l => l.GemReward.Amount.ToInt()), player.Gems.Value);
        Assert.Equal(settings.InitialCoinsAfterPrestige, player.Coins.Value);
        Assert.Equal(0, player.PrestigeLikes.Value.ToInt());
        Assert.Equal(0, player.CoinUpgrades.Value);
        Assert.Equal(1, player.Level.LevelNumber.Value);
        Assert.Empty(player.PrestigeBosses);
        Assert.Equal(1, player.PrestigesDone.Value);
        // Investment levels reset, but the slot's unlocked times are kept.
        Assert.Equal(0L, player.SlotStates[0].InvestmentLevel.Value);
        Assert.Equal(2L, player.SlotStates[0].UnlockedTimes.Value);
        Assert.Equal(TierID.D1, GameHost.Resolve<FollowersLeaderboardService>().CurrentLeaderboardTier.Value.Id);
        Assert.Equal(Menu.Map, ui.ParentMenuOpen.Value);
        Assert.Equal(Menu.PrestigeGoLive, ui.MenuOpen.Value);
        // An error logged by any of these classes fails the test.
        Assert.DoesNotContain(EngineHost.Errors, e => Regex.IsMatch(e.ToString(), "Fametube|Leaderboard|StarChallenge|CommentItem|RewardIcon"));
    }

    // EarnedFollowers = 200 * log10(likes) - 1300; a prestige grants them, never fewer than 0.
    [Theory]
    [InlineData(0, -1300)]      // below 1 like counts as 1
    public void APrestigeGrantsFollowersByTheLogOfLikes(double likes, int points)
    {
        // Followers start at 40, so the check shows that negative points add nothing: 40 + max(0,
        // -1300) = 40.
        PlayerData player = Play.Main();
        player.Followers.Value = 40;
        player.PrestigeLikes.Value = likes;
        Assert.Equal(points, GameHost.Resolve<GameService>().calculateNewPrestigePoints(likes));
        GameHost.Resolve<FametubeService>().Prestige(new List<string>(), 0);
        Assert.Equal(40 + System.Math.Max(0, points), player.Followers.Value);
    }

    /// <summary>
    /// 49 stays in W1 and 50 reaches W2, so W2's limit is 50. 20000 gives S3, which has no next
    /// tier.
    /// </summary>
    [Theory]
    [InlineData(49, TierID.W1, TierID.W2)]
    [InlineData(50, TierID.W2, TierID.W3)]
    [InlineData(20000, TierID.S3, null)]
    public void TheTierIsTheHighestWhoseLimitTheFollowersReach(int followers, TierID tier, TierID? next)
    {
        PlayerData player = Play.Main();
        var tiers = GameHost.Resolve<FollowersLeaderboardService>();
        player.Followers.Value = followers;
        LeaderboardTier current = tiers.CurrentLeaderboardTier.Value;
        Assert.Equal(tier, current.Id);
        // Looking up a tier by id returns the same instance as the current tier.
        Assert.Same(current, tiers.GetLeaderboardTier(tier));
        Assert.Equal(next, current.nextLeaderboardTier(tiers.LeaderboardTiers)?.Id);
    }

    [Fact]
    public void ANameIsSetOnceTakenNamesAndTheCooldownRefuseIt()
    {
        // The stub server already holds an account named "Taken".
        var server = new PlayFabServer();
        server.Accounts.Add(new PlayFabAccount { PlayFabId = "other", DisplayName = "Taken" });
        PlayerData player = Play.Main(server: server);
        var banners = new List<string>();
        // Records every banner text pushed to the notifications stream.
        GameHost.Resolve<UIState>().Notifications.Subscribe(n => banners.Add(n.text));
        var fametube = GameHost.Find<FametubeManager>();
        InputField name = Child<InputField>(fametube, "FameTubeAccountName");

        name.text = "Taken";
        fametube.RenameAccount();
        EngineHost.Run(1f, 0.1f);
        // A refused name produces exactly one banner, the field goes back to the current name, and
        // it stays editable.
        Assert.Equal(new[] { "This name is not available." }, banners);
        Assert.NotEqual("Taken", player.Avatar.DisplayName.Value);
        Assert.Equal(player.Avatar.DisplayName.Value, name.text);
        Assert.True(name.interactable);

        name.text = "Star";
        fametube.RenameAccount();
        EngineHost.Run(1f, 0.1f);
        Assert.Equal("Star", player.Avatar.DisplayName.Value);
        Assert.Equal("Star", server.Accounts.Last().DisplayName);
        // A successful rename locks the field, and clicking it then shows the cooldown banner.
        Assert.False(name.interactable);
        EngineHost.Click(name.gameObject);
        Assert.Equal("You can rename again in 24 hours.", banners.Last());
    }
}
