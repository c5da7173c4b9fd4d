using iPrint;
using iPrint.Net;
using iPrint.Print;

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
 
}
