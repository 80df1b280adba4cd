// Stand-in for the Vungle SDK for Unity (4.x, class Vungle): an ad is always available; playAd
// raises onAdFinishedEvent for a completed view one frame later. A reset drops the handlers.
using System;
using System.Runtime.CompilerServices;

public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
}

public class Vungle
{
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static void init(string androidAppId, string iosAppId)
    {
    }

    public static bool isAdvertAvailable() => true;

    public static void playAd()
    {
        UniRx.FrameTicker.Schedule(2, () => onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = true }));
    }

#pragma warning disable CA2255
    [ModuleInitializer]
    internal static void RegisterReset()
    {
        UnityEngine.EngineHost.ResetHooks += () => onAdFinishedEvent = null;
    }
#pragma warning restore CA2255
}
