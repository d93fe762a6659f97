/*
 * Fills a Word template with localized labels and one month's congregation field service totals,
 * then saves it as Word, PDF, HTML or a PNG image. The template is loaded first, and all label
 * tokens are replaced before report data is looked up. If no submitted report exists for the
 * item's date, a dialog is shown on the UI thread and nothing is saved. Every failure, including
 * that one, returns false.
 */
using System;
using System.Linq;
using System.Windows;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;

internal sealed class ReportExporter
{
    /// <summary>
    /// Supplies the localized UI strings, congregation name, date settings and the report list.
    /// </summary>
    private readonly CongregationDataViewModel data;

    public ReportExporter(CongregationDataViewModel data)
    {
        this.data = data;
    }

    /// <summary>
    /// Returns true after the save step and false when no report matches or an exception is raised,
    /// so callers cannot tell those two false cases apart.
    /// </summary>
    public bool ExportReport(SelectableItem2 item, string templatePath, string outputPath, ExportFormat format)
    {
        try
        {
            Document document = new Document();
            document.LoadFromFile(templatePath);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), data.CongregationLanguageUI.S1FieldServiceAndMeetingAttendance.ToUpper());
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), data.Congregation.Name);
            // Uses Spire's own Replace with case-sensitive, whole-word matching, and formats the
            // date with the congregation's culture rather than the machine's culture.
            document.Replace(StringResolver.GetString(-280869338), item.Date.ToString(StringResolver.GetString(-280908459), data.CongregationLanguageCultureInfo), true, true);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864229), data.CongregationLanguageUI.ActivePublishers);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880475), data.CongregationLanguageUI.ActivePublishersExplanation1);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880509), data.CongregationLanguageUI.AverageWeekendMeetingAttendance);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869762), data.CongregationLanguageUI.Publishers);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869418), data.CongregationLanguageUI.AuxiliaryPioneers);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869589), data.CongregationLanguageUI.RegularPioneers);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880396), data.CongregationLanguageUI.NumberOfReports);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280868983), data.CongregationLanguageUI.Hours);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280868961), data.CongregationLanguageUI.BibleStudies);
            // The printed line joins the localized label, a separator and the current local time
            // formatted with the user's date format setting.
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), data.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(data.Settings.DateFormat));

            // Only the calendar day is compared and unsubmitted reports are skipped. If two
            // submitted reports share that day, stamped 09:00 and 14:00, the 14:00 one wins.
            CongregationFieldServiceReport report = data.CongregationFieldServiceReports
                .Where(r => r.Date.Date == item.Date.Date && r.Submitted)
                .OrderByDescending(r => r.Timestamp)
                .FirstOrDefault();

            if (report != null)
            {
                // Every figure is converted with ToString() without a culture argument, so it
                // follows the current thread culture rather than the congregation's.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880434), report.ActivePublishersCount.ToString());
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880594), report.AverageWeekendMeetingAttendance.ToString());
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880615), report.PublishersCount.ToString());
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880534), report.PublishersBibleStudies.ToString());
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880564), report.AuxiliaryPioneersCount.ToString());
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880546), report.AuxiliaryPioneersHours.ToString());
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280885847), report.AuxiliaryPioneersBibleStudies.ToString());
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280885888), report.RegularPioneersCount.ToString());
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280885870), report.RegularPioneersHours.ToString());
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280885779), report.RegularPioneersBibleStudies.ToString());
            }
            else
            {
                // Invoke marshals the modal dialog onto the WPF UI thread and blocks until the
                // user closes it, so this method can be called from a background thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new PublicSpeakerSharing.MessageDialog(data.ProgramUI.CongregationFieldServiceReportNotYetSubmitted, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                });
                // Returns before any save, leaving the template-filled document unsaved.
                return false;
            }

            // A format matching none of the four branches writes no file but still reaches the
            // return of true.
            if (format == ExportFormat.Word)
            {
                document.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (format == ExportFormat.PDF)
            {
                document.SaveToFile(outputPath, FileFormat.PDF);
            }
            else if (format == ExportFormat.Html)
            {
                document.SaveToFile(outputPath, FileFormat.Html);
            }
            else if (format == ExportFormat.Image)
            {
                // Renders only page index 0, so a template longer than one page exports just its
                // first page.
                System.Drawing.Image image = document.SaveToImages(0, (ImageType)7);
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }

            document.Close();
            return true;
        }
        catch (Exception ex)
        {
            // Hands the exception to the shared reporter with the program's UI strings, so the
            // user sees it in the program's language.
            HelperMethods.ReportException(ex, data.ProgramUI);
            return false;
        }
    }
}
