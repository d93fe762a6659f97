/*
 * Imports address rows into territories and returns a text log of what happened to each row. Each
 * dynamic record is read field by field, with missing fields left empty. The row's territory is
 * either the one passed in or one looked up or created from a number taken from its Group field.
 * Trial and per-territory limits are checked next. The row then becomes a new address, an
 * apartment attached to an existing or new address, or a coordinate update to a duplicate.
 * Progress text is written to the view model during the loop, and exceptions are logged and
 * swallowed instead of being thrown.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Holds no state; all data lives in the view model passed to the method.
    /// </summary>
    public static class DataImporterMultiTerr
    {
        /// <summary>
        /// Returns the accumulated log in all cases. A null records list fails at the foreach
        /// inside the try, so it ends up as an "Import Error" entry rather than an exception.
        /// </summary>
        public static string ImportTerritoryAddressesFromMultiTerr(List<dynamic> records, CongregationDataViewModel _nwsDataObject, Territory selectedTerritory)
        {
            // The log header is a timestamp plus the program version, followed by a line naming
            // the import target.
            string logText = DateTime.Now.ToString("yyyy-MM-dd, HH:mm") + ": Program version: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION + Environment.NewLine;
            // A non-null selectedTerritory sends every row to that territory, and the Group field
            // is then ignored. When it is null, each row finds or creates its territory from its
            // own number.
            if (selectedTerritory != null)
                logText += "Importing addresses into territory number: " + _nwsDataObject.GetTerritoryName(selectedTerritory.ID) + Environment.NewLine + Environment.NewLine;
            else
                logText += "Importing addresses for new territories" + Environment.NewLine + Environment.NewLine;

            // One try covers the whole loop, so an exception stops all remaining rows, while the
            // log keeps every line written before the failure.
            try
            {
                _nwsDataObject.ImportProgressText = string.Empty;
                // A double keeps the percentage division below floating point rather than integer.
                double importProgress = 0;

                foreach (var record in records)
                {
                    // The percentage is computed before the increment. With 4 records the loop
                    // shows 0%, 25%, 50% and 75%.
                    _nwsDataObject.ImportProgressText = $"Import Progress\n{((importProgress / records.Count) * 100):F0}% done.";
                    importProgress++;

                    // Set territory variables
                    Territory territory = selectedTerritory;
                    // Zero marks "no usable number found" for the fallback below.
                    int territoryNumber = 0;

                    if (HelperMethods.HasProperty(record, "Group"))
                    {
                        string strNumber = record.Group;
                        // Takes only the first run of digits, so "T-12b" gives 12. With no digits
                        // the match value is empty and TryParse leaves 0. A digit run too large
                        // for an int also fails to parse and leaves 0.
                        Match match = Regex.Match(strNumber, @"\d+");
                        string numberStr = match.Value;
                        int.TryParse(numberStr, out territoryNumber);
                    }

                    // Each row lacking a number draws its own random number starting at 100. The
                    // number only matters when no territory was passed in.
                    if (territoryNumber == 0)
                        territoryNumber = CongregationDataViewModel.RandomSource.Next(899) + 100;


                    // Address Variables
                    string apartmentNumber = string.Empty;
                    // Every field is optional. A property the record does not have keeps its
                    // empty-string default.
                    if (HelperMethods.HasProperty(record, "Apartment"))
                        apartmentNumber = record.Apartment;

                    string number = string.Empty;
                    if (HelperMethods.HasProperty(record, "Number"))
                        number = record.Number;

                    string street = string.Empty;
                    if (HelperMethods.HasProperty(record, "Street"))
                        street = record.Street;

                    string suburb = string.Empty;
                    if (HelperMethods.HasProperty(record, "City"))
                        suburb = record.City;

                    string postalCode = string.Empty;
                    if (HelperMethods.HasProperty(record, "Zip"))
                        postalCode = record.Zip;

                    string notes = string.Empty;
                    if (HelperMethods.HasProperty(record, "Notes"))
                        notes = record.Notes;

                    string name = string.Empty;
                    if (HelperMethods.HasProperty(record, "Name"))
                        name = record.Name;

                    string phone = string.Empty;
                    if (HelperMethods.HasProperty(record, "Phone"))
                        phone = record.Phone;

                    // Coordinates are parsed with double.TryParse under the current culture. Text
                    // that does not parse leaves the value at 0.
                    double lat = 0;
                    if (HelperMethods.HasProperty(record, "Lat"))
                        double.TryParse(record.Lat, out lat);

                    double lng = 0;
                    if (HelperMethods.HasProperty(record, "Lon"))
                        double.TryParse(record.Lon, out lng);


                    // Import address data
                    if (string.IsNullOrWhiteSpace(street))
                    {
                        // Street is the only required field. Rows with an empty or whitespace
                        // street are logged and skipped before any ID is generated.
                        logText += "Street name was empty. Row skipped." + Environment.NewLine;
                        continue;
                    }

                    // The address is built, with a fresh ID, before the limit checks. A row
                    // rejected below still consumes an ID.
                    TerritoryAddress importAddress = new()
                    {
                        ID = _nwsDataObject.GenerateUniqueAddressId(),
                        Number = number,
                        Street = street,
                        Suburb = suburb,
                        PostalCode = postalCode,
                        Notes = notes,
                        Name = name,
                        Phone = phone
                    };

                    // Both coordinates must be non-zero, so a latitude or longitude of exactly 0
                    // is treated as absent and neither value is set.
                    if (lat != 0 && lng != 0)
                    {
                        importAddress.Latitude = lat;
                        importAddress.Longitude = lng;
                    }

                    // Add new territory
                    if (territory == null)
                    {
                        // territory is reset to selectedTerritory at the start of every row, so
                        // this lookup by number runs per row.
                        territory = _nwsDataObject.TerritoriesList.FirstOrDefault(a => a.Number == territoryNumber);

                        // When no territory matches, two lines are logged for the same new
                        // territory: "Created" here and "Added" below.
                        if (territory != null)
                            logText += "Added addresses to existing territory number:" + "T-" + _nwsDataObject.GetTerritoryName(territory.ID) + Environment.NewLine;
                        else
                            logText += "Created new territory number: " + territoryNumber.ToString() + Environment.NewLine;

                        if (territory == null)
                        {
                            logText += "Added new territory number: " + territoryNumber.ToString() + Environment.NewLine;
                            territory = new Territory
                            {
                                ID = _nwsDataObject.GenerateUniqueTerritoryId(),
                                Number = territoryNumber
                            };
                            // The new territory is registered before its first address is
                            // attached, so the address's TerritoryID refers to it.
                            _nwsDataObject.AddUpdateTerritory(territory, false);
                        }
                    }





                    // If territory populated, check premium maximums then add address
                    if (territory != null)
                    {
                        // The trial cap counts only addresses across all territories, not
                        // apartments. Once the count reaches the maximum, every later row is
                        // logged and skipped.
                        if (_nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold &&
                            _nwsDataObject.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                        {
                            logText += "\t" + _nwsDataObject.ProgramUI.FeatureAvailableInCongregationGold + Environment.NewLine;
                            continue;
                        }
                        else if (_nwsDataObject.TerritoryAddressesList.Count(a => a.TerritoryID == territory.ID) > ProgramConstants.MAX_ADDRESSES_PER_TERRITORY)
                        {
                            // The count is taken before this row is added and compared with a
                            // strict >. A territory holding exactly the maximum therefore still
                            // accepts one more address.
                            logText += "\t" + _nwsDataObject.ProgramUI.TerritoryExceedAddressLimit + Environment.NewLine;
                            continue;
                        }
                        else if (_nwsDataObject.TerritoryAddressesList.Count(a => a.TerritoryID == territory.ID) +
                            _nwsDataObject.TerritoryAddressApartments.Count(a => a.TerritoryID == territory.ID) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                        {
                            // The combined cap adds the territory's addresses and apartments,
                            // using the same before-adding, strict > comparison.
                            logText += "\t" + _nwsDataObject.ProgramUI.TerritoryExceedAddressAndApartmentLimit + Environment.NewLine;
                            continue;
                        }
                        else
                        {
                            // An address counts as a duplicate only when territory, number,
                            // street, suburb and postal code all match by exact string equality.
                            // Differing case or spacing produces a separate address.
                            importAddress.TerritoryID = territory.ID;

                            // Check for a matching address (if address exists, add as apartment), otherwise add new address
                            TerritoryAddress existingAddress = _nwsDataObject.TerritoryAddressesList
                                .FirstOrDefault(a =>
                                    a.TerritoryID == territory.ID &&
                                    a.Number == number &&
                                    a.Street == street &&
                                    a.Suburb == suburb &&
                                    a.PostalCode == postalCode);

                            if (existingAddress != null)
                            {
                                // Add apartment to the existing address
                                if (!string.IsNullOrWhiteSpace(apartmentNumber))
                                {
                                    // Apartment numbers are checked only within the matched
                                    // address, so a repeated row with the same apartment is logged
                                    // and not added twice.
                                    if (!_nwsDataObject.TerritoryAddressApartments.Any(a => a.TerritoryAddressID == existingAddress.ID && a.Number == apartmentNumber))
                                    {
                                        logText += "Added to terrtiory * with apartment number: " + apartmentNumber + ": " + importAddress.LogAddress + " : " + territory.ID + "." + Environment.NewLine;

                                        TerritoryAddressApartment addressApartment = new()
                                        {
                                            ID = _nwsDataObject.GenerateUniqueAddressId(),
                                            TerritoryID = territory.ID,
                                            TerritoryAddressID = existingAddress.ID,
                                            Number = apartmentNumber,
                                            Notes = importAddress.Notes
                                        };

                                        // The apartment takes its Notes from the imported row. The
                                        // existing address's own fields are left unchanged.
                                        _nwsDataObject.UpdateApartment(addressApartment, false, false);
                                    }
                                    else
                                    {
                                        logText += "Already exists in territory * with apartment number: " + apartmentNumber + ": " + importAddress.LogAddress + " : " + territory.ID + "." + Environment.NewLine;
                                    }

                                    // The matched address is marked as the apartment type whether
                                    // the apartment was newly added or already present.
                                    existingAddress.AddressType = (int)Enums.TerritoryAddressTypes.Apartment;
                                }
                                else
                                {
                                    // A repeated row without an apartment adds nothing. Its only
                                    // effect is to refresh the stored coordinates when both parsed
                                    // values are non-zero.
                                    logText += "Already exists in territory ** AddressID ** : " + existingAddress.ID + " : " + territory.ID + "." + Environment.NewLine;

                                    if (lat != 0 && lng != 0)
                                    {
                                        existingAddress.Latitude = lat;
                                        existingAddress.Longitude = lng;
                                    }
                                }
                            }
                            else
                            {
                                // Add sub-address and new address
                                if (!string.IsNullOrWhiteSpace(apartmentNumber))
                                {
                                    // The apartment points at importAddress.ID before that address
                                    // is stored below, which is why its ID was generated when the
                                    // object was created.
                                    logText += "Added to terrtiory * with apartment number: " + apartmentNumber + ": " + importAddress.LogAddress + " : " + territory.ID + "." + Environment.NewLine;

                                    TerritoryAddressApartment addressApartment = new()
                                    {
                                        ID = _nwsDataObject.GenerateUniqueAddressId(),
                                        TerritoryID = territory.ID,
                                        TerritoryAddressID = importAddress.ID,
                                        Number = apartmentNumber,
                                        Notes = importAddress.Notes
                                    };

                                    _nwsDataObject.UpdateApartment(addressApartment, false, false);

                                    // The new address is marked as the apartment type before it is
                                    // stored, so it is saved with that type.
                                    importAddress.AddressType = (int)Enums.TerritoryAddressTypes.Apartment;
                                }

                                logText += "Added to terrtiory ## NEW ADDRESS## : " + importAddress.LogAddress + " : " + territory.ID + "." + Environment.NewLine;

                                // The address is stored after its apartment. Later rows in this
                                // import can then match it as an existing address.
                                _nwsDataObject.UpdateAddress(importAddress, false, false);
                            }
                        }
                    }
                }
            }
            catch (IOException)
            {
                // File access failures get their own message, without exception details.
                logText += Environment.NewLine + "A file access error occured while trying to database." + Environment.NewLine + "Database could be in use by another program?";
            }
            catch (Exception ex)
            {
                // Any other exception appends its full text, including the stack trace, to the
                // log.
                logText += Environment.NewLine + "Import Error" + Environment.NewLine + ex.ToString();
            }

            // The log is returned whether the loop finished or stopped on an exception.
            return logText;
        }
    }
}
