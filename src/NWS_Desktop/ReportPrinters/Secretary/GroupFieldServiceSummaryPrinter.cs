/*
 * Fills a Word template with a monthly field service summary for one field service group and saves
 * it as Word, PDF, XPS or a PNG image. The constructor keeps the shared NWSDataObject, and
 * SaveSchedule reads its person list, publisher report list, language strings and settings.
 * SaveSchedule first swaps the template's placeholders for labels, then selects the group's
 * people, sums their reports for the selected month and for the three-, six- and twelve-month
 * windows ending at it, and writes the figures into tables 1 to 4 of the first section. All of
 * this runs in one try block, so a failure at any step is reported and becomes a false result.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    public class GroupFieldServiceSummaryPrinter
    {
        /// <summary>
        /// Source of every list, label and setting the report uses; it is read and never changed
        /// here.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        public GroupFieldServiceSummaryPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once the file is written. Any exception, including a missing template
        /// table, row or cell, is passed to ReportException, and the method then returns
        /// false.
        /// </summary>
        public bool SaveSchedule(Month selectedMonth, FieldServiceGroup fieldServiceGroup, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // The template must hold the placeholders below and at least five tables in its
                // first section, because tables 1 to 4 are written by index.
                Document document = new();
                document.LoadFromFile(templateFilePath);
                // The date part of the selected month ends every window. Single-month figures
                // match report dates to it exactly, so a report counts for the month only if its
                // Date equals this value.
                var reportUntilMonth = selectedMonth.Date;

                // Each call replaces one angle-bracket placeholder. The labels come from
                // CongregationLanguageUI, so the printed text follows the congregation language
                // strings.
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.GroupFieldServiceSummary);
                HelperMethods.ReplaceDocumentText(document, "<GROUP>", fieldServiceGroup.Name);
                // "MMMM yyyy" writes the full month name and a four-digit year, with the month
                // name taken from the current culture.
                HelperMethods.ReplaceDocumentText(document, "<THIS_MONTH>", selectedMonth.Date.ToString("MMMM yyyy"));
                HelperMethods.ReplaceDocumentText(document, "<3_MONTH_AVG>", _nwsDataObject.CongregationLanguageUI.ThreeMonthAvg);
                HelperMethods.ReplaceDocumentText(document, "<6_MONTH_AVG>", _nwsDataObject.CongregationLanguageUI.SixMonthAvg);
                HelperMethods.ReplaceDocumentText(document, "<12_MONTH_AVG>", _nwsDataObject.CongregationLanguageUI.TwelveMonthAvg);
                HelperMethods.ReplaceDocumentText(document, "<INCLUDING_APS>", _nwsDataObject.CongregationLanguageUI.IncludingAuxiliaryPioneers);
                HelperMethods.ReplaceDocumentText(document, "<LAST_3_MONTHS>", _nwsDataObject.CongregationLanguageUI.Last3Months);
                HelperMethods.ReplaceDocumentText(document, "<LAST_6_MONTHS>", _nwsDataObject.CongregationLanguageUI.Last6Months);
                HelperMethods.ReplaceDocumentText(document, "<LAST_12_MONTHS>", _nwsDataObject.CongregationLanguageUI.Last12Months);
                HelperMethods.ReplaceDocumentText(document, "<COUNT>", _nwsDataObject.CongregationLanguageUI.Count);
                HelperMethods.ReplaceDocumentText(document, "<HOURS>", _nwsDataObject.CongregationLanguageUI.Hours);
                HelperMethods.ReplaceDocumentText(document, "<BIBLE_STUDIES>", _nwsDataObject.CongregationLanguageUI.BibleStudies);
                HelperMethods.ReplaceDocumentText(document, "<PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.Publishers);
                HelperMethods.ReplaceDocumentText(document, "<REGULAR_PIONEERS>", _nwsDataObject.CongregationLanguageUI.RegularPioneers);
                HelperMethods.ReplaceDocumentText(document, "<AUXILIARY_PIONEERS>", _nwsDataObject.CongregationLanguageUI.AuxiliaryPioneers);
                HelperMethods.ReplaceDocumentText(document, "<TOTAL>", _nwsDataObject.CongregationLanguageUI.Total);
                // The Printed label, a space, and the current local time in the format from
                // Settings.DateFormat.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Active persons in this group whose Privilege is not No and whose PioneerStatus
                // is RegularPioneer or AuxiliaryPioneer. Where is deferred, so every Count and Any
                // below runs this filter over PersonsListHere again.
                var publishersInGroup =
                    _nwsDataObject.PersonsListHere.Where(x => x.FieldServiceGroupID == fieldServiceGroup.ID && x.Privilege != Privilege.No && (x.PioneerStatus == PioneerStatusTypes.RegularPioneer || x.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer) && x.Active);

                //Summary of Publishers Field Service
                var table = document.Sections[0].Tables[1] as Table;
                // This count goes into row 1, and it is also the divisor for the per-person
                // figures in row 2.
                var numberOfPublishers = publishersInGroup.Count();
                table.Rows[1].Cells[1].Paragraphs[0].Text = numberOfPublishers.ToString();
                var hours = _nwsDataObject.PublisherReportsList.Where(x => x.Date == reportUntilMonth.Date && publishersInGroup.Any(y => y.PersonID == x.PersonID)).Sum(x => x.BibleStudies).GetValueOrDefault();
                // The window keeps dates after the end minus three months, up to and including the
                // end, so month-dated reports for the end month and the two before it fall inside.
                // The sum is divided by the window length in months: a sum of 30 gives 10.
                var hoursThreeMonths = _nwsDataObject.PublisherReportsList.Where(x => x.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date && publishersInGroup.Any(y => y.PersonID == x.PersonID)).Sum(x => x.BibleStudies).GetValueOrDefault() / 3;
                var hoursSixMonths = _nwsDataObject.PublisherReportsList.Where(x => x.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date && publishersInGroup.Any(y => y.PersonID == x.PersonID)).Sum(x => x.BibleStudies).GetValueOrDefault() / 6;
                var hoursTwelveMonths = _nwsDataObject.PublisherReportsList.Where(x => x.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date && publishersInGroup.Any(y => y.PersonID == x.PersonID)).Sum(x => x.BibleStudies).GetValueOrDefault() / 12;
                // With nobody counted, the row 2 cells keep their template text. Without this
                // check, float division by zero would print Infinity or NaN, not throw.
                if (numberOfPublishers != 0)
                {
                    // Each cell reads "total (per person)", with the per-person value rounded to
                    // one decimal: 7 over 2 people gives "7 (3.5)". Cells 1 to 4 hold the month,
                    // then the 3-, 6- and 12-month windows. The window cells use the "0" format
                    // for their first figure.
                    table.Rows[2].Cells[1].Paragraphs[0].Text = hours + " (" + ((float)hours / numberOfPublishers).ToString("0.0") + ")";
                    table.Rows[2].Cells[2].Paragraphs[0].Text = hoursThreeMonths.ToString("0") + " (" + ((float)hoursThreeMonths / numberOfPublishers).ToString("0.0") + ")";
                    table.Rows[2].Cells[3].Paragraphs[0].Text = hoursSixMonths.ToString("0") + " (" + ((float)hoursSixMonths / numberOfPublishers).ToString("0.0") + ")";
                    table.Rows[2].Cells[4].Paragraphs[0].Text = hoursTwelveMonths.ToString("0") + " (" + ((float)hoursTwelveMonths / numberOfPublishers).ToString("0.0") + ")";
                }

                //Summary of Auxiliary Pioneers Field Service
                table = document.Sections[0].Tables[2] as Table;
                // A person counts if their status is AuxiliaryPioneer, or if they have a report in
                // the window with AP set. Any counts each person once, so someone with AP reports
                // in two of the last three months adds 1 to the three-month column.
                var numberAux = publishersInGroup.Count(x => x.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || _nwsDataObject.PublisherReportsList.Any(y => y.Date == reportUntilMonth.Date && y.PersonID == x.PersonID && y.AP));
                var numberAuxThreeMonths = publishersInGroup.Count(x => x.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || _nwsDataObject.PublisherReportsList.Any(y => y.Date > reportUntilMonth.AddMonths(-3).Date && y.Date.Date <= reportUntilMonth.Date && y.PersonID == x.PersonID && y.AP));
                var numberAuxSixMonths = publishersInGroup.Count(x => x.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || _nwsDataObject.PublisherReportsList.Any(y => y.Date > reportUntilMonth.AddMonths(-6).Date && y.Date.Date <= reportUntilMonth.Date && y.PersonID == x.PersonID && y.AP));
                var numberAuxTwelveMonths = publishersInGroup.Count(x => x.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || _nwsDataObject.PublisherReportsList.Any(y => y.Date > reportUntilMonth.AddMonths(-12).Date && y.Date.Date <= reportUntilMonth.Date && y.PersonID == x.PersonID && y.AP));
                table.Rows[1].Cells[1].Paragraphs[0].Text = numberAux.ToString();
                table.Rows[1].Cells[2].Paragraphs[0].Text = numberAuxThreeMonths.ToString();
                table.Rows[1].Cells[3].Paragraphs[0].Text = numberAuxSixMonths.ToString();
                table.Rows[1].Cells[4].Paragraphs[0].Text = numberAuxTwelveMonths.ToString();

                //Summary of Regular Pioneers Field Service
                var regularPioneersInGroup = _nwsDataObject.PersonsListHere.Where(x => x.FieldServiceGroupID == fieldServiceGroup.ID && x.PioneerStatus == PioneerStatusTypes.RegularPioneer);
                // Table 3 takes the count in row 1, hours in row 2 and Bible studies in row 3.
                table = document.Sections[0].Tables[3] as Table;
                var numberRegPioneers = regularPioneersInGroup.Count();
                table.Rows[1].Cells[1].Paragraphs[0].Text = numberRegPioneers.ToString();
                // The same windows as above, each divided by its length in months, but persons are
                // matched on their ID property.
                var RPHours = _nwsDataObject.PublisherReportsList.Where(x => x.Date == reportUntilMonth.Date && regularPioneersInGroup.Any(y => y.ID == x.PersonID)).Sum(x => x.Hours).GetValueOrDefault();
                var RPHoursThreeMonths = _nwsDataObject.PublisherReportsList.Where(x => x.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date && regularPioneersInGroup.Any(y => y.ID == x.PersonID)).Sum(x => x.Hours).GetValueOrDefault() / 3;
                var RPHoursSixMonths = _nwsDataObject.PublisherReportsList.Where(x => x.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date && regularPioneersInGroup.Any(y => y.ID == x.PersonID)).Sum(x => x.Hours).GetValueOrDefault() / 6;
                var RPHoursTwelveMonths = _nwsDataObject.PublisherReportsList.Where(x => x.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date && regularPioneersInGroup.Any(y => y.ID == x.PersonID)).Sum(x => x.Hours).GetValueOrDefault() / 12;
                // Skipping these cells when the count is zero keeps Infinity or NaN out of the
                // per-person figures.
                if (numberRegPioneers != 0)
                {
                    table.Rows[2].Cells[1].Paragraphs[0].Text = RPHours + " (" + ((float)RPHours / numberRegPioneers).ToString("0.0") + ")";
                    table.Rows[2].Cells[2].Paragraphs[0].Text = RPHoursThreeMonths.ToString("0") + " (" + ((float)RPHoursThreeMonths / numberRegPioneers).ToString("0.0") + ")";
                    table.Rows[2].Cells[3].Paragraphs[0].Text = RPHoursSixMonths.ToString("0") + " (" + ((float)RPHoursSixMonths / numberRegPioneers).ToString("0.0") + ")";
                    table.Rows[2].Cells[4].Paragraphs[0].Text = RPHoursTwelveMonths.ToString("0") + " (" + ((float)RPHoursTwelveMonths / numberRegPioneers).ToString("0.0") + ")";
                }

                // Bible studies for the same regular pioneers and windows. They go to row 3 of
                // table 3 under the same zero check.
                var RPBibleStudies =_nwsDataObject.PublisherReportsList.Where(x => x.Date == reportUntilMonth.Date && regularPioneersInGroup.Any(y => y.ID == x.PersonID)).Sum(x => x.BibleStudies).GetValueOrDefault();
                var RPBibleStudiesThreeMonths = _nwsDataObject.PublisherReportsList.Where(x => x.Date > reportUntilMonth.AddMonths(-3).Date && x.Date.Date <= reportUntilMonth.Date && regularPioneersInGroup.Any(y => y.ID == x.PersonID)).Sum(x => x.BibleStudies).GetValueOrDefault() / 3;
                var RPBibleStudiesSixMonths = _nwsDataObject.PublisherReportsList.Where(x => x.Date > reportUntilMonth.AddMonths(-6).Date && x.Date.Date <= reportUntilMonth.Date && regularPioneersInGroup.Any(y => y.ID == x.PersonID)).Sum(x => x.BibleStudies).GetValueOrDefault() / 6;
                var RPBibleStudiesTwelveMonths = _nwsDataObject.PublisherReportsList.Where(x => x.Date > reportUntilMonth.AddMonths(-12).Date && x.Date.Date <= reportUntilMonth.Date && regularPioneersInGroup.Any(y => y.ID == x.PersonID)).Sum(x => x.BibleStudies).GetValueOrDefault() / 12;
                if (numberRegPioneers != 0)
                {
                    table.Rows[3].Cells[1].Paragraphs[0].Text = RPBibleStudies + " (" + ((float)RPBibleStudies / numberRegPioneers).ToString("0.0") + ")";
                    table.Rows[3].Cells[2].Paragraphs[0].Text = RPBibleStudiesThreeMonths.ToString("0") + " (" + ((float)RPBibleStudiesThreeMonths / numberRegPioneers).ToString("0.0") + ")";
                    table.Rows[3].Cells[3].Paragraphs[0].Text = RPBibleStudiesSixMonths.ToString("0") + " (" + ((float)RPBibleStudiesSixMonths / numberRegPioneers).ToString("0.0") + ")";
                    table.Rows[3].Cells[4].Paragraphs[0].Text = RPBibleStudiesTwelveMonths.ToString("0") + " (" + ((float)RPBibleStudiesTwelveMonths / numberRegPioneers).ToString("0.0") + ")";
                }

                //Summary of Total Field Service
                //Number
                var totalNumber = (publishersInGroup.Count() + regularPioneersInGroup.Count());
                // Table 4 row 1 holds the sum of the two counts above, which is also the divisor
                // for the per-person figures in row 2.
                table = document.Sections[0].Tables[4] as Table;
                table.Rows[1].Cells[1].Paragraphs[0].Text = totalNumber.ToString();

                var totalHours = hours + RPBibleStudies;
                var totalHoursThreeMonths = hoursThreeMonths + RPBibleStudiesThreeMonths;
                var totalHoursSixMonths = hoursSixMonths + RPBibleStudiesSixMonths;
                var totalHoursTwelveMonths = hoursTwelveMonths + RPBibleStudiesTwelveMonths;

                // If both groups are empty, row 2 of table 4 keeps its template text.
                if (totalNumber != 0)
                {
                    table.Rows[2].Cells[1].Paragraphs[0].Text = totalHours + " (" + ((float)totalHours / totalNumber).ToString("0.0") + ")";
                    table.Rows[2].Cells[2].Paragraphs[0].Text = totalHoursThreeMonths.ToString("0") + " (" + ((float)totalHoursThreeMonths / totalNumber).ToString("0.0") + ")";
                    table.Rows[2].Cells[3].Paragraphs[0].Text = totalHoursSixMonths.ToString("0") + " (" + ((float)totalHoursSixMonths / totalNumber).ToString("0.0") + ")";
                    table.Rows[2].Cells[4].Paragraphs[0].Text = totalHoursTwelveMonths.ToString("0") + " (" + ((float)totalHoursTwelveMonths / totalNumber).ToString("0.0") + ")";
                }

                // Maps the chosen ReportFileFormats value to a Spire.Doc save call. The path in
                // outputFile is used as given.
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
                    // SaveToImages with page index 0 renders only the first page as a bitmap,
                    // which is then written to outputFile in PNG format.
                    var images = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    images.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }

                // Close runs only after a successful save, just before the true result.
                document.Close();
                return true;
            }
            catch (Exception e)
            {
                // The exception goes to ReportException along with ProgramUI. Callers learn of the
                // failure only through the false return value.
                HelperMethods.ReportException(e, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
