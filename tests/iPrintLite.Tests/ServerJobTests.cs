/*
 * Runs the controller's server and printer calls: login, listing a server's printers, reading
 * printing options and a printer's state, printing two documents and finding them spooled, a
 * refused option, and failures for unreachable or invalid servers. Most checks read the result
 * from LastStatus or the returned iReturnStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using iPrint.Net;
using iPrint.Print;
using iPrint.Print.Ipp;
using Xunit;

namespace iPrintLite.Tests
{
    /// <summary>
    /// The server and printer jobs, through ApplicationController, against the stand-ins.
    /// </summary>
    public class ServerJobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own controller
        /// and context.
        /// </summary>
        private readonly ApplicationController controller = new ApplicationController();

        [Fact]
        public async Task LoginIsAcceptedOrRefused()
        {
            Assert.True(await controller.UIUserLogin(StandIns.Server, "alice", "wonderland"));
            Assert.True(controller.GetContext().Authenticated);

            // A refused login after a successful one reports PERMISSION_DENIED and leaves the
            // context unauthenticated.
            Assert.False(await controller.UIUserLogin(StandIns.Server, "alice", "wrong"));
            Assert.Equal(iStatus.PERMISSION_DENIED, controller.LastStatus.Status);
            Assert.False(controller.GetContext().Authenticated);
        }

        [Fact]
        public async Task ServerListsItsPrintersOrHasNone()
        {
            // Printers come in the server's order, each carrying its location and the server name
            // it was fetched from.
            List<IPPPrinter> printers = await controller.GetPrinterListFromServer(StandIns.Server);
            Assert.Equal(iStatus.SUCCESS, controller.LastStatus.Status);
            Assert.Equal(new[] { "Front Desk", "Design Studio" }, printers.Select(p => p.PrinterName));
            Assert.Equal(StandIns.DesignStudio, printers[1].PrinterUri);
            Assert.Equal("Second floor", printers[1].Location);
            Assert.Equal(StandIns.Server, printers[1].ServerName);

            // A server that is not mobile enabled gives an empty list, not null, and a status that
            // counts as failure.
            Assert.Empty(await controller.GetPrinterListFromServer(StandIns.ServerNotMobileEnabled));
            Assert.Equal(iStatus.NO_PRINTERS_AT_SERVER, controller.LastStatus.Status);
            Assert.False(controller.LastStatus.IsSuccess);
        }

        [Fact]
        public async Task PrintingOptionsAreCopiedIntoTheUIOption()
        {
            // Non-default values go in first, so the asserts show the server's defaults overwrite
            // them: LETTER, Portrait and one copy.
            UIPrintOption option = new UIPrintOption { PaperSize = UIPrintPaperSize.A3, PageOrientation = UIPrintPageOrientation.Landscape };

            iReturnStatus status = await controller.GetPrintingOption(StandIns.Server, option);

            Assert.True(status.IsSuccess);
            Assert.Equal(UIPrintPaperSize.LETTER, option.PaperSize);
            Assert.Equal(UIPrintPageOrientation.Portrait, option.PageOrientation);
            Assert.Equal(1, option.Copies);
        }

        [Fact]
        public async Task RunningPrinterReportsItsState()
        {
            // Built from the URI alone; GetPrinterStatus fills in the state, whether jobs are
            // accepted and the state reasons, and idle or processing both pass.
            IPPPrinter printer = new IPPPrinter(StandIns.FrontDesk);

            iReturnStatus status = await controller.GetPrinterStatus(printer);

            Assert.True(status.IsSuccess);
            Assert.Contains(printer.State, new[] { IPPPrinter.PRINTER_STATE_IDLE, IPPPrinter.PRINTER_STATE_PROCESSING });
            Assert.True(printer.IsAcceptingJobs);
            Assert.NotEmpty(printer.StateReasons);
        }

        [Fact]
        public async Task DocumentIsPrintedWithItsOptions()
        {
            int sent = 0;
            // The callback on the shared context gets the percent sent; each job must end at 100,
            // so sent is reset before each.
            controller.GetContext().progressCallBack = percent => sent = percent;
            // The second goes right after the first, while the printer is still busy with it.
            var printed = new List<IPPPrintJob>();
            foreach (string path in new[] { TestDocument(), TestDocument() })
            {
                IPPPrintJob job = new IPPPrintJob { printDoc = new iPrintFile(path, "text/plain") };
                job.printOption = new ServerPrintingOptions { Copies = 2, LandscapeMode = true, Duplex = true, Color = true, MediaType = PrintMediaType.LETTER };
                sent = 0;

                iReturnStatus status = await controller.GetIPPCommunicator().PrintToPrinter(new IPPPrinter(StandIns.DesignStudio), job);

                Assert.True(status.IsSuccess, status.Status + " " + status.ErrorCode);
                Assert.True(job.JobId > 0);
                Assert.Equal(100, sent);
                printed.Add(job);
            }
            foreach (IPPPrintJob job in printed)
            {
                // The spool file starts with the job id, a dash and the document name without
                // extension; for job 7 and iprintlite-test-ab.txt the pattern is
                // 7-iprintlite-test-ab*.
                string spooled = job.JobId + "-" + Path.GetFileNameWithoutExtension(job.printDoc.FullPath) + "*";
                // Spool(8632) is the directory for DesignStudio's port; the file may appear later,
                // so the test waits for exactly one match before comparing text.
                StandIns.WaitFor(() => Directory.GetFiles(StandIns.Spool(8632), spooled).Length == 1);
                Assert.Equal(File.ReadAllText(job.printDoc.FullPath), File.ReadAllText(Directory.GetFiles(StandIns.Spool(8632), spooled)[0]));
            }
        }

        private static string TestDocument()
        {
            string path = Path.Combine(Path.GetTempPath(), "iprintlite-test-" + Guid.NewGuid().ToString("N") + ".txt");
            // Writing the path into the text makes each document differ, so each spool file must
            // match its own job.
            File.WriteAllText(path, "printed by the test " + path);
            return path;
        }

        [Fact]
        public async Task PrinterRefusingAnOptionFailsTheJob()
        {
            // Default options with the media set to A3, which FrontDesk is expected to refuse; the
            // refusal comes back as PRINTER_ERROR with the printer's error code.
            IPPPrintJob job = new IPPPrintJob { printDoc = new iPrintFile(TestDocument(), "text/plain") };
            job.printOption.MediaType = PrintMediaType.A3;

            iReturnStatus status = await controller.GetIPPCommunicator().PrintToPrinter(new IPPPrinter(StandIns.FrontDesk), job);

            Assert.Equal(iStatus.PRINTER_ERROR, status.Status);
            Assert.Equal(0x040B, status.ErrorCode);
        }

        [Fact]
        public async Task UnreachableOrInvalidServerIsReported()
        {
            // A closed port gives UNREACHABLE; a name with a space and a slash gives
            // INVALIDSERVER.
            Assert.False(await controller.UIUserLogin("localhost:1", "alice", "wonderland"));
            Assert.Equal(iStatus.UNREACHABLE, controller.LastStatus.Status);

            Assert.False(await controller.UIUserLogin("no such/server", "alice", "wonderland"));
            Assert.Equal(iStatus.INVALIDSERVER, controller.LastStatus.Status);

            Assert.Equal(iStatus.UNREACHABLE, (await controller.GetPrinterStatus(new IPPPrinter("ipp://localhost:1/ipp/print"))).Status);

            // A failed options request is not kept: asked again, the server is asked again.
            UIPrintOption option = new UIPrintOption();
            Assert.Equal(iStatus.UNREACHABLE, (await controller.GetPrintingOption("localhost:1", option)).Status);
            Assert.Equal(iStatus.UNREACHABLE, (await controller.GetPrintingOption("localhost:1", option)).Status);
        }
    }
}
