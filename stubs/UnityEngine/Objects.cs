// Stand-in for the Unity engine: objects, components and the messages the engine sends them by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool isDestroyed;

        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<object, object>();
            var copy = Copy(original, map);
            foreach (var o in map.Values)
                for (var type = o.GetType(); type != null; type = type.BaseType)
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(o);
                        if (v != null && map.TryGetValue(v, out var m))
                            f.SetValue(o, m);
                        else if (v is Object[] a)
                        {
                            var b = (Object[]) a.Clone();
                            for (var i = 0; i < b.Length; i++)
                                if (b[i] != null && map.TryGetValue(b[i], out var n))
                                    b[i] = (Object) n;
                            f.SetValue(o, b);
                        }
                    }
            if (copy.activeInHierarchy)
                copy.Wake();
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            // The copy keeps the original's name and kept flag and shares any list, dictionary or
            // other plain object its fields hold. Unity appends "(Clone)" to the name, places the
            // copy in the active scene and gives it its own copies of serialized lists and arrays.
            var copy = (GameObject) original.MemberwiseClone();
            map[original] = copy;
            GameObject.all.Add(copy);
            copy.components = original.components.ConvertAll(c =>
            {
                var k = (Component) c.MemberwiseClone();
                k.awake = k.started = false;
                map[c] = k;
                return k;
            });
            foreach (var child in original.Children())
                Copy(child, map);
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));

        internal static void DestroyNow(GameObject obj)
        {
            if (obj.isDestroyed)
                return;
            foreach (var child in obj.Children())
                DestroyNow(child);
            obj.isDestroyed = true;
            GameObject.all.Remove(obj);
            foreach (var c in obj.components.Where(c => c.awake))
                c.Send("OnDestroy");
        }

        public static void DontDestroyOnLoad(GameObject target) => target.kept = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new();
        internal List<Component> components = new();
        internal bool kept;
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public bool activeInHierarchy => activeSelf && !isDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy)
                c.Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (activeInHierarchy)
                Wake();
        }

        /// <summary>
        /// Wakes only this object's own components, not its children's, unlike Unity, which sends
        /// Awake to every component that becomes active in the hierarchy; such children still get
        /// Start and Update from the frame loop.
        /// </summary>
        internal void Wake()
        {
            foreach (var c in components.ToList())
                c.Wake();
        }

        internal List<GameObject> Children() => all.Where(g => g.transform.parent == transform).ToList();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awake, started;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Wake()
        {
            if (awake)
                return;
            awake = true;
            Send("Awake");
        }

        internal object Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public class MonoBehaviour : Component
    {
    }

    public enum Space
    {
        Self
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        private Transform _parent;

        // Like Unity's, a new parent keeps the world position and rotation.
        public Transform parent
        {
            get => _parent;
            set
            {
                var p = position;
                var r = rotation;
                _parent = value;
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public void Rotate(Vector3 eulers, Space relativeTo) => localRotation *= Quaternion.Euler(eulers);
        public void Rotate(Vector3 axis, float angle, Space relativeTo) => localRotation *= Quaternion.AngleAxis(angle, axis);
        public void Translate(Vector3 translation) => position += rotation * translation;
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// The move is immediate here, where Unity applies it at the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public class BoxCollider : Component
    {
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class Animator : Component
    {
        public readonly Dictionary<string, object> parameters = new();
        /// <summary>
        /// A trigger stays set here, where Unity clears it once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetFloat(string name, float value) => parameters[name] = value;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    // No speaker here: each sound started or stopped is printed as a line.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"sound: {clip.name} {volume}" + (loop ? " loop" : ""));
        }

        public void Stop()
        {
            if (isPlaying)
                Console.WriteLine($"sound: {clip.name} {volume} stop");
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale) => Console.WriteLine($"sound: {clip.name} {volumeScale}");
    }
}
