/*
 * Reads a CSV file into DutyCSV records and returns them together with error text instead of
 * throwing. If a row fails partway, the rows read before it are still returned. Each row's date,
 * person, type and typename columns are optional, and a missing one keeps its default value.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    internal static partial class DataImporterCSV
    {

        public static (string messages, List<DutyCSV> duties) ImportDutiesFromCSV(string fileName, string selectedDateFormat = null)
        {

            string messages = "";
            List<DutyCSV> duties = new List<DutyCSV>();

            try
            {
                var records = HelperMethods.GetCSVRecords(fileName, false, false);

                foreach (var record in records)
                {
                    // With no date column, the duty keeps DateTime.MinValue. Otherwise only the
                    // first item of the parsed tuple is used.
                    DateTime d = new DateTime();

                    // The rows are dynamic objects. Each column is checked before it is read, so
                    // an absent column leaves its default.
                    if (HelperMethods.HasProperty(record, "date"))
                        d = (HelperMethods.GetDateFromString((string)record.date, selectedDateFormat)).Item1;

                    string person = "";
                    if (HelperMethods.HasProperty(record, "person"))
                        person = record.person;

                    string type = "";
                    if (HelperMethods.HasProperty(record, "type"))
                        type = record.type;

                    string typename = "";
                    if (HelperMethods.HasProperty(record, "typename"))
                        typename = record.typename;


                    DutyCSV duty = new DutyCSV
                    {
                        Date = d,
                        PersonName = person,
                        Type = type,
                        TypeName = typename
                    };

                    duties.Add(duty);
                }

            }
            catch (IOException)
            {
                // Every IOException gets this fixed file-already-open text, whatever its actual
                // cause.
                messages += Environment.NewLine + "DataImporterCSV - Import Duties from CSV - IO ERROR" + Environment.NewLine + "CSV File already open. Please close before Importing.";

            }
            catch (Exception ex)
            {
                // Any other failure appends the full exception text.
                messages += "DataImporterCSV - ImportDutiesFromCSV()" + Environment.NewLine + ex.ToString();
            }

            // Messages stays empty on success.
            return (messages, duties);
        }

    }
}
