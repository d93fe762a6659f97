/*
 * Turns publisher report data into ExpandoObject payloads with short property names: one for a
 * single monthly report, and one for a person's service-year totals and averages. Counts that are
 * null or zero are left off rather than sent as zero. On any exception, both methods write an
 * error log entry and return null instead of throwing.
 */
using Microsoft.Win32;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        /// <summary>
        /// Sends PersonID as text and the date as invariant yyyy-MM-dd, so the output does not
        /// depend on the machine's culture.
        /// </summary>
        private static ExpandoObject CreatePublisherReportObject(PublisherReport publisherReport)
        {
            try
            {
                dynamic expando = new ExpandoObject();
                expando.pID = publisherReport.PersonID.ToString();
                expando.d = publisherReport.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                expando.sIM = publisherReport.SharedInMinistry;
                expando.ap = publisherReport.AP;
                // A null or zero value fails this comparison, so h, bS and c are absent rather
                // than zero.
                if (publisherReport.Hours > 0) { expando.h = publisherReport.Hours; }
                if (publisherReport.BibleStudies > 0) { expando.bS = publisherReport.BibleStudies; }
                if (publisherReport.Credit > 0) { expando.c = publisherReport.Credit; }
                // Remarks are always set, even when null.
                expando.r = publisherReport.Remarks;
                return expando;
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog("Error AppConnector() - CreatePublisherReportObject: " + ex.ToString());
                return null;
            }
        }
        private static ExpandoObject CreatePublisherReportYearSummaryObject(NWSDataObject _nwsDataObject, Person person)
        {
            try
            {
                dynamic expando = new ExpandoObject();
                //Get service year start date //
                DateTime startDate = new DateTime(DateTime.Now.Year - 2, 9, 1);
                if (DateTime.Now.Month > 9)
                {
                    // From October to December it starts one year back: November 2024 gives
                    // 2023-09-01, so y becomes 2024.
                    startDate = new DateTime(DateTime.Now.Year - 1, 9, 1);
                }
                double hours = 0;
                int bibleStudies = 0;
                int credits = 0;
                //iterate through publisher reports over a year time frame
                var publisherReports = _nwsDataObject.PublisherReportsList.Where(x => x.PersonID == person.PersonID && x.Date >= startDate && x.Date < startDate.AddYears(1));
                foreach (var report in publisherReports)
                {
                    // Reports with null values still count toward the averages' divisor.
                    if (report.Hours != null)
                        hours = hours + (double)report.Hours;

                    if (report.BibleStudies != null)
                        bibleStudies = bibleStudies + (int)report.BibleStudies;

                    if (report.Credit != null)
                        credits = credits + (int)report.Credit;
                }

           
                // Halves round away from zero, so 20.5 becomes 21, and averages use this rounded
                // total.
                hours = Math.Round(hours, 0, MidpointRounding.AwayFromZero);
                int averageHours = 0;
                int averageBibleStudies = 0;
                int averageCredits = 0;
                // With no reports, the averages stay 0 and are omitted.
                if (publisherReports.Count() > 0)
                {
                    // Math.Round here rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
                    averageHours = (int)Math.Round(hours / publisherReports.Count(), 0);
                    averageBibleStudies = (int)Math.Round((double)bibleStudies / (double)publisherReports.Count(), 0);
                    averageCredits = (int)Math.Round((double)credits / (double)publisherReports.Count(), 0);
                }
          
                expando.pID = person.PersonID.ToString();
                expando.y = startDate.Year + 1;
                if (hours > 0) { expando.h = hours; }
                if (bibleStudies > 0) { expando.bS = bibleStudies; }
                if (credits > 0) { expando.c = credits; }
                if (averageHours > 0) { expando.hA = averageHours; }
                if (averageBibleStudies > 0) { expando.bSA = averageBibleStudies; }
                if (averageCredits > 0) { expando.cA = averageCredits; }
                return expando;
            }
            catch (Exception ex)
            {
                // Callers must handle a null summary.
                LogWriter.WriteErrorLog("Error AppConnector() - CreatePublisherReportYearSummaryObject: " + ex.ToString());
                return null;
            }
        }



    }
}
