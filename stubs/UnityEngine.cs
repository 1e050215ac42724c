// Stand-in for the Unity engine that Valheim runs on: only the members the plugin calls, plus what a host needs
// to play the engine's part (adding components, sending them messages, setting the mouse and the keys of a frame).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        // The host starts each frame with the keys pressed in it.
        public static void BeginFrame(params KeyCode[] keysDown)
        {
            _keysDown.Clear();
            _keysDown.UnionWith(keysDown);
        }
    }

    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Detaches the component and calls OnDestroy at once, where Unity waits until the end of
        /// the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.m_components.Remove(component);
                component.SendMessage("OnDestroy");
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();

        public bool activeInHierarchy { get; set; } = true;

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            m_components.Add(component);
            component.SendMessage("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)m_components.Find(c => c is T);

        // Calls the named method, public or private, on every component, as Unity's messages do.
        public void SendMessage(string methodName)
        {
            // With no receiver at all this passes silently, where Unity logs an error by default.
            foreach (var component in m_components.ToArray())
                component.SendMessage(methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal void SendMessage(string methodName)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            GetType().GetMethod(methodName, flags, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    // A rectangle in screen pixels: its centre and its size.
    public class RectTransform : Component
    {
        public Vector3 position { get; set; }
        public Vector2 sizeDelta { get; set; }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return Math.Abs(screenPoint.x - rect.position.x) <= rect.sizeDelta.x / 2f
                && Math.Abs(screenPoint.y - rect.position.y) <= rect.sizeDelta.y / 2f;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
    }
}
