// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialization and app events.
// Init succeeds at once; app events are kept in FB.LoggedAppEvents for tests to read.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>Read-out for hosts/tests: every LogAppEvent call (parameters copied at the call).</summary>
        public static readonly List<(string LogEvent, float? ValueToSum, Dictionary<string, object> Parameters)> LoggedAppEvents =
            new List<(string, float?, Dictionary<string, object>)>();

        /// <summary>False until Init is called.</summary>
        public static bool IsInitialized { get; private set; }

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

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () =>
            {
                IsInitialized = false;
                LoggedAppEvents.Clear();
            };
        }
#pragma warning restore CA2255
    }
}
