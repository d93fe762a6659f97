/*
 * Fills a document template with a congregation's weekend-meeting labels and lists of active
 * persons, then writes the result in a chosen format. The constructor stores the congregation view
 * model, and SaveAssignmentDocument reads from it on every call. It loads the template with
 * Spire.Doc, replaces placeholder tokens with UI labels, the congregation name and a print date,
 * then builds five name lists, one per assignment flag, each with a matching count token. It
 * reports success as a bool and hands any exception to the program's error reporter instead of
 * rethrowing it.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

internal sealed class WeekendAssignmentExporter
{
    /// <summary>
    /// Source of every label, setting and person list used by SaveAssignmentDocument; it is read
    /// fresh on each save, so later changes to it show in later exports.
    /// </summary>
    private readonly CongregationDataViewModel congregationData;

    public WeekendAssignmentExporter(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
    }

    /// <summary>
    /// Returns true once the chosen branch has saved and the document is closed; returns false
    /// after reporting an exception from loading, replacing or saving, in which case Close is not
    /// reached.
    /// </summary>
    public bool SaveAssignmentDocument(NameFormat nameFormat, string inputPath, string outputPath, ExportFormat exportFormat)
    {
        try
        {
            Document document = new Document();
            document.LoadFromFile(inputPath);

            HelperMethods.ReplaceDocumentText(document, "{Congregation.Name}", congregationData.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, "{CongregationUI.WeekendAssignmentsPersonList}", congregationData.CongregationLanguageUI.WeekendAssignmentsPersonList);
            HelperMethods.ReplaceDocumentText(document, "{CongregationUI.Chairman}", congregationData.CongregationLanguageUI.Chairman);
            HelperMethods.ReplaceDocumentText(document, "{CongregationUI.LocalPublicSpeaker}", congregationData.CongregationLanguageUI.LocalPublicSpeaker);
            HelperMethods.ReplaceDocumentText(document, "{CongregationUI.AwayPublicSpeaker}", congregationData.CongregationLanguageUI.AwayPublicSpeaker);
            HelperMethods.ReplaceDocumentText(document, "{CongregationSchedule.CustomWatchtowerReader}", congregationData.CongregationSchedule.CustomWatchtowerReader);
            HelperMethods.ReplaceDocumentText(document, "{CongregationUI.Hospitality}", congregationData.CongregationLanguageUI.Hospitality);
            // Appends the current local time formatted with the user's DateFormat setting, so the
            // printed stamp reflects the moment of export.
            HelperMethods.ReplaceDocumentText(document, "{CongregationUI.Printed}", congregationData.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(congregationData.Settings.DateFormat));

            String personString = String.Empty;

            // Only persons in the active list whose chairman flag is true are included; an empty
            // result leaves the token replaced by an empty string and the count token by "0".
            List<NWS_Desktop.Models.Person> speakers = congregationData.PersonsListActive.Where(x => x.UseForWeekendChairman == true).ToList();

            foreach (var item in speakers)
            {
                personString += congregationData.GetPersonLabel(item.ID, nameFormat, false);
                // Adds a line break after every name except the last, so three persons A, B, C
                // give "A", newline, "B", newline, "C" with no trailing break.
                if (item != speakers.Last()) { personString += Environment.NewLine; }
            }

            HelperMethods.ReplaceDocumentText(document, "{I04}", personString);
            HelperMethods.ReplaceDocumentText(document, "{I04.Count}", speakers.Count().ToString());

            personString = String.Empty;

            speakers = congregationData.PersonsListActive.Where(x => x.UseForPublicTalksLocal == true).ToList();

            foreach (var item in speakers)
            {
                personString += congregationData.GetPersonLabel(item.ID, nameFormat, false);
                if (item != speakers.Last()) { personString += Environment.NewLine; }
            }

            HelperMethods.ReplaceDocumentText(document, "{I11}", personString);
            HelperMethods.ReplaceDocumentText(document, "{I11.Count}", speakers.Count().ToString());

            personString = String.Empty;

            speakers = congregationData.PersonsListActive.Where(x => x.UseForPublicTalksAway == true).ToList();

            foreach (var item in speakers)
            {
                personString += congregationData.GetPersonLabel(item.ID, nameFormat, false);
                if (item != speakers.Last()) { personString += Environment.NewLine; }
            }

            HelperMethods.ReplaceDocumentText(document, "{O14}", personString);
            HelperMethods.ReplaceDocumentText(document, "{O14.Count}", speakers.Count().ToString());

            personString = String.Empty;

            speakers = congregationData.PersonsListActive.Where(x => x.UseForWatchtowerReader == true).ToList();

            foreach (var item in speakers)
            {
                personString += congregationData.GetPersonLabel(item.ID, nameFormat, false);
                if (item != speakers.Last()) { personString += Environment.NewLine; }
            }

            HelperMethods.ReplaceDocumentText(document, "{O15}", personString);
            HelperMethods.ReplaceDocumentText(document, "{O15.Count}", speakers.Count().ToString());

            personString = String.Empty;

            speakers = congregationData.PersonsListActive.Where(x => x.UseForHospitality == true).ToList();

            foreach (var item in speakers)
            {
                personString += congregationData.GetPersonLabel(item.ID, nameFormat, false);
                if (item != speakers.Last()) { personString += Environment.NewLine; }
            }

            HelperMethods.ReplaceDocumentText(document, "{I33}", personString);
            HelperMethods.ReplaceDocumentText(document, "{I33.Count}", speakers.Count().ToString());

            // The enum aliases share values, so Docx and word take the Word branch, Pdf takes PDF,
            // and Png takes Image.
            if (exportFormat == ExportFormat.Word)
            {
                document.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (exportFormat == ExportFormat.PDF)
            {
                document.SaveToFile(outputPath, FileFormat.PDF);
            }
            else if (exportFormat == ExportFormat.Html)
            {
                document.SaveToFile(outputPath, FileFormat.Html);
            }
            else if (exportFormat == ExportFormat.Image)
            {
                // Renders only page index 0 as a bitmap, so multi-page output keeps just its first
                // page as the image.
                Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                // Writes PNG data whatever extension outputPath carries.
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }
            document.Close();
            return true;
        }
        catch (Exception e)
        {
            // ProgramUI is passed so the reporter can show the error in the program's current UI
            // language.
            HelperMethods.ReportException(e, congregationData.ProgramUI);
            return false;
        }
    }
}
