// Stand-in for Unity's Component and Behaviour: the link to the GameObject, lookups forwarded to it, enabled.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.t;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }

        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        /// <summary>Turning a script on or off on an active object calls its OnEnable / OnDisable.</summary>
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (value) Lifecycle.Wake(this); else Lifecycle.Sleep(this);
            }
        }

        /// <summary>Called when the behaviour becomes active and enabled (the Animator restarts its clips).</summary>
        internal virtual void OnActivated() { }
    }
}
