// Stand-in for the Unity engine (UnityEngine): Time (simulated), Debug, Application, Screen, Random
// (seeded, deterministic), Input (set by EngineHost), LayerMask, Android JNI and Social.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD;
        // The host's own time (a wall clock): it runs on across engine resets, as real time runs on
        // when an app restarts.
        static double hostTimeAtResetD;
        internal static double hostTimeD => hostTimeAtResetD + unscaledTimeD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        /// <summary>
        /// Unity's realtimeSinceStartup is real elapsed time; here it is the simulated unscaled
        /// time, moved only by Advance and PassUnscaled and set back to zero by Reset.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            timeD += dt;
            unscaledTimeD += dt;
            frameCount++;
        }
        internal static void PassUnscaled(float seconds) => unscaledTimeD += seconds;
        internal static void Reset()
        {
            hostTimeAtResetD += unscaledTimeD;
            timeD = unscaledTimeD = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => EngineHost.IsDebugBuild;
        /// <summary>
        /// Log prints only when EngineHost.Verbose is set, while Unity's Debug.Log always writes
        /// the message to the log.
        /// </summary>
        public static void Log(object message) { if (EngineHost.Verbose) Console.Out.WriteLine(message); }
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        public static string version => EngineHost.ApplicationVersion;
        public static string identifier => EngineHost.ApplicationIdentifier;
        // No stand-in passes a genuineness check.
        public static bool genuine => false;
        public static bool genuineCheckAvailable => true;
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => EngineHost.QuitRequested = true;
        public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);
        public static string absoluteURL { get; private set; } = "";
        public static event Action<string> deepLinkActivated;
        internal static void OpenDeepLink(string url) { absoluteURL = url; deepLinkActivated?.Invoke(url); }
        internal static void Reset() { targetFrameRate = -1; absoluteURL = ""; deepLinkActivated = null; }
    }

    public static class Screen
    {
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed, renewed on Reset, makes every run give the same numbers, unlike Unity,
        /// whose generator starts from a varying seed.
        /// </summary>
        static System.Random rng = new System.Random(12345);
        internal static void Reset() => rng = new System.Random(12345);
        /// <summary>
        /// NextDouble stays below 1, so, unlike Unity, maxInclusive itself comes back only through
        /// float rounding or when both bounds are equal.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    }

    public enum KeyCode { Escape = 27 }

    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    // Key and touch state for the current frame, set by EngineHost.QueueKeyPress/QueueTap: a queued key
    // is down for one frame and up in the next; a queued tap begins in one frame and ends in the next.
    public static class Input
    {
        internal static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
        internal static int queuedTaps;
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Touch[] frameTouches = new Touch[0];
        static bool mouseDown;

        internal static void NextFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            down.UnionWith(queuedKeys);
            queuedKeys.Clear();
            var touches = new List<Touch>();
            foreach (var t in frameTouches)
                if (t.phase == TouchPhase.Began) touches.Add(new Touch { phase = TouchPhase.Ended });
            mouseDown = queuedTaps > 0;
            if (mouseDown)
            {
                touches.Add(new Touch { phase = TouchPhase.Began });
                queuedTaps--;
            }
            frameTouches = touches.ToArray();
        }

        internal static void Reset()
        {
            queuedKeys.Clear(); down.Clear(); up.Clear();
            queuedTaps = 0;
            frameTouches = new Touch[0];
            mouseDown = false;
        }

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static int touchCount => frameTouches.Length;
        public static Touch GetTouch(int index) => frameTouches[index];
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
    }

    public struct LayerMask
    {
        // The built-in layers that the game names; -1 for others, like Unity for undefined layers.
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "UI" ? 5 : -1;
    }

    // Android JNI: no Java here. Calls return default values (a blank object where an AndroidJavaObject is
    // asked for); the ANDROID_ID lookup of AndroidDeviceID (Settings.Secure.getString(..., "android_id"))
    // answers EngineHost.DeviceId.
    public class AndroidJavaObject
    {
        public FieldType GetStatic<FieldType>(string fieldName) => Answer<FieldType>();
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Answer<ReturnType>();
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (typeof(ReturnType) == typeof(string) && Array.IndexOf(args, "android_id") >= 0)
                return (ReturnType)(object)EngineHost.DeviceId;
            return Answer<ReturnType>();
        }
        static T Answer<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    public static class AndroidJNIHelper
    {
        public static bool debug { get; set; }
    }

    // Social: the default platform's local user is never authenticated.
    public static class Social
    {
        static ISocialPlatform active;
        public static ISocialPlatform Active { get => active ??= new LocalSocialPlatform(); set => active = value; }
        public static ILocalUser localUser => Active.localUser;
        internal static void Reset() => active = null;

        sealed class LocalSocialPlatform : ISocialPlatform
        {
            public ILocalUser localUser { get; } = new LocalUser();
            public override string ToString() => "Local";
        }
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool, string> callback) => callback?.Invoke(false, "not available");
        }
    }
}
