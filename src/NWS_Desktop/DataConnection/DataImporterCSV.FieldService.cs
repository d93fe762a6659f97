/*
 * Reads a CSV file into dynamic rows and turns each valid row into a PublisherRecordCSV,
 * collecting a message for each rejected row instead of stopping. Each row must carry a month date
 * in yyyy-MM form that is not older than the program's keep start date. It must also identify a
 * person either by a positive person ID or by both a first and last name. Optional columns fill
 * the remaining record fields. The caller gets both the accumulated messages and the accepted
 * records together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.DataConnection
{
    internal static partial class DataImporterCSV
    {
        /// <summary>
        /// The status string stays empty unless a row is rejected or an exception occurs, so an
        /// empty status means every row was accepted.
        /// </summary>
        public static (string ImportStatus, List<PublisherRecordCSV> Records) ImportFieldServiceFromCSV(string fileName)
        {
            string errorMessages = "";
            var lstRecords = new List<PublisherRecordCSV>();

            try
            {
                var lstCSV = HelperMethods.GetCSVRecords(fileName, false, false);

                foreach (dynamic csv in lstCSV)
                {
                    // MinValue acts as the "no usable date" sentinel, since TryParseExact also
                    // leaves its output at MinValue when parsing fails.
                    DateTime date = DateTime.MinValue;

                    if (HelperMethods.HasProperty(csv, "date"))
                    {
                        // Only the year and month are read, so a value such as
                        // year-dash-two-digit-month becomes midnight on the first day of that
                        // month.
                        DateTime.TryParseExact(csv.date, "yyyy-MM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date);
                    }
                    else
                    {
                        errorMessages += " - Cannot Import record. Missing Date." + Environment.NewLine;
                        // A row with no date column is dropped at once, before any of the name or
                        // ID checks run.
                        continue;
                    }

                    if (date == DateTime.MinValue)
                    {
                        // An unreadable date is reported but needs no continue, because the else
                        // chain already keeps the row from being built.
                        errorMessages += " - Cannot Import record. Cannot read Date, format incorrect. Please use 'yyyy-MM'. Date: " + csv.date + Environment.NewLine;
                    }
                    else if (date < ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE)
                    {
                        errorMessages += " - Cannot Import record. Date is too old. Date: " + csv.date + Environment.NewLine;
                    }
                    else
                    {
                        string firstName = "";
                        string lastName = "";

                        if (HelperMethods.HasProperty(csv, "firstname"))
                        {
                            firstName = csv.firstname;
                        }

                        if (HelperMethods.HasProperty(csv, "lastname"))
                        {
                            lastName = csv.lastname;
                        }

                        // Zero means "no ID". A blank or non-numeric personid leaves it at zero,
                        // because a failed TryParse sets its output to zero.
                        int personID = 0;

                        if (HelperMethods.HasProperty(csv,"personid"))
                        {
                            int.TryParse(csv.personid, out personID);
                        }

                        // A positive ID alone is enough, even with both names blank. Without one,
                        // both names are required, and a negative ID counts as none.
                        if (personID > 0 || (!string.IsNullOrWhiteSpace(firstName) && !string.IsNullOrWhiteSpace(lastName)))
                        {
                            var record = new PublisherRecordCSV()
                            {
                                FirstName = firstName,
                                LastName = lastName,
                                PersonID = personID,
                            };

                            if (date != DateTime.MinValue)
                            {
                                record.Date = date;
                            }

                            if (HelperMethods.HasProperty(csv, "sharedinministry"))
                            {
                                string sharedString = csv.sharedinministry;
                                // Any value whose first character is t or T counts as true, for
                                // example "True" or "t". An empty value yields the null character,
                                // which counts as false.
                                record.SharedInMinistry = char.ToUpper(sharedString.FirstOrDefault()) == 'T';
                            }
                            if (HelperMethods.HasProperty(csv, "hours"))
                            {
                                // A non-numeric hours value becomes null instead of rejecting the
                                // row, and the bible studies and credit columns are handled the
                                // same way.
                                record.Hours = float.TryParse(csv.hours, out float result) ? (float?)result : null;
                            }
                            if (HelperMethods.HasProperty(csv, "biblestudies"))
                            {
                                record.BibleStudies = int.TryParse(csv.biblestudies, out int result) ? (int?)result : null;
                            }
                            if (HelperMethods.HasProperty(csv, "credit"))
                            {
                                record.Credit = int.TryParse(csv.credit, out int result) ? (int?)result : null;
                            }
                            if (HelperMethods.HasProperty(csv, "ap"))
                            {
                                string apString = csv.ap;
                                record.AP = char.ToUpper(apString.FirstOrDefault()) == 'T';
                            }
                            if (HelperMethods.HasProperty(csv, "remarks"))
                            {
                                record.Remarks = csv.remarks;
                            }

                            lstRecords.Add(record);
                        }
                        else if (string.IsNullOrWhiteSpace(firstName))
                        {
                            errorMessages += " - Cannot Import record. First Name is missing or blank." + Environment.NewLine;
                        }
                        else if (string.IsNullOrWhiteSpace(lastName))
                        {
                            errorMessages += " - Cannot Import record. Last Name is missing or blank." + Environment.NewLine;
                        }
                    }
                }
            }
            catch (System.IO.IOException)
            {
                // Any IOException is reported as the file already being open. Rows not yet read
                // are skipped, but records gathered before the failure are still returned.
                errorMessages += Environment.NewLine + "DataImporterCSV - Import FieldService from CSV - IOERROR" + Environment.NewLine + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                errorMessages += "DataImporterCSV - ImportFieldServiceFromCSV()" + Environment.NewLine + ex.ToString();
            }

            return (errorMessages, lstRecords);
        }
    }
}
