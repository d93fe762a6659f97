/*
 * Fills a Word template with the congregation's literature requests and saves it as Word, PDF, XPS
 * or a PNG of the first page. SaveSchedule loads the template and swaps header placeholders for
 * localized labels. It then writes one row per request into the second table of the first section,
 * newest date first. The template's first data row is filled in place and each further request
 * appends a row, so the table must already hold a header row and one data row. Requests,
 * literature items, person names, settings and localized text all come from the NWSDataObject
 * passed to the constructor.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment;

namespace NWS_Desktop.ReportPrinters.Congregation
{
    class LiteratureRequestsPrinter
    {
        /// <summary>
        /// Source of requests, literature items, names, date formats and localized labels; it also
        /// receives the progress reset and the error report.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        public LiteratureRequestsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true only when the file was written; false when there are no requests or when an
        /// exception was reported through ReportException.
        /// </summary>
        public bool SaveSchedule(NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // Snapshots the requests into a list so the emptiness check and the loop below see
                // the same items.
                var items = _nwsDataObject.LiteratureRequestsList.ToList();
                // Resets the shared progress value before any work begins.
                _nwsDataObject.WaitingProgressPercent = 0;

                var document = new Document();
                if (items.Count == 0)
                {
                    // WPF windows must be created on the UI thread, so the dialog goes through the
                    // dispatcher. Invoke waits and ShowDialog is modal, so false is returned only
                    // after the user closes the message.
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        var win = new CustomErrorSmallView("No Literature Requests", "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        win.ShowDialog();
                    }));
                    return false;
                }

                document = new Document();
                // Loading the template replaces the empty document; the placeholders below must
                // exist in it as literal text to be replaced.
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.LiteratureRequests);
                HelperMethods.ReplaceDocumentText(document, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(document, "<QTY>", _nwsDataObject.CongregationLanguageUI.QuantityAbbreviation);
                HelperMethods.ReplaceDocumentText(document, "<LITERATURE>", _nwsDataObject.CongregationLanguageUI.Literature);
                HelperMethods.ReplaceDocumentText(document, "<LANGUAGE>", _nwsDataObject.CongregationLanguageUI.Language);
                HelperMethods.ReplaceDocumentText(document, "<PUBLISHER>", _nwsDataObject.CongregationLanguageUI.Publisher);
                HelperMethods.ReplaceDocumentText(document, "<STATUS>", _nwsDataObject.CongregationLanguageUI.Status);
                HelperMethods.ReplaceDocumentText(document, "<NOTES>", _nwsDataObject.CongregationLanguageUI.Notes);
                // The printed stamp is the localized word plus the current time in the user's
                // DateFormat setting.
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Tables[1] is the second table in the first section; a template lacking it ends
                // in an exception that the catch block reports.
                Table table = document.Sections[0].Tables[1] as Table;

                // Row 0 stays as the header; data starts at row 1, and rowIndex always equals the
                // index of the row being written.
                int rowIndex = 1;
                // Sorted newest date first, then by PersonID ascending: requests dated the same
                // day for persons 7 and 3 print as 3, then 7.
                foreach (LiteratureRequest item in items.OrderByDescending(x => x.Date).ThenBy(x => x.PersonID).ToList())
                {
                    // Free text wins; only a blank one falls back to the catalogue item's
                    // FullTitle, and an unknown LiteratureItemID leaves the blank free text as the
                    // title.
                    var itemTitle = item.LiteratureItemFreeText;
                    if (string.IsNullOrWhiteSpace(itemTitle))
                    {
                        LiteratureItem literatureItem = _nwsDataObject.LiteratureItemsList.FirstOrDefault(x => x.ID == item.LiteratureItemID);
                        if (literatureItem != null)
                        {
                            itemTitle = literatureItem.FullTitle;
                        }
                    }
                    string personName = _nwsDataObject.GetPersonName(item.PersonID, nameFormat);
                    // Status indexes the localized status list; ElementAtOrDefault yields null for
                    // a negative or too large value, which prints an empty cell instead of
                    // throwing.
                    string status = _nwsDataObject.CongregationLanguageUI.LiteratureRequestStatus.ElementAtOrDefault(item.Status) ?? "";

                    // The template already contains row 1, so the first request is written into
                    // its existing paragraphs and keeps the template's formatting; only the status
                    // gets explicit styling.
                    if (rowIndex == 1)
                    {
                        table.Rows[rowIndex].Cells[0].Paragraphs[0].Text = item.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        table.Rows[rowIndex].Cells[1].Paragraphs[0].Text = item.Quantity.ToString();
                        table.Rows[rowIndex].Cells[2].Paragraphs[0].Text = itemTitle;
                        table.Rows[rowIndex].Cells[3].Paragraphs[0].Text = item.Language;
                        table.Rows[rowIndex].Cells[4].Paragraphs[0].Text = personName;
                        Paragraph p6 = table.Rows[rowIndex].Cells[5].Paragraphs[0];
                        p6.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        TextRange text = p6.AppendText(status);
                        text.CharacterFormat.Bold = true;
                        text.CharacterFormat.FontSize = 10;
                        // Statuses 1 to 4 each get their own colour; any other value keeps the
                        // template's text colour.
                        if (item.Status == 1)
                        {
                            text.CharacterFormat.TextColor = Color.CornflowerBlue;
                        }
                        else if (item.Status == 2)
                        {
                            text.CharacterFormat.TextColor = Color.DarkOrange;
                        }
                        else if (item.Status == 3)
                        {
                            text.CharacterFormat.TextColor = Color.DarkGreen;
                        }
                        else if (item.Status == 4)
                        {
                            text.CharacterFormat.TextColor = Color.DarkGray;
                        }

                        table.Rows[rowIndex].Cells[6].Paragraphs[0].Text = item.Notes;
                    }
                    else
                    {
                        // Later requests append a row at the end, with true asking Spire.Doc to
                        // copy formatting. Each cell then gets a new paragraph with explicit
                        // alignment and 10 pt text.
                        table.AddRow(true);
                        Paragraph p1 = table.Rows[rowIndex].Cells[0].AddParagraph();
                        p1.Format.HorizontalAlignment = HorizontalAlignment.Right;
                        var text2 = p1.AppendText(item.Date.ToString(_nwsDataObject.Settings.ShortDateFormat));
                        text2.CharacterFormat.FontSize = 10;
                        Paragraph p2 = table.Rows[rowIndex].Cells[1].AddParagraph();
                        p2.Format.HorizontalAlignment = HorizontalAlignment.Center;
                        text2 = p2.AppendText(item.Quantity.ToString());
                        text2.CharacterFormat.FontSize = 10;

                        Paragraph p3 = table.Rows[rowIndex].Cells[2].AddParagraph();
                        p3.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        text2 = p3.AppendText(itemTitle);
                        text2.CharacterFormat.FontSize = 10;

                        Paragraph p4 = table.Rows[rowIndex].Cells[3].AddParagraph();
                        p4.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        text2 = p4.AppendText(item.Language);
                        text2.CharacterFormat.FontSize = 10;

                        Paragraph p5 = table.Rows[rowIndex].Cells[4].AddParagraph();
                        p5.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        text2 = p5.AppendText(personName);
                        text2.CharacterFormat.FontSize = 10;

                        Paragraph p6 = table.Rows[rowIndex].Cells[5].AddParagraph();
                        p6.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        text2 = p6.AppendText(status);
                        text2.CharacterFormat.Bold = true;
                        text2.CharacterFormat.FontSize = 10;
                        // Same colour mapping as the first-row branch; both branches must be
                        // changed together when statuses change.
                        if (item.Status == 1)
                        {
                            text2.CharacterFormat.TextColor = Color.CornflowerBlue;
                        }
                        else if (item.Status == 2)
                        {
                            text2.CharacterFormat.TextColor = Color.DarkOrange;
                        }
                        else if (item.Status == 3)
                        {
                            text2.CharacterFormat.TextColor = Color.DarkGreen;
                        }
                        else if (item.Status == 4)
                        {
                            text2.CharacterFormat.TextColor = Color.DarkGray;
                        }

                        Paragraph p7 = table.Rows[rowIndex].Cells[6].AddParagraph();
                        p7.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        text2 = p7.AppendText(item.Notes);
                        text2.CharacterFormat.FontSize = 10;
                    }

                    rowIndex++;
                }

                // Only the chosen format is written; for Image only page 0 is rendered and saved
                // as PNG, so later pages of a long table are not included.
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
                    var first = document.SaveToImages(0, ImageType.Bitmap);
                    first.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }
                // Closing releases the document after saving; it is skipped when an exception
                // jumps to the catch block.
                document.Close();

                return true;
            }
            catch (Exception exce)
            {
                // Errors from loading, table lookup or saving are shown through ReportException
                // and turn into a false result.
                HelperMethods.ReportException(exce, _nwsDataObject.ProgramUI);
            }

            return false;
        }
    }
}
