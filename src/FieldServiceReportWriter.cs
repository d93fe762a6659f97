/*
 * Fills a Word template with a field service summary for one group and one month, then saves it as
 * Word, PDF, RTF or a PNG image. FieldServiceReportWriter keeps the CongregationDataViewModel it
 * is given, and each ExportReport call reads that model's people, publisher reports, UI labels and
 * settings. ExportReport loads the template and swaps PAR.* placeholders for localized labels. It
 * then writes counts, Bible study totals and hours for 1, 3, 6 and 12 months into tables 1 to 4 of
 * the first section. Any exception goes to HelperMethods.ReportException and makes the call return
 * false.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Linq;

public sealed class FieldServiceReportWriter
{
    /// <summary>
    /// Gives every export its persons, publisher reports, UI labels, settings and the UI handle
    /// used for error reporting; it is only read, never replaced.
    /// </summary>
    private readonly CongregationDataViewModel Parent;
    public FieldServiceReportWriter(CongregationDataViewModel parent)
    {
        this.Parent = parent;
    }
    /// <summary>
    /// docPath is the template to load and filePath the output target; the template is loaded fresh
    /// from disk on each call, so repeated exports do not see earlier replacements.
    /// </summary>
    public bool ExportReport(SelectableItem2 selectedMonth, FieldServiceGroup fieldServiceGroup, string docPath, string filePath, ExportFormat fileExportType)
    {
        try
        {
            Document docInUse = new Document();
            docInUse.LoadFromFile(docPath);

            // Every report filter below compares against this date, so the selected month's Date
            // value decides which reports count as "this month".
            DateTime ReportDate = selectedMonth.Date;



            // Replace text in Word
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.NAME", Parent.Congregation.Name);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.GROUP FIELD SERVICE SUMMARY", Parent.CongregationLanguageUI.GroupFieldServiceSummary);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.GROUP NAME", fieldServiceGroup.Name);
            // Uses the current culture, so the month name follows the machine's language settings.
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.Month", selectedMonth.Date.ToString("MMMM yyyy"));
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.3month", Parent.CongregationLanguageUI.ThreeMonthAvg);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.6month", Parent.CongregationLanguageUI.SixMonthAvg);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.12month", Parent.CongregationLanguageUI.TwelveMonthAvg);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.IncludingAuxiliaryPioneers", Parent.CongregationLanguageUI.IncludingAuxiliaryPioneers);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.Last3Months", Parent.CongregationLanguageUI.Last3Months);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.Last6Months", Parent.CongregationLanguageUI.Last6Months);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.Last12Months", Parent.CongregationLanguageUI.Last12Months);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.Count", Parent.CongregationLanguageUI.Count);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.Hours", Parent.CongregationLanguageUI.Hours);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.BibleStudies", Parent.CongregationLanguageUI.BibleStudies);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.Publishers", Parent.CongregationLanguageUI.Publishers);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.RegularPioneers", Parent.CongregationLanguageUI.RegularPioneers);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.AuxiliaryPioneers", Parent.CongregationLanguageUI.AuxiliaryPioneers);
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.Total", Parent.CongregationLanguageUI.Total);
            // The timestamp is the export moment, formatted with the user's configured DateFormat.
            HelperMethods.ReplaceDocumentText(docInUse, "PAR.PrintedAt", Parent.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(Parent.Settings.DateFormat));


            // publishers
            var publishers = Parent.PersonsListHere.Where(a => a.FieldServiceGroupID == fieldServiceGroup.ID && a.Privilege != Privilege.No && (a.PioneerStatus == PioneerStatusTypes.No || a.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer) && a.Active);
            // monthly
            var tables = (docInUse.Sections[0].Tables[1] as Table);
            // publishers is a deferred query over people in this group with a privilege other than
            // No, pioneer status No or AuxiliaryPioneer, and Active set; each Count() or Any() on
            // it runs the filter again over PersonsListHere.
            tables.Rows[1].Cells[1].Paragraphs[0].Text = publishers.Count().ToString();
            // Only reports whose Date equals ReportDate.Date exactly are summed; a null sum
            // becomes 0.
            int monthly = Parent.PublisherReportsList.Where(a => a.Date == ReportDate.Date && publishers.Any(person => person.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.BibleStudies) ?? 0;
            // The window keeps reports dated after ReportDate minus three months up to ReportDate;
            // if reports share ReportDate's day, that is the selected month and the two before it.
            // Integer division truncates, so 10 studies give 3.
            int _3mo = (Parent.PublisherReportsList.Where(a => a.Date > ReportDate.AddMonths(-3).Date && a.Date.Date <= ReportDate.Date && publishers.Any(p => p.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.BibleStudies) ?? 0) / 3;
            int _6mo = (Parent.PublisherReportsList.Where(a => a.Date > ReportDate.AddMonths(-6).Date && a.Date.Date <= ReportDate.Date && publishers.Any(p => p.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.BibleStudies) ?? 0) / 6;
            int _12mo = (Parent.PublisherReportsList.Where(a => a.Date > ReportDate.AddMonths(-12).Date && a.Date.Date <= ReportDate.Date && publishers.Any(p => p.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.BibleStudies) ?? 0) / 12;
            // Cached once here for the per-person averages and the zero check that follows.
            int publishersCount = publishers.Count();
            // When the group has no publishers the row 2 cells are left as the template had them,
            // which also avoids dividing by zero.
            if (publishersCount != 0)
            {
                // For example, 7 studies among 4 publishers print as "7 (1.75/person)".
                tables.Rows[2].Cells[1].Paragraphs[0].Text = monthly.ToString() + " (" + ((float)monthly / (float)publishersCount).ToString("0.00") + "/person)";
                // The "#" format prints nothing for zero, so a zero average shows only the
                // per-person part in parentheses.
                tables.Rows[2].Cells[2].Paragraphs[0].Text = _3mo.ToString("#") + " (" + ((float)_3mo / (float)publishersCount).ToString("0.00") + "/person)";
                tables.Rows[2].Cells[3].Paragraphs[0].Text = _6mo.ToString("#") + " (" + ((float)_6mo / (float)publishersCount).ToString("0.00") + "/person)";
                tables.Rows[2].Cells[4].Paragraphs[0].Text = _12mo.ToString("#") + " (" + ((float)_12mo / (float)publishersCount).ToString("0.00") + "/person)";
            }

            // APs
            tables = (docInUse.Sections[0].Tables[2] as Table);
            // A publisher counts once if their status is AuxiliaryPioneer or they have any
            // AP-flagged report in the window, so someone with several AP months still adds 1.
            int auxiliaryMonthly = publishers.Count(person => person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || Parent.PublisherReportsList.Any(a => a.Date == ReportDate.Date && person.MatchesPersonIDOrID(a.PersonID) && a.AP));
            int auxiliary3mo = publishers.Count(person => person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || Parent.PublisherReportsList.Any(a => a.Date > ReportDate.AddMonths(-3).Date && a.Date.Date <= ReportDate.Date && person.MatchesPersonIDOrID(a.PersonID) && a.AP));
            int auxiliary6mo = publishers.Count(person => person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || Parent.PublisherReportsList.Any(a => a.Date > ReportDate.AddMonths(-6).Date && a.Date.Date <= ReportDate.Date && person.MatchesPersonIDOrID(a.PersonID) && a.AP));
            int auxiliary12mo = publishers.Count(person => person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || Parent.PublisherReportsList.Any(a => a.Date > ReportDate.AddMonths(-12).Date && a.Date.Date <= ReportDate.Date && person.MatchesPersonIDOrID(a.PersonID) && a.AP));
            // Row 1 of table 2 holds the monthly, 3-, 6- and 12-month auxiliary counts in cells 1
            // to 4.
            tables.Rows[1].Cells[1].Paragraphs[0].Text = auxiliaryMonthly.ToString();
            tables.Rows[1].Cells[2].Paragraphs[0].Text = auxiliary3mo.ToString();
            tables.Rows[1].Cells[3].Paragraphs[0].Text = auxiliary6mo.ToString();
            tables.Rows[1].Cells[4].Paragraphs[0].Text = auxiliary12mo.ToString();

            // regular pioneers
            var POs = Parent.PersonsListHere.Where(a => a.FieldServiceGroupID == fieldServiceGroup.ID && a.PioneerStatus == PioneerStatusTypes.RegularPioneer);
            tables = (docInUse.Sections[0].Tables[3] as Table);
            // POs takes everyone in the group with RegularPioneer status, without the Active or
            // Privilege checks used for publishers, so the two sets never overlap.
            int POsCount = POs.Count();
            tables.Rows[1].Cells[1].Paragraphs[0].Text = POsCount.ToString();

            // hours
            float monthly2 = Parent.PublisherReportsList.Where(a => a.Date == ReportDate.Date && POs.Any(person => person.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.Hours) ?? 0f;
            // Hours are float and divided by 3.0f, so unlike the study averages they keep their
            // fraction: 100 hours over three months gives 33.3.
            float _3mo2 = (Parent.PublisherReportsList.Where(a => a.Date > ReportDate.AddMonths(-3).Date && a.Date.Date <= ReportDate.Date && POs.Any(p => p.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.Hours) ?? 0f) / 3.0f;
            float _6mo2 = (Parent.PublisherReportsList.Where(a => a.Date > ReportDate.AddMonths(-6).Date && a.Date.Date <= ReportDate.Date && POs.Any(p => p.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.Hours) ?? 0f) / 6.0f;
            float _12mo2 = (Parent.PublisherReportsList.Where(a => a.Date > ReportDate.AddMonths(-12).Date && a.Date.Date <= ReportDate.Date && POs.Any(p => p.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.Hours) ?? 0f) / 12.0f;
            // Without regular pioneers both rows 2 and 3 of table 3 keep their template content.
            if (POsCount != 0)
            {
                // The monthly hours use default float formatting, while the averages use one
                // decimal place.
                tables.Rows[2].Cells[1].Paragraphs[0].Text = monthly2.ToString() + " (" + (monthly2 / POsCount).ToString("0.00") + "/person)";
                tables.Rows[2].Cells[2].Paragraphs[0].Text = _3mo2.ToString("0.0") + " (" + (_3mo2 / POsCount).ToString("0.00") + "/person)";
                tables.Rows[2].Cells[3].Paragraphs[0].Text = _6mo2.ToString("0.0") + " (" + (_6mo2 / POsCount).ToString("0.00") + "/person)";
                tables.Rows[2].Cells[4].Paragraphs[0].Text = _12mo2.ToString("0.0") + " (" + (_12mo2 / POsCount).ToString("0.00") + "/person)";
            }

            // BS
            int monthlyTotalBS = Parent.PublisherReportsList.Where(a => a.Date == ReportDate.Date && POs.Any(person => person.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.BibleStudies) ?? 0;
            // Same truncated integer averaging as the publisher studies, restricted to the regular
            // pioneers' reports.
            int _3moTotalBS = (Parent.PublisherReportsList.Where(a => a.Date > ReportDate.AddMonths(-3).Date && a.Date.Date <= ReportDate.Date && POs.Any(p => p.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.BibleStudies) ?? 0) / 3;
            int _6moTotalBS = (Parent.PublisherReportsList.Where(a => a.Date > ReportDate.AddMonths(-6).Date && a.Date.Date <= ReportDate.Date && POs.Any(p => p.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.BibleStudies) ?? 0) / 6;
            int _12moTotalBS = (Parent.PublisherReportsList.Where(a => a.Date > ReportDate.AddMonths(-12).Date && a.Date.Date <= ReportDate.Date && POs.Any(p => p.MatchesPersonIDOrID(a.PersonID))).Sum(a => a.BibleStudies) ?? 0) / 12;
            // Same zero check as for hours, guarding the per-pioneer division in row 3.
            if (POsCount != 0)
            {
                tables.Rows[3].Cells[1].Paragraphs[0].Text = monthlyTotalBS.ToString() + " (" + ((float)monthlyTotalBS / (float)POsCount).ToString("0.00") + "/person)";
                tables.Rows[3].Cells[2].Paragraphs[0].Text = _3moTotalBS.ToString("#") + " (" + ((float)_3moTotalBS / (float)POsCount).ToString("0.00") + "/person)";
                tables.Rows[3].Cells[3].Paragraphs[0].Text = _6moTotalBS.ToString("#") + " (" + ((float)_6moTotalBS / (float)POsCount).ToString("0.00") + "/person)";
                tables.Rows[3].Cells[4].Paragraphs[0].Text = _12moTotalBS.ToString("#") + " (" + ((float)_12moTotalBS / (float)POsCount).ToString("0.00") + "/person)";
            }


            // total
            tables = (docInUse.Sections[0].Tables[4] as Table);
            // Both queries are evaluated again here; since their filters exclude each other, the
            // sum counts no person twice.
            int totalCount = publishers.Count() + POs.Count();
            tables.Rows[1].Cells[1].Paragraphs[0].Text = totalCount.ToString();
            // The multi-month totals add the already truncated averages, so they can be lower than
            // truncating the combined sum: 2 + 2 from sums of 8 and 8 gives 4, whereas 16 / 3
            // gives 5.
            int totalMonthlyBible = monthly + monthlyTotalBS;
            int total3moBS = _3mo + _3moTotalBS;
            int total6moBS = _6mo + _6moTotalBS;
            int total12moBS = _12mo + _12moTotalBS;
            // Skipped only when the group has neither publishers nor regular pioneers.
            if (totalCount != 0)
            {
                tables.Rows[2].Cells[1].Paragraphs[0].Text = totalMonthlyBible.ToString() + " (" + ((float)totalMonthlyBible / (float)totalCount).ToString("0.00") + "/person)";
                tables.Rows[2].Cells[2].Paragraphs[0].Text = total3moBS.ToString("#") + " (" + ((float)total3moBS / (float)totalCount).ToString("0.00") + "/person)";
                tables.Rows[2].Cells[3].Paragraphs[0].Text = total6moBS.ToString("#") + " (" + ((float)total6moBS / (float)totalCount).ToString("0.00") + "/person)";
                tables.Rows[2].Cells[4].Paragraphs[0].Text = total12moBS.ToString("#") + " (" + ((float)total12moBS / (float)totalCount).ToString("0.00") + "/person)";

            }



            // save it baby!
            if (fileExportType == ExportFormat.Word)
            {
                // The chosen format decides the writer; the path's extension is not checked
                // against it.
                docInUse.SaveToFile(filePath, FileFormat.Docx);
            }
            else if (fileExportType == ExportFormat.PDF)
            {
                docInUse.SaveToFile(filePath, FileFormat.PDF);
            }
            else if (fileExportType == ExportFormat.RTF)
            {
                docInUse.SaveToFile(filePath, FileFormat.Rtf);
            }
            else if (fileExportType == ExportFormat.Image)
            {
                // Only page 0 is rendered, so the image shows just the first page of a multi-page
                // report.
                var image = docInUse.SaveToImages(0, ImageType.Bitmap);
                image.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);

            }
            // Runs only on success; an exception thrown earlier skips it and goes straight to the
            // catch.
            docInUse.Close();

            return true;
        }

        catch (Exception ex)
        {
            // Errors are reported through the parent's UI and not rethrown, so callers learn of
            // failure only from the false result.
            HelperMethods.ReportException(ex, Parent.ProgramUI);
            return false;
        }
    }
}
