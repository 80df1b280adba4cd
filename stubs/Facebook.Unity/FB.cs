// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialization, app events, login and
// logout, app requests and Graph API calls. Init succeeds at once; app events are kept in
// FB.LoggedAppEvents for tests to read. A login answers cancelled unless a test's own call to
// FB.SetLoggedInUser set a user; then it succeeds as that user, the Graph answers "/me/picture"
// (a texture) and "/me/friends" (the user's friends), and the friend selector of an app request
// picks every friend who has not installed the app (cancelled when there is none or when logged out).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    internal class Result : IAppRequestResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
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
        static bool isLoggedIn;

        /// <summary>False until Init is called.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>For tests: logins from now on succeed as userId, whose friends are these.</summary>
        public static void SetLoggedInUser(string userId, params (string Id, string Name, bool Installed)[] friends)
        {
            testUserId = userId;
            testFriends = friends;
        }

        public static void Init()
        {
            IsInitialized = true;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            LoggedAppEvents.Add((logEvent, valueToSum, new Dictionary<string, object>(parameters)));
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
        {
            isLoggedIn = testUserId != null;
            callback(new Result { Cancelled = !isLoggedIn });
        }

        public static void LogOut()
        {
            isLoggedIn = false;
        }

        public static void AppRequest(string message, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            var picked = isLoggedIn ? testFriends.Where(f => !f.Installed).Select(f => f.Id).ToList() : new List<string>();
            callback(new Result { Cancelled = picked.Count == 0, To = picked.Count == 0 ? null : picked });
        }

        /// <summary>The game asks only "/me/picture..." and "/me/friends...", after a login.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            callback(query.StartsWith("/me/picture") ? new Result { Texture = new Texture2D(128, 128) } : new Result {
                RawResult = JsonSerializer.Serialize(new {
                    data = testFriends.Select(f => new { id = f.Id, name = f.Name, installed = f.Installed }) }) });
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () =>
            {
                IsInitialized = false;
                isLoggedIn = false;
                testUserId = null;
                testFriends = new (string, string, bool)[0];
                LoggedAppEvents.Clear();
            };
        }
#pragma warning restore CA2255
    }
}
