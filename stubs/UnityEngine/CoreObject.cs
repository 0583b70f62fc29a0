// Stand-in for the engine's Object base class (UnityEngine): identity, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override int GetHashCode() => id;
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static Object Instantiate(Object original) => Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, false, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, (position, rotation));

        static Object Clone(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? at)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // This is a shallow copy, so reference fields such as lists stay shared with the
                // original, while Unity's Instantiate copies the serialized data and gives the
                // clone its own lists.
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++nextId; copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            EngineCore.defer++;
            try
            {
                var pairs = new List<(Component, Component)>();
                GameObject root = CloneTree(src, map, pairs);
                foreach (var (a, b) in pairs) EngineCore.CopyFields(a, b, map);
                root.name = src.name + "(Clone)";
                Transform t = root.transform, st = src.transform;
                if (parent == null && at == null) { t.localPosition = st.position; t.localRotation = st.rotation; }
                if (parent != null) { t._parent = parent; parent.children.Add(t); }
                if (parent != null && worldStays) { t.rotation = st.rotation; t.position = st.position; t.localScale = Transform.Div(st.lossyScale, parent.lossyScale); }
                if (at != null) { t.rotation = at.Value.Item2; t.position = at.Value.Item1; }
                EngineCore.Sync(root, true);
            }
            finally { EngineCore.EndDefer(); }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.selfActive = src.selfActive;
            Transform t = g.transform, st = src.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[src] = g; map[st] = t;
            foreach (var c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var n = g.Add(c.GetType(), false);
                if (c is Behaviour b) ((Behaviour)n).on = b.on;
                map[c] = n; pairs.Add((c, n));
            }
            foreach (var ch in st.children.ToArray())
            {
                var cg = CloneTree(ch.gameObject, map, pairs);
                cg.transform._parent = t; t.children.Add(cg.transform);
            }
            return g;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Dead(obj)) EngineCore.destroyQueue.Add((obj, EngineCore.time + t));
        }
        public static void DestroyImmediate(Object obj) { if (!Dead(obj)) EngineCore.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null) return;
            if (g.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            g.keep = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var r = new List<T>();
            foreach (var o in EngineCore.FindAll(typeof(T), includeInactive)) r.Add((T)o);
            return r.ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object { var a = FindObjectsOfType<T>(); return a.Length > 0 ? a[0] : null; }
        public static Object[] FindObjectsOfType(Type type) => EngineCore.FindAll(type, false).ToArray();
        public static Object FindObjectOfType(Type type) { var a = EngineCore.FindAll(type, false); return a.Count > 0 ? a[0] : null; }
    }
}
