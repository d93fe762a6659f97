/*
 * Person-list filtering and the away-period store for the congregation view model. Several
 * selector properties keep their values in shared counter fields and raise change notices for the
 * dependent properties the UI binds to. A switch narrows the e-mail recipient list by assignment
 * type, and a collection view sorts and groups persons by household. Away periods are loaded from
 * the repository, added, edited and soft-deleted. Each change stamps a shared timestamp, can
 * schedule a sync or mark the item for the app, and then flags and schedules a log write.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Data;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region Lists

    /// <summary>
    /// Filters EmailToPersonsFilter by the assignment type held in SelectedEmailToAssignFilter.
    /// Value 0 returns EmailToPersonsFilter itself, not a copy. Values 1 to 43 each build a new
    /// list of persons whose matching flag is set. For example, 15 keeps only persons with
    /// UseForCBS. Any other value, including a negative one, gives an empty list.
    /// </summary>
    public List<Person> EmailToPersonsAssignFilter
    {
        get
        {
            return SelectedEmailToAssignFilter switch
            {
                0 => EmailToPersonsFilter,

                1 => EmailToPersonsFilter.Where(a => a.UseForChairman).ToList(),

                2 => EmailToPersonsFilter.Where(a => a.UseForAuxiliaryCounselor).ToList(),

                3 => EmailToPersonsFilter.Where(a => a.UseForPrayers).ToList(),

                4 => EmailToPersonsFilter.Where(a => a.UseForTreasuresTalk).ToList(),

                5 => EmailToPersonsFilter.Where(a => a.UseForTreasuresGems).ToList(),

                6 => EmailToPersonsFilter.Where(a => a.UseForTreasuresBR).ToList(),

                7 => EmailToPersonsFilter.Where(a => a.CLMStudent).ToList(),

                8 => EmailToPersonsFilter.Where(a => a.UseForApplyIC).ToList(),

                9 => EmailToPersonsFilter.Where(a => a.UseForApplyRV).ToList(),

                10 => EmailToPersonsFilter.Where(a => a.UseForApplyBS).ToList(),

                11 => EmailToPersonsFilter.Where(a => a.UseForApplyExplaining).ToList(),

                12 => EmailToPersonsFilter.Where(a => a.UseForApplyStudentTalk).ToList(),

                13 => EmailToPersonsFilter.Where(a => a.UseForApplyAssistant).ToList(),

                14 => EmailToPersonsFilter.Where(a => a.UseForLivingParts).ToList(),

                15 => EmailToPersonsFilter.Where(a => a.UseForCBS).ToList(),

                16 => EmailToPersonsFilter.Where(a => a.UseForCBSReader).ToList(),

                17 => EmailToPersonsFilter.Where(a => a.UseForPublicTalksLocal).ToList(),

                18 => EmailToPersonsFilter.Where(a => a.UseForPublicTalksAway).ToList(),

                19 => EmailToPersonsFilter.Where(a => a.UseForWeekendChairman).ToList(),

                20 => EmailToPersonsFilter.Where(a => a.UseForWatchtowerReader).ToList(),

                21 => EmailToPersonsFilter.Where(a => a.UseForCustomWeekendAssignment1).ToList(),

                22 => EmailToPersonsFilter.Where(a => a.UseForCustomWeekendAssignment2).ToList(),

                23 => EmailToPersonsFilter.Where(a => a.UseForHospitality).ToList(),

                24 => EmailToPersonsFilter.Where(a => a.UseForPublicWitnessing).ToList(),

                25 => EmailToPersonsFilter.Where(a => a.UseForConductFSGroups).ToList(),

                26 => EmailToPersonsFilter.Where(a => a.UseForCustomFS).ToList(),

                27 => EmailToPersonsFilter.Where(a => a.UseForFSPrayers).ToList(),

                28 => EmailToPersonsFilter.Where(a => a.UseForDuty1).ToList(),

                29 => EmailToPersonsFilter.Where(a => a.UseForDuty2).ToList(),

                30 => EmailToPersonsFilter.Where(a => a.UseForDuty3).ToList(),

                31 => EmailToPersonsFilter.Where(a => a.UseForDuty4).ToList(),

                32 => EmailToPersonsFilter.Where(a => a.UseForDuty5).ToList(),

                33 => EmailToPersonsFilter.Where(a => a.UseForDuty6).ToList(),

                34 => EmailToPersonsFilter.Where(a => a.UseForDuty7).ToList(),

                35 => EmailToPersonsFilter.Where(a => a.UseForDuty8).ToList(),

                36 => EmailToPersonsFilter.Where(a => a.UseForDuty9).ToList(),

                37 => EmailToPersonsFilter.Where(a => a.UseForMaintenance).ToList(),

                38 => EmailToPersonsFilter.Where(a => a.UseForCleaningType1).ToList(),

                39 => EmailToPersonsFilter.Where(a => a.UseForCleaningType2).ToList(),

                40 => EmailToPersonsFilter.Where(a => a.UseForCleaningType3).ToList(),

                41 => EmailToPersonsFilter.Where(a => a.UseForCleaningType4).ToList(),

                42 => EmailToPersonsFilter.Where(a => a.UseForGardenCareType1).ToList(),

                43 => EmailToPersonsFilter.Where(a => a.UseForGardenCareType2).ToList(),

                _ => [],
            };
        }
    }

    public ICollectionView PersonsFamilyFilter
    {
        get
        {
            // The default view is shared by every binding to PersonsFilter, so the settings below
            // apply to all of them.
            ICollectionView view = CollectionViewSource.GetDefaultView(PersonsFilter);

            // The sort and group settings are cleared on every get, so repeated reads do not stack
            // duplicate groupings on the shared view.
            view.SortDescriptions.Clear();
            view.GroupDescriptions.Clear();

            // CustomSort exists only on ListCollectionView. Other view types keep whatever order
            // the cleared SortDescriptions leave.
            if (view is ListCollectionView lcv)
            {
                lcv.CustomSort = new PersonComparer(this);
            }

            // Groups persons by their HouseholdHead value, passed through the converter, so each
            // household shows as one group.
            view.GroupDescriptions.Add(
                new PropertyGroupDescription(
                    "HouseholdHead",
                    new ProgramUIValueConverter(this)
                )
            );

            return view;
        }
    }

    #endregion

    #region Selected

    /// <summary>
    /// The index is stored in ScrollOffset. Other members that read or write ScrollOffset therefore
    /// see and change this selection.
    /// </summary>
    public int SelectedGroupIndex
    {
        get => ScrollOffset;
        set
        {
            if (ScrollOffset != value)
            {
                ScrollOffset = value;

                // The notices let bindings re-read the properties that depend on this index. One
                // of them uses a property name resolved at runtime.
                RaisePropertyChanged(nameof(SelectedGroupIndex));
                RaisePropertyChanged(nameof(SelectedFieldServiceGroup));
                RaisePropertyChanged(nameof(IsSingleGroupSelected));
                RaisePropertyChanged("IsGroupOperationsEnabled");
                RaisePropertyChanged("DidAttendMoreRB");
                RaisePropertyChanged("IsReportOperationsEnabled");
                RaisePropertyChanged(StringResolver.GetString(-280822319));
            }
        }
    }

    /// <summary>
    /// When the index is outside FieldServiceGroupsListWithAll, or the element there is null, this
    /// returns a new group with ID 0 instead of throwing.
    /// </summary>
    public FieldServiceGroup SelectedFieldServiceGroup =>
        FieldServiceGroupsListWithAll.ElementAtOrDefault(SelectedGroupIndex) == null
            ? new FieldServiceGroup { ID = 0 }
            : FieldServiceGroupsListWithAll[SelectedGroupIndex];

    /// <summary>
    /// Only index 0 counts as not a single group. Any other index, even one past the end of the
    /// list, counts as a single group.
    /// </summary>
    public bool IsSingleGroupSelected => SelectedGroupIndex != 0;

    /// <summary>
    /// The value is stored in PendingCount and shares that field with any other code that uses it.
    /// </summary>
    public int SelectedPersonFilter
    {
        get => PendingCount;
        set
        {
            if (PendingCount != value)
            {
                PendingCount = value;

                RaisePropertyChanged(nameof(SelectedPersonFilter));
                RaisePropertyChanged("IsGroupOperationsEnabled");
                RaisePropertyChanged("DidAttendMoreRB");
                RaisePropertyChanged("IsReportOperationsEnabled");
                RaisePropertyChanged(StringResolver.GetString(-280822319));
            }
        }
    }

    /// <summary>
    /// The value is stored in SuccessCount. A change notifies only the report-related dependents.
    /// </summary>
    public int SelectedAssignFilter
    {
        get => SuccessCount;
        set
        {
            if (SuccessCount != value)
            {
                SuccessCount = value;

                RaisePropertyChanged(nameof(SelectedAssignFilter));
                RaisePropertyChanged("IsReportOperationsEnabled");
                RaisePropertyChanged(StringResolver.GetString(-280822319));
            }
        }
    }

    /// <summary>
    /// Starts as an empty string, so readers never see null unless a caller assigns null.
    /// </summary>
    private string _personSearchText = "";

    /// <summary>
    /// A change also re-notifies SelectedPerson, because the current person selection depends on
    /// the search text.
    /// </summary>
    public string PersonSearchText
    {
        get => _personSearchText;
        set
        {
            if (_personSearchText != value)
            {
                _personSearchText = value;

                RaisePropertyChanged(nameof(PersonSearchText));
                RaisePropertyChanged("SelectedPerson");
                RaisePropertyChanged("IsGroupOperationsEnabled");
                RaisePropertyChanged("IsReportOperationsEnabled");
                RaisePropertyChanged("DidAttendMoreRB");
                RaisePropertyChanged(StringResolver.GetString(-280822319));
            }
        }
    }

    /// <summary>
    /// The value is stored in FailureCount. A change refreshes the two mail-availability
    /// properties.
    /// </summary>
    public int SelectedEmailToPersonsFilter
    {
        get => FailureCount;
        set
        {
            if (FailureCount != value)
            {
                FailureCount = value;

                RaisePropertyChanged(nameof(SelectedEmailToPersonsFilter));
                RaisePropertyChanged("CanMailMeetingSchedule");
                RaisePropertyChanged("CanMailFieldServiceReport");
            }
        }
    }

    /// <summary>
    /// The value is stored in TotalCount and chooses the branch of the switch in
    /// EmailToPersonsAssignFilter.
    /// </summary>
    public int SelectedEmailToAssignFilter
    {
        get => TotalCount;
        set
        {
            if (TotalCount != value)
            {
                TotalCount = value;

                RaisePropertyChanged(nameof(SelectedEmailToAssignFilter));
                RaisePropertyChanged("CanMailFieldServiceReport");
            }
        }
    }
    #endregion

    #region Away Periods

    /// <summary>
    /// Holds every loaded away period, including soft-deleted ones.
    /// </summary>
    public ObservableCollection<AwayPeriod> AwayPeriods

    {
        get => awayPeriods;
        set
        {
            if (awayPeriods != value)
            {
                awayPeriods = value;

                RaisePropertyChanged(nameof(AwayPeriods));
            }
        }
    }

    /// <summary>
    /// Builds a new list on each read that holds only the periods whose Deleted flag is not set.
    /// </summary>
    public List<AwayPeriod> AwayPeriodsList =>
    [
        .. AwayPeriods.Where(a => !a.Deleted)
    ];
   
    #endregion

    #region Load & Save Away Period

    /// <summary>
    /// Appends the repository's periods to AwayPeriods without clearing it first. Periods whose
    /// ExpiryDate is already past are only logged, never added. Returns (true, empty string) on
    /// success. If an exception occurs, it is logged and returned as (false, message), and any
    /// periods added before the failure stay in the collection.
    /// </summary>
    public (bool Success, string Error) LoadAwayPeriods(bool shouldSkipLocalChanges)
    {
        try
        {
            var awayPeriodsFromRepo = DataService.LoadAwayPeriods(ProgramConstants.MY_DATA_FOLDER, shouldSkipLocalChanges);

            // The loop runs over a ToList snapshot, so it does not enumerate the repository result
            // directly while items are handled.
            foreach (var awayPeriod in awayPeriodsFromRepo.ToList())
            {
                if (AccessRules.IsValidPastDate(awayPeriod.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, awayPeriod);

                    // Dropping an expired period changes the stored data, so the change is flagged
                    // and a log write is scheduled.
                    FlagState18 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(awayPeriod);

                    // Hooks the item's PropertyChanged to PropertyChangeHandler20 before it joins
                    // the collection.
                    awayPeriod.PropertyChanged += PropertyChangeHandler20;

                    // The add runs on the UI dispatcher because WPF collections bound to controls
                    // must be changed on that thread.
                    Application.Current.Dispatcher.Invoke(() =>
                        AwayPeriods.Add(awayPeriod)
                    );

                    // A converted legacy person ID means the data differs from what was loaded, so
                    // it is flagged for writing as well.
                    if (awayPeriod.WasLegacyPersonIDConverted)
                    {
                        FlagState18 = true;
                        ScheduleLogWrite();
                    }
                }
            }

            RaisePropertyChanged(nameof(AwayPeriodsList));
            RaisePropertyChanged(nameof(AwayPeriods));

            return (true, string.Empty);
        }
        catch (Exception e)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed,
                "Load Away Periods Repository",
                () => $"An error occurred: {e}",
                true
            );

            return (false, $"An exception occurred when loading Away Periods: {e}");
        }
    }

    public void SaveAwayPeriod(AwayPeriod newAwayPeriodItem, bool shouldSkipDbSave)
    {
        // The using scope closes the diagnostic operation when the method returns, on every path.
        using var __ = DiagnosticLogHelper.BeginOperation(
            "Add Away Period",
            () => $"Person ID: {newAwayPeriodItem.PersonID}"
        );

        DiagnosticLogHelper.RememberRecord(newAwayPeriodItem);

        newAwayPeriodItem.PropertyChanged += PropertyChangeHandler20;

        Application.Current.Dispatcher.Invoke(() =>
        {
            AwayPeriods.Add(newAwayPeriodItem);

        });

        // When shouldSkipDbSave is true, the item is still added, flagged and logged, but it gets
        // no new timestamp, no sync and no app flag.
        if (!shouldSkipDbSave)
        {
            DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;
            // The item gets the same value as the collection-wide timestamp, so both record the
            // same moment of change.
            newAwayPeriodItem.Timestamp = DataTimestamps.AwayPeriodsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            // Compares dates only. A ToDate of today still counts as current, so it is sent to the
            // app, while a ToDate of yesterday is not.
            if (CongregationApp.AppEnabled && newAwayPeriodItem.ToDate.Date >= DateTime.Now.Date &&
               (CongregationApp.AppAllowAwayPeriods || CongregationApp.AppShowPublisherInformationAwayPeriods)
                )
            {
                newAwayPeriodItem.SendToApp = true;
            }

        }

        FlagState18 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, newAwayPeriodItem, newAwayPeriodItem.Deleted, shouldSkipDbSave, false);
        RaisePropertyChanged(nameof(AwayPeriodsList));
        RaisePropertyChanged(nameof(AwayPeriods));
    }


    #endregion

    #region Event Handlers

    /// <summary>
    /// Expects sender to be an AwayPeriod, because the cast below would throw for any other type.
    /// </summary>
    private void OnAwayPeriodPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        var item = (AwayPeriod)sender!;

        // Any property edit restamps both the collection timestamp and the item's own timestamp
        // with the same value.
        DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;
        item.Timestamp = DataTimestamps.AwayPeriodsTimestamp;

        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }

        if (CongregationApp.AppEnabled && item.ToDate.Date >= DateTime.Now.Date &&
            (CongregationApp.AppAllowAwayPeriods || CongregationApp.AppShowPublisherInformationAwayPeriods)
             )
        {
            item.SendToApp = true;
        }

        // Only a period that has not ended (a ToDate of today still counts) triggers a
        // speaker-sharing sync, and only for a person who gives public talks away.
        if(CongregationSchedule.PublicSpeakerSharingEnabled && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit &&
      item.ToDate.Date >= DateTime.Now.Date)
        {
            // If no person in PersonsListHere has the period's PersonID, speaker is null and no
            // speaker sync is queued.
            var speaker = PersonsListHere.FirstOrDefault(p => p.ID == item.PersonID);

            if (speaker != null && speaker.UseForPublicTalksAway)
            {
                QueuePublicSpeakerSharingSync();
            }
        }

        // Every edit marks the data for saving and schedules a log write, whichever of the
        // conditions above held.
        FlagState18 = true;
        ScheduleLogWrite();
    }
    #endregion

    #region Delete Away Period


    /// <summary>
    /// Finds the period by ID. If no period has that ID, nothing happens: no timestamp, no flag and
    /// no notices.
    /// </summary>
    public void DeleteAwayPeriod(int ID)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(
          "Delete Away Period",
          null
        );

        var awayPeriodFromList = AwayPeriods.FirstOrDefault(a => a.ID == ID);

        if (awayPeriodFromList != null)
        {
            // One timestamp is taken and used both for the collection-wide stamp and for the
            // item's Delete call, so the two match.
            var currentTimestamp = HelperMethods.GetTimestampUtcNow;

            DataTimestamps.AwayPeriodsTimestamp = currentTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            // Same date-only rule as when saving. Deleting a period that has already ended does
            // not mark it for the app.
            if (CongregationApp.AppEnabled && awayPeriodFromList.ToDate.Date >= DateTime.Now.Date &&
                (CongregationApp.AppAllowAwayPeriods || CongregationApp.AppShowPublisherInformationAwayPeriods)
                 )
            {
                awayPeriodFromList.SendToApp = true;
            }

            // The change is recorded as a deletion before Delete runs, while the item still holds
            // its earlier state.
            DiagnosticLogger.RecordObjectChange(this, awayPeriodFromList, true, false, false);

            // A soft delete: the item stays in AwayPeriods but drops out of AwayPeriodsList, which
            // filters on Deleted.
            awayPeriodFromList.Delete(currentTimestamp);

            DiagnosticLogHelper.RecordFieldChange(awayPeriodFromList, nameof(awayPeriodFromList.Deleted));

            FlagState18 = true;
            ScheduleLogWrite();

            // AwayPeriodsList is notified because the deleted item no longer appears in it.
            RaisePropertyChanged(nameof(AwayPeriodsList));
            RaisePropertyChanged(nameof(AwayPeriods));
        }
    }
    #endregion
}
