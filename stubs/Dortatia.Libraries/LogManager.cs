// Stand-in for the shared logging library, which cannot be had here: it appends timestamped
// lines, with the exception where one is given, to Dortatia.log in the program's folder.
using System;
using System.IO;

namespace Dortatia.Global.LogManager
{
    public enum LogType
    {
        Information,
        Error
    }

    public class LogManager
    {
        private static readonly object fileLock = new object();

        public static string LogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dortatia.log");

        public void LogMessage(string message)
        {
            LogMessage(message, null, LogType.Information);
        }

        public void LogMessage(string message, Exception exception)
        {
            LogMessage(message, exception, LogType.Information);
        }

        public void LogMessage(string message, Exception exception, LogType logType)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, logType, message, Environment.NewLine);
            if (exception != null)
                line += exception + Environment.NewLine;
            lock (fileLock)
                File.AppendAllText(LogFilePath, line);
        }
    }
}
