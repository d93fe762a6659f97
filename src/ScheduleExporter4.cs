/*
 * Fills a Word template with each man's meeting-assignment history over a range of months and
 * saves it as Word, PDF, XPS or a PNG image. The template is loaded from disk, its text
 * placeholders are swapped for the congregation name, the date range and localized labels, and
 * then three tables are filled in turn: elders, ministerial servants, and male publishers. Every
 * person gets a row with their name, their assignments in date order, the matching dates, and a
 * per-type count summary. Progress is pushed to the view model's WaitingProgressPercent as each
 * person is written, and any exception is reported and turned into a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;

/// <summary>
/// Stateless apart from the view model it reads people, assignments, settings and localized labels
/// from, and whose progress value it updates.
/// </summary>
internal sealed class ScheduleExporter4
{
    /// <summary>
    /// Source of every piece of data written to the document, and the target of progress updates.
    /// </summary>
    private readonly CongregationDataViewModel window;

    /// <summary>
    /// Keeps the view model so later export calls can read its current lists and settings.
    /// </summary>
    public ScheduleExporter4(CongregationDataViewModel window) => this.window = window;

    /// <summary>
    /// Returns true once the file is written and false if anything threw; the exception is reported
    /// first. sourcePath must point to a template with at least four tables in its first section,
    /// and tables 1 to 3 must each have a row at index 1.
    /// </summary>
    public bool ExportScheduleDocument(
        SelectableItem2 startDate, SelectableItem2 endDate, NameFormat nameFormat,
        string sourcePath, string destPath, ExportFormat exportFormat)
    {
        try
        {
            // Progress starts at zero, and each person written adds one step.
            this.window.WaitingProgressPercent = 0;

            // Step size is 100 divided by the number of elders plus ministerial servants, for
            // example 4 elders and 6 servants give 10.0 per person. Male publishers also add steps
            // in the third table, but they are not counted here.
            var onePerson1 = 100.00 / (from a in this.window.PersonsListHere
                                       where a.Privilege == Privilege.E || a.Privilege == Privilege.MS
                                       select a).Count();

            // Month-range text built from the two selections in the congregation's culture; it
            // fills the first <<DATE>> placeholder below.
            string dateOnDoc = HelperMethods.GetMonthRangeString(startDate, endDate, this.window.CongregationLanguageCultureInfo);
            var doc = new Document();
            // The template file is read in full here; the output goes to destPath, so the file at
            // sourcePath is not written to by this method.
            doc.LoadFromFile(sourcePath);
            // Placeholders are replaced in this order. <<DATE>> appears twice: the first call
            // inserts the month range, and the later call uses the localized "Date" label.
            HelperMethods.ReplaceDocumentText(doc, "<<CLM ASSIGNMENTS>>", this.window.CongregationLanguageUI.NonSchoolUsageHistory);
            HelperMethods.ReplaceDocumentText(doc, "<<CONGREGATION>>", this.window.Congregation.Name);
            HelperMethods.ReplaceDocumentText(doc, "<<DATE>>", dateOnDoc);
            HelperMethods.ReplaceDocumentText(doc, "<<ELDERS>>", this.window.CongregationLanguageUI.Elders);
            HelperMethods.ReplaceDocumentText(doc, "<<MINISTERIAL SERVANTS>>", this.window.CongregationLanguageUI.MinisterialServants);
            HelperMethods.ReplaceDocumentText(doc, "<<BROTHERS>>", this.window.CongregationLanguageUI.Brothers);
            HelperMethods.ReplaceDocumentText(doc, "<<NAME>>", this.window.CongregationLanguageUI.Name);
            HelperMethods.ReplaceDocumentText(doc, "<<ASSIGNMENTS>>", this.window.CongregationLanguageUI.Assignments);
            HelperMethods.ReplaceDocumentText(doc, "<<DATE>>", this.window.CongregationLanguageUI.Date);
            HelperMethods.ReplaceDocumentText(doc, "<<COUNT>>", this.window.CongregationLanguageUI.Count);
            // Printed stamp: the localized word, a space, then the current local time in the
            // user's configured date format.
            HelperMethods.ReplaceDocumentText(doc, "<<PRINTED>>", this.window.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(this.window.Settings.DateFormat));

            Table table;
            int i;

            // Table 1 of the first section holds elders; row 0 is left as is and people start at
            // row 1.
            table = doc.Sections[0].Tables[1] as Table;
            // i tracks the table row being written, separately from j, which indexes the person
            // list.
            i = 1;
            // Elders in the order they appear in PersonsListHere, since no sort is applied.
            List<Person> personsElders = (from a in this.window.PersonsListHere
                                          where a.Privilege == Privilege.E
                                          select a).ToList();

            for (int j = 0; j < personsElders.Count; j++)
            {
                // Progress advances before the row is written, so it rises even if this person has
                // no assignments.
                this.window.WaitingProgressPercent += onePerson1;

                // The first person reuses the template's existing row 1 and its first paragraph.
                // Each later person gets a new row appended at the end, which is index i because
                // rows are added one per person.
                if (i == 1)
                    table.Rows[i].Cells[0].Paragraphs[0].Text = this.window.GetPersonLabel(personsElders[j].ID, nameFormat, false);
                else
                {
                    // The returned row is discarded; it is reached again below through Rows[i].
                    _ = table.AddRow(true);
                    _ = table.Rows[i].Cells[0].AddParagraph().Text = this.window.GetPersonLabel(personsElders[j].ID, nameFormat, false);
                }

                // Assignment names and dates are built as two parallel newline-separated lists, so
                // line n of each column refers to the same assignment.
                string assignments = string.Empty, dates = string.Empty;

                // Deferred query: a person matches by MatchesPersonIDOrID, the date must fall from
                // startDate.Date up to but not including one month after endDate.Date, and part
                // types for which IsApplyOrBibleReadingPart is true are left out. For example, an
                // end of 1 March admits everything before 1 April. Results are sorted by date.
                var assignmentsPerson = from a in window.CLMAssignmentsList
                                        where personsElders[j].MatchesPersonIDOrID(a.PersonID) && a.Date >= startDate.Date && a.Date < endDate.Date.AddMonths(1) && !HelperMethods.IsApplyOrBibleReadingPart(a.PartType)
                                        orderby a.Date
                                        select a;

                // A person with no matching assignments leaves both strings empty, so the cells
                // below get empty text.
                foreach (var m in assignmentsPerson)
                {
                    assignments += UiLabelResolver.GetPartTypeName(this.window.CongregationLanguageUI, m.PartType) + Environment.NewLine;
                    dates += m.Date.ToString(this.window.Settings.DateFormat) + Environment.NewLine;
                }

                // Same first-row rule as for the name cell: row 1 writes into the existing
                // paragraph, later rows add one.
                if (i == 1)
                {
                    // Trimming the newline characters from both ends removes the trailing line
                    // break left by the loop above.
                    table.Rows[i].Cells[1].Paragraphs[0].Text = assignments.Trim(Environment.NewLine.ToCharArray());
                    table.Rows[i].Cells[2].Paragraphs[0].Text = dates.Trim(Environment.NewLine.ToCharArray());
                }
                else
                {
                    _ = table.Rows[i].Cells[1].AddParagraph().Text = assignments.Trim(Environment.NewLine.ToCharArray());
                    _ = table.Rows[i].Cells[2].AddParagraph().Text = dates.Trim(Environment.NewLine.ToCharArray());
                }

                // Each Count runs the deferred query again over CLMAssignmentsList, so the counts
                // always match the filter used for the lists above.
                int countChairman = assignmentsPerson.Count(a => a.PartType == PartTypes.Chairman);
                int countCoch = assignmentsPerson.Count(a => a.PartType == PartTypes.AuxiliaryClassroomCounselor);
                // Opening and closing prayers are added together into one total.
                int countPrayers = assignmentsPerson.Count(a => a.PartType == PartTypes.ClosingPrayer || a.PartType == PartTypes.OpeningPrayer);
                int countTreasures = assignmentsPerson.Count(a => a.PartType == PartTypes.TreasuresTalk);
                int countSpiritualGems = assignmentsPerson.Count(a => a.PartType == PartTypes.SpiritualGems);
                // Both Living part types count toward one living-parts figure.
                int countLivings = assignmentsPerson.Count(a => a.PartType == PartTypes.Living1 || a.PartType == PartTypes.Living2);
                int countWt = assignmentsPerson.Count(a => a.PartType == PartTypes.CBS);
                int countWtReader = assignmentsPerson.Count(a => a.PartType == PartTypes.CBSReader);

                // Only part types with a nonzero count get a line, so a person with no assignments
                // gets an empty summary cell.
                string summary = string.Empty;
                if (countChairman > 0)
                    summary += this.window.CongregationLanguageUI.Chairman + ": " + countChairman + Environment.NewLine;
                if (countCoch > 0)
                    summary += this.window.CongregationLanguageUI.AuxiliaryClassroomCounselor + ": " + countCoch + Environment.NewLine;
                if (countPrayers > 0)
                    summary += this.window.CongregationLanguageUI.Prayers + ": " + countPrayers + Environment.NewLine;
                if (countTreasures > 0)
                    summary += this.window.CongregationLanguageUI.TreasuresFromGodsWordShort + ": " + countTreasures + Environment.NewLine;
                if (countSpiritualGems > 0)
                    summary += this.window.CongregationLanguageUI.SpiritualGems + ": " + countSpiritualGems + Environment.NewLine;
                if (countLivings > 0)
                    summary += this.window.CongregationLanguageUI.LivingParts + ": " + countLivings + Environment.NewLine;
                if (countWt > 0)
                    summary += this.window.CongregationLanguageUI.CongregationBibleStudyAbbreviation + ": " + countWt + Environment.NewLine;
                // The reader label is the study abbreviation joined directly to the localized
                // "Reader" word, with no space between them.
                if (countWtReader > 0)
                    summary += this.window.CongregationLanguageUI.CongregationBibleStudyAbbreviation + this.window.CongregationLanguageUI.Reader + ": " + countWtReader + Environment.NewLine;

                // The summary goes in cell 3, using the same first-row rule as the other cells.
                if (i == 1)
                    table.Rows[i].Cells[3].Paragraphs[0].Text = summary.Trim(Environment.NewLine.ToCharArray());
                else
                    table.Rows[i].Cells[3].AddParagraph().Text = summary.Trim(Environment.NewLine.ToCharArray());

                // Moves to the next table row; this only happens at the end of the iteration.
                i++;
            }

            // Table 2 takes ministerial servants and follows the same row layout and rules as the
            // elders table.
            table = doc.Sections[0].Tables[2] as Table;
            // Row counter is reset because this is a different table.
            i = 1;
            // Ministerial servants, kept in their order in PersonsListHere.
            List<Person> personsBrothers = (from a in this.window.PersonsListHere
                                            where a.Privilege == Privilege.MS
                                            select a).ToList();

            for (int j = 0; j < personsBrothers.Count; j++)
            {
                // These steps fall within the 100 percent total, since servants were part of the
                // divisor.
                this.window.WaitingProgressPercent += onePerson1;

                if (i == 1)
                    table.Rows[i].Cells[0].Paragraphs[0].Text = this.window.GetPersonLabel(personsBrothers[j].ID, nameFormat, false);
                else
                {
                    _ = table.AddRow(true);
                    _ = table.Rows[i].Cells[0].AddParagraph().Text = this.window.GetPersonLabel(personsBrothers[j].ID, nameFormat, false);
                }

                string assignments = string.Empty, dates = string.Empty;

                // Same filter and date window as for elders: assignments are matched by person,
                // limited to the month range, and sorted by date.
                var assignmentsPerson = from a in this.window.CLMAssignmentsList
                                        where personsBrothers[j].MatchesPersonIDOrID(a.PersonID) && a.Date >= startDate.Date && a.Date < endDate.Date.AddMonths(1) && !HelperMethods.IsApplyOrBibleReadingPart(a.PartType)
                                        orderby a.Date
                                        select a;

                foreach (var m in assignmentsPerson)
                {
                    assignments += UiLabelResolver.GetPartTypeName(this.window.CongregationLanguageUI, m.PartType) + Environment.NewLine;
                    dates += m.Date.ToString(this.window.Settings.DateFormat) + Environment.NewLine;
                }

                if (i == 1)
                {
                    table.Rows[i].Cells[1].Paragraphs[0].Text = assignments.Trim(Environment.NewLine.ToCharArray());
                    table.Rows[i].Cells[2].Paragraphs[0].Text = dates.Trim(Environment.NewLine.ToCharArray());
                }
                else
                {
                    _ = table.Rows[i].Cells[1].AddParagraph().Text = assignments.Trim(Environment.NewLine.ToCharArray());
                    _ = table.Rows[i].Cells[2].AddParagraph().Text = dates.Trim(Environment.NewLine.ToCharArray());
                }

                // Counted the same way as in the elders table, so the summaries of the two tables
                // use the same categories.
                int countChairman = assignmentsPerson.Count(a => a.PartType == PartTypes.Chairman);
                int countCoch = assignmentsPerson.Count(a => a.PartType == PartTypes.AuxiliaryClassroomCounselor);
                int countPrayers = assignmentsPerson.Count(a => a.PartType == PartTypes.ClosingPrayer || a.PartType == PartTypes.OpeningPrayer);
                int countTreasures = assignmentsPerson.Count(a => a.PartType == PartTypes.TreasuresTalk);
                int countSpiritualGems = assignmentsPerson.Count(a => a.PartType == PartTypes.SpiritualGems);
                int countLivings = assignmentsPerson.Count(a => a.PartType == PartTypes.Living1 || a.PartType == PartTypes.Living2);
                int countWt = assignmentsPerson.Count(a => a.PartType == PartTypes.CBS);
                int countWtReader = assignmentsPerson.Count(a => a.PartType == PartTypes.CBSReader);

                string summary = string.Empty;
                if (countChairman > 0)
                    summary += this.window.CongregationLanguageUI.Chairman + ": " + countChairman + Environment.NewLine;
                if (countCoch > 0)
                    summary += this.window.CongregationLanguageUI.AuxiliaryClassroomCounselor + ": " + countCoch + Environment.NewLine;
                if (countPrayers > 0)
                    summary += this.window.CongregationLanguageUI.Prayers + ": " + countPrayers + Environment.NewLine;
                if (countTreasures > 0)
                    summary += this.window.CongregationLanguageUI.TreasuresFromGodsWordShort + ": " + countTreasures + Environment.NewLine;
                if (countSpiritualGems > 0)
                    summary += this.window.CongregationLanguageUI.SpiritualGems + ": " + countSpiritualGems + Environment.NewLine;
                if (countLivings > 0)
                    summary += this.window.CongregationLanguageUI.LivingParts + ": " + countLivings + Environment.NewLine;
                if (countWt > 0)
                    summary += this.window.CongregationLanguageUI.CongregationBibleStudyAbbreviation + ": " + countWt + Environment.NewLine;
                if (countWtReader > 0)
                    summary += this.window.CongregationLanguageUI.CongregationBibleStudyAbbreviation + this.window.CongregationLanguageUI.Reader + ": " + countWtReader + Environment.NewLine;

                // The summary cell again follows the first-row rule.
                if (i == 1)
                    table.Rows[i].Cells[3].Paragraphs[0].Text = summary.Trim(Environment.NewLine.ToCharArray());
                else
                    table.Rows[i].Cells[3].AddParagraph().Text = summary.Trim(Environment.NewLine.ToCharArray());

                i++;
            }

            // Table 3 takes male publishers and uses the same row layout.
            table = doc.Sections[0].Tables[3] as Table;
            i = 1;
            // Men with no privilege beyond publisher; elders and ministerial servants already
            // appear in the earlier tables.
            List<Person> personsOthers = (from a in this.window.PersonsListHere
                                          where a.Privilege == Privilege.PUB && a.Gender == Gender.Male
                                          select a).ToList();

            for (int j = 0; j < personsOthers.Count; j++)
            {
                // Publishers were not in the step divisor, so these additions take the total
                // beyond 100 whenever any are present.
                this.window.WaitingProgressPercent += onePerson1;

                if (i == 1)
                    table.Rows[i].Cells[0].Paragraphs[0].Text = this.window.GetPersonLabel(personsOthers[j].ID, nameFormat, false);
                else
                {
                    _ = table.AddRow(true);
                    _ = table.Rows[i].Cells[0].AddParagraph().Text = this.window.GetPersonLabel(personsOthers[j].ID, nameFormat, false);
                }

                string assignments = string.Empty, dates = string.Empty;

                // Same assignment filter as the other two tables.
                var assignmentsPerson = from a in this.window.CLMAssignmentsList
                                        where personsOthers[j].MatchesPersonIDOrID(a.PersonID) && a.Date >= startDate.Date && a.Date < endDate.Date.AddMonths(1) && !HelperMethods.IsApplyOrBibleReadingPart(a.PartType)
                                        orderby a.Date
                                        select a;

                foreach (var m in assignmentsPerson)
                {
                    assignments += UiLabelResolver.GetPartTypeName(this.window.CongregationLanguageUI, m.PartType) + Environment.NewLine;
                    dates += m.Date.ToString(this.window.Settings.DateFormat) + Environment.NewLine;
                }

                if (i == 1)
                {
                    table.Rows[i].Cells[1].Paragraphs[0].Text = assignments.Trim(Environment.NewLine.ToCharArray());
                    table.Rows[i].Cells[2].Paragraphs[0].Text = dates.Trim(Environment.NewLine.ToCharArray());
                }
                else
                {
                    _ = table.Rows[i].Cells[1].AddParagraph().Text = assignments.Trim(Environment.NewLine.ToCharArray());
                    _ = table.Rows[i].Cells[2].AddParagraph().Text = dates.Trim(Environment.NewLine.ToCharArray());
                }

                // The same eight counts as in the other tables.
                int countChairman = assignmentsPerson.Count(a => a.PartType == PartTypes.Chairman);
                int countCoch = assignmentsPerson.Count(a => a.PartType == PartTypes.AuxiliaryClassroomCounselor);
                int countPrayers = assignmentsPerson.Count(a => a.PartType == PartTypes.ClosingPrayer || a.PartType == PartTypes.OpeningPrayer);
                int countTreasures = assignmentsPerson.Count(a => a.PartType == PartTypes.TreasuresTalk);
                int countSpiritualGems = assignmentsPerson.Count(a => a.PartType == PartTypes.SpiritualGems);
                int countLivings = assignmentsPerson.Count(a => a.PartType == PartTypes.Living1 || a.PartType == PartTypes.Living2);
                int countWt = assignmentsPerson.Count(a => a.PartType == PartTypes.CBS);
                int countWtReader = assignmentsPerson.Count(a => a.PartType == PartTypes.CBSReader);

                string summary = string.Empty;
                if (countChairman > 0)
                    summary += this.window.CongregationLanguageUI.Chairman + ": " + countChairman + Environment.NewLine;
                if (countCoch > 0)
                    summary += this.window.CongregationLanguageUI.AuxiliaryClassroomCounselor + ": " + countCoch + Environment.NewLine;
                if (countPrayers > 0)
                    summary += this.window.CongregationLanguageUI.Prayers + ": " + countPrayers + Environment.NewLine;
                if (countTreasures > 0)
                    summary += this.window.CongregationLanguageUI.TreasuresFromGodsWordShort + ": " + countTreasures + Environment.NewLine;
                if (countSpiritualGems > 0)
                    summary += this.window.CongregationLanguageUI.SpiritualGems + ": " + countSpiritualGems + Environment.NewLine;
                if (countLivings > 0)
                    summary += this.window.CongregationLanguageUI.LivingParts + ": " + countLivings + Environment.NewLine;
                if (countWt > 0)
                    summary += this.window.CongregationLanguageUI.CongregationBibleStudyAbbreviation + ": " + countWt + Environment.NewLine;
                if (countWtReader > 0)
                    summary += this.window.CongregationLanguageUI.CongregationBibleStudyAbbreviation + this.window.CongregationLanguageUI.Reader + ": " + countWtReader + Environment.NewLine;

                // The summary is written last for each row; then the row counter advances.
                if (i == 1)
                    table.Rows[i].Cells[3].Paragraphs[0].Text = summary.Trim(Environment.NewLine.ToCharArray());
                else
                    table.Rows[i].Cells[3].AddParagraph().Text = summary.Trim(Environment.NewLine.ToCharArray());

                i++;
            }

            // The requested format picks the save call; any other ExportFormat value saves nothing
            // and still returns true.
            if (exportFormat == ExportFormat.Word)
                _ = doc.SaveToFile(destPath, FileFormat.Docx);
            else if (exportFormat == ExportFormat.PDF)
                _ = doc.SaveToFile(destPath, FileFormat.PDF);
            else if (exportFormat == ExportFormat.XPS)
                _ = doc.SaveToFile(destPath, FileFormat.XPS);
            else if (exportFormat == ExportFormat.Image)
            {
                // Only page 0 is rendered, as a metafile, and it is then encoded as PNG at
                // destPath, so later pages are left out of an image export.
                System.Drawing.Image imgResult = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                imgResult.Save(destPath, System.Drawing.Imaging.ImageFormat.Png);
            }

            // Closing releases the in-memory document after saving.
            doc.Close();

            // Reaching here means every table was filled and the chosen save call did not throw.
            return true;
        }
        catch (Exception ex)
        {
            // Any failure, such as a missing template table or row, a bad path, or a save error,
            // is shown through the program UI; progress is not reset on this path.
            HelperMethods.ReportException(ex, this.window.ProgramUI);
            return false;
        }
    }
}
