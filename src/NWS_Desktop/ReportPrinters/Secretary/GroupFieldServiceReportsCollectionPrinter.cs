/*
 * Builds a monthly group field service report collection from a Word template. It fills one copy
 * of the template per field service group with translated headings, the congregation name, the
 * month and the names of the group's active and inactive publishers. Each group either starts a
 * fresh document from the template or has the template appended as a new section of the running
 * document. Individual documents go to the attachments folder under overseer-based names, while a
 * combined document is saved once after the loop. Progress is reported through the shared data
 * object's waiting percentage.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Drawing.Imaging;
using System.Windows;
using System.Drawing.Drawing2D;
using Paragraph = Spire.Doc.Documents.Paragraph;
using FileFormat = Spire.Doc.FileFormat;
using HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    class GroupFieldServiceReportsCollectionPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public GroupFieldServiceReportsCollectionPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns a success flag and one attachment ID per group whose overseer was found, and the
        /// IDs are collected even in combined mode. In individual mode outputFile is overwritten
        /// for each group, so the caller's path is used only when everything is combined.
        /// </summary>
        public (bool printingSuccessful, List<string>attachmentIDs) SaveSchedule(Month selectedMonth, bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            List<string> attachmentIDs = new List<string>();

            try
            {
                // With fewer than two entries in the group list, the no-groups dialog is shown
                // through the dispatcher and the method fails before any document is created.
                if (_nwsDataObject.FieldServiceGroupsListWithUnassigned.Count < 2)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new CustomErrorSmallView(_nwsDataObject.ProgramUI.NoGroupsMessage, "") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    });
                    return (false, attachmentIDs);
                }

                _nwsDataObject.WaitingProgressPercent = 0;
                // Each group adds an equal share at the start of its iteration; with four groups
                // the step is 25 and the percentage reaches 100 on the last one.
                double step = 100.0 / _nwsDataObject.FieldServiceGroupsListWithUnassigned.Count();
                Document document = new Document();
                var thisDate = selectedMonth.Date;
                // sectionIndex counts every group and only feeds individual file names.
                // sectionsAdded counts appended sections and picks the section whose tables get
                // filled; in individual mode it stays 0, matching each fresh single-template
                // document.
                int sectionIndex = 0;
                int sectionsAdded = 0;
                foreach (FieldServiceGroup group in _nwsDataObject.FieldServiceGroupsListWithUnassigned)
                {
                    _nwsDataObject.WaitingProgressPercent += step;
                    // FirstOrDefault gives null for a group without an overseer. Such a group
                    // still gets a report, but it produces no attachment ID and no individual
                    // file.
                    Person overseer = _nwsDataObject.PersonsListHere.Where(x => x.FieldServiceGroupID == group.ID && x.GroupResponsibility == GroupResponsibilities.Overseer).FirstOrDefault();
                    if (overseer != null)
                    {
                        attachmentIDs.Add(_nwsDataObject.Congregation.ID + "-" + overseer.ID);
                    }

                    // The first group is detected by reference against First(). Combining three
                    // groups loads the template once and inserts it twice, leaving sectionsAdded
                    // at 1 and then 2.
                    if (group == _nwsDataObject.FieldServiceGroupsListWithUnassigned.First() || sendIndividually)
                    {
                        document = new Document();
                        document.LoadFromFile(templateFilePath);
                    }
                    else
                    {
                        document.InsertTextFromFile(templateFilePath, FileFormat.Docx);
                        sectionsAdded++;
                    }

                    // Replacements run over the whole document, but earlier sections already had
                    // their placeholders replaced, so each pass only changes the freshly loaded or
                    // inserted template text.
                    document.ReplaceDocumentText("<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.GroupFieldServiceReportsCollection);
                    document.ReplaceDocumentText("<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                    // The month is written as the full month name and year in the congregation's
                    // culture; the flags ask for a case-sensitive, whole-word match.
                    document.Replace("<DATE>", thisDate.ToString("MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo), true, true);
                    document.ReplaceDocumentText("<GROUP_NAME>", group.Name);
                    document.ReplaceDocumentText("<ACTIVE>", _nwsDataObject.CongregationLanguageUI.Active);
                    document.ReplaceDocumentText("<INACTIVE>", _nwsDataObject.CongregationLanguageUI.Inactive);
                    document.ReplaceDocumentText("<SHARED_IN_MINISTRY>", _nwsDataObject.CongregationLanguageUI.SharedInMinistry);
                    document.ReplaceDocumentText("<HOURS>", _nwsDataObject.CongregationLanguageUI.Hours);
                    document.ReplaceDocumentText("<BIBLE_STUDIES>", _nwsDataObject.CongregationLanguageUI.BibleStudies);
                    document.ReplaceDocumentText("<CREDIT>", _nwsDataObject.CongregationLanguageUI.Credit);
                    document.ReplaceDocumentText("<REMARKS>", _nwsDataObject.CongregationLanguageUI.Remarks);
                    document.ReplaceDocumentText("<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                    // The section's second table holds active publishers and its third table holds
                    // inactive ones; row 0 is left as it is and names start at row 1.
                    Table table = document.Sections[sectionsAdded].Tables[1] as Table;

                    int tableRowCounter = 1;
                    // Only active people with a privilege other than No in this group are listed.
                    // With three matches, row 1 is filled in place and rows 2 and 3 are appended
                    // by copying the row format, each with a new left-aligned paragraph in the
                    // first cell.
                    foreach (var person in _nwsDataObject.PersonsListHere.Where(x => x.Active && x.Privilege != Privilege.No && x.FieldServiceGroupID == group.ID))
                    {
                        if (tableRowCounter == 1)
                        {
                            table.Rows[tableRowCounter].Cells[0].Paragraphs[0].Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);
                        }
                        else
                        {
                            table.AddRow(true);
                            Paragraph cellParagraph = table.Rows[tableRowCounter].Cells[0].AddParagraph();
                            cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            cellParagraph.Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);
                        }
                        tableRowCounter++;
                    }

                    // Inactive publishers use the same filter with Active negated; the same
                    // row-filling pattern runs on the third table.
                    var inactivePublishers = _nwsDataObject.PersonsListHere.Where(x => !x.Active && x.Privilege != Privilege.No && x.FieldServiceGroupID == group.ID);
                    if (inactivePublishers.Count() > 0)
                    {
                        table = document.Sections[sectionsAdded].Tables[2] as Table;
                        tableRowCounter = 1;
                        foreach (Person person in inactivePublishers)
                        {
                            if (tableRowCounter == 1)
                            {
                                table.Rows[tableRowCounter].Cells[0].Paragraphs[0].Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);
                            }
                            else
                            {
                                table.AddRow(true);
                                Paragraph cellParagraph = table.Rows[tableRowCounter].Cells[0].AddParagraph();
                                cellParagraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                cellParagraph.Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);
                            }
                            tableRowCounter++;
                        }
                    }
                    else
                    {
                        // Without inactive publishers the third table is removed, so no empty list
                        // is printed for the group.
                        document.Sections[sectionsAdded].Tables.RemoveAt(2);
                    }

                    if (sendIndividually)
                    {
                        if (overseer != null)
                        {
                            // The file name joins the overseer ID, the month as yyyyMM, the group
                            // name, the localized report title and the group's position, is
                            // cleaned for file-system use and gets the extension matching the
                            // chosen format.
                            outputFile = HelperMethods.CleanFileName(overseer.ID
                            + "_" + thisDate.ToString("yyyyMM") + "_" + group.Name + " " + _nwsDataObject.CongregationLanguageUI.GroupFieldServiceReportsCollection + " " + sectionIndex.ToString()) +
                            HelperMethods.GetAttachmentExtension(fileFormat);
                            outputFile = ProgramConstants.ATTACHMENTS_FOLDER + outputFile;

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
                                    // Image output renders only page index 0 and writes it as PNG,
                                    // so later pages are not included.
                                    document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                                    break;
                                default:
                                    break;
                            }
                        }

                        // The per-group document is closed even when nothing was saved, because
                        // the next iteration loads a new one from the template.
                        document.Close();
                    }

                    sectionIndex++;
                }

                // In combined mode the accumulated multi-section document is saved once to the
                // caller's path in the chosen format and then closed.
                if (sendIndividually == false)
                {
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
                            document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                            break;
                        default:
                            break;
                    }

                    document.Close();
                }

                return (true, attachmentIDs);
            }
            catch (Exception ex)
            {
                // Any exception is handed to the shared reporter, and the method returns failure
                // together with whatever IDs were gathered before the error.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, attachmentIDs);
            }
        }
    }
}
