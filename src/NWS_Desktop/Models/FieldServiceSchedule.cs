/*
 * Builds one week of field service meetings for JSON output. CreateSchedule takes the meetings
 * from the data object that fall within seven calendar days from the given date. It orders them by
 * time, then by the name of their first group. Each one becomes a FieldServiceMeetingDisplay made
 * of display-ready strings. Date and the meeting list raise property-changed only when the new
 * value differs, and SendToApp and SendToAppDate are left out of JSON.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NWS_Desktop.Models
{
    public class FieldServiceSchedule : ObservableObject
    {
        [JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateTime Date
        {
            get { return _date; }
            set
            {
                // The equality check means assigning the same date again raises no notification.
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged();
                }
            }
        }
        private DateTime _date;

        [JsonProperty(PropertyName = "fSM")]
        public List<FieldServiceMeetingDisplay> FieldServiceMeetings
        {
            get { return _fieldServiceMeetings; }
            set
            {
                // This is a reference comparison, so changing the current list's contents and
                // assigning the same instance back raises no notification.
                if (_fieldServiceMeetings != value)
                {
                    _fieldServiceMeetings = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// The list starts empty, so a schedule that never ran CreateSchedule serializes an empty
        /// array rather than null.
        /// </summary>
        private List<FieldServiceMeetingDisplay> _fieldServiceMeetings = new List<FieldServiceMeetingDisplay>();

        [JsonIgnore]
        public bool SendToApp { get; set; }
        [JsonIgnore]
        public DateTime SendToAppDate { get; set; }

        /// <summary>
        /// CreateFieldServiceMeetings always returns a new list instance, so this assignment always
        /// raises a FieldServiceMeetings change.
        /// </summary>
        public void CreateSchedule(NWSDataObject _nwsDataObject, DateTime date, bool includeAddresses)
        {
            FieldServiceMeetings = CreateFieldServiceMeetings(_nwsDataObject, date, includeAddresses);
        }

        private List<FieldServiceMeetingDisplay> CreateFieldServiceMeetings(NWSDataObject _nwsDataObject, DateTime date, bool includeAddresses)
        {
            List<FieldServiceMeetingDisplay> tempFieldServiceMeetingList = new List<FieldServiceMeetingDisplay>();
            // Both ends are compared by calendar date and are inclusive, and the time of day in
            // date is ignored. For example, a start on a Monday takes meetings from that Monday
            // through the following Sunday, seven days in all.
            List<FieldServiceMeeting> fieldServiceMeetingList = _nwsDataObject.FieldServiceMeetingsList
                .Where(x => x.DateAndTime.Date >= date.Date && x.DateAndTime.Date <= date.AddDays(6).Date)
                .ToList();
            if (fieldServiceMeetingList != null)
            {
                // Meetings at the same time are ordered by the name of their first group ID. When
                // the ID list is empty, FirstOrDefault passes 0 to the lookup.
                foreach (FieldServiceMeeting fieldServiceMeeting in fieldServiceMeetingList.OrderBy(x => x.DateAndTime).ThenBy(x => _nwsDataObject.GetFieldServiceGroupName(x.FieldServiceGroupIDs.FirstOrDefault())))
                {
                    if (fieldServiceMeeting != null)
                    {
                        string fieldServiceGroups = "";
                        string conductorName;

                        // Group names are joined with ", ", and any ID whose name lookup comes
                        // back empty is skipped.
                        if (fieldServiceMeeting.FieldServiceGroupIDs != null && fieldServiceMeeting.FieldServiceGroupIDs.Count > 0)
                        {
                            foreach (int FSGID in fieldServiceMeeting.FieldServiceGroupIDs)
                            {
                                string groupName = _nwsDataObject.GetFieldServiceGroupName(FSGID);
                                if (!String.IsNullOrEmpty(groupName))
                                {
                                    fieldServiceGroups += groupName + ", ";
                                }
                            }
                        }
                        // This strips the trailing separator. For example, "North, South, "
                        // becomes "North, South", and an empty string stays empty.
                        fieldServiceGroups = fieldServiceGroups.TrimEnd(' ').TrimEnd(',');

                        conductorName = _nwsDataObject.GetPersonName(fieldServiceMeeting.ConductorID, NameFormats.DisplayName, "", false);
                        // The circuit overseer's reserved ID has no person record name to show, so
                        // the localized label from the congregation language replaces it.
                        if (fieldServiceMeeting.ConductorID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
                        {
                            conductorName = _nwsDataObject.CongregationLanguageUI.CircuitOverseer; ;
                        }

                        // Conductor and custom-assignment IDs of 0 or less become empty strings.
                        // The three territory IDs are converted without that check, so 0 becomes
                        // "0".
                        tempFieldServiceMeetingList.Add(new FieldServiceMeetingDisplay
                        {
                            Date = fieldServiceMeeting.DateAndTime,
                            FieldServiceGroups = fieldServiceGroups,
                            Location = _nwsDataObject.GetLocationName(fieldServiceMeeting.LocationID, includeAddresses),
                            LocationLink = GetLink(_nwsDataObject, fieldServiceMeeting.LocationID),
                            ConductorPersonID = (fieldServiceMeeting.ConductorID > 0) ? fieldServiceMeeting.ConductorID.ToString() : "",
                            ConductorName = conductorName,
                            TerritoryID = (fieldServiceMeeting.TerritoryID1.ToString()),
                            Territory2ID = (fieldServiceMeeting.TerritoryID2.ToString()),
                            Territory3ID = (fieldServiceMeeting.TerritoryID3.ToString()),
                            CustomAssignmentPersonID = (fieldServiceMeeting.CustomAssignmentPersonID > 0) ? fieldServiceMeeting.CustomAssignmentPersonID.ToString() : "",
                            CustomAssignmentName = _nwsDataObject.GetPersonName(fieldServiceMeeting.CustomAssignmentPersonID, NameFormats.DisplayName, "", false),
                            Notes = fieldServiceMeeting.Notes,
                            Link = fieldServiceMeeting.Link
                        });
                    }
                }
            }
            return tempFieldServiceMeetingList;
        }

        /// <summary>
        /// Finds the first location with a matching ID and passes its stored link to
        /// HelperMethods.CreateLink. It returns an empty string when no location matches.
        /// </summary>
        private string GetLink(NWSDataObject _nwsDataObject, int locationID)
        {
            FieldServiceLocation fieldServiceLocation = _nwsDataObject.FieldServiceLocationsList.Where(x => x.ID == locationID).FirstOrDefault();
            if (fieldServiceLocation != null)
            {
                return HelperMethods.CreateLink(fieldServiceLocation.Link);
            }
            else
            {
                return "";
            }
        }
    }
}
