/*
 * Imports territory assignment rows from CSV input into the in-memory congregation data and
 * returns a text report of what happened to each row. Each row's columns are read under several
 * accepted header names and resolved to a territory. The row is then checked against a
 * completion-date cutoff and against existing assignments. Finally it is linked by name to a
 * person, field service group and public speaker congregation and saved through UpdateAssignment.
 * Rows with no dates, no matching territory, an old completion or an identical existing assignment
 * are reported and skipped. Any exception ends the loop and is appended to the report instead of
 * being thrown.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

internal static partial class DynamicCallSites2
{
    /// <summary>
    /// The report mixes "&lt;br&gt;" tags with Environment.NewLine and starts with today's date in
    /// invariant short-date form plus the program version. Nothing here undoes assignments already
    /// passed to UpdateAssignment when a later record fails.
    /// </summary>
    public static string ImportAssignments(string q, CongregationDataViewModel dbData)
    {
        string resultsText = DateTime.Now.ToString("d", System.Globalization.CultureInfo.InvariantCulture) + "<br>Version " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION + Environment.NewLine;
        resultsText += "Import Results" + Environment.NewLine + Environment.NewLine;
        try
        {
            // Records are dynamic, so every column read below is late-bound. HasProperty guards
            // each read, so a missing column leaves the local's default instead of reaching a
            // member access.
            var records = HelperMethods.GetCSVRecords(q, false, false);
            // Counts records for the report, starting at 1 for the first record returned.
            int lineNumber = 0;
            foreach (dynamic record in records)
            {
                lineNumber++;
                resultsText += "Record #" + lineNumber.ToString() + "<br>" + Environment.NewLine;

                // Echoes each raw record as JSON to the console; the import does not depend on it.
                Console.WriteLine(JsonConvert.SerializeObject(record));
                int territoryId = 0;
                // TryParse leaves territoryId at 0 for blank or non-numeric text, and 0 sends the
                // row to the category and number fallback match further down.
                if (HelperMethods.HasProperty(record, "TerritoryID"))
                    int.TryParse(record.TerritoryID, out territoryId);
                string categoryCode = string.Empty;
                if (HelperMethods.HasProperty(record, "TerritoryCategory"))
                    categoryCode = record.TerritoryCategory;
                // Only the first column present is read, in the order CategoryName,
                // TerritoryCategoryName, SpareField1, even when its value is empty.
                string categoryName = string.Empty;
                if (HelperMethods.HasProperty(record, "CategoryName"))
                    categoryName = record.CategoryName;
                else if (HelperMethods.HasProperty(record, "TerritoryCategoryName"))
                    categoryName = record.TerritoryCategoryName;
                else if (HelperMethods.HasProperty(record, "SpareField1"))
                    categoryName = record.SpareField1;
                // TerritoryNumber is preferred over Number. A failed parse gives 0, which can
                // still match a territory numbered 0 in the fallback.
                int number = 0;
                if (HelperMethods.HasProperty(record, "TerritoryNumber"))
                    int.TryParse(record.TerritoryNumber, out number);
                else if (HelperMethods.HasProperty(record, "Number"))
                    int.TryParse(record.Number, out number);
                string suffix = string.Empty;
                if (HelperMethods.HasProperty(record, "TerritorySuffix"))
                    suffix = record.TerritorySuffix;
                // Both dates are parsed with the current culture's short date pattern, so the same
                // file can give different dates under different regional settings.
                DateTime? assignedDate = null, completedDate = null;
                if (HelperMethods.HasProperty(record, "DateAssigned"))
                {
                    string val = record.DateAssigned;
                    assignedDate = HelperMethods.GetNullableDateFromString(val, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                }
                else if (HelperMethods.HasProperty(record, "AssignedDate"))
                {
                    string val = record.AssignedDate;
                    assignedDate = HelperMethods.GetNullableDateFromString(val, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                }
                // Completion is read from the first present column in the order DateCompleted,
                // CompletedDate, DateReturned, ReturnedDate, so a returned date counts as a
                // completion.
                if (HelperMethods.HasProperty(record, "DateCompleted"))
                {
                    string val = record.DateCompleted;
                    completedDate = HelperMethods.GetNullableDateFromString(val, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                }
                else if (HelperMethods.HasProperty(record, "CompletedDate"))
                {
                    string val = record.CompletedDate;
                    completedDate = HelperMethods.GetNullableDateFromString(val, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                }
                else if (HelperMethods.HasProperty(record, "DateReturned"))
                {
                    string val = record.DateReturned;
                    completedDate = HelperMethods.GetNullableDateFromString(val, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                }
                else if (HelperMethods.HasProperty(record, "ReturnedDate"))
                {
                    string val = record.ReturnedDate;
                    completedDate = HelperMethods.GetNullableDateFromString(val, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                }
                int campaignAssignedID = 0;
                if (HelperMethods.HasProperty(record, "CampaignAssigned"))
                    int.TryParse(record.CampaignAssigned, out campaignAssignedID);
                // These IDs stay 0, or empty for the congregation, when the name column is absent
                // or the lookup below fails. The assignment is still saved with those values.
                string personName = string.Empty;
                int assignedToID = 0;
                if (HelperMethods.HasProperty(record, "TerritoryPublisher"))
                    personName = record.TerritoryPublisher;
                string groupName = string.Empty;
                int groupAssignedID = 0;
                if (HelperMethods.HasProperty(record, "ServiceGroupAssigned"))
                    groupName = record.ServiceGroupAssigned;
                string congregationName = string.Empty;
                string congregationAssignedID = string.Empty;
                if (HelperMethods.HasProperty(record, "PublicSpeakerAssigned"))
                    congregationName = record.PublicSpeakerAssigned;

                // A row must yield at least one parsed date; otherwise it is only reported and
                // nothing is matched or saved.
                if (assignedDate != null || completedDate != null)
                {
                    Territory terr = null;
                    // An ID that matches no territory falls through to the fallback match, just
                    // like a missing ID.
                    if (territoryId > 0)
                        terr = dbData.Territories.FirstOrDefault(x => x.ID == territoryId);
                    if (terr == null)
                    {
                        // Fallback match when the ID is absent or unknown: a category matches by
                        // code or by name. An empty code or name is not used for matching.
                        var tmpCategory = dbData.TerritoryCategories.FirstOrDefault(x => (!string.IsNullOrEmpty(categoryCode) && x.Code == categoryCode) || (!string.IsNullOrEmpty(categoryName) && x.Name == categoryName));
                        // With a category found, the territory must match its category, number and
                        // suffix exactly. For example, code "B", number 12 and no suffix column
                        // give suffix "", which matches only a territory in B numbered 12 whose
                        // Suffix is "", not null.
                        if (tmpCategory != null)
                        {
                            var categoryId = tmpCategory.ID;
                            terr = dbData.Territories.FirstOrDefault(x => x.CategoryID == categoryId && x.Number == number && x.Suffix == suffix);
                        }
                        else
                        {
                            // Without a category, the first territory in list order with the same
                            // number and suffix is taken, whatever its category.
                            terr = dbData.Territories.FirstOrDefault(x => x.Number == number && x.Suffix == suffix);
                        }
                    }

                    if (terr == null)
                    {
                        resultsText += "No territories Category: " + territoryId.ToString() + " Number: " + number.ToString() + " RecordID: " + categoryName + Environment.NewLine;
                    }
                    else
                    {
                        // Rows completed before PUBLISHER_RECORD_KEEP_START_DATE skip to the next
                        // record. A row with no completed date is never skipped by this check.
                        if (completedDate != null && completedDate < ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE)
                        {
                            resultsText += "Completed more than 18mo ago. RecordID: " + number.ToString() + Environment.NewLine;
                            continue;
                        }

                        // An existing assignment counts as the same when it has the same territory
                        // and equal assigned and completed dates. Nullable equality treats two
                        // nulls as equal, so a row with only an assigned date matches an open
                        // assignment on that date.
                        var tmpAssignment = dbData.TerritoryAssignments.FirstOrDefault(x => x.TerritoryID == terr.ID && (x.DateCompleted == completedDate || (x.DateCompleted == null && completedDate == null)) && (x.DateAssigned == assignedDate));
                        if (tmpAssignment != null)
                        {
                            resultsText += "Record already exists." + Environment.NewLine;
                        }
                        else
                        {
                            resultsText += "Rec Number: " + terr.Number.ToString() + Environment.NewLine;
                            if (!string.IsNullOrWhiteSpace(personName))
                            {
                                // Person match is exact and case-sensitive against FullName;
                                // unlike the circuit overseer check, no trimming is applied.
                                var tmpPerson = dbData.PersonsList.FirstOrDefault(x => x.FullName.Equals(personName));
                                if (tmpPerson != null)
                                    assignedToID = tmpPerson.ID;
                                else
                                {
                                    // Fallback for the circuit overseer: trimmed, case-insensitive
                                    // comparison against either configured name. A null configured
                                    // name makes that side compare false.
                                    if (personName.Trim().Equals(dbData.ProgramUI.CircuitOverseer?.Trim(), StringComparison.OrdinalIgnoreCase) || personName.Trim().Equals(dbData.CongregationLanguageUI.CircuitOverseer?.Trim(), StringComparison.OrdinalIgnoreCase))
                                        assignedToID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER;
                                    else
                                        resultsText += "No person was found with the name: " + personName + Environment.NewLine;
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(groupName))
                            {
                                // Group names match exactly and case-sensitively. An unmatched
                                // name is reported, but the assignment is still saved with group
                                // ID 0.
                                var tmpPerson = dbData.FieldServiceGroupsList.FirstOrDefault(x => x.Name.Equals(groupName));
                                if (tmpPerson != null)
                                    groupAssignedID = tmpPerson.ID;
                                else
                                    resultsText += "No FieldServiceGroupsList was found with the name: " + groupName + Environment.NewLine;
                            }

                            if (!string.IsNullOrWhiteSpace(congregationName))
                            {
                                // The congregation ID is a string and stays empty when no
                                // congregation name matches.
                                var tmpPerson = dbData.PublicSpeakerCongregationsList.FirstOrDefault(x => x.Name.Equals(congregationName));
                                if (tmpPerson != null)
                                    congregationAssignedID = tmpPerson.ID;
                                else
                                    resultsText += "No PublicSpeakerCongregations was found with the name: " + congregationName + Environment.NewLine;
                            }

                            // Each saved row gets a fresh ID from GenerateUniqueAssignmentId2.
                            // Only rows that reach this point consume an ID.
                            TerritoryAssignment assignment = new TerritoryAssignment
                            {
                                ID = dbData.GenerateUniqueAssignmentId2(),
                                TerritoryID = terr.ID,
                                AssignedPublisherID = assignedToID,
                                AssignedFieldServiceGroupID = groupAssignedID,
                                AssignedPublicSpeakerCongregationID = congregationAssignedID,
                                CampaignID = campaignAssignedID
                            };
                            // Dates are assigned only when parsed, so a null date leaves whatever
                            // default the TerritoryAssignment property has.
                            if (assignedDate != null)
                            {
                                assignment.DateAssigned = assignedDate;
                            }
                            if (completedDate != null)
                            {
                                assignment.DateCompleted = completedDate;
                            }
                            dbData.UpdateAssignment(assignment, false, false);
                        }
                    }
                }
                else
                    resultsText += "No Date Assigned and no Date Completed. Moving on to next record." + Environment.NewLine;
            }
        }
        catch (IOException)
        {
            // Records processed before the failure keep whatever UpdateAssignment did with them;
            // only the rest of the input is abandoned.
            resultsText += Environment.NewLine + "There was an error trying to open the file. Please check that the file is not open in any programs." + Environment.NewLine + "No further records were imported.";
        }
        catch (Exception e)
        {
            // Any other failure, including a late-bound access or a lookup that throws, appends
            // the full exception text and also ends the loop.
            resultsText += Environment.NewLine + "Check if file exists. Please make sure row 5 contains the headers" + Environment.NewLine + e.ToString();
        }

        // The report is returned in every case, including after either exception.
        return resultsText;
    }
}
