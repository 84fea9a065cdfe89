/*
 * Writes an AdvancedStopwatch's recorded marks to the debug log, one line per mark giving the time
 * since the previous mark and then the running total.
 */
using System;
using System.Linq;
using Splat;

namespace BradaRio.Utilities
{
    public static class AdvacnedStopwatchExtensions
    {
        public static void LogStopwatchMarks(this Splat.IFullLogger logger, AdvancedStopwatch stopwatch)
        {
            logger.Debug($"Logging timings");
            // Max throws on an empty list, so this needs at least one recorded Mark; the longest
            // name sets the padding that aligns the columns.
            var maxLength = stopwatch.Durations.Max(x => x.Item1.Length);
            var lastTimeSpan = TimeSpan.Zero;
            foreach ((var key, var d) in stopwatch.Durations)
            {
                // Marks ("load", 100 ms) and ("parse", 250 ms) print 00:00:00.1 (00:00:00.1) and
                // 00:00:00.15 (00:00:00.25).
                logger.Debug($"  {key.PadRight(maxLength)}: {d - lastTimeSpan} ({d})");
                lastTimeSpan = d;
            }
        }
    }
}
