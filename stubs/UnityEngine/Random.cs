// Part of the Unity engine stand-in (stubs/UnityEngine): UnityEngine.Random, one seeded generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed = Environment.TickCount;
        static System.Random s_Generator = new System.Random(s_Seed);

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return s_Generator.Next(0x1000001) / (float)0x1000000; }
        }

        // The int form leaves max out; min comes back when the range is empty.
        public static int Range(int min, int max)
        {
            if (max > min) return min + s_Generator.Next(max - min);
            if (max < min) return max + 1 + s_Generator.Next(min - max);
            return min;
        }

        // The float form may give min or max.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
