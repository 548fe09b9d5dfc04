// Stand-in for the Unity player loop: the host's API to build scenes, step frames and feed input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();        // creation order
        internal static readonly List<Component> components = new List<Component>();       // creation order, no Transforms
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();       // start order
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static Touch[] nextTouches = new Touch[0];
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static int? pendingScene;
        internal static bool building, atEndOfFrame;

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>Now: destroys every scene object, runs the scene's builder, then Awake/OnEnable of every
        /// active component in creation order. Starts run in the next frame.</summary>
        public static void LoadScene(int index)
        {
            pendingScene = null;
            foreach (GameObject g in objects.ToArray())
                if (!g.prefab && g.t.parentT == null) Lifecycle.DestroyNow(g);
            Compact();
            building = true;
            try { scenes[index](); }
            finally { building = false; }
            foreach (Component c in components.ToArray()) Lifecycle.Wake(c);
        }

        /// <summary>One frame of 1/60 s: input, Starts, Updates, coroutines, animators, tweens, then the end of
        /// the frame. What the host did since the last frame (a click's handlers) counts as part of that frame,
        /// so its end-of-frame work (destroys, a scene load) is done first.</summary>
        public static void Step()
        {
            EndFrame();
            Time.BeginFrame();
            Input.BeginFrame(nextTouches, nextKeys);
            nextTouches = new Touch[0];
            nextKeys = new HashSet<KeyCode>();

            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.started && mb.awoken && mb.isEnabled && Lifecycle.Live(mb))
                {
                    mb.started = true;
                    Lifecycle.Call(mb, "Start");
                }
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && mb.started && mb.isEnabled && Lifecycle.Live(mb)) Lifecycle.Call(mb, "Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (co.Ready()) co.Resume();
            foreach (Component c in components.ToArray())
                if (c is Animator a && a.isEnabled && Lifecycle.Live(a)) a.Advance(Time.deltaTime);
            LeanTween.update();
            EndFrame();
        }

        // WaitForEndOfFrame resumptions, due destroys, then a requested scene load.
        static void EndFrame()
        {
            atEndOfFrame = true;
            try
            {
                foreach (Coroutine co in coroutines.ToArray())
                    if (co.ReadyAtEndOfFrame()) co.Resume();
            }
            finally { atEndOfFrame = false; }
            foreach ((Object obj, double due) in destroys.ToArray())
                if (due <= Time.scaledTime + 1e-6 || obj.destroyed)
                {
                    destroys.Remove((obj, due));
                    Lifecycle.DestroyNow(obj);
                }
            Compact();
            if (pendingScene is int scene) LoadScene(scene);
        }

        /// <summary>Steps frames until that much unscaled time has passed.</summary>
        public static void Run(float seconds)
        {
            double end = Time.realTime + seconds;
            while (Time.realTime < end - 1e-6) Step();
        }

        /// <summary>The touches of the next frame only.</summary>
        public static void SetTouches(params Touch[] touches) => nextTouches = touches ?? new Touch[0];

        /// <summary>Input.GetKeyUp(key) is true in the next frame.</summary>
        public static void KeyUp(KeyCode key) => nextKeys.Add(key);

        /// <summary>Takes the object and its children out of the scene: never found, updated, awoken or started; only cloned.</summary>
        public static void MakePrefab(GameObject go)
        {
            foreach (GameObject g in go.Walk(true)) g.prefab = true;
        }

        /// <summary>Forgets every object, scene, time, input, PlayerPrefs and tween.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); components.Clear(); coroutines.Clear(); destroys.Clear(); scenes.Clear();
            nextTouches = new Touch[0];
            nextKeys = new HashSet<KeyCode>();
            pendingScene = null;
            building = atEndOfFrame = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            LeanTween.reset();
        }

        /// <summary>The scene's objects, active and inactive, in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects => objects.FindAll(g => !g.destroyed && !g.prefab);

        internal static void RequestScene(int index) => pendingScene = index;

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if ((object)obj != null && !obj.destroyed) destroys.Add((obj, Time.scaledTime + delay));
        }

        internal static void LogException(Exception e) => Console.Error.WriteLine(e);

        static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
        }
    }
}
