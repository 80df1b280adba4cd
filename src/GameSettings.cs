/*
 * Holds tunable game values as a serializable object whose field initializers are the built-in
 * defaults. A set of consts sits beside the fields and cannot be changed at runtime. The
 * JSONToSettings overloads copy values from a JSON object one key at a time and fall back to a
 * supplied defaults instance. Getter-only properties return fixed identifiers or values built from
 * fields, so no loading can change them.
 */
using GameAnalyticsSDK.MiniJSON;
using System.Collections.Generic;
using Big;
using System;

[Serializable]
public class GameSettings : BaseSettings
{
  #region Data Versions
  /// <summary>
  /// These consts and those in the next region are fixed at compile time and are never read by
  /// JSONToSettings.
  /// </summary>
  public const long SAVE_FILE_VERSION = 7;
  public const long AVATAR_VERSION = 5;
  public const long DATA_VERSION = 1;
  #endregion

  #region Game Settings
  public const bool MANAGE_ANDROID_PERSISTENT_DATA_PATH = false;
  public const bool OVERRIDE_UTC_WITH_LOCAL_TIME = false;
  public const float LIKESTREAM_PARTICLE_EMISSION_COEFFICIENT = 0.005f;
  public const int DISPLAY_NAME_MAX_LENGTH = 15;
  public const long BOSS_LEVEL_INTERVAL = 20;
  public const int PRESTIGE_BOSS_REQ = 6; //Invests in a level required to spawn a boss at the highest existing track.
  #endregion

  /// <summary>
  /// DebugBuild selects the PlayFab title id, is what IsDebug returns, and is overwritten from the
  /// JSON key "DebugBuild" when settings are loaded.
  /// </summary>
  public bool DebugBuild = false;
  /// <summary>
  /// JSONToSettings never loads Flurry, so it keeps the values from its own initializers.
  /// </summary>
  public FlurrySettings Flurry = new FlurrySettings();

  /// <summary>
  /// These durations are written as multiples of 3600: 3600 * 4 is 14400 and 3600 * 20 is 72000.
  /// </summary>
  public float CatDuration = 3600 * 4;
  public float CatExtendTime = 3600 * 4;
  public float CatMaxDuration = 3600 * 20;

  public float RideDuration = 3600 * 24;
  public float MaxClothLikeBonusX = 10.0f;

  /// <summary>
  /// The double literal 4.44e101 is turned into a BigDouble, and the JSON loader can replace it
  /// through asBigDouble.
  /// </summary>
  public BigDouble CoinUpgradeInitialCost = new BigDouble(4.44e101);
  public float CoinUpgradeCostMultiplier = 1.0f;

  public long MilestoneCycleInterval = 100;
  public float PrestigeProfitMultiplierBasePercentage = 1.0f;
  /// <summary>
  /// This field is an int and is loaded with asInt, while the step below is a long loaded with
  /// asLong. If a field's type changes, its extractor call must change with it.
  /// </summary>
  public int PrestigePointFormulaIntersect = -1300;
  public long PrestigePointFormulaStep = 200;

  public int FirstUnlockNumberForReview = 3;
  public int DelayInUnlocksForReview = 5;

  public int FirstUnlockNumberForiOSNativeReview = 3;
  public int DelayInUnlocksForiOSNativeReview = 50;

  public int DelayInAdsForNotificationPermission = 30;

  /// <summary>
  /// The integer 100 is converted to BigDouble implicitly.
  /// </summary>
  public BigDouble InitialCoinsAfterPrestige = 100;
  public string XPromotedApp = "FARMAWAY";

  public string FacebookPage = "https://www.facebook.com/examplegamepage";
  public string FacebookPageID = "YOUR_FACEBOOK_PAGE_ID";

  public float GoalCooldown = 3600.0f * 20.0f;

  public long GoalMinCoins = 1000;
  public long GoalMinLikes = 1000;
  public long GoalMinFollowers = 3;

  public int GoalClothOrActivityRewardInterval = 4;

  public int MegaGoalGemRewardAmount = 20;
  public float MegaGoalCoinMultiplierAmount = 0.20f;
  public float MegaGoalLikeMultiplierAmount = 0.10f;

  public int MiniGoalGemRewardAmount = 2;
  public float MiniGoalCoinMultiplierAmount = 1.0f;

  /// <summary>
  /// The debug id is chosen when either the DebugBuild flag or Unity's own debug-build flag is
  /// true.
  /// </summary>
  public string PlayFabTitleId
  {
    get { return DebugBuild || UnityEngine.Debug.isDebugBuild ? "YOUR_DEBUG_PLAYFAB_TITLE_ID" : "YOUR_PLAYFAB_TITLE_ID"; }
  }
  /// <summary>
  /// The URL is built from PlayFabTitleId on every read, so it follows any change to DebugBuild.
  /// </summary>
  public string PlayFabUrl
  {
    get { return "https://" + PlayFabTitleId + ".playfabapi.com/Client/"; }
  }
  public string CloudSyncUrl = "https://cloudsync.example/";
  /// <summary>
  /// This property passes TimeServiceUrl through. JSONToSettings does not load TimeServiceUrl,
  /// unlike CloudSyncUrl, so it keeps its initializer value.
  /// </summary>
  public string ITimeServiceUrl
  {
    get { return TimeServiceUrl; }
  }
  public string FacebookAppId = string.Empty;
  public string TimeServiceUrl = "https://cloudsync.example/time";

  public int SaveThrottleSeconds = 2;

  public float TappingIntensityIncrement = 0.01f;
  public float TappingLPSMultiplier = 0.08f;
  public float LikeGradient = 3000.0f;
  public float LikeExponent = 1.05f; //Related to CoinsPerLike. Balancing killer.
  public float LikeIntersect = (-18000.0f);
  public float CoinsPerLike = 0.1f; // Initial value
  /// <summary>
  /// JSONToSettings does not read IdleCoinMultiplier, so a loaded instance keeps 1.
  /// </summary>
  public float IdleCoinMultiplier = 1f;
  public float MinimumLikesPerTap = 0.1f;
  public float BossLevelLikeReqMultiplier = 4.0f;
  public int BossLevelDurationSeconds = 30;
  public float BossLevelCoinRewardMultiplier = 5;

  public int StagesInNormalLevels = 1;

  public int TutorialGemRewardAmount = 100;
  public int DisplayedLeaderboardEntries = 50;
  /// <summary>
  /// When loaded, this list is replaced by the keys of the JSON "Segments" value.
  /// </summary>
  public List<string> Segments = new List<string>();

  public bool FirebaseAnalyticsEnabled = true;
  public float SwipeDistancePerTap = 3.0f;

  /// <summary>
  /// 60 * 24 gives 1440 minutes.
  /// </summary>
  public int RenameAvatarCooldownMinutes = 60 * 24;

  /// <summary>
  /// This and the other ad getters below are properties, not fields, so neither Unity serialization
  /// nor JSONToSettings can change their values.
  /// </summary>
  public string UnityAdsAppId
  { get { return "YOUR_UNITY_ADS_APP_ID"; } }

  public string AdColonyZoneId
  { get { return "YOUR_ADCOLONY_ZONE_ID"; } }

  public string AdColonyAppId
  { get { return "YOUR_ADCOLONY_APP_ID"; } }

  public bool AdOrientationLandscape
  { get { return false; } }

  public string AdColonyAppVersion
  { get { return "version:1.0,store:google"; } }

  public string VungleIOSAppId
  { get { return "YOUR_VUNGLE_IOS_APP_ID"; } }

  public string VungleAndroidAppId
  { get { return "YOUR_VUNGLE_ANDROID_APP_ID"; } }

  public string MinimumSupportedVersionIos = "0.1";
  public string MinimumSupportedVersionAndroid = "0.1";

  public string IosUpdateUrl = "itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID";
  public string AndroidUpdateUrl = "market://details?id=com.selnevan.life";
  /// <summary>
  /// Returns string.Empty whether DebugBuild is set or not.
  /// </summary>
  public string VintraAppId {
    get
    {
      if (DebugBuild)
      {
        return string.Empty;
      }
      else
      {
        return string.Empty;
      }
    }
  }

  public bool IsDebug
  {
    get
    {
      return DebugBuild;
    }
  }
    /// <summary>
    /// Reads the application identifier from Unity at runtime instead of storing it.
    /// </summary>
    public string AppsFlyerAppId
    {
        get { return UnityEngine.Application.identifier; }

    }

  /// <summary>
  /// Returns the Android minimum version on every platform; the iOS field is not used here.
  /// </summary>
  public string MinimumSupportedVersion
  {
    get { return MinimumSupportedVersionAndroid; }
  }

  /// <summary>
  /// Fills a new instance from j. Fields the loader skips (Flurry, IdleCoinMultiplier,
  /// TimeServiceUrl) keep their initializer values, not the values held by defaults.
  /// </summary>
  public static GameSettings JSONToSettings(JSONObject j, GameSettings defaults)
  {
    var s = new GameSettings();
    JSONToSettings(s, j, defaults);
    return s;
  }

  /// <summary>
  /// Writes into and returns the given instance. Each key is passed to JSONExtracting along with a
  /// lambda that reads the same field from defaults as the fallback, so defaults is touched only
  /// through those lambdas.
  /// </summary>
  public static GameSettings JSONToSettings(GameSettings settings, JSONObject j, GameSettings defaults)
  {

    settings.DebugBuild = JSONExtracting.asBool(j, "DebugBuild", () => defaults.DebugBuild);

    settings.CatDuration = JSONExtracting.asFloat(j, "CatDuration", () => defaults.CatDuration);
    settings.CatExtendTime = JSONExtracting.asFloat(j, "CatExtendTime", () => defaults.CatExtendTime);
    settings.CatMaxDuration = JSONExtracting.asFloat(j, "CatMaxDuration", () => defaults.CatMaxDuration);

    settings.RideDuration = JSONExtracting.asFloat(j, "RideDuration", () => defaults.RideDuration);
    settings.MaxClothLikeBonusX = JSONExtracting.asFloat(j, "MaxClothLikeBonusX", () => defaults.MaxClothLikeBonusX);

    settings.CoinUpgradeInitialCost = JSONExtracting.asBigDouble(j, "CoinUpgradeInitialCost", () => defaults.CoinUpgradeInitialCost);
    settings.CoinUpgradeCostMultiplier = JSONExtracting.asFloat(j, "CoinUpgradeCostMultiplier", () => defaults.CoinUpgradeCostMultiplier);

    settings.MilestoneCycleInterval = JSONExtracting.asLong(j, "MilestoneCycleInterval", () => defaults.MilestoneCycleInterval);
    settings.PrestigeProfitMultiplierBasePercentage= JSONExtracting.asFloat(j, "PrestigeProfitMultiplierBasePercentage", () => defaults.PrestigeProfitMultiplierBasePercentage);

    settings.PrestigePointFormulaIntersect = JSONExtracting.asInt(j, "PrestigePointFormulaIntersect", () => defaults.PrestigePointFormulaIntersect);
    settings.PrestigePointFormulaStep = JSONExtracting.asLong(j, "PrestigePointFormulaStep", () => defaults.PrestigePointFormulaStep);

    settings.FirstUnlockNumberForReview = JSONExtracting.asInt(j, "FirstUnlockNumberForReview", () => defaults.FirstUnlockNumberForReview);
    settings.DelayInUnlocksForReview = JSONExtracting.asInt(j, "DelayInUnlocksForReview", () => defaults.DelayInUnlocksForReview);

    settings.FirstUnlockNumberForiOSNativeReview = JSONExtracting.asInt(j, "FirstUnlockNumberForiOSNativeReview", () => defaults.FirstUnlockNumberForiOSNativeReview);
    settings.DelayInUnlocksForiOSNativeReview = JSONExtracting.asInt(j, "DelayInUnlocksForiOSNativeReview", () => defaults.DelayInUnlocksForiOSNativeReview);

    settings.DelayInAdsForNotificationPermission = JSONExtracting.asInt(j, "DelayInAdsForNotificationPermission", () => defaults.DelayInAdsForNotificationPermission);

    settings.InitialCoinsAfterPrestige = JSONExtracting.asBigDouble(j, "InitialCoinsAfterPrestige", () => defaults.InitialCoinsAfterPrestige);

    settings.XPromotedApp = JSONExtracting.asString(j, "XPromotedApp", () => defaults.XPromotedApp);

    settings.FacebookPage = JSONExtracting.asString(j, "FacebookPage", () => defaults.FacebookPage);
    settings.FacebookPageID = JSONExtracting.asString(j, "FacebookPageID", () => defaults.FacebookPageID);

    settings.MinimumSupportedVersionIos = JSONExtracting.asString(j, "MinimumSupportedVersionIos", () => defaults.MinimumSupportedVersionIos);
    settings.MinimumSupportedVersionAndroid = JSONExtracting.asString(j, "MinimumSupportedVersionAndroid", () => defaults.MinimumSupportedVersionAndroid);
    settings.IosUpdateUrl = JSONExtracting.asString(j, "IosUpdateUrl", () => defaults.IosUpdateUrl);
    settings.AndroidUpdateUrl = JSONExtracting.asString(j, "AndroidUpdateUrl", () => defaults.AndroidUpdateUrl);

    settings.GoalCooldown = JSONExtracting.asFloat(j, "GoalCooldown", () => defaults.GoalCooldown);

    settings.GoalMinCoins = JSONExtracting.asLong(j, "GoalMinCoins", () => defaults.GoalMinCoins);
    settings.GoalMinLikes = JSONExtracting.asLong(j, "GoalMinLikes", () => defaults.GoalMinLikes);
    settings.GoalMinFollowers = JSONExtracting.asLong(j, "GoalMinFollowers", () => defaults.GoalMinFollowers);

    settings.GoalClothOrActivityRewardInterval = JSONExtracting.asInt(j, "GoalClothOrActivityRewardInterval", () => defaults.GoalClothOrActivityRewardInterval);

    settings.MegaGoalGemRewardAmount = JSONExtracting.asInt(j, "MegaGoalGemRewardAmount", () => defaults.MegaGoalGemRewardAmount);
    settings.MegaGoalCoinMultiplierAmount = JSONExtracting.asFloat(j, "MegaGoalCoinMultiplierAmount", () => defaults.MegaGoalCoinMultiplierAmount);
    settings.MegaGoalLikeMultiplierAmount = JSONExtracting.asFloat(j, "MegaGoalLikeMultiplierAmount", () => defaults.MegaGoalLikeMultiplierAmount);

    settings.MiniGoalGemRewardAmount = JSONExtracting.asInt(j, "MiniGoalGemRewardAmount", () => defaults.MiniGoalGemRewardAmount);
    settings.MiniGoalCoinMultiplierAmount = JSONExtracting.asFloat(j, "MiniGoalCoinMultiplierAmount", () => defaults.MiniGoalCoinMultiplierAmount);

    settings.CloudSyncUrl = JSONExtracting.asString(j, "CloudSyncUrl", () => defaults.CloudSyncUrl);
    settings.SaveThrottleSeconds = JSONExtracting.asInt(j, "SaveThrottleSeconds", () => defaults.SaveThrottleSeconds);

    settings.FacebookAppId = JSONExtracting.asString(j, "FacebookAppId", () => defaults.FacebookAppId);

    settings.TappingIntensityIncrement = JSONExtracting.asFloat(j, "TappingIntensityIncrement", () => defaults.TappingIntensityIncrement);
    settings.TappingLPSMultiplier = JSONExtracting.asFloat(j, "TappingLPSMultiplier", () => defaults.TappingLPSMultiplier);
    settings.LikeGradient = JSONExtracting.asFloat(j, "LikeGradient", () => defaults.LikeGradient);
    settings.LikeExponent = JSONExtracting.asFloat(j, "LikeExponent", () => defaults.LikeExponent);
    settings.LikeIntersect = JSONExtracting.asFloat(j, "LikeIntersect", () => defaults.LikeIntersect);
    settings.CoinsPerLike = JSONExtracting.asFloat(j, "CoinsPerLike", () => defaults.CoinsPerLike);
    settings.MinimumLikesPerTap = JSONExtracting.asFloat(j, "MinimumLikesPerTap", () => defaults.MinimumLikesPerTap);

    settings.BossLevelLikeReqMultiplier = JSONExtracting.asFloat(j, "BossLevelLikeReqMultiplier", () => defaults.BossLevelLikeReqMultiplier);
    settings.BossLevelDurationSeconds = JSONExtracting.asInt(j, "BossLevelDurationSeconds", () => defaults.BossLevelDurationSeconds);
    settings.BossLevelCoinRewardMultiplier = JSONExtracting.asFloat(j, "BossLevelCoinRewardMultiplier", () => defaults.BossLevelCoinRewardMultiplier);

    settings.StagesInNormalLevels = JSONExtracting.asInt(j, "StagesInNormalLevels", () => defaults.StagesInNormalLevels);
    settings.TutorialGemRewardAmount = JSONExtracting.asInt(j, "TutorialGemRewardAmount", () => defaults.TutorialGemRewardAmount);
    // The JSON key "DisplayedLeaderboardEntriesPerTier" is not the same as the field name, so
    // renaming either one needs care.
    settings.DisplayedLeaderboardEntries = JSONExtracting.asInt(j, "DisplayedLeaderboardEntriesPerTier", () => defaults.DisplayedLeaderboardEntries);
    // The selector takes the keys of the JSON object under "Segments" as the list contents.
    settings.Segments = JSONExtracting.asCustom(j, "Segments", lst => lst.keys, () => defaults.Segments);

    settings.FirebaseAnalyticsEnabled = JSONExtracting.asBool(j, "FirebaseAnalyticsEnabled", () => defaults.FirebaseAnalyticsEnabled);

    settings.SwipeDistancePerTap = JSONExtracting.asFloat(j, "SwipeDistancePerTap", () => defaults.SwipeDistancePerTap);

    settings.RenameAvatarCooldownMinutes = JSONExtracting.asInt(j, "RenameAvatarCooldownMinutes", () => defaults.RenameAvatarCooldownMinutes);

    return settings;
  }

}

/// <summary>
/// Marked Serializable so it can be stored as the nested Flurry field of GameSettings.
/// </summary>
[Serializable]
public class FlurrySettings
{
  public string FlurryIosApiKey = "YOUR_FLURRY_IOS_API_KEY";
  public string FlurryAndroidApiKey = "YOUR_FLURRY_ANDROID_API_KEY";
}
