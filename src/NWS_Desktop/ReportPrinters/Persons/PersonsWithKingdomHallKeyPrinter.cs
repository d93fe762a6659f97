/*
 * Builds a list of the persons whose KingdomHallKey flag is set, sorted by FullNameReverse, with
 * each person's key number. It loads a Word template through Spire.Doc, fills its text
 * placeholders, writes one table row per person and saves the result as Word, PDF, XPS or a PNG.
 * The shared NWSDataObject supplies the people, the localized labels, the date format and the name
 * lookup. Its WaitingProgressPercent is advanced as each row is written.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing.Imaging;
using System.Linq;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ReportPrinters.Persons
{
    class PersonsWithKingdomHallKeyPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public PersonsWithKingdomHallKeyPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true when the file was written and false after any exception, which is passed to
        /// ReportException instead of being rethrown.
        /// </summary>
        public bool SaveSchedule(NameFormats nameFormat, string templateFilePath,
            string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // Progress restarts at zero and rises by an equal share per person, so it reaches
                // 100 after the last row; for example, 4 flagged persons give 25 per row. With
                // none, the double division yields infinity instead of throwing, and the loop
                // never adds it.
                _nwsDataObject.WaitingProgressPercent = 0;
                double waitingForEachOne = 100D / _nwsDataObject.PersonsListHere.Count(x => x.KingdomHallKey);

                var document = new Document();
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PersonsWithKingdomHallKey);
                HelperMethods.ReplaceDocumentText(document, "<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(document, "<KEY>", _nwsDataObject.CongregationLanguageUI.KingdomHallKey);
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // The list is the table at index 1 of the first section. Row 0 is left untouched
                // and row 1 must already exist in the template.
                var table = document.Sections[0].Tables[1] as Table;
                var countRow = 1;

                // The filter uses the same KingdomHallKey flag as the progress count above, so the
                // number of progress steps equals the number of rows.
                foreach (var person in _nwsDataObject.PersonsListHere.Where(x => x.KingdomHallKey)
                    .OrderBy(x => x.FullNameReverse))
                {
                    _nwsDataObject.WaitingProgressPercent += waitingForEachOne;

                    // The first person fills the template's existing row 1 in place. Each later
                    // person gets a newly added row.
                    if (countRow == 1)
                    {
                        table.Rows[countRow].Cells[0].Paragraphs[0].Text = _nwsDataObject
                            .GetPersonName(person.ID, nameFormat);

                        table.Rows[countRow].Cells[1].Paragraphs[0].Text = person.KHKeyNumber;
                    }
                    else
                    {
                        // AddRow(true) copies the existing row format. Its cells then get fresh
                        // paragraphs, with the name aligned left and the key number centred.
                        table.AddRow(true);

                        Paragraph paragraph = table.Rows[countRow].Cells[0].AddParagraph();
                        paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                        paragraph.Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);

                        Paragraph paragraph1 = table.Rows[countRow].Cells[1].AddParagraph();
                        paragraph1.Format.HorizontalAlignment = HorizontalAlignment.Center;
                        paragraph1.Text = person.KHKeyNumber;
                    }

                    countRow++;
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
                    // Only page 0 is rendered, and that bitmap is written as PNG.
                    document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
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
