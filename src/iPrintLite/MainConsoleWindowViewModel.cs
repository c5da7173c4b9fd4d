/*
 * Holds the state behind the print console: the documents to print, the printer list bound to the
 * combo box, the selected printer with its options and status, and the flags the window uses to
 * enable its controls. The constructor starts an asynchronous load. It takes documents from the
 * controller and printers from the local cache and from locally installed printers, then selects
 * the first entry. A single-slot semaphore serializes moving the chosen printer to the top and
 * refreshing all printer statuses. Save writes the printer list back to the controller's cache,
 * and PrintJob sends every listed document to the selected printer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using iPrint.Net;
using iPrint.Print;
using iPrint.Print.Ipp;
using iPrintLite.Common;
using Microsoft.Win32;
using Path = System.IO.Path;
using iPrint.Localization;

namespace iPrintLite
{
    public class MainConsoleWindowViewModel : BaseViewModel
    {
        private UIPrinter _selectedPrinter;
        private System.Collections.ObjectModel.ObservableCollection<PrintDocument> _printDocumentItems = new System.Collections.ObjectModel.ObservableCollection<PrintDocument>();
        /// <summary>
        /// Holds UIPrinter entries plus one AddNewItem placeholder, which is why the element type
        /// is Object.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Object> _printerItems = new System.Collections.ObjectModel.ObservableCollection<Object>();
        private UIPrintOption _printOptions = new UIPrintOption();
        private String _statusMessage;
        /// <summary>
        /// Set only at the end of LoadViewModel. Until then Save writes nothing, so a half-loaded
        /// list never reaches the cache.
        /// </summary>
        private bool ViewModelLoaded;
        /// <summary>
        /// Initial and maximum count of 1: only one holder at a time, for either reordering the
        /// list or the status-refresh pass.
        /// </summary>
        private System.Threading.SemaphoreSlim semaphoreSlim = new System.Threading.SemaphoreSlim(1, 1);
        private bool _isNoSupportedDocuments;

        /// <summary>
        /// A null controller is replaced by a new ApplicationController. LoadViewModel is async
        /// void, so the constructor returns at its first await and the lists keep filling
        /// afterwards.
        /// </summary>
        internal MainConsoleWindowViewModel(ApplicationController controller)
        {
            if (controller == null)
            {
                controller = new ApplicationController();
            }
            Controller = controller;
            LoadViewModel();
        }

        //Context
        public iPrint.Net.iPrintContext Context
        {
            get { return Controller.GetContext(); }
        }

        //PrintDocument
        public PrintDocument SelectedDocument //returns first element of _printDocumentItems
        {
            get
            {
                // First() throws on an empty list; the catch turns that into a PrintDocument with
                // an empty path, so callers get an object instead of null.
                try { return _printDocumentItems.First(); }
                catch (Exception) { return new PrintDocument(""); }
            }
        }

        public String DisplayInfo { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<PrintDocument> PrintDocuments
        {
            get { return _printDocumentItems; }
        }

        //Properties
        public bool IsSingleDocument
        {
            get
            {
                // Derived from the count. The setter discards assignments, and RemovePrintDocument
                // raises the change notification.
                return (PrintDocuments.Count == 1);
            }
            set { }
        }

        public System.Collections.ObjectModel.ObservableCollection<Object> Printers
        {
            get { return _printerItems; }
        }


        public UIPrinter SelectedPrinter
        {
            get { return _selectedPrinter; }
            // Besides storing the printer, this marks it in use, subscribes to its later status
            // and option changes and asks for a fresh status. The handler is removed before it is
            // added, so selecting the same printer again does not subscribe twice. Clearing the
            // selection empties the status text.
            set
            {
                _selectedPrinter = value;
                OnPropertyChanged("SelectedPrinter");
                if (_selectedPrinter != null)
                {
                    _selectedPrinter.BeingUsed = true;
                    _selectedPrinter.PropertyChanged -= SelectedPrinter_PropertyChanged;
                    _selectedPrinter.PropertyChanged += SelectedPrinter_PropertyChanged;
                    _selectedPrinter.RefreshStatus();
                    OnPropertyChanged("StatusMessage");

                }
                else
                {
                    StatusMessage = "";
                }
                OnPropertyChanged("SelectedPrintOption");
                OnPropertyChanged("HasError");
            }
        }

        /// <summary>
        /// The printer's status and options arrive after it was selected.
        /// </summary>
        private void SelectedPrinter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Handlers stay attached to printers that were selected earlier, so events from any
            // printer but the current one are ignored.
            if (sender == _selectedPrinter)
            {
                OnPropertyChanged("StatusMessage");
                OnPropertyChanged("HasError");
            }
        }

        public UIPrintOption SelectedPrintOption
        {
            get
            {
                // With no printer selected, a default UIPrintOption is returned, so bindings to
                // the options never see null.
                if (SelectedPrinter != null)
                {
                    return SelectedPrinter.PrintOption;
                }
                return _printOptions;
            }
        }


        //EnableProperty
        public bool HasError
        {
            get
            {
                // Starts true, so printing stays blocked until a printer is selected. After that,
                // a printer that is not ready, an invalid document or an option error keeps it
                // true.
                bool retValue = true;
                if (SelectedPrinter != null && SelectedDocument != null && SelectedPrintOption != null)
                {
                    retValue = ((!SelectedPrinter.IsReady) || (!SelectedDocument.IsValid) || (SelectedPrintOption.HasError));
                }

                return retValue;
            }
            set
            {
                //updating handled locally
            }
        }

        //StatusMessage
        public String StatusMessage
        {
            get
            {
                // The selected printer's message wins and overwrites the cached text. A value set
                // through the setter shows only while no printer is selected, such as the loading
                // text set in LoadViewModel.
                if (SelectedPrinter != null)
                {
                    _statusMessage = SelectedPrinter.PrinterStatusMessage;
                }
                return _statusMessage;
            }
            set
            {
                _statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        public bool Authenticated { get { return Context.Authenticated; } }

        /// <summary>
        /// Plain property; ProgressBarUpdateFunc raises its change notification.
        /// </summary>
        public int ProgressValue { get; set; }
        public bool IsNoSupportedDocuments { get => _isNoSupportedDocuments; private set { _isNoSupportedDocuments = value; OnPropertyChanged(nameof(IsNoSupportedDocuments)); } }


        /// <summary>
        /// Runs once, from the constructor. Unsupported documents are left out and their names are
        /// collected into DisplayInfo; if none remain, IsNoSupportedDocuments is set. Printers are
        /// then added one at a time, each awaiting its own status refresh before the next one.
        /// </summary>
        private async void LoadViewModel()
        {
            IsNoSupportedDocuments = false;
            if (_printDocumentItems != null)
            {
                var UnsupportedDocs = "";
                var lpdl = Controller.GetPrintDocumentList();
                foreach (var printDocument in lpdl)
                {
                    if (printDocument.IsSupported)
                        _printDocumentItems.Add(printDocument);
                    else
                    {
                        // The text is rebuilt on each skip, so after the loop it holds the header
                        // followed by one line per skipped name.
                        UnsupportedDocs += "\n- " + printDocument.DocumentName;
                        DisplayInfo = Resources.STR_DISPLAY_INFO_UNSUPPORTED_FILES_SKIPPED + UnsupportedDocs;
                    }
                }

                if (_printDocumentItems.Count == 0)
                    IsNoSupportedDocuments = true;
            }

            if (_printerItems != null)
            {
                StatusMessage = Resources.STR_STATUS_LOADING_PRINTERS;
                // The placeholder goes in first and each printer is inserted at Count - 1, which
                // keeps the placeholder last: [Add] becomes [P1, Add], then [P1, P2, Add].
                _printerItems.Add(new AddNewItem(Resources.STR_ITEM_ADD_PRINTER));
                //First Cached ones
                List<IPPPrinter> lippp = Controller.GetLocalCachedPrinterList();
                foreach (var ippp in lippp)
                {
                    UIPrinter ui = new UIPrinter(ippp, Controller);
                    ui.BeingUsed = true;
                    await ui.RefreshStatusAsync();
                    _printerItems.Insert(_printerItems.Count() - 1, ui);
                }

                //Now locally installed ones
                List<IPPPrinter> lipppinstalled = await Controller.GetLocallInstalledPrinterList();
                if (lipppinstalled.Count > 0)
                {
                    foreach (var ippp in lipppinstalled)
                    {
                        // A printer already taken from the cache is only flagged as locally
                        // installed, so it is not listed twice.
                        UIPrinter foundPrinter = _printerItems.FindPrinter(ippp);
                        if (foundPrinter == null)
                        {
                            UIPrinter ui = new UIPrinter(ippp, Controller);
                            ui.LocallyInstalled = true;
                            await ui.RefreshStatusAsync();
                            _printerItems.Insert(_printerItems.Count() - 1, ui);
                        }
                        else
                            foundPrinter.LocallyInstalled = true;
                    }
                }

                if (_printerItems.Count > 0)
                {
                    // When no printer was found, item 0 is the placeholder, the cast gives null
                    // and nothing is selected.
                    SelectedPrinter = _printerItems[0] as UIPrinter;
                }

                ViewModelLoaded = true;

                if (SelectedPrinter == null)
                {
                    StatusMessage = "";
                }
            }
            // The progress callback is registered only after loading has finished.
            Context.progressCallBack = new ProgressNotifier(ProgressBarUpdateFunc);
        }

        


        //UI Operations

        internal async void PostPrinterSelection(UIPrinter uiPrinter)
        {
            if (uiPrinter != null)
            {
                //Reorder for the selected printer item to be first
                await semaphoreSlim.WaitAsync();
                // Index 0 is already first, and -1 means the printer is not listed; both leave the
                // list unchanged.
                int selectedPrinterItemIndex = _printerItems.IndexOf(uiPrinter);
                if (selectedPrinterItemIndex > 0)
                {
                    _printerItems.Move(selectedPrinterItemIndex, 0);
                }
                this.semaphoreSlim.Release();
            }
        }

        internal void RemovePrintDocument(int index)
        {
            // A removal is refused while one or no documents remain, so this call never empties
            // the list.
            if (_printDocumentItems.Count > 1)
            {
                _printDocumentItems.RemoveAt(index);
                OnPropertyChanged("HasError");
                OnPropertyChanged("IsSingleDocument");
            }
        }

        internal async void RefreshPrinters()
        {
            OnPropertyChanged("Authenticated");
            OnPropertyChanged("Context");
            // Nothing is refreshed unless the context is authenticated. Inside the loop, the
            // AddNewItem placeholder is skipped by the type check.
            if (Authenticated)
            {
                // The semaphore is held across every status refresh so the list cannot be
                // reordered in between. A copy is walked, since a printer can be added meanwhile.
                await semaphoreSlim.WaitAsync();
                foreach (var printer in Printers.ToList())
                {
                    if (printer is UIPrinter)
                    {
                        UIPrinter uiPrinter = printer as UIPrinter;
                        await uiPrinter.RefreshStatusAsync();
                        OnPropertyChanged("StatusMessage");
                        OnPropertyChanged("HasError");
                    }
                }
                this.semaphoreSlim.Release();
            }
        }

        internal void Logout()
        {
            Controller.UIUserLogout();
            OnPropertyChanged("Authenticated");
            OnPropertyChanged("Context");
            // Clearing the selection also clears the status text and makes HasError true.
            SelectedPrinter = null;
        }

        internal void SelectNewPrinter(UIPrinter newPrinter)
        {
            // A printer already in the list is matched by FindPrinter, and that existing instance
            // is moved to the top and selected, so no duplicate appears. Otherwise the new printer
            // is inserted first. A null argument just clears the selection.
            if (newPrinter != null)
            {
                //Add then select it
                UIPrinter foundPrinter = _printerItems.FindPrinter(newPrinter.printer);
                if (foundPrinter != null)
                {
                    newPrinter = foundPrinter;
                    //Move to top to indicate recent selection
                    _printerItems.Move(_printerItems.IndexOf(foundPrinter), 0);
                }
                else
                {
                    _printerItems.Insert(0, newPrinter);
                }
            }
            SelectedPrinter = newPrinter;
        }

        internal bool CheckGracefulClose()
        {
            // True when closing cannot lose a print job: either no printer is selected or the
            // selected one has no PendingJob.
            return (SelectedPrinter == null || (!SelectedPrinter.PendingJob));
        }

        internal void Save()
        {
            if (ViewModelLoaded)
            {
                Controller.SaveLocalPrinterListToCache(_printerItems);
            }
        }

        internal async Task<bool> PrintJob()
        {
            // Requires a selected printer. PendingJob stays true while the controller prints,
            // which makes Close_Window ask before closing; progress is set to 1 before the call.
            SelectedPrinter.PendingJob = true;
            OnPropertyChanged("SelectedPrinter");
            ProgressBarUpdateFunc(1);
            // All listed documents go in one call with the selected printer's options, and only
            // the success flag is returned.
            iReturnStatus rs = await Controller.PrintJob(SelectedPrinter.printer, PrintDocuments.ToList(), SelectedPrintOption);
            SelectedPrinter.PendingJob = false;
            OnPropertyChanged("SelectedPrinter");
            return rs.IsSuccess;
        }

        public void ProgressBarUpdateFunc(int value)
        {
            // Also installed as the context's progress callback at the end of LoadViewModel.
            ProgressValue = value;
            OnPropertyChanged("ProgressValue");
        }
    }
}
