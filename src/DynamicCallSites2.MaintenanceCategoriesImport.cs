/*
 * Turns a CSV file into maintenance task categories, one for each row whose categoryname value is
 * not blank, each given the next ID from the supplied view model. Errors are not thrown to the
 * caller; they come back as a message beside the categories built so far.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

internal static partial class DynamicCallSites2 {
    /// <summary>
    /// An empty message in the returned tuple signals success.
    /// </summary>
    public static (string, List<MaintenanceTaskCategory>) ReadTaskCategoriesFromCsv ( string csvFilePath, CongregationDataViewModel currentSequence ) {
        string errorMessage = string.Empty;
        string tmpValue;
        List<MaintenanceTaskCategory> results = new List<MaintenanceTaskCategory>();

        try {
            List<dynamic> records = HelperMethods.GetCSVRecords(csvFilePath);
            foreach ( dynamic record in records ) {
                // Reset per row so a row without a CategoryName column is skipped instead of reusing
                // the previous row's name.
                tmpValue = string.Empty;
                if ( HelperMethods.HasProperty(record, "categoryname") ) {
                    tmpValue = record.categoryname;
                }
                if ( !string.IsNullOrWhiteSpace(tmpValue) ) {
                    // The ID is drawn only for rows that are kept, so blank rows leave the
                    // sequence unchanged.
                    MaintenanceTaskCategory MaintenanceTaskCategory = new MaintenanceTaskCategory {
                        ID = currentSequence.NextCategoryId(),
                        Name = tmpValue
                    };

                    results.Add(MaintenanceTaskCategory);
                }
            }
        } catch ( IOException ) {
            // File is already open
            errorMessage += Environment.NewLine + "An error occurred while trying to read the file." + Environment.NewLine +  "Is the file already open?";

        } catch ( Exception ex ) {
            errorMessage += "An error occurred while trying to read the file: " + Environment.NewLine + ex.ToString();

        }

        // After an error, earlier rows' categories are still returned.
        return (errorMessage, results);
    }
}
