/*
 * Produces the monthly field service and meeting attendance summary for one selected month from a
 * Word template. SaveSchedule first replaces the title, congregation name, month and label
 * placeholders with localized text. It then looks up the congregation's report for that month.
 * Only a submitted report lets the count placeholders be filled and the document be saved.
 * Otherwise a modal message is shown and false is returned without writing a file.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Fields;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    /// <summary>
    /// Prints JW Org Field Service & Meeting Attendance summary report
    /// </summary>
    internal class JWOrgSummaryPrinter(NWSDataObject nwsDataObject)
    {
        private readonly NWSDataObject _nwsDataObject = nwsDataObject;

        /// <summary>
        /// Returns true after the file is written. It returns false when the month has no submitted
        /// report or when an exception occurs.
        /// </summary>
        public bool SaveSchedule(Month selectedMonth, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                Document document = new();
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.S1FieldServiceAndMeetingAttendance.ToUpper());

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);

                // The month heading uses Spire's own Replace with case-sensitive, whole-word
                // matching. It is formatted as the full month name and a four-digit year in the
                // congregation's language culture rather than the machine's culture.
                document.Replace("<DATE>", selectedMonth.Date.ToString("MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo), true, true);

                HelperMethods.ReplaceDocumentText(document, "<ACTIVE_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.ActivePublishers);

                HelperMethods.ReplaceDocumentText(document, "<ACTIVE_PUBLISHERS_EXPLANATION>", _nwsDataObject.CongregationLanguageUI.ActivePublishersExplanation1);

                HelperMethods.ReplaceDocumentText(document, "<AVERAGE_WEEKEND_MEETING_ATTENDANCE>", _nwsDataObject.CongregationLanguageUI.AverageWeekendMeetingAttendance);

                HelperMethods.ReplaceDocumentText(document, "<PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.Publishers);

                HelperMethods.ReplaceDocumentText(document, "<AUXILIARY_PIONEERS>", _nwsDataObject.CongregationLanguageUI.AuxiliaryPioneers);

                HelperMethods.ReplaceDocumentText(document, "<REGULAR_PIONEERS>", _nwsDataObject.CongregationLanguageUI.RegularPioneers);

                HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_REPORTS>", _nwsDataObject.CongregationLanguageUI.NumberOfReports);

                HelperMethods.ReplaceDocumentText(document, "<HOURS>", _nwsDataObject.CongregationLanguageUI.Hours);

                HelperMethods.ReplaceDocumentText(document, "<BIBLE_STUDIES>", _nwsDataObject.CongregationLanguageUI.BibleStudies);

                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));


                // Only the date parts are compared, so a stored time of day does not stop a match.
                // If several reports share the date, the first one wins.
                CongregationFieldServiceReport? congregationReport = _nwsDataObject.CongregationFieldServiceReports.FirstOrDefault(x => x.Date.Date == selectedMonth.Date.Date);
                // A report that exists but is not marked Submitted is handled the same way as a
                // missing one, and none of the count placeholders are filled.
                if (congregationReport != null && congregationReport.Submitted)
                {
                    HelperMethods.ReplaceDocumentText(document, "<ACTIVE_PUBLISHERS_COUNT>", congregationReport.ActivePublishersCount.ToString());

                    HelperMethods.ReplaceDocumentText(document, "<AVERAGE_WEEKEND_MEETING_ATTENDANCE_COUNT>", congregationReport.AverageWeekendMeetingAttendance.ToString());

                    // Publishers get a count and Bible studies only; hours are filled in just for
                    // the two pioneer rows.
                    HelperMethods.ReplaceDocumentText(document, "<PUB_NUMBER>", congregationReport.PublishersCount.ToString());

                    HelperMethods.ReplaceDocumentText(document, "<PUB_BIBLE_STUDIES>", congregationReport.PublishersBibleStudies.ToString());

                    HelperMethods.ReplaceDocumentText(document, "<AP_NUMBER>", congregationReport.AuxiliaryPioneersCount.ToString());

                    HelperMethods.ReplaceDocumentText(document, "<AP_HOURS>", congregationReport.AuxiliaryPioneersHours.ToString());

                    HelperMethods.ReplaceDocumentText(document, "<AP_BIBLE_STUDIES>", congregationReport.AuxiliaryPioneersBibleStudies.ToString());

                    HelperMethods.ReplaceDocumentText(document, "<RP_NUMBER>", congregationReport.RegularPioneersCount.ToString());

                    HelperMethods.ReplaceDocumentText(document, "<RP_HOURS>", congregationReport.RegularPioneersHours.ToString());

                    HelperMethods.ReplaceDocumentText(document, "<RP_BIBLE_STUDIES>", congregationReport.RegularPioneersBibleStudies.ToString());
                }
                else
                {
                    // The dialog is built and shown through the application dispatcher, so this
                    // method can run off the UI thread. Invoke blocks until the dialog closes, and
                    // only then does the method return false.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        string CongregationFieldServiceReportNotYetSubmitted = _nwsDataObject.ProgramUI.CongregationFieldServiceReportNotYetSubmitted;
                        CustomErrorSmallView customErrorSmallView = new(CongregationFieldServiceReportNotYetSubmitted, "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        customErrorSmallView.ShowDialog();
                    });
                    return false;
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
                    // Image output renders only page 0 of the document as a metafile and saves
                    // that picture to outputFile.
                    Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                    image.Save(outputFile, ImageFormat.Png);
                }

                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing template or a save error, is reported here and
                // gives false.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
