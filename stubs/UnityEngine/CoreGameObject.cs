// Stand-in for the engine's GameObject (UnityEngine): components, activation, messages, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true, asset, keep;
        readonly Transform _transform;
        /// <summary>
        /// Any string is accepted here, while Unity's tag setter throws for a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineCore.objects.Add(this);
            _transform = (Transform)Add(typeof(Transform), false);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !destroyed && selfActive && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
        internal bool IsAsset => _transform.root.gameObject.asset;
        internal bool Live => activeInHierarchy && !IsAsset;
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            selfActive = value;
            EngineCore.Sync(this, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Add(type, true);

        internal Component Add(Type type, bool require)
        {
            if (require)
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var r in rc.types)
                        if (r != null && GetComponent(r) == null) Add(r, true);
            var prev = Component.owner;
            Component.owner = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { Component.owner = prev; }
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineCore.behaviours.Add(mb);
            EngineCore.Sync(this, false);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T t) r.Add(t);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var a = GetComponentsInChildren<T>(includeInactive);
            return a.Length > 0 ? a[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(this, includeInactive, r);
            return r.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> r)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.components) if (!c.destroyed && c is T t) r.Add(t);
            foreach (var ch in g._transform.children) Collect(ch.gameObject, inactive, r);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName) => EngineCore.Send(this, methodName, false, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => EngineCore.Send(this, methodName, true, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => EngineCore.Send(this, methodName, true, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => EngineCore.Send(this, methodName, false, null, options);

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var path = name.Trim('/').Split('/');
            foreach (var g in EngineCore.objects.ToArray())
            {
                if (!g.Live) continue;
                var t = g._transform;
                int i = path.Length - 1;
                for (; i >= 0 && t != null && t.gameObject.name == path[i]; i--) t = t._parent;
                if (i < 0 && (!rooted || t == null)) return g;
            }
            return null;
        }
        /// <summary>
        /// An unknown tag just yields an empty array in this stub, while Unity throws a
        /// UnityException when the tag is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var r = new List<GameObject>();
            foreach (var g in EngineCore.objects) if (g.Live && g.tag == tag) r.Add(g);
            return r.ToArray();
        }
    }
}
