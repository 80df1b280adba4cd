// Stand-in for the native (Android) side of the cross-promotion plugin (XPromoNative): which app
// packages the device has installed, and launching one. Host/test settable: InstalledPackages;
// read-out: Launched. A reset empties both.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace XPromoNative
{
    public static class XPromoDevice
    {
        public static readonly HashSet<string> InstalledPackages = new HashSet<string>();
        public static readonly List<string> Launched = new List<string>();

        public static bool IsInstalled(string package) => InstalledPackages.Contains(package);

        public static void Launch(string package) => Launched.Add(package);

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () =>
            {
                InstalledPackages.Clear();
                Launched.Clear();
            };
        }
#pragma warning restore CA2255
    }
}
