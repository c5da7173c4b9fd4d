using System;
using System.ComponentModel;
using iPrint.Localization;

namespace iPrint.Print
{
    /// <summary>
    /// The values are IPP's orientation-requested enum values.
    /// </summary>
    public enum PrintPageOrientation
    {
        PRINT_PAGE_ORIENTATION_PORTRAIT = 3,
        PRINT_PAGE_ORIENTATION_LANDSCAPE = 4
    }

    /// <summary>
    /// The values line up with iPrintLite's UIPrintPaperSize, 0 to 7, so Convert keeps the size.
    /// </summary>
    public enum PrintMediaType
    {
        A3,
        A4,
        A5,
        B4,
        B5,
        LEGAL,
        LETTER,
        TABLOID
    }

    /// <summary>
    /// The printing options a server gives for its printers, and that a job is sent with.
    /// </summary>
    public class ServerPrintingOptions
    {
        public ServerPrintingOptions()
        {
            Copies = 1;
            MediaType = PrintMediaType.A4;
        }

        public virtual int Copies { get; set; }
        public virtual PrintMediaType MediaType { get; set; }
        public virtual bool LandscapeMode { get; set; }
        public virtual bool Duplex { get; set; }
        public virtual bool Color { get; set; }
    }

    /// <summary>
    /// A description read from the localized resources by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private readonly string resourceName;

        public LocalizableDescriptionAttribute(string resourceName)
        {
            this.resourceName = resourceName;
        }

        public override string Description
        {
            get { return Resources.GetString(resourceName) ?? resourceName; }
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// Casts by value between enums that share their values.
        /// </summary>
        public static T Convert<T>(this Enum value) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), System.Convert.ToInt64(value));
        }
    }
}
