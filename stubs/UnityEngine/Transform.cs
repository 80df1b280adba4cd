// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (hierarchy and position;
// world position = parent position + local position; rotation and scale are set and never read).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;

        internal Transform() { }

        public Transform parent => parentT;
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform found = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            SetParentRaw(p, worldPositionStays);
            EngineHost.Refresh(gameObject);
        }

        internal void SetParentRaw(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            if (p != null && p.IsChildOf(this)) throw new InvalidOperationException("SetParent would make a cycle");
            var world = position;
            int oldScene = root.gameObject.sceneHandle;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (p == null) gameObject.sceneHandle = oldScene;
            if (worldPositionStays) position = world;
        }

        public void SetAsFirstSibling()
        {
            // A root transform is left where it is, whereas Unity would move it to the top of its
            // scene's list of root objects.
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(0, this);
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 position
        {
            get => parentT == null ? m_LocalPosition : parentT.position + m_LocalPosition;
            set => m_LocalPosition = parentT == null ? value : value - parentT.position;
        }
        public Quaternion rotation { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
    }

    public sealed class RectTransform : Transform
    {
    }
}
