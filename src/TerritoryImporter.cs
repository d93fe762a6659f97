/*
 * Applies a list of dynamically typed import records to a `CongregationDataViewModel`. Columns are
 * read by name only after `HelperMethods.HasProperty` confirms they exist. `ImportTerritories`
 * creates or updates territories, creating categories as needed and optionally attaching a
 * boundary. `ImportTerritoryAddresses` creates or updates addresses and apartments, finding or
 * creating the territory each row belongs to. Both methods report percent progress through
 * `ImportProgressText`, build a timestamped text log, and catch every exception into that log.
 * Rows processed before a failure stay applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

/// <summary>
/// Has no fields, so the two methods share nothing but the view model passed to them; any order of
/// calls works.
/// </summary>
internal sealed class TerritoryImporter
{
    /// <summary>
    /// Walks the records in order and returns the log text instead of throwing. Each row becomes a
    /// new territory, or updates the one with the same category and number.
    /// </summary>
    public static string ImportTerritories(List<object> records, CongregationDataViewModel viewModel)
    {
        // The "hh" and "tt" format parts give a 12-hour clock with an AM/PM marker, followed by
        // the program version.
        var returnResult = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + " | v." + ProgramConstants.MAJOR_VERSION +
                           "." + ProgramConstants.MINOR_VERSION + Environment.NewLine;

        try
        {
            // Cleared before the loop so an empty list leaves no stale progress text from an
            // earlier import.
            viewModel.ImportProgressText = string.Empty;
            var counter = 1;
            foreach (dynamic record in records)
            {
                // Update Progress
                viewModel.ImportProgressText = string.Format("Updating Database {0:0}", (double)counter / records.Count * 100) + "%";
                // Progress is computed before this increment, so with 4 records it shows 25%, 50%,
                // 75%, 100%. The log numbers start at 2, so the first record is reported as line
                // #2.
                counter++;
                returnResult += "Reading CSV Line #" + counter + "..." + Environment.NewLine;

                // Limits are checked against the current list count on each row and use continue,
                // not break, so every remaining row still adds its own limit message to the log.
                if (viewModel.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && viewModel.TerritoriesList.Count >= 100)
                {
                    returnResult += "> " + viewModel.ProgramUI.FeatureExceeded100Territories + Environment.NewLine;
                    continue;
                }
                if (viewModel.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationSilver && viewModel.TerritoriesList.Count >= 500)
                {
                    returnResult += "> " + viewModel.ProgramUI.FeatureExceeded500Territories + Environment.NewLine;
                    continue;
                }
                // This cap applies whatever the program status is.
                if (viewModel.TerritoriesList.Count >= 1000)
                {
                    returnResult += "> " + viewModel.ProgramUI.FeatureExceeded1000Territories + Environment.NewLine;
                    continue;
                }

                var territoryId = 0;
                if (HelperMethods.HasProperty(record, "ID"))
                {
                    // A missing, blank or non-numeric ID leaves 0, since TryParse outputs 0 on
                    // failure, and 0 triggers a generated ID below.
                    int.TryParse(record.ID, out territoryId);
                }
                if (territoryId == 0)
                {
                    territoryId = viewModel.GenerateUniqueTerritoryId();
                }

                var territory = new Territory { ID = territoryId };
                var territoryNumber = -1;
                var categoryName = string.Empty;
                // The Territory column mixes category and number: "A12" gives number 12 and
                // category "A", and "N3E" gives number 3 and category "NE", because all digits are
                // joined and all digits are stripped.
                if (HelperMethods.HasProperty(record, "Territory"))
                {
                    string territoryText = record.Territory;
                    var digits = string.Concat(territoryText.Where(char.IsDigit).ToArray());
                    // If there are no digits, or the digits overflow an int, TryParse sets the
                    // number to 0. The -1 default survives only when the column is absent. A null
                    // column value makes Where throw, and the outer catch ends the whole import.
                    int.TryParse(digits, out territoryNumber);
                    categoryName = Regex.Replace(territoryText, @"\d", string.Empty);
                }
                territory.Number = territoryNumber;

                // Matches on either Code or Name, trimmed and upper-cased, so "a " finds a
                // category coded "A". A blank category name never matches anything.
                var category = viewModel.TerritoryCategoriesList.FirstOrDefault(a =>
                    !string.IsNullOrWhiteSpace(categoryName) && a.Code.Trim().ToUpper() == categoryName.Trim().ToUpper() ||
                    !string.IsNullOrWhiteSpace(categoryName) && a.Name.Trim().ToUpper() == categoryName.Trim().ToUpper());
                if (category != null)
                {
                    returnResult += "> Category: " + category.DisplayName + Environment.NewLine;
                    territory.CategoryID = category.ID;
                }
                else if (!string.IsNullOrWhiteSpace(categoryName))
                {
                    returnResult += "> New Category: " + categoryName + Environment.NewLine;
                    // Only Name is set on the new category; its Code is left unset.
                    var newCategory = new TerritoryCategory { ID = viewModel.GenerateCategoryId(), Name = categoryName };
                    viewModel.SaveCategory(newCategory, false);
                    territory.CategoryID = newCategory.ID;
                }
                else
                {
                    returnResult += "> No Category found." + Environment.NewLine;
                }

                if (HelperMethods.HasProperty(record, "Notes"))
                {
                    // Without a Notes column, CustomNotes1 keeps the new object's default, and
                    // that default is still copied onto an existing territory below.
                    territory.CustomNotes1 = record.Notes;
                }

                var boundaryNote = "> No boundaries found.";
                if (HelperMethods.HasProperty(record, "Boundary"))
                {
                    string boundary = record.Boundary;
                    if (!string.IsNullOrWhiteSpace(boundary))
                    {
                        // Counts territories already holding a polygon. The row being imported is
                        // not yet in that count.
                        var boundariesCount = viewModel.TerritoriesList.Count(a => !string.IsNullOrWhiteSpace(a.MapPolygon));
                        // Free trial and every other non-Gold status share the same boundary cap
                        // and differ only in the message. Gold has no cap here.
                        if (viewModel.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial &&
                            boundariesCount >= ProgramConstants.TRIAL_PERIOD_MAX_BOUNDARIES)
                        {
                            boundaryNote = "> " + viewModel.ProgramUI.TerritoryExceedBoundaryLimitFreeTrial;
                        }
                        else if (viewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold &&
                                 boundariesCount >= ProgramConstants.TRIAL_PERIOD_MAX_BOUNDARIES)
                        {
                            boundaryNote = "> " + viewModel.ProgramUI.FeatureAvailableInCongregationGold;
                        }
                        else
                        {
                            // Rewrites the column into a coordinates fragment: "1 2" becomes
                            // "coordinates: [ [ 1,2] ] }". Every space turns into a comma, and
                            // "},{" gets a newline between the groups.
                            boundary = boundary.Replace("},{", "},\n{");
                            boundary = boundary.Replace(' ', ',');
                            boundary = "coordinates: [ [ " + boundary + "] ] }";
                            // The returned text becomes the log note. The update branch below
                            // copies map fields only when territory.MapPolygon is non-blank after
                            // this call.
                            boundaryNote = HelperMethods.ImportTerritoryFromGeoJson(territory, boundary);
                        }
                    }
                }

                // Duplicates are found by category and number, not by ID, so a row whose ID
                // differs from the stored one still updates the matching territory.
                var territoryExists = viewModel.TerritoriesList
                    .FirstOrDefault(a => a.CategoryID == territory.CategoryID &&
                                         a.Number == territory.Number);
                if (territoryExists == null)
                {
                    returnResult += "Importing Territory " + categoryName + " #" + territory.Number + " " + boundaryNote + Environment.NewLine;
                    // The second argument is false here, as in every view model save call in this
                    // class.
                    viewModel.AddUpdateTerritory(territory, false);
                }
                else
                {
                    returnResult += "Importing Territory " + categoryName + " #" + territory.Number + ", already exists so updating it with new info. " +
                                    boundaryNote + Environment.NewLine;
                    // Only the map fields and notes are copied over, the map fields only when a
                    // boundary was read; the category and number already match, and the stored
                    // ID is kept.
                    if (!string.IsNullOrWhiteSpace(territory.MapPolygon))
                    {
                        territoryExists.GeoJson = territory.GeoJson;
                        territoryExists.MapPolygon = territory.MapPolygon;
                        territoryExists.CenterLatitude = territory.CenterLatitude;
                        territoryExists.CenterLongitude = territory.CenterLongitude;
                    }
                    // Notes are always overwritten, even when the row had no Notes column.
                    territoryExists.CustomNotes1 = territory.CustomNotes1;
                }
            }
        }
        catch (IOException)
        {
            // File-lock errors get a readable message. Any other exception below appends its full
            // text, stack trace included.
            returnResult += Environment.NewLine + "ERROR: Please close file." + Environment.NewLine +
                            "File is being used by another process or application.";
        }
        catch (Exception e)
        {
            // Catching here stops the loop at the failing row; earlier rows are not rolled back.
            returnResult += "ERROR: " + Environment.NewLine + e;
        }

        return returnResult;
    }

    /// <summary>
    /// When territory is null, each row finds or creates its own territory from its ID and
    /// Territory columns; otherwise every row goes into the given territory.
    /// </summary>
    public static string ImportTerritoryAddresses(List<object> records, CongregationDataViewModel viewModel, Territory territory)
    {
        var returnResult = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + " | v." + ProgramConstants.MAJOR_VERSION +
                           "." + ProgramConstants.MINOR_VERSION + Environment.NewLine;

        // The header names the target territory only when one was passed in.
        if (territory != null)
        {
            returnResult += "Importing addresses into Territory #" + viewModel.GetTerritoryCodeAndName(territory.ID, null) +
                            Environment.NewLine + Environment.NewLine;
        }
        else
        {
            returnResult += "Importing addresses." + Environment.NewLine + Environment.NewLine;
        }

        try
        {
            viewModel.ImportProgressText = string.Empty;
            var counter = 1;
            foreach (dynamic record in records)
            {
                // Update Progress
                viewModel.ImportProgressText = string.Format("Updating Database {0:0}", (double)counter / records.Count * 100) + "%";
                counter++;

                // Reset for each row from the argument, so a territory resolved for one row never
                // carries over to the next.
                var addressTerritory = territory;
                var territoryId = 0;
                if (HelperMethods.HasProperty(record, "ID"))
                {
                    // The ID is used only to look up an existing territory; a new territory always
                    // gets a generated ID.
                    int.TryParse(record.ID, out territoryId);
                }

                var territoryNumber = -1;
                var categoryName = string.Empty;
                if (HelperMethods.HasProperty(record, "Territory"))
                {
                    string territoryText = record.Territory;
                    var digits = string.Concat(territoryText.Where(char.IsDigit).ToArray());
                    // Same parsing as in ImportTerritories: "B7" gives number 7 and category "B",
                    // and a missing column leaves number -1.
                    int.TryParse(digits, out territoryNumber);
                    categoryName = Regex.Replace(territoryText, @"\d", string.Empty);
                }

                var status = AddressVisitStatuses.Available;
                // Only the exact, case-sensitive text "Yes" marks DoNotCall; anything else leaves
                // the address Available.
                if (HelperMethods.HasProperty(record, "DoNotCall") && record.DoNotCall == "Yes")
                {
                    status = AddressVisitStatuses.DoNotCall;
                }

                var latitude = 0d;
                if (HelperMethods.HasProperty(record, "Latitude"))
                {
                    // double.TryParse uses the current culture's decimal separator; a failed parse
                    // leaves 0, which later counts as no coordinate.
                    double.TryParse(record.Latitude, out latitude);
                }
                var longitude = 0d;
                if (HelperMethods.HasProperty(record, "Longitude"))
                {
                    double.TryParse(record.Longitude, out longitude);
                }

                var addressType = TerritoryAddressTypes.House;
                var apartmentNumber = string.Empty;
                // A non-blank apartment number makes the row an apartment, which is attached to a
                // matching building address rather than stored as an address of its own.
                if (HelperMethods.HasProperty(record, "Apartment"))
                {
                    apartmentNumber = record.Apartment;
                    if (!string.IsNullOrWhiteSpace(apartmentNumber))
                    {
                        addressType = TerritoryAddressTypes.Apartment;
                    }
                }

                var addressNumber = string.Empty;
                if (HelperMethods.HasProperty(record, "Number"))
                {
                    addressNumber = record.Number;
                }
                var street = string.Empty;
                if (HelperMethods.HasProperty(record, "Street"))
                {
                    street = record.Street;
                }
                var suburb = string.Empty;
                if (HelperMethods.HasProperty(record, "Suburb"))
                {
                    suburb = record.Suburb;
                }
                var postalCode = string.Empty;
                if (HelperMethods.HasProperty(record, "PostalCode"))
                {
                    postalCode = record.PostalCode;
                }
                var state = string.Empty;
                if (HelperMethods.HasProperty(record, "State"))
                {
                    state = record.State;
                }

                var name = string.Empty;
                // Name wins whenever the column exists, even if it is empty; FullName is read only
                // when there is no Name column.
                if (HelperMethods.HasProperty(record, "Name"))
                {
                    name = record.Name;
                }
                else if (HelperMethods.HasProperty(record, "FullName"))
                {
                    name = record.FullName;
                }

                var phone = string.Empty;
                if (HelperMethods.HasProperty(record, "Phone"))
                {
                    phone = record.Phone;
                }

                var notes = string.Empty;
                if (HelperMethods.HasProperty(record, "Notes"))
                {
                    notes = record.Notes;
                }

                // Confirm Territory Exists
                if (addressTerritory == null)
                {
                    // Lookup order: by ID, then by category plus number, then by number alone when
                    // the category is blank. Each branch creates a territory when nothing matches.
                    var territoryFound = viewModel.TerritoriesList.FirstOrDefault(a => a.ID == territoryId);
                    if (territoryFound != null)
                    {
                        addressTerritory = territoryFound;
                    }
                    else
                    {
                        // Same case-insensitive Code-or-Name match used by ImportTerritories.
                        var category = viewModel.TerritoryCategoriesList.FirstOrDefault(a =>
                            !string.IsNullOrWhiteSpace(categoryName) && a.Code.Trim().ToUpper() == categoryName.Trim().ToUpper() ||
                            !string.IsNullOrWhiteSpace(categoryName) && a.Name.Trim().ToUpper() == categoryName.Trim().ToUpper());
                        if (category != null)
                        {
                            // Found category but no territory with this number in it: a territory
                            // is created in that category with the parsed number.
                            territoryFound = viewModel.TerritoriesList.FirstOrDefault(a => a.Number == territoryNumber && a.CategoryID == category.ID);
                            if (territoryFound != null)
                            {
                                addressTerritory = territoryFound;
                            }
                            else
                            {
                                returnResult += "> Create New Territory #" + territoryNumber + Environment.NewLine;
                                addressTerritory = new Territory
                                {
                                    ID = viewModel.GenerateUniqueTerritoryId(),
                                    CategoryID = category.ID,
                                    Number = territoryNumber
                                };
                                viewModel.AddUpdateTerritory(addressTerritory, false);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(categoryName))
                        {
                            // An unknown non-blank category is created first, so the new territory
                            // can point at its ID.
                            returnResult += "> Create New Category '" + categoryName + "' with Territory #" + territoryNumber + Environment.NewLine;
                            var newCategory = new TerritoryCategory { ID = viewModel.GenerateCategoryId(), Name = categoryName };
                            viewModel.SaveCategory(newCategory, false);
                            addressTerritory = new Territory
                            {
                                ID = viewModel.GenerateUniqueTerritoryId(),
                                CategoryID = newCategory.ID,
                                Number = territoryNumber
                            };
                            viewModel.AddUpdateTerritory(addressTerritory, false);
                        }
                        else
                        {
                            // With no category, any territory with this number matches regardless
                            // of its category. If the Territory column is missing, the search
                            // looks for number -1.
                            territoryFound = viewModel.TerritoriesList.FirstOrDefault(a => a.Number == territoryNumber);
                            if (territoryFound != null)
                            {
                                addressTerritory = territoryFound;
                            }
                            else
                            {
                                returnResult += "> Create New Territory #" + territoryNumber + Environment.NewLine;
                                addressTerritory = new Territory
                                {
                                    ID = viewModel.GenerateUniqueTerritoryId(),
                                    Number = territoryNumber
                                };
                                viewModel.AddUpdateTerritory(addressTerritory, false);
                            }
                        }
                    }
                }

                if (addressTerritory == null) continue;

                // Total address caps across all territories are checked before the
                // existing-address match, so at the cap even updates to existing addresses are
                // skipped.
                if (viewModel.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial && viewModel.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                {
                    returnResult += "> " + viewModel.ProgramUI.TerritoryExceedBoundaryLimitFreeTrial + Environment.NewLine;
                    continue;
                }
                if (viewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && viewModel.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                {
                    returnResult += "> " + viewModel.ProgramUI.FeatureAvailableInCongregationGold + Environment.NewLine;
                    continue;
                }

                // Per-territory caps count stored addresses, and then addresses plus apartments,
                // for the resolved territory.
                if (viewModel.TerritoryAddressesList.Count(a => a.TerritoryID == addressTerritory.ID) > ProgramConstants.MAX_ADDRESSES_PER_TERRITORY)
                {
                    returnResult += "> " + viewModel.ProgramUI.TerritoryExceedAddressLimit + Environment.NewLine;
                    continue;
                }
                if (viewModel.TerritoryAddressesList.Count(a => a.TerritoryID == addressTerritory.ID) +
                    viewModel.TerritoryAddressApartments.Count(a => a.TerritoryID == addressTerritory.ID) >
                    ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                {
                    returnResult += "> " + viewModel.ProgramUI.TerritoryExceedAddressAndApartmentLimit + Environment.NewLine;
                    continue;
                }

                // Update Address
                var addressExists = viewModel.TerritoryAddressesList.FirstOrDefault(a =>
                    a.TerritoryID == addressTerritory.ID &&
                    a.Number == addressNumber &&
                    a.Street == street &&
                    a.Suburb == suburb &&
                    a.PostalCode == postalCode &&
                    a.State == state);

                // The match uses exact, case-sensitive equality on number, street, suburb, postal
                // code and state within the territory. The apartment number is not compared, so
                // several apartment rows for one building share one address.
                if (addressExists != null)
                {
                    // For an existing building, an apartment row only adds the apartment; the
                    // address fields themselves are left as they are.
                    if (!string.IsNullOrWhiteSpace(apartmentNumber))
                    {
                        var apartmentExist =
                            viewModel.TerritoryAddressApartments.Any(a => a.TerritoryAddressID == addressExists.ID &&
                                                                          a.Number == apartmentNumber);
                        // An apartment number already present on this address is skipped and
                        // logged, not updated.
                        if (apartmentExist == false)
                        {
                            returnResult += "> Territory #" + viewModel.GetTerritoryCodeAndName(0, addressTerritory) +
                                            " has Apartment number #" + apartmentNumber +
                                            " added to address " + addressExists.LogAddress + Environment.NewLine;
                            var apartment = new TerritoryAddressApartment
                            {
                                ID = viewModel.GenerateUniqueAddressId(),
                                TerritoryID = addressTerritory.ID,
                                TerritoryAddressID = addressExists.ID,
                                Number = apartmentNumber,
                                Status = (int)status,
                                Name = name,
                                Phone = phone,
                                Notes = notes
                            };
                            // Apartments take their IDs from the same generator as addresses.
                            viewModel.UpdateApartment(apartment, false, false);
                        }
                        else
                        {
                            returnResult += "> Territory #" + viewModel.GetTerritoryCodeAndName(0, addressTerritory) + " will not add Apartment #" + apartmentNumber +
                                            " added to address " + addressExists.LogAddress + Environment.NewLine;
                        }
                    }
                    else
                    {
                        returnResult += "> Territory #" + viewModel.GetTerritoryCodeAndName(0, addressTerritory) + " - ExistingDBAddress #" + addressExists.ID + Environment.NewLine;
                        // Coordinates are replaced only when both are non-zero, so a row without
                        // coordinates keeps the stored ones.
                        if (latitude != 0 && longitude != 0)
                        {
                            addressExists.Latitude = latitude;
                            addressExists.Longitude = longitude;
                        }

                        // In this branch the apartment number is blank, so addressType is always
                        // House. A stored non-House type is reset to House, and House stays House.
                        if (addressExists.AddressType != (int)TerritoryAddressTypes.House)
                        {
                            addressExists.AddressType = (int)addressType;
                        }
                        // Status, name, phone and notes always overwrite the stored values, so
                        // blank or missing columns clear them.
                        addressExists.Status = (int)status;
                        addressExists.Name = name;
                        addressExists.Phone = phone;
                        addressExists.Notes = notes;
                    }
                    continue;
                }

                // or Create Territory Address
                var address = new TerritoryAddress
                {
                    ID = viewModel.GenerateUniqueAddressId(),
                    TerritoryID = addressTerritory.ID,
                    Status = (int)status,
                    AddressType = (int)addressType,
                    Number = addressNumber,
                    Street = street,
                    Suburb = suburb,
                    PostalCode = postalCode,
                    State = state,
                    Name = name,
                    Phone = phone,
                    Notes = notes
                };

                // A new address gets the row's name, phone, notes and status, and any apartment
                // added below gets the same values.
                returnResult += "> Territory #" + viewModel.GetTerritoryCodeAndName(0, addressTerritory) +
                                " has new address created with info " + address.LogAddress +
                                Environment.NewLine;

                if (latitude != 0 && longitude != 0)
                {
                    address.Latitude = latitude;
                    address.Longitude = longitude;
                }

                // The address is saved before its apartment is built, because the apartment refers
                // to address.ID.
                viewModel.UpdateAddress(address, false, false);

                // Rows without an apartment number end here with just the building address.
                if (string.IsNullOrWhiteSpace(apartmentNumber)) continue;

                // Add Apartment
                returnResult += "> Territory #" +
                                viewModel.GetTerritoryCodeAndName(0, addressTerritory) +
                                " has Apartment number #" + apartmentNumber +
                                " added to address " + address.LogAddress +
                                Environment.NewLine;

                var apartmentObj = new TerritoryAddressApartment
                {
                    ID = viewModel.GenerateUniqueAddressId(),
                    TerritoryID = addressTerritory.ID,
                    TerritoryAddressID = address.ID,
                    Number = apartmentNumber,
                    Status = (int)status,
                    Name = name,
                    Phone = phone,
                    Notes = notes
                };

                // Both the address and its apartment come from one row, so a new building address
                // arrives with its first apartment.
                viewModel.UpdateApartment(apartmentObj, false, false);
            }
        }
        catch (IOException)
        {
            returnResult += Environment.NewLine + "ERROR: Please close file." + Environment.NewLine +
                            "File is being used by another process or application.";
        }
        catch (Exception e)
        {
            returnResult += "ERROR: " + Environment.NewLine + e;
        }

        return returnResult;
    }
}
