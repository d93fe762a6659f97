/*
 * Produces a territory assignment record report for a range of service years. Territories are
 * filtered by the selected type, category and area, then visited category by category in
 * TerritoryCategoriesList order. Each territory takes two rows of a table from a Word template,
 * and a fresh copy of the template is appended after every 20 territories. Each territory gets its
 * code and name, a last completed date, and up to four assignments with assignee, date assigned
 * and date completed. Progress goes to WaitingProgressPercent, leftover <...> text is stripped
 * before saving, and errors are reported and return false.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.TerritoryPrinters
{
    internal class TerritoryAssignmentRecordsPrinter
    {
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// The lazy pattern matches the shortest &lt;...&gt; run. So "&lt;A&gt; x &lt;B&gt;" loses
        /// each tag separately instead of everything between the first &lt; and the last &gt;.
        /// </summary>
        private readonly Regex regex = new Regex("<.*?>");

        public TerritoryAssignmentRecordsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// The type and area indexes count an "All" entry at position 0, so they run one higher
        /// than positions in the unfiltered lists. The first and last entries of serviceYears are
        /// read as the lower and upper year bounds, and their Number is read with no null check.
        /// </summary>
        public bool SaveSchedule(List<ServiceYear> serviceYears, int selectedTerritoryTypeIndex, TerritoryCategory selectedTerritoryCategory, int selectedTerritoryAreaIndex, bool useActualLastCompletedDate, NameFormats nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
        {
            try
            {
                // Example: selectedTerritoryTypeIndex 3 keeps territories whose Type casts to 2.
                // selectedTerritoryAreaIndex 1 keeps territories in the first entry of
                // TerritoryAreasList.
                var availableTerritories = _nwsDataObject.TerritoriesList.Where(x =>
                (selectedTerritoryTypeIndex == 0 || (int)x.Type == selectedTerritoryTypeIndex - 1)                                                  // Selected type is 'All' or equals the territory's type
                && (selectedTerritoryCategory.ID == -1 || x.CategoryID == selectedTerritoryCategory.ID)                                             // Selected category is 'All' or equals the territory's category
                && (selectedTerritoryAreaIndex == 0 || x.AreaID == _nwsDataObject.TerritoryAreasList.ElementAt(selectedTerritoryAreaIndex - 1).ID)); // Selected area is 'All' or equals the territory's area

                if (availableTerritories.Count() == 0)
                {
                    // The error dialog is shown through the application dispatcher so it runs on
                    // the UI thread. The method then returns false without creating a file.
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        new CustomErrorSmallView("Sorry, no Territories found.", "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    });
                    return false;
                }

                Document document = new Document();
                _nwsDataObject.WaitingProgressPercent = 0;
                // Example: 8 matching territories add 12.5 each, so the bar reaches 100 after the
                // eighth.
                double progressToAdd = 100d / availableTerritories.Count(); //Progress to add to the progress bar for each available Territory
                // This counts territories, not table rows; each territory uses two rows.
                int numberOfRowsPerPage = 20;
                Spire.Doc.Documents.ParagraphStyle paragraphStyle = null;
                Spire.Doc.Table table = null;
                bool createNewFile = true;
                int pageNum = 0;
                // row is the table row index of the current territory's name row; starting at 2
                // leaves rows 0 and 1 of the template table untouched. fixedRow is the 1-based
                // count of territories on the current page.
                int row = 2;
                int fixedRow = 1;
                foreach (var territoryCategory in _nwsDataObject.TerritoryCategoriesList)
                {
                    foreach (var territory in availableTerritories.Where(x => x.CategoryID == territoryCategory.ID))
                    {
                        _nwsDataObject.WaitingProgressPercent += progressToAdd;
                        // A new page starts on the first territory and after every 20th. For 45
                        // territories, pages begin at territories 1, 21 and 41, giving three
                        // template copies.
                        if (createNewFile || fixedRow > numberOfRowsPerPage)
                        {
                            row = 2;
                            fixedRow = 1;
                            // The first page loads the template and registers a 10-point style
                            // named fontStyle. Later pages append the template's content to the
                            // same document.
                            if (pageNum == 0)
                            {
                                document = new Document();
                                document.LoadFromFile(templateFilePath);
                                paragraphStyle = new Spire.Doc.Documents.ParagraphStyle(document);
                                paragraphStyle.Name = "fontStyle";
                                paragraphStyle.CharacterFormat.FontSize = 10;
                                document.Styles.Add(paragraphStyle);
                                createNewFile = false;
                            }
                            else
                            {
                                document.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                            }
                            // pageNum is read before it is incremented, so it indexes the section
                            // just added. The third table of that section (Tables[2]) receives the
                            // rows.
                            table = document.Sections[pageNum].Tables[2] as Spire.Doc.Table;
                            pageNum++;

                            // These replacements run over the whole document, but earlier pages
                            // have no placeholders left, so in effect only the newly added copy is
                            // filled.
                            HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.TerritoryAssignmentRecords);
                            HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                            HelperMethods.ReplaceDocumentText(document, "<TYPE>", _nwsDataObject.CongregationLanguageUI.TerritoryTypesWithAll.ElementAt(selectedTerritoryTypeIndex));
                            HelperMethods.ReplaceDocumentText(document, "<CATEGORY>", selectedTerritoryCategory.DisplayName);
                            HelperMethods.ReplaceDocumentText(document, "<AREA>", _nwsDataObject.TerritoryAreasListWithAll.ElementAt(selectedTerritoryAreaIndex).Name);
                            HelperMethods.ReplaceDocumentText(document, "<SERVICE_YEAR>", _nwsDataObject.CongregationLanguageUI.ServiceYear);
                            HelperMethods.ReplaceDocumentText(document, "<TERR>", _nwsDataObject.CongregationLanguageUI.S13Terr);
                            HelperMethods.ReplaceDocumentText(document, "<NO>", _nwsDataObject.CongregationLanguageUI.S13No);
                            string lastDateCompleted = _nwsDataObject.CongregationLanguageUI.LastDateCompleted;
                            string s13_note = "";

                            // When the last completed date is limited to before the selected
                            // years, the column header gets an asterisk and the footnote is filled
                            // in. Otherwise the note placeholder becomes an empty string.
                            if (!useActualLastCompletedDate)
                            {
                                lastDateCompleted += "*";
                                s13_note = "*" + _nwsDataObject.CongregationLanguageUI.S13Note;
                            }
                            HelperMethods.ReplaceDocumentText(document, "<LAST_DATE_COMPLETED>", lastDateCompleted);
                            HelperMethods.ReplaceDocumentText(document, "<ASSIGNED_TO>", _nwsDataObject.CongregationLanguageUI.AssignedTo);
                            HelperMethods.ReplaceDocumentText(document, "<DATE_ASSIGNED>", _nwsDataObject.CongregationLanguageUI.DateAssigned);
                            HelperMethods.ReplaceDocumentText(document, "<DATE_COMPLETED>", _nwsDataObject.CongregationLanguageUI.DateCompleted);
                            // A single service year prints as its number. Several print as the
                            // first and last numbers joined by a hyphen.
                            if (serviceYears.Count == 1)
                            {
                                HelperMethods.ReplaceDocumentText(document, "<YEAR>", serviceYears.FirstOrDefault().Number.ToString());
                            }
                            else
                            {
                                HelperMethods.ReplaceDocumentText(document, "<YEAR>", serviceYears.FirstOrDefault().Number.ToString() + "-" + serviceYears.LastOrDefault().Number.ToString());
                            }
                            HelperMethods.ReplaceDocumentText(document, "<S-13_NOTE>", s13_note);
                            HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));
                        }

                        string territoryCodeAndName = _nwsDataObject.GetTerritoryCodeAndName(0, territory);
                        table.Rows[row].Cells[0].Paragraphs[0].Text = territoryCodeAndName;
                        // By default this is the latest completion whose service year is earlier
                        // than the first selected year, showing the territory's state before the
                        // period. With no such completion the cell stays blank.
                        var dateLastCompleted = _nwsDataObject.TerritoryAssignmentsList.Where(x => x.TerritoryID == territory.ID && x.DateCompleted.HasValue && HelperMethods.DateToServiceYear(x.DateCompleted.Value) < serviceYears.FirstOrDefault().Number).OrderByDescending(x => x.DateCompleted)?.FirstOrDefault()?.DateCompleted;
                        if (useActualLastCompletedDate)
                        {
                            // With the flag set, the latest completion of any year is used
                            // instead, including completions inside or after the range.
                            dateLastCompleted = _nwsDataObject.TerritoryAssignmentsList.Where(x => x.TerritoryID == territory.ID && x.DateCompleted.HasValue).OrderByDescending(x => x.DateCompleted)?.FirstOrDefault()?.DateCompleted;
                        }
                        if (dateLastCompleted.HasValue)
                        {
                            table.Rows[row].Cells[1].Paragraphs[0].Text = dateLastCompleted.Value.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        }

                        //Add Territory
                        var territoryAssignments = _nwsDataObject.TerritoryAssignmentsList.Where(x => x.TerritoryID == territory.ID
                            && ((x.DateAssigned.HasValue && HelperMethods.DateToServiceYear(x.DateAssigned.Value) >= serviceYears.FirstOrDefault().Number && HelperMethods.DateToServiceYear(x.DateAssigned.Value) <= serviceYears.LastOrDefault().Number)
                            || (x.DateCompleted.HasValue && HelperMethods.DateToServiceYear(x.DateCompleted.Value) >= serviceYears.FirstOrDefault().Number && HelperMethods.DateToServiceYear(x.DateCompleted.Value) <= serviceYears.LastOrDefault().Number))).OrderByDescending(x => x.DateAssigned).Take(4);
                        // The query above keeps assignments assigned or completed within the year
                        // range, newest DateAssigned first, and takes at most four. The column
                        // counter steps through 2, 4, 6 and 8. The name row uses cell column/2+1
                        // (cells 2 to 5), while the date row below uses cells column and column+1
                        // (2-3, 4-5, 6-7, 8-9), so each name cell sits above its two date cells.
                        int territoryAssignmentColumn = 2;
                        // Reverse puts the oldest of the chosen four in the leftmost slot, so they
                        // read chronologically from left to right.
                        foreach (var territoryAssignment in territoryAssignments.Reverse())
                        {
                            var cell0 = table.Rows[row].Cells[territoryAssignmentColumn / 2 + 1].Paragraphs[0];
                            cell0.Text = GetTerritoryAssignmentName(territoryAssignment, nameFormat);
                            cell0.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                            var cell1 = table.Rows[row + 1].Cells[territoryAssignmentColumn].Paragraphs[0];
                            cell1.Text = GetDateAssignedString(territoryAssignment);
                            cell1.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                            var cell2 = table.Rows[row + 1].Cells[territoryAssignmentColumn + 1].Paragraphs[0];
                            cell2.Text = GetDateCompletedString(territoryAssignment);
                            cell2.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                            territoryAssignmentColumn += 2;
                        }
                        // The row index advances by two because each territory uses a name row and
                        // a date row. fixedRow advances by one, counting territories toward the
                        // 20-per-page limit.
                        row += 2;
                        fixedRow++;
                    }
                }
                // Blanks any <...> text still left in any copy of the template, using the regex
                // field.
                document.Replace(regex, "");
                if (fileFormat == ExportFormat.Word)
                {
                    document.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ExportFormat.PDF)
                {
                    document.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ExportFormat.XPS)
                {
                    document.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ExportFormat.Image)
                {
                    // Image output renders only page 0 and saves it in PNG format, so a multi-page
                    // report is cut to its first page.
                    System.Drawing.Image image = document.SaveToImages(0, ImageType.Bitmap);
                    image.Save(outputFile, ImageFormat.Png);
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

        /// <summary>
        /// Returns a string of a Territory Assignment
        /// </summary>
        private string GetTerritoryAssignmentName(TerritoryAssignment territoryAssignment, NameFormats nameFormat)
        {
            string name = "";
            // The assignee is chosen in order of precedence: a nonzero publisher first, then a
            // positive field service group. Otherwise the public speaker congregation is used,
            // whatever its ID.
            if (territoryAssignment.PublisherID != 0)
            {
                name = _nwsDataObject.GetPersonName(territoryAssignment.PublisherID, nameFormat);
            }
            else if (territoryAssignment.FieldServiceGroupID > 0)
            {
                name = _nwsDataObject.GetFieldServiceGroupName(territoryAssignment.FieldServiceGroupID);
            }
            else
            {
                name = _nwsDataObject.GetPublicSpeakerCongregationName(territoryAssignment.PublicSpeakerCongregationID);
            }
            // Campaign assignments get the first element of the localized Campaign text appended
            // in parentheses.
            if (territoryAssignment.CampaignID > 0)
            {
                name += " (" + _nwsDataObject.CongregationLanguageUI.Campaign.First() + ")";
            }
            return name;
        }

        /// <summary>
        /// Returns a string of a territory's date assigned.
        /// </summary>
        private string GetDateAssignedString(TerritoryAssignment territoryAssignment)
        {
            // A missing date gives an empty string, which leaves the table cell blank. A present
            // date uses ShortDateFormat to fit the narrow date columns.
            string dateAssigned = "";
            if (territoryAssignment.DateAssigned.HasValue)
            {
                dateAssigned = territoryAssignment.DateAssigned.Value.ToString(_nwsDataObject.Settings.ShortDateFormat);
            }
            return dateAssigned;
        }

        /// <summary>
        /// Returns a string of a territory's date completed.
        /// </summary>
        private string GetDateCompletedString(TerritoryAssignment territoryAssignment)
        {
            // Same rule as the date assigned: empty when not completed, otherwise ShortDateFormat.
            string dateCompleted = "";
            if (territoryAssignment.DateCompleted.HasValue)
            {
                dateCompleted = territoryAssignment.DateCompleted.Value.ToString(_nwsDataObject.Settings.ShortDateFormat);
            }
            return dateCompleted;
        }
    }
}
