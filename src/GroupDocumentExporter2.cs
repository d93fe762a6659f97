/*
 * Fills a Word template with a table of people, their app PINs, delegates and device status, and
 * saves the result as Word, PDF, XPS or an image. ExportGroupDocument loops over either one
 * pseudo-group or every field service group from the view model. For each group that has people,
 * it loads a fresh copy of the template or appends another copy to the current document. It then
 * replaces the placeholder texts and writes one table row per person. It returns whether the
 * export finished without an exception, plus the IDs of the group overseers that were attached.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using FileFormat = Spire.Doc.FileFormat;
using HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment;

internal sealed class GroupDocumentExporter2
{
    /// <summary>
    /// Shared view model that supplies the congregation data, settings, language texts and person
    /// and device lists read here; it also receives the progress value that is written during the
    /// export.
    /// </summary>
    private readonly CongregationDataViewModel MainWindowVM;

    public GroupDocumentExporter2(CongregationDataViewModel mw)
    {
        MainWindowVM = mw;
    }

    /// <summary>
    /// Returns a success flag and the overseer IDs collected so far. With Split set, one file per
    /// group is written to the attachments folder and newFilePath is overwritten. Otherwise
    /// everything is written once, after the loop, to the given newFilePath.
    /// </summary>
    public (bool, List<int>) ExportGroupDocument(List<Person> pers, string GroupName, bool withGroups, bool Split, NameFormat ft, string fileLocation,
        string newFilePath, ExportFormat Format)
    {
        var AttachedDelegateIDs = new List<int>();
        try
        {
            MainWindowVM.WaitingProgressPercent = 0;
            // Each exported person adds this share to the progress value, so 4 people give steps
            // of 25. When pers is empty, the double division gives Infinity rather than throwing.
            var progressStep = 100.0 / pers.Count();
            var newFile = new Document();

            // Without groups, this single entry carries GroupName into the group-name placeholder,
            // and its ID is never compared with anyone.
            var typesList = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -100, Name = GroupName } };

            if (withGroups)
            {
                typesList = MainWindowVM.FieldServiceGroupsListWithUnassigned;
            }
            bool firstFile = true;
            // Index of the document section that belongs to the current group's copy of the
            // template.
            int usedFileIndex = 0;
            foreach (var type in typesList)
            {
                var fgPersons = new List<Person>();
                Person serviceOverseer = null;
                if (withGroups)
                {
                    // The overseer is looked up in PersonsListHere rather than in pers, so a
                    // group's overseer is found even when that person was not selected for export.
                    // An overseer is returned to the caller only when the group has rows.
                    serviceOverseer = MainWindowVM.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == type.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);
                    if (serviceOverseer != null && pers.Any(x => x.FieldServiceGroupID == type.ID)) { AttachedDelegateIDs.Add(serviceOverseer.ID); }
                    fgPersons = pers.Where(x => x.FieldServiceGroupID == type.ID).OrderBy(x => x.FullNameReverse).ToList();
                }
                else
                {
                    // All selected people go into the one table in their given order; only the
                    // grouped path sorts by FullNameReverse.
                    fgPersons = pers;
                }

                if (fgPersons.Count != 0)
                {
                    // A group with no people is skipped entirely, so it neither starts a document
                    // nor uses up the first-file slot.
                    if (firstFile || Split == true)
                    {
                        newFile = new Document();
                        newFile.LoadFromFile(fileLocation);
                        usedFileIndex = 0;
                        firstFile = false;
                    }
                    else
                    {
                        // Appending the template again relies on each copy adding exactly one
                        // section, so usedFileIndex matches the new section.
                        // Sections[usedFileIndex] below would point at the wrong place otherwise.
                        newFile.InsertTextFromFile(fileLocation, FileFormat.Docx);
                        usedFileIndex++;
                    }
                    // Replacements run over the whole document after each load or append. Earlier
                    // copies no longer contain the placeholders, so only the newly appended copy
                    // receives this group's name.
                    newFile.ReplaceDocumentText(ProgramLanguageUI.CongregationName, MainWindowVM.Congregation.Name);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.NWPAppPersons, MainWindowVM.CongregationLanguageUI.NWPAppPersons);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.CongregationInfo, MainWindowVM.CongregationLanguageUI.Congregation + MainWindowVM.CongregationLanguageUI.SPACECHAR + MainWindowVM.CongregationLanguageUI.ID);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.CongregationID, MainWindowVM.Congregation.ID);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.CongregationPin, MainWindowVM.CongregationLanguageUI.CongregationPIN);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.CongregationPinNumber, MainWindowVM.Settings.CongregationPIN);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.FieldServiceGroupName, type.Name);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.LastName, MainWindowVM.CongregationLanguageUI.LastName);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.FirstName, MainWindowVM.CongregationLanguageUI.FirstName);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.PersonPin, MainWindowVM.CongregationLanguageUI.PIN);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.PersonDelegate, MainWindowVM.CongregationLanguageUI.DelegateText);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.PersonDevices, MainWindowVM.CongregationLanguageUI.Devices);
                    newFile.ReplaceDocumentText(ProgramLanguageUI.PrintedDate, MainWindowVM.CongregationLanguageUI.Printed + ProgramConstants.MINUSCHAR + DateTime.Now.ToString(MainWindowVM.Settings.DateFormat));

                    // The person table is taken to be the third table of the section (index 2),
                    // with a header in row 0 and one prepared data row at index 1.
                    var table = newFile.Sections[usedFileIndex].Tables[2] as Table;
                    int tableIndex = 1;
                    foreach (var p in fgPersons)
                    {
                        MainWindowVM.WaitingProgressPercent = MainWindowVM.WaitingProgressPercent + progressStep;
                        string servOver = string.Empty;
                        string notConnected = MainWindowVM.CongregationLanguageUI.NotConnected;
                        int devicesCount = 0;
                        bool upToDate = true;
                        // A person with a delegate gets the delegate's name and skips device
                        // counting. The device column then keeps the not-connected text.
                        if (p.DelegateID > 0)
                        {
                            var del = MainWindowVM.PersonsList.FirstOrDefault(x => x.MatchesPersonIDOrID(p.DelegateID) && p.CongregationID == MainWindowVM.Congregation.ID);
                            if (del != null)
                            {
                                servOver = del.DisplayName;
                            }
                        }
                        else
                        {
                            foreach (var d in MainWindowVM.Devices.Where(x => p.MatchesPersonIDOrID(x.PersonID)))
                            {
                                devicesCount++;
                                // Only the major and minor components of the version are compared,
                                // so "2.4.1" against a latest "2.4.7" counts as up to date. A missing
                                // version, or one shorter than three characters, marks the person
                                // as out of date.
                                if (string.IsNullOrWhiteSpace(d.Version) || d.Version.Length < 3 || (HelperMethods.MajorMinorVersion(d.Version) != HelperMethods.MajorMinorVersion(MainWindowVM.Settings.LatestAppVersion)))
                                {
                                    upToDate = false;
                                }
                            }
                        }
                        // For example, two devices with matching major and minor versions produce
                        // the count 2, then L_CHR_SEM, then LatestAppVersion, then
                        // CLOSEPARENTHESESCHAR. A single outdated device switches the whole text
                        // to OldAppVersion.
                        if (devicesCount > 0)
                        {
                            if (upToDate)
                            {
                                notConnected = devicesCount.ToString() + ProgramConstants.L_CHR_SEM + MainWindowVM.Settings.LatestAppVersion + ProgramConstants.CLOSEPARENTHESESCHAR;
                            }
                            else
                            {
                                notConnected = devicesCount.ToString() + ProgramConstants.L_CHR_SEM + MainWindowVM.CongregationLanguageUI.OldAppVersion + ProgramConstants.CLOSEPARENTHESESCHAR;
                            }
                        }

                        // The first person fills the row already present in the template by
                        // overwriting its existing first paragraphs; later people need a new row.
                        if (tableIndex == 1)
                        {
                            table.Rows[tableIndex].Cells[0].Paragraphs[0].Text = p.LastName;
                            table.Rows[tableIndex].Cells[1].Paragraphs[0].Text = p.FirstName;
                            string pinString = p.AppPIN.ToString();
                            // PINs longer than four characters get WHITESPACECHAR inserted after
                            // the fourth one; for example, 12345678 becomes "1234", the separator,
                            // then "5678".
                            if (pinString.Length > 4)
                            {
                                pinString = pinString.Insert(4, ProgramConstants.WHITESPACECHAR);
                            }
                            // A person not found in the app person list shows the NA text instead
                            // of a PIN, whatever AppPIN holds.
                            if (!MainWindowVM.PersonsListApp.Any(x => p.MatchesPersonIDOrID(x.ID)))
                            {
                                pinString = MainWindowVM.CongregationLanguageUI.NA;
                            }
                            table.Rows[tableIndex].Cells[2].Paragraphs[0].Text = pinString;
                            table.Rows[tableIndex].Cells[3].Paragraphs[0].Text = servOver;
                            table.Rows[tableIndex].Cells[4].Paragraphs[0].Text = notConnected;
                        }
                        else
                        {
                            // The new row's cells receive new paragraphs with left alignment,
                            // rather than having text set on an existing paragraph as in the first
                            // row.
                            table.AddRow(true);
                            Spire.Doc.Documents.Paragraph lastRowNameParagraph = table.Rows[tableIndex].Cells[0].AddParagraph();
                            lastRowNameParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            lastRowNameParagraph.Text = p.LastName;

                            Spire.Doc.Documents.Paragraph lastRowDescriptionParagraph = table.Rows[tableIndex].Cells[1].AddParagraph();
                            lastRowDescriptionParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            lastRowDescriptionParagraph.Text = p.FirstName;

                            string pinString = p.AppPIN.ToString();
                            if (pinString.Length > 4)
                            {
                                pinString = pinString.Insert(4, ProgramConstants.WHITESPACECHAR);
                            }
                            if (!MainWindowVM.PersonsListApp.Any(x => p.MatchesPersonIDOrID(x.ID)))
                            {
                                pinString = MainWindowVM.CongregationLanguageUI.NA;
                            }
                            Spire.Doc.Documents.Paragraph lastRowValueParagraph = table.Rows[tableIndex].Cells[2].AddParagraph();
                            lastRowValueParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            lastRowValueParagraph.Text = pinString;

                            Spire.Doc.Documents.Paragraph lastRowValueParagraph2 = table.Rows[tableIndex].Cells[3].AddParagraph();
                            lastRowValueParagraph2.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            lastRowValueParagraph2.Text = servOver;

                            Spire.Doc.Documents.Paragraph lastRowValueParagraph3 = table.Rows[tableIndex].Cells[4].AddParagraph();
                            lastRowValueParagraph3.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            lastRowValueParagraph3.Text = notConnected;
                        }
                        tableIndex++;
                    }
                    if (Split)
                    {
                        // In split mode a group's document is saved only when that group has an
                        // overseer. The file name begins with the overseer ID and the group name,
                        // passed through CleanFileName.
                        if (serviceOverseer != null)
                        {
                            string safeName = HelperMethods.CleanFileName(serviceOverseer.ID.ToString() + ProgramConstants.UNDERSCORECHAR + type.Name);
                            newFilePath = ProgramConstants.ATTACHMENTS_FOLDER + safeName + ProgramConstants.MINUSCHAR + MainWindowVM.CongregationLanguageUI.NWPAppPersons + HelperMethods.GetAttachmentExtension(Format);
                            if (Format == ExportFormat.Word)
                            {
                                newFile.SaveToFile(newFilePath, FileFormat.Docx);
                            }
                            else if (Format == ExportFormat.PDF)
                            {
                                newFile.SaveToFile(newFilePath, FileFormat.PDF);
                            }
                            else if (Format == ExportFormat.XPS)
                            {
                                newFile.SaveToFile(newFilePath, FileFormat.XPS);
                            }
                            else if (Format == ExportFormat.JPEG)
                            {
                                // For the JPEG format only page 0 is rendered, and it is written
                                // with the PNG image format.
                                var SaveImage = newFile.SaveToImages(0, ImageType.Bitmap);
                                SaveImage.Save(newFilePath, System.Drawing.Imaging.ImageFormat.Png);
                            }
                        }
                        // The document is closed after each group in split mode, because the next
                        // group starts again from a freshly loaded template.
                        newFile.Close();
                    }
                }

            }
            // In combined mode one save covers all groups. A Format that matches none of the
            // branches saves nothing, yet the method still reports success.
            if (!Split)
            {
                if (Format == ExportFormat.Word)
                {
                    newFile.SaveToFile(newFilePath, FileFormat.Docx);
                }
                else if (Format == ExportFormat.PDF)
                {
                    newFile.SaveToFile(newFilePath, FileFormat.PDF);
                }
                else if (Format == ExportFormat.XPS)
                {
                    newFile.SaveToFile(newFilePath, FileFormat.XPS);
                }
                else if (Format == ExportFormat.JPEG)
                {
                    var SaveImage = newFile.SaveToImages(0, ImageType.Bitmap);
                    SaveImage.Save(newFilePath, System.Drawing.Imaging.ImageFormat.Png);
                }
                newFile.Close();
            }

            return (true, AttachedDelegateIDs);
        }
        catch (Exception ex)
        {
            // Any failure, including a missing template table or row, is reported to the UI, and
            // the IDs gathered before the failure are still returned.
            HelperMethods.ReportException(ex, MainWindowVM.ProgramUI);
            return (false, AttachedDelegateIDs);
        }
    }
}
