using System.IO;

namespace iPrint.Print
{
    /// <summary>
    /// A document on disk. A path that is empty or names no file gives Exists false and Length 0.
    /// </summary>
    public class iPrintFile
    {
        public iPrintFile(string path, string mimeType)
        {
            FullPath = path ?? "";
            MimeType = mimeType;
            Exists = File.Exists(FullPath);
            if (Exists)
            {
                FullPath = Path.GetFullPath(FullPath);
                Length = new FileInfo(FullPath).Length;
            }
        }

        public bool Exists { get; private set; }
        public string FullPath { get; private set; }
        public long Length { get; private set; }
        public string MimeType { get; set; }

        /// <summary>
        /// The extension with its dot, as the path spells it: ".PDF" stays ".PDF".
        /// </summary>
        public string Extention
        {
            get { return Path.GetExtension(FullPath); }
        }

        public string DocName
        {
            get { return Path.GetFileName(FullPath); }
        }
    }
}
