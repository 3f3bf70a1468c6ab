using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace SimLayer.Tests
{
    /// <summary>Runs the caller's message pump until a condition holds; the connectors poll on
    /// one-second timers.</summary>
    public static class Wait
    {
        public static void Until(Action pump, Func<bool> condition, int milliseconds = 6000)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                pump();
                if (condition()) return;
                Assert.True(clock.ElapsedMilliseconds < milliseconds, "timed out waiting for the simulator");
                Thread.Sleep(20);
            }
        }

        /// <summary>Pumps for a while, for checks that something does not happen.</summary>
        public static void For(Action pump, int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                pump();
                Thread.Sleep(20);
            }
        }
    }
}
