// Stand-in for Unity's audio: nothing is heard, what is played is printed.
using System;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Print("Play", clip);
        }

        public void Stop()
        {
            if (isPlaying) Print("Stop", clip);
            isPlaying = false;
        }

        /// <summary>
        /// Ignores volumeScale, which Unity applies as loudness.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { Print("PlayOneShot", oneShot); }

        void Print(string what, AudioClip c) =>
            Console.Out.WriteLine("Audio: " + what + " " + (c != null ? c.name : "(no clip)") + " on " + gameObject.name + (mute ? " (muted)" : ""));
    }
}
