/*
 * Follows player goals and the tutorial in the Main scene. It watches the goal banner's texts and
 * visibility, completion events and their analytics counts, claims with their rewards, and the
 * cooldown between goals. A further test shows how the debug menu's skips move the tutorial step,
 * log the stage, and hand over to the goals tutorial. Time jumps with PassTimeWithoutFrames and
 * frames run with Run, so effects that need frames are checked only after a Run.
 */
using System.Linq;
using Analytics;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Player goals and the tutorial's steps: the goal banner, completing and claiming goals, the
// debug menu's tutorial skips.
public class GoalsTests
{
    /// <summary>
    /// Finds the one banner object named GoalBanner.
    /// </summary>
    static GoalBannerItem Banner() => Play.All<GoalBannerItem>().Single(b => b.gameObject.name == "GoalBanner");

    /// <summary>
    /// Counts the Flurry events logged under the given name.
    /// </summary>
    static int Logged(string name) => Flurry.Instance.LoggedEvents.Count(e => e.EventName == name);

    [Fact]
    public void APlayerPastTheTutorialCompletesAnInvestAndAUIStateGoal()
    {
        var player = Play.Main();
        var goals = GameHost.Resolve<PlayerGoals>();
        int completedEvents = 0;
        goals.GoalCompleted.Subscribe(_ => completedEvents++);

        GameHost.Find<DebugManager>().SkipTutorial();
        EngineHost.Run(1.5f, 0.1f);
        var banner = Banner();
        Assert.True(banner.gameObject.activeSelf);
        Assert.Equal("Invest in Leo the Photographer up to level 10", banner.GetComponentsInChildren<Text>(true).Single(t => t.gameObject.name == "BannerText").text);
        Assert.Equal("Stella Star", banner.GetComponentsInChildren<Text>(true).Single(t => t.gameObject.name == "AvatarName").text);

        // Level 9 leaves the goal incomplete: the count stays at the three tutorial goals.
        player.SlotStates.Single(s => s.Agent.id == "Leo").InvestmentLevel.Value = 9;
        Assert.Equal(3, player.PlayerGoalsCompleted.Value);
        // Passing level 10 and then 11 must complete the goal once, with one event and one log.
        player.SlotStates.Single(s => s.Agent.id == "Leo").InvestmentLevel.Value = 10;
        player.SlotStates.Single(s => s.Agent.id == "Leo").InvestmentLevel.Value = 11;
        EngineHost.Run(1.5f, 0.1f);

        Assert.Equal(4, player.PlayerGoalsCompleted.Value);
        Assert.Equal(1, completedEvents);
        Assert.Equal(1, Logged("Goal_Completed"));
        Assert.Equal(Avatar.PlayerGoalsCount, player.PlayerGoalsClaimed.Value);
        // The next goal waits out the cooldown, and the banner hides meanwhile.
        Assert.Empty(goals.CurrentActiveGoals);
        Assert.False(banner.gameObject.activeSelf);

        // Jumps the clock by the goal cooldown, then runs frames so the next goal can become
        // active.
        EngineHost.PassTimeWithoutFrames(GameHost.Resolve<GameSettings>().GoalCooldown);
        EngineHost.Run(1.5f, 0.1f);
        var mapGoal = Assert.Single(goals.CurrentActiveGoals);
        Assert.Equal(Menu.Map, ((UIStateGoal)mapGoal.Data.Goal).Menu);
        Assert.True(banner.gameObject.activeSelf);

        // The claim after a mega reward pays the mini reward.
        player.Coins.Value = 50;
        long gems = player.Gems.Value;
        // Opening the Map menu completes that goal and claims it: gems rise by 2 and coins go from
        // 50 to 100.
        GameHost.Resolve<UIState>().OpenMenu(Menu.Map);
        EngineHost.Run(0.5f, 0.1f);
        Assert.Equal(gems + 2, player.Gems.Value);
        Assert.Equal(new BigDouble(100), player.Coins.Value);
        Assert.Equal(5, player.PlayerGoalsCompleted.Value);
        Assert.Equal(2, completedEvents);
        Assert.Equal(2, Logged("Goal_Completed"));
    }

    // The tutorial's three goals, skipped, count as three claims: the next one is the fourth.
    [Fact]
    public void EveryFourthClaimGivesTheMegaReward()
    {
        var player = Play.Main();
        GameHost.Find<DebugManager>().SkipTutorial();
        EngineHost.Run(1.5f, 0.1f);
        // The mega reward raises likes from 1000 to 1100, gives 20 gems and one more owned item,
        // and shows the step icon.
        player.PrestigeLikes.Value = 1000;
        long gems = player.Gems.Value;
        int owned = player.OwnedItems.Count;
        var icon = Play.All<MegaRewardStepIcon>().Single(i => i.gameObject.name == "MegaRewardStep3");
        Assert.False(icon.gameObject.activeSelf);

        player.SlotStates.Single(s => s.Agent.id == "Leo").InvestmentLevel.Value = 10;

        Assert.Equal(3, player.PlayerGoalsMegaRewardStep.Value);
        Assert.Equal(gems + 20, player.Gems.Value);
        Assert.Equal(1, player.PlayerGoalsRewardsClaimed.Value);
        Assert.True(icon.gameObject.activeSelf);
        // Compared to three decimal places.
        Assert.Equal(1100, player.PrestigeLikes.Value.ToDouble(), 3);
        Assert.Equal(owned + 1, player.OwnedItems.Count);
        Assert.True(Logged("MegaReward_Claimed") > 0);
    }

    [Fact]
    public void TheDebugMenuSkipsMoveTheTutorialStepAndTheGatedScreensFollow()
    {
        var player = Play.Main();
        var debug = GameHost.Find<DebugManager>();
        var tutorial = GameHost.Resolve<TutorialService>();
        var goals = GameHost.Resolve<PlayerGoals>();
        Assert.Equal(0, player.TutorialStep.Value);

        // One skip advances the step by one and logs FTUE_Stage_Complete, naming that step's
        // tutorial data entry.
        debug.SkipOneTutorial();
        EngineHost.Step(0.1f);
        Assert.Equal(1, player.TutorialStep.Value);
        var ftue = Flurry.Instance.LoggedEvents.Last(e => e.EventName == "FTUE_Stage_Complete").Parameters;
        Assert.Equal(tutorial.TutorialData[1], ftue["FTUE_Stage"]);

        // Up to the last step: the initial tutorial is complete and the goals tutorial starts.
        while (!tutorial.InitialTutorialComplete.Value) debug.SkipOneTutorial();
        EngineHost.Run(1.5f, 0.1f);
        Assert.Equal(tutorial.TutorialData.Count - 1, player.TutorialStep.Value);
        // The goals tutorial opens with goal id 0, and the banner stays hidden during it.
        Assert.Equal(0, Assert.Single(goals.CurrentActiveGoals).Data.id);
        Assert.False(Banner().gameObject.activeSelf);

        // Skipping it is logged as Goal_Skipped rather than Goal_Completed, and goal id 3 becomes
        // the active one with the banner shown.
        debug.SkipTutorial();
        EngineHost.Run(1.5f, 0.1f);
        Assert.True(tutorial.PlayerGoalsTutorialComplete.Value);
        Assert.Equal(1, Logged("Goal_Skipped"));
        Assert.Equal(0, Logged("Goal_Completed"));
        Assert.Equal(3, Assert.Single(goals.CurrentActiveGoals).Data.id);
        Assert.True(Banner().gameObject.activeSelf);
    }
}
