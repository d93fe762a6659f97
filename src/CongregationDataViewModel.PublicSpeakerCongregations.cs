/*
 * Keeps the view model's visiting-speaker congregations and public speakers: it loads them from
 * the data folder, adds, soft-deletes and restamps them, and builds the sorted and filtered lists
 * the UI binds to. Two observable collections hold the records, and every list property rebuilds
 * itself from them on each read, so each method that changes data raises change notifications for
 * the lists that depend on it. Local changes write a fresh time into DataTimestamps, call
 * ScheduleSync when congregation sharing is on, and mark records for the app when it is enabled.
 * Reset loads skip those steps. Every change path ends by setting FlagState14 or FlagState15 and
 * calling ScheduleLogWrite. Adds to the collections go through the WPF dispatcher.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using MicroMvvm;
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
using static NWS_Desktop.Helpers.DiagnosticLogHelper;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region User Defined Methods

    /// <summary>
    /// Maps SelectedCircuitIndex into CircuitsListWithAll. An index outside the list, such as -1
    /// when nothing is selected or 5 in a three-item list, yields "-1", which
    /// PublicSpeakerCongregationsFiltered treats as no circuit filter. The bounds check is what
    /// lets ElementAtOrDefault be trusted to find an element.
    /// </summary>
    public string SelectedCircuitID
    {
        get
        {
            if (SelectedCircuitIndex < 0 || SelectedCircuitIndex >= CircuitsListWithAll.Count)
            {
                return "-1";
            }
            return CircuitsListWithAll.ElementAtOrDefault(SelectedCircuitIndex)!.ID;
        }
    }

    /// <summary>
    /// Returns an empty string rather than null when no circuit in CircuitsListWithNone has the
    /// given ID.
    /// </summary>
    public string GetCircuitName(string id)
    {
        return CircuitsListWithNone.FirstOrDefault(a => a.ID == id)?.Name ?? string.Empty;
    }

    #endregion


    #region Public Speaker Congregations

    public ObservableCollection<PublicSpeakerCongregation> PublicSpeakerCongregations
    {
        get { return publicSpeakerCongregations; }
        // The comparison is by reference, so assigning the same collection instance raises
        // nothing. Replacing the collection notifies the four derived lists that are built from
        // it.
        set
        {
            if (publicSpeakerCongregations != value)
            {
                publicSpeakerCongregations = value;
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsList));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithAll));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithAllNoSelf));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithSelf));
            }
        }
    }

    /// <summary>
    /// Leaves out soft-deleted records and sorts by Name. Each read builds a new list, so callers
    /// get a snapshot that later changes do not update.
    /// </summary>
    public List<PublicSpeakerCongregation> PublicSpeakerCongregationsList
    {
        get
        {
            return PublicSpeakerCongregations.Where(a => !a.Deleted).OrderBy(a => a.Name).ToList();
        }
    }

    public List<PublicSpeakerCongregation> PublicSpeakerCongregationsWithAll
    {
        get
        {
            // The second Prepend goes in front of the first. For a list [B, C] the result is
            // ["All" with ID "-1", own congregation, B, C]. The own-congregation entry is a new
            // object holding only ID and Name copied from Congregation.
            var prependList = PublicSpeakerCongregationsList.Prepend(new PublicSpeakerCongregation { ID = Congregation.ID, Name = Congregation.Name });
            return prependList.Prepend(new PublicSpeakerCongregation { ID = "-1", Name = ProgramUI.All }).ToList();
        }
    }

    public List<PublicSpeakerCongregation> PublicSpeakerCongregationsWithAllNoSelf
    {
        get
        {
            // The same as PublicSpeakerCongregationsWithAll without the own-congregation entry:
            // [All, B, C].
            return PublicSpeakerCongregationsList.Prepend(new PublicSpeakerCongregation { ID = "-1", Name = ProgramUI.All }).ToList();
        }
    }

    public List<PublicSpeakerCongregation> PublicSpeakerCongregationsWithSelf
    {
        get
        {
            // Adds an own-congregation entry made by HelperMethods.CreatePublicSpeakerCongregation
            // and then sorts by chained keys. The first two keys are descending, so the higher
            // value of IsSameCongregation, then of IsSameCircuit, comes first. The next keys are
            // ascending: IsSpeakerInCircuit, IsCircuitDisabled and the circuit name, with Name
            // breaking the last ties.
            return PublicSpeakerCongregationsList.Prepend(HelperMethods.CreatePublicSpeakerCongregation(this)).
                OrderByDescending(a => IsSameCongregation(a)).
                ThenByDescending(a => IsSameCircuit(a)).
                ThenBy(a => DelegateCache.Instance.IsSpeakerInCircuit(a)).
                ThenBy(a => IsCircuitDisabled(a)).
                ThenBy(a => GetCircuitName(a)).
                ThenBy(a => a.Name).ToList();
        }
    }

    public List<PublicSpeakerCongregation> PublicSpeakerCongregationsNoAllNoSelf
    {
        get
        {
            // Returns a fresh copy of the non-deleted list with no extra entries, so callers may
            // change it freely.
            return PublicSpeakerCongregationsList.ToList();
        }
    }

    public List<PublicSpeakerCongregation> PublicSpeakerCongregationsFiltered
    {
        get
        {
            // Starts from PublicSpeakerCongregationsWithSelf, so the own-congregation entry can
            // appear. An entry must match the selected circuit unless SelectedCircuitID is "-1". A
            // blank search lets every entry that passed the circuit test through. Otherwise the
            // match is a case-insensitive substring test on DisplayName or FullName, done by
            // upper-casing both sides. For example, "smi" matches "John Smith" because "JOHN
            // SMITH" contains "SMI". SelectedCircuitID is recomputed for each element.
            return PublicSpeakerCongregationsWithSelf.Where(a => a != null
                && (a.CircuitID == SelectedCircuitID || SelectedCircuitID == "-1")
                && (string.IsNullOrWhiteSpace(PublicSpeakerSearchText)
                || PersonsList.Any(i => i.CongregationID == Congregation.ID && i.UseForPublicTalksAway
                    && (i.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())
                    || i.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())))
                || PublicSpeakersList.Any(i => i.CongregationID == a.ID
                    && (i.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())
                    || i.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()))))).ToList();
        }
    }

    /// <summary>
    /// Returns (true, "") when every record was handled. On any exception it logs the failure and
    /// returns false with the exception text. Records added before the failure stay in the
    /// collection.
    /// </summary>
    public (bool, string) LoadCongregations(bool reset)
    {
        try
        {
            var loadedPublicSpeakerCongregations = DataService.LoadSpeakerCongregations(ProgramConstants.MY_DATA_FOLDER, reset);
            foreach (var publicSpeakerCongregation in loadedPublicSpeakerCongregations)
            {
                if (AccessRules.IsValidPastDate(publicSpeakerCongregation.ExpiryDate))
                {
                    // Congregation data has expired, so we clear it out and sync to other devices.
                    DiagnosticLogger.RecordExpiredObject(this, publicSpeakerCongregation);
                    // A skipped record is not added, but it still sets FlagState14 and schedules a
                    // log write, like every other congregation change.
                    FlagState14 = true;
                    ScheduleLogWrite();
                    continue;
                }
                DiagnosticLogHelper.RememberRecord(publicSpeakerCongregation);
                // The handler is attached before the record joins the collection, so edits made
                // through the UI reach it.
                publicSpeakerCongregation.PropertyChanged += PropertyChangeHandler12;
                // Invoke runs the add synchronously on the UI thread, which WPF needs for a
                // collection bound to controls. The loop waits for each add to finish.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    PublicSpeakerCongregations.Add(publicSpeakerCongregation);
                });
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(LogEventKind.Failed, "Loading public speaker congregations threw exception", () => new
            {
                Exception = ex?.ToString()
            }, true);
            return (false, "Loading public speaker congregations threw exception: " + ex?.ToString());
        }
    }

    /// <summary>
    /// Appends the record without checking for an existing ID. Callers must pass a record that is
    /// not already in the collection, for example one whose ID came from
    /// CreateUniqueCongregationId.
    /// </summary>
    public void SaveCongregation(PublicSpeakerCongregation publicSpeakerCongregation, bool reset)
    {
        // The lambda delays building the logged snapshot until the operation scope needs it. The
        // scope is disposed when the using block ends.
        using (BeginOperation("MainWindow.AddPublicSpeakerCongregation()", () => new
        {
            Reset = reset,
            Deleted = publicSpeakerCongregation.Deleted,
            Congregation = new
            {
                publicSpeakerCongregation.ID,
                publicSpeakerCongregation.Name,
                publicSpeakerCongregation.ExpiryDate,
                publicSpeakerCongregation.Timestamp,
                publicSpeakerCongregation.SendToApp,
                publicSpeakerCongregation.CircuitID,
                publicSpeakerCongregation.CircuitName,
                publicSpeakerCongregation.Notes,
                publicSpeakerCongregation.WeekendMeetingDay,
                publicSpeakerCongregation.WeekendMeetingTime,
                publicSpeakerCongregation.KingdomHallAddress,
                publicSpeakerCongregation.WeekendMeetingDayNextYear,
                publicSpeakerCongregation.WeekendMeetingTimeNextYear,
                publicSpeakerCongregation.NextYear
            }
        }))
        {
            DiagnosticLogHelper.RememberRecord(publicSpeakerCongregation);
            publicSpeakerCongregation.PropertyChanged += PropertyChangeHandler12;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                PublicSpeakerCongregations.Add(publicSpeakerCongregation);
            });
            // With reset true the record keeps its loaded Timestamp and SendToApp values, and no
            // sync is scheduled.
            if (!reset)
            {
                DataTimestamps.PublicSpeakerCongregationsTimestamp = HelperMethods.GetTimestampUtcNow;
                // The collection timestamp and the record's Timestamp get the same value, taken
                // once from GetTimestampUtcNow.
                publicSpeakerCongregation.Timestamp = DataTimestamps.PublicSpeakerCongregationsTimestamp;

                // Only sync data to cloud for local data change
                if (Congregation.CongregationSharingEnabled)
                {
                    ScheduleSync();
                }

                if (CongregationApp.AppEnabled)
                {
                    publicSpeakerCongregation.SendToApp = true;
                }
            }
            // Runs whether or not reset is set, so loaded data is also marked for the log write.
            FlagState14 = true;
            ScheduleLogWrite();
            DiagnosticLogger.RecordObjectChange(this, publicSpeakerCongregation, publicSpeakerCongregation.Deleted, reset, false);

            // The list properties are built on every read, so each one has to be notified here for
            // bound views to refresh.
            RaisePropertyChanged(nameof(PublicSpeakerCongregationsList));
            RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithAll));
            RaisePropertyChanged(nameof(PublicSpeakerCongregationsNoAllNoSelf));
            RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithAllNoSelf));
            RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithSelf));
            RaisePropertyChanged(nameof(PublicSpeakerCongregationsFiltered));

        }
    }

    #endregion
    #region Helper Methods

    /// <summary>
    /// Handles a property change on a congregation record. Any property change stamps a new time on
    /// both the collection and the record, and schedules a sync when sharing is on. The sender is
    /// cast without a type check, so only PublicSpeakerCongregation objects may raise this.
    /// </summary>
    private void OnCongregationPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        var pscc = (PublicSpeakerCongregation)sender!;
        DataTimestamps.PublicSpeakerCongregationsTimestamp = HelperMethods.GetTimestampUtcNow;
        pscc.Timestamp = DataTimestamps.PublicSpeakerCongregationsTimestamp;

        // Only sync data to cloud for local data change
        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }

        // Notes edited on the record whose ID equals the own congregation's ID are copied into
        // CongregationSchedule.PublicTalkNotes.
        if(pscc.ID == Congregation.ID && e.PropertyName == nameof(PublicSpeakerCongregation.Notes))
        {
            CongregationSchedule.PublicTalkNotes = pscc.Notes;
        }

        if (CongregationApp.AppEnabled)
        {
            // Only these eight fields mark the record for the app. Other properties, such as
            // CircuitID, still update timestamps and sync but leave SendToApp unchanged.
            if (e.PropertyName == nameof(PublicSpeakerCongregation.Name) ||
                  e.PropertyName == nameof(PublicSpeakerCongregation.CircuitName) ||
                  e.PropertyName == nameof(PublicSpeakerCongregation.KingdomHallAddress) ||
                  e.PropertyName == nameof(PublicSpeakerCongregation.WeekendMeetingDay) ||
                  e.PropertyName == nameof(PublicSpeakerCongregation.WeekendMeetingDayNextYear) ||
                  e.PropertyName == nameof(PublicSpeakerCongregation.WeekendMeetingTime) ||
                  e.PropertyName == nameof(PublicSpeakerCongregation.WeekendMeetingTimeNextYear)
                  || e.PropertyName == nameof(PublicSpeakerCongregation.Notes)
                  )
            {
               pscc.SendToApp = true;
            }
        }

        FlagState14 = true;
        ScheduleLogWrite();
        DiagnosticsReport.PublicSpeakers = true;
    }

    /// <summary>
    /// Sets only FlagState14 and the log write, with no timestamp or sync. It is for callers that
    /// have already handled those steps.
    /// </summary>
    internal void MarkCongregationsChanged()
    {
        FlagState14 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// An unknown ID does nothing. A found record stays in PublicSpeakerCongregations, and the list
    /// properties then leave it out through its Deleted flag.
    /// </summary>
    public void DeleteCongregation(string id)
    {
        using (BeginOperation("MainWindow.DeletePublicSpeakerCongregation()"))
        {
            var publicSpeakerCongregation = PublicSpeakerCongregations.FirstOrDefault(a => a.ID == id);
            if (publicSpeakerCongregation != null)
            {
                long timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.PublicSpeakerCongregationsTimestamp = timestamp;

                // Only sync data to cloud for local data change
                if (Congregation.CongregationSharingEnabled)
                {
                    ScheduleSync();
                }

                // Delete all public speakers with this congregation
                var PublicSpeakers = PublicSpeakersList.Where(a => a.CongregationID == id).ToList();
                // Loops over a copy, so whatever DeleteSpeaker does to the speaker collections
                // cannot disturb the loop.
                foreach (var publicSpeaker in PublicSpeakers.ToList())
                {
                    DeleteSpeaker(publicSpeaker.ID);
                }

                // Logs the change before Delete runs, so the log sees the record as it was. Delete
                // gets the same timestamp that was written to DataTimestamps.
                DiagnosticLogger.RecordObjectChange(this, publicSpeakerCongregation, true, false, false);
                publicSpeakerCongregation.Delete(timestamp);
                DiagnosticLogHelper.RecordFieldChange(publicSpeakerCongregation, nameof(PublicSpeakerCongregation.Deleted));
                FlagState14 = true;
                ScheduleLogWrite();

                RaisePropertyChanged(nameof(PublicSpeakerCongregationsList));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithAll));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsNoAllNoSelf));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithAllNoSelf));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsWithSelf));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsFiltered));
            }
        }
    }

    /// <summary>
    /// Gives every record, deleted ones included, the one new collection timestamp. The loop walks
    /// a copy of the collection.
    /// </summary>
    public void UpdateCongregationTimestamps()
    {
        DataTimestamps.PublicSpeakerCongregationsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var publicSpeakerCongregation in PublicSpeakerCongregations.ToList())
        {
            publicSpeakerCongregation.Timestamp = DataTimestamps.PublicSpeakerCongregationsTimestamp;
        }
    }

    /// <summary>
    /// Removes every record, deleted ones included. The collection timestamp becomes -1 when
    /// setDefaultsToBlank is true and 0 otherwise.
    /// </summary>
    public void ClearCongregations(bool setDefaultsToBlank)
    {
        using (BeginOperation("MainWindow.ResetPublicSpeakerCongregations()"))
        {
            PublicSpeakerCongregations.Clear();
            if (setDefaultsToBlank)
            {
                DataTimestamps.PublicSpeakerCongregationsTimestamp = -1;
            }
            else
            {
                DataTimestamps.PublicSpeakerCongregationsTimestamp = 0;
            }
            FlagState14 = true;
            ScheduleLogWrite();
        }
    }

    /// <summary>
    /// Produces a nine-digit ID. Next treats its upper bound as exclusive, so values run from
    /// 100000000 to 999999999. Each candidate is checked against all records, deleted ones too.
    /// After 10000 collisions in a row the method throws InvalidOperationException.
    /// </summary>
    public string CreateUniqueCongregationId()
    {
        // Try 10000 times only
        for (var i = 0; i < 10000; i++)
        {
            var newID = RandomSource.Next(100000000, 1000000000).ToString();
            if (PublicSpeakerCongregations.Any(a => a.ID == newID))
            {
                continue;
            }
            return newID;
        }
        throw new InvalidOperationException("Congregation Id generation reached failure after 10000 iterations.");
    }

    /// <summary>
    /// Tries four sources in order: an entry in PublicSpeakerCongregationsWithSelf whose ID equals
    /// id, then the assignment's OtherCongregationName, then the own name for a local PublicTalk
    /// whose speaker congregation is the own congregation, then, for an AwayPublicTalk, the entry
    /// matching the assignment's PublicSpeakerCongregationID. If none match it returns an empty
    /// string.
    /// </summary>
    public string GetCongregationNameForAssignment(string id, Assignment? assignment = null)
    {
        var congWithId = PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.ID == id);
        if (congWithId != null)
        {
            return congWithId.Name;
        }
        else if (assignment != null && !string.IsNullOrWhiteSpace(assignment.OtherCongregationName))
        {
            return assignment.OtherCongregationName;
        }
        else if (assignment != null)
        {
            if (assignment.Type == AssignmentTypes.PublicTalk && assignment.PublicSpeakerCongregationID == Congregation.ID)
            {
                return Congregation.Name;
            }
            else if (assignment.Type == AssignmentTypes.AwayPublicTalk
                && (congWithId = PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.ID == assignment.PublicSpeakerCongregationID)) != null)
            {
                return congWithId.Name;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns "&lt;day name&gt;: &lt;time&gt;", using day names from
    /// CongregationLanguageCultureInfo and Settings.TimeFormat for the time. The own congregation's
    /// ID reads from Congregation. Any other ID is looked up among non-deleted records only, so a
    /// deleted or unknown ID gives an empty string.
    /// </summary>
    public string GetWeekendMeetingText(string id, bool nextYear)
    {
        var info = string.Empty;
        if (id == Congregation.ID)
        {
            if (nextYear)
            {
                info = $"{CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(Congregation.WeekendMeetingDayNextYear)}: {Congregation.WeekendMeetingTimeNextYear.ToString(Settings.TimeFormat)}";
            }
            else
            {
                info = $"{CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(Congregation.WeekendMeetingDay)}: {Congregation.WeekendMeetingTime.ToString(Settings.TimeFormat)}";
            }
        }
        else
        {
            var foundWithId = PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == id);
            if (foundWithId != null)
            {
                // DayOfWeek runs from 0 (Sunday) to 6. An out-of-range value, such as 9, is
                // written back to the record as Sunday, so this read can change stored data.
                if (((int)foundWithId.WeekendMeetingDay < 0) || ((int)foundWithId.WeekendMeetingDay > 6))
                {
                    foundWithId.WeekendMeetingDay = DayOfWeek.Sunday;
                }
                if (((int)foundWithId.WeekendMeetingDayNextYear < 0) || ((int)foundWithId.WeekendMeetingDayNextYear > 6))
                {
                    foundWithId.WeekendMeetingDayNextYear = DayOfWeek.Sunday;
                }
                if (nextYear)
                {
                    info = $"{CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(foundWithId.WeekendMeetingDayNextYear)}: {foundWithId.WeekendMeetingTimeNextYear.ToString(Settings.TimeFormat)}";
                }
                else
                {
                    info = $"{CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(foundWithId.WeekendMeetingDay)}: {foundWithId.WeekendMeetingTime.ToString(Settings.TimeFormat)}";
                }
            }
        }
        return info;
    }

    /// <summary>
    /// The same text as GetPublicTalkOutlineText, which holds the one copy of this lookup.
    /// </summary>
    public string GetOutlineDisplayText(DateTime weekOf, Assignment? assignment, bool currentCong, bool displayOutlineUpdateDate)
        => GetPublicTalkOutlineText(weekOf, assignment, currentCong, displayOutlineUpdateDate);

    #endregion
    #region Public Speakers

    /// <summary>
    /// A new search text changes both the congregation and speaker filters, so all dependent lists
    /// are notified.
    /// </summary>
    public string PublicSpeakerSearchText
    {
        get { return pendingTextA; }
        set
        {
            if (pendingTextA != value)
            {
                pendingTextA = value;
                RaisePropertyChanged(nameof(PublicSpeakerSearchText));
                RaisePropertyChanged(nameof(PublicSpeakerCongregationsFiltered));
                RaisePropertyChanged(nameof(PublicSpeakersFiltered));
                RaisePropertyChanged(nameof(PublicSpeakersList));
            }
        }
    }

    /// <summary>
    /// Stored in the SelectedSpeaker field. A change notifies only the speaker lists, because the
    /// congregation lists do not depend on the selection.
    /// </summary>
    public PublicSpeakerCongregation? SelectedPublicSpeakerCongregation
    {
        get { return SelectedSpeaker; }
        set
        {
            if (SelectedSpeaker != value)
            {
                SelectedSpeaker = value;
                RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregation));
                RaisePropertyChanged(nameof(PublicSpeakersFiltered));
                RaisePropertyChanged(nameof(PublicSpeakersList));
            }
        }
    }

    public ObservableCollection<Person> PublicSpeakers
    {
        get { return persons; }
        set
        {
            if (persons != value)
            {
                persons = value;
                RaisePropertyChanged(nameof(PublicSpeakers));
            }
        }
    }

    /// <summary>
    /// Hides soft-deleted speakers. When Settings.DisplayLastNameFirstName is true it sorts by
    /// FullName, otherwise by DisplayName.
    /// </summary>
    public List<Person> PublicSpeakersList
    {
        get
        {
            if (Settings.DisplayLastNameFirstName == false)
            {
                return PublicSpeakers.Where(a => !a.Deleted).OrderBy(a => a.DisplayName).ToList();
            }
            else
            {
                return PublicSpeakers.Where(a => !a.Deleted).OrderBy(a => a.FullName).ToList();
            }
        }
    }

    public List<Person> PublicSpeakersFiltered
    {
        get
        {
            // Returns an empty list when no congregation is selected. The own congregation shows
            // AwayPublicSpeakersList rather than entries in PublicSpeakers. Any other congregation
            // shows its non-deleted speakers. Both paths use the same case-insensitive substring
            // search.
            if (SelectedPublicSpeakerCongregation != null)
            {
                if (SelectedPublicSpeakerCongregation.ID == Congregation.ID)
                {
                    return AwayPublicSpeakersList.Where(a => string.IsNullOrWhiteSpace(PublicSpeakerSearchText) ||
                    a.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) ||
                    a.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())).ToList();
                }
                else
                {
                    return PublicSpeakersList.Where(a => a.CongregationID == SelectedPublicSpeakerCongregation.ID &&
                    (string.IsNullOrWhiteSpace(PublicSpeakerSearchText) ||
                    a.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) ||
                    a.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()))).ToList();
                }
            }
            return new List<Person>();
        }
    }

    /// <summary>
    /// Follows the same steps as LoadCongregations, using FlagState15 and PropertyChangeHandler13.
    /// It raises PublicSpeakers once after the loop, and a failure is logged through
    /// CaptureFailure.
    /// </summary>
    public (bool, string) LoadPublicSpeakers(bool reset)
    {
        try
        {
            var loadedPublicSpeakers = DataService.LoadPublicSpeakers(ProgramConstants.MY_DATA_FOLDER, reset);
            foreach (var publicSpeaker in loadedPublicSpeakers)
            {
                if (AccessRules.IsValidPastDate(publicSpeaker.ExpiryDate))
                {
                    // Congregation data has expired, so we clear it out and sync to other devices.
                    DiagnosticLogger.RecordExpiredObject(this, publicSpeaker);
                    FlagState15 = true;
                    ScheduleLogWrite();
                    continue;
                }

                // Loaded speakers always start unselected, whatever IsSelected the stored record
                // had.
                publicSpeaker.IsSelected = false;

                DiagnosticLogHelper.RememberRecord(publicSpeaker);
                publicSpeaker.PropertyChanged += PropertyChangeHandler13;
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    PublicSpeakers.Add(publicSpeaker);
                });
            }

            RaisePropertyChanged(nameof(PublicSpeakers));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(LogEventKind.Failed, "Loading public speakers threw exception", () =>
                new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, "Loading public speakers threw exception: " + ex?.ToString());
        }
    }

    /// <summary>
    /// Like SaveCongregation, it appends without checking for a duplicate ID, and with reset true
    /// it leaves timestamps, sync and the app flag alone.
    /// </summary>
    public void SavePublicSpeaker(Person publicSpeaker, bool reset)
    {
        using (BeginOperation("MainWindow.AddPublicSpeaker()", () => new
        {
            Reset = reset,
            Deleted = publicSpeaker.Deleted,
            Public_Speaker = new
            {
                publicSpeaker.ID,
                publicSpeaker.FirstName,
                publicSpeaker.MiddleName,
                publicSpeaker.LastName,
                publicSpeaker.ExpiryDate,
                publicSpeaker.Timestamp,
                publicSpeaker.Privilege,
                publicSpeaker.UseForPublicTalksLocal,
                publicSpeaker.UseForPublicTalksAway,
                publicSpeaker.CongregationID,
                publicSpeaker.PhoneWork,
                publicSpeaker.PhoneHome,
                publicSpeaker.PhoneMobile,
                publicSpeaker.Email,
                publicSpeaker.Address,
                publicSpeaker.Notes,
                publicSpeaker.Gender,
                publicSpeaker.AwayFrequencyPeriod,
                publicSpeaker.AwayFrequencyType,
                publicSpeaker.SendToAppPublicSpeaker
            }
        }))
        {
            DiagnosticLogHelper.RememberRecord(publicSpeaker);
            publicSpeaker.PropertyChanged += PropertyChangeHandler13;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                PublicSpeakers.Add(publicSpeaker);
            });
            if (!reset)
            {
                DataTimestamps.PublicSpeakersTimestamp = HelperMethods.GetTimestampUtcNow;
                publicSpeaker.Timestamp = DataTimestamps.PublicSpeakersTimestamp;

                // Only sync data to cloud for local data change
                if (Congregation.CongregationSharingEnabled)
                {
                    ScheduleSync();
                }

                // A speaker is marked for the app only when the app is enabled and
                // IsSpeakerRecentlyActive accepts the speaker.
                if (CongregationApp.AppEnabled && IsSpeakerRecentlyActive(publicSpeaker))
                {
                    publicSpeaker.SendToAppPublicSpeaker = true;
                }
            }
            FlagState15 = true;
            ScheduleLogWrite();
            DiagnosticLogger.RecordObjectChange(this, publicSpeaker, publicSpeaker.Deleted, reset, false);

            // Only the speaker lists are notified. The congregation lists stay current anyway,
            // because their search filter reads PublicSpeakersList each time it is evaluated.
            RaisePropertyChanged(nameof(PublicSpeakers));
            RaisePropertyChanged(nameof(PublicSpeakersFiltered));
            RaisePropertyChanged(nameof(PublicSpeakersList));
        }
    }

    #endregion
}
