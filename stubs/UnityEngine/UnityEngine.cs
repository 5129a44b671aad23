// Stand-in for the Unity engine: only the members that the plugin calls and that a host needs to run it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // The engine knows every live object.
        internal static readonly List<Object> live = new List<Object>();
        private static int lastId;
        private readonly int id = ++lastId;

        public string name { get; set; }

        public Object() { live.Add(this); }

        public int GetInstanceID() { return id; }

        public static void DestroyImmediate(Object obj) { live.Remove(obj); }
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.live.Where(type.IsInstanceOfType).ToArray(); }
    }

    // A font file, the source that dynamic font atlases draw glyphs from.
    public class Font : Object { }

    public class MonoBehaviour : Object { }

    public class GameObject : Object
    {
        private readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name) { this.name = name; }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            components.Add(component);
            Invoke(component, "Awake");
            return component;
        }

        // Calls the named method, public or private, on every component that has it.
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour component in components.ToArray()) Invoke(component, methodName);
        }

        private static void Invoke(MonoBehaviour component, string methodName)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method != null) method.Invoke(component, null);
        }
    }

    public static class Time
    {
        // Seconds since the game started, unaffected by time scale; the host sets it each frame.
        public static float unscaledTime { get; set; }
    }
}
