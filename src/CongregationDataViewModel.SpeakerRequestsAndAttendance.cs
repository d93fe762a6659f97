/*
 * Manages the public speakers, speaker requests, request files, meeting attendance records and
 * literature items held by the congregation view model: loading them from the data folder, adding,
 * deleting, stamping and describing them. Most edits follow one pattern: stamp the
 * collection-level timestamp in DataTimestamps and copy that same value onto the touched item,
 * call ScheduleSync only when CongregationSharingEnabled is on, set the collection's FlagState
 * field and call ScheduleLogWrite. Loaders drop records whose ExpiryDate is already past, logging
 * them as expired instead of adding them. Kept records are registered with RememberRecord and get
 * their change handler attached before they are added on the UI thread through the Dispatcher.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Change handler for a speaker. The field change is logged before the Timestamp guard, so
    /// timestamp edits are still recorded. The cast assumes sender is a Person and throws
    /// otherwise.
    /// </summary>
    private void OnSpeakerChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Record field change for diagnostics.
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        // Ignore timestamp updates to avoid infinite loops.
        if (e.PropertyName == nameof(Person.Timestamp))
            return;

        // Update Timestamp of the modified item
        var person = (Person)sender;

        // The collection timestamp and the person's timestamp receive the same tick value, so the
        // two compare equal afterwards.
        DataTimestamps.PublicSpeakersTimestamp = HelperMethods.GetTimestampUtcNow;
        person.Timestamp = DataTimestamps.PublicSpeakersTimestamp;

        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }

        // If the public speaker record is option in the Congregation App,
        // Then send the data to the App every time the public speaker record changed, so the speaker assignment in the App is also updated.
        if (CongregationApp.AppEnabled && IsSpeakerRecentlyActive(person))
        {
            // Only sets the flag on the person; nothing here sends data to the app.
            person.SendToAppPublicSpeaker = true;
        }

        FlagState15 = true;

        ScheduleLogWrite();
    }

    /// <summary>
    /// Marks the speakers as needing a log write without changing any timestamp.
    /// </summary>
    internal void MarkSpeakersDirty()
    {
        FlagState15 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Draws random IDs and returns the first one that no speaker in PublicSpeakers uses. That
    /// collection also holds soft-deleted speakers, so their IDs are not reused. The lower bound
    /// has nine digits, and the upper bound 1,000,000,000 has ten. Gives up with
    /// InvalidOperationException after 10,000 draws that all collide.
    /// </summary>
    public int GenerateSpeakerId()
    {
        const int MaxAttempts = 10000;

        for (int attempt = 0; attempt < MaxAttempts; attempt++)
        {
            int id = RandomSource.Next(100_000_000, 1_000_000_000);
            // Check if the ID already exists in the collection
            if (!PublicSpeakers.Any(a => a.ID == id))
                return id; // Found a unique ID
        }

        throw new InvalidOperationException("Unable to generate a unique ID after maximum attempts.");
    }

    /// <summary>
    /// Soft-deletes the non-deleted speaker with this ID; an unknown or already deleted ID does
    /// nothing. Assignments dated after now are removed. Earlier ones are kept but turned into
    /// visiting-speaker entries, so history still shows the name while the link to the speaker
    /// record is cleared.
    /// </summary>
    public void DeleteSpeaker(int uniqueID)
    {
        using IDisposable _opDelete = DiagnosticLogHelper.BeginOperation(OperationCategory.Crud, null);
        // Find the person and delete it
        var personToDelete = PublicSpeakers.FirstOrDefault(a => a.Deleted == false && a.ID == uniqueID);
        if (personToDelete is not null)
        {
            // One tick value is used both for the collection timestamp and for the person's Delete
            // call, so the two match.
            var utcNowTicks = HelperMethods.GetTimestampUtcNow;

            DataTimestamps.PublicSpeakersTimestamp = utcNowTicks;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            // Delete any assignments of this speaker
            var assignmentsToDeleteList = AssignmentsList
                .Where(a => a.Deleted == false && a.UserID == personToDelete.ID && a.PublicSpeakerCongregationID == personToDelete.CongregationID)
                .ToList();

            // The ToList snapshot keeps this loop independent of any change that
            // DeleteAssignmentById makes to the assignment collection.
            foreach (var assignment in assignmentsToDeleteList)
            {
                // Strict comparison: an assignment dated today at midnight is not after
                // DateTime.Now once the day has started, so it is kept and detached rather than
                // deleted.
                if (assignment.Date > DateTime.Now)
                {
                    DeleteAssignmentById(assignment.ID);
                }
                else
                {
                    // UserID 0 and an empty congregation ID stop the assignment from matching this
                    // speaker in lookups such as IsSpeakerRecentlyActive. The display name and
                    // congregation name are copied in as plain text first.
                    assignment.UserID = 0;
                    assignment.PublicSpeakerCongregationID = string.Empty;
                    assignment.VisitingSpeakerName = personToDelete.DisplayName;
                    assignment.OtherCongregationName = GetCongregationNameForAssignment(personToDelete.CongregationID, null);
                }
            }

            // Logged before Delete runs, so the record captures the speaker as it was before
            // deletion.
            DiagnosticLogger.RecordObjectChange(this, personToDelete, true, false, false);

            personToDelete.Delete(utcNowTicks);
            DiagnosticLogHelper.RecordFieldChange(personToDelete, nameof(Person.Deleted));

            FlagState15 = true;

            ScheduleLogWrite();

            // Three notifications are raised because assignments and both speaker views may have
            // changed.
            RaisePropertyChanged(nameof(AssignmentsList));
            RaisePropertyChanged(nameof(PublicSpeakers));
            RaisePropertyChanged(nameof(PublicSpeakersList));
        }
    }

    /// <summary>
    /// Re-stamps every speaker with one shared tick value. The loop runs over a ToList copy, so
    /// handlers fired by the Timestamp setter cannot break the enumeration.
    /// </summary>
    public void TouchSpeakerTimestamps()
    {
        DataTimestamps.PublicSpeakersTimestamp = HelperMethods.GetTimestampUtcNow;

        foreach (var person in PublicSpeakers.ToList())
        {
            person.Timestamp = DataTimestamps.PublicSpeakersTimestamp;
        }
    }

    /// <summary>
    /// Empties the speaker collection. The collection timestamp is set to -1 for a new individual
    /// file and to 0 otherwise, never to a real tick value.
    /// </summary>
    public void ResetSpeakers(bool isNewIndividualFile)
    {
        using IDisposable _opClear = DiagnosticLogHelper.BeginOperation(OperationCategory.Bulk, null);
        PublicSpeakers.Clear();
        if (isNewIndividualFile)
            DataTimestamps.PublicSpeakersTimestamp = -1;
        else
            DataTimestamps.PublicSpeakersTimestamp = 0;

        FlagState15 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Looks up a name in three steps. First it tries the speaker list by ID and congregation ID
    /// together, then the persons list by ID alone, then the assignment's VisitingSpeakerName. When
    /// none of them matches, it returns an empty string. orBTlksBrnTlks only selects the format
    /// passed to GetPersonDisplayName.
    /// </summary>
    public string GetSpeakerDisplayName(int publicSpeakerCongregationPersonID, string publicSpeakerCongregationID, NameFormat orBTlksBrnTlks, Assignment assgn)
    {
        var person = PublicSpeakersList.FirstOrDefault(speaker => speaker.ID == publicSpeakerCongregationPersonID && speaker.CongregationID == publicSpeakerCongregationID);
        if (person is not null)
        {
            return HelperMethods.GetPersonDisplayName(person, orBTlksBrnTlks);
        }

        Person thisPerson;
        // If nothing else, then search Persons List
        thisPerson = PersonsListHere.FirstOrDefault(a => a.ID == publicSpeakerCongregationPersonID);
        if (thisPerson is not null)
        {
            return HelperMethods.GetPersonDisplayName(thisPerson, orBTlksBrnTlks);
        }

        // Look one more time for VisitingSpeaker name in the assignment itself, if it exists
        if (assgn is not null && !string.IsNullOrWhiteSpace(assgn.VisitingSpeakerName))
        {
            return assgn.VisitingSpeakerName;
        }

        return string.Empty;
    }

    /// <summary>
    /// Unlike GetSpeakerDisplayName, this matches speakers by ID only and skips the persons list.
    /// </summary>
    public string GetSpeakerLastName(int publicSpeakerCongregationPersonID, Assignment assgn)
    {
        var person = PublicSpeakersList.FirstOrDefault(speaker => speaker.ID == publicSpeakerCongregationPersonID);
        if (person is not null)
        {
            return person.LastName;
        }

        // Look one more time for VisitingSpeaker name in the assignment itself, if it exists
        if (assgn is not null && !string.IsNullOrWhiteSpace(assgn.VisitingSpeakerName))
        {
            // Takes the last space-separated word, so a two-word visiting name "X Y" yields "Y",
            // and a name ending in a space yields an empty string. Split always returns at least
            // one element, so the null fallback never applies.
            var person_last_name = assgn.VisitingSpeakerName.Split(' ').LastOrDefault();
            return person_last_name ?? string.Empty;
        }

        // All options have been exhausted
        return string.Empty;
    }

    /// <summary>
    /// Builds one line for the full name, then optional mobile and home phone lines, each ended
    /// with a newline, then the email with no newline after it. An unknown ID returns an empty
    /// string.
    /// </summary>
    public string GetSpeakerContactDetails(int publicSpeakerCongregationPersonID)
    {
        string submitterTalkInfoText = string.Empty;

        var person = PublicSpeakersList.FirstOrDefault(speaker => speaker.ID == publicSpeakerCongregationPersonID);
        if (person is not null)
        {
            // When no email is present, the text ends with a newline; the TrimEnd below strips
            // both carriage return and line feed characters so the text never ends blank.
            submitterTalkInfoText = person.FullName + Environment.NewLine;
            if (!string.IsNullOrWhiteSpace(person.PhoneMobile))
            {
                submitterTalkInfoText += $"{ProgramUI.MobilePhoneAbbreviation}: {person.PhoneMobile}{Environment.NewLine}";
            }
            if (!string.IsNullOrWhiteSpace(person.PhoneHome))
            {
                submitterTalkInfoText += $"{ProgramUI.HomePhoneAbbreviation}: {person.PhoneHome}{Environment.NewLine}";
            }
            if (!string.IsNullOrWhiteSpace(person.Email))
            {
                submitterTalkInfoText += $"{person.Email}";
            }
        }

        // Remove trailing newlines at the end, if any
        return submitterTalkInfoText.TrimEnd('\r', '\n');
    }

    /// <summary>
    /// Falls back from the speaker list to the persons list, matching by ID only, and returns an
    /// empty string when neither holds the ID.
    /// </summary>
    public string GetSpeakerEmail(int publicSpeakerCongregationPersonID)
    {
        // Check the PublicSpeakersList first (which is the main source of info)
        Person person = PublicSpeakersList.FirstOrDefault(speaker => speaker.ID == publicSpeakerCongregationPersonID);
        if (person is not null)
        {
            return person.Email;
        }

        // If nothing else, then search Persons List
        var thisPerson = PersonsListHere.FirstOrDefault(a => a.ID == publicSpeakerCongregationPersonID);
        if (thisPerson is not null)
        {
            return thisPerson.Email;
        }

        return string.Empty;
    }

    public bool IsSpeakerRecentlyActive(Person person)
    {
        // The window begins at midnight six days ago. If today is the 10th, assignments dated from
        // the 4th onward count. Assignments and requests hold no notification time, and requests
        // name no requested person, so only the assignment dates are checked.
        var startDate = DateTime.Now.AddDays(-6).Date;

        // Check for normal meeting assignments
        return AssignmentsList.Any(a => a.UserID == person.ID && a.PublicSpeakerCongregationID == person.CongregationID &&
                a.Date >= startDate);
    }
    #region Public Speaker Requests

    /// <summary>
    /// Both accessors read and write IsValid directly.
    /// </summary>
    internal bool GetPendingFlag() => IsValid; private void SetPendingFlag(bool value) => IsValid = value;

    // Crucial Field that can be bound in XAML
    public ObservableCollection<PublicSpeakerRequestItem> PublicSpeakerRequests1 => publicSpeakerRequestFileStore;

    /// <summary>
    /// Replaces the contents of PublicSpeakerRequests1 with the files read from the data folder.
    /// The read happens before Clear, so if loading throws, the old items stay in place. Each
    /// loaded item gets OnRequestFileChanged attached. Any exception becomes a false result
    /// carrying the full exception text.
    /// </summary>
    public (bool Success, string Msg) LoadPublicSpeakerRequestFiles(bool testing)
    {
        try
        {
            // Read data from the text file
            var data = DataService.LoadPublicSpeakerRequests(ProgramConstants.MY_DATA_FOLDER, testing);

            // Populate PublicSpeakerRequests1 with the read data
            PublicSpeakerRequests1.Clear(); // Ensure no duplicates

            foreach (var item in data)
            {
                // The handler is attached before Add, so the item reports edits from the moment it
                // enters the collection.
                item.PropertyChanged += OnRequestFileChanged;
                PublicSpeakerRequests1.Add(item);
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            var exMessage = ex.ToString();
            return (false, $"Read Public Speaker Rqst list -> {exMessage}");
        }
    }

    public void AddPublicSpeakerRequestFile(PublicSpeakerRequestItem newPubSpkReq)
    {
        // Dispatcher.Invoke runs the Add on the UI thread and blocks the caller until it finishes,
        // so the collection bound in XAML is only changed on that thread.
        Application.Current.Dispatcher.Invoke(() =>
        {
            PublicSpeakerRequests1.Add(newPubSpkReq);
        });
    }

    public void RemovePublicSpeakerRequestFile(PublicSpeakerRequestItem item)
    {
        // Remove the item from the collection based on matching UniqueID
        Application.Current.Dispatcher.Invoke(() =>
        {
            // Collection Remove drops the first element equal to item by its Equals method; an
            // item that is not present leaves the collection unchanged and raises nothing.
            PublicSpeakerRequests1.Remove(item);
        });
    }

    /// <summary>
    /// Unlike MarkRequestsDirty, this sets IsDirty and FlagState50 instead of FlagState16.
    /// </summary>
    public void MarkRequestsChanged()
    {
        IsDirty = true;
        FlagState50 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Any property change on a request file marks the data dirty and schedules a log write; no
    /// timestamp or sync is touched.
    /// </summary>
    private void OnRequestFileChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        IsDirty = true;
        ScheduleLogWrite();
    }
    #endregion Public Speaker Requests

    public ObservableCollection<PublicSpeakerRequest> PublicSpeakerRequests
    {
        get => publicSpeakerRequestStore;
        // Notification fires only when a different collection instance is assigned. Handlers are
        // not attached to the items of an assigned collection here.
        set
        {
            if (publicSpeakerRequestStore != value)
            {
                publicSpeakerRequestStore = value;
                RaisePropertyChanged(nameof(PublicSpeakerRequests));
            }
        }
    }

    /// <summary>
    /// Builds a new list on every read, so callers can delete through it without changing the
    /// collection they are iterating.
    /// </summary>
    public List<PublicSpeakerRequest> PublicSpeakerRequestsList => PublicSpeakerRequests.Where(a => a.Deleted == false).ToList();

    /// <summary>
    /// Appends requests from the data folder without clearing the collection first. Expired
    /// requests are logged and only flag the collection for a log write. Live ones are remembered,
    /// subscribed to PropertyChangeHandler14 and added on the UI thread.
    /// UpdatePublicSpeakerRequestWarning runs once after the loop. Failures are written to the
    /// diagnostic log with a checkpoint and returned as false with the exception text.
    /// </summary>
    public (bool Success, string Msg) LoadPublicSpeakerRequests(bool testing)
    {
        try
        {
            List<PublicSpeakerRequest> publicRequestsMain;

            publicRequestsMain = DataService.LoadSpeakerRequests(ProgramConstants.MY_DATA_FOLDER, testing);

            foreach (var publicSpeakerRequest in publicRequestsMain)
            {
                if (AccessRules.IsValidPastDate(publicSpeakerRequest.ExpiryDate))
                {
                    // Report if the data needs deletion
                    DiagnosticLogger.RecordExpiredObject(this, publicSpeakerRequest);

                    FlagState16 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(publicSpeakerRequest);
                    publicSpeakerRequest.PropertyChanged += PropertyChangeHandler14;

                    Application.Current.Dispatcher.Invoke(() => PublicSpeakerRequests.Add(publicSpeakerRequest));
                }
            }

            UpdatePublicSpeakerRequestWarning();
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, OperationCategory.Cloud,
                () => new
                {
                    Exception = DiagnosticLogHelper.CaptureFailure(ex)
                },
                checkpoint: true);
            var exMessage = ex.ToString();
            return (false, $"RetrievePublicSpeakerRequestDataAndPutInObservableCollection -> {exMessage}");
        }
    }

    /// <summary>
    /// Always appends the request; it never replaces an entry with the same ID. When sendUpdateOnly
    /// is true, neither the timestamp nor the sync is touched, but the flag, log write, change
    /// record and notifications still run.
    /// </summary>
    public void SavePublicSpeakerRequest(PublicSpeakerRequest publicSpeakerReq, bool sendUpdateOnly)
    {
        using IDisposable _opEdit = DiagnosticLogHelper.BeginOperation(OperationCategory.Crud, () => new { Model = nameof(PublicSpeakerRequest), ID = Convert.ToString(publicSpeakerReq.ID) ?? "" });
        DiagnosticLogHelper.RememberRecord(publicSpeakerReq);
        publicSpeakerReq.PropertyChanged += PropertyChangeHandler14;

        Application.Current.Dispatcher.Invoke(() => PublicSpeakerRequests.Add(publicSpeakerReq));

        // If this method call was not related to updating a submitter's data, then
        // 1) Update cloud timestamp; 2) Sync cloud data
        if (sendUpdateOnly == false)
        {
            DataTimestamps.PublicSpeakerRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
            publicSpeakerReq.Timestamp = DataTimestamps.PublicSpeakerRequestsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }
        }

        FlagState16 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, publicSpeakerReq, publicSpeakerReq.Deleted, sendUpdateOnly, false);

        RaisePropertyChanged(nameof(PublicSpeakerRequests));
        RaisePropertyChanged(nameof(PublicSpeakerRequestsList));
        UpdatePublicSpeakerRequestWarning();
    }

    /// <summary>
    /// Looks up the ID in the whole collection, including requests already deleted, so deleting an
    /// already deleted request stamps and deletes it again. An unknown ID does nothing.
    /// </summary>
    public void DeletePublicSpeakerRequest(int publicSpeakerRequestID)
    {
        using IDisposable _opDelete = DiagnosticLogHelper.BeginOperation(OperationCategory.Crud, null);
        // Find the request and delete it
        var personToDelete = PublicSpeakerRequests.FirstOrDefault(a => a.ID == publicSpeakerRequestID);
        if (personToDelete is not null)
        {
            var utcNowTicks = HelperMethods.GetTimestampUtcNow;

            DataTimestamps.PublicSpeakerRequestsTimestamp = utcNowTicks;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            // Logged before Delete, so the record holds the pre-deletion state. The field name
            // recorded afterwards is the string "Deleted".
            DiagnosticLogger.RecordObjectChange(this, personToDelete, true, false, false);

            personToDelete.Delete(utcNowTicks);
            DiagnosticLogHelper.RecordFieldChange(personToDelete, nameof(Person.Deleted));

            FlagState16 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(PublicSpeakerRequests));
            RaisePropertyChanged(nameof(PublicSpeakerRequestsList));
            UpdatePublicSpeakerRequestWarning();
        }
    }

    internal void MarkRequestsDirty()
    {
        FlagState16 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Same shared-stamp pattern as TouchSpeakerTimestamps, applied to every request including
    /// deleted ones.
    /// </summary>
    public void TouchRequestTimestamps()
    {
        DataTimestamps.PublicSpeakerRequestsTimestamp = HelperMethods.GetTimestampUtcNow;

        foreach (var person in PublicSpeakerRequests.ToList())
        {
            person.Timestamp = DataTimestamps.PublicSpeakerRequestsTimestamp;
        }
    }

    public void DeleteCompletedRequests()
    {
        using IDisposable _opClear = DiagnosticLogHelper.BeginOperation(OperationCategory.Bulk, null);
        // Deletes each request for which IsRequestFromOtherCongregation is true.
        // PublicSpeakerRequestsList is a fresh copy, so each DeletePublicSpeakerRequest call does
        // not disturb the iteration. Each deletion also stamps, syncs and notifies on its own.
        foreach (PublicSpeakerRequest request in PublicSpeakerRequestsList.Where(IsRequestFromOtherCongregation))
        {
            this.DeletePublicSpeakerRequest(request.ID);
        }

        FlagState16 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Empties the requests and sets the collection timestamp to -1 when testing, otherwise to 0.
    /// </summary>
    public void ResetPublicSpeakerRequests(bool testing)
    {
        using IDisposable _opClear = DiagnosticLogHelper.BeginOperation(OperationCategory.Bulk, null);
        PublicSpeakerRequests.Clear();
        if (testing)
            DataTimestamps.PublicSpeakerRequestsTimestamp = -1;
        else
            DataTimestamps.PublicSpeakerRequestsTimestamp = 0;

        FlagState16 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Draws IDs the same way as GenerateSpeakerId but rejects any ID used in either request
    /// collection, so an ID is unique across both.
    /// </summary>
    public int GenerateRequestId()
    {
        const int MaxAttempts = 10000;

        for (int attempt = 0; attempt < MaxAttempts; attempt++)
        {
            int id = RandomSource.Next(100_000_000, 1_000_000_000);
            // Check if the ID already exists in the collection
            if (!PublicSpeakerRequests.Any(a => a.ID == id)
                && !PublicSpeakerRequests1.Any(a => a.ID == id))
                return id; // Found a unique ID
        }

        throw new InvalidOperationException("Unable to generate a unique ID after maximum attempts.");
    }

    /// <summary>
    /// The parameter is matched against the request ID, and only non-deleted requests are searched.
    /// The result is the request date as a two-digit day, an English month abbreviation and a
    /// two-digit year, then a colon and the requested congregation ID. "~" means no match.
    /// </summary>
    public string GetRequestSummary(int publicSpeakerCongregationPersonID)
    {
        var thisSpec = PublicSpeakerRequestsList.FirstOrDefault(a => a.ID == publicSpeakerCongregationPersonID);
        if (thisSpec is not null)
            return thisSpec.Date.ToString("dd MMM yy", CultureInfo.InvariantCulture) + ": " + thisSpec.RequestedCongregationID;

        return "~";
    }
    #region Meeting Attendance Records

    /// <summary>
    /// Same reference-change rule as PublicSpeakerRequests: assigning the same instance raises
    /// nothing.
    /// </summary>
    public ObservableCollection<MeetingAttendanceRecord> MeetingAttendanceRecords
    {
        get => attendanceRecordStore;
        set
        {
            if (attendanceRecordStore != value)
            {
                attendanceRecordStore = value;
                RaisePropertyChanged(nameof(MeetingAttendanceRecords));  // This notifies the UI
            }
        }
    }

    /// <summary>
    /// Appends records without clearing first. Expired ones are logged and set FlagState10. Live
    /// ones are remembered, subscribed to PropertyChangeHandler16 and added on the UI thread. One
    /// change notification is raised after the loop rather than one per item.
    /// </summary>
    public (bool Success, string Msg) LoadMeetingAttendanceRecords(bool testing)
    {
        try
        {
            // Read data from the text file
            var data = DataService.LoadAttendanceRecords(ProgramConstants.MY_DATA_FOLDER, testing);

            foreach (var item in data)
            {
                if (AccessRules.IsValidPastDate(item.ExpiryDate))
                {
                    // Report if the data needs deletion
                    DiagnosticLogger.RecordExpiredObject(this, item);

                    FlagState10 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(item);
                    item.PropertyChanged += PropertyChangeHandler16;

                    Application.Current.Dispatcher.Invoke(() => MeetingAttendanceRecords.Add(item));
                }
            }

            RaisePropertyChanged(nameof(MeetingAttendanceRecords));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, OperationCategory.Cloud,
                () => new
                {
                    Exception = DiagnosticLogHelper.CaptureFailure(ex)
                },
                checkpoint: true);
            var exMessage = ex.ToString();
            return (false, $"Read Role Assignment records list -> {exMessage}");
        }
    }

    /// <summary>
    /// Appends the record on the UI thread and always logs it as not deleted. sendUpdateOnly true
    /// skips the timestamp stamp and the sync.
    /// </summary>
    public void SaveAttendanceRecord(MeetingAttendanceRecord item, bool sendUpdateOnly)
    {
        using IDisposable _opEdit = DiagnosticLogHelper.BeginOperation(OperationCategory.Crud, () => new { Model = nameof(MeetingAttendanceRecord), ID = Convert.ToString(item.ID) ?? "" });
        DiagnosticLogHelper.RememberRecord(item);
        item.PropertyChanged += PropertyChangeHandler16;
        Application.Current.Dispatcher.Invoke(() =>
        {
            MeetingAttendanceRecords.Add(item);
        });

        // If this method call was not related to updating a submitter's data, then
        // 1) Update cloud timestamp; 2) Sync cloud data
        if (sendUpdateOnly == false)
        {
            DataTimestamps.MeetingAttendanceRecordsTimestamp = HelperMethods.GetTimestampUtcNow;
            item.Timestamp = DataTimestamps.MeetingAttendanceRecordsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }
        }

        DiagnosticLogger.RecordObjectChange(this, item, false, sendUpdateOnly, false);

        FlagState10 = true;
        ScheduleLogWrite();
        RaisePropertyChanged(nameof(MeetingAttendanceRecords));
    }

    /// <summary>
    /// Stamps the collection and the changed record with one tick value on every property change,
    /// syncs if sharing is enabled, and sets the attendance flag in DiagnosticsReport. The cast
    /// throws if sender is not a MeetingAttendanceRecord.
    /// </summary>
    private void OnAttendanceRecordChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        var item = (MeetingAttendanceRecord)sender;

        DataTimestamps.MeetingAttendanceRecordsTimestamp = HelperMethods.GetTimestampUtcNow;
        item.Timestamp = DataTimestamps.MeetingAttendanceRecordsTimestamp;

        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }

        FlagState10 = true;
        ScheduleLogWrite();

        DiagnosticsReport.MeetingAttendanceRecords = true;
    }

    /// <summary>
    /// Gives every attendance record the same fresh timestamp, iterating a copy so handlers cannot
    /// disturb the loop.
    /// </summary>
    public void TouchAttendanceTimestamps()
    {
        DataTimestamps.MeetingAttendanceRecordsTimestamp = HelperMethods.GetTimestampUtcNow;

        foreach (var item in MeetingAttendanceRecords.ToList())
        {
            item.Timestamp = DataTimestamps.MeetingAttendanceRecordsTimestamp;
        }
    }

    /// <summary>
    /// Empties the records and sets the timestamp to -1 when testing, otherwise to 0.
    /// </summary>
    public void ResetAttendanceRecords(bool testing)
    {
        using IDisposable _opClear = DiagnosticLogHelper.BeginOperation(OperationCategory.Bulk, null);
        MeetingAttendanceRecords.Clear();
        if (testing)
            DataTimestamps.MeetingAttendanceRecordsTimestamp = -1;
        else
            DataTimestamps.MeetingAttendanceRecordsTimestamp = 0;

        FlagState10 = true;
        ScheduleLogWrite();
    }
    #endregion Meeting Attendance Records

    #region Literature Item record

    public ObservableCollection<LiteratureItem> LiteratureItems
    {
        get => literatureItemStore;
        set
        {
            if (literatureItemStore != value)
            {
                literatureItemStore = value;
                RaisePropertyChanged(nameof(LiteratureItems));
            }
        }
    }

    /// <summary>
    /// A new filtered list is built on each read and holds only non-deleted items.
    /// </summary>
    public List<LiteratureItem> LiteratureItemsList => LiteratureItems.Where(a => a.Deleted == false).ToList();

    /// <summary>
    /// Follows the same expiry filter as the other loaders, using FlagState12 and
    /// PropertyChangeHandler18. It raises both the collection and the list notifications once at
    /// the end.
    /// </summary>
    public (bool Success, string Msg) LoadLiteratureItems(bool testing)
    {
        try
        {
            // Read data from the text file
            var data = DataService.LoadLiterature(ProgramConstants.MY_DATA_FOLDER, testing);

            foreach (var item in data)
            {
                if (AccessRules.IsValidPastDate(item.ExpiryDate))
                {
                    // Report if the data needs deletion
                    DiagnosticLogger.RecordExpiredObject(this, item);

                    FlagState12 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(item);
                    item.PropertyChanged += PropertyChangeHandler18;

                    Application.Current.Dispatcher.Invoke(() => LiteratureItems.Add(item));
                }
            }

            RaisePropertyChanged(nameof(LiteratureItems));
            RaisePropertyChanged(nameof(LiteratureItemsList));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, OperationCategory.Cloud,
                () => new
                {
                    Exception = DiagnosticLogHelper.CaptureFailure(ex)
                },
                checkpoint: true);
            var exMessage = ex.ToString();
            return (false, $"Read literature item list -> {exMessage}");
        }
    }
    #endregion Literature Item record
}
