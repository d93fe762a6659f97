/*
 * Fills a Word template with a yearly maintenance calendar and saves it as Word, PDF, XPS or a PNG
 * image. The template's second table in the first section is a model table. Each non-empty task
 * category gets its own clone of it, with one row per task and twelve month columns. A month is
 * marked with one glyph when the task was completed on the first of that month. It is marked with
 * a second glyph when only an assigned duty falls on that date. Failures are reported through the
 * helper and give a false result rather than an exception.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Maintenance
{
    class MaintenanceCalendarPrinter
    {
        /// <summary>
        /// Both glyph strings are drawn with the Wingdings font set in tickStyle, so the symbol
        /// shown comes from that font and not from the character's usual meaning.
        /// </summary>
        private static string tickString = '\u00FC'.ToString();
        private static string circleString = '\u00A1'.ToString();
        private readonly NWSDataObject _nwsDataObject;

        public MaintenanceCalendarPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once the save branch has run, even if fileFormat matches no branch and
        /// nothing is written. Returns false on any exception, including a year outside 1–9999,
        /// which makes the DateTime constructor below throw.
        /// </summary>
        public bool SaveSchedule(int year, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                Document document = new Document();
                document.LoadFromFile(templateFilePath);

                #region Styles
                // Styles are added to the document by name so they can later be applied with
                // ApplyStyle. FontStyle is used for task names on added rows, and tickStyle for
                // centered month glyphs.
                ParagraphStyle style = new ParagraphStyle(document);
                style.Name = "FontStyle";
                style.CharacterFormat.FontSize = 10;
                document.Styles.Add(style);

                ParagraphStyle tickStyle = new ParagraphStyle(document);
                tickStyle.Name = "tickStyle";
                tickStyle.CharacterFormat.FontName = "Wingdings";
                tickStyle.CharacterFormat.FontSize = 12;
                tickStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                document.Styles.Add(tickStyle);
                #endregion

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.MaintenanceCalendar);
                HelperMethods.ReplaceDocumentText(document, "<YEAR>", year.ToString());
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // The model table is cloned once per category and removed only after the loop, so
                // every clone is taken from the untouched template.
                var maintenanceTable = document.Sections[0].Tables[1] as Table;
                Table currentCategoryTable;
                bool firstCategory = true;
                foreach (var category in _nwsDataObject.MaintenanceTaskCategoriesList)
                {
                    var currentMaintenanceTaskList = _nwsDataObject.MaintenanceTasksList.Where(x => x.CategoryID == category.ID);
                    // Categories with no tasks produce no table at all.
                    if (currentMaintenanceTaskList.Count() == 0) continue;

                    Paragraph paragraph;
                    // An empty paragraph goes between consecutive category tables, but none before
                    // the first, so the tables stay separate blocks.
                    if (firstCategory)
                    {
                        firstCategory = false;
                    }
                    else
                    {
                        paragraph = document.Sections[0].AddParagraph();
                    }

                    currentCategoryTable = maintenanceTable.Clone();
                    document.Sections[0].Tables.Add(currentCategoryTable);
                    // Replacing inside the clone only gives each table its own category name while
                    // the model keeps the placeholder for later clones.
                    currentCategoryTable.Replace("<CATEGORY>", category.Name, true, true);

                    // Row 0 is the table's header row, and row 1 is the template's existing first
                    // task row.
                    int row = 1;
                    foreach (var maintenanceTask in currentMaintenanceTaskList)
                    {
                        // The first task writes into row 1's existing paragraph. Later tasks add a
                        // row and put their text in a newly added paragraph, styled explicitly.
                        if (row == 1)
                        {
                            currentCategoryTable.Rows[row].Cells[0].Paragraphs[0].Text = maintenanceTask.Name;
                        }
                        else
                        {
                            currentCategoryTable.AddRow(true);
                            paragraph = currentCategoryTable.Rows[row].Cells[0].AddParagraph();
                            paragraph.ApplyStyle(style.Name);
                            paragraph.AppendText(maintenanceTask.Name);
                        }

                        // Columns 1–12 map straight to months January–December. Column 0 holds the
                        // task name.
                        for (int col = 1; col <= 12; col++)
                        {
                            // Only a completion dated exactly on the first of the month counts.
                            // For year 2024 and col 3, a completion on 1 March 2024 sets this, but
                            // one on 15 March 2024 does not.
                            var currentDate = maintenanceTask.DatesCompleted.Any(x => x.Date.Date == new DateTime(year, col, 1).Date);

                            // A completion takes precedence. The duty lookup below runs only when
                            // the month has no matching completion, so a cell gets at most one
                            // glyph.
                            if (currentDate)
                            {
                                if (row == 1)
                                {
                                    paragraph = currentCategoryTable.Rows[row].Cells[col].Paragraphs[0];
                                }
                                else
                                {
                                    paragraph = currentCategoryTable.Rows[row].Cells[col].AddParagraph();
                                }
                                paragraph.ApplyStyle(tickStyle.Name);
                                paragraph.AppendText(tickString);
                            }
                            else
                            {
                                // A duty counts only if it is assigned to a user (UserID > 0) or
                                // to a neighbor congregation, belongs to this task, is dated the
                                // first of the month, and has one of the four maintenance duty
                                // types U1–U4.
                                var dutyU1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == new DateTime(year, col, 1).Date &&
                                    ((x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.MaintenanceTaskID == maintenanceTask.ID && x.Type == DutyTypes.MaintenanceTaskU1));
                                var dutyU2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == new DateTime(year, col, 1).Date &&
                                    ((x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.MaintenanceTaskID == maintenanceTask.ID && x.Type == DutyTypes.MaintenanceTaskU2));
                                var dutyU3 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == new DateTime(year, col, 1).Date &&
                                    ((x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.MaintenanceTaskID == maintenanceTask.ID && x.Type == DutyTypes.MaintenanceTaskU3));
                                var dutyU4 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == new DateTime(year, col, 1).Date &&
                                    ((x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.MaintenanceTaskID == maintenanceTask.ID && x.Type == DutyTypes.MaintenanceTaskU4));

                                // Any one of the four assigned duty types is enough for the circle
                                // glyph. Which one matched is not shown.
                                if (dutyU1 != null || dutyU2 != null || dutyU3 != null || dutyU4 != null)
                                {
                                    if (row == 1)
                                    {
                                        paragraph = currentCategoryTable.Rows[row].Cells[col].Paragraphs[0];
                                    }
                                    else
                                    {
                                        paragraph = currentCategoryTable.Rows[row].Cells[col].AddParagraph();
                                    }
                                    paragraph.ApplyStyle(tickStyle.Name);
                                    paragraph.AppendText(circleString);
                                }
                            }
                        }

                        row++;
                    }
                }

                // Removing the model leaves only the filled category tables in the section.
                document.Sections[0].Tables.Remove(maintenanceTable);

                // Month headers are replaced across the whole document, so every cloned table gets
                // them. Names come from the congregation language culture's abbreviated month
                // names, with 1 for January through 12 for December.
                HelperMethods.ReplaceDocumentText(document, "<JAN>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(1));
                HelperMethods.ReplaceDocumentText(document, "<FEB>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(2));
                HelperMethods.ReplaceDocumentText(document, "<MAR>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(3));
                HelperMethods.ReplaceDocumentText(document, "<APR>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(4));
                HelperMethods.ReplaceDocumentText(document, "<MAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(5));
                HelperMethods.ReplaceDocumentText(document, "<JUN>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(6));
                HelperMethods.ReplaceDocumentText(document, "<JUL>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(7));
                HelperMethods.ReplaceDocumentText(document, "<AUG>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(8));
                HelperMethods.ReplaceDocumentText(document, "<SEP>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(9));
                HelperMethods.ReplaceDocumentText(document, "<OCT>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(10));
                HelperMethods.ReplaceDocumentText(document, "<NOV>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(11));
                HelperMethods.ReplaceDocumentText(document, "<DEC>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(12));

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
                    // Only the first page (index 0) is rendered, as a metafile, and then written
                    // out in PNG format.
                    document.SaveToImages(0, ImageType.Metafile).Save(outputFile, ImageFormat.Png);
                }

                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                // The exception is handed to the helper together with the program UI object and is
                // not rethrown.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
