// Stand-in for the PlayFab game server: an in-process handler for the client API calls the game makes
// (LoginWithCustomID, LoginWithFacebook, GetTime, UpdateUserTitleDisplayName, GetUserData,
// UpdateUserData, UpdatePlayerStatistics, LinkFacebookAccount), answering PlayFab's JSON envelope
// from memory. Host hook: `ObservableWWW.RegisterHandler(host, server.Handle)`; keep the object to
// keep the accounts across game restarts.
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
        public DateTime Created;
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
        /// <summary>Server time (GetTime); by default it moves with the engine's real time.</summary>
        public Func<DateTime> Clock = () => StartDate.AddSeconds(Time.realtimeSinceStartup);
        /// <summary>Names of the calls answered so far, in order.</summary>
        public readonly List<string> Calls = new List<string>();

        readonly Dictionary<string, PlayFabAccount> tickets = new Dictionary<string, PlayFabAccount>();
        readonly List<(string Api, string Error)> failures = new List<(string, string)>();
        int ticketCount;
        // Quotes inside string values stay \" (as PlayFab writes them), not \u0022.
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static readonly Dictionary<string, int> ErrorCodes = new Dictionary<string, int> {
            { "InvalidParams", 1000 }, { "AccountNotFound", 1001 }, { "AccountAlreadyLinked", 1011 },
            { "LinkedAccountAlreadyClaimed", 1012 }, { "NameNotAvailable", 1058 },
            { "NotAuthenticated", 1074 }, { "ServiceUnavailable", 1123 }, { "ProfaneDisplayName", 1259 },
        };

        public PlayFabAccount FindByCustomId(string customId)
        {
            return Accounts.FirstOrDefault(a => a.CustomId == customId);
        }

        /// <summary>The next call to api (a name like "UpdateUserData") answers this PlayFab error.</summary>
        public void FailNext(string api, string error = "ServiceUnavailable", int times = 1)
        {
            for (int i = 0; i < times; i++)
                failures.Add((api, error));
        }

        public WWWResponse Handle(WWWRequest request)
        {
            var api = request.Url.Substring(request.Url.LastIndexOf('/') + 1);
            Calls.Add(api);
            var body = (string.IsNullOrEmpty(request.Body) ? null : JsonNode.Parse(request.Body)) as JsonObject ?? new JsonObject();
            var failure = failures.FindIndex(f => f.Api == api);
            if (failure >= 0)
            {
                var error = failures[failure].Error;
                failures.RemoveAt(failure);
                return Error(error, "Failure requested by the test");
            }
            if (api == "LoginWithCustomID")
                return Login(body, a => a.CustomId == (string)body["CustomId"], a => a.CustomId = (string)body["CustomId"]);
            if (api == "LoginWithFacebook")
                return Login(body, a => a.FacebookId != null && a.FacebookId == (string)body["AccessToken"], a => a.FacebookId = (string)body["AccessToken"]);

            string ticket = null;
            request.Headers?.TryGetValue("X-Authorization", out ticket);
            if (ticket == null || !tickets.TryGetValue(ticket, out var account))
                return Error("NotAuthenticated", "This API method does not allow anonymous callers.", 401);

            switch (api)
            {
                case "GetTime":
                    return Ok(new JsonObject { ["Time"] = Clock().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") });
                case "UpdateUserTitleDisplayName":
                    var name = (string)body["DisplayName"];
                    if (name == null || name.Length < 3 || name.Length > 25)
                        return Error("InvalidParams", "Invalid input parameters");
                    if (Accounts.Any(a => a != account && a.DisplayName == name))
                        return Error("NameNotAvailable", "Name not available");
                    account.DisplayName = name;
                    return Ok(new JsonObject { ["DisplayName"] = name });
                case "GetUserData":
                    var keys = body["Keys"] is JsonArray list ? list.Select(k => (string)k).ToList() : account.UserData.Keys.ToList();
                    return Ok(new JsonObject { ["Data"] = Records(account, keys), ["DataVersion"] = account.DataVersion });
                case "UpdateUserData":
                    foreach (var pair in body["Data"] as JsonObject ?? new JsonObject())
                    {
                        if (pair.Value == null)
                            account.UserData.Remove(pair.Key);
                        else
                            account.UserData[pair.Key] = (string)pair.Value;
                    }
                    foreach (var key in body["KeysToRemove"] as JsonArray ?? new JsonArray())
                        account.UserData.Remove((string)key);
                    account.DataVersion++;
                    return Ok(new JsonObject { ["DataVersion"] = account.DataVersion });
                case "UpdatePlayerStatistics":
                    foreach (var statistic in body["Statistics"] as JsonArray ?? new JsonArray())
                        account.Statistics[(string)statistic["StatisticName"]] = (int)statistic["Value"];
                    return Ok(new JsonObject());
                case "LinkFacebookAccount":
                    var facebookId = (string)body["AccessToken"];
                    var holder = Accounts.FirstOrDefault(a => a != account && a.FacebookId == facebookId);
                    bool force = body["ForceLink"] != null && (bool)body["ForceLink"];
                    if (holder != null && !force)
                        return Error("LinkedAccountAlreadyClaimed", "Linked account already claimed");
                    if (account.FacebookId != null && account.FacebookId != facebookId && !force)
                        return Error("AccountAlreadyLinked", "Account already linked");
                    if (holder != null)
                        holder.FacebookId = null;
                    account.FacebookId = facebookId;
                    return Ok(new JsonObject());
                default:
                    return Error("InvalidParams", "Unknown API " + api, 404);
            }
        }

        WWWResponse Login(JsonObject body, Func<PlayFabAccount, bool> match, Action<PlayFabAccount> setId)
        {
            var account = Accounts.FirstOrDefault(match);
            bool created = false;
            if (account == null)
            {
                if (body["CreateAccount"] == null || !(bool)body["CreateAccount"])
                    return Error("AccountNotFound", "User not found");
                account = new PlayFabAccount { PlayFabId = (Accounts.Count + 1).ToString("X16"), Created = Clock() };
                setId(account);
                Accounts.Add(account);
                created = true;
            }
            var ticket = account.PlayFabId + "-" + (++ticketCount);
            tickets[ticket] = account;
            var data = new JsonObject {
                ["SessionTicket"] = ticket,
                ["PlayFabId"] = account.PlayFabId,
                ["NewlyCreated"] = created,
            };
            if (body["InfoRequestParameters"] is JsonObject info)
                data["InfoResultPayload"] = Payload(account, info);
            return Ok(data);
        }

        JsonObject Payload(PlayFabAccount account, JsonObject info)
        {
            var payload = new JsonObject();
            if (Asked(info, "GetUserAccountInfo"))
            {
                var titleInfo = new JsonObject { ["Created"] = account.Created.ToString("o") };
                if (account.DisplayName != null)
                    titleInfo["DisplayName"] = account.DisplayName;
                var accountInfo = new JsonObject {
                    ["PlayFabId"] = account.PlayFabId,
                    ["Created"] = account.Created.ToString("o"),
                    ["TitleInfo"] = titleInfo,
                };
                if (account.CustomId != null)
                    accountInfo["CustomIdInfo"] = new JsonObject { ["CustomId"] = account.CustomId };
                if (account.FacebookId != null)
                    accountInfo["FacebookInfo"] = new JsonObject { ["FacebookId"] = account.FacebookId };
                payload["AccountInfo"] = accountInfo;
            }
            if (Asked(info, "GetUserData"))
            {
                payload["UserData"] = Records(account, account.UserData.Keys);
                payload["UserDataVersion"] = account.DataVersion;
            }
            if (Asked(info, "GetTitleData"))
            {
                var titleData = new JsonObject();
                foreach (var pair in TitleData)
                    titleData[pair.Key] = pair.Value;
                payload["TitleData"] = titleData;
            }
            if (Asked(info, "GetPlayerStatistics"))
                payload["PlayerStatistics"] = new JsonArray(account.Statistics
                    .Select(s => (JsonNode)new JsonObject { ["StatisticName"] = s.Key, ["Value"] = s.Value, ["Version"] = 0 }).ToArray());
            return payload;
        }

        static bool Asked(JsonObject info, string flag)
        {
            return info[flag] != null && (bool)info[flag];
        }

        static JsonObject Records(PlayFabAccount account, IEnumerable<string> keys)
        {
            var records = new JsonObject();
            foreach (var key in keys.Where(account.UserData.ContainsKey))
                records[key] = new JsonObject { ["Value"] = account.UserData[key], ["Permission"] = "Private" };
            return records;
        }

        static WWWResponse Ok(JsonObject data)
        {
            var envelope = new JsonObject { ["code"] = 200, ["status"] = "OK", ["data"] = data };
            return new WWWResponse { StatusCode = 200, Text = envelope.ToJsonString(Json) };
        }

        static WWWResponse Error(string error, string message, int status = 400)
        {
            int code;
            ErrorCodes.TryGetValue(error, out code);
            var envelope = new JsonObject {
                ["code"] = status,
                ["status"] = status == 401 ? "Unauthorized" : status == 404 ? "NotFound" : "BadRequest",
                ["error"] = error,
                ["errorCode"] = code,
                ["errorMessage"] = message,
            };
            return new WWWResponse { StatusCode = status, Text = envelope.ToJsonString(Json) };
        }
    }
}
