using System.ComponentModel;
using System.Threading.Tasks;
using iPrint;
using iPrint.Localization;
using iPrint.Net;
using iPrint.Print;
using iPrint.Print.Ipp;

namespace iPrintLite
{
    /// <summary>
    /// The values equal PrintPageOrientation's, so a cast between the two enums keeps the meaning.
    /// </summary>
    public enum UIPrintPageOrientation
    {
        [LocalizableDescription("STR_ORIENTATION_PORTRAIT")]
        Portrait = PrintPageOrientation.PRINT_PAGE_ORIENTATION_PORTRAIT,
        [LocalizableDescription("STR_ORIENTATION_LANDSCAPE")]
        Landscape = PrintPageOrientation.PRINT_PAGE_ORIENTATION_LANDSCAPE       
    };

    /// <summary>
    /// The values are implicit, 0 to 7 in declaration order. Inserting or reordering entries
    /// changes them.
    /// </summary>
    public enum UIPrintPaperSize
    { 
        [LocalizableDescription("STR_PAPER_SIZE_A3")]
        A3,
        [LocalizableDescription("STR_PAPER_SIZE_A4")]
        A4,
        [LocalizableDescription("STR_PAPER_SIZE_A5")]
        A5,
        [LocalizableDescription("STR_PAPER_SIZE_B4")]
        B4,
        [LocalizableDescription("STR_PAPER_SIZE_B5")]
        B5,
        [LocalizableDescription("STR_PAPER_SIZE_LEGAL")]
        LEGAL,
        [LocalizableDescription("STR_PAPER_SIZE_LETTER")]
        LETTER,
        [LocalizableDescription("STR_PAPER_SIZE_TABLOID")]
        TABLOID,
    };

    /// <summary>
    /// Single is 0, the enum's default, so an unset value means shared preferences.
    /// </summary>
    public enum PrintCommandType
    {
        /// <summary>
        /// the document preferences could be different for different documents
        /// </summary>
        PrintCommandType_Multiple = 1,
        
        /// <summary>
        /// the same document preferences are shared by all the documents
        /// </summary>
        PrintCommandType_Single = 0
    }

    /// <summary>
    /// A printer as the window lists it, with its status and the printing options of its server.
    /// </summary>
    public class UIPrinter : BaseViewModel
    {
        public IPPPrinter printer;
        private iReturnStatus _status;

        public UIPrinter(IPPPrinter printer, ApplicationController controller)
        {
            this.printer = printer;
            Controller = controller;
            PrintOption = new UIPrintOption();
            // A change of the options, such as an invalid copy count, is a change of this printer.
            PrintOption.PropertyChanged += (sender, e) => OnPropertyChanged("PrintOption");
        }

        public string PrinterName { get { return printer.PrinterName; } }
        public string Description { get { return printer.Description; } }
        public string Location { get { return printer.Location; } }
        public string PrinterUri { get { return printer.PrinterUri; } }
        public string ServerName { get { return printer.ServerName; } }
        public bool BeingUsed { get; set; }
        public bool LocallyInstalled { get; set; }
        public bool PendingJob { get; set; }
        public UIPrintOption PrintOption { get; private set; }

        /// <summary>
        /// Idle or processing, and accepting jobs, as the last status read said.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return _status != null && _status.IsSuccess && printer.IsAcceptingJobs &&
                       (printer.State == IPPPrinter.PRINTER_STATE_IDLE || printer.State == IPPPrinter.PRINTER_STATE_PROCESSING);
            }
        }

        /// <summary>
        /// Empty until a status was read; the failure's message when reading it failed.
        /// </summary>
        public string PrinterStatusMessage
        {
            get
            {
                if (_status == null)
                {
                    return "";
                }
                if (!_status.IsSuccess)
                {
                    return _status.Status.GetLocaleMessage();
                }
                if (!printer.IsAcceptingJobs)
                {
                    return Resources.STR_PRINTER_STATE_NOT_ACCEPTING;
                }
                switch (printer.State)
                {
                    case IPPPrinter.PRINTER_STATE_IDLE: return Resources.STR_PRINTER_STATE_IDLE;
                    case IPPPrinter.PRINTER_STATE_PROCESSING: return Resources.STR_PRINTER_STATE_PROCESSING;
                    default: return Resources.STR_PRINTER_STATE_STOPPED;
                }
            }
        }

        public async Task RefreshStatusAsync()
        {
            _status = await Controller.GetPrinterStatus(printer);
            await Controller.GetPrintingOption(ServerName, PrintOption);
            OnPropertyChanged("IsReady");
            OnPropertyChanged("PrinterStatusMessage");
            OnPropertyChanged("PrintOption");
        }

        public async void RefreshStatus()
        {
            await RefreshStatusAsync();
        }

        public override string ToString()
        {
            return PrinterName;
        }
    }

    /// <summary>
    /// The options shown in the window; the controller hands it to a print job as it is.
    /// </summary>
    public class UIPrintOption : ServerPrintingOptions, INotifyPropertyChanged
    {
        private bool _hasError;

        public event PropertyChangedEventHandler PropertyChanged;

        public override int Copies
        {
            get { return base.Copies; }
            set { base.Copies = value; OnPropertyChanged("Copies"); }
        }

        public UIPrintPaperSize PaperSize
        {
            get { return MediaType.Convert<UIPrintPaperSize>(); }
            set { MediaType = value.Convert<PrintMediaType>(); OnPropertyChanged("PaperSize"); }
        }

        public UIPrintPageOrientation PageOrientation
        {
            get { return LandscapeMode ? UIPrintPageOrientation.Landscape : UIPrintPageOrientation.Portrait; }
            set { LandscapeMode = (value == UIPrintPageOrientation.Landscape); OnPropertyChanged("PageOrientation"); }
        }

        public bool BothSidedPrint
        {
            get { return Duplex; }
            set { Duplex = value; OnPropertyChanged("BothSidedPrint"); }
        }

        public bool ColorPrint
        {
            get { return Color; }
            set { Color = value; OnPropertyChanged("ColorPrint"); }
        }

        /// <summary>
        /// Set by the copies box while its text is not a valid count.
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set { _hasError = value; OnPropertyChanged("HasError"); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// The last entry of the printer list, which opens the add-printer dialog.
    /// </summary>
    public class AddNewItem
    {
        public AddNewItem(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// A progress report of a print run: one per document (data), then one completed with the
    /// overall status.
    /// </summary>
    public class ProgressData
    {
        public bool completed;
        public iReturnStatus status;
        public string caption;
        public string message;
        public object data;
    }
}
