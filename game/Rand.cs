using System;

// Random numbers for the game. Rand.Logic is the seeded generator of the match-3 logic: a level
// takes a new seed when it starts recording a replay and a replay restores the recorded seed, so
// the same seed gives the same shuffles and drops. Rand.Range is an unseeded pick (new seeds, looks).
public static class Rand
{
    private static readonly Random s_any = new Random();

    // min inclusive, max exclusive.
    public static int Range(int min, int max)
    {
        lock (s_any)
            return s_any.Next(min, max);
    }

    public static class Logic
    {
        private static int s_seed = Environment.TickCount & int.MaxValue;
        private static Random s_random = new Random(s_seed);

        public static int seed
        {
            get { return s_seed; }
            set
            {
                s_seed = value;
                s_random = new Random(value);
            }
        }

        // min inclusive, max exclusive (max <= min gives min).
        public static int Next(int min, int max)
        {
            return max <= min ? min : s_random.Next(min, max);
        }
    }
}
