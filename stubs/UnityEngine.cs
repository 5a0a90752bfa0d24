/*
 * Stand-in for the Unity engine, with only the members that the mod calls, and World, the engine's
 * scene and frame loop. Objects form a real hierarchy, Instantiate makes real deep copies, and an
 * asset bundle is read from a plain text form: one line per object, indented two spaces per depth,
 * its name and then the full type names of its components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; } = "";

        bool destroyed;

        /// <summary>
        /// Copies the object, all its children and all their components with their fields, the
        /// copy without a parent. References to other objects are copied as they are.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)((GameObject)(Object)original).Copy();
        }

        /// <summary>
        /// Destroys the object: it compares equal to null from then on, and a component leaves its
        /// object.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            (obj as Component)?.gameObject.components.Remove((Component)obj);
        }

        static bool gone(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || gone(a) && gone(b);

        public static bool operator !=(Object a, Object b) => !(a == b);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public int layer { get; set; }

        public bool activeSelf { get; private set; } = true;

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public GameObject(string name = "GameObject") : this(name, new Transform()) { }

        GameObject(string name, params Component[] parts)
        {
            this.name = name;
            foreach (Component c in parts)
                Add(c);
            World.roots.Add(this);
        }

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name, components.Select(c => c.Copy()).ToArray()) { layer = layer, activeSelf = activeSelf };
            foreach (Transform child in transform.children)
                child.gameObject.Copy().transform.SetParent(copy.transform, false);
            return copy;
        }

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        /// <summary>
        /// The components of this object and of all below it, leaving out inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return activeSelf ? components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray() : new T[0];
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Quaternion rotation { get; set; }

        public int childCount => children.Count;

        public Transform root => parent is null ? this : parent.root;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Moves the object under parent, or to the scene's top with null. The stand-in has no
        /// world space, so worldPositionStays changes nothing.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (this.parent is null) World.roots.Remove(gameObject); else this.parent.children.Remove(this);
            this.parent = parent;
            if (parent is null) World.roots.Add(gameObject); else parent.children.Add(this);
        }

        internal override Component Copy()
        {
            Transform t = (Transform)base.Copy();
            t.parent = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material material { get; set; } = new Material();

        internal override Component Copy()
        {
            MeshRenderer r = (MeshRenderer)base.Copy();
            r.material = new Material(material);
            return r;
        }
    }

    public class Material : Object
    {
        public Color color { get; set; } = new Color(1, 1, 1);

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public static Vector3 zero => new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x; this.y = y; this.z = z; this.w = w;
        }
    }

    public static class Mathf
    {
        public static float InverseLerp(float a, float b, float value) => a == b ? 0 : Math.Min(1, Math.Max(0, (value - a) / (b - a)));

        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }

    public class AssetBundle : Object
    {
        string[] lines;

        public static AssetBundle LoadFromFile(string path) => new AssetBundle { lines = File.ReadAllLines(path) };

        /// <summary>
        /// Builds the object tree written under the asset's name, outside the scene, or returns
        /// null when the bundle has no such asset.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            List<Transform> open = new List<Transform>();
            foreach (string line in lines.SkipWhile(l => l != name).TakeWhile((l, i) => i == 0 || l.StartsWith(" ")))
            {
                string[] words = line.Trim().Split(' ');
                int depth = (line.Length - line.TrimStart().Length) / 2;
                GameObject o = new GameObject(words[0]);
                foreach (string type in words.Skip(1))
                    o.Add((Component)Activator.CreateInstance(typeof(Object).Assembly.GetType(type, true)));
                if (depth == 0) World.roots.Remove(o); else o.transform.SetParent(open[depth - 1], false);
                open.RemoveRange(depth, open.Count - depth);
                open.Add(o.transform);
            }
            return open.Count == 0 ? null : (T)(Object)open[0].gameObject;
        }

        /// <summary>
        /// Frees the bundle's contents; what was loaded from it stays.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            lines = null;
        }
    }

    /// <summary>
    /// The engine's scene and frame loop: the objects without a parent, and one RunFrame a frame.
    /// </summary>
    public static class World
    {
        internal static List<GameObject> roots = new List<GameObject>();
        static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        public static void Clear()
        {
            roots.Clear();
            started.Clear();
        }

        /// <summary>
        /// Calls Start once before the first Update, then Update, on every behaviour of the objects
        /// active in the hierarchy. An exception is written to the console and the frame goes on.
        /// </summary>
        public static void RunFrame()
        {
            foreach (MonoBehaviour b in roots.ToList().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToList())
            {
                if (started.Add(b))
                    call(b, "Start");
                call(b, "Update");
            }
        }

        static void call(MonoBehaviour b, string method)
        {
            try
            {
                b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }
}
