/*
 * Turns a list of dynamic import records into territory addresses and apartments in the
 * congregation data model, and returns a text log of what happened to each row. For every record
 * the single method reads optional fields by name, derives a territory number, category code and
 * suffix from the territory code, maps the status text to a visit status and resolves or creates a
 * language. When no territory was preselected, it then finds or creates the category and
 * territory. After the licence and per-territory limits are checked, a row adds a new address,
 * adds an apartment under a matching address, or updates that address. Any exception stops the
 * loop and is written to the log, so rows already handled stay applied.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Holds no state of its own; every change goes through the CongregationDataViewModel passed
    /// in.
    /// </summary>
    public static class DataImporterAlba
    {
        /// <summary>
        /// Returns the log rather than throwing. Pass a null selectedTerritory to let each row pick
        /// or create its own territory from its code fields. A non-null one sends every row into
        /// that territory.
        /// </summary>
        public static string ImportTerritoryAddressesFromAlba(List<dynamic> records, CongregationDataViewModel _nwsDataObject, Territory selectedTerritory)
        {
            // The log header is the current local time followed by the program's major and minor
            // version.
            string logMessages = DateTime.Now.ToString() + " [" + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION + Environment.NewLine;

            if (selectedTerritory != null)
            {
                // Names the chosen territory in the log so the report shows where the rows went.
                logMessages += "New addresses to territory: " + _nwsDataObject.GetTerritoryCodeAndName(selectedTerritory.ID) + Environment.NewLine + Environment.NewLine;
            }
            else
            {
                logMessages += "New addresses to territory." + Environment.NewLine + Environment.NewLine;
            }

            try
            {
                // Clears the progress text so it shows nothing from an earlier import before the
                // first record sets it.
                _nwsDataObject.ImportProgressText = string.Empty;

                //CONVERT IMPORT RECORDS TO TERRITORY ADDRESSES
                var rCount = 1;
                foreach (var x in records)
                {
                    //RECORD THE PROGRESS IN THE IMPORT PROGRESS TEXT PROPERTY
                    _nwsDataObject.ImportProgressText = string.Format("Processing record {0:#.##}%. ", (((double)rCount / records.Count) * 100));
                    // The counter is bumped after the text is set, so each record reports its own
                    // position, not the next one.
                    rCount += 1;

                    //MAP FROM CVS TO TERRITORY OBJECT PROPERTIES
                    var _importTerritory = new AlbaImportRow()
                    {
                        Territory = selectedTerritory,
                        field14_territory_id = 0,
                        field3_territory_code = string.Empty,
                        field9_territory_number = 0,
                        Suffix = string.Empty,
                        Street = string.Empty,
                        field4_suburb = string.Empty,
                        field6_apt_house_no = string.Empty
                    };

                    // Every field is optional. HasProperty guards each read so a record missing a
                    // column keeps the defaults set in the initializer above.
                    if (HelperMethods.HasProperty(x, "field14_territory_id"))
                    {//CSV: field14_teritory_id
                        // TryParse leaves the id at 0 when the text is not a number, and that 0
                        // then takes part in the territory lookup further down.
                        int.TryParse(x.field14_territory_id, out _importTerritory.field14_territory_id);
                    }
                    if (HelperMethods.HasProperty(x, "field3_territory_code"))
                    {//CSV: field3_territory_code (eg. 02, 11)
                        string territoryCode = x.field3_territory_code;
                        // Only the first run of digits counts. For example, "North-02A" gives
                        // "02", which parses to 2.
                        var territoryNumString = System.Text.RegularExpressions.Regex.Match(territoryCode, @"\d+").Value;
                        int.TryParse(territoryNumString, out _importTerritory.field9_territory_number);//CSV: field9_territory_number (eg. 00)

                        // Splitting "North-02A" on space or dash gives "North" and "02A", so the
                        // category code becomes "North". A code with no space or dash leaves the
                        // category code empty.
                        var splitIndex = territoryCode.Split(new char[] { ' ', '-' });
                        if (splitIndex.Length > 1)
                            _importTerritory.field3_territory_code = splitIndex[0];

                        // The suffix comes from the last character of the whole code, ignoring
                        // case: A to F become "10" to "15". So "North-02A" gets "10", and any
                        // other final character leaves the suffix empty. An empty code gives '\0'
                        // here and no suffix.
                        if (territoryCode.ToUpper().LastOrDefault() == 'A')
                            _importTerritory.Suffix = "10";//CSV: field11_territory_suffix (eg. 10, 11, 12, 13, 14, 15)
                        else if (territoryCode.ToUpper().LastOrDefault() == 'B')
                            _importTerritory.Suffix = "11";//CSV: field11_territory_suffix (eg. 10, 11, 12, 13, 14, 15)
                        else if (territoryCode.ToUpper().LastOrDefault() == 'C')
                            _importTerritory.Suffix = "12";//CSV: field11_territory_suffix (eg. 10, 11, 12, 13, 14, 15)
                        else if (territoryCode.ToUpper().LastOrDefault() == 'D')
                            _importTerritory.Suffix = "13";//CSV: field11_territory_suffix (eg. 10, 11, 12, 13, 14, 15)
                        else if (territoryCode.ToUpper().LastOrDefault() == 'E')
                            _importTerritory.Suffix = "14";//CSV: field11_territory_suffix (eg. 10, 11, 12, 13, 14, 15)
                        else if (territoryCode.ToUpper().LastOrDefault() == 'F')
                            _importTerritory.Suffix = "15";//CSV: field11_territory_suffix (eg. 10, 11, 12, 13, 14, 15)
                    }
                    // When no number could be read, or the number read was 0, the territory gets
                    // 100 plus a value drawn from RandomSource. A code without digits therefore
                    // still produces a numbered territory.
                    if (_importTerritory.field9_territory_number == 0)
                        _importTerritory.field9_territory_number = 100 + CongregationDataViewModel.RandomSource.Next(899);//RANDOM NUMBER

                    var _territoryStatus = string.Empty;
                    var _addressStatus = NWS_Desktop.UI_Objects.Enums.AddressVisitStatuses.Available;
                    // Addresses start as Available. Only these exact status words, ignoring case,
                    // change that: "Z", "TOP SECRET" or "CONFIDENTIAL" give DoNotCall, and
                    // "PROTECTED" gives Custom1.
                    if (HelperMethods.HasProperty(x, "field23_status"))
                    {//CSV: field23_status
                        _territoryStatus = x.field23_status;
                        // A status column that holds null would throw on ToUpper here and end the
                        // whole import through the general catch below.
                        if (_territoryStatus.ToUpper() == "Z" || _territoryStatus.ToUpper() == "TOP SECRET" || _territoryStatus.ToUpper() == "CONFIDENTIAL")
                        {
                            _addressStatus = NWS_Desktop.UI_Objects.Enums.AddressVisitStatuses.DoNotCall;
                        }
                        else if (_territoryStatus.ToUpper() == "PROTECTED")
                        {
                            _addressStatus = NWS_Desktop.UI_Objects.Enums.AddressVisitStatuses.Custom1;
                        }
                    }

                    // Coordinates stay 0.0 when absent or unparsable. Further down, 0.0 counts as
                    // "no coordinate", and both values must be non-zero to be used.
                    var _latitude = 0.0;
                    if (HelperMethods.HasProperty(x, "field20_latitude"))
                    {//CSV: field20_latitude
                        double.TryParse(x.field20_latitude, out _latitude);
                    }

                    var _longitude = 0.0;
                    if (HelperMethods.HasProperty(x, "field19_longitude"))
                    {//CSV: field19_longitude
                        double.TryParse(x.field19_longitude, out _longitude);
                    }

                    // The apartment or unit number decides later whether the row becomes an
                    // apartment under an address rather than a plain address.
                    if (HelperMethods.HasProperty(x, "field6_apt_house_no"))
                    {//CSV: field6_apt_house_no
                        _importTerritory.field6_apt_house_no = x.field6_apt_house_no;
                    }
                    else
                    {
                        _importTerritory.field6_apt_house_no = string.Empty;
                    }
                    // An empty street makes the row be skipped at the validation step, but only
                    // after the language lookup, which may still create a language.
                    if (HelperMethods.HasProperty(x, "field2_street_name"))
                    {//CSV: field2_street_name
                        _importTerritory.Street = x.field2_street_name;
                    }
                    else
                    {
                        _importTerritory.Street = string.Empty;
                    }
                    if (HelperMethods.HasProperty(x, "field4_suburb"))
                    {//CSV: field4_suburb
                        _importTerritory.field4_suburb = x.field4_suburb;
                    }
                    else
                    {
                        _importTerritory.field4_suburb = string.Empty;
                    }

                    var _postalCode = string.Empty;
                    if (HelperMethods.HasProperty(x, "field7_postal_code"))
                    {//CSV: field7_postal_code
                        _postalCode = x.field7_postal_code;
                    }
                    var _state = string.Empty;
                    if (HelperMethods.HasProperty(x, "field8_state"))
                    {//CSV: field8_state
                        _state = x.field8_state;
                    }
                    var _phone = string.Empty;
                    if (HelperMethods.HasProperty(x, "field21_phone_no"))
                    {//CSV: field21_phone_no
                        _phone = x.field21_phone_no;
                    }

                    var _notes = string.Empty;
                    if (HelperMethods.HasProperty(x, "field24_notes"))
                    {//CSV: field24_notes
                        _notes = x.field24_notes;
                    }
                    // The house number is not kept as a field of its own but is put in front of
                    // the notes with a dot. For example, "12" and "Dog" give "12.Dog", and "12"
                    // with no notes gives "12.". So rows differing only by house number share
                    // street and suburb.
                    if (HelperMethods.HasProperty(x, "field1_house_number") && !string.IsNullOrWhiteSpace(x.field1_house_number))
                    {//CSV: field1_house_number
                        _notes = x.field1_house_number + "." + _notes;
                    }

                    var _langID = 0;
                    // Languages are only resolved when the congregation has address languages
                    // enabled; otherwise _langID stays 0 and no language is set on the address.
                    if (_nwsDataObject.CongregationTerritory.EnableAddressLanguageNWScheduler)
                    {
                        if (HelperMethods.HasProperty(x, "field26_language"))
                        {//CSV: field26_language

                            //CONVERT LANGUAGE TO LANGUAGE ID
                            var _language = x.field26_language;
                            // Matches on either the local name or the English name, trimmed and
                            // ignoring case. The first match in list order wins.
                            var _langItem = _nwsDataObject.TerritoryAddressLanguages.FirstOrDefault(a => a.Name.ToUpper().Trim() == _language.ToUpper().Trim() || a.EnglishName.ToUpper().Trim() == _language.ToUpper().Trim());
                            if (_langItem != null)
                            {//FIND THE LANGUAGE
                                _langID = _langItem.ID;
                            }
                            else
                            {//CREATE NEW LANGUAE
                                // An unknown language is added with the next ID after the existing
                                // ones. Its Name is tagged with the UI language code, and the
                                // imported text is kept as EnglishName.
                                var newLanguage = new NWS_Desktop.Models.Language()
                                {
                                    ID = HelperMethods.GetNextID(_nwsDataObject.TerritoryAddressLanguages.Select(a => a.ID)),
                                    Name = "LANG CODE: " + _nwsDataObject.ProgramUI.Language + " = " + _language,
                                    EnglishName = _language
                                };

                                _nwsDataObject.CongregationTerritory.AddLanguage(newLanguage);

                                _langID = newLanguage.ID;
                            }
                        }
                    }

                    //VALIDATIONS
                    if (string.IsNullOrWhiteSpace(_importTerritory.Street))
                    {//NO ADDRESS
                        // Rows with no street add only "NA" to the log and change no address data.
                        logMessages += "NA" + Environment.NewLine;
                    }
                    else
                    {
                        //BUILD THE ADDRESS
                        var _newAddress = new TerritoryAddress()
                        {
                            ID = _nwsDataObject.GenerateUniqueAddressId(),
                            Status = (int)_addressStatus,
                            Street = _importTerritory.Street,
                            Suburb = _importTerritory.field4_suburb,
                            PostalCode = _postalCode,
                            State = _state,
                            Phone = _phone,
                            Notes = _notes
                        };

                        //COORDINATES
                        if (_latitude != 0.0 && _longitude != 0.0)
                        {
                            _newAddress.Latitude = _latitude;
                            _newAddress.Longitude = _longitude;
                        }

                        //LANGUAGE
                        if (_langID > 0)
                            _newAddress.LanguageID = _langID;

                        //CREATE TERRITORY IF NOT FOUND
                        if (_importTerritory.Territory == null)
                        {
                            var cat_id = 0;
                            // Category codes are compared exactly, including case. An empty code
                            // can only match a category whose code is also empty.
                            var _category = _nwsDataObject.TerritoryCategoriesList.FirstOrDefault(a => a.Code == _importTerritory.field3_territory_code);
                            if (_category != null)
                            {//FIND THE CATEGORY
                                cat_id = _category.ID;
                            }
                            else
                            {
                                //ADD CATEGORY
                                if (!string.IsNullOrWhiteSpace(_importTerritory.field3_territory_code))
                                {
                                    logMessages += "NEW CATEGORY " + _importTerritory.field3_territory_code + Environment.NewLine;

                                    var _newTerritoryCategory = new TerritoryCategory()
                                    {
                                        ID = _nwsDataObject.GenerateCategoryId(),
                                        Code = _importTerritory.field3_territory_code
                                    };

                                    _nwsDataObject.SaveCategory(_newTerritoryCategory, false);

                                    cat_id = _newTerritoryCategory.ID;
                                }
                            }

                            //FIND THE TERRITORY
                            _importTerritory.Territory = _nwsDataObject.TerritoriesList.FirstOrDefault(a => (a.ID == _importTerritory.field14_territory_id) || (a.Number == _importTerritory.field9_territory_number && a.Suffix == _importTerritory.Suffix && a.CategoryID == cat_id));
                            if (_importTerritory.Territory != null)
                            {
                                logMessages += "Found territory " + _nwsDataObject.GetTerritoryCodeAndName(_importTerritory.Territory.ID) + Environment.NewLine;
                            }
                            else
                            {
                                logMessages += "Territory not found " + _importTerritory.field9_territory_number + Environment.NewLine;
                            }

                            // This is checked again after logging so the "not found" case can go
                            // straight on to create the territory.
                            if (_importTerritory.Territory == null)
                            {//TERRITORY WAS NOT FOUND, CREATE NEW TERRITORY
                                logMessages += "Adding territory " + _importTerritory.field9_territory_number + " category ID " + cat_id + Environment.NewLine;

                                // The new territory takes its number, suffix and category from the
                                // parsed code. It is saved at once so later rows with the same
                                // code can find it in TerritoriesList.
                                _importTerritory.Territory = new Territory()
                                {
                                    ID = _nwsDataObject.GenerateUniqueTerritoryId(),
                                    Number = _importTerritory.field9_territory_number,
                                    Suffix = _importTerritory.Suffix,
                                    CategoryID = cat_id
                                };
                                _nwsDataObject.AddUpdateTerritory(_importTerritory.Territory, false);
                            }
                        }

                        //TERRITORYID
                        if (_importTerritory.Territory != null)
                        {
                            // The address is tied to the territory before the limits are checked,
                            // but it is only saved in the final branch.
                            _newAddress.TerritoryID = _importTerritory.Territory.ID;

                            //VALIDATE NEW ADDRESS LIMITATIONS            
                            if (_nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && (_nwsDataObject.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES))
                            {//NO GOLD CONGREGATION ACCESS
                                logMessages += "IGNORED: " + _nwsDataObject.ProgramUI.FeatureAvailableInCongregationGold + Environment.NewLine;//ADDRESS LIMIT WITHOUT GOLD CONGREGATION ACCESS
                            }
                            else if (_nwsDataObject.TerritoryAddressesList.Where(a => a.TerritoryID == _importTerritory.Territory.ID).Count() > ProgramConstants.MAX_ADDRESSES_PER_TERRITORY)
                            {
                                logMessages += "IGNORED: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressLimit + Environment.NewLine;//NEW ADDRESS ADD LIMIT ON TERRITORY
                            }
                            else if (_nwsDataObject.TerritoryAddressesList.Where(a => a.TerritoryID == _importTerritory.Territory.ID).Count() + _nwsDataObject.TerritoryAddressApartments.Where(a => a.TerritoryID == _importTerritory.Territory.ID).Count() > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                            {
                                logMessages += "IGNORED: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressAndApartmentLimit + Environment.NewLine;//NEW ADDRESS ADD LIMIT ON TERRITORY
                            }
                            else
                            {
                                //CHECK IF ADDRESS ALREADY EXIST!
                                var _existingAddress = _nwsDataObject.TerritoryAddressesList.FirstOrDefault(a => a.TerritoryID == _importTerritory.Territory.ID && a.Street == _newAddress.Street && a.Suburb == _newAddress.Suburb);
                                if (_existingAddress != null)
                                {//EXISTING ADDRESS
                                    if (!string.IsNullOrWhiteSpace(_importTerritory.field6_apt_house_no))
                                    {
                                        //EXISTING APARTMENT
                                        if (_nwsDataObject.TerritoryAddressApartments.Any(a => a.TerritoryAddressID == _existingAddress.ID && a.Number == _importTerritory.field6_apt_house_no))
                                        {
                                            logMessages += "CHANGED APT " + _importTerritory.field6_apt_house_no + ">" + _newAddress.LogAddress + ">TERRITORYID=" + _importTerritory.Territory.ID + Environment.NewLine;
                                        }
                                        else
                                        {//NEW APARTMENT
                                            logMessages += "NEW UNIT APT NUMBER " + _importTerritory.field6_apt_house_no + ">" + _newAddress.LogAddress + ">TERRITORYID=" + _importTerritory.Territory.ID + Environment.NewLine;

                                            // The new apartment copies status, notes, phone and
                                            // language from the address built for this row, not
                                            // from the existing address it is attached to.
                                            var _apartment = new TerritoryAddressApartment()
                                            {
                                                ID = _nwsDataObject.GenerateUniqueAddressId(),
                                                TerritoryID = _importTerritory.Territory.ID,
                                                TerritoryAddressID = _existingAddress.ID,
                                                Number = _importTerritory.field6_apt_house_no,
                                                Status = (int)_addressStatus,
                                                Date1 = _newAddress.Date1,
                                                Notes = _newAddress.Notes,
                                                Phone = _newAddress.Phone,
                                                LanguageID = _newAddress.LanguageID
                                            };
                                            _nwsDataObject.UpdateApartment(_apartment, false, false);
                                        }
                                        // The existing address is marked as an apartment building
                                        // whether the apartment was new or already there.
                                        _existingAddress.AddressType = (int)NWS_Desktop.UI_Objects.Enums.TerritoryAddressTypes.Apartment;
                                    }
                                    else
                                    {//NO APARTMENT NUMBER - DO NOT ADD NEW ADDRESS
                                        logMessages += "REPLACED ADDRESS ADDRESSID=" + _existingAddress.ID + ">TERRITORYID=" + _importTerritory.Territory.ID + Environment.NewLine;

                                        //FILL IN MISSING INFO
                                        if (_latitude != 0.0 && _longitude != 0.0)
                                        {
                                            _existingAddress.Latitude = _latitude;
                                            _existingAddress.Longitude = _longitude;
                                            _existingAddress.Phone = _phone;
                                            _existingAddress.LanguageID = _newAddress.LanguageID;
                                        }

                                        //UPDATE EXISTING ADDRESS STATUS
                                        _existingAddress.Status = (int)_addressStatus;
                                    }
                                }
                                else
                                {//NEW ADDRESS
                                    // For a brand-new address with a unit number, the apartment is
                                    // saved first and points at _newAddress.ID, which was set when
                                    // the address was built. The address itself is saved just
                                    // below.
                                    if (!string.IsNullOrWhiteSpace(_importTerritory.field6_apt_house_no))
                                    {//NEW UNIT NUMBER
                                        logMessages += "NEW UNIT APT NUMBER " + _importTerritory.field6_apt_house_no + ">" + _newAddress.LogAddress + ">TERRITORYID=" + _importTerritory.Territory.ID + Environment.NewLine;

                                        var _apartment = new TerritoryAddressApartment()
                                        {
                                            ID = _nwsDataObject.GenerateUniqueAddressId(),
                                            TerritoryID = _importTerritory.Territory.ID,
                                            TerritoryAddressID = _newAddress.ID,
                                            Number = _importTerritory.field6_apt_house_no,
                                            Status = (int)_addressStatus,
                                            Date1 = _newAddress.Date1,
                                            Phone = _phone,
                                            Notes = _newAddress.Notes
                                        };
                                        _nwsDataObject.UpdateApartment(_apartment, false, false);

                                        // Marks the new address as an apartment building before it
                                        // is saved, so it is stored with that type.
                                        _newAddress.AddressType = (int)NWS_Desktop.UI_Objects.Enums.TerritoryAddressTypes.Apartment;
                                    }

                                    logMessages += "NEW ADDRESS " + _newAddress.LogAddress + ">TERRITORYID=" + _importTerritory.Territory.ID + Environment.NewLine;
                                    // Every new address ends here, whether or not an apartment was
                                    // created for it above.
                                    _nwsDataObject.UpdateAddress(_newAddress, false, false);
                                }
                            }

                        }
                    }

                }//loop
            }
            catch (System.IO.IOException)
            {//FILE BEING USED BY ANOTHER APPLICATION
                logMessages += Environment.NewLine + "NA" + Environment.NewLine + "NA";
            }
            catch (Exception ex)
            {
                // Any other exception is written to the log in full, with its stack trace, and the
                // records after it are not processed.
                logMessages += Environment.NewLine + "ERROR NA" + Environment.NewLine + ex.ToString();
            }

            // The log is returned on success and on failure alike; callers learn about errors only
            // from its text.
            return logMessages;
        }

        /// <summary>
        /// Scratch holder for one record's parsed values. Territory starts as the selected
        /// territory and, when that is null, is filled in by the lookup or creation step.
        /// </summary>
        private sealed class AlbaImportRow
        {
            public Territory Territory;
            public int field14_territory_id;
            public string field3_territory_code;
            public int field9_territory_number;
            public string Suffix;
            public string Street;
            public string field4_suburb;
            public string field6_apt_house_no;
        }
    }
}
