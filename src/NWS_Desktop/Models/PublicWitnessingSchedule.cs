/*
 * Flattens public witnessing locations and their shifts into two lists, serialized under "pWL" and
 * "pWS". CreateSchedule always starts from fresh lists. It returns them empty when it is building
 * for the app and the congregation's app setting hides public witnessing. Locations without shifts
 * are skipped, and the rest are ordered by location name. Each location's usable shifts are
 * appended to one shared list, and each shift carries its location ID so the two lists can be
 * joined.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NWS_Desktop.Models
{
    public class PublicWitnessingSchedule
    {
        [JsonProperty(PropertyName = "pWL")]
        public List<PublicWitnessingLocationApp> PublicWitnessingLocations { get; set; }

        [JsonProperty(PropertyName = "pWS")]
        public List<WitnessingSlot> PublicWitnessingShifts { get; set; }

        public void CreateSchedule(NWSDataObject _nwsDataObject, bool forApp)
        {
            // The lists are reset before the early return, so repeated calls never keep old
            // entries and the app receives empty arrays rather than nulls.
            PublicWitnessingLocations = new List<PublicWitnessingLocationApp>();
            PublicWitnessingShifts = new List<WitnessingSlot>();

            if (forApp && !_nwsDataObject.CongregationApp.AppShowPublicWitnessing)
            {
                return;
            }

            // The sort key is the location name without address, which is the same lookup used for
            // the display name below.
            foreach (PublicWitnessingLocation publicWitnessingLocation in _nwsDataObject.PublicWitnessingLocationsList.Where(x => x.PublicWitnessingShifts.Count > 0).OrderBy(x => _nwsDataObject.GetLocationName(x.LocationID, false)))
            {
                string locationName = _nwsDataObject.GetLocationName(publicWitnessingLocation.LocationID, false);
                // A non-blank cart number is appended in parentheses. For example, "Station" with
                // cart "2" becomes "Station (2)".
                if (!string.IsNullOrWhiteSpace(publicWitnessingLocation.CartNumber))
                {
                    locationName += " (" + publicWitnessingLocation.CartNumber + ")";
                }

                List<string> disabledDates = new List<string>();
                // Invariant culture keeps disabled dates in yyyy-MM-dd form whatever the machine's
                // regional settings are.
                foreach (DateTime date in publicWitnessingLocation.DisabledDates)
                {
                    disabledDates.Add(date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                }

                string location = "";
                string locationLink = "";

                // The address and link come from the matching field service location. Both stay
                // empty when none matches.
                FieldServiceLocation fieldServiceLocation = _nwsDataObject.FieldServiceLocationsList.Where(x => x.ID == publicWitnessingLocation.LocationID).FirstOrDefault();
                if (fieldServiceLocation != null)
                {
                    location = fieldServiceLocation.Address;
                    locationLink = HelperMethods.CreateLink(fieldServiceLocation.Link);
                }

                PublicWitnessingLocations.Add(new PublicWitnessingLocationApp
                {
                    ID = publicWitnessingLocation.ID,
                    Name = locationName,
                    Location = location,
                    LocationLink = locationLink,
                    AvailableFrom = publicWitnessingLocation.AvailableFrom.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    AvailableTo = publicWitnessingLocation.AvailableTo.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    Notes = publicWitnessingLocation.Notes,
                    DisabledDates = disabledDates
                });

                // Only shifts with both times set and room for at least one person are kept,
                // ordered by the time of day they start.
                foreach (WitnessingSlot publicWitnessingShift in publicWitnessingLocation.PublicWitnessingShifts.Where(x => x.StartTime.HasValue && x.EndTime.HasValue && x.MaxPersons > 0).OrderBy(x => x.StartTimeTimeOfDay))
                {
                    int dayOfWeek = publicWitnessingShift.DayOfWeek;
                    // A DayOfWeek of 0 is stored as 7, so 0 becomes 7, 3 stays 3, and other values
                    // pass through unchanged.
                    if (publicWitnessingShift.DayOfWeek == 0)
                    {
                        dayOfWeek = 7;
                    }

                    // Calling .Value cannot fail here, because the filter above kept only shifts
                    // with both times. For the app, the DateTime fields are nulled and only the
                    // strings are sent. StartTimeString uses a fixed invariant format, and the
                    // display strings use the TimeFormat setting.
                    PublicWitnessingShifts.Add(new WitnessingSlot
                    {
                        ID = publicWitnessingShift.ID,
                        DayOfWeek = dayOfWeek,
                        StartTime = (forApp) ? null : publicWitnessingShift.StartTime,
                        EndTime = (forApp) ? null : publicWitnessingShift.EndTime,
                        StartTimeString = publicWitnessingShift.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                        StartTimeStringLocalDisplay = publicWitnessingShift.StartTime.Value.ToString(_nwsDataObject.Settings.TimeFormat),
                        EndTimeStringLocalDisplay = publicWitnessingShift.EndTime.Value.ToString(_nwsDataObject.Settings.TimeFormat),
                        KeyPersons = publicWitnessingShift.KeyPersons,
                        MaxPersons = publicWitnessingShift.MaxPersons,
                        PublicWitnessingLocationID = publicWitnessingLocation.ID
                    });
                }
            }
        }
    }
}
