/*
 * Produces a public talk history grid with one row per talk outline and five year columns,
 * starting three years before the current year. Each cell holds the most recent date that outline
 * was given locally in that year. The chosen language group, or else the first midweek language
 * group, sets the report title. When the group's language is known, it also sets the UI strings
 * and the outline list. The filled template is saved as Word, PDF, XPS or a PNG of the first page.
 */
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.PublicTalks
{
    class PublicTalkHistoryPrinter
    {
        private readonly NWSDataObject _nwsDataObject;
        private OtherGroup LanguageGroup;
        private Document templateDocument;
        public PublicTalkHistoryPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        public bool SaveSchedule(OtherGroup selectedLanguageGroup, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            try
            {
                // A null selection falls back to the first midweek language group. If that is also
                // absent, reading LanguageGroup.ID below throws, and the method returns false.
                LanguageGroup = selectedLanguageGroup ?? _nwsDataObject.LanguageGroupsMidweekMeeting.FirstOrDefault();

                var programUI = _nwsDataObject.CongregationLanguageUI;
                var outlines = _nwsDataObject.CongregationLanguageOutlines;
                // Group-specific strings and outlines are loaded only for a positive group ID
                // whose language code appears in Languages. Otherwise the congregation's own are
                // kept.
                if (LanguageGroup.ID > 0 && _nwsDataObject.Languages.FirstOrDefault(x => x.Code == LanguageGroup.LanguageCode) != null)
                {
                    programUI = FileReader.LoadProgramUI(LanguageGroup.LanguageCode).Item3;
                    outlines = FileReader.LoadOutlines(LanguageGroup.LanguageCode);
                }

                templateDocument = new Document();

                templateDocument.LoadFromFile(templateFilePath);
                // A positive group ID puts the language group's name in the title instead of the
                // congregation's.
                if (LanguageGroup.ID > 0)
                {
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", LanguageGroup.Name);
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                }
                HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", programUI.PublicTalkHistory);
                HelperMethods.ReplaceDocumentText(templateDocument, "<OUTLINE>", programUI.Outline);
                HelperMethods.ReplaceDocumentText(templateDocument, "<UPDATED>", programUI.Updated);
                HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", programUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // This is the first table of the first section. Row 0 holds the year headers,
                // while columns 0 and 1 hold the outline name and its Updated text.
                var table = templateDocument.Sections[0].Tables[0] as Table;
                var currentTableRow = 1;
                var evaluateDate = DateTime.Now;
                // For example, run in 2024, this gives 2021, and the headers in cells 2 to 6 read
                // 2021 to 2025.
                evaluateDate = evaluateDate.AddYears(-3);
                var years = Enumerable.Range(evaluateDate.Year, 5).ToList();
                for (var y = 0; y < 5; y++)
                {
                    table.Rows[0].Cells[y + 2].Paragraphs[0].Text = years[y].ToString();
                }

                foreach (var outline in outlines)
                {
                    // Row n is filled from the n-th outline, and later an assignment's
                    // OutlineNumber is used directly as the row index. So the code relies on
                    // outline k sitting at position k of the list.
                    if (currentTableRow == 1)
                    {
                        table.Rows[currentTableRow].Cells[0].Paragraphs[0].Text = outline.DisplayName;
                        table.Rows[currentTableRow].Cells[1].Paragraphs[0].Text = outline.Updated;
                    }
                    else
                    {
                        // Appended rows get paragraphs only in their first two cells, and the year
                        // check below relies on that.
                        table.AddRow();
                        table.Rows[currentTableRow].Cells[0].AddParagraph().Text = outline.DisplayName;
                        var updatedPara = table.Rows[currentTableRow].Cells[1].AddParagraph();
                        updatedPara.Text = outline.Updated;
                        updatedPara.Format.HorizontalAlignment = HorizontalAlignment.Center;
                    }
                    currentTableRow++;
                }

                //Get the publictalk for the congregation selected
                var assignments = _nwsDataObject.AssignmentsList.Where(x => x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == LanguageGroup.ID && !(x.Date.Year < years.First()));

                _nwsDataObject.WaitingProgressPercent = 0;
                var unitsPerIterator = 100.0 / assignments.Count();
                // Assignments are processed newest first. The first one to reach a cell writes its
                // date, and older ones from the same year find the cell taken and are skipped. For
                // example, if outline 5 was given on 12 March and 3 September 2023, only the
                // September date appears.
                foreach (var assignment in assignments.OrderByDescending(x => x.Date))
                {
                    _nwsDataObject.WaitingProgressPercent += unitsPerIterator;
                    // Row 1 is the template row, whose year cells already hold one empty
                    // paragraph, so a free cell is detected by blank text.
                    if (assignment.OutlineNumber == 1 && string.IsNullOrWhiteSpace(table.Rows[assignment.OutlineNumber].Cells[years.FindIndex(a => a == assignment.Date.Year) + 2].Paragraphs[0].Text))
                    {
                        table.Rows[assignment.OutlineNumber].Cells[years.FindIndex(a => a == assignment.Date.Year) + 2].Paragraphs[0].Text = (assignment.Date).ToString(_nwsDataObject.Settings.DayMonthFormat);
                    }
                    else if (assignment.OutlineNumber < table.Rows.Count && years.FindIndex(a => a == assignment.Date.Year) != -1 && table.Rows[assignment.OutlineNumber].Cells[years.FindIndex(a => a == assignment.Date.Year) + 2].Paragraphs.Count == 0)
                    {
                        table.Rows[assignment.OutlineNumber].Cells[years.FindIndex(a => a == assignment.Date.Year) + 2].AddParagraph().Text = (assignment.Date).ToString(_nwsDataObject.Settings.DayMonthFormat);
                    }

                }

                //Save the document
                if (fileFormat == ExportFormat.Word)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ExportFormat.PDF)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ExportFormat.XPS)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ExportFormat.Image)
                {
                    // Only the first page is rendered for the image format.
                    var docImage = templateDocument.SaveToImages(0, ImageType.Metafile);
                    docImage.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }
                templateDocument.Close();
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
