using System;
using NWS_Desktop.Models;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Turns the result of a CSV import into the text shown to the user.
    /// </summary>
    internal static class ImportCSVResultFormatter
    {
        public static string FormatForUi(ImportCSVResult result, CongregationDataViewModel data)
        {
            return data.ProgramUI.ImportOrExportFieldService + Environment.NewLine + result.ImportStatus + Environment.NewLine + $"{data.ProgramUI.NumberOfReports}: {result.Records.Count}";
        }
    }
}
