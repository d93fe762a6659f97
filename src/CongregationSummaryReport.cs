/*
 * Builds a congregation summary for a chosen month by filling a Word template through Spire.Doc,
 * then saves it as Word, PDF, XPS or a PNG image. The class keeps one view model. ExportReport
 * reads field service reports, person records, meeting attendance records and localized labels
 * from it. The method first finds the submitted report for the chosen date and swaps brace
 * placeholders for labels. It then fills four template tables by position, putting the chosen
 * month's values beside rolling 3, 6 and 12 month averages or sums, and raises the view model's
 * progress value between stages before saving and closing the document. A missing report shows a
 * dialog on the UI thread, an exception goes to the helper's reporter, and both paths return
 * false.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Spire.Doc;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using listSortDirection = System.ComponentModel.ListSortDirection;
using documentObjectModel = Spire.Doc.Documents;
using System.Windows.Markup;
using System.Windows.Controls;

/// <summary>
/// Holds no state beyond the view model, and each ExportReport call builds a new Document from the
/// template, so nothing from one export carries into the next.
/// </summary>
internal sealed class CongregationSummaryReport
{
    /// <summary>
    /// Source of every figure and label, and the target of the progress updates; it is set once in
    /// the constructor.
    /// </summary>
    private readonly CongregationDataViewModel us;
    /// <summary>
    /// Only stores the view model; nothing is read from it until ExportReport runs.
    /// </summary>
    public CongregationSummaryReport(CongregationDataViewModel u)
    {
        us = u;
    }

    /// <summary>
    /// Returns true after the save step and false when cfr is null, when no submitted report exists
    /// for its date, or when any step throws. The template's first section must hold at least five
    /// tables laid out as indexed below, because every cell is reached by table, row and column
    /// number.
    /// </summary>
    public bool ExportReport(SelectableItem2 cfr, string templatePath, string outputPath, ExportFormat format)
    {
        try
        {
            // A null selection ends the export before the progress value is touched.
            if (cfr == null)
                return false;

            // Every window below ends at this date. Reports are matched on the calendar day, so
            // the time part of cfr.Date has no effect on which report becomes LatestReport.
            DateTime LatestDate = cfr.Date;

            // Only submitted reports on the same calendar day qualify. If several exist, the one
            // with the newest Timestamp supplies the selected-month column in every table.
            CongregationFieldServiceReport LatestReport = us.CongregationFieldServiceReports.Where(r => r.Date.Date == LatestDate.Date && r.Submitted).OrderByDescending(r => r.Timestamp).FirstOrDefault();
            if (LatestReport == null)
            {
                // Dispatcher.Invoke runs the dialog on the UI thread and waits until it closes, so
                // the warning can be raised even when the export runs on another thread.
                Application.Current.Dispatcher.Invoke(new Action(NoLatestReportWarningAction));
                return false;
            }

            // Progress restarts at 0 for each export and grows by one fixed step after each filled
            // stage.
            us.WaitingProgressPercent = 0;

            // One step is 100 / 6, about 16.67 percentage points.
            double WaitingProgressPercentIncrement = 100d / 6;

            Spire.Doc.Document doc = new Spire.Doc.Document();
            // The template is loaded again on every call. Any cell that a guarded branch below
            // skips therefore keeps the template's own text instead of a value from an earlier
            // export.
            doc.LoadFromFile(templatePath);

            // Each placeholder is replaced either with the congregation name or with a label from
            // the view model's language strings, so the printed headings follow those strings
            // rather than fixed text in the template.
            HelperMethods.ReplaceDocumentText(doc, "{CongregationName}", us.Congregation.Name);

            HelperMethods.ReplaceDocumentText(doc, "{CongregationSummary}", us.CongregationLanguageUI.CongregationSummary);
            // The as-of text is the selected date without its time part, formatted with the
            // DateFormat setting.
            HelperMethods.ReplaceDocumentText(doc, "{AsOf}", cfr.Date.Date.ToString(new Settings().DateFormat));

            // "MMMM" yields the full month name in the current culture, not a number or an
            // abbreviation.
            HelperMethods.ReplaceDocumentText(doc, "{Month}", LatestDate.ToString("MMMM"));

            HelperMethods.ReplaceDocumentText(doc, "{ThreeMonthAvg}", us.CongregationLanguageUI.ThreeMonthAvg);
            HelperMethods.ReplaceDocumentText(doc, "{SixMonthAvg}", us.CongregationLanguageUI.SixMonthAvg);
            HelperMethods.ReplaceDocumentText(doc, "{TwelveMonthAvg}", us.CongregationLanguageUI.TwelveMonthAvg);
            HelperMethods.ReplaceDocumentText(doc, "{Total}", us.CongregationLanguageUI.Total);
            HelperMethods.ReplaceDocumentText(doc, "{Publishers}", us.CongregationLanguageUI.Publishers);
            HelperMethods.ReplaceDocumentText(doc, "{ActivePublishers}", us.CongregationLanguageUI.ActivePublishers);
            HelperMethods.ReplaceDocumentText(doc, "{InactivePublishers}", us.CongregationLanguageUI.InactivePublishers);
            HelperMethods.ReplaceDocumentText(doc, "{IrregularPublishers}", us.CongregationLanguageUI.IrregularPublishers);
            HelperMethods.ReplaceDocumentText(doc, "{UnbaptizedPublishers}", us.CongregationLanguageUI.UnbaptizedPublishers);
            HelperMethods.ReplaceDocumentText(doc, "{Congregation}", us.CongregationLanguageUI.Congregation);
            HelperMethods.ReplaceDocumentText(doc, "{Elders}", us.CongregationLanguageUI.Elders);
            HelperMethods.ReplaceDocumentText(doc, "{MinisterialServants}", us.CongregationLanguageUI.MinisterialServants);
            HelperMethods.ReplaceDocumentText(doc, "{Baptized}", us.CongregationLanguageUI.Baptized);
            HelperMethods.ReplaceDocumentText(doc, "{Removed}", us.CongregationLanguageUI.Removed);
            HelperMethods.ReplaceDocumentText(doc, "{NewInactivePublishers}", us.CongregationLanguageUI.NewInactivePublishers);
            HelperMethods.ReplaceDocumentText(doc, "{ReactivatedPublishers}", us.CongregationLanguageUI.ReactivatedPublishers);
            HelperMethods.ReplaceDocumentText(doc, "{FieldServiceGroups}", us.CongregationLanguageUI.FieldServiceGroups);
            HelperMethods.ReplaceDocumentText(doc, "{MeetingAttendance}", us.CongregationLanguageUI.MeetingAttendance);
            // Combined labels are the meeting name followed by the mode in parentheses; with
            // labels "Midweek" and "Online" the cell reads "Midweek (Online)".
            HelperMethods.ReplaceDocumentText(doc, "{MidweekInPerson}", us.CongregationLanguageUI.MidweekMeeting + " (" + us.CongregationLanguageUI.InPerson + ")");
            HelperMethods.ReplaceDocumentText(doc, "{MidweekOnline}", us.CongregationLanguageUI.MidweekMeeting + " (" + us.CongregationLanguageUI.Online + ")");
            HelperMethods.ReplaceDocumentText(doc, "{MidweekTotal}", us.CongregationLanguageUI.MidweekMeeting + " (" + us.CongregationLanguageUI.Total + ")");
            HelperMethods.ReplaceDocumentText(doc, "{WeekendInPerson}", us.CongregationLanguageUI.WeekendMeeting + " (" + us.CongregationLanguageUI.InPerson + ")");
            HelperMethods.ReplaceDocumentText(doc, "{WeekendOnline}", us.CongregationLanguageUI.WeekendMeeting + " (" + us.CongregationLanguageUI.Online + ")");
            HelperMethods.ReplaceDocumentText(doc, "{WeekendTotal}", us.CongregationLanguageUI.WeekendMeeting + " (" + us.CongregationLanguageUI.Total + ")");
            HelperMethods.ReplaceDocumentText(doc, "{InPerson}", us.CongregationLanguageUI.InPerson);
            HelperMethods.ReplaceDocumentText(doc, "{Online}", us.CongregationLanguageUI.Online);
            HelperMethods.ReplaceDocumentText(doc, "{FieldService}", us.CongregationLanguageUI.FieldService);
            HelperMethods.ReplaceDocumentText(doc, "{AuxPioneers}", us.CongregationLanguageUI.AuxiliaryPioneers);
            HelperMethods.ReplaceDocumentText(doc, "{RegPioneers}", us.CongregationLanguageUI.RegularPioneers);
            HelperMethods.ReplaceDocumentText(doc, "{SpecPioneers}", us.CongregationLanguageUI.SpecialPioneers);
            // The printed stamp uses the time of export, not the report date.
            HelperMethods.ReplaceDocumentText(doc, "{Printed}", $"{us.CongregationLanguageUI.Printed} {DateTime.Now.ToString(us.Settings.DateFormat)}");

            us.WaitingProgressPercent += WaitingProgressPercentIncrement;

            // Tables are addressed by position in the first section, and Tables[1] holds the
            // publisher counts. In every table, column 1 receives the selected month and columns
            // 2, 3 and 4 receive the 3, 6 and 12 month windows; row 0 and column 0 are never
            // written.
            Table dt = doc.Sections[0].Tables[1] as Table;
            double ActCount = LatestReport.ActivePublishersCount;
            double A3m = 0;
            // Each window keeps reports dated strictly after the selected date shifted back N
            // months and on or before the selected date. With one report per month on the same day
            // of month, the 3 month window holds the selected month and the two before it, because
            // the report exactly three months back fails the strict comparison. Reports with zero
            // active publishers are excluded, and the Any check keeps Average from throwing when
            // none remain, which leaves A3m at 0.
            if (us.CongregationFieldServiceReports.Any(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date && a.ActivePublishersCount != 0))
                A3m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date &&
                   a.ActivePublishersCount != 0).Average(a => a.ActivePublishersCount);

            // Same strict window and zero-active exclusion as A3m, over 6 months; with monthly
            // reports it holds six of them.
            double A6m = 0;
            if (us.CongregationFieldServiceReports.Any(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date && a.ActivePublishersCount != 0))
                A6m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date &&
                    a.ActivePublishersCount != 0).Average(a => a.ActivePublishersCount);

            // 12 month variant. A3m, A6m and A12m also serve as the active part of the percentage
            // denominators in the inactive and irregular rows.
            double A12m = 0;
            if (us.CongregationFieldServiceReports.Any(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date && a.ActivePublishersCount != 0))
                A12m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date &&
                    a.ActivePublishersCount != 0).Average(a => a.ActivePublishersCount);

            (dt.Rows[1].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = ActCount.ToString();
            (dt.Rows[1].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = A3m.ToString("#,0.0");
            (dt.Rows[1].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = A6m.ToString("#,0.0");
            (dt.Rows[1].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = A12m.ToString("#,0.0");

            double IaCount = LatestReport.InactivePublishersCount;
            // These windows have neither a zero filter nor an Any check. LatestReport falls on the
            // selected day, so it lies inside every window and Average always has at least one
            // item. Reports count here whether or not they are submitted.
            double I3m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date).Average(a => a.InactivePublishersCount);
            double I6m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date).Average(a => a.InactivePublishersCount);
            double I12 = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date).Average(a => a.InactivePublishersCount);
            // The share is inactive over inactive plus active, so 5 inactive and 95 active reads
            // "5 (5.0%)". When both counts are 0 the cell is skipped and keeps its template text
            // instead of showing a NaN percentage.
            if (IaCount + ActCount > 0)
                (dt.Rows[2].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = (IaCount).ToString() + " (" + ((float)IaCount / (IaCount + ActCount) * 100).ToString("#,0.0") + "%)";
            // Window cells divide averages. An inactive average of 3 against an active average of
            // 57 reads "3.0 (5.0%)". The active average here leaves out zero-active months, while
            // the inactive average includes every report in the window.
            if (I3m + A3m > 0)
                (dt.Rows[2].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = (I3m).ToString("#,0.0") + " (" + ((float)I3m / (I3m + A3m) * 100).ToString("#,0.0") + "%)";
            if (I6m + A6m > 0)
                (dt.Rows[2].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = (I6m).ToString("#,0.0") + " (" + ((float)I6m / (I6m + A6m) * 100).ToString("#,0.0") + "%)";
            if (I12 + A12m > 0)
                (dt.Rows[2].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = (I12).ToString("#,0.0") + " (" + ((float)I12 / (I12 + A12m) * 100).ToString("#,0.0") + "%)";

            // Irregular publishers follow the inactive pattern, and their share is also measured
            // against active publishers only: 10 irregular with 90 active reads "10 (10.0%)".
            int IrCount = LatestReport.IrregularPublishersCount;
            double Ir3m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date &&
                a.Date.Date <= cfr.Date.Date).Average(a => a.IrregularPublishersCount);
            double Ir6m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date &&
                a.Date.Date <= cfr.Date.Date).Average(a => a.IrregularPublishersCount);
            double Ir12 = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date &&
                a.Date.Date <= cfr.Date.Date).Average(a => a.IrregularPublishersCount);
            // Skipped when both counts are 0, as in the inactive row, so the template text stays
            // in place.
            if (IrCount + ActCount > 0)
                (dt.Rows[3].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = (IrCount).ToString() + " (" + ((float)IrCount / (IrCount + ActCount) * 100).ToString("#,0.0") + "%)";
            if (Ir3m + A3m > 0)
                (dt.Rows[3].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = (Ir3m).ToString("#,0.0") + " (" + ((float)Ir3m / (Ir3m + A3m) * 100).ToString("#,0.0") + "%)";
            if (Ir6m + A6m > 0)
                (dt.Rows[3].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = (Ir6m).ToString("#,0.0") + " (" + ((float)Ir6m / (Ir6m + A6m) * 100).ToString("#,0.0") + "%)";
            if (Ir12 + A12m > 0)
                (dt.Rows[3].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = (Ir12).ToString("#,0.0") + " (" + ((float)Ir12 / (Ir12 + A12m) * 100).ToString("#,0.0") + "%)";

            (dt.Rows[4].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestReport.UnbaptizedPublishersCount.ToString();
            (dt.Rows[4].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.UnbaptizedPublishersCount).ToString("#,0.0");
            (dt.Rows[4].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.UnbaptizedPublishersCount).ToString("#,0.0");
            (dt.Rows[4].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.UnbaptizedPublishersCount).ToString("#,0.0");

            // Second progress step, taken once the publisher table is filled.
            us.WaitingProgressPercent += WaitingProgressPercentIncrement;

            // Tables[2] has, in rows 1 to 7: elders, MS, baptisms, removals, new inactive,
            // reactivated and field service groups. Elders, MS and groups show window averages.
            // Baptisms are summed over each window instead, and their window cells end in an
            // asterisk, as do the removal, new inactive and reactivated window cells.
            Table et = doc.Sections[0].Tables[2] as Table;

            (et.Rows[1].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestReport.Elders.ToString();
            (et.Rows[1].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.Elders).ToString("#,0.0");
            (et.Rows[1].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.Elders).ToString("#,0.0");
            (et.Rows[1].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.Elders).ToString("#,0.0");

            (et.Rows[2].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestReport.MS.ToString();
            (et.Rows[2].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.MS).ToString("#,0.0");
            (et.Rows[2].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.MS).ToString("#,0.0");
            (et.Rows[2].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.MS).ToString("#,0.0");

            (et.Rows[3].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestReport.Baptized.ToString();
            (et.Rows[3].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Sum(a => a.Baptized).ToString() + "*";
            (et.Rows[3].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Sum(a => a.Baptized).ToString() + "*";
            (et.Rows[3].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Sum(a => a.Baptized).ToString() + "*";

            // Only the Image branch at the end assigns this; the other formats never use it.
            System.Drawing.Image img;

            // Removals are counted from person records, not from the monthly reports. A person
            // counts when Removed is set and DateOfRemoved falls within the one-month span that
            // starts on the selected date, with the end exclusive. A person marked Removed but
            // without a DateOfRemoved is never counted in any column.
            int PulCount = us.PersonsList.Count(a => a.Removed && a.DateOfRemoved.HasValue && a.DateOfRemoved.Value.Date >= cfr.Date.Date && a.DateOfRemoved.Value.Date < cfr.Date.Date.AddMonths(1));
            // The removal windows start 2, 5 or 11 months back and run to the end of the selected
            // month, so they cover the same 3, 6 or 12 months as the report-based windows.
            int PsCount = us.PersonsList.Count(a => a.Removed && a.DateOfRemoved.HasValue && a.DateOfRemoved.Value.Date >= cfr.Date.Date.AddMonths(-2) && a.DateOfRemoved.Value.Date < cfr.Date.Date.AddMonths(1));
            int PsSCount = us.PersonsList.Count(a => a.Removed && a.DateOfRemoved.HasValue && a.DateOfRemoved.Value.Date >= cfr.Date.Date.AddMonths(-5) && a.DateOfRemoved.Value.Date < cfr.Date.Date.AddMonths(1));
            int PsT2Count = us.PersonsList.Count(a => a.Removed && a.DateOfRemoved.HasValue && a.DateOfRemoved.Value.Date >= cfr.Date.Date.AddMonths(-11) && a.DateOfRemoved.Value.Date < cfr.Date.Date.AddMonths(1));

            (et.Rows[4].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = (PulCount).ToString();
            (et.Rows[4].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = (PsCount).ToString() + "*";
            (et.Rows[4].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = (PsSCount).ToString() + "*";
            (et.Rows[4].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = (PsT2Count).ToString() + "*";

            string NewInactPlT;
            string NewInactPlCount3m;
            string NewInactPlCount6m;
            string NewInactPlCount12m;

            // New inactive counts are summed per window, not averaged. For monthly values 2, 0 and
            // 1, the 3 month cell reads "3*", while column 1 shows only the selected month's
            // count.
            int NewInactPlCount = LatestReport.NewInactivePublishersCount;
            NewInactPlCount3m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Sum(a => a.NewInactivePublishersCount).ToString();
            NewInactPlCount6m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Sum(a => a.NewInactivePublishersCount).ToString();
            NewInactPlCount12m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Sum(a => a.NewInactivePublishersCount).ToString();
            NewInactPlT = NewInactPlCount.ToString();

            (et.Rows[5].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = NewInactPlT.ToString();
            (et.Rows[5].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = NewInactPlCount3m + "*";
            (et.Rows[5].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = NewInactPlCount6m + "*";
            (et.Rows[5].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = NewInactPlCount12m + "*";

            string RePl;
            string RePl3m;
            string RePl6m;
            string RePl12m;

            int RePlCount = LatestReport.ReactivatedPublishersCount;

            // Reactivations are summed per window in the same way as the new inactive counts,
            // using the same strict window bounds.
            RePl3m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Sum(a => a.ReactivatedPublishersCount).ToString();
            RePl6m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Sum(a => a.ReactivatedPublishersCount).ToString();
            RePl12m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Sum(a => a.ReactivatedPublishersCount).ToString();
            RePl = RePlCount.ToString();

            (et.Rows[6].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = RePl.ToString();
            (et.Rows[6].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = RePl3m + "*";
            (et.Rows[6].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = RePl6m + "*";
            (et.Rows[6].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = RePl12m + "*";

            (et.Rows[7].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestReport.FSGroups.ToString();
            (et.Rows[7].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.FSGroups).ToString("#,0.0");
            (et.Rows[7].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.FSGroups).ToString("#,0.0");
            (et.Rows[7].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.FSGroups).ToString("#,0.0");

            // Third progress step, taken after the group averages in row 7 complete Tables[2].
            us.WaitingProgressPercent += WaitingProgressPercentIncrement;

            // Tables[3] holds attendance. Rows 1 to 4 are midweek in person, online, total and
            // online share, and rows 5 to 8 hold the weekend figures in the same order.
            Table ft = doc.Sections[0].Tables[3] as Table;
            // Only attendance records whose LanguageGroupID is -2 are used. The query is deferred,
            // so each window below evaluates it again over the current collection.
            var LMR = us.MeetingAttendanceRecords.Where(a => a.LanguageGroupID == -2);
            // If several records share the selected day, FirstOrDefault takes the first in
            // collection order. If there is none, the selected-month column shows zeros.
            var MRecordLatest = LMR.FirstOrDefault(a => a.Date.Date == cfr.Date.Date);
            // Null averages read as 0, so a record without online figures acts like one with no
            // online attendance.
            double LatestMidWeekAttendanceInPerson = MRecordLatest != null ? MRecordLatest.AverageMidweek.GetValueOrDefault(0) : 0;
            double LatestMidWeekAttendanceOnline = MRecordLatest != null ? MRecordLatest.AverageMidweekOnline.GetValueOrDefault(0) : 0;
            // Total is in person plus online. "#,0" rounds to whole numbers with group separators,
            // so 1234.6 shows as "1,235".
            double LatestMidWeekAttendanceTotal = LatestMidWeekAttendanceInPerson + LatestMidWeekAttendanceOnline;
            (ft.Rows[1].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceInPerson.ToString("#,0");
            (ft.Rows[2].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceOnline.ToString("#,0");
            (ft.Rows[3].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceTotal.ToString("#,0");

            // The share cell has three cases. No online attendance gives the NotApplicable label,
            // online without in-person gives Undetermined, and otherwise it shows online over
            // total, so 80 in person and 20 online reads "20.0%". Testing online first also keeps
            // the division away from a zero total.
            if (LatestMidWeekAttendanceOnline == 0)
                (ft.Rows[4].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.NotApplicable;
            else if (LatestMidWeekAttendanceInPerson == 0)
                (ft.Rows[4].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.Undetermined;
            else (ft.Rows[4].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = (LatestMidWeekAttendanceOnline / LatestMidWeekAttendanceTotal * 100).ToString("#,0.0") + "%";

            // The 3 month midweek window drops only records where both figures are exactly 0. A
            // record with null figures passes, because a nullable value equal to null is not equal
            // to 0, and it then averages as 0.
            var MRecordLast3m = LMR.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date &&
                !(a.AverageMidweek == 0 && a.AverageMidweekOnline == 0)).ToList();
            // If no record qualifies, column 2 of rows 1 to 4 keeps the template text. The Latest*
            // variables are reused and overwritten by each window in turn.
            if (MRecordLast3m.Any())
            {
                LatestMidWeekAttendanceInPerson = MRecordLast3m.Average(a => a.AverageMidweek.GetValueOrDefault(0));
                LatestMidWeekAttendanceOnline = MRecordLast3m.Average(a => a.AverageMidweekOnline.GetValueOrDefault(0));
                LatestMidWeekAttendanceTotal = LatestMidWeekAttendanceInPerson + LatestMidWeekAttendanceOnline;
                (ft.Rows[1].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceInPerson.ToString("#,0");
                (ft.Rows[2].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceOnline.ToString("#,0");
                (ft.Rows[3].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceTotal.ToString("#,0");

                if (LatestMidWeekAttendanceOnline == 0)
                    (ft.Rows[4].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.NotApplicable;
                else if (LatestMidWeekAttendanceInPerson == 0)
                    (ft.Rows[4].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.Undetermined;
                else (ft.Rows[4].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = (LatestMidWeekAttendanceOnline / LatestMidWeekAttendanceTotal * 100).ToString("#,0.0") + "%";
            }

            // The 6 and 12 month midweek windows filter differently from the 3 month one. They
            // keep records whose in-person average is not 0, so a record with only online
            // attendance is excluded, while a null in-person value still passes.
            var MRecordLast6m = LMR.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date && a.AverageMidweek != 0).ToList();
            if (MRecordLast6m.Any())
            {
                LatestMidWeekAttendanceInPerson = MRecordLast6m.Average(a => a.AverageMidweek.GetValueOrDefault(0));
                LatestMidWeekAttendanceOnline = MRecordLast6m.Average(a => a.AverageMidweekOnline.GetValueOrDefault(0));
                LatestMidWeekAttendanceTotal = LatestMidWeekAttendanceInPerson + LatestMidWeekAttendanceOnline;
                (ft.Rows[1].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceInPerson.ToString("#,0");
                (ft.Rows[2].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceOnline.ToString("#,0");
                (ft.Rows[3].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceTotal.ToString("#,0");

                if (LatestMidWeekAttendanceOnline == 0)
                    (ft.Rows[4].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.NotApplicable;
                else if (LatestMidWeekAttendanceInPerson == 0)
                    (ft.Rows[4].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.Undetermined;
                else (ft.Rows[4].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = (LatestMidWeekAttendanceOnline / LatestMidWeekAttendanceTotal * 100).ToString("#,0.0") + "%";
            }

            // Same in-person filter as the 6 month window, over 12 months, written to column 4.
            var MRecordLast12m = LMR.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date && a.AverageMidweek != 0).ToList();
            if (MRecordLast12m.Any())
            {
                LatestMidWeekAttendanceInPerson = MRecordLast12m.Average(a => a.AverageMidweek.GetValueOrDefault(0));
                LatestMidWeekAttendanceOnline = MRecordLast12m.Average(a => a.AverageMidweekOnline.GetValueOrDefault(0));
                LatestMidWeekAttendanceTotal = LatestMidWeekAttendanceInPerson + LatestMidWeekAttendanceOnline;
                (ft.Rows[1].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceInPerson.ToString("#,0");
                (ft.Rows[2].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceOnline.ToString("#,0");
                (ft.Rows[3].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestMidWeekAttendanceTotal.ToString("#,0");

                if (LatestMidWeekAttendanceOnline == 0)
                    (ft.Rows[4].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.NotApplicable;
                else if (LatestMidWeekAttendanceInPerson == 0)
                    (ft.Rows[4].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.Undetermined;
                else (ft.Rows[4].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = (LatestMidWeekAttendanceOnline / LatestMidWeekAttendanceTotal * 100).ToString("#,0.0") + "%";
            }

            // Weekend figures come from the same MRecordLatest record, and nulls or a missing
            // record read as 0.
            double LatestWeekendAttendanceInPerson = MRecordLatest != null ? MRecordLatest.AverageWeekend.GetValueOrDefault(0) : 0;
            double LatestWeekendAttendanceOnline = MRecordLatest != null ? MRecordLatest.AverageWeekendOnline.GetValueOrDefault(0) : 0;
            double LatestWeekendAttendanceTotal = LatestWeekendAttendanceInPerson + LatestWeekendAttendanceOnline;
            (ft.Rows[5].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceInPerson.ToString("#,0");
            (ft.Rows[6].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceOnline.ToString("#,0");
            (ft.Rows[7].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceTotal.ToString("#,0");

            // Same three-way share rule as midweek row 4, written to row 8.
            if (LatestWeekendAttendanceOnline == 0)
                (ft.Rows[8].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.NotApplicable;
            else if (LatestWeekendAttendanceInPerson == 0)
                (ft.Rows[8].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.Undetermined;
            else (ft.Rows[8].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = (LatestWeekendAttendanceOnline / LatestWeekendAttendanceTotal * 100).ToString("#,0.0") + "%";

            // All three weekend windows keep records whose in-person weekend average is not 0,
            // with null passing. They then average both in-person and online figures over the
            // records that remain.
            var WRecordLast3m = LMR.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date && a.AverageWeekend != 0).ToList();
            if (WRecordLast3m.Any())
            {
                LatestWeekendAttendanceInPerson = WRecordLast3m.Average(a => a.AverageWeekend.GetValueOrDefault(0));
                LatestWeekendAttendanceOnline = WRecordLast3m.Average(a => a.AverageWeekendOnline.GetValueOrDefault(0));
                LatestWeekendAttendanceTotal = LatestWeekendAttendanceInPerson + LatestWeekendAttendanceOnline;
                (ft.Rows[5].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceInPerson.ToString("#,0");
                (ft.Rows[6].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceOnline.ToString("#,0");
                (ft.Rows[7].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceTotal.ToString("#,0");

                if (LatestWeekendAttendanceOnline == 0)
                    (ft.Rows[8].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.NotApplicable;
                else if (LatestWeekendAttendanceInPerson == 0)
                    (ft.Rows[8].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.Undetermined;
                else (ft.Rows[8].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = (LatestWeekendAttendanceOnline / LatestWeekendAttendanceTotal * 100).ToString("#,0.0") + "%";
            }

            var WRecordLast6m = LMR.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date && a.AverageWeekend != 0).ToList();
            if (WRecordLast6m.Any())
            {
                LatestWeekendAttendanceInPerson = WRecordLast6m.Average(a => a.AverageWeekend.GetValueOrDefault(0));
                LatestWeekendAttendanceOnline = WRecordLast6m.Average(a => a.AverageWeekendOnline.GetValueOrDefault(0));
                LatestWeekendAttendanceTotal = LatestWeekendAttendanceInPerson + LatestWeekendAttendanceOnline;
                (ft.Rows[5].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceInPerson.ToString("#,0");
                (ft.Rows[6].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceOnline.ToString("#,0");
                (ft.Rows[7].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceTotal.ToString("#,0");

                if (LatestWeekendAttendanceOnline == 0)
                    (ft.Rows[8].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.NotApplicable;
                else if (LatestWeekendAttendanceInPerson == 0)
                    (ft.Rows[8].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.Undetermined;
                else (ft.Rows[8].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = (LatestWeekendAttendanceOnline / LatestWeekendAttendanceTotal * 100).ToString("#,0.0") + "%";
            }

            // 12 month weekend window, written to column 4. Like the others, it leaves the
            // template text when no record qualifies.
            var WRecordLast12m = LMR.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date && a.AverageWeekend != 0).ToList();
            if (WRecordLast12m.Any())
            {
                LatestWeekendAttendanceInPerson = WRecordLast12m.Average(a => a.AverageWeekend.GetValueOrDefault(0));
                LatestWeekendAttendanceOnline = WRecordLast12m.Average(a => a.AverageWeekendOnline.GetValueOrDefault(0));
                LatestWeekendAttendanceTotal = LatestWeekendAttendanceInPerson + LatestWeekendAttendanceOnline;
                (ft.Rows[5].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceInPerson.ToString("#,0");
                (ft.Rows[6].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceOnline.ToString("#,0");
                (ft.Rows[7].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestWeekendAttendanceTotal.ToString("#,0");

                if (LatestWeekendAttendanceOnline == 0)
                    (ft.Rows[8].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.NotApplicable;
                else if (LatestWeekendAttendanceInPerson == 0)
                    (ft.Rows[8].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationLanguageUI.Undetermined;
                else (ft.Rows[8].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = (LatestWeekendAttendanceOnline / LatestWeekendAttendanceTotal * 100).ToString("#,0.0") + "%";
            }

            // Fourth progress step, taken after the attendance table.
            us.WaitingProgressPercent += WaitingProgressPercentIncrement;

            // Tables[4] rows 1 to 4 hold publishers and auxiliary, regular and special pioneers.
            // Each is averaged over every report in the window, with no zero filter.
            Table gt = doc.Sections[0].Tables[4] as Table;

            // These windows also contain LatestReport, so Average never receives an empty
            // sequence.
            int PlCount = LatestReport.PublishersCount;
            double Pl3m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.PublishersCount);
            double Pl6m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.PublishersCount);
            double Pl12 = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.PublishersCount);
            (gt.Rows[1].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = PlCount.ToString();
            (gt.Rows[1].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = Pl3m.ToString("#,0.0");
            (gt.Rows[1].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = Pl6m.ToString("#,0.0");
            (gt.Rows[1].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = Pl12.ToString("#,0.0");

            int AuxPlCount = LatestReport.AuxiliaryPioneersCount;
            double AuxPl3m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.AuxiliaryPioneersCount);
            double AuxPl6m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.AuxiliaryPioneersCount);
            double AuxPl12 = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.AuxiliaryPioneersCount);
            (gt.Rows[2].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = AuxPlCount.ToString();
            (gt.Rows[2].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = AuxPl3m.ToString("#,0.0");
            (gt.Rows[2].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = AuxPl6m.ToString("#,0.0");
            (gt.Rows[2].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = AuxPl12.ToString("#,0.0");

            int RegulPlCount = LatestReport.RegularPioneersCount;
            double RegulPl3m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.RegularPioneersCount);
            double RegulPl6m = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.RegularPioneersCount);
            double RegulPl12 = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.RegularPioneersCount);
            (gt.Rows[3].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = RegulPlCount.ToString();
            (gt.Rows[3].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = RegulPl3m.ToString("#,0.0");
            (gt.Rows[3].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = RegulPl6m.ToString("#,0.0");
            (gt.Rows[3].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = RegulPl12.ToString("#,0.0");

            (gt.Rows[4].Cells[1].Paragraphs[0] as documentObjectModel.Paragraph).Text = LatestReport.SpecialPioneersCount.ToString();
            (gt.Rows[4].Cells[2].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-3).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.SpecialPioneersCount).ToString("#,0.0");
            (gt.Rows[4].Cells[3].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-6).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.SpecialPioneersCount).ToString("#,0.0");
            (gt.Rows[4].Cells[4].Paragraphs[0] as documentObjectModel.Paragraph).Text = us.CongregationFieldServiceReports.Where(a => a.Date.Date > cfr.Date.AddMonths(-12).Date && a.Date.Date <= cfr.Date.Date).Average(a => a.SpecialPioneersCount).ToString("#,0.0");

            // Fifth progress step, taken just before saving.
            us.WaitingProgressPercent += WaitingProgressPercentIncrement;

            // Each export format maps to a Spire.Doc FileFormat. A format value matching none of
            // the four branches writes no file, and the method still returns true.
            if (format == ExportFormat.Word)
                doc.SaveToFile(outputPath, FileFormat.Docx);
            else if (format == ExportFormat.PDF)
                doc.SaveToFile(outputPath, FileFormat.PDF);
            else if (format == ExportFormat.XPS)
                doc.SaveToFile(outputPath, FileFormat.XPS);
            else if (format == ExportFormat.Image)
            {
                // Page index 0 renders only the first page, as a metafile image.
                img = doc.SaveToImages(0, documentObjectModel.ImageType.Metafile);
                // The metafile is written out as PNG through System.Drawing, so outputPath
                // receives a raster image whatever its extension.
                img.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }

            // Close releases the loaded document after the file has been written.
            doc.Close();

            return true;
        }
        catch (Exception ex)
        {
            // Any failure ends here, including a template with fewer tables, rows or cells than
            // indexed above, or a cell with no paragraph. The exception goes to the helper
            // together with the program's UI strings, and the caller receives false.
            HelperMethods.ReportException(ex, us.ProgramUI);
            return false;
        }
    }

    /// <summary>
    /// Shows the modal warning that no submitted report exists for the selected date; ExportReport
    /// calls it through the dispatcher.
    /// </summary>
    void NoLatestReportWarningAction()
    {
        // The body is the NoCongregationFieldServiceReportsSubmitted text and the title is empty.
        // Owning the dialog by the main window keeps it above that window while ShowDialog blocks.
        new MessageDialog(us.ProgramUI.NoCongregationFieldServiceReportsSubmitted, string.Empty)
        { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
    }
}
