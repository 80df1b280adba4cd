// Stand-in for the Chartboost SDK for Unity (ChartboostSDK): every location always has a rewarded
// video; showRewardedVideo raises didCompleteRewardedVideo and then didDismissRewardedVideo one
// frame later. A plain class here (the SDK's is a MonoBehaviour, none of whose members is used).
// A reset drops the handlers.
using System;
using System.Runtime.CompilerServices;

namespace ChartboostSDK
{
    public class CBLocation
    {
        readonly string name;

        CBLocation(string name)
        {
            this.name = name;
        }

        public static CBLocation locationFromName(string name) => new CBLocation(name);

        public override string ToString() => name;
    }

    public class Chartboost
    {
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;

        public static bool hasRewardedVideo(CBLocation location) => true;

        public static void showRewardedVideo(CBLocation location)
        {
            UniRx.FrameTicker.Schedule(2, () =>
            {
                didCompleteRewardedVideo?.Invoke(location, 1);
                didDismissRewardedVideo?.Invoke(location);
            });
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () =>
            {
                didCompleteRewardedVideo = null;
                didDismissRewardedVideo = null;
            };
        }
#pragma warning restore CA2255
    }
}
