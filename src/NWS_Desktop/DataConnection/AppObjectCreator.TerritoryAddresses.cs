/*
 * Builds one territory's addresses and apartments as compact records with short keys, gathered
 * into a single dictionary keyed by each row's ID as text. The territory is found in the data
 * object's territory list. Its addresses, minus those with NewFromPublisher status, are added
 * first, then all of its apartments, each linked back to its parent address through tAID. Optional
 * fields are set only when they hold a value, so a missing key stands for empty data. An unknown
 * territory ID or any exception makes the result null.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        /// <summary>
        /// Returns null when the territory is not found or when building fails, and an empty
        /// dictionary when the territory exists but has no matching rows.
        /// </summary>
        public static IDictionary<string, object> CreateTerritoryAddressesObject(NWSDataObject _nwsDataObject, int territoryID)
        {
            try
            {
                // The ExpandoObject is used through IDictionary so entries can be added by string
                // key. Add throws on a duplicate key, so an apartment whose ID text equals an
                // address ID lands in the catch, and the whole result becomes null.
                IDictionary<string, object> territoryAddresses = new System.Dynamic.ExpandoObject();

                Territory territory = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == territoryID);

                if (territory != null)
                {
                    // Addresses with NewFromPublisher status are left out, and the filtered rows
                    // are copied with ToList before the loop starts.
                    foreach (TerritoryAddress t in _nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == territory.ID && x.Status != (int)AddressVisitStatuses.NewFromPublisher).ToList())
                    {
                        dynamic tAddress = new System.Dynamic.ExpandoObject();

                        tAddress.tp = t.AddressType;
                        tAddress.s = t.Status;
                        tAddress.lID = t.LanguageID;
                        // The not-home attempt count is written only for NotHome status, so the
                        // key is absent for every other status.
                        if (t.Status == (int)AddressVisitStatuses.NotHome)
                        {
                            tAddress.nH = t.NotHomeAttempt;
                        }

                        // Phone territories reuse the n and st keys for the phone and name, so a
                        // reader of n and st gets phone data for this territory type.
                        if (territory.Type == TerritoryTypes.Phone)
                        {
                            if (!string.IsNullOrWhiteSpace(t.Phone))
                            {
                                tAddress.n = t.Phone;
                            }
                            if (!string.IsNullOrWhiteSpace(t.Name))
                            {
                                tAddress.st = t.Name;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(t.Number))
                            {
                                tAddress.n = t.Number;
                            }
                            if (!string.IsNullOrWhiteSpace(t.Street))
                            {
                                tAddress.st = t.Street;
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(t.Suburb))
                        {
                            tAddress.su = t.Suburb;
                        }
                        if (!string.IsNullOrWhiteSpace(t.PostalCode))
                        {
                            tAddress.pc = t.PostalCode;
                        }
                        // A coordinate of exactly 0 is treated as unset and left out.
                        if (t.Latitude != 0)
                        {
                            tAddress.lt = t.Latitude;
                        }
                        if (t.Longitude != 0)
                        {
                            tAddress.ln = t.Longitude;
                        }
                        if (t.Date1.HasValue)
                        {
                            // The pattern gives a four-digit year, month, day and 24-hour time.
                            // The quoted colons stay ':' whatever the culture's time separator is,
                            // and the invariant culture keeps the text the same on every machine.
                            tAddress.d1 = t.Date1.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        if (t.Date2.HasValue)
                        {
                            tAddress.d2 = t.Date2.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        if (t.Date3.HasValue)
                        {
                            tAddress.d3 = t.Date3.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        if (t.Date4.HasValue)
                        {
                            tAddress.d4 = t.Date4.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        if (t.Date5.HasValue)
                        {
                            tAddress.d5 = t.Date5.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        // Name and phone are also written under na and ph for every territory
                        // type, so phone territories carry them twice.
                        if (!string.IsNullOrWhiteSpace(t.Name))
                        {
                            tAddress.na = t.Name;
                        }
                        if (!string.IsNullOrWhiteSpace(t.Phone))
                        {
                            tAddress.ph = t.Phone;
                        }

                        if (!string.IsNullOrWhiteSpace(t.Notes))
                        {
                            // Notes are the only text field that is trimmed before it is stored.
                            tAddress.no = t.Notes.Trim();
                        }

                        territoryAddresses.Add(t.ID.ToString(), tAddress);                        
                    }

                    // Apartments get no status filter, and they are matched to the territory by
                    // their own TerritoryID, not through the filtered address list.
                    foreach (TerritoryAddressApartment t in _nwsDataObject.TerritoryAddressApartments.Where(x => x.TerritoryID == territory.ID).ToList())
                    {
                        dynamic tApartment = new System.Dynamic.ExpandoObject();
                        // The parent address ID is stored as text so it matches the string keys
                        // used for addresses.
                        tApartment.tAID = t.TerritoryAddressID.ToString();
                        tApartment.s = t.Status;
                        tApartment.lID = t.LanguageID;
                        if (t.Status == (int)AddressVisitStatuses.NotHome)
                        {
                            tApartment.nH = t.NotHomeAttempt;
                        }
                        if (!string.IsNullOrWhiteSpace(t.Number))
                        {
                            tApartment.n = t.Number;
                        }
                        if (t.Date1.HasValue)
                        {
                            tApartment.d1 = t.Date1.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        if (t.Date2.HasValue)
                        {
                            tApartment.d2 = t.Date2.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        if (t.Date3.HasValue)
                        {
                            tApartment.d3 = t.Date3.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        if (t.Date4.HasValue)
                        {
                            tApartment.d4 = t.Date4.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        if (t.Date5.HasValue)
                        {
                            tApartment.d5 = t.Date5.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrWhiteSpace(t.Name))
                        {
                            tApartment.na = t.Name;
                        }
                        if (!string.IsNullOrWhiteSpace(t.Phone))
                        {
                            tApartment.ph = t.Phone;
                        }
                        if (!string.IsNullOrWhiteSpace(t.Notes))
                        {
                            tApartment.no = t.Notes.Trim();
                        }

                        // Apartments go into the same dictionary as addresses, keyed by their own
                        // ID.
                        territoryAddresses.Add(t.ID.ToString(), tApartment);
                    }

                    return territoryAddresses;
                }

                // Reached only when no territory has the given ID.
                return null;
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is logged before null is
                // returned, so callers see only the null.
                LogWriter.WriteErrorLog("Error AppConnector() - CreateTerritoryAddressesObject: " + ex.ToString());
                return null;
            }                
        }
    }
}
