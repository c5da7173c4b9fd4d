/*
 * Hosts the print console window. The code-behind passes button, combo-box and mouse events to a
 * MainConsoleWindowViewModel, which is also the DataContext, and opens the login, add-printer and
 * status dialogs over the window. While a child dialog or a print run is open, Main_Grid is dimmed
 * to half opacity and the window background turns gray; both are restored afterwards. Closing goes
 * through the view model's pending-job check and saves the printer list first, except when the
 * user confirms abandoning a pending job. PrintDocument wraps one file to print and adds the name,
 * size text, type, icon and print status the document list shows.
 */
using iPrint.Localization;
using iPrint.Print;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace iPrintLite
{
    /// <summary>
    /// Interaction logic for MainConsoleWindow.xaml
    /// </summary>
    public partial class MainConsoleWindow : Window
    {
        #region properties

        /// <summary>
        /// Set once by a constructor and also assigned as DataContext, so the bindings and every
        /// handler work on the same instance.
        /// </summary>
        MainConsoleWindowViewModel _viewModel;

        #endregion

        #region construction

        /// <summary>
        /// Parameterless form: passing null makes the view model create its own
        /// ApplicationController.
        /// </summary>
        public MainConsoleWindow()
        {
            InitializeComponent();

            _viewModel = new MainConsoleWindowViewModel(null);
            DataContext = _viewModel;
        }

        /// <summary>
        /// Takes a view model built by the caller; its controller is reused and its printer loading
        /// has already started in its constructor.
        /// </summary>
        public MainConsoleWindow(MainConsoleWindowViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            DataContext = _viewModel;
        }

        #endregion

        #region User Interface Events

        /// <summary>
        /// Toggles authentication. LaunchChildWindow returns only after the modal login dialog
        /// closes, so RefreshPrinters runs once the user has logged in or cancelled.
        /// RefreshPrinters itself does nothing unless the context is then authenticated.
        /// </summary>
        void LoginLogout_Click(object sender, RoutedEventArgs e)
        {
            if (!_viewModel.Authenticated)
            {
                LoginViewModel LoginVM = new LoginViewModel(_viewModel.Controller);
              
                // prefill the server of the currently selected printer
                if (_viewModel.SelectedPrinter != null)
                {
                    LoginVM.Server = _viewModel.SelectedPrinter.ServerName;
                }
                
                LoginDialog LoginDlg = new LoginDialog(LoginVM) { Owner = this };
                LaunchChildWindow(LoginDlg);
                
                // after login, the printer list is refreshed.
                _viewModel.RefreshPrinters();
            }
            else
            {
                _viewModel.Logout();         
            }
        }

        /// <summary>
        /// Lets the user drag the window by its header grid; DragMove needs the left button held
        /// down, which this event ensures.
        /// </summary>
        void Window_Header_Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// The AddNewItem entry is a placeholder in the printer list, not a printer: picking it
        /// opens the add-printer dialog instead of selecting anything. Any other change goes to
        /// PostPrinterSelection; when the selection is cleared or not a UIPrinter, the cast yields
        /// null and that call does nothing.
        /// </summary>
        void cmbPrinters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1 && e.AddedItems[0] is AddNewItem)
            {
                AddPrinterViewModel VM = new AddPrinterViewModel(_viewModel.Controller);
                AddPrinterDialog addPrinterDlg = new AddPrinterDialog(VM) { Owner = this };
                //set to null, to make ui sync to "please select"
                _viewModel.SelectedPrinter = null;

                // Blocks until the add-printer dialog closes. If VM.SelectedPrinter is null then,
                // SelectNewPrinter leaves the selection empty.
                LaunchChildWindow(addPrinterDlg);
                //set current selected printer after new has been added/configured
                _viewModel.SelectNewPrinter(VM.SelectedPrinter);
            }
            else
            {
                _viewModel.PostPrinterSelection(cmbPrinters.SelectedItem as UIPrinter);
            }
        }

      
        //simulate modal behaviour for the MainConsoleWindow while printing
        public void DoPrintWithModal()
        {
            // Disabling WindowContentGrid stops clicks on the console while the status dialog
            // runs; the current brush is kept so it can be put back.
            WindowContentGrid.IsEnabled = false;
            Brush curBackground = Background;
            Main_Grid.Opacity = .5;
            Background = Brushes.Gray;

            //status dialog create and show
            var ScanStatusVM = new StatusDlgViewModel(_viewModel.Controller);
            var scanStatusDlg = new StatusDialog { Owner = this, ViewModel = ScanStatusVM };
            // The progress reporter is handed to the controller only for the length of PrintJob
            // and is cleared afterwards, so it is not left attached once this run ends.
            scanStatusDlg.DoWorkWithModal(async (progress) =>
            {
                _viewModel.Controller.progress = progress;
                await _viewModel.PrintJob();
                _viewModel.Controller.progress = null;

            });

            // Undoes the dimming and disabling once DoWorkWithModal returns.
            Main_Grid.Opacity = 1;
            Background = curBackground;
            WindowContentGrid.IsEnabled = true;

        }

        /// <summary>
        /// Prints, then saves the printer list and closes, without the pending-job prompt that
        /// Close_Window shows.
        /// </summary>
        void Print_Button_Click(object sender, RoutedEventArgs e)
        {
            DoPrintWithModal();
            _viewModel.Save();
            Close();
        }

        void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            Close_Window();
        }

        void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close_Window();
        }

        /// <summary>
        /// Shared by the close and cancel buttons. With no selected printer or no pending job, the
        /// printer list is saved and the window closes. Otherwise a Yes/No box asks, and Yes closes
        /// without calling Save.
        /// </summary>
        void Close_Window()
        {
            if (_viewModel.CheckGracefulClose())
            {
                _viewModel.Save();
                Close();
            }
            else
            {
                // a pop-up message-box to ask for user's confirm.
                if (MessageBox.Show(iPrint.Localization.Resources.STR_MSG_PRINTJOB_CANCEL, 
                                    iPrint.Localization.Resources.STR_TITLE_PRINTJOB_PENDING, 
                                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Close();
                } 
            }
        }

        void Button_Minimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        #endregion

        #region tools
        /// <summary>
        /// Shows childWindow modally over the dimmed main window. Callers rely on it returning only
        /// after the child has closed.
        /// </summary>
        void LaunchChildWindow(Window childWindow)
        {
            Brush curBackground = Background;
            Main_Grid.Opacity = .5;
            Background = Brushes.Gray;

            if (childWindow is AddPrinterDialog)
            {
                // AddPrinterDialog is placed so its bottom-right corner meets the console's. With
                // the console at Left 100 and Width 600 and a 400-wide dialog, Left becomes 100 +
                // 600 - 400 = 300, so both right edges sit at 700.
                childWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                childWindow.Left = this.Left + this.Width - childWindow.Width;
                childWindow.Top = this.Top + this.Height - childWindow.Height;
            }

            childWindow.ShowDialog();

            Main_Grid.Opacity = 1;
            Background = curBackground;
        }

        #endregion

        /// <summary>
        /// Removes the highlighted document; the view model ignores the request while only one
        /// document is listed.
        /// </summary>
        private void btnRemove_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _viewModel.RemovePrintDocument(lbxPrintDocuments.SelectedIndex);
        }
    }

    #region ViewModel
    /// <summary>
    /// PrintDocument is a simple wrapper of iPrintFile
    /// </summary>
    public class PrintDocument : iPrintFile
    {
        /// <summary>
        /// Application resources are captured when the document is created and searched by GetIcon
        /// for the icon image.
        /// </summary>
        ResourceDictionary resDictionary = Application.Current.Resources;

        #region properties
        /// <summary>
        /// One status object per document; the PrintStatus setter copies into it instead of
        /// replacing it.
        /// </summary>
        private iPrint.Net.iReturnStatus _printStatus = new iPrint.Net.iReturnStatus();

        public bool IsValid
        {
            // Mirrors the base Exists flag; the view model's HasError checks it.
            get { return this.Exists; }
        }
        public bool IsSupported
        {
            // Decided by extension alone; LoadViewModel keeps only documents for which this is
            // true.
            get { return SupportedFileTypes.IsSupported(Extention); }
        }
        public string DocumentName
        {
            get 
            { 
                // A missing name shows the localized invalid-file text instead of an empty entry.
                if(string.IsNullOrEmpty(DocName))
                {
                    return iPrint.Localization.Resources.STR_FILENAME_INVALID_FILE;
                }
                
                return DocName; 
            }
        }
        public string DocumentPath
        {
            get { return this.FullPath; }
        }
        public ImageSource DocumentIcon //Icon find from resource in the appliction
        {
            get 
            { 
                // Icon and size are looked up only for files that exist; otherwise null is bound.
                if (!this.Exists)
                {
                    return null;
                }

                return GetIcon(); 
            }
        }
        public string DocumentSize //return file size in string, including Bytes, KB, MB, GB, TB
        {
            get 
            {
                if (!this.Exists)
                {
                    return null;
                }

                return GetSize(); 
            }
        }
        public string DocumentType
        {
            // The extension without its dot, lower-cased: ".PDF" becomes "pdf". It serves as the
            // icon key and for the MIME type lookup.
            get { return this.Extention.TrimStart('.').ToLower(); }
        }
        public iPrint.Net.iReturnStatus PrintStatus 
        {
            get { return _printStatus; }
            set
            {
                // Only the Status of the assigned object is copied, via SetStatus with 0, so the
                // getter keeps returning the same instance.
                _printStatus.SetStatus(value.Status, 0);
            }
        }
        public string ResultMsg
        {
            get
            {
                // Converts the current status into its localized message each time it is read.
                return PrintStatus.Status.GetLocaleMessage();
            }
        }
        
        public bool IsCompleted { get; set; }
        #endregion

        #region construction
        public PrintDocument(string docPath):base(docPath, null)
        {
            // MimeType is set here only for supported types; an unsupported file gets none from
            // this constructor.
            if(IsSupported)
            {
                MimeType = SupportedFileTypes.GetMimeType(DocumentType);
            }
        }
        #endregion

        #region tools

        /// <summary>
        /// find the file icon of current document from resource dictionary
        /// </summary>
        /// <returns></returns>
        ImageSource GetIcon()
        {
            // Types without an entry in FileIcons fall back to the "unknown" key. The as cast
            // gives null when the resource found is not an ImageSource.
            string iconKey = SupportedFileTypes.FileIcons.ContainsKey(DocumentType) ? SupportedFileTypes.FileIcons[DocumentType] : SupportedFileTypes.FileIcons["unknown"];
            var IconSource = resDictionary[iconKey] as ImageSource;

            return IconSource;
        }

        /// <summary>
        /// return a user-friendly representation of filesize, in unit of bytes, kilobytes, etc.
        /// </summary>
        /// <returns></returns>
        string GetSize()
        {
            string[] sizes = { iPrint.Localization.Resources.STR_FILESIZE_UNIT_BYTE,  //bytes
                               iPrint.Localization.Resources.STR_FILESIZE_UNIT_KB, 
                               iPrint.Localization.Resources.STR_FILESIZE_UNIT_MB, 
                               iPrint.Localization.Resources.STR_FILESIZE_UNIT_GB, 
                               iPrint.Localization.Resources.STR_FILESIZE_UNIT_TB 
            };
            // Divides by 1024 until the value is under 1024 or the unit reaches the last one, TB.
            // Example: 1,536,000 bytes becomes 1500 KB, then 1.4648 MB, and is formatted as "1.46"
            // with the MB unit text. Past TB the number simply keeps growing, for example 2048 TB.
            double len = this.Length;

            int order = 0;
            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len /= 1024;
            }

            // Adjust the format string to your preferences. For example "{0:0.#}{1}" would
            // show a single decimal place, and no space.
            string result = String.Format("{0:0.##} {1}", len, sizes[order]);
            return result;
        }

        #endregion
    }

    #endregion
}
