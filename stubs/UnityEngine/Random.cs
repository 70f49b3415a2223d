// Stand-in for the Unity engine: Random, Unity's xorshift128 generator, seedable with InitState/seed.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s_x, s_y, s_z, s_w;

        // Unity seeds from the clock at start; the stand-in starts from a fixed seed so runs repeat.
        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            s_x = (uint)seed;
            s_y = s_x * 1812433253u + 1u;
            s_z = s_y * 1812433253u + 1u;
            s_w = s_z * 1812433253u + 1u;
        }


        static uint next()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y; s_y = s_z; s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        // In [0, 1], both ends inclusive.
        public static float value { get { return (next() & 0x7FFFFFu) / 8388607f; } }

        // In [min, max], both ends inclusive.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // In [min, max): max is exclusive (min when they are equal).
        public static int Range(int min, int max)
        {
            if (min == max) { return min; }
            if (max > min) { return min + (int)(next() % (uint)((long)max - min)); }
            return min - (int)(next() % (uint)((long)min - max));
        }
    }
}
