// Stand-in for Unity's UnityEngine, not the engine: the scene's objects and components, and the
// frame loop, clock and mouse that Unity runs for the scripts in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    // Unity also runs such a script in its editor; there is none here, so it changes nothing.
    public class ExecuteAlways : Attribute
    {
    }

    public class Object
    {
        public string name;

        public static T FindObjectOfType<T>() where T : Object => Engine.Components.OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        // Adds first each type that T's [RequireComponent] names and the object lacks.
        public T AddComponent<T>() where T : Component, new()
        {
            foreach (var required in typeof(T).GetCustomAttributes<RequireComponent>())
            {
                if (!components.Any(required.type.IsInstanceOfType))
                {
                    Add((Component)Activator.CreateInstance(required.type));
                }
            }

            return Add(new T());
        }

        private T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        // Its own object first, then down through the children.
        public T GetComponentInChildren<T>() where T : class
        {
            return GetComponent<T>() ?? Engine.objects
                .Where(o => o.transform.parent == transform)
                .Select(o => o.transform.GetComponentInChildren<T>())
                .FirstOrDefault(c => c != null);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    // Simulated: the clock only moves when a frame runs.
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Input
    {
        internal static bool pressed;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
    }

    // Does Unity's part: holds the one open scene and runs its frames.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        internal static IEnumerable<Component> Components => objects.SelectMany(o => o.components);

        // Starts over as a new run: no objects, the clock at 0 and no press.
        public static void Reset()
        {
            objects.Clear();
            Time.deltaTime = 0f;
            Time.realtimeSinceStartup = 0f;
            Input.pressed = false;
        }

        // Presses the left mouse button at a screen pixel (origin bottom left) for the next frame.
        public static void Press(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.pressed = true;
        }

        public static void RunFrame(float seconds)
        {
            Time.deltaTime = seconds;
            Time.realtimeSinceStartup += seconds;
            foreach (var source in Components.OfType<AudioSource>())
            {
                source.Advance(seconds);
            }

            var behaviours = Components.OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }

            foreach (var behaviour in behaviours)
            {
                Call(behaviour, "Update");
            }

            // A press counts in one frame only, as a button going down does.
            Input.pressed = false;
        }

        // Start and Update may be private, as Unity allows.
        private static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }
}
