// Stand-in for the Unity engine: clips and sources; the device prints the name of each clip it starts.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        private float stopsAt = -1;

        public bool isPlaying { get { return Time.time < stopsAt; } }

        public void Play()
        {
            Console.WriteLine("sound " + clip.name);
            stopsAt = Time.time + clip.length;
        }

        public void Stop() { stopsAt = -1; }

        public void PlayOneShot(AudioClip oneShot) { Console.WriteLine("sound " + oneShot.name); }
    }
}
