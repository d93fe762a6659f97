/*
 * Fills a Word template with the people who hold a Kingdom Hall key and saves the result as Word,
 * PDF, HTML or a PNG image. Placeholders in the template are replaced with the congregation name
 * and localized labels, then one row per key holder, sorted by FullNameReverse, is written into
 * the second table of the first section. Progress goes to WaitingProgressPercent as each person is
 * written. Any exception is passed to HelperMethods.ReportException and turned into a false
 * result.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing.Imaging;
using System.Linq;
using DocImageType = Spire.Doc.Documents.ImageType;

internal sealed class KingdomHallKeyReportExporter(CongregationDataViewModel main)
{
    readonly CongregationDataViewModel mainWindow = main;

    public bool ExportKingdomHallKeys(NameFormat nameFormat, string filePath, string saveFilePath, ExportFormat fileTypeEnum)
    {
        try
        {
            mainWindow.WaitingProgressPercent = 0;
            // Each key holder adds an equal share: 4 holders give 25 each, ending at 100. With no
            // holders the double division yields infinity, but the loop never runs, so progress
            // stays 0.
            double percentPerPerson = 100.0 / mainWindow.PersonsListHere.Count(a => a.KingdomHallKey); // Count people with key

            Document document;

            // Choose document to open
            document = new Document();
            document.LoadFromFile(filePath);

            // Replace text
            HelperMethods.ReplaceDocumentText(document, "[CongregationName]", mainWindow.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, "[CongregationPersonsPersonsWithSpecialKeys]", mainWindow.CongregationLanguageUI.PersonsWithKingdomHallKey);
            HelperMethods.ReplaceDocumentText(document, "[PersonName]", mainWindow.CongregationLanguageUI.Name);
            HelperMethods.ReplaceDocumentText(document, "[PersonKHKey]", mainWindow.CongregationLanguageUI.KingdomHallKey);
            // Adds the current date, in the user's DateFormat, after the localized "printed"
            // label.
            HelperMethods.ReplaceDocumentText(document, "[Print]", mainWindow.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(mainWindow.Settings.DateFormat));
            TableRow staticRow;
            // The template must have a second table whose row 0 is the header and row 1 an empty
            // data row.
            Table table = document.Sections[0].Tables[1] as Table;

            // Add rows
            int currentRowToUpdate = 1;
            foreach (Person person in mainWindow.PersonsListHere.Where(a => a.KingdomHallKey).OrderBy(a => a.FullNameReverse))
            {
                mainWindow.WaitingProgressPercent += percentPerPerson;

                // The first person fills the template's existing row 1 in place, keeping its
                // formatting; each later person gets a row appended with fresh paragraphs, name
                // left-aligned and key number centered.
                if (currentRowToUpdate == 1)
                {
                    table.Rows[currentRowToUpdate].Cells[0].Paragraphs[0].Text = mainWindow.GetPersonLabel(person.ID, nameFormat, false);
                    table.Rows[currentRowToUpdate].Cells[1].Paragraphs[0].Text = person.KHKeyNumber;
                }
                else
                {
                    // AddRow appends at the end, so the new row sits at index currentRowToUpdate
                    // only when the template table starts with exactly two rows.
                    staticRow = table.AddRow(true);
                    Paragraph para0 = table.Rows[currentRowToUpdate].Cells[0].AddParagraph();
                    para0.Format.HorizontalAlignment = HorizontalAlignment.Left;
                    para0.Text = mainWindow.GetPersonLabel(person.ID, nameFormat, false);

                    Paragraph para2 = table.Rows[currentRowToUpdate].Cells[1].AddParagraph();
                    para2.Format.HorizontalAlignment = HorizontalAlignment.Center;
                    para2.Text = person.KHKeyNumber;
                }
                currentRowToUpdate++;
            }

            // Save Document
            switch (fileTypeEnum)
            {
                case ExportFormat.Word:
                    document.SaveToFile(saveFilePath, Spire.Doc.FileFormat.Docx);
                    break;

                case ExportFormat.PDF:
                    document.SaveToFile(saveFilePath, Spire.Doc.FileFormat.PDF);
                    break;

                case ExportFormat.Html:
                    document.SaveToFile(saveFilePath, Spire.Doc.FileFormat.Html);
                    break;

                case ExportFormat.Image:
                    // Only the first page is rendered, as a bitmap, and written to disk in PNG
                    // format.
                    System.Drawing.Image image = document.SaveToImages(0, DocImageType.Bitmap);
                    image.Save(saveFilePath, ImageFormat.Png);
                    break;

                // An unlisted format writes no file, yet the method still returns true.
                default:
                    break;
            }
            document.Close();

            return true; // Code ran successfully.
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, mainWindow.ProgramUI);

            return false;
        }
    }
}
