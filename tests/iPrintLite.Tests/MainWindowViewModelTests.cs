/*
 * Checks the main window's view model: the printer list it loads, how SelectNewPrinter puts a
 * printer first or reuses one already listed, and that adding a printer during a refresh and a
 * posted selection both take effect.
 */
using System.Threading.Tasks;
using iPrint.Print.Ipp;
using Xunit;

namespace iPrintLite.Tests
{
    public class MainWindowViewModelTests
    {
        /// <summary>
        /// Built as ApplicationController.Run builds it; loading goes on in the background.
        /// </summary>
        private static MainConsoleWindowViewModel LoadedViewModel()
        {
            var viewModel = new MainConsoleWindowViewModel(new ApplicationController());
            // WaitFor polls for up to 20 seconds; a selected printer that is ready marks the end
            // of loading.
            StandIns.WaitFor(() => viewModel.SelectedPrinter != null && viewModel.SelectedPrinter.IsReady);
            return viewModel;
        }

        [Fact]
        public void InstalledPrintersAreListedBeforeTheAddEntryAndTheFirstIsSelected()
        {
            var viewModel = LoadedViewModel();

            // One installed printer plus the closing AddNewItem entry; the first entry is
            // selected, and its status may read Ready or Printing.
            Assert.Equal(2, viewModel.Printers.Count);
            Assert.Equal(StandIns.FrontDesk, ((UIPrinter)viewModel.Printers[0]).PrinterUri);
            Assert.Equal("FrontDesk", ((UIPrinter)viewModel.Printers[0]).PrinterName);
            Assert.IsType<AddNewItem>(viewModel.Printers[1]);
            Assert.Same(viewModel.Printers[0], viewModel.SelectedPrinter);
            Assert.True(viewModel.SelectedPrinter.LocallyInstalled);
            Assert.Contains(viewModel.StatusMessage, new[] { "Ready", "Printing" });
            // A fresh view model starts with LETTER paper.
            Assert.Equal(UIPrintPaperSize.LETTER, viewModel.SelectedPrintOption.PaperSize);
        }

        [Fact]
        public void NewPrinterGoesFirstAndAListedOneIsReused()
        {
            var viewModel = LoadedViewModel();
            var controller = viewModel.Controller;

            int statusChanges = 0;
            viewModel.PropertyChanged += (sender, e) => statusChanges += e.PropertyName == "StatusMessage" ? 1 : 0;

            viewModel.SelectNewPrinter(new UIPrinter(new IPPPrinter(StandIns.DesignStudio), controller));
            Assert.Equal(StandIns.DesignStudio, viewModel.SelectedPrinter.PrinterUri);
            Assert.Same(viewModel.Printers[0], viewModel.SelectedPrinter);
            // Once on selection, and again when the printer's status has been read.
            StandIns.WaitFor(() => statusChanges >= 2);
            Assert.Contains(viewModel.StatusMessage, new[] { "Ready", "Printing" });

            // After the add the list is DesignStudio, FrontDesk and the add entry; selecting a new
            // UIPrinter for FrontDesk's URI must select the listed object, move it to the front
            // and leave the count at three.
            var listed = viewModel.Printers[1];
            viewModel.SelectNewPrinter(new UIPrinter(new IPPPrinter(StandIns.FrontDesk), controller));
            Assert.Same(listed, viewModel.SelectedPrinter);
            Assert.Same(listed, viewModel.Printers[0]);
            Assert.Equal(3, viewModel.Printers.Count);
        }

        [Fact]
        public async Task RefreshAfterLoginGoesOnWhileAPrinterIsAdded()
        {
            var viewModel = LoadedViewModel();
            // Login must succeed before the refresh starts.
            Assert.True(await viewModel.Controller.UIUserLogin(StandIns.Server, "alice", "wonderland"));

            // The printer is added while the refresh is still going through the list.
            viewModel.PropertyChanged += (sender, e) =>
            {
                // The count check makes the handler add the printer once: after the add there are
                // three entries, so later status changes pass it by.
                if (e.PropertyName == "StatusMessage" && viewModel.Printers.Count == 2)
                    viewModel.SelectNewPrinter(new UIPrinter(new IPPPrinter(StandIns.DesignStudio), viewModel.Controller));
            };
            viewModel.RefreshPrinters();
            StandIns.WaitFor(() => viewModel.Printers.Count == 3);

            // The move waits until the refresh has gone through the list.
            var frontDesk = (UIPrinter)viewModel.Printers[1];
            // The test polls rather than checking at once, since the move may come later.
            viewModel.PostPrinterSelection(frontDesk);
            StandIns.WaitFor(() => viewModel.Printers[0] == frontDesk);
        }
    }
}
