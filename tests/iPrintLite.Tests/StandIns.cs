/*
 * Fixed server names and printer URIs the tests use, with a spool directory per printer port and a
 * polling wait.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace iPrintLite.Tests
{
    /// <summary>
    /// Where the stand-ins that stubs/start runs can be found.
    /// </summary>
    internal static class StandIns
    {
        internal const string Server = "localhost";
        /// <summary>
        /// The same host as Server, by address; the tests expect it to list no printers.
        /// </summary>
        internal const string ServerNotMobileEnabled = "127.0.0.1";
        internal const string FrontDesk = "ipp://localhost:8631/ipp/print";
        internal const string DesignStudio = "ipp://localhost:8632/ipp/print";

        internal static string Spool(int port)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("STUBS_RUN") ?? "/tmp/iprintlite-stubs", "spool-" + port);
        }

        internal static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms for up to 20 seconds, then checks once more so a late success
            // still passes.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition(), "timed out");
        }
    }
}
