// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialized; an ad shown reports
// its result one frame later. Host hook: Advertisement.NextResult, the result of the next ad shown
// (Finished unless a test sets Skipped or Failed; showing an ad sets it back). A reset clears both.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static ShowResult NextResult = ShowResult.Finished;
        static bool initialized;

        public static void Initialize(string gameId, bool testMode) => initialized = true;

        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = NextResult;
            NextResult = ShowResult.Finished;
            UniRx.FrameTicker.Schedule(2, () => options.resultCallback?.Invoke(result));
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            EngineHost.ResetHooks += () =>
            {
                initialized = false;
                NextResult = ShowResult.Finished;
            };
        }
#pragma warning restore CA2255
    }
}
