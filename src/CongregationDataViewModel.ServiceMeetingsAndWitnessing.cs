/*
 * Keeps the in-memory field service meetings, field service templates, public witnessing locations
 * and reservations in step with local storage and congregation sharing. Load methods read records
 * from the data folder through DataService, skip those whose ExpiryDate tests as a valid past
 * date, attach a change handler to the rest and add them on the UI dispatcher. Save, delete and
 * property-change paths follow one pattern: for local changes, stamp the area timestamp and the
 * record with one fresh UTC value, schedule a sync when sharing is on, and possibly set SendToApp.
 * Each path then sets that area's flag (meetingsDirty, FlagState29, FlagState30 or
 * reservationsDirty) and calls ScheduleLogWrite. Clear and Reset methods empty collections and set
 * area timestamps to -1 or 0.
 */
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Adds the meeting to FieldServiceMeetings. For local saves it also restamps the meeting, may
    /// schedule a sync, may set SendToApp and rebuilds the meeting's linked assignments. With
    /// fromSync true, the incoming Timestamp is kept and assignments are left untouched.
    /// meetingsDirty and ScheduleLogWrite run in both cases.
    /// </summary>
    public void SaveFieldServiceMeeting(FieldServiceMeeting fieldServiceMeeting, bool fromSync)
    {
        // The ID, Deleted and Timestamp snapshot is built through a lambda, so those values are
        // read only if BeginOperation calls the delegate. The using declaration disposes op when
        // the method returns.
        using var op = DiagnosticLogHelper.BeginOperation("Add Field Service Meeting", new Func<object>(() => new { ID = fieldServiceMeeting.ID, Deleted = fieldServiceMeeting.Deleted, Timestamp = fieldServiceMeeting.Timestamp }));
        DiagnosticLogHelper.RememberRecord(fieldServiceMeeting);
        // Subscribes PropertyChangeHandler30 to this meeting's PropertyChanged event, so later
        // edits to the object reach that handler.
        fieldServiceMeeting.PropertyChanged += PropertyChangeHandler30;

        // When publishing as a video, there are occasions in the code where the same FieldServiceMeeting object will be replaced by a different one within the collection because of binding issues with the datepickers.
        Application.Current.Dispatcher.Invoke(delegate
        {
            // Dispatcher.Invoke runs the add synchronously on the UI thread, which is the thread
            // WPF bindings expect CollectionChanged to come from. The add does not check for an
            // existing meeting with the same ID.
            FieldServiceMeetings.Add(fieldServiceMeeting);
        });

        // If it's not being synced in from the Cloud, give it a new timestamp.
        if (!fromSync)
        {
            // The area timestamp and the record's Timestamp receive the same value, so the record
            // carries the area's latest change time.
            DataTimestamps.FieldServiceMeetingsTimestamp = HelperMethods.GetTimestampUtcNow;
            fieldServiceMeeting.Timestamp = DataTimestamps.FieldServiceMeetingsTimestamp;

            // ScheduleSync runs only when CongregationSharingEnabled is set. The app check that
            // follows is inclusive at both ends: DateAndTime must lie between six days ago and
            // MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE months ahead. For example, a meeting five days
            // ago qualifies, but one seven days ago does not.
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // Start sending this Field Service Schedule to any applicable territorians.
            if (CongregationApp.AppEnabled && CongregationApp.AppShowFieldServiceSchedule && fieldServiceMeeting.DateAndTime >= DateTime.Now.AddDays(-6) && fieldServiceMeeting.DateAndTime <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE))
                fieldServiceMeeting.SendToApp = true;

            // Existing assignments tied to this meeting are deleted before new ones are created,
            // so re-saving a meeting with a changed conductor leaves one conductor assignment
            // rather than two. ToList fixes the set of matches before any delete runs.
            foreach (Assignment assignment in AssignmentsList.Where(x => x.FieldServiceMeetingID == fieldServiceMeeting.ID).ToList())
                DeleteAssignmentById(assignment.ID);

            // A person ID of 0 means no conductor assignment is created. The new assignment takes
            // a fresh ID from GenerateUniqueAssignmentId and copies the meeting's DateAndTime and
            // ID. It is passed to SaveAssignment with false as the second argument.
            if (fieldServiceMeeting.ConductorPersonID != 0)
                SaveAssignment(new Assignment { 
                    ID = GenerateUniqueAssignmentId(),
                    Date = fieldServiceMeeting.DateAndTime, 
                    UserID = fieldServiceMeeting.ConductorPersonID, 
                    Type = AssignmentTypes.FieldServiceConductor, 
                    FieldServiceMeetingID = fieldServiceMeeting.ID }, false);

            // Works like the conductor step but uses CustomAssignmentPersonID and the
            // CustomFieldService type. A meeting can end up with both assignments.
            if (fieldServiceMeeting.CustomAssignmentPersonID != 0)
                SaveAssignment(new Assignment { 
                    ID = GenerateUniqueAssignmentId(),
                    Date = fieldServiceMeeting.DateAndTime, 
                    UserID = fieldServiceMeeting.CustomAssignmentPersonID, 
                    Type = AssignmentTypes.CustomFieldService, 
                    FieldServiceMeetingID = fieldServiceMeeting.ID }, false);
        }

        meetingsDirty = true;
        ScheduleLogWrite();

        // Logs the change using the record's own Deleted value, so a synced record that arrives
        // already deleted is recorded as deleted.
        DiagnosticLogger.RecordObjectChange(this, fieldServiceMeeting, fieldServiceMeeting.Deleted, fromSync, false);

        // Raises both the collection name and the list name so bindings to either one re-read.
        RaisePropertyChanged("FieldServiceMeetings");
        RaisePropertyChanged("FieldServiceMeetingsList");
    }

    /// <summary>
    /// Looks up the meeting by ID. An unknown ID does nothing at all: no timestamp, sync,
    /// assignment or log change happens.
    /// </summary>
    public void DeleteFieldServiceMeeting(int ID)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Delete Field Service Meeting", null);

        if (FieldServiceMeetings.FirstOrDefault(x => x.ID == ID) is FieldServiceMeeting fieldServiceMeeting)
        {
            // Same thing as other deletes.
            var ts = HelperMethods.GetTimestampUtcNow;
            // The same ts value goes to the area timestamp and to Delete(ts), so the deletion and
            // the collection carry one time.
            DataTimestamps.FieldServiceMeetingsTimestamp = ts;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // Delete related Assignments.
            foreach (Assignment assignment in AssignmentsList.Where(x => x.FieldServiceMeetingID == fieldServiceMeeting.ID).ToList())
                DeleteAssignmentById(assignment.ID);

            // Start a countdown to remove the file from the app.
            if (CongregationApp.AppEnabled && CongregationApp.AppShowFieldServiceSchedule && fieldServiceMeeting.DateAndTime >= DateTime.Now.AddDays(-6) && fieldServiceMeeting.DateAndTime <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE))
                fieldServiceMeeting.SendToApp = true;

            // Recorded with deleted set to true before Delete runs, so the logger receives the
            // record before Delete changes it.
            DiagnosticLogger.RecordObjectChange(this, fieldServiceMeeting, true, false, false);

            // The meeting is not removed from FieldServiceMeetings here; it stays in the
            // collection after Delete(ts).
            fieldServiceMeeting.Delete(ts);
            DiagnosticLogHelper.RecordFieldChange(fieldServiceMeeting, "DELETED");

            meetingsDirty = true;
            ScheduleLogWrite();

            RaisePropertyChanged("FieldServiceMeetings");
            RaisePropertyChanged("FieldServiceMeetingsList");
        }
    }

    /// <summary>
    /// Stamps the area timestamp and every item in FieldServiceMeetings with one new UTC value. It
    /// neither schedules a sync nor sets meetingsDirty. ToList iterates over a snapshot of the
    /// collection.
    /// </summary>
    public void UpdateFieldServiceMeetingTimestamps()
    {
        DataTimestamps.FieldServiceMeetingsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (FieldServiceMeeting fieldServiceMeeting in FieldServiceMeetings.ToList())
            fieldServiceMeeting.Timestamp = DataTimestamps.FieldServiceMeetingsTimestamp;
    }

    /// <summary>
    /// Empties the collection without writing a per-record log entry. The area timestamp becomes -1
    /// when the flag is true and 0 when it is false, then meetingsDirty and ScheduleLogWrite
    /// follow.
    /// </summary>
    public void ClearFieldServiceMeetings(bool SetTimestampToNOW)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Clear Field Service Meetings JSON", null);

        FieldServiceMeetings.Clear();

        if (SetTimestampToNOW)
            DataTimestamps.FieldServiceMeetingsTimestamp = -1;
        else
            DataTimestamps.FieldServiceMeetingsTimestamp = 0;

        meetingsDirty = true;

        ScheduleLogWrite();
    }

    /// <summary>
    /// Clears meetings first, then templates, passing the same flag to both, so both areas end with
    /// the same timestamp value (-1 or 0).
    /// </summary>
    public void ResetFieldServiceMeetings(bool SetTimestampToNOW)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Clear Field Service Meetings JSON And Database", null);

        ClearFieldServiceMeetings(SetTimestampToNOW);
        ClearFieldServiceTemplates(SetTimestampToNOW);
    }

    /// <summary>
    /// Draws random IDs from 100000000 to 999999999, because the upper bound of Next is exclusive,
    /// so every ID has nine digits. Each draw is checked against every item in
    /// FieldServiceMeetings. After 10000 draws that all collide, the method throws
    /// InvalidOperationException.
    /// </summary>
    public int GenerateFieldServiceMeetingId()
    {
        for (int attempt = 0; attempt < 10000; attempt++)
        {
            int candidate = RandomSource.Next(100000000, 1000000000);
            if (!FieldServiceMeetings.Any(x => x.ID == candidate)) return candidate;
        }
        throw new InvalidOperationException("Unable to generate a unique ID after many attempts.");
    }

    /// <summary>
    /// The setter raises a change only when a different collection instance is assigned; assigning
    /// the same instance raises nothing.
    /// </summary>
    public ObservableCollection<FieldServiceTemplate> FieldServiceTemplates
    {
        get => fieldServiceTemplates;
        set
        {
            if (fieldServiceTemplates != value)
            {
                fieldServiceTemplates = value;
                RaisePropertyChanged(nameof(FieldServiceTemplates));
            }
        }
    }
    /// <summary>
    /// Rebuilt on each get as a new List that leaves out records with Deleted set. Adding to or
    /// removing from the returned list does not change FieldServiceTemplates.
    /// </summary>
    public List<FieldServiceTemplate> FieldServiceTemplatesList
    {
        get { return FieldServiceTemplates.Where(x => !x.Deleted).ToList(); }
    }

    /// <summary>
    /// Returns (true, "") after every record has been read. On an exception it logs the failure and
    /// returns false with a message that includes the exception text. Records added before the
    /// failure stay in the collection.
    /// </summary>
    public (bool success, string error) LoadFieldServiceTemplates(bool SendNotification)
    {
        try
        {
            List<FieldServiceTemplate> fieldServiceTemplates = DataService.LoadFieldServiceTemplates(ProgramConstants.MY_DATA_FOLDER, SendNotification);

            foreach (FieldServiceTemplate fieldServiceTemplate in fieldServiceTemplates)
            {
                // A record whose ExpiryDate tests as a valid past date is never added and gets no
                // handler. Instead, each such record is logged as expired, FlagState29 is set and
                // ScheduleLogWrite is called.
                if (AccessRules.IsValidPastDate(fieldServiceTemplate.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, fieldServiceTemplate);
                    FlagState29 = true;
                    ScheduleLogWrite();
                    continue;
                }

                DiagnosticLogHelper.RememberRecord(fieldServiceTemplate);
                fieldServiceTemplate.PropertyChanged += PropertyChangeHandler31;

                // Makes one synchronous UI-thread call per kept record, for the same binding
                // reason as in the save methods.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    FieldServiceTemplates.Add(fieldServiceTemplate);
                });
            }

            RaisePropertyChanged("FieldServiceTemplates");
            RaisePropertyChanged("FieldServiceTemplatesList");

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // The failure details are built in a lambda, so they are captured only if the helper
            // invokes it.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Error reading Field Service Templates.", () => DiagnosticLogHelper.CaptureFailure(ex), true);
            return (false, "Error reading Field Service Templates: " + ex);
        }
    }

    /// <summary>
    /// Follows the same flow as SaveFieldServiceMeeting but without the app flag or assignments.
    /// Local saves restamp the record and may schedule a sync; synced saves keep their Timestamp.
    /// FlagState29 and ScheduleLogWrite run either way.
    /// </summary>
    public void SaveFieldServiceTemplate(FieldServiceTemplate fieldServiceTemplate, bool fromSync)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Add Field Service Template", new Func<object>(() => new { ID = fieldServiceTemplate.ID, Deleted = fieldServiceTemplate.Deleted, Timestamp = fieldServiceTemplate.Timestamp }));
        DiagnosticLogHelper.RememberRecord(fieldServiceTemplate);
        fieldServiceTemplate.PropertyChanged += PropertyChangeHandler31;

        // When publishing as a video, there are occasions in the code where the same FieldServiceTemplate object will be replaced by a different one within the collection because of binding issues with the datepickers.
        Application.Current.Dispatcher.Invoke(delegate
        {
            FieldServiceTemplates.Add(fieldServiceTemplate);
        });

        if (!fromSync)
        {
            DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
            fieldServiceTemplate.Timestamp = DataTimestamps.FieldServiceTemplatesTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
        }

        FlagState29 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, fieldServiceTemplate, fieldServiceTemplate.Deleted, fromSync, false);

        RaisePropertyChanged("FieldServiceTemplates");
        RaisePropertyChanged("FieldServiceTemplatesList");
    }

    /// <summary>
    /// sender must be a FieldServiceTemplate, or the cast throws InvalidCastException. Any property
    /// change, whatever its name, restamps the area and the record and schedules a sync when
    /// sharing is on.
    /// </summary>
    private void OnFieldServiceTemplateChanged(object? sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        FieldServiceTemplate fieldServiceTemplate = (FieldServiceTemplate)sender;

        DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
        fieldServiceTemplate.Timestamp = DataTimestamps.FieldServiceTemplatesTimestamp;

        if (Congregation.CongregationSharingEnabled)
            ScheduleSync();

        FlagState29 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// An unknown ID does nothing. Unlike the meeting delete, this touches no assignments and no
    /// app flag.
    /// </summary>
    public void DeleteFieldServiceTemplate(int ID)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Delete Field Service Template", null);

        if (FieldServiceTemplates.FirstOrDefault(x => x.ID == ID) is FieldServiceTemplate fieldServiceTemplate)
        {
            // Same thing as other deletes.
            var ts = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.FieldServiceTemplatesTimestamp = ts;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // Logged as deleted before Delete(ts) runs, using the same order as the other deletes.
            DiagnosticLogger.RecordObjectChange(this, fieldServiceTemplate, true, false, false);

            fieldServiceTemplate.Delete(ts);
            DiagnosticLogHelper.RecordFieldChange(fieldServiceTemplate, "DELETED");

            FlagState29 = true;
            ScheduleLogWrite();

            RaisePropertyChanged("FieldServiceTemplates");
            RaisePropertyChanged("FieldServiceTemplatesList");
        }
    }

    /// <summary>
    /// Gives the area and every template one shared new timestamp, without setting FlagState29 or
    /// scheduling a sync.
    /// </summary>
    public void UpdateFieldServiceTemplateTimestamps()
    {
        DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var fieldServiceTemplate in FieldServiceTemplates.ToList())
            fieldServiceTemplate.Timestamp = DataTimestamps.FieldServiceTemplatesTimestamp;
    }

    /// <summary>
    /// Uses -1 when the flag is true and 0 when it is false, the same values as
    /// ClearFieldServiceMeetings. FlagState29 is set afterwards.
    /// </summary>
    public void ClearFieldServiceTemplates(bool SetTimestampToNOW)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Clear Field Service Templates JSON", null);

        FieldServiceTemplates.Clear();

        if (SetTimestampToNOW)
            DataTimestamps.FieldServiceTemplatesTimestamp = -1;
        else
            DataTimestamps.FieldServiceTemplatesTimestamp = 0;

        FlagState29 = true;

        ScheduleLogWrite();
    }

    /// <summary>
    /// Uses the same nine-digit range and 10000-attempt limit as GenerateFieldServiceMeetingId,
    /// checked against FieldServiceTemplates.
    /// </summary>
    public int GenerateFieldServiceTemplateId()
    {
        for (int attempt = 0; attempt < 10000; attempt++)
        {
            int candidate = RandomSource.Next(100000000, 1000000000);
            if (!FieldServiceTemplates.Any(x => x.ID == candidate)) return candidate;
        }
        throw new InvalidOperationException("Unable to generate a unique ID after many attempts.");
    }

    /// <summary>
    /// Matches the argument against the text form of each non-deleted template ID. For example,
    /// "123456789" finds ID 123456789, while " 123456789" or null finds nothing. Returns "" when
    /// there is no match.
    /// </summary>
    public string GetFieldServiceTemplateName(string uniqueID)
    {
        var value = uniqueID;
        var record = FieldServiceTemplatesList.FirstOrDefault(i => i.ID.ToString() == value);
        if (record != null) return record.Name;
        return "";
    }

    /// <summary>
    /// Raises a change only when a different collection instance is assigned.
    /// </summary>
    public ObservableCollection<PublicWitnessingLocation> PublicWitnessingLocations
    {
        get => publicWitnessingLocations;
        set
        {
            if (publicWitnessingLocations != value)
            {
                publicWitnessingLocations = value;
                RaisePropertyChanged(nameof(PublicWitnessingLocations));
            }
        }
    }
    public List<PublicWitnessingLocation> PublicWitnessingLocationsList
    {
        get { return PublicWitnessingLocations.Where(x => !x.Deleted).ToList(); }
    }

    /// <summary>
    /// Follows the same flow as loading templates. Skipped expired records set FlagState30, and
    /// kept records get PropertyChangeHandler32. Only the PublicWitnessingLocations name is raised
    /// at the end.
    /// </summary>
    public (bool success, string error) LoadPublicWitnessingLocations(bool SendNotification)
    {
        try
        {
            List<PublicWitnessingLocation> recordsList = DataService.LoadPublicWitnessingLocations(ProgramConstants.MY_DATA_FOLDER, SendNotification);

            foreach (PublicWitnessingLocation record in recordsList)
            {
                if (AccessRules.IsValidPastDate(record.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, record);
                    FlagState30 = true;
                    ScheduleLogWrite();
                    continue;
                }

                DiagnosticLogHelper.RememberRecord(record);
                record.PropertyChanged += PropertyChangeHandler32;

                Application.Current.Dispatcher.Invoke(delegate
                {
                    PublicWitnessingLocations.Add(record);
                });
            }

            RaisePropertyChanged("PublicWitnessingLocations");

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // Here the captured failure is wrapped in FailureResult2<JObject> before the helper
            // receives it.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Error reading Public Witnessing Locations.", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, "Error reading Public Witnessing Locations: " + ex);
        }
    }

    /// <summary>
    /// Locations have no date window. For local saves, SendToApp is set whenever the app is enabled
    /// and shows public witnessing. Synced saves leave SendToApp unchanged.
    /// </summary>
    public void SavePublicWitnessingLocation(PublicWitnessingLocation publicWitnessingLocation, bool fromSync)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Add Public Witnessing Location", new Func<object>(() => new { ID = publicWitnessingLocation.ID, Deleted = publicWitnessingLocation.Deleted, Timestamp = publicWitnessingLocation.Timestamp }));
        DiagnosticLogHelper.RememberRecord(publicWitnessingLocation);
        publicWitnessingLocation.PropertyChanged += PropertyChangeHandler32;

        // When publishing as a video, there are occasions in the code where the same PublicWitnessingLocation object will be replaced by a different one within the collection because of binding issues with the datepickers.
        Application.Current.Dispatcher.Invoke(delegate
        {
            PublicWitnessingLocations.Add(publicWitnessingLocation);
        });

        if (!fromSync)
        {
            DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
            publicWitnessingLocation.Timestamp = DataTimestamps.PublicWitnessingLocationsTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // Start sending this Public Witnessing Location to any applicable territorians.
            if (CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
                publicWitnessingLocation.SendToApp = true;
        }

        FlagState30 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, publicWitnessingLocation, publicWitnessingLocation.Deleted, fromSync, false);

        RaisePropertyChanged("PublicWitnessingLocations");
    }

    /// <summary>
    /// Every property change on a location, not only a save, sets SendToApp again under the same
    /// app settings, so editing any field flags the location for the app.
    /// </summary>
    private void OnPublicWitnessingLocationChanged(object? sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        PublicWitnessingLocation publicWitnessingLocation = (PublicWitnessingLocation)sender;

        DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
        publicWitnessingLocation.Timestamp = DataTimestamps.PublicWitnessingLocationsTimestamp;

        if (Congregation.CongregationSharingEnabled)
            ScheduleSync();

        // Start sending this Public Witnessing Location to any applicable territorians.
        if (CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
            publicWitnessingLocation.SendToApp = true;

        FlagState30 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// An unknown ID does nothing. For a match, SendToApp is set under the same app settings as a
    /// save, then RecordObjectChange and Delete(ts) run in that order.
    /// </summary>
    public void DeletePublicWitnessingLocation(int ID)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Delete Public Witnessing Location", null);

        if (PublicWitnessingLocations.FirstOrDefault(x => x.ID == ID) is PublicWitnessingLocation publicWitnessingLocation)
        {
            // Same thing as other deletes.
            var ts = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.PublicWitnessingLocationsTimestamp = ts;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // Start a countdown to remove the file from the app.
            if (CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
                publicWitnessingLocation.SendToApp = true;

            DiagnosticLogger.RecordObjectChange(this, publicWitnessingLocation, true, false, false);

            publicWitnessingLocation.Delete(ts);
            DiagnosticLogHelper.RecordFieldChange(publicWitnessingLocation, "DELETED");

            FlagState30 = true;
            ScheduleLogWrite();

            RaisePropertyChanged("PublicWitnessingLocations");
        }
    }

    /// <summary>
    /// Gives the area and every location one shared new timestamp, without setting FlagState30.
    /// </summary>
    public void UpdatePublicWitnessingLocationTimestamps()
    {
        DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (PublicWitnessingLocation publicWitnessingLocation in PublicWitnessingLocations.ToList())
            publicWitnessingLocation.Timestamp = DataTimestamps.PublicWitnessingLocationsTimestamp;
    }

    /// <summary>
    /// Sets the area timestamp to -1 or 0 like the other clears, then sets FlagState30.
    /// </summary>
    public void ClearPublicWitnessingLocations(bool SetTimestampToNOW)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Clear Public Witnessing Locations JSON", null);

        PublicWitnessingLocations.Clear();

        if (SetTimestampToNOW)
            DataTimestamps.PublicWitnessingLocationsTimestamp = -1;
        else
            DataTimestamps.PublicWitnessingLocationsTimestamp = 0;

        FlagState30 = true;

        ScheduleLogWrite();
    }

    /// <summary>
    /// Resets three areas in order, passing the same flag to each: locations, then
    /// ClearReservations, then ResetTemplates.
    /// </summary>
    public void ResetPublicWitnessingData(bool SetTimestampToNOW)
    {
        using var op = DiagnosticLogHelper.BeginOperation("Clear Public Witnessing Locations JSON And Database", null);

        ClearPublicWitnessingLocations(SetTimestampToNOW);
        ClearReservations(SetTimestampToNOW);
        ResetTemplates(SetTimestampToNOW);
    }

    /// <summary>
    /// Uses the same nine-digit range and attempt limit as the other generators, checked against
    /// PublicWitnessingLocations.
    /// </summary>
    public int GeneratePublicWitnessingLocationId()
    {
        for (int attempt = 0; attempt < 10000; attempt++)
        {
            int candidate = RandomSource.Next(100000000, 1000000000);
            if (!PublicWitnessingLocations.Any(x => x.ID == candidate)) return candidate;
        }
        throw new InvalidOperationException("Unable to generate a unique ID after many attempts.");
    }

    /// <summary>
    /// Raises a change only when a different collection instance is assigned.
    /// </summary>
    public ObservableCollection<PublicWitnessingReservation> PublicWitnessingReservations
    {
        get => publicWitnessingReservations;
        set
        {
            if (publicWitnessingReservations != value)
            {
                publicWitnessingReservations = value;
                RaisePropertyChanged(nameof(PublicWitnessingReservations));
            }
        }
    }
    public List<PublicWitnessingReservation> PublicWitnessingReservationsList
    {
        get { return PublicWitnessingReservations.Where(x => !x.Deleted).ToList(); }
    }

    /// <summary>
    /// Follows the same flow as loading locations, except that skipped expired records set
    /// reservationsDirty and kept records get PropertyChangeHandler33. Both the collection name and
    /// the list name are raised.
    /// </summary>
    public (bool success, string error) LoadPublicWitnessingReservations(bool SendNotification)
    {
        try
        {
            List<PublicWitnessingReservation> recordsList = DataService.LoadPublicWitnessingReservations(ProgramConstants.MY_DATA_FOLDER, SendNotification);

            foreach (PublicWitnessingReservation record in recordsList)
            {
                if (AccessRules.IsValidPastDate(record.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, record);
                    reservationsDirty = true;
                    ScheduleLogWrite();
                    continue;
                }

                DiagnosticLogHelper.RememberRecord(record);
                record.PropertyChanged += PropertyChangeHandler33;

                Application.Current.Dispatcher.Invoke(delegate
                {
                    PublicWitnessingReservations.Add(record);
                });
            }


            RaisePropertyChanged("PublicWitnessingReservations");
            RaisePropertyChanged("PublicWitnessingReservationsList");

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Error reading Public Witnessing Reservations.", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, "Error reading Public Witnessing Reservations: " + ex);
        }
    }

    /// <summary>
    /// The same work as AddUpdatePublicWitnessingReservation, which holds the one copy of it.
    /// </summary>
    public void SavePublicWitnessingReservation(PublicWitnessingReservation publicWitnessingReservation, bool fromSync, bool fromAPI)
        => AddUpdatePublicWitnessingReservation(publicWitnessingReservation, fromSync, fromAPI);

    /// <summary>
    /// sender must be a PublicWitnessingReservation, or the cast throws. The area and the record
    /// are restamped on every property change, before the app check runs.
    /// </summary>
    private void OnPublicWitnessingReservationChanged(object? sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        PublicWitnessingReservation publicWitnessingReservation = (PublicWitnessingReservation)sender;

        DataTimestamps.PublicWitnessingReservationsTimestamp = HelperMethods.GetTimestampUtcNow;
        publicWitnessingReservation.Timestamp = DataTimestamps.PublicWitnessingReservationsTimestamp;

        if (Congregation.CongregationSharingEnabled)
            ScheduleSync();

        // Start sending this Witnessing weekend to any applicable territorians.
        if (CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
        {
            // The comparison is strict and has no upper limit, unlike the meeting window. A
            // reservation dated five days ago is flagged, one dated seven days ago is not, and any
            // future date qualifies.
            if (publicWitnessingReservation.Date > DateTime.Now.AddDays(-6))
                publicWitnessingReservation.SendToApp = true;
        }

        // reservationsDirty and ScheduleLogWrite run for every property change, even when
        // SendToApp is left unchanged.
        reservationsDirty = true;
        ScheduleLogWrite();
    }
}
