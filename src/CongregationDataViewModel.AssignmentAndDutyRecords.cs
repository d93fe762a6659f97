/*
 * Keeps the view model's assignments and duties in step with their change timestamps, congregation
 * sync, app publishing and persistence flags. The save, property-change and delete paths each
 * stamp a category timestamp on DataTimestamps (public talk, weekend or field service for
 * assignments, one shared stamp for duties), schedule a sync when sharing is on, and mark recent
 * records for the app. They then set FlagState25 for assignments or FlagState26 for duties and
 * call ScheduleLogWrite. Deletion by ID is logical: records stay in their collections and get the
 * delete timestamp, while the Remove helpers drop a whole category outright. The remaining methods
 * resolve type labels, assignee names, assigned person IDs and unused assignment IDs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

using MicroMvvm;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// The setter raises a notification only when a different collection instance is assigned.
    /// Adding to or changing items inside the collection never goes through it, so the methods
    /// below raise the same notification themselves after changing Duties.
    /// </summary>
    public ObservableCollection<Duty> Duties
    {
        get => duties;
        set
        {
            if (duties != value)
            {
                duties = value;
                RaisePropertyChanged(StringResolver.GetString(-280944640));
            }
        }
    }

    /// <summary>
    /// Builds a new list on every read, leaving out logically deleted duties. Editing the returned
    /// list does not change Duties, but the Duty objects in it are the same instances. Each loop
    /// that reads it filters the collection again.
    /// </summary>
    public List<Duty> DutiesList { get => Duties.Where(a => !a.Deleted).ToList(); }

    /// <summary>
    /// d is the deleted state passed in by the caller. When d is true the timestamp, sync, app and
    /// report steps are skipped, but the record is still subscribed, added if absent, flagged for
    /// writing and logged.
    /// </summary>
    public void SaveAssignment(Assignment a, bool d)
    {
        using IDisposable eg = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828499), delegate { return new { Type = (int)a.Type, Date = a.Date, UserID = a.UserID, UserName = a.UserName, Deleted = d }; });
        DiagnosticLogHelper.RememberRecord(a);
        // Any earlier subscription is removed before attaching, so saving the same instance again
        // leaves a single subscription and each later property change is processed once.
        a.PropertyChanged -= assignmentChangedHandler;
        a.PropertyChanged += assignmentChangedHandler;
        // Invoke runs the block synchronously on the UI thread, so the bound collection is only
        // changed on that thread and the record is in Assignments before the steps below run. The
        // Contains check keeps a re-saved instance from being added twice.
        Application.Current.Dispatcher.Invoke(delegate
        {
            if (a.Notes == null)
                a.Notes = string.Empty;

            if (!Assignments.Contains(a))
                Assignments.Add(a);
        });

        // The category is chosen by the first helper that matches. A type that matches none of the
        // three leaves the record's Timestamp unchanged, but the sync and app steps below still
        // run.
        if (!d)
        {
            if (HelperMethods.IsPublicTalkAssignment(a.Type))
            {
                // The time is read once into DataTimestamps and then copied, so the category
                // timestamp and the record's Timestamp are always equal after this step.
                DataTimestamps.AssignmentsPTTimestamp = HelperMethods.GetTimestampUtcNow;
                a.Timestamp = DataTimestamps.AssignmentsPTTimestamp;
            }
            else if (HelperMethods.IsWeekendAssignment(a.Type))
            {
                DataTimestamps.AssignmentsWeekendTimestamp = HelperMethods.GetTimestampUtcNow;
                a.Timestamp = DataTimestamps.AssignmentsWeekendTimestamp;
            }
            else if (HelperMethods.IsFieldServiceAssignment(a.Type))
            {
                DataTimestamps.AssignmentsFieldServiceTimestamp = HelperMethods.GetTimestampUtcNow;
                a.Timestamp = DataTimestamps.AssignmentsFieldServiceTimestamp;
            }

            //After setting up the timestamp, we can sync the data as long as we are allowed to do so
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            //after the timestamp is set, check if is to send to app 
            if (CongregationApp.AppEnabled)
            {
                // The window reaches seven days back and has no upper limit. Run on the 20th, an
                // assignment dated the 15th qualifies, one dated the 10th does not, and any future
                // date qualifies. Assignments held by the pending person ID are never flagged.
                if (a.Date >= DateTime.Now.AddDays(-7) && a.UserID != ProgramConstants.PERSON_ID_PENDING)
                {
                    // For a public talk whose speaker congregation differs from this congregation,
                    // only the first entry of PublicSpeakersList is flagged, whichever speaker
                    // that is. An empty list is left alone.
                    a.SendToApp = true;

                    //If this is a public talk, check if it is not for the congregation (i.e. Invitation)
                    if (a.Type == AssignmentTypes.PublicTalk && a.PublicSpeakerCongregationID != Congregation.ID)
                    {
                        //Check if the list contains any speakers in the first place
                        if (PublicSpeakersList.Count > 0)
                            PublicSpeakersList.First().SendToAppPublicSpeaker = true;
                    }
                }
            }

            // This report step runs whether or not the app is enabled. Six weekend types count as
            // local here; AwayPublicTalk is checked only when none of them matched.
            if (a.Type == AssignmentTypes.PublicTalk || a.Type == AssignmentTypes.Chairman || a.Type == AssignmentTypes.WatchtowerReader || a.Type == AssignmentTypes.CustomWeekend1 || a.Type == AssignmentTypes.CustomWeekend2 || a.Type == AssignmentTypes.Hospitality)
                DiagnosticsReport.PTLocal = true;

            //Check if public talk is away
            else if (a.Type == AssignmentTypes.AwayPublicTalk)
                DiagnosticsReport.PTAway = true;
        }

        // This and the later steps run for deleted saves as well, so a save with d set to true is
        // still written.
        FlagState25 = true;
        ScheduleLogWrite();

        // Both the record's own Deleted value and the caller's d are passed, so the log can tell a
        // record already marked deleted from one saved as deleted.
        DiagnosticLogger.RecordObjectChange(this, a, a.Deleted, d, false);

        // The same two notifications are raised by DeleteAssignmentById, so bindings refresh after
        // both saves and deletes.
        RaisePropertyChanged(StringResolver.GetString(-280823193));
        RaisePropertyChanged(StringResolver.GetString(-280823183));
    }

    /// <summary>
    /// Runs the save path's stamping, sync and app steps again for a single changed property,
    /// without checking whether the record is deleted. Unlike SaveAssignment, only PublicTalk sets
    /// PTLocal here, and nothing is added to Assignments.
    /// </summary>
    private void OnAssignmentPropertyChanged2(object a, PropertyChangedEventArgs d)
    {
        DiagnosticLogHelper.RecordFieldChange(a, d.PropertyName);

        // The sender must be an Assignment; any other object makes this cast throw
        // InvalidCastException.
        Assignment a0 = (Assignment)a;

        if (HelperMethods.IsPublicTalkAssignment(a0.Type))
        {
            DataTimestamps.AssignmentsPTTimestamp = HelperMethods.GetTimestampUtcNow;
            a0.Timestamp = DataTimestamps.AssignmentsPTTimestamp;
        }
        else if (HelperMethods.IsWeekendAssignment(a0.Type))
        {
            DataTimestamps.AssignmentsWeekendTimestamp = HelperMethods.GetTimestampUtcNow;
            a0.Timestamp = DataTimestamps.AssignmentsWeekendTimestamp;
        }
        else if (HelperMethods.IsFieldServiceAssignment(a0.Type))
        {
            DataTimestamps.AssignmentsFieldServiceTimestamp = HelperMethods.GetTimestampUtcNow;
            a0.Timestamp = DataTimestamps.AssignmentsFieldServiceTimestamp;
        }

        //After setting up the timestamp, we can sync the data as long as we are allowed to do so
        if (Congregation.CongregationSharingEnabled)
            ScheduleSync();

        //after the timestamp is set, check if is to send to app 
        if (CongregationApp.AppEnabled)
        {
            if (a0.Date >= DateTime.Now.AddDays(-7) && a0.UserID != ProgramConstants.PERSON_ID_PENDING)
            {
                a0.SendToApp = true;

                //If this is a public talk, check if it is not for the congregation (i.e. Invitation)
                if (a0.Type == AssignmentTypes.PublicTalk && a0.PublicSpeakerCongregationID != Congregation.ID)
                {
                    //Check if the list contains any speakers in the first place
                    if (PublicSpeakersList.Count > 0)
                        PublicSpeakersList.First().SendToAppPublicSpeaker = true;
                }
            }
        }

        FlagState25 = true;
        ScheduleLogWrite();

        if (a0.Type == AssignmentTypes.PublicTalk)
            DiagnosticsReport.PTLocal = true;

        //Check if public talk is away
        else if (a0.Type == AssignmentTypes.AwayPublicTalk)
            DiagnosticsReport.PTAway = true;
    }

    /// <summary>
    /// Does nothing when no assignment has the ID. Deleted assignments are searched too, so a
    /// second delete of the same ID runs again with a new timestamp. The record stays in
    /// Assignments and is only marked through Delete.
    /// </summary>
    public void DeleteAssignmentById(int a)
    {
        using IDisposable i = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828537));
        Assignment assignment = Assignments.FirstOrDefault(a0 => a0.ID == a);

        if (assignment != null)
        {
            // The time is read once and used for both the category timestamp and Delete, so the
            // two match. The record's Timestamp is not set here; it is given to Delete instead.
            long logicalDeleteTimestamp = HelperMethods.GetTimestampUtcNow;

            if (HelperMethods.IsPublicTalkAssignment(assignment.Type)) DataTimestamps.AssignmentsPTTimestamp = logicalDeleteTimestamp;
            else if (HelperMethods.IsWeekendAssignment(assignment.Type)) DataTimestamps.AssignmentsWeekendTimestamp = logicalDeleteTimestamp;
            else if (HelperMethods.IsFieldServiceAssignment(assignment.Type)) DataTimestamps.AssignmentsFieldServiceTimestamp = logicalDeleteTimestamp;

            //After setting up the timestamp, we can sync the data as long as we are allowed to do so
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            //after the timestamp is set, check if is to send to app 
            if (CongregationApp.AppEnabled)
            {
                if (assignment.Date >= DateTime.Now.AddDays(-7) && assignment.UserID != ProgramConstants.PERSON_ID_PENDING)
                {
                    assignment.SendToApp = true;

                    //If this is a public talk, check if it is not for the congregation (i.e. Invitation)
                    if (assignment.Type == AssignmentTypes.PublicTalk && assignment.PublicSpeakerCongregationID != Congregation.ID)
                    {
                        //Check if the list contains any speakers in the first place
                        if (PublicSpeakersList.Count > 0)
                            PublicSpeakersList.First().SendToAppPublicSpeaker = true;
                    }
                }
            }

            // Logged before Delete runs, so the log sees the record as it was before the deletion.
            DiagnosticLogger.RecordObjectChange(this, assignment, true, false, false);

            assignment.Delete(logicalDeleteTimestamp);

            // The field change is recorded after Delete, once the record holds its deleted state.
            DiagnosticLogHelper.RecordFieldChange(assignment, StringResolver.GetString(-280922194));

            FlagState25 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(StringResolver.GetString(-280823193));
            RaisePropertyChanged(StringResolver.GetString(-280823183));
        }
    }

    /// <summary>
    /// Lets callers that change assignments outside the save path still get them written.
    /// </summary>
    internal void MarkAssignmentsDirty()
    {
        FlagState25 = true;

        ScheduleLogWrite();
    }

    /// <summary>
    /// Gives every public talk assignment, deleted ones included, the same new timestamp. No sync
    /// is scheduled and no write is flagged here.
    /// </summary>
    public void StampPublicTalkAssignments()
    {
        long logicalDeleteTimestamp = HelperMethods.GetTimestampUtcNow;
        DataTimestamps.AssignmentsPTTimestamp = logicalDeleteTimestamp;

        foreach (Assignment a in Assignments.Where(x => HelperMethods.IsPublicTalkAssignment(x.Type)))
            a.Timestamp = DataTimestamps.AssignmentsPTTimestamp;
    }

    /// <summary>
    /// Same as the public talk version, applied to weekend assignments and their timestamp.
    /// </summary>
    public void StampWeekendAssignments()
    {
        long logicalDeleteTimestamp = HelperMethods.GetTimestampUtcNow;
        DataTimestamps.AssignmentsWeekendTimestamp = logicalDeleteTimestamp;

        foreach (Assignment a in Assignments.Where(x => HelperMethods.IsWeekendAssignment(x.Type)))
            a.Timestamp = DataTimestamps.AssignmentsWeekendTimestamp;
    }

    /// <summary>
    /// Same as the public talk version, applied to field service assignments and their timestamp.
    /// </summary>
    public void StampFieldServiceAssignments()
    {
        long logicalDeleteTimestamp = HelperMethods.GetTimestampUtcNow;
        DataTimestamps.AssignmentsFieldServiceTimestamp = logicalDeleteTimestamp;

        foreach (Assignment a in Assignments.Where(x => HelperMethods.IsFieldServiceAssignment(x.Type)))
            a.Timestamp = DataTimestamps.AssignmentsFieldServiceTimestamp;
    }

    /// <summary>
    /// Unlike DeleteAssignmentById, this takes the records out of Assignments altogether. The
    /// ToList snapshot is needed because removing items while enumerating the live query would
    /// throw InvalidOperationException.
    /// </summary>
    public void RemovePublicTalkAssignments(bool a)
    {
        using IDisposable i = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828516));
        List<Assignment> x = Assignments.Where(o => HelperMethods.IsPublicTalkAssignment(o.Type)).ToList();

        foreach (Assignment o in x)
            Assignments.Remove(o);

        FlagState25 = true;

        ScheduleLogWrite();

        // a chooses the value left in the category timestamp after removal: -1 when true, 0 when
        // false.
        if (a)
            DataTimestamps.AssignmentsPTTimestamp = -1;
        else
            DataTimestamps.AssignmentsPTTimestamp = 0;
    }

    /// <summary>
    /// Same as RemovePublicTalkAssignments, applied to weekend assignments and their timestamp.
    /// </summary>
    public void RemoveWeekendAssignments(bool a)
    {
        using IDisposable i = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828432));
        List<Assignment> x = Assignments.Where(o => HelperMethods.IsWeekendAssignment(o.Type)).ToList();

        foreach (Assignment o in x)
            Assignments.Remove(o);

        FlagState25 = true;

        ScheduleLogWrite();

        if (a)
            DataTimestamps.AssignmentsWeekendTimestamp = -1;
        else
            DataTimestamps.AssignmentsWeekendTimestamp = 0;
    }

    /// <summary>
    /// Same as RemovePublicTalkAssignments, applied to field service assignments and their
    /// timestamp.
    /// </summary>
    public void RemoveFieldServiceAssignments(bool a)
    {
        using IDisposable i = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828461));
        List<Assignment> x = Assignments.Where(o => HelperMethods.IsFieldServiceAssignment(o.Type)).ToList();

        foreach (Assignment o in x)
            Assignments.Remove(o);

        FlagState25 = true;

        ScheduleLogWrite();

        if (a)
            DataTimestamps.AssignmentsFieldServiceTimestamp = -1;
        else
            DataTimestamps.AssignmentsFieldServiceTimestamp = 0;
    }

    /// <summary>
    /// Draws nine-digit values from 100000000 to 999999999, since the upper bound of Next is
    /// exclusive. A value is accepted only if no record in Assignments or CLMAssignments has it, so
    /// the two share one ID space. Logically deleted records still hold their IDs. After 100000
    /// rejected draws the method throws.
    /// </summary>
    public int GenerateUniqueAssignmentId()
    {
        for (int ie = 0; ie < 100000; ie++)
        {
            Random rng = RandomSource;
            int next = rng.Next(100000000, 1000000000);
            int id = next;
            bool w = Assignments.Any(it => it.ID == id);
            bool w0 = CLMAssignments.Any(it => it.ID == id);
            bool w1 = !w && !w0;

            if (w1)
                return id;
        }

        throw new InvalidOperationException(StringResolver.GetString(-280816654));
    }

    /// <summary>
    /// Built-in types get a label from UiLabelResolver for ProgramUI with false. Custom types
    /// return the names set on CongregationSchedule. Hospitality is not listed, so it returns an
    /// empty string here, as do all other types not listed.
    /// </summary>
    public string GetAssignmentTypeName(AssignmentTypes a)
    {
        switch (a)
        {
            case AssignmentTypes.PublicTalk:
                return UiLabelResolver.GetAssignmentTypeLabel(ProgramUI, a, false);

            case AssignmentTypes.AwayPublicTalk:
                return UiLabelResolver.GetAssignmentTypeLabel(ProgramUI, a, false);

            case AssignmentTypes.Chairman:
                return UiLabelResolver.GetAssignmentTypeLabel(ProgramUI, a, false);

            case AssignmentTypes.WatchtowerReader:
                return CongregationSchedule.CustomWatchtowerReader;

            case AssignmentTypes.CustomWeekend1:
                return CongregationSchedule.CustomWeekendAssignment1;

            case AssignmentTypes.CustomWeekend2:
                return CongregationSchedule.CustomWeekendAssignment2;

            case AssignmentTypes.FieldServiceConductor:
                return UiLabelResolver.GetAssignmentTypeLabel(ProgramUI, a, false);

            case AssignmentTypes.CustomFieldService:
                return CongregationSchedule.CustomFSAssignmentName;

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The language comes from b when b has a positive ID. Otherwise c is looked up in
    /// OtherGroupsList: with c equal to 5 and group 5 present, that group's LanguageUI is used. If
    /// b has no positive ID, c is 0 or below, or group c is not found, the congregation's language
    /// stays.
    /// </summary>
    public string GetGroupAssignmentTypeName(AssignmentTypes a, OtherGroup b, int c)
    {
        ProgramUI pUI = CongregationLanguageUI;

        if (b != null && b.ID > 0)
        {
            /*The assignment does have a group already with an ID*/

            pUI = b.LanguageUI;
        }
        else if (c > 0)
        {
            /*Find the group that matches the id received*/

            b = OtherGroupsList.FirstOrDefault(g => g.ID == c);

            /*IF a group was found, change the language to whichever the group has*/
            if (b != null && b.ID > 0)
                pUI = b.LanguageUI;
        }

        // A group or congregation without a language gives an empty label for every type.
        if (pUI == null)
            return string.Empty;

        switch (a)
        {
            case AssignmentTypes.PublicTalk:
                return UiLabelResolver.GetAssignmentTypeLabel(pUI, a, true);

            case AssignmentTypes.AwayPublicTalk:
                return UiLabelResolver.GetAssignmentTypeLabel(pUI, a, true);

            case AssignmentTypes.Chairman:
                return UiLabelResolver.GetAssignmentTypeLabel(pUI, a, true);

            case AssignmentTypes.WatchtowerReader:
                return CongregationSchedule.CustomWatchtowerReader;

            case AssignmentTypes.CustomWeekend1:
                return CongregationSchedule.CustomWeekendAssignment1;

            case AssignmentTypes.CustomWeekend2:
                return CongregationSchedule.CustomWeekendAssignment2;

            case AssignmentTypes.Hospitality:
                return UiLabelResolver.GetAssignmentTypeLabel(pUI, a, true);

            case AssignmentTypes.FieldServiceConductor:
                return UiLabelResolver.GetAssignmentTypeLabel(pUI, a, true);

            case AssignmentTypes.CustomFieldService:
                return CongregationSchedule.CustomFSAssignmentName;

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// A null assignment gives an empty string. When the lookup for the AssignTo kind returns null
    /// or whitespace, the name stored on the record is used instead.
    /// </summary>
    public string GetAssignmentAssigneeName(Assignment a)
    {
        string resultName = string.Empty;

        if (a != null)
        {

            if (a.AssignTo == AssignToTypes.FieldServiceGroup)
            {

                resultName = GetFieldServiceGroupName(a.UserID);

            }
            else if (a.AssignTo == AssignToTypes.OtherGroup)
            {

                resultName = GetOtherGroupName(a.UserID);

            }
            else
            {
                resultName = GetPersonLabel(a.UserID, NameFormat.FullName, false);

            }

            if (string.IsNullOrWhiteSpace(resultName))
                resultName = a.UserName;

        }

        return resultName;
    }

    /// <summary>
    /// Sorts all assignments by date, newest first, and takes the first public talk held by the
    /// person. A null b accepts any language group. Logically deleted assignments are not filtered
    /// out. Returns null when nothing matches.
    /// </summary>
    public DateTime? GetLastPublicTalkDate(Person a, int? b)
    {
        return Assignments.OrderByDescending(x => x.Date).FirstOrDefault(y => a.MatchesPersonIDOrID(y.UserID) && y.Type == AssignmentTypes.PublicTalk && (!b.HasValue || y.LanguageGroupID == b.Value))?.Date;
    }

    public List<int> GetAssignedPersonIds(Assignment a)
    {

        // Person assignments give at most one ID, which is the person's delegate when one is
        // set; group assignments give every member. Other AssignTo values give an empty list.
        List<int> ConductorsList = new List<int>();

        if (a.AssignTo == AssignToTypes.Person)
        {

            // A person ID not in PersonsList leaves the list empty.
            Person Conductor = PersonsList.FirstOrDefault(a0 => a0.ID == a.UserID);

            if (Conductor != null)
            {

                // With a DelegateID of 12 set on person 7, the list holds 12 instead of 7. Only
                // one level of delegation is followed.
                int ConductorID = Conductor.ID;

                //If the conductor has a delegate, use the delegate instead, since they are the one carrying out the assignment
                if (Conductor.DelegateID > 0)
                    ConductorID = Conductor.DelegateID;

                ConductorsList.Add(ConductorID);
            }

        }
        else if (a.AssignTo == AssignToTypes.FieldServiceGroup)
        {

            // Every person whose FieldServiceGroupID equals UserID is returned. No delegate is
            // substituted here.
            ConductorsList = PersonsList.Where(a0 => a0.FieldServiceGroupID == a.UserID).Select(a0 => a0.ID).ToList();

        }
        else if (a.AssignTo == AssignToTypes.OtherGroup)
        {

            OtherGroup Group = OtherGroupsList.FirstOrDefault(a0 => a0.ID == a.UserID);

            if (Group != null)
            {

                // The group's member IDs are copied as they are, with no delegate substitution and
                // no removal of duplicates.
                foreach (int p in Group.PersonsInGroup)
                    ConductorsList.Add(p);

            }

        }

        return ConductorsList;
    }

    /// <summary>
    /// a is passed through to DataService.LoadDuties. Loaded duties are appended to Duties, which
    /// is not cleared first. Any exception is logged and returned as false with the message plus
    /// the exception text. Duties added before the failure stay in the collection.
    /// </summary>
    public (bool, string) LoadDuties(bool a)
    {
        try
        {
            List<Duty> map = DataService.LoadDuties(ProgramConstants.MY_DATA_FOLDER, a);

            foreach (Duty duty in map)
            {
                // Duties for which IsValidPastDate holds on ExpiryDate are logged and never added.
                // FlagState26 is set for each of them, so the next write leaves them out.
                if (AccessRules.IsValidPastDate(duty.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, duty);

                    FlagState26 = true;

                    ScheduleLogWrite();

                    continue;
                }

                DiagnosticLogHelper.RememberRecord(duty);

                // Unlike SaveDuty, the handler is attached without being removed first.
                duty.PropertyChanged += PropertyChangeHandler28;

                // Each duty is added through its own synchronous dispatcher call.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Duties.Add(duty);
                });
            }

            RaisePropertyChanged(StringResolver.GetString(-280944640));
            RaisePropertyChanged(StringResolver.GetString(-280828615));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280987581), delegate { return new { Type = StringResolver.GetString(-280828599), Files = StringResolver.GetString(-280828590), Exception = ex.ToString() }; }, checkpoint: true);
            return (false, StringResolver.GetString(-280828664) + ex);
        }
    }

    /// <summary>
    /// Follows the same steps as SaveAssignment, but all duties share one DutiesTimestamp. The
    /// subscription is removed before it is attached, for the same reason as in SaveAssignment.
    /// </summary>
    public void SaveDuty(Duty a, bool d)
    {
        using IDisposable i = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828573), delegate { return new { Type = (int)a.Type, Date = a.Date, UserID = a.UserID, UserName = a.UserName, Deleted = d }; });
        DiagnosticLogHelper.RememberRecord(a);
        a.PropertyChanged -= PropertyChangeHandler28;
        a.PropertyChanged += PropertyChangeHandler28;

        Application.Current.Dispatcher.Invoke(delegate
        {
            if (!Duties.Contains(a))
                Duties.Add(a);
        });

        if (!d)
        {
            DataTimestamps.DutiesTimestamp = HelperMethods.GetTimestampUtcNow;
            a.Timestamp = DataTimestamps.DutiesTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            //after the timestamp is set, check if is to send to app 
            if (CongregationApp.AppEnabled)
            {
                // On 15 March, a garden care duty dated 1 March qualifies when
                // GardenCareAssignByPeriod is 1, because its date is on or after the month start.
                // A maintenance duty dated 1 March qualifies whatever that setting is. Any other
                // duty dated 1 March is 14 days back, so it fails the seven-day rule.
                bool sendToApp = false;

                //If it is a garden care assignment, and the period is by month, we need to send the duty regardless if the date is over 7 days away
                if (HelperMethods.IsGardenCareDuty(a.Type) && CongregationSchedule.GardenCareAssignByPeriod == 1 && a.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1))
                {
                    sendToApp = true;
                }
                else if (HelperMethods.IsMaintenanceDuty(a.Type) && a.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1))
                {
                    sendToApp = true;
                }
                else if (a.Date >= DateTime.Now.AddDays(-7))
                {
                    sendToApp = true;
                }

                if (sendToApp)
                {
                    // Duties assigned to a neighbor congregation are never flagged themselves.
                    // Saving a qualifying maintenance duty also flags every non-deleted
                    // maintenance duty. A positive CustomScheduleRoleID flags the matching role
                    // when it is found.
                    if (a.AssignTo != AssignToTypes.NeighborCongregation)
                        a.SendToApp = true;

                    if (HelperMethods.IsMaintenanceDuty(a.Type))
                    {
                        foreach (Duty d0 in DutiesList.Where(d1 => HelperMethods.IsMaintenanceDuty(d1.Type)))
                        {
                            if (d0.AssignTo != AssignToTypes.NeighborCongregation)
                                d0.SendToApp = true;
                        }
                    }

                    if (a.CustomScheduleRoleID > 0)
                    {
                        Role role = RolesList.FirstOrDefault(r => r.ID == a.CustomScheduleRoleID);

                        if (role != null)
                            role.SendToApp = true;
                    }
                }
            }

            //Check if it is a duty of the cleaning type
            if (HelperMethods.IsCleaningDuty(a.Type))
                DiagnosticsReport.Cleaning = true;

            //Check if it is a duty of the garden care type
            else if (HelperMethods.IsGardenCareDuty(a.Type))
                DiagnosticsReport.GardenCare = true;

            else
                DiagnosticsReport.Duties = true;
        }

        // As with assignments, this flag and the write are set even when d is true.
        FlagState26 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, a, a.Deleted, d, false);

        RaisePropertyChanged(StringResolver.GetString(-280944640));
        RaisePropertyChanged(StringResolver.GetString(-280828615));
    }

    /// <summary>
    /// Restamps DutiesTimestamp on any property change. The app flag here applies none of
    /// SaveDuty's date windows, only the neighbor congregation check. The report step also runs
    /// without the app check.
    /// </summary>
    private void OnDutyPropertyChanged(object a, PropertyChangedEventArgs d)
    {
        DiagnosticLogHelper.RecordFieldChange(a, d.PropertyName);
        // The sender must be a Duty; any other object makes this cast throw InvalidCastException.
        Duty a0 = (Duty)a;

        DataTimestamps.DutiesTimestamp = HelperMethods.GetTimestampUtcNow;
        a0.Timestamp = DataTimestamps.DutiesTimestamp;

        if (Congregation.CongregationSharingEnabled)
            ScheduleSync();

        //after the timestamp is set, check if is to send to app 
        if (CongregationApp.AppEnabled && a0.AssignTo != AssignToTypes.NeighborCongregation)
        {
            a0.SendToApp = true;
        }

        FlagState26 = true;
        ScheduleLogWrite();

        //Check if it is a duty of the cleaning type
        if (HelperMethods.IsCleaningDuty(a0.Type))
            DiagnosticsReport.Cleaning = true;

        //Check if it is a duty of the garden care type
        else if (HelperMethods.IsGardenCareDuty(a0.Type))
            DiagnosticsReport.GardenCare = true;

        else
            DiagnosticsReport.Duties = true;
    }

    /// <summary>
    /// Works like DeleteAssignmentById, using the single DutiesTimestamp. When the app is enabled,
    /// non-neighbor duties are flagged for it without any date window.
    /// </summary>
    public void DeleteDutyById(int a)
    {
        using IDisposable i = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280828545));
        Duty assignment = Duties.FirstOrDefault(a0 => a0.ID == a);

        if (assignment != null)
        {
            long logicalDeleteTimestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.DutiesTimestamp = logicalDeleteTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            //after the timestamp is set, check if is to send to app 
            if (CongregationApp.AppEnabled && assignment.AssignTo != AssignToTypes.NeighborCongregation)
            {
                assignment.SendToApp = true;
            }

            DiagnosticLogger.RecordObjectChange(this, assignment, true, false, false);

            assignment.Delete(logicalDeleteTimestamp);

            DiagnosticLogHelper.RecordFieldChange(assignment, StringResolver.GetString(-280922194));

            FlagState26 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(StringResolver.GetString(-280944640));
            RaisePropertyChanged(StringResolver.GetString(-280828615));
        }
    }

    /// <summary>
    /// The duty counterpart of MarkAssignmentsDirty, setting FlagState26 instead of FlagState25.
    /// </summary>
    internal void MarkDutiesDirty()
    {
        FlagState26 = true;

        ScheduleLogWrite();
    }
}
