// Stand-in for the Flurry Analytics plugin for Unity (namespace Analytics): keeps what it is given.
// Read-outs for hosts/tests on Flurry.Instance: LoggedEvents (parameters copied at the call),
// UserId, AppVersion, SessionStarted, IosApiKey, AndroidApiKey. A reset makes a fresh Instance.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Analytics
{
    public class Flurry
    {
        public static Flurry Instance { get; private set; } = new Flurry();

        public readonly List<(string EventName, Dictionary<string, string> Parameters)> LoggedEvents =
            new List<(string, Dictionary<string, string>)>();
        public string UserId { get; private set; }
        public string AppVersion { get; private set; }
        public bool SessionStarted { get; private set; }
        public string IosApiKey { get; private set; }
        public string AndroidApiKey { get; private set; }

        public void StartSession(string iosApiKey, string androidApiKey)
        {
            IosApiKey = iosApiKey;
            AndroidApiKey = androidApiKey;
            SessionStarted = true;
        }

        public void LogAppVersion(string version)
        {
            AppVersion = version;
        }

        public void LogUserID(string id)
        {
            UserId = id;
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            LoggedEvents.Add((eventName,
                parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters)));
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
