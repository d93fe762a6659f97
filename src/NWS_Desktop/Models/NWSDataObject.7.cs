using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.Models
{
    public partial class NWSDataObject : ObservableObject
    {
        #region OtherGroups

        /// <summary>
        /// Tries up to 10000 random 5-digit IDs (10000 to 99998, since the upper bound is
        /// exclusive) that are not already used. If all attempts collide, an unchecked random ID is
        /// returned.
        /// </summary>
        public int OtherGroupsNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                int id = Random.Next(10000, 99999);
                if (!OtherGroups.Any(x => x.ID == id))
                {
                    return id;
                }
            }
            return Random.Next(10000, 99999);
        }

        public string GetOtherGroupName(int id)
        {
            // -2 is the ID of the home congregation entry that the LanguageGroups lists prepend.
            if (id == -2)
            {
                return Congregation.Name;
            }

            var otherGroup = OtherGroupsList.FirstOrDefault(x => x.ID == id);
            if (otherGroup != null)
            {
                return otherGroup.Name;
            }
            return "";
        }

        public List<OtherGroup> LanguageGroupsAll
        {
            get
            {
                // The home congregation is always inserted first with ID -2 and both meetings on,
                // so these lists are never empty. This is why the Has* checks below test Count >
                // 1.
                return OtherGroupsList.Where(x => x.IsLanguageGroup)
                    .OrderBy(x => x.Name)
                    .Prepend(new OtherGroup()
                    {
                        ID = -2,
                        Name = ProgramUI.Congregation,
                        HasMidweekMeeting = true,
                        HasWeekendMeeting = true,
                        LanguageCode = Congregation.LanguageCode
                    })
                    .ToList();
            }
        }

        public List<OtherGroup> LanguageGroupsAnyMeeting
        {
            get
            {
                return OtherGroupsList.Where(x => x.IsLanguageGroup && (x.HasMidweekMeeting || x.HasWeekendMeeting))
                    .OrderBy(x => x.Name)
                    .Prepend(new OtherGroup()
                    {
                        ID = -2,
                        Name = ProgramUI.Congregation,
                        HasMidweekMeeting = true,
                        HasWeekendMeeting = true,
                        LanguageCode = Congregation.LanguageCode
                    })
                    .ToList();
            }
        }

        public List<OtherGroup> LanguageGroupsMidweekMeeting
        {
            get
            {
                return OtherGroupsList.Where(x => x.IsLanguageGroup && x.HasMidweekMeeting)
                    .OrderBy(x => x.Name)
                    .Prepend(new OtherGroup()
                    {
                        ID = -2,
                        Name = ProgramUI.Congregation,
                        HasMidweekMeeting = true,
                        HasWeekendMeeting = true,
                        LanguageCode = Congregation.LanguageCode
                    })
                    .ToList();
            }
        }

        public List<OtherGroup> LanguageGroupsWeekendMeeting
        {
            get
            {
                return OtherGroupsList.Where(x => x.IsLanguageGroup && x.HasWeekendMeeting)
                    .OrderBy(x => x.Name)
                    .Prepend(new OtherGroup()
                    {
                        ID = -2,
                        Name = ProgramUI.Congregation,
                        HasMidweekMeeting = true,
                        HasWeekendMeeting = true,
                        LanguageCode = Congregation.LanguageCode
                    })
                    .ToList();
            }
        }

        public bool HasLanguageGroups => LanguageGroupsAll.Count > 1;
        public bool HasLanguageGroupsMeeting => LanguageGroupsAnyMeeting.Count > 1;
        public bool HasLanguageGroupsMidweekMeeting => LanguageGroupsMidweekMeeting.Count > 1;
        public bool HasLanguageGroupsWeekendMeeting => LanguageGroupsWeekendMeeting.Count > 1;

        public (bool good, string error) LoadLanguageGroupsUI()
        {
            try
            {
                // Skip 1 for Home Congregation
                foreach (var languageGroup in LanguageGroupsAll.Skip(1))
                {
                    // Groups whose language code is not in Languages are skipped without error and
                    // keep no UI, culture, outlines or songs.
                    var language = Languages.FirstOrDefault(x => x.Code == languageGroup.LanguageCode);
                    if (language != null)
                    {
                        var error = "";
                        (bool good, error, languageGroup.LanguageUI) = FileReader.LoadProgramUI(languageGroup.LanguageCode);

                        if (!good)
                        {
                            return (false, $"LoadLanguageGroupsUI Error (languageGroup.LanguageCode: {languageGroup.LanguageCode}){Environment.NewLine}{error}");
                        }

                        // Set spacing between words
                        if (language.UseSpaces)
                        {
                            // SPACECHAR is changed only for languages that use spaces; otherwise
                            // it keeps whatever LoadProgramUI set.
                            languageGroup.LanguageUI.SPACECHAR = " ";
                        }

                        // Set Language Culture Info
                        languageGroup.LanguageCultureInfo = new System.Globalization.CultureInfo(language.CultureInfoCode);

                        // Set Outlines & Songs
                        languageGroup.LanguageOutlines = FileReader.LoadOutlines(languageGroup.LanguageCode);
                        languageGroup.LanguageSongs = FileReader.LoadSongs(languageGroup.LanguageCode);
                    }
                }
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, $"LoadLanguageGroupsUI Error.{Environment.NewLine}{ex}");
            }
        }

        /// <summary>
        /// The language group lists are computed on each read, so the bindings have to be told to
        /// read them again after OtherGroups changes.
        /// </summary>
        private void RefreshLanguageGroups()
        {
            RaisePropertyChanged("LanguageGroupsAll");
            RaisePropertyChanged("LanguageGroupsAnyMeeting");
            RaisePropertyChanged("LanguageGroupsMidweekMeeting");
            RaisePropertyChanged("LanguageGroupsWeekendMeeting");
            RaisePropertyChanged("HasLanguageGroups");
            RaisePropertyChanged("HasLanguageGroupsMeeting");
            RaisePropertyChanged("HasLanguageGroupsMidweekMeeting");
            RaisePropertyChanged("HasLanguageGroupsWeekendMeeting");
        }

        #endregion OtherGroups

        #region Families

        public ObservableCollection<Family> Families
        {
            get { return _families; }
            set
            {
                if (_families != value)
                {
                    _families = value;
                    RaisePropertyChanged("Families");
                    RaisePropertyChanged("FamiliesList");
                }
            }
        }

        /// <summary>
        /// For Item Source
        /// </summary>
        public List<Family> FamiliesList
        {
            get
            {
                // ID -1 with the "None" name is the no-family choice, matching the -1 that
                // DeleteFamily gives to members.
                return Families.Where(x => !x.Deleted)
                    .OrderBy(x => x.Name)
                    .Prepend(new Family()
                    {
                        ID = -1,
                        Name = ProgramUI.None,
                    })
                    .ToList();
            }
        }

        public (bool good, string error) LoadFamilies(bool restoreFromBackup)
        {
            try
            {
                var families = FileReader.LoadFamilies(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);

                foreach (var family in families)
                {
                    // Expired records are not loaded. A save is still set up so that the stored
                    // file drops them.
                    if (CongregationSharingHelpers.HasDataExpired(family.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, family);
                        _savingFamilies = true;
                        StartResetSaveTimer();
                        continue;
                    }

                    family.PropertyChanged += _familyChangedEventHandler;
                    // Adds are sent to the UI thread because the collection is bound in WPF and
                    // the load may run on another thread.
                    Application.Current.Dispatcher.Invoke(new Action(() => Families.Add(family)));
                }
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadFamilies Error: " + ex);
            }
        }

        public void AddUpdateFamily(Family family, bool fromSharing)
        {
            // The handler is attached before the record is stored. A record that is passed in
            // again would be subscribed twice and raise its change handling twice.
            family.PropertyChanged += _familyChangedEventHandler;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var existingFamily = Families.FirstOrDefault(x => x.ID == family.ID);
                int index = existingFamily != null ? Families.IndexOf(existingFamily) : -1;
                if (index != -1)
                {
                    // A record with the same ID is replaced in place, keeping its position. A new
                    // record is added at the end.
                    Families[index] = family;
                }
                else
                {
                    Families.Add(family);
                }
            }));

            // Records that arrive from sharing keep their own timestamp, and no sharing send is
            // started, so they are not echoed back.
            if (!fromSharing)
            {
                DataTimestamps.FamiliesTimestamp = HelperMethods.GetTimestampUtcNow;
                family.Timestamp = DataTimestamps.FamiliesTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            _savingFamilies = true;
            StartResetSaveTimer();

            LogWriter.WriteAddUpdateDeleteDataLog(this, family, family.Deleted, fromSharing);

            RaisePropertyChanged("Families");
            RaisePropertyChanged("FamiliesList");
        }

        private void FamilyChanged(object sender, PropertyChangedEventArgs e)
        {
            var family = (Family)sender;

            DataTimestamps.FamiliesTimestamp = HelperMethods.GetTimestampUtcNow;
            family.Timestamp = DataTimestamps.FamiliesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            _savingFamilies = true;
            StartResetSaveTimer();
        }

        internal void SaveFamilies()
        {
            _savingFamilies = true;
            StartResetSaveTimer();
        }

        public void DeleteFamily(int id)
        {
            var family = Families.FirstOrDefault(x => x.ID == id);

            if (family != null)
            {
                var timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.FamiliesTimestamp = timestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // FamilyID > 0 keeps the no-family value -1 from matching. Members are unlinked
                // before the family is marked deleted.
                foreach (var person in PersonsListHere.Where(x => x.FamilyID > 0 && x.FamilyID == id).ToList())
                {
                    person.FamilyID = -1;
                }

                LogWriter.WriteAddUpdateDeleteDataLog(this, family, true, false);

                // The family is marked deleted rather than removed, so the deletion can be saved
                // and shared. FamiliesList hides it.
                family.Delete(timestamp);

                _savingFamilies = true;
                StartResetSaveTimer();

                RaisePropertyChanged("Families");
                RaisePropertyChanged("FamiliesList");
            }
        }

        public void UpdateAllFamiliesTimestamp()
        {
            DataTimestamps.FamiliesTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var item in Families.ToList())
            {
                item.Timestamp = DataTimestamps.FamiliesTimestamp;
            }
        }

        /// <summary>
        /// pullData sets the timestamp to -1 instead of 0, which marks the data apart from a plain
        /// clear. Clear is not sent to the dispatcher, so the caller has to be on the UI thread.
        /// </summary>
        public void ClearAllFamilies(bool pullData = false)
        {
            Families.Clear();
            if (pullData)
            {
                DataTimestamps.FamiliesTimestamp = -1L;
            }
            else
            {
                DataTimestamps.FamiliesTimestamp = 0L;
            }
            _savingFamilies = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Same scheme as OtherGroupsNextID, using 7-digit IDs from 1000000 to 9999998.
        /// </summary>
        public int FamiliesNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                int id = Random.Next(1000000, 9999999);
                if (Families.Any(x => x.ID == id))
                {
                    continue;
                }
                return id;
            }
            return Random.Next(1000000, 9999999);
        }

        public Person GetFamilyHead(Person person)
        {
            // FamilyID > 0 stops persons without a family (-1) from being matched to one another.
            return PersonsListHere.FirstOrDefault(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID && x.FamilyHead);
        }

        public string GetFamilyName(int id)
        {
            // Searches FamiliesList, so ID -1 gives the "None" name and deleted families give "NO
            // NAME".
            var family = FamiliesList.FirstOrDefault(x => x.ID == id);
            if (family != null)
            {
                return family.Name;
            }
            return "NO NAME";
        }

        #endregion Families

        #region Circuits

        public ObservableCollection<Circuit> Circuits
        {
            get { return _circuits; }
            set
            {
                if (_circuits != value)
                {
                    _circuits = value;
                    RaisePropertyChanged("Circuits");
                    RaisePropertyChanged("CircuitsList");
                }
            }
        }

        /// <summary>
        /// For Item Source
        /// </summary>
        public List<Circuit> CircuitsList
        {
            get
            {
                // Ordering descending on a bool puts the home circuit first, then the rest by
                // name.
                return Circuits
                    .Where(x => !x.Deleted)
                    .OrderByDescending(x => x.ID == CongregationSchedule.CircuitID)
                    .ThenBy(x => x.Name)
                    .ToList();
            }
        }

        public List<Circuit> CircuitsListWithNone
        {
            get
            {
                // "0000-0000" stands for no circuit. It is appended last and matches the ID that
                // DeleteCircuit gives to orphaned congregations.
                return CircuitsList
                    .Append(new Circuit()
                    {
                        ID = "0000-0000",
                        Name = ProgramUI.None
                    })
                    .ToList();
            }
        }

        public List<Circuit> CircuitsListWithAll
        {
            get
            {
                // Disabled circuits are removed here but not from CircuitsListWithNone. "All
                // circuits" sits at index 0, so SelectedCircuitIndex 0 means no circuit filtering.
                return CircuitsListWithNone
                    .Where(x => !x.Disabled)
                    .Prepend(new Circuit()
                    {
                        ID = "0001-0001",
                        Name = ProgramUI.AllCircuits
                    })
                    .ToList();
            }
        }

        public (bool good, string error) LoadCircuits(bool restoreFromBackup)
        {
            try
            {
                var circuits = FileReader.LoadCircuits(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);

                foreach (var circuit in circuits)
                {
                    if (CongregationSharingHelpers.HasDataExpired(circuit.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, circuit);
                        _savingCircuits = true;
                        StartResetSaveTimer();
                        continue;
                    }

                    circuit.PropertyChanged += _circuitChangedEventHandler;
                    Application.Current.Dispatcher.Invoke(new Action(() => Circuits.Add(circuit)));
                }
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadCircuits Error: " + ex);
            }
        }

        public void AddUpdateCircuit(Circuit circuit, bool fromSharing)
        {
            circuit.PropertyChanged += _circuitChangedEventHandler;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var existingCircuit = Circuits.FirstOrDefault(x => x.ID == circuit.ID);
                int index = existingCircuit != null ? Circuits.IndexOf(existingCircuit) : -1;
                if (index != -1)
                {
                    Circuits[index] = circuit;
                }
                else
                {
                    Circuits.Add(circuit);
                }
            }));

            if (!fromSharing)
            {
                DataTimestamps.CircuitsTimestamp = HelperMethods.GetTimestampUtcNow;
                circuit.Timestamp = DataTimestamps.CircuitsTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            _savingCircuits = true;
            StartResetSaveTimer();

            LogWriter.WriteAddUpdateDeleteDataLog(this, circuit, circuit.Deleted, fromSharing);

            RaisePropertyChanged("Circuits");
            RaisePropertyChanged("CircuitsList");
            RaisePropertyChanged("CircuitsListWithNone");
            RaisePropertyChanged("CircuitsListWithAll");
        }

        /// <summary>
        /// Any edit to a circuit refreshes its timestamp and the shared data, and marks the public
        /// speakers diagnostics for recheck, because circuits affect the speaker lists.
        /// </summary>
        private void CircuitChanged(object sender, PropertyChangedEventArgs e)
        {
            var circuit = (Circuit)sender;

            DataTimestamps.CircuitsTimestamp = HelperMethods.GetTimestampUtcNow;
            circuit.Timestamp = DataTimestamps.CircuitsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            _savingCircuits = true;
            StartResetSaveTimer();

            //Update Lists
            RaisePropertyChanged("Circuits");
            RaisePropertyChanged("CircuitsList");
            RaisePropertyChanged("CircuitsListWithNone");
            RaisePropertyChanged("CircuitsListWithAll");

            //Update Diagnostics
            DiagnosticsReport.PublicSpeakers = true;
        }

        internal void SaveCircuits()
        {
            _savingCircuits = true;
            StartResetSaveTimer();
        }

        public void DeleteCircuit(string id)
        {
            var circuit = Circuits.FirstOrDefault(x => x.ID == id);

            if (circuit != null)
            {
                var timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.CircuitsTimestamp = timestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // Congregations in the deleted circuit are moved to "0000-0000" (none) so they do
                // not point to a circuit that is hidden from the lists.
                foreach (var publicSpeakerCongregation in PublicSpeakerCongregationsList.Where(x => x.CircuitID == id))
                {
                    publicSpeakerCongregation.CircuitID = "0000-0000";
                }

                LogWriter.WriteAddUpdateDeleteDataLog(this, circuit, true, false);

                // Deletion is soft: the circuit stays in Circuits with a timestamp so the deletion
                // can be saved and shared, and the lists filter it out through Deleted.
                circuit.Delete(timestamp);

                _savingCircuits = true;
                StartResetSaveTimer();

                RaisePropertyChanged("Circuits");
                RaisePropertyChanged("CircuitsList");
                RaisePropertyChanged("CircuitsListWithNone");
                RaisePropertyChanged("CircuitsListWithAll");
            }
        }

        public void UpdateAllCircuitsTimestamp()
        {
            DataTimestamps.CircuitsTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var item in Circuits.ToList())
            {
                item.Timestamp = DataTimestamps.CircuitsTimestamp;
            }
        }

        public void ClearAllCircuits(bool pullData = false)
        {
            Circuits.Clear();
            if (pullData)
            {
                DataTimestamps.CircuitsTimestamp = -1L;
            }
            else
            {
                DataTimestamps.CircuitsTimestamp = 0L;
            }
            _savingCircuits = true;
            StartResetSaveTimer();
        }

        public string CircuitNextID()
        {
            // Two 7-digit parts joined by a dash, e.g. "1234567-7654321". No check is made against
            // existing IDs, unlike the integer ID generators.
            var randomID = Random.Next(1000000, 9999999).ToString() + "-" + Random.Next(1000000, 9999999).ToString();
            return randomID;
        }

        /// <summary>
        /// Changing the selection also refreshes the filtered congregation list that depends on it.
        /// </summary>
        public int SelectedCircuitIndex
        {
            get { return _selectedCircuitIndex; }
            set
            {
                if (_selectedCircuitIndex != value)
                {
                    _selectedCircuitIndex = value;
                    RaisePropertyChanged("SelectedCircuitIndex");
                    RaisePropertyChanged("SelectedCircuitID");
                    RaisePropertyChanged("PublicSpeakerCongregationsFiltered");
                }
            }
        }

        public string SelectedCircuitID
        {
            get
            {
                // An index outside CircuitsListWithAll, such as -1 when nothing is selected, falls
                // back to the "All circuits" ID so the filter shows everything.
                if (SelectedCircuitIndex < 0 || SelectedCircuitIndex >= CircuitsListWithAll.Count)
                {
                    return "0001-0001";
                }
                return CircuitsListWithAll.ElementAtOrDefault(SelectedCircuitIndex).ID;
            }
        }

        public string GetCircuitName(string circuitID)
        {
            var circuit = CircuitsListWithNone.FirstOrDefault(x => x.ID == circuitID);
            if (circuit == null)
            {
                return "";
            }
            return circuit.Name;
        }

        #endregion Circuits

        #region Public Speakers

        public ObservableCollection<PublicSpeakerCongregation> PublicSpeakerCongregations
        {
            get { return _publicSpeakerCongregations; }
            set
            {
                if (_publicSpeakerCongregations != value)
                {
                    _publicSpeakerCongregations = value;
                    RaisePropertyChanged("PublicSpeakerCongregations");
                    RaisePropertyChanged("PublicSpeakerCongregationsList");
                    RaisePropertyChanged("PublicSpeakerCongregationsWithAllNoSelf");
                    RaisePropertyChanged("PublicSpeakerCongregationsWithSelf");
                }
            }
        }

        public List<PublicSpeakerCongregation> PublicSpeakerCongregationsList
        {
            get
            {
                return PublicSpeakerCongregations
                    .Where(x => !x.Deleted)
                    .OrderBy(x => x.Name)
                    .ToList();
            }
        }

        public List<PublicSpeakerCongregation> PublicSpeakerCongregationsWithAll
        {
            get
            {
                // Each Prepend puts its item in front, so the own congregation comes first, then
                // "ALL", then the list.
                return PublicSpeakerCongregationsList
                    .Prepend(new PublicSpeakerCongregation()
                    {
                        ID = "ALL",
                        Name = ProgramUI.All
                    })
                    .Prepend(new PublicSpeakerCongregation()
                    {
                        ID = Congregation.ID,
                        Name = Congregation.Name
                    })
                    .ToList();
            }
        }

        public List<PublicSpeakerCongregation> PublicSpeakerCongregationsWithAllNoSelf
        {
            get
            {
                return PublicSpeakerCongregationsList
                    .Prepend(new PublicSpeakerCongregation()
                    {
                        ID = "ALL",
                        Name = ProgramUI.All
                    })
                    .ToList();
            }
        }

        public List<PublicSpeakerCongregation> PublicSpeakerCongregationsWithSelf
        {
            get
            {
                // Sort order: own congregation first, then congregations in the home circuit, then
                // those with a circuit before those with "0000-0000" (none), then circuits not
                // disabled before disabled ones, then by circuit name and congregation name.
                // Descending on a bool puts true first; ascending puts false first.
                return PublicSpeakerCongregationsList
                    .Prepend(HelperMethods.GetMyPublicSpeakerCongregation(this))
                    .OrderByDescending(x => x.ID == Congregation.ID)
                    .ThenByDescending(x => x.CircuitID == CongregationSchedule.CircuitID)
                    .ThenBy(x => x.CircuitID == "0000-0000")
                    .ThenBy(x => CircuitsList.FirstOrDefault(y => y.ID == x.CircuitID)?.Disabled ?? false)
                    .ThenBy(x => GetCircuitName(x.CircuitID))
                    .ThenBy(x => x.Name)
                    .ToList();
            }
        }

        public List<PublicSpeakerCongregation> PublicSpeakerCongregationsNoAllNoSelf
        {
            get
            {
                return PublicSpeakerCongregationsList;
            }
        }

        public List<PublicSpeakerCongregation> PublicSpeakerCongregationsFiltered
        {
            get
            {
                return PublicSpeakerCongregationsWithSelf
                    .Where(x =>
                    {
                        // Null entries are dropped rather than thrown on, since the list includes
                        // the result of GetMyPublicSpeakerCongregation.
                        if (x != null)
                        {
                            // SelectedCircuitID "0001-0001" is the "All circuits" entry, so every
                            // congregation passes the circuit test when it is selected.
                            if (x.CircuitID == SelectedCircuitID || SelectedCircuitID == "0001-0001")
                            {
                                // An empty or whitespace search keeps every congregation in the
                                // circuit; otherwise a congregation stays only if one of its
                                // speakers matches by display or full name, ignoring case.
                                return string.IsNullOrWhiteSpace(PublicSpeakerSearchText)
                                    || PersonsList.Any(y => x.ID == Congregation.ID && y.UseForPublicTalksAway && (y.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) || y.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())))
                                    || PublicSpeakersList.Any(y => y.CongregationID == x.ID && (y.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) || y.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())));
                            }
                        }
                        return false;
                    })
                    .ToList();
            }
        }

        #endregion Public Speakers
    }
}
