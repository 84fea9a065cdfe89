/*
 * Wraps a Stopwatch and records named checkpoints, each storing the total elapsed time at the
 * moment Mark is called rather than a per-step duration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BradaRio.Utilities
{
    public class AdvancedStopwatch
    {
        private Stopwatch _stopwatch = new Stopwatch();
        public List<(string, TimeSpan)> Durations { get; private set; } = new List<(string, TimeSpan)>();

        public long ElapsedMilliseconds => this._stopwatch.ElapsedMilliseconds;

        public TimeSpan Elapsed => this._stopwatch.Elapsed;

        public static AdvancedStopwatch StartNew()
        {
            var stopwatch = new AdvancedStopwatch();
            stopwatch.Start();
            return stopwatch;
        }

        public void Start() => this._stopwatch.Start();
        public void Stop() => this._stopwatch.Stop();
        /// <summary>
        /// Resets only the timer; recorded Durations stay, so marks made afterwards count again
        /// from zero after the older ones.
        /// </summary>
        public void Reset() => this._stopwatch.Reset();

        public void Mark(string name)
        {
            // A mark taken while stopped repeats the last elapsed value.
            this.Durations.Add((name, this._stopwatch.Elapsed));
        }
    }
}
