// Stand-in for the engine's audio: AudioSource keeps the state the game reads back (volume, loop,
// playing); nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip(string name) { objName = name; }
    }

    public class AudioSource : Behaviour
    {
        internal float vol = 1f;
        internal bool looping;
        internal bool playing;
        // Names of the clips given to PlayOneShot, in order, for tests.
        public readonly List<string> oneShots = new List<string>();

        public AudioClip clip { set { CheckAlive(); } }

        // Clamped to 0..1.
        public float volume
        {
            get { CheckAlive(); return vol; }
            set { CheckAlive(); vol = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public float pitch { set { CheckAlive(); } }
        public bool loop { get { CheckAlive(); return looping; } set { CheckAlive(); looping = value; } }

        // True from Play until Stop (clips have no length here).
        public bool isPlaying { get { CheckAlive(); return playing; } }

        public void Play() { CheckAlive(); playing = true; }

        public void Stop() { CheckAlive(); playing = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            CheckAlive();
            oneShots.Add(ReferenceEquals(clip, null) ? "null" : clip.objName);
        }
    }
}
