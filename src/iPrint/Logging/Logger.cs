/*
 * Writes log lines to one file shared by the whole process. StartLogger picks that file; until it
 * runs, lines go to iPrint.log in the temp folder. Each level method passes to Write, which
 * formats the line and appends it under a lock.
 */
using System;
using System.IO;

namespace iPrint.Logging
{
    /// <summary>
    /// Appends timestamped lines to {name}.log in the user's local application-data folder, or in
    /// the temp folder when that one is not available. Logging never throws.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Serializes appends so that lines from concurrent callers do not interleave in the file.
        /// </summary>
        private static readonly object sync = new object();
        private static string logFile = Path.Combine(Path.GetTempPath(), "iPrint.log");

        public static void StartLogger(string name)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // An empty path means the platform has no such folder.
            if (String.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                folder = Path.GetTempPath();
            }
            logFile = Path.Combine(folder, name + ".log");
        }

        public static void Info(string format, params object[] args)
        {
            Write("INFO", null, format, args);
        }

        public static void Debug(string format, params object[] args)
        {
            Write("DEBUG", null, format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("ERROR", null, format, args);
        }

        public static void Error(Exception e, string format, params object[] args)
        {
            Write("ERROR", e, format, args);
        }

        private static void Write(string level, Exception e, string format, object[] args)
        {
            try
            {
                // With no arguments the format is written as it is, so Info("{x}") logs {x}
                // instead of throwing a FormatException.
                string message = (args == null || args.Length == 0) ? format : String.Format(format, args);
                // An exception is appended after a space in its ToString form, which includes its
                // stack trace.
                string line = String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}{4}", DateTime.Now, level, message,
                                            e == null ? "" : " " + e, Environment.NewLine);
                lock (sync)
                {
                    File.AppendAllText(logFile, line);
                }
            }
            catch (Exception) { }
        }
    }
}
