using System;

namespace Game.Obbero.DeviceInfo
{
    // The year in which a device like this one was high end, judged from its processor count and
    // its memory; the lower of the two counts. The game treats a year class below 2015 as a low
    // device (30 fps, lighter effects).
    public static class YearClass
    {
        private static int s_year;

        public static int get()
        {
            if (s_year == 0)
                s_year = Math.Min(ByCores(Environment.ProcessorCount), ByMemory(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)));
            return s_year;
        }

        private static int ByCores(int cores)
        {
            if (cores <= 1) return 2008;
            if (cores <= 2) return 2011;
            if (cores <= 4) return 2013;
            if (cores <= 6) return 2015;
            return 2017;
        }

        private static int ByMemory(long megabytes)
        {
            if (megabytes <= 512) return 2010;
            if (megabytes <= 1024) return 2011;
            if (megabytes <= 1536) return 2012;
            if (megabytes <= 2048) return 2013;
            if (megabytes <= 3072) return 2014;
            if (megabytes <= 4096) return 2015;
            if (megabytes <= 6144) return 2016;
            return 2017;
        }
    }
}
