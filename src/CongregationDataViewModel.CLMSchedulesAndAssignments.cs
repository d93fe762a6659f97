/*
 * Keeps midweek schedules and their part assignments in observable collections and manages
 * loading, adding, editing, deleting and clearing them. The load methods read records through
 * DataService and drop expired ones. Every other record gets a PropertyChanged subscription and is
 * added on the UI dispatcher. Adds, per-item change handlers and deletes write a shared timestamp
 * into DataTimestamps and call ScheduleSync when congregation sharing is on. They also set
 * SendToApp on non-draft items dated within the last six days. These methods and the clear methods
 * set FlagState21 for schedules or FlagState22 for assignments and then call ScheduleLogWrite;
 * deletes mark records through Delete(timestamp) instead of taking them out of the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using Helpers = NWS_Desktop.Helpers;
using Models = NWS_Desktop.Models;
using UI_Objects = NWS_Desktop.UI_Objects;

public sealed partial class CongregationDataViewModel : MicroMvvm.ObservableObject
{
    #region PIC_CLMSchedules

    /// <summary>
    /// Reads the schedules from the data folder, passing fromApp through to DataService. Expired
    /// schedules are logged and are neither subscribed nor added; all others are remembered,
    /// subscribed and added. Returns (true, empty) on success. On any exception it logs the failure
    /// and returns false with a message and the exception text, and schedules added before the
    /// failure stay in CLMSchedules.
    /// </summary>
    public (bool result, string error) LoadCLMSchedules(bool fromApp)
    {
        try
        {
            List<Models.CLMSchedule> clmSchedules = DataService.LoadClmSchedules(UI_Objects.ProgramConstants.MY_DATA_FOLDER, fromApp);

            foreach (Models.CLMSchedule clmSchedule in clmSchedules)
            {
                // Each expired schedule sets FlagState21 and calls ScheduleLogWrite on its own, so
                // a load with several expired items calls it several times.
                if (AccessRules.IsValidPastDate(clmSchedule.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, clmSchedule);
                    FlagState21 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    Helpers.DiagnosticLogHelper.RememberRecord(clmSchedule);
                    // Only schedules that pass the expiry check get this subscription; expired
                    // ones are never watched.
                    clmSchedule.PropertyChanged += PropertyChangeHandler23;

                    // Invoke runs the add synchronously on the WPF UI thread, where a bound
                    // ObservableCollection must be changed. The loop continues only after the add
                    // has finished.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.CLMSchedules.Add(clmSchedule);
                    });
                }
            }

            // Both notifications are raised once after the whole loop, not per item.
            this.RaisePropertyChanged(nameof(CLMSchedules));
            this.RaisePropertyChanged(nameof(CLMSchedulesList));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // The captured failure is wrapped in a FailureResult2 of JObject, while the assignment
            // loader logs it unwrapped.
            Helpers.DiagnosticLogHelper.Write(Helpers.DiagnosticLogHelper.LogEventKind.Failed, "LoadCLMSchedulesJSON exception", () => new FailureResult2<Newtonsoft.Json.Linq.JObject>(Helpers.DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, "Fehler beim Laden der Daten: \n" + ex?.ToString());
        }
    }

    /// <summary>
    /// Appends the schedule as given and subscribes it; no lookup by ID happens here. When fromApp
    /// is true, the timestamp, sync and SendToApp steps are skipped, but the flag, log write,
    /// change record and notifications still run.
    /// </summary>
    public void UpsertSchedule(Models.CLMSchedule clmSchedule, bool fromApp)
    {
        using var diagnosticOperation = Helpers.DiagnosticLogHelper.BeginOperation("AddCLMSchedule");
        Helpers.DiagnosticLogHelper.RememberRecord(clmSchedule);
        clmSchedule.PropertyChanged += PropertyChangeHandler23;

        Application.Current.Dispatcher.Invoke(() =>
        {
            this.CLMSchedules.Add(clmSchedule);
        });

        if (fromApp == false)
        {
            // The same value goes into DataTimestamps and onto the schedule, so the collection and
            // item timestamps agree.
            DataTimestamps.CLMSchedulesTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;
            clmSchedule.Timestamp = DataTimestamps.CLMSchedulesTimestamp;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }

            // A schedule is flagged for the app only when the app is enabled, it has meeting data
            // and it is not a draft.
            if (this.CongregationApp.AppEnabled && clmSchedule.HasMeetingData && clmSchedule.Draft == false)
            {
                // DateTime.Now carries the time of day. If now is day 15 at 10:00, the cutoff is
                // day 9 at 10:00, so a schedule dated day 9 at 00:00 is skipped and one dated day
                // 10 qualifies.
                if (clmSchedule.Date >= DateTime.Now.AddDays(-6))
                {
                    clmSchedule.SendToApp = true;
                }
            }
        }

        // Runs whether or not fromApp is set, so additions coming from the app still set
        // FlagState21.
        FlagState21 = true;
        ScheduleLogWrite();

        // Passes the schedule's current Deleted value as the third argument, not a fixed false.
        DiagnosticLogger.RecordObjectChange(this, clmSchedule, clmSchedule.Deleted, fromApp, false);

        this.RaisePropertyChanged(nameof(CLMSchedules));
        this.RaisePropertyChanged(nameof(CLMSchedulesList));

    }

    /// <summary>
    /// Reacts to any property change on a schedule. It records the field, re-stamps DataTimestamps
    /// and the schedule, requests sync, applies the app rule and sets FlagState21. The cast throws
    /// InvalidCastException if sender is not a CLMSchedule. Unlike the assignment handler, it does
    /// not check Deleted, so changes on deleted schedules are stamped too.
    /// </summary>
    private void OnSchedulePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        Helpers.DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        Models.CLMSchedule clmSchedule = (Models.CLMSchedule)sender;

        // The schedule model holds no per-part person-ID lists (Apply1..4, Living1..3
        // AssignmentPersonIDs), so no schedule property selects a part here and the rebuild below
        // does not run from this handler.
        UI_Objects.Enums.PartTypes partType = UI_Objects.Enums.PartTypes.Unknown;

        if (partType != UI_Objects.Enums.PartTypes.Unknown)
        {
            PublicSpeakerSharing.MidweekScheduleViewModel.UpdateApplyAssignments(this, clmSchedule);
            foreach (var otherAssignmentAssistant in PublicSpeakerSharing.MidweekScheduleViewModel.GetUnassignedAssignments(this, clmSchedule, partType))
            {
                DeleteCLMAssignment(otherAssignmentAssistant.ID);
            }
        }

        // Any property change, whatever its name, moves both timestamps to now.
        DataTimestamps.CLMSchedulesTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;
        clmSchedule.Timestamp = DataTimestamps.CLMSchedulesTimestamp;

        if (this.Congregation.CongregationSharingEnabled)
        {
            this.ScheduleSync();
        }

        if (this.CongregationApp.AppEnabled && clmSchedule.HasMeetingData && clmSchedule.Draft == false)
        {
            if (clmSchedule.Date >= DateTime.Now.AddDays(-6))
            {
                clmSchedule.SendToApp = true;
            }
        }

        FlagState21 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Marks the schedule with the given ID as deleted after stamping, syncing and applying the app
    /// rule. An unknown ID, or a null collection, leaves everything untouched.
    /// </summary>
    public void DeleteSchedule(string iD)
    {
        using var diagnosticOperation = Helpers.DiagnosticLogHelper.BeginOperation("DeleteCLMSchedule");
        // Searches CLMSchedules itself, so a schedule already marked deleted can be found and
        // deleted again.
        Models.CLMSchedule clmSchedule = this.CLMSchedules?.FirstOrDefault(y => y.ID == iD);
        if (clmSchedule != null)
        {

            // One captured value serves both DataTimestamps and the Delete call, so the deletion
            // time equals the collection timestamp.
            long timestampNow = Helpers.HelperMethods.GetTimestampUtcNow;
            DataTimestamps.CLMSchedulesTimestamp = timestampNow;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }

            // SendToApp is set before Delete, under the same meeting-data, draft and six-day rules
            // as an edit.
            if (this.CongregationApp.AppEnabled && clmSchedule.HasMeetingData && clmSchedule.Draft == false)
            {
                if (clmSchedule.Date >= DateTime.Now.AddDays(-6))
                {
                    clmSchedule.SendToApp = true;
                }
            }

            // The change is recorded with true as the third argument before Delete runs.
            DiagnosticLogger.RecordObjectChange(this, clmSchedule, true, false, false);

            // The schedule stays in CLMSchedules; this method never removes it from the
            // collection.
            clmSchedule.Delete(timestampNow);
            Helpers.DiagnosticLogHelper.RecordFieldChange(clmSchedule, nameof(Models.CLMSchedule.Deleted));

            FlagState21 = true;
            ScheduleLogWrite();

            this.RaisePropertyChanged(nameof(CLMSchedules));
            this.RaisePropertyChanged(nameof(CLMSchedulesList));
        }
    }

    /// <summary>
    /// Stamps every schedule, including deleted ones, with one shared now value. It loops over a
    /// ToList copy, so changes to the collection during the loop cannot break the enumeration. No
    /// flag, log write or sync follows.
    /// </summary>
    public void UpdateScheduleTimestamps()
    {
        DataTimestamps.CLMSchedulesTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;

        foreach (var clmSchedule in this.CLMSchedules?.ToList())
        {
            clmSchedule.Timestamp = DataTimestamps.CLMSchedulesTimestamp;
        }
    }

    /// <summary>
    /// Empties CLMSchedules and resets its collection timestamp to one of two markers, then sets
    /// FlagState21.
    /// </summary>
    public void ClearSchedules(bool clearTimestamp)
    {
        using var diagnosticOperation = Helpers.DiagnosticLogHelper.BeginOperation("ClearCLMSchedules");
        this.CLMSchedules.Clear();
        // True stores -1 and false stores 0, so the two kinds of clear leave different values in
        // DataTimestamps.
        if (clearTimestamp)
        {
            DataTimestamps.CLMSchedulesTimestamp = -1;
        }
        else
        {
            DataTimestamps.CLMSchedulesTimestamp = 0;
        }

        FlagState21 = true;
        ScheduleLogWrite();
    }

    #endregion





    #region CLMAssignments

    /// <summary>
    /// Exposes the backing assignment collection; the loaders, upsert and clear change its contents
    /// rather than replacing it.
    /// </summary>
    public ObservableCollection<Models.CLMAssignment> CLMAssignments
    {
        get
        {
            return clmAssignmentStore;
        }
        set
        {
            // Reference comparison: assigning the same instance raises nothing, and the setter
            // never notifies CLMAssignmentsList.
            if (clmAssignmentStore != value)
            {
                clmAssignmentStore = value;
                this.RaisePropertyChanged(nameof(CLMAssignments));
            }
        }
    }

    /// <summary>
    /// Builds a new list on every access, skipping assignments whose Deleted is set; callers hold a
    /// snapshot that later adds or deletes do not update.
    /// </summary>
    public List<Models.CLMAssignment> CLMAssignmentsList => CLMAssignments.Where(a => !a.Deleted).ToList();

    /// <summary>
    /// Works like the schedule loader, but for assignments: expired records set FlagState22 and are
    /// dropped. The others are subscribed to PropertyChangeHandler24 and added on the UI thread,
    /// and on failure it returns false with the exception text.
    /// </summary>
    public (bool result, string error) LoadCLMAssignments(bool fromApp)
    {
        try
        {
            List<Models.CLMAssignment> clmAssignments = DataService.LoadClmAssignments(UI_Objects.ProgramConstants.MY_DATA_FOLDER, fromApp);

            foreach (Models.CLMAssignment clmAssignment in clmAssignments)
            {
                if (AccessRules.IsValidPastDate(clmAssignment.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, clmAssignment);
                    FlagState22 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    Helpers.DiagnosticLogHelper.RememberRecord(clmAssignment);
                    clmAssignment.PropertyChanged += PropertyChangeHandler24;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.CLMAssignments.Add(clmAssignment);
                    });
                }
            }

            this.RaisePropertyChanged(nameof(CLMAssignments));
            this.RaisePropertyChanged(nameof(CLMAssignmentsList));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // Logs the captured failure directly, without the FailureResult2 wrapper used for
            // schedules.
            Helpers.DiagnosticLogHelper.Write(Helpers.DiagnosticLogHelper.LogEventKind.Failed, "LoadCLMAssignmentsJSON exception", () => Helpers.DiagnosticLogHelper.CaptureFailure(ex), true);
            return (false, "Fehler beim Laden der Daten: \n" + ex?.ToString());
        }
    }

    /// <summary>
    /// Appends and subscribes the assignment. When it is not from the app, it stamps, syncs, flags
    /// it and its pair partner for the app, and then rebuilds apply assignments for counselor-type
    /// parts. From the app, only the flag, log write, change record and notifications run.
    /// </summary>
    public void UpsertAssignment(Models.CLMAssignment clmAssignment, bool fromApp)
    {
        using var diagnosticOperation = Helpers.DiagnosticLogHelper.BeginOperation("AddCLMAssignment");
        Helpers.DiagnosticLogHelper.RememberRecord(clmAssignment);
        clmAssignment.PropertyChanged += PropertyChangeHandler24;

        Application.Current.Dispatcher.Invoke(() =>
        {
            this.CLMAssignments.Add(clmAssignment);
        });

        if (fromApp == false)
        {
            DataTimestamps.CLMAssignmentsTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;
            clmAssignment.Timestamp = DataTimestamps.CLMAssignmentsTimestamp;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }

            // PersonID must be above zero here, so an assignment without a positive person ID is
            // never marked for the app on add.
            if (this.CongregationApp.AppEnabled && clmAssignment.PersonID > 0)
            {
                if (clmAssignment.Date >= DateTime.Now.AddDays(-6) && clmAssignment.Draft == false)
                {
                    clmAssignment.SendToApp = true;
                    // For an assistant part, GetPartTypeCounterpart gives the leader's part type.
                    // The first non-deleted assignment with a positive PersonID, the exact same
                    // Date and that part type is flagged too. LanguageGroupID and School are not
                    // compared.
                    if (Helpers.HelperMethods.IsAssistantPart(clmAssignment.PartType))
                    {
                        Models.CLMAssignment leaderClmAssignment = this.CLMAssignmentsList.FirstOrDefault(a => a.PersonID > 0 && a.Date == clmAssignment.Date && Helpers.HelperMethods.GetPartTypeCounterpart(clmAssignment.PartType) == a.PartType);
                        if (leaderClmAssignment != null)
                        {
                            leaderClmAssignment.SendToApp = true;
                        }
                    }
                    else if (Helpers.HelperMethods.IsDemonstrationPart(Helpers.HelperMethods.GetApplyPartType(clmAssignment.PartType, clmAssignment.Date, this.CLMSchedulesList.ToList())))
                    {
                        // For other parts, GetApplyPartType resolves the type against the schedule
                        // list. If that is a demonstration part, the assistant counterpart is
                        // found by the same Date and part-type match and flagged.
                        Models.CLMAssignment assistantCLMAssignment = this.CLMAssignmentsList.FirstOrDefault(a => a.PersonID > 0 && a.Date == clmAssignment.Date && Helpers.HelperMethods.GetPartTypeCounterpart(clmAssignment.PartType) == a.PartType);
                        if (assistantCLMAssignment != null)
                        {
                            assistantCLMAssignment.SendToApp = true;
                        }
                    }

                    // Set only when the assignment was flagged for the app here; the change
                    // handler sets it on every change.
                    DiagnosticsReport.CLMAssignments = true;
                }
            }
        }

        // Runs for app and non-app additions alike.
        FlagState22 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, clmAssignment, clmAssignment.Deleted, fromApp, false);

        if (fromApp == false)
        {
            // PartType 0 and AuxiliaryClassroomCounselor trigger UpdateApplyAssignments with the
            // first schedule of the same Date and LanguageGroupID; when none matches,
            // FirstOrDefault passes null.
            if (clmAssignment.PartType == 0 || clmAssignment.PartType == UI_Objects.Enums.PartTypes.AuxiliaryClassroomCounselor)
            {
                PublicSpeakerSharing.MidweekScheduleViewModel.UpdateApplyAssignments(this, this.CLMSchedulesList.FirstOrDefault(a => a.Date == clmAssignment.Date && a.LanguageGroupID == clmAssignment.LanguageGroupID)); //Assures that the Assistant assignment is correct if the Leader got reasigned
            }
        }

        this.RaisePropertyChanged(nameof(CLMAssignments));
        this.RaisePropertyChanged(nameof(CLMAssignmentsList));

    }

    /// <summary>
    /// Runs on every property change of an assignment: it stamps both timestamps, requests sync,
    /// applies the app rule with the pair partner, sets FlagState22 and marks DiagnosticsReport.
    /// The cast throws InvalidCastException if sender is not a CLMAssignment.
    /// </summary>
    private void OnAssignmentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        Helpers.DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        Models.CLMAssignment clmAssignment = (Models.CLMAssignment)sender;

        if (clmAssignment.Deleted == false)
        {
            // The apply rebuild runs only for PersonID or PartType changes on assignments not
            // marked deleted; other properties skip it.
            if (e.PropertyName == nameof(Models.CLMAssignment.PersonID) || e.PropertyName == nameof(Models.CLMAssignment.PartType))
            {
                if (clmAssignment.PartType == 0 || clmAssignment.PartType == UI_Objects.Enums.PartTypes.AuxiliaryClassroomCounselor)
                {
                    PublicSpeakerSharing.MidweekScheduleViewModel.UpdateApplyAssignments(this, this.CLMSchedulesList.FirstOrDefault(a => a.Date == clmAssignment.Date && a.LanguageGroupID == clmAssignment.LanguageGroupID)); //Assures that the Assistant assignment is correct if the Leader got reasigned
                }
            }
        }

        // Every change, including one to a deleted assignment, re-stamps both timestamps.
        DataTimestamps.CLMAssignmentsTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;
        clmAssignment.Timestamp = DataTimestamps.CLMAssignmentsTimestamp;

        if (this.Congregation.CongregationSharingEnabled)
        {
            this.ScheduleSync();
        }

        // Here any non-zero PersonID qualifies, whereas UpsertAssignment requires it to be above
        // zero.
        if (this.CongregationApp.AppEnabled && clmAssignment.PersonID != 0)
        {
            // Every property change within the window marks the assignment for the app.
            if (clmAssignment.Date >= DateTime.Now.AddDays(-6) && clmAssignment.Draft == false)
            {
                clmAssignment.SendToApp = true;
                // Same pair rule as on add: the leader of an assistant part, or the assistant of a
                // demonstration part, is flagged as well.
                if (Helpers.HelperMethods.IsAssistantPart(clmAssignment.PartType))
                {
                    Models.CLMAssignment clmAssignmentReplacement = this.CLMAssignmentsList.FirstOrDefault(a => a.PersonID > 0 && a.Date == clmAssignment.Date && Helpers.HelperMethods.GetPartTypeCounterpart(clmAssignment.PartType) == a.PartType);
                    if (clmAssignmentReplacement != null)
                    {
                        clmAssignmentReplacement.SendToApp = true;
                    }
                }
                else if (Helpers.HelperMethods.IsDemonstrationPart(Helpers.HelperMethods.GetApplyPartType(clmAssignment.PartType, clmAssignment.Date, this.CLMSchedulesList.ToList())))
                {
                    Models.CLMAssignment clmAssignmentReplacement = this.CLMAssignmentsList.FirstOrDefault(a => a.PersonID > 0 && a.Date == clmAssignment.Date && Helpers.HelperMethods.GetPartTypeCounterpart(clmAssignment.PartType) == a.PartType);
                    if (clmAssignmentReplacement != null)
                    {
                        clmAssignmentReplacement.SendToApp = true;
                    }
                }
            }
        }

        FlagState22 = true;
        ScheduleLogWrite();
        // Set after every change, whether or not the assignment was flagged for the app.
        DiagnosticsReport.CLMAssignments = true;
    }

    /// <summary>
    /// Marks the assignment with the given ID as deleted and stamps it. For counselor-type parts,
    /// it then rebuilds the apply assignments of its schedule. An unknown ID does nothing.
    /// RemoveDuplicateAssignments calls this method for each duplicate it finds.
    /// </summary>
    public void DeleteCLMAssignment(int iD)
    {
        using var diagnosticOperation = Helpers.DiagnosticLogHelper.BeginOperation("DeleteCLMAssignment");
        Models.CLMAssignment clmAssignment = this.CLMAssignments?.FirstOrDefault(y => y.ID == iD);
        if (clmAssignment != null)
        {
            long timestampNow = Helpers.HelperMethods.GetTimestampUtcNow;
            DataTimestamps.CLMAssignmentsTimestamp = timestampNow;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }

            // No PersonID check on delete: any non-draft assignment within the six-day window is
            // flagged for the app.
            if (this.CongregationApp.AppEnabled)
            {
                if (clmAssignment.Date >= DateTime.Now.AddDays(-6) && clmAssignment.Draft == false)
                {
                    clmAssignment.SendToApp = true;
                }
            }

            DiagnosticLogger.RecordObjectChange(this, clmAssignment, true, false, false);

            // The schedule is looked up before Delete runs, by Date and LanguageGroupID; it is
            // null when CLMSchedulesList has no match.
            Models.CLMSchedule clmSchedule = this.CLMSchedulesList.FirstOrDefault(a => a.Date == clmAssignment.Date && a.LanguageGroupID == clmAssignment.LanguageGroupID);
            // This method does not remove the assignment from CLMAssignments.
            clmAssignment.Delete(timestampNow);
            if (clmAssignment.PartType == 0 || clmAssignment.PartType == UI_Objects.Enums.PartTypes.AuxiliaryClassroomCounselor)
            {
                PublicSpeakerSharing.MidweekScheduleViewModel.UpdateApplyAssignments(this, clmSchedule); // Assures that the Assistant assignment gets deleted if the Leader got removed
            }
            Helpers.DiagnosticLogHelper.RecordFieldChange(clmAssignment, nameof(Models.CLMAssignment.Deleted));
            FlagState22 = true;
            ScheduleLogWrite();

            this.RaisePropertyChanged(nameof(CLMAssignments));
            this.RaisePropertyChanged(nameof(CLMAssignmentsList));
        }
    }

    /// <summary>
    /// Deletes later assignments that duplicate an earlier one in the same slot, keeping the first
    /// and writing one error-log line per deletion.
    /// </summary>
    public void RemoveDuplicateAssignments()
    {
        // Sorting by Date makes the earliest assignment of each duplicate group the one kept.
        // OrderBy is stable, so entries with equal Date keep their collection order.
        List<Models.CLMAssignment> clmAssignments = CLMAssignmentsList.OrderBy(a => a.Date).ToList();
        HashSet<int> removedIDs = new HashSet<int>();


        foreach (var clmAssignment1 in clmAssignments)
        {
            // An assignment already deleted as a duplicate never acts as a keeper, so each group
            // is handled once.
            if (removedIDs.Contains(clmAssignment1.ID))
            {
                continue;
            }

            // Duplicates share the calendar day (time ignored), PartType, School and
            // LanguageGroupID. Example: A at day 3 09:00 and B and C at day 3 19:00 with equal
            // part, school and group. A is kept, B and C are deleted and their IDs recorded, and
            // the outer loop then skips them. The query reads the local list, which deletion does
            // not change.
            foreach (var clmAssignment2 in clmAssignments.Where(a => a.ID != clmAssignment1.ID && a.Date.Date == clmAssignment1.Date.Date && a.PartType == clmAssignment1.PartType && a.School == clmAssignment1.School && a.LanguageGroupID == clmAssignment1.LanguageGroupID))
            {
                DeleteCLMAssignment(clmAssignment2.ID);
                removedIDs.Add(clmAssignment2.ID);

                // The logged date, part type and school are the kept assignment's; the deleted one
                // matches it in part type and school and in the calendar day.
                DiagnosticLogger.WriteErrorLog(@"Uhrzeit: " + clmAssignment1.Date.ToString(Settings.ShortDateFormat) + @" Special.ZuweisungsTeil: " + clmAssignment1.PartType.ToString() + @" SchulgruppenNr: " + clmAssignment1.School.ToString(), null, "Gelöschte Schulzuweisung", false);
            }
        }
    }

    /// <summary>
    /// Stamps every assignment, deleted ones included, with one shared value. It iterates a copy
    /// and sets no flag.
    /// </summary>
    public void UpdateAssignmentTimestamps()
    {
        DataTimestamps.CLMAssignmentsTimestamp = Helpers.HelperMethods.GetTimestampUtcNow;

        foreach (var clmAssignment in this.CLMAssignments?.ToList())
        {
            clmAssignment.Timestamp = DataTimestamps.CLMAssignmentsTimestamp;
        }
    }

    /// <summary>
    /// Empties CLMAssignments on the UI thread and resets its timestamp to -1 when clearTimestamp
    /// is true, otherwise to 0. It then sets FlagState22.
    /// </summary>
    public void ClearAssignments(bool clearTimestamp)
    {
        using var diagnosticOperation = Helpers.DiagnosticLogHelper.BeginOperation("ClearCLMAssignments");
        // Invoke waits for the clear, so the timestamp below is written only after the collection
        // is empty.
        Application.Current.Dispatcher.Invoke(() =>
        {
            this.CLMAssignments.Clear();
        });

        if (clearTimestamp)
        {
            DataTimestamps.CLMAssignmentsTimestamp = -1;
        }
        else
        {
            DataTimestamps.CLMAssignmentsTimestamp = 0;
        }

        FlagState22 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Draws random nine-digit IDs from 100000000 to 999999999. It returns the first one that no
    /// entry in CLMAssignments (deleted ones included) or in Assignments uses. After 10000 draws
    /// that all collide, it throws InvalidOperationException.
    /// </summary>
    public int GenerateUniqueId()
    {
        int max = 10000;
        for (int i = 0; i < max; i++)
        {
            int randomNumber = RandomSource.Next(100000000, 1000000000); //max is exclusive for .Net Framework, that's why 1000000000 instead of 999999999
            if (!this.CLMAssignments.Any(x => x.ID == randomNumber) && !this.Assignments.Any(y => y.ID == randomNumber))
            {
                return randomNumber;
            }
        }
        throw new InvalidOperationException("No random number left?!?");
    }

    #endregion

    /// <summary>
    /// Builds the title shown for a part on a given day, in the best matching UI language. Returns
    /// the empty string when no schedule matches or the type has no branch.
    /// </summary>
    public string GetPartDisplayTitle(DateTime className, UI_Objects.Enums.PartTypes classType, int assignmnedPersonID)
    {
        string assignment = string.Empty;
        var tempProgramUI = ProgramUI;
        // Language priority: ProgramUI, replaced by CongregationLanguageUI when set, replaced
        // again by the LanguageUI of an OtherGroup whose ID equals assignmnedPersonID.
        if (CongregationLanguageUI != null)
        {
            tempProgramUI = CongregationLanguageUI;
        }

        if (assignmnedPersonID > 0)
        {
            Models.OtherGroup langGroup = this.OtherGroupsList.FirstOrDefault(lang => lang.ID == assignmnedPersonID);
            if (langGroup != null)
            {
                if (langGroup.LanguageUI != null)
                {
                    tempProgramUI = langGroup.LanguageUI;
                }
            }
        }

        // className.Date is midnight of the requested day, and schedule Date is compared exactly,
        // so only schedules stored with a zero time of day match.
        Models.CLMSchedule clmSchedule = CLMSchedulesList.FirstOrDefault(a => a.Date == className.Date);
        if (clmSchedule != null)
        {
            if (classType == 0)
            {
                assignment = UiLabelResolver.GetScheduledPartLabel(tempProgramUI, classType);
            }
            else if (classType == UI_Objects.Enums.PartTypes.OpeningPrayer)
            {
                assignment = UiLabelResolver.GetScheduledPartLabel(tempProgramUI, classType);
            }
            else if (classType == UI_Objects.Enums.PartTypes.ClosingPrayer)
            {
                assignment = UiLabelResolver.GetScheduledPartLabel(tempProgramUI, classType);
            }
            else if (classType == UI_Objects.Enums.PartTypes.TreasuresTalk)
            {
                assignment = clmSchedule.TreasuresTalkTheme;
            }
            else if (classType == UI_Objects.Enums.PartTypes.SpiritualGems)
            {
                // A fixed prefix is joined with the localized label, here and for BibleReading.
                assignment = "THX - " + UiLabelResolver.GetScheduledPartLabel(tempProgramUI, classType);
            }
            else if (classType == UI_Objects.Enums.PartTypes.AuxiliaryClassroomCounselor)
            {
                assignment = UiLabelResolver.GetScheduledPartLabel(tempProgramUI, classType);
            }
            else if (classType == UI_Objects.Enums.PartTypes.BibleReading)
            {
                assignment = "SCH - " + UiLabelResolver.GetScheduledPartLabel(tempProgramUI, classType);
            }
            else if (classType == UI_Objects.Enums.PartTypes.Living1)
            {
                // Living type 1 takes its title from the local-needs entry chosen for the part.
                // If no such entry exists, it falls back to the generic local-needs label. Any
                // other type uses the theme stored on the schedule.
                if (clmSchedule.Living1Type == 1)
                {
                    var localNeed = LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living1LocalNeedsID);
                    if (localNeed != null)
                    {
                        assignment = localNeed.Title;
                    }
                    else
                    {
                        assignment = tempProgramUI.LocalNeeds;
                    }
                }
                else
                {
                    assignment = clmSchedule.Living1Theme;
                }
            }
            else if (classType == UI_Objects.Enums.PartTypes.Living2)
            {
                // Same rule as Living1: type 1 uses the chosen local-needs title or the generic
                // label, and other types use Living2Theme.
                if (clmSchedule.Living2Type == 1)
                {
                    var localNeed = LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living2LocalNeedsID);
                    if (localNeed != null)
                    {
                        assignment = localNeed.Title;
                    }
                    else
                    {
                        assignment = tempProgramUI.LocalNeeds;
                    }
                }
                else
                {
                    assignment = clmSchedule.Living2Theme;
                }
            }
            else if (classType == UI_Objects.Enums.PartTypes.Living3)
            {
                // Same rule for the third Living part, falling back to Living3Theme.
                if (clmSchedule.Living3Type == 1)
                {
                    var localNeed = LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living3LocalNeedsID);
                    if (localNeed != null)
                    {
                        assignment = localNeed.Title;
                    }
                    else
                    {
                        assignment = tempProgramUI.LocalNeeds;
                    }
                }
                else
                {
                    assignment = clmSchedule.Living3Theme;
                }
            }
            else if (classType == UI_Objects.Enums.PartTypes.CBS)
            {
                // Example: CBSPartNumber 3 gives "3 - " followed by the localized label; CBSReader
                // builds its title the same way.
                assignment = clmSchedule.CBSPartNumber.ToString() + " - " + UiLabelResolver.GetScheduledPartLabel(tempProgramUI, classType);
            }
            else if (classType == UI_Objects.Enums.PartTypes.CBSReader)
            {
                assignment = clmSchedule.CBSPartNumber.ToString() + " - " + UiLabelResolver.GetScheduledPartLabel(tempProgramUI, classType);
            }
            else if (Helpers.HelperMethods.IsAssistantPart(classType))
            {
                // Assistant types are tested before Apply1 to Apply4 and get the AssistantCLM
                // label plus the matching apply title. An assistant type other than these four
                // leaves the empty string.
                if (classType == UI_Objects.Enums.PartTypes.Apply1Assistant)
                {
                    assignment = tempProgramUI.AssistantCLM + " - " + clmSchedule.Apply1Title;
                }
                else if (classType == UI_Objects.Enums.PartTypes.Apply2Assistant)
                {
                    assignment = tempProgramUI.AssistantCLM + " - " + clmSchedule.Apply2Title;
                }
                else if (classType == UI_Objects.Enums.PartTypes.Apply3Assistant)
                {
                    assignment = tempProgramUI.AssistantCLM + " - " + clmSchedule.Apply3Title;
                }
                else if (classType == UI_Objects.Enums.PartTypes.Apply4Assistant)
                {
                    assignment = tempProgramUI.AssistantCLM + " - " + clmSchedule.Apply4Title;
                }
            }
            else if (classType == UI_Objects.Enums.PartTypes.Apply1)
            {
                assignment = clmSchedule.Apply1Title;
            }
            else if (classType == UI_Objects.Enums.PartTypes.Apply2)
            {
                assignment = clmSchedule.Apply2Title;
            }
            else if (classType == UI_Objects.Enums.PartTypes.Apply3)
            {
                assignment = clmSchedule.Apply3Title;
            }
            else if (classType == UI_Objects.Enums.PartTypes.Apply4)
            {
                assignment = clmSchedule.Apply4Title;
            }
        }
        // Empty when no schedule matched, or when classType fell through every branch.
        return assignment;
    }
}
