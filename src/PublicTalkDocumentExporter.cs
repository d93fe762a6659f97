/*
 * Builds a public talk assignment document from a .docx template for each active speaker who can
 * give local or away talks, plus a leading pending entry, and saves it as .docx, PDF, HTML or a
 * PNG image. In combined mode each speaker's copy of the template is appended to one document,
 * which is saved once at the end. In individual mode each speaker gets a freshly loaded document,
 * saved under the attachments folder. For each copy the placeholders are replaced, the local-talk
 * and away-talk tables are filled from the assignment list, and empty tables are removed. Progress
 * is reported through the shared view model, and the processed IDs are returned.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

/// <summary>
/// Keeps the view model it reads from and the ID list of the current export;
/// BuildPublicTalkDocument is its only public method.
/// </summary>
internal sealed class PublicTalkDocumentExporter
{
    private readonly CongregationDataViewModel congregationData;

    /// <summary>
    /// Reset at the start of each call and returned as the same list instance. Each ID is added
    /// before that speaker's document work, so after a failure the list also holds the speaker
    /// whose processing threw.
    /// </summary>
    private List<int> exportedUserIds;

    public PublicTalkDocumentExporter(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
    }

    public (bool success, List<int> userIDs) BuildPublicTalkDocument(SelectableItem2 startDate, SelectableItem2 endDate, bool exportIndividual, NameFormat nameFormat, string templatePath, string exportPath, ExportFormat fileExtd)
    {
        try
        {
            exportedUserIds = new List<int>();

            // Computed once, since every speaker's section shows the same month range.
            string monthRangeString = HelperMethods.GetMonthRangeString(startDate, endDate, congregationData.CongregationLanguageCultureInfo);

            // Always replaced on the first loop pass, because the first entry is always the
            // prepended pending person.
            Document doc = new Document();

            // The speakers are the active persons usable for away or local talks. A pending
            // pseudo-person, named with the upper-cased pending label, is put first so it gets its
            // own section like any speaker.
            List<Person> allSpeakers = this.congregationData.PersonsListActive.Where(a => a.UseForPublicTalksAway || a.UseForPublicTalksLocal).ToList().Prepend(new Person { ID = ProgramConstants.PERSON_ID_PENDING, FirstName = congregationData.ProgramUI.Pending.ToUpper() }).ToList();

            int sectionIndex = 0;

            this.congregationData.WaitingProgressPercent = 0;

            // The prepended entry makes the count at least 1, so this never divides by zero; with
            // four real speakers the step is 100 / 5 = 20 percent.
            double progressIncreaseSize = 100.0 / allSpeakers.Count();

            foreach (Person personSpeaking in allSpeakers)
            {
                exportedUserIds.Add(personSpeaking.ID);

                // Progress rises before the speaker is processed, so it reaches 100 when the last
                // speaker starts rather than when saving ends.
                this.congregationData.WaitingProgressPercent += progressIncreaseSize;

                // The first entry is matched by reference against the pending object. In combined
                // mode each later speaker appends another copy of the template and sectionIndex
                // moves to it, which holds only if the template has exactly one section. In
                // individual mode sectionIndex stays 0 because each document is loaded fresh.
                if (personSpeaking == allSpeakers.First() || exportIndividual)
                {
                    doc = new Document();
                    doc.LoadFromFile(templatePath);
                }
                else
                {
                    doc.InsertTextFromFile(templatePath, FileFormat.Docx);

                    sectionIndex++;
                }

                // Replacements run over the whole document, but in combined mode earlier sections
                // have already lost their placeholders, so only the newly appended copy changes.
                HelperMethods.ReplaceDocumentText(doc, "<TITLE>", congregationData.CongregationLanguageUI.PublicTalkAssignments);

                HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION>", congregationData.Congregation.Name);

                // Unlike the other placeholders, this one uses the library's Replace directly,
                // with case-sensitive, whole-word matching.
                doc.Replace("<USERNAME>", this.congregationData.GetPersonLabel(personSpeaking.ID, nameFormat, false), true, true);

                HelperMethods.ReplaceDocumentText(doc, "<YEAR-MONTH>", monthRangeString);

                HelperMethods.ReplaceDocumentText(doc, "<LOCAL>", congregationData.CongregationLanguageUI.Local);

                HelperMethods.ReplaceDocumentText(doc, "<AWAY>", congregationData.CongregationLanguageUI.Away);

                HelperMethods.ReplaceDocumentText(doc, "<OUTLINE>", congregationData.CongregationLanguageUI.Outline);

                HelperMethods.ReplaceDocumentText(doc, "<CONG>", congregationData.CongregationLanguageUI.Congregation);

                HelperMethods.ReplaceDocumentText(doc, "<CONTACT>", congregationData.CongregationLanguageUI.ContactDetails);

                HelperMethods.ReplaceDocumentText(doc, "<NOTES>", congregationData.CongregationLanguageUI.Notes);

                HelperMethods.ReplaceDocumentText(doc, "<DATE>", congregationData.CongregationLanguageUI.Date);

                // The stamp uses the current local time in the configured date format, after the
                // localized label and a colon.
                HelperMethods.ReplaceDocumentText(doc, "<PRINTED>", congregationData.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(congregationData.Settings.DateFormat));

                // Table 1 of the current section takes local talks and table 0 is not touched.
                // Filling starts at row 1, so row 0 stays as the template has it.
                Table table = doc.Sections[sectionIndex].Tables[1] as Table;

                // The window runs from the day before the start date up to, but not including, one
                // month after the end date. If both items fall on the 1st of a month, it covers
                // the last day of the month before the start through the last day of the end
                // month. Only local talks for this congregation count.
                var userLocalTalkAssignments = this.congregationData.AssignmentsList.Where(a => a.Date.Date >= startDate.Date.AddDays(-1).Date && a.Date.Date < endDate.Date.AddMonths(1).Date && personSpeaking.MatchesPersonIDOrID(a.UserID) && a.PublicSpeakerCongregationID == congregationData.Congregation.ID && a.Type == AssignmentTypes.LocalPublicTalk).OrderBy(a => a.Date);

                if (userLocalTalkAssignments.Count() > 0)
                {
                    int localRowIndex = 1;


                    foreach (var a in userLocalTalkAssignments)
                    {
                        var outline = this.congregationData.CongregationLanguageOutlines.FirstOrDefault(a2 => a2.Number == a.OutlineNumber);

                        var languageGroup = this.congregationData.OtherGroupsList.FirstOrDefault(a2 => a2.ID == a.LanguageGroupID);

                        // The template's row 1 is reused by writing into its first paragraph, and
                        // each later assignment appends a row that copies the formatting. The
                        // appended row sits at localRowIndex only if the template table starts
                        // with exactly two rows.
                        if (localRowIndex == 1)
                        {
                            //first row
                            ((Body)table.Rows[localRowIndex].Cells[0]).Paragraphs[0].Text = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(a.Date, congregationData, languageGroup).ToString(congregationData.Settings.DateFormat);

                            // When no outline matches the number, the outline cell is left
                            // unwritten.
                            if (outline != null)
                            {
                                ((Body)table.Rows[localRowIndex].Cells[1]).Paragraphs[0].Text = outline.DisplayName;
                            }
                        }

                        else
                        {
                            //all other rows
                            table.AddRow(true);

                            ((Body)table.Rows[localRowIndex].Cells[0]).AddParagraph().Text = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(a.Date, congregationData, languageGroup).ToString(congregationData.Settings.DateFormat);

                            if (outline != null)
                            {
                                ((Body)table.Rows[localRowIndex].Cells[1]).AddParagraph().Text = outline.DisplayName;
                            }
                        }

                        localRowIndex++;
                    }

                    // The marker is blanked when rows were written; otherwise it shows the
                    // localized "none" text.
                    HelperMethods.ReplaceDocumentText(doc, "<NO-LOCAL>", string.Empty);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(doc, "<NO-LOCAL>", congregationData.CongregationLanguageUI.None);
                }

                // Table 2 takes away talks in five columns: meeting date, outline, congregation
                // with weekday and time, contact name with phone and email, and notes.
                Table table2 = doc.Sections[sectionIndex].Tables[2] as Table;

                // Away range matches the local one: from the day before the start date up to, but
                // not including, the day one month after the end date.
                var userAwayTalkAssignments = this.congregationData.AssignmentsList.Where(a => personSpeaking.MatchesPersonIDOrID(a.UserID) && a.Date.Date >= startDate.Date.AddDays(-1).Date && a.Date.Date < endDate.Date.AddMonths(1).Date && a.Type == AssignmentTypes.AwayPublicTalk).OrderBy(a => a.Date);

                if (userAwayTalkAssignments.Count() > 0)
                {
                    int awayRowIndex = 1;

                    foreach (var a in userAwayTalkAssignments)
                    {
                        var outline = this.congregationData.CongregationLanguageOutlines.FirstOrDefault(a2 => a2.Number == a.OutlineNumber);

                        // This congregation lookup may find nothing, in which case the free-text
                        // OtherCongregationName fills the congregation column instead.
                        var congo = this.congregationData.PublicSpeakerCongregationsList.FirstOrDefault(a2 => a2.ID == a.OutgoingTalkCongregationID);

                        // As the code uses them, dateString carries the outline title for column 1
                        // and congoNameString the formatted meeting date for column 0. All five
                        // start empty, so unmatched parts print as blank cells.
                        string dateString = string.Empty, congoNameString = string.Empty, congoStringString = string.Empty, congoPrsonString = string.Empty, congoNotesString = string.Empty;

                        if (outline != null)
                        {
                            dateString = outline.DisplayName;
                        }

                        if (congo != null)
                        {
                            // With a known congregation, the helper gets that congregation to
                            // compute the meeting date-time. The weekday name comes from the
                            // congregation language's culture.
                            DateTime temp = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(a.Date, congregationData, null, congo);

                            congoNameString = temp.ToString(congregationData.Settings.DateFormat);

                            congoStringString = congo.Name + Environment.NewLine + congregationData.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(temp.DayOfWeek) + ": " + temp.ToString(congregationData.Settings.TimeFormat);

                            congoPrsonString = congo.PTCFirstName + " " + congo.PTCLastName + Environment.NewLine + congregationData.CongregationLanguageUI.Phone + ": " + congo.PTCPhone + " " + Environment.NewLine + congregationData.CongregationLanguageUI.Email + ": " + congo.PTCEmail;

                            congoNotesString += congo.Notes;
                        }
                        else
                        {
                            // Without a congregation record the helper is called without
                            // congregation data, and the contact and notes columns start empty.
                            DateTime temp = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(a.Date, congregationData);

                            congoNameString = temp.ToString(congregationData.Settings.DateFormat);

                            congoStringString = a.OtherCongregationName;
                        }

                        // Assignment notes follow the congregation's notes on a new line, or stand
                        // alone when those are blank. For example, notes "A" and "B" give "A", a
                        // newline, then "B".
                        if (!string.IsNullOrWhiteSpace(a.Notes))
                        {
                            if (string.IsNullOrWhiteSpace(congoNotesString))
                            {
                                congoNotesString += a.Notes;
                            }
                            else
                            {
                                congoNotesString = congoNotesString + Environment.NewLine + a.Notes;
                            }
                        }

                        // The row rule is the same as in the local table: row 1 is reused, and
                        // later rows are appended, which requires the template table to start with
                        // two rows.
                        if (awayRowIndex == 1)
                        {
                            //first row
                            ((Body)table2.Rows[awayRowIndex].Cells[0]).Paragraphs[0].Text = congoNameString;

                            ((Body)table2.Rows[awayRowIndex].Cells[1]).Paragraphs[0].Text = dateString;

                            ((Body)table2.Rows[awayRowIndex].Cells[2]).Paragraphs[0].Text = congoStringString;

                            ((Body)table2.Rows[awayRowIndex].Cells[3]).Paragraphs[0].Text = congoPrsonString;

                            ((Body)table2.Rows[awayRowIndex].Cells[4]).Paragraphs[0].Text = congoNotesString;
                        }

                        else
                        {
                            //all other rows
                            table2.AddRow(true);

                            ((Body)table2.Rows[awayRowIndex].Cells[0]).AddParagraph().Text = congoNameString;

                            ((Body)table2.Rows[awayRowIndex].Cells[1]).AddParagraph().Text = dateString;

                            ((Body)table2.Rows[awayRowIndex].Cells[2]).AddParagraph().Text = congoStringString;

                            ((Body)table2.Rows[awayRowIndex].Cells[3]).AddParagraph().Text = congoPrsonString;

                            ((Body)table2.Rows[awayRowIndex].Cells[4]).AddParagraph().Text = congoNotesString;
                        }

                        awayRowIndex++;
                    }

                    HelperMethods.ReplaceDocumentText(doc, "<NO-AWAY>", string.Empty);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(doc, "<NO-AWAY>", congregationData.CongregationLanguageUI.None);
                }

                // This re-runs the away filter once both tables are filled. Table 2 is removed
                // before table 1 because removing index 1 first would shift the away table down to
                // index 1, so RemoveAt(2) would miss it.
                if (this.congregationData.AssignmentsList.Where(a => personSpeaking.MatchesPersonIDOrID(a.UserID) && a.Date.Date >= startDate.Date.AddDays(-1).Date && a.Date.Date < endDate.Date.AddMonths(1).Date && a.Type == AssignmentTypes.AwayPublicTalk).OrderBy(a => a.Date).Count() < 1)
                {
                    doc.Sections[sectionIndex].Tables.RemoveAt(2);
                }

                if (userLocalTalkAssignments.Count() < 1)
                {
                    doc.Sections[sectionIndex].Tables.RemoveAt(1);
                }

                if (exportIndividual)
                {
                    // In individual mode the exportPath argument is replaced by a per-speaker path
                    // built from the attachments folder, ID, display name, the localized
                    // public-talks label and the chosen format's extension.
                    exportPath = ProgramConstants.ATTACHMENTS_FOLDER + personSpeaking.ID.ToString() + " " + personSpeaking.DisplayName + " " + congregationData.CongregationLanguageUI.PublicTalks + HelperMethods.GetAttachmentExtension(fileExtd);

                    if (fileExtd == ExportFormat.Word)
                    {
                        doc.SaveToFile(exportPath, FileFormat.Docx);
                    }
                    else if (fileExtd == ExportFormat.PDF)
                    {
                        doc.SaveToFile(exportPath, FileFormat.PDF);
                    }
                    else if (fileExtd == ExportFormat.Html)
                    {
                        doc.SaveToFile(exportPath, FileFormat.Html);
                    }
                    else if (fileExtd == ExportFormat.Image)
                    {
                        // Only page index 0 is rendered to a bitmap and written as PNG, so later
                        // pages are not in the image.
                        var image = doc.SaveToImages(0, ImageType.Bitmap);

                        image.Save(exportPath, ImageFormat.Png);
                    }

                    // Each per-speaker document is closed after saving, and the next iteration
                    // loads a new one.
                    doc.Close();
                }
            }

            // Combined mode saves once, after every speaker's section is appended; Image format
            // again keeps only the first page.
            if (!exportIndividual)
            {
                if (fileExtd == ExportFormat.Word)
                {
                    doc.SaveToFile(exportPath, FileFormat.Docx);
                }
                else if (fileExtd == ExportFormat.PDF)
                {
                    doc.SaveToFile(exportPath, FileFormat.PDF);
                }
                else if (fileExtd == ExportFormat.Html)
                {
                    doc.SaveToFile(exportPath, FileFormat.Html);
                }
                else if (fileExtd == ExportFormat.Image)
                {
                    var image = doc.SaveToImages(0, ImageType.Bitmap);

                    image.Save(exportPath, ImageFormat.Png);
                }

                doc.Close();
            }

            return (true, exportedUserIds);
        }
        catch (Exception ex)
        {
            // Any exception is reported here and turned into a false result with the IDs gathered
            // so far. This includes a template with fewer tables than the indexes used, or a
            // failed save.
            HelperMethods.ReportException(ex, this.congregationData.ProgramUI);

            return (false, exportedUserIds);
        }
    }
}
