/*
 * Fills a Word template, loaded with Spire.Doc, with maintenance duties from a month range. Each
 * person, field service group, other group or public speaker congregation that has duties gets its
 * own cloned table. BuildDutyDocuments picks each owner's duties, clones the template's second
 * table, sets the name in the clone and has BuildTableDuties fill its rows. With displayReport
 * false, all tables go into one document saved to outputPath. With it true, the template is
 * reloaded for each person and each group with duties, separate files go to the attachments
 * folder, and other groups and speaker congregations are skipped.
 */
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using NWS_Desktop.UI_Objects.Enums;
using System.Drawing.Imaging;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;

/// <summary>
/// Holds only the shared application state; each call to BuildDutyDocuments loads and closes its
/// own Document.
/// </summary>
internal sealed class DutyDocumentBuilder
{
    // Encapsulated overall mutable application state.
    private readonly CongregationDataViewModel appState;

    // Initialize with the single application state instance.
    public DutyDocumentBuilder(CongregationDataViewModel state) => this.appState = state;


    //Main print Method
    public (bool Success, List<int> printedMaintenanceDutyIDs) BuildDutyDocuments(SelectableItem2 startItem, SelectableItem2 endItem, bool displayReport, NameFormat nameFormat, string newPrintedDocument, string outputPath, ExportFormat attachmentType)
    {
        // Person IDs are collected as tables or files are produced; on an exception the list
        // gathered so far is returned with false.
        List<int> printedMaintenanceDutyIDs = new List<int>();


        try
        {
            // The template is loaded once here. In displayReport mode it is reloaded for each
            // output, which discards everything set on doc before that.
            Document doc = new Document();
            doc.LoadFromFile(newPrintedDocument);

            // A 9-point style named NewStyle is registered so BuildTableDuties can apply it to the
            // rows it adds; it must exist in whichever document those rows land in.
            ParagraphStyle style = new ParagraphStyle(doc);
            style.Name = "NewStyle";
            style.CharacterFormat.FontSize = 9;
            doc.Styles.Add(style);

            // These header replacements serve the combined document. The report branches repeat
            // them because a reload restores the raw template.
            string monthRange = HelperMethods.GetMonthRangeString(startItem, endItem, appState.CongregationLanguageCultureInfo);
            HelperMethods.ReplaceDocumentText(doc, "[{CONGREGATION_NAME}]", appState.Congregation.Name);
            HelperMethods.ReplaceDocumentText(doc, "[{CONGREGATION_NAME_MAINTENANCE_DUTIES_BY_PERSON}]", appState.CongregationLanguageUI.MaintenanceDutiesByPerson);
            HelperMethods.ReplaceDocumentText(doc, "[{MONTH_RANGE}]", monthRange);
            HelperMethods.ReplaceDocumentText(doc, "[{PRINTED}]", appState.CongregationLanguageUI.Printed + " - " + DateTime.Now.ToString(appState.Settings.DateFormat));



            //V20220404. Create A New Table With The Duties Instead of row
            Table duties_table = doc.Sections[0].Tables[1] as Table;
            // Stays true until the first table is added; every later table gets an empty paragraph
            // before it so consecutive tables stay apart. In report mode it is reset for each new
            // document.
            bool firstPersonFound = true;

            // General Duties
            foreach (Person person in appState.PersonsListHere)
            {
                List<Duty> duties_found = new List<Duty>();
                // The window runs from the start item's date up to, but not including, the end
                // item's date plus one month. If the end item falls on the first of a month, the
                // bound is the first of the next month, so that whole month is covered. The query
                // is rebuilt for every person.
                foreach (Duty duty in appState.DutiesList.Where(a => HelperMethods.IsMaintenanceDuty(a.Type) && a.Date.Date >= startItem.Date.Date && a.Date.Date < endItem.Date.AddMonths(1).Date))
                {
                    // A person collects duties assigned to them directly, to their field service
                    // group, or to any other group whose member list holds their ID, so one duty
                    // can appear under several people.
                    if (duty.AssignTo == AssignToTypes.Person && person.MatchesPersonIDOrID(duty.UserID))
                    {
                        duties_found.Add(duty);
                    }
                    else if (duty.AssignTo == AssignToTypes.FieldServiceGroup && person.FieldServiceGroupID == duty.UserID)
                    {
                        duties_found.Add(duty);
                    }
                    else if (duty.AssignTo == AssignToTypes.OtherGroup)
                    {
                        // An unknown group ID gives null, and the duty is then skipped for this
                        // person.
                        OtherGroup otherGroup = appState.OtherGroupsList.FirstOrDefault(a => a.ID == duty.UserID);

                        if (otherGroup != null && otherGroup.PersonsInGroup.Contains(person.ID))
                        {
                            duties_found.Add(duty);
                        }
                    }
                }

                //Only Add Person Table if there are items
                if (duties_found.Count() != 0)
                {
                    //V20240518. Fix Missing Style After Loading New Document
                    if (displayReport)
                    {
                        // Reloading gives each person a fresh template, so the style must be added
                        // again and the separator flag reset before the clone is inserted.
                        doc.LoadFromFile(newPrintedDocument);
                        style = new ParagraphStyle(doc);
                        style.Name = "NewStyle";
                        style.CharacterFormat.FontSize = 9;
                        doc.Styles.Add(style);

                        firstPersonFound = true;
                    }

                    if (firstPersonFound)
                    {
                        firstPersonFound = false;
                    }
                    else
                    {
                        doc.Sections[0].AddParagraph();
                    }

                    // duties_table itself is never filled. Each owner gets a clone, and only the
                    // clone's DISPLAY_NAME placeholder is replaced, so the template still holds it
                    // for the next clone.
                    Table table = duties_table.Clone() as Table;
                    doc.Sections[0].Tables.Add(table);
                    table.Replace("[{DISPLAY_NAME}]", appState.GetPersonLabel(person.ID, nameFormat, false), true, true);

                    BuildTableDuties(table, duties_found, style);

                    // This runs in both modes, so with displayReport false the list names every
                    // person who got a table in the combined document.
                    printedMaintenanceDutyIDs.Add(person.ID);

                    if (displayReport)
                    {
                        // After the reload, index 1 holds the reloaded template's own unfilled
                        // duty table; removing it leaves the filled clone as the only duty table.
                        doc.Sections[0].Tables.RemoveAt(1);

                        //Person Report
                        HelperMethods.ReplaceDocumentText(doc, "[{CONGREGATION_NAME}]", appState.Congregation.Name);
                        HelperMethods.ReplaceDocumentText(doc, "[{CONGREGATION_NAME_MAINTENANCE_DUTIES_BY_PERSON}]", appState.CongregationLanguageUI.MaintenanceDutiesByPerson);
                        HelperMethods.ReplaceDocumentText(doc, "[{MONTH_RANGE}]", monthRange);

                        HelperMethods.ReplaceDocumentText(doc, "[{DUTY_TASK_DATE}]", appState.CongregationLanguageUI.Date);
                        HelperMethods.ReplaceDocumentText(doc, "[{DUTY_TASK_TASK}]", appState.CongregationLanguageUI.MaintenanceTask);
                        HelperMethods.ReplaceDocumentText(doc, "[{DUTY_TASK_DESC}]", appState.CongregationLanguageUI.Description);

                        HelperMethods.ReplaceDocumentText(doc, "[{PRINTED}]", appState.CongregationLanguageUI.Printed + " - " + DateTime.Now.ToString(appState.Settings.DateFormat));

                        // The file name starts with the person ID, goes through CleanFileName, and
                        // then gets the export extension. The attachments folder constant is
                        // prefixed directly.
                        string documentName = person.ID.ToString() + "_" + person.DisplayName + " - " + appState.CongregationLanguageUI.MaintenanceDutiesByPerson;
                        string documentNameWithExtension = HelperMethods.CleanFileName(documentName) + HelperMethods.GetAttachmentExtension(attachmentType);
                        string documentNamePath = ProgramConstants.ATTACHMENTS_FOLDER + documentNameWithExtension;

                        if (attachmentType == ExportFormat.Word)
                        {
                            doc.SaveToFile(documentNamePath, FileFormat.Docx);
                        }
                        else if (attachmentType == ExportFormat.PDF)
                        {
                            doc.SaveToFile(documentNamePath, FileFormat.PDF);
                        }
                        else if (attachmentType == ExportFormat.Html)
                        {
                            doc.SaveToFile(documentNamePath, FileFormat.Html);
                        }
                        else if (attachmentType == ExportFormat.Image)
                        {
                            // For Image export only page 0 is rendered, and it is saved as PNG.
                            Image images = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                            images.Save(documentNamePath, ImageFormat.Png);
                        }

                        // Once the document is closed, the next person or group has to reload the
                        // template before anything is written.
                        doc.Close();
                    }
                }
            }

            // ****************************************************************
            // Field Service Group duties
            // ****************************************************************
            foreach (FieldServiceGroup group in appState.FieldServiceGroupsList)
            {
                // Matches on UserID and AssignTo, so only maintenance duties assigned to this
                // field service group are included.
                var groupDuties = appState.DutiesList.Where(a => a.AssignTo == AssignToTypes.FieldServiceGroup && a.UserID == group.ID && HelperMethods.IsMaintenanceDuty(a.Type) && a.Date.Date >= startItem.Date.Date && a.Date.Date < endItem.Date.AddMonths(1).Date);
                // Count enumerates the lazy query once, and BuildTableDuties enumerates it again
                // to fill the rows.
                if (groupDuties.Count() != 0)
                {
                    if (displayReport)
                    {
                        // The style is re-added after this reload so BuildTableDuties can apply
                        // it to added rows.
                        doc.LoadFromFile(newPrintedDocument);
                        style = new ParagraphStyle(doc);
                        style.Name = "NewStyle";
                        style.CharacterFormat.FontSize = 9;
                        doc.Styles.Add(style);
                        firstPersonFound = true;
                    }

                    if (firstPersonFound)
                    {
                        firstPersonFound = false;
                    }
                    else
                    {
                        doc.Sections[0].AddParagraph();
                    }

                    Table table = duties_table.Clone() as Table;
                    doc.Sections[0].Tables.Add(table);
                    table.Replace("[{DISPLAY_NAME}]", group.Name, true, true);

                    BuildTableDuties(table, groupDuties, style);

                    if (displayReport)
                    {
                        doc.Sections[0].Tables.RemoveAt(1);

                        HelperMethods.ReplaceDocumentText(doc, "[{CONGREGATION_NAME}]", appState.Congregation.Name);
                        HelperMethods.ReplaceDocumentText(doc, "[{CONGREGATION_NAME_MAINTENANCE_DUTIES_BY_PERSON}]", appState.CongregationLanguageUI.MaintenanceDutiesByPerson);
                        HelperMethods.ReplaceDocumentText(doc, "[{MONTH_RANGE}]", monthRange);

                        HelperMethods.ReplaceDocumentText(doc, "[{DUTY_TASK_DATE}]", appState.CongregationLanguageUI.Date);
                        HelperMethods.ReplaceDocumentText(doc, "[{DUTY_TASK_TASK}]", appState.CongregationLanguageUI.MaintenanceTask);
                        HelperMethods.ReplaceDocumentText(doc, "[{DUTY_TASK_DESC}]", appState.CongregationLanguageUI.Description);

                        HelperMethods.ReplaceDocumentText(doc, "[{PRINTED}]", appState.CongregationLanguageUI.Printed + " - " + DateTime.Now.ToString(appState.Settings.DateFormat));

                        // The group file is written only if a person in this group has the
                        // Overseer responsibility. The first such person supplies the recorded ID
                        // and the file name prefix. A group without one produces no file, but the
                        // document is still closed.
                        Person fsgOverseer = appState.PersonsListHere.FirstOrDefault(a => a.FieldServiceGroupID == group.ID && a.GroupResponsibility == GroupResponsibilities.Overseer);
                        if (fsgOverseer != null)
                        {
                            printedMaintenanceDutyIDs.Add(fsgOverseer.ID);
                            string documentName = fsgOverseer.ID.ToString() + "_" + group.Name + " - " + appState.CongregationLanguageUI.MaintenanceDutiesByPerson;
                            string documentNameWithExtension = HelperMethods.CleanFileName(documentName) + HelperMethods.GetAttachmentExtension(attachmentType);
                            string documentNamePath = ProgramConstants.ATTACHMENTS_FOLDER + documentNameWithExtension;

                            if (attachmentType == ExportFormat.Word)
                            {
                                doc.SaveToFile(documentNamePath, FileFormat.Docx);
                            }
                            else if (attachmentType == ExportFormat.PDF)
                            {
                                doc.SaveToFile(documentNamePath, FileFormat.PDF);
                            }
                            else if (attachmentType == ExportFormat.Html)
                            {
                                doc.SaveToFile(documentNamePath, FileFormat.Html);
                            }
                            else if (attachmentType == ExportFormat.Image)
                            {
                                Image images = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                                images.Save(documentNamePath, ImageFormat.Png);
                            }
                        }
                        doc.Close();
                    }
                }
            }

            // Other Group and Public Speaker duties
            if (!displayReport)
            {
                // Other groups and speaker congregations only appear in the combined document;
                // report mode writes no files for them.
                foreach (OtherGroup otherGroup in appState.OtherGroupsList)
                {
                    var otherGroupDuties = appState.DutiesList.Where(a => a.AssignTo == AssignToTypes.OtherGroup && a.UserID == otherGroup.ID && HelperMethods.IsMaintenanceDuty(a.Type) && a.Date.Date >= startItem.Date.Date && a.Date.Date < endItem.Date.AddMonths(1).Date);
                    if (otherGroupDuties.Count() != 0)
                    {
                        if (firstPersonFound)
                        {
                            firstPersonFound = false;
                        }
                        else
                        {
                            doc.Sections[0].AddParagraph();
                        }
                        Table table = duties_table.Clone() as Table;
                        doc.Sections[0].Tables.Add(table);
                        table.Replace("[{DISPLAY_NAME}]", otherGroup.Name, true, true);

                        BuildTableDuties(table, otherGroupDuties, style);
                    }
                }

                foreach (PublicSpeakerCongregation speakerCongregation in appState.PublicSpeakerCongregations)
                {
                    // Speaker congregation duties are matched by NeighborCongregationID alone,
                    // without any AssignTo check.
                    var speakerDuties = appState.DutiesList.Where(a => a.NeighborCongregationID == speakerCongregation.ID && HelperMethods.IsMaintenanceDuty(a.Type) && a.Date.Date >= startItem.Date.Date && a.Date.Date < endItem.Date.AddMonths(1).Date);
                    if (speakerDuties.Count() != 0)
                    {
                        if (firstPersonFound)
                        {
                            firstPersonFound = false;
                        }
                        else
                        {
                            doc.Sections[0].AddParagraph();
                        }
                        Table table = duties_table.Clone() as Table;
                        doc.Sections[0].Tables.Add(table);
                        table.Replace("[{DISPLAY_NAME}]", speakerCongregation.Name, true, true);

                        BuildTableDuties(table, speakerDuties, style);
                    }
                }

                // The unfilled template table is removed only after every clone has been made from
                // it.
                doc.Sections[0].Tables.Remove(duties_table);
                // The column header placeholders were copied into each clone, so replacing them
                // across the whole document labels every table in one pass.
                HelperMethods.ReplaceDocumentText(doc, "[{DUTY_TASK_DATE}]", appState.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(doc, "[{DUTY_TASK_TASK}]", appState.CongregationLanguageUI.MaintenanceTask);
                HelperMethods.ReplaceDocumentText(doc, "[{DUTY_TASK_DESC}]", appState.CongregationLanguageUI.Description);

                // If attachmentType matches none of these branches, nothing is written, yet the
                // method still returns true.
                if (attachmentType == ExportFormat.Word)
                {
                    doc.SaveToFile(outputPath, FileFormat.Docx);
                }
                else if (attachmentType == ExportFormat.PDF)
                {
                    doc.SaveToFile(outputPath, FileFormat.PDF);
                }
                else if (attachmentType == ExportFormat.Html)
                {
                    doc.SaveToFile(outputPath, FileFormat.Html);
                }
                else if (attachmentType == ExportFormat.Image)
                {
                    Image images = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    images.Save(outputPath, ImageFormat.Png);
                }

                doc.Close();
            }

            return (true, printedMaintenanceDutyIDs);
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, appState.ProgramUI);
            return (false, printedMaintenanceDutyIDs);
        }
    }

    /// <summary>
    /// This block renders the duties table grouped by maintenance task category and task, ordered by date.
    /// </summary>
    private void BuildTableDuties(Table table, IEnumerable<Duty> dutiesFound, ParagraphStyle style)
    {
        // Rows 0 and 1 are left as they are. Row 2 is the template's existing row, filled by
        // setting the first paragraph's text in each cell. Each later duty adds a row and appends
        // a NewStyle paragraph to each cell, relying on the new row landing at rowIndex. Three
        // duties use rows 2, 3 and 4.
        int rowIndex = 2;
        // Rows follow the category list order, then that category's tasks in list order, then
        // duties by date. A duty whose task matches no task in a listed category is not written.
        foreach (MaintenanceTaskCategory taskCategory in appState.MaintenanceTaskCategoriesList)
        {
            foreach (MaintenanceTask task in appState.MaintenanceTasksList.Where(maintenanceTask => maintenanceTask.CategoryID == taskCategory.ID))
            {
                foreach (Duty duty in dutiesFound.Where(a => a.MaintenanceTaskID == task.ID).OrderBy(a => a.Date))
                {
                    if (rowIndex == 2)
                    {
                        // The date is shown as short weekday, month and day in the congregation's
                        // culture, without the year.
                        table.Rows[rowIndex].Cells[0].Paragraphs[0].Text = duty.Date.ToString("ddd MMM dd", appState.CongregationLanguageCultureInfo);
                    }
                    else
                    {
                        table.AddRow(true);
                        Paragraph paragraph = table.Rows[rowIndex].Cells[0].AddParagraph();
                        paragraph.ApplyStyle(style.Name);
                        paragraph.AppendText(duty.Date.ToString("ddd MMM dd", appState.CongregationLanguageCultureInfo));
                    }

                    if (rowIndex == 2)
                    {
                        // The task column joins the category name and the task name with a dash.
                        table.Rows[rowIndex].Cells[1].Paragraphs[0].Text = taskCategory.Name + " - " + task.Name;
                    }
                    else
                    {
                        Paragraph paragraph = table.Rows[rowIndex].Cells[1].AddParagraph();
                        paragraph.ApplyStyle(style.Name);
                        paragraph.AppendText(taskCategory.Name + " - " + task.Name);
                    }

                    if (rowIndex == 2)
                    {
                        table.Rows[rowIndex].Cells[2].Paragraphs[0].Text = task.Description;
                    }
                    else
                    {
                        Paragraph paragraph = table.Rows[rowIndex].Cells[2].AddParagraph();
                        paragraph.ApplyStyle(style.Name);
                        paragraph.AppendText(task.Description);
                    }

                    rowIndex++;
                }
            }
        }
    }
}
