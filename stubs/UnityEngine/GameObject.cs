// Stand-in for the Unity engine (UnityEngine): GameObject, the holder of components in the hierarchy.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool prefabFlag;     // set on prefab asset roots (EngineHost.NewPrefab)
        internal int building;        // > 0 while Instantiate/FillSerializedFields builds it: lifecycle held back
        internal bool dying;          // being destroyed
        internal bool liveActive;     // last activity state that the lifecycle has seen
        internal int sceneHandle;     // meaningful on roots
        List<Action> destroyNotify;

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public int layer { get; set; }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool hold)
        {
            this.name = name;
            if (hold) building = 1;
            sceneHandle = SceneManager.activeHandle;
            transform = new Transform();
            transform.go = this;
            components.Add(transform);
            EngineHost.allObjects.Add(this);
            liveActive = ComputeLive();
        }

        public bool activeSelf => activeSelfFlag;
        // False for prefab assets (they are in no scene).
        public bool activeInHierarchy => ActiveInTree && !IsPrefab;

        bool ActiveInTree
        {
            get
            {
                if (destroyed || !activeSelfFlag) return false;
                var p = transform.parent;
                return p == null || p.gameObject.ActiveInTree;
            }
        }

        internal bool IsPrefab => transform.root.gameObject.prefabFlag;

        // Active for the lifecycle: active in hierarchy, not a prefab asset, not being built or destroyed.
        internal bool ComputeLive()
        {
            if (destroyed || dying || !activeSelfFlag || building > 0) return false;
            var p = transform.parent;
            return p == null ? !prefabFlag : p.gameObject.ComputeLive();
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            EngineHost.Refresh(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            // A destroyed object gives InvalidOperationException here, whereas Unity throws
            // MissingReferenceException for calls on a destroyed GameObject.
            if (destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (typeof(Transform).IsAssignableFrom(componentType)) return transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null && !rc.m_Type0.IsAbstract) AddComponent(rc.m_Type0);
            var c = AttachNew(componentType);
            if (c is MonoBehaviour mb && liveActive) EngineHost.Activate(mb);
            return c;
        }

        internal Component AttachNew(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.AddBehaviour(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.ActiveInTree) return;
            foreach (var c in go.components) if (!c.destroyed && c is T t) list.Add(t);
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        // ---- host hooks for other stand-ins ----
        // Runs a when this object is destroyed, or at once when it is destroyed already.
        internal void OnDestroyNotify(Action a)
        {
            if (destroyed) { a(); return; }
            (destroyNotify ??= new List<Action>()).Add(a);
        }

        internal void RunDestroyNotify()
        {
            var list = destroyNotify;
            destroyNotify = null;
            if (list == null) return;
            foreach (var a in list)
            {
                try { a(); } catch (Exception e) { EngineHost.ReportException(e); }
            }
        }

        public static GameObject Find(string name)
        {
            // Only whole names are compared, whereas Unity's Find treats a name containing '/' as
            // a path through the hierarchy; inactive objects and prefab assets are skipped, as in
            // Unity.
            foreach (var go in EngineHost.allObjects.ToArray())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }
    }
}
