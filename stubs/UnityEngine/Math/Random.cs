// Stand-in for the Unity engine: UnityEngine.Random (static seeded random numbers, System.Random underneath).
using System;

namespace UnityEngine;

public static class Random
{
    private static int s_Seed = Environment.TickCount;
    private static System.Random s_Rng = new System.Random(s_Seed);

    public static void InitState(int seed)
    {
        s_Seed = seed;
        s_Rng = new System.Random(seed);
    }

    public static int seed
    {
        get => s_Seed;
        set => InitState(value);
    }

    // [0, 1] with both ends inclusive, as in Unity.
    public static float value => s_Rng.Next(0, 16777216) / 16777215f;

    // Inclusive of both ends.
    public static float Range(float minInclusive, float maxInclusive)
    {
        float t = value;
        return minInclusive + (maxInclusive - minInclusive) * t;
    }

    // Max is exclusive; when min > max the result lies in (max, min]; when equal, min.
    public static int Range(int minInclusive, int maxExclusive)
    {
        if (minInclusive < maxExclusive) return s_Rng.Next(minInclusive, maxExclusive);
        if (minInclusive > maxExclusive) return (int)(minInclusive - s_Rng.NextInt64(0, (long)minInclusive - maxExclusive));
        return minInclusive;
    }
}
