/*
 * Fills a Word template once per field service group with localized headings, the group name and
 * the group's active and inactive members. It then saves either one combined document or one
 * attachment file per group overseer. The single public method walks the groups in order, advances
 * the owner's progress percentage and gathers overseer IDs for reminders. In combined mode it
 * keeps appending to one Spire.Doc Document. All groups, persons, strings and settings come from
 * the owner view model, which must be non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using Spire.Doc;
using Image = System.Drawing.Image;
using NWS_Desktop.UI_Objects.Enums;

#pragma warning disable ECS1, CA1416

#nullable enable

internal sealed class FieldServiceReportGenerator
{
    private readonly CongregationDataViewModel? _thisMainWindow;
    public FieldServiceReportGenerator(CongregationDataViewModel? owner)
    {
        _thisMainWindow = owner;
    }

    /// <summary>
    /// Returns success plus each overseer ID found, gathered in both modes; after an exception the
    /// list holds only the IDs reached before it. outputPath is used only when separateFiles is
    /// false; per-group files go to the attachments folder instead.
    /// </summary>
    public (bool, List<int>) GenerateGroupReports(SelectableItem2 reportItem, bool separateFiles, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        List<int> remindersIds = new();

        try
        {
            // Fewer than two entries in the group list stops generation with a message.
            // Dispatcher.Invoke shows the dialog on the UI thread even when this method runs on a
            // worker thread.
            if (_thisMainWindow!.FieldServiceGroupsListWithUnassigned.Count < 2)
            {
                Application.Current.Dispatcher.Invoke(() => { new PublicSpeakerSharing.MessageDialog(_thisMainWindow.ProgramUI!.NoGroupsMessage, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
                return (false, remindersIds);
            }

            _thisMainWindow.WaitingProgressPercent = 0;
            int count = 0;
            // Each group adds an equal share, e.g. four groups add 25 each and the bar ends at
            // 100.
            double incrementPerc = 100.0 / _thisMainWindow.FieldServiceGroupsListWithUnassigned.Count();
            IEnumerable<Person> personsList;
            Document document = new();
            Section section;
            Spire.Doc.Table table;
            int newD, j;
            DateTime reportDate = reportItem.Date;

            // newD counts the template copies appended to the shared document, so Sections[newD]
            // is the current group's section when the template has one section. It stays 0 with
            // separateFiles, since each group then gets a fresh document.
            newD = 0;
            foreach (FieldServiceGroup fieldServiceGroup in _thisMainWindow.FieldServiceGroupsListWithUnassigned)
            {
                _thisMainWindow.WaitingProgressPercent += incrementPerc;
                // find the person who is overseer of group/list
                Person? personToEmail = _thisMainWindow.PersonsListHere.FirstOrDefault(a => a.FieldServiceGroupID == fieldServiceGroup.ID && a.GroupResponsibility == GroupResponsibilities.Overseer);
                // A group without an overseer adds no reminder ID and, with separate files, gets
                // no file.
                if (personToEmail != null)
                {
                    remindersIds.Add(personToEmail.ID);
                }

                #region prep
                // Earlier copies already had their placeholders replaced, so the replacements
                // below only reach the copy just loaded or appended.
                if (fieldServiceGroup == _thisMainWindow.FieldServiceGroupsListWithUnassigned.First() || separateFiles)
                {
                    document = new Document();
                    document.LoadFromFile(templatePath);
                }
                else
                {
                    document.InsertTextFromFile(templatePath, FileFormat.Docx);
                    newD += 1;
                }

                document.ReplaceDocumentText("<<<REPORT_TITLE>>>", _thisMainWindow.CongregationLanguageUI.GroupFieldServiceReportsCollection);
                document.ReplaceDocumentText("<<<CONGREGATION>>>", _thisMainWindow.Congregation.Name);
                // This Replace call matches case-sensitively and whole-word only; the / in the
                // format is the culture's date separator, not a literal slash.
                document.Replace("<<<REPORT_DATE>>>", reportDate.ToString("MM/dd/yyyy", _thisMainWindow.CongregationLanguageCultureInfo), true, true);
                document.ReplaceDocumentText("<<<GROUP>>>", fieldServiceGroup.Name);
                document.ReplaceDocumentText("<<<ACTIVE>>>", _thisMainWindow.CongregationLanguageUI.Active);
                document.ReplaceDocumentText("<<<INACTIVE>>>", _thisMainWindow.CongregationLanguageUI.Inactive);
                document.ReplaceDocumentText("<<<SHARED_IN_MINISTRY>>>", _thisMainWindow.CongregationLanguageUI.SharedInMinistry);
                document.ReplaceDocumentText("<<<PI_HOURS>>>", _thisMainWindow.CongregationLanguageUI.Hours);
                document.ReplaceDocumentText("<<<PI_BIBLESTUDIES>>>", _thisMainWindow.CongregationLanguageUI.BibleStudies);
                document.ReplaceDocumentText("<<<PI_CREDITS>>>", _thisMainWindow.CongregationLanguageUI.Credit);
                document.ReplaceDocumentText("<<<PI_REMARKS>>>", _thisMainWindow.CongregationLanguageUI.Remarks);
                document.ReplaceDocumentText("<<<PRINTED>>>", _thisMainWindow.CongregationLanguageUI.Printed + " - " + DateTime.Now.ToString(_thisMainWindow.Settings.DateFormat));

                section = document.Sections[newD];
                // Tables[1] lists active members and Tables[2] inactive ones; row 0 of each is
                // never touched and names start at row 1.
                table = section.Tables[1] as Spire.Doc.Table;
                j = 1;
                #endregion prep
                #region active pi
                // The first name overwrites the text in the template's row 1. Each later name
                // appends a row that copies its format and adds a left-aligned paragraph to the
                // first cell, which lands in Rows[j] when the template table starts with two rows.
                // With no active members, row 1 keeps its template text.
                foreach (var item in _thisMainWindow.PersonsListHere.Where(a => a.Active && a.Privilege != Privilege.No && a.FieldServiceGroupID == fieldServiceGroup.ID))
                {
                    if (j == 1)
                    {
                        table!.Rows[j].Cells[0].Paragraphs[0].Text = _thisMainWindow.GetPersonLabel(item.ID, nameFormat, false);
                    }
                    else // add a next row and create new style
                    {
                        table!.AddRow(copyFormat: true);
                        Spire.Doc.Documents.Paragraph newParagraph = table!.Rows[j].Cells[0].AddParagraph();
                        newParagraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Left;
                        newParagraph.Text = _thisMainWindow.GetPersonLabel(item.ID, nameFormat, false);
                    }
                    j += 1;
                }
                #endregion active pi
                #region inactive pi

                // Inactive PIs from PI list to summary and table to print
                personsList = _thisMainWindow.PersonsListHere.Where(a => !a.Active && a.Privilege != Privilege.No && a.FieldServiceGroupID == fieldServiceGroup.ID);
                // personsList is a deferred query, so Count() and the loop below each re-run it
                // against PersonsListHere.
                if (personsList.Count() > 0)
                {
                    #region the exception is pi list having rows
                    table = section.Tables[2] as Spire.Doc.Table;
                    j = 1;

                    foreach (var item in personsList)
                    {
                        if (j == 1)
                        {
                            table!.Rows[j].Cells[0].Paragraphs[0].Text = _thisMainWindow.GetPersonLabel(item.ID, nameFormat, false);
                        }
                        else // add a next row and create new style
                        {
                            table!.AddRow(copyFormat: true);
                            Spire.Doc.Documents.Paragraph newParagraph = table.Rows[j].Cells[0].AddParagraph();
                            newParagraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Left;
                            newParagraph.Text = _thisMainWindow.GetPersonLabel(item.ID, nameFormat, false);
                        }
                        j += 1;
                    }
                    #endregion the exception is pi list having rows
                }
                else
                {
                    // if no inactive then we need to remove second row/section
                    section.Tables.RemoveAt(2);
                }
                #endregion inactive pi

                #region destination
                // With separate files, each group's document is saved and closed before the next
                // group loads a new one. Nothing is saved for a group without an overseer, because
                // the file name starts with the overseer's ID.
                if (separateFiles)
                {
                    if (personToEmail != null)
                    {
                        // path prep
                        string localFilePath;

                        // CleanFileName covers the name but not the extension. Example: overseer
                        // ID 42, group North, fourth group (count 3) gives 42_yyyy_MM_North -
                        // title - 3 plus the extension, with yyyy_MM taken from the report date.
                        string filename = HelperMethods.CleanFileName(personToEmail.ID + "_" + reportDate.ToString("yyyy_MM") + "_"
                             + fieldServiceGroup.Name + " - "
                             + _thisMainWindow.CongregationLanguageUI.GroupFieldServiceReportsCollection + " - "
                             + count) + HelperMethods.GetAttachmentExtension(exportFormat);

                        localFilePath = ProgramConstants.ATTACHMENTS_FOLDER + filename;

                        if (exportFormat == ExportFormat.Word)
                        {
                            document.SaveToFile(localFilePath, FileFormat.Docx);
                        }
                        else if (exportFormat == ExportFormat.ODT)
                        {
                            document.SaveToFile(localFilePath, FileFormat.Odt);
                        }
                        else if (exportFormat == ExportFormat.XPS)
                        {
                            document.SaveToFile(localFilePath, FileFormat.XPS);
                        }
                        else if (exportFormat == ExportFormat.Image)
                        {
                            // Only page 0 is rendered and saved as PNG; any later pages are
                            // dropped.
                            Image image;
                            image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                            image.Save(localFilePath, System.Drawing.Imaging.ImageFormat.Png);
                        }

                    }
                    document.Close();
                }
                // count advances for every group, with or without an overseer, so the number in a
                // file name is the group's position in the list.
                count += 1;
                #endregion destination
            }
            #region shared document
            // The combined document holding every group's copy is saved once. An ExportFormat
            // other than the four handled values saves nothing, yet the method still returns
            // success.
            if (!separateFiles) // meaning not multiple files
            {
                if (exportFormat == ExportFormat.Word)
                {
                    document.SaveToFile(outputPath, FileFormat.Docx);
                }
                else if (exportFormat == ExportFormat.ODT)
                {
                    document.SaveToFile(outputPath, FileFormat.Odt);
                }
                else if (exportFormat == ExportFormat.XPS)
                {
                    document.SaveToFile(outputPath, FileFormat.XPS);
                }
                else if (exportFormat == ExportFormat.Image)
                {
                    Image image;
                    image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                }

                document.Close();
            }
            #endregion shared document

            return (true, remindersIds);
        }
        catch (Exception ex)
        {
            // Failures are shown to the user and produce a false result.
            HelperMethods.ReportException(ex, _thisMainWindow!.ProgramUI!);
            return (false, remindersIds);
        }
    }

}
