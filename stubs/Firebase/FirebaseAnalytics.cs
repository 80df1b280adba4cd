// Stand-in for Firebase Analytics for Unity (Firebase.Analytics): keeps what it is given.
// Read-outs for hosts/tests: FirebaseAnalytics.LoggedEvents, UserId, UserProperties,
// AnalyticsCollectionEnabled (events are dropped while collection is disabled, as Firebase does).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<(string Name, Parameter[] Parameters)> LoggedEvents = new List<(string, Parameter[])>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
        public static string UserId { get; private set; }
        public static bool AnalyticsCollectionEnabled { get; private set; } = true;

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (!AnalyticsCollectionEnabled) return;
            LoggedEvents.Add((name, parameters == null ? new Parameter[0] : (Parameter[])parameters.Clone()));
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }

        /// <summary>A null value removes the property.</summary>
        public static void SetUserProperty(string name, string property)
        {
            if (property == null) UserProperties.Remove(name);
            else UserProperties[name] = property;
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            AnalyticsCollectionEnabled = enabled;
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () =>
            {
                LoggedEvents.Clear();
                UserProperties.Clear();
                UserId = null;
                AnalyticsCollectionEnabled = true;
            };
        }
#pragma warning restore CA2255
    }

    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }

        /// <summary>Read-out for tests.</summary>
        public string Name { get; }
        /// <summary>Read-out for tests: a string, long or double.</summary>
        public object Value { get; }

        public override string ToString() => Name + "=" + Value;
    }
}
