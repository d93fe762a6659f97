using System;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Where a data set is read from; named in the diagnostic log entries of DataFileLoader.
    /// </summary>
    public enum DatabaseType
    {
        File
    }
}

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Writes a caught exception to the error log, named by the operation that failed.
    /// </summary>
    public static class ExceptionHelper
    {
        public static void LogException(Exception ex, string source)
        {
            DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, source, false);
        }
    }

    /// <summary>
    /// Error reports meant for the maker's web hook. No network reaches that server, so the report
    /// is written to the local error log instead.
    /// </summary>
    public static class WebHelper
    {
        public static void SendDataToWebhook(string data)
        {
            DiagnosticLogger.WriteErrorLog(data, null, nameof(SendDataToWebhook), false);
        }
    }
}
