/*
 * Builds the address-notes-from-publishers report by loading a Word template with Spire.Doc,
 * replacing its text placeholders with congregation names and UI-language labels, and filling the
 * template's second table with one row per address or apartment that has a publisher note. Save
 * walks territories, then their addresses, then apartments, and passes each row to AddRow. AddRow
 * fills the template's existing first data row and appends a new row for each entry after it. The
 * result is written in the requested format, and Save returns true or false, sending any exception
 * to HelperMethods.ReportException instead of throwing.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.TerritoryPrinters
{
    internal class AddressNotesFromPublishersPrinter
    {
        /// <summary>
        /// Source of the territories, addresses, apartments, labels and settings that Save reads;
        /// set once in the constructor.
        /// </summary>
        private readonly NWSDataObject _brilevioDataObject;
        public AddressNotesFromPublishersPrinter(NWSDataObject brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        public bool Save(string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                Document document = new Document();
                document.LoadFromFile(templateFilePath);

                document.ReplaceDocumentText("<CONGREGATION_NAME>", _brilevioDataObject.Congregation.Name);
                document.ReplaceDocumentText("<REPORT_NAME>", _brilevioDataObject.CongregationLanguageUI.AddressNotesFromPublishers);
                document.ReplaceDocumentText("<TERRITORY>", _brilevioDataObject.CongregationLanguageUI.Territory);
                document.ReplaceDocumentText("<ADDRESS>", _brilevioDataObject.CongregationLanguageUI.Address);
                document.ReplaceDocumentText("<NOTE_FROM_PUBLISHER>", _brilevioDataObject.CongregationLanguageUI.NotesFromPublisher);
                // The printed stamp is the localized label followed by the current local time,
                // formatted with the user's DateFormat setting.
                document.ReplaceDocumentText("<PRINTED_DATE>", _brilevioDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_brilevioDataObject.Settings.DateFormat));

                // Index 1 selects the second table of the first section, so the template needs at
                // least two tables there; otherwise the lookup throws and Save returns false.
                Table table = (Table)document.Sections[0].Tables[1];

                // Row 0 is left as the header, and data starts at row 1, the row the template
                // already provides.
                int row = 1;
                // Territories are sorted by their code-and-name text, so the order is alphabetical
                // by that string.
                foreach (Territory territory in _brilevioDataObject.TerritoriesList.OrderBy(x => _brilevioDataObject.GetTerritoryCodeAndName(0, x)))
                {
                    string territoryName = _brilevioDataObject.GetTerritoryCodeAndName(0, territory);
                    string territoryAddress = "";
                    string notesFromPublisher = "";

                    foreach (TerritoryAddress territoryAddress1 in _brilevioDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == territory.ID).OrderBy(x => x.Suburb).ThenBy(x => x.Street).ThenBy(x => x.Number))
                    {
                        // A non-apartment address is listed only when the address itself has a
                        // note. An apartment-type address never uses its own flag; instead it
                        // produces one row for each of its apartments that has a note, in
                        // apartment-number order.
                        if (territoryAddress1.AddressType != (int)TerritoryAddressTypes.Apartment && territoryAddress1.HasNotesFromPublisher)
                        {
                            territoryAddress = HelperMethods.FormatAddress(_brilevioDataObject, territoryAddress1, "", true, true, false, false, false, "");
                            notesFromPublisher = territoryAddress1.NotesFromPublisher;

                            AddRow(table, row, territoryName, territoryAddress, notesFromPublisher);
                            row++;
                        }
                        else if (territoryAddress1.AddressType == (int)TerritoryAddressTypes.Apartment)
                        {
                            foreach (TerritoryAddressApartment territoryAddressApartment in _brilevioDataObject.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == territoryAddress1.ID && x.HasNotesFromPublisher).OrderBy(x => x.Number))
                            {
                                // Same formatting as the single-address row, but the apartment
                                // number is passed where that call passes an empty string, so each
                                // apartment row shows its own unit.
                                territoryAddress = HelperMethods.FormatAddress(_brilevioDataObject, territoryAddress1, territoryAddressApartment.Number, true, true, false, false, false, "");
                                notesFromPublisher = territoryAddressApartment.NotesFromPublisher;

                                AddRow(table, row, territoryName, territoryAddress, notesFromPublisher);
                                row++;
                            }
                        }
                    }
                }

                // Image output renders only page index 0 and saves it as a PNG, so a longer report
                // keeps only its first page in that format.
                if (fileFormat == ReportFileFormats.Word)
                    document.SaveToFile(outputFile, FileFormat.Docx);
                else if (fileFormat == ReportFileFormats.PDF)
                    document.SaveToFile(outputFile, FileFormat.PDF);
                else if (fileFormat == ReportFileFormats.XPS)
                    document.SaveToFile(outputFile, FileFormat.XPS);
                else if (fileFormat == ReportFileFormats.Image)
                    document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap).Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);

                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _brilevioDataObject.ProgramUI);
                return false;
            }

        }

        /// <summary>
        /// Row 1 already exists in the template with a paragraph in each cell, so its text is
        /// overwritten. Each later row is appended with AddRow(true) and gets a new paragraph in
        /// each of its three cells. Callers must pass rows in increasing order starting at 1,
        /// because table.Rows[row] has to be the row just added.
        /// </summary>
        private void AddRow(Table table, int row, string territoryName, string territoryAddressString, string notesFromPublisher)
        {
            if (row == 1)
            {
                ((TableCell)table.Rows[row].Cells[0]).Paragraphs[0].Text = territoryName;
                ((TableCell)table.Rows[row].Cells[1]).Paragraphs[0].Text = territoryAddressString;
                ((TableCell)table.Rows[row].Cells[2]).Paragraphs[0].Text = notesFromPublisher;
            }
            else
            {
                table.AddRow(true);
                ((TableCell)table.Rows[row].Cells[0]).AddParagraph().Text = territoryName;
                ((TableCell)table.Rows[row].Cells[1]).AddParagraph().Text = territoryAddressString;
                ((TableCell)table.Rows[row].Cells[2]).AddParagraph().Text = notesFromPublisher;
            }
        }
    }
}
