/*
 * Fills a Word template with a congregation's monthly field-service summary and saves the result
 * as Word, PDF, XPS or a PNG image. The one public method loads the template and replaces text
 * placeholders with the congregation name, localized labels and dates. It then writes numbers into
 * five statistics tables: a current-month figure followed by 3-, 6- and 12-month averages, all
 * taken from the report list of the shared data object. An optional chart picture goes into a
 * sixth table, and any exception is handed to the program's exception reporter instead of
 * propagating.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    /// <summary>
    /// Keeps no state besides the data object it is given, so separate SaveSchedule calls do not
    /// affect each other, and each call reads whatever that object holds at that moment.
    /// </summary>
    class CongregationFieldServiceSummaryPrinter
    {
        /// <summary>
        /// Supplies everything the report reads: the congregation name, the localized label
        /// strings, the date-format setting, the monthly report list, and the ProgramUI passed
        /// along when an exception is reported.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// The reference is stored without a null check, so a bad argument only shows up once
        /// SaveSchedule starts reading from it.
        /// </summary>
        public CongregationFieldServiceSummaryPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }
        /// <summary>
        /// Returns true when the fill and save reach the end, and false after any exception has
        /// been passed to ReportException. bibleStudiesChart must not be null, since its
        /// Length is read. The template is loaded fresh on every call, so nothing carries over
        /// between runs.
        /// </summary>
        public bool SaveSchedule(Month selectedMonth, byte[] bibleStudiesChart, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            // Everything runs inside this try: the template load, every lookup and average, the
            // table cell indexing and the save. A missing template, a month with no report, an
            // empty window or a template with too few tables or cells all end in the catch below.
            try
            {
                // A new Document is built on every call, so placeholders replaced in one run are
                // present again in the next.
                Document doc = new Document();
                doc.LoadFromFile(templateFilePath);

                // Used both as the key for the current-month lookup and as the inclusive end of
                // every averaging window; every comparison reads .Date, so any time-of-day part is
                // ignored on both sides.
                DateTime reportUntilMonth = selectedMonth.Date;

                // Each placeholder tag is passed to the helper together with its replacement text;
                // most of the replacements that follow are localized labels taken from
                // CongregationLanguageUI.
                HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.CongregationFieldServiceSummary);
                // "MMMM yyyy" gives the full month name and a four-digit year under the current
                // culture, while the next line writes the same date as a numeric year-month with
                // "yyyy-MM".
                HelperMethods.ReplaceDocumentText(doc, "<PERIOD>", selectedMonth.Date.ToString("MMMM yyyy"));
                HelperMethods.ReplaceDocumentText(doc, "<THIS_MONTH>", reportUntilMonth.ToString("yyyy-MM"));
                HelperMethods.ReplaceDocumentText(doc, "<3_MONTH_AVG>", _nwsDataObject.CongregationLanguageUI.ThreeMonthAvg);
                HelperMethods.ReplaceDocumentText(doc, "<6_MONTH_AVG>", _nwsDataObject.CongregationLanguageUI.SixMonthAvg);
                HelperMethods.ReplaceDocumentText(doc, "<12_MONTH_AVG>", _nwsDataObject.CongregationLanguageUI.TwelveMonthAvg);
                HelperMethods.ReplaceDocumentText(doc, "<AVERAGE_PER_PERSON>", _nwsDataObject.CongregationLanguageUI.AveragePerPerson);
                HelperMethods.ReplaceDocumentText(doc, "<SHARED_IN_MINISTRY>", _nwsDataObject.CongregationLanguageUI.SharedInMinistry);
                HelperMethods.ReplaceDocumentText(doc, "<HOURS>", _nwsDataObject.CongregationLanguageUI.Hours);
                HelperMethods.ReplaceDocumentText(doc, "<BIBLE_STUDIES>", _nwsDataObject.CongregationLanguageUI.BibleStudies);
                HelperMethods.ReplaceDocumentText(doc, "<PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.Publishers);
                HelperMethods.ReplaceDocumentText(doc, "<AUXILIARY_PIONEERS>", _nwsDataObject.CongregationLanguageUI.AuxiliaryPioneers);
                HelperMethods.ReplaceDocumentText(doc, "<REGULAR_PIONEERS>", _nwsDataObject.CongregationLanguageUI.RegularPioneers);
                HelperMethods.ReplaceDocumentText(doc, "<SPECIAL_PIONEERS_AND_FIELD_MISSIONARIES>", _nwsDataObject.CongregationLanguageUI.SpecialPioneersAndFieldMissionaries);
                HelperMethods.ReplaceDocumentText(doc, "<TOTAL>", _nwsDataObject.CongregationLanguageUI.Total);
                // The stamp joins the localized "printed" word with the current local time,
                // formatted by the user's date-format setting rather than a fixed pattern.
                HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", $"{_nwsDataObject.CongregationLanguageUI.Printed} {DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat)}");
                // Tables are picked by fixed index in the first section, starting at index 1, so
                // the table at index 0 is left exactly as the template has it. In every statistics
                // table, column 1 gets the current month and columns 2 to 4 get the 3-, 6- and
                // 12-month figures, leaving column 0 to the template's row labels.
                Table table0 = doc.Sections[0].Tables[1] as Table;
                // Finds the report whose date falls on the same day as the selected month's date.
                // If no report matches, FirstOrDefault returns null and reading the property
                // throws, which sends the whole run to the catch. Every current-month lookup below
                // behaves the same way.
                int publishersCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).PublishersCount;
                // The window keeps reports dated strictly after the date three months back and up
                // to the selected date. When reports sit on the same day of each month, that means
                // the selected month and the two before it; the report exactly three months back
                // is excluded by the strict comparison. Average divides by the number of reports
                // actually found, so a window holding only two reports averages over two, and a
                // window with none throws InvalidOperationException.
                double publishersCount3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.PublishersCount);
                // The same window rule over six months, and on the next line over twelve; both
                // include the selected month.
                double publishersCount6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.PublishersCount);
                double publishersCount12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.PublishersCount);

                (table0.Rows[1].Cells[1].Paragraphs[0] as Paragraph).Text = publishersCount.ToString();
                (table0.Rows[1].Cells[2].Paragraphs[0] as Paragraph).Text = publishersCount3Month.ToString("0");
                (table0.Rows[1].Cells[3].Paragraphs[0] as Paragraph).Text = publishersCount6Month.ToString("0");
                (table0.Rows[1].Cells[4].Paragraphs[0] as Paragraph).Text = publishersCount12Month.ToString("0");

                // Current-month Bible studies for publishers, followed by its three window
                // averages, all feeding row 2 of the same table.
                int publishersBibleStudies = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).PublishersBibleStudies;
                double publishersBibleStudies3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.PublishersBibleStudies);
                double publishersBibleStudies6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.PublishersBibleStudies);
                double publishersBibleStudies12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.PublishersBibleStudies);

                // The row 2 cell is written only when the matching count is nonzero, so no
                // division by zero can put "NaN" or "∞" into the text; a skipped cell keeps
                // whatever the template holds there. The text reads "studies (studies per
                // publisher)": for example, 30 studies and 60 publishers give "30 (0.5)". The
                // float cast keeps 30/60 from truncating to 0 under integer division.
                if (publishersCount != 0)
                {
                    (table0.Rows[2].Cells[1].Paragraphs[0] as Paragraph).Text = $"{publishersBibleStudies} ({(publishersBibleStudies / (float)publishersCount).ToString("0.0")})";
                }
                // Here the guard tests an average, which is nonzero as soon as any report in the
                // window has a nonzero count. Both averages are printed rounded to whole numbers,
                // but the ratio uses the unrounded values: averages of 31.4 studies and 62.8
                // publishers give "31 (0.5)".
                if (publishersCount3Month != 0)
                {
                    (table0.Rows[2].Cells[2].Paragraphs[0] as Paragraph).Text = $"{publishersBibleStudies3Month.ToString("0")} ({(publishersBibleStudies3Month / (float)publishersCount3Month).ToString("0.0")})";
                }
                // The six-month column follows the same pattern as the three-month column above,
                // writing to column 3, and the twelve-month column below writes to column 4.
                if (publishersCount6Month != 0)
                {
                    (table0.Rows[2].Cells[3].Paragraphs[0] as Paragraph).Text = $"{publishersBibleStudies6Month.ToString("0")} ({(publishersBibleStudies6Month / (float)publishersCount6Month).ToString("0.0")})";
                }
                if (publishersCount12Month != 0)
                {
                    (table0.Rows[2].Cells[4].Paragraphs[0] as Paragraph).Text = $"{publishersBibleStudies12Month.ToString("0")} ({(publishersBibleStudies12Month / (float)publishersCount12Month).ToString("0.0")})";
                }

                // Auxiliary pioneers fill three rows instead of two: head counts in row 1, hours
                // in row 2, and Bible studies in row 3. Both later rows are guarded by the same
                // count values.
                Table table1 = doc.Sections[0].Tables[2] as Table;
                // Rows 1 of every table are written without a zero check, so a zero count still
                // prints "0"; only the ratio rows are skipped.
                int auxiliaryPioneersCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).AuxiliaryPioneersCount;
                double auxiliaryPioneersCount3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersCount);
                double auxiliaryPioneersCount6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersCount);
                double auxiliaryPioneersCount12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersCount);

                (table1.Rows[1].Cells[1].Paragraphs[0] as Paragraph).Text = auxiliaryPioneersCount.ToString();
                (table1.Rows[1].Cells[2].Paragraphs[0] as Paragraph).Text = auxiliaryPioneersCount3Month.ToString("0");
                (table1.Rows[1].Cells[3].Paragraphs[0] as Paragraph).Text = auxiliaryPioneersCount6Month.ToString("0");
                (table1.Rows[1].Cells[4].Paragraphs[0] as Paragraph).Text = auxiliaryPioneersCount12Month.ToString("0");

                // Hours are floats, and Average over floats returns a float, so these stay single
                // precision. The current-month hours go into the text with default float
                // formatting (12.5 prints as "12.5"), while the window averages are rounded to
                // whole hours with "0".
                float auxiliaryPioneersHours = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).AuxiliaryPioneersHours;
                float auxiliaryPioneersHours3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersHours);
                float auxiliaryPioneersHours6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersHours);
                float auxiliaryPioneersHours12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersHours);

                // Example: 150 hours reported by 3 auxiliary pioneers gives "150 (50.0)", the
                // figure in parentheses being hours per pioneer with one decimal.
                if (auxiliaryPioneersCount != 0)
                {
                    (table1.Rows[2].Cells[1].Paragraphs[0] as Paragraph).Text = $"{auxiliaryPioneersHours} ({(auxiliaryPioneersHours / (float)auxiliaryPioneersCount).ToString("0.0")})";
                }
                // Uses the three-month average count both as the guard and as the divisor, so the
                // ratio is average hours divided by average head count rather than an average of
                // the monthly ratios.
                if (auxiliaryPioneersCount3Month != 0)
                {
                    (table1.Rows[2].Cells[2].Paragraphs[0] as Paragraph).Text = $"{auxiliaryPioneersHours3Month.ToString("0")} ({(auxiliaryPioneersHours3Month / (float)auxiliaryPioneersCount3Month).ToString("0.0")})";
                }
                if (auxiliaryPioneersCount6Month != 0)
                {
                    (table1.Rows[2].Cells[3].Paragraphs[0] as Paragraph).Text = $"{auxiliaryPioneersHours6Month.ToString("0")} ({(auxiliaryPioneersHours6Month / (float)auxiliaryPioneersCount6Month).ToString("0.0")})";
                }
                if (auxiliaryPioneersCount12Month != 0)
                {
                    (table1.Rows[2].Cells[4].Paragraphs[0] as Paragraph).Text = $"{auxiliaryPioneersHours12Month.ToString("0")} ({(auxiliaryPioneersHours12Month / (float)auxiliaryPioneersCount12Month).ToString("0.0")})";
                }

                // Bible studies for auxiliary pioneers go into row 3, using the same current-month
                // lookup and the same three windows as the hours above.
                int auxiliaryPioneersBibleStudies = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).AuxiliaryPioneersBibleStudies;
                double auxiliaryPioneersBibleStudies3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersBibleStudies);
                double auxiliaryPioneersBibleStudies6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersBibleStudies);
                double auxiliaryPioneersBibleStudies12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.AuxiliaryPioneersBibleStudies);

                // Row 3 uses the same count guard as row 2, so if the current month has no
                // auxiliary pioneers, both of its cells stay as they are in the template.
                if (auxiliaryPioneersCount != 0)
                {
                    (table1.Rows[3].Cells[1].Paragraphs[0] as Paragraph).Text = $"{auxiliaryPioneersBibleStudies} ({(auxiliaryPioneersBibleStudies / (float)auxiliaryPioneersCount).ToString("0.0")})";
                }
                if (auxiliaryPioneersCount3Month != 0)
                {
                    (table1.Rows[3].Cells[2].Paragraphs[0] as Paragraph).Text = $"{auxiliaryPioneersBibleStudies3Month.ToString("0")} ({(auxiliaryPioneersBibleStudies3Month / (float)auxiliaryPioneersCount3Month).ToString("0.0")})";
                }
                if (auxiliaryPioneersCount6Month != 0)
                {
                    (table1.Rows[3].Cells[3].Paragraphs[0] as Paragraph).Text = $"{auxiliaryPioneersBibleStudies6Month.ToString("0")} ({(auxiliaryPioneersBibleStudies6Month / (float)auxiliaryPioneersCount6Month).ToString("0.0")})";
                }
                if (auxiliaryPioneersCount12Month != 0)
                {
                    (table1.Rows[3].Cells[4].Paragraphs[0] as Paragraph).Text = $"{auxiliaryPioneersBibleStudies12Month.ToString("0")} ({(auxiliaryPioneersBibleStudies12Month / (float)auxiliaryPioneersCount12Month).ToString("0.0")})";
                }

                // Regular pioneers use the same three-row layout as the auxiliary-pioneer table:
                // counts in row 1, hours in row 2, Bible studies in row 3.
                Table table2 = doc.Sections[0].Tables[3] as Table;
                int regularPioneersCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).RegularPioneersCount;
                double regularPioneersCount3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersCount);
                double regularPioneersCount6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersCount);
                double regularPioneersCount12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersCount);

                (table2.Rows[1].Cells[1].Paragraphs[0] as Paragraph).Text = regularPioneersCount.ToString();
                (table2.Rows[1].Cells[2].Paragraphs[0] as Paragraph).Text = regularPioneersCount3Month.ToString("0");
                (table2.Rows[1].Cells[3].Paragraphs[0] as Paragraph).Text = regularPioneersCount6Month.ToString("0");
                (table2.Rows[1].Cells[4].Paragraphs[0] as Paragraph).Text = regularPioneersCount12Month.ToString("0");

                // Current-month hours are printed unformatted in row 2, as with the
                // auxiliary-pioneer hours.
                float regularPioneersHours = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).RegularPioneersHours;
                float regularPioneersHours3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersHours);
                float regularPioneersHours6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersHours);
                float regularPioneersHours12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersHours);

                // There is no float cast here, but the hours are already a float, so float divided
                // by int still gives a fractional result: 130 hours over 2 pioneers prints "130
                // (65.0)".
                if (regularPioneersCount != 0)
                {
                    (table2.Rows[2].Cells[1].Paragraphs[0] as Paragraph).Text = $"{regularPioneersHours} ({(regularPioneersHours / regularPioneersCount).ToString("0.0")})";
                }
                if (regularPioneersCount3Month != 0)
                {
                    (table2.Rows[2].Cells[2].Paragraphs[0] as Paragraph).Text = $"{regularPioneersHours3Month.ToString("0")} ({(regularPioneersHours3Month / (float)regularPioneersCount3Month).ToString("0.0")})";
                }
                if (regularPioneersCount6Month != 0)
                {
                    (table2.Rows[2].Cells[3].Paragraphs[0] as Paragraph).Text = $"{regularPioneersHours6Month.ToString("0")} ({(regularPioneersHours6Month / (float)regularPioneersCount6Month).ToString("0.0")})";
                }
                if (regularPioneersCount12Month != 0)
                {
                    (table2.Rows[2].Cells[4].Paragraphs[0] as Paragraph).Text = $"{regularPioneersHours12Month.ToString("0")} ({(regularPioneersHours12Month / (float)regularPioneersCount12Month).ToString("0.0")})";
                }

                // Bible-study figures for regular pioneers, placed in row 3 with the count guards
                // used for row 2.
                int regularPioneersBibleStudies = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).RegularPioneersBibleStudies;
                double regularPioneersBibleStudies3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersBibleStudies);
                double regularPioneersBibleStudies6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersBibleStudies);
                double regularPioneersBibleStudies12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.RegularPioneersBibleStudies);

                if (regularPioneersCount != 0)
                {
                    (table2.Rows[3].Cells[1].Paragraphs[0] as Paragraph).Text = $"{regularPioneersBibleStudies} ({(regularPioneersBibleStudies / (float)regularPioneersCount).ToString("0.0")})";
                }
                if (regularPioneersCount3Month != 0)
                {
                    (table2.Rows[3].Cells[2].Paragraphs[0] as Paragraph).Text = $"{regularPioneersBibleStudies3Month.ToString("0")} ({(regularPioneersBibleStudies3Month / (float)regularPioneersCount3Month).ToString("0.0")})";
                }
                if (regularPioneersCount6Month != 0)
                {
                    (table2.Rows[3].Cells[3].Paragraphs[0] as Paragraph).Text = $"{regularPioneersBibleStudies6Month.ToString("0")} ({(regularPioneersBibleStudies6Month / (float)regularPioneersCount6Month).ToString("0.0")})";
                }
                if (regularPioneersCount12Month != 0)
                {
                    (table2.Rows[3].Cells[4].Paragraphs[0] as Paragraph).Text = $"{regularPioneersBibleStudies12Month.ToString("0")} ({(regularPioneersBibleStudies12Month / (float)regularPioneersCount12Month).ToString("0.0")})";
                }

                // This table merges two groups into one line. The current-month count adds two
                // fields of the same month's report, and that report is looked up once for each
                // field.
                Table table3 = doc.Sections[0].Tables[4] as Table;
                int specialPioneersAndFieldMissionariesCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).SpecialPioneersCount + _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).FieldMissionariesCount;
                // The two fields are added per report before averaging, which gives the same value
                // as adding the two separate averages over the same window.
                double specialPioneersAndFieldMissionariesCount3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersCount + x.FieldMissionariesCount);
                double specialPioneersAndFieldMissionariesCount6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersCount + x.FieldMissionariesCount);
                double specialPioneersAndFieldMissionariesCount12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersCount + x.FieldMissionariesCount);

                (table3.Rows[1].Cells[1].Paragraphs[0] as Paragraph).Text = specialPioneersAndFieldMissionariesCount.ToString();
                (table3.Rows[1].Cells[2].Paragraphs[0] as Paragraph).Text = specialPioneersAndFieldMissionariesCount3Month.ToString("0");
                (table3.Rows[1].Cells[3].Paragraphs[0] as Paragraph).Text = specialPioneersAndFieldMissionariesCount6Month.ToString("0");
                (table3.Rows[1].Cells[4].Paragraphs[0] as Paragraph).Text = specialPioneersAndFieldMissionariesCount12Month.ToString("0");

                // Hours for both groups are added the same way; the sum stays a float, so
                // fractional hours carry through to the printed text.
                float specialPioneersAndFieldMissionariesHours = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).SpecialPioneersHours + _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).FieldMissionariesHours;
                float specialPioneersAndFieldMissionariesHours3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersHours + x.FieldMissionariesHours);
                float specialPioneersAndFieldMissionariesHours6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersHours + x.FieldMissionariesHours);
                float specialPioneersAndFieldMissionariesHours12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersHours + x.FieldMissionariesHours);

                // Float hours divided by the int count needs no cast. For example, 100 plus 60
                // hours from 2 people prints "160 (80.0)".
                if (specialPioneersAndFieldMissionariesCount != 0)
                {
                    (table3.Rows[2].Cells[1].Paragraphs[0] as Paragraph).Text = $"{specialPioneersAndFieldMissionariesHours} ({(specialPioneersAndFieldMissionariesHours / specialPioneersAndFieldMissionariesCount).ToString("0.0")})";
                }
                if (specialPioneersAndFieldMissionariesCount3Month != 0)
                {
                    (table3.Rows[2].Cells[2].Paragraphs[0] as Paragraph).Text = $"{specialPioneersAndFieldMissionariesHours3Month.ToString("0")} ({(specialPioneersAndFieldMissionariesHours3Month / (float)specialPioneersAndFieldMissionariesCount3Month).ToString("0.0")})";
                }
                if (specialPioneersAndFieldMissionariesCount6Month != 0)
                {
                    (table3.Rows[2].Cells[3].Paragraphs[0] as Paragraph).Text = $"{specialPioneersAndFieldMissionariesHours6Month.ToString("0")} ({(specialPioneersAndFieldMissionariesHours6Month / (float)specialPioneersAndFieldMissionariesCount6Month).ToString("0.0")})";
                }
                if (specialPioneersAndFieldMissionariesCount12Month != 0)
                {
                    (table3.Rows[2].Cells[4].Paragraphs[0] as Paragraph).Text = $"{specialPioneersAndFieldMissionariesHours12Month.ToString("0")} ({(specialPioneersAndFieldMissionariesHours12Month / (float)specialPioneersAndFieldMissionariesCount12Month).ToString("0.0")})";
                }

                // Bible studies for both groups are added per report and placed in row 3 of the
                // same table.
                int specialPioneersAndFieldMissionariesBibleStudies = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).SpecialPioneersBibleStudies + _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).FieldMissionariesBibleStudies;
                double specialPioneersAndFieldMissionariesBibleStudies3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersBibleStudies + x.FieldMissionariesBibleStudies);
                double specialPioneersAndFieldMissionariesBibleStudies6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersBibleStudies + x.FieldMissionariesBibleStudies);
                double specialPioneersAndFieldMissionariesBibleStudies12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.SpecialPioneersBibleStudies + x.FieldMissionariesBibleStudies);

                // Row 3 uses the combined count guards, so one group with a nonzero count is
                // enough for the cell to be written.
                if (specialPioneersAndFieldMissionariesCount != 0)
                {
                    (table3.Rows[3].Cells[1].Paragraphs[0] as Paragraph).Text = $"{specialPioneersAndFieldMissionariesBibleStudies} ({(specialPioneersAndFieldMissionariesBibleStudies / (float)specialPioneersAndFieldMissionariesCount).ToString("0.0")})";
                }
                if (specialPioneersAndFieldMissionariesCount3Month != 0)
                {
                    (table3.Rows[3].Cells[2].Paragraphs[0] as Paragraph).Text = $"{specialPioneersAndFieldMissionariesBibleStudies3Month.ToString("0")} ({(specialPioneersAndFieldMissionariesBibleStudies3Month / (float)specialPioneersAndFieldMissionariesCount3Month).ToString("0.0")})";
                }
                if (specialPioneersAndFieldMissionariesCount6Month != 0)
                {
                    (table3.Rows[3].Cells[3].Paragraphs[0] as Paragraph).Text = $"{specialPioneersAndFieldMissionariesBibleStudies6Month.ToString("0")} ({(specialPioneersAndFieldMissionariesBibleStudies6Month / (float)specialPioneersAndFieldMissionariesCount6Month).ToString("0.0")})";
                }
                if (specialPioneersAndFieldMissionariesCount12Month != 0)
                {
                    (table3.Rows[3].Cells[4].Paragraphs[0] as Paragraph).Text = $"{specialPioneersAndFieldMissionariesBibleStudies12Month.ToString("0")} ({(specialPioneersAndFieldMissionariesBibleStudies12Month / (float)specialPioneersAndFieldMissionariesCount12Month).ToString("0.0")})";
                }

                // Totals are read from each report's own TotalCount and TotalBibleStudies fields,
                // not added up from the tables above, so they match those tables only if the
                // stored reports agree.
                Table table4 = doc.Sections[0].Tables[5] as Table;
                int totalCount = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).TotalCount;
                double totalCount3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.TotalCount);
                double totalCount6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.TotalCount);
                double totalCount12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.TotalCount);

                (table4.Rows[1].Cells[1].Paragraphs[0] as Paragraph).Text = totalCount.ToString();
                (table4.Rows[1].Cells[2].Paragraphs[0] as Paragraph).Text = totalCount3Month.ToString("0");
                (table4.Rows[1].Cells[3].Paragraphs[0] as Paragraph).Text = totalCount6Month.ToString("0");
                (table4.Rows[1].Cells[4].Paragraphs[0] as Paragraph).Text = totalCount12Month.ToString("0");

                // The totals table has only two rows, counts and Bible studies, and no hours row.
                int totalBibleStudies = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == reportUntilMonth.Date).TotalBibleStudies;
                double totalBibleStudies3Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.TotalBibleStudies);
                double totalBibleStudies6Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.TotalBibleStudies);
                double totalBibleStudies12Month = _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date).Average(x => x.TotalBibleStudies);

                // The ratio is total Bible studies per counted person with one decimal: 45 studies
                // over 90 people prints "45 (0.5)".
                if (totalCount != 0)
                {
                    (table4.Rows[2].Cells[1].Paragraphs[0] as Paragraph).Text = $"{totalBibleStudies} ({(totalBibleStudies / (float)totalCount).ToString("0.0")})";
                }
                if (totalCount3Month != 0)
                {
                    (table4.Rows[2].Cells[2].Paragraphs[0] as Paragraph).Text = $"{totalBibleStudies3Month.ToString("0")} ({(totalBibleStudies3Month / (float)totalCount3Month).ToString("0.0")})";
                }
                if (totalCount6Month != 0)
                {
                    (table4.Rows[2].Cells[3].Paragraphs[0] as Paragraph).Text = $"{totalBibleStudies6Month.ToString("0")} ({(totalBibleStudies6Month / (float)totalCount6Month).ToString("0.0")})";
                }
                if (totalCount12Month != 0)
                {
                    (table4.Rows[2].Cells[4].Paragraphs[0] as Paragraph).Text = $"{totalBibleStudies12Month.ToString("0")} ({(totalBibleStudies12Month / (float)totalCount12Month).ToString("0.0")})";
                }

                // The chart table is fetched before the branch, so a template lacking a table at
                // index 6 fails even when no chart is supplied.
                Table table5 = doc.Sections[0].Tables[6] as Table;
                // An empty byte array means no chart: the heading placeholder is blanked and no
                // picture is added.
                if (bibleStudiesChart.Length > 0)
                {
                    // The heading is built from the localized "Bible studies" and "graph" words,
                    // joined by the localized space character. The bytes are then decoded as an
                    // image and appended to the first paragraph of the chart table's first cell.
                    HelperMethods.ReplaceDocumentText(doc, "<BIBLE_STUDIES_GRAPH>", $"{_nwsDataObject.CongregationLanguageUI.BibleStudies}{_nwsDataObject.CongregationLanguageUI.SPACECHAR}{_nwsDataObject.CongregationLanguageUI.Graph}");
                    (table5.Rows[0].Cells[0].Paragraphs[0] as Paragraph).AppendPicture(Image.FromStream(new MemoryStream(bibleStudiesChart)));
                }
                else
                {
                    // Replacing the tag with an empty string keeps the raw placeholder text from
                    // appearing in the output when there is no chart.
                    HelperMethods.ReplaceDocumentText(doc, "<BIBLE_STUDIES_GRAPH>", "");
                }

                // Only the four listed formats write a file. Any other value skips saving, yet the
                // method still closes the document and returns true.
                if (fileFormat == ReportFileFormats.Word)
                {
                    // The Word choice is saved in the Docx format.
                    doc.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    doc.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    doc.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // SaveToImages renders page index 0 only, and that image is written as PNG, so
                    // any later pages of the report are left out of image output.
                    doc.SaveToImages(0, ImageType.Metafile).Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }
                // Close runs only on this path, after a save that completed without throwing.
                doc.Close();

                // Reaching this point means every placeholder, table and save step completed
                // without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // The exception goes to the shared reporting helper together with ProgramUI; how
                // it is shown to the user is up to that helper.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                // The caller receives only false, with no sign of which step failed.
                return false;
            }
        }
    }
}
