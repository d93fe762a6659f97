/*
 * Imports territories from a CSV file into the congregation data and returns a text log of what
 * happened to each row. Each row needs a positive number, or it is logged and skipped. A row is
 * also skipped once the territory count reaches the limit for the registration status. Otherwise
 * the row's category and area are matched or created, and a Territory is built from its columns.
 * That territory then either updates an existing one with the same ID or number, or is added as
 * new. Read or parse failures end the import but keep the log built so far.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
internal static partial class DynamicCallSites2
{
public static string ImportTerritories(string filePath, CongregationDataViewModel congregationData)

    {

        // The log starts with a timestamp and version header, and every later message is appended
        // to it. Because the string is returned even after an exception, the caller always gets a
        // report, never a throw.
        string result = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss", CultureInfo.InvariantCulture) + " | "

            + "Version: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString()

            + Environment.NewLine;

        try
        {
            // The two false flags are passed unchanged to the helper. Every record is then probed
            // with HelperMethods.HasProperty before reading, so a file missing any column still
            // imports.
            var records = HelperMethods.GetCSVRecords(filePath, false, false);

            // The counter is 1-based and only labels rows in the log. Each path through the loop,
            // including the limit skips, increments it once.
            var i = 1;

            foreach (var record in records)
            {
                result += "Row " + i + ": " + Environment.NewLine;

                int number = 0;

                if (HelperMethods.HasProperty(record, Formats.byw))
                {
                    // A failed parse leaves number at 0. So a blank, non-numeric or missing value,
                    // or one that is zero or negative, ends up in the "Missing proper number"
                    // branch.
                    int.TryParse(GetColumnText(record, Formats.byw), out number);
                }

                if (number > 0)
                {
                    // The limits are checked before duplicate lookup. Once the list is full, even
                    // rows that would only edit an existing territory are skipped. For example,
                    // with Individual status and 100 territories, row 101 logs the exceeded
                    // message and goes to the next row.
                    if (congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && congregationData.TerritoriesList.Count >= 100)
                    {
                        result += "\t" + congregationData.ProgramUI.FeatureExceeded100Territories + Environment.NewLine;
                        i++;
                        continue;
                    }

                    if (congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationSilver && congregationData.TerritoriesList.Count >= 500)
                    {
                        result += "\t" + congregationData.ProgramUI.FeatureExceeded500Territories + Environment.NewLine;
                        i++;
                        continue;
                    }

                    // This cap has no status condition, so it also applies to Individual and
                    // CongregationSilver. Those statuses already stop at their lower limits.
                    if (congregationData.TerritoriesList.Count >= 1000)
                    {
                        result += "\t" + congregationData.ProgramUI.FeatureExceeded1000Territories + Environment.NewLine;
                        i++;
                        continue;
                    }

                    int categoryId = 0;

                    int territoryId = 0;

                    //ID
                    if (HelperMethods.HasProperty(record, Formats.bzu))
                    {
                        int.TryParse(GetColumnText(record, Formats.bzu), out territoryId);
                    }

                    //TerritoryCategory
                    string categoryName = string.Empty;

                    if (HelperMethods.HasProperty(record, Formats.byx))
                    {
                        categoryName = GetColumnText(record, Formats.byx);
                    }

                    string categoryCode = string.Empty;

                    if (HelperMethods.HasProperty(record, Formats.bzq))
                    {
                        categoryCode = GetColumnText(record, Formats.bzq);
                    }

                    if (!string.IsNullOrEmpty(categoryName) || !string.IsNullOrEmpty(categoryCode))
                    {
                        // A category matches on name OR code. An empty name or code in the row is
                        // not used for matching.
                        var territoryCategory = congregationData.TerritoryCategoriesList.FirstOrDefault(c => (!string.IsNullOrEmpty(categoryName) && c.Name == categoryName) || (!string.IsNullOrEmpty(categoryCode) && c.Code == categoryCode));

                        if (territoryCategory != null)
                        {
                            categoryId = territoryCategory.ID;
                        }
                        else
                        {
                            // A new category is created only when neither the name nor the code
                            // matched. It stores both values as read, so a row with only a code
                            // creates a category with an empty name.
                            categoryId = congregationData.GenerateCategoryId();

                            TerritoryCategory territoryCategoryObj = new TerritoryCategory();

                            territoryCategoryObj.ID = categoryId;

                            territoryCategoryObj.Name = categoryName;

                            territoryCategoryObj.Code = categoryCode;

                            congregationData.SaveCategory(territoryCategoryObj, false);

                            result += "\tNew Territory Category " + categoryName + Environment.NewLine;
                        }
                    }

                    var territory = new Territory();

                    // A fresh ID is generated first and kept when the row gives no positive ID.
                    // The next check replaces it with the row's own ID.
                    territory.ID = congregationData.GenerateUniqueTerritoryId();

                    territory.Number = number;

                    territory.CategoryID = categoryId;

                    if (territoryId > 0)
                    {
                        territory.ID = territoryId;
                    }

                    string territoryTypeString = string.Empty;

                    //Type
                    if (HelperMethods.HasProperty(record, Formats.bzy))
                    {
                        territoryTypeString = GetColumnText(record, Formats.bzy);

                        // The match ignores case through ToUpper. A value outside these spellings
                        // leaves Type at whatever a new Territory holds.
                        if (territoryTypeString.ToUpper() == "IN-PERSON")
                        {
                            territory.Type = TerritoryTypes.InPerson;
                        }
                        else if (territoryTypeString.ToUpper() == "PHONE" || territoryTypeString.ToUpper() == "TEL")
                        {
                            territory.Type = TerritoryTypes.Phone;
                        }
                        else if (territoryTypeString.ToUpper() == "LETTER" || territoryTypeString.ToUpper() == "MAIL")
                        {
                            territory.Type = TerritoryTypes.LetterWriting;
                        }
                        else if (territoryTypeString.ToUpper() == "BUSINESS")
                        {
                            territory.Type = TerritoryTypes.Business;
                        }
                    }

                    //AreaName
                    string areaName = string.Empty;

                    if (HelperMethods.HasProperty(record, Formats.bzx))
                    {
                        areaName = GetColumnText(record, Formats.bzx);
                    }

                    // Lookup is by exact name and runs even when the row has no area column. An
                    // empty areaName then matches, or creates, an area whose name is empty. Each
                    // row therefore always gets an AreaID.
                    var territoryArea = congregationData.TerritoryAreasList.FirstOrDefault(a => a.Name == areaName);

                    if (territoryArea != null)
                    {
                        territory.AreaID = territoryArea.ID;
                    }
                    else
                    {
                        var areaID = congregationData.GenerateUniqueAreaId();

                        congregationData.SaveArea(new TerritoryArea { ID = areaID, Name = areaName }, false);

                        territory.AreaID = areaID;

                        // The log line for a newly created area uses this wording as written.
                        result += "\tAround " + areaName + Environment.NewLine;
                    }

                    if (HelperMethods.HasProperty(record, Formats.bzw))
                    {
                        territory.Suffix = GetColumnText(record, Formats.bzw);
                    }

                    //Link1
                    if (HelperMethods.HasProperty(record, Formats.bzz))
                    {
                        territory.Link1 = GetColumnText(record, Formats.bzz);
                    }
                    //Link2
                    if (HelperMethods.HasProperty(record, Formats.caa))
                    {
                        territory.Link2 = GetColumnText(record, Formats.caa);
                    }
                    //CustomNotes1
                    if (HelperMethods.HasProperty(record, Formats.cab))
                    {
                        territory.CustomNotes1 = GetColumnText(record, Formats.cab);
                    }
                    //CustomNotes2
                    if (HelperMethods.HasProperty(record, Formats.cac))
                    {
                        territory.CustomNotes2 = GetColumnText(record, Formats.cac);
                    }

                    string importChanges = string.Empty;

                    //GeoJson
                    if (HelperMethods.HasProperty(record, Formats.cat))
                    {
                        string geoJsonString = GetColumnText(record, Formats.cat);

                        if (!string.IsNullOrWhiteSpace(geoJsonString))
                        {
                            // The helper receives the territory itself and returns a text of
                            // changes, which is appended to the log after the add or update. An
                            // empty or whitespace GeoJson cell skips it, so importChanges stays
                            // empty.
                            importChanges = HelperMethods.ImportTerritoryFromGeoJson(territory, geoJsonString);
                        }
                    }

                    //find duplicate
                    var duplicateTerritory = congregationData.TerritoriesList.FirstOrDefault(t => t.ID == territory.ID || t.Number == territory.Number);

                    if (duplicateTerritory != null)
                    {
                        // The existing territory's number is logged before it is overwritten
                        // below, so the log shows the number it had before this row.
                        result += "\tEdit Number " + congregationData.GetDbTerritoryNumberById(0, duplicateTerritory) + Environment.NewLine;

                        // The existing object is updated in place and keeps its own ID. The built
                        // territory is discarded. Text fields are copied even when the row left
                        // them unset.
                        duplicateTerritory.Number = number;

                        duplicateTerritory.CategoryID = categoryId;

                        duplicateTerritory.Suffix = territory.Suffix;

                        duplicateTerritory.Type = territory.Type;

                        duplicateTerritory.Type = territory.Type;

                        duplicateTerritory.AreaID = territory.AreaID;

                        duplicateTerritory.Link1 = territory.Link1;

                        duplicateTerritory.Link2 = territory.Link2;

                        duplicateTerritory.CustomNotes1 = territory.CustomNotes1;

                        duplicateTerritory.CustomNotes2 = territory.CustomNotes2;

                        duplicateTerritory.Type = territory.Type;

                        // GeoJson and MapPolygon are copied only when non-blank, so a row without
                        // GeoJson keeps the shapes already stored on the territory.
                        if (!string.IsNullOrWhiteSpace(territory.GeoJson))
                        {
                            duplicateTerritory.GeoJson = territory.GeoJson;
                        }

                        if (!string.IsNullOrWhiteSpace(territory.MapPolygon))
                        {
                            duplicateTerritory.MapPolygon = territory.MapPolygon;
                        }
                    }
                    else
                    {
                        result += "\tAdded " + territory.Number + Environment.NewLine;

                        // Only rows that match no existing territory reach this call. That is why
                        // a repeated ID or number within one file updates the first entry instead
                        // of adding again.
                        congregationData.AddTerritoryFromList(territory, false);
                    }

                    if (!string.IsNullOrWhiteSpace(importChanges))
                    {
                        result += "\tChanges:" + importChanges;
                    }
                }
                else
                {
                    result += "\tMissing proper number" + Environment.NewLine;
                }

                i++;
            }
        }
        catch (IOException)
        {
            // Categories, areas and territories saved before the exception stay applied. Only the
            // remaining rows are not processed.
            result = result + Environment.NewLine + "CSV file already open.  Unable to import territories." + Environment.NewLine + "Please close the file before retrying the import";
        }
        catch (Exception ex)
        {
            // The full exception text is appended after the per-row log, so the last logged row
            // shows where the import stopped.
            result = result + Environment.NewLine + "Error starting Import." + Environment.NewLine + ex.ToString();
        }

        return result;

    }

}
