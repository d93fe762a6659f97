/*
 * Builds a report of how many public witnessing reservations each given person holds in the
 * current month and each of the three months before it, then saves it as Word, PDF, XPS or a PNG
 * image. Save loads a template and replaces the header placeholders, including the caller's filter
 * text. It fills the second table of the first section in place with one row per person, in the
 * order of the given list, leaving zero counts blank. Leftover angle-bracket placeholders are
 * stripped before saving, and errors are shown in a modal dialog with false returned.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using Spire.Doc;
using Spire.Doc.Fields;
using Spire.Doc.Interface;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.FieldService
{
    /// <summary>
    /// Keeps the shared data object and the document built by the latest Save call.
    /// </summary>
    internal class PublicWitnessingPublishersReservationsPrinter
    {
        private readonly NWSDataObject _nwsDataObject;
        private Document templateDocument;

        public PublicWitnessingPublishersReservationsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// persons decides both which rows appear and their order; filterText is only printed in
        /// the header.
        /// </summary>
        public bool Save(List<Person> persons, string filterText, UI_Objects.Enums.NameFormats nameFormat, string templateFilePath, string outputFile, UI_Objects.Enums.ReportFileFormats fileFormat)
        {
            _nwsDataObject.WaitingProgressPercent = 0;
            var percentOfEachListRecord = 100d / _nwsDataObject.PublicWitnessingLocationsList.Count();

            try
            {
                templateDocument = new Document();
                templateDocument.LoadFromFile(templateFilePath);

                #region Replace Fields

                HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PublicWitnessingPublishersReservations);
                HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(templateDocument, "<FILTER>", filterText);

                //Add Data for each month
                var month1 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                var month2 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
                var month3 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-2);
                // Months are first days of the current and three earlier months, crossing year
                // ends as needed.
                var month4 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-3);

                // Unlike the locations report, this table is filled in place and not cloned.
                var table = templateDocument.Sections[0].Tables[1] as Table;
                
                //Replace Fields
                table.Replace("<PUBLISHER>", _nwsDataObject.CongregationLanguageUI.Publisher,
                    true, true);
                table.Replace("<MONTH1>", month1.ToString("MMM yy", _nwsDataObject.CongregationLanguageCultureInfo),
                    true, true);
                table.Replace("<MONTH2>", month2.ToString("MMM yy", _nwsDataObject.CongregationLanguageCultureInfo),
                    true, true);
                table.Replace("<MONTH3>", month3.ToString("MMM yy", _nwsDataObject.CongregationLanguageCultureInfo),
                    true, true);
                table.Replace("<MONTH4>", month4.ToString("MMM yy", _nwsDataObject.CongregationLanguageCultureInfo),
                    true, true);

                var addRow = true;
                // The first person fills template row 1, and each later person appends a row with
                // copied format.
                var rowIndex = 1;
                foreach (var publisher in persons)
                {
                    var publisherName = HelperMethods.GetPersonName(publisher, nameFormat);
                    // People not marked for public witnessing are still listed, with the localized
                    // NA label appended, e.g. "Name (NA)".
                    if (!publisher.UseForPublicWitnessing)
                    {
                        publisherName += " (" + _nwsDataObject.CongregationLanguageUI.NA + ")";
                    }

                    // Counts every reservation of this person, across all locations and shifts,
                    // whose year and month equal the column month.
                    var totalReservationMonth1 = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.PersonID == publisher.ID).Count(x => (x.Date.ToString("yyyy-MM") == month1.ToString("yyyy-MM")));
                    var totalReservationMonth2 = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.PersonID == publisher.ID).Count(x => (x.Date.ToString("yyyy-MM") == month2.ToString("yyyy-MM")));
                    var totalReservationMonth3 = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.PersonID == publisher.ID).Count(x => (x.Date.ToString("yyyy-MM") == month3.ToString("yyyy-MM")));
                    var totalReservationMonth4 = _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.PersonID == publisher.ID).Count(x => (x.Date.ToString("yyyy-MM") == month4.ToString("yyyy-MM")));

                    #region This Month

                    // A zero count becomes an empty string, so the cell stays blank; 3 shows as
                    // "3".
                    var totalReservation1 = totalReservationMonth1 > 0 ? totalReservationMonth1.ToString() : "";
                    var totalReservation2 = totalReservationMonth2 > 0 ? totalReservationMonth2.ToString() : "";
                    var totalReservation3 = totalReservationMonth3 > 0 ? totalReservationMonth3.ToString() : "";
                    var totalReservation4 = totalReservationMonth4 > 0 ? totalReservationMonth4.ToString() : "";
                    #endregion

                    if (addRow)
                    {
                        addRow = false;

                        // The first row reuses the template's paragraphs and their formatting.
                        table.Rows[rowIndex].Cells[0].Paragraphs[0].Text = publisherName;
                        table.Rows[rowIndex].Cells[1].Paragraphs[0].Text = totalReservation1;
                        table.Rows[rowIndex].Cells[2].Paragraphs[0].Text = totalReservation2;
                        table.Rows[rowIndex].Cells[3].Paragraphs[0].Text = totalReservation3;
                        table.Rows[rowIndex].Cells[4].Paragraphs[0].Text = totalReservation4;
                    }
                    else
                    {
                        // Appended rows get new paragraphs, so the count cells are centered
                        // explicitly.
                        table.AddRow(isCopyFormat: true);
                        table.Rows[rowIndex].Cells[0].AddParagraph().Text = publisherName;
                        var paragraph2 = table.Rows[rowIndex].Cells[1].AddParagraph(); paragraph2.Text = totalReservation1; paragraph2.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        var paragraph3 = table.Rows[rowIndex].Cells[2].AddParagraph(); paragraph3.Text = totalReservation2; paragraph3.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        var paragraph4 = table.Rows[rowIndex].Cells[3].AddParagraph(); paragraph4.Text = totalReservation3; paragraph4.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        var paragraph5 = table.Rows[rowIndex].Cells[4].AddParagraph(); paragraph5.Text = totalReservation4; paragraph5.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                    }
                    rowIndex++;
                }

                #endregion

                //Print Date
                HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                var pattern = "<.*?>"; // matches anything between < and >, inclusive
                var regex = new Regex(pattern);
                // Clears any leftover placeholders, and also any angle-bracketed text that came
                // from names or the filter.
                templateDocument.Replace(regex, "");

                // A format other than these four writes no file, and Save still returns true.
                if (fileFormat == UI_Objects.Enums.ReportFileFormats.Word)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == UI_Objects.Enums.ReportFileFormats.PDF)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == UI_Objects.Enums.ReportFileFormats.XPS)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == UI_Objects.Enums.ReportFileFormats.Image)
                {
                    // Only the first page is rendered, so a list longer than one page is cut off
                    // in the image.
                    var image = templateDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    image.Save(outputFile, ImageFormat.Png);
                }

                return true;
            }
            catch (IOException)
            {
                // Dispatcher.Invoke shows the dialog on the UI thread, so Save may be called from
                // a background thread.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new Views.OtherViews.CustomErrorSmallView(_nwsDataObject.ProgramUI.FileAlreadyExistsPleaseClose, "")
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                }));
                return false;

            }
            catch (Exception ex)
            {
                // The last frame is the outermost one, the catching Save call; its line number is
                // 0 without debug symbols.
                var st = new System.Diagnostics.StackTrace(ex, true);
                var frame = st.GetFrame(st.FrameCount - 1);
                int line = frame.GetFileLineNumber();

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new Views.OtherViews.CustomErrorCrashView("SaveSchedule() - Line: " + line + Environment.NewLine + ex.ToString())
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                }));
                return false;
            }

        }
    }
}
