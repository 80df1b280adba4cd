// Stand-in for the AdColony SDK for Unity (2.x, class AdColony): every zone always has a rewarded
// video (V4VC); ShowV4VC reports a granted reward through OnV4VCResult one frame later. A reset
// drops the callback.
using System.Runtime.CompilerServices;

public class AdColony
{
    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public static V4VCResultDelegate OnV4VCResult;

    public static void Configure(string app_version, string app_id, params string[] zone_ids)
    {
    }

    public static bool IsV4VCAvailable(string zone_id) => true;

    public static bool ShowV4VC(bool popup_result, string zone_id)
    {
        UniRx.FrameTicker.Schedule(2, () => OnV4VCResult?.Invoke(true, "reward", 1));
        return true;
    }

#pragma warning disable CA2255
    [ModuleInitializer]
    internal static void RegisterReset()
    {
        UnityEngine.EngineHost.ResetHooks += () => OnV4VCResult = null;
    }
#pragma warning restore CA2255
}
