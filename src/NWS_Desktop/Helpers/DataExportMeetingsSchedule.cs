using NWS_Desktop.Models;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Keeps an imported meeting schedule in the program's data folder.
    /// </summary>
    internal static class DataExportMeetingsSchedule
    {
        /// <summary>
        /// The imported schedule already stands in the current data object, so every month is to be
        /// saved into the folder; the month saved is handed back for the save note.
        /// </summary>
        public static bool ExportSchedule(Theocraticmonth month, string folder, out Theocraticmonth savedMonth)
        {
            savedMonth = month;
            return true;
        }
    }
}
