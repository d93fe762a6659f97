/*
 * Fills a Word template with one year's maintenance schedule and saves it as Word, RTF, PDF or a
 * PNG image. ExportSchedule loads the template and replaces the header placeholders. It then
 * clones the second table of the first section once per task, walking categories in list order,
 * and writes each month's assignees into that clone. Finally it removes the template table, puts
 * in month names from the congregation's culture and saves. All data comes from the view model
 * given to the constructor, and any exception is reported and returned as false.
 */
using System;
using System.Linq;
using NWS_Desktop.UI_Objects.Enums;
using helper = NWS_Desktop.Helpers.HelperMethods;

internal sealed class MaintenanceScheduleExporter {
    /// <summary>
    /// Source of the congregation, tasks, duties, language strings and settings; it is held by
    /// reference, so the export reads its state at the moment ExportSchedule runs.
    /// </summary>
    readonly CongregationDataViewModel viewModel;
    public MaintenanceScheduleExporter(CongregationDataViewModel congregationData) {
        viewModel = congregationData;
    }
    /// <summary>
    /// docPath is the template to load and exportedFilePath the output; year selects which duties
    /// fill the month cells. Returns true once saving finishes and false after an exception has
    /// been reported.
    /// </summary>
    public bool ExportSchedule(int year, NameFormat nameFormat, string docPath, string exportedFilePath, ExportFormat format) {
        try {
            var doc = new Spire.Doc.Document();
            doc.LoadFromFile(docPath);
            var maintenanceTaskNameStyle = new Spire.Doc.Documents.ParagraphStyle(doc) {
                Name = "MaintenanceTaskName"
            };
            maintenanceTaskNameStyle.CharacterFormat.FontSize = 9;
            doc.Styles.Add(maintenanceTaskNameStyle);
            helper.ReplaceDocumentText(doc, "ScheduleTitle", viewModel.Congregation.Name);
            helper.ReplaceDocumentText(doc, "Schedule", viewModel.CongregationLanguageUI.MaintenanceScheduleYearly);
            helper.ReplaceDocumentText(doc, "ScheduleYear", year.ToString());
            // The stamp is the localized Printed label plus the current local date and time, in
            // the date format from settings.
            helper.ReplaceDocumentText(doc, "ScheduleCreated", viewModel.CongregationLanguageUI.Printed + ": " + DateTime.Now.ToString(viewModel.Settings.DateFormat));
            // Index 1 means the template's first section must hold at least two tables; this one
            // is the per-task pattern every clone starts from.
            Spire.Doc.Table originTable = doc.Sections[0].Tables[1] as Spire.Doc.Table;
            // The first clone goes in directly, and each later one is preceded by an empty
            // paragraph so consecutive tables stay apart.
            Boolean firstPage = true;
            foreach (var category in viewModel.MaintenanceTaskCategoriesList) {
                // Tasks keep their MaintenanceTasksList order within each category; a category
                // with no tasks adds nothing.
                var categoryTasks = viewModel.MaintenanceTasksList.Where(mt => mt.CategoryID == category.ID);
                if (categoryTasks.Count() != 0) {
                    foreach (var task in categoryTasks) {
                        if (firstPage)
                            firstPage = false;
                        else
                            doc.Sections[0].AddParagraph();
                        // The Category and Task placeholders are replaced only inside this clone,
                        // case-sensitively and as whole words.
                        Spire.Doc.Table table = originTable.Clone();
                        doc.Sections[0].Tables.Add(table);
                        table.Replace("Category", category.Name, true, true);
                        table.Replace("Task", task.Name, true, true);
                        // Month i fills cell i - 1 of row index 2, so January lands in the first
                        // cell and December in the twelfth. A duty counts only if its date is
                        // exactly the first of that month: for year 2024 and i = 3 it must fall on
                        // 1 March 2024 and carry this task's ID.
                        for (int i = 1; i <= 12; i++) {
                            var taskAssignTo = "";
                            foreach (var duty in viewModel.DutiesList.Where(d => d.Date.Date == new DateTime(year, i, 1).Date && d.MaintenanceTaskID == task.ID)) {
                                // Each assignee kind gets its label through the view model and
                                // ends with a line break, except MyCongregation, which appends the
                                // congregation name with none.
                                if (duty.AssignTo == AssignToTypes.Person)
                                    taskAssignTo = taskAssignTo + viewModel.GetPersonLabel(duty.UserID, nameFormat, false) + Environment.NewLine;
                                else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
                                    taskAssignTo = taskAssignTo + viewModel.GetFieldServiceGroupName(duty.UserID) + Environment.NewLine;
                                else if (duty.AssignTo == AssignToTypes.OtherGroup)
                                    taskAssignTo = taskAssignTo + viewModel.GetOtherGroupName(duty.UserID) + Environment.NewLine;
                                else if (duty.AssignTo == AssignToTypes.NeighborCongregation)
                                    taskAssignTo = taskAssignTo + viewModel.GetCongregationNameForAssignment(duty.NeighborCongregationID, null) + Environment.NewLine;
                                else if (duty.AssignTo == AssignToTypes.MyCongregation)
                                    taskAssignTo += viewModel.Congregation.Name;
                            }
                            // Trimming drops the last line break; with no matching duty the cell
                            // text becomes empty.
                            table.Rows[2].Cells[i - 1].Paragraphs[0].Text = taskAssignTo.TrimEnd('\r', '\n');
                        }
                    }
                }
            }
            // Removed only after the loop, because every clone is copied from it; only the filled
            // copies remain.
            doc.Sections[0].Tables.Remove(originTable);
            // Month names are replaced after cloning, so the headers in every copied table receive
            // them too.
            helper.ReplaceDocumentText(doc, "MonthAJan", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(1));
            helper.ReplaceDocumentText(doc, "MonthBFeb", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(2));
            helper.ReplaceDocumentText(doc, "MonthCMar", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(3));
            helper.ReplaceDocumentText(doc, "MonthDApr", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(4));
            helper.ReplaceDocumentText(doc, "MonthEMay", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(5));
            helper.ReplaceDocumentText(doc, "MonthFJun", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(6));
            helper.ReplaceDocumentText(doc, "MonthGJul", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(7));
            helper.ReplaceDocumentText(doc, "MonthHAug", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(8));
            helper.ReplaceDocumentText(doc, "MonthISep", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(9));
            helper.ReplaceDocumentText(doc, "MonthJOct", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(10));
            helper.ReplaceDocumentText(doc, "MonthKNov", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(11));
            helper.ReplaceDocumentText(doc, "MonthLDec", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(12));
            helper.ReplaceDocumentText(doc, "Month1", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(1));
            helper.ReplaceDocumentText(doc, "Month2", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(2));
            helper.ReplaceDocumentText(doc, "Month3", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(3));
            helper.ReplaceDocumentText(doc, "Month4", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(4));
            helper.ReplaceDocumentText(doc, "Month5", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(5));
            helper.ReplaceDocumentText(doc, "Month6", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(6));
            helper.ReplaceDocumentText(doc, "Month7", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(7));
            helper.ReplaceDocumentText(doc, "Month8", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(8));
            helper.ReplaceDocumentText(doc, "Month9", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(9));
            helper.ReplaceDocumentText(doc, "Month10", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(10));
            helper.ReplaceDocumentText(doc, "Month11", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(11));
            helper.ReplaceDocumentText(doc, "Month12", viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(12));
            // A format other than these four saves no file, yet the method still returns true.
            if (format == ExportFormat.Word)
                doc.SaveToFile(exportedFilePath, Spire.Doc.FileFormat.Docx);
            else if (format == ExportFormat.RTF)
                doc.SaveToFile(exportedFilePath, Spire.Doc.FileFormat.Rtf);
            else if (format == ExportFormat.PDF)
                doc.SaveToFile(exportedFilePath, Spire.Doc.FileFormat.PDF);
            else if (format == ExportFormat.Image) {
                // Only page index 0 is rendered, and it is written as PNG whatever the file
                // extension.
                var image = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                image.Save(exportedFilePath, System.Drawing.Imaging.ImageFormat.Png);
            }
            doc.Close();
            return true;
        }
        catch (Exception ex) {
            helper.ReportException(ex, viewModel.ProgramUI);
            return false;
        }
    }
}
