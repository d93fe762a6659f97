/*
 * Reads maintenance tasks from a CSV file into new MaintenanceTask objects, matching each row's
 * category by name against the data object's category list and creating any category that isn't
 * found. Problems are collected into a single text report that is returned with the tasks instead
 * of being thrown. New categories are written into the data object during the import, but this
 * method only returns the tasks and does not add them to it.
 */
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    static partial class DataImporterCSV
    {
        /// <summary>
        /// Returns the accumulated error text and the parsed tasks; an empty error string means
        /// nothing was reported.
        /// </summary>
        public static (string, List<MaintenanceTask>) ImportMaintenanceTasksFromCSV(string fileName, NWSDataObject _brilevioDataObject)
        {
            string sErrorsFound = "";
            List<MaintenanceTask> _maintenanceTasksList = new List<MaintenanceTask>();

            try
            {
                var csvRecords = HelperMethods.GetCSVRecords(fileName, false, false);
                foreach (var record in csvRecords)
                {
                    string name = "";
                    // Each optional column is checked before it is read, so a file without that
                    // column leaves the value as an empty string instead of failing.
                    if (HelperMethods.HasProperty(record, "name")) { name = record.name; }
                    string category = "";
                    if (HelperMethods.HasProperty(record, "category")) { category = record.category; }
                    string link = "";
                    if (HelperMethods.HasProperty(record, "link")) { link = record.link; }
                    string description = "";
                    if (HelperMethods.HasProperty(record, "description")) { description = record.description; }
                    List<DateTime> datesCompleted = new List<DateTime>();
                    if (HelperMethods.HasProperty(record, "datescompletedstring"))
                    {
                        // The column holds yyyyMM tokens joined by '|'; two such tokens produce
                        // two dates, each on the first day of its month.
                        var datescompleted = (record.datescompletedstring).Split('|');
                        foreach (var date in datescompleted)
                        {
                            DateTime completedDate = new DateTime();
                            DateTime.TryParseExact(date, "yyyyMM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out completedDate);
                            // A failed parse leaves the default DateTime, so bad or empty tokens,
                            // such as one after a trailing '|', are dropped without being
                            // reported.
                            if (completedDate != default(DateTime))
                            {
                                datesCompleted.Add(completedDate);
                            }
                        }
                    }
                    // Rows missing a name or a category are skipped silently and add nothing to
                    // the error report.
                    if (!string.IsNullOrWhiteSpace(category) && !string.IsNullOrWhiteSpace(name))
                    {
                        int divisionID = 0;
                        // Both sides are trimmed and lowercased, so " Pumps" in the file matches a
                        // stored "pumps".
                        MaintenanceTaskCategory category2 = _brilevioDataObject.MaintenanceTaskCategoriesList.FirstOrDefault(x => x.Name.Trim().ToLower() == category.Trim().ToLower());
                        if (category2 != null)
                        {
                            divisionID = category2.ID;
                        }
                        else
                        {
                            // A missing category is reported, but the row is still imported under
                            // the new category.
                            sErrorsFound += Environment.NewLine + " - Maintenance Category not found. Adding new Category: " + category;
                            MaintenanceTaskCategory newMaintenanceTaskCategory = new MaintenanceTaskCategory
                            {
                                ID = _brilevioDataObject.MaintenanceTaskCategoriesNextID(),
                                Name = category
                            };
                            _brilevioDataObject.AddUpdateMaintenanceTaskCategory(newMaintenanceTaskCategory, false);
                            divisionID = newMaintenanceTaskCategory.ID;
                        }

                        MaintenanceTask newMaintenanceTask = new MaintenanceTask()
                        {
                            ID = _brilevioDataObject.MaintenanceTasksNextID(),
                            Name = name,
                            CategoryID = divisionID,
                            Description = description,
                            Link = link,
                            DatesCompleted = datesCompleted
                        };
                        _maintenanceTasksList.Add(newMaintenanceTask);
                    }

                }
            }
            catch (IOException)
            {
                // Tasks parsed before the exception are still returned together with this message.
                sErrorsFound += Environment.NewLine + "DataImporterCSV - Import Maintenance Tasks from CSV - IOERROR" + Environment.NewLine + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                // The full exception text goes into the report, and the partial task list is
                // returned.
                sErrorsFound += "DataImporterCSV - ImportMaintenanceTasksFromCSV()" + Environment.NewLine + ex.ToString();
            }

            return (sErrorsFound, _maintenanceTasksList);
        }
    }
}
