using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Reads the program's own CSV files back in.
    /// </summary>
    internal static class ImportExportCSV
    {
        /// <summary>
        /// Reads monthly field service reports (columns date as yyyy-MM, personid or firstname and
        /// lastname, sharedinministry, hours, biblestudies, credit, ap) into the stored reports of
        /// the persons the rows name. False when no row could be read; the log and rows are in the result.
        /// </summary>
        public static bool ReadCSV_LocalReports(string fileName, CongregationDataViewModel data, out ImportCSVResult result)
        {
            result = new ImportCSVResult();
            (string log, List<PublisherRecordCSV> records) = DataImporterCSV.ImportFieldServiceFromCSV(fileName);
            foreach (PublisherRecordCSV record in records)
            {
                int personID = record.PersonID ?? 0;
                if (personID <= 0)
                {
                    personID = data.PersonsListHere.FirstOrDefault(p => p.FirstName == record.FirstName && p.LastName == record.LastName)?.ID ?? 0;
                }
                log += Environment.NewLine + ImportOperations.ImportPublisherReport(data, new PublisherReport
                {
                    PersonID = personID,
                    Date = record.Date,
                    SharedInMinistry = record.SharedInMinistry,
                    Hours = record.Hours,
                    BibleStudies = record.BibleStudies,
                    Credit = record.Credit,
                    AP = record.AP.GetValueOrDefault(),
                    Remarks = record.Remarks
                });
            }
            result.ImportStatus = log;
            result.Records = records;
            // The reader puts its own failure into the log and returns no rows.
            return records.Count > 0;
        }
    }
}
