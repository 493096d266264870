// A stand-in for the Unity engine: objects, components and scripts, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine {

    public class Object {

        public string name;
        internal bool destroyed;

        // False for null or destroyed
        public static implicit operator bool(Object o) {
            return o != null && !o.destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object {
            // Only a GameObject can be cloned here; passing a component throws on the cast,
            // whereas Unity clones the component's object and returns the copy's component.
            return (T)(Object)Engine.Clone((GameObject)(Object)original);
        }

        public static void Destroy(Object obj) {
            // Only a GameObject is queued for removal here; a component passed in is ignored,
            // whereas Unity removes just that component.
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target) {
            (target as GameObject ?? ((Component)target).gameObject).keep = true;
        }

        // Each active object's components of a type
        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> found = new List<T>();
            foreach (GameObject o in Engine.objects) {
                if (o.activeSelf) {
                    found.AddRange(o.components.FindAll(c => c is T).ConvertAll(c => (T)(Object)c));
                }
            }
            return found.ToArray();
        }

        internal Object Copy() {
            return (Object)MemberwiseClone();
        }

        // A copy made by Instantiate takes its own state here
        internal virtual void Cloned() {
        }
    }

    public class GameObject : Object {

        public string tag = "Untagged";
        public bool activeSelf = true;
        public Transform transform;
        internal bool keep, prefab;
        internal List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] types) {
            this.name = name;

            // A RectTransform among the types makes a UI object
            bool ui = Array.IndexOf(types, typeof(RectTransform)) >= 0;
            transform = (Transform)Add(ui ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in types) {
                if (type != typeof(RectTransform)) {
                    Add(type);
                }
            }
            Engine.objects.Add(this);
        }

        public static GameObject Find(string name) {
            return Engine.objects.Find(o => o.activeSelf && o.name == name);
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T found) {
                    return found;
                }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component {
            // No Awake runs for the new component here, unlike Unity, which calls Awake at once on
            // an active object.
            return (T)Add(typeof(T));
        }

        public void SetActive(bool value) {
            // Only the flag changes here; Unity also sends OnEnable or OnDisable and deactivates
            // the children with it.
            activeSelf = value;
        }

        private Component Add(Type type) {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            return c;
        }
    }

    public class Component : Object {

        public GameObject gameObject;

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        // What the scene print shows of this component
        internal virtual string State() {
            return GetType().Name;
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class Coroutine {
    }

    public class MonoBehaviour : Behaviour {

        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            return Engine.Run(this, routine);
        }

        public Coroutine StartCoroutine(string methodName) {
            return StartCoroutine((IEnumerator)Engine.Call(this, methodName));
        }

        // Public number, bool, string and KeyCode fields, as the inspector shows them
        internal override string State() {
            StringBuilder text = new StringBuilder(GetType().Name);
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
                object value = field.GetValue(this);
                if (value is float || value is int || value is bool || value is string || value is KeyCode) {
                    text.Append(' ').Append(field.Name).Append('=').Append(Engine.Show(value));
                }
            }
            return text.ToString();
        }
    }

    public class Transform : Component {

        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        // A child's position is its parent's plus its own
        public Vector3 position {
            // Parent rotation and localScale are ignored here, unlike Unity, where a child's world
            // position goes through its parents' full transform.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        // Keeps the world position
        public void SetParent(Transform p) {
            Vector3 world = position;
            parent = p;
            position = world;
        }

        public void Translate(Vector3 translation) {
            localPosition = localPosition + translation;
        }

        public void Translate(float x, float y, float z) {
            Translate(new Vector3(x, y, z));
        }
    }

    public class RectTransform : Transform {

        public Vector2 anchoredPosition {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
