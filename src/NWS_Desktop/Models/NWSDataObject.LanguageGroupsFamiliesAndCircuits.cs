/*
 * Keeps the other-group, family and circuit data of the congregation view model: it makes random
 * IDs, loads the UI text, outlines and songs for each language group, and adds, replaces, clears
 * and timestamps families and circuits. Adding or updating an item runs the collection change on
 * the UI dispatcher. Unless the data came from sharing, it then stamps the section and the item
 * with the current UTC time and starts the send timer when sharing is on. In every case it sets a
 * state flag, restarts the save timer, writes a log entry and raises change notifications for the
 * bound lists. FamilyChanged and CircuitChanged repeat the stamping, sharing and saving steps for
 * edits to an item already held.
 */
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
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        #region OtherGroups

        /// <summary>
        /// Draws up to 10000 random IDs and returns the first one no other group uses. Random.Next
        /// excludes its upper bound, so IDs run from 10000 to 99998. If every draw collides, one
        /// more random value is returned without the uniqueness check.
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

        /// <summary>
        /// Returns (true, "") once every group is loaded. The first group whose UI fails to load
        /// stops the loop and returns false with its language code and the reader's error. Any
        /// exception, such as an unknown culture code, is returned as text. Groups loaded before a
        /// failure keep their new values, and groups whose code is not in Languages are skipped.
        /// </summary>
        public (bool good, string error) LoadLanguageGroupsUI()
        {
            try
            {
                // Skip 1 for Home Congregation
                foreach (var languageGroup in LanguageGroupsAll.Skip(1))
                {
                    var language = Languages.FirstOrDefault(x => x.Code == languageGroup.LanguageCode);
                    if (language != null)
                    {
                        // error must be declared before the deconstruction, because the
                        // deconstruction creates good as a new local and assigns to error and to
                        // the LanguageUI property already in place.
                        var error = "";
                        (bool good, error, languageGroup.LanguageUI) = FileReader.LoadProgramUI(languageGroup.LanguageCode);

                        if (!good)
                        {
                            return (false, $"LoadLanguageGroupsUI Error (languageGroup.LanguageCode: {languageGroup.LanguageCode}){Environment.NewLine}{error}");
                        }

                        // Set spacing between words
                        if (language.UseSpaces)
                        {
                            // Only set for languages that use spaces; for the others SPACECHAR
                            // keeps whatever LoadProgramUI gave it.
                            languageGroup.LanguageUI.SPACECHAR = " ";
                        }

                        // Set Language Culture Info
                        languageGroup.LanguageCultureInfo = new System.Globalization.CultureInfo(language.CultureInfoCode);

                        // Set Outlines & Songs
                        languageGroup.LanguageOutlines = FileReader.LoadOutlines(languageGroup.LanguageCode);
                        // Outlines and songs are assigned without an error check, unlike the UI
                        // load above.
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
        /// Notifies bindings by property name. These strings are not checked by the compiler, so
        /// renaming a property needs the matching string changed here.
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

        public void AddUpdateFamily(Family family, bool fromSharing)
        {
            family.PropertyChanged += PropertyChangeHandler10;

            // Dispatcher.Invoke is synchronous, so the collection is changed on the UI thread
            // before any timestamp or notification below. A family with a matching ID is replaced
            // in the same position; otherwise the new one is appended.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var existingFamily = Families.FirstOrDefault(x => x.ID == family.ID);
                int index = existingFamily != null ? Families.IndexOf(existingFamily) : -1;
                if (index != -1)
                {
                    Families[index] = family;
                }
                else
                {
                    Families.Add(family);
                }
            }));

            // Shared data keeps its own timestamp and does not start the send timer; only local
            // changes are stamped and sent on.
            if (!fromSharing)
            {
                DataTimestamps.FamiliesTimestamp = HelperMethods.GetTimestampUtcNow;
                family.Timestamp = DataTimestamps.FamiliesTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            FlagState09 = true;
            StartResetSaveTimer();

            // The Deleted flag is passed along, so a soft delete goes through this same method and
            // is logged.
            LogWriter.WriteAddUpdateDeleteDataLog(this, family, family.Deleted, fromSharing);

            RaisePropertyChanged("Families");
            RaisePropertyChanged("FamiliesList");
        }

        /// <summary>
        /// Runs for any property change on a family, with no check for sharing. Each edit restamps
        /// both the section timestamp and the family's own timestamp and may start the send timer.
        /// </summary>
        private void FamilyChanged(object sender, PropertyChangedEventArgs e)
        {
            var family = (Family)sender;

            DataTimestamps.FamiliesTimestamp = HelperMethods.GetTimestampUtcNow;
            family.Timestamp = DataTimestamps.FamiliesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            FlagState09 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Every family gets the same single timestamp. The loop runs over a copy of the
        /// collection.
        /// </summary>
        public void UpdateAllFamiliesTimestamp()
        {
            DataTimestamps.FamiliesTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var item in Families.ToList())
            {
                item.Timestamp = DataTimestamps.FamiliesTimestamp;
            }
        }

        /// <summary>
        /// The section timestamp becomes -1 when pullData is true and 0 otherwise, and the save is
        /// flagged either way.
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
            FlagState09 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// IDs have seven digits, from 1000000 to 9999998. As with other groups, the final fallback
        /// is not checked for uniqueness.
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

        /// <summary>
        /// The FamilyID &gt; 0 check returns null for a person with no family, instead of matching
        /// another person who also has none. If several heads share the ID, the first one is
        /// returned.
        /// </summary>
        public Person GetFamilyHead(Person person)
        {
            return PersonsListHere.FirstOrDefault(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID && x.FamilyHead);
        }
        #endregion Families
        #region Circuits

        /// <summary>
        /// Follows the same steps as AddUpdateFamily but sets FlagState13 and notifies all four
        /// circuit list properties.
        /// </summary>
        public void AddUpdateCircuit(Circuit circuit, bool fromSharing)
        {
            circuit.PropertyChanged += PropertyChangeHandler11;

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
            FlagState13 = true;
            StartResetSaveTimer();

            LogWriter.WriteAddUpdateDeleteDataLog(this, circuit, circuit.Deleted, fromSharing);

            RaisePropertyChanged("Circuits");
            RaisePropertyChanged("CircuitsList");
            RaisePropertyChanged("CircuitsListWithNone");
            RaisePropertyChanged("CircuitsListWithAll");
        }

        /// <summary>
        /// Besides stamping and saving like FamilyChanged, it refreshes the circuit lists and marks
        /// the public speakers diagnostics section.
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

            FlagState13 = true;
            StartResetSaveTimer();

            //Update Lists
            RaisePropertyChanged("Circuits");
            RaisePropertyChanged("CircuitsList");
            RaisePropertyChanged("CircuitsListWithNone");
            RaisePropertyChanged("CircuitsListWithAll");

            //Update Diagnostics
            DiagnosticsReport.PublicSpeakers = true;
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
            FlagState13 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Builds an ID from two seven-digit parts, such as "1234567-7654321". It is not checked
        /// against existing Circuits.
        /// </summary>
        public string CircuitNextID()
        {
            return Random.Next(1000000, 9999999).ToString() + "-" + Random.Next(1000000, 9999999).ToString();
        }
        #endregion Circuits
        #region Public Speakers

        #endregion Public Speakers
    }
