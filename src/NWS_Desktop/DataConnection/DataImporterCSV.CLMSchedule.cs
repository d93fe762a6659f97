/*
 * Reads a CLM rota CSV into a list of assignment records, one per row, and fills defaults when a
 * column is missing or cannot be parsed. Failures are caught and returned as text next to the rows
 * read so far, so callers must check the string rather than expect an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;

namespace NWS_Desktop.DataConnection
{
    // ==================== CLASS: DataImporterCSV =============================
    internal static partial class DataImporterCSV
    {
        /// <summary> Import the CLM rota from CSV file. </summary>
        /// <param name="fileName"> Selected CSV file to import from. </param>
        /// <returns> Returns tuple of: String (possible error) and List of CLMAssignmentCSV's. </returns>
        public static (string, List<CLMAssignmentCSV>) ImportCLMScheduleFromCSV(string fileName, string selectedDateFormat)
        {
            string importErrors = "";
            var assignemntsList = new List<CLMAssignmentCSV>();
            try
            {
                List<dynamic> records = HelperMethods.GetCSVRecords(fileName, false, false);
                foreach (var record in records)
                {
                    DateTime date = new DateTime();
                    // Without a date column the value stays at DateTime's default; only the first
                    // item of the parse tuple is used.
                    if (HelperMethods.HasProperty(record, "date")) date = HelperMethods.GetDateFromString(record.date, selectedDateFormat).Item1;
                    string personName = "";
                    if (HelperMethods.HasProperty(record, "person")) personName = record.person;
                    string partType = "";
                    if (HelperMethods.HasProperty(record, "parttype")) partType = record.parttype;
                    int school = 1; //default selection of school.
                    // A failed TryParse writes 0 into school, so it is reset here: "A" becomes 1
                    // and "2" stays 2.
                    if (HelperMethods.HasProperty(record, "school") && !int.TryParse(record.school, out school)) school = 1;
                    int languageGroupID = -2; //default selection of "show all".
                    // A failed parse leaves 0, which the next line turns into -2, so "abc" and "0"
                    // both end as -2 while "3" stays 3.
                    if (HelperMethods.HasProperty(record, "languagegroupid")) int.TryParse(record.languagegroupid, out languageGroupID);
                    if (languageGroupID <= 0) languageGroupID = -2; //Anything 0 or below becomes -2 = "show all".
                    var assignment = new CLMAssignmentCSV { Date = date, PersonName = personName, PartType = partType, School = school, LanguageGroupID = languageGroupID };
                    assignemntsList.Add(assignment);
                }
            }
            catch (IOException)
            {
                importErrors += Environment.NewLine + "DataImporterCSV - Import CLM Assignments from CSV - IO ERROR" + Environment.NewLine + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                importErrors += "DataImporterCSV - ImportCLMScheduleFromCSV()" + Environment.NewLine + ex.ToString();
            }
            // After an error the list holds only the rows added before the failure.
            return (importErrors, assignemntsList);
        }
    }
}
