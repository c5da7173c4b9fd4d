/*
 * View model behind adding a printer: it loads a cached server list, fetches the printers of a
 * chosen server and wraps each one as a UIPrinter in an observable list. That list is shown
 * through a CollectionViewSource that can be filtered by search text across name, description and
 * location. After a successful fetch, the server is moved or inserted to the top of the server
 * list, and Save writes that list back to the cache. The constructor binds the view source, so the
 * view exists before SearchFilter refreshes it.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Data;
using iPrint.Localization;
using iPrint.Net;
using iPrint.Print.Ipp;
using Resources = iPrint.Localization.Resources;

#endregion

namespace iPrintLite
{
    public class AddPrinterViewModel : BaseViewModel
    {
        #region Private objects

        private string _selectedServer;
        private string _newServer;
        private string _searchFilter;
        private string _statusMessage;
        private ObservableCollection<string> _serverItems = new ObservableCollection<string>();
        /// <summary>
        /// Typed as object, but Filter accepts only UIPrinter items, so anything else added here
        /// stays hidden once a filter is attached.
        /// </summary>
        private ObservableCollection<Object> _printerItems = new ObservableCollection<Object>();
        private CollectionViewSource _collViewSource = new CollectionViewSource();

        #endregion

        #region Constructor

        internal AddPrinterViewModel(ApplicationController controller)
        {
            Controller = controller;
            LoadViewModel();
        }

        #endregion

        #region Public objects

        public ObservableCollection<string> Servers
        {
            get { return _serverItems; }
        }

        public string SelectedServer
        {
            get { return _selectedServer; }
            set
            {
                _selectedServer = value;
                OnPropertyChanged("SelectedServer");
            }
        }

        /// <summary>
        /// A non-empty value is copied into SelectedServer, which raises the change notification;
        /// this property raises none of its own.
        /// </summary>
        public string NewServer
        {
            get { return _newServer; }
            set
            {
                _newServer = value;
                if (!String.IsNullOrEmpty(_newServer))
                {
                    SelectedServer = _newServer;
                }
            }
        }

        public CollectionViewSource PrintersCollViewSource
        {
            get { return _collViewSource; }
            set { _collViewSource = value; }
        }

        /// <summary>
        /// The Filter handler is attached only once the text is non-empty, and Refresh re-runs it
        /// against every printer item.
        /// </summary>
        public string SearchFilter
        {
            get { return _searchFilter; }
            set
            {
                _searchFilter = value;
                if (!String.IsNullOrEmpty(_searchFilter))
                {
                    AddFilter();
                }

                PrintersCollViewSource.View.Refresh();
            }
        }


        public UIPrinter SelectedPrinter { get; set; }

        public string ListPrinterStatusMessage
        {
            get { return _statusMessage; }
            set
            {
                _statusMessage = value;
                OnPropertyChanged("ListPrinterStatusMessage");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills Servers from the cache, binds the printer list as the view's source and sets the
        /// opening prompt, in that order.
        /// </summary>
        private void LoadViewModel()
        {
            List<string> cachedList = Controller.GetCachedServerList();
            foreach (string server in cachedList)
            {
                _serverItems.Add(server);
            }

            PrintersCollViewSource.Source = _printerItems;

            ListPrinterStatusMessage = Resources.STR_MSG_CHOOSE_SERVER;
        }

        private void AddFilter()
        {
            // Removing before adding keeps exactly one subscription. Typing "a" and then "ab"
            // calls this twice but still runs Filter once per item.
            PrintersCollViewSource.Filter -= Filter;
            PrintersCollViewSource.Filter += Filter;
        }

        /// <summary>
        /// Decides per item whether it stays visible in the printer view.
        /// </summary>
        private void Filter(object sender, FilterEventArgs e)
        {
            UIPrinter printer = e.Item as UIPrinter;
            if (printer == null)
            {
                e.Accepted = false;
                return;
            }

            // Search across printer name, description, and location fields. Case insensitive
            if ((printer.PrinterName != null
                && printer.PrinterName.ToLower().Contains(SearchFilter.ToLower()))
                || (printer.Description != null
                    && printer.Description.ToLower().Contains(SearchFilter.ToLower()))
                || (printer.Location != null
                    && printer.Location.ToLower().Contains(SearchFilter.ToLower())))
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }

        #endregion

        #region Public method

        /// <summary>
        /// Persists the current server order, including servers promoted by LoadPrinterList.
        /// </summary>
        public void Save()
        {
            Controller.SaveServerListToCache(Servers);
        }

        //Loads a list of printers from the currently selected server and inserts
        //them into the Printers property list
        public async Task<bool> LoadPrinterList()
        {
            // With no server chosen, it returns false and leaves the current printer list
            // untouched.
            if (string.IsNullOrEmpty(SelectedServer)) return false;

            // The list is cleared before the await, so old printers disappear while the request is
            // running.
            _printerItems.Clear();
            var printers = await Controller.GetPrinterListFromServer(SelectedServer);
            foreach (iPrint.Print.Ipp.IPPPrinter printer in printers)
            {
                UIPrinter uiPrinter = new UIPrinter(printer, Controller);
                _printerItems.Add(uiPrinter);
            }

            // On success the server moves to the front. For example, [a, b, c] with c selected
            // becomes [c, a, b], and a new server d gives [d, a, b, c].
            if (LastStatus.Status == iStatus.SUCCESS)
            {
                int i = 0, index = -1;
                foreach (String server in _serverItems)
                {
                    if (server == SelectedServer)
                    {
                        index = i;
                        break;
                    }
                    i++;
                }

                if (index != -1)
                {
                    _serverItems.Move(_serverItems.IndexOf(SelectedServer), 0);
                }
                else
                {
                    _serverItems.Insert(0, SelectedServer);
                }

                // Resets the selection to the last typed server text, which may be null if nothing
                // was typed.
                SelectedServer = _newServer;
            }

            // The status message is replaced only when no printers came back, so the last status
            // can be shown to the user.
            if (printers.Count == 0)
            {
                ListPrinterStatusMessage = LastStatus.Status.GetLocaleMessage();
            }

            // True exactly when at least one printer was loaded.
            return (printers.Count > 0);
        }

        #endregion
    }
}
