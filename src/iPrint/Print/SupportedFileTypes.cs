using System;
using System.Collections.Generic;

namespace iPrint.Print
{
    /// <summary>
    /// The document types a print server takes, keyed by extension without the dot, in lower case.
    /// </summary>
    public static class SupportedFileTypes
    {
        private static readonly Dictionary<string, string> mimeTypes = new Dictionary<string, string>
        {
            { "pdf", "application/pdf" },
            { "txt", "text/plain" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "png", "image/png" },
            { "gif", "image/gif" },
            { "bmp", "image/bmp" },
            { "tif", "image/tiff" },
            { "tiff", "image/tiff" },
            { "doc", "application/msword" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "ppt", "application/vnd.ms-powerpoint" },
            { "pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { "rtf", "application/rtf" },
            { "odt", "application/vnd.oasis.opendocument.text" },
        };

        /// <summary>
        /// Extension to the key of the icon among the application's resources.
        /// </summary>
        public static readonly Dictionary<string, string> FileIcons = new Dictionary<string, string>
        {
            { "pdf", "IconPdf" },
            { "txt", "IconText" },
            { "rtf", "IconText" },
            { "jpg", "IconImage" },
            { "jpeg", "IconImage" },
            { "png", "IconImage" },
            { "gif", "IconImage" },
            { "bmp", "IconImage" },
            { "tif", "IconImage" },
            { "tiff", "IconImage" },
            { "doc", "IconOffice" },
            { "docx", "IconOffice" },
            { "xls", "IconOffice" },
            { "xlsx", "IconOffice" },
            { "ppt", "IconOffice" },
            { "pptx", "IconOffice" },
            { "odt", "IconOffice" },
            { "unknown", "IconUnknown" },
        };

        /// <summary>
        /// Takes an extension with or without its dot, in any case.
        /// </summary>
        public static bool IsSupported(string extension)
        {
            return GetMimeType(extension) != null;
        }

        /// <summary>
        /// The MIME type of an extension, or null for a type that is not supported.
        /// </summary>
        public static string GetMimeType(string type)
        {
            string mimeType;
            if (String.IsNullOrEmpty(type) || !mimeTypes.TryGetValue(type.TrimStart('.').ToLowerInvariant(), out mimeType))
            {
                return null;
            }
            return mimeType;
        }
    }
}
