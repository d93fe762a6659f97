using PublicSpeakerSharing;
using NWS_Desktop.Models;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Fills the congregation's monthly reports after an import of another program's data.
    /// </summary>
    public static class KeysImporter
    {
        /// <summary>
        /// Fills a month not yet submitted with the totals of its publisher reports, the way
        /// submitting that month does.
        /// </summary>
        public static void FillMonth(CongregationDataViewModel data, CongregationFieldServiceReport report)
        {
            if (report.Submitted) { return; }
            var xMonth = new FieldServiceReportViewModel(data) { SelectedMonth = report.Date };
            xMonth.SubmitReport(report, null, null, null, null);
        }
    }
}
