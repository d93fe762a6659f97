/*
 * Writes the congregation events report for a month range. After the Word template's header
 * placeholders are filled, each event whose start date falls in the range gets a paragraph with a
 * bold type-and-name title, an italic date line and its description. If no event matches, a single
 * "none" paragraph is added instead. The document is saved in the requested format, and errors are
 * reported to the UI and turn into false.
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
    internal class CongregationEventsPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public CongregationEventsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        public bool Save(Month startMonth, Month endMonth, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                var document = new Document();
                document.LoadFromFile(templateFilePath);


                string monthRangeString = HelperMethods.GetMonthRangeString(startMonth, endMonth, _nwsDataObject.CongregationLanguageCultureInfo);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.CongregationEvents);
                HelperMethods.ReplaceDocumentText(document, "<DATE>", monthRangeString);
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Events without a start date are dropped. Both bounds compare against the Month
                // dates themselves and are inclusive, and sorting uses the full start date and
                // time.
                var events = _nwsDataObject.CongregationEventsList.Where(x => (x.StartDate.HasValue && x.StartDate.Value.Date >= startMonth.Date && x.StartDate.Value.Date <= endMonth.Date)).OrderBy(x => x.StartDate);

                if (events.Count() == 0)
                {
                    var para = document.Sections[0].AddParagraph();
                    var none = para.AppendText(_nwsDataObject.CongregationLanguageUI.None);
                    none.CharacterFormat.FontSize = 12;
                }
                else
                {
                    
                    foreach (var evt in events)
                    {
                        var para = document.Sections[0].AddParagraph();
                        // The event type maps to a position in the localized type names.
                        // ElementAtOrDefault gives null for a position outside the list, which
                        // leaves the title as " | " followed by the name.
                        int index = HelperMethods.EventTypeToIndex(evt.Type);

                        var fullTitle = _nwsDataObject.CongregationLanguageUI.EventTypes.ElementAtOrDefault(index) + " | " + evt.Name;

                        var title = para.AppendText(fullTitle + "\v");
                        title.CharacterFormat.Bold = true;
                        title.CharacterFormat.FontSize = 14;

                        var dateString = "";
                        // An end date switches to the formatted range string. Otherwise the start
                        // date is followed by the start time after a space and the end time after
                        // a dash, each only if set; with only an end time the line reads date,
                        // dash, end time.
                        if (evt.EndDate.HasValue)
                        {
                            dateString = HelperMethods.GetDateRangeString(evt.StartDate.Value, evt.EndDate.Value, _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.CongregationLanguageCultureInfo, false, true);
                        }
                        else
                        {
                            dateString = evt.StartDate.Value.ToString(_nwsDataObject.Settings.DateFormat);
                            if (evt.StartTime != null)
                            {
                                dateString += " " + evt.StartTime.Value.ToString(_nwsDataObject.Settings.TimeFormat);
                            }
                            if (evt.EndTime != null)
                            {
                                dateString += "-" + evt.EndTime.Value.ToString(_nwsDataObject.Settings.TimeFormat);
                            }
                        }
                        
                        // The vertical tab puts a line break after the date, so title, date and
                        // description stay in one paragraph.
                        var date = para.AppendText(dateString + "\v");
                        date.CharacterFormat.Italic = true;
                        date.CharacterFormat.FontSize = 12;

                        var text = para.AppendText(evt.Description);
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
                    // Only the first page becomes an image, saved as PNG; an unlisted format
                    // writes no file but the method still returns true.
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
