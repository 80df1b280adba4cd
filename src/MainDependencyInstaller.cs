/*
 * Registers the Main scene's services in its Zenject container, from which classes such as
 * LocationItem, MainSaver and MapManager get their injected fields. Most services go through the
 * base class's bindSingle helper. GameInstantiator and AvatarAssetManager are bound directly with
 * AsSingle.
 */
using UnityEngine;

public class MainDependencyInstaller : AbstractDependencyInstaller {
	/// <summary>
	/// This prefab must carry an AvatarAssetManager component, since the binding below resolves the
	/// service from it.
	/// </summary>
	public GameObject avatarAssetManagerPrefab;

	public override void InstallBindings() {
		// The scene's own "Root": what the Main scene's services add to it ends with the scene.
		Container.Bind<GameObject>().WithId("Root").FromInstance(gameObject);
        // One shared GameInstantiator creates the prefabs that MapManager and LocationItem load by
        // path.
        Container.Bind<GameInstantiator>().AsSingle();
        bindSingle<DeeplinkWatcher>();
		bindSingle<PlayerUpgrades>();
		bindSingle<SessionService>();
		bindSingle<GameService>();
		bindSingle<TappingService>();
        bindSingle<MainSaver>();
        bindSingle<IAPService>();
		bindSingle<ReviewAppService>();
		bindSingle<GlobalAnalyticsParameters>();
		bindSingle<AnalyticsService>();
		bindSingle<GameAnalytics>();
		bindSingle<CatAdRunner>();
		bindSingle<NotEnoughGemsRunner>();
		bindSingle<LevelRunner>();
		bindSingle<BossRunner>();
		bindSingle<TutorialService>();
		// FromComponentInNewPrefab instantiates the prefab and takes its AvatarAssetManager
		// component. AsSingle shares that one instance for every injection.
		Container.Bind<AvatarAssetManager>().FromComponentInNewPrefab(avatarAssetManagerPrefab).AsSingle();
		bindSingle<SocialPlatformService>();
		bindSingle<FollowersLeaderboardService>();
		bindSingle<ApplicationStateService>();
		bindSingle<UnityAdProvider>();
		bindSingle<AdColonyProvider>();
		bindSingle<AppLovinProvider>();
		bindSingle<ChartboostDirectProvider>();
		bindSingle<ChartboostXPromoProvider>();
		bindSingle<ChartboostProvider>();
		bindSingle<VungleAdProvider>();
		bindSingle<AdService>();
		bindSingle<FrequencyCaps>();
		bindSingle<NotificationService>();
		bindSingle<AchievementService>();
		bindSingle<FacebookAPIService>();
		bindSingle<FacebookService>();
		bindSingle<UIState>();
		bindSingle<RewardService>();
		bindSingle<FametubeService>();
		bindSingle<TouchDetector>();
		bindSingle<MusicService>();
		bindSingle<MapService>();
		bindSingle<PlayerGoals>();
		bindSingle<ClothStarsService>();
		bindSingle<FrameRateService>();
		bindSingle<StoryService>();
		bindSingle<AppsFlyerRunner>();
	}
}
