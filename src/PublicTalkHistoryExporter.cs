/*
 * Fills a Word template with one person's public talk history per pass and saves it as Word, PDF,
 * HTML or PNG pages. Each person gets either a separate file or an appended copy of the template
 * inside one shared document. ExportHistory reads labels, settings, assignments and lookup lists
 * from the view model, advances its progress percent once per person and records each person's ID.
 * Any exception is reported through the view model, and the method returns false with the IDs
 * gathered up to that point.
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
using System.Linq;

internal sealed class PublicTalkHistoryExporter
{
    readonly CongregationDataViewModel mw;
    /// <summary>
    /// Reset at the start of each export and returned on both success and failure, so it lists the
    /// persons reached before any error.
    /// </summary>
    List<int> GeneratedPersonIDs = new();

    public PublicTalkHistoryExporter(CongregationDataViewModel viewModel)
    {
        mw = viewModel;
    }

    /// <summary>
    /// saveDirectory is used as the full output file path for the combined document; when
    /// saveSeperately is true it is overwritten per person with a path in the attachments folder.
    /// </summary>
    public (bool success, List<int> GeneratedPersonIDs) ExportHistory(List<Person> allPersons, bool saveSeperately, NameFormat selectedTemplate ,string pathTemplate, string saveDirectory, ExportFormat format)
    {
        try
        {
            GeneratedPersonIDs = new();
            Document document = new Document();
            var sourcePages = 0;
            mw.WaitingProgressPercent = 0;
            // Each person adds an equal share of 100, e.g. 4 persons add 25 each; an empty list
            // gives an infinite double here rather than an exception, and the loop body never
            // runs.
            var waitingPercentageInterval = 100.0 / allPersons.Count();
            foreach (var person in allPersons)
            {
                GeneratedPersonIDs.Add(person.ID);

                mw.WaitingProgressPercent += waitingPercentageInterval;

                // The first person, or every person when saving separately, starts from a freshly
                // loaded template; later persons in combined mode append the template, and
                // sourcePages counts these appends to serve as the section index read below.
                if (person == allPersons.First() || saveSeperately)
                {
                    document = new Document();
                    document.LoadFromFile(pathTemplate);
                }
                else
                {
                    document.InsertTextFromFile(pathTemplate, FileFormat.Docx);
                    sourcePages++;
                }

                HelperMethods.ReplaceDocumentText(document, "{ReportTitle}", mw.CongregationLanguageUI.PublicTalkHistoryByPerson);
                HelperMethods.ReplaceDocumentText(document, "{Congregation}", mw.Congregation.Name);
                // The person label goes through the library's own Replace with case-sensitive,
                // whole-word matching rather than the helper used for the other placeholders.
                document.Replace("{GeneratedPerson}", mw.GetPersonLabel(person.ID, selectedTemplate, false), true, true);
                HelperMethods.ReplaceDocumentText(document, "{Date}", mw.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(document, "{Outline}", mw.CongregationLanguageUI.Outline);
                HelperMethods.ReplaceDocumentText(document, "{HomeCongregation}", mw.CongregationLanguageUI.Congregation);
                HelperMethods.ReplaceDocumentText(document, "{PrintDate}", mw.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(mw.Settings.DateFormat));

                // Takes the second table of the current section; row 0 is left alone and filling
                // starts at row 1.
                var table = (Table)document.Sections[sourcePages].Tables[1];
                var rowIndex = 1;

                // Keeps assignments whose UserID matches this person, whose type passes the
                // AwayPublicTalk test and whose PublicSpeakerCongregationID equals the
                // congregation's ID, newest date first.
                var assignments = mw.AssignmentsList
                    .Where(n => person.MatchesPersonIDOrID(n.UserID) && (n.Type == AssignmentTypes.AwayPublicTalk || n.Type == AssignmentTypes.AwayPublicTalk) && n.PublicSpeakerCongregationID == mw.Congregation.ID)
                    .OrderByDescending(n => n.Date);

                foreach (var assignment in assignments)
                {
                    string date = string.Empty;
                    string outlineName = string.Empty;
                    string outgoingCongregation = string.Empty;

                    // Prefers the outline's display name in the congregation language, matched by
                    // number, and falls back to the name stored on the assignment.
                    var nativeOutline = mw.CongregationLanguageOutlines.FirstOrDefault(n => n.Number == assignment.OutlineNumber);

                    if (nativeOutline != null)
                    {
                        outlineName = nativeOutline.DisplayName;
                    }
                    else
                    {
                        outlineName = assignment.OutlineName;
                    }

                    if (assignment.Type == AssignmentTypes.AwayPublicTalk)
                    {
                        // The language group may be null when no ID matches; the Saturday date is
                        // shifted to the weekend meeting date through this group and the view
                        // model.
                        var group = mw.OtherGroupsList.FirstOrDefault(n => n.ID == assignment.LanguageGroupID);
                        var dateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, mw, group);
                        date = dateTime.ToString(mw.Settings.DateFormat);
                        outgoingCongregation = mw.Congregation.Name;
                    }
                    else
                    {
                        // When the congregation is found, its meeting day and name are used;
                        // otherwise the raw assignment date and the free-text
                        // OtherCongregationName are written.
                        var congregation = mw.PublicSpeakerCongregationsList.FirstOrDefault(n => n.ID == assignment.OutgoingTalkCongregationID);

                        if (congregation != null)
                        {
                            var dateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, mw, publicSpeakerCongregation: congregation);
                            date = dateTime.ToString(mw.Settings.DateFormat);
                            outgoingCongregation = congregation.Name;
                        }
                        else
                        {
                            date = assignment.Date.ToString(mw.Settings.DateFormat);
                            outgoingCongregation = assignment.OtherCongregationName;
                        }
                    }

                    // The first assignment writes into the existing row's first paragraphs; each
                    // later one adds a row and puts the text into new paragraphs in its cells.
                    if (rowIndex == 1)
                    {
                        table.Rows[rowIndex].Cells[0].Paragraphs[0].Text = date;
                        table.Rows[rowIndex].Cells[1].Paragraphs[0].Text = outlineName;
                        table.Rows[rowIndex].Cells[2].Paragraphs[0].Text = outgoingCongregation;
                    }
                    else
                    {
                        table.AddRow();
                        table.Rows[rowIndex].Cells[0].AddParagraph().Text = date;
                        table.Rows[rowIndex].Cells[1].AddParagraph().Text = outlineName;
                        table.Rows[rowIndex].Cells[2].AddParagraph().Text = outgoingCongregation;
                    }
                    rowIndex++;
                }

                // Save the individual document
                if (saveSeperately)
                {
                    // For example, ID 12 becomes the attachments folder followed by "12_", the
                    // display name, a space, the localized public talks label and the format's
                    // extension.
                    saveDirectory = ProgramConstants.ATTACHMENTS_FOLDER + person.ID.ToString() + "_" + person.DisplayName + " " + mw.CongregationLanguageUI.PublicTalks + HelperMethods.GetAttachmentExtension(format);

                    // A format not listed here writes nothing, but the document is still closed.
                    switch (format)
                    {
                        case ExportFormat.Word:
                            document.SaveToFile(saveDirectory, FileFormat.Docx);
                            break;
                        case ExportFormat.PDF:
                            document.SaveToFile(saveDirectory, FileFormat.PDF);
                            break;
                        case ExportFormat.Html:
                            document.SaveToFile(saveDirectory, FileFormat.Html);
                            break;
                        case ExportFormat.Image:
                            HelperMethods.SaveAllPagesAsPng(document, saveDirectory);
                            break;
                    }

                    // Closed after saving, since the next person loads a new document.
                    document.Close();
                }
            }

            // Save the final document
            if (!saveSeperately)
            {
                // In combined mode only the accumulated document is saved, once, after all persons
                // are processed.
                switch (format)
                {
                    case ExportFormat.Word:
                        document.SaveToFile(saveDirectory, FileFormat.Docx);
                        break;
                    case ExportFormat.PDF:
                        document.SaveToFile(saveDirectory, FileFormat.PDF);
                        break;
                    case ExportFormat.Html:
                        document.SaveToFile(saveDirectory, FileFormat.Html);
                        break;
                    case ExportFormat.Image:
                        HelperMethods.SaveAllPagesAsPng(document, saveDirectory);
                        break;
                }

                document.Close();
            }

            return (true, GeneratedPersonIDs);
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, mw.ProgramUI);
            return (false, GeneratedPersonIDs);
        }
    }
}
