/*
 * Manages the view model's language groups, families and circuits. It exposes lists that are
 * rebuilt from backing collections on every get, loaders that fill those collections from the data
 * service, and operations to add, delete and clear records. Adding a record that was not loaded
 * from the database, editing a record, or deleting one stamps a fresh UTC timestamp on
 * DataTimestamps. It then sets the dirty flag (FlagState09 for families, FlagState13 for
 * circuits), calls ScheduleLogWrite, and calls ScheduleSync when congregation sharing is enabled.
 * Because the derived lists are rebuilt on each get, every mutation raises PropertyChanged for
 * each list that depends on it.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Threading;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    // ==========================================
    // COMPUTED PROPERTIES FOR LANGUAGE GROUPS
    // ==========================================

    // All meetings - has midweek OR weekend
    public List<OtherGroup> LanguageGroupsAnyMeeting
    {
        get
        {
            // Keeps language groups that hold either meeting and sorts them by name. It then
            // inserts a synthetic entry with ID -2 for the congregation itself at index 0, so the
            // list always has at least one element. Each get builds a new list.
            return OtherGroupsList
                .Where(a => a.IsLanguageGroup && (a.HasMidweekMeeting || a.HasWeekendMeeting))
                .OrderBy(a => a.Name)
                .Prepend(new OtherGroup { ID = -2, Name = ProgramUI.Congregation, HasMidweekMeeting = true, HasWeekendMeeting = true, LanguageCode = this.Congregation.LanguageCode })
                .ToList();
        }
    }

    // Midweek meetings only
    public List<OtherGroup> LanguageGroupsMidweekMeeting
    {
        get
        {
            // Same shape as LanguageGroupsAnyMeeting, but only groups with a midweek meeting pass
            // the filter. The congregation entry is still prepended.
            return OtherGroupsList
                .Where(a => a.IsLanguageGroup && a.HasMidweekMeeting)
                .OrderBy(a => a.Name)
                .Prepend(new OtherGroup { ID = -2, Name = ProgramUI.Congregation, HasMidweekMeeting = true, HasWeekendMeeting = true, LanguageCode = this.Congregation.LanguageCode })
                .ToList();
        }
    }

    // Weekend meetings only
    public List<OtherGroup> LanguageGroupsWeekendMeeting
    {
        get
        {
            // Same shape again, filtered on the weekend meeting flag, with the congregation entry
            // first.
            return OtherGroupsList
                .Where(a => a.IsLanguageGroup && a.HasWeekendMeeting)
                .OrderBy(a => a.Name)
                .Prepend(new OtherGroup { ID = -2, Name = ProgramUI.Congregation, HasMidweekMeeting = true, HasWeekendMeeting = true, LanguageCode = this.Congregation.LanguageCode })
                .ToList();
        }
    }

    // Boolean checks for language groups
    public bool HasLanguageGroups => LanguageGroupsAll.Count > 1;
    /// <summary>
    /// These lists always start with the prepended congregation entry, so a real group exists only
    /// when Count exceeds one. For example, one group with a midweek meeting gives
    /// LanguageGroupsMidweekMeeting a Count of 2, so HasLanguageGroupsMidweekMeeting is true.
    /// </summary>
    public bool HasLanguageGroupsMeeting => LanguageGroupsAnyMeeting.Count > 1;
    public bool HasLanguageGroupsMidweekMeeting => LanguageGroupsMidweekMeeting.Count > 1;
    public bool HasLanguageGroupsWeekendMeeting => LanguageGroupsWeekendMeeting.Count > 1;

    /// <summary>
    /// Loads UI text, culture, outlines and songs for each element of LanguageGroupsAll after its
    /// first. A group whose LanguageCode has no match in Languages is skipped and left unchanged.
    /// The loop stops at the first failed UI load and returns false with that code. Groups handled
    /// before that point keep what they loaded.
    /// </summary>
    public (bool success, string error) LoadLanguageSettings()
    {
        try
        {
            foreach (var a in this.LanguageGroupsAll.Skip(1))
            {
                var language = this.Languages.FirstOrDefault(b => b.Code == a.LanguageCode);

                if (language != null)
                {
                    var res = DataFileLoader.LoadProgramUI(a.LanguageCode);
                    // LanguageUI is assigned before the success check, so a failed load still
                    // leaves res.Item3 on the group.
                    a.LanguageUI = res.Item3;

                    if (!res.Item1)
                        return (false, $"Language Code Error:" + a.LanguageCode + Environment.NewLine + res.Item2);

                    else
                    {
                        // The single space is set only for languages flagged UseSpaces; otherwise
                        // SPACECHAR keeps the value that came from the loaded UI file.
                        if (language.UseSpaces)
                            a.LanguageUI.SPACECHAR = " ";

                        // The CultureInfo constructor throws for an unknown culture name. That
                        // exception lands in the catch below and is reported as a missing language
                        // file.
                        a.LanguageCultureInfo = new System.Globalization.CultureInfo(language.CultureInfoCode);
                        a.LanguageOutlines = DataFileLoader.LoadOutlines(a.LanguageCode);
                        a.LanguageSongs = DataFileLoader.LoadSongs(a.LanguageCode);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed
                    , "NWS_Language.db"
                    , details: () => ex.Message);

            return (false, "Language File Missing:" + Environment.NewLine + ex?.ToString());
        }

        return (true, string.Empty);
    }

    /// <summary>
    /// The language lists are recomputed on each get, so bindings see edits to OtherGroupsList only
    /// after these notifications. Call this after changing groups.
    /// </summary>
    private void RaiseLanguageProperties()
    {
        RaisePropertyChanged(nameof(LanguageGroupsAll));
        RaisePropertyChanged(nameof(LanguageGroupsAnyMeeting));
        RaisePropertyChanged(nameof(LanguageGroupsMidweekMeeting));
        RaisePropertyChanged(nameof(LanguageGroupsWeekendMeeting));
        RaisePropertyChanged(nameof(HasLanguageGroups));
        RaisePropertyChanged(nameof(HasLanguageGroupsMeeting));
        RaisePropertyChanged(nameof(HasLanguageGroupsMidweekMeeting));
        RaisePropertyChanged(nameof(HasLanguageGroupsWeekendMeeting));
    }

    // ==========================================
    // FAMILIES PROPERTIES AND METHODS
    // ==========================================

    public ObservableCollection<Family> Families
    {
        get => families;
        set
        {
            // Notifications fire only when a different collection instance is assigned.
            // FamiliesList is derived from Families, so it is raised as well.
            if (families != value)
            {
                families = value;
                RaisePropertyChanged(nameof(Families));
                RaisePropertyChanged(nameof(FamiliesList));
            }
        }
    }

    public List<Family> FamiliesList
    {
        get
        {
            // Hides families flagged Deleted and sorts by name. It prepends an entry with ID 0
            // named None, the value GetFamilyName treats as no family and DeleteFamily gives to
            // orphaned persons.
            return Families
                .Where(a => !a.Deleted)
                .OrderBy(a => a.Name)
                .Prepend(new Family { ID = 0, Name = ProgramUI.None })
                .ToList();
        }
    }

    /// <summary>
    /// Appends to the existing Families collection without clearing it. A record whose ExpiryDate
    /// is a past date according to AccessRules is only logged, and the families dirty flag is set
    /// so a log write follows. Every other record gets the change handler and is added. On an
    /// exception the method returns false, and records added before the throw stay in the
    /// collection.
    /// </summary>
    public (bool success, string error) LoadFamilies(bool includeDeletedFamilies)
    {
        try
        {
            var families = this.DataService.LoadFamilies(ProgramConstants.MY_DATA_FOLDER, includeDeletedFamilies);

            foreach (var d in families)
            {
                if (AccessRules.IsValidPastDate(d.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, d);
                    this.FlagState09 = true;
                    this.ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(d);
                    d.PropertyChanged += PropertyChangeHandler10;
                    // Dispatcher.Invoke runs the add synchronously on the UI thread, which owns
                    // the bound ObservableCollection. That lets this loader be called from another
                    // thread.
                    Application.Current.Dispatcher.Invoke(() => this.Families.Add(d));
                }
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed
                    , "NWS.db"
                    , details: () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)));

            return (false, "Load Data Failed: 1" + ex?.ToString());
        }
    }

    /// <summary>
    /// Adds the family with no duplicate check. With loadFromDB true, the record keeps its stored
    /// timestamp and no sync or app flag is set. Otherwise a new UTC timestamp is written to both
    /// DataTimestamps and the record, a sync is scheduled when sharing is on, and SendToApp is set
    /// when the app is enabled. The dirty flag and log write happen in both cases.
    /// </summary>
    public void SaveFamily(Family d, bool loadFromDB)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("AddFamily", () => new { FamilyName = d.Name, loadFromDB });
        DiagnosticLogHelper.RememberRecord(d);
        d.PropertyChanged += PropertyChangeHandler10;
        Application.Current.Dispatcher.Invoke(() => this.Families.Add(d));

        if (!loadFromDB)
        {
            DataTimestamps.FamiliesTimestamp = HelperMethods.GetTimestampUtcNow;
            d.Timestamp = DataTimestamps.FamiliesTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            if (CongregationApp.AppEnabled)
                d.SendToApp = true;
        }

        this.FlagState09 = true;

        this.ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, d, d.Deleted, loadFromDB, false);

        RaisePropertyChanged(nameof(Families));
        RaisePropertyChanged(nameof(FamiliesList));
    }

    /// <summary>
    /// On any property change of a family, restamps the shared and per-record timestamps with the
    /// same value. It then schedules a sync if sharing is on, flags the record for the app if it is
    /// enabled, and marks families dirty.
    /// </summary>
    private void OnFamilyPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        var family = (Family)sender;

        DataTimestamps.FamiliesTimestamp = HelperMethods.GetTimestampUtcNow;
        family.Timestamp = DataTimestamps.FamiliesTimestamp;

        if (Congregation.CongregationSharingEnabled)
            ScheduleSync();

        if (CongregationApp.AppEnabled)
            family.SendToApp = true;

        this.FlagState09 = true;

        this.ScheduleLogWrite();
    }

    /// <summary>
    /// Marks families dirty and schedules a log write without touching timestamps or sync.
    /// </summary>
    internal void MarkFamiliesChanged()
    {
        this.FlagState09 = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// Soft-deletes: the family stays in Families with Deleted set through Delete(now) and drops
    /// out of FamiliesList. An unknown ID does nothing. The collection timestamp and the Delete
    /// call share the same now value.
    /// </summary>
    public void DeleteFamily(int familyID)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("RemoveFamily", null);
        var family = Families.FirstOrDefault(a => a.ID == familyID);

        if (family != null)
        {
            var now = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.FamiliesTimestamp = now;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            if (CongregationApp.AppEnabled)
                family.SendToApp = true;

            // Persons in the deleted family are moved to FamilyID 0, the None entry. ToList
            // materializes the matches before any FamilyID is changed.
            foreach (var person in PersonsListHere.Where(a => a.FamilyID == familyID).ToList())
                person.FamilyID = 0;

            DiagnosticLogger.RecordObjectChange(this, family, true, false, false);
            family.Delete(now);
            DiagnosticLogHelper.RecordFieldChange(family, "family.Delete()");

            this.FlagState09 = true;
            this.ScheduleLogWrite();

            RaisePropertyChanged(nameof(Families));
            RaisePropertyChanged(nameof(FamiliesList));
        }
    }

    /// <summary>
    /// Gives every family, including deleted ones, one new shared timestamp. It does not set the
    /// dirty flag or schedule a sync.
    /// </summary>
    public void UpdateFamilyTimestamps()
    {
        DataTimestamps.FamiliesTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var item in Families.ToList())
        {
            item.Timestamp = DataTimestamps.FamiliesTimestamp;
        }
    }

    /// <summary>
    /// Empties the collection outright rather than soft-deleting. The timestamp is reset to -1 for
    /// the web case and 0 otherwise.
    /// </summary>
    public void ClearFamilies(bool isWeb)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("ResetFamilies", null);
        this.Families.Clear();

        if (isWeb)
            DataTimestamps.FamiliesTimestamp = -1;
        else
            DataTimestamps.FamiliesTimestamp = 0;

        this.FlagState09 = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// Draws random candidates from 100,000,000 up to 1,000,000,000 and checks each against all
    /// families, deleted ones included, so a soft-deleted ID is not handed out again. The range
    /// never yields 0, the None ID. It gives up with an exception after 10,000 collisions.
    /// </summary>
    public int GenerateFamilyId()
    {
        for (int i = 0; i < 10_000; i++)
        {
            var id = RandomSource.Next(100_000_000, 1_000_000_000);
            if (!this.Families.Any(a => a.ID == id))
                return id;
        }

        throw new InvalidOperationException("Unable to generate unique ID after maximum attempts.");
    }

    public Person FindPerson(Person person)
    {
        // Matches on PersonID and returns the instance held in PersonsListHere, not the argument.
        // It returns null when there is no match.
        return this.PersonsListHere.FirstOrDefault(a => a.PersonID == person.PersonID);
    }

    public string GetFamilyName(int familyID)
    {
        // ID 0 means no family. Any other ID is looked up in FamiliesList, so a soft-deleted
        // family returns -MISSING- just like an unknown ID.
        if (familyID == 0)
            return ProgramUI.None;

        var family = this.FamiliesList.FirstOrDefault(a => a.ID == familyID);
        return family?.Name ?? "-MISSING-";
    }

    // ==========================================
    // CIRCUITS PROPERTIES AND METHODS
    // ==========================================

    public ObservableCollection<Circuit> Circuits
    {
        get => circuitItems;
        set
        {
            // Replacing the collection raises both Circuits and the derived CircuitsList.
            if (circuitItems != value)
            {
                circuitItems = value;
                RaisePropertyChanged(nameof(Circuits));
                RaisePropertyChanged(nameof(CircuitsList));
            }
        }
    }

    public List<Circuit> CircuitsList
    {
        get
        {
            // Drops disabled circuits. Ordering descending on the boolean puts the circuit
            // matching CongregationSchedule.CircuitID first, because true sorts after false. The
            // rest are sorted by name: with home circuit B and others A and C, the order is B, A,
            // C.
            return Circuits
                .Where(a => !a.Disabled)
                .OrderByDescending(a => a.ID == this.CongregationSchedule.CircuitID)
                .ThenBy(a => a.Name)
                .ToList();
        }
    }

    /// <summary>
    /// Appends a None entry with ID -3, the same ID DeleteCircuit writes into speaker congregations
    /// whose circuit was removed. CircuitsListWithAll then prepends an entry with ID -2 for all
    /// circuits.
    /// </summary>
    public List<Circuit> CircuitsListWithNone => this.CircuitsList.Append(new Circuit { ID = "-3", Name = ProgramUI.None }).ToList();
    public List<Circuit> CircuitsListWithAll => this.CircuitsListWithNone.Where(a => !a.Disabled).Prepend(new Circuit { ID = "-2", Name = ProgramUI.AllCircuits }).ToList();

    /// <summary>
    /// Mirrors LoadFamilies for circuits. Expired records set FlagState13, and the others are added
    /// on the UI thread with the circuit change handler.
    /// </summary>
    public (bool success, string error) LoadCircuits(bool includeDeletedCircuits)
    {
        try
        {
            var circuits = this.DataService.LoadCircuits(ProgramConstants.MY_DATA_FOLDER, includeDeletedCircuits);

            foreach (var d in circuits)
            {
                if (AccessRules.IsValidPastDate(d.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, d);
                    this.FlagState13 = true;
                    this.ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(d);
                    d.PropertyChanged += PropertyChangeHandler11;
                    Application.Current.Dispatcher.Invoke(() => this.Circuits.Add(d));
                }
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed
                    , "NWS.db"
                    , details: () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)));

            return (false, "Load Data Failed: 2" + ex?.ToString());
        }
    }

    /// <summary>
    /// Follows SaveFamily, but a circuit is never flagged for the app. All four circuit lists are
    /// raised, because each is rebuilt from Circuits.
    /// </summary>
    public void SaveCircuit(Circuit d, bool loadFromDB)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("AddCircuit", () => new { CircuitName = d.Name, loadFromDB });
        DiagnosticLogHelper.RememberRecord(d);
        d.PropertyChanged += PropertyChangeHandler11;
        Application.Current.Dispatcher.Invoke(() => this.Circuits.Add(d));

        if (!loadFromDB)
        {
            DataTimestamps.CircuitsTimestamp = HelperMethods.GetTimestampUtcNow;
            d.Timestamp = DataTimestamps.CircuitsTimestamp;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();
        }

        this.FlagState13 = true;

        this.ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, d, d.Deleted, loadFromDB, false);

        RaisePropertyChanged(nameof(Circuits));
        RaisePropertyChanged(nameof(CircuitsList));
        RaisePropertyChanged(nameof(CircuitsListWithNone));
        RaisePropertyChanged(nameof(CircuitsListWithAll));
    }

    /// <summary>
    /// Circuits hold no group, so circuitGroup selects no circuits to remove here.
    /// </summary>
    internal void ShareCircuit(Circuit thisCircuit, string circuitGroup, Enums.CircuitSharedTypes type)
    {
        // The lookup uses CircuitsList, so a disabled circuit with this ID is not matched. When
        // nothing matches, a new circuit is created with Requested status and saved as a local
        // change, which stamps it and may schedule a sync. An existing circuit always takes the
        // new name, but its status and type are reset only if it is not already Approved.
        var group = this.CircuitsList.FirstOrDefault(a => a.ID == thisCircuit.ID);
        if (group == null)
        {
            group = new Circuit { ID = thisCircuit.ID };

            group.Name = thisCircuit.Name;
            group.Status = Enums.CircuitSharedCongregationStatuses.Requested;
            group.Type = type;

            this.SaveCircuit(group, false);
        }
        else
        {
            group.Name = thisCircuit.Name;
            if (group.Status != Enums.CircuitSharedCongregationStatuses.Approved)
            {
                group.Status = Enums.CircuitSharedCongregationStatuses.Requested;
                group.Type = type;
            }
        }

        // Country and Region are copied in both branches. For a new circuit these assignments run
        // after SaveCircuit has added it.
        group.Country = thisCircuit.Country;
        group.Region = thisCircuit.Region;

        // For Primary, CircuitID is switched to the new ID before the speaker loops. Those loops
        // match entries on the circuit ID held before the switch.
        var previousCircuitID = this.CongregationSchedule.CircuitID;
        if (type == Enums.CircuitSharedTypes.Primary)
            this.CongregationSchedule.CircuitID = group.ID;

        // The speaker loops run for every share type. For Primary, with the schedule on circuit A
        // and the shared circuit B, the schedule moves to B and entries on A are moved to B. For
        // other types the schedule keeps A, but entries on A still move to B. Congregations get
        // the new name as well as the ID; requests get only the ID.
        foreach (var pub in this.PublicSpeakerCongregationsList.Where(a => a.CircuitID == previousCircuitID))
        {
            pub.CircuitID = group.ID;
            pub.CircuitName = group.Name;
        }

        foreach (var pub in this.PublicSpeakerRequests1.Where(a => a.CircuitID == previousCircuitID))
        {
            pub.CircuitID = group.ID;
        }
    }

    /// <summary>
    /// Besides restamping and marking circuits dirty, this raises every circuit list. A name or
    /// Disabled change alters their order or contents. It also sets
    /// DiagnosticsReport.PublicSpeakers.
    /// </summary>
    private void OnCircuitPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        var circuit = (Circuit)sender;

        DataTimestamps.CircuitsTimestamp = HelperMethods.GetTimestampUtcNow;
        circuit.Timestamp = DataTimestamps.CircuitsTimestamp;

        if (Congregation.CongregationSharingEnabled)
            ScheduleSync();

        this.FlagState13 = true;

        this.ScheduleLogWrite();

        RaisePropertyChanged(nameof(Circuits));
        RaisePropertyChanged(nameof(CircuitsList));
        RaisePropertyChanged(nameof(CircuitsListWithNone));
        RaisePropertyChanged(nameof(CircuitsListWithAll));
        DiagnosticsReport.PublicSpeakers = true;
    }

    /// <summary>
    /// Marks circuits dirty and schedules a log write without changing timestamps.
    /// </summary>
    internal void MarkCircuitsChanged()
    {
        this.FlagState13 = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// Soft-deletes the circuit through Delete(now), so it stays in Circuits. Only speaker
    /// congregations pointing at it are reset, to -3, the None entry of CircuitsListWithNone. An
    /// unknown ID does nothing.
    /// </summary>
    public void DeleteCircuit(string circuitID)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("RemoveCircuit", null);
        var circuit = Circuits.FirstOrDefault(a => a.ID == circuitID);

        if (circuit != null)
        {
            var now = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.CircuitsTimestamp = now;

            if (Congregation.CongregationSharingEnabled)
                ScheduleSync();

            foreach (var pub in this.PublicSpeakerCongregationsList.Where(a => a.CircuitID == circuitID))
                pub.CircuitID = "-3";

            DiagnosticLogger.RecordObjectChange(this, circuit, true, false, false);
            circuit.Delete(now);
            DiagnosticLogHelper.RecordFieldChange(circuit, "circuit.Delete()");

            this.FlagState13 = true;
            this.ScheduleLogWrite();

            RaisePropertyChanged(nameof(Circuits));
            RaisePropertyChanged(nameof(CircuitsList));
            RaisePropertyChanged(nameof(CircuitsListWithNone));
            RaisePropertyChanged(nameof(CircuitsListWithAll));
        }
    }

    /// <summary>
    /// Gives every circuit one new shared timestamp, without setting the dirty flag or scheduling a
    /// sync.
    /// </summary>
    public void UpdateCircuitTimestamps()
    {
        DataTimestamps.CircuitsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var item in Circuits.ToList())
        {
            item.Timestamp = DataTimestamps.CircuitsTimestamp;
        }
    }

    /// <summary>
    /// Removes all circuits and resets the timestamp to -1 for web or 0 otherwise, then marks
    /// circuits dirty.
    /// </summary>
    public void ClearCircuits(bool isWeb)
    {
        using var operation = DiagnosticLogHelper.BeginOperation("ResetCircuits", null);
        this.Circuits.Clear();

        if (isWeb)
            DataTimestamps.CircuitsTimestamp = -1;
        else
            DataTimestamps.CircuitsTimestamp = 0;

        this.FlagState13 = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// Same approach as GenerateFamilyId, but the number is converted to a string because circuit
    /// IDs are strings. The string form also keeps new IDs clear of the -2 and -3 sentinels.
    /// </summary>
    public string GenerateCircuitId()
    {
        for (int i = 0; i < 10_000; i++)
        {
            var id = RandomSource.Next(100_000_000, 1_000_000_000).ToString();
            if (!this.Circuits.Any(a => a.ID == id))
                return id;
        }

        throw new InvalidOperationException("Unable to generate unique ID after maximum attempts.");
    }

    /// <summary>
    /// The index is stored in ItemCount. A change also raises SelectedCircuit and SelectedCircuitID
    /// so their bindings re-read.
    /// </summary>
    public int SelectedCircuitIndex
    {
        get => ItemCount;
        set
        {
            if (ItemCount != value)
            {
                ItemCount = value;
                RaisePropertyChanged(nameof(SelectedCircuitIndex));
                RaisePropertyChanged("SelectedCircuit");
                RaisePropertyChanged(nameof(SelectedCircuitID));
            }
        }
    }
}
