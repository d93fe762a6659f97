/*
 * Fills a Word template with a congregation summary for one selected month and saves it as Word,
 * PDF, XPS or a PNG image. The single public method first swaps text placeholders for labels from
 * CongregationLanguageUI, then fills four template tables in turn with figures taken from
 * CongregationFieldServiceReports, PersonsList and MeetingAttendanceRecords. In each table row,
 * column 1 holds the selected month's own value, and columns 2, 3 and 4 hold a 3, 6 or 12 month
 * average or total ending with that month. While it works, it raises WaitingProgressPercent on the
 * shared data object after each stage. Any exception from any step is handed to
 * HelperMethods.ReportException, and the method then returns false.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Congregation
{
    /// <summary>
    /// Holds one data object and builds the summary report from its collections. The class keeps no
    /// other state, so repeated calls to SaveSchedule read whatever the data object holds at that
    /// moment.
    /// </summary>
    class CongregationSummaryPrinter
    {
        /// <summary>
        /// The data object is both the source of every figure and labels and the place where
        /// progress and exceptions are reported. It is never reassigned after construction.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        // Constructor
        public CongregationSummaryPrinter(NWSDataObject nwsDataObject)
        {
            // Stores the reference as given. Its collections are read later, on each call to
            // SaveSchedule, not here.
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once the document has been filled and the save branch has run, and false if
        /// any exception was thrown along the way. The template at templateFilePath must hold at
        /// least five tables in its first section, because tables 1 to 4 are filled by fixed row
        /// and cell positions. If fileFormat matches none of the four branches, no file is written,
        /// but the method still returns true.
        /// </summary>
        public bool SaveSchedule(Month selectedMonth, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            // Everything, from loading the template to saving, sits in one try block, so any
            // failure at any stage ends in the same catch and a false result.
            try
            {
                // Progress starts at zero on every call and is raised by one chunk after each
                // finished stage.
                _nwsDataObject.WaitingProgressPercent = 0;
                // 100 / 6 is about 16.67. The method adds this chunk five times, so the value it
                // leaves behind is about 83.33.
                double largeChunk = 100.0 / 6.0; // Six major parts
                #region Setup Word Document & String Variables
                // Create a new document and open the template file
                Document document = new Document();
                // Placeholder replacement and the table writes both change this in-memory copy.
                // The template file itself is only read.
                document.LoadFromFile(templateFilePath);
                // Every window below is anchored on this date. To count as the selected month, a
                // report or attendance record must have exactly this calendar date, because the
                // lookups compare Date.Date for equality.
                DateTime reportUntilMonth = selectedMonth.Date;

                // Each placeholder is passed with its replacement to
                // HelperMethods.ReplaceDocumentText. Placeholders whose label is empty or missing
                // in CongregationLanguageUI get whatever that helper does with such a value.
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.CongregationSummary);
                // "MMMM yyyy" writes the full month name and a four-digit year, formatted with the
                // current culture. The "yyyy-MM" form on the next line is numeric.
                HelperMethods.ReplaceDocumentText(document, "<PERIOD>", selectedMonth.Date.ToString("MMMM yyyy"));
                HelperMethods.ReplaceDocumentText(document, "<THIS_MONTH>", reportUntilMonth.ToString("yyyy-MM"));

                // The three average labels match the layout of the tables filled below, where
                // columns 2, 3 and 4 hold the 3, 6 and 12 month figures.
                HelperMethods.ReplaceDocumentText(document, "<3_MONTH_AVG>", _nwsDataObject.CongregationLanguageUI.ThreeMonthAvg);
                HelperMethods.ReplaceDocumentText(document, "<6_MONTH_AVG>", _nwsDataObject.CongregationLanguageUI.SixMonthAvg);
                HelperMethods.ReplaceDocumentText(document, "<12_MONTH_AVG>", _nwsDataObject.CongregationLanguageUI.TwelveMonthAvg);

                HelperMethods.ReplaceDocumentText(document, "<TOTAL>", _nwsDataObject.CongregationLanguageUI.Total);
                HelperMethods.ReplaceDocumentText(document, "<PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.Publishers);
                HelperMethods.ReplaceDocumentText(document, "<ACTIVE_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.ActivePublishers);
                HelperMethods.ReplaceDocumentText(document, "<INACTIVE_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.InactivePublishers);
                HelperMethods.ReplaceDocumentText(document, "<IRREGULAR_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.IrregularPublishers);
                HelperMethods.ReplaceDocumentText(document, "<UNBAPTIZED_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.UnbaptizedPublishers);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION>", _nwsDataObject.CongregationLanguageUI.Congregation);
                HelperMethods.ReplaceDocumentText(document, "<ELDERS>", _nwsDataObject.CongregationLanguageUI.Elders);
                HelperMethods.ReplaceDocumentText(document, "<MINISTERIAL_SERVANTS>", _nwsDataObject.CongregationLanguageUI.MinisterialServants);
                HelperMethods.ReplaceDocumentText(document, "<BAPTIZED>", _nwsDataObject.CongregationLanguageUI.Baptized);
                // The DISFELLOWSHIPPED placeholder takes the Removed label, which matches the
                // Removed flag on persons that the count further below filters on.
                HelperMethods.ReplaceDocumentText(document, "<DISFELLOWSHIPPED>", _nwsDataObject.CongregationLanguageUI.Removed);
                HelperMethods.ReplaceDocumentText(document, "<NEW_INACTIVE>", _nwsDataObject.CongregationLanguageUI.NewInactivePublishers);
                HelperMethods.ReplaceDocumentText(document, "<REACTIVATED>", _nwsDataObject.CongregationLanguageUI.ReactivatedPublishers);

                HelperMethods.ReplaceDocumentText(document, "<FS_GROUPS>", _nwsDataObject.CongregationLanguageUI.FieldServiceGroups);

                HelperMethods.ReplaceDocumentText(document, "<MEETING_ATTENDANCE>", _nwsDataObject.CongregationLanguageUI.MeetingAttendance);
                // The composite labels are built as "meeting label (qualifier label)", so each of
                // the six meeting placeholders gets a distinct caption from only four translated
                // words.
                HelperMethods.ReplaceDocumentText(document, "<MIDWEEK_MEETING_IN_PERSON>", _nwsDataObject.CongregationLanguageUI.MidweekMeeting + " (" + _nwsDataObject.CongregationLanguageUI.InPerson + ")");
                HelperMethods.ReplaceDocumentText(document, "<MIDWEEK_MEETING_ONLINE>", _nwsDataObject.CongregationLanguageUI.MidweekMeeting + " (" + _nwsDataObject.CongregationLanguageUI.Online + ")");
                HelperMethods.ReplaceDocumentText(document, "<MIDWEEK_MEETING_TOTAL>", _nwsDataObject.CongregationLanguageUI.MidweekMeeting + " (" + _nwsDataObject.CongregationLanguageUI.Total + ")");
                HelperMethods.ReplaceDocumentText(document, "<WEEKEND_MEETING_IN_PERSON>", _nwsDataObject.CongregationLanguageUI.WeekendMeeting + " (" + _nwsDataObject.CongregationLanguageUI.InPerson + ")");
                HelperMethods.ReplaceDocumentText(document, "<WEEKEND_MEETING_ONLINE>", _nwsDataObject.CongregationLanguageUI.WeekendMeeting + " (" + _nwsDataObject.CongregationLanguageUI.Online + ")");
                HelperMethods.ReplaceDocumentText(document, "<WEEKEND_MEETING_TOTAL>", _nwsDataObject.CongregationLanguageUI.WeekendMeeting + " (" + _nwsDataObject.CongregationLanguageUI.Total + ")");
                HelperMethods.ReplaceDocumentText(document, "<IN_PERSON>", _nwsDataObject.CongregationLanguageUI.InPerson);
                HelperMethods.ReplaceDocumentText(document, "<ONLINE>", _nwsDataObject.CongregationLanguageUI.Online);
                HelperMethods.ReplaceDocumentText(document, "<FIELD_SERVICE>", _nwsDataObject.CongregationLanguageUI.FieldService);

                HelperMethods.ReplaceDocumentText(document, "<AUXILIARY_PIONEERS>", _nwsDataObject.CongregationLanguageUI.AuxiliaryPioneers);
                HelperMethods.ReplaceDocumentText(document, "<REGULAR_PIONEERS>", _nwsDataObject.CongregationLanguageUI.RegularPioneers);
                HelperMethods.ReplaceDocumentText(document, "<SPECIAL_PIONEERS>", _nwsDataObject.CongregationLanguageUI.SpecialPioneers);

                // The printed stamp uses the clock at the moment the report is generated,
                // formatted with the user's DateFormat setting and not with the selected month.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));
                #endregion Setup Word Document & String Variables

                // The first stage, label replacement, is complete.
                _nwsDataObject.WaitingProgressPercent += largeChunk;

                #region Publisher Summary
                // Get sections and table from document
                Table mytable1 = document.Sections[0].Tables[1] as Table;

                // Looks up the selected month's report. If no report has exactly this date,
                // FirstOrDefault yields null, the property access throws, and the whole method
                // ends in the catch block and returns false. Every later "current month" lookup on
                // this collection has the same requirement.
                double ActivePublishersCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).ActivePublishersCount;
                // The active average skips months whose active count is 0. The Any guard is needed
                // because Average over an empty sequence throws. If every month in the window is
                // zero, the value stays 0.
                double ActivePublishersThreeMonth = 0;
                // The 3-month window has an exclusive lower bound three months back. For a
                // selected April 1, January 1 is excluded, so reports dated February 1, March 1
                // and April 1 are included.
                if (_nwsDataObject.CongregationFieldServiceReports.Any(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth && x.ActivePublishersCount != 0))
                {
                    ActivePublishersThreeMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date && x.ActivePublishersCount != 0).Average(x => x.ActivePublishersCount);
                }
                // For a selected April 1, the 6-month bound is October 1 exclusive, so November
                // through April are averaged, leaving out any month with zero active publishers.
                double ActivePublishersSixMonth = 0;
                if (_nwsDataObject.CongregationFieldServiceReports.Any(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth && x.ActivePublishersCount != 0))
                {
                    ActivePublishersSixMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date && x.ActivePublishersCount != 0).Average(x => x.ActivePublishersCount);
                }
                // For a selected April 1, the 12-month bound is the previous April 1 exclusive,
                // which gives May through April.
                double ActivePublishersTwelveMonth = 0;
                if (_nwsDataObject.CongregationFieldServiceReports.Any(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth && x.ActivePublishersCount != 0))
                {
                    ActivePublishersTwelveMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date && x.ActivePublishersCount != 0).Average(x => x.ActivePublishersCount);
                }

                // Column 1 shows the raw current value. The averages are rounded to whole numbers
                // by "0", so an average of 41.67 prints as "42".
                mytable1.Rows[1].Cells[1].Paragraphs[0].Text = ActivePublishersCount.ToString();
                mytable1.Rows[1].Cells[2].Paragraphs[0].Text = ActivePublishersThreeMonth.ToString("0");
                mytable1.Rows[1].Cells[3].Paragraphs[0].Text = ActivePublishersSixMonth.ToString("0");
                mytable1.Rows[1].Cells[4].Paragraphs[0].Text = ActivePublishersTwelveMonth.ToString("0");

                // Unlike the active figures, these averages include months with zero values and
                // have no Any guard. They cannot be empty once the lookup above has succeeded,
                // because the selected month's own report falls inside every window.
                double InactivePublishersCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).InactivePublishersCount;
                double InactivePublishersThreeMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth).Average(x => x.InactivePublishersCount);
                double InactivePublishersSixMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth).Average(x => x.InactivePublishersCount);
                double InactivePublishersTwelveMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth).Average(x => x.InactivePublishersCount);
                // Shows the inactive count followed by its share of inactive plus active. For
                // example, 3 inactive and 27 active gives 3 / 30 * 100, which prints "3 (10%)".
                // When the sum is 0, the cell is not written and keeps its template content, which
                // avoids a division by zero.
                if (InactivePublishersCount + ActivePublishersCount > 0)
                {
                    mytable1.Rows[2].Cells[1].Paragraphs[0].Text = InactivePublishersCount.ToString() + " (" + ((float)InactivePublishersCount / (InactivePublishersCount + ActivePublishersCount) * 100).ToString("0") + "%)"; ;
                }
                // The window shares mix an inactive average taken over all months with an active
                // average taken only over months with non-zero active counts, so the two averages
                // may cover different sets of months.
                if (InactivePublishersThreeMonth + ActivePublishersThreeMonth > 0)
                {
                    mytable1.Rows[2].Cells[2].Paragraphs[0].Text = InactivePublishersThreeMonth.ToString("0") + " (" + ((float)InactivePublishersThreeMonth / (InactivePublishersThreeMonth + ActivePublishersThreeMonth) * 100).ToString("0") + "%)";
                }
                if (InactivePublishersSixMonth + ActivePublishersSixMonth > 0)
                {
                    mytable1.Rows[2].Cells[3].Paragraphs[0].Text = InactivePublishersSixMonth.ToString("0") + " (" + ((float)InactivePublishersSixMonth / (InactivePublishersSixMonth + ActivePublishersSixMonth) * 100).ToString("0") + "%)";
                }
                if (InactivePublishersTwelveMonth + ActivePublishersTwelveMonth > 0)
                {
                    mytable1.Rows[2].Cells[4].Paragraphs[0].Text = InactivePublishersTwelveMonth.ToString("0") + " (" + ((float)InactivePublishersTwelveMonth / (InactivePublishersTwelveMonth + ActivePublishersTwelveMonth) * 100).ToString("0") + "%)";
                }

                // Irregular figures follow the same pattern as inactive ones. They are averaged
                // over every report in the window, including zero months.
                double IrregularPublishersCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).IrregularPublishersCount;
                double IrregularPublishersThreeMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.IrregularPublishersCount);
                double IrregularPublishersSixMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.IrregularPublishersCount);
                double IrregularPublishersTwelveMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.IrregularPublishersCount);

                // The percentage divides by irregular plus active, not by the whole publisher
                // total. For example, 4 irregular and 36 active prints "4 (10%)". A zero
                // denominator leaves the cell as the template has it.
                if (IrregularPublishersCount + ActivePublishersCount > 0)
                {
                    mytable1.Rows[3].Cells[1].Paragraphs[0].Text = IrregularPublishersCount.ToString() + " (" + ((float)IrregularPublishersCount / (IrregularPublishersCount + ActivePublishersCount) * 100).ToString("0") + "%)";
                }
                if (IrregularPublishersThreeMonth + ActivePublishersThreeMonth > 0)
                {
                    mytable1.Rows[3].Cells[2].Paragraphs[0].Text = IrregularPublishersThreeMonth.ToString("0") + " (" + ((float)IrregularPublishersThreeMonth / (IrregularPublishersThreeMonth + ActivePublishersThreeMonth) * 100).ToString("0") + "%)";
                }
                if (IrregularPublishersSixMonth + ActivePublishersSixMonth > 0)
                {
                    mytable1.Rows[3].Cells[3].Paragraphs[0].Text = IrregularPublishersSixMonth.ToString("0") + " (" + ((float)IrregularPublishersSixMonth / (IrregularPublishersSixMonth + ActivePublishersSixMonth) * 100).ToString("0") + "%)";
                }
                if (IrregularPublishersTwelveMonth + ActivePublishersTwelveMonth > 0)
                {
                    mytable1.Rows[3].Cells[4].Paragraphs[0].Text = IrregularPublishersTwelveMonth.ToString("0") + " (" + ((float)IrregularPublishersTwelveMonth / (IrregularPublishersTwelveMonth + ActivePublishersTwelveMonth) * 100).ToString("0") + "%)";
                }

                // Unbaptized figures are shown without a percentage, so there is no zero guard.
                // Row 4 takes the raw current count and the three rounded averages.
                double UnbaptizedPublishersCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).UnbaptizedPublishersCount;
                double UnbaptizedPublishersThreeMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.UnbaptizedPublishersCount);
                double UnbaptizedPublishersSixMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.UnbaptizedPublishersCount);
                double UnbaptizedPublishersTwelveMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.UnbaptizedPublishersCount);

                mytable1.Rows[4].Cells[1].Paragraphs[0].Text = UnbaptizedPublishersCount.ToString();
                mytable1.Rows[4].Cells[2].Paragraphs[0].Text = UnbaptizedPublishersThreeMonth.ToString("0");
                mytable1.Rows[4].Cells[3].Paragraphs[0].Text = UnbaptizedPublishersSixMonth.ToString("0");
                mytable1.Rows[4].Cells[4].Paragraphs[0].Text = UnbaptizedPublishersTwelveMonth.ToString("0");
                #endregion Publisher Summary

                // The second stage, the publisher table, is complete.
                _nwsDataObject.WaitingProgressPercent += largeChunk;

                #region Publisher Stats Summary
                // Get sections and table from document
                Table mytable2 = document.Sections[0].Tables[2] as Table;

                // This stage fills the second table. Its rows 1 and 2 and its last row are
                // averaged per window, and the rows in between are summed or counted.
                double EldersCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).Elders;
                double EldersThreeMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.Elders);
                double EldersSixMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.Elders);
                double EldersTwelveMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.Elders);

                mytable2.Rows[1].Cells[1].Paragraphs[0].Text = EldersCount.ToString();
                mytable2.Rows[1].Cells[2].Paragraphs[0].Text = EldersThreeMonth.ToString("0");
                mytable2.Rows[1].Cells[3].Paragraphs[0].Text = EldersSixMonth.ToString("0");
                mytable2.Rows[1].Cells[4].Paragraphs[0].Text = EldersTwelveMonth.ToString("0");

                // The MS figures follow the same current-value-plus-rounded-averages pattern as
                // the row above.
                double MSCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).MS;
                double MSThreeMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.MS);
                double MSSixMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.MS);
                double MSTwelveMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.MS);

                mytable2.Rows[2].Cells[1].Paragraphs[0].Text = MSCount.ToString();
                mytable2.Rows[2].Cells[2].Paragraphs[0].Text = MSThreeMonth.ToString("0");
                mytable2.Rows[2].Cells[3].Paragraphs[0].Text = MSSixMonth.ToString("0");
                mytable2.Rows[2].Cells[4].Paragraphs[0].Text = MSTwelveMonth.ToString("0");

                // Baptized figures are summed over each window, not averaged, so the 12-month cell
                // is a yearly total. The summed and counted rows (3 to 6) get a trailing asterisk
                // in columns 2 to 4, which the averaged rows do not.
                int BaptizedCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth).Baptized;
                double BaptizedThreeMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Sum(x => x.Baptized);
                double BaptizedSixMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Sum(x => x.Baptized);
                double BaptizedTwelveMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Sum(x => x.Baptized);

                mytable2.Rows[3].Cells[1].Paragraphs[0].Text = BaptizedCount.ToString();
                mytable2.Rows[3].Cells[2].Paragraphs[0].Text = BaptizedThreeMonth.ToString() + "*";
                mytable2.Rows[3].Cells[3].Paragraphs[0].Text = BaptizedSixMonth.ToString() + "*";
                mytable2.Rows[3].Cells[4].Paragraphs[0].Text = BaptizedTwelveMonth.ToString() + "*";

                // This count comes from PersonsList, not from the monthly reports, so it does not
                // depend on a report existing for each month. A person counts only if Removed is
                // true and DateOfRemoved is set. The current window runs from the selected date up
                // to, but not including, one month later.
                int PublishersDisfellowshippedCount = _nwsDataObject.PersonsList.Where(x => x.Removed == true && x.DateOfRemoved != null && x.DateOfRemoved.Value.Date >= reportUntilMonth.Date && x.DateOfRemoved.Value.Date < reportUntilMonth.Date.AddMonths(1)).Count();
                // This lower bound is inclusive and starts two months back, so the "3 month" count
                // covers the selected month and the two before it. For a selected April 1, it
                // covers Feb 1 to Apr 30, matching the report windows.
                int PublishersDisfellowshippedThreeMonth = _nwsDataObject.PersonsList.Where(x => x.Removed == true && x.DateOfRemoved != null && x.DateOfRemoved.Value.Date >= reportUntilMonth.AddMonths(-2).Date && x.DateOfRemoved.Value.Date < reportUntilMonth.Date.AddMonths(1)).Count();
                // Starting five months back keeps the window at six calendar months. For a
                // selected April 1, it runs from November 1 to April 30. The 12-month count on the
                // next line starts eleven months back, giving May 1 to April 30.
                int PublishersDisfellowshippedSixMonth = _nwsDataObject.PersonsList.Where(x => x.Removed == true && x.DateOfRemoved != null && x.DateOfRemoved.Value.Date >= reportUntilMonth.AddMonths(-5).Date && x.DateOfRemoved.Value.Date < reportUntilMonth.Date.AddMonths(1)).Count();
                int PublishersDisfellowshippedTwelveMonth = _nwsDataObject.PersonsList.Where(x => x.Removed == true && x.DateOfRemoved != null && x.DateOfRemoved.Value.Date >= reportUntilMonth.AddMonths(-11).Date && x.DateOfRemoved.Value.Date < reportUntilMonth.Date.AddMonths(1)).Count();

                mytable2.Rows[4].Cells[1].Paragraphs[0].Text = PublishersDisfellowshippedCount.ToString();
                mytable2.Rows[4].Cells[2].Paragraphs[0].Text = PublishersDisfellowshippedThreeMonth.ToString() + "*";
                mytable2.Rows[4].Cells[3].Paragraphs[0].Text = PublishersDisfellowshippedSixMonth.ToString() + "*";
                mytable2.Rows[4].Cells[4].Paragraphs[0].Text = PublishersDisfellowshippedTwelveMonth.ToString() + "*";

                // New inactive counts are summed per window and turned into strings at once. The
                // ToString calls when the cells are written change nothing further.
                string NewPubsInactiveCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth).NewInactivePublishersCount.ToString();
                string NewPubsInactiveThreeMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Sum(x => x.NewInactivePublishersCount).ToString();
                string NewPubsInactiveSixMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Sum(x => x.NewInactivePublishersCount).ToString();
                string NewPubsInactiveTwelveMonths = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Sum(x => x.NewInactivePublishersCount).ToString();

                mytable2.Rows[5].Cells[1].Paragraphs[0].Text = NewPubsInactiveCount.ToString();
                mytable2.Rows[5].Cells[2].Paragraphs[0].Text = NewPubsInactiveThreeMonth.ToString() + "*";
                mytable2.Rows[5].Cells[3].Paragraphs[0].Text = NewPubsInactiveSixMonth.ToString() + "*";
                mytable2.Rows[5].Cells[4].Paragraphs[0].Text = NewPubsInactiveTwelveMonths.ToString() + "*";

                // Reactivated counts use the same summed, asterisk-marked layout as the row above,
                // in row 6.
                string PubsReactivatedCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth).ReactivatedPublishersCount.ToString();
                string PubsReactivatedThreeMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Sum(x => x.ReactivatedPublishersCount).ToString();
                string PubsReactivatedSixMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Sum(x => x.ReactivatedPublishersCount).ToString();
                string PubsReactivatedTwelveMonth = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Sum(x => x.ReactivatedPublishersCount).ToString();

                mytable2.Rows[6].Cells[1].Paragraphs[0].Text = PubsReactivatedCount.ToString();
                mytable2.Rows[6].Cells[2].Paragraphs[0].Text = PubsReactivatedThreeMonth.ToString() + "*";
                mytable2.Rows[6].Cells[3].Paragraphs[0].Text = PubsReactivatedSixMonth.ToString() + "*";
                mytable2.Rows[6].Cells[4].Paragraphs[0].Text = PubsReactivatedTwelveMonth.ToString() + "*";

                // Row 7 takes the group count for the selected month as is, and each window's
                // average rounded to a whole number.
                mytable2.Rows[7].Cells[1].Paragraphs[0].Text = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).FSGroups.ToString();
                mytable2.Rows[7].Cells[2].Paragraphs[0].Text = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.FSGroups).ToString("0");
                mytable2.Rows[7].Cells[3].Paragraphs[0].Text = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.FSGroups).ToString("0");
                mytable2.Rows[7].Cells[4].Paragraphs[0].Text = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.FSGroups).ToString("0");

                #endregion

                // The third stage, the second table, is complete.
                _nwsDataObject.WaitingProgressPercent += largeChunk;

                #region Meeting Atendance Summary
                // Get sections and table from document
                Table mytable3 = document.Sections[0].Tables[3] as Table;

                // Attendance comes from a separate collection that also needs a record dated
                // exactly on the selected month, otherwise the property access throws. Null
                // averages count as 0 through the ?? operator.
                double midweek = _nwsDataObject.MeetingAttendanceRecords.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).AverageMidweek ?? 0;
                double midweekinperson = _nwsDataObject.MeetingAttendanceRecords.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).AverageMidweekOnline ?? 0;
                // This variable holds the sum of the two values. Row 3 of the table gets this sum,
                // row 1 gets AverageMidweek and row 2 gets AverageMidweekOnline.
                double midweekonline = midweek + midweekinperson;

                mytable3.Rows[1].Cells[1].Paragraphs[0].Text = midweek.ToString("0.0");
                mytable3.Rows[2].Cells[1].Paragraphs[0].Text = midweekinperson.ToString("0.0");
                mytable3.Rows[3].Cells[1].Paragraphs[0].Text = midweekonline.ToString("0.0");
                // Row 4 holds AverageMidweekOnline's share of the sum. A zero second value prints
                // "0%", which also covers both values being 0 and avoids 0 / 0. A zero first value
                // prints "100%". Otherwise the ratio is computed, so 40 and 10 give 10 / 50 * 100,
                // which prints "20%".
                if (midweekinperson == 0)
                {
                    mytable3.Rows[4].Cells[1].Paragraphs[0].Text = "0%";
                }
                else
                {
                    if (midweek == 0)
                    {
                        mytable3.Rows[4].Cells[1].Paragraphs[0].Text = "100%";
                    }
                    else
                    {
                        mytable3.Rows[4].Cells[1].Paragraphs[0].Text = (midweekinperson / midweekonline * 100).ToString("0") + "%";
                    }
                }

                // The 3-month filter drops only records where both midweek values are 0. With
                // nullable values, null == 0 is false, so a record holding nulls stays in and is
                // averaged as 0. The query is deferred and is run again by Any and by each
                // Average.
                var midweekAttendance = _nwsDataObject.MeetingAttendanceRecords
                    .Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date
                                && x.Date.Date <= reportUntilMonth.Date
                                && !(x.AverageMidweek == 0 && x.AverageMidweekOnline == 0));

                // If no record qualifies, nothing in column 2 is written, and the template's
                // content stays.
                if (midweekAttendance.Any())
                {
                    // The current-month values are already written to the table, so these
                    // variables can be reused here for the window averages.
                    midweek = midweekAttendance.Average(x => x.AverageMidweek ?? 0);
                    midweekinperson = midweekAttendance.Average(x => x.AverageMidweekOnline ?? 0);
                    midweekonline = midweek + midweekinperson;

                    mytable3.Rows[1].Cells[2].Paragraphs[0].Text = midweek.ToString("0.0");
                    mytable3.Rows[2].Cells[2].Paragraphs[0].Text = midweekinperson.ToString("0.0");
                    mytable3.Rows[3].Cells[2].Paragraphs[0].Text = midweekonline.ToString("0.0");
                    if (midweekinperson == 0)
                    {
                        mytable3.Rows[4].Cells[2].Paragraphs[0].Text = "0%";
                    }
                    else
                    {
                        if (midweek == 0)
                        {
                            mytable3.Rows[4].Cells[2].Paragraphs[0].Text = "100%";
                        }
                        else
                        {
                            mytable3.Rows[4].Cells[2].Paragraphs[0].Text = (midweekinperson / midweekonline * 100).ToString("0") + "%";
                        }
                    }
                }

                // The 6-month filter drops every record whose AverageMidweek is exactly 0,
                // whatever its AverageMidweekOnline holds. The 3-month window keeps such a record
                // if the second value is non-zero.
                var midweekAttendance6 = _nwsDataObject.MeetingAttendanceRecords
                    .Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date
                                && x.Date.Date <= reportUntilMonth.Date
                                && !(x.AverageMidweek == 0));

                // An empty 6-month window leaves column 3 as the template has it. The percentage
                // rule is the same as in column 1.
                if (midweekAttendance6.Any())
                {
                    midweek = midweekAttendance6.Average(x => x.AverageMidweek ?? 0);
                    midweekinperson = midweekAttendance6.Average(x => x.AverageMidweekOnline ?? 0);
                    midweekonline = midweek + midweekinperson;

                    mytable3.Rows[1].Cells[3].Paragraphs[0].Text = midweek.ToString("0.0");
                    mytable3.Rows[2].Cells[3].Paragraphs[0].Text = midweekinperson.ToString("0.0");
                    mytable3.Rows[3].Cells[3].Paragraphs[0].Text = midweekonline.ToString("0.0");
                    if (midweekinperson == 0)
                    {
                        mytable3.Rows[4].Cells[3].Paragraphs[0].Text = "0%";
                    }
                    else
                    {
                        if (midweek == 0)
                        {
                            mytable3.Rows[4].Cells[3].Paragraphs[0].Text = "100%";
                        }
                        else
                        {
                            mytable3.Rows[4].Cells[3].Paragraphs[0].Text = (midweekinperson / midweekonline * 100).ToString("0") + "%";
                        }
                    }
                }

                // The 12-month window uses the same AverageMidweek-only filter as the 6-month
                // window, for a span of twelve months ending with the selected one.
                var midweekAttendance12 = _nwsDataObject.MeetingAttendanceRecords
                    .Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date
                                && x.Date.Date <= reportUntilMonth.Date
                                && !(x.AverageMidweek == 0));

                // An empty 12-month window leaves column 4 unwritten.
                if (midweekAttendance12.Any())
                {
                    midweek = midweekAttendance12.Average(x => x.AverageMidweek ?? 0);
                    midweekinperson = midweekAttendance12.Average(x => x.AverageMidweekOnline ?? 0);
                    midweekonline = midweek + midweekinperson;

                    mytable3.Rows[1].Cells[4].Paragraphs[0].Text = midweek.ToString("0.0");
                    mytable3.Rows[2].Cells[4].Paragraphs[0].Text = midweekinperson.ToString("0.0");
                    mytable3.Rows[3].Cells[4].Paragraphs[0].Text = midweekonline.ToString("0.0");
                    if (midweekinperson == 0)
                    {
                        mytable3.Rows[4].Cells[4].Paragraphs[0].Text = "0%";
                    }
                    else
                    {
                        if (midweek == 0)
                        {
                            mytable3.Rows[4].Cells[4].Paragraphs[0].Text = "100%";
                        }
                        else
                        {
                            mytable3.Rows[4].Cells[4].Paragraphs[0].Text = (midweekinperson / midweekonline * 100).ToString("0") + "%";
                        }
                    }
                }

                // The weekend block mirrors the midweek block in rows 5 to 8: row 5 gets
                // AverageWeekend, row 6 AverageWeekendOnline, row 7 their sum and row 8 the share.
                double weekend = _nwsDataObject.MeetingAttendanceRecords.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).AverageWeekend ?? 0;
                double weekendinperson = _nwsDataObject.MeetingAttendanceRecords.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).AverageWeekendOnline ?? 0;
                double weekendonline = weekend + weekendinperson;

                mytable3.Rows[5].Cells[1].Paragraphs[0].Text = weekend.ToString("0.0");
                mytable3.Rows[6].Cells[1].Paragraphs[0].Text = weekendinperson.ToString("0.0");
                mytable3.Rows[7].Cells[1].Paragraphs[0].Text = weekendonline.ToString("0.0");
                // The share rule is the same as for midweek. A zero second value prints "0%", a
                // zero first value prints "100%", and otherwise the ratio is computed, so 60 and
                // 15 give 15 / 75 * 100, which prints "20%".
                if (weekendinperson == 0)
                {
                    mytable3.Rows[8].Cells[1].Paragraphs[0].Text = "0%";
                }
                else
                {
                    if (weekend == 0)
                    {
                        mytable3.Rows[8].Cells[1].Paragraphs[0].Text = "100%";
                    }
                    else
                    {
                        mytable3.Rows[8].Cells[1].Paragraphs[0].Text = (weekendinperson / weekendonline * 100).ToString("0") + "%";
                    }
                }

                // All three weekend windows filter only on AverageWeekend being 0, including the
                // 3-month one, unlike the midweek 3-month window, which also checks the second
                // value.
                var weekendAttendance = _nwsDataObject.MeetingAttendanceRecords
                    .Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date
                                && x.Date.Date <= reportUntilMonth.Date
                                && !(x.AverageWeekend == 0));

                // With no qualifying weekend record in three months, column 2 of rows 5 to 8 keeps
                // the template content.
                if (weekendAttendance.Any())
                {
                    weekend = weekendAttendance.Average(x => x.AverageWeekend ?? 0);
                    weekendinperson = weekendAttendance.Average(x => x.AverageWeekendOnline ?? 0);
                    weekendonline = weekend + weekendinperson;

                    mytable3.Rows[5].Cells[2].Paragraphs[0].Text = weekend.ToString("0.0");
                    mytable3.Rows[6].Cells[2].Paragraphs[0].Text = weekendinperson.ToString("0.0");
                    mytable3.Rows[7].Cells[2].Paragraphs[0].Text = weekendonline.ToString("0.0");
                    if (weekendinperson == 0)
                    {
                        mytable3.Rows[8].Cells[2].Paragraphs[0].Text = "0%";
                    }
                    else
                    {
                        if (weekend == 0)
                        {
                            mytable3.Rows[8].Cells[2].Paragraphs[0].Text = "100%";
                        }
                        else
                        {
                            mytable3.Rows[8].Cells[2].Paragraphs[0].Text = (weekendinperson / weekendonline * 100).ToString("0") + "%";
                        }
                    }
                }

                // The 6-month weekend window uses the same rule, ending with the selected month.
                var weekendAttendance6 = _nwsDataObject.MeetingAttendanceRecords
                    .Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date
                                && x.Date.Date <= reportUntilMonth.Date
                                && !(x.AverageWeekend == 0));

                if (weekendAttendance6.Any())
                {
                    weekend = weekendAttendance6.Average(x => x.AverageWeekend ?? 0);
                    weekendinperson = weekendAttendance6.Average(x => x.AverageWeekendOnline ?? 0);
                    weekendonline = weekend + weekendinperson;

                    mytable3.Rows[5].Cells[3].Paragraphs[0].Text = weekend.ToString("0.0");
                    mytable3.Rows[6].Cells[3].Paragraphs[0].Text = weekendinperson.ToString("0.0");
                    mytable3.Rows[7].Cells[3].Paragraphs[0].Text = weekendonline.ToString("0.0");
                    if (weekendinperson == 0)
                    {
                        mytable3.Rows[8].Cells[3].Paragraphs[0].Text = "0%";
                    }
                    else
                    {
                        if (weekend == 0)
                        {
                            mytable3.Rows[8].Cells[3].Paragraphs[0].Text = "100%";
                        }
                        else
                        {
                            mytable3.Rows[8].Cells[3].Paragraphs[0].Text = (weekendinperson / weekendonline * 100).ToString("0") + "%";
                        }
                    }
                }


                // The 12-month weekend window uses the same rule. Its results go to column 4.
                var weekendAttendance12 = _nwsDataObject.MeetingAttendanceRecords
                    .Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date
                                && x.Date.Date <= reportUntilMonth.Date
                                && !(x.AverageWeekend == 0));

                if (weekendAttendance12.Any())
                {
                    weekend = weekendAttendance12.Average(x => x.AverageWeekend ?? 0);
                    weekendinperson = weekendAttendance12.Average(x => x.AverageWeekendOnline ?? 0);
                    weekendonline = weekend + weekendinperson;

                    mytable3.Rows[5].Cells[4].Paragraphs[0].Text = weekend.ToString("0.0");
                    mytable3.Rows[6].Cells[4].Paragraphs[0].Text = weekendinperson.ToString("0.0");
                    mytable3.Rows[7].Cells[4].Paragraphs[0].Text = weekendonline.ToString("0.0");
                    if (weekendinperson == 0)
                    {
                        mytable3.Rows[8].Cells[4].Paragraphs[0].Text = "0%";
                    }
                    else
                    {
                        if (weekend == 0)
                        {
                            mytable3.Rows[8].Cells[4].Paragraphs[0].Text = "100%";
                        }
                        else
                        {
                            mytable3.Rows[8].Cells[4].Paragraphs[0].Text = (weekendinperson / weekendonline * 100).ToString("0") + "%";
                        }
                    }
                }

                #endregion Meeting Atendance Summary

                // The fourth stage, attendance, is complete.
                _nwsDataObject.WaitingProgressPercent += largeChunk;

                #region Field Service Summary
                // Get sections and table from document
                Table mytable4 = document.Sections[0].Tables[4] as Table;

                // The fourth table's rows average every report in the window, including months
                // whose count is 0, and round the result to whole numbers. Column 1 again needs
                // the selected month's report.
                int FSP_Rm = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).PublishersCount;
                double FSP_q3 = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.PublishersCount);
                double FSP_q6 = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.PublishersCount);
                double FSP_q12 = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.PublishersCount);

                mytable4.Rows[1].Cells[1].Paragraphs[0].Text = FSP_Rm.ToString();
                mytable4.Rows[1].Cells[2].Paragraphs[0].Text = FSP_q3.ToString("0");
                mytable4.Rows[1].Cells[3].Paragraphs[0].Text = FSP_q6.ToString("0");
                mytable4.Rows[1].Cells[4].Paragraphs[0].Text = FSP_q12.ToString("0");

                // Row 2 uses the same layout, with AuxiliaryPioneersCount.
                int FSP1_Rm = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).AuxiliaryPioneersCount;
                double FSP1_q3 = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersCount);
                double FSP1_q6 = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersCount);
                double FSP1_q12 = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersCount);

                mytable4.Rows[2].Cells[1].Paragraphs[0].Text = FSP1_Rm.ToString();
                mytable4.Rows[2].Cells[2].Paragraphs[0].Text = FSP1_q3.ToString("0");
                mytable4.Rows[2].Cells[3].Paragraphs[0].Text = FSP1_q6.ToString("0");
                mytable4.Rows[2].Cells[4].Paragraphs[0].Text = FSP1_q12.ToString("0");

                // Row 3 uses the same layout, with RegularPioneersCount.
                int FSP2_Rm = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).RegularPioneersCount;
                double FSP2_q3 = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersCount);
                double FSP2_q6 = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersCount);
                double FSP2_q12 = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersCount);

                mytable4.Rows[3].Cells[1].Paragraphs[0].Text = FSP2_Rm.ToString();
                mytable4.Rows[3].Cells[2].Paragraphs[0].Text = FSP2_q3.ToString("0");
                mytable4.Rows[3].Cells[3].Paragraphs[0].Text = FSP2_q6.ToString("0");
                mytable4.Rows[3].Cells[4].Paragraphs[0].Text = FSP2_q12.ToString("0");

                // Row 4 writes the SpecialPioneersCount figures straight into the cells, without
                // keeping them in variables.
                mytable4.Rows[4].Cells[1].Paragraphs[0].Text = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth).SpecialPioneersCount.ToString();
                mytable4.Rows[4].Cells[2].Paragraphs[0].Text = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersCount).ToString("0");
                mytable4.Rows[4].Cells[3].Paragraphs[0].Text = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersCount).ToString("0");
                mytable4.Rows[4].Cells[4].Paragraphs[0].Text = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersCount).ToString("0");
                #endregion

                // The fifth stage, field service, is complete, which is the last progress raise
                // this method makes.
                _nwsDataObject.WaitingProgressPercent += largeChunk;

                // The output format is chosen by exact enum match. A value that none of the four
                // branches handles falls through without writing a file.
                if (fileFormat == ReportFileFormats.Word)
                {
                    document.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    document.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    document.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Only page index 0 is rendered, so a template that runs over several pages
                    // produces a PNG of just its first page.
                    document.SaveToImages(0, Spire.Doc.Documents.ImageType.Png).Save(outputFile, ImageFormat.Png);
                }

                // The document is closed only on this path. Any exception thrown earlier skips
                // straight to the catch block.
                document.Close();

                // Reaching this line means every lookup, table write and save call finished
                // without throwing.
                return true;
            }
            catch (Exception e)
            {
                // Every failure, such as a missing month record, a template with too few tables or
                // rows, or a save error, is reported through the program UI, and the caller gets
                // false.
                HelperMethods.ReportException(e, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
