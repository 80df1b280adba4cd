using System.Collections.Generic;
using UniRx;

/// <summary>
/// The player's data that is not about the game itself: identity, install and session times,
/// saves, settings switches, ads and purchases.
/// </summary>
public class BaseData {
    public string playerId;
    public string Language;

    /// <summary>
    /// The time the data was made; data made at time 0 keeps zero until the first start sets it.
    /// </summary>
    public long InstallTime;
    public LongReactiveProperty LastSessionStart = new LongReactiveProperty(0);
    public IntReactiveProperty SessionNumber = new IntReactiveProperty(0);
    public IntReactiveProperty DaysRetained = new IntReactiveProperty(0);
    /// <summary>
    /// Time played in the sessions before the current one, in ticks.
    /// </summary>
    public long TicksPlayed;

    /// <summary>
    /// UTC ticks of the last save and who made it; 0 and null before the first save.
    /// </summary>
    public long LastSaved;
    public string LastSavedBy;

    public BoolReactiveProperty MusicOn = new BoolReactiveProperty(true);
    public BoolReactiveProperty SoundsOn = new BoolReactiveProperty(true);
    public BoolReactiveProperty NotificationDecision = new BoolReactiveProperty(false);
    public BoolReactiveProperty HasReviewed = new BoolReactiveProperty(false);
    public IntReactiveProperty ReviewState = new IntReactiveProperty(0);

    public IntReactiveProperty PurchasesMade = new IntReactiveProperty(0);
    public List<AdHistory> AdsWatched = new List<AdHistory>();
    public int AdsInSession;
    public int AdsInLifetime;

    /// <summary>
    /// The data is made when a session starts, so that is its install time and session start.
    /// </summary>
    public BaseData(long nowUtcTicks) {
        InstallTime = nowUtcTicks;
        LastSessionStart.Value = nowUtcTicks;
    }
}
