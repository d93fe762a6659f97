/*
 * Exports a field service assignments document. It loads a template with Spire.Doc, replaces
 * placeholder texts with congregation data, labels and the lists of active persons chosen for each
 * assignment type, then saves the result in the requested format. Placeholder texts come from
 * StringResolver by numeric key, so the template must contain exactly the strings those keys
 * resolve to. Any exception along the way is reported through HelperMethods and turns into a false
 * return.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class DocumentExporter
{
    /// <summary>
    /// This view model supplies the congregation, language labels, settings and person lists for
    /// every export call.
    /// </summary>
    private readonly CongregationDataViewModel _viewModel;

    public DocumentExporter(CongregationDataViewModel viewModel)
    {
        _viewModel = viewModel;
    }

    /// <summary>
    /// Returns true once the save step finishes and false if any step throws. Callers learn of
    /// errors only through the return value and the report shown via ProgramUI.
    /// </summary>
    public bool ExportFieldServiceDocument(NameFormat nameFormat, string templateFilePath, string fullFileName, ExportFormat exportFormat)
    {
        try
        {
            Spire.Doc.Document doc = new Spire.Doc.Document();
            doc.LoadFromFile(templateFilePath);

            HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280864497), _viewModel.Congregation.Name);
            HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280864461), _viewModel.CongregationLanguageUI.FieldServiceAssignmentsPersonList);
            HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280855672), _viewModel.CongregationLanguageUI.PublicWitnessing);
            HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280855582), _viewModel.CongregationLanguageUI.ConductFieldServiceMeetings);
            HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280855605), _viewModel.CongregationSchedule.CustomFSAssignmentName);
            HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280855762), _viewModel.CongregationLanguageUI.FieldServicePrayers);
            // The printed stamp joins the Printed label, a resolved separator text and the current
            // local time in the user's configured date format.
            HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280864661), _viewModel.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(_viewModel.Settings.DateFormat));

            // Each call fills one names placeholder and one count placeholder, using its own flag
            // on Person to choose who appears.
            FillPersonList(doc, person => person.UseForPublicWitnessing, nameFormat, -280855796, -280855699);
            FillPersonList(doc, person => person.UseForConductFSGroups, nameFormat, -280855731, -280855887);
            FillPersonList(doc, person => person.UseForCustomFS, nameFormat, -280855836, -280855866);
            FillPersonList(doc, person => person.UseForFSPrayers, nameFormat, -280856029, -280856052);

            switch (exportFormat)
            {
                case ExportFormat.Word:
                    doc.SaveToFile(fullFileName, Spire.Doc.FileFormat.Docx);
                    break;
                case ExportFormat.PDF:
                    doc.SaveToFile(fullFileName, Spire.Doc.FileFormat.PDF);
                    break;
                case ExportFormat.XPS:
                    doc.SaveToFile(fullFileName, Spire.Doc.FileFormat.XPS);
                    break;
                case ExportFormat.Image:
                    // Only page index 0 is rendered, so a multi-page document yields an image of
                    // its first page, written as PNG even though it is rendered as a bitmap.
                    System.Drawing.Image image = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    image.Save(fullFileName, System.Drawing.Imaging.ImageFormat.Png);
                    break;
            }

            doc.Close();

            return true;
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, _viewModel.ProgramUI);
            return false;
        }
    }

    /// <summary>
    /// Selects active persons that pass the filter, writes their labels one per line into the
    /// namesKeyId placeholder and their count into the countKeyId placeholder. With no matches, the
    /// names become an empty string and the count becomes '0'.
    /// </summary>
    private void FillPersonList(Spire.Doc.Document doc, Func<Person, bool> filter, NameFormat nameFormat, int namesKeyId, int countKeyId)
    {
        List<Person> persons = _viewModel.PersonsListActive.Where(filter).ToList();
        // Labels follow the caller's NameFormat and keep the order of PersonsListActive.
        string names = string.Join(Environment.NewLine, persons.Select(person => _viewModel.GetPersonLabel(person.ID, nameFormat, false)));

        HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(namesKeyId), names);
        HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(countKeyId), persons.Count.ToString());
    }
}
