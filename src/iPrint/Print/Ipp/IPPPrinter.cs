using System;

namespace iPrint.Print.Ipp
{
    /// <summary>
    /// A printer by its IPP URI, with what the server's list says of it and the state that
    /// Get-Printer-Attributes last returned.
    /// </summary>
    public class IPPPrinter
    {
        public const int PRINTER_STATE_IDLE = 3;
        public const int PRINTER_STATE_PROCESSING = 4;
        public const int PRINTER_STATE_STOPPED = 5;

        private string _printerName;

        public IPPPrinter(string printerUri)
        {
            PrinterUri = printerUri;
            StateReasons = new string[0];
        }

        public string PrinterUri { get; private set; }

        /// <summary>
        /// The URI's host, the name a user types as the server; empty for a URI that does not parse.
        /// </summary>
        public string ServerName
        {
            get
            {
                Uri uri;
                return Uri.TryCreate(PrinterUri, UriKind.Absolute, out uri) ? uri.Host : "";
            }
        }

        /// <summary>
        /// Falls back to the name the printer gave itself, then to the last part of the URI's path,
        /// when the server gave no name.
        /// </summary>
        public string PrinterName
        {
            get
            {
                if (!String.IsNullOrEmpty(_printerName))
                {
                    return _printerName;
                }
                if (!String.IsNullOrEmpty(NameFromPrinter))
                {
                    return NameFromPrinter;
                }
                Uri uri;
                return Uri.TryCreate(PrinterUri, UriKind.Absolute, out uri) ? uri.Segments[uri.Segments.Length - 1].Trim('/') : PrinterUri;
            }
            set { _printerName = value; }
        }

        /// <summary>
        /// printer-name, as Get-Printer-Attributes last returned it.
        /// </summary>
        public string NameFromPrinter { get; set; }

        public string Description { get; set; }
        public string Location { get; set; }

        /// <summary>
        /// printer-state: 3 idle, 4 processing, 5 stopped; 0 until a status was read.
        /// </summary>
        public int State { get; set; }
        public string[] StateReasons { get; set; }
        public bool IsAcceptingJobs { get; set; }
    }

    public class IPPPrintJob
    {
        public iPrintFile printDoc;
        public ServerPrintingOptions printOption = new ServerPrintingOptions();
        public int JobId { get; set; }
    }
}
