// Stand-in for Unity's Animator: triggers are recorded; its clips play from activation and send their events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
    }

    public class AnimationClip : Object
    {
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public float length = 1f;
        public bool loop;
    }

    /// <summary>Plays `clips` one after another (a looping clip repeats for good) on scaled time while its
    /// object is active; each clip event is sent by SendMessage to the object's scripts.</summary>
    public class Animator : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        public List<string> Triggers = new List<string>();
        int clipIndex;
        float clipTime;
        bool fromStart = true;   // events at the clip's time 0 are still due
        int run;                 // counts restarts, so an event handler that restarts it ends the old pass

        public void SetTrigger(string name) => Triggers.Add(name);

        internal override void OnActivated()
        {
            clipIndex = 0; clipTime = 0f; fromStart = true; run++;
        }

        internal void Advance(float dt)
        {
            int thisRun = run;
            float end = clipTime + dt;
            while (clipIndex < clips.Count)
            {
                AnimationClip clip = clips[clipIndex];
                if (clip == null) { clipIndex++; continue; }
                float stop = System.Math.Min(end, clip.length);
                foreach (AnimationEvent e in clip.events.OrderBy(e => e.time).ToList())
                {
                    if ((fromStart ? e.time < clipTime : e.time <= clipTime) || e.time > stop) continue;
                    Fire(e);
                    if (run != thisRun || !enabled || !Lifecycle.Live(this)) return;
                }
                fromStart = false;
                if (end < clip.length) { clipTime = end; return; }
                end -= clip.length;
                clipTime = 0f; fromStart = true;
                if (!clip.loop) clipIndex++;
                else if (clip.length <= 0f) return;
            }
        }

        void Fire(AnimationEvent e) =>
            Lifecycle.Send(gameObject, e.functionName, type =>
                type == typeof(int) ? e.intParameter :
                type == typeof(float) ? e.floatParameter :
                type == typeof(string) ? e.stringParameter :
                type == typeof(AnimationEvent) ? (object)e : null);
    }
}
