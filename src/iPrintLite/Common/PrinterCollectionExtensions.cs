using System.Collections.ObjectModel;
using System.Linq;
using iPrint.Print.Ipp;

namespace iPrintLite.Common
{
    public static class PrinterCollectionExtensions
    {
        /// <summary>
        /// The listed UIPrinter with the same printer URI, or null.
        /// </summary>
        public static UIPrinter FindPrinter(this ObservableCollection<object> items, IPPPrinter printer)
        {
            return items.OfType<UIPrinter>().FirstOrDefault(item => item.PrinterUri == printer.PrinterUri);
        }
    }
}
