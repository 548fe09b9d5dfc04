// Stand-in for Unity's message dispatch: Awake/OnEnable/Start/Update/OnDisable/OnDestroy and SendMessage by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>A component that takes part in the frame: not destroyed, in the scene, its object active.</summary>
        internal static bool Live(Component c) => !c.destroyed && c.go != null && !c.go.prefab && c.go.activeInHierarchy;

        /// <summary>The script's own method of that name (private ones included), with no parameter or,
        /// when `withArgument`, with at most one.</summary>
        static MethodInfo Method(Type type, string name, bool withArgument)
        {
            if (methods.TryGetValue((type, name, withArgument), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length <= (withArgument ? 1 : 0)) { found = m; break; }
            return methods[(type, name, withArgument)] = found;
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            object result;
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException); return; }
            if (result is IEnumerator routine) mb.StartCoroutine(routine);
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = Method(mb.GetType(), message, false);
            if (m != null) Invoke(mb, m, null);
        }

        /// <summary>SendMessage: the argument for each receiver is chosen from its parameter type.</summary>
        internal static void Send(GameObject go, string name, Func<Type, object> argument)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo m = Method(mb.GetType(), name, true);
                if (m == null) continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                Invoke(mb, m, ps.Length == 0 ? null : new[] { argument(ps[0].ParameterType) });
            }
            if (!received) Console.Error.WriteLine("SendMessage " + name + " has no receiver on '" + go.name + "'!");
        }

        /// <summary>Awake the first time the component is live, then OnEnable if enabled (deferred while a scene builds).</summary>
        internal static void Wake(Component c)
        {
            if (Engine.building || !Live(c)) return;
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (mb.isEnabled && !mb.onEnableCalled && Live(mb)) { mb.onEnableCalled = true; Call(mb, "OnEnable"); }
            }
            else if (c is Behaviour b && b.isEnabled) b.OnActivated();
        }

        internal static void Sleep(Component c)
        {
            if (c is MonoBehaviour mb && mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
        }

        /// <summary>The objects of this subtree that are active in the hierarchy now.</summary>
        internal static List<GameObject> ActiveSubtree(GameObject root) => new List<GameObject>(root.Walk(false));

        /// <summary>After an activation change: objects that went inactive get OnDisable and lose their coroutines;
        /// objects that became active get Awake/OnEnable.</summary>
        internal static void Transition(List<GameObject> before, List<GameObject> after)
        {
            foreach (GameObject g in before)
                if (!after.Contains(g) && !g.prefab)
                    foreach (Component c in g.components.ToArray())
                    {
                        Sleep(c);
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
            foreach (GameObject g in after)
                if (!before.Contains(g))
                    foreach (Component c in g.components.ToArray()) Wake(c);
        }

        /// <summary>Destroys now: OnDisable, OnDestroy, coroutines stopped; a GameObject takes its children along.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (GameObject part in new List<GameObject>(g.Walk(true)))
                {
                    foreach (Component c in part.components.ToArray()) DestroyComponent(c);
                    part.destroyed = true;
                }
                Transform parent = g.t.parentT;
                if (parent != null) { parent.children.Remove(g.t); g.t.parentT = null; }
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Sleep(c);
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken) Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
        }
    }
}
