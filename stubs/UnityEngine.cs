// Stand-in for the game's engine (Unity): only the members that the plug-in and its host call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            m_components.Add(component);
            // Awake is a message, not an override: the engine calls the one that the class or its
            // nearest base declares, private or not.
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo awake = t.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public
                    | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (awake != null) { awake.Invoke(component, null); break; }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T found) { return found; }
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        /// <summary>
        /// Here forward is a stored vector with no rotation behind it; in Unity it follows the
        /// transform's rotation.
        /// </summary>
        public Vector3 forward { get; set; } = new Vector3(0f, 0f, 1f);
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
    }

    public struct Quaternion
    {
        /// <summary>
        /// This is all zeros, unlike Unity's identity, whose w is 1.
        /// </summary>
        public static readonly Quaternion identity = new Quaternion();
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
    }

    public static class Time
    {
        // Seconds since the game started; the host moves it on, so that cooldowns can pass.
        public static float time { get; set; }
    }
}
