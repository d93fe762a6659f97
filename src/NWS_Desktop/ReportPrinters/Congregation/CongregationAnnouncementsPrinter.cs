/*
 * Writes the congregation announcements report. The Word template gets its header placeholders
 * filled, then one paragraph is appended for each currently visible announcement, or a single
 * "none" paragraph if there are none. The result is saved in the requested format, and errors are
 * reported to the UI and turn into a false result.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Fields;
using System;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Congregation
{
    internal class CongregationAnnouncementsPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public CongregationAnnouncementsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        public bool Save(string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                var document = new Document();
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.CongregationAnnouncements);
                HelperMethods.ReplaceDocumentText(document, "<DATE>", DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));


                var today = DateTime.Now.Date;

                // Visible means no display-after date or one on or before today, and no expiry
                // date or one on or after today, so an announcement expiring today still prints.
                // Only date parts are compared, and items sort by their Order value.
                var announcements = _nwsDataObject.CongregationAnnouncementsList.Where(x => (!x.DisplayAfterDate.HasValue || x.DisplayAfterDate.Value.Date <= today) && (!x.ExpiryDate.HasValue || today <= x.ExpiryDate.Value.Date)).OrderBy(x => x.Order);

                if (announcements.Count() == 0)
                {
                    // New paragraphs go at the end of the first section, after the template's own
                    // content.
                    var para = document.Sections[0].AddParagraph();
                    var none = para.AppendText(_nwsDataObject.CongregationLanguageUI.None);
                    none.CharacterFormat.FontSize = 12;
                }
                else
                {
                    foreach (var announcement in announcements)
                    {
                        var para = document.Sections[0].AddParagraph();

                        // The vertical tab ends the bold title with a line break, so title and
                        // text share one paragraph.
                        var title = para.AppendText(announcement.Title + "\v");
                        title.CharacterFormat.Bold = true;
                        title.CharacterFormat.FontSize = 14;

                        var text = para.AppendText(announcement.Announcement);
                        text.CharacterFormat.Bold = false;
                        text.CharacterFormat.FontSize = 12;
                    }
                }

                if (fileFormat == ReportFileFormats.Word)
                {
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
                    // Only page 0 is rendered for images, saved as PNG; other format values write
                    // nothing but the method still returns true.
                    var images = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    images.Save(outputFile, ImageFormat.Png);
                }

                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
