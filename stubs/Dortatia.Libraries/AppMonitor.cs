// Stand-in for the application monitoring library, which cannot be had here: PublishError
// records each error event in the log file of the logging stand-in.
using System;
using Dortatia.Global.LogManager;

namespace Dortatia.AppMonitoring
{
    public enum ErrorTypes
    {
        None,
        Error
    }

    public class CErrorEvent
    {
        public Exception Exception { get; set; }
        public string ClassName { get; set; }
        public long ErrorId { get; set; }
        public ErrorTypes ErrorType { get; set; }
        public string MethodInfo { get; set; }
        public string CustomNotes { get; set; }
    }

    public static class AppMonitor
    {
        private static readonly LogManager logManager = new LogManager();

        public static void PublishError(CErrorEvent errorEvent)
        {
            logManager.LogMessage(string.Format("{0}.{1} error {2} ({3}) {4}", errorEvent.ClassName, errorEvent.MethodInfo, errorEvent.ErrorId, errorEvent.ErrorType, errorEvent.CustomNotes), errorEvent.Exception, LogType.Error);
        }
    }
}
