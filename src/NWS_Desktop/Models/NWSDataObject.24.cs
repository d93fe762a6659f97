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

namespace NWS_Desktop.Models
{
    public partial class NWSDataObject : ObservableObject
    {

        #region Check for Program Updates

        public bool MinorUpdateAvailable
        {
            get { return _buildUpdateAvailable; }
            set
            {
                if (_buildUpdateAvailable != value)
                {
                    _buildUpdateAvailable = value;
                    // This property stores its value in _buildUpdateAvailable, so the field name
                    // and the property name are different.
                    RaisePropertyChanged("MinorUpdateAvailable");
                    RaisePropertyChanged("AnyUpdateAvailable");
                }
            }
        }

        public bool BetaUpdateAvailable
        {
            get { return _betaUpdateAvailable; }
            set
            {
                if (_betaUpdateAvailable != value)
                {
                    _betaUpdateAvailable = value;
                    RaisePropertyChanged("BetaUpdateAvailable");
                    RaisePropertyChanged("AnyUpdateAvailable");
                }
            }
        }

        public bool AnyUpdateAvailable
        {
            // This is derived, so each of the three setters must also raise "AnyUpdateAvailable".
            get { return ProgramUpdateAvailable || MinorUpdateAvailable || BetaUpdateAvailable; }
        }

        public string OnlineNWSDesktopMajorVersion
        {
            get { return _onlineNWSDesktopMajorVersion; }
            set
            {
                if (_onlineNWSDesktopMajorVersion != value)
                {
                    _onlineNWSDesktopMajorVersion = value;
                    RaisePropertyChanged("OnlineNWSDesktopMajorVersion");
                }
            }
        }

        public string OnlineNWSDesktopMinorVersion
        {
            get { return _onlineNWSDesktopMinorVersion; }
            set
            {
                if (_onlineNWSDesktopMinorVersion != value)
                {
                    _onlineNWSDesktopMinorVersion = value;
                    RaisePropertyChanged("OnlineNWSDesktopMinorVersion");
                }
            }
        }

        public string OnlineNWSMobileMajorVersion
        {
            get;
            set;
        }

        public string OnlineNWSMobileMinorVersion
        {
            get;
            set;
        }

        public (bool, string) LoadVersionInformation()
        {
            try
            {
                // English is always loaded beside the program language, so English can be shown
                // when the language text is missing.
                ExistingVersionOverviewEnglish = FileReader.LoadVersionOverview("E");
                ExistingVersionOverviewLanguage = FileReader.LoadVersionOverview(Settings.ProgramLanguageCode);

                ExistingVersionReleaseNotesEnglish = FileReader.LoadVersionReleaseNotes("E");
                ExistingVersionReleaseNotesLanguage = FileReader.LoadVersionReleaseNotes(Settings.ProgramLanguageCode);

                return (true, "");
            }
            catch (Exception ex)
            {
                // The full exception text is returned so the caller can report it, and this method
                // does not throw.
                return (false, "LoadVersionInformation Error: " + ex);
            }
        }

        public bool IsBetaVersion
        {
            get { return NWS_Desktop.UI_Objects.ProgramConstants.IS_BETA; }
        }

        #endregion

        #region User Access

        public UserAccess UserAccess
        {
            get { return _userAccess; }
            set
            {
                if (_userAccess != value)
                {
                    _userAccess = value;
                    RaisePropertyChanged("UserAccess");
                }
            }
        }

        public (bool, string) LoadUserAccess(bool restoreFromBackup)
        {
            try
            {
                UserAccess = FileReader.LoadUserAccess(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);

                // Unlock all if congregation not sharing
                if (!Congregation.CongregationSharingEnabled && !UserAccess.IsAllUnlocked)
                {
                    UserAccess.UnlockAll();
                }
                else if (Congregation.ExportedForCO && !UserAccess.IsAllUnlocked)
                {
                    UserAccess.UnlockAll();
                }

                // The handler is attached only after the unlocking above, so UnlockAll does not
                // mark the access data for saving.
                UserAccess.PropertyChanged += _userAccessChangedEventHandler;
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadUserAccess Error: " + ex);
            }
        }

        public void UpdateUserAccess(UserAccess userAccess)
        {
            // Administrators always get edit access to person information
            if (userAccess.IsCongregationAdministrator)
            {
                userAccess.PersonInformationAccess = ViewAccessTypes.Edit;
            }

            this.UserAccess = userAccess;
            // The handler is attached to the new object. The previous object, if any, keeps its
            // own handler.
            this.UserAccess.PropertyChanged += _userAccessChangedEventHandler;

            // The flag marks this item for the shared save timer, so only the changed data is
            // written when the timer ends.
            _savingUserAccess = true;
            StartResetSaveTimer();
            RaisePropertyChanged("CanRemoveCongregationFromSharing");
            RaisePropertyChanged("CanDisableApp");
        }

        private void UserAccessChanged(object sender, PropertyChangedEventArgs e)
        {
            _savingUserAccess = true;
            StartResetSaveTimer();
            RaisePropertyChanged("UserAccess");
            RaisePropertyChanged("CanRemoveCongregationFromSharing");
            RaisePropertyChanged("CanDisableApp");
        }

        #endregion

        #region Registration

        public RegistrationProcessor RegistrationProcessor { get; private set; }

        public (bool, string) CreateRegistrationProcessor()
        {
            try
            {
                RegistrationProcessor = new RegistrationProcessor(this);
                // The trial expiry is set before the local key loads, so the key check can
                // override the trial state.
                RegistrationProcessor.SetFreeTrialExpiryDate();
                RegistrationProcessor.LoadLocalRegistrationKey();
                // The license server connection is started without waiting, so this method returns
                // success before it finishes, and any failure in it is not reported here.
                Task.Run(() => RegistrationProcessor.LoadLicenseServerConnectionAsync());
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "CreateRegistrationProcessor Error: " + ex);
            }
        }

        #endregion

        #region Data Timestamps

        public DataTimestamps DataTimestamps
        {
            get { return _dataTimestamps; }
            set
            {
                if (_dataTimestamps != value)
                {
                    _dataTimestamps = value;
                    RaisePropertyChanged("DataTimestamps");
                }
            }
        }

        public (bool, string) LoadDataTimestamps()
        {
            try
            {
                this.DataTimestamps = FileReader.LoadDataTimestamps();
                // A missing timestamps file gives a fresh object, so the PropertyChanged
                // subscription below always has a target.
                if (this.DataTimestamps == null)
                {
                    this.DataTimestamps = new DataTimestamps();
                }
                this.DataTimestamps.PropertyChanged += _dataTimestampsChangedEventHandler;
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadDataTimestamps Error: " + ex);
            }
        }

        private void DataTimestampsChanged(object sender, PropertyChangedEventArgs e)
        {
            _savingDataTimestamps = true;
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

        public bool InitialSharingConnectCompleted
        {
            get { return _initialSharingConnectCompleted; }
            set
            {
                if (_initialSharingConnectCompleted != value)
                {
                    _initialSharingConnectCompleted = value;
                    RaisePropertyChanged("InitialSharingConnectCompleted");
                }
            }
        }

        public (bool, string) LoadCongregationSharingConnection()
        {
            // Mark the server names as new or old
            SharingRegions = Config.SharingRegions;
            // Each FirstOrDefault must find its ID. If Config.SharingRegions lacks any of these
            // IDs, a NullReferenceException is thrown here, outside the try below, and the method
            // does not return its error tuple.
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
                SharingConnector = new SharingConnector(this);
                SharingConnector1 = new SharingConnector1(this);
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadCongregationSharingConnection Error: " + ex);
            }
        }

        // Shared persons
        public ObservableCollection<SharedPerson> SharedPersons
        {
            get
            {
                return _sharedPersons;
            }
            set
            {
                if (_sharedPersons != value)
                {
                    _sharedPersons = value;
                    RaisePropertyChanged("SharedPersons");
                    RaisePropertyChanged("SharedPersonsList");
                }
            }
        }

        public List<SharedPerson> SharedPersonsList
        {
            // OrderBy is stable, so people not marked for remote deletion (false) come first and
            // keep their relative order. People waiting for remote deletion follow.
            get { return SharedPersons.OrderBy(x => x.RemotelyDeleteData).ToList(); }
        }

        public void AddSharedPerson(SharedPerson sharedPerson, bool fromSharing)
        {
            // Every update or delete will be sent as the entire shared person object.
            // The data handler will sort out the changes using the modifiedDate and Fields to change.
            // If fromSharing, then only add it to the shared persons in memory, but do not send it back to the sharing data.
            Application.Current.Dispatcher.Invoke(new System.Action(() => {
                // When no person has this ID, FirstOrDefault gives null and IndexOf(null) gives
                // -1, so the new person is added. A duplicate ID replaces the first match only.
                var i = SharedPersons.IndexOf(SharedPersons.FirstOrDefault(x => x.ID == sharedPerson.ID));
                if (i != -1)
                {
                    SharedPersons[i] = sharedPerson;
                }
                else
                {
                    SharedPersons.Add(sharedPerson);
                }
            }));

            // Data that came from sharing is not queued again, so it is not echoed back to the
            // server.
            if (!fromSharing)
            {
                // Queue the data for sending and reset the timer
                SharedPersonsWaitingToSend.Add(sharedPerson);
                StartSendSharedDataTimer();
                // This is set after the timer start, which overrides the reset to 0 in
                // StartSendSharedDataTimer. The next tick then reaches the delay threshold and
                // sends straight away instead of waiting the full delay.
                _sendSharedDataSeconds = ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS;
            }
            RaisePropertyChanged("SharedPersons");
            RaisePropertyChanged("SharedPersonsList");
        }

        public void UpdateSharedPerson(SharedPerson sharedPerson)
        {
            // Every update or delete will be sent as the entire shared person object.
            // The data handler will sort out the changes using the modifiedDate and Fields to change.
            // Queue the data for sending and reset the timer
            SharedPersonsWaitingToSend.Add(sharedPerson);
            StartSendSharedDataTimer();
            // As in AddSharedPerson, setting the counter to the full delay means the next timer
            // tick sends the queue straight away.
            _sendSharedDataSeconds = ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS;
            RaisePropertyChanged("SharedPersons");
            RaisePropertyChanged("SharedPersonsList");
        }

        public void RemoveSharedPerson(int id, bool remotelyDeleteData)
        {
            // When deleting remotely, do not remove directly, just mark for remove and queue for sending
            var sharedPerson = SharedPersons.FirstOrDefault(x => x.ID == id);
            if (sharedPerson != null)
            {
                if (remotelyDeleteData)
                {
                    sharedPerson.RemotelyDeleteData = true;

                    // Queue the data for sending and reset the timer
                    SharedPersonsWaitingToSend.Add(sharedPerson);
                    StartSendSharedDataTimer();
                    // The remote deletion is sent on the next tick, like an add or update.
                    _sendSharedDataSeconds = ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS;
                }
                else
                {
                    // A local-only removal is passed straight to the active connector and is not
                    // queued. The person is taken out of memory afterwards, so the connector still
                    // receives the object.
                    if (Settings.IsNewSharingServer)
                    {
                        SharingConnector1.RemoveSharedPerson(sharedPerson);
                    }
                    else
                    {
                        SharingConnector.RemoveSharedPerson(sharedPerson);
                    }
                    SharedPersons.Remove(sharedPerson);
                }

                RaisePropertyChanged("SharedPersons");
                RaisePropertyChanged("SharedPersonsList");
            }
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

        public void AddMapsToDelete(string mapToDelete)
        {
            // Duplicate map names are ignored and start no save.
            if (!MapsToDelete.Any(x => x == mapToDelete))
            {
                Application.Current.Dispatcher.Invoke(new System.Action(() => MapsToDelete.Add(mapToDelete)));
                _savingMapsToDelete = true;
                StartResetSaveTimer();
            }
        }

        public void RemoveMapsToDelete(string mapToDelete)
        {
            // Removing a name that is not present still marks the list for saving.
            Application.Current.Dispatcher.Invoke(new System.Action(() => MapsToDelete.Remove(mapToDelete)));
            _savingMapsToDelete = true;
            StartResetSaveTimer();
        }

        async void SendSharedDataTimerTick(object sender, EventArgs e)
        {
            // This is an async void timer handler, so any exception from the awaited sync or
            // delete calls is not returned to a caller and is raised on the dispatcher.
            _sendSharedDataSeconds += 1;
            // The counter counts up once per tick and fires at SEND_SHARING_DATA_DELAY_SECONDS.
            // Setting it to that value makes the next tick send at once, and setting it to 0
            // restarts the full wait.
            if (_sendSharedDataSeconds >= ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS)
            {
                _sendSharedDataSeconds = 0;
                _sendCongregationSharingDataTimer.Stop();

                // Settings.IsNewSharingServer picks which connector syncs and deletes maps, so
                // SharingConnector and SharingConnector1 must both exist before this timer first
                // fires.
                if (Settings.IsNewSharingServer)
                {
                    // Only one tick can reach this point per countdown, because the timer was
                    // stopped above. The flag is cleared before the await, so data queued during
                    // the sync sets it again and starts a new countdown instead of being lost.
                    if (HasSharedDataToSend && SharingConnector1.SharingStatus == SharingStatusTypes.Connected)
                    {
                        HasSharedDataToSend = false;

                        // The null arguments are passed unchanged to SyncAllSharedData.
                        await Task.Run(() => SharingConnector1.SyncAllSharedData(Congregation.ID, null, null));
                    }

                    // Delete any maps in the list
                    if (SharingConnector1.SharingStatus == SharingStatusTypes.Connected && MapsToDelete.Count > 0)
                    {
                        await Task.Run(() => SharingConnector1.DeleteMaps());
                    }
                }
                else
                {
                    if (HasSharedDataToSend && SharingConnector.SharingStatus == SharingStatusTypes.Connected)
                    {
                        HasSharedDataToSend = false;

                        await Task.Run(() => SharingConnector.SyncSharedData(Congregation.ID, null));
                    }
                    
                    // Delete any maps in the list
                    if (SharingConnector.SharingStatus == SharingStatusTypes.Connected && MapsToDelete.Count > 0)
                    {
                        await Task.Run(() => SharingConnector.DeleteMaps());
                    }
                }
            }
        }        

        /// <summary>
        /// A call while the timer runs restarts the countdown at 0, so repeated edits keep putting
        /// off the send until they stop. Callers that then set _sendSharedDataSeconds change that
        /// behaviour.
        /// </summary>
        private void StartSendSharedDataTimer()
        {
            HasSharedDataToSend = true;
            // This takes the first path while a countdown is running, which keeps that timer
            // running instead of starting it twice.
            if (_sendCongregationSharingDataTimer.IsEnabled)
            {
                _sendSharedDataSeconds = 0;
            }
            else
            {
                _sendCongregationSharingDataTimer.Start();
            }
        }

        /// <summary>
        /// Only the timer is stopped. HasSharedDataToSend stays set, so the next queued change
        /// sends the earlier data too.
        /// </summary>
        public void StopSendDataTimer()
        {
            _sendCongregationSharingDataTimer.Stop();
        }

        #endregion

        #region App Data

        // App Connector
        public AppConnector AppConnector
        {
            get { return _appConnector; }
            set
            {
                if (_appConnector != value)
                {
                    _appConnector = value;
                    RaisePropertyChanged("AppConnector");
                }
            }
        }

        public ObservableCollection<AppDataToSend> AppDataToSendSummary
        {
            get { return _appDataToSendSummary; }
            set
            {
                if (_appDataToSendSummary != value)
                {
                    _appDataToSendSummary = value;
                    RaisePropertyChanged("AppDataToSendSummary");
                    RaisePropertyChanged("HasAppDataToSend");
                }
            }
        }

        public bool HasAppDataToSend
        {
            get { return AppDataToSendSummary.Count > 0; }
        }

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
                // Grouping by Type and keeping the first item gives one representative entry per
                // data type, for a summary list.
                return AppDataToReceiveList.GroupBy(p => p.Type).Select(g => g.FirstOrDefault()).ToList();
            }
        }

        public bool HasAppDataToReceive
        {
            // Count() on an ObservableCollection gives the same value as Count.
            get { return AppDataToReceiveList.Count() > 0; }
        }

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
                    // The selection flags are updated after the filtered list is notified.
                    SetSelectedAppDataToReceiveIsSelected();
                }
            }
        }

        public List<AppDataToReceive> AppDataToReceiveListSelectedTypeList
        {
            get { return AppDataToReceiveList.Where(x => x.Type == SelectedAppDataToReceiveType).ToList(); }
        }

        public List<MeetingAttendanceRecord> ReceivedMidweekMeetingAttendance
        {
            get { return _receivedMidweekMeetingAttendance; }
            set
            {
                if (_receivedMidweekMeetingAttendance != value)
                {
                    _receivedMidweekMeetingAttendance = value;
                    RaisePropertyChanged("ReceivedMidweekMeetingAttendance");
                }
            }
        }

        public List<MeetingAttendanceRecord> ReceivedWeekendMeetingAttendance
        {
            get { return _receivedWeekendMeetingAttendance; }
            set
            {
                if (_receivedWeekendMeetingAttendance != value)
                {
                    _receivedWeekendMeetingAttendance = value;
                    RaisePropertyChanged("ReceivedWeekendMeetingAttendance");
                }
            }
        }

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

        public List<PublisherReport> ReceivedPublisherReports
        {
            get { return _receivedPublisherReports; }
            set
            {
                if (_receivedPublisherReports != value)
                {
                    _receivedPublisherReports = value;
                    RaisePropertyChanged("ReceivedPublisherReports");
                }
            }
        }

        public List<ContactInformation> ReceivedPersonInformation
        {
            get { return _receivedPersonInformation; }
            set
            {
                if (_receivedPersonInformation != value)
                {
                    _receivedPersonInformation = value;
                    RaisePropertyChanged("ReceivedPersonInformation");
                }
            }
        }

        public List<EmergencyContact> ReceivedEmergencyContacts
        {
            get { return _receivedEmergencyContacts; }
            set
            {
                if (_receivedEmergencyContacts != value)
                {
                    _receivedEmergencyContacts = value;
                    RaisePropertyChanged("ReceivedEmergencyContacts");
                }
            }
        }

        public List<AwayPeriod> ReceivedAwayPeriods
        {
            get { return _receivedAwayPeriods; }
            set
            {
                if (_receivedAwayPeriods != value)
                {
                    _receivedAwayPeriods = value;
                    RaisePropertyChanged("ReceivedAwayPeriods");
                }
            }
        }

        public List<TerritoryRequest> ReceivedTerritoryRequests
        {
            get { return _receivedTerritoryRequests; }
            set
            {
                if (_receivedTerritoryRequests != value)
                {
                    _receivedTerritoryRequests = value;
                    RaisePropertyChanged("ReceivedTerritoryRequests");
                }
            }
        }

        public List<LiteratureRequest> ReceivedLiteratureRequests
        {
            get { return _receivedLiteratureRequests; }
            set
            {
                if (_receivedLiteratureRequests != value)
                {
                    _receivedLiteratureRequests = value;
                    RaisePropertyChanged("ReceivedLiteratureRequests");
                }
            }
        }

        public List<HospitalityRequest> ReceivedHospitalityRequests
        {
            get { return _receivedHospitalityRequests; }
            set
            {
                if (_receivedHospitalityRequests != value)
                {
                    _receivedHospitalityRequests = value;
                    RaisePropertyChanged("ReceivedHospitalityRequests");
                }
            }
        }

        public List<TerritoryAddress> ReceivedNewAddresses
        {
            get { return _receivedNewAddresses; }
            set
            {
                if (_receivedNewAddresses != value)
                {
                    _receivedNewAddresses = value;
                    RaisePropertyChanged("ReceivedNewAddresses");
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

        public string AppCongregationDataKey
        {
            get
            {
                // The key is SHA-256 of (SHA-256 of the congregation ID + SHA-256 of the PIN).
                // Changing the PIN or the ID gives a different key, so the mobile app must use the
                // same composition.
                return EncryptionHelper.GetStringSha256Hash(EncryptionHelper.GetStringSha256Hash(Congregation.ID) + EncryptionHelper.GetStringSha256Hash(Settings.CongregationPIN));
            }
        }

        public string AppPersonDataKey(string personID)
        {
            // This extends the congregation key pattern with the hashed person ID, so each person
            // has a separate key for the same congregation and PIN.
            return EncryptionHelper.GetStringSha256Hash(EncryptionHelper.GetStringSha256Hash(Congregation.ID) + EncryptionHelper.GetStringSha256Hash(Settings.CongregationPIN) + EncryptionHelper.GetStringSha256Hash(personID));
        }

        #endregion
    }
}
