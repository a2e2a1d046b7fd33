// Stand-in for Unity's Random: real maths, only what the game calls.
using System;

namespace UnityEngine
{
    // Xorshift128, seeded the way Unity seeds it.
    public static class Random
    {
        private static readonly object s_lock = new object();
        private static uint s0, s1, s2, s3;

        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            lock (s_lock)
            {
                s0 = (uint)seed;
                s1 = s0 * 1812433253u + 1u;
                s2 = s1 * 1812433253u + 1u;
                s3 = s2 * 1812433253u + 1u;
            }
        }

        private static uint NextUInt()
        {
            lock (s_lock)
            {
                uint t = s0 ^ (s0 << 11);
                s0 = s1;
                s1 = s2;
                s2 = s3;
                s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
                return s3;
            }
        }

        // Inclusive 0..1.
        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        // Inclusive min and max.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // Max exclusive; min when the range is empty.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive)
            {
                uint span = (uint)((long)maxExclusive - minInclusive);
                return (int)(minInclusive + (long)(NextUInt() % span));
            }
            uint back = (uint)((long)minInclusive - maxExclusive);
            return (int)(minInclusive - (long)(NextUInt() % back));
        }
    }
}
