using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models;

public partial class NWSDataObject : ObservableObject
{
    /// <summary>
    /// The index selects one assignment flag. 0 returns EmailToPersonsFilter itself, not a copy,
    /// and any index outside 0 to 43 gives an empty list. The list is rebuilt on every get.
    /// </summary>
    public List<Person> EmailToPersonsAssignFilter
    {
        get
        {
            switch (SelectedEmailToAssignFilter)
            {
                case 0: return EmailToPersonsFilter;
                case 1: return EmailToPersonsFilter.Where(x => x.UseForChairman).ToList();
                case 2: return EmailToPersonsFilter.Where(x => x.UseForAuxiliaryCounselor).ToList();
                case 3: return EmailToPersonsFilter.Where(x => x.UseForPrayers).ToList();
                case 4: return EmailToPersonsFilter.Where(x => x.UseForTreasuresTalk).ToList();
                case 5: return EmailToPersonsFilter.Where(x => x.UseForTreasuresGems).ToList();
                case 6: return EmailToPersonsFilter.Where(x => x.UseForTreasuresBR).ToList();
                case 7: return EmailToPersonsFilter.Where(x => x.CLMStudent).ToList();
                case 8: return EmailToPersonsFilter.Where(x => x.UseForApplyIC).ToList();
                case 9: return EmailToPersonsFilter.Where(x => x.UseForApplyRV).ToList();
                case 10: return EmailToPersonsFilter.Where(x => x.UseForApplyBS).ToList();
                case 11: return EmailToPersonsFilter.Where(x => x.UseForApplyExplaining).ToList();
                case 12: return EmailToPersonsFilter.Where(x => x.UseForApplyStudentTalk).ToList();
                case 13: return EmailToPersonsFilter.Where(x => x.UseForApplyAssistant).ToList();
                case 14: return EmailToPersonsFilter.Where(x => x.UseForLivingParts).ToList();
                case 15: return EmailToPersonsFilter.Where(x => x.UseForCBS).ToList();
                case 16: return EmailToPersonsFilter.Where(x => x.UseForCBSReader).ToList();
                case 17: return EmailToPersonsFilter.Where(x => x.UseForPublicTalksLocal).ToList();
                case 18: return EmailToPersonsFilter.Where(x => x.UseForPublicTalksAway).ToList();
                case 19: return EmailToPersonsFilter.Where(x => x.UseForWeekendChairman).ToList();
                case 20: return EmailToPersonsFilter.Where(x => x.UseForWatchtowerReader).ToList();
                case 21: return EmailToPersonsFilter.Where(x => x.UseForCustomWeekendAssignment1).ToList();
                case 22: return EmailToPersonsFilter.Where(x => x.UseForCustomWeekendAssignment2).ToList();
                case 23: return EmailToPersonsFilter.Where(x => x.UseForHospitality).ToList();
                case 24: return EmailToPersonsFilter.Where(x => x.UseForPublicWitnessing).ToList();
                case 25: return EmailToPersonsFilter.Where(x => x.UseForConductFSGroups).ToList();
                case 26: return EmailToPersonsFilter.Where(x => x.UseForCustomFS).ToList();
                case 27: return EmailToPersonsFilter.Where(x => x.UseForFSPrayers).ToList();
                case 28: return EmailToPersonsFilter.Where(x => x.UseForDuty1).ToList();
                case 29: return EmailToPersonsFilter.Where(x => x.UseForDuty2).ToList();
                case 30: return EmailToPersonsFilter.Where(x => x.UseForDuty3).ToList();
                case 31: return EmailToPersonsFilter.Where(x => x.UseForDuty4).ToList();
                case 32: return EmailToPersonsFilter.Where(x => x.UseForDuty5).ToList();
                case 33: return EmailToPersonsFilter.Where(x => x.UseForDuty6).ToList();
                case 34: return EmailToPersonsFilter.Where(x => x.UseForDuty7).ToList();
                case 35: return EmailToPersonsFilter.Where(x => x.UseForDuty8).ToList();
                case 36: return EmailToPersonsFilter.Where(x => x.UseForDuty9).ToList();
                case 37: return EmailToPersonsFilter.Where(x => x.UseForMaintenance).ToList();
                case 38: return EmailToPersonsFilter.Where(x => x.UseForCleaningType1).ToList();
                case 39: return EmailToPersonsFilter.Where(x => x.UseForCleaningType2).ToList();
                case 40: return EmailToPersonsFilter.Where(x => x.UseForCleaningType3).ToList();
                case 41: return EmailToPersonsFilter.Where(x => x.UseForCleaningType4).ToList();
                case 42: return EmailToPersonsFilter.Where(x => x.UseForGardenCareType1).ToList();
                case 43: return EmailToPersonsFilter.Where(x => x.UseForGardenCareType2).ToList();
                default: return new List<Person>();
            }
        }
    }

    /// <summary>
    ///     Filter used for the Persons grid.
    ///     Returns a group by filtered list that does uses the PersonSearchText.
    /// </summary>
    public ICollectionView PersonsFamilyFilter
    {
        get
        {
            // The sort descriptions apply in order: family ID, then head first (true sorts before
            // false when descending), then the oldest date of birth first.
            var view = CollectionViewSource.GetDefaultView(PersonsFilter);

            //Sort the members of the families
            view.SortDescriptions.Add(new SortDescription("FamilyID", ListSortDirection.Ascending));
            //Group the families
            view.GroupDescriptions.Add(new PropertyGroupDescription("FamilyName"));
            //Sort the head of the family first
            view.SortDescriptions.Add(new SortDescription("FamilyHead", ListSortDirection.Descending));
            //Sort by date of birth
            view.SortDescriptions.Add(new SortDescription("DOB", ListSortDirection.Ascending));
            return view;
        }
    }

    public int SelectedGroupIndex
    {
        get { return _selectedGroupIndex; }
        set
        {
            if (_selectedGroupIndex == value)
                return;

            _selectedGroupIndex = value;

            // The dependent lists are computed in getters, so every property built from the group
            // index must be notified here or bound views stay stale.
            RaisePropertyChanged("SelectedGroupIndex");
            RaisePropertyChanged("SelectedFieldServiceGroup");
            RaisePropertyChanged("IsSingleGroupSelected");
            RaisePropertyChanged("PersonsFilter");
            RaisePropertyChanged("PersonsFamilyFilter");
            RaisePropertyChanged("PersonsAssignFilter");
            RaisePropertyChanged("PersonsAssignFilteredBySearch");
        }
    }

    public FieldServiceGroup SelectedFieldServiceGroup
    {
        get
        {
            // An index past the end of the list gives a placeholder group with ID 0 instead of
            // null or an exception.
            return FieldServiceGroupsListWithAll.ElementAtOrDefault(SelectedGroupIndex) is null
                ? new FieldServiceGroup { ID = 0 }
                : FieldServiceGroupsListWithAll[SelectedGroupIndex];
        }
    }

    public bool IsSingleGroupSelected
    {
        // Index 0 means no single group is chosen.
        get { return SelectedGroupIndex != 0; }
    }

    public int SelectedPersonFilter
    {
        get { return _selectedPersonFilter; }
        set
        {
            if (_selectedPersonFilter == value)
                return;

            _selectedPersonFilter = value;

            RaisePropertyChanged("SelectedPersonFilter");
            RaisePropertyChanged("PersonsFilter");
            RaisePropertyChanged("PersonsFamilyFilter");
            RaisePropertyChanged("PersonsAssignFilter");
            RaisePropertyChanged("PersonsAssignFilteredBySearch");
        }
    }

    public int SelectedAssignFilter
    {
        get { return _selectedAssignFilter; }
        set
        {
            if (_selectedAssignFilter == value)
                return;

            _selectedAssignFilter = value;

            RaisePropertyChanged("SelectedAssignFilter");
            RaisePropertyChanged("PersonsAssignFilter");
            RaisePropertyChanged("PersonsAssignFilteredBySearch");
        }
    }

    public string PersonSearchText
    {
        get { return _personSearchText; }
        set
        {
            if (_personSearchText == value)
                return;

            _personSearchText = value;

            // Only the search text also affects PersonsFilteredBySearch.
            RaisePropertyChanged("PersonSearchText");
            RaisePropertyChanged("PersonsFilteredBySearch");
            RaisePropertyChanged("PersonsFilter");
            RaisePropertyChanged("PersonsAssignFilter");
            RaisePropertyChanged("PersonsFamilyFilter");
            RaisePropertyChanged("PersonsAssignFilteredBySearch");
        }
    }

    public int SelectedEmailToPersonsFilter
    {
        get { return _selectedEmailToPersonsFilter; }
        set
        {
            if (_selectedEmailToPersonsFilter == value)
                return;

            _selectedEmailToPersonsFilter = value;

            RaisePropertyChanged("SelectedEmailToPersonsFilter");
            RaisePropertyChanged("EmailToPersonsFilter");
            RaisePropertyChanged("EmailToPersonsAssignFilter");
        }
    }

    public int SelectedEmailToAssignFilter
    {
        get { return _selectedEmailToAssignFilter; }
        set
        {
            if (_selectedEmailToAssignFilter == value)
                return;

            _selectedEmailToAssignFilter = value;

            // Only the assignment view depends on this index. EmailToPersonsFilter itself is
            // unaffected.
            RaisePropertyChanged("SelectedEmailToAssignFilter");
            RaisePropertyChanged("EmailToPersonsAssignFilter");
        }
    }

    #region [Away Periods]

    public ObservableCollection<AwayPeriod> AwayPeriods
    {
        get { return _awayPeriods; }
        set
        {
            if (_awayPeriods == value)
                return;

            _awayPeriods = value;
            RaisePropertyChanged("AwayPeriods");
        }
    }

    /// <summary>
    /// Deleted entries stay in AwayPeriods. This recomputed copy leaves them out, so IsAway and
    /// IsAwayDateRange never match a deleted period.
    /// </summary>
    public List<AwayPeriod> AwayPeriodsList
    {
        get { return AwayPeriods.Where(x => !x.Deleted).ToList(); }
    }


    public (bool success, string message) LoadAwayPeriods(bool restoreFromBackup)
    {
        try
        {
            var awayPeriods = FileReader.LoadAwayPeriods(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup).ToList();

            foreach (var awayPeriod in awayPeriods)
            {
                // An expired period is never added to the collection. It is logged, and a save is
                // scheduled instead.
                if (!CongregationSharingHelpers.HasDataExpired(awayPeriod.ExpiryDate))
                {
                    awayPeriod.PropertyChanged += _awayPeriodChangedEventHandler;
                    // The collection is bound to WPF views, so it is changed on the UI thread.
                    // Invoke blocks until the add is done.
                    Application.Current.Dispatcher.Invoke(() => { AwayPeriods.Add(awayPeriod); });
                    continue;
                }

                LogWriter.WriteExpiredDataLog(this, awayPeriod);
                _savingAwayPeriods = true;
                StartResetSaveTimer();
            }

            RaisePropertyChanged("AwayPeriodsList");
            RaisePropertyChanged("AwayPeriods");

            return (true, "");
        }
        catch (Exception ex)
        {
            // Nothing is rethrown. The message carries the full exception text, and periods added
            // before the failure stay in the collection.
            return (false, $"LoadAwayPeriods Error: {ex}");
        }
    }

    public void AddUpdateAwayPeriod(AwayPeriod awayPeriod, bool fromSharing)
    {
        awayPeriod.PropertyChanged += _awayPeriodChangedEventHandler;

        Application.Current.Dispatcher.Invoke(() =>
        {
            // An existing ID is replaced at the same position. Otherwise the period is appended,
            // so loading never removes entries that are already present.
            var awayPeriodInfo = AwayPeriods.FirstOrDefault(x => x.ID == awayPeriod.ID);
            var index = awayPeriodInfo is not null ? AwayPeriods.IndexOf(awayPeriodInfo) : -1;

            if (index != -1)
                AwayPeriods[index] = awayPeriod;
            else
                AwayPeriods.Add(awayPeriod);
        });

        // Data received through sharing keeps the timestamp it arrived with and does not start
        // another send or app sync. Only local edits are restamped and pushed out.
        if (!fromSharing)
        {
            DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;
            awayPeriod.Timestamp = DataTimestamps.AwayPeriodsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            if (CongregationApp.AppEnabled)
            {
                // Only periods ending today or later flag app sync. Edits to past periods are not
                // pushed to the app.
                if (awayPeriod.ToDate.Date >= DateTime.Now.Date)
                {
                    if (CongregationApp.AppAllowAwayPeriods)
                    {
                        var person = PersonsList.FirstOrDefault(x => x.ID == awayPeriod.PersonID);
                        if (person is not null)
                            person.SendToApp = true;
                    }

                    if (CongregationApp.AppShowPublisherInformationAwayPeriods)
                        PublishersSendToApp = true;
                }
            }
        }

        _savingAwayPeriods = true;
        StartResetSaveTimer();

        LogWriter.WriteAddUpdateDeleteDataLog(this, awayPeriod, awayPeriod.Deleted, fromSharing, false);

        RaisePropertyChanged("AwayPeriodsList");
        RaisePropertyChanged("AwayPeriods");
    }

    /// <summary>
    /// Property edits on any subscribed period come here. They get the same restamping and sync as
    /// a local AddUpdateAwayPeriod, plus the public speaker sharing check.
    /// </summary>
    private void AwayPeriodChanged(object sender, PropertyChangedEventArgs e)
    {
        var awayPeriod = (AwayPeriod)sender;

        DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;
        awayPeriod.Timestamp = DataTimestamps.AwayPeriodsTimestamp;

        if (Congregation.CongregationSharingEnabled)
        {
            StartSendSharedDataTimer();
        }

        if (CongregationApp.AppEnabled)
        {
            if (awayPeriod.ToDate.Date >= DateTime.Now.Date)
            {
                if (CongregationApp.AppAllowAwayPeriods)
                {
                    var person = PersonsList.FirstOrDefault(x => x.ID == awayPeriod.PersonID);
                    if (person is not null)
                        person.SendToApp = true;
                }

                if (CongregationApp.AppShowPublisherInformationAwayPeriods)
                    PublishersSendToApp = true;
            }
        }

        if (CongregationSchedule.PublicSpeakerSharingEnabled
            && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit
            && awayPeriod.ToDate < DateTime.Now)
        {
            var awayPerson = PersonsListHere.FirstOrDefault(x => x.ID == awayPeriod.PersonID);

            if (awayPerson is not null && awayPerson.UseForPublicTalksAway)
                StartSendPublicSpeakerSharingDataTimer();
        }

        _savingAwayPeriods = true;
        StartResetSaveTimer();
    }

    /// <summary>
    /// An unknown ID does nothing. There is no sharing flag here, so every delete is treated as a
    /// local change.
    /// </summary>
    public void DeleteAwayPeriod(int id)
    {
        var awayPeriod = AwayPeriods.FirstOrDefault(x => x.ID == id);
        if (awayPeriod is null)
            return;

        var timestamp = HelperMethods.GetTimestampUtcNow;

        DataTimestamps.AwayPeriodsTimestamp = timestamp;

        if (Congregation.CongregationSharingEnabled)
        {
            StartSendSharedDataTimer();
        }

        if (CongregationApp.AppEnabled)
        {
            if (awayPeriod.ToDate.Date >= DateTime.Now.Date)
            {
                if (CongregationApp.AppAllowAwayPeriods)
                {
                    var person = PersonsList.FirstOrDefault(x => x.ID == awayPeriod.PersonID);
                    if (person is not null)
                        person.SendToApp = true;
                }

                if (CongregationApp.AppShowPublisherInformationAwayPeriods)
                    PublishersSendToApp = true;
            }
        }

        LogWriter.WriteAddUpdateDeleteDataLog(this, awayPeriod, true, false, false);

        // Deletion only marks the entry, using the same timestamp as the collection, so it stays
        // in AwayPeriods. The log call above runs first, while the entry is still unmarked, which
        // is why the deleted flag is passed explicitly as true.
        awayPeriod.Delete(timestamp);

        _savingAwayPeriods = true;
        StartResetSaveTimer();

        RaisePropertyChanged("AwayPeriodsList");
        RaisePropertyChanged("AwayPeriods");
    }

    public void UpdateAllAwayPeriodsTimestamp()
    {
        DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;

        // Deleted entries are included and get the same timestamp as the collection.
        foreach (var awayPeriod in AwayPeriods.ToList())
        {
            awayPeriod.Timestamp = DataTimestamps.AwayPeriodsTimestamp;
        }
    }

    public void ClearAllAwayPeriods(bool pullData = false)
    {
        // Deleted entries go too, since they live in the same collection. The timestamp is set to
        // -1 when pullData is set and to 0 otherwise.
        AwayPeriods.Clear();

        if (pullData)
            DataTimestamps.AwayPeriodsTimestamp = -1;
        else
            DataTimestamps.AwayPeriodsTimestamp = 0;

        _savingAwayPeriods = true;
        StartResetSaveTimer();
    }

    /// <summary>
    /// The ID is a random seven-digit number from 1000000 to 9999998, because the upper bound of
    /// Random.Next is exclusive. IDs of deleted entries count as taken. After 10000 clashes, a
    /// value is returned without any check.
    /// </summary>
    public int AwayPeriodsNextID()
    {
        for (var i = 0; i < 10000; i++)
        {
            var id = Random.Next(1000000, 9999999);

            if (AwayPeriods.Any(x => x.ID == id))
                continue;

            return id;
        }

        return Random.Next(1000000, 9999999);
    }

    /// <summary>
    /// Both ends are inclusive and the time of day is ignored. A period from 3 to 5 March is true
    /// for the 3rd, 4th and 5th.
    /// </summary>
    public bool IsAway(string personID, DateTime date)
    {
        return AwayPeriodsList.Any(x => x.PersonID == personID && x.FromDate.Date <= date.Date && x.ToDate.Date >= date.Date);
    }

    /// <summary>
    /// This is an overlap test, not containment: any shared day is enough. A period from 10 to 12
    /// against a range from 12 to 20 is true, since 10 &lt;= 20 and 12 &gt;= 12.
    /// </summary>
    public bool IsAwayDateRange(string personID, DateTime startDate, DateTime endDate)
    {
        return AwayPeriodsList.Any(x => x.PersonID == personID && x.FromDate.Date <= endDate.Date && x.ToDate.Date >= startDate.Date);
    }

    #endregion
}
