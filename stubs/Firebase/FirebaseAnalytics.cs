// Stand-in for Firebase Analytics for Unity (Firebase.Analytics): keeps the logged events.
// Read-out for hosts/tests: FirebaseAnalytics.LoggedEvents. User id and properties are not kept.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<(string Name, Parameter[] Parameters)> LoggedEvents = new List<(string, Parameter[])>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            LoggedEvents.Add((name, parameters));
        }

        public static void SetUserId(string userId)
        {
        }

        public static void SetUserProperty(string name, string property)
        {
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () => LoggedEvents.Clear();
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
