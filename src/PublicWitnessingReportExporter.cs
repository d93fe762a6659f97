/*
 * Fills a Word template with each publisher's public witnessing reservation counts for the current
 * month and the three months before it, then saves it as Word, PDF, HTML or a PNG image. Header
 * placeholders are filled first, then the month headings, then one table row per publisher, then
 * the print date, and any leftover placeholder is erased. Failures are reported in modal dialogs
 * on the UI thread, and the method returns false instead of throwing.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed class PublicWitnessingReportExporter
{
    /// <summary>
    /// Supplies the reservation and location lists, UI wording, culture, date format and progress
    /// value used by the export.
    /// </summary>
    private readonly CongregationDataViewModel Direct;
    public PublicWitnessingReportExporter(CongregationDataViewModel _aua)
    {
        Direct = _aua;
    }

    private Document _doc;

    public bool ExportPublicWitnessingReport(List<Person> Publishers, string ServiceYear, NameFormat SelectedPublisherLanguageType, string TemplateName, string FileName, ExportFormat FileType)
    {
        Direct.WaitingProgressPercent = 0;
        var progressIncrement = 100.0 / Direct.PublicWitnessingLocationsList.Count();

        try
        {
            // True only for the first publisher, who is written into the data row the template
            // already has; each later publisher gets an appended row.
            var addTableRow = true;

            _doc = new Document();
            _doc.LoadFromFile(TemplateName);

            HelperMethods.ReplaceDocumentText(_doc, "{PublicWitnessingPublishersReservations}", Direct.CongregationLanguageUI.PublicWitnessingPublishersReservations);
            HelperMethods.ReplaceDocumentText(_doc, "{Congregation}", Direct.Congregation.Name);
            HelperMethods.ReplaceDocumentText(_doc, "{ServiceYear}", ServiceYear);

            // Each month is pinned to its first day so that AddMonths steps whole months; run in
            // January, the previous month is December of the prior year.
            var CurrentMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            var PreviousMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
            var PreviousPreviousMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-2);
            var PreviousPreviousPreviousMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-3);

            // The report table is the second table of the first section, so the template must have
            // it, with headings in row 0 and one data row in row 1.
            var table = _doc.Sections[0].Tables[1] as Table;
            // The two true arguments ask for case-sensitive, whole-word matching, and only this
            // table is searched.
            table.Replace("{Publisher}", Direct.CongregationLanguageUI.Publisher, true, true);
            table.Replace("{CurrentMonth}", CurrentMonth.ToString("MMMM", Direct.CongregationLanguageCultureInfo), true, true);
            table.Replace("{PreviousMonth}", PreviousMonth.ToString("MMMM", Direct.CongregationLanguageCultureInfo), true, true);
            table.Replace("{PreviousPreviousMonth}", PreviousPreviousMonth.ToString("MMMM", Direct.CongregationLanguageCultureInfo), true, true);
            table.Replace("{PreviousPreviousPreviousMonth}", PreviousPreviousPreviousMonth.ToString("MMMM", Direct.CongregationLanguageCultureInfo), true, true);

            // Starts at 1 to skip the heading row and rises by one per publisher, so it always
            // names that publisher's row.
            var index = 1;

            foreach (var Publisher in Publishers)
            {
                var name = HelperMethods.GetPersonDisplayName(Publisher, SelectedPublisherLanguageType);

                // Publishers not used for public witnessing still get a row, marked with the NA
                // wording in parentheses.
                if (!Publisher.UseForPublicWitnessing)
                    name += " (" + Direct.CongregationLanguageUI.NA + ")";

                // Each reservation counts as one, so these are reservation counts whatever the
                // names say; comparing MM/yyyy strings matches any day of the month.
                var CurrentMonthHours = Direct.PublicWitnessingReservationsList.Count(a => Publisher.MatchesPersonIDOrID(a.PersonID) && a.Date.ToString("MM/yyyy") == CurrentMonth.ToString("MM/yyyy"));
                var PreviousMonthHours = Direct.PublicWitnessingReservationsList.Count(a => Publisher.MatchesPersonIDOrID(a.PersonID) && a.Date.ToString("MM/yyyy") == PreviousMonth.ToString("MM/yyyy"));
                var PreviousPreviousMonthHours = Direct.PublicWitnessingReservationsList.Count(a => Publisher.MatchesPersonIDOrID(a.PersonID) && a.Date.ToString("MM/yyyy") == PreviousPreviousMonth.ToString("MM/yyyy"));
                var PreviousPreviousPreviouusMonthHours = Direct.PublicWitnessingReservationsList.Count(a => Publisher.MatchesPersonIDOrID(a.PersonID) && a.Date.ToString("MM/yyyy") == PreviousPreviousPreviousMonth.ToString("MM/yyyy"));

                // A zero count leaves the cell blank rather than showing 0.
                var CurrentMonthHoursString = CurrentMonthHours > 0 ? CurrentMonthHours.ToString() : string.Empty;
                var PreviousMonthHoursString = PreviousMonthHours > 0 ? PreviousMonthHours.ToString() : string.Empty;
                var PreviousPreviousMonthHoursString = PreviousPreviousMonthHours > 0 ? PreviousPreviousMonthHours.ToString() : string.Empty;
                var PreviousPreviousPreviouusMonthHoursString = PreviousPreviousPreviouusMonthHours > 0 ? PreviousPreviousPreviouusMonthHours.ToString() : string.Empty;

                if (addTableRow)
                {
                    addTableRow = false;

                    // Writing into the template row's existing paragraphs keeps its formatting,
                    // which is why no alignment is set here.
                    var cell = table.Rows[index].Cells[0].Paragraphs[0];
                    cell.Text = name;

                    cell = table.Rows[index].Cells[1].Paragraphs[0];
                    cell.Text = CurrentMonthHoursString;

                    cell = table.Rows[index].Cells[2].Paragraphs[0];
                    cell.Text = PreviousMonthHoursString;

                    cell = table.Rows[index].Cells[3].Paragraphs[0];
                    cell.Text = PreviousPreviousMonthHoursString;

                    cell = table.Rows[index].Cells[4].Paragraphs[0];
                    cell.Text = PreviousPreviousPreviouusMonthHoursString;
                }
                else
                {
                    // The appended row sits at position index when the template table starts with
                    // exactly two rows; its cells get new paragraphs, and the count columns are
                    // centred by hand.
                    table.AddRow(true);

                    var tableCell = table.Rows[index].Cells[0].AddParagraph();
                    tableCell.Text = name;

                    tableCell = table.Rows[index].Cells[1].AddParagraph();
                    tableCell.Text = CurrentMonthHoursString;
                    tableCell.Format.HorizontalAlignment = HorizontalAlignment.Center;

                    tableCell = table.Rows[index].Cells[2].AddParagraph();
                    tableCell.Text = PreviousMonthHoursString;
                    tableCell.Format.HorizontalAlignment = HorizontalAlignment.Center;

                    tableCell = table.Rows[index].Cells[3].AddParagraph();
                    tableCell.Text = PreviousPreviousMonthHoursString;
                    tableCell.Format.HorizontalAlignment = HorizontalAlignment.Center;

                    tableCell = table.Rows[index].Cells[4].AddParagraph();
                    tableCell.Text = PreviousPreviousPreviouusMonthHoursString;
                    tableCell.Format.HorizontalAlignment = HorizontalAlignment.Center;
                }
                index++;
            }

            HelperMethods.ReplaceDocumentText(_doc, "{Prepared}", Direct.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(Direct.Settings.DateFormat));

            // Removes any {...} placeholder left unfilled, empty braces included, so the saved
            // file shows no template markers.
            Regex Reg = new Regex(@"\{[a-zA-Z0-9]*?\}");
            _doc.Replace(Reg, string.Empty);

            if (FileType == ExportFormat.Word)
                _doc.SaveToFile(FileName, FileFormat.Docx);
            else if (FileType == ExportFormat.PDF)
                _doc.SaveToFile(FileName, FileFormat.PDF);
            else if (FileType == ExportFormat.Html)
                _doc.SaveToFile(FileName, FileFormat.Html);
            else if (FileType == ExportFormat.Image)
            {
                // Only page 0 is rendered, so a report of several pages keeps just its first page
                // in the image.
                Image image = _doc.SaveToImages(0, ImageType.Bitmap);
                image.Save(FileName, ImageFormat.Png);
            }

            return true;
        }
        catch (IOException)
        {
            // In this case, it's assumed that if our only erro is an IOException, then we were unable to show because
            // the file already exists and we need to close that program first.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                ShowProgramIsOpen();
            });

            return false;
        }
        catch (Exception ex)
        {
            // The last frame of the exception's trace is the one where it was caught, in this
            // method, so the line points inside the try block; without debug symbols it is 0.
            var frame = new StackTrace(ex, true).GetFrame(new StackTrace(ex, true).FrameCount - 1);

            var linenumber = frame.GetFileLineNumber();

            // Dispatcher.Invoke puts the dialog on the UI thread, so the export can run on a
            // worker thread.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                // The message joins a fixed code, the line number and the full exception text.
                var window = new ErrorMessageDialog("Auth042" + System.Environment.NewLine + "Line Number: " + linenumber.ToString() + System.Environment.NewLine + ex.ToString())
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };

                window.ShowDialog();
            });

            return false;
        }
    }

    /// <summary>
    /// Shows a modal dialog, owned by the main window, asking the user to close the program holding
    /// the file.
    /// </summary>
    void ShowProgramIsOpen()
    {
        var window = new MessageDialog(Direct.ProgramUI.FileAlreadyExistsPleaseClose, string.Empty)
        {
            Owner = System.Windows.Application.Current.MainWindow,
            DataContext = this
        };

        window.ShowDialog();
    }
}
