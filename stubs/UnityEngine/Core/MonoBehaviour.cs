// Stand-in for Unity's MonoBehaviour: lifecycle state, coroutines, print.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnableCalled, started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        /// <summary>Runs the routine to its first yield at once; the frame resumes it after that.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!Lifecycle.Live(this))
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            routines.Add(c);
            Engine.coroutines.Add(c);
            c.Resume();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in routines.ToArray()) if (c.routine == routine) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in routines.ToArray()) c.Stop();
        }

        /// <summary>
        /// Writes to standard output here, not to Unity's log as Debug.Log does.
        /// </summary>
        public static void print(object message) => Console.Out.WriteLine(message);
    }
}
