/*
 * Imports address rows already read from a CSV file into the territory data held by the shared
 * NWSDataObject, and returns a text log of what happened to each row. Each row is read as a
 * dynamic object whose lower-case column names are checked before use, so missing columns fall
 * back to defaults. The row is then placed in a territory: the caller's selected territory, a
 * territory matched by ID, category and number, or a territory created on the spot. Finally it
 * either updates a matching address or apartment, or adds a new one, subject to licence and
 * per-territory size limits. Progress is published through ImportProgressText while the rows are
 * processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using CsvHelper;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;

namespace NWS_Desktop.DataConnection
{
    static partial class DataImporterCSV
    {
        /// <summary>
        /// Import Territory Addresses from CSV (records is from reading CSV file)
        /// </summary>
        /// <param name="records"></param>
        /// <param name="_nwsDataObject">The nws data object.</param>
        /// <param name="selectedTerritory">The selected territory.</param>
        /// <returns>Result log for import</returns>
        public static string ImportTerritoryAddressesFromCSV(List<object> records, NWSDataObject _nwsDataObject, Territory selectedTerritory)
        {
            // The log header is dated with an invariant yyyy-MM-dd stamp and the program version,
            // so logs compare the same way on any machine locale.
            string result = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " Import Territory Addresses from CSV - " + ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION + Environment.NewLine;
            // The selected territory only seeds each row's target; a row with a territoryid that
            // is greater than zero overrides it further down, so the header wording covers both
            // cases.
            if (selectedTerritory != null)
            {                
                result += "Selected Territory: " + _nwsDataObject.GetTerritoryCodeAndName(selectedTerritory.ID) + Environment.NewLine + Environment.NewLine;
            }
            else
            {
                result += "No Territory Selected. Attempting to match Territory using Territory ID, Category and/or Territory Number, otherwise will create a New Territory." + Environment.NewLine + Environment.NewLine;
            }

            // Progress text is cleared first so a value left over from an earlier import is not
            // shown while this one starts.
            _nwsDataObject.ImportProgressText = "";
            var count = 0;
            foreach (dynamic address in records)
            {
                // Progress is computed before count is incremented, so it shows the share of rows
                // already finished. With 4 rows it shows 0.0%, 25.0%, 50.0% and 75.0%, and this
                // loop never writes 100%. An empty list never enters the loop, so the text stays
                // empty.
                _nwsDataObject.ImportProgressText = String.Format("{0:F1}", ((double)count / (double)records.Count) * 100) + "%";
                count++;

                // Each row starts from the caller's selection. A null selection leaves the row to
                // be matched or given a new territory later.
                Territory territory = selectedTerritory;
                int territoryID = 0;
                if (HelperMethods.HasProperty(address, "territoryid"))
                {
                    // An unparsable or missing ID leaves territoryID at 0, which later means "do
                    // not look up by ID".
                    int.TryParse(address.territoryid, out territoryID);
                }

                string category = "";
                int territoryNumber = 0;
                string suffix = "";
                if (HelperMethods.HasProperty(address, "territorynumber"))
                {
                    // A null cell is turned into an empty string, so TryParseTerritoryNumber
                    // always receives a string. It also supplies the category code and suffix
                    // carried in the number text.
                    var territoryNumberString = address.territorynumber == null ? "" : address.territorynumber.ToString();
                    if (!TryParseTerritoryNumber(territoryNumberString, out territoryNumber, out category, out suffix))
                    {
                        // On a failed parse the number is forced back to 0. Zero later means no
                        // usable number, which sends the row to the number -1 territory if no
                        // other match is found.
                        territoryNumber = 0;
                    }
                }

                // An explicit categorycode column replaces any category code taken from the
                // territory number text, because this assignment runs after the parse.
                if (HelperMethods.HasProperty(address, "categorycode"))
                {
                    category = address.categorycode;
                }

                string territoryCategory = "";
                // territorycategory takes priority over category when both columns exist. Either
                // one supplies the category name used for matching and for creating a category.
                if (HelperMethods.HasProperty(address, "territorycategory"))
                {
                    territoryCategory = address.territorycategory;
                }
                else if (HelperMethods.HasProperty(address, "category"))
                {
                    territoryCategory = address.category;
                }

                string type = "";
                // House is the default when the type column is absent. Any unrecognised non-empty
                // type becomes Other. For example, "Apartment" is matched in any letter case,
                // while "flat" falls through to Other.
                TerritoryAddressTypes addressType = TerritoryAddressTypes.House;
                if (HelperMethods.HasProperty(address, "type"))
                {
                    type = address.type;

                    if (type.ToLower() == "house" || type == "")                        
                    {
                        addressType = TerritoryAddressTypes.House;
                    }
                    else if (type.ToLower() == "apartment")
                    {
                        addressType = TerritoryAddressTypes.Apartment;
                    }
                    else if (type.ToLower() == "business")
                    {
                        addressType = TerritoryAddressTypes.Business;
                    }
                    else if (type.ToLower() == "street")
                    {
                        addressType = TerritoryAddressTypes.Street;
                    }
                    else
                    {
                        addressType = TerritoryAddressTypes.Other;
                    }
                }
                string status = "";
                // Available is the default. It also applies when a status value matches none of
                // the spellings below, since no else branch changes it. Comparisons are done on
                // the upper-cased text, so "dnc" and "Do Not Call" both become DoNotCall.
                TerritoryAddressStatusTypes addressStatus = TerritoryAddressStatusTypes.Available;
                if (HelperMethods.HasProperty(address, "status"))
                {
                    status = address.status;

                    if (status.ToUpper() == "DO NOT CALL" || status.ToUpper() == "DNC" || status.ToUpper() == "DONOTCALL")
                    {
                        addressStatus = TerritoryAddressStatusTypes.DoNotCall;
                    }
                    else if (status.ToUpper() == "AT HOME" || status.ToUpper() == "ATHOME")
                    {
                        addressStatus = TerritoryAddressStatusTypes.Home;
                    }
                    else if (status.ToUpper() == "NOT HOME" || status.ToUpper() == "NOTHOME")
                    {
                        addressStatus = TerritoryAddressStatusTypes.NotHome;
                    }
                    else if (status.ToUpper() == "CUSTOM1")
                    {
                        addressStatus = TerritoryAddressStatusTypes.Custom1;
                    }
                    else if (status.ToUpper() == "CUSTOM2")
                    {
                        addressStatus = TerritoryAddressStatusTypes.Custom2;
                    }
                    else if (status.ToUpper() == "CUSTOM3")
                    {
                        addressStatus = TerritoryAddressStatusTypes.Custom3;
                    }
                }

                double latitude = 0;
                if (HelperMethods.HasProperty(address, "latitude"))
                {
                    // Coordinates are parsed with the invariant culture, so "-33.86" reads the
                    // same on machines that use a comma decimal separator. A failed parse leaves
                    // the value at 0.
                    double.TryParse(address.latitude, NumberStyles.Any,CultureInfo.InvariantCulture, out latitude);
                }
                double longitude = 0;
                if (HelperMethods.HasProperty(address, "longitude"))
                {
                    double.TryParse(address.longitude, NumberStyles.Any, CultureInfo.InvariantCulture, out longitude);
                }

                string apartmentNumber = "";
                // A non-empty apartment value decides later whether the row becomes an apartment
                // under a street address instead of an address of its own.
                if (HelperMethods.HasProperty(address, "apartment"))
                {
                    apartmentNumber = address.apartment;
                }
                else if (HelperMethods.HasProperty(address, "apartmentnumber"))
                {
                    apartmentNumber = address.apartmentnumber;
                }

                string addressNumber = "";
                if (HelperMethods.HasProperty(address, "number"))
                {
                    addressNumber = address.number;
                }

                string street = "";
                if (HelperMethods.HasProperty(address, "street"))
                {
                    street = address.street;
                }

                string city = "";
                // suburb is read only when there is no city column, and both end up in the
                // address's Suburb field.
                if (HelperMethods.HasProperty(address, "city"))
                {
                    city = address.city;
                }
                else if (HelperMethods.HasProperty(address, "suburb"))
                {
                    city = address.suburb;
                }

                string postalCode = "";
                if (HelperMethods.HasProperty(address, "postalcode"))
                {
                    postalCode = address.postalcode;
                }

                string state = "";
                if (HelperMethods.HasProperty(address, "state"))
                {
                    state = address.state;
                }

                DateTime? statusUpdated = null;
                // Blank status dates are skipped before parsing, so an empty cell leaves the value
                // null instead of producing a minimum date.
                if (HelperMethods.HasProperty(address, "statusdate") && !String.IsNullOrWhiteSpace((string)address.statusdate))
                {
                    DateTime statusUpdatedDate;
                    // The user's configured short date format is tried first. On failure, the
                    // general parse below uses the current culture.
                    if (!DateTime.TryParseExact((string)address.statusdate, _nwsDataObject.Settings.ShortDateFormat, CultureInfo.InvariantCulture,DateTimeStyles.None, out statusUpdatedDate))
                    {
                        DateTime.TryParse((string)address.statusdate, out statusUpdatedDate); // check if data is in Laravel format
                    }
                    // Both parse calls leave DateTime.MinValue when they fail, so this check keeps
                    // unreadable dates as null instead of storing year 1.
                    if (statusUpdatedDate != DateTime.MinValue)
                    {
                        statusUpdated = statusUpdatedDate;
                    }
                }

                // Each CSV column dateN is held one name higher, in dateN+1. For example, date1
                // lands in date2, date2 in date3, and so on through date5 in date6. The assignment
                // block further down maps them back onto the address's Date1 to Date5.
                DateTime? date2 = null;
                if (HelperMethods.HasProperty(address, "date1") && !String.IsNullOrWhiteSpace((string)address.date1))
                {
                    DateTime date2Value;
                    // This parse follows the same pattern as the status date: the configured
                    // format first, then the general parse, and only a non-MinValue result is
                    // kept.
                    if (!DateTime.TryParseExact((string)address.date1, _nwsDataObject.Settings.ShortDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date2Value))
                    {
                        DateTime.TryParse((string)address.date1, out date2Value); // check if data is in Laravel format
                    }
                    if (date2Value != DateTime.MinValue)
                    {
                        date2 = date2Value;
                    }
                }

                DateTime? date3 = null;
                // The CSV date2 column, parsed the same way, ends up as the address's Date2.
                if (HelperMethods.HasProperty(address, "date2") && !String.IsNullOrWhiteSpace((string)address.date2))
                {
                    DateTime date3Value;
                    if (!DateTime.TryParseExact((string)address.date2, _nwsDataObject.Settings.ShortDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date3Value))
                    {
                        DateTime.TryParse((string)address.date2, out date3Value); // check if data is in Laravel format
                    }
                    if (date3Value != DateTime.MinValue)
                    {
                        date3 = date3Value;
                    }
                }


                DateTime? date4 = null;
                // The CSV date3 column ends up as the address's Date3.
                if (HelperMethods.HasProperty(address, "date3") && !String.IsNullOrWhiteSpace((string)address.date3))
                {
                    DateTime date4Value;
                    if (!DateTime.TryParseExact((string)address.date3, _nwsDataObject.Settings.ShortDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date4Value))
                    {
                        DateTime.TryParse((string)address.date3, out date4Value); // check if data is in Laravel format
                    }
                    if (date4Value != DateTime.MinValue)
                    {
                        date4 = date4Value;
                    }
                }

                DateTime? date5 = null;
                // The CSV date4 column ends up as the address's Date4.
                if (HelperMethods.HasProperty(address, "date4") && !String.IsNullOrWhiteSpace((string)address.date4))
                {
                    DateTime date5Value;
                    if (!DateTime.TryParseExact((string)address.date4, _nwsDataObject.Settings.ShortDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date5Value))
                    {
                        DateTime.TryParse((string)address.date4, out date5Value); // check if data is in Laravel format
                    }
                    if (date5Value != DateTime.MinValue)
                    {
                        date5 = date5Value;
                    }
                }

                DateTime? date6 = null;
                // The CSV date5 column ends up as the address's Date5.
                if (HelperMethods.HasProperty(address, "date5") && !String.IsNullOrWhiteSpace((string)address.date5))
                {
                    DateTime date6Value;
                    if (!DateTime.TryParseExact((string)address.date5, _nwsDataObject.Settings.ShortDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date6Value))
                    {
                        DateTime.TryParse((string)address.date5, out date6Value); // check if data is in Laravel format
                    }
                    if (date6Value != DateTime.MinValue)
                    {
                        date6 = date6Value;
                    }
                }

                string name = "";
                if (HelperMethods.HasProperty(address, "name"))
                {
                    name = address.name;
                }

                string phone = "";
                // phonenumber wins over phone when a file has both columns.
                if (HelperMethods.HasProperty(address, "phonenumber"))
                {
                    phone = address.phonenumber;
                }
                else if (HelperMethods.HasProperty(address, "phone"))
                {
                    phone = address.phone;
                }

                string notes = "";
                if (HelperMethods.HasProperty(address, "notes"))
                {
                    notes = address.notes;
                }

                int languageID = 0;

                if (HelperMethods.HasProperty(address, "language"))
                {
                    string languageString = address.language;
                    // The language is matched by name without regard to case against the
                    // congregation's language list. A name with no match leaves languageID at 0,
                    // and an update then keeps the existing address's language.
                    var matchingLanguage = _nwsDataObject.CongregationTerritory.Languages.FirstOrDefault(x => x.Name.ToLower() == languageString.ToLower());
                    if (matchingLanguage != null)
                    {
                        languageID = matchingLanguage.ID;
                    }
                }


                // A row needs at least a number or a street. A row with only a street, or only a
                // number, still goes on. Rows with neither are logged and skipped before any ID is
                // drawn or any territory is created.
                if (String.IsNullOrWhiteSpace(addressNumber) && String.IsNullOrWhiteSpace(street))
                {
                    result += " - Could not import Territory Address. Number and Street not found." + Environment.NewLine;
                    continue;
                }

                // The address is built before its territory is known. Its ID is drawn here even
                // for rows that are later refused by a limit or merged into an existing address.
                TerritoryAddress newTerritoryAddress = new TerritoryAddress()
                {
                    ID = _nwsDataObject.GenerateUniqueAddressId(),

                    Status = (int)addressStatus,
                    AddressType = (int)addressType,

                    Number = addressNumber,
                    Street = street,
                    Suburb = city,
                    PostalCode = postalCode,
                    State = state,

                    Name = name,
                    Phone = phone,
                    Notes = notes,
                    LanguageID = languageID

                };

                // Coordinates are applied only when both are non-zero. A row with only one
                // coordinate, or with a latitude of exactly 0, keeps the address's own values.
                if (latitude != 0 && longitude != 0)
                {
                    newTerritoryAddress.Latitude = latitude;
                    newTerritoryAddress.Longitude = longitude;
                }

                // statusdate takes priority for Date1. The CSV date1 column, held in date2, is
                // used only when no status date could be read.
                if (statusUpdated != null && statusUpdated.HasValue)
                {
                    newTerritoryAddress.Date1 = (DateTime)statusUpdated;
                }
                else if (date2 != null && date2.HasValue)
                {
                    newTerritoryAddress.Date1 = (DateTime)date2;
                }

                if (date3 != null && date3.HasValue)
                {
                    newTerritoryAddress.Date2 = (DateTime)date3;
                }
                if (date4 != null && date4.HasValue)
                {
                    newTerritoryAddress.Date3 = (DateTime)date4;
                }
                if (date5 != null && date5.HasValue)
                {
                    newTerritoryAddress.Date4 = (DateTime)date5;
                }
                if (date6 != null && date6.HasValue)
                {
                    newTerritoryAddress.Date5 = (DateTime)date6;
                }


                // A positive row ID replaces the selected territory, even when no territory has
                // that ID. In that case territory becomes null and the category and number
                // matching below runs instead.
                if (territoryID > 0)
                {
                    territory = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == territoryID);
                }

                // Try matching by category code/name + number/suffix
                TerritoryCategory existingCategory = null;
                if (territory == null)
                {
                    // The trimmed copies are used only for matching. The null checks guard against
                    // the parse or the dynamic columns returning null.
                    string categoryCode = (category ?? "").Trim();
                    string categoryName = (territoryCategory ?? "").Trim();
                    string territorySuffix = (suffix ?? "").Trim();

                    if (!String.IsNullOrWhiteSpace(categoryCode) || !String.IsNullOrWhiteSpace(categoryName))
                    {
                        // A category matches on either its name or its code, compared without
                        // regard to case after trimming. The first category in list order that
                        // matches either one is taken.
                        existingCategory = _nwsDataObject.TerritoryCategoriesList.FirstOrDefault(x =>
                            (!String.IsNullOrWhiteSpace(categoryName) && String.Equals((x.Name ?? "").Trim(), categoryName, StringComparison.OrdinalIgnoreCase)) ||
                            (!String.IsNullOrWhiteSpace(categoryCode) && String.Equals((x.Code ?? "").Trim(), categoryCode, StringComparison.OrdinalIgnoreCase))
                        );
                    }

                    if (existingCategory != null)
                    {
                        // Inside the matched category, the number and the suffix must both agree.
                        // For example, 12 with suffix "a" matches a stored 12 with suffix "A " but
                        // not a plain 12.
                        territory = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.Number == territoryNumber && x.CategoryID == existingCategory.ID && String.Equals((x.Suffix ?? "").Trim(), territorySuffix, StringComparison.OrdinalIgnoreCase));
                    }

                    if (territory == null)
                    {
                        // The fallback ignores category. If two categories both have a territory
                        // 12 with no suffix, the first in TerritoriesList receives the row. When
                        // the number parse failed, territoryNumber is 0 here, so only a territory
                        // numbered 0 can match.
                        territory = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.Number == territoryNumber && String.Equals((x.Suffix ?? "").Trim(), territorySuffix, StringComparison.OrdinalIgnoreCase));
                    }
                }

                if (territory == null)
                {
                    // A new numbered territory is created only for a usable positive number.
                    // Otherwise the row goes to the shared number -1 territory below.
                    if (territoryNumber > 0)
                    {
                        Territory newTerritory = new Territory()
                        {
                            ID = _nwsDataObject.TerritoriesNextID(),
                            Number = territoryNumber,
                            Suffix = (suffix ?? "").Trim()
                        };

                        // A category matched earlier is reused. A new category is made only when
                        // the row names a code or a name and nothing matched, and its code and
                        // name come from the trimmed row values.
                        if (existingCategory != null)
                        {
                            newTerritory.CategoryID = existingCategory.ID;
                        }
                        else if (!String.IsNullOrWhiteSpace(category) || !String.IsNullOrWhiteSpace(territoryCategory))
                        {
                            // As the territory import does, a category the row names and this
                            // congregation lacks is made, so later rows match it.
                            existingCategory = new TerritoryCategory { ID = _nwsDataObject.GenerateCategoryId(), Name = (territoryCategory ?? "").Trim(), Code = (category ?? "").Trim() };
                            // The new category is saved at once, and existingCategory now points
                            // to it. This lets later rows in the same loop find it through the
                            // category lookup.
                            _nwsDataObject.SaveCategory(existingCategory, false);
                            newTerritory.CategoryID = existingCategory.ID;
                            result += " + Adding new Territory Category: " + existingCategory.DisplayName + Environment.NewLine;
                        }

                        // The territory export writes the territory's type as TerritoryType.
                        if (HelperMethods.HasProperty(address, "territorytype"))
                        {
                            string territoryTypeText = address.territorytype;
                            // The type name is parsed without regard to case, so "residential" and
                            // "Residential" are treated the same if the enum has that member. Text
                            // that parses to no member leaves the territory's default Type.
                            if (Enum.TryParse(territoryTypeText, true, out TerritoryTypes territoryType))
                            {
                                newTerritory.Type = territoryType;
                            }
                        }

                        // The log uses the category code of the new territory's CategoryID, which
                        // is unset when the row gave no category.
                        result += " + Creating New Territory: " + _nwsDataObject.GetCategoryCode(newTerritory.CategoryID) + "-" + newTerritory.DisplayNumber + Environment.NewLine;

                        territory = newTerritory;
                        // The territory is stored before the address check below. Later rows with
                        // the same number, suffix and category then match it instead of creating a
                        // duplicate.
                        _nwsDataObject.AddUpdateTerritory(territory, false);
                    }
                    else
                    {
                        // Rows without a usable number are gathered under a single territory
                        // numbered -1. The first such row creates it, and later rows reuse it once
                        // it is in TerritoriesList.
                        territory = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.Number == -1);

                        if (territory != null)
                        {
                            result += " Adding to Territory Number -1 (No Number found in CSV)" + Environment.NewLine;
                        }
                        else
                        {
                            result += " + Creating New Territory with Number -1 (No Number found in CSV)" + Environment.NewLine;

                            territory = new Territory()
                            {
                                ID = _nwsDataObject.TerritoriesNextID(),

                                Number = -1
                            };

                            _nwsDataObject.AddUpdateTerritory(territory, false);
                        }
                    }

                }

                if (territory != null)
                {
                    newTerritoryAddress.TerritoryID = territory.ID;

                    // Limits are checked against the lists as they stand at this row, so rows
                    // added earlier in the import count toward them. A free trial stops at the
                    // trial address cap. Any status other than CongregationGold is held to the
                    // same cap, but with a different message.
                    if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial && _nwsDataObject.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                    {
                        result += " - Could not import Territory Address: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressLimitFreeTrial + Environment.NewLine;
                    }
                    else if (_nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && _nwsDataObject.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                    {
                        result += " - Could not import Territory Address: " + _nwsDataObject.ProgramUI.FeatureAvailableInCongregationGold + Environment.NewLine;
                    }
                    else if (_nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == territory.ID).Count() > ProgramConstants.MAX_ADDRESSES_PER_TERRITORY)
                    {
                        result += " - Could not import Territory Address: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressLimit + Environment.NewLine;
                    }
                    else if (_nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == territory.ID).Count() + _nwsDataObject.TerritoryAddressApartments.Where(x => x.TerritoryID == territory.ID).Count() > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                    {
                        result += " - Could not import Territory Address: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressAndApartmentLimit + Environment.NewLine;
                    }
                    else
                    {
                        // An existing address matches when its territory is the same and its
                        // Number and Street are exactly equal, including letter case. City and
                        // postal code play no part in the match.
                        TerritoryAddress existingAddress = _nwsDataObject.TerritoryAddressesList.FirstOrDefault(x => x.TerritoryID == territory.ID && x.Number == newTerritoryAddress.Number && x.Street == newTerritoryAddress.Street);


                        if (existingAddress != null)
                        {
                            // A row with an apartment number attaches to the matched address as an
                            // apartment. The parent is switched to the Apartment type, and its own
                            // fields are left as they are.
                            if (!String.IsNullOrWhiteSpace(apartmentNumber))
                            {
                                existingAddress.AddressType = (int)TerritoryAddressTypes.Apartment;
                                // An apartment matches by parent address ID and an exact apartment
                                // number. If there is no match, a new apartment is added under the
                                // existing address instead.
                                TerritoryAddressApartment existingApartment = _nwsDataObject.TerritoryAddressApartments.FirstOrDefault(x => x.TerritoryAddressID == existingAddress.ID && x.Number == apartmentNumber);

                                if (existingApartment != null)
                                {
                                    result += " - Updating existing Address (Apartment): " + apartmentNumber + "/" + newTerritoryAddress.LogAddress + " (Territory: " + _nwsDataObject.GetTerritoryCodeAndName(territory.ID) + ", Territory ID: #" + territory.ID.ToString() + ")" + Environment.NewLine;

                                    // Status is always overwritten, so a row without a status
                                    // column resets the apartment to Available. Dates, name, phone
                                    // and notes change only when the row supplies them.
                                    existingApartment.Status = (int)addressStatus;
                                    if (newTerritoryAddress.Date1.HasValue)
                                    {
                                        existingApartment.Date1 = newTerritoryAddress.Date1;
                                    }

                                    if (!String.IsNullOrWhiteSpace(newTerritoryAddress.Name))
                                    {
                                        existingApartment.Name = newTerritoryAddress.Name;
                                    }
                                    if (!String.IsNullOrWhiteSpace(newTerritoryAddress.Phone))
                                    {
                                        existingApartment.Phone = newTerritoryAddress.Phone;
                                    }
                                    if (!String.IsNullOrWhiteSpace(newTerritoryAddress.Notes))
                                    {
                                        existingApartment.Notes = newTerritoryAddress.Notes;
                                    }
                                }
                                else
                                {
                                    result += " + Adding new Territory Address (Apartment Number): " + apartmentNumber + "/" + newTerritoryAddress.LogAddress + " (Territory: " + _nwsDataObject.GetTerritoryCodeAndName(territory.ID) + ", Territory ID: #" + territory.ID.ToString() + ")" + Environment.NewLine;

                                    // The new apartment takes its ID from the same generator as
                                    // addresses. It copies the row's status, first date, contact
                                    // details and language from the address object built above.
                                    TerritoryAddressApartment newApartment = new TerritoryAddressApartment()
                                    {
                                        ID = _nwsDataObject.GenerateUniqueAddressId(),
                                        TerritoryID = territory.ID,
                                        TerritoryAddressID = existingAddress.ID,

                                        Number = apartmentNumber,
                                        Status = (int)addressStatus,

                                        Date1 = newTerritoryAddress.Date1,
                                        Name = newTerritoryAddress.Name,
                                        Phone = newTerritoryAddress.Phone,
                                        Notes = newTerritoryAddress.Notes,
                                        LanguageID = languageID
                                    };

                                    _nwsDataObject.UpdateApartment(newApartment, false, false);
                                }
                            }
                            else
                            {
                                result += " - Updating existing address: " + existingAddress.ID.ToString() + " (Territory: " + _nwsDataObject.GetTerritoryCodeAndName(territory.ID) + ", Territory ID: #" + territory.ID.ToString() + ")" + Environment.NewLine;

                                if (latitude != 0 && longitude != 0)
                                {
                                    existingAddress.Latitude = latitude;
                                    existingAddress.Longitude = longitude;
                                }

                                // Type and status are always overwritten. A row without those
                                // columns therefore sets the existing address to House and
                                // Available, while the location and contact fields below change
                                // only when the row supplies a value.
                                existingAddress.AddressType = (int)addressType;
                                existingAddress.Status = (int)addressStatus;

                                if (!String.IsNullOrWhiteSpace(city))
                                {
                                    existingAddress.Suburb = city;
                                }

                                if (!String.IsNullOrWhiteSpace(postalCode))
                                {
                                    existingAddress.PostalCode = postalCode;
                                }

                                if (!String.IsNullOrWhiteSpace(state))
                                {
                                    existingAddress.State = state;
                                }

                                if (newTerritoryAddress.Date1.HasValue)
                                {
                                    existingAddress.Date1 = newTerritoryAddress.Date1;
                                }

                                if (!String.IsNullOrWhiteSpace(newTerritoryAddress.Name))
                                {
                                    existingAddress.Name = newTerritoryAddress.Name;
                                }
                                if (!String.IsNullOrWhiteSpace(newTerritoryAddress.Phone))
                                {
                                    existingAddress.Phone = newTerritoryAddress.Phone;
                                }
                                if (!String.IsNullOrWhiteSpace(newTerritoryAddress.Notes))
                                {
                                    existingAddress.Notes = newTerritoryAddress.Notes;
                                }
                                // A language is applied only when the row named a known language,
                                // so an unknown or missing language keeps the current one.
                                if (languageID > 0)
                                {
                                    existingAddress.LanguageID = languageID;
                                }
                            }
                        }
                        else
                        {
                            result += " + Adding new Territory Address: " + newTerritoryAddress.LogAddress + " (Territory: " + _nwsDataObject.GetTerritoryCodeAndName(territory.ID) + ", Territory ID: #" + territory.ID.ToString() + ")" + Environment.NewLine;

                            // For a brand-new street address that has an apartment number, the
                            // apartment is saved first and points to the ID already drawn for
                            // newTerritoryAddress. The parent is then marked as Apartment before
                            // it is stored.
                            if (!String.IsNullOrWhiteSpace(apartmentNumber))
                            {
                                result += " + Adding new Territory Address (Apartment Number): " + apartmentNumber + "/" + newTerritoryAddress.LogAddress + " (Territory: " + _nwsDataObject.GetTerritoryCodeAndName(territory.ID) + ", Territory ID: #" + territory.ID.ToString() + ")" + Environment.NewLine;

                                TerritoryAddressApartment newApartment = new TerritoryAddressApartment()
                                {
                                    ID = _nwsDataObject.GenerateUniqueAddressId(),
                                    TerritoryID = territory.ID,
                                    TerritoryAddressID = newTerritoryAddress.ID,

                                    Number = apartmentNumber,

                                    Status = (int)addressStatus,

                                    Date1 = newTerritoryAddress.Date1,
                                    Name = newTerritoryAddress.Name,
                                    Phone = newTerritoryAddress.Phone,
                                    Notes = newTerritoryAddress.Notes,
                                    LanguageID = languageID
                                };

                                _nwsDataObject.UpdateApartment(newApartment, false, false);

                                newTerritoryAddress.AddressType = (int)TerritoryAddressTypes.Apartment;
                            }

                            // The address is added after any apartment setup, so it is stored with
                            // its final type. Both the address and the apartment share the row's
                            // status, dates and contact details.
                            _nwsDataObject.AddUpdateTerritoryAddress(newTerritoryAddress, false, false);
                        }

                    }
                }

            }

            // The returned log holds one header, plus one or more lines for every row that was
            // skipped, refused, updated or added, and for every category or territory created
            // along the way.
            return result;
        }
    }
}
