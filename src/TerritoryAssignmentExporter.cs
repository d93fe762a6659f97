/*
 * Exports the territories currently out, meaning assigned and not yet completed, as one table per
 * field service group filled from a Word template. With documentPerGroup each group gets its own
 * document, saved under its overseer's attachments folder; otherwise every group's copy of the
 * template is appended to one document that is saved once at saveFilePath. Groups with no
 * territories out are skipped, and rows are ordered by when the territory was last worked, with
 * overdue dates shown in red. The result pairs a success flag with the IDs of the overseers of
 * every exported group.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using DocImageType = Spire.Doc.Documents.ImageType;
using TextRange = Spire.Doc.Fields.TextRange;

internal sealed class TerritoryAssignmentExporter(CongregationDataViewModel main)
{
    readonly CongregationDataViewModel mainWindow = main;

    /// <summary>
    /// Creates the notification list for the territory management module
    /// </summary>
    /// <returns>A tuple with a bool for success (true is success, false is failure) and a list of the group overseers' IDs.</returns>
    public (bool, List<int>) ExportTerritoryCards(bool documentPerGroup, NameFormat nameFormat, string filePath, string saveFilePath, ExportFormat fileTypeEnum)
    {
        // Filled across all groups and returned even when an exception ends the export, so the
        // caller still receives the overseers gathered before the failure.
        List<int> assignedPersonsIDs = [];

        try
        {
            mainWindow.WaitingProgressPercent = 0;

            Document document;

            // Choose document to open
            document = new Document();
            // A territory counts as out when DateAssigned is set and DateCompleted is not.
            List<TerritoryAssignment> assignedTerritories = [.. mainWindow.TerritoryAssignmentsList.Where(tag => tag.DateAssigned.HasValue && !tag.DateCompleted.HasValue)];

            if (assignedTerritories.Count == 0)
            {
                // Dispatcher.Invoke runs the modal dialog on the WPF UI thread and waits until it
                // closes; the export then returns failure without writing any file.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageDialog currentDialog = new("Message to inform user", string.Empty)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this
                    };

                    _ = currentDialog.ShowDialog();
                });

                return new(false, assignedPersonsIDs);
            }

            // These track where the current group's table lives: the first group, or every group
            // when documentPerGroup is set, loads a fresh template and uses section 0, while each
            // later group in combined mode appends the template and uses the next section index.
            bool firstMultiPage = true;
            int multiPageNumber = 0;

            foreach (FieldServiceGroup group in mainWindow.FieldServiceGroupsListWithUnassigned)
            {
                // A territory belongs to this group when its assigned publisher, matched through
                // MatchesPersonIDOrID, is in the group, or when it is assigned to the group
                // directly, so one territory can show up under two groups.
                List<TerritoryAssignment> assignedTerritoriesAssigned = [.. assignedTerritories.Where(tag => mainWindow.PersonsList.Any(a => a.MatchesPersonIDOrID(tag.AssignedPublisherID) && a.FieldServiceGroupID == group.ID) || tag.AssignedFieldServiceGroupID > 0 && tag.AssignedFieldServiceGroupID == group.ID)];

                if (assignedTerritoriesAssigned.Count == 0)
                {
                    continue;
                }
                // The first overseer found is the one used. A group with no overseer is still
                // written in combined mode, but in per-group mode its document is never saved.
                Person overseerPerson = mainWindow.PersonsList.FirstOrDefault(a => a.FieldServiceGroupID == group.ID && a.GroupResponsibility == GroupResponsibilities.Overseer);
                if (overseerPerson != null)
                {
                    assignedPersonsIDs.Add(overseerPerson.ID);
                }

                if (firstMultiPage || documentPerGroup)
                {
                    document = new Document();
                    document.LoadFromFile(filePath);
                    multiPageNumber = 0;
                    firstMultiPage = false;
                }
                else
                {
                    // multiPageNumber rises by one for each appended template, so
                    // Sections[multiPageNumber] reaches this group's table only if every insert
                    // adds exactly one section.
                    document.InsertTextFromFile(filePath, Spire.Doc.FileFormat.Docx);
                    multiPageNumber++;
                }

                // Replace text
                HelperMethods.ReplaceDocumentText(document, "[CongregationName]", mainWindow.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "[TerritoriesAssignedTitle]", mainWindow.CongregationLanguageUI.TerritoriesAssigned);
                HelperMethods.ReplaceDocumentText(document, "[FieldServiceGroup]", group.Name);
                HelperMethods.ReplaceDocumentText(document, "[Territory]", mainWindow.CongregationLanguageUI.Territory);
                HelperMethods.ReplaceDocumentText(document, "[Type]", mainWindow.CongregationLanguageUI.Type);
                HelperMethods.ReplaceDocumentText(document, "[Area]", mainWindow.CongregationLanguageUI.Area);
                HelperMethods.ReplaceDocumentText(document, "[AssignedTo]", mainWindow.CongregationLanguageUI.AssignedTo);
                HelperMethods.ReplaceDocumentText(document, "[DateAssigned]", mainWindow.CongregationLanguageUI.DateAssigned);
                HelperMethods.ReplaceDocumentText(document, "[Due]", mainWindow.CongregationLanguageUI.DueDate);
                HelperMethods.ReplaceDocumentText(document, "[Print]", mainWindow.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(mainWindow.Settings.DateFormat));
                TableRow staticRow;
                // In this group's section the table must have row 0 as the header and row 1 as the
                // first data row.
                Table table = document.Sections[multiPageNumber].Tables[1] as Table;

                // Add rows
                int currentRowToUpdate = 1;
                // Order assignments by the date the territory was last worked
                foreach (TerritoryAssignment tag in assignedTerritoriesAssigned.OrderBy(top => mainWindow.GetLatestTerritoryCompleteDateWithHistorical(top.TerritoryID)))
                {
                    // An assignment whose territory is not in TerritoriesList is skipped and uses
                    // no row.
                    Territory currentTerritory = mainWindow.TerritoriesList.FirstOrDefault(bjte => bjte.ID == tag.TerritoryID);
                    if (currentTerritory != null)
                    {
                        string territoryToPrint = mainWindow.GetDbTerritoryDisplayNumberById(tag.TerritoryID, null);
                        DateTime? dateLastWorked = mainWindow.GetLatestTerritoryCompleteDateWithHistorical(tag.TerritoryID);

                        string timeIn;
                        timeIn = string.Empty;

                        // The "assigned to" text comes from the publisher if one is set, otherwise
                        // from the group, otherwise from the public speaker congregation.
                        if (tag.AssignedPublisherID != 0)
                        {
                            timeIn = mainWindow.GetPersonLabel(tag.AssignedPublisherID, nameFormat, false);
                        }
                        else if (tag.AssignedFieldServiceGroupID != 0)
                        {
                            timeIn = mainWindow.GetFieldServiceGroupName(tag.AssignedFieldServiceGroupID);
                        }
                        else
                        {
                            timeIn = mainWindow.GetCongregationNameForAssignment(tag.AssignedPublicSpeakerCongregationID, null);
                        }

                        if (currentRowToUpdate == 1)
                        {
                            table.Rows[currentRowToUpdate].Cells[0].Paragraphs[0].Text = territoryToPrint;
                            // The type label is looked up by the enum's integer value in the
                            // localized list; a value outside the list gives null.
                            table.Rows[currentRowToUpdate].Cells[1].Paragraphs[0].Text = mainWindow.CongregationLanguageUI.TerritoryTypes.ElementAtOrDefault((int)currentTerritory.Type);
                            table.Rows[currentRowToUpdate].Cells[2].Paragraphs[0].Text = mainWindow.GetTerritoryAreaName(currentTerritory.AreaID);
                            table.Rows[currentRowToUpdate].Cells[3].Paragraphs[0].Text = timeIn;

                            // Without a last-worked date, both date cells are left as the template
                            // has them.
                            if (dateLastWorked != null)
                            {
                                table.Rows[currentRowToUpdate].Cells[4].Paragraphs[0].Text = dateLastWorked.Value.ToString(mainWindow.Settings.ShortDateFormat);
                                // The due date is the last-worked date plus the overdue period in
                                // months: worked 15 January with a period of 4 gives 15 May,
                                // printed in red from that day on.
                                DateTime dateOverdue = dateLastWorked.Value.Date.AddMonths(mainWindow.CongregationTerritory.TerritoriesOverduePeriod);
                                TextRange range = table.Rows[currentRowToUpdate].Cells[5].Paragraphs[0].AppendText(dateOverdue.ToString(mainWindow.Settings.ShortDateFormat));
                                if (DateTime.Now.Date >= dateOverdue)
                                {
                                    range.CharacterFormat.TextColor = Color.Red;
                                }
                            }
                        }
                        else
                        {
                            // Appended rows get new paragraphs with every cell centered, unlike
                            // the template row, which keeps its own alignment.
                            staticRow = table.AddRow(true);
                            Paragraph para0 = table.Rows[currentRowToUpdate].Cells[0].AddParagraph();
                            para0.Format.HorizontalAlignment = HorizontalAlignment.Center;
                            _ = para0.AppendText(territoryToPrint);

                            Paragraph para1 = table.Rows[currentRowToUpdate].Cells[1].AddParagraph();
                            para1.Format.HorizontalAlignment = HorizontalAlignment.Center;
                            _ = para1.AppendText(mainWindow.CongregationLanguageUI.TerritoryTypes.ElementAtOrDefault((int)currentTerritory.Type));

                            Paragraph para2 = table.Rows[currentRowToUpdate].Cells[2].AddParagraph();
                            para2.Format.HorizontalAlignment = HorizontalAlignment.Center;
                            _ = para2.AppendText(mainWindow.GetTerritoryAreaName(currentTerritory.AreaID));

                            Paragraph para3 = table.Rows[currentRowToUpdate].Cells[3].AddParagraph();
                            para3.Format.HorizontalAlignment = HorizontalAlignment.Center;
                            _ = para3.AppendText(timeIn);

                            Paragraph para4 = table.Rows[currentRowToUpdate].Cells[4].AddParagraph();
                            para4.Format.HorizontalAlignment = HorizontalAlignment.Center;
                            // In an appended row with no last-worked date, cell 5 gets no
                            // paragraph at all.
                            if (dateLastWorked != null)
                            {
                                _ = para4.AppendText(dateLastWorked.Value.ToString(mainWindow.Settings.ShortDateFormat));
                                DateTime dateOverdue = dateLastWorked.Value.Date.AddMonths(mainWindow.CongregationTerritory.TerritoriesOverduePeriod);

                                Paragraph para5 = table.Rows[currentRowToUpdate].Cells[5].AddParagraph();
                                para5.Format.HorizontalAlignment = HorizontalAlignment.Center;
                                TextRange range = para5.AppendText(dateOverdue.ToString(mainWindow.Settings.ShortDateFormat));
                                if (DateTime.Now.Date >= dateOverdue)
                                {
                                    range.CharacterFormat.TextColor = Color.Red;
                                }
                            }
                        }
                        currentRowToUpdate++;
                    }
                }

                // Save Document
                if (documentPerGroup)
                {
                    if (overseerPerson != null)
                    {
                        // The path is the attachments folder, the overseer's ID, a backslash, then
                        // the group name, the localized label and the extension for the chosen
                        // format.
                        string saveFilePathCurrentRoundTwo = ProgramConstants.ATTACHMENTS_FOLDER + overseerPerson.ID.ToString() + "\\" + group.Name + " " + mainWindow.CongregationLanguageUI.NWPAppPersons + HelperMethods.GetAttachmentExtension(fileTypeEnum);

                        switch (fileTypeEnum)
                        {
                            case ExportFormat.Word:
                                document.SaveToFile(saveFilePathCurrentRoundTwo, Spire.Doc.FileFormat.Docx);
                                break;

                            case ExportFormat.PDF:
                                document.SaveToFile(saveFilePathCurrentRoundTwo, Spire.Doc.FileFormat.PDF);
                                break;

                            case ExportFormat.Html:
                                document.SaveToFile(saveFilePathCurrentRoundTwo, Spire.Doc.FileFormat.Html);
                                break;

                            case ExportFormat.Image:
                                System.Drawing.Image image = document.SaveToImages(0, DocImageType.Bitmap);
                                image.Save(saveFilePathCurrentRoundTwo, ImageFormat.Png);
                                break;

                            default:
                                break;
                        }
                    }
                    // The per-group document is closed whether or not it was saved, and the next
                    // group loads a fresh template.
                    document.Close();
                }
            }

            // Combined mode saves once after the loop. If every group was skipped, the document is
            // still the empty one created before the loop, and that empty document is what gets
            // saved.
            if (documentPerGroup is false)
            {
                // Save Document
                switch (fileTypeEnum)
                {
                    case ExportFormat.Word:
                        document.SaveToFile(saveFilePath, Spire.Doc.FileFormat.Docx);
                        break;

                    case ExportFormat.PDF:
                        document.SaveToFile(saveFilePath, Spire.Doc.FileFormat.PDF);
                        break;

                    case ExportFormat.Html:
                        document.SaveToFile(saveFilePath, Spire.Doc.FileFormat.Html);
                        break;

                    case ExportFormat.Image:
                        System.Drawing.Image image = document.SaveToImages(0, DocImageType.Bitmap);
                        image.Save(saveFilePath, ImageFormat.Png);
                        break;

                    default:
                        break;
                }
                document.Close();
            }

            // Success is reported even when per-group mode saved nothing because no exported group
            // had an overseer.
            return new(true, assignedPersonsIDs);  // Code ran successfully.
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, mainWindow.ProgramUI);

            return new(false, assignedPersonsIDs);
        }
    }
}
