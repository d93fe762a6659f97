/*
 * Builds a maintenance duties report from a Word template, with one table for each person or group
 * that has maintenance duties in the chosen month range. SaveSchedule fills the template's heading
 * placeholders and clones the template's second table for each recipient. It then hands each clone
 * to PopulateTable, which writes one row per duty, ordered by task category, task and date. In
 * combined mode every table goes into one document saved to the caller's output path; in
 * individual mode the template is reloaded for each person or field service group, and each result
 * is saved as its own attachment. The returned list holds a congregation-person key for each
 * person with duties and, in individual mode, for each field service group overseer who received
 * an attachment.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Maintenance
{
    internal class MaintenanceDutiesByPersonPrinter
    {
        /// <summary>
        /// Supplies the persons, groups, duties, tasks, settings and localized labels that the
        /// report reads.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        public MaintenanceDutiesByPersonPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// The range covers whole months, from startMonth's date up to, but not including, one
        /// month after endMonth's date, so equal start and end months give a one-month report. The
        /// outputFile parameter only names the saved file in combined mode; individual mode
        /// overwrites it with an attachment path for each recipient.
        /// </summary>
        public (bool success, List<string> congregationPersonIDs) SaveSchedule(Month startMonth, Month endMonth, bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            // Keys are added as recipients are processed, so on an exception the keys gathered
            // before the failure are still returned alongside false.
            List<string> congregationPersonIDs = [];
            try
            {
                Document doc = new();
                doc.LoadFromFile(templateFilePath);

                // Registers a 9-point paragraph style named FontStyle, which PopulateTable applies
                // to the paragraphs it adds in new rows. The individual branches add the style
                // again after each reload of the template.
                ParagraphStyle style = new(doc)
                {
                    Name = "FontStyle"
                };
                style.CharacterFormat.FontSize = 9;
                doc.Styles.Add(style);

                // Built once and reused for every placeholder replacement, including those made
                // after each reload in individual mode.
                string dateString = HelperMethods.GetMonthRangeString(startMonth, endMonth, _nwsDataObject.CongregationLanguageCultureInfo);

                // In combined mode these heading replacements happen only here. In individual mode
                // the reload discards them, so they are repeated before each attachment is saved.
                HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.MaintenanceDutiesByPerson);
                HelperMethods.ReplaceDocumentText(doc, "<DATE_RANGE>", dateString);
                HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // The second table of the first section is the per-recipient template; it is never
                // filled, only cloned. This variable is never reassigned, so later reloads do not
                // change which table it refers to.
                var userTable = doc.Sections[0].Tables[1] as Table;

                // Stays true until a table has been appended, so that a blank separating paragraph
                // goes only between tables and never before the first one. Each reload in
                // individual mode resets it.
                bool first = true;

                Table duplicateUserTable;

                foreach (Person person in _nwsDataObject.PersonsListHere)
                {
                    List<Duty> maintenanceDuties = [];
                    // A duty counts for this person when it is assigned to them directly, to their
                    // field service group, or to an other group whose member list contains their
                    // ID. One group duty can therefore appear in the table of every member.
                    foreach (var maintenanceDuty in _nwsDataObject.DutiesList.Where(x => HelperMethods.IsMaintenanceDuty(x.Type) && x.Date.Date >= startMonth.Date && x.Date.Date < endMonth.Date.AddMonths(1)))
                    {
                        if (maintenanceDuty.AssignTo == AssignToTypes.Person && maintenanceDuty.UserID == person.ID)
                        {
                            maintenanceDuties.Add(maintenanceDuty);
                        }
                        else if (maintenanceDuty.AssignTo == AssignToTypes.FieldServiceGroup && person.FieldServiceGroupID == maintenanceDuty.UserID)
                        {
                            maintenanceDuties.Add(maintenanceDuty);
                        }
                        else if (maintenanceDuty.AssignTo == AssignToTypes.OtherGroup)
                        {
                            // A duty whose group ID matches no entry in the other groups list is
                            // left out for every person.
                            var group = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == maintenanceDuty.UserID);
                            if (group != null && group.PersonsInGroup.Contains(person.ID))
                            {
                                maintenanceDuties.Add(maintenanceDuty);
                            }
                        }
                    }

                    // A person with no duty in the range gets no table, no file and no key.
                    if (maintenanceDuties.Count() == 0)
                    {
                        continue;
                    }

                    if (sendIndividually)
                    {
                        // Reload fresh template for new attachment
                        doc.LoadFromFile(templateFilePath);

                        style = new ParagraphStyle(doc)
                        {
                            Name = "FontStyle"
                        };
                        style.CharacterFormat.FontSize = 9;
                        doc.Styles.Add(style);

                        first = true;
                    }

                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        // AddParagraph appends at the end of the section, so the empty paragraph
                        // sits between the previous table and the clone appended next.
                        doc.Sections[0].AddParagraph();
                    }

                    // The clone is appended after everything else in the section, so the original
                    // template table keeps its earlier index.
                    duplicateUserTable = userTable.Clone();

                    doc.Sections[0].Tables.Add(duplicateUserTable);

                    // The replacement is made only inside the clone, so the template table keeps
                    // its placeholder for the next recipient.
                    duplicateUserTable.Replace("<USER_NAME>", _nwsDataObject.GetPersonName(person.ID, nameFormat, "", false), true, true);

                    PopulateTable(duplicateUserTable, maintenanceDuties, style);

                    // The key joins the congregation ID and the person ID with a hyphen;
                    // congregation 5 and person 12 give "5-12".
                    congregationPersonIDs.Add(_nwsDataObject.Congregation.ID + "-" + person.ID.ToString());

                    // In the freshly reloaded document, index 1 still holds the untouched template
                    // table, because the clone was appended after it. Removing that table leaves
                    // only the filled one. The column heading placeholders inside the clone are
                    // then replaced along with the page heading.
                    if (sendIndividually)
                    {
                        // Remove user table
                        doc.Sections[0].Tables.RemoveAt(1);

                        HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                        HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.MaintenanceDutiesByPerson);
                        HelperMethods.ReplaceDocumentText(doc, "<DATE_RANGE>", dateString);
                        HelperMethods.ReplaceDocumentText(doc, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                        HelperMethods.ReplaceDocumentText(doc, "<TASK>", _nwsDataObject.CongregationLanguageUI.MaintenanceTask);
                        HelperMethods.ReplaceDocumentText(doc, "<TASK_DESCRIPTION>", _nwsDataObject.CongregationLanguageUI.Description);
                        HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                        string attachmentPath;
                        // The attachment name joins the person ID, display name and localized
                        // report name, is passed through CleanFileName, and gets the extension for
                        // the chosen format. The file is written into the attachments folder.
                        attachmentPath = HelperMethods.CleanFileName(person.ID + "_" + person.DisplayName + " " + _nwsDataObject.CongregationLanguageUI.MaintenanceDutiesByPerson) + HelperMethods.GetAttachmentExtension(fileFormat);
                        outputFile = ProgramConstants.ATTACHMENTS_FOLDER + attachmentPath;

                        if (fileFormat == ReportFileFormats.Word)
                        {
                            doc.SaveToFile(outputFile, FileFormat.Docx2013);
                        }
                        else if (fileFormat == ReportFileFormats.PDF)
                        {
                            doc.SaveToFile(outputFile, FileFormat.PDF);
                        }
                        else if (fileFormat == ReportFileFormats.XPS)
                        {
                            doc.SaveToFile(outputFile, FileFormat.XPS);
                        }
                        else if (fileFormat == ReportFileFormats.Image)
                        {
                            // SaveToImages(0, ...) renders only the first page, and that bitmap is
                            // written as a PNG.
                            doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap).Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                        }

                        // Closing after each save leaves the same Document object ready for the
                        // next reload.
                        doc.Close();
                    }
                }

                // Group duties are matched only by UserID equal to the group's ID, with no check
                // of AssignTo. In combined mode these tables follow all the person tables.
                foreach (FieldServiceGroup fieldServiceGroup in _nwsDataObject.FieldServiceGroupsList)
                {
                    var maintenanceDuties = _nwsDataObject.DutiesList.Where(x => x.UserID == fieldServiceGroup.ID && HelperMethods.IsMaintenanceDuty(x.Type) && x.Date.Date >= startMonth.Date && x.Date.Date < endMonth.Date.AddMonths(1));

                    if (maintenanceDuties.Count() == 0)
                    {
                        continue;
                    }

                    // Same reset as for persons: a fresh template, the style added again, and the
                    // first flag restored, so each group attachment starts from an empty copy.
                    if (sendIndividually)
                    {
                        // Reload fresh template for new attachment
                        doc.LoadFromFile(templateFilePath);
                        style = new ParagraphStyle(doc)
                        {
                            Name = "FontStyle"
                        };
                        style.CharacterFormat.FontSize = 9;
                        doc.Styles.Add(style);
                        first = true;
                    }

                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        doc.Sections[0].AddParagraph();
                    }

                    duplicateUserTable = userTable.Clone();

                    doc.Sections[0].Tables.Add(duplicateUserTable);

                    // The group's name replaces the person-name placeholder in this table's
                    // heading.
                    duplicateUserTable.Replace("<USER_NAME>", fieldServiceGroup.Name, true, true);

                    PopulateTable(duplicateUserTable, maintenanceDuties, style);

                    if (sendIndividually)
                    {
                        // Remove user table
                        doc.Sections[0].Tables.RemoveAt(1);

                        HelperMethods.ReplaceDocumentText(doc, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                        HelperMethods.ReplaceDocumentText(doc, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.MaintenanceDutiesByPerson);
                        HelperMethods.ReplaceDocumentText(doc, "<DATE_RANGE>", dateString);
                        HelperMethods.ReplaceDocumentText(doc, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                        HelperMethods.ReplaceDocumentText(doc, "<TASK>", _nwsDataObject.CongregationLanguageUI.MaintenanceTask);
                        HelperMethods.ReplaceDocumentText(doc, "<TASK_DESCRIPTION>", _nwsDataObject.CongregationLanguageUI.Description);
                        HelperMethods.ReplaceDocumentText(doc, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                        // The attachment goes to the first person in the group's list marked as
                        // overseer. With no overseer, nothing is saved and no key is added, but
                        // the document is still closed.
                        Person fieldGroupOverseer = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == fieldServiceGroup.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);

                        if (fieldGroupOverseer != null)
                        {
                            congregationPersonIDs.Add(_nwsDataObject.Congregation.ID + "-" + fieldGroupOverseer.ID.ToString());

                            string attachmentPath;
                            // The file name uses the overseer's ID and the group's name. This
                            // keeps it apart from the person attachments, which use the person's
                            // own display name.
                            attachmentPath = HelperMethods.CleanFileName(fieldGroupOverseer.ID + "_" + fieldServiceGroup.Name + " " + _nwsDataObject.CongregationLanguageUI.MaintenanceDutiesByPerson) + HelperMethods.GetAttachmentExtension(fileFormat);
                            outputFile = ProgramConstants.ATTACHMENTS_FOLDER + attachmentPath;

                            if (fileFormat == ReportFileFormats.Word)
                            {
                                doc.SaveToFile(outputFile, FileFormat.Docx2013);
                            }
                            else if (fileFormat == ReportFileFormats.PDF)
                            {
                                doc.SaveToFile(outputFile, FileFormat.PDF);
                            }
                            else if (fileFormat == ReportFileFormats.XPS)
                            {
                                doc.SaveToFile(outputFile, FileFormat.XPS);
                            }
                            else if (fileFormat == ReportFileFormats.Image)
                            {
                                doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap).Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                            }
                        }

                        doc.Close();
                    }
                }

                // Other groups and neighbor congregations are printed only in combined mode;
                // individual mode produces no file or key for them.
                if(!sendIndividually)
                {
                    foreach (OtherGroup otherGroup in _nwsDataObject.OtherGroupsList)
                    {
                        // As with field service groups, a duty is matched only by UserID equal to
                        // the group's ID.
                        var maintenanceDuties = _nwsDataObject.DutiesList.Where(x => x.UserID == otherGroup.ID && HelperMethods.IsMaintenanceDuty(x.Type) && x.Date.Date >= startMonth.Date && x.Date.Date < endMonth.Date.AddMonths(1));

                        if (maintenanceDuties.Count() == 0)
                        {
                            continue;
                        }

                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            doc.Sections[0].AddParagraph();
                        }

                        duplicateUserTable = userTable.Clone();

                        doc.Sections[0].Tables.Add(duplicateUserTable);

                        duplicateUserTable.Replace("<USER_NAME>", otherGroup.Name, true, true);

                        PopulateTable(duplicateUserTable, maintenanceDuties, style);
                    }

                    // Duties for a neighbor congregation are matched by NeighborCongregationID
                    // rather than UserID.
                    foreach (PublicSpeakerCongregation neighborCongregation in _nwsDataObject.PublicSpeakerCongregations)
                    {
                        var maintenanceDuties = _nwsDataObject.DutiesList.Where(x => x.NeighborCongregationID == neighborCongregation.ID && HelperMethods.IsMaintenanceDuty(x.Type) && x.Date.Date >= startMonth.Date && x.Date.Date < endMonth.Date.AddMonths(1));

                        if (maintenanceDuties.Count() == 0)
                        {
                            continue;
                        }

                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            doc.Sections[0].AddParagraph();
                        }

                        duplicateUserTable = userTable.Clone();

                        doc.Sections[0].Tables.Add(duplicateUserTable);

                        duplicateUserTable.Replace("<USER_NAME>", neighborCongregation.Name, true, true);

                        PopulateTable(duplicateUserTable, maintenanceDuties, style);
                    }

                    // In combined mode the document is never reloaded, so userTable is still part
                    // of it and must be removed before saving.
                    doc.Sections[0].Tables.Remove(userTable);

                    // Column heading placeholders are replaced only after all clones are added, so
                    // the heading row of every clone gets the localized labels in one pass.
                    HelperMethods.ReplaceDocumentText(doc, "<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                    HelperMethods.ReplaceDocumentText(doc, "<TASK>", _nwsDataObject.CongregationLanguageUI.MaintenanceTask);
                    HelperMethods.ReplaceDocumentText(doc, "<TASK_DESCRIPTION>", _nwsDataObject.CongregationLanguageUI.Description);

                    // The document is saved to the caller's outputFile. A format value other than
                    // these four leads to no save, and the document is then closed.
                    if (fileFormat == ReportFileFormats.Word)
                    {
                        doc.SaveToFile(outputFile, FileFormat.Docx2013);
                    }
                    else if (fileFormat == ReportFileFormats.PDF)
                    {
                        doc.SaveToFile(outputFile, FileFormat.PDF);
                    }
                    else if (fileFormat == ReportFileFormats.XPS)
                    {
                        doc.SaveToFile(outputFile, FileFormat.XPS);
                    }
                    else if (fileFormat == ReportFileFormats.Image)
                    {
                        // As in individual mode, only the first page is rendered and saved as a
                        // PNG.
                        doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap).Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                    }

                    doc.Close();
                }

                // Success is reported even when no recipient had duties. In that case combined
                // mode saves a document whose template table has been removed, and individual mode
                // saves nothing.
                return (true, congregationPersonIDs);
            }
            catch (Exception ex)
            {
                // The exception is reported through the program UI. The keys gathered before the
                // failure are returned with false.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, congregationPersonIDs);
            }
        }

        /// <summary>
        /// Writes each duty into a cloned table. The table's first data row is filled in place, and
        /// each later duty appends a row.
        /// </summary>
        private void PopulateTable(Table table, IEnumerable<Duty> maintenanceDuties, ParagraphStyle style)
        {
            // Rows 0 and 1 belong to the table's heading; row 2 is the template's existing first
            // data row.
            int rowCount = 2;

            // Duties are ordered by the category list, then by the task order inside each
            // category, then by date. A duty whose task is not in the tasks list, or whose task's
            // category is not in the categories list, is not printed. If nothing matches, row 2
            // keeps the template's text.
            foreach (var maintenanceTaskCategory in _nwsDataObject.MaintenanceTaskCategoriesList)
            {
                foreach (var maintenanceTask in _nwsDataObject.MaintenanceTasksList.Where(x => x.CategoryID == maintenanceTaskCategory.ID))
                {
                    foreach (Duty maintenanceDuty in maintenanceDuties.Where(x => x.MaintenanceTaskID == maintenanceTask.ID).OrderBy(x => x.Date))
                    {
                        // The first duty writes into the first paragraph of the template row,
                        // which keeps the template's formatting. For example, three duties fill
                        // row 2 and then append rows 3 and 4.
                        if (rowCount == 2)
                        {
                            table.Rows[rowCount].Cells[0].Paragraphs[0].Text = maintenanceDuty.Date.ToString("MMMM yy", _nwsDataObject.CongregationLanguageCultureInfo);
                        }
                        else
                        {
                            // Add new row
                            table.AddRow(true);

                            // Add cell data
                            var fieldCell = table.Rows[rowCount].Cells[0].AddParagraph();
                            // AddRow(true) appends the new row after the last one. The new row is
                            // at index rowCount only while the table has no rows beyond those this
                            // method has already filled. FontStyle gives the new paragraph the
                            // 9-point size.
                            fieldCell.ApplyStyle(style.Name);
                            fieldCell.AppendText(maintenanceDuty.Date.ToString("MMMM yy", _nwsDataObject.CongregationLanguageCultureInfo));
                        }

                        if (rowCount == 2)
                        {
                            // The task column shows the category name and the task name separated
                            // by a space.
                            table.Rows[rowCount].Cells[1].Paragraphs[0].Text = maintenanceTaskCategory.Name + " " + maintenanceTask.Name;
                        }
                        else
                        {
                            // Add cell data
                            var fieldCell = table.Rows[rowCount].Cells[1].AddParagraph();
                            fieldCell.ApplyStyle(style.Name);
                            fieldCell.AppendText(maintenanceTaskCategory.Name + " " + maintenanceTask.Name);
                        }

                        if (rowCount == 2)
                        {
                            // The third column holds the task's description, not the duty's.
                            table.Rows[rowCount].Cells[2].Paragraphs[0].Text = maintenanceTask.Description;
                        }
                        else
                        {
                            // Add cell data
                            var fieldCell = table.Rows[rowCount].Cells[2].AddParagraph();
                            fieldCell.ApplyStyle(style.Name);
                            fieldCell.AppendText(maintenanceTask.Description);
                        }

                        // The counter advances once per duty, so after the first duty every later
                        // duty takes the append branch in all three columns.
                        rowCount++;
                    }
                }
            }
        }
    }
}
