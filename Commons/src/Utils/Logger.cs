using System;
using System.Diagnostics;
using System.IO;

namespace Commons.Utils
{
    /// <summary>
    /// Writes timestamped lines to a plain log file in the user's local data folder (or the temp
    /// folder), so it works on every OS, unlike the Windows event log.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        private static readonly string LogFilePath = Path.Combine(LogFolder(), "ObroTra.log");

        public static void Write(Exception exception)
        {
            Write(EventLogEntryType.Error, exception.ToString());
        }

        public static void Write(string message)
        {
            Write(EventLogEntryType.Information, message);
        }

        public static void Write(EventLogEntryType type, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, type, message, Environment.NewLine);
            lock (_lock)
            {
                try
                {
                    File.AppendAllText(LogFilePath, line);
                }
                catch (IOException)
                {
                    Console.Error.Write(line);
                }
            }
        }

        private static string LogFolder()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.GetTempPath();
            }
            folder = Path.Combine(folder, "ObroTra");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
