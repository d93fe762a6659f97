/*
 * Manages a congregation's user access, licence checking, sharing connections, outgoing
 * shared-person queue, pending map uploads and deletions, and data received from the app. Changes
 * that need saving set a flag (FlagState52, FlagState50 or _savingMapsToDelete) and then call
 * StartResetSaveTimer, so the pending save knows which data changed. Shared-person edits go into
 * SharedPersonsWaitingToSend and are paced by RefreshTimer, with AttemptCount and
 * HasSharedDataToSend shared between the queueing code and the timer. Received app data sits in
 * AppDataToReceiveList, and the summary, count and per-type views are computed from it on every
 * read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels;
using static NWS_Desktop.UI_Objects.ProgramConstants;
using MicroMvvm;
using Google.Cloud.Firestore;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        #region Check for Program Updates
        #endregion
        #region User Access

        /// <summary>
        /// Replaces the current access settings and subscribes to the new object's change events.
        /// It then raises notifications for CanRemoveCongregationFromSharing and CanDisableApp,
        /// since those values are read against UserAccess.
        /// </summary>
        public void UpdateUserAccess(UserAccess userAccess)
        {
            // Administrators always get edit access to person information
            if (userAccess.IsCongregationAdministrator)
            {
                userAccess.PersonInformationAccess = ViewAccessTypes.Edit;
            }

            this.UserAccess = userAccess;
            this.UserAccess.PropertyChanged += PropertyChangeHandler53;

            FlagState52 = true;
            StartResetSaveTimer();
            RaisePropertyChanged("CanRemoveCongregationFromSharing");
            RaisePropertyChanged("CanDisableApp");
        }

        /// <summary>
        /// The UserAccess reference stays the same when only its contents change, so "UserAccess"
        /// is raised explicitly here for bindings to re-read it, along with the two dependent
        /// flags.
        /// </summary>
        private void UserAccessChanged(object sender, PropertyChangedEventArgs e)
        {
            FlagState52 = true;
            StartResetSaveTimer();
            RaisePropertyChanged("UserAccess");
            RaisePropertyChanged("CanRemoveCongregationFromSharing");
            RaisePropertyChanged("CanDisableApp");
        }
        #endregion
        #region Registration

        /// <summary>
        /// Loads the free-trial expiry first and then the stored licence, both synchronously,
        /// before contacting the licence server. Returns (true, "") on success, or false with a
        /// message built from the exception's ToString text.
        /// </summary>
        public (bool, string) CreateRegistrationProcessor()
        {
            try
            {
                RegistrationProcessor = new LicenseState(this);
                RegistrationProcessor.LoadFreeTrialExpiry();
                RegistrationProcessor.LoadStoredLicense();
                // Started with Task.Run and not awaited, so the method returns before the server
                // connection finishes. Exceptions thrown inside that task do not reach the catch
                // below.
                Task.Run(() => RegistrationProcessor.ConnectToLicenseServerAsync());
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "CreateRegistrationProcessor Error: " + ex);
            }
        }
        #endregion
        #region Data Timestamps

        /// <summary>
        /// Uses its own flag, FlagState50, separate from the user-access flag, so the save can tell
        /// which data changed.
        /// </summary>
        private void DataTimestampsChanged(object sender, PropertyChangedEventArgs e)
        {
            FlagState50 = true;
            StartResetSaveTimer();
        }

        #endregion

        #region Congregation Sharing

        public SharingConnector SharingConnector
        {
            get { return _sharingConnector; }
            set
            {
                if (_sharingConnector != value)
                {
                    _sharingConnector = value;
                    RaisePropertyChanged("SharingConnector");
                }
            }
        }

        public SharingConnector1 SharingConnector1
        {
            get { return _sharingConnector1; }
            set
            {
                if (_sharingConnector1 != value)
                {
                    _sharingConnector1 = value;
                    RaisePropertyChanged("SharingConnector1");
                }
            }
        }

        /// <summary>
        /// Has no field of its own: it reads and writes IsSharingEnabled, so setting either one
        /// changes the value of the other.
        /// </summary>
        public bool InitialSharingConnectCompleted
        {
            get { return IsSharingEnabled; }
            set
            {
                if (IsSharingEnabled != value)
                {
                    IsSharingEnabled = value;
                    RaisePropertyChanged("InitialSharingConnectCompleted");
                }
            }
        }

        /// <summary>
        /// Relabels the configured regions and then builds both sharing connectors.
        /// Config.SharingRegions must contain every ID used below; these lookups sit outside the
        /// try, so a missing ID throws out of the method instead of returning false.
        /// </summary>
        public (bool, string) LoadCongregationSharingConnection()
        {
            // Mark the server names as new or old
            SharingRegions = Config.SharingRegions;
            // IDs 11 to 15 are tagged with ProgramUI.New, and the remaining IDs with ProgramUI.Old
            // in upper case. For example, ID 8 gets ProgramUI.AsiaPacific followed by " (", the
            // upper-cased Old text and ")".
            SharingRegions.Where(x => x.ID == 11).FirstOrDefault().DisplayName = ProgramUI.NorthAmerica + " (" + ProgramUI.New + ")";
            SharingRegions.Where(x => x.ID == 12).FirstOrDefault().DisplayName = ProgramUI.SouthAmerica + " (" + ProgramUI.New + ")";
            SharingRegions.Where(x => x.ID == 13).FirstOrDefault().DisplayName = ProgramUI.Europe + " (" + ProgramUI.New + ")";
            SharingRegions.Where(x => x.ID == 14).FirstOrDefault().DisplayName = ProgramUI.AsiaPacific + " (" + ProgramUI.New + ")";
            SharingRegions.Where(x => x.ID == 15).FirstOrDefault().DisplayName = ProgramUI.Africa + " (" + ProgramUI.New + ")";
            SharingRegions.Where(x => x.ID == 2).FirstOrDefault().DisplayName = ProgramUI.NorthAmericaCentral + " (" + ProgramUI.Old.ToUpper() + ")";
            SharingRegions.Where(x => x.ID == 1).FirstOrDefault().DisplayName = ProgramUI.NorthAmericaWest + " (" + ProgramUI.Old.ToUpper() + ")";
            SharingRegions.Where(x => x.ID == 7).FirstOrDefault().DisplayName = ProgramUI.NorthAmericaEast + " (" + ProgramUI.Old.ToUpper() + ")";
            SharingRegions.Where(x => x.ID == 5).FirstOrDefault().DisplayName = ProgramUI.EuropeSouthAfrica + " (" + ProgramUI.Old.ToUpper() + ")";
            SharingRegions.Where(x => x.ID == 3).FirstOrDefault().DisplayName = ProgramUI.EuropeNorth + " (" + ProgramUI.Old.ToUpper() + ")";
            SharingRegions.Where(x => x.ID == 8).FirstOrDefault().DisplayName = ProgramUI.AsiaPacific + " (" + ProgramUI.Old.ToUpper() + ")";
            SharingRegions.Where(x => x.ID == 6).FirstOrDefault().DisplayName = ProgramUI.SouthAmerica + " (" + ProgramUI.Old.ToUpper() + ")";

            try
            {
                // The connectors are created in order. If the first constructor throws,
                // SharingConnector1 keeps its previous value and the error is returned as (false,
                // message).
                SharingConnector = new SharingConnector(this);
                SharingConnector1 = new SharingConnector1(this);
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadCongregationSharingConnection Error: " + ex);
            }
        }

        public void UpdateSharedPerson(SharedPerson sharedPerson)
        {
            // Every update or delete will be sent as the entire shared person object.
            // The data handler will sort out the changes using the modifiedDate and Fields to change.
            // Queue the data for sending and reset the timer
            SharedPersonsWaitingToSend.Add(sharedPerson);
            StartSendSharedDataTimer();
            // This runs after StartSendSharedDataTimer, so whatever that call did to AttemptCount,
            // the counter ends at SEND_SHARING_DATA_DELAY_SECONDS.
            AttemptCount = ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS;
            // Both the collection and its list form are raised, so views bound to either one pick
            // up the queued change.
            RaisePropertyChanged("SharedPersons");
            RaisePropertyChanged("SharedPersonsList");
        }

        public List<Territory> MapsToUpload
        {
            get { return _mapsToUpload; }
            set
            {
                if (_mapsToUpload != value)
                {
                    _mapsToUpload = value;
                    RaisePropertyChanged("MapsToUpload");
                }
            }
        }

        public List<string> MapsToDelete
        {
            get { return _mapsToDelete; }
            set
            {
                if (_mapsToDelete != value)
                {
                    _mapsToDelete = value;
                    RaisePropertyChanged("MapsToDelete");
                }
            }
        }

        /// <summary>
        /// restoreFromBackup is passed through unchanged to FileReader. Any exception is returned
        /// as (false, message) and leaves MapsToUpload as it was.
        /// </summary>
        public (bool, string) LoadMapsToUpload(bool restoreFromBackup)
        {
            try
            {
                MapsToUpload = FileReader.LoadMapsToUpload(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadMapsToUpload Error: " + ex);
            }
        }

        public (bool, string) LoadMapsToDelete(bool restoreFromBackup)
        {
            try
            {
                MapsToDelete = FileReader.LoadMapsToDelete(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadMapsToDelete Error: " + ex);
            }
        }

        /// <summary>
        /// The duplicate check runs on the calling thread, while the Add is marshalled to the UI
        /// dispatcher and waits for it to finish. A repeated name changes nothing and does not
        /// start a save; for example, adding "A" twice saves only once.
        /// </summary>
        public void AddMapsToDelete(string mapToDelete)
        {
            if (!MapsToDelete.Any(x => x == mapToDelete))
            {
                Application.Current.Dispatcher.Invoke(new System.Action(() => MapsToDelete.Add(mapToDelete)));
                _savingMapsToDelete = true;
                StartResetSaveTimer();
            }
        }

        public void RemoveMapsToDelete(string mapToDelete)
        {
            // Unlike AddMapsToDelete, this always flags a save and restarts the timer, even when
            // the name was not in the list; List.Remove simply returns false in that case.
            Application.Current.Dispatcher.Invoke(new System.Action(() => MapsToDelete.Remove(mapToDelete)));
            _savingMapsToDelete = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// A call while the timer runs restarts the countdown at 0, so repeated edits keep putting
        /// off the send until they stop. Callers that then set AttemptCount change that
        /// behaviour.
        /// </summary>
        private void StartSendSharedDataTimer()
        {
            // Set before the timer starts so the flag is already true by the first tick.
            HasSharedDataToSend = true;
            if (RefreshTimer.IsEnabled)
            {
                AttemptCount = 0;
            }
            else
            {
                RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Only stops the timer. HasSharedDataToSend and the queued items are left as they are.
        /// </summary>
        public void StopSendDataTimer()
        {
            RefreshTimer.Stop();
        }
        #endregion
        #region App Data

        /// <summary>
        /// Replacing the collection also raises HasAppDataToReceive because that value is derived
        /// from it. Adding or removing items in the existing collection does not raise it here.
        /// </summary>
        public ObservableCollection<AppDataToReceive> AppDataToReceiveList
        {
            get { return _appDataToReceiveList; }
            set
            {
                if (_appDataToReceiveList != value)
                {
                    _appDataToReceiveList = value;
                    RaisePropertyChanged("AppDataToReceiveList");
                    RaisePropertyChanged("HasAppDataToReceive");
                }
            }
        }

        public List<AppDataToReceive> AppDataToReceiveSummary
        {
            get
            {
                // Groups the items by Type and keeps the first item of each group in list order.
                // For example, items of types A, B, A give a two-item list: the first A and the B.
                // Groups are never empty, so FirstOrDefault never returns null here.
                return AppDataToReceiveList.GroupBy(p => p.Type).Select(g => g.FirstOrDefault()).ToList();
            }
        }

        public bool HasAppDataToReceive
        {
            get { return AppDataToReceiveList.Count() > 0; }
        }

        /// <summary>
        /// Changing the type also raises the filtered-list notification and calls
        /// SetSelectedAppDataToReceiveIsSelected, so the selection follows the new type.
        /// </summary>
        public AppDataToReceiveTypes SelectedAppDataToReceiveType
        {
            get { return _selectedAppDataToReceiveType; }
            set
            {
                if (_selectedAppDataToReceiveType != value)
                {
                    _selectedAppDataToReceiveType = value;
                    RaisePropertyChanged("SelectedAppDataToReceiveType");
                    RaisePropertyChanged("AppDataToReceiveListSelectedTypeList");
                    SetSelectedAppDataToReceiveIsSelected();
                }
            }
        }

        public List<AppDataToReceive> AppDataToReceiveListSelectedTypeList
        {
            // Builds a new filtered list on every read, so the result does not reflect later
            // changes to AppDataToReceiveList until the property is read again.
            get { return AppDataToReceiveList.Where(x => x.Type == SelectedAppDataToReceiveType).ToList(); }
        }

        /// <summary>
        /// Like the other received-data lists below, this notifies only when the whole list is
        /// replaced, not when items inside it change.
        /// </summary>
        public List<Territory> ReceivedTerritories
        {
            get { return _receivedTerritories; }
            set
            {
                if (_receivedTerritories != value)
                {
                    _receivedTerritories = value;
                    RaisePropertyChanged("ReceivedTerritories");
                }
            }
        }

        public List<TerritoryAddressApartment> ReceivedNewApartments
        {
            get { return _receivedNewApartments; }
            set
            {
                if (_receivedNewApartments != value)
                {
                    _receivedNewApartments = value;
                    RaisePropertyChanged("ReceivedNewApartments");
                }
            }
        }

        public List<TerritoryAddress> ReceivedTerritoryAddressNotes
        {
            get { return _receivedTerritoryAddressNotes; }
            set
            {
                if (_receivedTerritoryAddressNotes != value)
                {
                    _receivedTerritoryAddressNotes = value;
                    RaisePropertyChanged("ReceivedTerritoryAddressNotes");
                }
            }
        }

        public List<TerritoryAddressApartment> ReceivedTerritoryAddressApartmentNotes
        {
            get { return _receivedTerritoryAddressApartmentNotes; }
            set
            {
                if (_receivedTerritoryAddressApartmentNotes != value)
                {
                    _receivedTerritoryAddressApartmentNotes = value;
                    RaisePropertyChanged("ReceivedTerritoryAddressApartmentNotes");
                }
            }
        }

        /// <summary>
        /// Hashes the congregation ID, the congregation PIN and the person ID separately with
        /// SHA-256, joins the three hash strings and hashes the result again. The key therefore
        /// changes if any of the three changes, so a new PIN gives every person a new key.
        /// </summary>
        public string AppPersonDataKey(string personID)
        {
            return EncryptionHelper.GetStringSha256Hash(EncryptionHelper.GetStringSha256Hash(Congregation.ID) + EncryptionHelper.GetStringSha256Hash(Settings.CongregationPIN) + EncryptionHelper.GetStringSha256Hash(personID));
        }

        #endregion
    }
