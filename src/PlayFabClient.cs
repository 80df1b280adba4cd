using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DorroRia.Common.Authentication;
using UniRx;
using Zenject;

/// <summary>
/// PlayFab's client API over HTTP: each call POSTs JSON to settings.PlayFabUrl + the API's name and
/// answers the "data" of PlayFab's answer; an error answer becomes a PlayFabException. Calls after
/// a login carry its session ticket.
/// </summary>
public class PlayFabClient
{
    [Inject]
    GameSettings settings;

    /// <summary>The user data key that holds the id of the session that claimed the player last.</summary>
    public const string SESSION_KEY = "Session";

    string titleUrl;
    string sessionTicket;
    string sessionId;

    /// <summary>
    /// Logs in with the device's id, creating the player when the id is new; answers the login's
    /// data, with the InfoResultPayload the game starts from.
    /// </summary>
    public IObservable<JSONObject> LoginWithCustomID(string customId)
    {
        var request = LoginRequest(true);
        request.AddField("CustomId", customId);
        return Post("LoginWithCustomID", request).Do(data => sessionTicket = data.asString("SessionTicket", () => null));
    }

    /// <summary>
    /// Reads the player that holds the social account: its login's InfoResultPayload (AccountInfo,
    /// UserData, ...), as the device's own. The device's session stays the one in use.
    /// </summary>
    public IObservable<JSONObject> LoginWithSocialAccount(SocialPlatformAccountId account)
    {
        var request = LoginRequest(false);
        request.AddField("AccessToken", account.id);
        return Post("LoginWithFacebook", request).Select(data => data.asJSONObject("InfoResultPayload", JSONObject.Type.OBJECT));
    }

    public IObservable<JSONObject> LinkSocialAccount(SocialPlatformAccountId account, bool forceLink)
    {
        var request = new JSONObject();
        request.AddField("AccessToken", account.id);
        request.AddField("ForceLink", forceLink);
        return Post("LinkFacebookAccount", request);
    }

    /// <summary>The server's time in UTC ticks.</summary>
    public IObservable<long> GetTime()
    {
        return Post("GetTime", new JSONObject(JSONObject.Type.OBJECT)).Select(data =>
            DateTime.Parse(data.asString("Time", JSONExtracting.toError<string>(data)), CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).Ticks);
    }

    /// <summary>
    /// Writes a new session id into the player's data: a later save finds another id there once a
    /// second device has claimed the player, and fails instead of overwriting that device's data.
    /// </summary>
    public IObservable<bool> ClaimSession()
    {
        var id = Guid.NewGuid().ToString("N");
        var data = new JSONObject();
        data.AddField(SESSION_KEY, id);
        var request = new JSONObject();
        request.AddField("Data", data);
        return Post("UpdateUserData", request).Do(_ => sessionId = id).Select(_ => true);
    }

    public IObservable<JSONObject> UpdateUserDisplayName(string displayName)
    {
        var request = new JSONObject();
        request.AddField("DisplayName", displayName);
        return Post("UpdateUserTitleDisplayName", request);
    }

    /// <summary>
    /// Checks that this session still holds the player, then writes each group as a user data
    /// value (and dataVersion, the save file's version, as "SaveFileVersion"), then the
    /// statistics. Answers UpdateUserData's data (DataVersion).
    /// </summary>
    public IObservable<JSONObject> UpdatePlayerData(Dictionary<string, JSONObject> data, Dictionary<string, int> statistics, long dataVersion)
    {
        var values = new JSONObject(JSONObject.Type.OBJECT);
        foreach (var group in data)
            values.AddField(group.Key, group.Value.ToString());
        values.AddField("SaveFileVersion", dataVersion.ToString(CultureInfo.InvariantCulture));
        var request = new JSONObject();
        request.AddField("Data", values);

        var stats = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var statistic in statistics)
        {
            var update = new JSONObject();
            update.AddField("StatisticName", statistic.Key);
            update.AddField("Value", statistic.Value);
            stats.Add(update);
        }
        var statsRequest = new JSONObject();
        statsRequest.AddField("Statistics", stats);

        return CheckSession()
            .SelectMany(_ => Post("UpdateUserData", request))
            .SelectMany(result => stats.Count == 0 ? Observable.Return(result) : Post("UpdatePlayerStatistics", statsRequest).Select(_ => result));
    }

    IObservable<Unit> CheckSession()
    {
        if (sessionId == null)
            return Observable.Return(Unit.Default);
        var keys = new JSONObject(JSONObject.Type.ARRAY);
        keys.Add(JSONObject.StringObject(SESSION_KEY));
        var request = new JSONObject();
        request.AddField("Keys", keys);
        return Post("GetUserData", request).Select(data =>
        {
            var claimed = data.asJSONObject("Data", JSONObject.Type.OBJECT).asJSONObject(SESSION_KEY, JSONObject.Type.OBJECT).asString("Value", () => null);
            if (claimed != sessionId)
                throw new PlayFabException(PlayFabError.INVALID_SESSION_TICKET, "The player was claimed by another session");
            return Unit.Default;
        });
    }

    JSONObject LoginRequest(bool createAccount)
    {
        var info = new JSONObject();
        info.AddField("GetUserAccountInfo", true);
        info.AddField("GetUserData", true);
        info.AddField("GetTitleData", true);
        info.AddField("GetPlayerStatistics", true);
        var request = new JSONObject();
        request.AddField("TitleId", settings.PlayFabTitleId);
        request.AddField("CreateAccount", createAccount);
        request.AddField("InfoRequestParameters", info);
        return request;
    }

    IObservable<JSONObject> Post(string api, JSONObject request)
    {
        var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
        if (sessionTicket != null)
            headers["X-Authorization"] = sessionTicket;
        // Fixed at the first call: a DebugBuild flag in the title's Settings must not move the
        // session to another title.
        titleUrl = titleUrl ?? settings.PlayFabUrl;
        return ObservableWWW.Post(titleUrl + api, Encoding.UTF8.GetBytes(request.ToString()), headers)
            .Catch((WWWErrorException e) => Observable.Throw<string>(ToPlayFabException(e)))
            .Select(text => new JSONObject(text).asJSONObject("data", JSONObject.Type.OBJECT));
    }

    /// <summary>An answer in PlayFab's error shape becomes a PlayFabException; other failures stay as they are.</summary>
    static Exception ToPlayFabException(WWWErrorException e)
    {
        JSONObject answer = null;
        try
        {
            answer = e.HasResponse && !string.IsNullOrEmpty(e.Text) ? new JSONObject(e.Text) : null;
        }
        catch (FormatException)
        {
        }
        var name = answer.asString("error", () => null);
        if (name == null)
            return e;
        PlayFabError error;
        ERRORS.TryGetValue(name, out error);
        return new PlayFabException(error, name + " (" + answer.asInt("errorCode", () => 0) + "): " + answer.asString("errorMessage", () => string.Empty));
    }

    static readonly Dictionary<string, PlayFabError> ERRORS = new Dictionary<string, PlayFabError> {
        { "NameNotAvailable", PlayFabError.NICKNAME_NOT_AVAILABLE },
        { "ProfaneDisplayName", PlayFabError.PROFANE_DISPLAY_NAME },
        { "AccountNotFound", PlayFabError.ACCOUNT_NOT_FOUND },
        { "LinkedAccountAlreadyClaimed", PlayFabError.LINKED_ACCOUNT_ALREADY_CLAIMED },
        { "InvalidSessionTicket", PlayFabError.INVALID_SESSION_TICKET },
        { "NotAuthenticated", PlayFabError.INVALID_SESSION_TICKET },
    };
}
