/*
 * Keeps the view model's in-memory collections of away periods, emergency contacts, publisher
 * reports and midweek schedules, and the rules for loading, saving, deleting and timestamping
 * them. Loading reads each record set from DataService, drops records whose expiry date has
 * passed, subscribes a change handler to the rest and adds them on the UI dispatcher. Saves and
 * deletes stamp a shared section timestamp in DataTimestamps, may schedule a sync, set the
 * section's FlagState flag and call ScheduleLogWrite. Deletes only mark records as deleted, so
 * each *List property filters those out. The away-period helpers map an assignment or duty to its
 * meeting date and test it against a person's away ranges.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

#nullable enable

#region Program
public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region Away Periods
    /// <summary>
    /// Takes one UTC timestamp, stores it as the section timestamp and copies it onto every item in
    /// AwayPeriods. The loop runs over a ToList snapshot, so the collection can change during the
    /// loop without breaking enumeration.
    /// </summary>
    public void StampAwayPeriods()
    {
        DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var awayPeriod in AwayPeriods.ToList())
        {
            awayPeriod.Timestamp = DataTimestamps.AwayPeriodsTimestamp;
        }
    }

    /// <summary>
    /// Both modes empty the collection. A true reset leaves the section timestamp at -1, otherwise
    /// at 0, and in both cases the section is flagged and a log write is scheduled.
    /// </summary>
    public void ResetAwayPeriods(bool reset)
    {
        using var scope = DiagnosticLogHelper.BeginOperation("program.view-model.clear-away-periods");
        AwayPeriods.Clear();
        if (reset)
        {
            DataTimestamps.AwayPeriodsTimestamp = -1;
        }
        else
        {
            DataTimestamps.AwayPeriodsTimestamp = 0;
        }

        FlagState18 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Random.Next excludes its upper bound, so candidates are nine-digit numbers from 100000000 to
    /// 999999999. Each one is checked against every item in AwayPeriods, and after 10000 colliding
    /// draws the method throws instead of looping forever.
    /// </summary>
    public int GenerateUniqueAwayPeriodId()
    {
        for (int reps = 0; reps < 10000; reps++)
        {
            var newID = RandomSource.Next(100000000, 1000000000);
            var existingItem = AwayPeriods.Any(a => a.ID == newID);
            if (existingItem == false)
            {
                return newID;
            }
        }

        throw new InvalidOperationException("Unable to generate a unique ID.");
    }

    /// <summary>
    /// The range is inclusive at both ends and only the date part is compared. With a period of 3
    /// to 5 March, a date of 5 March at 21:00 returns true and 6 March returns false.
    /// </summary>
    public bool IsPersonAwayOn(int personID, DateTime date)
    {
        return AwayPeriodsList.Any(x => x.PersonID == personID && date.Date >= x.FromDate.Date && date.Date <= x.ToDate.Date);
    }

    /// <summary>
    /// Two ranges overlap when each starts on or before the day the other ends. Against an existing
    /// 10–15 period, a new 15–20 range overlaps because the two share day 15, while 16–20 does not.
    /// </summary>
    public bool HasAwayPeriodOverlap(int personID, DateTime fromDate, DateTime toDate)
    {
        return AwayPeriodsList.Any(x => x.PersonID == personID && toDate.Date >= x.FromDate.Date && fromDate.Date <= x.ToDate.Date);
    }

    /// <summary>
    /// The arguments are checked in order: midweek assignment, then assignment, then duty, and the
    /// first one with a positive person ID decides the meeting date. The result is the first away
    /// period of that person that covers that date, or null when no input qualifies, the person is
    /// not in PersonsList, or no period matches.
    /// </summary>
    public AwayPeriod? FindAwayPeriodForAssignment(CLMAssignment clmAssignment, Assignment assignment, Duty? duty)
    {
        DateTime meetingDateTime = new DateTime();
        int personID = 0;
        if (clmAssignment != null && clmAssignment.PersonID > 0)
        {
            meetingDateTime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clmAssignment.Date, this, null, clmAssignment.LanguageGroupID);
            personID = clmAssignment.PersonID;
        }
        else if (assignment != null && assignment.UserID > 0)
        {
            // Field service assignments keep their own date. Monday dates are turned into the
            // congregation's midweek meeting date and Saturday dates into the weekend meeting
            // date, and any other day is used as given.
            if (HelperMethods.IsFieldServiceAssignment(assignment.Type))
            {
                meetingDateTime = assignment.Date;
            }
            else if (assignment.Date.DayOfWeek == DayOfWeek.Monday)
            {
                meetingDateTime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(assignment.Date, this, null, assignment.LanguageGroupID);
            }
            else if (assignment.Date.DayOfWeek == DayOfWeek.Saturday)
            {
                PublicSpeakerCongregation? publicSpeakerAtCongregation = null;
                // For an outgoing public talk, the target congregation is looked up so the weekend
                // meeting date is worked out for that congregation. If the ID is blank or not
                // found, null is passed and the home congregation's date is computed.
                if (assignment.Type == AssignmentTypes.AwayPublicTalk && string.IsNullOrWhiteSpace(assignment.OutgoingTalkCongregationID) == false)
                {
                    publicSpeakerAtCongregation = PublicSpeakerCongregationsList.FirstOrDefault(p => p.ID == assignment.OutgoingTalkCongregationID);
                }

                meetingDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, this, null, publicSpeakerAtCongregation, assignment.LanguageGroupID);
            }
            else
            {
                meetingDateTime = assignment.Date;
            }

            personID = assignment.UserID;
        }
        else if (duty != null && duty.AssignTo == AssignToTypes.Person && duty.UserID > 0)
        {
            personID = duty.UserID;
            if (CongregationSchedule.DutiesAssignByPeriod == 0)
            {
                //AwayPeriods are for one week, Duties are for one week, so check for the first "match" found.
                //This could be either midweek or weekend, whichever is found first

                var midweekMeetingDateTime = HelperMethods.GetNextWeekday(duty.Date, Congregation.MidweekMeetingDay);
                // The duty date is tested against both the next midweek and the next weekend
                // meeting day from GetNextWeekday, and the result is returned here without
                // reaching the shared lookup at the end.
                var weekendMeetingDateTime = HelperMethods.GetNextWeekday(duty.Date, Congregation.WeekendMeetingDay);

                // An unknown person gives null even when a matching away period exists for that
                // ID.
                var person = PersonsList.FirstOrDefault(dp => dp.ID == personID);
                if (person == null)
                {
                    return null;
                }

                return AwayPeriodsList.FirstOrDefault(a => a.PersonID == personID && ((midweekMeetingDateTime.Date >= a.FromDate.Date && midweekMeetingDateTime.Date <= a.ToDate.Date) || (weekendMeetingDateTime.Date >= a.FromDate.Date && weekendMeetingDateTime.Date <= a.ToDate.Date)));
            }
            else
            {
                // Period-based duties use the same Monday and Saturday mapping as assignments, but
                // without a language group or a speaker congregation.
                if (duty.Date.DayOfWeek == DayOfWeek.Monday)
                {
                    meetingDateTime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(duty.Date, this, null);
                }
                else if (duty.Date.DayOfWeek == DayOfWeek.Saturday)
                {
                    meetingDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(duty.Date, this, null, null);
                }
                else
                {
                    meetingDateTime = duty.Date;
                }
            }
        }

        // Reached with person ID 0 when none of the three inputs qualified, so the default meeting
        // date is never used in a lookup.
        if (personID <= 0)
        {
            return null;
        }

        var person2 = PersonsList.FirstOrDefault(dp => dp.ID == personID);
        if (person2 == null)
        {
            return null;
        }

        return AwayPeriodsList.FirstOrDefault(a => a.PersonID == personID && meetingDateTime.Date >= a.FromDate.Date && meetingDateTime.Date <= a.ToDate.Date);
    }

    public bool IsAssignmentAway(CLMAssignment? clmAssignment, Assignment? assignment, Duty? duty)
    {
        // Null arguments are passed on with the null-forgiving operator because
        // FindAwayPeriodForAssignment checks each one for null itself.
        AwayPeriod? awayPeriod = FindAwayPeriodForAssignment(clmAssignment!, assignment!, duty);
        return awayPeriod != null;
    }

    /// <summary>
    /// Merges a person's away periods, sorted by start date, into one "not available from … to …"
    /// line per run of overlapping periods. People of this congregation are matched in the
    /// congregation list through MatchesPersonIDOrID, and other people use their own AwayPeriods.
    /// </summary>
    public string BuildAvailabilityText(Person person)
    {
        IOrderedEnumerable<AwayPeriod> awayPeriods;
        if (person.CongregationID == Congregation.ID)
        {
            awayPeriods = AwayPeriodsList.Where(db => person.MatchesPersonIDOrID(db.PersonID)).OrderBy(x => x.FromDate);
        }
        else
        {
            awayPeriods = person.AwayPeriods.OrderBy(x => x.FromDate);
        }

        // Count, First and Last each re-run the sorted query, but they yield the same objects, so
        // the reference comparisons below still work.
        if (awayPeriods.Count() == 0) //Never away
        {
            return ProgramUI.AllDatesAvailable + Environment.NewLine;
        }
        else
        {
            string text = string.Empty;

            DateTime date;
            // max starts at the default DateTime (year 1), so the first period always opens a new
            // line.
            DateTime max = new DateTime();
            foreach (var item in awayPeriods)
            {
                date = item.FromDate;
                // A period opens a new line only if it starts after the latest end seen so far.
                // Example: for 1–10, 5–12 and 20–25, the first opens "from 1 to" with max 10. The
                // second starts on 5, so it only raises max to 12. The third starts on 20, so it
                // closes the first line with 12 and opens "from 20 to". A period that starts
                // exactly on the max day is merged into the current line.
                if (date.Date > max.Date)
                {
                    if (item != awayPeriods.First())
                    {
                        text += max.ToString(Settings.ShortDateFormat) + Environment.NewLine;
                    }

                    max = item.ToDate;
                    text = text + ProgramUI.NotAvailable + " from " + item.FromDate.ToString(Settings.ShortDateFormat) + " to ";
                }
                else
                {
                    if (max.Date < item.ToDate.Date)
                    {
                        max = item.ToDate;
                    }
                }

                // The last item closes the open line with the merged end date.
                if (item == awayPeriods.Last())
                {
                    text += max.ToString(Settings.ShortDateFormat) + Environment.NewLine;
                }
            }

            return text;
        }

    }

    #endregion Away Periods

    #region Emergency Contacts

    /// <summary>
    /// A change event is raised only when a different collection instance is assigned, not when
    /// items are added or removed.
    /// </summary>
    public ObservableCollection<EmergencyContact> EmergencyContacts
    {
        get { return emergencyContacts; }
        set
        {
            if (emergencyContacts != value)
            {
                emergencyContacts = value;
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Builds a new list of the non-deleted contacts on every access, so callers get a snapshot.
    /// </summary>
    public List<EmergencyContact> EmergencyContactsList => EmergencyContacts.Where(a => a.Deleted == false).ToList();

    /// <summary>
    /// Records whose expiry date is in the past are logged and skipped, and the section is flagged
    /// for a log write. The other records are remembered for diagnostics, subscribed to
    /// PropertyChangeHandler21 and added through a synchronous Dispatcher.Invoke so the bound
    /// collection changes on the UI thread. Any exception is logged and returned as the failure
    /// text together with the full exception.
    /// </summary>
    public (bool Success, string ErrorMessageText) LoadEmergencyContacts(bool isMyData)
    {
        try
        {
            List<EmergencyContact> emergencyContacts = DataService.LoadEmergencyContacts(ProgramConstants.MY_DATA_FOLDER, isMyData);

            foreach (var emergencyContact in emergencyContacts)
            {
                if (AccessRules.IsValidPastDate(emergencyContact.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, emergencyContact);
                    FlagState19 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(emergencyContact);
                    emergencyContact.PropertyChanged += PropertyChangeHandler21;
                    System.Windows.Application.Current.Dispatcher.Invoke(() => { EmergencyContacts.Add(emergencyContact); });
                }
            }

            // Both names are raised because EmergencyContactsList is computed from
            // EmergencyContacts.
            RaisePropertyChanged(nameof(EmergencyContacts));
            RaisePropertyChanged(nameof(EmergencyContactsList));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "program.emergency-contact.load-json.failed", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, "ERROR Emergency Contacts: " + ex?.ToString());
        }
    }

    /// <summary>
    /// The record is always added, with no check for an existing ID. With keepTimestamp false, it
    /// gets a fresh section timestamp and a sync is scheduled if sharing is on. It is also marked
    /// SendToApp when the app is enabled, its publisher exists and has not opted out, and either
    /// emergency-contact display setting is on. The flag and log write happen in both modes.
    /// </summary>
    public void SaveEmergencyContact(EmergencyContact newData, bool keepTimestamp)
    {
        using var scope = DiagnosticLogHelper.BeginOperation("program.emergency-contact.set-data", () => $"ID={newData.ID}");
        DiagnosticLogHelper.RememberRecord(newData);
        newData.PropertyChanged += PropertyChangeHandler21;
        System.Windows.Application.Current.Dispatcher.Invoke(() => { EmergencyContacts.Add(newData); });

        if (keepTimestamp == false)
        {
            DataTimestamps.EmergencyContactsTimestamp = HelperMethods.GetTimestampUtcNow;
            newData.Timestamp = DataTimestamps.EmergencyContactsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled)
            {
                var person = PersonsList.FirstOrDefault(a => a.ID == newData.PublisherID);

                if (person != null && person.RemovePersonalInformationFromApp == false)
                {
                    if (CongregationApp.AppShowMyEmergencyContacts || CongregationApp.AppShowPublisherInformationEmergencyContactInformation)
                    {
                        newData.SendToApp = true;
                    }
                }
            }
        }

        FlagState19 = true;
        ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, newData, newData.Deleted, keepTimestamp, false);

        RaisePropertyChanged(nameof(EmergencyContacts));
        RaisePropertyChanged(nameof(EmergencyContactsList));
    }

    /// <summary>
    /// Changes to Timestamp return early. Setting v.Timestamp below raises that same event, so
    /// without this check every edit would stamp itself a second time. Every other property change
    /// re-stamps the contact, may schedule a sync and app delivery under the same rules as a save,
    /// and flags the section.
    /// </summary>
    private void OnEmergencyContactPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        if (e.PropertyName == nameof(EmergencyContact.Timestamp))
        {
            return;
        }

        if (sender is EmergencyContact v)
        {
            DataTimestamps.EmergencyContactsTimestamp = HelperMethods.GetTimestampUtcNow;
            v.Timestamp = DataTimestamps.EmergencyContactsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled)
            {
                var person = PersonsList.FirstOrDefault(a => a.ID == v.PublisherID);

                if (person != null && person.RemovePersonalInformationFromApp == false)
                {
                    if (CongregationApp.AppShowMyEmergencyContacts || CongregationApp.AppShowPublisherInformationEmergencyContactInformation)
                    {
                        v.SendToApp = true;
                    }
                }
            }

            FlagState19 = true;
            ScheduleLogWrite();
            DiagnosticsReport.EmergencyContacts = true;
        }
    }

    /// <summary>
    /// Flags the section and schedules a log write without changing timestamps or scheduling a
    /// sync.
    /// </summary>
    internal void MarkEmergencyContactsDirty()
    {
        FlagState19 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Does nothing when the ID is not found. The search includes contacts already marked deleted.
    /// The change is recorded before Delete is called so the record still shows its state before
    /// deletion, and the item stays in the collection with Deleted set, so it drops out of
    /// EmergencyContactsList.
    /// </summary>
    public void DeleteEmergencyContact(int emergencyContactID)
    {
        using var scope = DiagnosticLogHelper.BeginOperation("program.emergency-contact.remove");
        if (EmergencyContacts.FirstOrDefault(d => d.ID == emergencyContactID) is { } myItem)
        {
            long currentTimestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.EmergencyContactsTimestamp = currentTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled)
            {
                var person = PersonsList.FirstOrDefault(a => a.ID == myItem.PublisherID);

                if (person != null && person.RemovePersonalInformationFromApp == false)
                {
                    if (CongregationApp.AppShowMyEmergencyContacts || CongregationApp.AppShowPublisherInformationEmergencyContactInformation)
                    {
                        myItem.SendToApp = true;
                    }
                }
            }

            DiagnosticLogger.RecordObjectChange(this, myItem, true, false, false);
            myItem.Delete(currentTimestamp);
            DiagnosticLogHelper.RecordFieldChange(myItem, nameof(EmergencyContact.Deleted));
            FlagState19 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(EmergencyContacts));
            RaisePropertyChanged(nameof(EmergencyContactsList));
        }
    }

    /// <summary>
    /// Unlike StampPublisherReports, this stamps every contact, including deleted ones.
    /// </summary>
    public void StampEmergencyContacts()
    {
        DataTimestamps.EmergencyContactsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var item in EmergencyContacts.ToList())
        {
            item.Timestamp = DataTimestamps.EmergencyContactsTimestamp;
        }
    }

    public void ResetEmergencyContacts(bool reset)
    {
        using var scope = DiagnosticLogHelper.BeginOperation("program.emergency-contact.clear");
        EmergencyContacts.Clear();
        if (reset)
        {
            DataTimestamps.EmergencyContactsTimestamp = -1;
        }
        else
        {
            DataTimestamps.EmergencyContactsTimestamp = 0;
        }

        FlagState19 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Same nine-digit random scheme as away-period IDs, checked against all emergency contacts
    /// including deleted ones.
    /// </summary>
    public int GenerateUniqueEmergencyContactId()
    {
        for (int reps = 0; reps < 10000; reps++)
        {
            var newID = RandomSource.Next(100000000, 1000000000);
            var existingItem = EmergencyContacts.Any(a => a.ID == newID);
            if (existingItem == false)
            {
                return newID;
            }
        }

        throw new InvalidOperationException("Unable to generate a unique ID.");
    }
    #endregion Emergency Contacts

    #region Publisher Reports

    /// <summary>
    /// A change event is raised only when a new collection instance is assigned.
    /// AddMissingPublisherReportMonths relies on this when it replaces the collection with a
    /// re-sorted one.
    /// </summary>
    public ObservableCollection<PublisherReport> PublisherReports
    {
        get { return publisherReports; }
        set
        {
            if (publisherReports != value)
            {
                publisherReports = value;
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Builds a new list of the non-deleted reports on every access.
    /// </summary>
    public List<PublisherReport> PublisherReportsList => PublisherReports.Where(a => a.Deleted == false).ToList();

    /// <summary>
    /// Works like the emergency contact load, but also clears IsSelected on each kept report and
    /// records an inventory of the loaded collection for diagnostics.
    /// </summary>
    public (bool Success, string ErrorMessageText) LoadPublisherReports(bool isMyData)
    {
        try
        {
            List<PublisherReport> publisherReports = DataService.LoadPublisherReports(ProgramConstants.MY_DATA_FOLDER, isMyData);

            foreach (var publisherReport in publisherReports)
            {
                if (AccessRules.IsValidPastDate(publisherReport.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, publisherReport);
                    FlagState20 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    publisherReport.IsSelected = false;
                    DiagnosticLogHelper.RememberRecord(publisherReport);
                    publisherReport.PropertyChanged += PropertyChangeHandler22;
                    System.Windows.Application.Current.Dispatcher.Invoke(() => { PublisherReports.Add(publisherReport); });
                }
            }

            RaisePropertyChanged(nameof(PublisherReports));
            RaisePropertyChanged(nameof(PublisherReportsList));
            DiagnosticLogHelper.RecordPublisherReportInventory(PublisherReports, "load-publisher-report-changes");
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "program.publisher-report.load-json.failed", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, "ERROR Publisher Reports: " + ex?.ToString());
        }
    }

    public void SavePublisherReport(PublisherReport newData, bool keepTimestamp)
    {
        using var scope = DiagnosticLogHelper.BeginOperation("program.publisher-report.set-data", () => $"ID={newData.ID}, person={newData.PersonID}");
        // Access is checked only for new edits. With keepTimestamp true the report is added
        // without the check. A denied report is logged as skipped and never added to the
        // collection.
        if (!keepTimestamp && !AccessRules.CanAccessPublisherReport(this, newData))
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, "program.publisher-report.set-data", () => new { setResult = "duplicate_skip" }, false);
            return;
        }

        DiagnosticLogHelper.RememberRecord(newData);
        newData.PropertyChanged += PropertyChangeHandler22;
        System.Windows.Application.Current.Dispatcher.Invoke(() => { PublisherReports.Add(newData); });

        if (keepTimestamp == false)
        {
            DataTimestamps.PublisherReportsTimestamp = HelperMethods.GetTimestampUtcNow;
            newData.Timestamp = DataTimestamps.PublisherReportsTimestamp;

            // A sync needs sharing to be on, publisher report sharing to be allowed, and access to
            // this report.
            if (Congregation.CongregationSharingEnabled && Congregation.DisablePublisherReportsSharing == false && AccessRules.CanAccessPublisherReport(this, newData))
            {
                ScheduleSync();
            }
        }

        FlagState20 = true;
        ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, newData, newData.Deleted, keepTimestamp, false);

        RaisePropertyChanged(nameof(PublisherReports));
        RaisePropertyChanged(nameof(PublisherReportsList));
    }

    public void DeletePublisherReport(long publisherReportID)
    {
        using var scope = DiagnosticLogHelper.BeginOperation("program.publisher-report.remove");
        // Both the lookup and the access check must pass, otherwise nothing happens. The search
        // runs over a ToList snapshot and includes reports already marked deleted.
        if (PublisherReports.ToList().FirstOrDefault(d => d.ID == publisherReportID) is { } myItem && AccessRules.CanAccessPublisherReport(this, myItem))
        {
            long currentTimestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.PublisherReportsTimestamp = currentTimestamp;

            if (Congregation.CongregationSharingEnabled && AccessRules.CanAccessPublisherReport(this, myItem) && Congregation.DisablePublisherReportsSharing == false)
            {
                ScheduleSync();
            }

            // Recorded before Delete, as with emergency contacts, and the report stays in the
            // collection as a deleted entry.
            DiagnosticLogger.RecordObjectChange(this, myItem, true, false, false);
            myItem.Delete(currentTimestamp);
            DiagnosticLogHelper.RecordFieldChange(myItem, nameof(PublisherReport.Deleted));
            FlagState20 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(PublisherReports));
            RaisePropertyChanged(nameof(PublisherReportsList));
        }
    }

    /// <summary>
    /// Only non-deleted reports get the new timestamp. Deleted ones keep the timestamp from their
    /// deletion.
    /// </summary>
    public void StampPublisherReports()
    {
        DataTimestamps.PublisherReportsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var item in PublisherReportsList.ToList())
        {
            item.Timestamp = DataTimestamps.PublisherReportsTimestamp;
        }
    }

    public void ResetPublisherReports(bool reset)
    {
        using var scope = DiagnosticLogHelper.BeginOperation("program.publisher-report.clear");
        PublisherReports.Clear();
        if (reset)
        {
            DataTimestamps.PublisherReportsTimestamp = -1;
        }
        else
        {
            DataTimestamps.PublisherReportsTimestamp = 0;
        }

        FlagState20 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Flags the section like MarkPublisherReportsDirty, and also schedules a sync under the
    /// sharing rules used by saves, without the per-report access check.
    /// </summary>
    internal void MarkPublisherReportsDirtyAndShare()
    {
        FlagState20 = true;
        ScheduleLogWrite();
        if (Congregation.CongregationSharingEnabled && Congregation.DisablePublisherReportsSharing == false)
        {
            ScheduleSync();
        }
    }

    internal void MarkPublisherReportsDirty()
    {
        FlagState20 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Fills in a report for each month in the keep window that has no report yet. Existing reports
    /// are found through their computed ID from GetPublisherReportID, so reports marked deleted
    /// also count as existing. The returned text is empty on every path. The caller must pass a
    /// non-null person.
    /// </summary>
    public string AddMissingPublisherReportMonths(Person? person)
    {
        using var scope = DiagnosticLogHelper.BeginOperation("program.publisher-report.add-missing-for-person");
        string messageText = string.Empty;

        if (AccessRules.CanEditPublisherGroup(UserAccess, person!.FieldServiceGroupID) == false)
        {
            return messageText;
        }

        // The set of existing IDs is read on the UI thread so the collection is not enumerated
        // while it may be changing. Adding each new ID to the set means a month that maps to an ID
        // already chosen is not created twice.
        var existingReportIDs = System.Windows.Application.Current.Dispatcher.Invoke(() => new HashSet<long>(PublisherReports.Select(report => report.ID)));
        List<DateTime> dates = new();

        // Steps one month at a time from the start constant, and includes the end constant if a
        // step lands on it.
        for (DateTime date = ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE; date <= ProgramConstants.PUBLISHER_RECORD_KEEP_END_DATE; date = date.AddMonths(1))
        {
            long id = PublisherReport.GetPublisherReportID(date, person.ID);
            if (existingReportIDs.Contains(id) == false)
            {
                dates.Add(date.Date);
                existingReportIDs.Add(id);
            }
        }

        if (dates.Count == 0)
        {
            return messageText;
        }

        // New reports are saved with keepTimestamp true, so they skip the access check, keep their
        // initial timestamp and schedule no sync. They get an expiry date from the report date and
        // AP from whether the person is an auxiliary pioneer.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            foreach (var date in dates)
            {
                PublisherReport publisherReport = new() { Date = date, ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(date), PersonID = person.ID, AP = person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer };
                SavePublisherReport(publisherReport, true);
            }

            // The sorted copy is a new instance, so the PublisherReports setter raises its change
            // event and bound views reload.
            PublisherReports = PublisherReports.OrderByDescending(x => x.Timestamp).ToObservableCollection();
        });
        return messageText;

    }

    #endregion Publisher Reports

    #region Assignment Schedule

    /// <summary>
    /// A change event is raised only when a different collection instance is assigned.
    /// </summary>
    public ObservableCollection<CLMSchedule> CLMSchedules
    {
        get { return clmSchedules; }
        set
        {
            if (clmSchedules != value)
            {
                clmSchedules = value;
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Builds a new list of the non-deleted schedules on every access.
    /// </summary>
    public List<CLMSchedule> CLMSchedulesList => CLMSchedules.Where(a => a.Deleted == false).ToList();
    #endregion Assignment Schedule
}


#endregion Program
