// Stand-in for the Unity engine: the frame loop, for the host (the example, the tests) to run, with input,
// time, plain box physics, coroutines, delayed destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        // The host's scenes, by index and name, as in Unity's build settings; each builds its objects.
        public static readonly List<(string name, Action build)> scenes = new();
        public static string scene { get; private set; }
        internal static int? next;
        internal static readonly List<(GameObject obj, float at)> destroys = new();
        private static readonly List<(Component owner, IEnumerator routine, float at)> routines = new();
        private static HashSet<(GameObject, GameObject)> contacts = new();

        // Starts the game afresh in scene 0, as a new run of the player would.
        public static void Launch()
        {
            foreach (var g in GameObject.all.ToList())
                Object.DestroyNow(g);
            Time.time = 0;
            next = null;
            Load(0);
        }

        public static void Press(KeyCode key) => Input.down.Add(key);
        public static void Release(KeyCode key) => Input.up.Add(key);

        // One frame: Start, one fixed step and its collisions, Update, coroutines, LateUpdate, then destroys and scene loads.
        public static void Frame()
        {
            foreach (var c in Live().Where(c => !c.started))
            {
                c.started = true;
                if (c.Send("Start") is IEnumerator routine)
                    Resume(c, routine);
            }
            // One fixed step runs per frame here, where Unity runs as many as elapsed time calls
            // for, from none to several.
            foreach (var c in Live())
                c.Send("FixedUpdate");
            Collide();
            foreach (var c in Live())
                c.Send("Update");
            // A routine that yields null from Start goes on later in this same frame, where Unity
            // waits for the next frame.
            foreach (var r in routines.Where(r => r.at <= Time.time).ToList())
            {
                routines.Remove(r);
                if (r.owner.gameObject.activeInHierarchy)
                    Resume(r.owner, r.routine);
            }
            foreach (var c in Live())
                c.Send("LateUpdate");
            Time.time += Time.deltaTime;
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(d);
                Object.DestroyNow(d.obj);
            }
            Input.down.Clear();
            Input.up.Clear();
            if (next is int index)
            {
                next = null;
                Load(index);
            }
        }

        private static IEnumerable<Component> Live()
        {
            foreach (var c in GameObject.all.SelectMany(g => g.components).ToList())
                if (c.gameObject.activeInHierarchy)
                    yield return c;
        }

        private static void Resume(Component owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        private static void Load(int index)
        {
            foreach (var g in GameObject.all.Where(g => !g.kept && g.transform.parent == null).ToList())
                Object.DestroyNow(g);
            scene = scenes[index].name;
            scenes[index].build();
        }

        // A body's box (position ± localScale / 2) that begins to overlap a collider's box: OnCollisionEnter to both.
        private static void Collide()
        {
            // Boxes here ignore rotation and the body needs no collider, unlike Unity, where
            // rotated colliders turn and both objects need one.
            var live = GameObject.all.Where(g => g.activeInHierarchy).ToList();
            var now = new HashSet<(GameObject, GameObject)>(
                from a in live where a.GetComponent<Rigidbody>() != null
                from b in live where b != a && b.GetComponent<BoxCollider>() != null && Overlap(a.transform, b.transform)
                select (a, b));
            foreach (var (a, b) in now.Except(contacts))
            {
                Hit(a, b);
                Hit(b, a);
            }
            contacts = now;
        }

        private static bool Overlap(Transform a, Transform b)
        {
            Vector3 d = a.position - b.position, s = (a.localScale + b.localScale) * 0.5f;
            return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y && Math.Abs(d.z) < s.z;
        }

        private static void Hit(GameObject obj, GameObject other)
        {
            foreach (var c in obj.components.ToList())
                c.Send("OnCollisionEnter", new Collision { gameObject = other });
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum KeyCode
    {
        W,
        A,
        S,
        D,
        O,
        Escape
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new(), up = new();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 seconds here, where Unity's deltaTime changes from frame
        /// to frame.
        /// </summary>
        public const float deltaTime = 0.02f, fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.next = sceneBuildIndex;
        public static void LoadScene(string sceneName) => Engine.next = Engine.scenes.FindIndex(s => s.name == sceneName);
    }
}
