using System;
using System.Diagnostics;
using System.Threading;

namespace Common.Tests
{
    /// <summary>
    /// Waiting for what a service or its stand-in does on another thread.
    /// </summary>
    public static class Wait
    {
        /// <summary>
        /// Whether the condition holds within the given seconds.
        /// </summary>
        public static bool For(Func<bool> condition, int seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(50);
            return condition();
        }
    }
}
