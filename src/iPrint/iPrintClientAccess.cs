/*
 * Lists the iPrint printers installed for the current user and registers print jobs with the tray
 * icon, by calling into nipplib.dll through P/Invoke. Each public method first calls
 * IPrintInitialize and then makes its native call. Any exception is logged and not rethrown, so
 * callers get an empty or partial list, or 0, instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Diagnostics;
using Microsoft.Win32.SafeHandles;
using iPrint.Logging;

namespace iPrint
{
    class iPrintClientAccess
    {
        public const int N_SUCCESS = 0;
        public const int N_FAILURE = -1;

        /// <summary>
        /// Shared by every import below, so all four functions resolve from the same native
        /// library.
        /// </summary>
        private const string DllPathNipplib = "nipplib.dll";

        [DllImport(DllPathNipplib, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int IPrintInitialize();
        
        [DllImport(DllPathNipplib, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int IPrintShutdown();
        
        /// <summary>
        /// On success the native side sets pPrtList to a block of numFound consecutive
        /// IPPInstalledPrinters records and returns N_SUCCESS; error details go into myerror.
        /// </summary>
        [DllImport(DllPathNipplib, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int IppListInstalledPrinters(int all, ref IntPtr pPrtList, ref int numFound, ref MyError myerror);

        /// <summary>
        /// Uses CharSet.Ansi, so the three strings are passed as ANSI, unlike the Auto imports
        /// above.
        /// </summary>
        [DllImport(DllPathNipplib, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int TrayJobRegisterEx(string printerUri, int jobId, string docName, int docSizeInKb, int state);

        /// <summary>
        /// Field order, types and SizeConst values set the record size that
        /// GetLocallInstalledPrinterList uses as its stride, so changing any field shifts every
        /// element after the first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct IPPInstalledPrinters
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            internal string printerName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            internal string portName;
            internal int userPrinter;
            internal int persistence;
            /// <summary>
            /// Never read here, but it must stay so the later fields land at their native offsets.
            /// </summary>
            private System.Runtime.InteropServices.ComTypes.FILETIME removeTime;
            internal int iPrintPrinter;
            internal int installedAsWSACL;
            internal int installedForUser;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            internal string directPrintCommand;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MyError
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            internal string errorMsg;
            internal int errorGroup;
            internal int errorCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            internal string debugMsg;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            internal string errorGroupName;
        }

        /// <summary>
        /// Returns the port names of installed printers that are flagged as iPrint printers
        /// installed for the user, in native order; the list is empty if the native call fails or
        /// throws.
        /// </summary>
        internal static List<String> GetLocallInstalledPrinterList()
        {
            IntPtr pList = IntPtr.Zero;
            MyError myerror = new MyError();
            int numFound = 0;
            List<String> list = new List<String>();

            try
            {
                IPrintInitialize();

                // The list is only read and freed when the call returns N_SUCCESS; otherwise the
                // empty list is returned.
                if (N_SUCCESS == IppListInstalledPrinters(1, ref pList, ref numFound, ref myerror))
                {
                    Logger.Debug("iPrintClientAccess::GetLocallInstalledPrinterList() : Successfully got the installed printers list.");

                    IntPtr innerPtr = IntPtr.Zero;

                    for (int i = 0; i < numFound; i++)
                    {
                        // Element i sits at i whole record sizes past pList; for example, element
                        // 2 starts at pList + 2 * Marshal.SizeOf(IPPInstalledPrinters).
                        innerPtr = pList + Marshal.SizeOf(typeof(IPPInstalledPrinters)) * i;
                        IPPInstalledPrinters ipp = (IPPInstalledPrinters)Marshal.PtrToStructure(innerPtr, typeof(IPPInstalledPrinters));

                        // Both flags must equal exactly 1; the port name, not the printer name, is
                        // what callers receive.
                        if ( (ipp.iPrintPrinter == 1) && (ipp.installedForUser == 1) )
                        {
                            string portName = ipp.portName;
                            list.Add(portName);
                        }
                    }

                    // Safe to free here because every needed string has already been copied into
                    // managed strings.
                    Marshal.FreeHGlobal(pList);
                }
            }

            catch (Exception e)
            {
                Logger.Error(e, "GetLocallInstalledPrinterList() : Exception occurred.");
            }

            return list;
        }

        /// <summary>
        /// Returns the native TrayJobRegisterEx result, or 0 if the native call throws before
        /// assigning it.
        /// </summary>
        internal static int AddJobToTrayIcon(String printerUri, int jobId, String docName, int docSizeInKb, TrayJobStateEnum state)
        {
            int errGroup = 0;

            try
            {
                IPrintInitialize();

                // The state enum is passed as its underlying int value.
                errGroup = TrayJobRegisterEx(printerUri, jobId, docName, docSizeInKb, (int)state);

                Logger.Debug("iPrintClientAccess::AddJobToTrayIcon() : Job status added to tray icon.");
            }

            catch (Exception e)
            {
                Logger.Error(e, "AddJobToTrayIcon() : Exception occurred.");
            }

            return errGroup;
        }
    }
}
