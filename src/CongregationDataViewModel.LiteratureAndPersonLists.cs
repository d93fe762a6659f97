/*
 * Keeps the view model's literature items, literature requests and persons in observable
 * collections and changes them in step with shared timestamps and logging. Add-or-update calls run
 * on the UI dispatcher. They replace the entry with the same ID in place or append a new one.
 * Single deletes call the record's Delete with a fresh timestamp and leave it in the collection,
 * and the filtered list properties hide it. A change stamps that collection's timestamp in
 * DataTimestamps and schedules a sync when congregation sharing is enabled, then sets a
 * per-collection flag and schedules a log write. Loading skips expired records and subscribes a
 * change handler to each record it keeps, and every person list is rebuilt from Persons on each
 * read.
 */
using CsvHelper;
using CsvHelper.Configuration;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region Literature

    /// <summary>
    /// Subscribes PropertyChangeHandler18 to the item, then inserts or replaces it on the
    /// dispatcher. When disableUISync is true, neither the collection timestamp nor the item's
    /// Timestamp is touched and no sync is scheduled, but FlagState12, the log write and the change
    /// notifications still happen.
    /// </summary>
    public void AddOrUpdateLiteratureItem(LiteratureItem literatureItem, bool disableUISync)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("AddOrUpdateLiteratureItem", () => new
        {
            disableUISync
        });

        DiagnosticLogHelper.RememberRecord(literatureItem);
        literatureItem.PropertyChanged += PropertyChangeHandler18;

        Application.Current.Dispatcher.Invoke(() =>
        {
            // Looks up the existing entry by ID and gets its position. When no entry matches, _i
            // is null and i is -1.
            var _i = LiteratureItems.FirstOrDefault(by => by.ID == literatureItem.ID); int i = _i is null ? -1 : LiteratureItems.IndexOf(_i);
            // _i is null when the item is new, so the replacement is recorded against no previous
            // record.
            DiagnosticLogHelper.RecordReplacement(_i, literatureItem);

            // Assigning by index keeps the entry's position and raises a Replace notification
            // instead of a Remove and Add pair.
            if (i != -1)
                LiteratureItems[i] = literatureItem;
            else
                LiteratureItems.Add(literatureItem);
        });

        if (!disableUISync)
        {
            DataTimestamps.LiteratureItemsTimestamp = HelperMethods.GetTimestampUtcNow;
            // The item gets exactly the collection timestamp just set, so the two values match.
            literatureItem.Timestamp = DataTimestamps.LiteratureItemsTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
        }

        FlagState12 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, literatureItem, literatureItem.Deleted, disableUISync, false);

        // LiteratureItemsList is derived, so it is raised along with the collection itself.
        RaisePropertyChanged(nameof(LiteratureItems));
        RaisePropertyChanged(nameof(LiteratureItemsList));
    }

    /// <summary>
    /// Does nothing for an unknown ID. A match stays in LiteratureItems, and its Delete receives
    /// the same timestamp that was written to the collection timestamp.
    /// </summary>
    public void DeleteLiteratureItemByID(int id)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("DeleteLiteratureItemByID");
        var _LiteratureItem = LiteratureItems.FirstOrDefault(item => item.ID == id);
        if (_LiteratureItem is not null)
        {
            var newTimestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.LiteratureItemsTimestamp = newTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            // The change is recorded with its deleted flag set to true before Delete runs on the
            // item.
            DiagnosticLogger.RecordObjectChange(this, _LiteratureItem, true, false, false);

            _LiteratureItem.Delete(newTimestamp);
            DiagnosticLogHelper.RecordFieldChange(_LiteratureItem, nameof(_LiteratureItem.Deleted));
            FlagState12 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(LiteratureItems));
            RaisePropertyChanged(nameof(LiteratureItemsList));
        }
    }

    /// <summary>
    /// Draws random nine-digit IDs from 100,000,000 to 999,999,999 and returns the first that no
    /// item uses. Deleted items still sit in the collection, so their IDs are not drawn again.
    /// After 10,000 colliding draws it throws InvalidOperationException.
    /// </summary>
    public int GetNextLiteratureItemID()
    {
        for (int i = 0; i < 10000; i++)
        {
            var _iD = RandomSource.Next(100_000_000, 1_000_000_000);
            if (!LiteratureItems.Any(item => item.ID == _iD))
                return _iD;
        }
        throw new InvalidOperationException("NoNextItemFileFoundTryAgain");
    }

    /// <summary>
    /// Stamps every item, deleted ones included, with one new collection timestamp. The loop runs
    /// over a ToList snapshot of the collection.
    /// </summary>
    public void SetAllLiteratureItemsAsModified()
    {
        DataTimestamps.LiteratureItemsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var item in LiteratureItems.ToList())
            item.Timestamp = DataTimestamps.LiteratureItemsTimestamp;
    }

    /// <summary>
    /// Removes the entries from memory outright rather than marking them deleted. When the sharing
    /// file is kept, the timestamp is reset to 0.
    /// </summary>
    public void DeleteAllLiteratureItems(bool deleteTheSharingFileToo)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("DeleteAllLiteratureItems");

        LiteratureItems.Clear();

        if (deleteTheSharingFileToo)
            DataTimestamps.LiteratureItemsTimestamp = -1; // Indicates that the user deleted the literature items
        else
            DataTimestamps.LiteratureItemsTimestamp = 0;

        FlagState12 = true;
        ScheduleLogWrite();
    }

    #endregion

    #region LiteratureRequests

    /// <summary>
    /// Raises a change only when a different collection instance is assigned.
    /// </summary>
    public ObservableCollection<LiteratureRequest> LiteratureRequests
    {
        get => literatureRequests;
        set
        {
            if (literatureRequests != value)
            {
                literatureRequests = value;
                RaisePropertyChanged(nameof(LiteratureRequests));
            }
        }
    }

    /// <summary>
    /// Builds a new list of the non-deleted requests on each read.
    /// </summary>
    public List<LiteratureRequest> LiteratureRequestsList => LiteratureRequests.Where(request => request.Deleted == false).ToList();

    /// <summary>
    /// Appends each loaded request that has not expired. The existing collection is not cleared
    /// first. If any exception occurs, the requests added before it stay, and the message contains
    /// the exception's full text.
    /// </summary>
    public (bool Success, string Message) LoadLiteratureRequestsModels(bool loadFromBackup)
    {
        try
        {
            var loadedRequests = DataService.LoadLiteratureRequests(ProgramConstants.MY_DATA_FOLDER, loadFromBackup);

            foreach (var request in loadedRequests.ToList())
            {
                // Check if request expired
                if (AccessRules.IsValidPastDate(request.ExpiryDate))
                {
                    // An expired request is logged and never added, and FlagState11 plus a log
                    // write are scheduled as for any other change.
                    DiagnosticLogger.RecordExpiredObject(this, request);
                    FlagState11 = true;
                    ScheduleLogWrite();
                    continue;
                }

                DiagnosticLogHelper.RememberRecord(request);
                request.PropertyChanged += PropertyChangeHandler17;
                // Dispatcher.Invoke is synchronous, so the request is in the collection before the
                // next loop pass.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LiteratureRequests.Add(request);
                });
            }

            RaisePropertyChanged(nameof(LiteratureRequests));
            RaisePropertyChanged(nameof(LiteratureRequestsList));

            return (true, "");
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Failed to load LiteratureRequestsData", () => new { error = DiagnosticLogHelper.CaptureFailure(ex) }, checkpoint: true);
            return (false, "Failed. While loading Literature Requests Data. Error Message: " + ex);
        }
    }

    /// <summary>
    /// Follows the same steps as AddOrUpdateLiteratureItem, using PropertyChangeHandler17, the
    /// requests timestamp and FlagState11.
    /// </summary>
    public void AddOrUpdateLiteratureRequest(LiteratureRequest literatureRequest, bool disableUISync)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("AddOrUpdateLiteratureRequest", () => new
        {
            disableUISync
        });

        DiagnosticLogHelper.RememberRecord(literatureRequest);
        literatureRequest.PropertyChanged += PropertyChangeHandler17;

        Application.Current.Dispatcher.Invoke(() =>
        {
            // Replaces by position when a request with the same ID exists, so one entry is kept
            // per ID; otherwise appends.
            var _i = LiteratureRequests.FirstOrDefault(by => by.ID == literatureRequest.ID); int i = _i is null ? -1 : LiteratureRequests.IndexOf(_i);

            if (i != -1)
                LiteratureRequests[i] = literatureRequest;
            else
                LiteratureRequests.Add(literatureRequest);
        });

        if (!disableUISync)
        {
            DataTimestamps.LiteratureRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
            literatureRequest.Timestamp = DataTimestamps.LiteratureRequestsTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
        }

        FlagState11 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, literatureRequest, literatureRequest.Deleted, disableUISync, false);

        RaisePropertyChanged(nameof(LiteratureRequests));
        RaisePropertyChanged(nameof(LiteratureRequestsList));
    }

    /// <summary>
    /// Does nothing for an unknown ID. A match is kept in the collection, and Delete receives the
    /// timestamp just written to the collection.
    /// </summary>
    public void DeleteLiteratureRequestByID(int id)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("DeleteLiteratureRequestByID");
        var _LiteratureRequest = LiteratureRequests.FirstOrDefault(request => request.ID == id);
        if (_LiteratureRequest is not null)
        {
            var newTimestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.LiteratureRequestsTimestamp = newTimestamp;
            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            DiagnosticLogger.RecordObjectChange(this, _LiteratureRequest, true, false, false);

            _LiteratureRequest.Delete(newTimestamp);
            DiagnosticLogHelper.RecordFieldChange(_LiteratureRequest, nameof(_LiteratureRequest.Deleted));
            FlagState11 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(LiteratureRequests));
            RaisePropertyChanged(nameof(LiteratureRequestsList));
        }
    }

    /// <summary>
    /// Uses the same random nine-digit draw as literature items, checked against every request
    /// including deleted ones, and gives up after 10,000 tries.
    /// </summary>
    public int GetNextLiteratureRequestID()
    {
        for (int i = 0; i < 10000; i++)
        {
            var _iD = RandomSource.Next(100_000_000, 1_000_000_000);
            if (!LiteratureRequests.Any(request => request.ID == _iD))
                return _iD;
        }
        throw new InvalidOperationException("NoNextItemFileFoundTryAgain");
    }

    public void SetAllLiteratureRequestsAsModified()
    {
        DataTimestamps.LiteratureRequestsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var request in LiteratureRequests.ToList())
            request.Timestamp = DataTimestamps.LiteratureRequestsTimestamp;
    }

    /// <summary>
    /// Clears the requests from memory. The timestamp becomes -1 when the sharing file is also to
    /// be deleted, or 0 otherwise.
    /// </summary>
    public void DeleteAllLiteratureRequests(bool deleteTheSharingFileToo)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("DeleteAllLiteratureRequests");

        LiteratureRequests.Clear();

        if (deleteTheSharingFileToo)
            DataTimestamps.LiteratureRequestsTimestamp = -1; // Indicates that the user deleted the literature requests
        else
            DataTimestamps.LiteratureRequestsTimestamp = 0;

        FlagState11 = true;
        ScheduleLogWrite();
    }

    #endregion

    #region Persons

    /// <summary>
    /// Backed by candidatePersons. Replacing the collection also raises PersonsList, which is
    /// derived from it.
    /// </summary>
    public ObservableCollection<Person> Persons
    {
        get => candidatePersons;
        set
        {
            if (candidatePersons != value)
            {
                candidatePersons = value;
                RaisePropertyChanged(nameof(Persons));
                RaisePropertyChanged(nameof(PersonsList));
            }
        }
    }

    /// <summary>
    /// Non-deleted persons, sorted by LastName or by FirstName depending on the display setting.
    /// The lists below build on this one, so they share its order and drop deleted persons.
    /// </summary>
    public List<Person> PersonsList => 
        Settings.DisplayLastNameFirstName
            ? Persons.Where(person => !person.Deleted).OrderBy(person => person.LastName).ToList()
            : Persons.Where(person => !person.Deleted).OrderBy(person => person.FirstName).ToList();
    /// <summary>
    /// Persons who are neither Moved nor Removed.
    /// </summary>
    public List<Person> PersonsListHere => PersonsList.Where(person => !person.Moved && !person.Removed).ToList();
    /// <summary>
    /// Elders who have not moved and whose Email is not the empty string.
    /// </summary>
    public List<Person> PersonsListEldersWithEmail => PersonsList.Where(person => !person.Moved && person.Privilege == Privilege.E && person.Email != "").ToList();
    public List<Person> PersonsListReportHere => PersonsList.Where(person => !person.Moved && !person.DoesNotReportHere && person.Privilege != Privilege.No && !person.Removed).ToList();
    /// <summary>
    /// Requires Active to equal true, and a privilege other than No.
    /// </summary>
    public List<Person> PersonsListActive => PersonsList.Where(person => !person.Moved && !person.Removed && person.Active == true && person.Privilege != Privilege.No).ToList();
    /// <summary>
    /// The "is ... or ..." pattern binds tighter than &amp;&amp;, so this keeps males whose
    /// privilege is E, MS or PUB.
    /// </summary>
    public List<Person> PersonsListBrothers => PersonsListActive.Where(person => person.Gender == Gender.Male && person.Privilege is Privilege.E or Privilege.MS or Privilege.PUB).ToList();
    /// <summary>
    /// Elders must be active, while MS only need to be here. Elders come first, then MS, each in
    /// PersonsList order.
    /// </summary>
    public List<Person> PersonsListAppointed => PersonsListActive.Where(person => person.Privilege == Privilege.E).Concat(PersonsListHere.Where(person => person.Privilege == Privilege.MS)).ToList();
    /// <summary>
    /// Lists active elders, then MS, then PUB. The last two groups are taken from PersonsListHere.
    /// </summary>
    public List<Person> PersonListByAppointed => PersonsListActive.Where(person => person.Privilege == Privilege.E).Concat(PersonsListHere.Where(person => person.Privilege == Privilege.MS)).Concat(PersonsListHere.Where(person => person.Privilege == Privilege.PUB)).ToList();
    public List<Person> PersonListAssignTerritory
    {
        get
        {
            // A None placeholder goes first and a circuit overseer placeholder last. Both are new
            // objects on every read.
            var list = PersonsListActive.Prepend(new Person { ID = ProgramConstants.PERSON_ID_NONE, LegacyPersonID = ProgramConstants.PERSON_ID_NONE, FirstName = ProgramUI.None });
            return list.Append(new Person { ID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER, LegacyPersonID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER, FirstName = ProgramUI.CircuitOverseer }).ToList();
        }
    }
    /// <summary>
    /// Conductors here, with a new circuit overseer placeholder appended at the end.
    /// </summary>
    public List<Person> PersonListFieldServiceConductors => PersonsListHere.Where(person => person.UseForConductFSGroups == true).Append(new Person { ID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER, LegacyPersonID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER, FirstName = ProgramUI.CircuitOverseer }).ToList();
    public List<Person> PersonListFieldServiceCustomAssignment => PersonsListHere.Where(person => person.UseForCustomFS).ToList();
    /// <summary>
    /// Both appended placeholders, NotAvailable and then circuit overseer, are flagged
    /// UseForPublicWitnessingKeyPerson.
    /// </summary>
    public List<Person> PersonsListPublicWitnessing =>
        PersonsListHere.Where(person => person.Privilege != Privilege.No && person.UseForPublicWitnessing == true).Append(new Person { ID = ProgramConstants.PERSON_ID_NOT_AVAILABLE, LegacyPersonID = ProgramConstants.PERSON_ID_NOT_AVAILABLE, FirstName = ProgramUI.NotAvailable, UseForPublicWitnessingKeyPerson = true }).Append(new Person { ID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER, LegacyPersonID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER, FirstName = ProgramUI.CircuitOverseer, UseForPublicWitnessingKeyPerson = true }).ToList();
    public List<Person> PersonsListMaintenance => PersonsListHere.Where(person => person.UseForMaintenance == true).ToList();
    public List<Person> PersonsListApp => PersonsListHere.Where(person => person.IsAppPerson).ToList();

    /// <summary>
    /// Unlike the other placeholders, this reuses the shared appCircuitOverseer field. Each read
    /// overwrites its DisplayName and AppPIN with the current values, then puts it first.
    /// </summary>
    public List<Person> PersonsListAppWithCO
    {
        get
        {
            appCircuitOverseer.DisplayName = ProgramUI.CircuitOverseer;
            appCircuitOverseer.AppPIN = CongregationApp.AppCOPIN;

            return PersonsListApp.Prepend(appCircuitOverseer).ToList();
        }
    }

    /// <summary>
    /// Speakers who are here, have a non-blank FullNameReverse and are marked for away public
    /// talks.
    /// </summary>
    public List<Person> AwayPublicSpeakersList => PersonsListHere.Where(person => !string.IsNullOrWhiteSpace(person.FullNameReverse) && person.UseForPublicTalksAway).ToList();

    /// <summary>
    /// The Pending placeholder goes first, carries this congregation's ID and has its name
    /// upper-cased.
    /// </summary>
    public List<Person> AwayPublicSpeakersListWithPending => AwayPublicSpeakersList.Prepend(new Person { CongregationID = Congregation.ID, ID = ProgramConstants.PERSON_ID_PENDING, LegacyPersonID = ProgramConstants.PERSON_ID_PENDING, FirstName = ProgramUI.Pending.ToUpper() }).ToList();

    /// <summary>
    /// Empty search text returns PersonsList as is. Otherwise the name fields are compared
    /// upper-cased, so "ann" matches "Ann", and the ID is matched as digits. For example, "345"
    /// matches ID 123456789.
    /// </summary>
    public List<Person> PersonsEveryoneFilteredBySearch
    {
        get
        {
            if (PersonSearchText == "")
                return PersonsList;
            else
                return PersonsList.Where(person => (!string.IsNullOrWhiteSpace(person.DisplayName) && person.DisplayName.ToUpper().Contains(PersonSearchText.ToUpper())) || person.FirstName.ToUpper().Contains(PersonSearchText.ToUpper()) || person.LastName.ToUpper().Contains(PersonSearchText.ToUpper()) || person.ID.ToString().Contains(PersonSearchText)).ToList();
        }
    }

    /// <summary>
    /// Does the same search over PersonsListHere, but here DisplayName is skipped only when it is
    /// null, not when it is blank.
    /// </summary>
    public List<Person> PersonsFilteredBySearch
    {
        get
        {
            if (PersonSearchText == "")
                return PersonsListHere;
            else
                return PersonsListHere.Where(person => (person.DisplayName != null && person.DisplayName.ToUpper().Contains(PersonSearchText.ToUpper())) || person.FirstName.ToUpper().Contains(PersonSearchText.ToUpper()) || person.LastName.ToUpper().Contains(PersonSearchText.ToUpper()) || person.ID.ToString().Contains(PersonSearchText)).ToList();
        }
    }

    /// <summary>
    /// Does the same search over PersonsAssignFilter.
    /// </summary>
    public List<Person> PersonsAssignFilteredBySearch
    {
        get
        {
            if (PersonSearchText == "")
                return PersonsAssignFilter;
            else
                return PersonsAssignFilter.Where(person =>
                        (person.DisplayName != null && person.DisplayName.ToUpper().Contains(PersonSearchText.ToUpper()))
                        || person.FirstName.ToUpper().Contains(PersonSearchText.ToUpper())
                        || person.LastName.ToUpper().Contains(PersonSearchText.ToUpper())
                        || person.ID.ToString().Contains(PersonSearchText)
                    )
                    .ToList();
        }
    }
    
    /// <summary>
    /// Non-deleted persons whose IsSelected is set. Loading clears IsSelected on every person it
    /// adds.
    /// </summary>
    public List<Person> SelectedPersons => PersonsList.Where(person => person.IsSelected).ToList();

    public int PersonsCount => PersonsListHere.Count;

    /// <summary>
    /// Holds SharingPersonsLoadedSuccessfully false while loading and refreshes on the dispatcher
    /// before and after. It is set from the load's out value only on success, so after an exception
    /// it stays false.
    /// </summary>
    public (bool Success, string Message) LoadPersonsModels(bool loadFromBackup)
    {
        SharingPersonsLoadedSuccessfully = false;
        InvokeRefreshOnDispatcher();

        string errorMessage = "";        
        try
        {
            var persons = DataService.LoadPersonsReportingSuccess(ProgramConstants.MY_DATA_FOLDER, loadFromBackup, out bool sharingPersonsLoadedSuccessfully);

            foreach (var person in persons)
            {
                // An expired person is logged and never added, with FlagState17 and a log write
                // scheduled.
                if (AccessRules.IsValidPastDate(person.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, person);
                    FlagState17 = true;
                    ScheduleLogWrite();
                    continue;
                }
                // Skips a person whose ID is already present. The first occurrence wins, whether
                // it was in the collection before this load or came earlier in the loaded
                // sequence, since each add completes synchronously on the dispatcher.
                if (Persons.Any(existing => existing.ID == person.ID))
                    continue;

                person.IsSelected = false;
                DiagnosticLogHelper.RememberRecord(person);
                person.PropertyChanged += PropertyChangeHandler19;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Persons.Add(person);
                });

                // A person converted from the legacy format sets FlagState17 and schedules a log
                // write after being added.
                if (person.WasLegacyConverted)
                {
                    FlagState17 = true;
                    ScheduleLogWrite();
                }
            }

            RaisePropertyChanged(nameof(Persons));
            RaisePropertyChanged(nameof(PersonsList));
            RaisePropertyChanged(nameof(PersonsListHere));

            SharingPersonsLoadedSuccessfully = sharingPersonsLoadedSuccessfully;
            InvokeRefreshOnDispatcher();

            return (true, errorMessage);
        }
        catch (Exception ex)
        {
            // A failure is written as a checkpoint event. Persons added before the exception stay
            // in the collection.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Failed to load PersonsData", () => new { error = DiagnosticLogHelper.CaptureFailure(ex) }, checkpoint: true);
            return (false, "Failed. While loading Persons Data. Error Message: " + ex);
        }
    }

    #endregion
}
