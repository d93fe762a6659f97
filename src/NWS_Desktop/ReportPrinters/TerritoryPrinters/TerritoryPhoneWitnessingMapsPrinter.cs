/*
 * Produces phone-witnessing cards from a Word template, one per territory, listing each address's
 * suburb, phone number and name. In combined mode it appends a fresh copy of the template as a new
 * section for each territory and saves one file at the end. In individual mode it reloads the
 * template for each territory and saves a separate attachment named after the person the territory
 * was last assigned to. Placeholders are replaced document-wide, and any tags left over, such as
 * unused custom-note tags, are stripped with the tag regex just before saving. The method returns
 * a success flag together with the IDs of the people who received an attachment.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.ReportPrinters.TerritoryPrinters
{
    class TerritoryPhoneWitnessingMapsPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public TerritoryPhoneWitnessingMapsPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        // HTML tag pattern, used to remove excessive rows at the end of the last page of the document after saving
        private readonly Regex regex = new Regex(@"<.*?>");

        /// <summary>
        /// Returns the success flag and the person IDs, as strings, for which an attachment was
        /// saved. This list is only filled in individual mode.
        /// </summary>
        public (bool, List<string>) SaveSchedule(List<Territory> territories, bool includeTerritoryCardsNotes1, bool includeTerritoryCardsNotes2, bool sendIndividually, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            // Declared outside the try block so the IDs gathered before a failure are still
            // returned with false.
            List<string> publisherIDsWithAssignedTerritories = new List<string>();

            try
            {
                // Update waiting UI elements
                _nwsDataObject.WaitingProgressPercent = 0;
                double addProgressAmount = 100.0 / territories.Count();

                // Prepare document
                Document territoriesPhoneWitnessingMapsDocument = new Document();
                territoriesPhoneWitnessingMapsDocument = new Document();
                // This load serves the first territory in either mode.
                territoriesPhoneWitnessingMapsDocument.LoadFromFile(templateFilePath);

                int sectionIndex = 0;
                foreach (Territory territory in territories)
                {
                    // In individual mode, each territory after the first starts from a freshly
                    // loaded template, so sectionIndex stays 0. In combined mode,
                    // InsertTextFromFile appends the template as the next section.
                    if (sendIndividually && territory != territories.First())
                    {
                        territoriesPhoneWitnessingMapsDocument.LoadFromFile(templateFilePath);
                    }
                    else if (sectionIndex > 0)
                    {
                        // Append template
                        territoriesPhoneWitnessingMapsDocument.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                    }

                    string territoryCodeAndName = _nwsDataObject.GetTerritoryCodeAndName(territory.ID);

                    // Earlier sections already had their tags replaced, so each document-wide
                    // replacement only changes the newly added copy of the template.
                    HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<TELEPHONE_WITNESSING>", _nwsDataObject.CongregationLanguageUI.PhoneWitnessing);

                    HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<SUBURB>", _nwsDataObject.CongregationLanguageUI.CitySuburb);
                    HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<NUMBER>", _nwsDataObject.CongregationLanguageUI.Number);
                    HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
                    HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<NO_ANSWER>", _nwsDataObject.CongregationLanguageUI.NoAnswer);
                    HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<ANSWERED>", _nwsDataObject.CongregationLanguageUI.Answered);

                    HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));


                    // When a notes option is off, its tags stay in the document until the regex
                    // pass removes them before saving.
                    if (includeTerritoryCardsNotes1)
                    {
                        HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<CUSTOM1_HEADING>", _nwsDataObject.CongregationTerritory.CustomTerritoryNotes1);
                        HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<CUSTOM1_TEXT>", territory.CustomNotes1);
                    }

                    if (includeTerritoryCardsNotes2)
                    {
                        HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<CUSTOM2_HEADING>", _nwsDataObject.CongregationTerritory.CustomTerritoryNotes2);
                        HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<CUSTOM2_TEXT>", territory.CustomNotes2);
                    }

                    HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<MAP_NUMBER>", territoryCodeAndName);

                    // An AreaID of 0 clears the area tag, printing an empty
                    // area.
                    if (territory.AreaID != 0)
                    {
                        HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<AREA>", _nwsDataObject.GetTerritoryAreaName(territory.AreaID));
                    }
                    else
                    {
                        HelperMethods.ReplaceDocumentText(territoriesPhoneWitnessingMapsDocument, "<AREA>", "");
                    }

                    // Data table
                    Table territoryAddressesTable = territoriesPhoneWitnessingMapsDocument.Sections[sectionIndex].Tables[2] as Table;


                    // Remove notes table
                    if (!includeTerritoryCardsNotes1 && !includeTerritoryCardsNotes2)
                    {
                        // This removes the notes table when neither notes option is set. The
                        // address table was fetched by index before this removal, so it is
                        // unaffected when the table indexes shift.
                        territoriesPhoneWitnessingMapsDocument.Sections[sectionIndex].Tables.RemoveAt(1);
                    }

                    int territoryAddressesRowIndex = 1;
                    // Only addresses whose TerritoryID matches this territory are listed, in the
                    // list's own order.
                    IEnumerable<TerritoryAddress> territoryAddressesForThisTerritory = _nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == territory.ID);

                    foreach (TerritoryAddress territoryAddress in territoryAddressesForThisTerritory)
                    {
                        // The template's first data row is filled in place. Each further address
                        // adds a row and writes into new paragraphs.
                        if (territoryAddressesRowIndex == 1)
                        {
                            territoryAddressesTable.Rows[territoryAddressesRowIndex].Cells[0].Paragraphs[0].Text = territoryAddress.Suburb;
                            territoryAddressesTable.Rows[territoryAddressesRowIndex].Cells[1].Paragraphs[0].Text = territoryAddress.Phone;
                            territoryAddressesTable.Rows[territoryAddressesRowIndex].Cells[2].Paragraphs[0].Text = territoryAddress.Name;
                        }
                        else
                        {
                            territoryAddressesTable.AddRow();
                            territoryAddressesTable.Rows[territoryAddressesRowIndex].Cells[0].AddParagraph().Text = territoryAddress.Suburb;
                            territoryAddressesTable.Rows[territoryAddressesRowIndex].Cells[1].AddParagraph().Text = territoryAddress.Phone;
                            territoryAddressesTable.Rows[territoryAddressesRowIndex].Cells[2].AddParagraph().Text = territoryAddress.Name;
                        }

                        territoryAddressesRowIndex++;
                    }


                    // Next map
                    if (!sendIndividually)
                    {
                        sectionIndex++;
                    }


                    // Save and open
                    if (sendIndividually)
                    {
                        // Strips any remaining tags from this card before it is saved.
                        territoriesPhoneWitnessingMapsDocument.Replace(regex, "");

                        // Takes the most recent assignment of this territory by DateAssigned, or
                        // null if it has never been assigned.
                        TerritoryAssignment territoryAssignment = _nwsDataObject.TerritoryAssignmentsList.OrderByDescending(x => x.DateAssigned).Where(x => x.TerritoryID == territory.ID).FirstOrDefault();

                        if (territoryAssignment != null)
                        {
                            Person person = null;
                            // A publisher assignment goes to that person. A field service group
                            // assignment goes to the group's overseer.
                            if (territoryAssignment.PublisherID > 0)
                            {
                                person = _nwsDataObject.PersonsListHere.Where(x => x.ID == territoryAssignment.PublisherID).FirstOrDefault();
                            }
                            else if (territoryAssignment.FieldServiceGroupID > 0)
                            {
                                person = _nwsDataObject.PersonsListHere.Where(x => x.FieldServiceGroupID == territoryAssignment.FieldServiceGroupID && x.GroupResponsibility == GroupResponsibilities.Overseer).FirstOrDefault();
                            }

                            if (person != null)
                            {
                                // An ID is added once per saved card, so a person with several
                                // territories appears several times.
                                publisherIDsWithAssignedTerritories.Add(person.ID.ToString());

                                // Get attachment name
                                string signName = person.ID + "_" + person.DisplayName + " " + territoryCodeAndName + " " + _nwsDataObject.CongregationLanguageUI.PhoneWitnessing;
                                signName = HelperMethods.CleanFileName(signName);

                                // Save map as attachment
                                string attachmentFileName = signName + HelperMethods.GetAttachmentExtension(fileFormat);
                                // In individual mode the outputFile argument is replaced by a path
                                // in the attachments folder. A territory with no assignment or no
                                // matching person produces no file.
                                outputFile = ProgramConstants.ATTACHMENTS_FOLDER + attachmentFileName;

                                if (fileFormat == ReportFileFormats.Word)
                                {
                                    territoriesPhoneWitnessingMapsDocument.SaveToFile(outputFile, FileFormat.Docx);
                                }
                                else if (fileFormat == ReportFileFormats.PDF)
                                {
                                    territoriesPhoneWitnessingMapsDocument.SaveToFile(outputFile, FileFormat.PDF);
                                }
                                else if (fileFormat == ReportFileFormats.XPS)
                                {
                                    territoriesPhoneWitnessingMapsDocument.SaveToFile(outputFile, FileFormat.XPS);
                                }
                                else if (fileFormat == ReportFileFormats.Image)
                                {
                                    System.Drawing.Image image = territoriesPhoneWitnessingMapsDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                                    image.Save(outputFile, ImageFormat.Png);
                                }
                            }
                        }

                        // Closing here is always followed by a fresh load of the template for the
                        // next territory.
                        territoriesPhoneWitnessingMapsDocument.Close();
                    }
                }

                // Combined mode saves every section in one file. The image format renders only the
                // first page.
                if (!sendIndividually)
                {
                    territoriesPhoneWitnessingMapsDocument.Replace(regex, "");

                    if (fileFormat == ReportFileFormats.Word)
                    {
                        territoriesPhoneWitnessingMapsDocument.SaveToFile(outputFile, FileFormat.Docx);
                    }
                    else if (fileFormat == ReportFileFormats.PDF)
                    {
                        territoriesPhoneWitnessingMapsDocument.SaveToFile(outputFile, FileFormat.PDF);
                    }
                    else if (fileFormat == ReportFileFormats.XPS)
                    {
                        territoriesPhoneWitnessingMapsDocument.SaveToFile(outputFile, FileFormat.XPS);
                    }
                    else if (fileFormat == ReportFileFormats.Image)
                    {
                        System.Drawing.Image image = territoriesPhoneWitnessingMapsDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                        image.Save(outputFile, ImageFormat.Png);
                    }

                    territoriesPhoneWitnessingMapsDocument.Close();
                }

                return (true, publisherIDsWithAssignedTerritories);
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, publisherIDsWithAssignedTerritories);
            }
        }
    }
}
