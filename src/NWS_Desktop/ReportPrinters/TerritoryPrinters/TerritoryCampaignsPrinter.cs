/*
 * Fills a Spire.Doc Word template with the congregation name, localized labels and a printed date,
 * then adds one row per territory campaign to the document's second table and saves the result as
 * Word, PDF, XPS or a PNG image. Each row shows the campaign's name, its start and end dates, and
 * counts of assigned and completed territories, each with its percentage of all territories. All
 * data is read from the shared data object when Save runs. Any exception is passed to the
 * program's error reporter and Save returns false.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.UI_Objects;
using System;
using System.Drawing.Printing;
using System.Drawing;
using System.Linq;
using System.Drawing.Imaging;
using Spire.Doc;
using Spire.Doc.Documents;

namespace NWS_Desktop.ReportPrinters.TerritoryPrinters
{
    internal class TerritoryCampaignsPrinter
    {
        /// <summary>
        /// Supplies the congregation, UI labels, date formats, campaigns, assignments and territory
        /// list used by Save.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        public TerritoryCampaignsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once the chosen format has been handled, or false after an exception has
        /// been reported.
        /// </summary>
        public bool Save(string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                var document = new Document();
                document.LoadFromFile(templateFilePath);

                // Placeholders are swapped for text before the table is filled, so campaign names
                // are never themselves searched for placeholders.
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.Campaigns);
                HelperMethods.ReplaceDocumentText(document, "<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(document, "<START_DATE>", _nwsDataObject.CongregationLanguageUI.StartDate);
                HelperMethods.ReplaceDocumentText(document, "<END_DATE >", _nwsDataObject.CongregationLanguageUI.EndDate);

                HelperMethods.ReplaceDocumentText(document, "<TERRITORIES_ASSIGNED>", _nwsDataObject.CongregationLanguageUI.TerritoriesAssigned);
                HelperMethods.ReplaceDocumentText(document, "<TERRITORIES_COMPLETED>", _nwsDataObject.CongregationLanguageUI.TerritoriesCompleted);

                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Index 1 is the second table in the first section; the template must contain it
                // or the lookup fails and Save returns false.
                var campaignTable = document.Sections[0].Tables[1] as Table;
                
                // Row 0 is left untouched, and rows are filled from index 1.
                int rowNumber = 1;

                foreach(TerritoryCampaign campaign in _nwsDataObject.TerritoryCampaignsList)
                {

                    // Counts assignment records, not distinct territories, so a territory assigned
                    // twice in one campaign counts twice.
                    var campaignTerritories = _nwsDataObject.TerritoryAssignmentsList.Count(x => x.CampaignID == campaign.ID);
                    // An assignment counts as completed when its DateCompleted has a value.
                    var campaignCompletedTerritories = _nwsDataObject.TerritoryAssignmentsList.Count(x => x.CampaignID == campaign.ID && x.DateCompleted != null);
                    // The percentage is taken against all territories and rounded to a whole
                    // number, e.g. 12 of 40 gives "12 (30%)" and 1 of 3 gives "1 (33%)".
                    var territorNumberHeading = campaignTerritories + " (" +((double)campaignTerritories / (double)_nwsDataObject.TerritoriesList.Count * 100).ToString("0") + "%)";
                    var completedTerritorNumberHeading = campaignCompletedTerritories + " (" + ((double)campaignCompletedTerritories / (double)_nwsDataObject.TerritoriesList.Count * 100).ToString("0") + "%)";

                    // The first campaign writes into row 1's existing first paragraphs, so the
                    // template must already contain that row with five cells.
                    if(rowNumber == 1)
                    {
                        campaignTable.Rows[rowNumber].Cells[0].Paragraphs[0].Text = campaign.Name;
                        campaignTable.Rows[rowNumber].Cells[1].Paragraphs[0].Text = campaign.StartDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        campaignTable.Rows[rowNumber].Cells[2].Paragraphs[0].Text = campaign.EndDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        campaignTable.Rows[rowNumber].Cells[3].Paragraphs[0].Text = territorNumberHeading;
                        campaignTable.Rows[rowNumber].Cells[4].Paragraphs[0].Text = completedTerritorNumberHeading; 
                    }
                    else
                    {
                        // Later campaigns append a row and write into a new paragraph in each
                        // cell; this relies on row 1 being the table's last row, so that each
                        // appended row lands at index rowNumber.
                        campaignTable.AddRow(true);
                        campaignTable.Rows[rowNumber].Cells[0].AddParagraph().Text = campaign.Name;
                        campaignTable.Rows[rowNumber].Cells[1].AddParagraph().Text = campaign.StartDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        campaignTable.Rows[rowNumber].Cells[2].AddParagraph().Text = campaign.EndDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        campaignTable.Rows[rowNumber].Cells[3].AddParagraph().Text = territorNumberHeading;
                        campaignTable.Rows[rowNumber].Cells[4].AddParagraph().Text = completedTerritorNumberHeading;
                    }

                    rowNumber++;
                }
                switch (fileFormat)
                {
                    case ReportFileFormats.Word:
                        document.SaveToFile(outputFile, FileFormat.Docx);
                        break;
                    case ReportFileFormats.PDF:
                        document.SaveToFile(outputFile, FileFormat.PDF);
                        break;
                    case ReportFileFormats.XPS:
                        document.SaveToFile(outputFile, FileFormat.XPS);
                        break;
                    case ReportFileFormats.Image:
                        // Only page 0 is rendered, so a report longer than one page loses its
                        // later pages in image output.
                        var image = document.SaveToImages(0, ImageType.Bitmap);
                        image.Save(outputFile, ImageFormat.Png);
                        break;
                }
                // Close is reached only on success; after an exception the document is left
                // unclosed.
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
