/*
 * Builds a monthly maintenance schedule from a Word template. It fills the header placeholders,
 * then clones the second table of the first section once for each task category that has tasks,
 * and writes one row per task with up to four assignees for the given month. It then deletes the
 * template table and saves the result as Word, PDF, RTF or a PNG of the first page. The method
 * returns true when it reaches the end; any exception is passed to the program's error reporting
 * and the method returns false.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

/// <summary>
/// Holds only the view model, so one instance can run several exports in a row.
/// </summary>
sealed class ScheduleDocumentExporter3
{

    /// <summary>
    /// Every piece of data comes from this object: congregation name, language strings and culture,
    /// date settings, categories, tasks, duties and name lookups.
    /// </summary>
    readonly CongregationDataViewModel _appCore;
    public ScheduleDocumentExporter3(CongregationDataViewModel appCore)
    {
        _appCore = appCore;
    }

    /// <summary>
    /// A duty counts only if its date is the same calendar day as month, ignoring the time. For
    /// example, month at 14:00 matches a duty at 09:00 that day, but not a duty one day later.
    /// </summary>
    public bool ExportScheduleDocument(DateTime month, NameFormat nameFormat, string templateFilePath, string outputFilePath, ExportFormat exportFormat)
    {
        try
        {
            // Create a Document instance
            var doc = new Spire.Doc.Document();
            // The template must load and have at least two tables in its first section. Otherwise
            // an exception is thrown and the method returns false.
            doc.LoadFromFile(templateFilePath);


            // Create document styles
            ParagraphStyle style = new ParagraphStyle(doc)
            {
                Name = "paragraphstyle"
            };
            // Paragraphs added for the second and later task rows use this 10-point style. The
            // first row keeps the template's own formatting because only its text is replaced.
            style.CharacterFormat.FontSize = 10f;
            doc.Styles.Add(style);



            HelperMethods.ReplaceDocumentText(doc, "@MaintenanceScheduleCongregationName@", _appCore.Congregation.Name);
            HelperMethods.ReplaceDocumentText(doc, "@MaintenanceScheduleMonth@", _appCore.CongregationLanguageUI.MaintenanceScheduleMonthly);
            // The month is formatted in the congregation's language culture as the full month
            // name, a comma and a four-digit year. The two flags are Spire's case-sensitive and
            // whole-word options.
            doc.Replace("@Month@", month.ToString("MMMM, yyyy", _appCore.CongregationLanguageCultureInfo), true, true);
            HelperMethods.ReplaceDocumentText(doc, "@AssignedTo@", _appCore.CongregationLanguageUI.AssignedTo);
            // The printed stamp uses the current local time, formatted with the user's date format
            // setting.
            HelperMethods.ReplaceDocumentText(doc, "@Printed@", _appCore.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_appCore.Settings.DateFormat));





            // Index 1 selects the second table; the first table is left as it is. If that element
            // is not a Table, the cast yields null and the later Clone call throws into the catch.
            Spire.Doc.Table maintenanceScheduleTableTemplate = doc.Sections[0].Tables[1] as Spire.Doc.Table;


            // Keeps an empty paragraph out of the space before the first table. Each later table
            // gets one, which separates it from the table before it.
            bool isFirstCategory = true;
            Paragraph paragraph;
            foreach (var category in _appCore.MaintenanceTaskCategoriesList)
            {
                // This query is deferred, so it runs once for the count and again for the row
                // loop.
                var maintenanceTasksOfCategory = _appCore.MaintenanceTasksList.Where(t => t.CategoryID == category.ID);

                // A category with no tasks adds no table and does not use up the first-category
                // flag.
                if (maintenanceTasksOfCategory.Count() == 0) continue;

                if (isFirstCategory)
                {
                    isFirstCategory = false;
                }
                else
                {
                    paragraph = doc.Sections[0].AddParagraph();
                }

                // The clone is appended at the end of the section. The template stays in place
                // until after the loop so that every category can still be cloned from it.
                Spire.Doc.Table table = maintenanceScheduleTableTemplate.Clone();
                doc.Sections[0].Tables.Add(table);
                table.Replace("@TaskCategoryName@", category.Name, true, true);


                // Row 0 is changed only by the category-name replacement. Row 1 is the template's
                // data row, which the first task fills in place.
                int rowCounter = 1;
                foreach (var maintenanceTask in maintenanceTasksOfCategory)
                {
                    if (rowCounter == 1)
                    {
                        table.Rows[rowCounter].Cells[0].Paragraphs[0].Text = maintenanceTask.Name;
                    }
                    else
                    {
                        // Each later task adds exactly one row, so the new row's index equals
                        // rowCounter. For example, the second task adds row 2 and the third adds
                        // row 3.
                        table.AddRow(true);
                        paragraph = table.Rows[rowCounter].Cells[0].AddParagraph();
                        paragraph.ApplyStyle(style.Name);
                        paragraph.AppendText(maintenanceTask.Name);
                    }


                    // Each of the four slots takes the first duty for this task on that day with
                    // the matching slot type (U1 to U4) that names an assignee. A duty names an
                    // assignee if it has a positive UserID or a non-empty neighbour congregation
                    // ID; a duty with neither leaves its slot blank.
                    var dutyOfMonth1 = _appCore.DutiesList.FirstOrDefault(x => x.Date.Date == month.Date && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.MaintenanceTaskID == maintenanceTask.ID && x.Type == DutyTypes.MaintenanceTaskU1);
                    var dutyOfMonth2 = _appCore.DutiesList.FirstOrDefault(x => x.Date.Date == month.Date && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.MaintenanceTaskID == maintenanceTask.ID && x.Type == DutyTypes.MaintenanceTaskU2);
                    var dutyOfMonth3 = _appCore.DutiesList.FirstOrDefault(x => x.Date.Date == month.Date && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.MaintenanceTaskID == maintenanceTask.ID && x.Type == DutyTypes.MaintenanceTaskU3);
                    var dutyOfMonth4 = _appCore.DutiesList.FirstOrDefault(x => x.Date.Date == month.Date && (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID)) && x.MaintenanceTaskID == maintenanceTask.ID && x.Type == DutyTypes.MaintenanceTaskU4);

                    string assignedTo1 = string.Empty;
                    string assignedTo2 = string.Empty;
                    string assignedTo3 = string.Empty;
                    string assignedTo4 = string.Empty;




                    // Turns the assignment kind into a label. For group kinds, UserID holds the
                    // group's ID. Any kind not listed here leaves the slot as an empty string.
                    if (dutyOfMonth1 != null)
                    {
                        if (dutyOfMonth1.AssignTo == AssignToTypes.Person)
                        {
                            assignedTo1 = _appCore.GetPersonLabel(dutyOfMonth1.UserID, nameFormat, false);
                        }
                        else if (dutyOfMonth1.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            assignedTo1 = _appCore.GetFieldServiceGroupName(dutyOfMonth1.UserID);
                        }
                        else if (dutyOfMonth1.AssignTo == AssignToTypes.OtherGroup)
                        {
                            assignedTo1 = _appCore.GetOtherGroupName(dutyOfMonth1.UserID);
                        }
                        else if (dutyOfMonth1.AssignTo == AssignToTypes.NeighborCongregation)
                        {
                            assignedTo1 = _appCore.GetCongregationNameForAssignment(dutyOfMonth1.NeighborCongregationID, null);
                        }
                        else if (dutyOfMonth1.AssignTo == AssignToTypes.MyCongregation)
                        {
                            assignedTo1 = _appCore.Congregation.Name;
                        }
                    }

                    // Same mapping as slot 1, applied to the second slot; slots 3 and 4 below
                    // repeat it unchanged.
                    if (dutyOfMonth2 != null)
                    {
                        if (dutyOfMonth2.AssignTo == AssignToTypes.Person)
                        {
                            assignedTo2 = _appCore.GetPersonLabel(dutyOfMonth2.UserID, nameFormat, false);
                        }
                        else if (dutyOfMonth2.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            assignedTo2 = _appCore.GetFieldServiceGroupName(dutyOfMonth2.UserID);
                        }
                        else if (dutyOfMonth2.AssignTo == AssignToTypes.OtherGroup)
                        {
                            assignedTo2 = _appCore.GetOtherGroupName(dutyOfMonth2.UserID);
                        }
                        else if (dutyOfMonth2.AssignTo == AssignToTypes.NeighborCongregation)
                        {
                            assignedTo2 = _appCore.GetCongregationNameForAssignment(dutyOfMonth2.NeighborCongregationID, null);
                        }
                        else if (dutyOfMonth2.AssignTo == AssignToTypes.MyCongregation)
                        {
                            assignedTo2 = _appCore.Congregation.Name;
                        }
                    }


                    if (dutyOfMonth3 != null)
                    {
                        if (dutyOfMonth3.AssignTo == AssignToTypes.Person)
                        {
                            assignedTo3 = _appCore.GetPersonLabel(dutyOfMonth3.UserID, nameFormat, false);
                        }
                        else if (dutyOfMonth3.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            assignedTo3 = _appCore.GetFieldServiceGroupName(dutyOfMonth3.UserID);
                        }
                        else if (dutyOfMonth3.AssignTo == AssignToTypes.OtherGroup)
                        {
                            assignedTo3 = _appCore.GetOtherGroupName(dutyOfMonth3.UserID);
                        }
                        else if (dutyOfMonth3.AssignTo == AssignToTypes.NeighborCongregation)
                        {
                            assignedTo3 = _appCore.GetCongregationNameForAssignment(dutyOfMonth3.NeighborCongregationID, null);
                        }
                        else if (dutyOfMonth3.AssignTo == AssignToTypes.MyCongregation)
                        {
                            assignedTo3 = _appCore.Congregation.Name;
                        }
                    }

                    if (dutyOfMonth4 != null)
                    {
                        if (dutyOfMonth4.AssignTo == AssignToTypes.Person)
                        {
                            assignedTo4 = _appCore.GetPersonLabel(dutyOfMonth4.UserID, nameFormat, false);
                        }
                        else if (dutyOfMonth4.AssignTo == AssignToTypes.FieldServiceGroup)
                        {
                            assignedTo4 = _appCore.GetFieldServiceGroupName(dutyOfMonth4.UserID);
                        }
                        else if (dutyOfMonth4.AssignTo == AssignToTypes.OtherGroup)
                        {
                            assignedTo4 = _appCore.GetOtherGroupName(dutyOfMonth4.UserID);
                        }
                        else if (dutyOfMonth4.AssignTo == AssignToTypes.NeighborCongregation)
                        {
                            assignedTo4 = _appCore.GetCongregationNameForAssignment(dutyOfMonth4.NeighborCongregationID, null);
                        }
                        else if (dutyOfMonth4.AssignTo == AssignToTypes.MyCongregation)
                        {
                            assignedTo4 = _appCore.Congregation.Name;
                        }
                    }





                    // The first row writes into the template's existing paragraphs. Later rows
                    // append new paragraphs in the 10-point style, one per cell, in the same
                    // column order: task, then slots 1 to 4.
                    if (rowCounter == 1)
                    {
                        table.Rows[rowCounter].Cells[1].Paragraphs[0].Text = assignedTo1;
                        table.Rows[rowCounter].Cells[2].Paragraphs[0].Text = assignedTo2;
                        table.Rows[rowCounter].Cells[3].Paragraphs[0].Text = assignedTo3;
                        table.Rows[rowCounter].Cells[4].Paragraphs[0].Text = assignedTo4;
                    }
                    else
                    {
                        paragraph = table.Rows[rowCounter].Cells[1].AddParagraph();
                        paragraph.ApplyStyle(style.Name);
                        paragraph.AppendText(assignedTo1);

                        paragraph = table.Rows[rowCounter].Cells[2].AddParagraph();
                        paragraph.ApplyStyle(style.Name);
                        paragraph.AppendText(assignedTo2);

                        paragraph = table.Rows[rowCounter].Cells[3].AddParagraph();
                        paragraph.ApplyStyle(style.Name);
                        paragraph.AppendText(assignedTo3);

                        paragraph = table.Rows[rowCounter].Cells[4].AddParagraph();
                        paragraph.ApplyStyle(style.Name);
                        paragraph.AppendText(assignedTo4);
                    }

                    rowCounter++;
                }


            }



            // The template table is removed so that only the filled copies are saved. If no
            // category had tasks, the output has no schedule table at all.
            doc.Sections[0].Tables.Remove(maintenanceScheduleTableTemplate);




            // Save
            if (exportFormat == ExportFormat.Word)
            {
                // An exportFormat value not handled here writes no file, yet the method still
                // returns true.
                doc.SaveToFile(outputFilePath, FileFormat.Docx);
            }
            else if (exportFormat == ExportFormat.PDF)
            {
                doc.SaveToFile(outputFilePath, FileFormat.PDF);
            }
            else if (exportFormat == ExportFormat.RTF)
            {
                doc.SaveToFile(outputFilePath, FileFormat.Rtf);
            }
            else if (exportFormat == ExportFormat.Image)
            {
                // Only page 0 is rendered, and it is written to disk as PNG whatever image type it
                // was rendered as.
                Image image = doc.SaveToImages(0, ImageType.Bitmap);
                image.Save(outputFilePath, ImageFormat.Png);
            }



            doc.Close();
            return true;
        }
        catch (Exception ex)
        {
            // After reporting, control falls through to return false.
            HelperMethods.ReportException(ex, _appCore.ProgramUI);
        }


        return false;
    }
}
