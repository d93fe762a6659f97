/*
 * Fills a Word template with UI language strings, territory data and address rows, producing
 * either one combined document or one file per assigned person. ExportTerritoryCards loads the
 * template into a single Spire.Doc Document. For each territory it either appends another copy of
 * the template (combined) or reloads it (one per page), replaces the <<...>> placeholders and
 * writes the territory's addresses into a table. In per-page mode each card is saved at once under
 * ATTACHMENTS_FOLDER for its latest assignee; in combined mode every card is saved together to
 * outFilePath after the loop. The caller gets a success flag and the IDs of persons who received a
 * file.
 */
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using static NWS_Desktop.UI_Objects.ProgramConstants;
using Spire.Doc.Documents;
using System.Drawing.Imaging;
using System.Drawing;

//This class print the territory cards
internal sealed class TerritoryCardExporter2(CongregationDataViewModel m)
{
    /// <summary>
    /// Source of the language strings, settings, territory, address, assignment and person lists
    /// used to fill each card.
    /// </summary>
    private readonly CongregationDataViewModel _main = m;

    /// <summary>
    /// Template marker text that is replaced with an empty string right before every save.
    /// </summary>
    private readonly Regex _imageReg = new(@"<#I#>");

    /// <summary>
    /// The returned list can hold one ID several times when a person is the latest assignee of
    /// several territories. If an exception is thrown, the flag is false and the list holds the IDs
    /// gathered up to that point. An ExportFormat other than the four handled below saves nothing.
    /// </summary>
    public (bool, List<int>) ExportTerritoryCards(List<Territory> territories, bool includeCustomNotes1, bool includeCustomNotes2, bool onePerPage, string inFilePath, string outFilePath, ExportFormat docAttachmentExportType)
    {
        var assignedList = new List<int>();
        try
        {
            _main.WaitingProgressPercent = 0;
            // With an empty list this is a double division by zero, which gives infinity rather
            // than throwing.
            var progressStep = 100d / territories.Count();

            var doc = new Document();
            doc.LoadFromFile(inFilePath);
            // Index of the section holding the current card: it stays 0 in per-page mode, because
            // each card is a fresh load, and counts appended copies in combined mode.
            var si = 0;

            // print template card for each territory
            foreach (var territory in territories)
            {
                // The first territory uses the load above; each later one reloads the template
                // into the same Document, which was closed after the previous card.
                if (onePerPage && territory != territories.First())
                {
                    doc.LoadFromFile(inFilePath);
                }
                else if (si > 0)
                {
                    // Appends another template copy as a new section; the earlier sections'
                    // placeholders are already replaced, so the document-wide replacements below
                    // only hit this copy.
                    doc.InsertTextFromFile(inFilePath, FileFormat.Docx);
                }

                // replace the template language
                HelperMethods.ReplaceDocumentText(doc, "<<T_SHEET>>", _main.CongregationLanguageUI.PhoneWitnessing);
                HelperMethods.ReplaceDocumentText(doc, "<<T_CITY>>", _main.CongregationLanguageUI.CitySuburb);
                HelperMethods.ReplaceDocumentText(doc, "<<T_NR>>", _main.CongregationLanguageUI.Number);
                HelperMethods.ReplaceDocumentText(doc, "<<T_NAME>>", _main.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(doc, "<<T_NOANS>>", _main.CongregationLanguageUI.NoAnswer);
                HelperMethods.ReplaceDocumentText(doc, "<<T_ANS>>", _main.CongregationLanguageUI.Answered);
                // The print stamp uses the current local time in the date format from the
                // settings.
                HelperMethods.ReplaceDocumentText(doc, "<<T_PRINT>>", _main.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(_main.Settings.DateFormat));

                if (includeCustomNotes1)
                {
                    HelperMethods.ReplaceDocumentText(doc, "<<T_CN1>>", _main.CongregationTerritory.CustomTerritoryNotes1);
                    HelperMethods.ReplaceDocumentText(doc, "<<T_CN1A>>", territory.CustomNotes1);
                }

                if (includeCustomNotes2)
                {
                    HelperMethods.ReplaceDocumentText(doc, "<<T_CN2>>", _main.CongregationTerritory.CustomTerritoryNotes2);
                    HelperMethods.ReplaceDocumentText(doc, "<<T_CN2A>>", territory.CustomNotes2);
                }

                //replace the territory number or name
                var docTerritoryID = _main.GetDbTerritoryDisplayNumberById(territory.ID);
                HelperMethods.ReplaceDocumentText(doc, "<<T_HO>>", docTerritoryID);
                // AreaID 0 means no area, and then <<T_AREA>> is cleared, so in combined mode a
                // later territory's area never lands on this card.
                if (territory.AreaID != 0)
                {
                    HelperMethods.ReplaceDocumentText(doc, "<<T_AREA>>", _main.GetTerritoryAreaName(territory.AreaID));
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(doc, "<<T_AREA>>", string.Empty);
                }

                // fill the table with the addresses
                var tab = doc.Sections[si].Tables[2] as Spire.Doc.Table;
                if (!includeCustomNotes1 && !includeCustomNotes2)
                {
                    // With neither set of custom notes wanted, the table at index 1 is dropped
                    // from this card's section.
                    doc.Sections[si].Tables.RemoveAt(1);
                }
                // Writing starts at row 1, so row 0 of the table is never written; for three
                // addresses, row 1 is filled in place and rows 2 and 3 are appended.
                var i = 1;
                foreach (var tadd in _main.TerritoryAddressesList.Where(a => a.TerritoryID == territory.ID))
                {
                    // Row 1 already exists in the template, so its existing first paragraphs get
                    // the text.
                    if (i == 1)
                    {
                        // first row
                        tab.Rows[i].Cells[0].Paragraphs[0].Text = tadd.Suburb;
                        tab.Rows[i].Cells[1].Paragraphs[0].Text = tadd.Phone;
                        tab.Rows[i].Cells[2].Paragraphs[0].Text = tadd.Name;              
                    }
                    else
                    {
                        // Each later address needs a new row, whose cells get a new paragraph for
                        // the text.
                        tab.AddRow();
                        tab.Rows[i].Cells[0].AddParagraph().Text = tadd.Suburb;
                        tab.Rows[i].Cells[1].AddParagraph().Text = tadd.Phone;
                        tab.Rows[i].Cells[2].AddParagraph().Text = tadd.Name;
                    }
                    i++;
                }

                // In combined mode the next card lands in the next appended section.
                if (!onePerPage)
                {
                    si++;
                }

                if (onePerPage)
                {
                    doc.Replace(_imageReg, string.Empty);

                    //get the last publisher to receive the territory, check for the last fieldservicegroup overseer to get the territory
                    var territoryAssignmentPersonThisPrint = _main.TerritoryAssignmentsList.OrderByDescending(a => a.DateAssigned).FirstOrDefault(a => a.TerritoryID == territory.ID);

                    if (territoryAssignmentPersonThisPrint != null)
                    {
                        Person? publisherAssignedThisPrint = null;
                        // A publisher ID takes precedence; only without one is the overseer of the
                        // assigned field service group looked up.
                        if (territoryAssignmentPersonThisPrint.AssignedPublisherID > 0)
                        {
                            publisherAssignedThisPrint =
                                _main.PersonsListHere.FirstOrDefault(a =>
                                    a.MatchesPersonIDOrID(
                                        territoryAssignmentPersonThisPrint.AssignedPublisherID));
                        }
                        else if (territoryAssignmentPersonThisPrint.AssignedFieldServiceGroupID > 0)
                        {
                            publisherAssignedThisPrint =
                                _main.PersonsListHere.FirstOrDefault(a =>
                                    a.FieldServiceGroupID ==
                                    territoryAssignmentPersonThisPrint.AssignedFieldServiceGroupID &&
                                    a.GroupResponsibility == GroupResponsibilities.Overseer);
                        }

                        // With no assignment or no matching person, no file is written and no ID
                        // is recorded for this territory.
                        if (publisherAssignedThisPrint != null)
                        {
                            assignedList.Add(publisherAssignedThisPrint.ID);

                            //save the file as the correct person publisher id to the OutputFolder with the new destination name to add as an attachment later on
                            var fileName = HelperMethods.CleanFileName(publisherAssignedThisPrint.ID + " - " + publisherAssignedThisPrint.DisplayName + ": " + docTerritoryID + ": " + _main.CongregationLanguageUI.PhoneWitnessing) + HelperMethods.GetAttachmentExtension(docAttachmentExportType);
                            // The parameter is overwritten here, so in per-page mode the caller's
                            // outFilePath is never used.
                            outFilePath = ATTACHMENTS_FOLDER + fileName;
                            if (docAttachmentExportType == ExportFormat.Word)
                            {
                                doc.SaveToFile(outFilePath, FileFormat.Docx);
                            }
                            else if (docAttachmentExportType == ExportFormat.PDF)
                            {
                                doc.SaveToFile(outFilePath, FileFormat.PDF);
                            }
                            else if (docAttachmentExportType == ExportFormat.Html)
                            {
                                doc.SaveToFile(outFilePath, FileFormat.Html);
                            }
                            else if (docAttachmentExportType == ExportFormat.Image)
                            {
                                // Only page 0 is rendered and stored as a PNG, so any further
                                // pages of the card are not in the image.
                                var img = doc.SaveToImages(0, ImageType.Metafile);
                                img.Save(outFilePath, ImageFormat.Png);
                            }
                        }
                    }
                    // Closed after every card, saved or not, before the next iteration reloads the
                    // template.
                    doc.Close();
                }
            }

            if (!onePerPage)
            {
                // All sections are saved together once the loop has filled them.
                doc.Replace(_imageReg, string.Empty);

                if (docAttachmentExportType == ExportFormat.Word)
                {
                    doc.SaveToFile(outFilePath, FileFormat.Docx);
                }
                else if (docAttachmentExportType == ExportFormat.PDF)
                {
                    doc.SaveToFile(outFilePath, FileFormat.PDF);
                }
                else if (docAttachmentExportType == ExportFormat.Html)
                {
                    doc.SaveToFile(outFilePath, FileFormat.Html);
                }
                else if (docAttachmentExportType == ExportFormat.Image)
                {
                    // As in per-page mode, only the first page of the combined document becomes
                    // the image.
                    var img = doc.SaveToImages(0, ImageType.Metafile);
                    img.Save(outFilePath, ImageFormat.Png);
                }
                doc.Close();
            }
            return (true, assignedList);
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, _main.ProgramUI);
            // The exception is shown through the program UI instead of being rethrown.
            return (false, assignedList);
        }
    }
}
