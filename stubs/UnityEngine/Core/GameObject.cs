// Stand-in for Unity's GameObject: components, activation, tags, layers and the Find functions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform t;
        internal bool active = true;
        internal bool prefab;

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            t = new Transform();
            Attach(t);
            Engine.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform => t;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (t.parentT == null || t.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            List<GameObject> before = Lifecycle.ActiveSubtree(this);
            active = value;
            Lifecycle.Transition(before, Lifecycle.ActiveSubtree(this));
        }

        public bool CompareTag(string tag) => this.tag == tag;

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!(c is Transform)) Engine.components.Add(c);
        }

        /// <summary>Swaps the plain Transform for a RectTransform with the same place in the hierarchy.</summary>
        internal void UseRectTransform()
        {
            if (t is RectTransform) return;
            var rt = new RectTransform { go = this };
            rt.CopyFrom(t);
            rt.parentT = t.parentT;
            if (t.parentT != null) t.parentT.children[t.parentT.children.IndexOf(t)] = rt;
            foreach (Transform child in t.children) { child.parentT = rt; rt.children.Add(child); }
            t.children.Clear();
            components[components.IndexOf(t)] = rt;
            t = rt;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) UseRectTransform();
                return t;
            }
            // UI components require a RectTransform, as in Unity.
            if (type.Namespace == "UnityEngine.UI" || typeof(Canvas).IsAssignableFrom(type)) UseRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Lifecycle.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T found) return found;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components) if (c is T x) found.Add(x);
            return found.ToArray();
        }

        /// <summary>This object and its descendants, depth first; inactive ones (and what is under them) skipped unless asked.</summary>
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in t.children.ToArray())
                foreach (GameObject g in child.go.Walk(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (GameObject g in Walk(includeInactive))
            {
                T found = g.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (GameObject g in Walk(includeInactive)) found.AddRange(g.GetComponents<T>());
            return found.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform p = t; p != null; p = p.parentT)
            {
                if (!includeInactive && !p.go.activeInHierarchy) continue;
                T found = p.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        static bool InScene(GameObject g) => !g.destroyed && !g.prefab && g.activeInHierarchy;

        public static GameObject Find(string name)
        {
            // Matches the exact name only, while Unity also reads a name containing '/' as a path
            // through the hierarchy.
            foreach (GameObject g in Engine.objects) if (g.name == name && InScene(g)) return g;
            return null;
        }

        /// <summary>
        /// An undefined tag just gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.FindAll(g => g.tag == tag && InScene(g)).ToArray();
    }
}
