// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, Instantiate and a
// player loop run by one call a frame, with only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        internal bool destroyed;
        public string name;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        /// <summary>
        /// Destruction here is immediate, and OnDestroy runs at once. Unity defers the actual
        /// destroy until after the current frame's update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                    Destroy(child.gameObject);
                foreach (var c in go.components.ToList())
                    Destroy(c);
                go.transform.SetParent(null);
            }
            else if (obj is MonoBehaviour mb && mb.awoken)
                mb.OnDestroy();
            obj.destroyed = true;
            Live.Remove(obj);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var clone = Clone(original, parent, out var root);
            root.AwakeAll();
            return clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = Clone(original, parent, out var root);
            root.transform.position = position;
            root.transform.rotation = rotation;
            root.AwakeAll();
            return clone;
        }

        // New instances by constructor, then the serialised fields copied, references into the
        // original's hierarchy pointed at their clones.
        private static T Clone<T>(T original, Transform parent, out GameObject root) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            root = CloneObject(original is Component c ? c.gameObject : original as GameObject, map);
            foreach (var pair in map.Where(p => p.Key is Component))
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            // Values that are not engine objects are copied by reference, so a
                            // clone shares arrays and serialisable class instances with its
                            // original. Unity serialises those and gives the clone its own copies.
                            var value = field.GetValue(pair.Key);
                            field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value);
                        }
            root.transform.SetParent(parent, false);
            return (T)map[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { activeSelf = source.activeSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in source.transform.children)
                CloneObject(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Live.Add(this);
            transform = Attach(new Transform());
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.type.IsInstanceOfType))
                    AddComponent(required.type);
            var component = Attach((Component)Activator.CreateInstance(type, true));
            AwakeAll();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            AwakeAll();
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            Live.Add(component);
            return component;
        }

        // Awake runs once, when the object is (or becomes) active in the scene, as Unity does.
        internal void AwakeAll()
        {
            if (!activeInHierarchy)
                return;
            foreach (var mb in components.OfType<MonoBehaviour>().Where(m => !m.awoken).ToList())
            {
                mb.awoken = true;
                mb.Awake();
            }
            foreach (var child in transform.children.ToList())
                child.gameObject.AwakeAll();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.AddRange(gameObject.components.OfType<T>());
            foreach (var child in transform.children)
                if (includeInactive || child.gameObject.activeInHierarchy)
                    child.GetComponentsInChildren(includeInactive, result);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal virtual void Awake() { }
        internal virtual void Start() { }
        internal virtual void Update() { }
        internal virtual void OnDestroy() { }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Position here is the parent's position plus the local one, ignoring rotation and
            // scale. Unity applies the parent's full transform.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
                position = world;
        }
    }

    // The stand-in's player loop: one call runs one frame.
    public static class Engine
    {
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (var mb in Object.Live.OfType<MonoBehaviour>().ToList())
            {
                if (!mb || !mb.awoken || !mb.gameObject.activeInHierarchy)
                    continue;
                try
                {
                    if (!mb.started)
                    {
                        mb.started = true;
                        mb.Start();
                    }
                    mb.Update();
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[EXCEPTION] {mb.GetType().Name}: {e}");
                }
            }
        }

        // Destroys every live object: a clean scene.
        public static void Reset()
        {
            foreach (var go in Object.Live.OfType<GameObject>().Where(g => g.transform.parent == null).ToList())
                Object.Destroy(go);
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Aspect is a plain field fixed at 16:9 here. Unity derives it from the screen or render
        /// target.
        /// </summary>
        public float aspect = 16f / 9f;
        public float fieldOfView = 60f;

        /// <summary>
        /// Screen points here are a plain offset from the camera position, with no projection,
        /// aspect or field of view, unlike Unity.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => position - transform.position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position + transform.position;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }

    public class Sprite : Object
    {
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            // Keys are joined by straight lines here. Unity uses each key's tangents, and keys
            // built from time and value alone have flat tangents, so Unity's curve eases in and
            // out between them.
            for (var i = 1; i < keys.Length; i++)
                if (time < keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type) => this.type = type;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}
