// Stand-in for the engine's small services (UnityEngine): Debug, Screen, JsonUtility, Resources and script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message) =>
            Console.Out.WriteLine(prefix + (message?.ToString() ?? "Null").Replace("\r", "").Replace('\n', ' '));
        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context argument is ignored, while Unity uses it to link the message to that object
        /// in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception.GetType().Name + ": " + exception.Message);
            Console.Error.WriteLine(exception);
        }
    }

    /// <summary>
    /// Draws nothing here, while in Unity this draws a wire box in the Scene view.
    /// </summary>
    public static class Gizmos { public static void DrawWireCube(Vector3 center, Vector3 size) { } }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// Only stores the value, while in Unity setting it changes whether the device screen may
        /// dim.
        /// </summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> blanks = new Dictionary<(string, Type), Object>();
        internal static void Clear() { registered.Clear(); blanks.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var a) && a)
            {
                if (type.IsInstanceOfType(a)) return a;
                if (a is GameObject g && typeof(Component).IsAssignableFrom(type) && g.GetComponent(type) is Component c) return c;
            }
            if (blanks.TryGetValue((path, type), out var b) && b) return b;
            // Unity returns null for a path with no asset, but this stub builds a blank object
            // named after the last path segment and caches it for that path and type.
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject)) b = EngineHost.CreatePrefab(name);
            else if (typeof(Component).IsAssignableFrom(type)) b = EngineHost.CreatePrefab(name).AddComponent(type);
            else if (type.IsAbstract) return null;
            else { b = (Object)Activator.CreateInstance(type, true); b.name = name; }
            return blanks[(path, type)] = b;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using var doc = JsonDocument.Parse(json);
            return Read(doc.RootElement, type);
        }

        static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive)
            {
                object n = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), System.Globalization.CultureInfo.InvariantCulture)
                    : e.TryGetInt64(out var l) ? l : e.GetDouble();
                return Convert.ChangeType(n, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (e.ValueKind == JsonValueKind.Array) foreach (var x in e.EnumerateArray()) list.Add(Read(x, et));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (typeof(Object).IsAssignableFrom(t) || e.ValueKind != JsonValueKind.Object) return null;
            var o = Activator.CreateInstance(t, true);
            foreach (var f in EngineCore.Fields(t, false))
            {
                if (!e.TryGetProperty(f.Name, out var v)) continue;
                try { f.SetValue(o, Read(v, f.FieldType)); } catch (Exception) { }
            }
            return o;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// The menu name is dropped, while Unity uses it to place the script in the Add Component menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }
}
