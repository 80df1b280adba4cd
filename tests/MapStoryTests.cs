/*
 * Checks the map's locations and ride cooldown, and the stories, in the Main scene. A location's
 * button appears once the followers reach its tier. Choosing a location starts the ride timer,
 * which keeps counting down across a saved restart, and the map ad can end the timer. The stories
 * are followed step by step through their subscribed Step stream and the avatars' animation clips.
 * One story is parsed straight from its configuration, with no scene, and the next superstar
 * location is followed as stories and tiers advance.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The map (locations, the ride cooldown, the map ad) and the stories.
public class MapStoryTests
{
    /// <summary>
    /// Includes inactive objects; each location must hold exactly one Button.
    /// </summary>
    static Button LocationButton(string location) =>
        Play.All<LocationItem>().Single(l => l.transform.parent.name == location).GetComponentsInChildren<Button>(true).Single();

    // The clip an avatar under the AvatarManager plays now (null for none).
    static string Clip(string avatar) => GameHost.Find<AvatarManager>().GetComponentsInChildren<SkeletonAnimation>(true)
        .Single(s => s.name.StartsWith(avatar)).AnimationState.GetCurrent(AvatarAnimationController.TRACK)?.Animation.Name;

    [Fact]
    public void ChoosingALocationStartsTheRideCooldown()
    {
        var player = Play.Main();
        float ride = GameHost.Resolve<GameSettings>().RideDuration;
        Assert.Equal("Nightclub", player.StreamingTheme.Value);

        // The map comes after the tutorial; Gym_1 is locked below its tier's followers.
        player.TutorialStep.Value = 22;
        // One follower below W2's limit, so Gym_1's button stays hidden until the next increment.
        player.Followers.Value = GameHost.Resolve<FollowersLeaderboardService>().GetLeaderboardTier(TierID.W2).Limit - 1;
        EngineHost.Step(0.1f);
        Assert.False(LocationButton("Gym_1").gameObject.activeInHierarchy);
        player.Followers.Value++;
        EngineHost.Step(0.1f);
        // The click switches the theme and starts the ride timer at its full length.
        EngineHost.Click(LocationButton("Gym_1").gameObject);
        Assert.Equal("Gym", player.StreamingTheme.Value);
        Assert.Equal(ride, player.RideTimer.Value);

        // After this run, the timer must read exactly ride - 10.
        EngineHost.Run(10.05f, 0.1f);
        Assert.Equal(ride - 10, player.RideTimer.Value);
        // While the timer runs, choosing another location leaves Gym_1 in place.
        EngineHost.Click(LocationButton("Nightclub_1").gameObject);
        Assert.Equal("Gym_1", player.Location.Value);

        // Time away is caught up at the next start.
        GameHost.Resolve<MainSaver>().Save(player, "test");
        float left = player.RideTimer.Value;
        // The clock jumps 1000 seconds with no frames, then Main restarts on the same server. The
        // timer must have dropped by 999 to 1001 seconds.
        EngineHost.PassTimeWithoutFrames(1000f);
        player = Play.Main(server: GameHost.Server);
        Assert.InRange(player.RideTimer.Value, left - 1001, left - 999);

        // A skipped map ad changes nothing; a watched one ends the cooldown and counts a ride.
        int rides = player.LifetimeRides.Value;
        // Only the first ad is skipped. The second OrderRide gets the default result, which the
        // following asserts treat as watched.
        Advertisement.NextResult = ShowResult.Skipped;
        GameHost.Find<MapManager>().OrderRide();
        EngineHost.Run(0.3f, 0.1f);
        Assert.True(player.RideTimer.Value > 0);
        GameHost.Find<MapManager>().OrderRide();
        EngineHost.Run(0.3f, 0.1f);
        Assert.Equal(0f, player.RideTimer.Value);
        Assert.Equal(rides + 1, player.LifetimeRides.Value);
        Assert.True(LocationButton("Nightclub_1").interactable);
    }

    [Fact]
    public void ThePrestigeIntroStoryPlaysThroughItsOptionsOnce()
    {
        var player = Play.Main();
        var ui = GameHost.Resolve<UIState>();
        var id = StoryService.PRESTIGE_INTRO_STORY;
        var steps = new List<string>();
        GameHost.Resolve<StoryService>().Stories[id].Step.Subscribe(s => steps.Add(s.LocID));

        // It waits until no menu is open.
        ui.OpenMenu(Menu.Map);
        // Four bosses beaten makes the intro story due, but it opens only after the parent menu
        // closes.
        player.LifeTimeBossesBeat.Value = 4;
        EngineHost.Run(1f, 0.1f);
        ui.CloseParentMenu("test");
        EngineHost.Run(2.5f, 0.1f);
        Assert.Equal(Menu.StorySequence, ui.ParentMenuOpen.Value);
        var options = Play.All<StoryOptionItem>().Where(o => o.gameObject.activeSelf).ToArray();
        // Chooses the second option shown; the player then talks while the superstar listens.
        EngineHost.Click(options[1].GetComponentInChildren<Button>().gameObject);
        EngineHost.Step(0.1f);
        Assert.Equal("Avatar_Talking", Clip("PlayerAvatar"));
        Assert.Equal("NPC_Listening", Clip("SuperstarAvatar"));
        EngineHost.Run(10f, 0.1f);

        // The Step stream starts and ends with an empty LocID around the story's steps.
        Assert.Equal(new[] { "", id, id + ".o1", id + ".r2", id + ".e1", id + ".e2", id + ".e3", "" }, steps);
        Assert.Contains(id, player.StoriesSeen);
        Assert.Equal(Menu.None, ui.ParentMenuOpen.Value);
        Assert.Empty(Play.All<StoryOptionItem>());
        Assert.Null(Clip("SuperstarAvatar"));

        // Not again after a restart with the bosses still at four.
        GameHost.Resolve<MainSaver>().Save(player, "test");
        // After the save and restart, with the bosses still at four, no story menu opens.
        EngineHost.Run(2f, 0.1f);
        Play.Main(server: GameHost.Server);
        EngineHost.Run(3f, 0.1f);
        Assert.Equal(Menu.None, GameHost.Resolve<UIState>().ParentMenuOpen.Value);
    }

    [Fact]
    public void AMissingSpeakerDropsItsEndLine()
    {
        // Parsed straight from the configuration; no scene is needed.
        var story = StoryConfigParser.parse()[StoryService.BEACH_GYM_STORY_AFTER_PRESTIGE];
        Assert.Equal(3, story.DialogueOptions.Count);
        story.StartSequence();
        story.NextState();
        // After the start and a choice of option 3, exactly an NPC line and a PLAYER line remain
        // before NONE.
        story.NextState(3);
        foreach (var end in new[] { StoryCharacter.NPC, StoryCharacter.PLAYER })
        {
            story.NextState();
            Assert.Equal(end, story.Step.Value.Character);
        }
        story.NextState();
        Assert.Equal(StorySequenceState.NONE, story.Step.Value.State);
    }

    [Fact]
    public void TheNextSuperStarLocationFollowsTheStoriesThenTheTiers()
    {
        var player = Play.Main();
        var tiers = GameHost.Resolve<FollowersLeaderboardService>();
        var next = new List<string>();
        // Records the current value on subscribing and every later change.
        GameHost.Resolve<MapService>().NextSuperStarLocation.Subscribe(next.Add);

        player.Followers.Value = tiers.GetLeaderboardTier(TierID.W3).Limit;
        player.StoriesSeen.Add(StoryService.PRESTIGE_INTRO_STORY);
        player.StoriesSeen.Add(StoryService.PRESTIGE_AVAIL_STORY);
        player.StoriesSeen.Add(StoryService.BEACH_GYM_STORY_AFTER_PRESTIGE);
        player.Followers.Value = tiers.GetLeaderboardTier(TierID.B1).Limit;

        // The value must pass through these four locations, in this order, as the stories are seen
        // and the tiers reached.
        Assert.Equal(new[] { "Nightclub_1", "Gym_1", "Gym_2", "EMPTY" }, next);
    }
}
