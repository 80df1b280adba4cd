// Stand-in for the PlayFab game server: an in-process handler for the client API calls the game makes
// (LoginWithCustomID, LoginWithFacebook, GetTime, UpdateUserTitleDisplayName, GetUserData,
// UpdateUserData, UpdatePlayerStatistics, LinkFacebookAccount), answering PlayFab's JSON envelope
// ("data", or "error" and "errorMessage") from memory. Host hook:
// `ObservableWWW.RegisterHandler(host, server.Handle)`; keep the object to keep the accounts across
// game restarts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UniRx;
using UnityEngine;

namespace PlayFab.Stub
{
    /// <summary>One player account as the server keeps it.</summary>
    public class PlayFabAccount
    {
        public string PlayFabId;
        public string CustomId;
        public string FacebookId;
        public string DisplayName;
        public readonly Dictionary<string, string> UserData = new Dictionary<string, string>();
        public uint DataVersion;
        public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
    }

    public class PlayFabServer
    {
        public static readonly DateTime StartDate = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Title data ("Settings" holds the game's settings overrides as a JSON string).</summary>
        public readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public readonly List<PlayFabAccount> Accounts = new List<PlayFabAccount>();
        // Server time (GetTime): StartDate when the server is made, then the host's time, which goes on
        // across game restarts (and the time passed between them).
        readonly double created = Time.hostTimeD;
        /// <summary>Names of the calls answered so far, in order.</summary>
        public readonly List<string> Calls = new List<string>();

        readonly Dictionary<string, PlayFabAccount> tickets = new Dictionary<string, PlayFabAccount>();
        readonly List<string> failures = new List<string>();
        // Quotes inside string values stay \" (as PlayFab writes them), not \u0022.
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public PlayFabAccount FindByCustomId(string customId)
        {
            return Accounts.FirstOrDefault(a => a.CustomId == customId);
        }

        /// <summary>The next call to api (a name like "UpdateUserData") answers ServiceUnavailable.</summary>
        public void FailNext(string api)
        {
            failures.Add(api);
        }

        public WWWResponse Handle(WWWRequest request)
        {
            var api = request.Url.Substring(request.Url.LastIndexOf('/') + 1);
            Calls.Add(api);
            var body = (JsonObject)JsonNode.Parse(request.Body);
            if (failures.Remove(api))
                return Error("ServiceUnavailable", "Failure requested by the test");
            if (api == "LoginWithCustomID")
                return Login(body, a => a.CustomId == (string)body["CustomId"], a => a.CustomId = (string)body["CustomId"]);
            if (api == "LoginWithFacebook")
                return Login(body, a => a.FacebookId != null && a.FacebookId == (string)body["AccessToken"], a => a.FacebookId = (string)body["AccessToken"]);

            if (!request.Headers.TryGetValue("X-Authorization", out var ticket) || !tickets.TryGetValue(ticket, out var account))
                return Error("NotAuthenticated", "This API method does not allow anonymous callers.");

            switch (api)
            {
                case "GetTime":
                    // Time runs from a fixed date set when the server is made, not from the real
                    // UTC clock that PlayFab answers with.
                    return Ok(new JsonObject { ["Time"] = StartDate.AddSeconds(Time.hostTimeD - created).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") });
                case "UpdateUserTitleDisplayName":
                    var name = (string)body["DisplayName"];
                    if (name == null || name.Length < 3 || name.Length > 25)
                        return Error("InvalidParams", "Invalid input parameters");
                    if (Accounts.Any(a => a != account && a.DisplayName == name))
                        return Error("NameNotAvailable", "Name not available");
                    account.DisplayName = name;
                    return Ok(new JsonObject { ["DisplayName"] = name });
                case "GetUserData":
                    // Keys must be given here, where PlayFab returns every key when none are
                    // given; records carry only Value, without LastUpdated and Permission.
                    return Ok(new JsonObject { ["Data"] = Records(account, ((JsonArray)body["Keys"]).Select(k => (string)k)) });
                case "UpdateUserData":
                    foreach (var pair in (JsonObject)body["Data"])
                        account.UserData[pair.Key] = (string)pair.Value;
                    account.DataVersion++;
                    return Ok(new JsonObject { ["DataVersion"] = account.DataVersion });
                case "UpdatePlayerStatistics":
                    foreach (var statistic in (JsonArray)body["Statistics"])
                        account.Statistics[(string)statistic["StatisticName"]] = (int)statistic["Value"];
                    return Ok(new JsonObject());
                default: // LinkFacebookAccount
                    var facebookId = (string)body["AccessToken"];
                    var holder = Accounts.FirstOrDefault(a => a != account && a.FacebookId == facebookId);
                    bool force = (bool)body["ForceLink"];
                    if (holder != null && !force)
                        return Error("LinkedAccountAlreadyClaimed", "Linked account already claimed");
                    if (account.FacebookId != null && account.FacebookId != facebookId && !force)
                        return Error("AccountAlreadyLinked", "Account already linked");
                    if (holder != null)
                        holder.FacebookId = null;
                    account.FacebookId = facebookId;
                    return Ok(new JsonObject());
            }
        }

        /// <summary>Answers the session ticket, the PlayFabId and the InfoResultPayload (AccountInfo, UserData, TitleData).</summary>
        WWWResponse Login(JsonObject body, Func<PlayFabAccount, bool> match, Action<PlayFabAccount> setId)
        {
            var account = Accounts.FirstOrDefault(match);
            if (account == null)
            {
                if (!(bool)body["CreateAccount"])
                    return Error("AccountNotFound", "User not found");
                // Ids here count up in 16 hex digits, so the first account gets 0000000000000001.
                account = new PlayFabAccount { PlayFabId = (Accounts.Count + 1).ToString("X16") };
                setId(account);
                Accounts.Add(account);
            }
            var ticket = account.PlayFabId + "-" + (tickets.Count + 1);
            tickets[ticket] = account;
            var titleInfo = new JsonObject();
            if (account.DisplayName != null)
                titleInfo["DisplayName"] = account.DisplayName;
            var accountInfo = new JsonObject { ["PlayFabId"] = account.PlayFabId, ["TitleInfo"] = titleInfo };
            if (account.FacebookId != null)
                accountInfo["FacebookInfo"] = new JsonObject { ["FacebookId"] = account.FacebookId };
            var titleData = new JsonObject();
            foreach (var pair in TitleData)
                titleData[pair.Key] = pair.Value;
            // The payload is always complete here, whatever InfoRequestParameters ask for; PlayFab
            // returns only the requested parts.
            return Ok(new JsonObject {
                ["SessionTicket"] = ticket,
                ["PlayFabId"] = account.PlayFabId,
                ["InfoResultPayload"] = new JsonObject {
                    ["AccountInfo"] = accountInfo,
                    ["UserData"] = Records(account, account.UserData.Keys),
                    ["TitleData"] = titleData,
                },
            });
        }

        static JsonObject Records(PlayFabAccount account, IEnumerable<string> keys)
        {
            var records = new JsonObject();
            foreach (var key in keys.Where(account.UserData.ContainsKey))
                records[key] = new JsonObject { ["Value"] = account.UserData[key] };
            return records;
        }

        static WWWResponse Ok(JsonObject data)
        {
            return new WWWResponse { StatusCode = 200, Text = new JsonObject { ["data"] = data }.ToJsonString(Json) };
        }

        static WWWResponse Error(string error, string message)
        {
            var envelope = new JsonObject { ["error"] = error, ["errorMessage"] = message };
            // Errors carry only error and errorMessage, without PlayFab's code, status and numeric
            // errorCode.
            return new WWWResponse { StatusCode = 400, Text = envelope.ToJsonString(Json) };
        }
    }
}
