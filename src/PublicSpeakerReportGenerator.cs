/*
 * Builds a public speaker exchange summary between the home congregation and one selected
 * congregation from a Word template, then saves it in the chosen format. The public method
 * replaces the header placeholders and writes two lists of upcoming public talk assignments. Each
 * entry gives the meeting schedule line, the date, the speaker, and either the assigned outlines
 * or the talks that speaker can give, which the two private helpers look up. All data comes from
 * the owner view model, which must be non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using Spire.Doc;
using Image = System.Drawing.Image;

#pragma warning disable ECS1, CA1416

#nullable enable

internal sealed class PublicSpeakerReportGenerator
{
    private readonly CongregationDataViewModel? _thisMainWindow;
    public PublicSpeakerReportGenerator(CongregationDataViewModel? owner)
    {
        _thisMainWindow = owner;
    }

    /// <summary>
    /// Returns success and a reminder list that this method never fills. Instead, a congregation
    /// with both PTCFirstName and PTCEmail set is added to the owner's pendingNames.
    /// </summary>
    public (bool, List<int>) GeneratePublicSpeakerReport(PublicSpeakerCongregation? speakerCongregation, bool includeMailingInformation, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        List<int> remindersIds = new();
        try
        {
            // A null congregation shows an information dialog on the UI thread and returns false
            // without loading the template.
            if (speakerCongregation == null)
            {
                Application.Current.Dispatcher.Invoke(() => { new PublicSpeakerSharing.InformationDialog("No congregation was selected.") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
                return (false, remindersIds);
            }

            Document document = new();

            document.LoadFromFile(templatePath);

            document.ReplaceDocumentText("<<<REPORT_TITLE>>>", _thisMainWindow!.CongregationLanguageUI.PublicSpeakersExchangeSummary);
            document.ReplaceDocumentText("<<<CONGREGATION>>>", _thisMainWindow.Congregation.Name);

            string mailingInformation = string.Empty;
            string mailingInformationDestination = string.Empty;
            // Each mailing block is the Kingdom Hall address followed by two lines, this year's
            // weekend meeting text and next year's, each labelled with its year number. Without
            // mailing information both placeholders get empty strings, so no placeholder text
            // remains.
            if (includeMailingInformation)
            {
                mailingInformation = _thisMainWindow.Congregation.KingdomHallAddress + Environment.NewLine + DateTime.Now.Year + ": " + _thisMainWindow.GetWeekendMeetingText(_thisMainWindow.Congregation.ID, false) +
                    Environment.NewLine + (DateTime.Now.Year + 1) + ": " + _thisMainWindow.GetWeekendMeetingText(_thisMainWindow.Congregation.ID, true);
                mailingInformationDestination = speakerCongregation.KingdomHallAddress + Environment.NewLine + DateTime.Now.Year + ": " + _thisMainWindow.GetWeekendMeetingText(speakerCongregation.ID, false) +
                    Environment.NewLine + (DateTime.Now.Year + 1) + ": " + _thisMainWindow.GetWeekendMeetingText(speakerCongregation.ID, true);
            }
            document.ReplaceDocumentText("<<<CONGREG_ADDRESS>>>", _thisMainWindow.Congregation.Name);
            document.ReplaceDocumentText("<<<MAILING_INFORMATION>>>", mailingInformation);
            document.ReplaceDocumentText("<<<OUTGOING_CONGREGATION>>>", speakerCongregation.Name);
            document.ReplaceDocumentText("<<<MAILING_INFORMATION_OUTGOING>>>", mailingInformationDestination);
            // <<<PIE_CONGREG>>> gets the selected congregation's name, the localized To word in
            // lower case, then the home name; <<<IPE_CONGREG>>> gets the same parts in reverse
            // order.
            document.ReplaceDocumentText("<<<PIE_CONGREG>>>", speakerCongregation.Name + _thisMainWindow.CongregationLanguageUI.SPACECHAR + _thisMainWindow.CongregationLanguageUI.To.ToLower() + _thisMainWindow.CongregationLanguageUI.SPACECHAR + _thisMainWindow.Congregation.Name);
            document.ReplaceDocumentText("<<<IPE_CONGREG>>>", _thisMainWindow.Congregation.Name + _thisMainWindow.CongregationLanguageUI.SPACECHAR + _thisMainWindow.CongregationLanguageUI.To.ToLower() + _thisMainWindow.CongregationLanguageUI.SPACECHAR + speakerCongregation.Name);
            document.ReplaceDocumentText("<<<PRINTED>>>", _thisMainWindow.CongregationLanguageUI.PrintedBy + _thisMainWindow.CongregationLanguageUI.SPACECHAR + _thisMainWindow.CongregationLanguageUI.ProgramName + " - " + DateTime.Now.ToString(_thisMainWindow.Settings.DateFormat));

            // Local public talks by speakers from the selected congregation, from today onward,
            // earliest first. Only the date parts are compared, so a talk earlier today still
            // counts.
            List<Assignment> assignments = [.. _thisMainWindow.AssignmentsList.Where(a => a.Type == AssignmentTypes.LocalPublicTalk && a.PublicSpeakerCongregationID == speakerCongregation.ID && a.Date.Date >= DateTime.Now.Date).OrderBy(a => a.Date)];

            string assignmentsText = string.Empty;

            foreach (Assignment item in assignments)
            {
                // The bool picks next year's schedule text when the assignment falls in a later
                // calendar year than now, matching the two years shown in the mailing block.
                assignmentsText += (_thisMainWindow.GetWeekendMeetingText(_thisMainWindow.Congregation.ID, (item.Date.Year > DateTime.Now.Year)) + Environment.NewLine);
                // The stored Saturday date is converted to the home congregation's weekend meeting
                // date and formatted with the user's date format.
                assignmentsText += (HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(item.Date, _thisMainWindow, null, null, 0, true).ToString(_thisMainWindow.Settings.DateFormat) + ": " +
                        _thisMainWindow.GetSpeakerDisplayName(item.UserID, item.PublicSpeakerCongregationID, nameFormat, null));

                //talks
                string talks = _thisMainWindow.GetOutlineDisplayText(DateTime.MinValue, item, true, true);
                // Assigned outlines are shown when any exist. Otherwise the speaker's talks from
                // PublicSpeakersList are shown, and that list is empty when the speaker is not
                // found.
                if (!string.IsNullOrWhiteSpace(talks))
                {
                    assignmentsText += (Environment.NewLine + Environment.NewLine
                        + talks + Environment.NewLine);
                }
                else
                {
                    assignmentsText += (Environment.NewLine + Environment.NewLine + _thisMainWindow.CongregationLanguageUI.TalksCanGive + ": " + GetTalksCanGiveFromPublicSpeakers(item.UserID) + Environment.NewLine);
                }

                // A blank line separates entries, but none follows the last one.
                if (item != assignments.Last())
                {
                    assignmentsText += Environment.NewLine;
                }
            }

            document.ReplaceDocumentText("<<<PIE_ASSIGNMENTS>>>", assignmentsText);

            // The second list takes away talks whose OutgoingTalkCongregationID is the selected
            // congregation, with the same filter and ordering. Schedule text and dates use that
            // congregation, and speakers come from the home PersonsList.
            List<Assignment> assignmentsIncoming = [.. _thisMainWindow.AssignmentsList.Where(a => a.Type == AssignmentTypes.AwayPublicTalk && a.OutgoingTalkCongregationID == speakerCongregation.ID && a.Date.Date >= DateTime.Now.Date).OrderBy(a => a.Date)];

            assignmentsText = string.Empty;

            foreach (Assignment item in assignmentsIncoming)
            {
                assignmentsText += (_thisMainWindow.GetWeekendMeetingText(speakerCongregation.ID, (item.Date.Year > DateTime.Now.Year)) + Environment.NewLine);
                assignmentsText += (HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(item.Date, _thisMainWindow, null, speakerCongregation, 0, true).ToString(_thisMainWindow.Settings.DateFormat) + ": " +
                       _thisMainWindow.GetPersonLabel(item.UserID, nameFormat, false));

                //talks
                string talks = _thisMainWindow.GetOutlineDisplayText(DateTime.MinValue, item, true, true);
                if (!string.IsNullOrWhiteSpace(talks))
                {
                    assignmentsText += (Environment.NewLine + Environment.NewLine
                        + talks + Environment.NewLine);
                }
                else
                {
                    assignmentsText += (Environment.NewLine + Environment.NewLine + _thisMainWindow.CongregationLanguageUI.TalksCanGive + ": " + GetTalksCanGiveFromPersons(item.UserID) + Environment.NewLine);
                }

                if (item != assignmentsIncoming.Last())
                {
                    assignmentsText += Environment.NewLine;
                }
            }

            document.ReplaceDocumentText("<<<IPE_ASSIGNMENTS>>>", assignmentsText);

            if (!string.IsNullOrWhiteSpace(speakerCongregation.PTCFirstName) && !string.IsNullOrWhiteSpace(speakerCongregation.PTCEmail))
            {
                _thisMainWindow.pendingNames.Add(speakerCongregation.ID);
            }

            // Only Word, ODT, XPS and Image produce output, and Image keeps page 0 as a PNG. Any
            // other value saves nothing, but the method still returns true.
            if (exportFormat == ExportFormat.Word)
            {
                document.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (exportFormat == ExportFormat.ODT)
            {
                document.SaveToFile(outputPath, FileFormat.Odt);
            }
            else if (exportFormat == ExportFormat.XPS)
            {
                document.SaveToFile(outputPath, FileFormat.XPS);
            }
            else if (exportFormat == ExportFormat.Image)
            {
                Image image;
                image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }
            document.Close();
            return (true, remindersIds);
        }
        catch (Exception ex)
        {
            // Failures are reported to the user and give a false result.
            HelperMethods.ReportException(ex, _thisMainWindow!.ProgramUI!);
            return (false, remindersIds);
        }
    }
    /// <summary>
    /// Finds a person in the home PersonsList with MatchesPersonIDOrID and returns their
    /// PublicTalksCanGive, or an empty string when none matches.
    /// </summary>
    private string GetTalksCanGiveFromPersons(int personID)
    {
        Person? foundPubClient = _thisMainWindow!.PersonsList.FirstOrDefault(a => a.MatchesPersonIDOrID(personID));
        if (foundPubClient == null)
        {
            return string.Empty;
        }
        return foundPubClient.PublicTalksCanGive;
    }
    /// <summary>
    /// Does the same lookup against PublicSpeakersList, which serves speakers of the local talk
    /// list.
    /// </summary>
    private string GetTalksCanGiveFromPublicSpeakers(int personID)
    {
        Person? foundPubClient = _thisMainWindow!.PublicSpeakersList.FirstOrDefault(a => a.MatchesPersonIDOrID(personID));
        if (foundPubClient == null)
        {
            return string.Empty;
        }
        return foundPubClient.PublicTalksCanGive;
    }

}
