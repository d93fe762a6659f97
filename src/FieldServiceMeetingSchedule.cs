/*
 * Builds one week's field service meeting schedule as a bindable object that can be serialized to
 * JSON. LoadMeetings takes the congregation view model and a start date, picks the meetings that
 * fall on the seven calendar days from that date, sorts them, and turns each into an
 * AssignmentRecord of display strings for groups, location, conductor, territories and custom
 * assignment. Both setters raise a change notification only when the new value differs; for the
 * list that comparison is by reference.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class FieldServiceMeetingSchedule : ObservableObject
{
    [JsonConverter(typeof(DateOnlyJsonConverter2))]
    public DateTime Date
    {
        get => date;
        set
        {
            if (date != value)
            {
                date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }
    }

    private DateTime date;

    /// <summary>
    /// Serialized under the short key "fSM", so renaming the property leaves the JSON unchanged,
    /// and anything reading the JSON depends on that key.
    /// </summary>
    [JsonProperty(PropertyName = "fSM")]
    public List<AssignmentRecord> FieldServiceMeetings
    {
        get => fieldServiceMeetings;
        set
        {
            // Reference comparison: assigning a different list always notifies, while adding to or
            // clearing the current list in place raises nothing.
            if (fieldServiceMeetings != value)
            {
                fieldServiceMeetings = value;
                RaisePropertyChanged(nameof(FieldServiceMeetings));
            }
        }
    }

    /// <summary>
    /// Starts empty, so readers get an empty list rather than null before LoadMeetings has run.
    /// </summary>
    private List<AssignmentRecord> fieldServiceMeetings = [];

    /// <summary>
    /// Kept out of the JSON, so it lives only for the running session.
    /// </summary>
    [JsonIgnore]
    public bool SendToApp { get; set; }

    /// <summary>
    /// GetWeeklyMeetings always returns a new list, so this assignment always raises a change
    /// notification, even when the week holds no meetings.
    /// </summary>
    public void LoadMeetings(CongregationDataViewModel main, DateTime meetingsDate, bool outputLocation)
    {
        FieldServiceMeetings = GetWeeklyMeetings(main, meetingsDate, outputLocation);
    }

    private List<AssignmentRecord> GetWeeklyMeetings(CongregationDataViewModel main, DateTime meetingsDate, bool outputLocation)
    {
        List<AssignmentRecord> retVal = [];

        // The window is inclusive at both ends and compares calendar dates only: with meetingsDate
        // Monday 10:00, meetings from Monday 00:00 to Sunday 23:59 qualify, and the time of day on
        // meetingsDate is ignored.
        List<FieldServiceMeeting> dbMeetings = [.. main.FieldServiceMeetingsList.Where(a => a.DateAndTime.Date >= meetingsDate.Date && a.DateAndTime.Date <= meetingsDate.AddDays(6).Date)];

        if (dbMeetings != null)
        {
            // Meetings are ordered by time; meetings at the same time are ordered by the name of
            // their first group, and a meeting with no group IDs is sorted by the name returned
            // for ID 0.
            foreach (FieldServiceMeeting meeting in dbMeetings.OrderBy(a => a.DateAndTime).ThenBy(a => main.GetFieldServiceGroupName(a.FieldServiceGroupIDs?.FirstOrDefault() ?? 0)))
            {
                if (meeting != null)
                {
                    // Joins the non-empty group names with ", " and then strips the trailing
                    // separator: "North", "South" gives "North, South, ", which becomes "North,
                    // South". With no names the result stays empty.
                    string groupNames = string.Empty;
                    if (meeting.FieldServiceGroupIDs != null && meeting.FieldServiceGroupIDs.Count > 0)
                    {
                        foreach (int groupID in meeting.FieldServiceGroupIDs)
                        {
                            string groupName = main.GetFieldServiceGroupName(groupID);
                            if (!string.IsNullOrEmpty(groupName))
                            {
                                groupNames += groupName + ", ";
                            }
                        }
                    }
                    groupNames = groupNames.TrimEnd(' ').TrimEnd(',');

                    string conductorName = main.GetPersonLabel(meeting.ConductorPersonID, NameFormat.FirstnameSurname, false);
                    // The circuit overseer has a reserved person ID, so his label is replaced with
                    // the localized title instead of a person's name.
                    if (meeting.ConductorPersonID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
                        conductorName = main.CongregationLanguageUI.CircuitOverseer;

                    // Person IDs of zero or less become empty strings rather than "0", while the
                    // three territory IDs are always converted, so an unset territory shows as
                    // "0". Language takes the location's display text and LanguageCode its link.
                    retVal.Add(new()
                    {
                        Date = meeting.DateAndTime,
                        FieldServiceGroups = groupNames,
                        Language = main.GetLocationDisplayText(meeting.LocationID, outputLocation),
                        LanguageCode = GetLocationLink(main, meeting.LocationID),
                        ConductorPersonID = meeting.ConductorPersonID > 0 ? meeting.ConductorPersonID.ToString() : string.Empty,
                        ConductorName = conductorName,
                        Territory1ID = meeting.TerritoryID1.ToString(),
                        Territory2ID = meeting.TerritoryID2.ToString(),
                        Territory3ID = meeting.TerritoryID3.ToString(),
                        CustomAssignmentPersonID = meeting.CustomAssignmentPersonID > 0 ? meeting.CustomAssignmentPersonID.ToString() : string.Empty,
                        CustomAssignmentName = main.GetPersonLabel(meeting.CustomAssignmentPersonID, NameFormat.FirstnameSurname, false),
                        Notes = meeting.Notes,
                        LinkId = meeting.Link,
                    });
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Finds the location by ID in FieldServiceLocationsList and returns HelperMethods.CreateLink
    /// of its Link; an unknown ID gives an empty string.
    /// </summary>
    private string GetLocationLink(CongregationDataViewModel main, int locationId)
    {
        FieldServiceLocation currentLocation = main.FieldServiceLocationsList.FirstOrDefault(a => a.ID == locationId);

        if (currentLocation != null)
        {
            return HelperMethods.CreateLink(currentLocation.Link);
        }

        return string.Empty;
    }
}
