// Host hook of the Unity engine stand-in (UnityEngine): EngineHost is the one class through which the
// host (example/, tests) drives the engine: the frame loop (Step/Run), Reset, scene and prefab
// registration, the stand-in for scene files (FillSerializedFields), application pause, input and
// clicks. It also holds the lifecycle machinery (Awake/OnEnable/Start/Update/LateUpdate/OnDisable/
// OnDestroy by reflection), coroutines and end-of-frame destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // ---- settable host values and read-outs ----
        public static string ApplicationVersion = "1.0.0";
        public static string ApplicationIdentifier = "com.example.game";
        public static bool IsDebugBuild;
        public static int ScreenWidth = 1080;
        public static int ScreenHeight = 1920;
        public static string DeviceId = "device-0001";
        public static bool Verbose;
        public static bool QuitRequested;
        public static List<string> OpenedUrls = new List<string>();
        public static List<Exception> Errors = new List<Exception>();

        internal static event Action AfterLateUpdate;
        internal static event Action ResetHooks;

        // ---- engine state ----
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> needStart = new List<MonoBehaviour>();
        static MonoBehaviour[] sorted = new MonoBehaviour[0], withUpdate = sorted, withLateUpdate = sorted;
        static bool sortedDirty;
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<MonoBehaviour> deferredList = new List<MonoBehaviour>();
        static int deferDepth;
        internal static bool inStep;

        internal static void ReportException(Exception e)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            Errors.Add(e);
            Debug.LogException(e);
        }

        // ---- frame loop ----
        public static void Step(float deltaTime = 1f / 30f)
        {
            if (inStep) throw new InvalidOperationException("EngineHost.Step called inside a frame");
            inStep = true;
            try
            {
                Time.Advance(deltaTime);
                Input.NextFrame();
                RunStarts();
                CallEach(Msg.Update);
                RunCoroutines();
                CallEach(Msg.LateUpdate);
                try { AfterLateUpdate?.Invoke(); } catch (Exception e) { ReportException(e); }
                FlushDestroyQueue();
            }
            finally { inStep = false; }
            SceneManager.RunPendingLoad();
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            double end = Time.unscaledTimeD + seconds - deltaTime * 1e-3;
            while (Time.unscaledTimeD < end) Step(deltaTime);
        }

        public static void PassTimeWithoutFrames(float seconds) => Time.PassUnscaled(seconds);

        // Start for behaviours that are awake, enabled and live, before their first Update (repeated
        // for behaviours that those Start calls create).
        static void RunStarts()
        {
            for (int round = 0; round < 10 && needStart.Count > 0; round++)
            {
                needStart.RemoveAll(mb => mb.started || mb.destroyed);
                var ready = needStart.Where(mb => mb.awoken && mb.enabled && mb.gameObject.liveActive)
                    .OrderBy(mb => ExecutionOrder(mb.GetType())).ToList();
                if (ready.Count == 0) return;
                foreach (var mb in ready)
                {
                    if (mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.liveActive) continue;
                    mb.started = true;
                    Call(mb, Msg.Start);
                }
            }
        }

        // As in Unity, a behaviour enabled during the pass joins it at the next frame.
        static void CallEach(Msg msg)
        {
            SortedLive();
            Func<MonoBehaviour, bool> live = mb => mb.started && !mb.destroyed && mb.enabled && mb.gameObject.liveActive;
            foreach (var mb in (msg == Msg.Update ? withUpdate : withLateUpdate).Where(live).ToArray())
                if (live(mb)) Call(mb, msg);
        }

        // Behaviours by [DefaultExecutionOrder] (stable), rebuilt only when the set changed.
        static MonoBehaviour[] SortedLive()
        {
            if (sortedDirty)
            {
                behaviours.RemoveAll(b => b.destroyed);
                sorted = behaviours.OrderBy(b => ExecutionOrder(b.GetType())).ToArray();
                withUpdate = sorted.Where(b => Messages(b)[(int)Msg.Update] != null).ToArray();
                withLateUpdate = sorted.Where(b => Messages(b)[(int)Msg.LateUpdate] != null).ToArray();
                sortedDirty = false;
            }
            return sorted;
        }

        internal static void AddBehaviour(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            needStart.Add(mb);
            sortedDirty = true;
        }

        // ---- lifecycle ----
        internal enum Msg { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationFocus }
        static readonly Dictionary<Type, Action<MonoBehaviour, bool>[]> messageCache = new Dictionary<Type, Action<MonoBehaviour, bool>[]>();

        // The lifecycle methods that a behaviour type declares (itself or a base class, any access),
        // compiled to delegates once per type.
        static Action<MonoBehaviour, bool>[] Messages(MonoBehaviour mb)
        {
            if (mb.messages != null) return mb.messages;
            var type = mb.GetType();
            if (!messageCache.TryGetValue(type, out var calls))
            {
                var names = Enum.GetNames(typeof(Msg));
                calls = new Action<MonoBehaviour, bool>[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    var args = i >= (int)Msg.OnApplicationPause ? new[] { typeof(bool) } : Type.EmptyTypes;
                    MethodInfo m = null;
                    for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                        m = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                    if (m == null) continue;
                    var self = Expression.Parameter(typeof(MonoBehaviour));
                    var flag = Expression.Parameter(typeof(bool));
                    var call = Expression.Call(Expression.Convert(self, m.DeclaringType), m, args.Length == 1 ? new[] { flag } : new Expression[0]);
                    calls[i] = Expression.Lambda<Action<MonoBehaviour, bool>>(call, self, flag).Compile();
                }
                messageCache[type] = calls;
            }
            return mb.messages = calls;
        }

        static void Call(MonoBehaviour mb, Msg msg, bool arg = false)
        {
            try { Messages(mb)[(int)msg]?.Invoke(mb, arg); }
            catch (Exception e) { ReportException(e); }
        }

        static readonly Dictionary<Type, int> orderCache = new Dictionary<Type, int>();
        internal static int ExecutionOrder(Type t)
        {
            if (!orderCache.TryGetValue(t, out int order))
                orderCache[t] = order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return order;
        }

        // The GameObject became live (or the behaviour was added to a live one): Awake, then OnEnable.
        internal static void Activate(MonoBehaviour mb)
        {
            if (deferDepth > 0)
            {
                if (!mb.deferred) { mb.deferred = true; deferredList.Add(mb); }
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, Msg.Awake);
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.liveActive)
            {
                mb.onEnableCalled = true;
                Call(mb, Msg.OnEnable);
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, Msg.OnDisable);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.gameObject.liveActive) return;
            if (mb.enabled) Activate(mb);
            else if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, Msg.OnDisable); }
        }

        // Brings the lifecycle of go's subtree in line with its activity.
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            bool live = go.ComputeLive();
            if (live != go.liveActive)
            {
                go.liveActive = live;
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (live) { if (go.liveActive) Activate(mb); }
                    else Deactivate(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        // Awake/OnEnable of what build creates waits until build is done, then runs by [DefaultExecutionOrder].
        internal static void RunDeferred(Action build)
        {
            deferDepth++;
            try { build(); }
            catch (Exception e) { ReportException(e); }
            finally { deferDepth--; }
            if (deferDepth > 0) return;
            var list = deferredList.OrderBy(b => ExecutionOrder(b.GetType())).ToList();
            deferredList.Clear();
            foreach (var mb in list) mb.deferred = false;
            foreach (var mb in list)
                if (!mb.destroyed && mb.gameObject.liveActive) Activate(mb);
        }

        // ---- destruction ----
        static void FlushDestroyQueue()
        {
            for (int round = 0; destroyQueue.Count > 0 && round < 100; round++)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed || go.dying) return;
            go.dying = true;
            Refresh(go);  // OnDisable for the subtree
            DestroyTree(go);
            go.transform.parentT?.children.Remove(go.transform);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, Msg.OnDestroy);
            foreach (var child in go.transform.children.ToArray()) { child.gameObject.dying = true; DestroyTree(child.gameObject); }
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            allObjects.Remove(go);
            sortedDirty = true;
            go.RunDestroyNotify();
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (Object.IsNull(owner) || !owner.gameObject.liveActive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var c in coroutines.ToArray()) if (c.owner == mb) c.Stop();
        }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (Object.IsNull(c.owner) || !c.owner.gameObject.liveActive) { c.Stop(); continue; }
                if (c.Ready()) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- scenes and prefabs ----
        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);

        public static void RegisterPrefab(string resourcePath, GameObject prefab) => prefabs[resourcePath] = prefab;

        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name, true);
            go.prefabFlag = true;
            go.building = 0;
            go.liveActive = false;
            return go;
        }

        // ---- stand-in for the scene file ----
        public static void FillSerializedFields(GameObject root)
        {
            // Unlike a Unity scene, where an unassigned object reference stays null, a null
            // serialized reference here gets a blank: a new child GameObject carrying the
            // component (filled the same way), a new asset, or an empty array or list.
            var path = new List<object>();
            foreach (var c in root.GetComponentsInChildren<Component>(true)) FillFields(c, path);
        }

        static void FillFields(object owner, List<object> path)
        {
            path.Add(owner);
            for (var t = owner.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                // The engine's own fields stay as they are, except captions (a Dropdown's Text).
                bool engine = (t.Namespace ?? "").StartsWith("UnityEngine");
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine && !typeof(UI.Graphic).IsAssignableFrom(f.FieldType)) continue;
                    if (!Object.IsSerialized(f) || f.GetCustomAttributes(true).Any(a => a.GetType().Name.StartsWith("Inject"))) continue;
                    if (f.GetValue(owner) != null) continue;
                    var ft = f.FieldType;
                    if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                        f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]))
                        f.SetValue(owner, Activator.CreateInstance(ft));
                    else if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract)
                        f.SetValue(owner, Blank(owner, f.Name, ft, path));
                }
            }
            path.RemoveAt(path.Count - 1);
        }

        static object Blank(object owner, string name, Type type, List<object> path)
        {
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                for (int i = path.Count - 1; i >= 0; i--)   // cycle guard: reuse the one being filled
                    if (type.IsInstanceOfType(path[i])) return path[i];
                var parent = (owner as Component)?.transform;
                var go = new GameObject(name, true);
                if (parent != null) go.transform.SetParentRaw(parent, false);
                object result = go;
                if (type != typeof(GameObject))
                {
                    var c = go.AddComponent(type);
                    result = c;
                    FillFields(c, path);
                }
                go.building = 0;
                Refresh(go);
                return result;
            }
            var o = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            if (o is ScriptableObject) FillFields(o, path);
            return o;
        }

        // ---- application pause ----
        public static void Pause()
        {
            SendAll(Msg.OnApplicationFocus, false);
            SendAll(Msg.OnApplicationPause, true);
        }
        public static void Resume()
        {
            SendAll(Msg.OnApplicationPause, false);
            SendAll(Msg.OnApplicationFocus, true);
        }
        static void SendAll(Msg method, bool value)
        {
            foreach (var mb in SortedLive())
                if (!mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.liveActive) Call(mb, method, value);
        }

        // ---- input ----
        public static void QueueKeyPress(KeyCode key) => Input.queuedKeys.Add(key);
        /// <summary>
        /// The position is dropped; only the number of taps is queued.
        /// </summary>
        public static void QueueTap(Vector2 screenPosition) => Input.queuedTaps++;
        /// <summary>The app is opened through a deep link: Application.absoluteURL and deepLinkActivated.</summary>
        public static void OpenDeepLink(string url) => Application.OpenDeepLink(url);

        public static void Click(GameObject go)
        {
            // Only pointer down and click are sent, with blank event data; Unity's event system
            // also sends pointer up and finds the target by raycast.
            var data = new PointerEventData();
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        }

        // Like Unity's event system: the first object from go upward with an active handler gets it.
        static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.components
                    .Where(c => c is T && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers)
                {
                    try { call(h as T); } catch (Exception e) { ReportException(e); }
                }
                return;
            }
        }

        // ---- reset ----
        public static void Reset()
        {
            destroyQueue.Clear();
            foreach (var go in allObjects.ToArray())
                if (!go.destroyed && go.transform.parentT == null) DestroyNow(go);
            allObjects.Clear();
            behaviours.Clear();
            needStart.Clear();
            sorted = withUpdate = withLateUpdate = new MonoBehaviour[0];
            sortedDirty = false;
            coroutines.Clear();
            deferredList.Clear();
            deferDepth = 0;
            prefabs.Clear();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Random.Reset();
            Application.Reset();
            Social.Reset();
            UI.Toggle.all.Clear();
            ApplicationVersion = "1.0.0";
            ApplicationIdentifier = "com.example.game";
            IsDebugBuild = false;
            ScreenWidth = 1080;
            ScreenHeight = 1920;
            DeviceId = "device-0001";
            QuitRequested = false;
            OpenedUrls.Clear();
            try { ResetHooks?.Invoke(); } catch (Exception e) { ReportException(e); }
            Errors.Clear();
        }
    }
}
