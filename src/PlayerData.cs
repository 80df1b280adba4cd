/*
 * Holds a player's saved state as reactive properties and collections, so UI and services can
 * subscribe to changes. Counters start at zero, except MaxLevelAchieved at 1, DurableCatMultiplier
 * at 1 and PlayerGoalsMegaRewardStep at -1. Some fields are plain values or are left unset, so
 * they raise no change events or stay null until assigned. The constructor passes the current UTC
 * tick count to BaseData.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class PlayerData : BaseData {
    /// <summary>
    /// Big.BigDoubleReactiveProperty is used for currency-like values that may exceed the long
    /// range used by Gems.
    /// </summary>
    public Big.BigDoubleReactiveProperty Coins = new Big.BigDoubleReactiveProperty(0L);
    public Big.BigDoubleReactiveProperty BufferedLikes = new Big.BigDoubleReactiveProperty(0L);
    public LongReactiveProperty Gems = new LongReactiveProperty(0);
    /// <summary>
    /// No initializer, so this stays null until assigned.
    /// </summary>
    public Dictionary<string, FBPlayer> FBPlayers; // a map of id : player
    public IntReactiveProperty Followers = new IntReactiveProperty(0);
    public StringReactiveProperty Location = new StringReactiveProperty();
    public Big.BigDoubleReactiveProperty PrestigeLikes = new Big.BigDoubleReactiveProperty(0L);
    public Big.BigDoubleReactiveProperty LifetimeLikes = new Big.BigDoubleReactiveProperty(0L);
    public LongReactiveProperty LifetimeGems = new LongReactiveProperty(0);
    /// <summary>
    /// NotificationManager watches this count, skipping its initial value, to decide when to show
    /// the popup.
    /// </summary>
    public IntReactiveProperty LifetimeAgentsUnlocked = new IntReactiveProperty(0);
    /// <summary>
    /// NotificationManager combines this value with LifetimeRides and tests the sum.
    /// </summary>
    public IntReactiveProperty LifetimeCats = new IntReactiveProperty(0);
    public IntReactiveProperty LifetimeRides = new IntReactiveProperty(0);
    public IntReactiveProperty LifeTimeInvested = new IntReactiveProperty(0);
    public IntReactiveProperty LifeTimeBossesBeat = new IntReactiveProperty(0);
    public IntReactiveProperty PrestigesDone = new IntReactiveProperty(0);
    public IntReactiveProperty TutorialStep = new IntReactiveProperty(0);
    /// <summary>
    /// Plain bools raise no change events and default to false.
    /// </summary>
    public bool HasSeenOrLikedFacebookPage;
    public bool SocialPlatformPermissionState;
    public Level Level = new Level();
    public ReactiveCollection<Avatar> PrestigeBosses = new ReactiveCollection<Avatar>();
    public PublicPlayerData NextBoss = new PublicPlayerData();
    /// <summary>
    /// Starts at 1, unlike the other counters, which start at 0.
    /// </summary>
    public LongReactiveProperty MaxLevelAchieved = new LongReactiveProperty(1);
    public LongReactiveProperty FriendsInvited = new LongReactiveProperty(0);

    /// <summary>
    /// ReactiveCollection accepts duplicates, so callers must check Contains before adding an ID.
    /// </summary>
    public ReactiveCollection<string> UnlockedAchievementIDs = new ReactiveCollection<string>();
    /// <summary>
    /// The "none" value marks that no version has been recorded yet.
    /// </summary>
    public string SocialPlatformPermissionAskedVersion = "none";

    public IntReactiveProperty CoinUpgrades = new IntReactiveProperty(0);

    // The time left in the last game session, for:
    //   * paid "boost" timers
    //   * free "boost" timers
    public FloatReactiveProperty CatTimer = new FloatReactiveProperty(0);
    /// <summary>
    /// Starts at 1, so an unchanged multiplier leaves values the same.
    /// </summary>
    public FloatReactiveProperty DurableCatMultiplier = new FloatReactiveProperty(1);
    public FloatReactiveProperty RideTimer = new FloatReactiveProperty(0);

    public List<SlotState> SlotStates = new List<SlotState>(); // we save slotstates any time a user spins, and restore on app suspend/close

    /// <summary>
    /// Null until assigned. Keys may skip numbers, so iterate over the keys rather than counting up
    /// an index.
    /// </summary>
    public Dictionary<int, PlayerGoalState> PlayerGoalStates; // index here is the order of goals, not required to be sequential
    public IntReactiveProperty PlayerGoalsCompleted = new IntReactiveProperty(0);
    public IntReactiveProperty PlayerGoalsClaimed = new IntReactiveProperty(0);
    public IntReactiveProperty PlayerGoalsRewardsClaimed = new IntReactiveProperty(0);
    /// <summary>
    /// Starts at -1 rather than 0, so step 0 differs from the untouched start.
    /// </summary>
    public IntReactiveProperty PlayerGoalsMegaRewardStep = new IntReactiveProperty(-1);
    public StringReactiveProperty PlayerGoalMenuState = new StringReactiveProperty();

    public ReactiveCollection<string> OwnedItems = new ReactiveCollection<string>();
    public ReactiveCollection<string> OwnedActivities = new ReactiveCollection<string>();
    public ReactiveCollection<string> OwnedDurableBundleIDs = new ReactiveCollection<string>();
    public ReactiveCollection<string> StoriesSeen = new ReactiveCollection<string>();
    /// <summary>
    /// Null until something assigns it; it is not built in this class.
    /// </summary>
    public ReadOnlyReactiveProperty<string> StreamingTheme; // derived from ownedItems

    public LongReactiveProperty LastNameChangeTimestamp = new LongReactiveProperty(0);

    public long PlayFabUserDataVersion;


    public Avatar Avatar = new Avatar();

    /// <summary>
    /// Built from Observable.Never, so it has no value, and Value reads null, until one is set
    /// directly.
    /// </summary>
    public ReactiveProperty<Dictionary<string, string>> PlayFabToFBIds = Observable.Never<Dictionary<string, string>>().ToReactiveProperty();

    // Debug data below

    // Last player level up
    public double LPLN = 0;
    /// <summary>
    /// Debug fields are plain values that default to zero and raise no events.
    /// </summary>
    public long LPLX = 0;

    // Prestige player fund
    public int PPFI = 0;
    public long PPFS = 0;

    // time since end of last planet
    public float TEPSN = 0;
    public long TEPSX = 0;

    /// <summary>
    /// C# runs the field initializers above before the base constructor, which receives the
    /// caller's UTC tick count.
    /// </summary>
    public PlayerData(long nowUtcTicks) : base(nowUtcTicks) {
    }
}
