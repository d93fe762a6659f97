/*
 * Fills a document template with congregation details and four lists of active persons who hold
 * field service roles, then saves the result in the chosen format. The constructor keeps the
 * shared data object, and SaveSchedule reads all names, labels and settings from it. SaveSchedule
 * loads the template, replaces its placeholder tags, builds a newline-joined name list and a count
 * for each role flag, writes the output file and closes the document. Any exception along the way
 * is passed to HelperMethods.ReportException, and the method then returns false.
 */
using System;
using System.Drawing;
using System.Linq;
using NWS_Desktop.Models;
using Spire.Doc;
using Spire.Doc.Documents;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ReportPrinters.FieldService
{
    /// <summary>
    /// Prints the assignments list for each person from the data object given at construction. It
    /// holds no other state, so SaveSchedule can be called again with other formats or paths.
    /// </summary>
    class FieldServiceAssignmentsPersonListPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public FieldServiceAssignmentsPersonListPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once every step up to Close has run without throwing, and false if any
        /// exception occurs. If fileFormat matches none of the four handled values, nothing is
        /// saved but true is still returned.
        /// </summary>
        public bool SaveSchedule(NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                Document document = new Document();
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.FieldServiceAssignmentsPersonList);
                HelperMethods.ReplaceDocumentText(document, "<PUBLIC_WITNESSING>", _nwsDataObject.CongregationLanguageUI.PublicWitnessing);
                HelperMethods.ReplaceDocumentText(document, "<CONDUCT_FIELD_SERVICE_MEETINGS>", _nwsDataObject.CongregationLanguageUI.ConductFieldServiceMeetings);
                HelperMethods.ReplaceDocumentText(document, "<CUSTOM_FIELD_SERVICE>", _nwsDataObject.CongregationSchedule.CustomFSAssignmentName);
                HelperMethods.ReplaceDocumentText(document, "<FIELD_SERVICE_PRAYERS>", _nwsDataObject.CongregationLanguageUI.FieldServicePrayers);
                // The printed stamp joins the localized "Printed" label and the current local
                // time, formatted with the user's DateFormat setting.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Public Witnesses
                string tempName = "";
                // ToList takes a single snapshot, so the loop, Last and Count all work on the same
                // filtered list.
                var pw = _nwsDataObject.PersonsListActive.Where(x => x.UseForPublicWitnessing).ToList();
                foreach (var item in pw)
                {
                    tempName += _nwsDataObject.GetPersonName(item.ID, nameFormat);
                    // A line break goes only between names, so three people give two breaks and no
                    // trailing blank line. With no flagged persons the list stays empty and the
                    // count becomes "0".
                    if (item != pw.Last())
                    {
                        tempName += Environment.NewLine;
                    }
                }
                HelperMethods.ReplaceDocumentText(document, "<PUBLIC_WITNESSING_LIST>", tempName);
                HelperMethods.ReplaceDocumentText(document, "<PUBLIC_WITNESSING_COUNT>", pw.Count().ToString());

                // Conduct FS Groups
                tempName = "";
                // The same join-and-count pattern repeats for each role, and tempName is reset
                // first so the previous role's names are not carried over.
                var csfs = _nwsDataObject.PersonsListActive.Where(x => x.UseForConductFSGroups).ToList();
                foreach (var item in csfs)
                {
                    tempName += _nwsDataObject.GetPersonName(item.ID, nameFormat);
                    if (item != csfs.Last())
                    {
                        tempName += Environment.NewLine;
                    }
                }
                HelperMethods.ReplaceDocumentText(document, "<CONDUCT_FIELD_SERVICE_MEETINGS_LIST>", tempName);
                HelperMethods.ReplaceDocumentText(document, "<CONDUCT_FIELD_SERVICE_MEETINGS_COUNT>", csfs.Count().ToString());

                // Custom FS
                tempName = "";
                // The heading for this list comes from CongregationSchedule.CustomFSAssignmentName
                // and not from the UI language strings.
                var cfs = _nwsDataObject.PersonsListActive.Where(x => x.UseForCustomFS).ToList();
                foreach (var item in cfs)
                {
                    tempName += _nwsDataObject.GetPersonName(item.ID, nameFormat);
                    if (item != cfs.Last())
                    {
                        tempName += Environment.NewLine;
                    }
                }
                HelperMethods.ReplaceDocumentText(document, "<CUSTOM_FIELD_SERVICE_LIST>", tempName);
                HelperMethods.ReplaceDocumentText(document, "<CUSTOM_FIELD_SERVICE_COUNT>", cfs.Count().ToString());

                // FS Prayers
                tempName = "";
                var fsp = _nwsDataObject.PersonsListActive.Where(x => x.UseForFSPrayers).ToList();
                foreach (var item in fsp)
                {
                    tempName += _nwsDataObject.GetPersonName(item.ID, nameFormat);
                    if (item != fsp.Last())
                    {
                        tempName += Environment.NewLine;
                    }
                }
                HelperMethods.ReplaceDocumentText(document, "<FIELD_SERVICE_PRAYERS_LIST>", tempName);
                HelperMethods.ReplaceDocumentText(document, "<FIELD_SERVICE_PRAYERS_COUNT>", fsp.Count().ToString());

                // Output
                if (fileFormat == ReportFileFormats.Word)
                {
                    // Word output is written in the Docx format, whatever extension outputFile
                    // has.
                    document.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    document.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    document.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Only page index 0 is rendered, so with a multi-page result just the first
                    // page reaches the image file. That page is saved as PNG even though it is
                    // requested as a bitmap.
                    Image bitmap = document.SaveToImages(0, ImageType.Bitmap);
                    bitmap.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }
                // Closes the document after a successful save. If an exception is thrown earlier,
                // control jumps to the catch block and this line is not reached.
                document.Close();
                return true;
            }
            catch (Exception ex)
            {
                // The exception is reported through ProgramUI, and the caller only gets the false
                // result.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
