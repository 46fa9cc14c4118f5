// Stand-in for part of the Quasar engine: the millisecond timer (Quasar.Global.Timer).
using System;

namespace Quasar.Global
{
    /// <summary>
    /// A clock in milliseconds that moves only when Clock is called. A new timer runs; Reset sets it
    /// to zero and leaves it paused until Resume. DefaultTimer is clocked by the frame loop.
    /// </summary>
    public class Timer
    {
        double milliseconds;
        bool paused;
        float lastIntervalSeconds;

        public static Timer DefaultTimer { get; } = new Timer();

        public Timer()
        {
        }

        public long TotalTime
        {
            get { return (long)Math.Floor(milliseconds + 1e-6); }
        }

        public float TotalTimeSeconds
        {
            get { return (float)(milliseconds / 1000.0); }
        }

        /// <summary>The step of the last Clock in seconds; 0 while paused.</summary>
        public float LastIntervalSeconds
        {
            get { return lastIntervalSeconds; }
        }

        public void Clock(float seconds)
        {
            if (paused)
            {
                lastIntervalSeconds = 0;
                return;
            }

            milliseconds += seconds * 1000.0;
            lastIntervalSeconds = seconds;
        }

        public long TimeSince(long time)
        {
            return TotalTime - time;
        }

        public void Pause()
        {
            paused = true;
        }

        public void Resume()
        {
            paused = false;
        }

        public void Reset()
        {
            milliseconds = 0;
            lastIntervalSeconds = 0;
            paused = true;
        }
    }
}
