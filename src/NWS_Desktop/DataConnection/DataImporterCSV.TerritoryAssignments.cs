/*
 * Imports territory assignment rows from a CSV file into the in-memory data object and returns a
 * text log of what happened to each row. Each row is read through several accepted column-name
 * aliases. The row is then matched to an existing territory, first by ID and then by category plus
 * number and suffix. Rows that have a date, match a territory, pass the retention cutoff and are
 * not duplicates become new assignments through UpdateAssignment. Every skip or error is written
 * to the returned log rather than thrown.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    static partial class DataImporterCSV
    {
        public static string ImportTerritoryAssignmentsFromCSV(string fileName, NWSDataObject nwsDataObject)
        {
            // The log header uses an invariant-culture date so its format does not depend on the
            // user's regional settings, followed by the program version.
            string log = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " Import Territory Assignments from CSV - " + ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;
            log += "No Territory Selected. Attempting to match Territory using Territory ID, Category and/or Territory Number." + Environment.NewLine + Environment.NewLine;

            try
            {
                // The whole loop sits inside the try, so an exception on one row stops all later
                // rows. Assignments already added for earlier rows stay in the data object.
                var allRecords = HelperMethods.GetCSVRecords(fileName, false, false);
                // Starts at 1 so the log numbers rows the way a user counts them.
                int recordCounter = 1;

                foreach (dynamic record in allRecords)
                {
                    log += " - Importing Record " + recordCounter.ToString() + ": " + Environment.NewLine;
                    recordCounter++;
                    // Writes every raw row as JSON to the console as a debug trace. It has no
                    // effect on the import.
                    Console.WriteLine("record: " + JsonConvert.SerializeObject(record));

                    int territoryID = 0;
                    if (HelperMethods.HasProperty(record, "territoryid"))
                    {
                        // A missing or non-numeric value leaves territoryID at 0, because TryParse
                        // sets its out value to 0 on failure. An ID of 0 is never used for the ID
                        // lookup below.
                        int.TryParse(record.territoryid, out territoryID);
                    }

                    string territoryCategoryCode = "";
                    if (HelperMethods.HasProperty(record, "categorycode"))
                    {
                        territoryCategoryCode = (string)record.categorycode;
                    }

                    string territoryCategoryName = "";
                    // Only the first alias column that exists is read, in the order categoryname,
                    // territorycategory, category. If that column is present but blank, the later
                    // aliases are not tried.
                    if (HelperMethods.HasProperty(record, "categoryname"))
                    {
                        territoryCategoryName = (string)record.categoryname;
                    }
                    else if (HelperMethods.HasProperty(record, "territorycategory"))
                    {
                        territoryCategoryName = (string)record.territorycategory;
                    }
                    else if (HelperMethods.HasProperty(record, "category"))
                    {
                        territoryCategoryName = (string)record.category;
                    }

                    int territoryNumber = 0;
                    // The same alias rule applies here: territorynumber wins over number, and an
                    // unparsable value gives 0.
                    if (HelperMethods.HasProperty(record, "territorynumber"))
                    {
                        int.TryParse(record.territorynumber, out territoryNumber);
                    }
                    else if (HelperMethods.HasProperty(record, "number"))
                    {
                        int.TryParse(record.number, out territoryNumber);
                    }

                    string suffix = "";
                    if (HelperMethods.HasProperty(record, "suffix"))
                    {
                        suffix = (string)record.suffix;
                    }

                    DateTime? dateAssigned = null;
                    DateTime? dateCompleted = null;

                    if (HelperMethods.HasProperty(record, "dateassigned"))
                    {
                        string dateString = (string)record.dateassigned;
                        // The date format comes from the current culture's short date pattern, so
                        // the same file can parse differently on machines with other regional
                        // settings.
                        dateAssigned = HelperMethods.GetNullableDateFromString(dateString, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    }
                    else if (HelperMethods.HasProperty(record, "assigned"))
                    {
                        string dateString = (string)record.assigned;
                        dateAssigned = HelperMethods.GetNullableDateFromString(dateString, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    }

                    // For the completion date, the alias order is datecheckedin, datecompleted,
                    // datereturned, then returned.
                    if (HelperMethods.HasProperty(record, "datecheckedin"))
                    {
                        string dateString = (string)record.datecheckedin;
                        dateCompleted = HelperMethods.GetNullableDateFromString(dateString, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    }
                    else if (HelperMethods.HasProperty(record, "datecompleted"))
                    {
                        string dateString = (string)record.datecompleted;
                        dateCompleted = HelperMethods.GetNullableDateFromString(dateString, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    }
                    else if (HelperMethods.HasProperty(record, "datereturned"))
                    {
                        string dateString = (string)record.datereturned;
                        dateCompleted = HelperMethods.GetNullableDateFromString(dateString, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    }
                    else if (HelperMethods.HasProperty(record, "returned"))
                    {
                        string dateString = (string)record.returned;
                        dateCompleted = HelperMethods.GetNullableDateFromString(dateString, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    }

                    int campaignID = 0;
                    if (HelperMethods.HasProperty(record, "campaignid"))
                    {
                        int.TryParse(record.campaignid, out campaignID);
                    }

                    // These IDs are declared inside the loop, so a publisher or group found for
                    // one row never carries over to the next. They stay 0 when no match is found.
                    int publisherID = 0;
                    string publisherName = "";
                    if (HelperMethods.HasProperty(record, "publisher"))
                    {
                        publisherName = (string)record.publisher;
                    }

                    int fieldServiceGroupID = 0;
                    string fieldServiceGroupName = "";
                    if (HelperMethods.HasProperty(record, "fieldservicegroup"))
                    {
                        fieldServiceGroupName = (string)record.fieldservicegroup;
                    }

                    // A row needs at least one of the two dates. Otherwise it falls to the else
                    // branch at the end and is skipped.
                    if (dateAssigned != null || dateCompleted != null) {
                        var territory = (Territory)null;

                        // An ID that matches no territory is not an error. Matching then continues
                        // with category, number and suffix.
                        if (territoryID > 0)
                        {
                            territory = nwsDataObject.Territories.FirstOrDefault(x => x.ID == territoryID);
                        }

                        if (territory == null)
                        {
                            var territoryCategory = (TerritoryCategory)null;
                            // Takes the first category whose code or name equals the row's value
                            // after trimming and lower-casing. For example, a row code "b" matches
                            // a category with code "B ". When the row has no code, an empty value
                            // cannot equal a non-blank code, so only the name can match.
                            territoryCategory = nwsDataObject.TerritoryCategories.FirstOrDefault(x => (!String.IsNullOrWhiteSpace(x.Code) && x.Code.Trim().ToLower() == territoryCategoryCode.Trim().ToLower()) || (!String.IsNullOrWhiteSpace(x.Name) && x.Name.Trim().ToLower() == territoryCategoryName.Trim().ToLower()));
                            if (territoryCategory != null)
                            {
                                var typeID = territoryCategory.ID;
                                // Suffixes are compared by upper-casing both sides, so "a" and "A"
                                // are treated as the same.
                                territory = nwsDataObject.Territories.FirstOrDefault(x => x.Number == territoryNumber  && x.CategoryID == typeID && x.Suffix.ToUpper() == suffix.ToUpper());
                            }
                            else
                            {
                                // Without a known category, the first territory with that number
                                // and suffix is taken from any category. If several categories
                                // reuse the same number, the row may attach to whichever comes
                                // first in the list.
                                territory = nwsDataObject.Territories.FirstOrDefault(x => x.Number == territoryNumber && x.Suffix.ToUpper() == suffix.ToUpper());
                            }
                        }

                        if (territory == null)
                        {
                            log += "   - Territory does not exist or could not be matched. Not importing. (ID: " + territoryID.ToString() + ", Number: " + territoryNumber.ToString() + ", Category: " + territoryCategoryName + ")" + Environment.NewLine;
                        }
                        else
                        {
                            // Only the completion date is checked against the retention cutoff. A
                            // row with just an old assigned date still imports. Continue skips
                            // straight to the next row.
                            if (dateCompleted != null && dateCompleted < ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE)
                            {
                                log += "   - Territory Assignment is too old and violates Branch Data Retention Policy. Not importing. (Number: " + territoryNumber.ToString() + ")" + Environment.NewLine;
                                continue;
                            }

                            // A duplicate means the same territory with exactly equal assigned and
                            // completed dates. Two nulls compare as equal here, so a row repeating
                            // an open assignment is also caught.
                            var existingAssignment = nwsDataObject.TerritoryAssignments.FirstOrDefault(x => x.TerritoryID == territory.ID && x.DateAssigned == dateAssigned && x.DateCompleted == dateCompleted);

                            if (existingAssignment != null)
                            {
                                log += "   - Territory Assignment already exists. Not importing." + Environment.NewLine;
                            }
                            else
                            {
                                // The success line is logged before the publisher and group
                                // lookups. A failed lookup below adds a warning, but the
                                // assignment is still created with that ID left at 0.
                                log += "   + New Territory Assignment Imported! (Number: " + territory.Number.ToString() + ")" + Environment.NewLine;
                                if (!String.IsNullOrWhiteSpace(publisherName))
                                {
                                    // Publishers are matched by display name after trimming and
                                    // lower-casing, and the first match in the list wins.
                                    var existingPublisher = nwsDataObject.PersonsList.FirstOrDefault(x => x.DisplayName.Trim().ToLower() == publisherName.Trim().ToLower());
                                    if (existingPublisher != null)
                                    {
                                        publisherID = existingPublisher.PersonID;
                                    }
                                    else
                                    {
                                        log += "    - Publisher could not be added to Territory Assignment. No publisher found with Display Name = " + publisherName + Environment.NewLine;
                                    }
                                }

                                if (!String.IsNullOrWhiteSpace(fieldServiceGroupName))
                                {
                                    // Field service groups are matched the same way, by trimmed,
                                    // lower-cased name.
                                    var existingFieldServiceGroup = nwsDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.Name.Trim().ToLower() == fieldServiceGroupName.Trim().ToLower());
                                    if (existingFieldServiceGroup != null)
                                    {
                                        fieldServiceGroupID = existingFieldServiceGroup.ID;
                                    }
                                    else
                                    {
                                        log += "    - Field Service Group could not be added to Territory Assignment. No Field Service Group found with Name = " + fieldServiceGroupName + Environment.NewLine;
                                    }
                                }

                                var newTerritoryAssignment = new TerritoryAssignment
                                {
                                    ID = nwsDataObject.GenerateUniqueAssignmentId2(),
                                    TerritoryID = territory.ID,
                                    AssignedPublisherID = publisherID,
                                    AssignedFieldServiceGroupID = fieldServiceGroupID,
                                    CampaignID = campaignID
                                };

                                // Each date is set only when present, so a missing date leaves the
                                // value from the object's own initialisation.
                                if (dateAssigned != null)
                                {
                                    newTerritoryAssignment.DateAssigned = dateAssigned;
                                }

                                if (dateCompleted != null)
                                {
                                    newTerritoryAssignment.DateCompleted = dateCompleted;
                                }

                                // The new assignment is handed to the data object here. Nothing
                                // else in this method adds it to TerritoryAssignments, so later
                                // rows in the same file see it in the duplicate check only if this
                                // call stores it there.
                                nwsDataObject.UpdateAssignment(newTerritoryAssignment, false, false);
                            }
                        }
                    } else
                    {
                        log += "   - DateAssigned and DateCompleted both missing. Cannot import." + Environment.NewLine;
                    }
                }
            }
            catch (System.IO.IOException)
            {
                // Every IOException gets the "file already open" message, whatever its actual
                // cause, and the import ends at that row.
                log += Environment.NewLine + "DataImporterCSV - Import Territory Assignments - IOERROR" + Environment.NewLine + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                // Any other exception is appended with its full text, and the log built so far is
                // still returned.
                log += Environment.NewLine + "DataImporterCSV - Import Territory Assignments - ERROR" + Environment.NewLine + ex.ToString();
            }

            return log;
        }
    }
}
