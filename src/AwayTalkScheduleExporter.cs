/*
 * Builds a printable schedule of this congregation's away public talks from a Word template and
 * saves it as Word, PDF, RTF or a PNG image. The single public method loads the template and
 * replaces its >>...<< placeholders with localized labels. It then fills the template's second
 * table with one row per dated assignment that has a speaker name, advancing the view model's
 * progress value as it goes. It returns whether the export succeeded, together with the user IDs
 * whose rows were written.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class AwayTalkScheduleExporter
{
    /// <summary>
    /// View model that supplies the assignments, speaker congregations, settings and localized
    /// labels, and receives the progress value.
    /// </summary>
    private readonly CongregationDataViewModel Main;
    /// <summary>
    /// Reset at the start of each export call, then filled with the user ID of every assignment
    /// that produced a table row; it is returned on success and on failure.
    /// </summary>
    private List<int> _successPublicAwayTalkUserIDsList;
    public AwayTalkScheduleExporter(CongregationDataViewModel main)
    {
        Main = main;
    }
    /// <summary>
    /// When printDeleteColumn is false, the fifth cell (contact details) is dropped from every row.
    /// Source is passed on to GetPersonLabel to format speaker names. Any ExportFormat other than
    /// the four handled saves nothing, yet the method still returns success.
    /// </summary>
    public (bool Success, List<int> SuccessOutgoingTalkUserIDsList) SaveAwayTalkSchedule(bool printDeleteColumn, NameFormat source, string publicTalkTemplateFilePath, string publicTalkDocPath, ExportFormat fileGeneratedAsType)
    {
        try
        {
            _successPublicAwayTalkUserIDsList = new List<int>();
            Document doc = new Document();
            doc.LoadFromFile(publicTalkTemplateFilePath);

            HelperMethods.ReplaceDocumentText(doc, ">>TITLE<<", Main.CongregationLanguageUI.AwayPublicTalksList);
            HelperMethods.ReplaceDocumentText(doc, ">>CONGREGATION<<", Main.Congregation.Name);
            HelperMethods.ReplaceDocumentText(doc, ">>DATE<<", Main.CongregationLanguageUI.Date);
            HelperMethods.ReplaceDocumentText(doc, ">>SPEAKERS<<", Main.CongregationLanguageUI.PublicSpeaker);
            HelperMethods.ReplaceDocumentText(doc, ">>PUBLIC_TALK<<", Main.CongregationLanguageUI.PublicTalk);
            HelperMethods.ReplaceDocumentText(doc, ">>OUTGOING_CONGREGATION<<", Main.CongregationLanguageUI.Congregation);
            HelperMethods.ReplaceDocumentText(doc, ">>CONTACT_DETAILS<<", Main.CongregationLanguageUI.ContactDetails);
            HelperMethods.ReplaceDocumentText(doc, ">>PRINTED<<", Main.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(Main.Settings.DateFormat));
            // Second table of the first section; row 0 is left as it is, and row 1 is the
            // template's data row that the first assignment fills in place.
            Table table = (doc.Sections[0].Tables[1] as Table);

            // Filter the assignments from the beginning of this month, and only in which this congregation is involved
            var AssignmentsList = Main.AssignmentsList.Where(a => a.Date.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1) && a.Type == AssignmentTypes.AwayPublicTalk).OrderBy(a => a.Date);

            Main.WaitingProgressPercent = 0;
            // Each assignment advances progress by an equal share, so 4 assignments give steps of
            // 25 that end at 100.
            double percentStep = 100.0 / AssignmentsList.Count();
            int rowIndex = 1;
            foreach (var assignment in AssignmentsList)
            {
                Main.WaitingProgressPercent += percentStep;

                var contributorName = Main.GetPersonLabel(assignment.UserID, source, false);

                var congregationNameAndDate = string.Empty;
                var congregationContactDetails = string.Empty;

                // An assignment whose speaker label is blank gets no row and no user ID, and
                // rowIndex does not advance.
                if (!string.IsNullOrWhiteSpace(contributorName))
                {
                    _successPublicAwayTalkUserIDsList.Add(assignment.UserID);

                    var congregation = Main.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == assignment.OutgoingTalkCongregationID);

                    // The local meeting time is worked out even when no congregation matched,
                    // because the date column needs it in both cases.
                    DateTime assignmentDateTimeLocal = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, Main, null, congregation, 0, true);


                    if (congregation != null)
                    {
                        // The name goes on one line, then the date and time in the congregation
                        // culture's general short pattern, followed by the time again in the
                        // configured time format.
                        congregationNameAndDate = congregation.Name + Environment.NewLine + assignmentDateTimeLocal.ToString("g", Main.CongregationLanguageCultureInfo);

                        congregationNameAndDate += " " + assignmentDateTimeLocal.ToString(Main.Settings.TimeFormat);

                        congregationContactDetails = congregation.PTCFirstName + " " + congregation.PTCLastName + Environment.NewLine + Main.CongregationLanguageUI.Phone + ": " + congregation.PTCPhone + " " + Environment.NewLine +
                                    Main.CongregationLanguageUI.Email + ": " + congregation.PTCEmail;
                    }
                    else
                    {
                        // With no matching congregation record, only the free-text name is shown
                        // and the contact column stays empty.
                        congregationNameAndDate = assignment.OtherCongregationName;
                    }

                    // The first written row reuses the template row's existing paragraphs. Later
                    // rows are appended with AddRow(true) and filled through new paragraphs, so
                    // rowIndex always points at the row just filled.
                    if (rowIndex == 1)
                    {
                        table.Rows[rowIndex].Cells[0].Paragraphs[0].Text = assignmentDateTimeLocal.ToString(Main.Settings.ShortDateFormat);
                        table.Rows[rowIndex].Cells[1].Paragraphs[0].Text = contributorName;
                        table.Rows[rowIndex].Cells[2].Paragraphs[0].Text = congregationNameAndDate;
                        table.Rows[rowIndex].Cells[3].Paragraphs[0].Text = assignment.OutlineNumber.ToString();
                        table.Rows[rowIndex].Cells[4].Paragraphs[0].Text = congregationContactDetails;
                    }
                    else
                    {
                        table.AddRow(true);

                        table.Rows[rowIndex].Cells[0].AddParagraph().Text = assignmentDateTimeLocal.ToString(Main.Settings.ShortDateFormat);
                        table.Rows[rowIndex].Cells[1].AddParagraph().Text = contributorName;
                        table.Rows[rowIndex].Cells[2].AddParagraph().Text = congregationNameAndDate;
                        table.Rows[rowIndex].Cells[3].AddParagraph().Text = assignment.OutlineNumber.ToString();
                        table.Rows[rowIndex].Cells[4].AddParagraph().Text = congregationContactDetails;
                    }
                    rowIndex++;
                }
            }
            //Remvoing the delete coloumns from the table
            if (!printDeleteColumn)
            {
                // Covers every row, header included, so the table stays rectangular; index 4 is
                // the cell that holds the contact details.
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i].Cells.RemoveAt(4);
                }
            }

            //Output the file in word
            if (fileGeneratedAsType == ExportFormat.Word)
            {
                doc.SaveToFile(publicTalkDocPath, FileFormat.Docx);
            }
            //Output the document in pdf
            else if (fileGeneratedAsType == ExportFormat.PDF)
            {
                doc.SaveToFile(publicTalkDocPath, FileFormat.PDF);
            }
            //Output the document in RTF
            else if (fileGeneratedAsType == ExportFormat.RTF)
            {
                doc.SaveToFile(publicTalkDocPath, FileFormat.Rtf);
            }
            //Output the document image
            else if (fileGeneratedAsType == ExportFormat.Image)
            {
                // Only the first page (index 0) is rendered, as a bitmap that is then written in
                // PNG format.
                var image = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                image.Save(publicTalkDocPath, System.Drawing.Imaging.ImageFormat.Png);
            }
            doc.Close();

            return (Success: true, SuccessOutgoingTalkUserIDsList: _successPublicAwayTalkUserIDsList);
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, Main.ProgramUI);
            // The returned list holds only the IDs gathered before the exception.
            return (Success: false, SuccessOutgoingTalkUserIDsList: _successPublicAwayTalkUserIDsList);
        }
    }
}
