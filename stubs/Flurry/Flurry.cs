// Stand-in for the Flurry Analytics plugin for Unity (namespace Analytics): keeps the logged events.
// Read-out for hosts/tests: Flurry.Instance.LoggedEvents (parameters copied at the call). A reset
// makes a fresh Instance.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Analytics
{
    public class Flurry
    {
        public static Flurry Instance { get; private set; } = new Flurry();

        public readonly List<(string EventName, Dictionary<string, string> Parameters)> LoggedEvents =
            new List<(string, Dictionary<string, string>)>();

        public void StartSession(string iosApiKey, string androidApiKey)
        {
        }

        public void LogAppVersion(string version)
        {
        }

        public void LogUserID(string id)
        {
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            LoggedEvents.Add((eventName, new Dictionary<string, string>(parameters)));
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () => Instance = new Flurry();
        }
#pragma warning restore CA2255
    }
}
