/*
 * Checks the installed printer list, where only FrontDesk qualifies, and that a job sent to the
 * tray lands as one line in the tray log.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using iPrint;
using Xunit;

namespace iPrintLite.Tests
{
    /// <summary>
    /// The jobs that go through the native client library, here its stand-in.
    /// </summary>
    public class NativeClientTests
    {
        [Fact]
        public async Task InstalledPrintersAreListedOnlyWhenFlaggedAndTheirServerIsMobileEnabled()
        {
            var printers = await new ApplicationController().GetLocallInstalledPrinterList();

            Assert.Equal(new[] { StandIns.FrontDesk }, printers.Select(p => p.PrinterUri));
        }

        [Fact]
        public void JobIsRegisteredWithTheTray()
        {
            // The log path comes from NIPPLIB_TRAY_LOG or defaults to tray.log beside the test
            // binaries.
            string log = Environment.GetEnvironmentVariable("NIPPLIB_TRAY_LOG") ?? Path.Combine(AppContext.BaseDirectory, "tray.log");
            // A fresh name per run keeps an older line in the same log from matching.
            string document = "tray-" + Guid.NewGuid().ToString("N") + ".pdf";

            Assert.Equal(0, iPrintClientAccess.AddJobToTrayIcon(StandIns.FrontDesk, 42, document, 3, TrayJobStateEnum.TRAY_JOB_STATE_SUBMITTED));

            Assert.Contains(StandIns.FrontDesk + "|42|" + document + "|3|8", File.ReadAllLines(log));
        }
    }
}
