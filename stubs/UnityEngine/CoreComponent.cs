// Stand-in for the engine's Component, Behaviour and MonoBehaviour (UnityEngine): coroutines, Invoke, enabled.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] internal static GameObject owner;
        internal GameObject go = owner;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public string tag { get => go?.tag; set => go.tag = value; }
        /// <summary>
        /// An undefined tag just compares false here, whereas Unity logs an error for a tag missing
        /// from its tag list.
        /// </summary>
        public bool CompareTag(string t) => go.tag == t;

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled
        {
            get => on;
            set { if (on == value) return; on = value; if (this is MonoBehaviour && go != null && !destroyed) EngineCore.Sync(go, false); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineCore.Pick(GetType(), methodName, value != null, value, out var args);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            return Begin(m.Invoke(this, args) as IEnumerator, methodName);
        }

        Coroutine Begin(IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (go == null || !go.Live || destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine, method = method };
            co.stack.Push(routine);
            routines.Add(co);
            EngineCore.coroutines.Add(co);
            EngineCore.Step(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines.ToArray()) if (c.routine == routine) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in routines.ToArray()) if (c.method == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in routines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => EngineCore.invokes.Add(new EngineCore.Invocation { mb = this, method = methodName, due = EngineCore.time + time, rate = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineCore.invokes.Add(new EngineCore.Invocation { mb = this, method = methodName, due = EngineCore.time + time, rate = repeatRate });
        public void CancelInvoke() { foreach (var i in EngineCore.invokes) if (i.mb == (object)this) i.cancelled = true; }
        public void CancelInvoke(string methodName) { foreach (var i in EngineCore.invokes) if (i.mb == (object)this && i.method == methodName) i.cancelled = true; }
        public bool IsInvoking() => EngineCore.invokes.Exists(i => !i.cancelled && i.mb == (object)this);
        public bool IsInvoking(string methodName) => EngineCore.invokes.Exists(i => !i.cancelled && i.mb == (object)this && i.method == methodName);
    }
}
