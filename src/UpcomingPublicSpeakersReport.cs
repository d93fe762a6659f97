/*
 * Fills a Word template with the congregation's upcoming local public talks in a date range and
 * writes the result as Word, PDF, HTML or a PNG image. Export loads the template and swaps the
 * header placeholders for localized text. It then filters and sorts the assignments and writes one
 * table row per talk, holding the date, the outline, the speaker's contact details and the
 * coordinator's contact details. Every lookup goes through the shared view model. Export also
 * returns the IDs of the assigned speakers it met along the way.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc.Documents;
using System.Drawing;
using System.Drawing.Imaging;
using Spire.Doc;
using System.Collections.Generic;
using System.Linq;

internal sealed class UpcomingPublicSpeakersReport
{
    /// <summary>
    /// Shared view model that supplies the congregation, people, assignments, outlines, localized
    /// labels, settings and the progress value shown while exporting.
    /// </summary>
    private readonly CongregationDataViewModel DatabasePool;
    /// <summary>
    /// Reset at the start of each Export and returned to the caller. It gets one entry per
    /// assignment with a nonzero UserID, so a speaker with two talks appears twice.
    /// </summary>
    private List<int> publicSpeakersList;

    public UpcomingPublicSpeakersReport(CongregationDataViewModel databasePool)
    {
        DatabasePool = databasePool;
    }

    /// <summary>
    /// Returns Success false when no assignment matches or when an exception occurs. In both cases
    /// it still returns the speaker list gathered so far.
    /// </summary>
    public (bool Success, List<int> PublicSpeakersList) Export(
        SelectableItem2 DateStart, SelectableItem2 DateEnd, bool PublicOnly, NameFormat NameDisplayFormat, string TemplatePath, string OutputPath, ExportFormat OutputType)
    {
        try
        {
            publicSpeakersList = new List<int>();

            // Text for the selected range, formatted with the congregation's language culture so
            // month names match the report language.
            string monthRangeString = HelperMethods.GetMonthRangeString(DateStart, DateEnd, DatabasePool.CongregationLanguageCultureInfo);

            var doc = new Document();
            doc.LoadFromFile(TemplatePath);
            // Set values in document template
            HelperMethods.ReplaceDocumentText(doc, "{congregationName}", DatabasePool.Congregation.Name);
            HelperMethods.ReplaceDocumentText(doc, "{titleUpcomingOutSpeakers}", DatabasePool.CongregationLanguageUI.UpcomingPublicSpeakers);
            HelperMethods.ReplaceDocumentText(doc, "{assignementDates}", monthRangeString);
            HelperMethods.ReplaceDocumentText(doc, "{dateTitle}", DatabasePool.CongregationLanguageUI.Date);
            HelperMethods.ReplaceDocumentText(doc, "{outlineTitle}", DatabasePool.CongregationLanguageUI.Outline);
            HelperMethods.ReplaceDocumentText(doc, "{publicSpeakerTitle}", DatabasePool.CongregationLanguageUI.PublicSpeaker);
            HelperMethods.ReplaceDocumentText(doc, "{publicTalkCoordinatorTitle}", DatabasePool.CongregationLanguageUI.PublicTalkCoordinator);
            // This placeholder is filled with the localized "Printed" label, a colon and today's
            // date in the user's short date format.
            HelperMethods.ReplaceDocumentText(doc, "{assignementMonths}", DatabasePool.CongregationLanguageUI.Printed + ": " + System.DateTime.Now.ToString(DatabasePool.Settings.ShortDateFormat));

            // The rows go into the template's second table in the first section. The table's first
            // row is left untouched. The template must provide row 1 as the first data row.
            var dataTable = doc.Sections[0].Tables[1] as Spire.Doc.Table;
            bool isFirstRow = true;
            // Index of the next appended row. It starts at 2 because the first talk reuses the
            // template's row 1, and AddRow appends after it.
            var rowNumber = 2;

            // The range starts one day before DateStart and runs to the end of the month after
            // DateEnd. For example, DateStart 1 March and DateEnd 1 May keep dates from 28
            // February up to but not including 1 June.
            var query = DatabasePool.AssignmentsList
                .Where(a =>
                    a.Type == AssignmentTypes.LocalPublicTalk &&
                    a.Date.Date >= DateStart.Date.AddDays(-1).Date && a.Date.Date < DateEnd.Date.AddMonths(1).Date);

            if (PublicOnly)
            {
                // With PublicOnly set, talks given by speakers from this congregation are dropped,
                // leaving only visiting speakers.
                query = query.Where(a => a.PublicSpeakerCongregationID != DatabasePool.Congregation.ID);
            }

            if (query.Count() == 0)
            {
                return (false, publicSpeakersList);
            }

            DatabasePool.WaitingProgressPercent = 0;
            // Each talk adds an equal share, so the progress reaches 100 after the last one. For
            // example, 8 talks give 12.5 per talk.
            double step = (100d / query.Count());

            foreach (var assignment in query.OrderBy(a => a.Date))
            {
                DatabasePool.WaitingProgressPercent += step;

                // Assignment's Outline
                string speakerOutline = string.Empty;
                // A nonzero outline number is looked up in the congregation-language outlines, and
                // the cell stays empty if no outline matches. A zero number falls back to the
                // free-text OutlineName.
                if (assignment.OutlineNumber != 0)
                {
                    Outline outline = DatabasePool.CongregationLanguageOutlines.FirstOrDefault(o => o.Number == assignment.OutlineNumber);
                    if (outline != null)
                    {
                        speakerOutline = outline.DisplayName;
                    }
                }
                else if (assignment.OutlineName != null)
                {
                    speakerOutline = assignment.OutlineName;
                }

                // Assignment's Speaker Contact
                string speakerContact = string.Empty;
                // Assignment's Coordinator
                string speakerCoordinator = string.Empty;
                // A nonzero UserID marks a speaker known to the program. The speaker's
                // congregation decides whether the details come from PersonsList with our
                // coordinator, or from PublicSpeakersList with the other congregation's
                // coordinator.
                if (assignment.UserID != 0)
                {
                    if (DatabasePool.Congregation.ID == assignment.PublicSpeakerCongregationID)
                    {
                        // User is from this congregation
                        Person person = DatabasePool.PersonsList.FirstOrDefault(p => p.MatchesPersonIDOrID(assignment.UserID));
                        if (person != null)
                        {
                            // Name label, congregation line, then an extra line break so a blank
                            // line separates the phone numbers and email from the header.
                            speakerContact = DatabasePool.GetPersonLabel(assignment.UserID, NameDisplayFormat, false) + "\r\nCongregation: " + DatabasePool.Congregation.Name + "\r\n" + System.Environment.NewLine;
                            if (!string.IsNullOrWhiteSpace(person.PhoneHome))
                            {
                                speakerContact += DatabasePool.CongregationLanguageUI.HomePhoneAbbreviation + person.PhoneHome + "\r\n";
                            }
                            if (!string.IsNullOrWhiteSpace(person.PhoneMobile))
                            {
                                speakerContact += DatabasePool.CongregationLanguageUI.MobilePhoneAbbreviation + person.PhoneMobile + "\r\n";
                            }
                            if (!string.IsNullOrWhiteSpace(person.Email))
                            {
                                speakerContact += "\r\n" + person.Email;
                            }
                        }

                        // This Congregation Coordinator
                        Person coordinatorPerson = DatabasePool.PersonsList.FirstOrDefault(p => p.MatchesPersonIDOrID(DatabasePool.Congregation.PublicTalkCoordinatorPersonID));
                        if (coordinatorPerson != null)
                        {
                            speakerCoordinator = DatabasePool.GetPersonLabel(coordinatorPerson.ID, NameDisplayFormat, false) + "\r\n";
                            if (!string.IsNullOrWhiteSpace(coordinatorPerson.PhoneHome))
                            {
                                speakerCoordinator += DatabasePool.CongregationLanguageUI.HomePhoneAbbreviation + coordinatorPerson.PhoneHome + "\r\n";
                            }
                            if (!string.IsNullOrWhiteSpace(coordinatorPerson.PhoneMobile))
                            {
                                speakerCoordinator += DatabasePool.CongregationLanguageUI.MobilePhoneAbbreviation + coordinatorPerson.PhoneMobile + "\r\n";
                            }
                            if (!string.IsNullOrWhiteSpace(coordinatorPerson.Email))
                            {
                                speakerCoordinator += "\r\n" + coordinatorPerson.Email;
                            }
                        }
                    }
                    else
                    {
                        // User is not from this congregation
                        var otherCongregation = DatabasePool.PublicSpeakerCongregationsList.FirstOrDefault(pc => pc.ID == assignment.PublicSpeakerCongregationID);
                        if (otherCongregation != null)
                        {
                            // The speaker must match on both ID and congregation, so the same ID
                            // in another congregation's list is not picked up.
                            Person person = DatabasePool.PublicSpeakersList.FirstOrDefault(ps => ps.MatchesPersonIDOrID(assignment.UserID) && ps.CongregationID == assignment.PublicSpeakerCongregationID);
                            if (person != null)
                            {
                                speakerContact = DatabasePool.GetSpeakerDisplayName(assignment.UserID, assignment.PublicSpeakerCongregationID, NameDisplayFormat, assignment) + "\r\nCongregation: " + otherCongregation.Name + "\r\n" + System.Environment.NewLine;
                                if (!string.IsNullOrWhiteSpace(person.PhoneHome))
                                {
                                    speakerContact += DatabasePool.CongregationLanguageUI.HomePhoneAbbreviation + person.PhoneHome + "\r\n";
                                }
                                if (!string.IsNullOrWhiteSpace(person.PhoneMobile))
                                {
                                    speakerContact += DatabasePool.CongregationLanguageUI.MobilePhoneAbbreviation + person.PhoneMobile + "\r\n";
                                }
                                if (!string.IsNullOrWhiteSpace(person.Email))
                                {
                                    speakerContact += "\r\n" + person.Email;
                                }
                            }

                            // Other Congregation Coordinator
                            {
                                // The other congregation's coordinator is stored as plain fields
                                // on the congregation record. Its single phone number is labeled
                                // with the mobile abbreviation.
                                speakerCoordinator = otherCongregation.PTCFirstName + " " + otherCongregation.PTCLastName + "\r\n";
                                if (!string.IsNullOrWhiteSpace(otherCongregation.PTCPhone))
                                {
                                    speakerCoordinator += DatabasePool.CongregationLanguageUI.MobilePhoneAbbreviation + otherCongregation.PTCPhone + "\r\n";
                                }
                                if (!string.IsNullOrWhiteSpace(otherCongregation.PTCEmail))
                                {
                                    speakerCoordinator += "\r\n" + otherCongregation.PTCEmail;
                                }
                            }
                        }
                    }
                    // Added even when the person or congregation lookup failed and the contact
                    // cells stayed empty.
                    publicSpeakersList.Add(assignment.UserID);
                }
                else if (!string.IsNullOrWhiteSpace(assignment.VisitingSpeakerName))
                {
                    // A speaker entered only by name gets a name and congregation line and no
                    // coordinator. Such a speaker is not added to the returned list.
                    speakerContact = assignment.VisitingSpeakerName + "\r\nCongregation: " + assignment.OtherCongregationName + "\r\n";
                }

                // Date other language or normal
                OtherGroup group = DatabasePool.OtherGroupsList.FirstOrDefault(g => g.ID == assignment.LanguageGroupID);
                string date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, DatabasePool, group, null, 0, true).ToString(DatabasePool.Settings.ShortDateFormat);

                // The first talk overwrites the existing first paragraph of each cell in the
                // template row. Later talks append a row and add new paragraphs to it.
                if (isFirstRow)
                {
                    // Set the values of this first row
                    dataTable.Rows[1].Cells[0].Paragraphs[0].Text = date;
                    dataTable.Rows[1].Cells[1].Paragraphs[0].Text = speakerOutline;
                    var speake1Paragraph = dataTable.Rows[1].Cells[2].Paragraphs[0];
                    speake1Paragraph.Text = speakerContact;
                    var speake2Paragraph = dataTable.Rows[1].Cells[3].Paragraphs[0];
                    speake2Paragraph.Text = speakerCoordinator;

                    isFirstRow = false;
                }
                else
                {
                    // Create new row and set the values
                    dataTable.AddRow(true);
                    // Fixed height given to each appended row.
                    dataTable.Rows[rowNumber].Height = 29;

                    dataTable.Rows[rowNumber].Cells[0].AddParagraph().Text = date;
                    dataTable.Rows[rowNumber].Cells[1].AddParagraph().Text = speakerOutline;
                    var speake1Paragraph = dataTable.Rows[rowNumber].Cells[2].AddParagraph();
                    speake1Paragraph.Text = speakerContact;
                    var speake2Paragraph = dataTable.Rows[rowNumber].Cells[3].AddParagraph();
                    speake2Paragraph.Text = speakerCoordinator;

                    rowNumber += 1;
                }
            }

            // Save and close the document
            if (OutputType == ExportFormat.Word)
            {
                doc.SaveToFile(OutputPath, FileFormat.Docx);
            }
            else if (OutputType == ExportFormat.PDF)
            {
                doc.SaveToFile(OutputPath, FileFormat.PDF);
            }
            else if (OutputType == ExportFormat.Html)
            {
                doc.SaveToFile(OutputPath, FileFormat.Html);
            }
            else if (OutputType == ExportFormat.Image)
            {
                // Only the first page (index 0) is rendered, as a metafile, and then written out
                // in PNG format.
                Image Image = doc.SaveToImages(0, ImageType.Metafile);
                Image.Save(OutputPath, ImageFormat.Png);
            }

            // If OutputType matches none of the four formats, no file is written, but the method
            // still returns true.
            doc.Close();

            return (true, publicSpeakersList);
        }
        catch (System.Exception ex)
        {
            // Any failure in loading, filling or saving is passed to the program's exception
            // reporter instead of reaching the caller.
            HelperMethods.ReportException(ex, DatabasePool.ProgramUI);
            return (false, publicSpeakersList);
        }
    }
}
