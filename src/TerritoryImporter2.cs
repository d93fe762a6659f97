/*
 * Imports territories, addresses and assignments into a CongregationDataViewModel and returns a
 * plain-text log that starts with a timestamp and the program version. The three sources are a
 * GeoJSON feature file, address rows already read into memory, and an assignments CSV file. Each
 * importer walks its records once and reads a territory number and suffix from a text field in the
 * same way. It then finds the target territory by category and number and adds or updates items
 * through the view's ID generators and its Save, Add and Update methods. The licence status on
 * view.RegistrationProcessor caps territories, boundaries and addresses, and rows past a cap get a
 * notice in the log. Any exception ends the loop, and its text is appended to the log instead of
 * being thrown.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ThinkGeo.Core;

/// <summary>
/// Holds no state of its own; every read and write goes through the CongregationDataViewModel
/// passed to each method.
/// </summary>
internal static class TerritoryImporter2
{
    #region GeneralImporter

    /// <summary>
    /// Reads a GeoJSON FeatureCollection and builds a Territory for each feature from the
    /// properties name, category_name, category_code, extra and extra2, plus an optional
    /// MultiPolygon geometry. It then adds the territory, or merges it into a matching existing
    /// one. Each feature appends lines to the returned log. An exception stops the remaining
    /// features, and this method does not undo changes already pushed to the view for earlier
    /// features.
    /// </summary>
    public static string ImportTerritoriesFromJson(string filePath, CongregationDataViewModel view)
    {
        // The "/" in the format string is replaced by the current culture's date separator, so the
        // log header follows the user's locale.
        string importResult001 = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + $" N.W.S. v {ProgramConstants.MAJOR_VERSION}.{ProgramConstants.MINOR_VERSION}{Environment.NewLine}";
        try
        {
            // The whole file is read into memory as UTF-8 before parsing; a locked file raises
            // IOException, which the first catch below handles.
            string jsonText = File.ReadAllText(filePath, System.Text.Encoding.UTF8);
            dynamic jsonObj = JsonConvert.DeserializeObject(jsonText);
            // A file without a top-level "features" array leaves this null, and the foreach then
            // throws, which the general catch turns into the structure-error message.
            JArray jsonArray = jsonObj["features"];
            foreach (JToken obj in jsonArray)
            {
                // Check program availability for individual and silver status, if not valid then return notice
                if (view.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && view.TerritoriesList.Count >= 100)
                {
                    importResult001 += Environment.NewLine + view.ProgramUI.FeatureExceeded100Territories + Environment.NewLine;
                    continue;
                }
                else if (view.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationSilver && view.TerritoriesList.Count >= 500)
                {
                    importResult001 += Environment.NewLine + view.ProgramUI.FeatureExceeded500Territories + Environment.NewLine;
                    continue;
                }
                else if (view.TerritoriesList.Count >= 1000)
                {
                    importResult001 += Environment.NewLine + view.ProgramUI.FeatureExceeded1000Territories + Environment.NewLine;
                    continue;
                }

                string categoryCode = string.Empty;
                string categoryName = string.Empty;
                // The ID is drawn before the existing-territory check, so a feature that ends as
                // an update still uses up a generated ID, which is dropped with this object.
                Territory territory = new Territory()
                {
                    ID = view.GenerateUniqueTerritoryId()
                };

                // Territory Number
                string fieldValue = string.Empty;
                // The name is split on a space and then on a hyphen, and the hyphen split wins
                // when both occur; the first piece supplies the digits and the last piece becomes
                // the suffix. Example: "12 A-B" splits on the space into "12" and "A-B", then on
                // the hyphen into "12 A" and "B". The regex keeps "12", so Number is 12 and Suffix
                // is "B".
                int number = 0;
                // A feature without a name property gives null here, and the Contains call throws,
                // ending the import through the general catch.
                string tempFieldValue = (string)obj["properties"]["name"];
                string tempNumberValue = tempFieldValue;
                if (tempFieldValue.Contains(' '))
                {
                    string[] number2Split = tempFieldValue.Split(' ');
                    if (number2Split.Length > 1)
                    {
                        tempNumberValue = number2Split.First();
                        fieldValue = number2Split.Last();
                    }
                }
                if (tempFieldValue.Contains('-'))
                {
                    string[] number2Split = tempFieldValue.Split('-');
                    if (number2Split.Length > 1)
                    {
                        tempNumberValue = number2Split.First();
                        fieldValue = number2Split.Last();
                    }
                }

                // Only the first run of digits counts, so "T12" gives 12; a value with no digits
                // gives an empty string, TryParse fails and Number stays 0.
                tempNumberValue = Regex.Match(tempNumberValue, @"\d+").Value;
                int.TryParse(tempNumberValue, out number);
                territory.Number = number;
                // Suffix keeps its default when nothing followed a separator.
                if (!string.IsNullOrWhiteSpace(fieldValue))
                    territory.Suffix = fieldValue;

                // Process category
                categoryName = (string)obj["properties"]["category_name"] ?? string.Empty;
                categoryCode = (string)obj["properties"]["category_code"] ?? string.Empty;
                // Codes and names are compared trimmed and case-insensitively, and the first
                // category that matches either one is taken. Example: a file with code "R" and
                // name "Rural" matches an existing category coded "B" but named "rural". An empty
                // file value never matches, so when both are empty no category is found.
                TerritoryCategory territoryCategory = view.TerritoryCategoriesList.FirstOrDefault(_ =>
                    (!string.IsNullOrWhiteSpace(categoryCode) && _.Code.Trim().ToUpper() == categoryCode.Trim().ToUpper())
                 || (!string.IsNullOrWhiteSpace(categoryName) && _.Name.Trim().ToUpper() == categoryName.Trim().ToUpper()));

                if (territoryCategory != null)
                {
                    importResult001 += $"{Environment.NewLine}Existing category found {territoryCategory.DisplayName}{Environment.NewLine}";
                    territory.CategoryID = territoryCategory.ID;
                    // The matched category takes the file's name even when it was matched by code;
                    // its code is never changed here.
                    if (!string.IsNullOrWhiteSpace(categoryName))
                        territoryCategory.Name = categoryName;
                }
                else if (!string.IsNullOrWhiteSpace(categoryName) || !string.IsNullOrWhiteSpace(categoryCode))
                {
                    importResult001 += $"{Environment.NewLine}New Category {categoryName} - {categoryCode}{Environment.NewLine}";
                    TerritoryCategory territoryCategory2 = new TerritoryCategory()
                    {
                        ID = view.GenerateCategoryId(),
                        Code = categoryCode,
                        Name = categoryName
                    };
                    view.SaveCategory(territoryCategory2, false);
                    territory.CategoryID = territoryCategory2.ID;
                }
                else
                {
                    // CategoryID keeps its default, and the existing-territory lookup below then
                    // matches on that default value.
                    importResult001 += $"{Environment.NewLine}No category specified in file for territory {Environment.NewLine}";
                }

                // Process Extra Fields
                territory.CustomNotes1 = (string)obj["properties"]["extra"];
                territory.CustomNotes2 = (string)obj["properties"]["extra2"];
                if (!string.IsNullOrWhiteSpace(territory.CustomNotes1))
                    territory.CustomNotes1 = HelperMethods.RemovePatternMatches(territory.CustomNotes1);
                if (!string.IsNullOrWhiteSpace(territory.CustomNotes2))
                    territory.CustomNotes2 = HelperMethods.RemovePatternMatches(territory.CustomNotes2);

                // Process Geometry
                string territoryBoundary = string.Empty;
                // The boundary limit counts territories that already have a polygon, and this
                // file's earlier features count too. Every plan except CongregationGold is capped
                // at the trial maximum. When the cap is hit, the territory is still added without
                // geometry, or updated with its stored geometry kept, and the log gets the notice
                // in place of the boundary.
                if (view.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial && view.TerritoriesList.Where(_ => !string.IsNullOrWhiteSpace(_.MapPolygon)).Count() >= ProgramConstants.TRIAL_PERIOD_MAX_BOUNDARIES)
                {
                    territoryBoundary = Environment.NewLine + view.ProgramUI.TerritoryExceedBoundaryLimitFreeTrial;
                }
                else if (view.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && view.TerritoriesList.Where(_ => !string.IsNullOrWhiteSpace(_.MapPolygon)).Count() >= ProgramConstants.TRIAL_PERIOD_MAX_BOUNDARIES)
                {
                    territoryBoundary = Environment.NewLine + view.ProgramUI.FeatureAvailableInCongregationGold;
                }
                else
                {
                    // A JSON null geometry prints as an empty string and is skipped; a feature
                    // with no geometry key gives a null token, and ToString throws into the
                    // general catch.
                    string geometryType = obj["geometry"].ToString();
                    if (!string.IsNullOrWhiteSpace(geometryType))
                    {
                        geometryType = (string)obj["geometry"]["type"];

                        // Only MultiPolygon geometries are read. A plain Polygon or any other type
                        // imports without a boundary, and on update the existing territory keeps
                        // its polygon.
                        if (geometryType == "MultiPolygon")
                        {
                            // Convert encoding, ThinkGeo requires UTF-8 encoding.
                            string territoryBoundaryString = obj.ToString();
                            byte[] encBytes = System.Text.Encoding.Default.GetBytes(territoryBoundaryString);
                            territoryBoundaryString = System.Text.Encoding.UTF8.GetString(encBytes);
                            Feature territoryBoundaryGeoJson = Feature.CreateFeatureFromGeoJson(territoryBoundaryString);
                            // The shape is projected to Web Mercator for the stored well-known
                            // text and then back to geographic coordinates for GeoJson and the
                            // centre point, so MapPolygon and GeoJson hold the same outline in two
                            // coordinate systems.
                            Feature tempFeature = HelperMethods.ConvertFeatureToWebMercator(territoryBoundaryGeoJson);

                            territory.MapPolygon = tempFeature.GetWellKnownText();

                            // The log line then carries the full well-known text of the boundary,
                            // which can be long for detailed polygons.
                            if (!string.IsNullOrWhiteSpace(territory.MapPolygon))
                                territoryBoundary = territory.MapPolygon;

                            Feature newPolygon = HelperMethods.ConvertFeatureToGeographic(tempFeature);

                            territory.GeoJson = HelperMethods.ReserializeJson(newPolygon.GetGeoJson());
                            // The centre comes from the geographic shape, so Y is latitude and X
                            // is longitude.
                            territory.CenterLatitude = newPolygon.GetShape().GetCenterPoint().Y;
                            territory.CenterLongitude = newPolygon.GetShape().GetCenterPoint().X;
                        }
                    }
                }

                // When the file gives no suffix, any suffix matches, so "12" updates the first
                // territory 12 in the category, whether "12 A" or "12 B". When it gives a suffix,
                // only a trimmed, case-sensitive equal suffix matches, and an existing territory
                // without a suffix is skipped.
                Territory existingTerritory = view.TerritoriesList.FirstOrDefault(_ =>
                    _.CategoryID == territory.CategoryID
                 && _.Number == territory.Number
                 && (string.IsNullOrWhiteSpace(territory.Suffix) || (!string.IsNullOrWhiteSpace(_.Suffix) && _.Suffix.Trim() == territory.Suffix.Trim())));

                if (existingTerritory == null)
                {
                    // The log line uses categoryCode, so a category found by name alone shows the
                    // file's code, which may be blank.
                    importResult001 += $"Added // Category {categoryCode} - {territory.Number}{StringResolver.GetString(-281000550)}{territoryBoundary}{Environment.NewLine}";
                    view.AddUpdateTerritory(territory, false);
                }
                else
                {
                    // The matched territory is edited in place through the reference from
                    // TerritoriesList; no AddUpdateTerritory call follows for it here.
                    importResult001 += $"Updated // Category {categoryCode} - {territory.Number}{StringResolver.GetString(-280980227)}{territoryBoundary}{Environment.NewLine}";
                    // An update replaces geometry only when a boundary was read, and replaces notes
                    // even with empty values from the file.
                    // The suffix and category are not changed, and a category renamed above keeps
                    // that rename.
                    if (!string.IsNullOrWhiteSpace(territory.MapPolygon))
                    {
                        existingTerritory.GeoJson = territory.GeoJson;
                        existingTerritory.MapPolygon = territory.MapPolygon;
                        existingTerritory.CenterLatitude = territory.CenterLatitude;
                        existingTerritory.CenterLongitude = territory.CenterLongitude;
                    }
                    existingTerritory.CustomNotes1 = territory.CustomNotes1;
                    existingTerritory.CustomNotes2 = territory.CustomNotes2;
                }
            }
        }
        catch (IOException)
        {
            // IOException is caught before the general handler because it also derives from
            // Exception; only the file-open message is logged, with no exception details.
            importResult001 += $"{Environment.NewLine}Please ensure you do not have the file open in another application{Environment.NewLine}The new changes have not been applied.";
        }
        catch (Exception ex)
        {
            // Null properties, bad casts and geometry errors all land here, logging the structure
            // message plus the full exception text.
            importResult001 += $"{Environment.NewLine}There was a problem importing the listed territories. Please ensure you have followed the correct file structure.{Environment.NewLine}" + ex.ToString();
        }

        return importResult001;
    }

    /// <summary>
    /// Imports address rows that are already in records, each expected to be a string-keyed
    /// dictionary. When a territory is given, every row goes into it; when it is null, each row
    /// picks or creates its territory from Category and Number. Each row then becomes a new
    /// address, an update of a matching address, or an apartment under that address, subject to
    /// licence and per-territory caps. Returns the log text.
    /// </summary>
    public static string ImportAddressesFromCsv(List<object> records, CongregationDataViewModel view, Territory territory)
    {
        string importResult001 = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + $"{StringResolver.GetString(-281000716)}{ProgramConstants.MAJOR_VERSION}.{ProgramConstants.MINOR_VERSION}{Environment.NewLine}";

        if (territory != null)
        {
            importResult001 += Environment.NewLine + view.GetTerritoryCodeAndName(territory.ID, null) + Environment.NewLine + Environment.NewLine;
        }
        else
        {
            importResult001 += Environment.NewLine + "Evaluate values individually" + Environment.NewLine + Environment.NewLine;
        }

        try
        {
            // Progress text is reset before the loop and then shows the share of rows finished
            // before the current one.
            view.ImportProgressText = string.Empty;
            int processedCount = 0;
            foreach (object obj in records)
            {
                // The percent uses the count before the increment, so the first row shows 0 and
                // the last of 200 rows shows 99.5; with no records the loop never runs and no
                // division happens.
                view.ImportProgressText = string.Format(StringResolver.GetString(-280941289), (double)processedCount / (double)records.Count * 100d) + StringResolver.GetString(-280949905);
                processedCount++;
                // targetTerritory starts as the passed territory for every row and is only
                // resolved from the row's own fields when that is null.
                Territory targetTerritory = territory;

                // Territory Category
                string categoryName = string.Empty;
                if (HasField(obj, "Category"))
                    categoryName = GetField(obj, "Category");

                // Territory Number
                int territoryNumber = 0;
                string postFix = string.Empty;
                // Uses the same space-then-hyphen split as the JSON importer, with the hyphen
                // winning; without a Number column the row gets number 0 and an empty suffix.
                if (HasField(obj, "Number"))
                {
                    string tempFieldValue = GetField(obj, "Number");
                    string tempNumberValue = tempFieldValue;
                    if (tempFieldValue.Contains(' '))
                    {
                        string[] number2Split = tempFieldValue.Split(' ');
                        if (number2Split.Length > 1)
                        {
                            tempNumberValue = number2Split.First();
                            postFix = number2Split.Last();
                        }
                    }
                    if (tempFieldValue.Contains('-'))
                    {
                        string[] number2Split = tempFieldValue.Split('-');
                        if (number2Split.Length > 1)
                        {
                            tempNumberValue = number2Split.First();
                            postFix = number2Split.Last();
                        }
                    }

                    tempNumberValue = Regex.Match(tempNumberValue, @"\d+").Value;
                    int.TryParse(tempNumberValue, out territoryNumber);
                }

                // Address Type
                TerritoryAddressTypes addressTypeResult = TerritoryAddressTypes.House;
                // A missing column keeps House; a present value that equals none of the three
                // resolved names becomes Other, an empty value included.
                if (HasField(obj, "AddressType"))
                {
                    string addressType = GetField(obj, "AddressType");
                    if (addressType == StringResolver.GetString(-280999981))
                        addressTypeResult = TerritoryAddressTypes.House;
                    else if (addressType == StringResolver.GetString(-281000153))
                        addressTypeResult = TerritoryAddressTypes.Apartment;
                    else if (addressType == StringResolver.GetString(-281000137))
                        addressTypeResult = TerritoryAddressTypes.Business;
                    else
                        addressTypeResult = TerritoryAddressTypes.Other;
                }

                // Status
                AddressVisitStatuses statusTypeResult = AddressVisitStatuses.Available;
                if (HasField(obj, "Status"))
                {
                    string status = GetField(obj, "Status");
                    // Only the exact, case-sensitive text "DNC" marks Do Not Call; any other
                    // value, or a missing column, leaves Available.
                    if (status == "DNC")
                        statusTypeResult = AddressVisitStatuses.DoNotCall;
                }

                // TryParse uses the current culture, so the decimal separator must match the
                // user's locale; a failed parse leaves 0, which later counts as no coordinate.
                double latitude = 0;
                if (HasField(obj, "Latitude"))
                {
                    double.TryParse(GetField(obj, "Latitude"), out latitude);
                }
                double longitude = 0;
                if (HasField(obj, "Longitude"))
                {
                    double.TryParse(GetField(obj, "Longitude"), out longitude);
                }

                string reference = string.Empty;
                if (HasField(obj, StringResolver.GetString(-280941444)))
                    reference = GetField(obj, StringResolver.GetString(-280941444));

                string apartmentNumber = string.Empty;
                if (HasField(obj, StringResolver.GetString(-280955970)))
                    apartmentNumber = GetField(obj, StringResolver.GetString(-280955970));

                string number = string.Empty;
                if (HasField(obj, StringResolver.GetString(-280966521)))
                    number = GetField(obj, StringResolver.GetString(-280966521));

                string street = string.Empty;
                if (HasField(obj, "Street"))
                    street = GetField(obj, "Street");

                string suburb = string.Empty;
                if (HasField(obj, "Suburb"))
                    suburb = GetField(obj, "Suburb");

                string postalCode = string.Empty;
                if (HasField(obj, "PostalCode"))
                    postalCode = GetField(obj, "PostalCode");

                string state = string.Empty;
                if (HasField(obj, "State"))
                    state = GetField(obj, "State");

                // Convert Dates
                string checkString = string.Empty;
                string date1 = string.Empty;
                DateTime? resultDate1 = null;
                if (HasField(obj, "Date1"))
                {
                    date1 = GetField(obj, "Date1");
                    // The check text from GetDateFromString is logged for every row that has the
                    // column, before the row is matched to a territory.
                    var dateResult = HelperMethods.GetDateFromString(date1, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    resultDate1 = dateResult.Item1;
                    checkString = dateResult.Item2;
                    importResult001 += StringResolver.GetString(-281000294) + checkString + Environment.NewLine;
                }

                // When no territory was passed, the row's Category and Number choose one: an
                // existing match, a new territory in an existing category, or a new category and
                // territory.
                if (targetTerritory == null)
                {
                    // Here the category is matched only by exact, case-sensitive, untrimmed Name,
                    // unlike the code-or-name match in the other two importers.
                    TerritoryCategory territoryCategory = view.TerritoryCategoriesList.FirstOrDefault(_ => _.Name == categoryName);
                    if (territoryCategory != null)
                    {
                        // Suffixes compare trimmed and case-insensitively, and a null suffix
                        // counts as empty, so a row "12" finds only a territory 12 with no suffix.
                        Territory foundTerritory = view.TerritoriesList.FirstOrDefault(_ =>
                            _.Number == territoryNumber
                         && _.CategoryID == territoryCategory.ID
                         && string.Equals((_.Suffix ?? string.Empty).Trim(), postFix.Trim(), StringComparison.OrdinalIgnoreCase));

                        if (foundTerritory != null)
                        {
                            targetTerritory = foundTerritory;
                        }
                        else
                        {
                            importResult001 += StringResolver.GetString(-280995515) + territoryNumber.ToString() + StringResolver.GetString(-281000252) + reference + Environment.NewLine;
                            // The new territory skips the count limits of the JSON importer, and
                            // no boundary or geometry is set on it.
                            targetTerritory = new Territory()
                            {
                                ID = view.GenerateUniqueTerritoryId(),
                                CategoryID = territoryCategory.ID,
                                Number = territoryNumber,
                                Suffix = postFix
                            };
                            view.AddUpdateTerritory(targetTerritory, false);
                        }
                    }
                    else
                    {
                        // The category is created even when the name is empty, and the new
                        // territory takes the row's suffix. This creation is not
                        // subject to the territory count limits that the JSON import applies.
                        importResult001 += StringResolver.GetString(-280995662) + categoryName + StringResolver.GetString(-281000409) + territoryNumber.ToString() + StringResolver.GetString(-281000252) + reference + Environment.NewLine;
                        TerritoryCategory newCategory = new TerritoryCategory()
                        {
                            ID = view.GenerateCategoryId(),
                            Name = categoryName
                        };
                        view.SaveCategory(newCategory, false);
                        targetTerritory = new Territory()
                        {
                            ID = view.GenerateUniqueTerritoryId(),
                            CategoryID = newCategory.ID,
                            Number = territoryNumber,
                            Suffix = postFix
                        };
                        view.AddUpdateTerritory(targetTerritory, false);
                    }
                }

                if (targetTerritory != null)
                {
                    // The first two caps count all addresses in the view, not only this
                    // territory's. FreeTrial and every other non-Gold status share the same trial
                    // maximum and differ only in the message. A capped row is logged and skipped,
                    // but a territory or category created above for it stays.
                    if (view.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial && view.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                    {
                        importResult001 += StringResolver.GetString(-281000389) + view.GetTerritoryCodeAndName(0, targetTerritory) + StringResolver.GetString(-280916088) + view.ProgramUI.TerritoryExceedBoundaryLimitFreeTrial + Environment.NewLine;
                    }
                    else if (view.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && view.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                    {
                        importResult001 += StringResolver.GetString(-281000389) + view.GetTerritoryCodeAndName(0, targetTerritory) + StringResolver.GetString(-280916088) + view.ProgramUI.FeatureAvailableInCongregationGold + Environment.NewLine;
                    }
                    else if (view.TerritoryAddressesList.Count(_ => _.TerritoryID == targetTerritory.ID) > ProgramConstants.MAX_ADDRESSES_PER_TERRITORY)
                    {
                        importResult001 += StringResolver.GetString(-281000389) + view.GetTerritoryCodeAndName(0, targetTerritory) + StringResolver.GetString(-280916088) + view.ProgramUI.TerritoryExceedAddressLimit + Environment.NewLine;
                    }
                    else if (view.TerritoryAddressesList.Count(_ => _.TerritoryID == targetTerritory.ID) + view.TerritoryAddressApartments.Count(_ => _.TerritoryID == targetTerritory.ID) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                    {
                        importResult001 += StringResolver.GetString(-281000389) + view.GetTerritoryCodeAndName(0, targetTerritory) + StringResolver.GetString(-280916088) + view.ProgramUI.TerritoryExceedAddressAndApartmentLimit + Environment.NewLine;
                    }
                    else
                    {
                        // An existing address must match on all five text fields, exactly,
                        // case-sensitive and untrimmed. The apartment number is not part of the
                        // match, so several apartment rows for one building land on the same
                        // address.
                        TerritoryAddress address = view.TerritoryAddressesList.FirstOrDefault(_ =>
                            _.TerritoryID == targetTerritory.ID
                         && _.Number == number
                         && _.Street == street
                         && _.Suburb == suburb
                         && _.PostalCode == postalCode
                         && _.State == state);

                        if (address != null)
                        {
                            // With an apartment number on a matched address, only a new apartment
                            // is added; the address keeps its status, type and coordinates.
                            if (!string.IsNullOrWhiteSpace(apartmentNumber))
                            {
                                // Duplicates are found by exact apartment number under this
                                // address, and a duplicate is only logged.
                                if (!view.TerritoryAddressApartments.Any(_ => _.TerritoryAddressID == address.ID && _.Number == apartmentNumber))
                                {
                                    importResult001 += StringResolver.GetString(-281000332) + categoryName + StringResolver.GetString(-281000377) + targetTerritory.Number.ToString() + StringResolver.GetString(-281000365) + apartmentNumber + StringResolver.GetString(-280942085) + reference + Environment.NewLine;
                                    // Apartment IDs come from GenerateUniqueAddressId, the same
                                    // generator used for addresses.
                                    TerritoryAddressApartment apartment = new TerritoryAddressApartment()
                                    {
                                        ID = view.GenerateUniqueAddressId(),
                                        TerritoryID = targetTerritory.ID,
                                        TerritoryAddressID = address.ID,
                                        Number = apartmentNumber,
                                        Status = (int)statusTypeResult
                                    };
                                    // The row's date is stored only when its status is neither
                                    // Available nor NewFromPublisher, the same rule used for
                                    // addresses.
                                    if (apartment.Status != (int)AddressVisitStatuses.Available && apartment.Status != (int)AddressVisitStatuses.NewFromPublisher && resultDate1.HasValue)
                                        apartment.Date1 = resultDate1.Value;

                                    view.UpdateApartment(apartment, false, false);
                                }
                                else
                                {
                                    importResult001 += StringResolver.GetString(-281000332) + categoryName + StringResolver.GetString(-281000377) + targetTerritory.Number.ToString() + StringResolver.GetString(-281001538) + apartmentNumber + StringResolver.GetString(-280942085) + reference + Environment.NewLine;
                                }
                            }
                            else
                            {
                                importResult001 += StringResolver.GetString(-281000332) + categoryName + StringResolver.GetString(-281000377) + targetTerritory.Number.ToString() + StringResolver.GetString(-281001487) + address.ID.ToString() + Environment.NewLine;
                                // Coordinates update only for in-person territories and only when
                                // both parsed values are non-zero, so a point with a zero latitude
                                // or longitude counts as missing.
                                if (targetTerritory.Type == TerritoryTypes.InPerson && latitude != 0 && longitude != 0)
                                {
                                    address.Latitude = latitude;
                                    address.Longitude = longitude;
                                }
                                if (address.AddressType != (int)TerritoryAddressTypes.Apartment) // Apartments marked separately, after addresses applied.
                                {
                                    address.AddressType = (int)addressTypeResult;
                                }
                                // The status is always overwritten, so a row without a Status
                                // column resets a matched address to Available.
                                address.Status = (int)statusTypeResult;
                                // The date is kept only for statuses other than Available and
                                // NewFromPublisher. In the shown parsing the status is only Available
                                // or DoNotCall, so in practice only DNC rows store it.
                                if (address.Status != (int)AddressVisitStatuses.Available && address.Status != (int)AddressVisitStatuses.NewFromPublisher && resultDate1.HasValue)
                                {
                                    address.Date1 = resultDate1.Value;
                                }
                            }
                        }
                        else
                        {
                            importResult001 += StringResolver.GetString(-281000332) + categoryName + StringResolver.GetString(-281000377) + targetTerritory.Number.ToString() + StringResolver.GetString(-281001507) + reference + Environment.NewLine;
                            // Type and status come from the row; coordinates, date and any
                            // apartment are added in the steps that follow.
                            TerritoryAddress newAddress = new TerritoryAddress()
                            {
                                ID = view.GenerateUniqueAddressId(),
                                TerritoryID = targetTerritory.ID,
                                Status = (int)statusTypeResult,
                                AddressType = (int)addressTypeResult,
                                Number = number,
                                Street = street,
                                Suburb = suburb,
                                PostalCode = postalCode,
                                State = state
                            };
                            if (targetTerritory.Type == TerritoryTypes.InPerson && latitude != 0 && longitude != 0)
                            {
                                newAddress.Latitude = latitude;
                                newAddress.Longitude = longitude;
                            }
                            if (newAddress.Status != (int)AddressVisitStatuses.Available && newAddress.Status != (int)AddressVisitStatuses.NewFromPublisher && resultDate1.HasValue)
                            {
                                newAddress.Date1 = resultDate1.Value;
                            }
                            // The address is saved before its apartment so that the apartment can
                            // reference newAddress.ID.
                            view.UpdateAddress(newAddress, false, false);

                            if (!string.IsNullOrWhiteSpace(apartmentNumber))
                            {
                                importResult001 += StringResolver.GetString(-281000332) + categoryName + StringResolver.GetString(-281000377) + targetTerritory.Number.ToString() + StringResolver.GetString(-281001676) + apartmentNumber + StringResolver.GetString(-280942085) + reference + Environment.NewLine;
                                TerritoryAddressApartment apartment = new TerritoryAddressApartment()
                                {
                                    ID = view.GenerateUniqueAddressId(),
                                    TerritoryID = targetTerritory.ID,
                                    TerritoryAddressID = newAddress.ID,
                                    Number = apartmentNumber,
                                    Status = (int)statusTypeResult
                                };
                                // The condition reads the address status, which equals the row's
                                // status, so the address and its apartment get the same date.
                                if (newAddress.Status != (int)AddressVisitStatuses.Available && newAddress.Status != (int)AddressVisitStatuses.NewFromPublisher && resultDate1.HasValue)
                                    apartment.Date1 = resultDate1.Value;

                                view.UpdateApartment(apartment, false, false);
                            }
                        }
                    }
                }
            }
        }
        catch (IOException)
        {
            // No exception details are logged on this path, only the two resolved message lines.
            importResult001 += Environment.NewLine + StringResolver.GetString(-281001631) + Environment.NewLine + StringResolver.GetString(-280942340);
        }
        catch (Exception ex)
        {
            importResult001 += StringResolver.GetString(-281001824) + Environment.NewLine + ex.ToString();
        }

        return importResult001;
    }

    /// <summary>
    /// Reads a CSV file of assignments. For each row it uses the given territory or finds one,
    /// matches a publisher, and reads the assigned and completed dates. It then updates the
    /// assignment with the same dates or adds a new one. Unlike the address importer it never
    /// creates categories or territories, and rows it cannot place are only logged.
    /// </summary>
    public static string ImportAssignmentsFromCsv(string filePath, CongregationDataViewModel view, Territory territory)
    {
        string importResult001 = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + $"{StringResolver.GetString(-281001830)}{ProgramConstants.MAJOR_VERSION}.{ProgramConstants.MINOR_VERSION}{Environment.NewLine}";

        if (territory != null)
        {
            importResult001 += Environment.NewLine + view.GetTerritoryCodeAndName(territory.ID, null) + Environment.NewLine + Environment.NewLine;
        }
        else
        {
            importResult001 += StringResolver.GetString(-281001767) + Environment.NewLine + Environment.NewLine;
        }

        try
        {
            // The file is read inside the try, so a locked file raises IOException and reaches the
            // first catch.
            List<object> csvRecords = HelperMethods.GetCSVRecords(filePath, false, false);
            // recordID numbers every row from 1, matched or not, and appears in the log for rows
            // without dates.
            int recordID = 1;
            foreach (object obj in csvRecords)
            {
                Territory targetTerritory = territory;

                // Territory Category
                string categoryKey = string.Empty;
                if (HasField(obj, "Category"))
                    categoryKey = GetField(obj, "Category");

                // Territory Number
                int territoryNumber = 0;
                string postFix = string.Empty;
                if (HasField(obj, "Number"))
                {
                    string tempFieldValue = GetField(obj, "Number");
                    string tempNumberValue = tempFieldValue;
                    if (tempFieldValue.Contains(' '))
                    {
                        string[] number2Split = tempFieldValue.Split(' ');
                        if (number2Split.Length > 1)
                        {
                            tempNumberValue = number2Split.First();
                            postFix = number2Split.Last();
                        }
                    }
                    if (tempFieldValue.Contains('-'))
                    {
                        string[] number2Split = tempFieldValue.Split('-');
                        if (number2Split.Length > 1)
                        {
                            tempNumberValue = number2Split.First();
                            postFix = number2Split.Last();
                        }
                    }

                    tempNumberValue = Regex.Match(tempNumberValue, @"\d+").Value;
                    int.TryParse(tempNumberValue, out territoryNumber);
                }

                string publisherName = string.Empty;
                if (HasField(obj, StringResolver.GetString(-280940588)))
                    publisherName = GetField(obj, StringResolver.GetString(-280940588));

                string publisherEmail = string.Empty;
                if (HasField(obj, StringResolver.GetString(-280964561)))
                    publisherEmail = GetField(obj, StringResolver.GetString(-280964561));

                // Convert Dates
                string date1 = string.Empty;
                DateTime? dateAssigned = null;
                if (HasField(obj, StringResolver.GetString(-280954368)))
                {
                    date1 = GetField(obj, StringResolver.GetString(-280954368));
                    var dateResult = HelperMethods.GetDateFromString(date1, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    dateAssigned = dateResult.Item1;
                }

                string date2 = string.Empty;
                DateTime? dateCompleted = null;
                if (HasField(obj, StringResolver.GetString(-280959554)))
                {
                    date2 = GetField(obj, StringResolver.GetString(-280959554));
                    var dateResult = HelperMethods.GetDateFromString(date2, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    dateCompleted = dateResult.Item1;
                }

                // A parsed DateTime.MinValue counts as no date, so it neither matches nor stores a
                // date.
                if (dateAssigned.HasValue && dateAssigned.Value == DateTime.MinValue)
                    dateAssigned = null;
                if (dateCompleted.HasValue && dateCompleted.Value == DateTime.MinValue)
                    dateCompleted = null;

                if (targetTerritory == null)
                {
                    // The one Category value is compared with both the code and the name of each
                    // category, trimmed and case-insensitively; a stored blank code or name never
                    // matches.
                    TerritoryCategory territoryCategory = view.TerritoryCategoriesList.FirstOrDefault(_ =>
                        !string.IsNullOrWhiteSpace(_.Code) && _.Code.Trim().ToUpper() == categoryKey.Trim().ToUpper()
                        || !string.IsNullOrWhiteSpace(_.Name) && _.Name.Trim().ToUpper() == categoryKey.Trim().ToUpper());

                    if (territoryCategory != null)
                    {
                        Territory foundTerritory = view.TerritoriesList.FirstOrDefault(_ =>
                            _.Number == territoryNumber
                         && _.CategoryID == territoryCategory.ID
                         && string.Equals((_.Suffix ?? string.Empty).Trim(), postFix.Trim(), StringComparison.OrdinalIgnoreCase));

                        if (foundTerritory != null)
                        {
                            targetTerritory = foundTerritory;
                        }
                        else
                        {
                            // No territory is created here; the row fails the targetTerritory
                            // check below, and only this log line remains.
                            importResult001 += StringResolver.GetString(-281001087) + territoryNumber.ToString() + StringResolver.GetString(-281000994) + postFix + StringResolver.GetString(-281001163) + categoryKey + Environment.NewLine;
                        }
                    }
                    else
                    {
                        importResult001 += StringResolver.GetString(-281001202) + categoryKey + Environment.NewLine;
                    }
                }

                if (targetTerritory != null)
                {
                    // && binds tighter than ||, so a person matches either on name or, separately,
                    // on email, both case-insensitively. The name matches the display name, or
                    // first and last name joined by a dot. Example: a row naming "FIRST.LAST"
                    // matches a person with first name "First" and last name "Last". A person with
                    // a blank display name can match only by email.
                    Person publisher = view.PersonsListHere.FirstOrDefault(_ =>
                        !string.IsNullOrWhiteSpace(publisherName) && !string.IsNullOrWhiteSpace(_.DisplayName)
                            && (_.DisplayName.ToUpper() == publisherName.ToUpper() || _.FirstName.ToUpper() + "." + _.LastName.ToUpper() == publisherName.ToUpper())
                        || !string.IsNullOrWhiteSpace(publisherEmail) && !string.IsNullOrWhiteSpace(_.Email) && _.Email.ToUpper() == publisherEmail.ToUpper());

                    if (dateAssigned.HasValue || dateCompleted.HasValue)
                    {
                        // Dates compare through FormatDate to the second, and null equals only
                        // null; a row with the same territory and both dates updates that
                        // assignment instead of adding a duplicate.
                        TerritoryAssignment existingAssignment = view.TerritoryAssignmentsList.FirstOrDefault(_ =>
                            _.TerritoryID == targetTerritory.ID
                         && FormatDate(_.DateAssigned) == FormatDate(dateAssigned)
                         && FormatDate(_.DateCompleted) == FormatDate(dateCompleted));

                        if (existingAssignment != null)
                        {
                            importResult001 += StringResolver.GetString(-281001282) + view.GetTerritoryCodeAndName(0, targetTerritory) + StringResolver.GetString(-281001240) + FormatDate(dateAssigned) + StringResolver.GetString(-281001280) + FormatDate(dateCompleted) + Environment.NewLine;
                            // The dates written back equal the stored ones to the second, so in
                            // practice only the publisher can change here.
                            existingAssignment.DateAssigned = dateAssigned;
                            existingAssignment.DateCompleted = dateCompleted;
                            if (publisher != null)
                            {
                                importResult001 += StringResolver.GetString(-281001256) + publisher.DisplayName + Environment.NewLine;
                                existingAssignment.AssignedPublisherID = publisher.ID;
                            }
                            else
                            {
                                // With no matching person, the existing assignment keeps its
                                // publisher and the row's name is logged.
                                importResult001 += StringResolver.GetString(-281001409) + publisherName + Environment.NewLine;
                            }
                        }
                        else
                        {
                            importResult001 += StringResolver.GetString(-281001372) + view.GetTerritoryCodeAndName(0, targetTerritory) + StringResolver.GetString(-281001240) + FormatDate(dateAssigned) + StringResolver.GetString(-281001280) + FormatDate(dateCompleted) + Environment.NewLine;
                            // A row with only a completion date still creates an assignment, with
                            // DateAssigned left null.
                            TerritoryAssignment result = new TerritoryAssignment()
                            {
                                ID = view.GenerateUniqueAssignmentId2(),
                                TerritoryID = targetTerritory.ID,
                                DateAssigned = dateAssigned
                            };
                            if (dateCompleted != DateTime.MinValue)
                                result.DateCompleted = dateCompleted;
                            if (publisher != null)
                            {
                                importResult001 += StringResolver.GetString(-281001256) + publisher.DisplayName + Environment.NewLine;
                                result.AssignedPublisherID = publisher.ID;
                            }
                            else
                            {
                                importResult001 += StringResolver.GetString(-281001409) + publisherName + Environment.NewLine;
                            }
                            view.UpdateAssignment(result, false, false);
                        }
                    }
                    else
                    {
                        // A row with a territory but no usable date in either column is skipped,
                        // and its raw assigned-date text is logged with its row number.
                        importResult001 += StringResolver.GetString(-281001399) + recordID.ToString() + StringResolver.GetString(-280998472) + date1 + StringResolver.GetString(-280998512) + Environment.NewLine;
                    }
                }

                recordID++;
            }
        }
        catch (IOException)
        {
            importResult001 += Environment.NewLine + StringResolver.GetString(-280998409) + Environment.NewLine + StringResolver.GetString(-280942340);
        }
        catch (Exception ex)
        {
            importResult001 += StringResolver.GetString(-280998608) + Environment.NewLine + ex.ToString();
        }

        return importResult001;
    }

    /// <summary>
    /// Builds a comparison key with one-second precision, so two values that differ only in
    /// milliseconds compare equal. Null gives an empty string, which never equals a real date's
    /// text.
    /// </summary>
    private static string FormatDate(DateTime? date)
    {
        if (!date.HasValue)
            return string.Empty;
        return date.Value.ToString("dd/MM/yyyy HH:mm:ss");
    }

    /// <summary>
    /// True only when the record is a string-keyed dictionary holding the key; any other record
    /// type reads as having no fields, so every value keeps its default.
    /// </summary>
    private static bool HasField(object record, string fieldName)
    {
        return record is IDictionary<string, object> fields && fields.ContainsKey(fieldName);
    }

    /// <summary>
    /// Callers check HasField first. The value is cast to string, so a null value returns null, and
    /// a non-string value throws InvalidCastException, ending the import through the general catch.
    /// </summary>
    private static string GetField(object record, string fieldName)
    {
        return (string)((IDictionary<string, object>)record)[fieldName];
    }

    #endregion
}
