// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object, with Unity's
// "fake null" (a destroyed object compares equal to null), Instantiate, Destroy and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;
        internal bool destroyMarked;

        public virtual string name { get => objectName; set => objectName = value; }
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && IsNull(this));
        public override int GetHashCode() => base.GetHashCode();

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // ---- Destroy ----
        public static void Destroy(GameObject obj)
        {
            // Only a whole GameObject can be passed, with no delay argument, whereas Unity's
            // Destroy takes any Object and an optional delay; here the object is only queued and
            // marked, so a second call is ignored.
            if (IsNull(obj) || obj.destroyMarked) return;
            obj.destroyMarked = true;
            EngineHost.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            go.transform.root.gameObject.sceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in EngineHost.allObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return (T)(Object)CloneTree(go, parent, worldPositionStays, out _);
            // Only GameObjects and components are cloned. Unity also clones other Objects, such as
            // ScriptableObjects, which this stub does not handle.
            var c = original as Component;
            CloneTree(c.gameObject, parent, worldPositionStays, out var map);
            return (T)map[c];
        }

        // Clones the hierarchy with lifecycle held back, copies serialized fields (references inside the
        // clone remapped), then parents it and lets the lifecycle run (Awake/OnEnable when active).
        static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays,
            out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var created = new List<GameObject>();
            var root = CloneGo(original, null, map, pairs, created);
            root.name = original.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopySerializedFields(src, dst, map);
            if (parent != null) root.transform.SetParentRaw(parent, worldPositionStays);
            root.sceneHandle = SceneManagement.SceneManager.activeHandle;
            foreach (var g in created) g.building--;
            EngineHost.Refresh(root);
            return root;
        }

        static GameObject CloneGo(GameObject src, Transform parent, Dictionary<Object, Object> map,
            List<(Component, Component)> pairs, List<GameObject> created)
        {
            var dst = new GameObject(src.name, true);
            created.Add(dst);
            dst.activeSelfFlag = src.activeSelfFlag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (parent != null) dst.transform.SetParentRaw(parent, false);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = dst.AttachNew(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            pairs.Add((src.transform, dst.transform));
            foreach (var child in src.transform.children.ToArray())
                CloneGo(child.gameObject, dst.transform, map, pairs, created);
            return dst;
        }

        // Unity serializes public and [SerializeField] instance fields; Objects, strings, values,
        // arrays and lists are copied here (other references keep the clone's own initial value).
        internal static void CopySerializedFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    if (TryCopyValue(f.GetValue(src), map, out var v)) f.SetValue(dst, v);
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static bool TryCopyValue(object v, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            switch (v)
            {
                case null: return true;
                case Object o:
                    if (map.TryGetValue(o, out var mapped)) result = mapped;
                    return true;
                case string _: return true;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        arr.SetValue(TryCopyValue(a.GetValue(i), map, out var e) ? e : a.GetValue(i), i);
                    result = arr;
                    return true;
            }
            var type = v.GetType();
            if (type.IsValueType) return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(TryCopyValue(item, map, out var e) ? e : item);
                result = list;
                return true;
            }
            return false;
        }
    }
}
