// A stand-in for the Unity engine: the host side. It keeps the scenes and their objects, runs frames
// (animation events, Start, Update, coroutines, plain physics, destruction, scene loads) and prints
// the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine {

    public static class Engine {

        // Game time in seconds since Boot
        public static double time;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static List<(GameObject target, string method)> events = new List<(GameObject, string)>();
        internal static int active = -1;
        internal static int next = -1;
        private static readonly List<GameObject> dying = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        private class Routine {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double due;
        }

        // Registers the scenes in build order and loads the first
        public static void Boot(params (string name, Action build)[] buildOrder) {
            objects.Clear();
            scenes.Clear();
            events.Clear();
            dying.Clear();
            routines.Clear();
            contacts.Clear();
            scenes.AddRange(buildOrder);
            time = 0;
            next = -1;
            Load(0);
        }

        // Keeps an object out of the scene, as a prefab that gets no messages
        public static GameObject Prefab(GameObject o) {
            objects.Remove(o);
            o.prefab = true;
            return o;
        }

        // A UI button: sends the method to the scripts of the active objects
        public static void SendAll(string method) {
            foreach (GameObject o in objects.FindAll(o => o.activeSelf)) {
                Send(o, method);
            }
        }

        public static void Frame(float deltaTime, params KeyCode[] keys) {

            // Time and input of this frame
            time += deltaTime;
            Time.deltaTime = deltaTime;
            Input.down = new HashSet<KeyCode>(keys);
            List<GameObject> live = objects.FindAll(o => o.activeSelf);

            // Animation events of last frame's triggers
            List<(GameObject target, string method)> called = events;
            events = new List<(GameObject, string)>();
            foreach ((GameObject target, string method) in called) {
                if (!target.destroyed) {
                    Send(target, method);
                }
            }

            // Start for scripts not yet started, then Update
            foreach (GameObject o in live) {
                foreach (MonoBehaviour script in Scripts(o)) {
                    if (!script.started) {
                        script.started = true;
                        Call(script, "Start");
                    }
                }
            }
            foreach (GameObject o in live) {
                foreach (MonoBehaviour script in Scripts(o)) {
                    Call(script, "Update");
                }
            }

            // Coroutines whose wait is over
            foreach (Routine routine in routines.ToArray()) {
                if (time >= routine.due) {
                    Step(routine);
                }
            }

            // Plain physics: bodies move and spin, colliders that come within reach meet once
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (GameObject o in live) {
                Rigidbody2D body = o.GetComponent<Rigidbody2D>();
                if (body) {
                    o.transform.localPosition = o.transform.localPosition + new Vector3(body.velocity.x * deltaTime, body.velocity.y * deltaTime, 0);
                    body.rotation += body.angularVelocity * deltaTime;
                }
                Collider2D collider = o.GetComponent<Collider2D>();
                if (collider && !dying.Contains(o)) {
                    colliders.Add(collider);
                }
            }
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider2D a = colliders[i], b = colliders[j];
                    Vector3 gap = a.transform.position - b.transform.position;
                    if (Math.Sqrt(gap.x * gap.x + gap.y * gap.y) >= a.radius + b.radius) {
                        contacts.Remove((a, b));
                    } else if (contacts.Add((a, b))) {
                        Send(a.gameObject, "OnTriggerEnter2D", b);
                        Send(b.gameObject, "OnTriggerEnter2D", a);
                    }
                }
            }

            // Remove what was destroyed, then a requested scene load
            Sweep();
            Input.down.Clear();
            if (next >= 0) {
                int index = next;
                next = -1;
                Load(index);
            }
        }

        // The scene, one line an active object
        public static string Print() {
            StringBuilder text = new StringBuilder();
            foreach (GameObject o in objects) {
                if (o.activeSelf) {
                    string path = o.name;
                    for (Transform parent = o.transform.parent; parent != null; parent = parent.parent) {
                        path = parent.gameObject.name + "/" + path;
                    }
                    text.Append(path).Append(' ').Append(o.transform.position);
                    foreach (Component c in o.components) {
                        if (c != o.transform) {
                            text.Append(" | ").Append(c.State());
                        }
                    }
                    text.AppendLine();
                }
            }
            return text.ToString();
        }

        internal static string Show(object value) {
            return value is float number ? number.ToString("0.##", CultureInfo.InvariantCulture) : value.ToString();
        }

        // An asset's name after a space, or nothing
        internal static string Named(Object asset) {
            return asset ? " " + asset.name : "";
        }

        internal static void Destroy(Object target) {
            if (target is GameObject o && !o.prefab && !o.destroyed && !dying.Contains(o)) {
                dying.Add(o);
            }
        }

        // Copies every component and field; fields that pointed at the original point at the copy
        internal static GameObject Clone(GameObject original) {
            GameObject copy = (GameObject)original.Copy();
            copy.name = original.name + "(Clone)";
            copy.prefab = copy.keep = false;
            copy.components = new List<Component>();
            Dictionary<Object, Object> own = new Dictionary<Object, Object> { [original] = copy };
            foreach (Component c in original.components) {
                Component part = (Component)c.Copy();
                part.Cloned();
                own[c] = part;
                copy.components.Add(part);
            }
            foreach (Component part in copy.components) {
                for (Type type = part.GetType(); type != typeof(Object); type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (field.GetValue(part) is Object value && own.TryGetValue(value, out Object mine)) {
                            field.SetValue(part, mine);
                        }
                    }
                }
            }
            copy.transform = (Transform)own[original.transform];

            // Into the active scene, awake at once
            objects.Add(copy);
            Wake(copy);
            return copy;
        }

        // Runs the routine at once up to its first yield
        internal static Coroutine Run(MonoBehaviour owner, IEnumerator body) {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
            return new Coroutine();
        }

        // A message found by name on the script, private ones too
        internal static object Call(MonoBehaviour script, string name, params object[] args) {
            if (!messages.TryGetValue((script.GetType(), name), out MethodInfo method)) {
                method = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(script.GetType(), name)] = method;
            }
            if (method == null || method.GetParameters().Length != args.Length) {
                return null;
            }
            return method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private static void Send(GameObject target, string method, params object[] args) {
            foreach (MonoBehaviour script in Scripts(target)) {
                Call(script, method, args);
            }
        }

        private static List<MonoBehaviour> Scripts(GameObject o) {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (Component c in o.components) {
                if (c is MonoBehaviour script && script.enabled) {
                    scripts.Add(script);
                }
            }
            return scripts;
        }

        // null waits for the next frame, WaitForSeconds for that much game time
        private static void Step(Routine routine) {
            if (!routine.body.MoveNext()) {
                routines.Remove(routine);
            } else {
                float wait = routine.body.Current is WaitForSeconds w ? w.seconds : 0;
                routine.due = time + Math.Max(wait - 1e-5, 1e-6);
            }
        }

        private static void Wake(GameObject o) {
            foreach (MonoBehaviour script in Scripts(o)) {
                if (!script.awoken) {
                    script.awoken = true;
                    Call(script, "Awake");
                }
            }
        }

        // Destroyed objects get OnDestroy, leave the scene and stop their coroutines
        private static void Sweep() {
            while (dying.Count > 0) {
                GameObject[] gone = dying.ToArray();
                dying.Clear();
                foreach (GameObject o in gone) {
                    Send(o, "OnDestroy");
                    o.destroyed = true;
                    o.components.ForEach(c => c.destroyed = true);
                    objects.Remove(o);
                }
            }
            routines.RemoveAll(r => r.owner.destroyed);
            contacts.RemoveWhere(pair => pair.Item1.destroyed || pair.Item2.destroyed);
        }

        // Every object not kept goes; the new scene is built whole before any Awake
        private static void Load(int index) {
            objects.FindAll(o => !o.keep).ForEach(Destroy);
            Sweep();
            active = index;
            Console.WriteLine("scene: " + scenes[index].name);
            scenes[index].build();
            foreach (GameObject o in objects.ToArray()) {
                Wake(o);
            }
        }
    }
}
