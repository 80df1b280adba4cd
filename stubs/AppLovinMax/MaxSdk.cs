// Stand-in for the AppLovin MAX SDK for Unity (MaxSdk, MaxSdkCallbacks): a rewarded ad is always
// ready; ShowRewardedAd raises OnRewardedAdReceivedRewardEvent and then OnRewardedAdHiddenEvent one
// frame later. A reset drops the handlers.
using System;
using System.Runtime.CompilerServices;

public class MaxSdk
{
    public struct Reward
    {
    }

    public static void InitializeSdk()
    {
    }

    public static void LoadRewardedAd(string adUnitIdentifier)
    {
    }

    public static bool IsRewardedAdReady(string adUnitIdentifier) => true;

    public static void ShowRewardedAd(string adUnitIdentifier)
    {
        UniRx.FrameTicker.Schedule(2, () => MaxSdkCallbacks.RewardedAdWatched(adUnitIdentifier));
    }
}

public static class MaxSdkCallbacks
{
    public static event Action<string, MaxSdk.Reward> OnRewardedAdReceivedRewardEvent;
    public static event Action<string> OnRewardedAdHiddenEvent;

    internal static void RewardedAdWatched(string adUnitIdentifier)
    {
        OnRewardedAdReceivedRewardEvent?.Invoke(adUnitIdentifier, new MaxSdk.Reward());
        OnRewardedAdHiddenEvent?.Invoke(adUnitIdentifier);
    }

#pragma warning disable CA2255
    [ModuleInitializer]
    internal static void RegisterReset()
    {
        UnityEngine.EngineHost.ResetHooks += () =>
        {
            OnRewardedAdReceivedRewardEvent = null;
            OnRewardedAdHiddenEvent = null;
        };
    }
#pragma warning restore CA2255
}
