// Stand-in for Firebase Analytics for Unity (Firebase.Analytics): keeps the logged events, the user id
// and the user properties. Read-out for hosts/tests: FirebaseAnalytics.LoggedEvents, UserId, UserProperties.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<(string Name, Parameter[] Parameters)> LoggedEvents = new List<(string, Parameter[])>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            // Only recorded here until a reset; Firebase itself sends the event to Analytics.
            LoggedEvents.Add((name, parameters));
        }

        public static string UserId { get; private set; }
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }

        public static void SetUserProperty(string name, string property)
        {
            // A null property stays stored under its name; Firebase instead removes it.
            UserProperties[name] = property;
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () =>
            {
                LoggedEvents.Clear();
                UserId = null;
                UserProperties.Clear();
            };
        }
#pragma warning restore CA2255
    }

    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }

        /// <summary>Read-out for tests.</summary>
        public string Name { get; }
        /// <summary>Read-out for tests.</summary>
        public string Value { get; }
    }
}
