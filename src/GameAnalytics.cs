/*
 * Bridges game, ad, purchase and reward streams to analytics events and Firebase user properties.
 * Initialize wires both sets of subscriptions once. Each subscription is tied to the Root
 * GameObject with AddTo, so all of them end when it is destroyed. Many ReactiveProperty sources
 * use Skip(1) because they emit their current value on subscribe, and only later changes should
 * count as events.
 */
using UnityEngine;
using Zenject;
using Firebase.Analytics;
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;

public class GameAnalytics: IInitializable
{
	[Inject]
	AnalyticsService analytics;

	[Inject]
	FacebookService FBService;

	[Inject]
	BaseData Data;

	[Inject]
	GameService game;
	[Inject]
	GameSettings settings;
	[Inject]
	PlayerData player;

	[Inject]
	SessionService sessionService;

	[Inject]
	IAPService IAPs;

	[Inject]
	TutorialService tutorialService;

	[Inject]
	AdService Ads;

	[Inject]
	RewardService rewards;

	[Inject]
	PlayerGoals playerGoals;

	[Inject(Id = "Root")]
	GameObject root;

	[Inject]
	DeeplinkWatcher deeplinkWatcher;

	[Inject]
	TimeService timeService;

	[Inject]
	FollowersLeaderboardService followersLeaderboardService;

	[Inject]
	BossRunner bossRunner;

	[Inject]
	AvatarAssetManager avatarAssetManager;

	public void Initialize()
	{
		SubscribeToEvents();
		SubscribeToUserProperties();
	}

	public void SubscribeToEvents()
	{
		// Reads the last element after every count change, so this relies on new IDs being
		// appended; the count > 0 filter avoids indexing -1 when the list empties.
		game.Player.UnlockedAchievementIDs.ObserveCountChanged()
			.Where(count => count > 0)
			.Select(count => game.Player.UnlockedAchievementIDs[count - 1])
			.Subscribe(id =>
		{
			analytics.trackEvent("Achievement_Unlocked", new Dictionary<string, string>
			{
				{ "Achievement_Name", id.ToString() }
			});
		}).AddTo(root);


		Ads.AdsFailed.Select(a => a.asDictionary()).Subscribe((dict) =>
		{
			analytics.trackEvent("Ad_Failed", dict);
		}).AddTo(root);

		Ads.AdStarted.Select(a => a.asDictionary()).Subscribe((dict) =>
		{
			analytics.trackEvent("Ad_Started", dict);
		}).AddTo(root);

		Ads.AdsWatched.Select(a => a.asDictionary())
			.Subscribe((dict) =>
		{
			analytics.trackEvent("Ad_Watched", dict);
		}).AddTo(root);

		player.FriendsInvited.Skip(1).Subscribe(_ =>
		{
			analytics.trackEvent("Friend_Invited");
		}).AddTo(root);

		player.TutorialStep.Skip(1).Subscribe(step =>
		{
			analytics.trackEvent("FTUE_Stage_Complete", new Dictionary<string, string>{
				{ "FTUE_Stage",  tutorialService.TutorialData.Count <= step ? "Invalid_Step" : tutorialService.TutorialData[step]},
				{ "FTUE_Stage_ID", player.TutorialStep.Value.ToString()}
			});

		}).AddTo(root);

		player.PlayerGoalsCompleted
			.Skip(1)
			.Where(pgc => pgc >= 4 && pgc <= 18)
			.Subscribe(pgc => {
				// Goals 4 to 18 continue the tutorial numbering. For example, with TutorialStep 10
				// and pgc 4, the ID is 11 and the stage is "12_WaitForCompleteGoal"; pgc 18
				// reports "Completed".
				int sectionForAnalytics = (player.TutorialStep.Value + pgc - 3);

				analytics.trackEvent("FTUE_Stage_Complete", new Dictionary<string, string>{
					{ "FTUE_Stage",  pgc >= 18 ? "Completed" : ((sectionForAnalytics + 1).ToString() + "_WaitForCompleteGoal")}, // Completed isn't really a FTUE stage, but the log says "Tutorial Completed"
                    { "FTUE_Stage_ID", (sectionForAnalytics).ToString()}
				});
			}).AddTo(root);

		rewards.RewardGiven
			.Where(rg => rg.Currency == CurrencyType.Gem)
			.Subscribe(rg => {
				
				analytics.trackEvent("Gem_Income", rg.asDictionary());
			}).AddTo(root);

		game.Spend
			.Where(spend => spend.currency == CurrencyType.Gem)
			.Subscribe(fundsSpent => {

				analytics.trackEvent("Gem_Spend", fundsSpent.asDictionary());
			}).AddTo(root);

		// Mega goal rewards also report how many goal rewards the player has claimed so far.
		rewards.RewardGiven
			.Where(rg => rg.Source == IncomeType.MegaGoalReward)
			.Select(rg => 
			{
				var dict = rg.Reward.asDictionary();
				dict.Add("RewardsClaimed", player.PlayerGoalsRewardsClaimed.Value.ToString());
				return dict;
			})
			.Subscribe(dict =>{
				analytics.trackEvent("MegaReward_Claimed", dict);
			}).AddTo(root);

		playerGoals.GoalCompleted.Subscribe(goalCompleted =>
		{
			// Hours_Active subtracts the goal's creation timestamp from the current UTC ticks and
			// truncates the result to whole hours.
			analytics.trackEvent("Goal_Completed", 
				new Dictionary<string, string>{
				{ "id", goalCompleted.Data.id.ToString() },
				{ "Hours_Active", ((int)(new TimeSpan(timeService.NowUTC().Ticks - goalCompleted.State.CreatedTimeStamp)).TotalHours).ToString() },
				{ "Goals_Completed", player.PlayerGoalsCompleted.ToString() }
			});
		}).AddTo(root);

		playerGoals.GoalSkipped.Subscribe(goalSkipped =>
		{
			analytics.trackEvent("Goal_Skipped",
				new Dictionary<string, string>{
				{ "id", goalSkipped.Data.id.ToString() },
				{ "Hours_Active", ((int)(new TimeSpan(timeService.NowUTC().Ticks - goalSkipped.State.CreatedTimeStamp)).TotalHours).ToString() },
				{ "Goals_Completed", player.PlayerGoalsCompleted.ToString() }
			});
		}).AddTo(root);

		game.Player.PrestigesDone.Skip(1).Subscribe(_ =>
		{
			analytics.trackEvent("Prestige");
		}).AddTo(root);

		IAPs.IAPStarted.Subscribe(iapStarted => {
			analytics.trackEvent("IAP_Started", iapStarted.asDictionary());
		}).AddTo(root);

		IAPs.IAPNotCompleted.Subscribe(iapNotComplete => {
			analytics.trackEvent("IAP_Not_Complete", iapNotComplete.asDictionary());
		}).AddTo(root);

		IAPs.IAPCompleted.Subscribe(iapComplete => {
			analytics.trackEvent("IAP_Complete", iapComplete.asDictionary());
		}).AddTo(root);

		IAPs.IAPValidated.Subscribe(iapValidated => {
			analytics.trackEvent("IAP_Validated", iapValidated.asDictionary());
		}).AddTo(root);

		// The event fires only when the exponent of lifetime likes changes, not on every likes
		// update.
		game.Player.LifetimeLikes.Select(p => p.exponent).DistinctUntilChanged().Skip(1).Subscribe(exponent => {
			analytics.trackEvent("New_Lifetimemoney_Exponent");
		}).AddTo(root);

		sessionService.newUser.Where(isNewUser => isNewUser).Subscribe(_ => {
			analytics.trackEvent("New_User", new Dictionary<string, string>());
		}).AddTo(root);

		// TicksSinceLastSave is called separately for days and hours, and each result is truncated
		// to whole units.
		Data.SessionNumber.Skip(1).Subscribe(_ => {
			analytics.trackEvent("Session_Started", new Dictionary<string, string> {
				{ "LastSavedBy", game.Player.LastSavedBy },
				{ "DaysSinceLastSession", ((int)TimeSpan.FromTicks(sessionService.TicksSinceLastSave()).TotalDays).ToString() },
                { "HoursSinceLastSession", ((int)TimeSpan.FromTicks(sessionService.TicksSinceLastSave()).TotalHours).ToString() }
            });
		}).AddTo(root);

		XPromoPlugin.XPromoActions.Subscribe(xPromoAction => {
			analytics.trackEvent("X_Promo_Action", xPromoAction.asDictionary());
		}).AddTo(root);

		deeplinkWatcher.LaunchUrls.Subscribe(url => {
			analytics.trackEvent("Deeplink", new Dictionary<string, string>
			{
				{ "Url", url }
			});
		}).AddTo(root);

		// The runner map is copied with ToList before the subscriptions are attached.
		game.EconomyRunners.ToList().ForEach(KVP => {
			
			// Only the first Active value decides the case. A plot already active at startup maps
			// to Never and produces no event. An inactive one waits for the first true and reports
			// it once.
			KVP.Value.myState.Active
			.Take(1)
			.SelectMany(active => !active ? KVP.Value.myState.Active.Where(a => a == true).Take(1) : Observable.Never<bool>())
			.Subscribe(_ => {
				analytics.trackEvent("Plot_Unlocked", new Dictionary<string, string>{
					{ "ID", KVP.Key.ToString() },
					{ "Agent", KVP.Value.myState.Agent?.id }
				});
			}).AddTo(root);
		});

		player.MaxLevelAchieved.Skip(1).Subscribe(lvl => {
			analytics.trackEvent("New_Max_Level");
		}).AddTo(root);

		rewards.RewardGiven.Where(rg => rg.Reward.Type == RewardType.cloth 
		                               && !string.IsNullOrEmpty(rg.Reward.Parameter))
		.Select(rg => {
			// The item name and price come from the avatar's equippable items, looked up by the
			// reward's parameter; empty parameters are filtered out above.
			var itemsData = avatarAssetManager.GetPlayerEquippableItems(player.Avatar);
			EquippableItemData item = itemsData[rg.Reward.Parameter];
			return new Dictionary<string, string>()
			{
				{ "ID", item.name },
				{ "Price", item.price.ToString() },
				{ "GainType", rg.Source.ToString() }
			};
		}).Subscribe(dict => {
			analytics.trackEvent("Clothes_Gained", dict);
		}).AddTo(root);

		player.Location.Skip(1).Subscribe(l => {
			analytics.trackEvent("Location_Changed", 
				new Dictionary<string, string>
				{
					{ "Location", l }
				});
		}).AddTo(root);
			
		bossRunner.PassedBoss.Subscribe(passed => {
			// CurrentLevel is read from BossLevelData at the moment the result arrives.
			analytics.trackEvent("BossBattleResult",
				new Dictionary<string, string>
				{
					{ "Result", passed.ToString() },
					{ "CurrentLevel", bossRunner.BossLevelData.Value.Level.ToString() }
				});
		}).AddTo(root);
	}

	/// <summary>
	/// DistinctUntilChanged keeps repeated values from being sent again. Convert.ToString lets any
	/// value type become the property string.
	/// </summary>
	void subscribeToUserProperty<A>(string key, IObservable<A> dimension)
	{
		dimension.DistinctUntilChanged().Subscribe(d =>
		{

			FirebaseAnalytics.SetUserProperty(key, Convert.ToString(d));

		}).AddTo(root);

	}

	/// <summary>
	/// Properties set directly here are sent once at initialization and are not updated later. Only
	/// those routed through subscribeToUserProperty follow later changes.
	/// </summary>
	void SubscribeToUserProperties()
	{
		FirebaseAnalytics.SetUserId(player.playerId);
		// AppGenuine is "N/A" when the platform cannot check genuineness.
		FirebaseAnalytics.SetUserProperty("AppGenuine", !Application.genuineCheckAvailable ? "N/A" : Application.genuine.ToString());
		FirebaseAnalytics.SetUserProperty("Build_Number", Application.version);

		subscribeToUserProperty("Days_Retained", player.DaysRetained);

		FirebaseAnalytics.SetUserProperty("Games_Installed", XPromoPlugin.installedApps());
		FirebaseAnalytics.SetUserProperty("Friends_Giftable", player.FBPlayers.Count.ToString());

		subscribeToUserProperty("Friends_Invited", player.FriendsInvited);

		FirebaseAnalytics.SetUserProperty("Friends_Playing", player.FBPlayers.Values.Count(p => p.Playing).ToString());

		subscribeToUserProperty("Has_Reviewed", player.HasReviewed);

		FirebaseAnalytics.SetUserProperty("Hours_In_Lifetime", ((int)(TimeSpan.FromTicks(sessionService.TicksPlayedInLifetime())).TotalHours).ToString());

		subscribeToUserProperty("Logged_FB", FBService.IsLoggedToFacebook);
		subscribeToUserProperty("Music", player.MusicOn);
		subscribeToUserProperty("Notifications_Decided", player.NotificationDecision);

		subscribeToUserProperty("Review_State", player.ReviewState);
		subscribeToUserProperty("Sound", player.SoundsOn);

		FirebaseAnalytics.SetUserProperty("Segments", string.Join(",", settings.Segments.ToArray()));

		FirebaseAnalytics.SetUserProperty("Sex", player.Avatar.gender.ToString());

		subscribeToUserProperty("Location", player.Location);
		subscribeToUserProperty("PlayerName", player.Avatar.DisplayName);
		// The tier is reported by its integer Id.
		subscribeToUserProperty("LeaderboardTier", followersLeaderboardService.CurrentLeaderboardTier.Select(ct => (int)ct.Id));
	}
}
