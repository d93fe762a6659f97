/*
 * Builds a territory address report from a Word template with Spire.Doc. For each territory it
 * fills the label and territory tags, writes one table row for each address or apartment that
 * matches the filter, and then deletes unwanted columns by index. In combined mode each territory
 * is a copy of the template appended as a further section, and the whole document is saved once at
 * the end. In individual mode the template is reloaded for each territory, and each copy is saved
 * as an attachment named for the person the territory is assigned to. RemoveHeadingsAndClean must
 * run before every save, because it trims the header rows to match the body tables and strips
 * leftover tags.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.ReportPrinters.TerritoryPrinters
{
    internal class TerritoryAddressesPrinter
    {
        /// <summary>
        /// The NWSDataObject
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// Keeps the shared data object. Save reads all labels, settings, address lists,
        /// assignments and persons from it, and writes its progress percent.
        /// </summary>
        public TerritoryAddressesPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Opens a word document and fills it in with the variables sent
        /// </summary>
        public (bool success, List<string> personIDs) Save(List<Territory> territories, int selectedAddressStatusType, bool includeTerritoryCardsNotes1, bool includeTerritoryCardsNotes2, bool showAddressStatus, bool includeAddressNotes, bool showCitySuburb, bool showPostalCode, bool showStateProvince, bool showName, bool showPhone, bool includeNotHomeAtHomeColumns, bool sendIndividually, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            // Collects the ID of each person a file was saved for in individual mode, so it stays
            // empty in combined mode. It is also returned on failure, holding the IDs gathered
            // before the exception.
            List<string> personIDs = [];

            // Any exception is reported through the program UI and turns into (false, personIDs).
            // Files already saved in individual mode before the failure are not removed.
            try
            {
                double percentPerItem;
                _nwsDataObject.WaitingProgressPercent = 0;
                // The division is floating point, so an empty list gives infinity instead of
                // throwing.
                percentPerItem = 100.00 / territories.Count();

                Document document = new();

                document = new Document();
                // The first territory is filled in this initial copy of the template. Later passes
                // either reload it or append another copy.
                document.LoadFromFile(templateFilePath);

                //Print each territory
                int theIndex = 0;
                foreach (Territory territory in territories)
                {
                    // Individual mode reloads the template for every territory after the first, so
                    // each saved file holds one territory and the table is always in section 0.
                    // Combined mode appends a copy for each territory after the first, and that
                    // copy becomes section theIndex. This relies on the template having a single
                    // section.
                    if (sendIndividually && territory != territories.First())
                    {
                        document.LoadFromFile(templateFilePath);
                    }
                    else if (theIndex > 0)
                    {
                        document.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                    }

                    // Looked up once per territory and used both for the <MAP_NUMBER> tag and in
                    // the individual file name.
                    string territoryCodeAndName = _nwsDataObject.GetTerritoryCodeAndName(territory.ID);

                    // These label tags are replaced across the whole document. In combined mode
                    // the earlier copies no longer contain them, so only the newly added copy
                    // changes.
                    document.ReplaceDocumentText("<ADDRESS>", _nwsDataObject.CongregationLanguageUI.Address);
                    document.ReplaceDocumentText("<STATUS>", _nwsDataObject.CongregationLanguageUI.Status);
                    document.ReplaceDocumentText("<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                    document.ReplaceDocumentText("<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
                    document.ReplaceDocumentText("<PHONE>", _nwsDataObject.CongregationLanguageUI.Phone);
                    document.ReplaceDocumentText("<NOTES>", _nwsDataObject.CongregationLanguageUI.Notes);
                    document.ReplaceDocumentText("<NOT_HOME>", _nwsDataObject.CongregationLanguageUI.NotHome);
                    document.ReplaceDocumentText("<HOME>", _nwsDataObject.CongregationLanguageUI.AtHome);
                    document.ReplaceDocumentText("<NH>", _nwsDataObject.CongregationLanguageUI.NotHomeAbbreviation);
                    document.ReplaceDocumentText("<H>", _nwsDataObject.CongregationLanguageUI.AtHomeAbbreviation);
                    // The printed stamp is the label, a space, and the current local time in the
                    // configured date format.
                    document.ReplaceDocumentText("<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + System.DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                    // The heading is only filled when the congregation has defined one. A
                    // territory's own text is only filled under a heading; a blank one clears its
                    // tag, so a later territory's text does not fill it. Any tag left unfilled is
                    // removed later by the regex cleanup.
                    if (includeTerritoryCardsNotes1 && !string.IsNullOrWhiteSpace(_nwsDataObject.CongregationTerritory.CustomTerritoryNotes1))
                    {
                        document.ReplaceDocumentText("<CUSTOM1_HEADING>", _nwsDataObject.CongregationTerritory.CustomTerritoryNotes1);

                        if (!string.IsNullOrWhiteSpace(territory.CustomNotes1))
                        {
                            document.ReplaceDocumentText("<CUSTOM1_TEXT>", territory.CustomNotes1);
                        }
                        else
                        {
                            document.ReplaceDocumentText("<CUSTOM1_TEXT>", "");
                        }
                    }

                    if (includeTerritoryCardsNotes2 && !string.IsNullOrWhiteSpace(_nwsDataObject.CongregationTerritory.CustomTerritoryNotes2))
                    {
                        document.ReplaceDocumentText("<CUSTOM2_HEADING>", _nwsDataObject.CongregationTerritory.CustomTerritoryNotes2);

                        if (!string.IsNullOrWhiteSpace(territory.CustomNotes2))
                        {
                            document.ReplaceDocumentText("<CUSTOM2_TEXT>", territory.CustomNotes2);
                        }
                        else
                        {
                            document.ReplaceDocumentText("<CUSTOM2_TEXT>", "");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(territoryCodeAndName))
                    {
                        document.ReplaceDocumentText("<MAP_NUMBER>", territoryCodeAndName);
                    }

                    // 0 means no area or category is set. An unset one clears its tag, so a
                    // later territory's area or category does not fill it.
                    if (territory.AreaID != 0)
                    {
                        document.ReplaceDocumentText("<AREA>", _nwsDataObject.GetTerritoryAreaName(territory.AreaID));
                    }
                    else
                    {
                        document.ReplaceDocumentText("<AREA>", "");
                    }

                    if (territory.CategoryID != 0)
                    {
                        document.ReplaceDocumentText("<CATEGORY>", _nwsDataObject.GetCategoryDisplayName(territory.CategoryID, 0));
                    }
                    else
                    {
                        document.ReplaceDocumentText("<CATEGORY>", "");
                    }

                    // The font size for added rows is chosen from the template path: a path
                    // containing "A5" gives 9, otherwise one containing "Small" gives 8, otherwise
                    // 11. A5 wins if both appear. The first row is not given this size and keeps
                    // the template's own formatting.
                    int fontSize = 11;
                    if (templateFilePath.Contains("A5"))
                    {
                        fontSize = 9;
                    }
                    else if (templateFilePath.Contains("Small"))
                    {
                        fontSize = 8;
                    }

                    // Takes the first table of this territory's section. Its cells are filled as 0
                    // address, 1 status, 2 date, 3 name, 4 phone and 5 notes. Cells 6 to 9 are
                    // only touched by the not-home removals below. theIndex stays 0 in individual
                    // mode.
                    Table table = document.Sections[theIndex].Tables[0] as Table;
                    // Counts the rows written for this territory. It restarts at 0 for each
                    // territory because each section has its own table.
                    int theRowIndex = 0;
                    // Addresses sort by suburb, then street, then the digits taken from the
                    // number. The apartments below sort the same way by their own number.
                    foreach (TerritoryAddress address in _nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == territory.ID).OrderBy(x => x.Suburb).ThenBy(x => x.Street).ThenBy(x => HelperMethods.GetNumbersFromString(x.Number, returnFirstNumberOnly: false)).ToList())
                    {
                        // An apartment building writes one row per apartment, each with the
                        // building's address plus the apartment number. The building's own status,
                        // date, name, phone and notes are not printed.
                        if (address.AddressType == (int)TerritoryAddressTypes.Apartment)
                        {
                            foreach (var apartment in _nwsDataObject.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == address.ID).OrderBy(x => HelperMethods.GetNumbersFromString(x.Number, returnFirstNumberOnly: false)))
                            {
                                // A filter of 0 keeps every status. Any other value is the status
                                // plus one, so a selection of 2 keeps only status 1.
                                if (selectedAddressStatusType == 0 || apartment.Status == selectedAddressStatusType - 1)
                                {
                                    var addressText = HelperMethods.FormatAddress(_nwsDataObject, address, apartment.Number, showCitySuburb, showPostalCode, showStateProvince, false, false, "");
                                    // ElementAtOrDefault gives the default value rather than
                                    // throwing when the status is past the end of the language
                                    // list.
                                    var statusText = _nwsDataObject.TerritoryAddressStatusTypesCongregationLanguage.ElementAtOrDefault(apartment.Status);
                                    var dateText = "";
                                    if (apartment.Date1.HasValue)
                                    {
                                        // The date uses the short date format and stays blank when
                                        // no date is set.
                                        dateText = apartment.Date1.Value.ToString(_nwsDataObject.Settings.ShortDateFormat);
                                    }

                                    // The template table's first row is filled in place, so it
                                    // keeps its formatting. Each later row is added with
                                    // AddRow(true), and its cells are written through new
                                    // paragraphs at fontSize. Reaching the new row by theRowIndex
                                    // relies on the template table holding exactly one row.
                                    if (theRowIndex == 0)
                                    {
                                        table.Rows[theRowIndex].Cells[0].Paragraphs[0].Text = addressText;
                                        table.Rows[theRowIndex].Cells[1].Paragraphs[0].Text = statusText;
                                        table.Rows[theRowIndex].Cells[2].Paragraphs[0].Text = dateText;
                                        table.Rows[theRowIndex].Cells[3].Paragraphs[0].Text = apartment.Name;
                                        table.Rows[theRowIndex].Cells[4].Paragraphs[0].Text = apartment.Phone;
                                        table.Rows[theRowIndex].Cells[5].Paragraphs[0].Text = apartment.Notes;
                                    }
                                    else
                                    {
                                        table.AddRow(true);
                                        table.Rows[theRowIndex].Cells[0].AddParagraph().AppendText(addressText).CharacterFormat.FontSize = fontSize;
                                        table.Rows[theRowIndex].Cells[1].AddParagraph().AppendText(statusText).CharacterFormat.FontSize = fontSize;
                                        table.Rows[theRowIndex].Cells[2].AddParagraph().AppendText(dateText).CharacterFormat.FontSize = fontSize;
                                        table.Rows[theRowIndex].Cells[3].AddParagraph().AppendText(apartment.Name).CharacterFormat.FontSize = fontSize;
                                        table.Rows[theRowIndex].Cells[4].AddParagraph().AppendText(apartment.Phone).CharacterFormat.FontSize = fontSize;
                                        table.Rows[theRowIndex].Cells[5].AddParagraph().AppendText(apartment.Notes).CharacterFormat.FontSize = fontSize;
                                    }
                                    theRowIndex++;
                                }
                            }
                        }
                        else
                        {
                            // A non-apartment address writes one row from its own fields with no
                            // apartment number, under the same status filter.
                            if (selectedAddressStatusType == 0 || address.Status == selectedAddressStatusType - 1)
                            {
                                var addressText = HelperMethods.FormatAddress(_nwsDataObject, address, "", showCitySuburb, showPostalCode, showStateProvince, false, false, "");
                                var statusText = _nwsDataObject.TerritoryAddressStatusTypesCongregationLanguage.ElementAtOrDefault(address.Status);
                                var dateText = "";
                                if (address.Date1.HasValue)
                                {
                                    dateText = address.Date1.Value.ToString(_nwsDataObject.Settings.ShortDateFormat);
                                }

                                if (theRowIndex == 0)
                                {
                                    table.Rows[theRowIndex].Cells[0].Paragraphs[0].Text = addressText;
                                    table.Rows[theRowIndex].Cells[1].Paragraphs[0].Text = statusText;
                                    table.Rows[theRowIndex].Cells[2].Paragraphs[0].Text = dateText;
                                    table.Rows[theRowIndex].Cells[3].Paragraphs[0].Text = address.Name;
                                    table.Rows[theRowIndex].Cells[4].Paragraphs[0].Text = address.Phone;
                                    table.Rows[theRowIndex].Cells[5].Paragraphs[0].Text = address.Notes;
                                }
                                else
                                {
                                    table.AddRow(true);
                                    table.Rows[theRowIndex].Cells[0].AddParagraph().AppendText(addressText).CharacterFormat.FontSize = fontSize;
                                    table.Rows[theRowIndex].Cells[1].AddParagraph().AppendText(statusText).CharacterFormat.FontSize = fontSize;
                                    table.Rows[theRowIndex].Cells[2].AddParagraph().AppendText(dateText).CharacterFormat.FontSize = fontSize;
                                    table.Rows[theRowIndex].Cells[3].AddParagraph().AppendText(address.Name).CharacterFormat.FontSize = fontSize;
                                    table.Rows[theRowIndex].Cells[4].AddParagraph().AppendText(address.Phone).CharacterFormat.FontSize = fontSize;
                                    table.Rows[theRowIndex].Cells[5].AddParagraph().AppendText(address.Notes).CharacterFormat.FontSize = fontSize;
                                }
                                theRowIndex++;
                            }
                        }
                    }

                    // Columns are removed from the highest index down, so each RemoveAt leaves the
                    // indexes still to be removed unchanged. Reordering these blocks would delete
                    // the wrong cells. Every row loses the same cells, including the first row,
                    // which keeps the template's text when no address matched.
                    if (!includeNotHomeAtHomeColumns)
                    {
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            table.Rows[i].Cells.RemoveAt(9);
                            table.Rows[i].Cells.RemoveAt(8);
                            table.Rows[i].Cells.RemoveAt(7);
                            table.Rows[i].Cells.RemoveAt(6);
                        }
                    }
                    else if (_nwsDataObject.CongregationTerritory.TerritoriesNotAtHomeAttempts < 3)
                    {
                        // With those columns included, the attempts setting trims cells 9, 8 and 7
                        // in turn. A setting of 2 removes cell 9, 1 removes 9 and 8, and 0 or less
                        // removes 9, 8 and 7. A setting of 3 or more skips this branch and keeps
                        // all four.
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            if (_nwsDataObject.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 2)
                            {
                                table.Rows[i].Cells.RemoveAt(9);
                            }
                            if (_nwsDataObject.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 1)
                            {
                                table.Rows[i].Cells.RemoveAt(8);
                            }
                            if (_nwsDataObject.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 0)
                            {
                                table.Rows[i].Cells.RemoveAt(7);
                            }
                        }
                    }

                    // Notes, phone and name go in falling index order, 5, 4 and 3, after the
                    // higher cells, for the same index reason.
                    if (!includeAddressNotes)
                    {
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            table.Rows[i].Cells.RemoveAt(5);
                        }
                    }
                    if (!showPhone)
                    {
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            table.Rows[i].Cells.RemoveAt(4);
                        }
                    }
                    if (!showName)
                    {
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            table.Rows[i].Cells.RemoveAt(3);
                        }
                    }

                    //If we don't want the address status and the date we need
                    if (!showAddressStatus)
                    {
                        // Status and date are removed together, the date at 2 before the status at
                        // 1.
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            table.Rows[i].Cells.RemoveAt(2);
                            table.Rows[i].Cells.RemoveAt(1);
                        }
                    }

                    // Only combined mode advances the section index, since individual mode always
                    // works on a freshly loaded single section.
                    if (!sendIndividually)
                    {
                        theIndex++;
                    }

                    // Individual mode cleans and saves this territory, then closes the document,
                    // before the next pass reloads the template into the same Document object.
                    if (sendIndividually)
                    {
                        //remove last table section and all the headings and clean text
                        RemoveHeadingsAndClean(document, includeTerritoryCardsNotes1, includeTerritoryCardsNotes2, showAddressStatus, includeAddressNotes, showName, showPhone, includeNotHomeAtHomeColumns);

                        //Save individual file
                        var territoryAssignment = _nwsDataObject.TerritoryAssignmentsList.OrderByDescending(x => x.DateAssigned).FirstOrDefault(x => x.TerritoryID == territory.ID);
                        // The latest assignment by DateAssigned decides the recipient. With no
                        // assignment, or no person found for it, nothing is saved for this
                        // territory and no ID is recorded, but the document is still closed.
                        if (territoryAssignment != null)
                        {
                            Person person = null;
                            // A publisher ID above 0 takes precedence. Otherwise the first
                            // overseer of the assigned field service group found in the persons
                            // list is used.
                            if (territoryAssignment.PublisherID > 0)
                            {
                                person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == territoryAssignment.PublisherID);
                            }
                            else if (territoryAssignment.FieldServiceGroupID > 0)
                            {
                                person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == territoryAssignment.FieldServiceGroupID && x.GroupResponsibility == GroupResponsibilities.Overseer);
                            }

                            if (person != null)
                            {
                                // The same person can be added more than once when several
                                // territories are assigned to them, each time with its own file.
                                personIDs.Add(person.ID.ToString());
                                // The name joins the person ID, display name, territory code and
                                // name, and the localized report title. It is cleaned by
                                // CleanFileName and given the extension for the chosen format, and
                                // outputFile is replaced by this path in the attachments folder.
                                var fileName = HelperMethods.CleanFileName(person.ID + "_" + person.DisplayName + " " + territoryCodeAndName + " " + _nwsDataObject.CongregationLanguageUI.TerritoryAddresses) + HelperMethods.GetAttachmentExtension(fileFormat);
                                outputFile = ProgramConstants.ATTACHMENTS_FOLDER + fileName;

                                // A fileFormat other than the four handled values saves nothing.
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
                                    // Every page is rendered and the pages are stacked in the one
                                    // image, so a longer list keeps its pages after the first.
                                    HelperMethods.SaveAllPagesAsPng(document, outputFile);
                                }
                            }
                        }
                        document.Close();
                    }
                }

                // In combined mode with an empty territory list the loop never runs, so the
                // unfilled template is cleaned and saved as it is.
                if (!sendIndividually)
                {
                    //remove last table section and all the headings and clean text
                    RemoveHeadingsAndClean(document, includeTerritoryCardsNotes1, includeTerritoryCardsNotes2, showAddressStatus, includeAddressNotes, showName, showPhone, includeNotHomeAtHomeColumns);

                    //Save it out.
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
                        // Every page is rendered and the pages are stacked in the one image, so
                        // each territory's addresses are in the file.
                        HelperMethods.SaveAllPagesAsPng(document, outputFile);
                    }
                    document.Close();
                }

                // Success is returned even when individual mode saved no file because no recipient
                // was found for any territory.
                return (true, personIDs);
            }
            catch (System.Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, personIDs);
            }
        }

        /// <summary>
        /// Trims each section's header table to the same columns as the body tables, then strips
        /// unfilled tags. It must get the same flags Save used, or the header and body columns will
        /// not line up.
        /// </summary>
        private void RemoveHeadingsAndClean(Document templateDocument, bool includeTerritoryCardsNotes1, bool includeTerritoryCardsNotes2, bool showAddressStatus, bool includeAddressNotes, bool showName, bool showPhone, bool includeNotHomeAtHomeColumns)
        {
            //Remove header row
            // In combined mode every territory's copy of the template is a section with its own
            // header, so each section's header row loses the same columns as its addresses table.
            foreach (Section section in templateDocument.Sections)
            {
                // The header's fifth child object is taken as the column-heading table, and only
                // its first row is trimmed. The indexes and the order of removal match those used
                // on the body rows.
                Table AddressesTable = section.HeadersFooters.Header.ChildObjects[4] as Table;
                if (!includeNotHomeAtHomeColumns)
                {
                    AddressesTable.Rows[0].Cells.RemoveAt(9);
                    AddressesTable.Rows[0].Cells.RemoveAt(8);
                    AddressesTable.Rows[0].Cells.RemoveAt(7);
                    AddressesTable.Rows[0].Cells.RemoveAt(6);
                }
                else if (_nwsDataObject.CongregationTerritory.TerritoriesNotAtHomeAttempts < 3)
                {
                    if (_nwsDataObject.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 2)
                    {
                        AddressesTable.Rows[0].Cells.RemoveAt(9);
                    }
                    if (_nwsDataObject.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 1)
                    {
                        AddressesTable.Rows[0].Cells.RemoveAt(8);
                    }
                    if (_nwsDataObject.CongregationTerritory.TerritoriesNotAtHomeAttempts <= 0)
                    {
                        AddressesTable.Rows[0].Cells.RemoveAt(7);
                    }
                }

                if (!includeAddressNotes)
                {
                    AddressesTable.Rows[0].Cells.RemoveAt(5);
                }
                if (!showPhone)
                {
                    AddressesTable.Rows[0].Cells.RemoveAt(4);
                }
                if (!showName)
                {
                    AddressesTable.Rows[0].Cells.RemoveAt(3);
                }

                //If we don't want the address status and the date we need
                if (!showAddressStatus)
                {
                    AddressesTable.Rows[0].Cells.RemoveAt(2);
                    AddressesTable.Rows[0].Cells.RemoveAt(1);
                }

                //If we don't want the notes and not doing any notes
                if (!includeTerritoryCardsNotes1 && !includeTerritoryCardsNotes2)
                {
                    // With neither notes option on, the header's third child object is removed.
                    // This runs after the table at index 4 has been trimmed, because removing
                    // index 2 shifts the later children down.
                    section.HeadersFooters.Header.ChildObjects.RemoveAt(2);
                }
            }

            //Remove extra fields
            Regex regex = new("<.*?>");
            // The lazy pattern matches from each < to the nearest >, so every tag left unfilled,
            // such as <CUSTOM1_HEADING> when notes are off, is deleted. Any other angle-bracketed
            // text in the document, including in address notes, is deleted with it.
            templateDocument.Replace(regex, "");
        }
    }
}
