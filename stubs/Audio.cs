// Stand-in for the engine's audio: AudioClip and AudioSource keep their state; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip(string name) { objName = name; }

        public float length { get { CheckAlive(); return 0f; } }
    }

    public class AudioSource : Behaviour
    {
        internal AudioClip clp;
        internal float vol = 1f;
        internal float pit = 1f;
        internal bool looping;
        internal bool playing;
        // Names of the clips given to PlayOneShot, in order, for tests.
        public readonly List<string> oneShots = new List<string>();

        public AudioClip clip { get { CheckAlive(); return clp; } set { CheckAlive(); clp = value; } }

        // Clamped to 0..1.
        public float volume
        {
            get { CheckAlive(); return vol; }
            set { CheckAlive(); vol = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public float pitch { get { CheckAlive(); return pit; } set { CheckAlive(); pit = value; } }
        public bool loop { get { CheckAlive(); return looping; } set { CheckAlive(); looping = value; } }

        // True from Play until Stop (clips have no length here).
        public bool isPlaying { get { CheckAlive(); return playing; } }

        public void Play() { CheckAlive(); playing = true; }

        public void Stop() { CheckAlive(); playing = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            CheckAlive();
            oneShots.Add(ReferenceEquals(clip, null) ? "null" : clip.objName);
        }

        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            AudioSource s = (AudioSource)src;
            clp = s.clp; vol = s.vol; pit = s.pit; looping = s.looping;
        }
    }
}
