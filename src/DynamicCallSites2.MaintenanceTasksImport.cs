/*
 * Reads a CSV file of maintenance tasks and turns each row that has both a title and a category
 * into a new MaintenanceTask, returning the tasks along with a text summary. Rows arrive as
 * dynamic records, so each column is checked with HasProperty first, and a missing column stays
 * empty. Categories not yet in the view model's list are created and saved while rows are read.
 * The tasks themselves are only returned here. Errors end the loop and are reported in the summary
 * instead of being thrown.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static partial class DynamicCallSites2
{
    #region CSV Processing Functions - MAINTENANCE TASK

    /// <summary>
    /// Tasks built before an exception stay in the returned list, so a failed import can return a
    /// partial list together with the error text.
    /// </summary>
    public static (string Summary, List<MaintenanceTask> MaintenanceTasks) ImportMaintenanceTasks(string fileName, CongregationDataViewModel dataViewModel)
    {
        string summaryString = string.Empty;
        List<MaintenanceTask> result = new();
        try
        {
            List<object> Summary = HelperMethods.GetCSVRecords(fileName, false, false);
            foreach (dynamic item in Summary)
            {
                string subject = string.Empty;
                if (HelperMethods.HasProperty(item, "Title"))
                {
                    subject = item.Title;
                }

                string categoryName = string.Empty;
                if (HelperMethods.HasProperty(item, "Category"))
                {
                    categoryName = item.Category;
                }

                string description = string.Empty;
                if (HelperMethods.HasProperty(item, "Notes"))
                {
                    description = item.Notes;
                }

                string link = string.Empty;
                if (HelperMethods.HasProperty(item, "Link"))
                {
                    link = item.Link;
                }

                List<DateTime> dates = new();
                if (HelperMethods.HasProperty(item, "Date_Completed"))
                {
                    // One cell can hold several dates separated by '|', so "1/5/24|3/12/24" yields
                    // two dates.
                    string[] dateParts = item.Date_Completed.Split('|');
                    foreach (string datePart in dateParts)
                    {
                        DateTime.TryParseExact(datePart, "M/d/yy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime itemDate);
                        // A failed parse leaves itemDate at default, so this check drops parts
                        // that aren't in month/day/two-digit-year form, such as "2024-01-05" or an
                        // empty part.
                        if (itemDate != default)
                        {
                            dates.Add(itemDate);
                        }
                    }
                }

                // Rows without a title or a category are skipped, and nothing about them goes into
                // the summary.
                if (!string.IsNullOrWhiteSpace(categoryName) && !string.IsNullOrWhiteSpace(subject))
                {
                    int ID = 0;
                    // Category names are matched by exact, case-sensitive comparison, so "Roof"
                    // and "roof" count as different categories.
                    MaintenanceTaskCategory maintenanceTaskCategory = dataViewModel.MaintenanceTaskCategoriesList.FirstOrDefault(x => x.Name == categoryName);
                    if (maintenanceTaskCategory is not null)
                    {
                        ID = maintenanceTaskCategory.ID;
                    }
                    else
                    {
                        // Each entry starts with a newline, so a non-empty summary begins with a
                        // line break.
                        summaryString = $"{summaryString}{Environment.NewLine}Created new maintenance task category: {categoryName}";
                        maintenanceTaskCategory = new()
                        {
                            ID = dataViewModel.NextCategoryId(),
                            Name = categoryName
                        };
                        dataViewModel.SaveCategory(maintenanceTaskCategory, false);
                        ID = maintenanceTaskCategory.ID;
                    }

                    MaintenanceTask maintenanceTask = new()
                    {
                        ID = dataViewModel.NextTaskId(),
                        Name = subject,
                        CategoryID = ID,
                        Description = description,
                        Link = link,
                        DatesCompleted = dates
                    };
                    result.Add(maintenanceTask);
                }
            }
        }
        catch (IOException)
        {
            summaryString = $"{summaryString}{Environment.NewLine}A Maintenance Task is using this file, please close it.{Environment.NewLine}Aborting current operation.";
        }
        catch (Exception ex)
        {
            // Appending the whole exception puts its type, message and stack trace into the
            // summary.
            summaryString = $"{summaryString}An error has occurred when downloading the Maintenance Tasks CSV.{Environment.NewLine}{ex}";
        }

        // The summary is empty when no category was created and no error occurred.
        return new(summaryString, result);
    }
    #endregion
}
