/*
 * Builds an available-territories report from a Word template. It loads the template and fills the
 * text placeholders with the congregation name, localized labels and today's date. It then writes
 * one table row for each territory that has no assigned date and saves the result as Word, PDF,
 * XPS or a PNG of the first page. Territories are sorted by last completed date, then by area
 * name; never-completed ones come first because LINQ's default comparer sorts a null date lowest.
 * Any exception goes to HelperMethods.ReportException, and the method returns false instead of
 * throwing.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.TerritoryPrinters
{
    internal class AvailableTerritoriesPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public AvailableTerritoriesPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once the document has been saved and closed. Returns false if any step
        /// threw, for example a missing template file or a template without the expected table.
        /// </summary>
        public bool SaveSchedule(string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                Document document = new Document();
                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.AvailableTerritories);
                // <DATE> is replaced directly with Spire's Replace, matching case and whole words.
                // Today's date is formatted with the congregation's culture, so month or day names
                // follow that language.
                document.Replace("<DATE>", DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat, _nwsDataObject.CongregationLanguageCultureInfo), true, true);
                HelperMethods.ReplaceDocumentText(document, "<AREA>", _nwsDataObject.CongregationLanguageUI.Area);
                HelperMethods.ReplaceDocumentText(document, "<NUMBER>", _nwsDataObject.CongregationLanguageUI.Number);
                HelperMethods.ReplaceDocumentText(document, "<DATE_COMPLETED>", _nwsDataObject.CongregationLanguageUI.DateCompleted);
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Tables[1] is the second table in the first section. The template must contain
                // it, with a data row at index 1, or the indexing below throws and the catch
                // reports it.
                Spire.Doc.Table table = document.Sections[0].Tables[1] as Spire.Doc.Table;

                // row is the table row to write next. It starts at 1 so row 0 of the template
                // table is left as it is, and it only advances for territories that are actually
                // listed.
                int row = 1;
                foreach (var territory in _nwsDataObject.TerritoriesList.OrderBy(x => _nwsDataObject.GetTerritoryDateLastCompleted(x.ID)).ThenBy(x => _nwsDataObject.GetTerritoryAreaName(x.AreaID)))
                {
                    bool dateAssigned = (_nwsDataObject.GetTerritoryDateAssigned(territory.ID, true).HasValue);
                    // If Date Assigned is empty, territory is available to assign
                    if (!dateAssigned)
                    {
                        // An area ID with no matching entry in TerritoryAreasList gives an empty
                        // area cell rather than a null reference.
                        string areaName = _nwsDataObject.TerritoryAreasList.FirstOrDefault(x => x.ID == territory.AreaID)?.Name ?? "";
                        string territoryCodeAndName = _nwsDataObject.GetTerritoryCodeAndName(0, territory);
                        var dateLastCompleted = _nwsDataObject.GetTerritoryDateLastCompleted(territory.ID);
                        // The first listed territory fills the row that already exists in the
                        // template, writing into its existing paragraphs. Every later territory
                        // appends a row with AddRow(true) and writes through paragraphs added to
                        // the new cells.
                        if (row == 1)
                        {
                            table.Rows[row].Cells[0].Paragraphs[0].Text = areaName;
                            table.Rows[row].Cells[1].Paragraphs[0].Text = territoryCodeAndName;
                            // A territory that has never been completed leaves the date cell
                            // blank.
                            if (dateLastCompleted.HasValue)
                            {
                                table.Rows[row].Cells[2].Paragraphs[0].Text = dateLastCompleted.Value.ToString(_nwsDataObject.Settings.DateFormat);
                            }
                        }
                        else
                        {
                            table.AddRow(true);
                            table.Rows[row].Cells[0].AddParagraph().Text = areaName;
                            table.Rows[row].Cells[1].AddParagraph().Text = territoryCodeAndName;
                            if (dateLastCompleted.HasValue)
                            {
                                table.Rows[row].Cells[2].AddParagraph().Text = dateLastCompleted.Value.ToString(_nwsDataObject.Settings.DateFormat);
                            }
                        }
                        row++;
                    }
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
                    // Image output renders only page 0 as a bitmap and stores it in PNG format, so
                    // rows that spill onto later pages are not included.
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
    }
}
