/*
 * Builds a literature request report by loading a Word template with Spire.Doc, replacing its
 * placeholder labels with localized texts, and filling one table with one row per request. All
 * data comes from the view model passed to the constructor: the request and item lists, UI
 * language texts, date settings and person labels. Requests are sorted newest first, then by
 * person ID. The template's existing data row takes the first request, and each later request gets
 * an appended row. The result is saved as Word, PDF, HTML or a PNG of the first page; an empty
 * list or any exception returns false.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Linq;
using System.Windows;
using HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment;

/// <summary>
/// Document creation methods related to Literature Requests in WL
/// </summary>
internal sealed class LiteratureExporter
{
    /// <summary>
    /// Source of every list, label, setting and person name used in the export, and the holder of
    /// the progress value that the export resets.
    /// </summary>
    private readonly CongregationDataViewModel _mw;

    public LiteratureExporter(CongregationDataViewModel mw)
    {
        _mw = mw;
    }

    /// <summary>
    /// Generates a literature request overview from the Word template and saves it
    /// to file in the selected output format.
    /// </summary>
    public bool ExportLiteratureRequests(NameFormat nameFormat, string wordTemplatePath, string filename, ExportFormat outputType)
    {
        try
        {
            // Takes the request list once, so the count check and the sorted loop both work on the
            // same items.
            var literatureRequests = _mw.LiteratureRequestsList.ToList();

            _mw.WaitingProgressPercent = 0;

            // Creates an empty word document. Will be filled in one page at the time
            Spire.Doc.Document document = new Spire.Doc.Document();

            // With no requests, a message dialog is built and shown through the application
            // dispatcher, and the method returns false before the template is loaded or any file
            // is written.
            if (literatureRequests.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var noRequestsMessage = new PublicSpeakerSharing.MessageDialog(DocumentCreationMethodsRepetitive.NoLitRequests, "")
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    noRequestsMessage.ShowDialog();
                }));

                return false;
            }

            // Loads the template
            document = new Spire.Doc.Document();
            // The template replaces the blank document created above. The code after this expects
            // section 0 to hold at least two tables, with the second one having a header row, one
            // data row and seven cells that each already contain a paragraph.
            document.LoadFromFile(wordTemplatePath);

            // Fixes the general section
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxCongregationName, _mw.Congregation.Name);
            // Each call swaps one placeholder key in the template for the matching text in the
            // congregation's UI language, so the headings follow the chosen language.
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxTitle, _mw.CongregationLanguageUI.LiteratureRequests);
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxDate, _mw.CongregationLanguageUI.Date);
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxAmount, _mw.CongregationLanguageUI.QuantityAbbreviation);
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxLit, _mw.CongregationLanguageUI.Literature);
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxLang, _mw.CongregationLanguageUI.Language);
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxNamn, _mw.CongregationLanguageUI.Publisher);
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxStatus, _mw.CongregationLanguageUI.Status);
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxNotes, _mw.CongregationLanguageUI.Notes);

            // Stamps the label and the current local time in the settings' DateFormat, for example
            // "Printed: " followed by today's date.
            HelperMethods.ReplaceDocumentText(document, DocumentCreationMethodsRepetitive.WTxPrinted, _mw.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(_mw.Settings.DateFormat));

            // Tables[1] is the second table, because the index is zero-based. Its row 0 is the
            // header, which is why the row counter below starts at 1.
            var table = document.Sections[0].Tables[1] as Table;

            // Need to keep track to know if we should add a row or not
            var tblCounter = 1;

            // Example of the ordering: requests on 5 March for person 7, on 5 March for person 2
            // and on 1 March for person 1 are written as person 2, then person 7, then the 1 March
            // request.
            foreach (var rawLiterature in literatureRequests.OrderByDescending(x => x.Date).ThenBy(x => x.PersonID))
            {
                var litReq = rawLiterature;

                // If free text isnt filled in we use the full title of the lit item
                var freeText = litReq.LiteratureItemFreeText;
                // If the free text is blank and no item matches the ID, freeText keeps its blank
                // value and the cell stays empty.
                if (string.IsNullOrWhiteSpace(freeText))
                {
                    var litItem = _mw.LiteratureItemsList.FirstOrDefault(x => x.ID == litReq.LiteratureItemID);

                    if (litItem != null)
                    {
                        freeText = litItem.FullTitle;
                    }
                }

                var Name = _mw.GetPersonLabel(litReq.PersonID, nameFormat, false);

                // Status is used as a zero-based index into the localized status texts. An index
                // outside the list, or a null entry in it, gives an empty string.
                var LitStatus = _mw.CongregationLanguageUI.LiteratureRequestStatus.ElementAtOrDefault(litReq.Status) ?? string.Empty;  // get status text

                // The first request fills the data row that already exists in the template, so it
                // inherits that row's own cell formatting.
                if (tblCounter == 1)
                {
                    // Just updated the first row, since we already have one there when importing the docx template
                    table.Rows[tblCounter].Cells[0].Paragraphs[0].Text = litReq.Date.ToString(_mw.Settings.ShortDateFormat);
                    table.Rows[tblCounter].Cells[1].Paragraphs[0].Text = litReq.Quantity.ToString();
                    table.Rows[tblCounter].Cells[2].Paragraphs[0].Text = freeText;
                    table.Rows[tblCounter].Cells[3].Paragraphs[0].Text = litReq.Language;
                    table.Rows[tblCounter].Cells[4].Paragraphs[0].Text = Name;

                    // The status text is appended as its own text range so it alone can be made
                    // bold, sized and coloured.
                    var para6 = table.Rows[tblCounter].Cells[5].Paragraphs[0];
                    para6.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    TextRange stat1Text = para6.AppendText(LitStatus);

                    stat1Text.CharacterFormat.Bold = true;
                    stat1Text.CharacterFormat.FontSize = 10;

                    // Statuses 1 to 4 each get a fixed colour. Any other value, including 0, keeps
                    // the template's default colour.
                    if (litReq.Status == 1)
                    {
                        stat1Text.CharacterFormat.TextColor = System.Drawing.Color.CornflowerBlue;
                    }
                    else if (litReq.Status == 2)
                    {
                        stat1Text.CharacterFormat.TextColor = System.Drawing.Color.DarkOrange;
                    }
                    else if (litReq.Status == 3)
                    {
                        stat1Text.CharacterFormat.TextColor = System.Drawing.Color.DarkGreen;
                    }
                    else if (litReq.Status == 4)
                    {
                        stat1Text.CharacterFormat.TextColor = System.Drawing.Color.DarkGray;
                    }

                    table.Rows[tblCounter].Cells[6].Paragraphs[0].Text = litReq.Notes;
                }
                else
                {
                    // If we have added more than on it we need to add a new row
                    table.AddRow(true);

                    // AddRow(true) appends a row at the end of the table, so index tblCounter
                    // points at the new row. Each cell gets a new paragraph with explicit
                    // alignment and 10 pt text: the date aligned right, the quantity centred and
                    // the other cells aligned left.
                    Paragraph para0 = table.Rows[tblCounter].Cells[0].AddParagraph();
                    para0.Format.HorizontalAlignment = HorizontalAlignment.Right;
                    TextRange TR0 = para0.AppendText(litReq.Date.ToString(_mw.Settings.ShortDateFormat));
                    TR0.CharacterFormat.FontSize = 10;

                    Paragraph para1 = table.Rows[tblCounter].Cells[1].AddParagraph();
                    para1.Format.HorizontalAlignment = HorizontalAlignment.Center;
                    TextRange TR1 = para1.AppendText(litReq.Quantity.ToString());
                    TR1.CharacterFormat.FontSize = 10;

                    Paragraph para2 = table.Rows[tblCounter].Cells[2].AddParagraph();
                    para2.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    TextRange TR2 = para2.AppendText(freeText);
                    TR2.CharacterFormat.FontSize = 10;

                    Paragraph para3 = table.Rows[tblCounter].Cells[3].AddParagraph();
                    para3.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    TextRange TR3 = para3.AppendText(litReq.Language);
                    TR3.CharacterFormat.FontSize = 10;

                    Paragraph para4 = table.Rows[tblCounter].Cells[4].AddParagraph();
                    para4.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    TextRange TR4 = para4.AppendText(Name);
                    TR4.CharacterFormat.FontSize = 10;

                    Paragraph para5 = table.Rows[tblCounter].Cells[5].AddParagraph();
                    para5.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    TextRange TR5 = para5.AppendText(LitStatus);

                    // Detemrine color and bold
                    TR5.CharacterFormat.Bold = true;
                    TR5.CharacterFormat.FontSize = 10;

                    // Uses the same status-to-colour mapping as the first row, so both branches
                    // must be changed together.
                    if (litReq.Status == 1)
                    {
                        TR5.CharacterFormat.TextColor = System.Drawing.Color.CornflowerBlue;
                    }
                    else if (litReq.Status == 2)
                    {
                        TR5.CharacterFormat.TextColor = System.Drawing.Color.DarkOrange;
                    }
                    else if (litReq.Status == 3)
                    {
                        TR5.CharacterFormat.TextColor = System.Drawing.Color.DarkGreen;
                    }
                    else if (litReq.Status == 4)
                    {
                        TR5.CharacterFormat.TextColor = System.Drawing.Color.DarkGray;
                    }

                    Paragraph para6 = table.Rows[tblCounter].Cells[6].AddParagraph();
                    para6.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    TextRange TR6 = para6.AppendText(litReq.Notes);
                    TR6.CharacterFormat.FontSize = 10;
                }

                // After each request the counter equals the row index for the next one. For
                // example, after three requests it is 4, which is header plus three data rows.
                tblCounter += 1;
            }

            // An ExportFormat value not handled below writes no file, but the method still closes
            // the document and returns true.
            if (outputType == ExportFormat.Word)
            {
                // Word
                document.SaveToFile(filename, FileFormat.Docx);
            }
            else if (outputType == ExportFormat.PDF)
            {
                document.SaveToFile(filename, FileFormat.PDF);
            }
            else if (outputType == ExportFormat.Html)
            {
                document.SaveToFile(filename, FileFormat.Html);
            }
            else if (outputType == ExportFormat.Image)
            {
                // Only page 0 is rendered, as a metafile image, and it is written to the file in
                // PNG format.
                System.Drawing.Image image = document.SaveToImages(0, ImageType.Metafile);
                image.Save(filename, System.Drawing.Imaging.ImageFormat.Png);
            }

            // Closes the document only on the success path. An exception thrown before this line
            // skips it.
            document.Close();

            return true;
        }
        catch (Exception ex) 
        { 
            // Any failure while loading, filling or saving is passed to the helper together with
            // the program's UI texts, and the caller sees false.
            HelperMethods.ReportException(ex, _mw.ProgramUI);
            return false; 
        }
    }
}
