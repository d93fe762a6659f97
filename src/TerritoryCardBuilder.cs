/*
 * Fills a Word template once per territory with localized labels, territory details and one table
 * row per address or apartment that passes a status filter, then removes the table columns the
 * caller switched off. In combined mode each territory's copy of the template is appended as a new
 * section of one document, which is saved once at the end to pFullFileName. In individual mode the
 * template is reloaded per territory, and each sheet is saved to the attachments folder under the
 * name of the person who last received that territory. UpdateHeaders runs after the body is
 * filled, because it trims the header columns to match and then blanks every leftover placeholder.
 */
using Newtonsoft.Json.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;
using static NWS_Desktop.Helpers.HelperMethods;
using NWS_Desktop.UI_Objects.Enums;
using static NWS_Desktop.UI_Objects.ProgramConstants;
using NWS_Desktop.Helpers;

internal sealed class TerritoryCardBuilder
{
    /// <summary>
    /// Source of all data read here: addresses, apartments, assignments, persons, language labels
    /// and settings. WaitingProgressPercent is also reset on it.
    /// </summary>
    private readonly CongregationDataViewModel _viewModel;

    public TerritoryCardBuilder(CongregationDataViewModel viewModel)
    {
        _viewModel = viewModel;
    }

    /// <summary>
    /// Returns false with no file when no territory has a matching address, or when any step
    /// throws. SelectedPersons holds the person ID for each sheet saved in individual mode, so it
    /// stays empty in combined mode. A person with several territories appears once per sheet.
    /// </summary>
    public (bool Success, List<int> SelectedPersons) CreateTerritoryCards(
        List<Territory> pTerritories,
        int pTerritoryAddressStatus,
        bool pAreaNotes,
        bool pTerritoryNotes,
        bool pLocality,
        bool pNotes,
        bool pAddressOption1,
        bool pAddressOption2,
        bool pAddressOption3,
        bool pName,
        bool pPhone,
        bool pAttempts,
        bool pIndividualSheets,
        string pFilePath,
        string pFullFileName,
        ExportFormat pAttachmentType
        )
    {
        List<int> selectedPersons = [];
        try
        {
            _viewModel.WaitingProgressPercent = 0;

            // pTerritoryAddressStatus 0 means every status. Any other value n keeps entries whose
            // Status equals n - 1, so 2 keeps Status 1. Apartment buildings (AddressType 1) are
            // judged by their apartments rather than by their own Status, and territories with
            // nothing left are dropped here.
            pTerritories = pTerritories.Where(z => _viewModel.TerritoryAddressesList.Any(x => x.TerritoryID == z.ID &&
                (x.AddressType == 1
                    ? _viewModel.TerritoryAddressApartments.Any(a => a.TerritoryAddressID == x.ID && (pTerritoryAddressStatus == 0 || a.Status == (pTerritoryAddressStatus - 1)))
                    : pTerritoryAddressStatus == 0 || x.Status == (pTerritoryAddressStatus - 1)))).ToList();

            if (pTerritories.Count == 0)
            {
                return (false, selectedPersons);
            }

            Document wordDocument = new();
            wordDocument.LoadFromFile(pFilePath);
            // Index of the section that holds the current territory's table. In combined mode it
            // grows by one per territory, because each appended template copy adds a section; this
            // assumes the template has a single section. In individual mode it stays 0, since
            // every sheet is a freshly loaded template.
            int pSheetNumber = 0;

            foreach (Territory territory in pTerritories)
            {
                // The first territory uses the template loaded above. In individual mode, later
                // territories reload it after the previous sheet was saved and closed. In combined
                // mode, later territories append another copy of the template to the same
                // document.
                if (pIndividualSheets && territory != pTerritories.First())
                {
                    wordDocument.LoadFromFile(pFilePath);
                }
                else
                {
                    if (pSheetNumber > 0)
                    {
                        wordDocument.InsertTextFromFile(pFilePath, FileFormat.Docx);
                    }
                }

                string territoryNumber = _viewModel.GetDbTerritoryDisplayNumberById(territory.ID);

                wordDocument.ReplaceDocumentText("@Address", _viewModel.CongregationLanguageUI.Address);
                wordDocument.ReplaceDocumentText("@Status", _viewModel.CongregationLanguageUI.Status);
                wordDocument.ReplaceDocumentText("@Date", _viewModel.CongregationLanguageUI.Date);
                wordDocument.ReplaceDocumentText("@Name", _viewModel.CongregationLanguageUI.Name);
                wordDocument.ReplaceDocumentText("@Phone", _viewModel.CongregationLanguageUI.Phone);
                wordDocument.ReplaceDocumentText("@Notes", _viewModel.CongregationLanguageUI.Notes);
                wordDocument.ReplaceDocumentText("@NotHome", _viewModel.CongregationLanguageUI.NotHome);
                wordDocument.ReplaceDocumentText("@AtHome", _viewModel.CongregationLanguageUI.AtHome);
                wordDocument.ReplaceDocumentText("@NotHomeAbbreviation", _viewModel.CongregationLanguageUI.NotHomeAbbreviation);
                wordDocument.ReplaceDocumentText("@AtHomeAbbreviation", _viewModel.CongregationLanguageUI.AtHomeAbbreviation);
                wordDocument.ReplaceDocumentText("@Printed", _viewModel.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(_viewModel.Settings.DateFormat));

                // A custom note is printed only when the congregation has a label for it. When
                // skipped, the placeholders stay and are blanked by the final regex in
                // UpdateHeaders. The number, locality and category below are blanked right away
                // when missing, so a later section's values never land in this one.
                if (pAreaNotes && !string.IsNullOrWhiteSpace(_viewModel.CongregationTerritory.CustomTerritoryNotes1))
                {
                    wordDocument.ReplaceDocumentText("@Notes1", _viewModel.CongregationTerritory.CustomTerritoryNotes1);
                    wordDocument.ReplaceDocumentText("@AreaNotes1", territory.CustomNotes1);
                }

                if (pTerritoryNotes && !string.IsNullOrWhiteSpace(_viewModel.CongregationTerritory.CustomTerritoryNotes2))
                {
                    wordDocument.ReplaceDocumentText("@Notes2", _viewModel.CongregationTerritory.CustomTerritoryNotes2);
                    wordDocument.ReplaceDocumentText("@AreaNotes2", territory.CustomNotes2);
                }

                if (!string.IsNullOrWhiteSpace(territoryNumber))
                {
                    wordDocument.ReplaceDocumentText("@TerritoryNumber", territoryNumber);
                }
                else
                {
                    wordDocument.ReplaceDocumentText("@TerritoryNumber", string.Empty);
                }

                if (territory.AreaID != 0)
                {
                    wordDocument.ReplaceDocumentText("@Locality", _viewModel.GetTerritoryAreaName(territory.AreaID));
                }
                else
                {
                    wordDocument.ReplaceDocumentText("@Locality", string.Empty);
                }

                if (territory.CategoryID != 0)
                {
                    wordDocument.ReplaceDocumentText("@Category", _viewModel.GetCategoryDisplayName(territory.CategoryID, 0));
                }
                else
                {
                    wordDocument.ReplaceDocumentText("@Category", string.Empty);
                }

                // Appended rows use a smaller font when the template path contains "070" (9) or
                // "090" (8), and 11 otherwise. The first row keeps the template's own formatting.
                int pFontSize = 11;
                if (pFilePath.Contains("070"))
                {
                    pFontSize = 9;
                }
                else if (pFilePath.Contains("090"))
                {
                    pFontSize = 8;
                }

                // Only the first table of the current section is filled. Its first row is
                // overwritten in place and later rows are appended.
                Table aTable = wordDocument.Sections[pSheetNumber].Tables[0] as Table;
                int pTerritoryAddressRowIndex = 0;

                // Addresses come in the order set by OrderAddressesForTerritory. Each apartment
                // building expands into its apartments in OrderApartments order, and each
                // apartment gets its own row showing the building's formatted address plus the
                // apartment number.
                foreach (TerritoryAddress addresses in HelperMethods.OrderAddressesForTerritory(_viewModel.TerritoryAddressesList.Where(x => x.TerritoryID == territory.ID), _viewModel.CongregationTerritory).ToList())
                {
                    if (addresses.AddressType == 1)
                    {
                        foreach (TerritoryAddressApartment aptAddresss in HelperMethods.OrderApartments(_viewModel.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == addresses.ID)))
                        {
                            if (pTerritoryAddressStatus == 0 || aptAddresss.Status == (pTerritoryAddressStatus - 1))
                            {
                                string address = FormatAddress(_viewModel, addresses, aptAddresss.Number, pAddressOption1, pAddressOption2, pAddressOption3, false, false, string.Empty);
                                // ElementAtOrDefault yields null when Status lies beyond the list
                                // of localized status names, which leaves the cell empty.
                                string status = _viewModel.TerritoryAddressStatusTypesCongregationLanguage.ElementAtOrDefault(aptAddresss.Status);
                                string lastisitDate = "";

                                // A visit date is shown only when Date1 is set, in the short date
                                // format from settings.
                                if (aptAddresss.Date1 != null) { lastisitDate = ((DateTime)aptAddresss.Date1).ToString(_viewModel.Settings.ShortDateFormat); }

                                // The template table's existing first row is reused by replacing
                                // its paragraph text, so that row keeps the template's font.
                                if (pTerritoryAddressRowIndex == 0)
                                {
                                    aTable.Rows[pTerritoryAddressRowIndex].Cells[0].Paragraphs[0].Text = address;
                                    aTable.Rows[pTerritoryAddressRowIndex].Cells[1].Paragraphs[0].Text = status;
                                    aTable.Rows[pTerritoryAddressRowIndex].Cells[2].Paragraphs[0].Text = lastisitDate;
                                    aTable.Rows[pTerritoryAddressRowIndex].Cells[3].Paragraphs[0].Text = aptAddresss.Name;
                                    aTable.Rows[pTerritoryAddressRowIndex].Cells[4].Paragraphs[0].Text = aptAddresss.Phone;
                                    aTable.Rows[pTerritoryAddressRowIndex].Cells[5].Paragraphs[0].Text = aptAddresss.Notes;
                                }
                                else
                                {
                                    // AddRow(true) appends a row that copies the previous row's
                                    // format. Rows[pTerritoryAddressRowIndex] then points at the
                                    // new row as long as the template table starts with exactly
                                    // one row.
                                    aTable.AddRow(true);

                                    Paragraph p = aTable.Rows[pTerritoryAddressRowIndex].Cells[0].AddParagraph();
                                    TextRange range = p.AppendText(address);
                                    range.CharacterFormat.FontSize = pFontSize;


                                    p = aTable.Rows[pTerritoryAddressRowIndex].Cells[1].AddParagraph();
                                    range = p.AppendText(status);
                                    range.CharacterFormat.FontSize = pFontSize;

                                    p = aTable.Rows[pTerritoryAddressRowIndex].Cells[2].AddParagraph();
                                    range = p.AppendText(lastisitDate);
                                    range.CharacterFormat.FontSize = pFontSize;

                                    p = aTable.Rows[pTerritoryAddressRowIndex].Cells[3].AddParagraph();
                                    range = p.AppendText(aptAddresss.Name);
                                    range.CharacterFormat.FontSize = pFontSize;

                                    p = aTable.Rows[pTerritoryAddressRowIndex].Cells[4].AddParagraph();
                                    range = p.AppendText(aptAddresss.Phone);
                                    range.CharacterFormat.FontSize = pFontSize;

                                    p = aTable.Rows[pTerritoryAddressRowIndex].Cells[5].AddParagraph();
                                    range = p.AppendText(aptAddresss.Notes);
                                    range.CharacterFormat.FontSize = pFontSize;
                                }

                                // Counts only rows actually written, so filtered-out apartments
                                // leave no gaps.
                                pTerritoryAddressRowIndex += 1;
                            }
                        }
                    }
                    else
                    {
                        // Same status rule as the territory filter above, applied to a single
                        // address.
                        if (pTerritoryAddressStatus == 0 || addresses.Status == (pTerritoryAddressStatus - 1))
                        {
                            string address = FormatAddress(_viewModel, addresses, string.Empty, pAddressOption1, pAddressOption2, pAddressOption3, false, false, string.Empty);
                            string status = _viewModel.TerritoryAddressStatusTypesCongregationLanguage.ElementAtOrDefault(addresses.Status);
                            string lastisitDate = "";

                            if (addresses.Date1 != null) { lastisitDate = ((DateTime)addresses.Date1).ToString(_viewModel.Settings.ShortDateFormat); }

                            // Same first-row reuse and row-appending rules as for apartments
                            // above.
                            if (pTerritoryAddressRowIndex == 0)
                            {
                                aTable.Rows[pTerritoryAddressRowIndex].Cells[0].Paragraphs[0].Text = address;
                                aTable.Rows[pTerritoryAddressRowIndex].Cells[1].Paragraphs[0].Text = status;
                                aTable.Rows[pTerritoryAddressRowIndex].Cells[2].Paragraphs[0].Text = lastisitDate;
                                aTable.Rows[pTerritoryAddressRowIndex].Cells[3].Paragraphs[0].Text = addresses.Name;
                                aTable.Rows[pTerritoryAddressRowIndex].Cells[4].Paragraphs[0].Text = addresses.Phone;
                                aTable.Rows[pTerritoryAddressRowIndex].Cells[5].Paragraphs[0].Text = addresses.Notes;
                            }
                            else
                            {
                                aTable.AddRow(true);

                                Paragraph p = aTable.Rows[pTerritoryAddressRowIndex].Cells[0].AddParagraph();
                                TextRange range = p.AppendText(address);
                                range.CharacterFormat.FontSize = pFontSize;

                                p = aTable.Rows[pTerritoryAddressRowIndex].Cells[1].AddParagraph();
                                range = p.AppendText(status);
                                range.CharacterFormat.FontSize = pFontSize;

                                p = aTable.Rows[pTerritoryAddressRowIndex].Cells[2].AddParagraph();
                                range = p.AppendText(lastisitDate);
                                range.CharacterFormat.FontSize = pFontSize;

                                p = aTable.Rows[pTerritoryAddressRowIndex].Cells[3].AddParagraph();
                                range = p.AppendText(addresses.Name);
                                range.CharacterFormat.FontSize = pFontSize;

                                p = aTable.Rows[pTerritoryAddressRowIndex].Cells[4].AddParagraph();
                                range = p.AppendText(addresses.Phone);
                                range.CharacterFormat.FontSize = pFontSize;

                                p = aTable.Rows[pTerritoryAddressRowIndex].Cells[5].AddParagraph();
                                range = p.AppendText(addresses.Notes);
                                range.CharacterFormat.FontSize = pFontSize;
                            }

                            pTerritoryAddressRowIndex += 1;
                        }
                    }
                }

                // Columns are removed from the highest index down, so the indexes still to be
                // removed keep pointing at the template's original columns. Without attempts,
                // columns 6 to 9 all go.
                if (!pAttempts)
                {
                    for (int ar = 0; ar < aTable.Rows.Count; ar++)
                    {
                        aTable.Rows[ar].Cells.RemoveAt(9);
                        aTable.Rows[ar].Cells.RemoveAt(8);
                        aTable.Rows[ar].Cells.RemoveAt(7);
                        aTable.Rows[ar].Cells.RemoveAt(6);
                    }
                }
                else
                {
                    // With attempts shown, columns 6 to 9 are kept only up to the configured
                    // count. A count of 1 removes 9 and 8 and leaves 6 and 7, while 3 or more
                    // keeps all four.
                    if (_viewModel.CongregationTerritory.TerritoriesNotAtHomeAttempts < 3)
                    {
                        for (int ar = 0; ar < aTable.Rows.Count; ar++)
                        {
                            if (_viewModel.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 2) { aTable.Rows[ar].Cells.RemoveAt(9); }
                            if (_viewModel.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 1) { aTable.Rows[ar].Cells.RemoveAt(8); }
                            if (_viewModel.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 0) { aTable.Rows[ar].Cells.RemoveAt(7); }
                        }
                    }
                }

                // Each removal runs over every row, including the ones just appended, so all rows
                // keep the same cell count.
                if (!pNotes)
                {
                    for (int ar = 0; ar < aTable.Rows.Count; ar++)
                    {
                        aTable.Rows[ar].Cells.RemoveAt(5);
                    }
                }

                if (!pPhone)
                {
                    for (int ar = 0; ar < aTable.Rows.Count; ar++)
                    {
                        aTable.Rows[ar].Cells.RemoveAt(4);
                    }
                }

                if (!pName)
                {
                    for (int ar = 0; ar < aTable.Rows.Count; ar++)
                    {
                        aTable.Rows[ar].Cells.RemoveAt(3);
                    }
                }

                // Removing 2 before 1 drops the template's columns 1 and 2 without the shift from
                // the first removal affecting the second.
                if (!pLocality)
                {
                    for (int ar = 0; ar < aTable.Rows.Count; ar++)
                    {
                        aTable.Rows[ar].Cells.RemoveAt(2);
                        aTable.Rows[ar].Cells.RemoveAt(1);
                    }
                }

                // Only combined mode moves on to the next section. Individual sheets always use
                // section 0.
                if (pIndividualSheets == false)
                {
                    pSheetNumber += 1;
                }

                if (pIndividualSheets)
                {
                    // Headers are trimmed and leftover placeholders blanked for this sheet alone,
                    // before it is saved.
                    UpdateHeaders(wordDocument, pAreaNotes, pTerritoryNotes, pLocality, pNotes, pName, pPhone, pAttempts);

                    // The latest assignment of this territory by DateAssigned decides whose name
                    // goes into the file name. In individual mode, a territory that was never
                    // assigned is not saved.
                    TerritoryAssignment pLastAssignment = _viewModel.TerritoryAssignmentsList.OrderByDescending(x => x.DateAssigned).FirstOrDefault(x => x.TerritoryID == territory.ID);

                    if (pLastAssignment is not null)
                    {
                        Person pAssignedPerson = null;

                        // A publisher assignment is matched on person ID, and a group assignment
                        // falls back to that field service group's overseer. When neither finds a
                        // person, the sheet is closed without being saved.
                        if (pLastAssignment.AssignedPublisherID > 0)
                        {
                            pAssignedPerson = _viewModel.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(pLastAssignment.AssignedPublisherID));
                        }
                        else if (pLastAssignment.AssignedFieldServiceGroupID > 0)
                        {
                            pAssignedPerson = _viewModel.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == pLastAssignment.AssignedFieldServiceGroupID && x.GroupResponsibility == GroupResponsibilities.Overseer);
                        }

                        if (pAssignedPerson is not null)
                        {
                            selectedPersons.Add(pAssignedPerson.ID);

                            //Cleanup filename of unwanted characters
                            string pFileName2 = CleanFileName(
                                pAssignedPerson.ID.ToString() + "_" +
                                pAssignedPerson.DisplayName
                                + "-" +
                                territoryNumber + "-" +
                                _viewModel.CongregationLanguageUI.TerritoryAddresses
                                ) + GetAttachmentExtension(pAttachmentType);

                            // In individual mode the caller's pFullFileName is replaced per sheet,
                            // so the name passed in applies only to combined mode.
                            pFullFileName = ATTACHMENTS_FOLDER + pFileName2;

                            if (pAttachmentType == ExportFormat.Word)
                            {
                                wordDocument.SaveToFile(pFullFileName, FileFormat.Docx);
                            }
                            else if (pAttachmentType == ExportFormat.PDF)
                            {
                                wordDocument.SaveToFile(pFullFileName, FileFormat.PDF);
                            }
                            else if (pAttachmentType == ExportFormat.XPS)
                            {
                                wordDocument.SaveToFile(pFullFileName, FileFormat.XPS);
                            }
                            else if (pAttachmentType == ExportFormat.Image)
                            {
                                // Image export renders only page 0 and saves it as PNG. Later
                                // pages of the sheet are not written.
                                Image pImage = wordDocument.SaveToImages(0, ImageType.Metafile);
                                pImage.Save(pFullFileName, ImageFormat.Png);
                            }

                        }
                    }

                    // The sheet is closed before the next territory reloads the template into the
                    // same Document object.
                    wordDocument.Close();
                }

            }

            // Combined mode trims the headers of every appended section at once, then saves the
            // whole document under the name the caller passed.
            if (pIndividualSheets == false)
            {
                UpdateHeaders(wordDocument, pAreaNotes, pTerritoryNotes, pLocality, pNotes, pName, pPhone, pAttempts);

                if (pAttachmentType == ExportFormat.Word)
                {
                    wordDocument.SaveToFile(pFullFileName, FileFormat.Docx);
                }
                else if (pAttachmentType == ExportFormat.PDF)
                {
                    wordDocument.SaveToFile(pFullFileName, FileFormat.PDF);
                }
                else if (pAttachmentType == ExportFormat.XPS)
                {
                    wordDocument.SaveToFile(pFullFileName, FileFormat.XPS);
                }
                else if (pAttachmentType == ExportFormat.Image)
                {
                    Image pImage = wordDocument.SaveToImages(0, ImageType.Metafile);
                    pImage.Save(pFullFileName, ImageFormat.Png);
                }

                wordDocument.Close();
            }

            return (true, selectedPersons);
        }
        catch (Exception ex)
        {
            // Any failure is reported to the UI and ends the run. Persons collected for sheets
            // already saved are still returned, with Success false.
            ReportException(ex, _viewModel.ProgramUI);
            return (false, selectedPersons);
        }
    }

    /// <summary>
    /// Trims each section's header table to the same columns as the body tables, in the same
    /// high-to-low order, and finally blanks every placeholder still in the document. The header
    /// table is expected as the fifth child object of the header; sections with fewer objects, or
    /// with no table there, are skipped.
    /// </summary>
    private void UpdateHeaders(Document wordDocument, bool pAreaNotes, bool pTerritoryNotes, bool pLocality, bool pNotes, bool pName, bool pPhone, bool pAttempts)
    {
        foreach (Section section in wordDocument.Sections)
        {
            if (section.HeadersFooters.Header.ChildObjects.Count > 4)
            {
                if (section.HeadersFooters.Header.ChildObjects[4] is Table pHeaderTable)
                {
                    if (!pAttempts)
                    {
                        pHeaderTable.Rows[0].Cells.RemoveAt(9);
                        pHeaderTable.Rows[0].Cells.RemoveAt(8);
                        pHeaderTable.Rows[0].Cells.RemoveAt(7);
                        pHeaderTable.Rows[0].Cells.RemoveAt(6);
                    }
                    else if (_viewModel.CongregationTerritory.TerritoriesNotAtHomeAttempts < 3)
                    {
                        if (_viewModel.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 2) { pHeaderTable.Rows[0].Cells.RemoveAt(9); }
                        if (_viewModel.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 1) { pHeaderTable.Rows[0].Cells.RemoveAt(8); }
                        if (_viewModel.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 0) { pHeaderTable.Rows[0].Cells.RemoveAt(7); }
                    }

                    if (!pNotes)
                    {
                        pHeaderTable.Rows[0].Cells.RemoveAt(5);
                    }

                    if (!pPhone)
                    {
                        pHeaderTable.Rows[0].Cells.RemoveAt(4);
                    }

                    if (!pName)
                    {
                        pHeaderTable.Rows[0].Cells.RemoveAt(3);
                    }

                    // Removing index 1 twice drops the original columns 1 and 2, matching the
                    // body's removal of 2 then 1.
                    if (!pLocality)
                    {
                        pHeaderTable.Rows[0].Cells.RemoveAt(1);
                        pHeaderTable.Rows[0].Cells.RemoveAt(1);
                    }

                    // With both note options off, the header's third child object is removed as
                    // well.
                    if (!pAreaNotes && !pTerritoryNotes && section.HeadersFooters.Header.ChildObjects.Count > 2)
                    {
                        section.HeadersFooters.Header.ChildObjects.RemoveAt(2);
                    }
                }
            }
        }

        // Blanks any @ followed by word characters still left, such as custom note placeholders
        // skipped above. Entered text matching that pattern is blanked too.
        wordDocument.Replace(new System.Text.RegularExpressions.Regex(@"@\w+"), string.Empty);
    }
}
