// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialization, app events, login and
// logout, app requests and Graph API calls. Init succeeds at once; app events are kept in
// FB.LoggedAppEvents for tests to read. A login answers cancelled unless a test's own call to
// FB.SetLoggedInUser set a user; then it succeeds as that user, the Graph answers "/me/picture"
// (a texture) and "/me/friends" (the user's friends), and the friend selector of an app request
// picks every friend who has not installed the app (cancelled when there is none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    internal class Result : ILoginResult, IAppRequestResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }
        public IEnumerable<string> To { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        /// <summary>Read-out for hosts/tests: every LogAppEvent call (parameters copied at the call).</summary>
        public static readonly List<(string LogEvent, float? ValueToSum, Dictionary<string, object> Parameters)> LoggedAppEvents =
            new List<(string, float?, Dictionary<string, object>)>();

        static string testUserId;
        static (string Id, string Name, bool Installed)[] testFriends = new (string, string, bool)[0];

        /// <summary>False until Init is called.</summary>
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        /// <summary>For tests: logins from now on succeed as userId, whose friends are these.</summary>
        public static void SetLoggedInUser(string userId, params (string Id, string Name, bool Installed)[] friends)
        {
            testUserId = userId;
            testFriends = friends;
        }

        public static void Init(Action onInitComplete = null, Action<bool> onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LoggedAppEvents.Add((logEvent, valueToSum,
                parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters)));
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            IsLoggedIn = testUserId != null;
            callback?.Invoke(new Result {
                Cancelled = !IsLoggedIn,
                AccessToken = IsLoggedIn ? new AccessToken { UserId = testUserId, TokenString = "token-" + testUserId } : null,
            });
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            var picked = IsLoggedIn ? testFriends.Where(f => !f.Installed).Select(f => f.Id).ToList() : new List<string>();
            callback?.Invoke(new Result { Cancelled = picked.Count == 0, To = picked.Count == 0 ? null : picked });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var path = query.Split('?')[0].TrimStart('/');
            var result = new Result();
            if (!IsLoggedIn)
                result.Error = "An active access token must be used to query information about the current user.";
            else if (path == "me/picture")
                result.Texture = new Texture2D(128, 128);
            else if (path == "me/friends")
                result.RawResult = JsonSerializer.Serialize(new {
                    data = testFriends.Select(f => new { id = f.Id, name = f.Name, installed = f.Installed }) });
            else
                result.Error = "Unknown path components: /" + path;
            callback?.Invoke(result);
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () =>
            {
                IsInitialized = false;
                IsLoggedIn = false;
                testUserId = null;
                testFriends = new (string, string, bool)[0];
                LoggedAppEvents.Clear();
            };
        }
#pragma warning restore CA2255
    }
}
