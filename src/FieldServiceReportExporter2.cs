/*
 * Fills a Word template with congregation statistics and saves the result as a Word file, PDF,
 * HTML or PNG image. ExportReport loads the template named by doctype and swaps #SPECIALTEXT,
 * #SPECIALNUM and #SPECIALDATE placeholders for label strings and counts through
 * HelperMethods.ReplaceDocumentText. It then writes figures directly into cells of tables 1 to 9
 * in the first section, picking each cell by a fixed row and column index. Every figure comes from
 * the CongregationDataViewModel given to the constructor, and the latest submitted monthly report
 * in the period anchors the rolling averages. GetTextColor colours many cells by comparing a
 * shorter-window figure with a longer one, and any exception is reported and turned into a false
 * return.
 */
using System;
using System.IO;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using static NWS_Desktop.Helpers.HelperMethods;
using Image = System.Drawing.Image;

/// <summary>
/// Holds no state except the congregation it reads from, so one instance can run ExportReport any
/// number of times, and each call loads its own template and builds a new document.
/// </summary>
internal sealed class FieldServiceReportExporter2
{
    /// <summary>
    /// The only data source for every placeholder, table cell and average. It is set once in the
    /// constructor and only read after that.
    /// </summary>
    private readonly CongregationDataViewModel LocalCongregation;

    /// <summary>
    /// Stores the congregation as given. Nothing is read from it until ExportReport runs.
    /// </summary>
    public FieldServiceReportExporter2(CongregationDataViewModel localCongregation)
    {
        LocalCongregation = localCongregation;
    }

    /// <summary>
    /// Builds one report for the months from startMonth to endMonth. ccoReport and secretaryReport
    /// are encoded image bytes that are placed into tables 7 and 9. doctype is the template file
    /// path, PDFDestination is the output path for every format, and nameFormat controls how person
    /// names are rendered. Returns true once the document is written and false when any step
    /// throws.
    /// </summary>
    public bool ExportReport(
        DateTime startMonth, DateTime endMonth, byte[] ccoReport, byte[] secretaryReport, NameFormat nameFormat,
        string doctype, string PDFDestination, ExportFormat exportFormatType)
    {
        // The whole export runs in this single try block. A missing template, a table or cell
        // index that the template lacks, or unreadable image bytes all end up in the catch below,
        // which returns false.
        try
        {
            // Each export works on a fresh Document, so placeholders replaced in one run never
            // carry over into the next.
            Document doc = new Document();
            doc.LoadFromFile(doctype);

            // Placeholders #SPECIALTEXT0 through #SPECIALTEXT32 are swapped for the congregation
            // name and label strings from CongregationLanguageUI. This happens before any table is
            // touched, so headings are already resolved when cell values are written.
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT0", LocalCongregation.Congregation.Name);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT1", LocalCongregation.CongregationLanguageUI.CircuitOverseerReport);
            // The period line is the full month name and year of startMonth, then a separator
            // string from StringResolver, then the same format for endMonth. For example,
            // startMonth in March and endMonth in August produce both month names with their
            // years. The day of each DateTime is ignored here.
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT2",
                startMonth.Date.ToString("MMMM yyyy") + StringResolver.GetString(-280998066) + endMonth.Date.ToString("MMMM yyyy"));
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT3", LocalCongregation.CongregationLanguageUI.CongregationOverview);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT4", LocalCongregation.CongregationLanguageUI.ActivePublishers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT5", LocalCongregation.CongregationLanguageUI.RegularPublishers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT6", LocalCongregation.CongregationLanguageUI.FieldServiceGroups);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT7", LocalCongregation.CongregationLanguageUI.Elders);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT8", LocalCongregation.CongregationLanguageUI.MinisterialServants);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT9", LocalCongregation.CongregationLanguageUI.TerritoriesCompleted);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT10", LocalCongregation.CongregationLanguageUI.SpecialPioneers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT11", LocalCongregation.CongregationLanguageUI.AuxiliaryPioneers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT12", LocalCongregation.CongregationLanguageUI.RegularPioneers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT13", LocalCongregation.CongregationLanguageUI.DifferentAPs);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT14", LocalCongregation.CongregationLanguageUI.RecentActivity);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT15", LocalCongregation.CongregationLanguageUI.Baptized);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT16", LocalCongregation.CongregationLanguageUI.ReactivatedPublishers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT17", LocalCongregation.CongregationLanguageUI.Removed);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT18", LocalCongregation.CongregationLanguageUI.Reinstated);

            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT19", LocalCongregation.CongregationLanguageUI.MeetingAttendance);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT20", LocalCongregation.CongregationLanguageUI.Midweek);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT21", LocalCongregation.CongregationLanguageUI.Weekend);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT22", LocalCongregation.CongregationLanguageUI.Total);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT23", LocalCongregation.CongregationLanguageUI.InPersonOnline);

            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT24", LocalCongregation.CongregationLanguageUI.ThreeMonthAvg);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT25", LocalCongregation.CongregationLanguageUI.SixMonthAvg);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT26", LocalCongregation.CongregationLanguageUI.TwelveMonthAvg);


            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT27", LocalCongregation.CongregationLanguageUI.FieldService);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT28", LocalCongregation.CongregationLanguageUI.Publishers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT29", LocalCongregation.CongregationLanguageUI.SpecialPioneersAndFieldMissionaries);

            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT22", LocalCongregation.CongregationLanguageUI.Total);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT30", LocalCongregation.CongregationLanguageUI.Count);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT31", LocalCongregation.CongregationLanguageUI.Hours);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT32", LocalCongregation.CongregationLanguageUI.BibleStudies);

            // Both the placeholder to search for and the separator are resolved at run time. The
            // replacement text is the BibleStudies label, the SPACECHAR value and the Graph label
            // joined in that order.
            HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280868875), LocalCongregation.CongregationLanguageUI.BibleStudies
                                                       + LocalCongregation.CongregationLanguageUI.SPACECHAR
                                                       + LocalCongregation.CongregationLanguageUI.Graph);

            // Stamps the Printed label, a resolved separator and the current local time, formatted
            // with the user's DateFormat setting, so the output shows when it was generated rather
            // than when the period ended.
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALDATE00", LocalCongregation.CongregationLanguageUI.Printed
                                                          + StringResolver.GetString(-280913476)
                                                          + DateTime.Now.ToString(LocalCongregation.Settings.DateFormat));


            // Table 1 is the congregation overview grid. Its cells are addressed as
            // Rows[row].Cells[column], so the template must keep this layout or the indexing
            // throws.
            Table table = (Table)doc.Sections[0].Tables[1];
            // Picks the most recent submitted congregation report whose date, compared by calendar
            // day, lies between the first of startMonth and the first of endMonth, both inclusive.
            // A report in endMonth counts only if it is dated on the first day; one dated June 15
            // with endMonth in June is left out. This report (LastCFSR) also anchors every rolling
            // average further down.
            var LastCFSR = LocalCongregation.CongregationFieldServiceReports.Where(a => a.Date.Date >= new DateTime(startMonth.Year, startMonth.Month, 1) &&
                    a.Date.Date <= new DateTime(endMonth.Year, endMonth.Month, 1) && a.Submitted)
                .OrderByDescending(a => a.Date).FirstOrDefault();

            // When no submitted report falls in the period, the active and regular publisher cells
            // keep whatever the template holds. All averages that depend on LastCFSR fall back to
            // 0, and table 8 is skipped.
            if (LastCFSR != null)
            {
                table.Rows[0].Cells[1].Paragraphs[0].Text = LastCFSR.ActivePublishersCount.ToString();

                // Guards the percentage below against dividing by zero. With zero active
                // publishers, the regular publishers cell is left unchanged.
                if (LastCFSR.ActivePublishersCount > 0)
                {
                    // Regular publishers are the active count minus the irregular count, shown
                    // with their share rounded to a whole percent. For example, 80 active and 8
                    // irregular give "72 (90%)". Math.Round uses banker's rounding by default, so
                    // a share of 72.5 shows as 72.
                    var RegularPublishers = LastCFSR.ActivePublishersCount - LastCFSR.IrregularPublishersCount;
                    table.Rows[2].Cells[1].Paragraphs[0].Text = RegularPublishers +
                                                                $" ({Math.Round(((double)RegularPublishers / (double)LastCFSR.ActivePublishersCount) * 100, 0)}%)";
                }
            }

            // Counts every field service group in the list, with no filter.
            table.Rows[1].Cells[1].Paragraphs[0].Text
                = LocalCongregation.FieldServiceGroupsList.Count.ToString();

            // Counts people in PersonsListHere by the Privilege value alone. The next cell does
            // the same for Privilege.MS.
            table.Rows[0].Cells[3].Paragraphs[0].Text
                = LocalCongregation.PersonsListHere.Count(a => a.Privilege == Privilege.E).ToString();

            table.Rows[1].Cells[3].Paragraphs[0].Text
                = LocalCongregation.PersonsListHere.Count(a => a.Privilege == Privilege.MS).ToString();

            // With no territories at all, the completed-territories cell is left untouched, which
            // also avoids dividing by zero in the percentage.
            if (LocalCongregation.TerritoriesList.Count > 0)
            {
                // Counts distinct TerritoryID values with a completion date from the first of
                // startMonth up to, but not including, the first of the month after endMonth. A
                // territory completed twice in the period counts once. For example, January to
                // June covers January 1 through June 30, and the GroupBy followed by Count gives
                // the number of distinct territories.
                int TerritoriesCompleted = LocalCongregation.TerritoryAssignmentsList.Where(a => a.DateCompleted.HasValue &&
                        a.DateCompleted.Value.Date >= new DateTime(startMonth.Year, startMonth.Month, 1) &&
                        a.DateCompleted.Value.Date < new DateTime(endMonth.AddMonths(1).Year, endMonth.AddMonths(1).Month, 1)).GroupBy(a => a.TerritoryID)
                    .Select(a => a.FirstOrDefault()).Count();

                // Shows the count next to its share of all territories. For example, 12 completed
                // out of 48 gives "12 (25%)".
                table.Rows[2].Cells[3].Paragraphs[0].Text = TerritoriesCompleted
                                                            + $" ({Math.Round((double)TerritoriesCompleted / (double)LocalCongregation.TerritoriesList.Count * 100, 0)}%)";
            }


            // Counts current special and regular pioneers by PioneerStatus on each person, so
            // these two cells reflect status today rather than during the report period.
            table.Rows[0].Cells[5].Paragraphs[0].Text
                = LocalCongregation.PersonsListHere.Count(a => a.PioneerStatus == PioneerStatusTypes.SpecialPioneer).ToString();

            table.Rows[1].Cells[5].Paragraphs[0].Text
                = LocalCongregation.PersonsListHere.Count(a => a.PioneerStatus == PioneerStatusTypes.RegularPioneer).ToString();

            // Counts distinct PersonID values that have at least one publisher report flagged AP
            // in the period. It uses the same half-open month window as the territory count, so
            // someone flagged in three months still counts once.
            int DifferentAPs = LocalCongregation.PublisherReportsList.Where(a => a.Date.Date >= new DateTime(startMonth.Year, startMonth.Month, 1)
                         && a.Date.Date < new DateTime(endMonth.AddMonths(1).Year, endMonth.AddMonths(1).Month, 1) && a.AP).GroupBy(a => a.PersonID)
                .Select(group => { return group.FirstOrDefault(); }).Count();
            table.Rows[2].Cells[5].Paragraphs[0].Text = DifferentAPs.ToString();

            // Unbaptized publishers are drawn from PersonsList rather than PersonsListHere,
            // filtered to active people with Privilege.UBP, and sorted by FullNameReverse so the
            // columns read alphabetically.
            var UnbaptizedPublishers =
                LocalCongregation.PersonsList.Where(a => a.Privilege == Privilege.UBP && a.Active)
                    .OrderBy(a => a.FullNameReverse).ToList();

            // The heading and its count are placed through placeholders. The names themselves go
            // into table 2 below.
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT33", LocalCongregation.CongregationLanguageUI.UnbaptizedPublishers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALNUM0", UnbaptizedPublishers.Count().ToString());

            // Tables 2, 3 and 4 share the same layout: names go into row 1, spread across cells 0
            // to 3.
            table = (Table)doc.Sections[0].Tables[2];

            string UnbaptizedPublishers1 = string.Empty;
            string UnbaptizedPublishers2 = string.Empty;
            string UnbaptizedPublishers3 = string.Empty;
            string UnbaptizedPublishers4 = string.Empty;


            // IbQ is the target column number from 1 to 4. It steps on each name and wraps from 5
            // back to 1, so names are dealt round-robin across the columns rather than filled
            // column by column.
            int IbQ = 1;
            // With six names in sorted order, column 1 gets names 1 and 5, column 2 gets names 2
            // and 6, and columns 3 and 4 get names 3 and 4. As a result, alphabetical order runs
            // across the rows of the cells. An empty list leaves all four strings empty.
            for (int i = 0; i < UnbaptizedPublishers.Count; i++)
            {
                if (IbQ == 5)
                    IbQ = 1;
                if (IbQ == 1)
                    UnbaptizedPublishers1 = UnbaptizedPublishers1 + LocalCongregation.GetPersonLabel(UnbaptizedPublishers[i].ID, nameFormat, false) +
                                            Environment.NewLine;
                else if (IbQ == 2)
                    UnbaptizedPublishers2 = UnbaptizedPublishers2 + LocalCongregation.GetPersonLabel(UnbaptizedPublishers[i].ID, nameFormat, false) +
                                            Environment.NewLine;
                else if (IbQ == 3)
                    UnbaptizedPublishers3 = UnbaptizedPublishers3 + LocalCongregation.GetPersonLabel(UnbaptizedPublishers[i].ID, nameFormat, false) +
                                            Environment.NewLine;
                else
                    UnbaptizedPublishers4 = UnbaptizedPublishers4 + LocalCongregation.GetPersonLabel(UnbaptizedPublishers[i].ID, nameFormat, false) +
                                            Environment.NewLine;
                IbQ++;
            }

            // Each name is followed by a newline, so TrimEnd removes the one after the last name
            // to avoid a blank trailing line. An empty column becomes an empty string, which
            // clears the template text in that cell.
            table.Rows[1].Cells[0].Paragraphs[0].Text = UnbaptizedPublishers1.TrimEnd('\r', '\n');
            table.Rows[1].Cells[1].Paragraphs[0].Text = UnbaptizedPublishers2.TrimEnd('\r', '\n');
            table.Rows[1].Cells[2].Paragraphs[0].Text = UnbaptizedPublishers3.TrimEnd('\r', '\n');
            table.Rows[1].Cells[3].Paragraphs[0].Text = UnbaptizedPublishers4.TrimEnd('\r', '\n');

            // Irregular publishers come from PersonsListHere and include only people who are
            // active, not marked Regular, and not flagged DoesNotReportHere. They are sorted by
            // FullNameReverse before being dealt across the columns.
            var IrregularPublishers
                = LocalCongregation.PersonsListHere.Where(a => !a.Regular && a.Active && !a.DoesNotReportHere)
                    .OrderBy(a => a.FullNameReverse).ToList();

            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT34", LocalCongregation.CongregationLanguageUI.IrregularPublishers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALNUM1",
                IrregularPublishers.Count().ToString());


            // Table 3 receives the irregular names using the same four-column round-robin as table
            // 2.
            table = (Table)doc.Sections[0].Tables[3];

            string IrregularPublishers1 = string.Empty;
            string IrregularPublishers2 = string.Empty;
            string IrregularPublishers3 = string.Empty;
            string IrregularPublishers4 = string.Empty;


            // IrQ cycles 1 to 4 just like IbQ, so the nth name in sorted order lands in column ((n
            // - 1) mod 4) + 1.
            int IrQ = 1;
            for (int i = 0; i < IrregularPublishers.Count; i++)
            {
                if (IrQ == 5)
                    IrQ = 1;
                if (IrQ == 1)
                    IrregularPublishers1 = IrregularPublishers1 + LocalCongregation.GetPersonLabel(IrregularPublishers[i].ID, nameFormat, false) +
                                           Environment.NewLine;
                else if (IrQ == 2)
                    IrregularPublishers2 = IrregularPublishers2 + LocalCongregation.GetPersonLabel(IrregularPublishers[i].ID, nameFormat, false) +
                                           Environment.NewLine;
                else if (IrQ == 3)
                    IrregularPublishers3 = IrregularPublishers3 + LocalCongregation.GetPersonLabel(IrregularPublishers[i].ID, nameFormat, false) +
                                           Environment.NewLine;
                else
                    IrregularPublishers4 = IrregularPublishers4 + LocalCongregation.GetPersonLabel(IrregularPublishers[i].ID, nameFormat, false) +
                                           Environment.NewLine;
                IrQ++;
            }

            table.Rows[1].Cells[0].Paragraphs[0].Text = IrregularPublishers1.TrimEnd('\r', '\n');
            table.Rows[1].Cells[1].Paragraphs[0].Text = IrregularPublishers2.TrimEnd('\r', '\n');
            table.Rows[1].Cells[2].Paragraphs[0].Text = IrregularPublishers3.TrimEnd('\r', '\n');
            table.Rows[1].Cells[3].Paragraphs[0].Text = IrregularPublishers4.TrimEnd('\r', '\n');

            // Inactive publishers are taken from PersonsList. A person is kept only if inactive,
            // with a Privilege other than No, and not moved, removed or flagged DoesNotReportHere.
            var InactivePublishers =
                LocalCongregation.PersonsList.Where(a => !a.Active && a.Privilege != Privilege.No && !a.Moved && !a.Removed && !a.DoesNotReportHere)
                    .OrderBy(a => a.FullNameReverse).ToList();

            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT35", LocalCongregation.CongregationLanguageUI.InactivePublishers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALNUM2",
                InactivePublishers.Count().ToString());

            // Table 4 gets the inactive names, each optionally followed by a service year in
            // parentheses.
            table = (Table)doc.Sections[0].Tables[4];


            string InactivePublishers1 = string.Empty;
            string InactivePublishers2 = string.Empty;
            string InactivePublishers3 = string.Empty;
            string InactivePublishers4 = string.Empty;


            // Same round-robin as the two tables above. The only difference is the suffix added
            // inside each branch.
            int InQ = 1;
            for (int i = 0; i < InactivePublishers.Count; i++)
            {
                if (InQ == 5)
                    InQ = 1;
                if (InQ == 1)
                {
                    InactivePublishers1 += LocalCongregation.GetPersonLabel(InactivePublishers[i].ID, nameFormat, false);
                    // The service year in parentheses is added only when the person has at least
                    // one entry in LastPublisherRecord, so people with no record show their name
                    // alone.
                    if (InactivePublishers[i].LastPublisherRecord.Count > 0)
                        InactivePublishers1 +=
                            $" ({InactivePublishers[i].LastPublisherRecordServiceYear})";
                    InactivePublishers1 += Environment.NewLine;
                }
                else if (InQ == 2)
                {
                    InactivePublishers2 += LocalCongregation.GetPersonLabel(InactivePublishers[i].ID, nameFormat, false);
                    if (InactivePublishers[i].LastPublisherRecord.Count > 0)
                        InactivePublishers2 +=
                            $" ({InactivePublishers[i].LastPublisherRecordServiceYear})";
                    InactivePublishers2 += Environment.NewLine;
                }
                else if (InQ == 3)
                {
                    InactivePublishers3 += LocalCongregation.GetPersonLabel(InactivePublishers[i].ID, nameFormat, false);
                    if (InactivePublishers[i].LastPublisherRecord.Count > 0)
                        InactivePublishers3 +=
                            $" ({InactivePublishers[i].LastPublisherRecordServiceYear})";
                    InactivePublishers3 += Environment.NewLine;
                }
                else
                {
                    InactivePublishers4 += LocalCongregation.GetPersonLabel(InactivePublishers[i].ID, nameFormat, false);

                    if (InactivePublishers[i].LastPublisherRecord.Count > 0)
                        InactivePublishers4 +=
                            $" ({InactivePublishers[i].LastPublisherRecordServiceYear})";
                    InactivePublishers4 += Environment.NewLine;
                }

                InQ++;
            }


            // Trailing newlines are trimmed here for the same reason as in the tables above. All
            // four cells are always written, even when empty.
            table.Rows[1].Cells[0].Paragraphs[0].Text = InactivePublishers1.TrimEnd('\r', '\n');
            table.Rows[1].Cells[1].Paragraphs[0].Text = InactivePublishers2.TrimEnd('\r', '\n');
            table.Rows[1].Cells[2].Paragraphs[0].Text = InactivePublishers3.TrimEnd('\r', '\n');
            table.Rows[1].Cells[3].Paragraphs[0].Text = InactivePublishers4.TrimEnd('\r', '\n');


            // Table 5 has four columns in row 1: baptized, reactivated, removed and reinstated,
            // each holding one entry per line.
            table = (Table)doc.Sections[0].Tables[5];

            string baptized = string.Empty;

            // Baptisms are matched from startMonth's own date, inclusive, to one month after
            // endMonth's date, exclusive. The day of month is kept, not moved to the first. For
            // example, startMonth on the 15th leaves out a baptism on the 10th of that month.
            foreach (Person person in LocalCongregation.PersonsList.Where(a =>
                         a.DateOfBaptism.HasValue &&
                         a.DateOfBaptism.Value.Date >= startMonth.Date &&
                         a.DateOfBaptism.Value.Date < endMonth.Date.AddMonths(1)).OrderBy(a => a.FullNameReverse))
            {
                // Each line is the person's label followed by the baptism date in the
                // ShortDateFormat setting. For example, a label and a date render as "Name
                // (date)".
                baptized += LocalCongregation.GetPersonLabel(person.ID, nameFormat, false) +
                            $" ({person.DateOfBaptism.Value.ToString(LocalCongregation.Settings.ShortDateFormat)})" +
                            Environment.NewLine;
            }

            table.Rows[1].Cells[0].Paragraphs[0].Text = baptized.TrimEnd('\r', '\n');

            string reactivatedPublishers = string.Empty;

            // Uses the same submitted-report window as LastCFSR: the first of startMonth to the
            // first of endMonth, inclusive. Every matching report contributes its text, not just
            // the latest one.
            foreach (CongregationFieldServiceReport fieldServiceReport in LocalCongregation
                         .CongregationFieldServiceReports.Where(a => a.Date.Date >= new DateTime(startMonth.Year, startMonth.Month, 1) &&
                    a.Date.Date <= new DateTime(endMonth.Year, endMonth.Month, 1) && a.Submitted))
            {
                // Reports with a null, empty or whitespace-only reactivated list add nothing, so
                // blank lines do not pile up. The list text is copied as stored, without any name
                // formatting.
                if (!string.IsNullOrWhiteSpace(fieldServiceReport.ReactivatedPublishersList))
                {
                    reactivatedPublishers = reactivatedPublishers + fieldServiceReport.ReactivatedPublishersList + Environment.NewLine;
                }
            }

            table.Rows[1].Cells[1].Paragraphs[0].Text = reactivatedPublishers.TrimEnd('\r', '\n');

            string removed = string.Empty;

            // A person counts as removed only when the Removed flag is set and DateOfRemoved falls
            // in the same day-precise window used for baptisms.
            foreach (Person person in LocalCongregation.PersonsList.Where(a =>
                         a.Removed &&
                         a.DateOfRemoved.HasValue &&
                         a.DateOfRemoved.Value.Date >= startMonth.Date &&
                         a.DateOfRemoved.Value.Date < endMonth.Date.AddMonths(1)).OrderBy(a => a.FullNameReverse))
            {
                removed += LocalCongregation.GetPersonLabel(person.ID, nameFormat, false) +
                           $" ({person.DateOfRemoved.Value.ToString(LocalCongregation.Settings.ShortDateFormat)})" +
                           Environment.NewLine;
            }

            table.Rows[1].Cells[2].Paragraphs[0].Text = removed.TrimEnd('\r', '\n');

            string reinstated = string.Empty;

            // Reinstated people must not currently be flagged Removed. Their DateReinstated must
            // fall in the same window as baptisms and removals.
            foreach (Person person in LocalCongregation.PersonsList.Where(a =>
                 !a.Removed && a.DateReinstated.HasValue && a.DateReinstated.Value.Date >= startMonth.Date && a.DateReinstated.Value.Date <
                 endMonth.Date.AddMonths(1)).OrderBy(a => a.FullNameReverse))
            {
                reinstated += LocalCongregation.GetPersonLabel(person.ID, nameFormat, false) +
                              $" ({person.DateReinstated.Value.ToString(LocalCongregation.Settings.ShortDateFormat)})" +
                              Environment.NewLine;
            }

            table.Rows[1].Cells[3].Paragraphs[0].Text = reinstated.TrimEnd('\r', '\n');

            // The total publisher count is everyone in PersonsListHere whose Privilege is not No,
            // regardless of whether they are active.
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALTEXT36", LocalCongregation.CongregationLanguageUI.TotalPublishers);
            HelperMethods.ReplaceDocumentText(doc, "#SPECIALNUM3",
                LocalCongregation.PersonsListHere.Count(a => a.Privilege != Privilege.No).ToString());


            // Table 6 holds attendance. Rows 2, 3 and 4 are the three-, six- and twelve-month
            // windows. Columns 1 and 2 are midweek, and columns 3 and 4 are weekend.
            table = (Table)doc.Sections[0].Tables[6];

            // Only the year and month of these three dates are used below, to build first-of-month
            // window bounds. For example, endMonth in June gives March, December and June of the
            // previous year.
            DateTime threeMonth = endMonth.AddMonths(-3);
            DateTime sixMonth = endMonth.AddMonths(-6);
            DateTime twelveMonth = endMonth.AddMonths(-12);


            // Averages TotalCount over reports dated after the day three months before LastCFSR,
            // up to LastCFSR itself. With LastCFSR on June 1, this takes April, May and June. The
            // window always contains LastCFSR, so Average never sees an empty sequence. It does
            // not filter on Submitted. The result is the denominator for the three-month
            // attendance percentages.
            double PublishersAverage = LastCFSR == null ? 0 :
                LocalCongregation.CongregationFieldServiceReports.Where(a =>
                        a.Date.Date > LastCFSR.Date.AddMonths(-3).Date &&
                        a.Date.Date <= LastCFSR.Date)
                    .Average(a => a.TotalCount);
            // The same calculation over six months. This value is the denominator for the
            // six-month attendance row, row 3.
            double BSPublishersAverage = LastCFSR == null ? 0 :
                LocalCongregation.CongregationFieldServiceReports.Where(a =>
                        a.Date.Date > LastCFSR.Date.AddMonths(-6).Date &&
                        a.Date.Date <= LastCFSR.Date)
                    .Average(a => a.TotalCount);
            // The same calculation over twelve months. This value is the denominator for the
            // twelve-month attendance row, row 4.
            double BSPublishersAverage1 = LastCFSR == null ? 0 :
                LocalCongregation.CongregationFieldServiceReports.Where(a =>
                        a.Date.Date > LastCFSR.Date.AddMonths(-12).Date &&
                        a.Date.Date <= LastCFSR.Date)
                    .Average(a => a.TotalCount);

            // Attendance records after the first of the month three months before endMonth, up to
            // the first of endMonth, limited to LanguageGroupID -2. With endMonth in June, a
            // record dated March 1 is excluded and one dated June 1 is included. These are
            // deferred queries, so every Average call below runs the filter again.
            var MeetingAttendances2 = LocalCongregation.MeetingAttendanceRecords.Where(a => a.Date.Date > new DateTime(threeMonth.Year, threeMonth.Month, 1) &&
                                                                                            a.Date.Date <= new DateTime(endMonth.Year, endMonth.Month, 1) &&
                                                                                            a.LanguageGroupID == -2
            );

            // Despite its name, this holds the six-month window, with the same bounds rule and
            // language group filter. It is used for row 3 and as the comparison baseline in the
            // colours of rows 2 and 4.
            var MeetingAttendances2Weekend = LocalCongregation.MeetingAttendanceRecords.Where(a => a.Date.Date > new DateTime(sixMonth.Year, sixMonth.Month, 1) &&
                                                                                                   a.Date.Date <= new DateTime(endMonth.Year, endMonth.Month, 1) &&
                                                                                                   a.LanguageGroupID == -2
            );

            // Despite its name, this holds the twelve-month window, which is used for row 4.
            var MeetingAttendances2Midweek = LocalCongregation.MeetingAttendanceRecords.Where(a => a.Date.Date > new DateTime(twelveMonth.Year, twelveMonth.Month, 1) &&
                                                                                                   a.Date.Date <= new DateTime(endMonth.Year, endMonth.Month, 1) &&
                                                                                                   a.LanguageGroupID == -2
            );

            // The six-month window includes the three-month one, so this test passes whenever the
            // three-month window has records. Without records, the midweek cells in row 2 keep
            // their template content.
            if (MeetingAttendances2.Any() && MeetingAttendances2Weekend.Any())
            {
                Paragraph paragraph = table.Rows[2].Cells[1].Paragraphs[0];

                // A missing in-person or online value counts as 0 but still counts toward the
                // divisor. For example, combined values 100, missing and 80 average to 60.00.
                double average = MeetingAttendances2.Average(a => (a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)));
                string value = average.ToString("F2");

                // Adds attendance as a percentage of the three-month average publisher total. For
                // example, 90 attendance against 75 publishers shows "(120%)". When LastCFSR is
                // null, PublishersAverage is 0 and no percentage is added.
                if (PublishersAverage > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)) / PublishersAverage * 100, 0)}%)";

                // AppendText adds a new text run to the cell's paragraph instead of replacing its
                // text, so the colour and font size below apply to this run only.
                TextRange textRange = paragraph.AppendText(value);
                // Green when the three-month combined midweek average is higher than the six-month
                // one after rounding both to one decimal, red when it is lower, and black when
                // they are equal.
                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;

                // Cell 2 shows in-person and online averages separately, as "in-person / online",
                // with the online share as a percentage.
                paragraph = table.Rows[2].Cells[2].Paragraphs[0];
                average = MeetingAttendances2.Average(a => a.AverageMidweek.GetValueOrDefault(0));
                value = average.ToString("F2");

                average = MeetingAttendances2.Average(a => (a.AverageMidweekOnline.GetValueOrDefault(0)));
                value = value + $" / {average.ToString("F2")}";

                // The online share appears only when online attendance is above zero. For example,
                // 70.00 in person and 30.00 online give "70.00 / 30.00 (30%)".
                if (MeetingAttendances2.Average(a => (a.AverageMidweekOnline.GetValueOrDefault(0))) > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2.Average(a => a.AverageMidweekOnline.GetValueOrDefault(0)) / MeetingAttendances2.Average(a => (a.AverageMidweekOnline.GetValueOrDefault(0) + a.AverageMidweek.GetValueOrDefault(0))) * 100, 0)}%)";

                textRange = paragraph.AppendText(value);
                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;
            }

            // Row 3 is the six-month midweek line. It uses BSPublishersAverage, the six-month
            // TotalCount average, for its percentage.
            if (MeetingAttendances2Weekend.Any())
            {
                Paragraph paragraph = table.Rows[3].Cells[1].Paragraphs[0];

                double average = MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0));
                string value = average.ToString("F2");

                if (BSPublishersAverage > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)) / BSPublishersAverage * 100, 0)}%)";

                TextRange textRange = paragraph.AppendText(value);
                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;

                paragraph = table.Rows[3].Cells[2].Paragraphs[0];
                average = MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0));
                value = average.ToString("F2");

                average = MeetingAttendances2Weekend.Average(a => a.AverageMidweekOnline.GetValueOrDefault(0));
                value = value + $" / {average.ToString("F2")}";

                if (MeetingAttendances2Weekend.Average(a => (a.AverageMidweekOnline.GetValueOrDefault(0))) > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2Weekend.Average(a => a.AverageMidweekOnline.GetValueOrDefault(0)) / MeetingAttendances2Weekend.Average(a => (a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0))) * 100, 0)}%)";

                textRange = paragraph.AppendText(value);

                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;
            }

            // Because the twelve-month window includes the six-month one, this test is the same as
            // checking that the six-month window has records.
            if (MeetingAttendances2Weekend.Any() && MeetingAttendances2Midweek.Any())
            {
                Paragraph paragraph = table.Rows[4].Cells[1].Paragraphs[0];

                double average = MeetingAttendances2Midweek.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0));
                string value = average.ToString("F2");

                if (BSPublishersAverage1 > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2Midweek.Average(a =>
                            a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)) /
                        BSPublishersAverage1 * 100, 0)}%)";

                TextRange textRange = paragraph.AppendText(value);
                // Colours the twelve-month combined midweek average against the six-month one
                // using the rounding rule in GetTextColor.
                textRange.CharacterFormat.TextColor = GetTextColor(
                    MeetingAttendances2Midweek.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;

                paragraph = table.Rows[4].Cells[2].Paragraphs[0];
                average = MeetingAttendances2Midweek.Average(a => a.AverageMidweek.GetValueOrDefault(0));
                value = average.ToString("F2");

                average = MeetingAttendances2Midweek.Average(a => (a.AverageMidweekOnline.GetValueOrDefault(0)));
                value = value + $" / {average.ToString("F2")}";

                if (MeetingAttendances2Midweek.Average(a => (a.AverageMidweekOnline.GetValueOrDefault(0))) > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2Midweek.Average(a => (a.AverageMidweekOnline.GetValueOrDefault(0)))
                                                    / MeetingAttendances2Midweek.Average(a => (a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0))) * 100
                        , 0)}%)";

                textRange = paragraph.AppendText(value);
                textRange.CharacterFormat.TextColor = GetTextColor(
                    MeetingAttendances2Midweek.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageMidweek.GetValueOrDefault(0) + a.AverageMidweekOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;
            }

            // The weekend cells repeat the midweek logic, using AverageWeekend and
            // AverageWeekendOnline over the same three windows.
            if (MeetingAttendances2.Any())
            {
                Paragraph paragraph = table.Rows[2].Cells[3].Paragraphs[0];
                double average = MeetingAttendances2.Average(a => (a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)));
                string value = average.ToString("F2");

                if (PublishersAverage > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)) / PublishersAverage * 100, 0)}%)";

                TextRange textRange = paragraph.AppendText(value);
                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;

                // Cell 4 gives the weekend in-person and online averages with the online share.
                // For example, 50 in person and 25 online give "50.00 / 25.00 (33%)".
                paragraph = table.Rows[2].Cells[4].Paragraphs[0];
                average = MeetingAttendances2.Average(a => a.AverageWeekend.GetValueOrDefault(0));
                value = average.ToString("F2");

                average = MeetingAttendances2.Average(a => a.AverageWeekendOnline.GetValueOrDefault(0));
                value = value + $" / {average.ToString("F2")}";

                if (MeetingAttendances2.Average(a => (a.AverageWeekendOnline.GetValueOrDefault(0))) > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2.Average(a => (a.AverageWeekendOnline.GetValueOrDefault(0))) / MeetingAttendances2.Average(a => (a.AverageWeekendOnline.GetValueOrDefault(0) + a.AverageWeekend.GetValueOrDefault(0))) * 100, 0)}%)";

                textRange = paragraph.AppendText(value);
                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;
            }

            // The six-month weekend row uses the same percentage denominator as the six-month
            // midweek row.
            if (MeetingAttendances2Weekend.Any())
            {
                Paragraph paragraph = table.Rows[3].Cells[3].Paragraphs[0];
                double average = MeetingAttendances2Weekend.Average(a => (a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)));
                string value = average.ToString("F2");

                if (BSPublishersAverage > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)) / BSPublishersAverage * 100, 0)}%)";

                TextRange textRange = paragraph.AppendText(value);
                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;

                paragraph = table.Rows[3].Cells[4].Paragraphs[0];
                average = MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0));
                value = average.ToString("F2");

                average = MeetingAttendances2Weekend.Average(a => a.AverageWeekendOnline.GetValueOrDefault(0));
                value = value + $" / {average.ToString("F2")}";

                if (MeetingAttendances2Weekend.Average(a => (a.AverageWeekendOnline.GetValueOrDefault(0))) > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2Weekend.Average(a => (a.AverageWeekendOnline.GetValueOrDefault(0))) / MeetingAttendances2Weekend.Average(a => (a.AverageWeekendOnline.GetValueOrDefault(0) + a.AverageWeekend.GetValueOrDefault(0))) * 100, 0)}%)";

                textRange = paragraph.AppendText(value);
                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;
            }

            // Twelve-month weekend row, coloured against the six-month weekend averages.
            if (MeetingAttendances2Weekend.Any() && MeetingAttendances2Midweek.Any())
            {
                Paragraph paragraph = table.Rows[4].Cells[3].Paragraphs[0];

                double average = MeetingAttendances2Midweek.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0));
                string value = average.ToString("F2");

                if (BSPublishersAverage1 > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2Midweek.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)) / BSPublishersAverage1 * 100, 0)}%)";

                TextRange textRange = paragraph.AppendText(value);
                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2Midweek.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;

                paragraph = table.Rows[4].Cells[4].Paragraphs[0];
                average = MeetingAttendances2Midweek.Average(a => a.AverageWeekend.GetValueOrDefault(0));
                value = average.ToString("F2");

                average = MeetingAttendances2Midweek.Average(a => a.AverageWeekendOnline.GetValueOrDefault(0));
                value = value + $" / {average.ToString("F2")}";

                if (MeetingAttendances2Midweek.Average(a => (a.AverageWeekendOnline.GetValueOrDefault(0))) > 0)
                    value = value + $" ({Math.Round(MeetingAttendances2Midweek.Average(a => (a.AverageWeekendOnline.GetValueOrDefault(0)))
                                                    / MeetingAttendances2Midweek.Average(a => (a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0))) * 100, 0)}%)";

                textRange = paragraph.AppendText(value);
                textRange.CharacterFormat.TextColor = GetTextColor(MeetingAttendances2Midweek.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)),
                    MeetingAttendances2Weekend.Average(a => a.AverageWeekend.GetValueOrDefault(0) + a.AverageWeekendOnline.GetValueOrDefault(0)));
                textRange.CharacterFormat.FontSize = 12;
            }


            // Table 7 receives the ccoReport image in its first cell. Image.FromStream decodes the
            // bytes, so bytes that are not a readable image throw and end the export through the
            // catch.
            table = (Table)doc.Sections[0].Tables[7];

            Paragraph paragragh = table.Rows[0].Cells[0].Paragraphs[0];
            paragragh.AppendPicture(Image.FromStream(new MemoryStream(ccoReport)));

            // Table 8 is the field service grid. Rows 1-3, 4-6, 7-9 and 10-12 are publishers,
            // auxiliary pioneers, regular pioneers and special pioneers plus field missionaries,
            // each split into three-, six- and twelve-month rows.
            table = (Table)doc.Sections[0].Tables[8];

            // Without LastCFSR there is no anchor for the windows, so table 8 keeps its template
            // content.
            if (LastCFSR != null)
            {
            // Each window runs from just after the day N months before LastCFSR up to LastCFSR,
            // matching the publisher averages above. All three windows contain LastCFSR, so none
            // is empty.
            var ThreeMonthReports = LocalCongregation.CongregationFieldServiceReports.Where(a =>
                a.Date.Date > LastCFSR.Date.AddMonths(-3).Date && a.Date.Date <= LastCFSR.Date);
            var SixMonthReports = LocalCongregation.CongregationFieldServiceReports.Where(a =>
                a.Date.Date > LastCFSR.Date.AddMonths(-6).Date && a.Date.Date <= LastCFSR.Date);
            var TwelveMonthReports = LocalCongregation.CongregationFieldServiceReports.Where(a =>
                a.Date.Date > LastCFSR.Date.AddMonths(-12).Date && a.Date.Date <= LastCFSR.Date);

            // Format string for the count column, resolved at run time and applied to all four
            // count groups.
            string countFormat = StringResolver.GetString(-280913978);
            TextRange range;

            // Average PublishersCount per report in each window. For example, reports of 70, 72
            // and 74 give 72.
            double PublishersCount = ThreeMonthReports.Average(a => a.PublishersCount);
            double PublishersCount6 = SixMonthReports.Average(a => a.PublishersCount);
            double PublishersCount12 = TwelveMonthReports.Average(a => a.PublishersCount);
            table.Rows[1].Cells[2].Paragraphs[0].Text = PublishersCount.ToString(countFormat);
            table.Rows[2].Cells[2].Paragraphs[0].Text = PublishersCount6.ToString(countFormat);
            table.Rows[3].Cells[2].Paragraphs[0].Text = PublishersCount12.ToString(countFormat);

            // Bible studies are rounded to whole numbers with banker's rounding, so an average of
            // 2.5 shows as 2. The per-publisher ratio below uses the unrounded average.
            double PublishersBS = Math.Round(ThreeMonthReports.Average(a => a.PublishersBibleStudies), 0);
            double PublishersBS6 = Math.Round(SixMonthReports.Average(a => a.PublishersBibleStudies), 0);
            double PublishersBS12 = Math.Round(TwelveMonthReports.Average(a => a.PublishersBibleStudies), 0);
            // Studies per publisher. For example, an average of 18 studies over 72 publishers
            // gives 0.25.
            double PublishersBSPer = ThreeMonthReports.Average(a => a.PublishersBibleStudies) / PublishersCount;
            double PublishersBSPer6 = SixMonthReports.Average(a => a.PublishersBibleStudies) / PublishersCount6;
            double PublishersBSPer12 = TwelveMonthReports.Average(a => a.PublishersBibleStudies) / PublishersCount12;

            // The three-month cell is coloured against the six-month value, and the six-month cell
            // against the twelve-month value. The twelve-month row has no longer window to compare
            // with, so it is written as plain text.
            range = table.Rows[1].Cells[4].Paragraphs[0].AppendText(PublishersBS + " (" + PublishersBSPer.ToString("F2") + ")");
            range.CharacterFormat.TextColor = GetTextColor(PublishersBS, PublishersBS6);
            range.CharacterFormat.FontSize = 12;
            range = table.Rows[2].Cells[4].Paragraphs[0].AppendText(PublishersBS6 + " (" + PublishersBSPer6.ToString("F2") + ")");
            range.CharacterFormat.TextColor = GetTextColor(PublishersBS6, PublishersBS12);
            range.CharacterFormat.FontSize = 12;
            // The twelve-month cell is set through Text, which replaces the paragraph text. It is
            // formatted with a resolved format string instead of "F2".
            table.Rows[3].Cells[4].Paragraphs[0].Text = PublishersBS12 + " (" + PublishersBSPer12.ToString(StringResolver.GetString(-280869183));

            // Average number of auxiliary pioneers per report in each window, shown with the
            // shared count format.
            double APCounts = ThreeMonthReports.Average(a => a.AuxiliaryPioneersCount);
            double APCounts6 = SixMonthReports.Average(a => a.AuxiliaryPioneersCount);
            double APCounts12 = TwelveMonthReports.Average(a => a.AuxiliaryPioneersCount);
            table.Rows[4].Cells[2].Paragraphs[0].Text = APCounts.ToString(countFormat);
            table.Rows[5].Cells[2].Paragraphs[0].Text = APCounts6.ToString(countFormat);
            table.Rows[6].Cells[2].Paragraphs[0].Text = APCounts12.ToString(countFormat);

            // Hours per auxiliary pioneer: the average total hours divided by the average count,
            // or 0 when no auxiliary pioneers are present. For example, counts 2, 4 and 3 average
            // to 3, hours 100, 200 and 150 average to 150, and the result is 50.00.
            double APHours = APCounts > 0 ? ThreeMonthReports.Average(a => a.AuxiliaryPioneersHours) / APCounts : 0;
            double APHours6 = APCounts6 > 0 ? SixMonthReports.Average(a => a.AuxiliaryPioneersHours) / APCounts6 : 0;
            double APHours12 = APCounts12 > 0 ? TwelveMonthReports.Average(a => a.AuxiliaryPioneersHours) / APCounts12 : 0;

            range = table.Rows[4].Cells[3].Paragraphs[0].AppendText(APHours.ToString("F2"));
            range.CharacterFormat.TextColor = GetTextColor(APHours, APHours6);
            range.CharacterFormat.FontSize = 12;
            range = table.Rows[5].Cells[3].Paragraphs[0].AppendText(APHours6.ToString("F2"));
            range.CharacterFormat.TextColor = GetTextColor(APHours6, APHours12);
            range.CharacterFormat.FontSize = 12;
            // The twelve-month hours are written without colour for the same reason as the other
            // twelve-month rows.
            table.Rows[6].Cells[3].Paragraphs[0].Text = APHours12.ToString("F2");

            // Auxiliary pioneer studies are rounded like the publisher studies. The per-pioneer
            // ratio is guarded by the count and falls back to 0.
            double APBS = Math.Round(ThreeMonthReports.Average(a => a.AuxiliaryPioneersBibleStudies), 0);
            double APBS6 = Math.Round(SixMonthReports.Average(a => a.AuxiliaryPioneersBibleStudies), 0);
            double APBS12 = Math.Round(TwelveMonthReports.Average(a => a.AuxiliaryPioneersBibleStudies), 0);
            double APBSPer = APCounts > 0 ? ThreeMonthReports.Average(a => a.AuxiliaryPioneersBibleStudies) / APCounts : 0;
            double APBSPer6 = APCounts6 > 0 ? SixMonthReports.Average(a => a.AuxiliaryPioneersBibleStudies) / APCounts6 : 0;
            double APBSPer12 = APCounts12 > 0 ? TwelveMonthReports.Average(a => a.AuxiliaryPioneersBibleStudies) / APCounts12 : 0;

            range = table.Rows[4].Cells[4].Paragraphs[0].AppendText(APBS + " (" + APBSPer.ToString("F2") + ")");
            range.CharacterFormat.TextColor = GetTextColor(APBS, APBS6);
            range.CharacterFormat.FontSize = 12;
            range = table.Rows[5].Cells[4].Paragraphs[0].AppendText(APBS6 + " (" + APBSPer6.ToString("F2") + ")");
            range.CharacterFormat.TextColor = GetTextColor(APBS6, APBS12);
            range.CharacterFormat.FontSize = 12;
            table.Rows[6].Cells[4].Paragraphs[0].Text = APBS12 + " (" + APBSPer12.ToString("F2") + ")";

            // Regular pioneer count averages feed rows 7 to 9 and serve as the divisor for the
            // hours and study ratios that follow.
            double RPCount = ThreeMonthReports.Average(a => a.RegularPioneersCount);
            double RPCount6 = SixMonthReports.Average(a => a.RegularPioneersCount);
            double RPCount12 = TwelveMonthReports.Average(a => a.RegularPioneersCount);
            table.Rows[7].Cells[2].Paragraphs[0].Text = RPCount.ToString(countFormat);
            table.Rows[8].Cells[2].Paragraphs[0].Text = RPCount6.ToString(countFormat);
            table.Rows[9].Cells[2].Paragraphs[0].Text = RPCount12.ToString(countFormat);

            // Hours per regular pioneer: the average total hours divided by the average count in
            // the same window.
            double RPHours = ThreeMonthReports.Average(a => a.RegularPioneersHours) / RPCount;
            double RPHours6 = SixMonthReports.Average(a => a.RegularPioneersHours) / RPCount6;
            double RPHours12 = TwelveMonthReports.Average(a => a.RegularPioneersHours) / RPCount12;

            range = table.Rows[7].Cells[3].Paragraphs[0].AppendText(RPHours.ToString("F2"));
            range.CharacterFormat.TextColor = GetTextColor(RPHours, RPHours6);
            range.CharacterFormat.FontSize = 12;
            range = table.Rows[8].Cells[3].Paragraphs[0].AppendText(RPHours6.ToString("F2"));
            range.CharacterFormat.TextColor = GetTextColor(RPHours6, RPHours12);
            range.CharacterFormat.FontSize = 12;
            table.Rows[9].Cells[3].Paragraphs[0].Text = RPHours12.ToString("F2");

            // Rounded regular pioneer studies per window, with the per-pioneer ratio in
            // parentheses. Colouring follows the same three-versus-six and six-versus-twelve
            // pattern.
            double RPBS = Math.Round(ThreeMonthReports.Average(a => a.RegularPioneersBibleStudies), 0);
            double RPBS6 = Math.Round(SixMonthReports.Average(a => a.RegularPioneersBibleStudies), 0);
            double RPBS12 = Math.Round(TwelveMonthReports.Average(a => a.RegularPioneersBibleStudies), 0);
            double RPBSPer = ThreeMonthReports.Average(a => a.RegularPioneersBibleStudies) / RPCount;
            double RPBSPer6 = SixMonthReports.Average(a => a.RegularPioneersBibleStudies) / RPCount6;
            double RPBSPer12 = TwelveMonthReports.Average(a => a.RegularPioneersBibleStudies) / RPCount12;

            range = table.Rows[7].Cells[4].Paragraphs[0].AppendText(RPBS + " (" + RPBSPer.ToString("F2") + ")");
            range.CharacterFormat.TextColor = GetTextColor(RPBS, RPBS6);
            range.CharacterFormat.FontSize = 12;
            range = table.Rows[8].Cells[4].Paragraphs[0].AppendText(RPBS6 + " (" + RPBSPer6.ToString("F2") + ")");
            range.CharacterFormat.TextColor = GetTextColor(RPBS6, RPBS12);
            range.CharacterFormat.FontSize = 12;
            table.Rows[9].Cells[4].Paragraphs[0].Text = RPBS12 + " (" + RPBSPer12.ToString("F2") + ")";

            // Special pioneers and field missionaries are added together in each report before
            // averaging, so rows 10 to 12 treat them as one group.
            double SPCount = ThreeMonthReports.Average(a => a.SpecialPioneersCount + a.FieldMissionariesCount);
            double SPCount6 = SixMonthReports.Average(a => a.SpecialPioneersCount + a.FieldMissionariesCount);
            double SPCount12 = TwelveMonthReports.Average(a => a.SpecialPioneersCount + a.FieldMissionariesCount);
            table.Rows[10].Cells[2].Paragraphs[0].Text = SPCount.ToString(countFormat);
            table.Rows[11].Cells[2].Paragraphs[0].Text = SPCount6.ToString(countFormat);
            table.Rows[12].Cells[2].Paragraphs[0].Text = SPCount12.ToString(countFormat);

            // Hours per person in the combined group, guarded so that an empty group shows 0.00
            // instead of dividing by zero.
            double SPHours = SPCount > 0 ? ThreeMonthReports.Average(a => a.SpecialPioneersHours + a.FieldMissionariesHours) / SPCount : 0;
            double SPHours6 = SPCount6 > 0 ? SixMonthReports.Average(a => a.SpecialPioneersHours + a.FieldMissionariesHours) / SPCount6 : 0;
            double SPHours12 = SPCount12 > 0 ? TwelveMonthReports.Average(a => a.SpecialPioneersHours + a.FieldMissionariesHours) / SPCount12 : 0;

            range = table.Rows[10].Cells[3].Paragraphs[0].AppendText(SPHours.ToString("F2"));
            range.CharacterFormat.TextColor = GetTextColor(SPHours, SPHours6);
            range.CharacterFormat.FontSize = 12;
            range = table.Rows[11].Cells[3].Paragraphs[0].AppendText(SPHours6.ToString("F2"));
            range.CharacterFormat.TextColor = GetTextColor(SPHours6, SPHours12);
            range.CharacterFormat.FontSize = 12;
            table.Rows[12].Cells[3].Paragraphs[0].Text = SPHours12.ToString("F2");

            // Combined studies are rounded, and the per-person ratio is guarded by the combined
            // count in the same way.
            double SPBS = Math.Round(ThreeMonthReports.Average(a => a.SpecialPioneersBibleStudies + a.FieldMissionariesBibleStudies), 0);
            double SPBS6 = Math.Round(SixMonthReports.Average(a => a.SpecialPioneersBibleStudies + a.FieldMissionariesBibleStudies), 0);
            double SPBS12 = Math.Round(TwelveMonthReports.Average(a => a.SpecialPioneersBibleStudies + a.FieldMissionariesBibleStudies), 0);
            double SPBSPer = SPCount > 0 ? ThreeMonthReports.Average(a => a.SpecialPioneersBibleStudies + a.FieldMissionariesBibleStudies) / SPCount : 0;
            double SPBSPer6 = SPCount6 > 0 ? SixMonthReports.Average(a => a.SpecialPioneersBibleStudies + a.FieldMissionariesBibleStudies) / SPCount6 : 0;
            double SPBSPer12 = SPCount12 > 0 ? TwelveMonthReports.Average(a => a.SpecialPioneersBibleStudies + a.FieldMissionariesBibleStudies) / SPCount12 : 0;

            range = table.Rows[10].Cells[4].Paragraphs[0].AppendText(SPBS + " (" + SPBSPer.ToString("F2") + ")");
            range.CharacterFormat.TextColor = GetTextColor(SPBS, SPBS6);
            range.CharacterFormat.FontSize = 12;
            range = table.Rows[11].Cells[4].Paragraphs[0].AppendText(SPBS6 + " (" + SPBSPer6.ToString("F2") + ")");
            range.CharacterFormat.TextColor = GetTextColor(SPBS6, SPBS12);
            range.CharacterFormat.FontSize = 12;
            table.Rows[12].Cells[4].Paragraphs[0].Text = SPBS12 + " (" + SPBSPer12.ToString("F2") + ")";
            }

            // Table 9 receives the secretaryReport image in its first cell. This runs whether or
            // not LastCFSR exists.
            table = (Table)doc.Sections[0].Tables[9];

            paragragh = table.Rows[0].Cells[0].Paragraphs[0];
            // A new MemoryStream is built from the byte array, so the array itself is not changed.
            paragragh.AppendPicture(Image.FromStream(new MemoryStream(secretaryReport)));

            // Every format writes to PDFDestination. The PDF and Html choices pass Spire
            // FileFormat values by number. Any other ExportFormat value saves nothing but still
            // returns true.
            if (exportFormatType == ExportFormat.Word)
                doc.SaveToFile(PDFDestination, FileFormat.Docx);
            else if (exportFormatType == ExportFormat.PDF)
                doc.SaveToFile(PDFDestination, (FileFormat)19);
            else if (exportFormatType == ExportFormat.Html)
                doc.SaveToFile(PDFDestination, (FileFormat)25);
            else if (exportFormatType == ExportFormat.Image)
            {
                // Renders only page index 0 of the document to an image and saves it as PNG, so
                // pages after the first do not appear in the image output.
                var outputImage = doc.SaveToImages(0, (ImageType)7);
                outputImage.Save(PDFDestination, System.Drawing.Imaging.ImageFormat.Png);
            }

            // Close releases the document only after a successful save. Control reaches the true
            // return only when every step above completed.
            doc.Close();
            return true;
        }

        catch (Exception e)
        {
            // Passes the exception to the shared reporting helper together with the congregation's
            // ProgramUI, then returns false so the caller can tell the export failed.
            HelperMethods.ReportException(e, LocalCongregation.ProgramUI);
            return false;
        }
    }

    /// <summary>
    /// Picks the colour for a figure compared with a longer-window baseline. Rounding both values
    /// to one decimal keeps tiny differences from showing as a change.
    /// </summary>
    private System.Drawing.Color GetTextColor(double number, double number1)
    {
        // Equal after rounding gives Black, higher gives DarkGreen, and lower gives Red. For
        // example, 12.34 against 12.31 rounds to 12.3 each and is Black, while 12.36 against 12.31
        // becomes 12.4 against 12.3 and is DarkGreen.
        if (Math.Round(number, 1) == Math.Round(number1, 1))
            return System.Drawing.Color.Black;
        else if (Math.Round(number, 1) > Math.Round(number1, 1))
            return System.Drawing.Color.DarkGreen;
        else
            return System.Drawing.Color.Red;
    }
}
