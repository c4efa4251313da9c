// Stand-in for the engine's Animator without controllers: it keeps bool parameters and records
// triggers; normalizedTime advances by speed per second of game time while enabled and active;
// fullPathHash is 0 (no state machine here).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float time;

        public float normalizedTime { get { return time; } }
        public int fullPathHash { get { return 0; } }
    }

    public class Animator : Behaviour
    {
        internal float animSpeed = 1f;
        internal float normalizedTime;
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        // Every SetTrigger call in order, for tests.
        public readonly List<string> triggers = new List<string>();

        public float speed { get { CheckAlive(); return animSpeed; } set { CheckAlive(); animSpeed = value; } }

        public void SetTrigger(string name) { CheckAlive(); triggers.Add(name); }

        public void SetInteger(string name, int value) { CheckAlive(); }

        public void SetBool(string name, bool value) { CheckAlive(); bools[name] = value; }

        public bool GetBool(string name)
        {
            CheckAlive();
            bool v;
            return bools.TryGetValue(name, out v) && v;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            CheckAlive();
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.time = normalizedTime;
            return info;
        }

        // FNV-1a 32-bit: stable across runs.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name)
                {
                    h ^= c;
                    h *= 16777619;
                }
                return (int)h;
            }
        }

        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            animSpeed = ((Animator)src).animSpeed;
        }
    }
}
