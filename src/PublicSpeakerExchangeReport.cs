/*
 * Produces a public-speaker exchange report from a template. It fills one table row for each given
 * congregation, sorted by name, with newline-separated incoming and outgoing public talks,
 * optionally limited to today onward. While looping it advances State.WaitingProgressPercent and
 * queues congregations that have a talk-coordinator first name and email into State.pendingNames.
 * The document is then saved in the requested format.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

internal sealed class PublicSpeakerExchangeReport
{
    /// <summary>
    /// Shared view model providing assignments, localized labels and settings, plus the progress
    /// value and pending-name list this report updates.
    /// </summary>
    private readonly CongregationDataViewModel State;

    public PublicSpeakerExchangeReport(CongregationDataViewModel state)
    {
        this.State = state;
    }

    /// <summary>
    /// saveFileDialog holds the output path. The first tuple item is false if any step throws, and
    /// the exception is reported to the UI instead of propagating.
    /// </summary>
    public (bool, List<int>) Generate(List<PublicSpeakerCongregation> congregationsList, bool upcomingOnly, string docFilePath, string saveFileDialog, ExportFormat fileType)
    {
        var _MissedAssignments = new List<int>();
        try
        {
            State.WaitingProgressPercent = 0;
            // Each congregation adds an equal share, so 4 congregations add 25 each. With an empty
            // list the double division gives infinity, but the loop never runs and progress stays
            // 0.
            double progress = 100.0 / congregationsList.Count();
            var _Document = new Document();
            _Document.LoadFromFile(docFilePath);

            // The second table of the first section holds the rows. The first congregation fills
            // row 1 under row 0 and later ones are appended, so rowNum matches each new row only
            // if the template table starts with exactly two rows.
            var sourceTable = _Document.Sections[0].Tables[1] as Spire.Doc.Table;
            _Document.ReplaceDocumentText("<originated-date>", State.CongregationLanguageUI.PublicSpeakersExchangeHistory);
            _Document.ReplaceDocumentText("<congregation-name>", State.Congregation.Name);
            _Document.ReplaceDocumentText("<congregation-string>", State.CongregationLanguageUI.Congregation);
            _Document.ReplaceDocumentText("<incoming-speakers>", State.CongregationLanguageUI.IncomingSpeakers);
            _Document.ReplaceDocumentText("<outgoing-speakers>", State.CongregationLanguageUI.OutgoingSpeakers);
            _Document.ReplaceDocumentText("<Printed-On>", $"{State.CongregationLanguageUI.Printed}: {DateTime.Now.ToString(State.Settings.DateFormat)}");

            int rowNum = 1;
            foreach (var cong in congregationsList.OrderBy(obj => obj.Name))
            {
                State.WaitingProgressPercent = State.WaitingProgressPercent + progress;
                var incomingTalks = new List<Assignment>();
                var outgoingTalks = new List<Assignment>();
                if (upcomingOnly)
                {
                    // Incoming talks are PublicTalk assignments by speakers from this
                    // congregation, and outgoing talks are AwayPublicTalk assignments given there.
                    // Both lists are newest first, and upcomingOnly keeps those dated today or
                    // later by calendar date.
                    incomingTalks = State.AssignmentsList.Where(a => (a.Type == AssignmentTypes.PublicTalk) && a.PublicSpeakerCongregationID == cong.ID && a.Date.Date >= DateTime.Now.Date).OrderByDescending(a => a.Date).ToList();
                    outgoingTalks = State.AssignmentsList.Where(a => (a.Type == AssignmentTypes.AwayPublicTalk) && a.OutgoingTalkCongregationID == cong.ID && a.Date.Date >= DateTime.Now.Date).OrderByDescending(a => a.Date).ToList();
                }
                else
                {
                    incomingTalks = State.AssignmentsList.Where(a => (a.Type == AssignmentTypes.PublicTalk) && a.PublicSpeakerCongregationID == cong.ID).OrderByDescending(a => a.Date).ToList();
                    outgoingTalks = State.AssignmentsList.Where(a => (a.Type == AssignmentTypes.AwayPublicTalk) && a.OutgoingTalkCongregationID == cong.ID).OrderByDescending(a => a.Date).ToList();
                }
                var incomingTalksString = String.Empty;
                foreach (var talk in incomingTalks)
                {
                    // Each entry reads meeting date, speaker and outline number. The stored
                    // Saturday date is mapped to the weekend meeting date, passing no congregation
                    // for incoming talks and the visited one for outgoing talks. A newline
                    // separates entries, with none after the last.
                    incomingTalksString += $"{HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(talk.Date, State, null, null, 0, true).ToString(State.Settings.ShortDateFormat)}, {State.GetSpeakerDisplayName(talk.UserID, talk.PublicSpeakerCongregationID, default(NameFormat), null)}, {talk.OutlineNumber}";
                    if (talk != incomingTalks.LastOrDefault())
                    {
                        incomingTalksString += Environment.NewLine;
                    }
                }

                var outgoingTalksString = String.Empty;
                foreach (var talk in outgoingTalks)
                {
                    outgoingTalksString += $"{HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(talk.Date, State, null, cong, 0, true).ToString(State.Settings.ShortDateFormat)}, {State.GetAssignmentAssigneeName(talk)}, {talk.OutlineNumber}";
                    if (talk != outgoingTalks.LastOrDefault())
                    {
                        outgoingTalksString += Environment.NewLine;
                    }
                }

                if (rowNum == 1)
                {
                    (sourceTable.Rows[rowNum].Cells[0] as TableCell).Paragraphs[0].Text = cong.Name;
                    (sourceTable.Rows[rowNum].Cells[1] as TableCell).Paragraphs[0].Text = incomingTalksString;
                    (sourceTable.Rows[rowNum].Cells[2] as TableCell).Paragraphs[0].Text = outgoingTalksString;
                }
                else
                {
                    // AddRow(true) copies the previous row's formatting, and each new cell gets a
                    // fresh paragraph for its text.
                    sourceTable.AddRow(true);
                    (sourceTable.Rows[rowNum].Cells[0] as TableCell).AddParagraph().Text = cong.Name;
                    (sourceTable.Rows[rowNum].Cells[1] as TableCell).AddParagraph().Text = incomingTalksString;
                    (sourceTable.Rows[rowNum].Cells[2] as TableCell).AddParagraph().Text = outgoingTalksString;
                }

                rowNum += 1;

                // IDs are appended without a duplicate check, so calling Generate again adds the
                // same congregations again.
                if (!String.IsNullOrWhiteSpace(cong.PTCFirstName) && !String.IsNullOrWhiteSpace(cong.PTCEmail))
                {
                    State.pendingNames.Add(cong.ID);
                }
            }

            // Same export switch as the literature report: jpeg renders page 0 and writes PNG
            // data, and unknown formats save nothing yet still report success.
            if (fileType == ExportFormat.word)
            {
                _Document.SaveToFile(saveFileDialog, FileFormat.Docx);
            }
            else if (fileType == ExportFormat.odt)
            {
                _Document.SaveToFile(saveFileDialog, FileFormat.Odt);
            }
            else if (fileType == ExportFormat.rtf)
            {
                _Document.SaveToFile(saveFileDialog, FileFormat.Rtf);
            }
            else if (fileType == ExportFormat.jpeg)
            {
                var imageFile = _Document.SaveToImages(0, ImageType.Bitmap);
                imageFile.Save(saveFileDialog, System.Drawing.Imaging.ImageFormat.Png);
            }
            _Document.Close();
            return (true, _MissedAssignments);
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, State.ProgramUI);
            return (false, _MissedAssignments);
        }
    }
}
