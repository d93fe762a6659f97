/*
 * Fills a document template with each student's assignment history over a month range, then saves
 * it as Word, PDF, RTF or a PNG image. The one public method loads the template and replaces its
 * placeholder tags with localized labels and congregation data. It then writes one row per student
 * into two tables, brothers into the second table of the first section and sisters into the third.
 * Each row holds the student's label, newline-joined part titles, matching dates and an assignment
 * count. Progress is pushed to the view model as students are processed, and any exception is
 * reported and yields false.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Linq;
using static System.String;
using DateTime = System.DateTime;

/// <summary>
/// Holds no state of its own beyond the view model, so one instance can run several exports in
/// turn.
/// </summary>
internal sealed class ScheduleDocumentExporter2
{
    /// <summary>
    /// Supplies people, assignments, schedules, settings and localized strings, and receives the
    /// progress value during export.
    /// </summary>
    private readonly CongregationDataViewModel viewModel;

    public ScheduleDocumentExporter2(CongregationDataViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    /// <summary>
    /// Returns true once the document is closed without an exception. The end month counts in full:
    /// assignments are kept from startMonth.Date up to but not including endMonth.Date plus one
    /// month. So a range from month 1 to month 3 keeps dates through the end of month 3.
    /// </summary>
    public bool ExportSchedule(SelectableItem2 startMonth, SelectableItem2 endMonth, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat exportFormat)
    {
        var success = false;
        try
        {
            viewModel.WaitingProgressPercent = 0;
            // Each student handled adds this share, so the brothers' and sisters' loops together
            // move the value toward 100. For example, 8 students add 12.5 each. With no students
            // the quotient is infinite, but neither loop runs, so it is never added.
            var percentAdd = 100.0d / viewModel.PersonsListHere.Where(par => par.CLMStudent).Count();
            var range = NWS_Desktop.Helpers.HelperMethods.GetMonthRangeString(startMonth, endMonth, viewModel.CongregationLanguageCultureInfo);
            var document = new Document();
            document.LoadFromFile(templatePath);
            // Placeholders are replaced before the tables are filled, so tags anywhere in the
            // template are covered whatever the table content.
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScSchoolHistory/>", viewModel.CongregationLanguageUI.SchoolUsageHistory);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScCongregationName/>", viewModel.Congregation.Name);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScPeriodRange/>", range);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScBrothers/>", viewModel.CongregationLanguageUI.Brothers);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScSisters/>", viewModel.CongregationLanguageUI.Sisters);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScName/>", viewModel.CongregationLanguageUI.Name);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScAssignments/>", viewModel.CongregationLanguageUI.Assignments);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScDate/>", viewModel.CongregationLanguageUI.Date);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScCount/>", viewModel.CongregationLanguageUI.Count);
            // Stamps the current time using the user's configured date format, prefixed by the
            // localized label.
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<NWScPrintDate/>", viewModel.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(viewModel.Settings.DateFormat));
            // Sections[0].Tables[1] is the second table of the first section. Row 0 is left as it
            // is and filling starts at row 1.
            var tableBrothers = document.Sections[0].Tables[1] as Table;
            // Row index into the table. Row 1 already exists in the template, so the first student
            // writes into its existing paragraphs. Every later student appends a row, which then
            // has index dti.
            var dti = 1;
            var brothers = viewModel.PersonsListHere.Where(par => par.CLMStudent && par.Gender == Gender.Male).ToList();
            for (var i1 = 0; i1 < brothers.Count(); i1++)
            {
                viewModel.WaitingProgressPercent += percentAdd;
                if (dti == 1)
                    tableBrothers.Rows[dti].Cells[0].Paragraphs[0].Text = viewModel.GetPersonLabel(brothers[i1].ID, nameFormat, false);
                else
                {
                    // Appends a row copying the formatting of the previous one. Its cells get new
                    // paragraphs rather than the ones indexed for row 1.
                    tableBrothers.AddRow(true);
                    tableBrothers.Rows[dti].Cells[0].AddParagraph().Text = viewModel.GetPersonLabel(brothers[i1].ID, nameFormat, false);
                }

                var ts = string.Empty;
                var tb = string.Empty;
                // A deferred query over the student's parts in the range, sorted by date. The
                // foreach, each Last() call and Count() evaluate it again.
                var assignment = viewModel.CLMAssignmentsList.Where(a =>
                        brothers[i1].MatchesPersonIDOrID(a.PersonID) && a.Date >= startMonth.Date && a.Date < endMonth.Date.AddMonths(1))
                    .Where(a => NWS_Desktop.Helpers.HelperMethods.IsApplyOrBibleReadingPart(a.PartType)).OrderBy(a => a.Date);
                foreach (var ccr in assignment)
                {
                    // Finds the schedule for the same calendar day. An assignment with no such
                    // schedule adds no text, yet it is still included in the count column.
                    var schedule = viewModel.CLMSchedulesList.FirstOrDefault(a => a.Date.Date == ccr.Date.Date);
                    if (schedule != null)
                    {
                        // Resolves the displayed part type from the assignment's part type
                        // together with that day's schedule.
                        var appliedPartType = NWS_Desktop.Helpers.HelperMethods.GetApplyPartType(ccr.PartType, schedule);
                        // Branch order matters: Bible reading is tested first, then assistant
                        // parts, before the generic apply-part label.
                        if (ccr.PartType == PartTypes.BibleReading)
                            ts += viewModel.CongregationLanguageUI.BibleReading;
                        else if (NWS_Desktop.Helpers.HelperMethods.IsAssistantPart(ccr.PartType))
                            ts += viewModel.CongregationLanguageUI.AssistantCLM;
                        else if (NWS_Desktop.Helpers.HelperMethods.IsApplyOrBibleReadingPart(ccr.PartType))
                        {
                            ts += UiLabelResolver.GetApplyPartLabel(viewModel.CongregationLanguageUI, appliedPartType, Empty);
                        }
                        else
                            ts += viewModel.GetPartDisplayTitle(ccr.Date, ccr.PartType, ccr.LanguageGroupID);

                        tb += ccr.Date.ToString(viewModel.Settings.DateFormat);
                        // Inserts line breaks only between entries, so both cells end without a
                        // trailing break.
                        if (ccr != assignment.Last())
                        {
                            ts += Environment.NewLine;
                            tb += Environment.NewLine;
                        }
                    }
                }

                if (dti == 1)
                {
                    tableBrothers.Rows[dti].Cells[1].Paragraphs[0].Text = ts;
                    tableBrothers.Rows[dti].Cells[2].Paragraphs[0].Text = tb;
                }
                else
                {
                    tableBrothers.Rows[dti].Cells[1].AddParagraph().Text = ts;
                    tableBrothers.Rows[dti].Cells[2].AddParagraph().Text = tb;
                }

                // Count of every matched assignment in the range, including those skipped above
                // for lacking a schedule.
                if (dti == 1)
                    tableBrothers.Rows[dti].Cells[3].Paragraphs[0].Text = assignment.Count().ToString();
                else
                    tableBrothers.Rows[dti].Cells[3].AddParagraph().Text =
                        assignment.Count().ToString();
                dti++;
            }

            // Sisters go into the third table, reusing the same variables, and the row index
            // restarts at the template's first data row.
            tableBrothers = document.Sections[0].Tables[2] as Table;
            dti = 1;
            var sisters = viewModel.PersonsListHere.Where(par => par.CLMStudent && par.Gender == Gender.Female).ToList();
            for (var i1 = 0; i1 < sisters.Count(); i1++)
            {
                viewModel.WaitingProgressPercent += percentAdd;
                if (dti == 1)
                    tableBrothers.Rows[dti].Cells[0].Paragraphs[0].Text = viewModel.GetPersonLabel(sisters[i1].ID, nameFormat, false);
                else
                {
                    tableBrothers.AddRow(true);
                    tableBrothers.Rows[dti].Cells[0].AddParagraph().Text = viewModel.GetPersonLabel(sisters[i1].ID, nameFormat, false);
                }

                var ts = string.Empty;
                var tb = string.Empty;
                var assignment = viewModel.CLMAssignmentsList.Where(a =>
                        sisters[i1].MatchesPersonIDOrID(a.PersonID) && a.Date >= startMonth.Date && a.Date < endMonth.Date.AddMonths(1))
                    .Where(a => NWS_Desktop.Helpers.HelperMethods.IsApplyOrBibleReadingPart(a.PartType)).OrderBy(a => a.Date);
                foreach (var ccr in assignment)
                {
                    // Unlike the brothers' loop, titles here come straight from
                    // GetPartDisplayTitle, with no schedule lookup.
                    ts += viewModel.GetPartDisplayTitle(ccr.Date, ccr.PartType, ccr.LanguageGroupID);
                    tb += ccr.Date.ToString(viewModel.Settings.DateFormat);
                    if (ccr != assignment.Last())
                    {
                        ts += Environment.NewLine;
                        tb += Environment.NewLine;
                    }
                }

                if (dti == 1)
                {
                    tableBrothers.Rows[dti].Cells[1].Paragraphs[0].Text = ts;
                    tableBrothers.Rows[dti].Cells[2].Paragraphs[0].Text = tb;
                }
                else
                {
                    tableBrothers.Rows[dti].Cells[1].AddParagraph().Text = ts;
                    tableBrothers.Rows[dti].Cells[2].AddParagraph().Text = tb;
                }

                if (dti == 1)
                    tableBrothers.Rows[dti].Cells[3].Paragraphs[0].Text = assignment.Count().ToString();
                else
                    tableBrothers.Rows[dti].Cells[3].AddParagraph().Text =
                        assignment.Count().ToString();
                dti++;
            }

            // An export format other than the four handled writes no file, yet the method still
            // returns true.
            if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Word)
                document.SaveToFile(outputPath, FileFormat.Docx);
            else if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.PDF)
                document.SaveToFile(outputPath, FileFormat.PDF);
            else if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.RTF)
                document.SaveToFile(outputPath, FileFormat.Rtf);
            else if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Image)
            {
                // Renders only page index 0 as a bitmap, then writes it in PNG format.
                var image = document.SaveToImages(0, ImageType.Bitmap);
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Releases the loaded document after saving.
            document.Close();
            success = true;
        }
        catch (Exception ex)
        {
            // Reports the exception through the program UI object, and false is returned instead
            // of rethrowing.
            NWS_Desktop.Helpers.HelperMethods.ReportException(ex, viewModel.ProgramUI);
            success = false;
        }

        return success;
    }
}
