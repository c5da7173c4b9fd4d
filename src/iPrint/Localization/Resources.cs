/*
 * Localized strings are looked up through a single ResourceManager that is created on first use
 * and bound to the resources embedded in this assembly under the base name
 * "iPrint.Localization.Resources". Each static property passes its own name as the key to
 * GetString. Every read queries the manager again, so a change of the current UI culture shows up
 * on the next read without anything being reset.
 */
namespace iPrint.Localization
{
    /// <summary>
    /// Strongly typed access to the strings of Resources.resx. Names built at run time (the
    /// status messages, the LocalizableDescription names) go through GetString.
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Stays null until ResourceManager is first read, and is then reused for every lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    // The base name must match the embedded resource's namespace-qualified name;
                    // if it does not, lookups throw MissingManifestResourceException instead of
                    // returning text.
                    resourceMan = new global::System.Resources.ResourceManager("iPrint.Localization.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Looks up the name for the current UI culture, falling back to the neutral resources. It
        /// returns null for a key the resx lacks, so callers building names at run time may get
        /// null.
        /// </summary>
        public static string GetString(string name)
        {
            return ResourceManager.GetString(name);
        }

        /// <summary>
        /// Each property name is also its resource key, so a key renamed in the resx must be
        /// renamed here in both places.
        /// </summary>
        public static string STR_DISPLAY_INFO_UNSUPPORTED_FILES_SKIPPED { get { return GetString("STR_DISPLAY_INFO_UNSUPPORTED_FILES_SKIPPED"); } }
        public static string STR_FILENAME_INVALID_FILE { get { return GetString("STR_FILENAME_INVALID_FILE"); } }
        public static string STR_FILESIZE_UNIT_BYTE { get { return GetString("STR_FILESIZE_UNIT_BYTE"); } }
        public static string STR_FILESIZE_UNIT_KB { get { return GetString("STR_FILESIZE_UNIT_KB"); } }
        public static string STR_FILESIZE_UNIT_MB { get { return GetString("STR_FILESIZE_UNIT_MB"); } }
        public static string STR_FILESIZE_UNIT_GB { get { return GetString("STR_FILESIZE_UNIT_GB"); } }
        public static string STR_FILESIZE_UNIT_TB { get { return GetString("STR_FILESIZE_UNIT_TB"); } }
        public static string STR_ITEM_ADD_PRINTER { get { return GetString("STR_ITEM_ADD_PRINTER"); } }
        public static string STR_LOGIN_STATUS_LOGIN_FAILED { get { return GetString("STR_LOGIN_STATUS_LOGIN_FAILED"); } }
        public static string STR_MSG_CHOOSE_SERVER { get { return GetString("STR_MSG_CHOOSE_SERVER"); } }
        public static string STR_MSG_INVALID_SERVER { get { return GetString("STR_MSG_INVALID_SERVER"); } }
        public static string STR_MSG_PRINTJOB_CANCEL { get { return GetString("STR_MSG_PRINTJOB_CANCEL"); } }
        public static string STR_TITLE_PRINTJOB_PENDING { get { return GetString("STR_TITLE_PRINTJOB_PENDING"); } }
        public static string STR_ORIENTATION_PORTRAIT { get { return GetString("STR_ORIENTATION_PORTRAIT"); } }
        public static string STR_ORIENTATION_LANDSCAPE { get { return GetString("STR_ORIENTATION_LANDSCAPE"); } }
        public static string STR_PAPER_SIZE_A3 { get { return GetString("STR_PAPER_SIZE_A3"); } }
        public static string STR_PAPER_SIZE_A4 { get { return GetString("STR_PAPER_SIZE_A4"); } }
        public static string STR_PAPER_SIZE_A5 { get { return GetString("STR_PAPER_SIZE_A5"); } }
        public static string STR_PAPER_SIZE_B4 { get { return GetString("STR_PAPER_SIZE_B4"); } }
        public static string STR_PAPER_SIZE_B5 { get { return GetString("STR_PAPER_SIZE_B5"); } }
        public static string STR_PAPER_SIZE_LEGAL { get { return GetString("STR_PAPER_SIZE_LEGAL"); } }
        public static string STR_PAPER_SIZE_LETTER { get { return GetString("STR_PAPER_SIZE_LETTER"); } }
        public static string STR_PAPER_SIZE_TABLOID { get { return GetString("STR_PAPER_SIZE_TABLOID"); } }
        public static string STR_STATUS_LOADING_PRINTERS { get { return GetString("STR_STATUS_LOADING_PRINTERS"); } }
        public static string STR_STATUS_SUBMIT { get { return GetString("STR_STATUS_SUBMIT"); } }
        /// <summary>
        /// UIPrinter.PrinterStatusMessage picks among these four, and any state other than idle or
        /// processing falls to STOPPED.
        /// </summary>
        public static string STR_PRINTER_STATE_IDLE { get { return GetString("STR_PRINTER_STATE_IDLE"); } }
        public static string STR_PRINTER_STATE_PROCESSING { get { return GetString("STR_PRINTER_STATE_PROCESSING"); } }
        public static string STR_PRINTER_STATE_STOPPED { get { return GetString("STR_PRINTER_STATE_STOPPED"); } }
        public static string STR_PRINTER_STATE_NOT_ACCEPTING { get { return GetString("STR_PRINTER_STATE_NOT_ACCEPTING"); } }
    }
}
