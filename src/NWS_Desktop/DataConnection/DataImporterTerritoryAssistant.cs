/*
 * Reads a CSV export of territories and their assignment history into the congregation view model
 * and returns a text log of what it did. Each record is dynamic, and every column is optional and
 * checked with HasProperty. The territory number field gives a numeric number and its letters
 * become a category name. That category is matched or created, and the territory is looked up by
 * number, suffix and category or added. Rows with a last-assigned or last-returned date then add
 * an assignment linked to a person matched by display name; exceptions stop the loop and are
 * appended to the log.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.DataConnection
{
    public static class DataImporterTerritoryAssistant
    {
        /// <summary>
        /// dateFormat is passed to GetDateFromString for both date columns; errors raised inside
        /// the try come back as log text rather than exceptions.
        /// </summary>
        public static string ImportTerritoriesFromTerritoryAssistant(string fileName, CongregationDataViewModel _nwsDataObject, string dateFormat)
        {
            // The header line carries the current timestamp and the program's major and minor
            // version, separated by a semicolon.
            string importLog = $"{DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss")} Import log {ProgramConstants.MAJOR_VERSION};{ProgramConstants.MINOR_VERSION.ToString()}{Environment.NewLine}";
            try
            {
                var recordsList = HelperMethods.GetCSVRecords(fileName, false, false);

                foreach (dynamic record in recordsList)
                {
                    var recTerritoryNo = 0;
                    var recTerritoryCategoryName = string.Empty;

                    if (HelperMethods.HasProperty(record, "TerritoryNumber"))
                    {
                        string terrNoString = record.TerritoryNumber;
                        // If the field holds no digits, the match is empty, TryParse fails and the
                        // row is skipped below.
                        var match = Regex.Match(terrNoString, @"\d+").Value; // this will get us the first string of contiguous numbers, including leading zeroes

                        // Example: "07B" matches "07" and parses to 7; a digit run too large for
                        // int fails to parse and leaves 0.
                        int.TryParse(match, out recTerritoryNo); // stored as int32, so drop leading 0s.

                        // Letters anywhere in the field are joined, so "N-12S" gives the category
                        // name "NS" and "07B" gives "B".
                        recTerritoryCategoryName = new string(terrNoString.Where(c => Char.IsLetter(c)).ToArray()); // Also, allowing for the possibility a letter was included with the territory number.
                    }

                    var recTerritorySuffix = string.Empty;

                    if (HelperMethods.HasProperty(record, "Suffix"))
                    {
                        recTerritorySuffix = record.Suffix;
                    }

                    // The skip comes before any category or territory is created, so a literal "0"
                    // is also treated as empty.
                    if (recTerritoryNo == 0)
                    {
                        importLog += $"-> Skipping empty row or empty territory number." + Environment.NewLine;
                        continue;
                    }

                    Territory territoryDTO = null;

                    // A blank category name never matches, and a name matches either a category's
                    // Name or its Code, taking the first hit.
                    TerritoryCategory recTerritoryCategory = _nwsDataObject.TerritoryCategoriesList.FirstOrDefault(a => !string.IsNullOrWhiteSpace(recTerritoryCategoryName) && (a.Name == recTerritoryCategoryName || a.Code == recTerritoryCategoryName));

                    if (recTerritoryCategory != null)
                    {
                        // An existing territory is reused as found; its fields are not changed by
                        // the import.
                        territoryDTO = _nwsDataObject.TerritoriesList.FirstOrDefault(a => a.Number == recTerritoryNo && a.Suffix == recTerritorySuffix && a.CategoryID == recTerritoryCategory.ID);

                        if (territoryDTO == null)
                        {
                            importLog += $"-> Add new Territory record for #" + recTerritoryNo.ToString() + Environment.NewLine;
                            territoryDTO = new Territory()
                            {
                                ID = _nwsDataObject.GenerateUniqueTerritoryId(),
                                CategoryID = recTerritoryCategory.ID,
                                Number = recTerritoryNo,
                                Suffix = recTerritorySuffix,
                            };
                            _nwsDataObject.AddUpdateTerritory(territoryDTO, false);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(recTerritoryCategoryName))
                    {
                        // Reached only when letters were present but no category's Name or Code
                        // matched them.
                        importLog += $"-> New AssignmentCategory found for {recTerritoryCategoryName}{Environment.NewLine}";

                        // The new category uses the letters as both Name and Code, so later
                        // lookups can find it either way.
                        recTerritoryCategory = new TerritoryCategory()
                        {
                            ID = _nwsDataObject.GenerateCategoryId(),
                            Name = recTerritoryCategoryName,
                            Code = recTerritoryCategoryName
                        };

                        _nwsDataObject.SaveCategory(recTerritoryCategory, false);

                        importLog += $"-> Add new Territory record for #" + recTerritoryNo.ToString() + Environment.NewLine;

                        territoryDTO = new Territory()
                        {
                            ID = _nwsDataObject.GenerateUniqueTerritoryId(),
                            CategoryID = recTerritoryCategory.ID,
                            Number = recTerritoryNo,
                            Suffix = recTerritorySuffix,
                        };

                        _nwsDataObject.AddUpdateTerritory(territoryDTO, false);

                    }
                    else
                    {
                        // With no category, the match uses number and suffix with CategoryID 0.
                        territoryDTO = _nwsDataObject.TerritoriesList.FirstOrDefault(a => a.Number == recTerritoryNo && a.Suffix == recTerritorySuffix && a.CategoryID == 0);

                        if (territoryDTO == null)
                        {
                            importLog += $"-> Add new Territory record for #" + recTerritoryNo.ToString() + Environment.NewLine;

                            territoryDTO = new Territory()
                            {
                                ID = _nwsDataObject.GenerateUniqueTerritoryId(),
                                Number = recTerritoryNo,
                                Suffix = recTerritorySuffix,
                            };
                            _nwsDataObject.AddUpdateTerritory(territoryDTO, false);
                        }
                    }

                    var assignedPublisherDisplayName = string.Empty;

                    if (HelperMethods.HasProperty(record, "AssignedTo"))
                    {
                        assignedPublisherDisplayName = record.AssignedTo;
                    }


                    // default(DateTime) serves as the "no date" marker when the column is absent.
                    DateTime dateAssigned = default;

                    if (HelperMethods.HasProperty(record, "LastAssigned"))
                    {
                        string lastAssignedString = record.LastAssigned;

                        (dateAssigned, _) = HelperMethods.GetDateFromString(lastAssignedString, dateFormat);
                    }

                    DateTime dateCompleted = default;

                    if (HelperMethods.HasProperty(record, "LastReturned"))
                    {
                        string lastReturnedString = record.LastReturned;

                        (dateCompleted, _) = HelperMethods.GetDateFromString(lastReturnedString, dateFormat);
                    }

                    // empty rows are possible
                    if (dateAssigned == default && dateCompleted == default)
                    {
                        // The territory found or created above is kept; only the assignment is
                        // skipped.
                        continue;
                    }

                    var assignedPublisherID = 0;

                    // The comparison is case-insensitive through ToLower, and an absent AssignedTo
                    // column leaves an empty name that only matches a person whose display name is
                    // empty.
                    var assignedPublisherRecord = _nwsDataObject.PersonsListHere.FirstOrDefault(a => a.DisplayName.ToLower() == assignedPublisherDisplayName.ToLower());

                    if (assignedPublisherRecord != null)
                    {
                        assignedPublisherID = assignedPublisherRecord.ID;
                    }

                    importLog += $"-> Add new Assignment record for #" + recTerritoryNo.ToString() + Environment.NewLine;

                    // Each dated row gets a freshly generated ID, so it is always passed on as a
                    // new assignment rather than matched to an existing one.
                    var iDTO = new TerritoryAssignment()
                    {
                        ID = _nwsDataObject.GenerateUniqueAssignmentId2(),
                        TerritoryID = territoryDTO.ID,
                        DateAssigned = dateAssigned,
                        DateCompleted = dateCompleted,
                        AssignedPublisherID = assignedPublisherID
                    };

                    // An unmatched name keeps publisher ID 0; the assignment is still saved and
                    // the log notes the name that failed.
                    if (assignedPublisherID == 0)
                    {
                        importLog += $"       (continued) ...unable to determine assignee name: " + assignedPublisherDisplayName + Environment.NewLine;
                    }

                    _nwsDataObject.UpdateAssignment(iDTO, false, false);
                }
            }
            catch (IOException)
            {
                // An IOException, such as the file being held open by another program, ends the
                // import; rows handled before it stay in the view model.
                importLog += Environment.NewLine + $"An error occurred while importing this file." + Environment.NewLine + $"Please try again after closing the file.";
            }
            catch (Exception ex)
            {
                // Any other failure appends the full exception text, including its stack trace, to
                // the log.
                importLog += Environment.NewLine + $"Unhandled Exception ERROR:" + Environment.NewLine + ex.ToString();
            }

            // The log is returned in every case, holding the header plus one line per skipped row,
            // new category, new territory or new assignment.
            return importLog;
        }

    }
}
