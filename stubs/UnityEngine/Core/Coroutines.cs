// Stand-in for Unity's coroutines: Coroutine and the yield instructions, resumed by Engine.Step.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitWhile : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Seconds, EndOfFrame, Condition, Child }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        Coroutine waiter;       // the coroutine that yielded this one
        Wait wait;
        int frame;              // the frame it yielded in
        bool yieldedAtEnd;      // yielded during the end-of-frame resumptions
        double until;
        Func<bool> condition;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Stop()
        {
            done = true;
            owner.routines.Remove(this);
        }

        /// <summary>Ready in the coroutine step of a later frame than the one it yielded in.</summary>
        internal bool Ready()
        {
            if (done || Time.frameCount <= frame) return false;
            switch (wait)
            {
                case Wait.Frame: return true;
                case Wait.Seconds: return Time.scaledTime >= until - 1e-6;
                case Wait.Condition:
                    try { return condition(); }
                    catch (Exception e) { Engine.LogException(e); Stop(); return false; }
                default: return false;
            }
        }

        internal bool ReadyAtEndOfFrame() =>
            !done && wait == Wait.EndOfFrame && (frame < Time.frameCount || !yieldedAtEnd);

        /// <summary>Runs the routine to its next yield and notes what it waits for.</summary>
        internal void Resume()
        {
            while (!done)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); Stop(); return; }
                if (done) return;   // it stopped itself
                if (!more)
                {
                    Stop();
                    if (waiter != null && !waiter.done) waiter.Resume();
                    return;
                }
                frame = Time.frameCount;
                yieldedAtEnd = Engine.atEndOfFrame;
                switch (routine.Current)
                {
                    case WaitForSeconds s: wait = Wait.Seconds; until = Time.scaledTime + s.seconds; return;
                    case WaitForEndOfFrame _: wait = Wait.EndOfFrame; return;
                    case WaitWhile w: wait = Wait.Condition; condition = () => !w.predicate(); return;
                    case IEnumerator nested:
                        if (WaitFor(owner.StartCoroutine(nested))) return;
                        break;
                    case Coroutine child:
                        if (WaitFor(child)) return;
                        break;
                    default: wait = Wait.Frame; return;
                }
            }
        }

        /// <summary>Waits for a running child; a child that already finished lets this one go on at once.</summary>
        bool WaitFor(Coroutine child)
        {
            if ((object)child == null) { wait = Wait.Frame; return true; }
            if (child.done) return false;
            child.waiter = this;
            wait = Wait.Child;
            return true;
        }
    }
}
