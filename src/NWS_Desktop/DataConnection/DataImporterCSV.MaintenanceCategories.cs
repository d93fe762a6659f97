/*
 * Reads a CSV file row by row and makes a new maintenance task category from each row with a
 * non-blank name, taking its ID from the passed data object. Errors are not thrown but returned as
 * text with whatever categories were built.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NWS_Desktop.DataConnection {
    internal static partial class DataImporterCSV {
        public static (string, List<MaintenanceTaskCategory>) ImportMaintenanceCategoriesFromCSV(string fileName, NWSDataObject _brilevioDataObject) {
            string errorString = "";
            List<MaintenanceTaskCategory> retList = new List<MaintenanceTaskCategory>();

            try {
                foreach (var curCSVRecord in HelperMethods.GetCSVRecords(fileName, false, false)) {
                    string name = "";
                    // Rows without a name column keep an empty name and are skipped below.
                    if (HelperMethods.HasProperty(curCSVRecord, "name")) {
                        name = curCSVRecord.name;
                    }
                    if (!string.IsNullOrWhiteSpace(name)) {
                        // A new ID is only requested for rows that are kept.
                        MaintenanceTaskCategory newCategory = new MaintenanceTaskCategory {
                            ID = _brilevioDataObject.MaintenanceTaskCategoriesNextID(),
                            Name = name,
                        };
                        retList.Add(newCategory);
                    }
                }
            } catch (IOException) {
                errorString += Environment.NewLine +
                    "DataImporterCSV - Import Maintenance Categories from CSV - IOERROR" + Environment.NewLine +
                    "CSV File already open. Please close before Importing.";
            } catch (Exception e) {
                errorString += "DataImporterCSV - ImportMaintenanceCategoriesFromCSV()" + Environment.NewLine +
                    e.ToString();
            }
            // After a failure the list still holds categories made before the exception, so error
            // text can come with a partial list.
            return (errorString, retList);
        }
    }
}
