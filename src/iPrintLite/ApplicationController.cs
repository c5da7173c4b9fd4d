/*
 * The controller sits between the WPF window and the iPrint libraries. Run turns the command line
 * into a list of documents and then opens the main console window, whose view model calls back
 * into this object. Login, printer discovery (locally installed, registry-cached or fetched from a
 * server), per-server printing options, printer status and job submission all go through the
 * context and communicator built in the constructor. Most async calls store their outcome in
 * LastStatus, so the UI can read it after awaiting. Printer and server caches live in current-user
 * registry values, and servers accepted while listing installed printers are remembered in memory
 * and merged into the cached server list.
 */
using iPrint;
using iPrint.Logging;
using iPrint.Net;
using iPrint.Print;
using iPrint.Print.Ipp;
using iPrint.Localization;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using static iPrint.Print.Ipp.IPPPrinter;

namespace iPrintLite
{
    public class ApplicationController
    {
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER. Every cache read and write opens it with CreateSubKey,
        /// which creates the key if it is absent, so a first run reads from an empty key instead of
        /// failing to open it.
        /// </summary>
        private const string sRegKeyPrintLiteRoot = @"Software\Novell-iPrint\iPrint-Lite";
        /// <summary>
        /// Holds printer URIs. SetValue with a string array stores a multi-string value, and the
        /// readers cast it back with "as String[]".
        /// </summary>
        private const string sRegNamePrinterList = "PrinterList";
        /// <summary>
        /// Holds server addresses, stored and read the same way as the printer list.
        /// </summary>
        private const string sRegNameServerList = "ServerList";
        /// <summary>
        /// The cap is applied only when saving. A read returns however many entries the registry
        /// value holds.
        /// </summary>
        private const Int16 MAX_COUNT_CACHED_SERVER = 5;
        private const Int16 MAX_COUNT_CACHED_PRINTER = 5;

        /// <summary>
        /// Holds the login profile. UIUserLogin reports Authenticated from this object after saving
        /// or removing the profile.
        /// </summary>
        private iPrintContext context;
        /// <summary>
        /// Built on the same context instance, so the REST and IPP calls made through it share the
        /// profile that login stores there.
        /// </summary>
        private iPrintCommunicator iPrint_communicator;
        /// <summary>
        /// Printing options keyed by the exact host string passed to GetPrintingOption. An entry is
        /// added only after a successful fetch and is never removed, not even on logout.
        /// </summary>
        private Dictionary<string, ServerPrintingOptions> mapServerPrintingOptions = new Dictionary<string, ServerPrintingOptions>();
        /// <summary>
        /// Server names of installed printers that were accepted. A name found here skips the
        /// mobile-enabled REST check for later printers, and GetCachedServerList appends these
        /// names to the cached server list.
        /// </summary>
        private List<string> listCompatibleServer_InstalledPrinters = new List<string>();

        // Command line arguments which will be passed while launching
        private PrintCommandType _commandType;
        /// <summary>
        /// Filled only by ParseCommandLineArguments. GetPrintDocumentList hands out this same list
        /// object, so changes the UI makes to it are visible here.
        /// </summary>
        List<PrintDocument> listSelectedPrintDocuments = new List<PrintDocument>();

        // Result of last executed command
        public iReturnStatus LastStatus;

        // interface to send UI updates from models
        public IProgress<object> progress;


        /// <summary>
        /// The logger is started first, so the constructor's own log line and all later logging go
        /// to the log named here.
        /// </summary>
        public ApplicationController()
        {
            Logger.StartLogger("iPrintLite");
            context = new iPrintContext();
            iPrint_communicator = new iPrintCommunicator(context);
            Logger.Info("ApplicationController initialized...");
        }

        internal void Run()
        {
            // Any exception while parsing or opening the window is logged, and the app closes.
            try
            {
                // Parsing returns true whenever there is at least one argument after the
                // executable, so the window opens even if none of the named files exist and the
                // document list is empty.
                if (ParseCommandLineArguments())
                {
                    MainConsoleWindowViewModel mainConsoleWindowViewModel = new MainConsoleWindowViewModel(this);
                    System.Windows.Window mainConsoleWindow = new iPrintLite.MainConsoleWindow(mainConsoleWindowViewModel);
                    mainConsoleWindow.Show();
                }
                else
                {
                    // Reached only when the process was started with no argument beyond the
                    // executable path.
                    Application.Current.Shutdown();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Run() : Exception occurred.");
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Environment.GetCommandLineArgs puts the executable path at index 0. "app.exe doc.pdf"
        /// selects single mode. "app.exe --input-file list.txt" selects multiple mode, and any
        /// arguments after the list file are ignored. "app.exe" alone logs an error and returns
        /// false, which makes Run shut the application down.
        /// </summary>
        internal bool ParseCommandLineArguments()
        {
            string[] arguments = Environment.GetCommandLineArgs();
            bool bValidArguments = true;

            if (arguments.Length > 2)
            {
                // With two or more real arguments and a first argument other than this switch, no
                // mode is set, no document is added, and the method still returns true.
                if (arguments[1] == "--input-file")
                {
                    // Run -in Multiple Print File mode
                    _commandType = PrintCommandType.PrintCommandType_Multiple;
                    var file = arguments[2];
                    if (!string.IsNullOrEmpty(file) && System.IO.File.Exists(file))
                    {
                        // Encoding.Unicode is UTF-16 little-endian. Each line is one document
                        // path, and lines naming files that do not exist are dropped without
                        // logging.
                        var lines = System.IO.File.ReadAllLines(file, System.Text.Encoding.Unicode);
                        foreach (var line in lines)
                        {
                            if (!string.IsNullOrEmpty(line) && System.IO.File.Exists(line))
                            {
                                PrintDocument printdoc = new PrintDocument(line);
                                listSelectedPrintDocuments.Add(printdoc);
                            }
                        }

                        // Delete temp file
                        System.IO.File.Delete(file);
                    }
                }
            }
            else if (arguments.Length == 2)
            {
                // Run it in Single Print File mode
                _commandType = PrintCommandType.PrintCommandType_Single;
                var file = arguments[1];

                // A missing file leaves the list empty but does not make the arguments invalid.
                if (!string.IsNullOrEmpty(file) && System.IO.File.Exists(file))
                {
                    PrintDocument printDoc = new PrintDocument(file);
                    listSelectedPrintDocuments.Add(printDoc);
                }
            }
            else
            {
                // Invalid argument
                Logger.Error("Invalid or less arguments");
                bValidArguments = false;
            }

            return bValidArguments;
        }

        internal PrintCommandType GetCommandType()
        {
            return _commandType;
        }

        internal List<PrintDocument> GetPrintDocumentList()
        {
            return listSelectedPrintDocuments;
        }

        internal iPrintContext GetContext()
        {
            return context;
        }

        internal iPrintCommunicator GetIPPCommunicator()
        {
            return iPrint_communicator;
        }

        /// <summary>
        /// The profile, including the password, is saved in the context only when the result is
        /// SUCCESS. A failed attempt removes any existing profile, so a failed re-login also signs
        /// out the previous user. The return value is the context's Authenticated flag, not the
        /// login result itself.
        /// </summary>
        internal async Task<bool> UIUserLogin(string serverAddress, string username, string password)
        {
            Logger.Debug("UIUserLogin() : Logining in for Server: {0} User: {1}", serverAddress, username);
            LastStatus = await iPrint_communicator.RESTServerLogin(serverAddress, username, password);

            if (LastStatus.Result == iResult.SUCCESS)
            {
                Logger.Info("UIUserLogin() : Login Successfull. User: {0}@{1}", username, serverAddress);
                context.SaveProfile(serverAddress, username, password);
            }
            else
            {
                Logger.Error("UIUserLogin() : Login Failed. User: {0}@{1}", username, serverAddress);
                context.RemoveProfile();
            }

            return context.Authenticated;
        }

        /// <summary>
        /// Only the profile is cleared. Cached printing options and the in-memory list of
        /// compatible servers are kept.
        /// </summary>
        internal void UIUserLogout()
        {
            context.RemoveProfile();
            Logger.Info("UIUserLogout() : Logged out successfully");
        }

        /// <summary>
        /// Reads printer URIs from the native client and skips blank ones. Each remaining URI
        /// becomes an IPPPrinter, whose server is checked for mobile support unless it was already
        /// accepted. LastStatus ends up holding the status of the last server check made, or keeps
        /// its earlier value if no check was needed. If an exception is thrown, the printers
        /// gathered so far are returned.
        /// </summary>
        internal async Task<List<IPPPrinter>> GetLocallInstalledPrinterList()
        {
            List<IPPPrinter> printerList = new List<IPPPrinter>();
            try
            {
                Logger.Debug("GetLocallInstalledPrinterList() : Loading installed printers list.");
                var nativePrinterList = iPrintClientAccess.GetLocallInstalledPrinterList();
                foreach (string nativePrinterUri in nativePrinterList)
                {
                    if (String.IsNullOrEmpty(nativePrinterUri) || String.IsNullOrWhiteSpace(nativePrinterUri))
                    {
                        continue;
                    }


                    IPPPrinter printer = new IPPPrinter(nativePrinterUri);
                    // Check if this printer's server is mobile enabled or not
                    bool bAddPrinter = true;
                    // For example, with two installed printers on server s1, the first printer
                    // triggers the REST check and records s1. The second finds s1 here and makes
                    // no call.
                    if (listCompatibleServer_InstalledPrinters.IndexOf(printer.ServerName) < 0)
                    {
                        // Not found in cache as compatible
                        // So check server compability
                        LastStatus = await iPrint_communicator.RESTCheckServerMobileEnabled(printer.ServerName);
                        // Only INTERNAL_SERVER_ERROR excludes the printer. Any other status,
                        // including other failures, lets it through.
                        if (LastStatus.Status == iStatus.INTERNAL_SERVER_ERROR)
                        {
                            Logger.Debug("GetLocallInstalledPrinterList() : Server - {0} is not mobile enabled.", printer.ServerName);
                            bAddPrinter = false;
                        }
                    }

                    if (bAddPrinter)
                    {
                        printerList.Add(printer);
                        // The name is added once for every accepted printer, so a server with
                        // several printers appears more than once in this list.
                        listCompatibleServer_InstalledPrinters.Add(printer.ServerName);

                        Logger.Info("GetLocallInstalledPrinterList() : Printer Loaded. [{0}]", nativePrinterUri);
                    }
                    else
                    {
                        Logger.Debug("GetLocallInstalledPrinterList() : Printer not Loaded. Server not compatible. [{0}]", nativePrinterUri);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetLocallInstalledPrinterList() : Exeception occured.");
            }

            return printerList;
        }

        /// <summary>
        /// Builds IPPPrinter objects from the PrinterList registry value, skipping blank entries.
        /// Any exception is logged, and the entries read so far are returned.
        /// </summary>
        internal List<IPPPrinter> GetLocalCachedPrinterList()
        {
            List<IPPPrinter> printerList = null;
            if (printerList != null)
            {
                printerList.Clear();
            }

            if (printerList == null)
            {
                printerList = new List<IPPPrinter>();
            }

            try
            {
                Logger.Debug("GetLocalCachedPrinterList() : Loading locally cached printers list.");
                using RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(sRegKeyPrintLiteRoot);
                // If the value is missing or is not a multi-string value, the cast gives null. The
                // loop below then throws, the catch logs it, and the method returns an empty list.
                String[] printerArray = registryKey.GetValue(sRegNamePrinterList) as String[];

                foreach (string printerUri in printerArray)
                {
                    if (string.IsNullOrEmpty(printerUri) || string.IsNullOrWhiteSpace(printerUri))
                    {
                        continue;
                    }

                    IPPPrinter ippPrinter = new IPPPrinter(printerUri);
                    printerList.Add(ippPrinter);
                    Logger.Info("GetLocalCachedPrinterList() : Loaded cached printer - {0}", printerUri);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "GetLocalCachedPrinterList() : Exception occured.");
            }

            return printerList;
        }

        /// <summary>
        /// Only UIPrinter items marked BeingUsed are kept, and only the first five in collection
        /// order. For example, seven in-use printers save the first five. Other item types and
        /// unused printers do not count toward the cap. The whole value is overwritten, so a
        /// collection with no in-use printers clears the cache.
        /// </summary>
        internal void SaveLocalPrinterListToCache(ObservableCollection<Object> printerItems)
        {
            try
            {
                List<string> nativePrinterList = new List<String>();
                Int16 cachedPritnersCount = 0;
                foreach (object printerItem in printerItems)
                {
                    if (printerItem is UIPrinter)
                    {
                        UIPrinter uiPrinter = printerItem as UIPrinter;

                        if (uiPrinter.BeingUsed && cachedPritnersCount < MAX_COUNT_CACHED_PRINTER)
                        {
                            nativePrinterList.Add(uiPrinter.PrinterUri);
                            cachedPritnersCount++;
                            Logger.Debug("SaveLocalPrinterListToCache() : Printer - {0} added to cache.", uiPrinter.PrinterUri);
                        }
                    }
                }

                string[] printerArray = nativePrinterList.ToArray();
                using RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(sRegKeyPrintLiteRoot);
                registryKey.SetValue(sRegNamePrinterList, printerArray);
                Logger.Info("SaveLocalPrinterListToCache() : Printer cache updated.");
            }
            catch(Exception e)
            {
                Logger.Error(e, "SaveLocalPrinterListToCache() : Exception occurred.");
            }
        }

        /// <summary>
        /// Registry entries come first, with blanks skipped, followed by any compatible servers
        /// from installed printers that are not already present. Call GetLocallInstalledPrinterList
        /// first, or the second part adds nothing. Registry errors are logged, and the merge still
        /// runs.
        /// </summary>
        internal List<string> GetCachedServerList()
        {
            List<string> serverList = new List<string>();
            try
            {
                Logger.Debug("GetCachedServerList() : Getting cached server list.");
                using RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(sRegKeyPrintLiteRoot);
                String[] servers = registryKey.GetValue(sRegNameServerList) as String[];

                foreach (string serverAddress in servers)
                {
                    if (string.IsNullOrEmpty(serverAddress) || string.IsNullOrWhiteSpace(serverAddress))
                    {
                        continue;
                    }

                    Logger.Info("GetCachedServerList() : Server from cache - {0}", serverAddress);
                    serverList.Add(serverAddress);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetCachedServerList() : Exception occurred.");
            }

            // Add compatiable servers which locally installed printers are pointing to
            foreach (string serverAddress in listCompatibleServer_InstalledPrinters)
            {
                // List.IndexOf compares strings exactly and case-sensitively, so "S1" and "s1" are
                // both kept.
                if (serverList.IndexOf(serverAddress) < 0)
                {
                    serverList.Add(serverAddress);
                }
            }

            return serverList;
        }


        /// <summary>
        /// Keeps the first five entries in collection order and overwrites the stored value. Blank
        /// or duplicate entries are not filtered here; blanks are skipped when the list is read
        /// back.
        /// </summary>
        internal void SaveServerListToCache(ObservableCollection<string> serverItems)
        {
            try
            {
                List<String> serverList = new List<string>();
                Int16 cachedServerCount = 0;
                foreach (string serverAddress in serverItems)
                {
                    if (cachedServerCount < MAX_COUNT_CACHED_SERVER)
                    {
                        Logger.Debug("SaveServerListToCache() : Server - {0} added to cache.", serverAddress);
                        serverList.Add(serverAddress);
                        cachedServerCount++;
                    }
                }

                string[] serverArray = serverList.ToArray();
                using RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(sRegKeyPrintLiteRoot);
                registryKey.SetValue(sRegNameServerList, serverArray);
                Logger.Info("SaveServerListToCache() : Server cache updated.");
            }
            catch (Exception e)
            {
                Logger.Error(e, "SaveServerListToCache() : Exception occured.");
            }
        }

        /// <summary>
        /// Returns null only for a null or empty address. Otherwise it returns the list the
        /// communicator filled, even when the request failed, so callers must check LastStatus.
        /// </summary>
        internal async Task<List<IPPPrinter>> GetPrinterListFromServer(string serverAddress)
        {
            if(String.IsNullOrEmpty(serverAddress))
            {
                Logger.Error("GetPrinterListFromServer() : Server address null or empty");
                return null;
            }

            List<IPPPrinter> printerList = null;

            if (printerList != null)
            {
                printerList.Clear();
            }

            if (printerList == null)
            {
                printerList = new List<IPPPrinter>();
            }
            Logger.Debug("GetPrinterListFromServer() : Getting printer list for server - {0}", serverAddress);

            LastStatus = await iPrint_communicator.RESTGetPrinterListFromServer(serverAddress, printerList);

            // A successful request that returns no printers is reported as NO_PRINTERS_AT_SERVER,
            // so callers can tell an empty server from a failure by status alone.
            if (LastStatus.Status == iStatus.SUCCESS)
            {
                if (printerList.Count <= 0)
                {
                    LastStatus.SetStatus(iStatus.NO_PRINTERS_AT_SERVER);
                    Logger.Info("GetPrinterListFromServer() : No Printer found at server - {0}", serverAddress);
                }
                else
                {
                    Logger.Info("GetPrinterListFromServer() : Successfully got printer list from server - {0}", serverAddress);
                }
            }
            else
            {
                Logger.Error("GetPrinterListFromServer() : Server error. Server: {0} Error: {1}", serverAddress, LastStatus.Status.ToString());
            }

            return printerList;
        }

        /// <summary>
        /// Fills printOption from the server's options. The options come from the cache when
        /// present, otherwise from a REST request. The UI object is changed only on success and is
        /// left untouched on failure. The returned value is the same object stored in LastStatus.
        /// </summary>
        internal async Task<iReturnStatus> GetPrintingOption(string hostAddressOrName, UIPrintOption printOption)
        {

            // Get printer's printing option from the server
            ServerPrintingOptions iPrintServerPrintOptions = null;

            // Options a server sent are cached per exact host string for the life of this
            // controller; a failed request is made again next time. Two spellings of the same
            // server are fetched and cached separately.
            if (mapServerPrintingOptions != null && mapServerPrintingOptions.ContainsKey(hostAddressOrName))
            {
                iPrintServerPrintOptions = mapServerPrintingOptions[hostAddressOrName];
                // A cache hit replaces LastStatus with a fresh success status, so an earlier
                // failure stored there does not hide the cached options.
                LastStatus = iReturnStatus.SuccessStatus();
                Logger.Debug("GetPrintingOption() - Printing Option already present in cache. Using for server - {0})", hostAddressOrName);
            }
            else
            {
                // A new object for each request, so data from a failed request is never stored in
                // the cache.
                iPrintServerPrintOptions = new ServerPrintingOptions();
                LastStatus = await iPrint_communicator.RESTGetPrintingOptions(hostAddressOrName, iPrintServerPrintOptions);
                Logger.Debug("GetPrintingOption() : Recieved printing options from server - {0}", hostAddressOrName);

                if (LastStatus.Result == iResult.SUCCESS)
                {
                    mapServerPrintingOptions[hostAddressOrName] = iPrintServerPrintOptions;
                    Logger.Debug("GetPrintingOption() : Added the printing options to cache (mapServerPrintingOptions).");
                }
            }

            
            if (LastStatus.Result == iResult.SUCCESS)
            {
                {
                    Logger.Debug("GetPrintingOption() : Filling print options.");
                    printOption.Copies = iPrintServerPrintOptions.Copies;
                    printOption.PaperSize = iPrintServerPrintOptions.MediaType.Convert<UIPrintPaperSize>();
                    // The server supplies a landscape flag, not an orientation value: true maps to
                    // landscape and false to portrait, each converted to the UI enum.
                    printOption.PageOrientation = iPrintServerPrintOptions.LandscapeMode ? PrintPageOrientation.PRINT_PAGE_ORIENTATION_LANDSCAPE.Convert<UIPrintPageOrientation>() : PrintPageOrientation.PRINT_PAGE_ORIENTATION_PORTRAIT.Convert<UIPrintPageOrientation>();
                    printOption.BothSidedPrint = iPrintServerPrintOptions.Duplex;
                    printOption.ColorPrint = iPrintServerPrintOptions.Color;
                }
            }

            return LastStatus;
        }

        /// <summary>
        /// The IPP status query's result overwrites LastStatus and is also returned.
        /// </summary>
        internal async Task<iReturnStatus> GetPrinterStatus(IPPPrinter ippPrinter)
        {
            LastStatus = await iPrint_communicator.IPPGetPrinterStatusAsync(ippPrinter);
            Logger.Debug("GetPrinterStatus() : Got Printer status. Printer: {0})", ippPrinter.PrinterUri);

            return LastStatus;
        }

        /// <summary>
        /// Documents are submitted one at a time in list order. A document that is invalid or
        /// unsupported gets DOCUMENT_ERROR without the printer being contacted. Any failure
        /// downgrades the overall result to WARNING, but the loop goes on. For example, with three
        /// documents where the second is unsupported, there are two submissions, two submit
        /// messages, three per-document reports and one final report, and the overall result is
        /// WARNING.
        /// </summary>
        internal async Task<iReturnStatus> PrintJob(IPPPrinter ippPrinter, List<PrintDocument> printDocList, UIPrintOption printOption)
        {
            // Submit each of the print job
            iReturnStatus overAllStatus = new iReturnStatus();
            // Starting from success means an empty list returns SUCCESS and still sends the final
            // completed report.
            overAllStatus.Result = iResult.SUCCESS;
            overAllStatus.Status = iStatus.SUCCESS;
            
            foreach (var printDoc in printDocList)
            {
                if (printDoc.IsValid && printDoc.IsSupported)
                {
                    // This report is a plain string: the submit caption followed by the document
                    // name. The later reports are ProgressData objects, so the progress handler
                    // has to handle both types.
                    if (progress != null)
                        progress.Report(Resources.STR_STATUS_SUBMIT + printDoc.DocumentName);
                    LastStatus = await PrintJob(ippPrinter, printDoc, printOption);
                }
                else
                {
                    Logger.Error("PrintJob() : Invalid print document. Document: {0}", printDoc.DocumentName);
                    LastStatus = new iReturnStatus();
                    LastStatus.SetStatus(iStatus.DOCUMENT_ERROR);
                }

            
                   // Each document keeps its own outcome, which the per-document progress report
                   // passes to the UI through its data field.
                   printDoc.PrintStatus = LastStatus;
                if (LastStatus.IsSuccess == false)
                    overAllStatus.SetStatus(iStatus.WARNING);

                if (progress != null)
                    progress.Report(new ProgressData
                    {
                        completed = false,
                        status = null,
                        message = null,
                        data = printDoc
                    });
            }

            // The only report with completed set to true, carrying the overall status once every
            // document has been handled.
            if (progress != null)
                progress.Report(new ProgressData
                {
                    completed = true,
                    status = overAllStatus,
                    caption = null,
                    message = null,
                    data = null
                });

            return overAllStatus;
        }

        /// <summary>
        /// Checks only IsValid; the list overload also checks IsSupported. When printOption is
        /// null, the job's option field keeps whatever default IPPPrintJob gives it.
        /// UnauthorizedAccessException becomes PERMISSION_DENIED, and any other exception becomes
        /// WARNING. Either way, the status is stored in LastStatus and returned.
        /// </summary>
        internal async Task<iReturnStatus> PrintJob(IPPPrinter ippPrinter, PrintDocument printDoc, UIPrintOption printOption)
        {
            try
            {
                if (printDoc != null && printDoc.IsValid)
                {
                    Logger.Debug("PrintJob() : Submitting print job. Document: {0} Printer: {1}", printDoc.DocumentName, ippPrinter.PrinterUri);
                    IPPPrintJob ippPrintJob = new IPPPrintJob();
                    ippPrintJob.printDoc = printDoc;

                    if (printOption != null)
                    {
                        ippPrintJob.printOption = printOption;
                    }

                    LastStatus = await iPrint_communicator.PrintToPrinter(ippPrinter, ippPrintJob);

                    // The file's size in bytes, in whole KB: integer division truncates, so 3000
                    // gives 2, and anything under 1024 gives 0.
                    Int32 nDocSize = (Int32)(printDoc.Length / 1024);
                    if (LastStatus.Result == iResult.SUCCESS)
                    {
                        Logger.Info("PrintJob() : Job submitted successfully to printer - {0} JobId: {1}", 
                                        ippPrinter.PrinterUri, ippPrintJob.JobId);

                        // The tray registration result is only logged. A failed registration does
                        // not change the job's returned status.
                        Int32 nTrayRegRes = iPrintClientAccess.AddJobToTrayIcon(ippPrinter.PrinterUri, ippPrintJob.JobId,
                                                                                printDoc.DocumentName, nDocSize, TrayJobStateEnum.TRAY_JOB_STATE_SUBMITTED);
                        if (nTrayRegRes == iPrintClientAccess.N_SUCCESS)
                        {
                            Logger.Debug("PrintJob() : Print job (jobId: {0}) registered to tray icon", ippPrintJob.JobId);
                        }
                    }
                    else
                    {
                        Logger.Error("PrintJob() : Failed to submit job to printer - {0}. Error: {1}", 
                                        ippPrinter.PrinterUri, LastStatus.Status.ToString());

                        // A failed submission is still added to the tray, marked as submit-failed,
                        // with the same size in KB and the job's JobId.
                        iPrintClientAccess.AddJobToTrayIcon(ippPrinter.PrinterUri, ippPrintJob.JobId,
                                                            printDoc.DocumentName, nDocSize, TrayJobStateEnum.TRAY_JOB_STATE_SUBMIT_FAILED);
                    }
                }
                else
                {
                    Logger.Error("PrintJob() : Invalid print document. Document: {0}", printDoc.DocumentName);
                    LastStatus = new iReturnStatus();
                    LastStatus.SetStatus(iStatus.DOCUMENT_ERROR);
                }
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.Error(e, "PrintJob() : UnauthorizedAccessException occured. Document: {0}", printDoc.DocumentName);
                LastStatus = new iReturnStatus();
                LastStatus.SetStatus(iStatus.PERMISSION_DENIED);
            }
            catch (Exception e)
            {
                Logger.Error(e, "PrintJob() : Failed to print document. Document: {0}", printDoc.DocumentName);
                LastStatus = new iReturnStatus();
                LastStatus.SetStatus(iStatus.WARNING);
            }

            return LastStatus;
        }
    }
}
