/*
 * Builds a document listing every publisher note left on a territory address or apartment and
 * saves it in the requested format. It loads a template, replaces the title and column-heading
 * placeholders, then walks the territories in display-label order and each territory's addresses
 * in their helper-defined order. Each address or apartment with notes becomes one row of the
 * second table in the first section. PopulateTableWithData fills the template's row 1 first and
 * appends a row for each later entry, so it must be called with row indexes 1, 2, 3 and so on in
 * sequence.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Spire.Doc;
using Spire.Doc.Documents;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;

/// <summary>
/// Keeps only the data view model; each export loads its own document.
/// </summary>
internal sealed class TerritoryCardExporter
{
    #region Variables
    readonly CongregationDataViewModel App;
    #endregion

    #region Constructors
    public TerritoryCardExporter(CongregationDataViewModel app)
    {
        App = app;
    }
    #endregion

    #region Methods

    #region Methods (1)

    /// <summary>
    /// Returns false after reporting the error if loading, filling or saving throws; the caller
    /// gets no partial file path or count.
    /// </summary>
    public bool ExportAddressNotes(string fileTempPath, string filePath, ExportFormat fileType)
    {
        try
        {
            //Load File
            var doc = new Document();
            doc.LoadFromFile(fileTempPath);

            //Headers
            HelperMethods.ReplaceDocumentText(doc, "%NAME%", App.Congregation.Name);
            HelperMethods.ReplaceDocumentText(doc, "%TITLE%", App.CongregationLanguageUI.AddressNotesFromPublishers);
            //Headers
            HelperMethods.ReplaceDocumentText(doc, "%TESTTERRITORY%", App.CongregationLanguageUI.Territory);
            HelperMethods.ReplaceDocumentText(doc, "%TESTHOUSENUMBERSTREET%", App.CongregationLanguageUI.Address);
            HelperMethods.ReplaceDocumentText(doc, "%TESTNOTESFROMPUBLISHER%", App.CongregationLanguageUI.NotesFromPublisher);
            HelperMethods.ReplaceDocumentText(doc, "%PRINTED%", App.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(App.Settings.DateFormat));

            //Table
            var table = doc.Sections[0].Tables[1] as Table;
            // Row 0 of the table is left as the heading; the first note goes into row 1 and each
            // later one into the next index.
            int rowIndexDestTable = 1;

            //Fill Data
            foreach (var territory in App.TerritoriesList.OrderBy(ter => GetTerritoryNumberOrDescription(ter)))
            {
                // The same label used for sorting is written into the first column of every row
                // for this territory.
                var territoryNumberOrDescription = App.GetDbTerritoryDisplayNumberById(0, territory);
                var houseNumber = string.Empty;
                var publisherNotes = string.Empty;

                //Page 1 Address

                foreach (var address in HelperMethods.OrderAddressesForTerritory(App.TerritoryAddressesList.Where(a => a.TerritoryID == territory.ID), App.CongregationTerritory))
                {
                    // A non-building address is listed only if it has notes. A building (type 1)
                    // is never listed by itself; only its apartments with notes are listed.
                    if (address.AddressType != 1 && address.HasNotesFromPublisher) // non apartment building
                    {
                        houseNumber = HelperMethods.FormatAddress(App, address, string.Empty, true, true, false, false, false, string.Empty);
                        publisherNotes = address.NotesFromPublisher;

                        PopulateTableWithData(table, rowIndexDestTable, territoryNumberOrDescription, houseNumber, publisherNotes);
                        rowIndexDestTable++;
                    }
                    else if (address.AddressType == 1) //apartment building
                    {
                        foreach (var apartment in HelperMethods.OrderApartments(App.TerritoryAddressApartments.Where(aa => aa.TerritoryAddressID == address.ID && aa.HasNotesFromPublisher)))
                        {
                            // The apartment number is passed into the address formatter, so every
                            // apartment row shows the building address with its own unit.
                            houseNumber = HelperMethods.FormatAddress(App, address, apartment.Number, true, true, false, false, false, string.Empty);
                            publisherNotes = apartment.NotesFromPublisher;

                            PopulateTableWithData(table, rowIndexDestTable, territoryNumberOrDescription, houseNumber, publisherNotes);
                            rowIndexDestTable++;
                        }
                    }
                }
            }

            //Save File
            switch (fileType)
            {
                case ExportFormat.Word: doc.SaveToFile(filePath, FileFormat.Docx); break;
                case ExportFormat.RTF: doc.SaveToFile(filePath, FileFormat.Rtf); break;
                case ExportFormat.PDF: doc.SaveToFile(filePath, FileFormat.PDF); break;
                case ExportFormat.Image:
                    Image img = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    img.Save(filePath, ImageFormat.Png);
                    break;
            }

            doc.Close();

            return true;
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, App.ProgramUI);
            return false;
        }
    }
    #endregion
    #endregion

    #region Helper - Populate Table With Data
    /// <summary>
    /// The template's row 1 is written through its existing first paragraphs. Every later index
    /// appends a row and adds a new paragraph to each of the three cells. This works only because
    /// indexes arrive in order, one greater than the last.
    /// </summary>
    private void PopulateTableWithData(Spire.Doc.Table table, int destRowIndex, string number, string address, string notes)
    {
        if (destRowIndex == 1)
        {
            table.Rows[destRowIndex].Cells[0].Paragraphs[0].Text = number; //Territory Number
            table.Rows[destRowIndex].Cells[1].Paragraphs[0].Text = address; //Address
            table.Rows[destRowIndex].Cells[2].Paragraphs[0].Text = notes; //Notes
        }
        else
        {
            table.AddRow(true);
            table.Rows[destRowIndex].Cells[0].AddParagraph().Text = number; //Territory Number
            table.Rows[destRowIndex].Cells[1].AddParagraph().Text = address; //Address
            table.Rows[destRowIndex].Cells[2].AddParagraph().Text = notes; //Notes
        }
    }
    #endregion

    #region Helper - Get ... For Sorting
    /// <summary>
    /// The display label is compared as a string with the default comparer, so a label like "10"
    /// sorts before "2".
    /// </summary>
    string GetTerritoryNumberOrDescription(Territory territory)
    {
        return App.GetDbTerritoryDisplayNumberById(0, territory);
    }
    #endregion
}
