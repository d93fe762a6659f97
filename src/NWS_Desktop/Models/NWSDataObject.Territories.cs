/*
 * Keeps the congregation's territories and territory addresses in observable collections and keeps
 * their sync state current. Adds, updates and deletes run collection changes on the UI dispatcher,
 * then stamp the record and one of three group timestamps in DataTimestamps, start the shared-data
 * send timer, flag records for the app, and mark the data dirty for a delayed save. Deleting a
 * territory first deletes its addresses, apartments, assignments and labels, then marks the
 * territory itself with the same record time. Lookup helpers find the territory's current open
 * assignment in TerritoryAssignmentsList to give dates, assignee and map details. Address loading
 * skips records whose expiry date has passed.
 */
using MicroMvvm;
using Newtonsoft.Json;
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

        /// <summary>
        /// Inserts a territory or replaces the one with the same ID, keeping its list position.
        /// fromSharing is true for records that came from sharing: they keep the timestamp they
        /// arrived with, send nothing back, and only have their map fetched.
        /// </summary>
        public void AddUpdateTerritory(Territory territory, bool fromSharing)
        {
            // PropertyChangeHandler40 is subscribed before the record enters the collection, so
            // edits made after this call are seen.
            territory.PropertyChanged += PropertyChangeHandler40;

            // The ObservableCollection is changed on the UI thread so bound views are not updated
            // from a background thread.
            Application.Current.Dispatcher.Invoke(delegate ()
            {
                Territory existingObject = Territories.FirstOrDefault(x => x.ID == territory.ID);
                int location = Territories.IndexOf(existingObject);

                // IndexOf returns -1 when FirstOrDefault found nothing, because IndexOf(null)
                // finds no entry, so a new ID goes to the add branch.
                if (location != -1)
                {
                    Territories[location] = territory;
                }
                else
                {
                    Territories.Add(territory);
                }
            });

            // Local edits take a fresh UTC stamp. The record and the group timestamp for its ID
            // get the same value. If the ID is in none of groups 1 to 3, neither is stamped.
            if (!fromSharing)
            {
                if (HelperMethods.IsIDInGroup(territory.ID, 1))
                {
                    DataTimestamps.Territories1Timestamp = HelperMethods.GetTimestampUtcNow;
                    territory.Timestamp = DataTimestamps.Territories1Timestamp;
                }
                else if (HelperMethods.IsIDInGroup(territory.ID, 2))
                {
                    DataTimestamps.Territories2Timestamp = HelperMethods.GetTimestampUtcNow;
                    territory.Timestamp = DataTimestamps.Territories2Timestamp;
                }
                else if (HelperMethods.IsIDInGroup(territory.ID, 3))
                {
                    DataTimestamps.Territories3Timestamp = HelperMethods.GetTimestampUtcNow;
                    territory.Timestamp = DataTimestamps.Territories3Timestamp;
                }

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            else
            {
                // A shared territory with a non-blank map URL has its map fetched through
                // whichever connector Settings.IsNewSharingServer selects.
                if (!string.IsNullOrWhiteSpace(territory.MapDownloadURL))
                {
                    if (Settings.IsNewSharingServer)
                    {
                        SharingConnector1.DownloadMap(territory);
                    }
                    else
                    {
                        SharingConnector.DownloadMap(territory);
                    }
                }
            }

            // Setting the dirty flag and restarting the save timer groups quick successive edits
            // into one later save.
            territoriesDirty = true;
            StartResetSaveTimer();

            //record deletions
            LogWriter.WriteAddUpdateDeleteDataLog(this, territory, territory.Deleted, fromSharing, false);

            // All three list properties are raised because the filtered and assigned views depend
            // on Territories.
            RaisePropertyChanged("Territories");
            RaisePropertyChanged("TerritoriesList");
            RaisePropertyChanged("TerritoriesListAssigned");
        }

        /// <summary>
        /// Runs for each property change on a territory. It restamps the record and its group,
        /// starts the shared-data timer if sharing is on, and may flag the territory for the app.
        /// </summary>
        private void TerritoryChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection and expansion are view state only, so they neither restamp the record nor
            // make it dirty.
            if (e.PropertyName == "IsSelected" || e.PropertyName == "IsExpanded")
            {
                return;
            }

            Territory territory = (Territory)sender;
            if (HelperMethods.IsIDInGroup(territory.ID, 1))
            {
                DataTimestamps.Territories1Timestamp = HelperMethods.GetTimestampUtcNow;
                territory.Timestamp = DataTimestamps.Territories1Timestamp;
            }
            else if (HelperMethods.IsIDInGroup(territory.ID, 2))
            {
                DataTimestamps.Territories2Timestamp = HelperMethods.GetTimestampUtcNow;
                territory.Timestamp = DataTimestamps.Territories2Timestamp;
            }
            else if (HelperMethods.IsIDInGroup(territory.ID, 3))
            {
                DataTimestamps.Territories3Timestamp = HelperMethods.GetTimestampUtcNow;
                territory.Timestamp = DataTimestamps.Territories3Timestamp;
            }

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // Working-notes edits never set SendToApp. The cases below work out to this: an
            // assigned territory is flagged for any change except AllowSelfAssign, and an
            // unassigned territory is flagged, along with its first address, only when
            // AllowSelfAssign changes. For example, a Number change on an assigned territory sets
            // SendToApp, while the same change on an unassigned one sets nothing.
            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories && e.PropertyName != "WorkingNotes")
            {
                // An ID of 0 makes GetTerritoryDateAssigned return null, because its filter
                // requires id > 0.
                DateTime? assignedDate = GetTerritoryDateAssigned(territory?.ID ?? 0);
                if (assignedDate == null || e.PropertyName != "AllowSelfAssign")
                {
                    if (assignedDate != null)
                    {
                        territory.SendToApp = true;
                    }
                    else if (e.PropertyName == "AllowSelfAssign")
                    {
                        territory.SendToApp = true;

                        TerritoryAddress territoryAddress = TerritoryAddresses.FirstOrDefault(x => x.TerritoryID == territory.ID);
                        if (territoryAddress != null)
                        {
                            territoryAddress.SendToApp = true;
                        }
                    }
                }
            }

            territoriesDirty = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Does nothing when no territory has the ID.
        /// </summary>
        public void DeleteTerritory(int id)
        {
            Territory territory = Territories.FirstOrDefault(x => x.ID == id);

            if (territory != null)
            {
                //get record time!
                long recordTime = HelperMethods.GetTimestampUtcNow;

                if (HelperMethods.IsIDInGroup(territory.ID, 1))
                {
                    DataTimestamps.Territories1Timestamp = recordTime;
                }
                else if (HelperMethods.IsIDInGroup(territory.ID, 2))
                {
                    DataTimestamps.Territories2Timestamp = recordTime;
                }
                else if (HelperMethods.IsIDInGroup(territory.ID, 3))
                {
                    DataTimestamps.Territories3Timestamp = recordTime;
                }

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // The map file is queued for removal by AddMapsToDelete rather than deleted here.
                if (!string.IsNullOrWhiteSpace(territory.MapFileName))
                {
                    AddMapsToDelete(territory.MapFileName);
                }

                // The app is notified only about territories that still have an open assignment.
                // Only the first matching address is flagged here, and the address deletions below
                // still run for all of them.
                if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
                {
                    if (GetTerritoryDateAssigned(territory?.ID ?? 0) != null)
                    {
                        territory.SendToApp = true;

                        TerritoryAddress territoryAddress = TerritoryAddresses.FirstOrDefault(x => x.TerritoryID == territory.ID);
                        if (territoryAddress != null)
                        {
                            territoryAddress.SendToApp = true;
                        }
                    }
                }

                // Each child query is materialised with ToList before its delete loop, so the
                // delete calls do not change the sequence being enumerated.
                List<TerritoryAddress> delTerritoryAddresses = TerritoryAddressesList.Where(x => x.TerritoryID == territory.ID).ToList();
                foreach (TerritoryAddress territoryAddress in delTerritoryAddresses)
                {
                    // The false argument is passed to DeleteAddress and DeleteApartment for each
                    // child row.
                    DeleteAddress(territoryAddress.ID, false);
                }

                List<TerritoryAddressApartment> delTerritoryAddressApartments = TerritoryAddressApartmentsList.Where(x => x.TerritoryID == territory.ID).ToList();
                foreach (TerritoryAddressApartment territoryAddressApartment in delTerritoryAddressApartments)
                {
                    DeleteApartment(territoryAddressApartment.ID, false);
                }

                List<TerritoryAssignment> delTerritoryAssignment = TerritoryAssignmentsList.Where(x => x.TerritoryID == territory.ID).ToList();
                foreach (TerritoryAssignment territoryAssignment in delTerritoryAssignment)
                {
                    DeleteAssignment2(territoryAssignment.ID);
                }

                List<TerritoryLabel> delTerritoryLabel = TerritoryLabelsList.Where(x => x.TerritoryID == territory.ID).ToList();
                foreach (TerritoryLabel territoryLabel in delTerritoryLabel)
                {
                    DeleteTerritoryLabel(territoryLabel.ID);
                }

                //record deletions
                LogWriter.WriteAddUpdateDeleteDataLog(this, territory, true, false, false);

                // The territory is marked deleted through Delete(recordTime) and is not removed
                // from Territories here.
                territory.Delete(recordTime);

                territoriesDirty = true;
                StartResetSaveTimer();

                RaisePropertyChanged("Territories");
                RaisePropertyChanged("TerritoriesList");
                RaisePropertyChanged("TerritoriesListAssigned");
            }
        }

        /// <summary>
        /// Gives the three territory group timestamps and every territory the same current time. It
        /// does not mark the data dirty or start the save or send timers.
        /// </summary>
        public void UpdateAllTerritoriesTimestamp()
        {
            long recordTime = HelperMethods.GetTimestampUtcNow;

            DataTimestamps.Territories1Timestamp = DataTimestamps.Territories2Timestamp
                = DataTimestamps.Territories3Timestamp = recordTime;

            // A copied list is enumerated rather than the live collection.
            foreach (Territory territory in Territories.ToList())
            {
                territory.Timestamp = recordTime;
            }
        }

        /// <summary>
        /// Empties the collection and resets all three group timestamps: to -1 when pullData is
        /// true, otherwise to 0. It then schedules a save.
        /// </summary>
        public void ClearAllTerritories(bool pullData = false)
        {
            Territories.Clear();

            if (pullData)
            {
                DataTimestamps.Territories1Timestamp = DataTimestamps.Territories2Timestamp
                = DataTimestamps.Territories3Timestamp = -1;
            }
            else
            {
                DataTimestamps.Territories1Timestamp = DataTimestamps.Territories2Timestamp
                = DataTimestamps.Territories3Timestamp = 0;
            }

            territoriesDirty = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Picks a random seven-digit ID. Random.Next excludes its upper bound, so values fall from
        /// 1000000 to 9999998. It tries up to 10000 times to find an ID no territory uses.
        /// </summary>
        public int TerritoriesNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                int id = Random.Next(1000000, 9999999);
                if (!Territories.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            //something went wrong if it got to here, buts lets do this anyways
            return Random.Next(1000000, 9999999);
        }

        /// <summary>
        /// Returns the territory Number as text, or an empty string if nothing matches. A caller
        /// that already holds the territory can pass it to skip the lookup in TerritoriesList.
        /// </summary>
        public string GetTerritoryName(int territoryID, Territory territory = null)
        {
            string territoryName = "";

            if (territory == null)
            {
                territory = TerritoriesList.FirstOrDefault(x => x.ID == territoryID);
            }

            if (territory != null)
            {
                territoryName = territory.Number.ToString();
            }

            return territoryName;
        }

        /// <summary>
        /// Same lookup as GetTerritoryName, but returns the numeric Number, or 0 when no territory
        /// matches.
        /// </summary>
        public int GetTerritoryNumber(int territoryID, Territory territory = null)
        {
            int territoryNumber = 0;

            if (territory == null)
            {
                territory = TerritoriesList.FirstOrDefault(x => x.ID == territoryID);
            }

            if (territory != null)
            {
                territoryNumber = territory.Number;
            }

            return territoryNumber;
        }

        /// <summary>
        /// The category code, when not blank, is joined to the display number with a hyphen. A code
        /// "B" with display number "12" gives "B-12", and a blank code gives just "12". An empty
        /// string is returned if the territory is not found.
        /// </summary>
        public string GetTerritoryCodeAndName(int territoryID, Territory territory = null)
        {
            if (territory == null)
            {
                territory = TerritoriesList.FirstOrDefault(x => x.ID == territoryID);
            }

            if (territory != null)
            {
                string terrBendCode = GetCategoryCode(territory.CategoryID);
                return string.IsNullOrWhiteSpace(terrBendCode) ? territory.DisplayNumber : terrBendCode + "-" + territory.DisplayNumber;
            }

            return "";
        }

        /// <summary>
        /// Returns the DateAssigned of the earliest-assigned open assignment, meaning one with an
        /// assigned date and no completed date. Passing false skips assignments whose
        /// PublicSpeakerCongregationID is non-blank. Any id of 0 or less matches nothing and
        /// returns null.
        /// </summary>
        public DateTime? GetTerritoryDateAssigned(int id, bool includeNeighborCongregationAssignments = true)
        {
            TerritoryAssignment territoryAssignment = null;

            if (includeNeighborCongregationAssignments)
            {
                territoryAssignment = TerritoryAssignmentsList.Where(x => id > 0 && x.TerritoryID == id && x.DateAssigned != null && x.DateCompleted == null)
                    .OrderBy(x => x.DateAssigned).FirstOrDefault();
            }
            else
            {
                territoryAssignment = TerritoryAssignmentsList
                    .Where(x => id > 0 && x.TerritoryID == id && x.DateAssigned != null && x.DateCompleted == null &&
                        string.IsNullOrWhiteSpace(x.PublicSpeakerCongregationID))
                        .OrderBy(x => x.DateAssigned).FirstOrDefault();
            }

            if (territoryAssignment != null)
            {
                return territoryAssignment.DateAssigned;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the assignment with the latest DateAssigned and returns its DateCompleted. The
        /// result is null when that assignment is still open, even if older ones were completed.
        /// </summary>
        public DateTime? GetTerritoryDateCurrentlyCompleted(int id)
        {
            // With the default nullable comparison, null DateAssigned values sort lowest, so
            // descending order puts them last.
            TerritoryAssignment territoryAssignment = TerritoryAssignmentsList.Where(x => id > 0 && x.TerritoryID == id)
                    .OrderByDescending(x => x.DateAssigned).FirstOrDefault();

            return territoryAssignment?.DateCompleted ?? null;
        }

        /// <summary>
        /// Returns the most recent completion date from the assignments. If the territory has no
        /// completed assignment, it falls back to the territory's HistoricalLastCompleted, or null
        /// if the territory is not found.
        /// </summary>
        public DateTime? GetTerritoryDateLastCompleted(int id)
        {
            TerritoryAssignment territoryAssignment = TerritoryAssignmentsList.Where(x => id > 0 && x.TerritoryID == id && x.DateCompleted != null)
                    .OrderByDescending(x => x.DateCompleted).FirstOrDefault();

            if (territoryAssignment != null)
            {
                return territoryAssignment.DateCompleted;
            }
            else
            {
                Territory territory = TerritoriesList.FirstOrDefault(x => x.ID == id);
                if (territory != null)
                {
                    return territory.HistoricalLastCompleted;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Uses the same earliest open assignment as GetTerritoryDateAssigned with neighbour
        /// assignments included. Returns its PublisherID, or 0 when there is none.
        /// </summary>
        public int GetTerritoryAssignedPersonID(int id)
        {
            TerritoryAssignment territoryAssignment = TerritoryAssignmentsList
                    .Where(x => id > 0 && x.TerritoryID == id && x.DateAssigned != null && x.DateCompleted == null)
                    .OrderBy(x => x.DateAssigned).FirstOrDefault();

            if (territoryAssignment != null)
            {
                return territoryAssignment.PublisherID;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same open-assignment lookup, returning FieldServiceGroupID, or 0 when the territory has
        /// no open assignment.
        /// </summary>
        public int GetTerritoryAssignedFieldServiceGroupID(int id)
        {
            TerritoryAssignment territoryAssignment = TerritoryAssignmentsList
                    .Where(x => id > 0 && x.TerritoryID == id && x.DateAssigned != null && x.DateCompleted == null)
                    .OrderBy(x => x.DateAssigned).FirstOrDefault();

            if (territoryAssignment != null)
            {
                return territoryAssignment.FieldServiceGroupID;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same open-assignment lookup, returning PublicSpeakerCongregationID, or an empty string
        /// when there is no open assignment.
        /// </summary>
        public string GetTerritoryAssignedPublicSpeakerCongregationID(int id)
        {
            TerritoryAssignment territoryAssignment = TerritoryAssignmentsList
                    .Where(x => id > 0 && x.TerritoryID == id && x.DateAssigned != null && x.DateCompleted == null)
                    .OrderBy(x => x.DateAssigned).FirstOrDefault();

            if (territoryAssignment != null)
            {
                return territoryAssignment.PublicSpeakerCongregationID;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the territory's MapDownloadURL, or an empty string when the ID is not found.
        /// </summary>
        public string GetTerritoryMapDownloadURL(int id)
        {
            Territory territory = TerritoriesList.FirstOrDefault(x => x.ID == id);
            if (territory == null)
            {
                return "";
            }

            return territory.MapDownloadURL;
        }

        /// <summary>
        /// Spreads requests across the configured keys by picking one at random. Random.Next(Count)
        /// gives an index from 0 to Count - 1, and an empty key list makes ElementAt throw.
        /// </summary>
        public string GetLocationIQNextAPIKey()
        {
            return Config.LOCATION_IQ_API_KEYS.ElementAt(Random.Next(Config.LOCATION_IQ_API_KEYS.Count));
        }

        /// <summary>
        /// Picks a random key from the Mapbox list in the same way as the LocationIQ method.
        /// </summary>
        public string GetMapboxGeocodingNextAPIKey()
        {
            return Config.MAPBOX_GEOLOCATING_API_KEYS.ElementAt(Random.Next(Config.MAPBOX_GEOLOCATING_API_KEYS.Count));
        }

        /// <summary>
        /// Reads saved addresses from the data folder, or from backup when restoreFromBackup is
        /// true, and adds those that have not expired. It returns (true, "") on success, or false
        /// with the exception text. Addresses added before an exception stay in the collection.
        /// </summary>
        public (bool, string) LoadTerritoryAddresses(bool restoreFromBackup)
        {
            try
            {
                List<TerritoryAddress> tempTerritoryAddresses = FileReader.LoadTerritoryAddresses(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);
                foreach (TerritoryAddress territoryAddress in tempTerritoryAddresses)
                {
                    // An expired address is logged and left out. The data is marked dirty so the
                    // next save writes the list without it.
                    if (CongregationSharingHelpers.HasDataExpired(territoryAddress.ExpiryDate))
                    {
                        //record deletions
                        LogWriter.WriteExpiredDataLog(this, territoryAddress);

                        addressesDirty = true;
                        StartResetSaveTimer();
                        continue;
                    }

                    // PropertyChangeHandler41 is attached before the address is added, so later
                    // edits are tracked.
                    territoryAddress.PropertyChanged += PropertyChangeHandler41;

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        TerritoryAddresses.Add(territoryAddress);
                    }));
                }

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadTerritoryAddresses Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Inserts or replaces an address by ID on the UI thread. Local changes are stamped into
        /// one of three address group timestamps. fromApp marks changes that arrived from the app,
        /// so they are not flagged to be sent back.
        /// </summary>
        public void AddUpdateTerritoryAddress(TerritoryAddress territoryAddress, bool fromSharing, bool fromApp)
        {
            territoryAddress.PropertyChanged += PropertyChangeHandler41;

            Application.Current.Dispatcher.Invoke(delegate ()
            {
                TerritoryAddress existingObject = TerritoryAddresses.FirstOrDefault(x => x.ID == territoryAddress.ID);
                int location = TerritoryAddresses.IndexOf(existingObject);

                if (location != -1)
                {
                    TerritoryAddresses[location] = territoryAddress;
                }
                else
                {
                    TerritoryAddresses.Add(territoryAddress);
                }
            });

            if (!fromSharing)
            {
                if (HelperMethods.IsIDInGroup(territoryAddress.ID, 1))
                {
                    DataTimestamps.TerritoryAddresses1Timestamp = HelperMethods.GetTimestampUtcNow;
                    territoryAddress.Timestamp = DataTimestamps.TerritoryAddresses1Timestamp;
                }
                else if (HelperMethods.IsIDInGroup(territoryAddress.ID, 2))
                {
                    DataTimestamps.TerritoryAddresses2Timestamp = HelperMethods.GetTimestampUtcNow;
                    territoryAddress.Timestamp = DataTimestamps.TerritoryAddresses2Timestamp;
                }
                else if (HelperMethods.IsIDInGroup(territoryAddress.ID, 3))
                {
                    DataTimestamps.TerritoryAddresses3Timestamp = HelperMethods.GetTimestampUtcNow;
                    territoryAddress.Timestamp = DataTimestamps.TerritoryAddresses3Timestamp;
                }

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // An address is flagged for the app only if all of these hold: the change is
                // local, it did not come from the app, its LogAddress is non-blank, and its
                // territory has an open assignment.
                if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories && !string.IsNullOrWhiteSpace(territoryAddress.LogAddress) && !fromApp)
                {
                    if (GetTerritoryDateAssigned(territoryAddress.TerritoryID) != null)
                    {
                        territoryAddress.SendToApp = true;
                    }
                }
            }

            // Addresses use their own dirty flag, separate from territoriesDirty, but share the
            // same save timer.
            addressesDirty = true;
            StartResetSaveTimer();

            //record deletions
            LogWriter.WriteAddUpdateDeleteDataLog(this, territoryAddress, territoryAddress.Deleted, fromSharing, fromApp);

            RaisePropertyChanged("TerritoryAddresses");
            RaisePropertyChanged("TerritoryAddressesList");
        }
    }
