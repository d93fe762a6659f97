/*
 * Turns CSV rows, already parsed into dynamic records, into phone-number entries on territories
 * and returns a text log of what happened. If a territory was selected it must be a phone
 * territory, or the method stops before reading any row. With no selection, each row's territory
 * is found in turn by ID, by category plus number, or by number alone, and is created if none
 * matches. Each row first passes licence and size-limit checks, and only rows with a phone value
 * are added. Progress text on the data object is updated per row, and exceptions are caught and
 * appended to the returned log.
 */
using CsvHelper;
using CsvHelper.Configuration.Attributes;
using Ionic.Zip;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    internal static partial class DataImporterCSV
    {
        public static string ImportPhoneNumbersFromCSV(List<dynamic> records, NWSDataObject _nwsDataObject, Territory selectedTerritory)
        {
            // The date is formatted with the invariant culture, so the log header reads the same
            // whatever the machine's regional settings are.
            string logOutput = DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + " Import Phone Numbers from CSV - " + ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION + System.Environment.NewLine;


            // Both branches write the same header line, but only a phone territory lets the import
            // go on.
            if (selectedTerritory != null && selectedTerritory.Type == TerritoryTypes.Phone)
            {
                logOutput += "Selected Territory: " + _nwsDataObject.GetTerritoryCodeAndName(selectedTerritory.ID, null) + System.Environment.NewLine + System.Environment.NewLine;
            }
            else if (selectedTerritory != null)
            {
                logOutput += "Selected Territory: " + _nwsDataObject.GetTerritoryCodeAndName(selectedTerritory.ID, null) + System.Environment.NewLine + System.Environment.NewLine;
                logOutput += "Error: Not a Phone Witnessing Territory. Cannot Import into this territory.";
                // Returns before the loop, so no row is touched and no progress text is set.
                return logOutput;
            }
            else
            {
                logOutput += "No Territory Selected. Attempting to match Territory using Territory ID, Category and/or Territory Number, otherwise will create a New Territory." + System.Environment.NewLine + System.Environment.NewLine;
            }

            try
            {
                // Progress text is reset so no value is left over from an earlier import.
                _nwsDataObject.ImportProgressText = "";
                int count = 0;


                foreach (dynamic item in records)
                {
                    // The percentage is computed before the counter goes up. With 4 records it
                    // shows 0.0%, 25.0%, 50.0% and 75.0%, and never 100% inside the loop. An empty
                    // list skips the loop, so the division is never reached.
                    _nwsDataObject.ImportProgressText = String.Format("{0:F1}", (((double)count / (double)records.Count * 100d))) + "%";
                    count++;

                    // NAME
                    string name = "";
                    // Columns are looked up as lowercase member names on the dynamic record. A
                    // missing column leaves the value as an empty string.
                    if ((HelperMethods.HasProperty(item, "name")))
                    {
                        name = item.name;
                    }

                    // PHONE
                    string phoneNumber = "";
                    // When both columns exist, "phone" wins over "phonenumber".
                    if (HelperMethods.HasProperty(item, "phone"))
                    {
                        phoneNumber = item.phone;
                    }
                    else if (HelperMethods.HasProperty(item, "phonenumber"))
                    {
                        phoneNumber = item.phonenumber;
                    }

                    // SUBURB OR CITY
                    string suburb = "";
                    // When both columns exist, "city" wins over "suburb".
                    if ((HelperMethods.HasProperty(item, "city")))
                    {
                        suburb = item.city;
                    }
                    else if ((HelperMethods.HasProperty(item, "suburb")))
                    {
                        suburb = item.suburb;
                    }


                    // Check if valid Import
                    if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial && _nwsDataObject.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                    {
                        // The checks run in order and the first match decides the row. Both
                        // licence checks count addresses across all territories, and all limit
                        // checks run before the phone value is checked, so a row with no phone
                        // also gets a limit message once a limit is reached.
                        logOutput += " - Could not import Territory Address: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressLimitFreeTrial + System.Environment.NewLine;
                    }
                    else if (_nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && _nwsDataObject.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                    {
                        logOutput += " - Could not import Phone Number: " + _nwsDataObject.ProgramUI.FeatureAvailableInCongregationGold + System.Environment.NewLine;
                    }
                    else if (selectedTerritory != null && _nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == selectedTerritory.ID).Count() > ProgramConstants.MAX_ADDRESSES_PER_TERRITORY)
                    {
                        // The per-territory limits apply only when a territory was selected; rows
                        // whose territory is resolved from the CSV skip these two checks. The
                        // comparison is strict, so a territory whose count equals the limit still
                        // takes another row.
                        logOutput += " - Could not import Phone Number: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressLimit + System.Environment.NewLine;
                    }
                    else if (selectedTerritory != null && _nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == selectedTerritory.ID).Count()
                        + _nwsDataObject.TerritoryAddressApartments.Where(x => x.TerritoryID == selectedTerritory.ID).Count()
                        > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                    {
                        // Apartment entries for the territory count toward this second, combined
                        // limit.
                        logOutput += " - Could not import Phone Number: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressAndApartmentLimit + System.Environment.NewLine;
                    }
                    else if (!String.IsNullOrWhiteSpace(phoneNumber))
                    {

                        // With a selected territory the matching below is skipped. The territory
                        // columns are still read but go unused.
                        Territory t = selectedTerritory;

                        // TERRITORY ID
                        int territoryID = 0;
                        // A missing or non-numeric ID leaves territoryID at 0, which skips the
                        // lookup by ID.
                        if (HelperMethods.HasProperty(item, "territoryid"))
                            int.TryParse(item.territoryid, out territoryID);

                        // TERRITORY CATEGORY CODE
                        string territoryCategoryCode = "";
                        if (HelperMethods.HasProperty(item, "categorycode"))
                            territoryCategoryCode = item.categorycode;

                        // TERRITORY CATEGORY
                        string territoryCategoryName = "";
                        if (HelperMethods.HasProperty(item, "territorycategory"))
                            territoryCategoryName = item.territorycategory;
                        else if (HelperMethods.HasProperty(item, "category"))
                            territoryCategoryName = item.category;

                        // TERRITORY NUMBER
                        int territoryNumber = 0;
                        // A non-numeric number parses to 0, and 0 sends the row to the fallback
                        // territory numbered -1 if no existing territory matches.
                        if (HelperMethods.HasProperty(item, "territorynumber"))
                            int.TryParse(item.territorynumber, out territoryNumber);


                        // Match the territory to an existing territory if blank
                        if (t == null)
                        {
                            // find Territory by Territory ID
                            if (territoryID > 0)
                            {
                                // The lookup ignores type. A non-phone match is logged as NOT
                                // FOUND but stays in t, so the later lookups are skipped and the
                                // row is rejected at the type check further down.
                                t = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == territoryID);
                                if (t != null && t.Type == TerritoryTypes.Phone)
                                {
                                    logOutput += " - Territory found by Territory ID. Territory: " + _nwsDataObject.GetTerritoryCodeAndName(t.ID) + System.Environment.NewLine;
                                }
                                else
                                {
                                    logOutput += " - Territory with Territory ID " + territoryID + " NOT FOUND." + System.Environment.NewLine;
                                }
                            }

                            // if Territory ID not found
                            if (t == null)
                            {

                                // A category matches on either name or code, and empty values are
                                // ignored. The first category in the list that matches is used.
                                TerritoryCategory existingCategory = _nwsDataObject.TerritoryCategoriesList.FirstOrDefault(x =>
                                    (!String.IsNullOrWhiteSpace(territoryCategoryName) && x.Name == territoryCategoryName) ||
                                    (!String.IsNullOrWhiteSpace(territoryCategoryCode) && x.Code == territoryCategoryCode));

                                if (existingCategory != null)
                                {
                                    // find by Number and Category
                                    Territory existingTerritoryByNumberAndCategory = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.Number == territoryNumber && x.CategoryID == existingCategory.ID);
                                    // The number is compared as parsed, so a row without a number
                                    // looks for a territory numbered 0 in that category.
                                    if (existingTerritoryByNumberAndCategory != null)
                                    {
                                        t = existingTerritoryByNumberAndCategory;
                                    }
                                    else
                                    {
                                        logOutput += " - Territory with Number: " + territoryNumber + " in Category: " + territoryCategoryName + " NOT FOUND." + System.Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    // find by Number only
                                    Territory existingTerritoryByNumber = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.Number == territoryNumber);
                                    // Without a matching category, any territory with the same
                                    // number matches, whatever its category or type.
                                    if (existingTerritoryByNumber != null)
                                    {
                                        t = existingTerritoryByNumber;
                                    }
                                    else
                                    {
                                        logOutput += " - Territory with Number: " + territoryNumber + " with No Category NOT FOUND" + System.Environment.NewLine;
                                    }
                                }

                            }

                            if (t == null)
                            {
                                // Only a positive number creates a new territory, and that
                                // territory has no category set even if the row named one.
                                if (territoryNumber > 0)
                                {
                                    logOutput += " + Creating New Territory with Number: " + territoryNumber + System.Environment.NewLine;
                                    t = new Territory()
                                    {
                                        ID = _nwsDataObject.TerritoriesNextID(),
                                        Number = territoryNumber,
                                        Type = TerritoryTypes.Phone
                                    };
                                    // The new territory is added before its address is created, so
                                    // the address's TerritoryID refers to a registered territory.
                                    _nwsDataObject.AddUpdateTerritory(t, false);
                                }
                                else
                                {
                                    // Rows without a usable number share one catch-all territory
                                    // numbered -1, which is created on first need.
                                    t = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.Number == -1);
                                    if (t != null)
                                    {
                                        logOutput += " Adding to Territory Number -1 (No Number found in CSV)" + System.Environment.NewLine;
                                    }
                                    else
                                    {
                                        logOutput += " + Creating New Territory with Number -1 (No Number found in CSV)" + System.Environment.NewLine;
                                        t = new Territory()
                                        {
                                            ID = _nwsDataObject.TerritoriesNextID(),
                                            Number = -1,
                                            Type = TerritoryTypes.Phone
                                        };
                                        _nwsDataObject.AddUpdateTerritory(t, false);
                                    }
                                }
                            }
                        }

                        // Only phone territories receive entries, so a non-phone territory reached
                        // by ID or by number rejects the row here.
                        if (t != null && t.Type == TerritoryTypes.Phone)
                        {
                            TerritoryAddress a = new TerritoryAddress()
                            {
                                ID = _nwsDataObject.GenerateUniqueAddressId(),
                                TerritoryID = t.ID,
                                Phone = phoneNumber,
                                Name = name,
                                Suburb = suburb
                            };

                            logOutput += " + Adding new Phone Number: " + phoneNumber + System.Environment.NewLine;

                            // Each row adds a new address with a fresh ID. An existing identical
                            // phone number is not looked for, so importing the same file twice
                            // adds duplicates.
                            _nwsDataObject.AddUpdateTerritoryAddress(a, false, false);
                        }
                        else if (t != null)
                        {
                            // This message ends without a newline, so the next log entry follows
                            // on the same line.
                            logOutput += " - Error: Not a Phone Witnessing territory. Cannot Import.";
                        }

                    }
                    else
                    {
                        // This branch runs only when the phone value is empty or whitespace, so
                        // the number shown in the message is blank.
                        logOutput += " - Could not import Phone Number: " + phoneNumber + ". Phone Number not found." + System.Environment.NewLine;
                    }
                }


            }
            catch (IOException)
            {
                // An IOException stops the loop. Rows added before it stay added, and the log so
                // far is returned with this message.
                logOutput += System.Environment.NewLine + "DataImporterCSV - Import Phone Numbers - IOERROR" + System.Environment.NewLine + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                // Any other exception also ends the import early. Its full text, including the
                // stack trace, is appended so the log keeps the details.
                logOutput += System.Environment.NewLine + "DataImporterCSV - Import Phone Numbers - ERROR" + System.Environment.NewLine + ex.ToString();
            }

            // The log is returned in every case, including the early failures, so the caller
            // always gets a report.
            return logOutput;
        }

    }
}
