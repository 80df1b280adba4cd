/*
 * Turns a PlayerData into a dictionary of JSON objects, one per group name, and reads such a
 * dictionary back into an existing PlayerData. Both directions run the same Fields walk. The Map
 * passed in decides, field by field, whether the write or the read action runs, so one line per
 * field keeps the two directions in step. PlayFabSaveLoad sends getGroupedJson's result as user
 * data values. On load it rebuilds the groups from the records named in GROUPS and then calls
 * Populate, which fills the given player in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// The player's saved form: a few JSON groups, one PlayFab user data value each. Every saved field
/// is listed once, in Fields, which both writes it (getGroupedJson) and reads it back (Populate).
/// BigDoubles are saved as strings in BigDouble's notation; a field missing from the save keeps
/// the player's value, a missing list or object loads as empty.
/// </summary>
public class PlayerDataLoader
{
    /// <summary>
    /// Each constant is both a group of Fields and the PlayFab user data key that group is saved
    /// under.
    /// </summary>
    public const string CURRENCIES = "Currencies";
    public const string PROGRESS = "Progress";
    public const string AVATAR = "Avatar";
    public const string ITEMS = "Items";
    public const string GOALS = "Goals";
    public const string TIMERS = "Timers";
    public const string META = "Meta";
    /// <summary>
    /// PlayFabSaveLoad reads only these keys back when loading, so a group used in Fields but
    /// missing here would be saved and then load as if absent.
    /// </summary>
    public static readonly string[] GROUPS = { CURRENCIES, PROGRESS, AVATAR, ITEMS, GOALS, TIMERS, META };

    [Inject]
    private TimeService timeService;
    [Inject]
    private StateLoader stateLoader;

    public BaseData Create()
    {
        return new PlayerData(timeService.NowTicks());
    }

    /// <summary>
    /// Runs every writer into a new Map; the cast means any BaseData other than a PlayerData throws
    /// InvalidCastException.
    /// </summary>
    public Dictionary<string, JSONObject> getGroupedJson(BaseData data)
    {
        var map = new Map(null);
        Fields((PlayerData)data, map);
        return map.Groups;
    }

    /// <summary>
    /// Runs every reader against the given groups. A group absent from the dictionary is added to
    /// it as an empty object, so its scalar fields keep the player's values and its lists are
    /// emptied. Passing null puts Map in saving mode: it writes into a throwaway map and leaves the
    /// player unchanged.
    /// </summary>
    public void Populate(PlayerData player, Dictionary<string, JSONObject> groups)
    {
        Fields(player, new Map(groups));
    }

    /// <summary>
    /// Each line names a group, a key and the value. A key should appear only once per group, since
    /// two fields sharing a key would both read the same JSON value.
    /// </summary>
    private void Fields(PlayerData p, Map m)
    {
        m.Big(CURRENCIES, "Coins", p.Coins);
        m.Big(CURRENCIES, "BufferedLikes", p.BufferedLikes);
        m.Long(CURRENCIES, "Gems", p.Gems);
        m.Int(CURRENCIES, "Followers", p.Followers);
        m.Big(CURRENCIES, "PrestigeLikes", p.PrestigeLikes);
        m.Big(CURRENCIES, "LifetimeLikes", p.LifetimeLikes);
        m.Long(CURRENCIES, "LifetimeGems", p.LifetimeGems);

        m.Long(PROGRESS, "LevelNumber", p.Level.LevelNumber);
        m.Int(PROGRESS, "StageNumber", p.Level.StageNumber);
        m.Long(PROGRESS, "MaxLevelAchieved", p.MaxLevelAchieved);
        // Slot states are written with each state's own toJSON and read back by StateLoader, which
        // replaces the whole list.
        m.Field(PROGRESS, "SlotStates", (j, k) => j.AddField(k, Array(p.SlotStates.Select(s => s.toJSON()))),
            (j, k) => p.SlotStates = stateLoader.LoadSlotStates(j.asJSONObject(k, JSONObject.Type.ARRAY)));
        m.Int(PROGRESS, "CoinUpgrades", p.CoinUpgrades);
        m.Int(PROGRESS, "PrestigesDone", p.PrestigesDone);
        m.Int(PROGRESS, "TutorialStep", p.TutorialStep);
        m.String(PROGRESS, "Location", p.Location);
        m.Strings(PROGRESS, "StoriesSeen", p.StoriesSeen);
        // Bosses are rebuilt from scratch: the list is cleared and each entry is read into a new
        // Avatar, so a field an entry lacks takes a new Avatar's default, not an old boss's value.
        m.Field(PROGRESS, "PrestigeBosses", (j, k) => j.AddField(k, Array(p.PrestigeBosses.Select(AvatarJSON))), (j, k) =>
        {
            p.PrestigeBosses.Clear();
            j.asJSONObject(k, JSONObject.Type.ARRAY).list.ForEach(a => p.PrestigeBosses.Add(ReadAvatar(a, new Avatar())));
        });
        m.Field(PROGRESS, "NextBoss", (j, k) =>
        {
            var boss = new JSONObject(JSONObject.Type.OBJECT);
            boss.AddField("leaderboardTier", p.NextBoss.leaderboardTier.ToString());
            // The avatar is optional: it is written only when set, and a save without one leaves
            // the current NextBoss.avatar in place on load.
            if (p.NextBoss.avatar != null)
                boss.AddField("avatar", AvatarJSON(p.NextBoss.avatar));
            j.AddField(k, boss);
        }, (j, k) =>
        {
            var boss = j.asJSONObject(k, JSONObject.Type.OBJECT);
            // An absent or unknown tier name keeps the current tier through ParseEnum's fallback.
            p.NextBoss.leaderboardTier = ParseEnum(boss.asString("leaderboardTier", () => null), p.NextBoss.leaderboardTier);
            if (boss.HasField("avatar"))
                p.NextBoss.avatar = ReadAvatar(boss.GetField("avatar"), new Avatar());
        });
        m.Int(PROGRESS, "LifetimeAgentsUnlocked", p.LifetimeAgentsUnlocked);
        m.Int(PROGRESS, "LifetimeCats", p.LifetimeCats);
        m.Int(PROGRESS, "LifetimeRides", p.LifetimeRides);
        m.Int(PROGRESS, "LifeTimeInvested", p.LifeTimeInvested);
        m.Int(PROGRESS, "LifeTimeBossesBeat", p.LifeTimeBossesBeat);

        // The display name is PlayFab's: PlayerDataInitializer sets it after loading.
        m.Field(AVATAR, "Avatar", (j, k) => j.AddField(k, AvatarJSON(p.Avatar)), (j, k) => ReadAvatar(j.asJSONObject(k, JSONObject.Type.OBJECT), p.Avatar));
        m.Long(AVATAR, "LastNameChangeTimestamp", p.LastNameChangeTimestamp);

        m.Strings(ITEMS, "OwnedItems", p.OwnedItems);
        m.Strings(ITEMS, "OwnedActivities", p.OwnedActivities);
        m.Strings(ITEMS, "OwnedDurableBundleIDs", p.OwnedDurableBundleIDs);

        m.Field(GOALS, "PlayerGoalStates", (j, k) =>
        {
            var states = new JSONObject(JSONObject.Type.OBJECT);
            foreach (var goal in p.PlayerGoalStates ?? new Dictionary<int, PlayerGoalState>())
            {
                var state = new JSONObject();
                state.AddField("AgentName", goal.Value.AgentName);
                state.AddField("TargetAmount", goal.Value.TargetAmount.ToString());
                state.AddField("CreatedTimeStamp", goal.Value.CreatedTimeStamp);
                // JSON keys are strings, so the int goal id is written with ToString and parsed
                // back with int.Parse.
                states.AddField(goal.Key.ToString(), state);
            }
            j.AddField(k, states);
        }, (j, k) =>
        {
            var states = j.asJSONObject(k, JSONObject.Type.OBJECT);
            // Loading replaces the dictionary outright: a missing object yields an empty
            // dictionary, never null. A goal's missing fields become null, 0 and 0.
            p.PlayerGoalStates = states.keys.ToDictionary(int.Parse, key => new PlayerGoalState
            {
                AgentName = states[key].asString("AgentName", () => null),
                TargetAmount = states[key].asBigDouble("TargetAmount", () => 0),
                CreatedTimeStamp = states[key].asLong("CreatedTimeStamp", () => 0),
            });
        });
        m.Int(GOALS, "PlayerGoalsCompleted", p.PlayerGoalsCompleted);
        m.Int(GOALS, "PlayerGoalsClaimed", p.PlayerGoalsClaimed);
        m.Int(GOALS, "PlayerGoalsRewardsClaimed", p.PlayerGoalsRewardsClaimed);
        m.Int(GOALS, "PlayerGoalsMegaRewardStep", p.PlayerGoalsMegaRewardStep);
        m.String(GOALS, "PlayerGoalMenuState", p.PlayerGoalMenuState);

        m.Float(TIMERS, "CatTimer", p.CatTimer);
        m.Float(TIMERS, "DurableCatMultiplier", p.DurableCatMultiplier);
        m.Float(TIMERS, "RideTimer", p.RideTimer);

        // Plain members go through a getter and a setter. The getter also serves as the read
        // fallback, so a missing key keeps the current value.
        m.String(META, "playerId", () => p.playerId, v => p.playerId = v);
        m.String(META, "Language", () => p.Language, v => p.Language = v);
        m.Long(META, "InstallTime", () => p.InstallTime, v => p.InstallTime = v);
        m.Long(META, "LastSessionStart", p.LastSessionStart);
        m.Int(META, "SessionNumber", p.SessionNumber);
        m.Int(META, "DaysRetained", p.DaysRetained);
        m.Long(META, "TicksPlayed", () => p.TicksPlayed, v => p.TicksPlayed = v);
        m.Long(META, "LastSaved", () => p.LastSaved, v => p.LastSaved = v);
        m.String(META, "LastSavedBy", () => p.LastSavedBy, v => p.LastSavedBy = v);
        m.Bool(META, "MusicOn", p.MusicOn);
        m.Bool(META, "SoundsOn", p.SoundsOn);
        m.Bool(META, "NotificationDecision", p.NotificationDecision);
        m.Bool(META, "HasReviewed", p.HasReviewed);
        m.Int(META, "ReviewState", p.ReviewState);
        m.Int(META, "PurchasesMade", p.PurchasesMade);
        m.Int(META, "AdsInLifetime", () => p.AdsInLifetime, v => p.AdsInLifetime = v);
        // Each ad is saved as its placement's enum name and its time. On load an unknown placement
        // becomes default(AdPlacement), a missing time becomes 0, and the list is replaced whole.
        m.Field(META, "AdsWatched", (j, k) => j.AddField(k, Array(p.AdsWatched.Select(ad =>
        {
            var json = new JSONObject();
            json.AddField("placement", ad.placement.ToString());
            json.AddField("time", ad.time);
            return json;
        }))), (j, k) => p.AdsWatched = j.asJSONObject(k, JSONObject.Type.ARRAY).list.Select(ad => new AdHistory
        {
            placement = ParseEnum(ad.asString("placement", () => null), default(AdPlacement)),
            time = ad.asLong("time", () => 0),
        }).ToList());
        m.Long(META, "FriendsInvited", p.FriendsInvited);
        m.Strings(META, "UnlockedAchievementIDs", p.UnlockedAchievementIDs);
        m.Bool(META, "HasSeenOrLikedFacebookPage", () => p.HasSeenOrLikedFacebookPage, v => p.HasSeenOrLikedFacebookPage = v);
        m.Bool(META, "SocialPlatformPermissionState", () => p.SocialPlatformPermissionState, v => p.SocialPlatformPermissionState = v);
        m.String(META, "SocialPlatformPermissionAskedVersion", () => p.SocialPlatformPermissionAskedVersion, v => p.SocialPlatformPermissionAskedVersion = v);
        // The value written is the DataVersion of the previous save, since SaveToCloud sets it
        // only after UpdateUserData answers, when the groups are already built.
        m.Long(META, "PlayFabUserDataVersion", () => p.PlayFabUserDataVersion, v => p.PlayFabUserDataVersion = v);
    }

    private static JSONObject AvatarJSON(Avatar avatar)
    {
        var json = new JSONObject();
        json.AddField("DisplayName", avatar.DisplayName.Value);
        json.AddField("gender", avatar.gender.ToString());
        json.AddField("skinColor", EquippableItemParser.ColorToHex(avatar.skinColor));
        var items = new JSONObject(JSONObject.Type.OBJECT);
        foreach (var item in avatar.EquippedItems)
            items.AddField(item.Key.ToString(), item.Value);
        json.AddField("EquippedItems", items);
        return json;
    }

    /// <summary>
    /// Fills the given Avatar in place and returns it, so after a load the player's Avatar and its
    /// DisplayName property are still the same objects. A missing name, gender or colour keeps the
    /// avatar's values. EquippedItems is always cleared first, so a save without that object leaves
    /// nothing equipped. Item keys that fail to parse all map to EquippableItemType.None, and the
    /// last of them wins.
    /// </summary>
    private static Avatar ReadAvatar(JSONObject json, Avatar avatar)
    {
        avatar.DisplayName.Value = json.asString("DisplayName", () => avatar.DisplayName.Value);
        avatar.gender = ParseEnum(json.asString("gender", () => null), avatar.gender);
        if (json.HasField("skinColor"))
            avatar.skinColor = EquippableItemParser.HexToColor(json.asString("skinColor", () => null));
        var items = json.asJSONObject("EquippedItems", JSONObject.Type.OBJECT);
        avatar.EquippedItems.Clear();
        foreach (var key in items.keys)
            avatar.EquippedItems[ParseEnum(key, EquippableItemType.None)] = items.asString(key, () => null);
        return avatar;
    }

    /// <summary>
    /// TryParse fails on null or an unknown name, and the fallback is returned. It is
    /// case-sensitive and also accepts a numeric string, even one naming no member.
    /// </summary>
    private static T ParseEnum<T>(string name, T fallback) where T : struct
    {
        T value;
        return Enum.TryParse(name, out value) ? value : fallback;
    }

    private static JSONObject Array(IEnumerable<JSONObject> elements)
    {
        var array = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var element in elements)
            array.Add(element);
        return array;
    }

    /// <summary>
    /// Saving (made without groups) adds every field to its group; loading reads every field from
    /// the given groups.
    /// </summary>
    private class Map
    {
        /// <summary>
        /// In saving mode this is a new dictionary that the writers fill. In loading mode it is the
        /// caller's own dictionary, to which Field may add empty groups.
        /// </summary>
        public readonly Dictionary<string, JSONObject> Groups;
        private readonly bool loading;

        public Map(Dictionary<string, JSONObject> loaded)
        {
            loading = loaded != null;
            Groups = loaded ?? new Dictionary<string, JSONObject>();
        }

        public void Field(string group, string key, Action<JSONObject, string> write, Action<JSONObject, string> read)
        {
            JSONObject json;
            if (!Groups.TryGetValue(group, out json))
                Groups[group] = json = new JSONObject(JSONObject.Type.OBJECT);
            if (loading)
                read(json, key);
            else
                write(json, key);
        }

        /// <summary>
        /// Every reader passes the current value as its fallback, so a field missing from the save
        /// leaves the property as it was.
        /// </summary>
        public void Big(string g, string k, ReactiveProperty<BigDouble> p) => Field(g, k, (j, n) => j.AddField(n, p.Value.ToString()), (j, n) => p.Value = j.asBigDouble(n, () => p.Value));
        public void Long(string g, string k, Func<long> get, Action<long> set) => Field(g, k, (j, n) => j.AddField(n, get()), (j, n) => set(j.asLong(n, get)));
        public void Long(string g, string k, ReactiveProperty<long> p) => Long(g, k, () => p.Value, v => p.Value = v);
        public void Int(string g, string k, Func<int> get, Action<int> set) => Field(g, k, (j, n) => j.AddField(n, get()), (j, n) => set(j.asInt(n, get)));
        public void Int(string g, string k, ReactiveProperty<int> p) => Int(g, k, () => p.Value, v => p.Value = v);
        public void Float(string g, string k, ReactiveProperty<float> p) => Field(g, k, (j, n) => j.AddField(n, p.Value), (j, n) => p.Value = j.asFloat(n, () => p.Value));
        public void Bool(string g, string k, Func<bool> get, Action<bool> set) => Field(g, k, (j, n) => j.AddField(n, get()), (j, n) => set(j.asBool(n, get)));
        public void Bool(string g, string k, ReactiveProperty<bool> p) => Bool(g, k, () => p.Value, v => p.Value = v);
        public void String(string g, string k, Func<string> get, Action<string> set) => Field(g, k, (j, n) => j.AddField(n, get()), (j, n) => set(j.asString(n, get)));
        public void String(string g, string k, ReactiveProperty<string> p) => String(g, k, () => p.Value, v => p.Value = v);

        /// <summary>
        /// On load the collection is cleared and refilled from each element's str; a missing key
        /// reads as an empty array and so empties it.
        /// </summary>
        public void Strings(string g, string k, ICollection<string> c) => Field(g, k, (j, n) => j.AddField(n, Array(c.Select(JSONObject.StringObject))), (j, n) =>
        {
            c.Clear();
            j.asJSONObject(n, JSONObject.Type.ARRAY).list.ForEach(s => c.Add(s.str));
        });
    }
}
