using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Record of data sent to or received from the app. A received category takes precedence over
    /// a sent one when the log text is built (DataLogCreator.CreateTextFromAppDataLog).
    /// </summary>
    public class AppDataLog
    {
        public DateTime Date { get; set; }
        public AppDataSentLogCategories? SentLogCategory { get; set; }
        public AppDataReceivedLogCategories? ReceivedLogCategory { get; set; }
        public bool Imported { get; set; }
        public string AppLogText { get; set; }
        public string PersonAndVersion { get; set; }
    }
}
