/*
 * Keeps the congregation's local needs, weekend meeting schedules and assignments in observable
 * collections, and answers lookups that join midweek schedules, assignments and local needs. Each
 * data set follows the same cycle: a loader adds the unexpired records from disk, save methods
 * insert or replace records by ID on the UI dispatcher, and a change handler or save stamps
 * timestamps, may schedule a sync and sets a dirty flag before calling ScheduleLogWrite. Deletion
 * is soft: records stay in the collection, and the filtered List properties hide them. Clearing
 * sets the data set's timestamp to -1 or 0, depending on the caller's choice.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Returns the description text for one part of the midweek schedule that matches the date and
    /// language group, or an empty string when no schedule or no branch matches.
    /// </summary>
    public string GetPartDescription(DateTime date, PartTypes partType, int courseID)
    {
        CLMSchedule clmSchedule = CLMSchedulesList.FirstOrDefault(a => a.Date == date && a.LanguageGroupID == courseID);

        if (clmSchedule != null)
        {
            // Assistant parts share the description of their main part, and CBSReader shares the
            // CBS description.
            if (partType == PartTypes.SpiritualGems)
                return clmSchedule.SpiritualGemsDescription;
            else if (partType == PartTypes.BibleReading)
                return clmSchedule.BibleReadingDescription;
            else if (partType == PartTypes.Apply1 || partType == PartTypes.Apply1Assistant)
                return clmSchedule.Apply1Description;
            else if (partType == PartTypes.Apply2 || partType == PartTypes.Apply2Assistant)
                return clmSchedule.Apply2Description;
            else if (partType == PartTypes.Apply3 || partType == PartTypes.Apply3Assistant)
                return clmSchedule.Apply3Description;
            else if (partType == PartTypes.Apply4 || partType == PartTypes.Apply4Assistant)
                return clmSchedule.Apply4Description;
            else if (partType == PartTypes.Living1)
            {
                // A Living type of 1 makes the description come from the linked local need. If
                // that need is missing or soft-deleted (LocalNeedsList excludes deleted ones),
                // control falls through to the final empty-string return rather than using
                // Living1Description.
                if (clmSchedule.Living1Type == 1)
                {
                    LocalNeed localNeed = LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living1LocalNeedsID);
                    if (localNeed != null)
                        return localNeed.Description;
                }
                else
                {
                    return clmSchedule.Living1Description;
                }
            }
            else if (partType == PartTypes.Living2)
            {
                if (clmSchedule.Living2Type == 1)
                {
                    LocalNeed localNeed = LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living2LocalNeedsID);
                    if (localNeed != null)
                        return localNeed.Description;
                }
                else
                {
                    return clmSchedule.Living2Description;
                }
            }
            else if (partType == PartTypes.Living3)
            {
                if (clmSchedule.Living3Type == 1)
                {
                    LocalNeed localNeed = LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living3LocalNeedsID);
                    if (localNeed != null)
                        return localNeed.Description;
                }
                else
                {
                    return clmSchedule.Living3Description;
                }
            }
            else if (partType == PartTypes.CBS || partType == PartTypes.CBSReader)
                return clmSchedule.CBSDescription;
        }

        // Reached when no schedule matches, when the part type has no branch, or when a Living
        // part's local need is not found.
        return string.Empty;
    }

    /// <summary>
    /// Builds the display label for the first assignment matching date, part, school and
    /// LanguageGroupID, and appends the localized online marker for online assignments; returns an
    /// empty string when nothing matches.
    /// </summary>
    public string GetAssignedPersonLabel(DateTime date, PartTypes partType, int courseID, int assistantNumber, NameFormat format, bool partMainTitleMinistry)
    {
        string result = string.Empty;
        // The assistantNumber argument is compared against the assignment's LanguageGroupID, and
        // courseID is compared against School.
        CLMAssignment clmAssignment = CLMAssignmentsList.Where(a => a.Date == date && a.PartType == partType && a.School == courseID && a.LanguageGroupID == assistantNumber).FirstOrDefault();
        if (clmAssignment != null)
        {
            result = GetPersonLabel(clmAssignment.PersonID, format, partMainTitleMinistry);
            if (clmAssignment.Online)
            {
                result += " (" + ProgramUI.Online + ")";
            }
        }
        return result;
    }

    /// <summary>
    /// Same match as GetAssignedPersonLabel, but returns the raw PersonID, with 0 meaning no
    /// assignment found.
    /// </summary>
    public int GetAssignedPersonId(DateTime date, PartTypes partType, int courseID, int assistantNumber)
    {
        CLMAssignment clmAssignment = CLMAssignmentsList.Where(a => a.Date == date && a.PartType == partType && a.School == courseID && a.LanguageGroupID == assistantNumber).FirstOrDefault();
        if (clmAssignment != null)
        {
            return clmAssignment.PersonID;
        }
        return 0;
    }

    public ObservableCollection<LocalNeed> LocalNeeds
    {
        get
        {
            return localNeeds;
        }
        set
        {
            if (localNeeds != value)
            {
                localNeeds = value;
                RaisePropertyChanged(nameof(LocalNeeds));
            }
        }
    }

    /// <summary>
    /// Builds a new list on each access that excludes soft-deleted needs; lookups that should
    /// ignore deleted needs use this list instead of LocalNeeds.
    /// </summary>
    public List<LocalNeed> LocalNeedsList => LocalNeeds.Where(a => a.Deleted == false).ToList();

    /// <summary>
    /// Appends records from the data folder to the existing LocalNeeds without clearing it first,
    /// so calling it twice would add the records twice.
    /// </summary>
    public (bool success, string message) LoadLocalNeeds(bool usingJsonFile)
    {
        try
        {
            List<LocalNeed> _localNeeds = DataService.LoadLocalNeeds(ProgramConstants.MY_DATA_FOLDER, usingJsonFile);
            foreach (LocalNeed localNeed in _localNeeds)
            {
                // When IsValidPastDate returns true the record is not added; it is only logged as
                // expired, and the data set is marked dirty so the next write reflects its
                // removal.
                if (AccessRules.IsValidPastDate(localNeed.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, localNeed);
                    FlagState23 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(localNeed);
                    // The handler is attached before the need enters the collection, so any edit
                    // made after loading reaches PropertyChangeHandler25.
                    localNeed.PropertyChanged += PropertyChangeHandler25;

                    // The collection is changed on the UI dispatcher because it may be bound to
                    // WPF views; Invoke blocks until the add completes, so records keep their file
                    // order.
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        LocalNeeds.Add(localNeed);
                    });
                }
            }
            RaisePropertyChanged(nameof(LocalNeeds));
            RaisePropertyChanged(nameof(LocalNeedsList));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Local needs data load failed", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), checkpoint: true);
            // The message concatenates the whole exception, which includes its type, message and
            // stack trace, not just ex.Message.
            return (false, "Error loading Local Needs data: " + ex);
        }
    }
    /// <summary>
    /// Inserts or replaces a local need by ID. A local edit stamps a new timestamp and may schedule
    /// a sync. A sync-originated save keeps the incoming timestamp and does not trigger another
    /// sync.
    /// </summary>
    public void SaveLocalNeed(LocalNeed localNeed, bool fromSync)
    {
        bool editedFromSync = fromSync;
        LocalNeed need = localNeed;
        using IDisposable operation = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280797690), () => new { fromSync = editedFromSync });
        DiagnosticLogHelper.RememberRecord(need);
        // The handler is attached again even when the same instance is already in the collection,
        // so calling this twice on one object subscribes twice.
        need.PropertyChanged += PropertyChangeHandler25;
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            LocalNeed existing = LocalNeeds.FirstOrDefault(a => a.ID == need.ID);
            // Replacing at the existing index keeps the need's position in bound views; an ID that
            // is not found becomes an append.
            int index = existing != null ? LocalNeeds.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, need);
            if (index != -1)
            {
                LocalNeeds[index] = need;
            }
            else
            {
                LocalNeeds.Add(need);
            }
        });

        if (!editedFromSync)
        {
            // The same value goes to both the data-set timestamp and the record's timestamp, so
            // they always match after a local save.
            DataTimestamps.LocalNeedsTimestamp = HelperMethods.GetTimestampUtcNow;
            need.Timestamp = DataTimestamps.LocalNeedsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }
        }
        FlagState23 = true;
        ScheduleLogWrite();
        // Unlike the weekend save, the need's current Deleted flag is passed on, so saving a
        // deleted need records it as a deletion.
        DiagnosticLogger.RecordObjectChange(this, need, need.Deleted, editedFromSync, false);

        RaisePropertyChanged(nameof(LocalNeeds));
        RaisePropertyChanged(nameof(LocalNeedsList));
    }
    /// <summary>
    /// Any property edit on a loaded need refreshes both timestamps, may schedule a sync, and marks
    /// the need for sending to the app when that feature is on.
    /// </summary>
    private void OnLocalNeedPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        LocalNeed localNeed = (LocalNeed)sender;
        DataTimestamps.LocalNeedsTimestamp = HelperMethods.GetTimestampUtcNow;
        localNeed.Timestamp = DataTimestamps.LocalNeedsTimestamp;

        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }
        if (CongregationApp.AppEnabled)
        {
            localNeed.SendToApp = true;
        }

        RaisePropertyChanged(nameof(LocalNeeds));
        RaisePropertyChanged(nameof(LocalNeedsList));
        FlagState23 = true;
        ScheduleLogWrite();
    }
    internal void MarkLocalNeedsDirty()
    {
        FlagState23 = true;
        ScheduleLogWrite();
    }
    /// <summary>
    /// Soft-deletes a need: it stays in LocalNeeds with its Deleted state set through Delete, and
    /// it drops out of LocalNeedsList. An unknown id does nothing.
    /// </summary>
    public void DeleteLocalNeed(int id)
    {
        using IDisposable operation = DiagnosticLogHelper.BeginOperation("Deleting local need");
        LocalNeed localNeed = LocalNeeds.FirstOrDefault(a => a.ID == id);
        if (localNeed != null)
        {
            // One timestamp value is shared by the data-set stamp and the Delete call, so both
            // carry the same instant.
            long timestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.LocalNeedsTimestamp = timestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }
            if (CongregationApp.AppEnabled)
            {
                localNeed.SendToApp = true;
            }

            // The change is logged as a deletion before Delete runs, while the record still holds
            // its earlier state.
            DiagnosticLogger.RecordObjectChange(this, localNeed, true, false, false);
            localNeed.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(localNeed, nameof(LocalNeed.Deleted));
            FlagState23 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(LocalNeeds));
            RaisePropertyChanged(nameof(LocalNeedsList));
        }
    }
    /// <summary>
    /// Gives every need, including soft-deleted ones, the same fresh timestamp. The loop runs over
    /// a snapshot copy, so changes to the collection during the loop do not break it.
    /// </summary>
    public void StampLocalNeedsTimestamps()
    {
        DataTimestamps.LocalNeedsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (LocalNeed localNeed in LocalNeeds.ToList())
        {
            localNeed.Timestamp = DataTimestamps.LocalNeedsTimestamp;
        }
    }
    /// <summary>
    /// Empties the collection. preventRecreation picks timestamp -1 instead of 0, and the rest of
    /// the program reads these two values as different states.
    /// </summary>
    public void ClearLocalNeeds(bool preventRecreation)
    {
        using IDisposable operation = DiagnosticLogHelper.BeginOperation("Clearing local needs data");
        LocalNeeds.Clear();

        if (preventRecreation)
        {
            DataTimestamps.LocalNeedsTimestamp = -1;
        }
        else
        {
            DataTimestamps.LocalNeedsTimestamp = 0;
        }
        FlagState23 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Picks random nine-digit IDs in the range 100000000 to 999999999 and checks each against
    /// every need, deleted ones included, so a deleted need's ID is never reused. After 10000
    /// collisions in a row it throws.
    /// </summary>
    public int GenerateUniqueLocalNeedId()
    {
        for (int i = 0; i < 10000; i++)
        {
            int newID = RandomSource.Next(100000000, 1000000000);
            if (!LocalNeeds
                .Any(a => a.ID == newID))
            {
                return newID;
            }
        }
        throw new InvalidOperationException("No local need id available after 10000 attempts");
    }

    /// <summary>
    /// Any part type other than Living1 or Living2 falls to the Living3 lookup, so passing a
    /// non-Living part still searches Living3LocalNeedsID.
    /// </summary>
    public LocalNeed FindLocalNeedForPart(CLMSchedule clmSchedule, PartTypes partType)
    {
        if (partType == PartTypes.Living1)
            return LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living1LocalNeedsID);
        else if (partType == PartTypes.Living2)
            return LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living2LocalNeedsID);
        else
            return LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living3LocalNeedsID);
    }
    /// <summary>
    /// Searches Living1, then Living2, then Living3 across all schedules and returns the first hit.
    /// If there is no hit it returns (null, Living1), so callers must check the schedule for null
    /// rather than trust the part type.
    /// </summary>
    public (CLMSchedule clmSchedule, PartTypes partType) FindSchedulePartForNeed(LocalNeed localNeed)
    {
        CLMSchedule clmSchedule = CLMSchedulesList.FirstOrDefault(a => a.Living1LocalNeedsID == localNeed.ID);
        if (clmSchedule != null)
            return (clmSchedule, PartTypes.Living1);

        clmSchedule = CLMSchedulesList.FirstOrDefault(a => a.Living2LocalNeedsID == localNeed.ID);
        if (clmSchedule != null)
            return (clmSchedule, PartTypes.Living2);

        clmSchedule = CLMSchedulesList.FirstOrDefault(a => a.Living3LocalNeedsID == localNeed.ID);
        if (clmSchedule != null)
            return (clmSchedule, PartTypes.Living3);

        return (null, PartTypes.Living1);
    }
    /// <summary>
    /// Falls back to the localized generic "local needs" label when the part has no active linked
    /// need.
    /// </summary>
    public string GetLocalNeedTitle(CLMSchedule clmSchedule, PartTypes partType)
    {
        LocalNeed localNeed = FindLocalNeedForPart(clmSchedule, partType);
        if (localNeed != null)
        {
            return localNeed.Title;
        }
        return CongregationLanguageUI.LocalNeeds;
    }

    /// <summary>
    /// Returns an assignment only when the part is actually linked to an active local need; the
    /// assignment is matched by date, part type and the schedule's language group, not by school.
    /// </summary>
    public CLMAssignment FindAssignmentForPart(CLMSchedule clmSchedule, PartTypes partType)
    {
        if (clmSchedule != null)
        {
            LocalNeed localNeed = FindLocalNeedForPart(clmSchedule, partType);
            if (localNeed != null)
            {
                return CLMAssignmentsList.FirstOrDefault(a => a.Date == clmSchedule.Date && a.PartType == partType && a.LanguageGroupID == clmSchedule.LanguageGroupID);
            }
        }
        return null;
    }

    /// <summary>
    /// Works the other way from FindAssignmentForPart: it finds the schedule part that references
    /// the need, then the assignment on that date, part and language group.
    /// </summary>
    public CLMAssignment FindAssignmentForNeed(LocalNeed localNeed)
    {
        if (localNeed != null)
        {
            (CLMSchedule clmSchedule, PartTypes partType) = FindSchedulePartForNeed(localNeed);
            if (clmSchedule != null)
            {
                return CLMAssignmentsList.FirstOrDefault(a => a.Date == clmSchedule.Date && a.PartType == partType && a.LanguageGroupID == clmSchedule.LanguageGroupID);
            }
        }
        return null;
    }

    /// <summary>
    /// Returns 0 when the schedule is null, the part has no active local need, or no one is
    /// assigned.
    /// </summary>
    public int GetPersonIdForPart(CLMSchedule clmSchedule, PartTypes partType)
    {
        CLMAssignment clmAssignment = FindAssignmentForPart(clmSchedule, partType);
        if (clmAssignment != null)
        {
            return clmAssignment.PersonID;
        }
        return 0;
    }
    public int GetPersonIdForNeed(LocalNeed localNeed)
    {
        CLMAssignment clmAssignment = FindAssignmentForNeed(localNeed);
        if (clmAssignment != null)
        {
            return clmAssignment.PersonID;
        }
        return 0;
    }
    public ObservableCollection<WeekendMeetingSchedule> WeekendMeetingSchedules
    {
        get
        {
            return weekendMeetingSchedules;
        }
        set
        {
            if (weekendMeetingSchedules != value)
            {
                weekendMeetingSchedules = value;
                RaisePropertyChanged(nameof(WeekendMeetingSchedules));
            }
        }
    }
    /// <summary>
    /// Follows the same load pattern as LoadLocalNeeds: expired schedules are logged and mark
    /// FlagState24, the rest are appended on the dispatcher with PropertyChangeHandler26 attached.
    /// </summary>
    public (bool success, string message) LoadWeekendSchedules(bool usingJsonFile)
    {
        try
        {
            List<WeekendMeetingSchedule> weekendSchedules = DataService.LoadWeekendMeetingSchedules(ProgramConstants.MY_DATA_FOLDER, usingJsonFile);
            foreach (WeekendMeetingSchedule weekendSchedule in weekendSchedules)
            {
                if (AccessRules.IsValidPastDate(weekendSchedule.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, weekendSchedule);
                    FlagState24 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(weekendSchedule);
                    weekendSchedule.PropertyChanged += PropertyChangeHandler26;
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        WeekendMeetingSchedules.Add(weekendSchedule);
                    });
                }
            }
            RaisePropertyChanged(nameof(WeekendMeetingSchedules));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Weekend schedule data load failed", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), checkpoint: true);
            return (false, "Error loading Weekend Schedule data: " + ex);
        }
    }
    /// <summary>
    /// Inserts or replaces a weekend schedule by ID on the dispatcher; only non-sync saves stamp
    /// new timestamps and may schedule a sync.
    /// </summary>
    public void SaveWeekendSchedule(WeekendMeetingSchedule weekendSchedule, bool fromSync)
    {
        bool editedFromSync = fromSync;
        WeekendMeetingSchedule weekendMeetingSchedule = weekendSchedule;
        using IDisposable operation = DiagnosticLogHelper.BeginOperation("Saving weekend schedule", () => new { fromSync = editedFromSync });
        DiagnosticLogHelper.RememberRecord(weekendMeetingSchedule);
        weekendMeetingSchedule.PropertyChanged += PropertyChangeHandler26;
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            WeekendMeetingSchedule wms = WeekendMeetingSchedules.FirstOrDefault(a => a.ID == weekendMeetingSchedule.ID);
            int index = wms != null ? WeekendMeetingSchedules.IndexOf(wms) : -1;
            DiagnosticLogHelper.RecordReplacement(wms, weekendMeetingSchedule);
            if (index != -1)
            {
                WeekendMeetingSchedules[index] = weekendMeetingSchedule;
            }
            else
            {
                WeekendMeetingSchedules.Add(weekendMeetingSchedule);
            }
        });

        if (!editedFromSync)
        {
            DataTimestamps.WeekendMeetingSchedulesTimestamp = HelperMethods.GetTimestampUtcNow;

            weekendMeetingSchedule.Timestamp = DataTimestamps.WeekendMeetingSchedulesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }
        }
        FlagState24 = true;
        ScheduleLogWrite();
        // Always recorded as a non-deletion change, whatever state the schedule is in.
        DiagnosticLogger.RecordObjectChange(this, weekendMeetingSchedule, false, editedFromSync, false);

        RaisePropertyChanged(nameof(WeekendMeetingSchedules));
    }
    /// <summary>
    /// Edits refresh the data-set and record timestamps and may schedule a sync. Only schedules
    /// whose date is not older than six days are flagged for the app.
    /// </summary>
    private void OnWeekendSchedulePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        WeekendMeetingSchedule weekendMeetingSchedule = (WeekendMeetingSchedule)sender;
        DataTimestamps.WeekendMeetingSchedulesTimestamp = HelperMethods.GetTimestampUtcNow;

        weekendMeetingSchedule.Timestamp = DataTimestamps.WeekendMeetingSchedulesTimestamp;

        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }
        if (CongregationApp.AppEnabled)
        {
            // The cutoff keeps the current time of day, while schedule dates are at midnight.
            // Example: at 09:00 on the 11th the cutoff is 09:00 on the 5th, so a schedule dated
            // the 6th is flagged and one dated the 5th is not.
            if (weekendMeetingSchedule.Date >= DateTime.Now.AddDays(-6))
            {
                weekendMeetingSchedule.SendToApp = true;
            }
        }

        FlagState24 = true;
        ScheduleLogWrite();
    }
    internal void MarkWeekendSchedulesDirty()
    {
        FlagState24 = true;
        ScheduleLogWrite();
    }
    /// <summary>
    /// Restamps every weekend schedule with one shared timestamp, iterating a snapshot copy of the
    /// collection.
    /// </summary>
    public void StampWeekendTimestamps()
    {
        DataTimestamps.WeekendMeetingSchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (WeekendMeetingSchedule weekendMeetingSchedule in WeekendMeetingSchedules.ToList())
        {
            weekendMeetingSchedule.Timestamp = DataTimestamps.WeekendMeetingSchedulesTimestamp;
        }
    }
    public void ClearWeekendSchedules(bool preventRecreation)
    {
        using IDisposable operation = DiagnosticLogHelper.BeginOperation("Clearing weekend schedule data");
        WeekendMeetingSchedules.Clear();

        if (preventRecreation)
        {
            DataTimestamps.WeekendMeetingSchedulesTimestamp = -1;
        }
        else
        {
            DataTimestamps.WeekendMeetingSchedulesTimestamp = 0;
        }
        FlagState24 = true;
        ScheduleLogWrite();
    }
    /// <summary>
    /// For each group with a weekend meeting, steps week by week from a Saturday taken about 11
    /// months ago up to 18 months ahead, creating any missing schedule for that date and group.
    /// </summary>
    public void EnsureWeekendSchedulesForGroups()
    {
        foreach (OtherGroup group in LanguageGroupsAll.Where(a => a.HasWeekendMeeting))
        {
            DateTime date = HelperMethods.GetNextWeekday(DateTime.Now.AddMonths(-11), DayOfWeek.Saturday).Date;
            while (date < DateTime.Now.AddMonths(18))
            {
                // Existence is checked by date and group rather than by ID. A group already
                // holding a schedule for that Saturday under another ID gets no new one.
                if (!WeekendMeetingSchedules.Any(wms => wms.Date.Date == date && wms.LanguageGroupID == group.ID))
                {
                    // The ID joins the invariant-culture date and the group ID; for example,
                    // Saturday 6 January 2024 for group 3 gives "20240106-3".
                    WeekendMeetingSchedule weekendMeetingSchedule = new WeekendMeetingSchedule()
                    {
                        ID = date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "-" + group.ID,
                        Date = date.Date,
                        ExpiryDate = date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_WEEKEND_SCHEDULE),
                        LanguageGroupID = group.ID
                    };
                    // Creation goes through the normal save as a local edit, so each new schedule
                    // gets fresh timestamps and may schedule a sync.
                    SaveWeekendSchedule(weekendMeetingSchedule, false);
                }
                // Adding seven days keeps every later date on a Saturday once the start date is
                // one.
                date = date.AddDays(7);
            }
        }
    }
    public ObservableCollection<Assignment> Assignments
    {
        get
        {
            return assignmentItems;
        }
        set
        {
            if (assignmentItems != value)
            {
                assignmentItems = value;
                RaisePropertyChanged(nameof(Assignments));
            }
        }
    }
    /// <summary>
    /// Excludes soft-deleted assignments and builds a new list on each access.
    /// </summary>
    public List<Assignment> AssignmentsList => Assignments.Where(a => !a.Deleted).ToList();
    /// <summary>
    /// Loads assignments with the same expiry filtering, logging and dispatcher-based appending as
    /// the other loaders, using FlagState25 and assignmentChangedHandler.
    /// </summary>
    public (bool success, string message) LoadAssignments2(bool usingJsonFile)
    {
        List<Assignment> _assignments;
        try
        {
            _assignments = DataService.LoadAssignments(ProgramConstants.MY_DATA_FOLDER, usingJsonFile);
            // The loop runs over a copy of the loaded list, so the original list could change
            // without affecting the iteration.
            foreach (Assignment assignment in _assignments.ToList())
            {
                if (AccessRules.IsValidPastDate(assignment.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, assignment);
                    FlagState25 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(assignment);
                    assignment.PropertyChanged += assignmentChangedHandler;

                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        this.Assignments.Add(assignment);
                    });
                }
            }

            RaisePropertyChanged(nameof(Assignments));
            RaisePropertyChanged(nameof(AssignmentsList));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Assignments data load failed", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), checkpoint: true);
            return (false, "Error loading Assignment data: " + ex);
        }
    }
}
