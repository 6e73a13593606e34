// A plain stand-in for Unity and KSP, which can't run here: the members called, plus the engine's
// frame step. World space is screen pixels; a RectTransform's pivot is its centre.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public struct Vector2 { public float x, y; public Vector2(float x, float y) { this.x = x; this.y = y; } }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public override string ToString() => $"({x}, {y})";
    }

    public class GameObject
    {
        static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> parts = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name, params Type[] components)
        {
            // Only RectTransform in the list matters here, and the name is dropped; Unity adds
            // every listed component and keeps the name.
            transform = Array.IndexOf(components, typeof(RectTransform)) < 0 ? new Transform() : new RectTransform();
            transform.gameObject = this;
            all.Add(this);
        }

        public bool activeInHierarchy { get; private set; } = true;
        public void SetActive(bool value) => activeInHierarchy = value;

        // Object.Destroy: OnDestroy to each component, and no more frames.
        public static void Destroy(GameObject g)
        {
            // Removal happens at once here, while Unity defers destruction to the end of the
            // frame.
            all.Remove(g);
            foreach (var c in g.parts) Send(c, "OnDestroy");
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            parts.Add(c);
            // Start runs at once here, while Unity runs it just before the object's first frame.
            Send(c, "Start");
            return c;
        }

        // The engine's frame step: advances unscaled time, then sends every component LateUpdate.
        public static void Step(float seconds)
        {
            Time.unscaledTime += seconds;
            // LateUpdate reaches inactive objects here and Update is never sent, unlike Unity.
            foreach (var g in all.ToArray()) foreach (var c in g.parts) Send(c, "LateUpdate");
        }

        internal static void Send(Component c, string message) =>
            c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(c, null);
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent { get; private set; }
        public void SetParent(Transform p, bool worldPositionStays) => parent = p;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        // Unity's order: 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
        public void GetWorldCorners(Vector3[] c)
        {
            var half = new Vector3(sizeDelta.x / 2, sizeDelta.y / 2, 0);
            c[0] = position - half; c[2] = position + half;
            c[1] = new Vector3(c[0].x, c[2].y, position.z); c[3] = new Vector3(c[2].x, c[0].y, position.z);
        }
    }

    public static class Time { public static float unscaledTime; }
    public static class Screen { public static int width, height; }
}

// KSP: plain fields that the host sets.
public static class MapView { public static bool MapIsEnabled; }

public class KSPAddon : Attribute { public enum Startup { Flight } public KSPAddon(Startup startup, bool once) { } }

namespace KSP.UI.Screens
{
    public class ApplicationLauncher : MonoBehaviour
    {
        public static ApplicationLauncher Instance;
        public RectTransform launcherSpace;
    }

    public class StageManager : MonoBehaviour { public static StageManager Instance; }
}

namespace KSP.UI.Screens.Flight { public class TelemetryUpdate : MonoBehaviour { public static TelemetryUpdate Instance; } }
