// Stand-in for the Unity engine (UnityEngine): Time (simulated), Debug, Application, Screen, Random
// (seeded, deterministic), Input (set by EngineHost), LayerMask, Android JNI and Social.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            timeD += deltaTime;
            unscaledTimeD += dt;
            frameCount++;
        }
        internal static void PassUnscaled(float seconds) => unscaledTimeD += seconds;
        internal static void Reset()
        {
            timeD = unscaledTimeD = 0;
            deltaTime = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => EngineHost.IsDebugBuild;
        public static void Log(object message) { if (EngineHost.Verbose) Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath;
        public static string version => EngineHost.ApplicationVersion;
        public static string identifier => EngineHost.ApplicationIdentifier;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => true;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        public static void Quit() => EngineHost.QuitRequested = true;
        public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);
        public static string absoluteURL { get; private set; } = "";
        public static event Action<string> deepLinkActivated;
        internal static void OpenDeepLink(string url) { absoluteURL = url; deepLinkActivated?.Invoke(url); }
        internal static void Reset() { targetFrameRate = -1; dataPath = null; absoluteURL = ""; deepLinkActivated = null; }
    }

    public static class Screen
    {
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;
        public static float dpi => 420f;
    }

    public static class Random
    {
        static System.Random rng = new System.Random(12345);
        internal static void Reset() => rng = new System.Random(12345);
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)rng.NextDouble();
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    // Key and touch state for the current frame, set by EngineHost.QueueKeyPress/QueueTap.
    public static class Input
    {
        internal static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
        internal static readonly List<Vector2> queuedTaps = new List<Vector2>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Touch[] frameTouches = new Touch[0];
        static bool mouseDown, mouseUp;

        internal static void NextFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            down.UnionWith(queuedKeys);
            queuedKeys.Clear();
            var ended = new List<Touch>();
            foreach (var t in frameTouches)
                if (t.phase == TouchPhase.Began) ended.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Ended, tapCount = 1 });
            mouseUp = ended.Count > 0;
            mouseDown = queuedTaps.Count > 0;
            if (queuedTaps.Count > 0)
            {
                ended.Add(new Touch { fingerId = 0, position = queuedTaps[0], phase = TouchPhase.Began, tapCount = 1 });
                mousePosition = queuedTaps[0];
                queuedTaps.RemoveAt(0);
            }
            frameTouches = ended.ToArray();
        }

        internal static void Reset()
        {
            queuedKeys.Clear(); queuedTaps.Clear(); down.Clear(); up.Clear();
            frameTouches = new Touch[0];
            mouseDown = mouseUp = false;
            mousePosition = Vector3.zero;
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static int touchCount => frameTouches.Length;
        public static Touch GetTouch(int index) => frameTouches[index];
        public static Touch[] touches => (Touch[])frameTouches.Clone();
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
        public static Vector3 mousePosition { get; private set; }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        // Built-in layers by their index; any other name gets a stable number in 8..31 from its letters.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(names, layerName);
            if (i >= 0) return i;
            int h = 0;
            foreach (char ch in layerName) h = (h * 31 + ch) & 0xFFFFFF;
            return 8 + h % 24;
        }
    }

    // Android JNI: no Java here. Calls return default values; the ANDROID_ID lookup of AndroidDeviceID
    // (Settings.Secure.getString(..., "android_id")) answers EngineHost.DeviceId.
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public FieldType GetStatic<FieldType>(string fieldName) => Answer<FieldType>();
        public FieldType Get<FieldType>(string fieldName) => Answer<FieldType>();
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Answer<ReturnType>();
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (typeof(ReturnType) == typeof(string) && Array.IndexOf(args ?? new object[0], "android_id") >= 0)
                return (ReturnType)(object)EngineHost.DeviceId;
            return Answer<ReturnType>();
        }
        static T Answer<T>() =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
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
            public string userName => "";
            public string id => "0";
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
            public void Authenticate(Action<bool, string> callback) => callback?.Invoke(false, "not available");
        }
    }
}
