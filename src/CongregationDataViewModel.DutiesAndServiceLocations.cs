/*
 * Keeps the congregation's duties, field service locations and field service meetings, and turns
 * duty records into display names and the person IDs they assign. Locations and meetings are
 * loaded into observable collections. Each loaded or saved record is registered with the
 * diagnostic log, gets a change handler, and is added on the UI dispatcher. Edits stamp a shared
 * timestamp into DataTimestamps and onto the affected records, so both carry the same value. They
 * then set a dirty flag and call ScheduleLogWrite, and locations also call ScheduleSync when
 * congregation sharing is on. Deleted locations and meetings stay in the collections and are
 * filtered out by the derived lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Replacing the collection raises a change notification only when a different instance is
    /// assigned. Items added to the existing collection are reported by the collection itself and
    /// by the explicit notifications in the load, save and delete methods.
    /// </summary>
    public ObservableCollection<FieldServiceLocation> FieldServiceLocations
    {
        get => fieldServiceLocations;
        set
        {
            if (fieldServiceLocations != value)
            {
                fieldServiceLocations = value;
                RaisePropertyChanged(StringResolver.GetString(-280828763));
            }
        }
    }

    /// <summary>
    /// Built fresh on every read and never holds deleted locations. The locations are sorted by
    /// name, and a synthetic Kingdom Hall entry with ID -1 is always placed at index 0.
    /// Because of that, the list is never empty and callers can look up ID -1 to get the hall's
    /// name and address.
    /// </summary>
    public List<FieldServiceLocation> FieldServiceLocationsList => FieldServiceLocations.Where(p => !p.Deleted).OrderBy(x => x.Name).Prepend(new FieldServiceLocation() { ID = -1, Name = ProgramUI.KingdomHall, Address = Congregation.KingdomHallAddress }).ToList();

    public ObservableCollection<FieldServiceMeeting> FieldServiceMeetings
    {
        get => fieldServiceMeetings;
        set
        {
            if (fieldServiceMeetings != value)
            {
                fieldServiceMeetings = value;
                RaisePropertyChanged(StringResolver.GetString(-280788749));
            }
        }
    }

    /// <summary>
    /// A new list is built on each read and skips soft-deleted meetings. Unlike
    /// FieldServiceLocationsList, it keeps the collection's order and adds no synthetic entry.
    /// </summary>
    public List<FieldServiceMeeting> FieldServiceMeetingsList => FieldServiceMeetings.Where(p => !p.Deleted).ToList();

    /// <summary>
    /// Holds the nine configurable duty names in a fixed order, so index 0 is Duty1Name and index 8
    /// is Duty9Name. Cleaning, garden care and maintenance names are not included.
    /// </summary>
    public List<string> DutyNames => new List<string> { CongregationSchedule.Duty1Name, CongregationSchedule.Duty2Name, CongregationSchedule.Duty3Name, CongregationSchedule.Duty4Name, CongregationSchedule.Duty5Name, CongregationSchedule.Duty6Name, CongregationSchedule.Duty7Name, CongregationSchedule.Duty8Name, CongregationSchedule.Duty9Name };

    /// <summary>
    /// Sets a new timestamp on all of the duties
    /// </summary>
    public void UpdateDutyTimestamps()
    {
        // The clock is read once, and that one value goes to the shared timestamp and to every
        // duty, so all of them match exactly. ToList iterates over a snapshot instead of the live
        // collection.
        DataTimestamps.DutiesTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var duty in Duties.ToList())
            duty.Timestamp = DataTimestamps.DutiesTimestamp;
    }

    /// <summary>
    /// Clears the duties list and sets the DutiesTimestamp to 0 or -1
    /// </summary>
    /// <param name="setTimestampToMinus1"></param>
    public void ClearDuties(bool setTimestampToMinus1)
    {
        // The using declaration keeps the diagnostic operation open until the method returns, so
        // the clear, the flag and the timestamp change all fall inside it.
        using var __ = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828594), null, null, false, false);
        Duties.Clear();

        // The duty data is marked changed before the timestamp is reset, and ScheduleLogWrite is
        // queued rather than run here. The caller picks which of the two timestamp values to leave
        // behind.
        FlagState26 = true;
        ScheduleLogWrite();

        if (setTimestampToMinus1)
            DataTimestamps.DutiesTimestamp = -1;
        else
            DataTimestamps.DutiesTimestamp = 0;
    }

    /// <summary>
    /// Attempts to find an ID that is not currently being used by a duty
    /// </summary>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public int GenerateUniqueDutyId()
    {
        // Try 100000 times to find a non-used random ID
        for (int i = 0; i < 100000; i++)
        {
            // Candidates are drawn starting at 100000000, so a generated ID can never be 0 or -1.
            // Each attempt scans every duty, so the worst case costs 100000 attempts times the
            // number of duties before the exception below is thrown.
            int id = RandomSource.Next(100000000, 1000000000);

            if (!Duties.Any(a => a.ID == id))
                return id;
        }

        throw new InvalidOperationException(StringResolver.GetString(-280816654));
    }

    public string GetDutyName(DutyTypes dutyType)
    {
        // Each configurable duty has two enum values sharing one name, for example Duty2P1 and
        // Duty2P2 both read Duty2Name. Duty4 has four values, P1 to P4, that all map to Duty4Name.
        switch (dutyType)
        {
            case DutyTypes.Duty1P1:
            case DutyTypes.Duty1P2:
                return CongregationSchedule.Duty1Name;

            case DutyTypes.Duty2P1:
            case DutyTypes.Duty2P2:
                return CongregationSchedule.Duty2Name;

            case DutyTypes.Duty3P1:
            case DutyTypes.Duty3P2:
                return CongregationSchedule.Duty3Name;

            case DutyTypes.Duty4P1:
            case DutyTypes.Duty4P2:
            case DutyTypes.Duty4P3:
            case DutyTypes.Duty4P4:
                return CongregationSchedule.Duty4Name;

            case DutyTypes.Duty5P1:
            case DutyTypes.Duty5P2:
                return CongregationSchedule.Duty5Name;

            case DutyTypes.Duty6P1:
            case DutyTypes.Duty6P2:
                return CongregationSchedule.Duty6Name;

            case DutyTypes.Duty7P1:
            case DutyTypes.Duty7P2:
                return CongregationSchedule.Duty7Name;

            case DutyTypes.Duty8P1:
            case DutyTypes.Duty8P2:
                return CongregationSchedule.Duty8Name;

            case DutyTypes.Duty9P1:
            case DutyTypes.Duty9P2:
                return CongregationSchedule.Duty9Name;

            case DutyTypes.CleaningType1U1:
            case DutyTypes.CleaningType1U2:
                return CongregationSchedule.CleaningType1;

            case DutyTypes.CleaningType2U1:
            case DutyTypes.CleaningType2U2:
                return CongregationSchedule.CleaningType2;

            case DutyTypes.CleaningType3U1:
            case DutyTypes.CleaningType3U2:
                return CongregationSchedule.CleaningType3;

            case DutyTypes.CleaningType4U1:
            case DutyTypes.CleaningType4U2:
                return CongregationSchedule.CleaningType4;

            case DutyTypes.GardenCareType1U1:
            case DutyTypes.GardenCareType1U2:
                return CongregationSchedule.GardenCareType1;

            case DutyTypes.GardenCareType2U1:
            case DutyTypes.GardenCareType2U2:
                return CongregationSchedule.GardenCareType2;

            default:
                // Maintenance duties have no per-type name here, so they all return the one
                // generic maintenance label. Any other unmatched type returns an empty string.
                if(HelperMethods.IsMaintenanceDuty(dutyType))
                    return CongregationLanguageUI.MaintenanceTask;

                return string.Empty;
        }
    }

    public void SetDutyName(DutyTypes dutyType, string dutyName)
    {
        // This mirrors GetDutyName case for case. Renaming through any value of a pair changes the
        // shared name for every value in that pair, and for Duty4 in all four.
        switch (dutyType)
        {
            case DutyTypes.Duty1P1:
            case DutyTypes.Duty1P2:
                CongregationSchedule.Duty1Name = dutyName;
                return;

            case DutyTypes.Duty2P1:
            case DutyTypes.Duty2P2:
                CongregationSchedule.Duty2Name = dutyName;
                return;

            case DutyTypes.Duty3P1:
            case DutyTypes.Duty3P2:
                CongregationSchedule.Duty3Name = dutyName;
                return;

            case DutyTypes.Duty4P1:
            case DutyTypes.Duty4P2:
            case DutyTypes.Duty4P3:
            case DutyTypes.Duty4P4:
                CongregationSchedule.Duty4Name = dutyName;
                return;

            case DutyTypes.Duty5P1:
            case DutyTypes.Duty5P2:
                CongregationSchedule.Duty5Name = dutyName;
                return;

            case DutyTypes.Duty6P1:
            case DutyTypes.Duty6P2:
                CongregationSchedule.Duty6Name = dutyName;
                return;

            case DutyTypes.Duty7P1:
            case DutyTypes.Duty7P2:
                CongregationSchedule.Duty7Name = dutyName;
                return;

            case DutyTypes.Duty8P1:
            case DutyTypes.Duty8P2:
                CongregationSchedule.Duty8Name = dutyName;
                return;

            case DutyTypes.Duty9P1:
            case DutyTypes.Duty9P2:
                CongregationSchedule.Duty9Name = dutyName;
                return;

            case DutyTypes.CleaningType1U1:
            case DutyTypes.CleaningType1U2:
                CongregationSchedule.CleaningType1 = dutyName;
                return;

            case DutyTypes.CleaningType2U1:
            case DutyTypes.CleaningType2U2:
                CongregationSchedule.CleaningType2 = dutyName;
                return;

            case DutyTypes.CleaningType3U1:
            case DutyTypes.CleaningType3U2:
                CongregationSchedule.CleaningType3 = dutyName;
                return;

            case DutyTypes.CleaningType4U1:
            case DutyTypes.CleaningType4U2:
                CongregationSchedule.CleaningType4 = dutyName;
                return;

            case DutyTypes.GardenCareType1U1:
            case DutyTypes.GardenCareType1U2:
                CongregationSchedule.GardenCareType1 = dutyName;
                return;

            case DutyTypes.GardenCareType2U1:
            case DutyTypes.GardenCareType2U2:
                CongregationSchedule.GardenCareType2 = dutyName;
                return;

            default:
                // For a maintenance type this overwrites the generic maintenance label, which is
                // shared by all maintenance duties. Types that match nothing are ignored without
                // an error.
                if(HelperMethods.IsMaintenanceDuty(dutyType))
                    CongregationLanguageUI.MaintenanceTask = dutyName;
                return;
        }
    }

    public string GetDutyDisplayName(Duty duty)
    {
        // Unlike GetDutyName, this takes the whole duty. That lets maintenance and custom schedule
        // duties resolve to the specific task or role the duty points at.
        switch (duty.Type)
        {
            case DutyTypes.Duty1P1:
            case DutyTypes.Duty1P2:
                return CongregationSchedule.Duty1Name;

            case DutyTypes.Duty2P1:
            case DutyTypes.Duty2P2:
                return CongregationSchedule.Duty2Name;

            case DutyTypes.Duty3P1:
            case DutyTypes.Duty3P2:
                return CongregationSchedule.Duty3Name;

            case DutyTypes.Duty4P1:
            case DutyTypes.Duty4P2:
            case DutyTypes.Duty4P3:
            case DutyTypes.Duty4P4:
                return CongregationSchedule.Duty4Name;

            case DutyTypes.Duty5P1:
            case DutyTypes.Duty5P2:
                return CongregationSchedule.Duty5Name;

            case DutyTypes.Duty6P1:
            case DutyTypes.Duty6P2:
                return CongregationSchedule.Duty6Name;

            case DutyTypes.Duty7P1:
            case DutyTypes.Duty7P2:
                return CongregationSchedule.Duty7Name;

            case DutyTypes.Duty8P1:
            case DutyTypes.Duty8P2:
                return CongregationSchedule.Duty8Name;

            case DutyTypes.Duty9P1:
            case DutyTypes.Duty9P2:
                return CongregationSchedule.Duty9Name;

            case DutyTypes.CleaningType1U1:
            case DutyTypes.CleaningType1U2:
                return CongregationSchedule.CleaningType1;

            case DutyTypes.CleaningType2U1:
            case DutyTypes.CleaningType2U2:
                return CongregationSchedule.CleaningType2;

            case DutyTypes.CleaningType3U1:
            case DutyTypes.CleaningType3U2:
                return CongregationSchedule.CleaningType3;

            case DutyTypes.CleaningType4U1:
            case DutyTypes.CleaningType4U2:
                return CongregationSchedule.CleaningType4;

            case DutyTypes.GardenCareType1U1:
            case DutyTypes.GardenCareType1U2:
                return CongregationSchedule.GardenCareType1;

            case DutyTypes.GardenCareType2U1:
            case DutyTypes.GardenCareType2U2:
                return CongregationSchedule.GardenCareType2;

            default:
                if (HelperMethods.IsMaintenanceDuty(duty.Type))
                {
                    // The maintenance task comes from MaintenanceTaskID. If that ID no longer
                    // matches a task, the generic label is used, and only when
                    // CongregationLanguageUI exists.
                    var maintenanceTask = MaintenanceTasksList.FirstOrDefault(x => x.ID == duty.MaintenanceTaskID);

                    if (maintenanceTask != null)
                        return maintenanceTask.Name;
                    else
                    {
                        if(CongregationLanguageUI != null)
                            return CongregationLanguageUI.MaintenanceTask;
                    }
                }
                else if (duty.IsCustomScheduleDuty)
                {
                    // A custom schedule duty is named after its role through CustomScheduleRoleID.
                    // A missing role falls through to the empty string.
                    var role = RolesList.FirstOrDefault(y => y.ID == duty.CustomScheduleRoleID);

                    if (role != null)
                        return role.Name;
                }

                return string.Empty;
        }
    }

    public string GetAssigneeName(Duty duty, NameFormat nameFormat)
    {
        // A null duty gives an empty string instead of an exception.
        if (duty == null)
            return string.Empty;

        string name = string.Empty;
        // The meaning of UserID depends on AssignTo. It is a group ID for FieldServiceGroup and
        // OtherGroup and a person ID in the default branch. NeighborCongregation uses
        // NeighborCongregationID instead, and FreeText uses the stored UserName directly.
        switch (duty.AssignTo)
        {
            case AssignToTypes.FieldServiceGroup:
                name = GetFieldServiceGroupName(duty.UserID);
                break;
            case AssignToTypes.OtherGroup:
                name = GetOtherGroupName(duty.UserID);
                break;
            case AssignToTypes.NeighborCongregation:
                name = GetCongregationNameForAssignment(duty.NeighborCongregationID, null);
                break;
            case AssignToTypes.MyCongregation:
                name = Congregation.Name;
                break;
            case AssignToTypes.FreeText:
                name = duty.UserName;
                break;
            default:
                name = GetPersonLabel(duty.UserID, nameFormat, false);
                break;
        }

        // If the lookup yields null, empty or whitespace, for example a removed group, the stored
        // UserName is used. If UserName is also null, the result is an empty string, so the return
        // value is never null.
        return string.IsNullOrWhiteSpace(name) ? duty.UserName ?? string.Empty : name;
    }

    public List<int> GetAssigneePersonIds(Duty duty)
    {
        List<int> personIDList = new List<int>();

        // The enum's default value counts as a single-person assignment. The duty must not be null
        // here, because AssignTo is read without a check.
        if (duty.AssignTo == default(AssignToTypes))
        {
            var person = PersonsList.FirstOrDefault(db => db.ID == duty.UserID);
            if (person != null)
            {
                var id = person.ID;

                // If the person has a delegate (DelegateID > 0), the delegate's ID is returned
                // instead of the person's. For example, a person with ID 12 and DelegateID 40
                // gives the list [40].
                if (person.DelegateID > 0)
                    id = person.DelegateID;

                personIDList.Add(id);
            }
        }
        else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
            personIDList = PersonsList.Where(db => db.FieldServiceGroupID == duty.UserID).Select(db => db.ID).ToList();
        else if (duty.AssignTo == AssignToTypes.OtherGroup)
        {
            // For other groups, UserID holds the group's ID.
            var otherGroup = OtherGroupsList.FirstOrDefault(db => db.ID == duty.UserID);
            // An unknown group ID leaves the list empty, and NeighborCongregation and FreeText
            // assignments also return an empty list.
            if (otherGroup != null)
                foreach (var id in otherGroup.PersonsInGroup)
                    personIDList.Add(id);
        }
        else if (duty.AssignTo == AssignToTypes.MyCongregation)
            personIDList = PersonsListApp.Select(@do => @do.ID).ToList();

        return personIDList;
    }

    /// <summary>
    /// Loads the Field Service Locations from the data folder
    /// </summary>
    /// <param name="reLoadFromFile"></param>
    public (bool success, string message) LoadFieldServiceLocations(bool reLoadFromFile)
    {
        try
        {
            // Get Congregation Field Service Locations
            List<FieldServiceLocation> fieldServiceLocationsList = DataService.LoadFieldServiceLocations(ProgramConstants.MY_DATA_FOLDER, reLoadFromFile);

            // Loaded locations are appended to whatever FieldServiceLocations already holds,
            // because the collection is not cleared here.
            foreach (var newLocation in fieldServiceLocationsList)
            {
                // Expired locations are recorded and skipped. They get no handler and are not
                // added. The location data is flagged as changed so that a log write gets
                // scheduled.
                if (AccessRules.IsValidPastDate(newLocation.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, newLocation);

                    FlagState27 = true;
                    ScheduleLogWrite();
                    continue;
                }

                DiagnosticLogHelper.RememberRecord(newLocation);

                newLocation.PropertyChanged += PropertyChangeHandler29;

                // Invoke runs the add on the UI dispatcher and blocks until it finishes. This
                // keeps the bound collection's changes on the UI thread and in file order.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    FieldServiceLocations.Add(newLocation);
                });
            }

            // Notifications go out once after the loop rather than for each location.
            RaisePropertyChanged(StringResolver.GetString(-280828763));
            RaisePropertyChanged(StringResolver.GetString(-280828743));

            return (true, string.Empty);
        }
        catch (Exception e)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280986737), () => new
            {
                ErrorMessage = e.Message,
                ErrorDetails = e.ToString()
            }, true);

            // On failure nothing is rethrown. The caller gets false and a message with the full
            // exception text appended, and any locations added before the error stay in the
            // collection.
            return (false, StringResolver.GetString(-280828775) + e);
        }
    }

    /// <summary>
    /// Adds FieldServiceLocation and saves the changes to the database
    /// </summary>
    /// <param name="fieldServiceLocation"></param>
    public void SaveFieldServiceLocation(FieldServiceLocation fieldServiceLocation, bool doNotSaveToDatabase)
    {
        using var __ = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828735), () => new { fieldServiceLocation.ID, fieldServiceLocation.Name, fieldServiceLocation.Deleted, doNotSaveToDatabase }, null, false, false);
        DiagnosticLogHelper.RememberRecord(fieldServiceLocation);

        // The location is always added as a new entry, and nothing checks for an existing entry
        // with the same ID.
        fieldServiceLocation.PropertyChanged += PropertyChangeHandler29;

        Application.Current.Dispatcher.Invoke(() =>
        {
            FieldServiceLocations.Add(fieldServiceLocation);
        });


        // When doNotSaveToDatabase is true, the shared timestamp, the location's own timestamp and
        // the sync are all left alone. The data is still flagged as changed and logged below.
        if (!doNotSaveToDatabase)
        {
            // Update database timestamp
            DataTimestamps.FieldServiceLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
            // The location takes the same value just written to DataTimestamps, so the record and
            // the collection timestamp match.
            fieldServiceLocation.Timestamp = DataTimestamps.FieldServiceLocationsTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
        }

        FlagState27 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, fieldServiceLocation, fieldServiceLocation.Deleted, doNotSaveToDatabase, false);

        RaisePropertyChanged(StringResolver.GetString(-280828763));
        RaisePropertyChanged(StringResolver.GetString(-280828743));
    }

    /// <summary>
    /// Lets other code in the assembly flag the location data as changed and queue a log write
    /// without touching the collection.
    /// </summary>
    internal void MarkLocationsDirty()
    {
        FlagState27 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Deletes the given Field Service Location
    /// </summary>
    /// <param name="fieldServiceLocationID"></param>
    public void DeleteFieldServiceLocation(int fieldServiceLocationID)
    {
        using var __ = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828883), null, null, false, false);
        // An unknown ID makes the whole method do nothing, with no timestamp change, no sync and
        // no notification.
        var fieldServiceLocation = FieldServiceLocations.FirstOrDefault(y => y.ID == fieldServiceLocationID);
        if (fieldServiceLocation != null)
        {
            // Get timestamp
            var timestamp = HelperMethods.GetTimestampUtcNow;

            // Update database timestamp
            DataTimestamps.FieldServiceLocationsTimestamp = timestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // SendToApp is set only when the app is enabled.
            if (CongregationApp.AppEnabled)
                fieldServiceLocation.SendToApp = true;

            // The change is recorded as a deletion before Delete runs.
            DiagnosticLogger.RecordObjectChange(this, fieldServiceLocation, true, false, false);

            // This is a soft delete stamped with the same timestamp as DataTimestamps. The
            // location stays in FieldServiceLocations, but FieldServiceLocationsList and
            // GetLocationDisplayText no longer return it.
            fieldServiceLocation.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(fieldServiceLocation, StringResolver.GetString(-280922194));

            FlagState27 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(StringResolver.GetString(-280828763));
            RaisePropertyChanged(StringResolver.GetString(-280828743));
        }
    }

    /// <summary>
    /// Sets a new timestamp on all of the field service locations
    /// </summary>
    public void UpdateLocationTimestamps()
    {
        // Set timestamp
        DataTimestamps.FieldServiceLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
        // As with duties, one clock reading is used for the shared timestamp and for every
        // location, and the loop runs over a snapshot. Deleted locations are included.
        foreach (var location in FieldServiceLocations.ToList())
            location.Timestamp = DataTimestamps.FieldServiceLocationsTimestamp;
    }

    /// <summary>
    /// Clears the location list and sets the FieldServiceLocationsTimestamp to 0 or -1
    /// </summary>
    /// <param name="setTimestampToMinus1"></param>
    public void ClearFieldServiceLocations(bool setTimestampToMinus1)
    {
        using var __ = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828916), null, null, false, false);
        // This is a hard removal of every location, including soft-deleted ones. It is different
        // from DeleteFieldServiceLocation, and no change notification is raised for the collection
        // property here.
        FieldServiceLocations.Clear();

        if (setTimestampToMinus1)
            DataTimestamps.FieldServiceLocationsTimestamp = -1;
        else
            DataTimestamps.FieldServiceLocationsTimestamp = 0;

        FlagState27 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Attempts to find an ID that is not currently being used by a location
    /// </summary>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public int GenerateUniqueLocationId()
    {
        // Try 1000 times to find a non-used random ID
        for (int i = 0; i < 1000; i++)
        {
            // Same scheme as GenerateUniqueDutyId, but with only 1000 attempts, and it checks
            // every location in the collection, deleted ones included.
            int id = RandomSource.Next(100000000, 1000000000);

            if (!FieldServiceLocations.Any(a => a.ID == id))
                return id;
        }

        throw new InvalidOperationException(StringResolver.GetString(-280816654));
    }

    public string GetLocationDisplayText(int id, bool displayAddress)
    {
        // The lookup goes through FieldServiceLocationsList, so ID -1 resolves to the Kingdom Hall
        // entry and deleted or unknown IDs return an empty string. For example,
        // GetLocationDisplayText(-1, true) returns the hall name, a newline, and
        // Congregation.KingdomHallAddress.
        var fsl = FieldServiceLocationsList.FirstOrDefault(a => a.ID == id);
        
        if (fsl != null)
        {
            // The address is appended on its own line only when requested and not empty. Otherwise
            // only the name is returned.
            if (displayAddress && fsl.Address != string.Empty)
                return fsl.Name + Environment.NewLine + fsl.Address;
            else 
                return fsl.Name;
        }

        return string.Empty;
    }

    /// <summary>
    /// Loads the Field Service Meetings from the data folder
    /// </summary>
    /// <param name="reLoadFromFile"></param>
    public (bool, string) LoadFieldServiceMeetings(bool reLoadFromFile)
    {
        try
        {
            // Get Congregation Field Service Meetings
            List<FieldServiceMeeting> fieldServiceMeetingsList = DataService.LoadFieldServiceMeetings(ProgramConstants.MY_DATA_FOLDER, reLoadFromFile);
                
            // Works like LoadFieldServiceLocations. Meetings are appended without clearing, and
            // expired ones are skipped. Here the changed state is tracked in meetingsDirty, and
            // PropertyChangeHandler30 is attached.
            foreach (var newMeeting in fieldServiceMeetingsList)
            {
                if (AccessRules.IsValidPastDate(newMeeting.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, newMeeting);

                    meetingsDirty = true;
                    ScheduleLogWrite();
                    continue;
                }
                    
                DiagnosticLogHelper.RememberRecord(newMeeting);

                newMeeting.PropertyChanged += PropertyChangeHandler30;

                // The add runs synchronously on the UI dispatcher, keeping the bound collection's
                // updates on the UI thread and in file order.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    FieldServiceMeetings.Add(newMeeting);
                });
            }

            RaisePropertyChanged(StringResolver.GetString(-280788749));
            RaisePropertyChanged(StringResolver.GetString(-280828824));

            return (true, string.Empty);
        }
        catch (Exception e)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280986663), () => new
            {
                ErrorMessage = e.Message,
                ErrorDetails = e.ToString()
            }, true);

            // Failures are logged and reported through the tuple instead of being thrown. Meetings
            // added before the exception remain in the collection.
            return (false, StringResolver.GetString(-280828855) + e);
        }
    }
}
