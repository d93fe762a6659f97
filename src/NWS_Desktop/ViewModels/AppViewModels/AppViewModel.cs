/*
 * Drives the desktop side of the publisher app connection. It tracks the connector's status,
 * chooses which sub-view the window shows, and runs the commands that enable, connect, change
 * region, change PIN, resend, receive and disable. When the connector exists at construction, each
 * PropertyChanged it raises with the name "AppStatus" runs SetAppView. SetAppView maps the status
 * and the enabled flag to an AppViews value bound by the UI. The enable, region-change, PIN-change
 * and send-all commands share one sequence: create or update the congregation on the server,
 * connect with the PIN, flag data through AddAllDataToSendToApp, then show a dialog. A separate
 * region runs DNS and HTTP probes and exposes each result as a nullable flag.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.AppViews;
using NWS_Desktop.Views.OtherViews;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using App = System.Windows.Application;

namespace NWS_Desktop.ViewModels.AppViewModels
{
    /// <summary>
    /// The count and percentage properties read the shared NWSDataObject on every get. They hold no
    /// cached value, so bound text only refreshes when their names are raised, as UpdateSummaryText
    /// does.
    /// </summary>
    class AppViewModel : ObservableObject
    {
        /// <summary>
        /// Holds the delegate attached to the connector's PropertyChanged event. It stays null when
        /// the connector was null at construction, and then status changes never reach SetAppView.
        /// </summary>
        private readonly PropertyChangedEventHandler _appStatusChangedEventHandler;
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Text typed in the connect box. ConnectExecuteAsync copies a stripped copy into Settings
        /// and then empties this field.
        /// </summary>
        private string _congregationPIN = "";
        private string _newCongregationPIN = "";
        private string _newCongregationPINWarning = "";
        /// <summary>
        /// Set true when the app is newly enabled, its region or PIN is changed, or the NoData view
        /// is chosen. While it is true, InitialConnectReceiveImportData skips the automatic import.
        /// The command flows reset it to false once their sequence ends.
        /// </summary>
        private bool _initialEnableOrUpdate = false;
        /// <summary>
        /// Once true, InitialConnectReceiveImportData does nothing more for the life of this view
        /// model, because nothing here sets it back to false.
        /// </summary>
        private bool _hasInitialReceivedAndImportedData = false;
        private AppViews _nWPublisherAppView;
        /// <summary>
        /// Index into AppServers picked in the region-change panel. Unlike SelectedAppRegionIndex,
        /// it changes no setting until ConfirmChangeAppServer runs.
        /// </summary>
        private int _selectedNewAppServerIndex;
        private bool _isChangingAppServer = false;
        private bool _isChangingPIN = false;

        public AppViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
            if (_nwsDataObject.AppConnector != null)
            {
                _appStatusChangedEventHandler = new PropertyChangedEventHandler(AppStatusChanged);
                _nwsDataObject.AppConnector.PropertyChanged += _appStatusChangedEventHandler;
            }
        }

        #region Properties
        
        public AppViews NWPublisherAppView
        {
            get { return _nWPublisherAppView; }
            set
            {
                if (_nWPublisherAppView != value)
                {
                    _nWPublisherAppView = value;
                    RaisePropertyChanged("NWPublisherAppView");
                }
            }
        }

        public string AppServerRegion
        {
            // If Settings.AppServerID matches no server, the null from FirstOrDefault falls
            // through to "UNKNOWN".
            get { return _nwsDataObject.AppServers.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.AppServerID)?.DisplayName ?? "UNKNOWN"; }
        }

        public int SelectedAppRegionIndex
        {
            // FindIndex returns -1 when no server has the stored ID, which leaves a bound selector
            // with nothing selected.
            get { return _nwsDataObject.AppServers.FindIndex(x => x.ID == _nwsDataObject.Settings.AppServerID); }
            set
            {
                // Out-of-range indexes and reselecting the current server are ignored. Otherwise
                // the new ID goes straight into Settings, with no delete or reconnect as in
                // ConfirmChangeAppServerExecuteAsync.
                if (value >= 0 && value < _nwsDataObject.AppServers.Count && _nwsDataObject.AppServers.ElementAt(value).ID != _nwsDataObject.Settings.AppServerID)
                {
                    _nwsDataObject.Settings.AppServerID = _nwsDataObject.AppServers.ElementAt(value).ID;
                    RaisePropertyChanged("SelectedAppRegionIndex");
                }
            }
        }

        public int SelectedNewAppServerIndex
        {
            get
            {
                return _selectedNewAppServerIndex;
            }
            set
            {
                if (_selectedNewAppServerIndex != value)
                {
                    _selectedNewAppServerIndex = value;
                    RaisePropertyChanged("SelectedNewAppServerIndex");
                }
            }
        }

        public bool IsChangingAppServer
        {
            get
            {
                return _isChangingAppServer;
            }
            set
            {
                if (_isChangingAppServer != value)
                {
                    _isChangingAppServer = value;
                    RaisePropertyChanged("IsChangingAppServer");
                }
            }
        }

        public bool IsChangingPIN
        {
            get
            {
                return _isChangingPIN;
            }
            set
            {
                if (_isChangingPIN != value)
                {
                    _isChangingPIN = value;
                    RaisePropertyChanged("IsChangingPIN");
                }
            }
        }

        public string CongregationPIN
        {
            get { return _congregationPIN; }
            set
            {
                if (_congregationPIN != value)
                {
                    _congregationPIN = value;
                    RaisePropertyChanged("CongregationPIN");
                }
            }
        }

        public string NewCongregationPIN
        {
            get { return _newCongregationPIN; }
            set
            {
                if (_newCongregationPIN != value)
                {
                    _newCongregationPIN = value;
                    RaisePropertyChanged("NewCongregationPIN");
                    // Each edit re-runs the pattern check, so the warning text, and with it
                    // ConfirmChangePIN's CanExecute, follows the typed value.
                    SetCongregationPINWarningText();
                }
            }
        }

        public string NewCongregationPINWarning
        {
            get { return _newCongregationPINWarning; }
            set
            {
                if (_newCongregationPINWarning != value)
                {
                    _newCongregationPINWarning = value;
                    RaisePropertyChanged("NewCongregationPINWarning");
                }
            }
        }

        public int AppPersonsCount
        {
            get { return _nwsDataObject.PersonsListApp.Count(); }
        }

        public int ConnectedPersonsCount
        {
            // A person counts as connected when at least one device carries their PersonID. A
            // person with two devices still counts once.
            get { return _nwsDataObject.PersonsListApp.Count(x => _nwsDataObject.Devices.Any(y => y.PersonID == x.PersonID)); }
        }

        public int DelegatedPersonsCount
        {
            // A nonzero DelegateID marks a delegated person, whether or not that person also has a
            // device, so this count can overlap ConnectedPersonsCount.
            get { return _nwsDataObject.PersonsListApp.Count(x => x.DelegateID != 0); }
        }

        public int NotConnectedPersonsCount
        {
            // Counts persons who are neither delegated nor linked to a device. Example: with 10
            // persons, 4 with devices and 2 delegated without devices, the result is 4.
            get { return _nwsDataObject.PersonsListApp.Count(x => x.DelegateID == 0 && !_nwsDataObject.Devices.Any(y => y.PersonID == x.PersonID)); }
        }

        public string NotConnectedPersonsPercentage
        {
            // The count is divided by the total, multiplied by 100 and rounded to a whole number
            // by the "0" format. Example: 3 of 12 persons gives 25, shown as " (25%)".
            get { return " (" + ((double)NotConnectedPersonsCount / (double)AppPersonsCount * 100).ToString("0") + "%)"; }
        }

        public int DevicesCount
        {
            get { return _nwsDataObject.Devices.Count(); }
        }

        public int LatestAppVersionCount
        {
            // Only the major and minor components of each version are compared, so "2.4.1" and "2.4.9"
            // count as the same release. Device versions shorter than three characters are never
            // counted as latest.
            get { return _nwsDataObject.Devices.Count(x => x.Version.Length >= 3 && HelperMethods.MajorMinorVersion(x.Version) == HelperMethods.MajorMinorVersion(_nwsDataObject.Settings.LatestAppVersion)); }
        }

        public string LatestAppVersionPercentage
        {
            // Example: 5 of 6 devices on the latest major.minor version gives 83.33, which the "0"
            // format shows as " (83%)".
            get { return " (" + ((double)LatestAppVersionCount / (double)DevicesCount * 100).ToString("0") + "%)"; }
        }

        public int OldAppVersionCount
        {
            // This test is the exact negation of the one in LatestAppVersionCount, so the two
            // counts together cover every device once.
            get { return _nwsDataObject.Devices.Count(x => x.Version.Length < 3 || HelperMethods.MajorMinorVersion(x.Version) != HelperMethods.MajorMinorVersion(_nwsDataObject.Settings.LatestAppVersion)); }
        }

        public string OldAppVersionPercentage
        {
            get { return " (" + ((double)OldAppVersionCount / (double)DevicesCount * 100).ToString("0") + "%)"; }
        }

        public bool IsAppAdministrator
        {
            // Needs both an unexpired registration and Edit access to congregation sharing. The
            // same pair gates ChangeAppServer, RefreshAllPersons and ChangePIN.
            get { return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit; }
        }

        public string ReceiveFieldServiceGroup
        {
            get
            {
                // A group ID of zero or below yields an empty string rather than "()".
                if (_nwsDataObject.UserAccess.PublisherRecordsGroupID <= 0)
                {
                    return "";
                }

                return "(" + _nwsDataObject.GetFieldServiceGroupName(_nwsDataObject.UserAccess.PublisherRecordsGroupID) + ")";
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Raises AppServerRegion, then picks the view. The checks run in order and the first match
        /// wins. Connecting and Error therefore take priority over the enabled flag, and a disabled
        /// app shows EnableAppView even when the status is CodeIncorrect or Connected.
        /// </summary>
        public void SetAppView()
        {
            RaisePropertyChanged("AppServerRegion");

            if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connecting)
            {
                NWPublisherAppView = AppViews.ConnectingView;
            }
            else if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Error)
            {
                if (CongregationSharingHelpers.IsInternetError(_nwsDataObject.AppConnector.ErrorMessage))
                {
                    NWPublisherAppView = AppViews.InternetConnectionErrorView;
                }
                else
                {
                    NWPublisherAppView = AppViews.ErrorView;
                }
            }
            else if (_nwsDataObject.CongregationApp.AppEnabled == false)
            {
                NWPublisherAppView = AppViews.EnableAppView;
            }
            else if (_nwsDataObject.CongregationApp.AppEnabled == true && _nwsDataObject.AppConnector.AppStatus == AppStatus.NoData)
            {
                // Choosing the NoData view also sets _initialEnableOrUpdate. The next
                // InitialConnectReceiveImportData therefore skips the automatic import.
                NWPublisherAppView = AppViews.NoDataView;
                _initialEnableOrUpdate = true;
            }
            else if (_nwsDataObject.AppConnector.AppStatus == AppStatus.CodeIncorrect)
            {
                // With no stored PIN there is nothing to report as incorrect, so the error text is
                // cleared. With a stored PIN the incorrect-PIN message is shown. Both cases land
                // on the connect view.
                if (string.IsNullOrWhiteSpace(_nwsDataObject.Settings.CongregationPIN))
                {
                    _nwsDataObject.AppConnector.ErrorMessage = "";
                }
                else
                {
                    _nwsDataObject.AppConnector.ErrorMessage = _nwsDataObject.ProgramUI.CongregationPINIncorrect;
                }

                NWPublisherAppView = AppViews.ConnectToNWPublisherAppView;
            }
            else if (_nwsDataObject.AppConnector.AppStatus == AppStatus.AppServerNull)
            {
                NWPublisherAppView = AppViews.ConnectToNWPublisherAppView;
            }
            else if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
            {
                NWPublisherAppView = AppViews.MainView;
            }
            else
            {
                // Any status not named above shows the waiting view.
                NWPublisherAppView = AppViews.WaitingToConnectView;
            }
        }

        /// <summary>
        /// Raises every computed summary property so bound counts and percentages re-read the data
        /// object in one pass.
        /// </summary>
        private void UpdateSummaryText()
        {
            RaisePropertyChanged("AppServerRegion");
            RaisePropertyChanged("AppPersonsCount");
            RaisePropertyChanged("ConnectedPersonsCount");
            RaisePropertyChanged("DelegatedPersonsCount");
            RaisePropertyChanged("NotConnectedPersonsCount");
            RaisePropertyChanged("NotConnectedPersonsPercentage");
            RaisePropertyChanged("DevicesCount");
            RaisePropertyChanged("LatestAppVersionCount");
            RaisePropertyChanged("LatestAppVersionPercentage");
            RaisePropertyChanged("OldAppVersionCount");
            RaisePropertyChanged("OldAppVersionPercentage");
        }

        /// <summary>
        /// A blank PIN sets CodeIncorrect at once, and through AppStatusChanged that shows the
        /// connect view. Otherwise Connect runs on a thread-pool thread, and the status is read
        /// again after the await. Only a Connected result goes on to the publisher-information
        /// reset and the one-time import and receive.
        /// </summary>
        public async Task ProcessConnect(string congregationPIN)
        {
            if (string.IsNullOrWhiteSpace(congregationPIN))
            {
                _nwsDataObject.AppConnector.AppStatus = AppStatus.CodeIncorrect;
            }
            else
            {
                if (_nwsDataObject.AppConnector != null)
                {
                    // Task.Run keeps the blocking Connect call off the calling thread. The
                    // continuation then checks the status that Connect left behind.
                    await Task.Run(() => _nwsDataObject.AppConnector.Connect(congregationPIN));
                    if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                    {
                        // When the registration is Individual, publisher information is switched
                        // off and every elder and ministerial servant permission is reset to 0.
                        // The congregation and the publisher list are then flagged, so the changed
                        // settings reach the app.
                        if (_nwsDataObject.CongregationApp.AppShowPublisherInformation && _nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual)
                        {
                            _nwsDataObject.CongregationApp.AppShowPublisherInformation = false;
                            _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersContactInformation = 0;
                            _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersEmergencyContactInformation = 0;
                            _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersViewReports = 0;
                            _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersSubmitReports = 0;
                            _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsContactInformation = 0;
                            _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsEmergencyContactInformation = 0;
                            _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsViewReports = 0;
                            _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsSubmitReports = 0;

                            _nwsDataObject.Congregation.SendToApp = true;
                            _nwsDataObject.PublishersSendToApp = true;
                        }

                        // This runs its import and receive at most once per view model, because of
                        // _hasInitialReceivedAndImportedData.
                        await InitialConnectReceiveImportData();
                    }
                }
                else
                {
                    _nwsDataObject.AppConnector.AppStatus = AppStatus.Error;
                    _nwsDataObject.AppConnector.ErrorMessage += "ProcessConnect() - AppConnector NULL. Please restart NWS Desktop and try again.";
                }
            }
        }

        public async Task InitialConnectReceiveImportData()
        {
            if (_hasInitialReceivedAndImportedData == false)
            {
                // An enable or update in progress skips the automatic import, but the receive
                // below can still run.
                if (_initialEnableOrUpdate == false)
                {
                    await _nwsDataObject.AppConnector.AutomaticallyImportAppData();
                }

                // The status is read again because the import above may have changed it. Users
                // without CanReceiveAppData never trigger a receive here.
                if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected && _nwsDataObject.UserAccess.CanReceiveAppData)
                {
                    // get the data
                    await _nwsDataObject.AppConnector.ReceiveNWPAppData(false);
                }

                // The flag is set even when the receive was skipped. A later reconnect therefore
                // does not retry, and only RefreshDataWaitingToReceive receives again.
                _hasInitialReceivedAndImportedData = true;
            }
        }

        /// <summary>
        /// Deletes the app on the currently selected server, then clears the local enabled flag,
        /// both PIN copies, all queued data and the device list. These local steps run after the
        /// await whatever DeleteApp did. SetAppView then shows EnableAppView unless the status is
        /// Connecting or Error. The result is always true.
        /// </summary>
        public async Task<bool> DisableApp()
        {
            await _nwsDataObject.AppConnector.DeleteApp(_nwsDataObject.Settings.AppServerID, false);
            _nwsDataObject.CongregationApp.AppEnabled = false;
            _nwsDataObject.CongregationApp.CongregationPIN = "";
            _nwsDataObject.Settings.CongregationPIN = "";
            _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.All);
            _nwsDataObject.RemoveAllDevices();
            SetAppView();
            return true;
        }

        /// <summary>
        /// Marks every kind of data that falls inside its time window for sending, adds week dates
        /// to the meeting send lists, then calls BuildDataToSend to gather them. Callers run it
        /// only after a connect has reached Connected.
        /// </summary>
        private void AddAllDataToSendToApp()
        {
            // Congregation
            _nwsDataObject.Congregation.SendToApp = true;

            // Announcements
            foreach (CongregationAnnouncement congregationAnnouncement in _nwsDataObject.CongregationAnnouncementsList.Where(x => x.ExpiryDate >= DateTime.Now))
            {
                // Only announcements whose expiry is now or later are flagged. Expired ones keep
                // their current flag.
                congregationAnnouncement.SendToApp = true;
            }

            // Documents
            foreach (CongregationDocument congregationDocument in _nwsDataObject.CongregationDocumentsList.Where(x => x.ExpiryDate >= DateTime.Now).ToList())
            {
                congregationDocument.SendToApp = true;
            }

            // Events
            foreach (CongregationEvent congregationEvent in _nwsDataObject.CongregationEventsList.Where(x => (x.StartDate >= DateTime.Now.AddDays(-6) || x.EndDate != null && x.EndDate.Value > DateTime.Now)))
            {
                // Flags events that start no earlier than six days ago, or whose end date is still
                // in the future. An event that started two weeks ago but ends tomorrow is
                // included.
                congregationEvent.SendToApp = true;
            }

            // Midweek Meeting
            foreach (OtherGroup languageGroup in _nwsDataObject.LanguageGroupsMidweekMeeting)
            {
                // One (date, group ID) pair per week is added to both the assignments and the
                // duties lists. The loop steps seven days until the date reaches today plus
                // MONTHS_TO_SEND_CLM_SCHEDULE months, and repeats for each language group.
                DateTime nextWeek = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday); // Only show the current week and up to 6 weeks in advance
                while (nextWeek < DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE))
                {
                    _nwsDataObject.MidweekMeetingScheduleAssignmentsSendToAppDates.Add((nextWeek, languageGroup.ID));
                    _nwsDataObject.MidweekMeetingScheduleDutiesSendToAppDates.Add((nextWeek, languageGroup.ID));
                    nextWeek = nextWeek.AddDays(7);
                }
            }

            // Weekend Meeting
            foreach (OtherGroup languageGroup in _nwsDataObject.LanguageGroupsWeekendMeeting)
            {
                // Same weekly loop as the midweek block, anchored on Saturday and bounded by the
                // weekend month limit.
                DateTime nextWeek = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Saturday); // Only show the current week and up to 6 weeks in advance
                while (nextWeek < DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE))
                {
                    _nwsDataObject.WeekendMeetingScheduleAssignmentsSendToAppDates.Add((nextWeek, languageGroup.ID));
                    _nwsDataObject.WeekendMeetingScheduleDutiesSendToAppDates.Add((nextWeek, languageGroup.ID));
                    nextWeek = nextWeek.AddDays(7);
                }
            }

            // Field Service Schedule
            if (_nwsDataObject.CongregationApp.AppShowFieldServiceSchedule)
            {
                DateTime nextWeek = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday);
                while (nextWeek < DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE)) // Only show the current week and up to 6 weeks in advance
                {
                    // Each week gets a new FieldServiceSchedule object that carries only its date
                    // and the send flag.
                    _nwsDataObject.FieldServiceSchedules.Add(new FieldServiceSchedule()
                    {
                        Date = nextWeek,
                        SendToApp = true
                    });
                    nextWeek = nextWeek.AddDays(7);
                }
            }

            // Public Witnessing
            if (_nwsDataObject.CongregationApp.AppShowPublicWitnessing)
            {
                // Reservations from the start week up to the field-service month limit are
                // flagged. The same limit that bounds the field service schedule is reused here.
                _nwsDataObject.PublicWitnessingScheduleSendToApp = true;
                foreach (PublicWitnessingReservation reservation in _nwsDataObject.PublicWitnessingReservationsList.Where(x => x.Date.Date >= HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday).Date && x.Date.Date < DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE)))
                {
                    reservation.SendToApp = true;
                }
            }

            // Territories
            if (_nwsDataObject.CongregationApp.AppShowTerritories)
            {
                // Only territories for which GetTerritoryDateAssigned returns a date are flagged,
                // each with its first matching address.
                foreach (Territory territory in _nwsDataObject.TerritoriesList.Where(x => _nwsDataObject.GetTerritoryDateAssigned(x.ID, true) != null))
                {
                    territory.SendToApp = true;
                    TerritoryAddress address = _nwsDataObject.TerritoryAddressesList.FirstOrDefault(x => x.TerritoryID == territory.ID); // Only one address at this time is sent to the app
                    if (address != null)
                    {
                        address.SendToApp = true;
                    }
                }
            }

            // Persons
            foreach (Person person in _nwsDataObject.PersonsListApp)
            {
                // Every person in the app list is flagged, with no date or status filter.
                person.SendToApp = true;
            }

            // CLAM Assignments
            foreach (CLMAssignment assignment in _nwsDataObject.CLMAssignmentsList.Where(
                x =>
                    x.Date >= DateTime.Now.AddDays(-7) &&
                    x.PersonID > 0 &&
                    x.Draft == false))
            {
                // CLM assignments from the last seven days onward that have a person and are not
                // drafts are flagged.
                assignment.SendToApp = true;
            }

            // Meeting Assignments
            foreach (Assignment assignment in _nwsDataObject.AssignmentsList.Where(
                x =>
                    x.Date >= DateTime.Now.AddDays(-7) &&
                    x.UserID > 0))
            {
                // A local public talk with a different speaker congregation ID is skipped;
                // only those with this congregation's own ID go through.
                if (assignment.Type == AssignmentTypes.LocalPublicTalk && assignment.PublicSpeakerCongregationID != _nwsDataObject.Congregation.ID)
                {
                    continue;
                }

                // Field service assignment types are sent only while SendFieldServiceAssignments
                // is on.
                if (!_nwsDataObject.CongregationApp.SendFieldServiceAssignments && HelperMethods.IsAssignmentFieldService(assignment.Type))
                {
                    continue;
                }

                assignment.SendToApp = true;
            }

            // Duties
            foreach (Duty duty in _nwsDataObject.DutiesList)
            {
                // Garden care duties (when GardenCareAssignByPeriod is 1) and maintenance duties
                // are kept from the first of the current month onward. All other duties must be no
                // older than seven days. Example: on the 20th, a maintenance duty on the 3rd is
                // kept, while another duty type on the 3rd hits the continue.
                if (HelperMethods.IsGardenCareDuty(duty.Type) && _nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 1 && duty.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1))
                {
                    // Only want the Garden Care Current Month Duties
                }
                else if (HelperMethods.IsMaintenanceDuty(duty.Type) && duty.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1))
                {
                    // Only want the Maintenance Current Month Duties
                }
                else if (duty.Date < DateTime.Now.AddDays(-7))
                {
                    continue;
                }

                // Duties for a neighbor congregation and duties with no assigned user stay
                // unflagged even when their date passed the checks above.
                if (duty.AssignTo != AssignToTypes.NeighborCongregation && duty.UserID > 0)
                {
                    duty.SendToApp = true;
                }
            }

            // Runs last, so it sees every flag and date list set above.
            _nwsDataObject.BuildDataToSend();
        }

        /// <summary>
        /// Strips spaces, dashes and underscores, then warns when the PIN starts with 0, contains
        /// any listed digit run, or contains a listed three-digit run anywhere but at its end.
        /// Example: "4826-0197" becomes "48260197". Its "197" is at the end and it matches nothing
        /// else, so no warning is set. "1234-5678" contains "1234" and is warned.
        /// </summary>
        private void SetCongregationPINWarningText()
        {
            string check = NewCongregationPIN.Replace(" ", "").Replace("-", "").Replace("_", "");

            if (check.StartsWith("0") ||
                check.Contains("1914") ||
                check.Contains("666") ||
                check.Contains("607") ||
                (check.Contains("197") && !check.EndsWith("197")) ||
                (check.Contains("198") && !check.EndsWith("198")) ||
                (check.Contains("199") && !check.EndsWith("199")) ||
                (check.Contains("200") && !check.EndsWith("200")) ||
                (check.Contains("201") && !check.EndsWith("201")) ||
                (check.Contains("202") && !check.EndsWith("202")) ||
                check.Contains("9876") ||
                check.Contains("1234") ||
                check.Contains("5678") ||
                check.Contains("000") ||
                check.Contains("111") ||
                check.Contains("222") ||
                check.Contains("333") ||
                check.Contains("444") ||
                check.Contains("555") ||
                check.Contains("666") ||
                check.Contains("777") ||
                check.Contains("888") ||
                check.Contains("999"))
            {
                // A non-empty warning makes CanConfirmChangePINExecute return false, so the
                // pattern check blocks the change rather than only advising.
                NewCongregationPINWarning = _nwsDataObject.ProgramUI.AppNewCongregationPINWarning;
            }
            else
            {
                NewCongregationPINWarning = "";
            }
        }

        private void AppStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other connector properties, such as ErrorMessage, do not redraw the view
            // here.
            if (e.PropertyName == "AppStatus")
            {
                SetAppView();
            }
        }
        #endregion

        #region Button Commands
        public ICommand EnableApp
        {
            get
            {
                // Each read of the property builds a new RelayCommand around the same execute and
                // can-execute methods.
                return new RelayCommand(EnableAppExecuteAsync, CanEnableAppExecute);
            }
        }

        private bool CanEnableAppExecute()
        {
            // Needs a valid congregation ID, an unexpired registration and Edit access.
            return HelperMethods.IsCongregationIDValid(_nwsDataObject.Congregation.ID) && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// After confirmation it marks the app enabled, generates a new PIN and COPIN, and connects
        /// with "CREATE". Only a NoData result leads to creating the congregation on the server and
        /// connecting with the new PIN. The PIN reminder dialog opens after a confirmation whether
        /// or not those steps succeeded.
        /// </summary>
        private async void EnableAppExecuteAsync()
        {
            CustomAreYouSure custom = new CustomAreYouSure
            {
                Owner = App.Current.MainWindow,
                DataContext = this
            };
            bool? result = custom.ShowDialog();

            if (result == true)
            {
                _nwsDataObject.CongregationApp.AppEnabled = true;
                _initialEnableOrUpdate = true;

                _nwsDataObject.Settings.CongregationPIN = HelperMethods.GenerateUniqueCode();
                _nwsDataObject.CongregationApp.AppCOPIN = HelperMethods.GenerateRandomNumber();
                await ProcessConnect("CREATE");

                if (_nwsDataObject.AppConnector.AppStatus == AppStatus.NoData)
                {
                    await _nwsDataObject.AppConnector.CreateUpdateCongregation();

                    if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                    {
                        await ProcessConnect(_nwsDataObject.Settings.CongregationPIN);

                        if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                        {
                            // Setting Connecting raises AppStatus, so SetAppView shows
                            // ConnectingView during the flagging and the 4000 ms delay. Setting
                            // Connected afterwards switches to MainView.
                            _nwsDataObject.AppConnector.AppStatus = AppStatus.Connecting;

                            AddAllDataToSendToApp();
                            
                            await Task.Delay(4000);

                            _nwsDataObject.AppConnector.AppStatus = AppStatus.Connected;
                            // The dialog is opened through the application dispatcher, so it runs
                            // on the UI thread.
                            App.Current.Dispatcher.Invoke(delegate
                            {
                                AppSendAppDataMessageView sendAppDataMessageView = new AppSendAppDataMessageView
                                {
                                    Owner = App.Current.MainWindow,
                                    DataContext = this
                                };
                                var res = sendAppDataMessageView.ShowDialog();
                            });
                        }

                        // Cleared after the attempt, whether or not the second connect reached
                        // Connected.
                        _initialEnableOrUpdate = false;

                        // Elders are emailed through whichever sharing connector matches
                        // IsNewSharingServer. The third argument is "N/A" here, where the region
                        // change passes the region name.
                        if (_nwsDataObject.Congregation.CongregationSharingEnabled)
                        {
                            if (_nwsDataObject.Settings.IsNewSharingServer)
                            {
                                _nwsDataObject.SharingConnector1.EmailAllElders(_nwsDataObject.CongregationLanguageUI.NWPublisherApp + " " + _nwsDataObject.CongregationLanguageUI.Enabled, _nwsDataObject.GetMyLogName(), "N/A");
                            }
                            else
                            {
                                _nwsDataObject.SharingConnector.EmailAllElders(_nwsDataObject.CongregationLanguageUI.NWPublisherApp + " " + _nwsDataObject.CongregationLanguageUI.Enabled, _nwsDataObject.GetMyLogName(), "N/A");
                            }
                        }
                    }
                }

                // Redraws from the final status, because intermediate status changes may have left
                // another view showing.
                SetAppView();
                AppCongregationPINReminderView pinReminder = new AppCongregationPINReminderView
                {
                    Owner = App.Current.MainWindow,
                    DataContext = this
                };
                var res1 = pinReminder.ShowDialog();
                // Recorded once the reminder closes, whatever button closed it.
                _nwsDataObject.Settings.SeenCongregationPINMessage = true;
            }
        }

        public ICommand Connect
        {
            get
            {
                return new RelayCommand(ConnectExecuteAsync, CanConnectExecuteAsync);
            }
        }

        private bool CanConnectExecuteAsync()
        {
            // The PIN must be non-blank after stripping separators. Example: "- _ -" strips to ""
            // and keeps Connect disabled.
            return HelperMethods.IsCongregationIDValid(_nwsDataObject.Congregation.ID) && !string.IsNullOrWhiteSpace(CongregationPIN.Replace(" ", "").Replace("-", "").Replace("_", ""));
        }

        private async void ConnectExecuteAsync()
        {
            // The stripped PIN is stored before connecting and stays stored if wrong. SetAppView
            // relies on it to show the incorrect-PIN text rather than a blank one.
            _nwsDataObject.Settings.CongregationPIN = CongregationPIN.Replace(" ", "").Replace("-", "").Replace("_", "");
            CongregationPIN = "";
            await ProcessConnect(_nwsDataObject.Settings.CongregationPIN);
        }

        public ICommand Reconnect
        {
            get
            {
                return new RelayCommand(ReconnectExecuteAsync);
            }
        }

        private async void ReconnectExecuteAsync()
        {
            // Reuses the stored PIN. If that PIN is blank, ProcessConnect sets CodeIncorrect.
            await ProcessConnect(_nwsDataObject.Settings.CongregationPIN);
        }

        public ICommand ChangeAppServer
        {
            get
            {
                return new RelayCommand(ChangeAppServerExecute, CanChangeAppServerExecute);
            }
        }

        private bool CanChangeAppServerExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// After the warning, the data check starts without being awaited, so this handler returns
        /// at once. The region panel only opens from inside that check.
        /// </summary>
        private void ChangeAppServerExecute()
        {
            CustomWarningSmallView custom = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningAppAllUsersDisconnectReconnectRegionMessage, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = App.Current.MainWindow,
                DataContext = this
            };
            bool? result = custom.ShowDialog();

            if (result == true)
            {
                _ = CheckIfAnyAppDataToReceiveAsync();
            }
        }

        /// <summary>
        /// Imports pending app data, then receives with true. If data is still waiting, a message
        /// is shown and the region panel stays closed, so a region change cannot start while app
        /// data is outstanding.
        /// </summary>
        private async Task CheckIfAnyAppDataToReceiveAsync()
        {
            // IMPORT App Data from the TempAppFolder
            await _nwsDataObject.AppConnector.AutomaticallyImportAppData();

            // Check if data needs RECEIVING from the APP
            await _nwsDataObject.AppConnector.ReceiveNWPAppData(true);
            if (_nwsDataObject.HasAppDataToReceive)
            {
                CustomWarningInformationMediumView custom1 = new CustomWarningInformationMediumView(_nwsDataObject.ProgramUI.AppDataWaitingToReceiveMessage1, _nwsDataObject.ProgramUI.AppDataWaitingToReceiveMessage2, _nwsDataObject.ProgramUI.AppDataWaitingToReceiveMessage3)
                {
                    Owner = App.Current.MainWindow,
                    DataContext = this
                };
                var res1 = custom1.ShowDialog();
            }
            else
            {
                // Preselects the current server. Confirming without another choice is then a
                // no-op, because the ID comparison in ConfirmChangeAppServerExecuteAsync fails.
                SelectedNewAppServerIndex = _nwsDataObject.AppServers.FindIndex(x => x.ID == _nwsDataObject.Settings.AppServerID);
                IsChangingAppServer = true;
            }
        }

        public ICommand ConfirmChangeAppServer
        {
            get
            {
                return new RelayCommand(ConfirmChangeAppServerExecuteAsync, CanConfirmChangeAppServerExecute);
            }
        }

        private bool CanConfirmChangeAppServerExecute()
        {
            return SelectedNewAppServerIndex >= 0 && SelectedNewAppServerIndex <= _nwsDataObject.AppServers.Count;
        }

        /// <summary>
        /// After confirmation, and only for a different server, it deletes the app from the old
        /// server, clears devices and stores the new server ID. It then runs the same create,
        /// connect, flag and dialog sequence as enabling, keeping the existing PIN. The elder email
        /// carries the new region name.
        /// </summary>
        private async void ConfirmChangeAppServerExecuteAsync()
        {
            CustomAreYouSure custom = new CustomAreYouSure
            {
                Owner = App.Current.MainWindow,
                DataContext = this
            };
            bool? result = custom.ShowDialog();

            if (result == true)
            {
                // ElementAtOrDefault returns null for an out-of-range index, and the check below
                // turns that into a no-op.
                ServerEnvironment appServer = _nwsDataObject.AppServers.ElementAtOrDefault(SelectedNewAppServerIndex);
                if (appServer != null && appServer.ID != _nwsDataObject.Settings.AppServerID)
                {
                    _initialEnableOrUpdate = true;
                    IsChangingAppServer = false;
                    await _nwsDataObject.AppConnector.DeleteApp(_nwsDataObject.Settings.AppServerID,true);
                    // Setting Connecting before the new ID is stored makes SetAppView show the
                    // connecting view while the old server's devices are cleared.
                    _nwsDataObject.AppConnector.AppStatus = AppStatus.Connecting;
                    _nwsDataObject.RemoveAllDevices();
                    _nwsDataObject.Settings.AppServerID = appServer.ID;

                    // AppServerRegion is raised by hand because it derives from
                    // Settings.AppServerID, which just changed.
                    RaisePropertyChanged("AppServerRegion");

                    await ProcessConnect("CREATE");
                    if (_nwsDataObject.AppConnector.AppStatus == AppStatus.NoData)
                    {
                        await _nwsDataObject.AppConnector.CreateUpdateCongregation();

                        if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                        {
                            _nwsDataObject.AppConnector.AppStatus = AppStatus.Connecting;

                            // Uses the existing Settings.CongregationPIN. Enabling, by contrast,
                            // generates a fresh one.
                            await ProcessConnect(_nwsDataObject.Settings.CongregationPIN);

                            if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                            {
                                _nwsDataObject.AppConnector.AppStatus = AppStatus.Connecting;

                                AddAllDataToSendToApp();
                                
                                await Task.Delay(4000);

                                _nwsDataObject.AppConnector.AppStatus = AppStatus.Connected;
                                
                                App.Current.Dispatcher.Invoke(delegate
                                {
                                    AppSendAppDataMessageView sendAppDataMessageView = new AppSendAppDataMessageView
                                    {
                                        Owner = App.Current.MainWindow,
                                        DataContext = this
                                    };
                                    var res = sendAppDataMessageView.ShowDialog();
                                });
                            }

                            _initialEnableOrUpdate = false;

                            if (_nwsDataObject.Congregation.CongregationSharingEnabled)
                            {
                                if (_nwsDataObject.Settings.IsNewSharingServer)
                                {
                                    _nwsDataObject.SharingConnector1.EmailAllElders(_nwsDataObject.CongregationLanguageUI.NWPublisherApp + " " + _nwsDataObject.CongregationLanguageUI.RegionChanged, _nwsDataObject.GetMyLogName(), AppServerRegion);
                                }
                                else
                                {
                                    _nwsDataObject.SharingConnector.EmailAllElders(_nwsDataObject.CongregationLanguageUI.NWPublisherApp + " " + _nwsDataObject.CongregationLanguageUI.RegionChanged, _nwsDataObject.GetMyLogName(), AppServerRegion);
                                }
                            }
                        }
                    }

                    SetAppView();
                    // Cleared here too, so the flag ends false even when the NoData branch was
                    // skipped.
                    _initialEnableOrUpdate = false;
                }
            }
        }

        public ICommand CancelChangeAppServer
        {
            get
            {
                return new RelayCommand(CancelChangeAppServerExecute);
            }
        }

        private void CancelChangeAppServerExecute()
        {
            // Only hides the panel. SelectedNewAppServerIndex keeps its value until the next data
            // check resets it.
            IsChangingAppServer = false;
        }

        public ICommand RefreshAllPersons
        {
            get
            {
                return new RelayCommand(RefreshAllPersonsExecute, CanRefreshAllPersonsExecute);
            }
        }

        private bool CanRefreshAllPersonsExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// After confirmation, flags every app person for a full resend, rebuilds the send data and
        /// shows the send dialog. Nothing is sent unless the user answers yes.
        /// </summary>
        private void RefreshAllPersonsExecute()
        {
            CustomQuestionMediumView custom = new CustomQuestionMediumView(_nwsDataObject.ProgramUI.AreYouSure,
                _nwsDataObject.ProgramUI.AppRefreshDataMessage +
                Environment.NewLine +
                Environment.NewLine +
                _nwsDataObject.ProgramUI.AppNotDoneOftenMessage, "")
            {
                Owner = App.Current.MainWindow,
                DataContext = this
            };
            bool? result = custom.ShowDialog();

            if (result == true)
            {
                // The persons are iterated over a ToList copy of the list.
                foreach (Person person in _nwsDataObject.PersonsListApp.ToList())
                {
                    person.SendToApp = true;
                    // A full refresh for each person, not only a change: SendToApp flags every
                    // app section, the authentication one included.
                    person.SendToAppAuthentication = true;
                }

                _nwsDataObject.BuildDataToSend();
                App.Current.Dispatcher.Invoke(delegate
                {
                    AppSendAppDataMessageView sendAppDataMessageView = new AppSendAppDataMessageView
                    {
                        Owner = App.Current.MainWindow,
                        DataContext = this
                    };
                    var res1 = sendAppDataMessageView.ShowDialog();
                });
            }
        }

        public ICommand ChangePIN
        {
            get
            {
                return new RelayCommand(ChangePINExecute, CanChangePINExecute);
            }
        }

        private bool CanChangePINExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Only opens the PIN panel after the warning. Nothing changes until ConfirmChangePIN runs.
        /// </summary>
        private void ChangePINExecute()
        {
            CustomWarningSmallView custom = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningAppAllUsersDisconnectReconnectCongregationPINMessage, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = App.Current.MainWindow,
                DataContext = this
            };
            bool? result = custom.ShowDialog();

            if (result == true)
            {
                IsChangingPIN = true;
            }
        }

        public ICommand ConfirmChangePIN
        {
            get
            {
                return new RelayCommand(ConfirmChangePINExecuteAsync, CanConfirmChangePINExecute);
            }
        }

        private bool CanConfirmChangePINExecute()
        {
            // Needs no pattern warning and exactly eight characters after stripping separators.
            // Example: "1357 2468" strips to "13572468", which has length 8 and matches no
            // pattern, so the command is enabled.
            return string.IsNullOrWhiteSpace(NewCongregationPINWarning) &&
                NewCongregationPIN.Replace(" ", "").Replace("-", "").Replace("_", "").Length == 8;
        }

        /// <summary>
        /// After confirmation, it writes the stripped PIN to both CongregationApp and Settings and
        /// updates the congregation on the server. Elders are emailed whatever the connection
        /// status. The app then reconnects and all data is flagged only when the status is
        /// Connected.
        /// </summary>
        private async void ConfirmChangePINExecuteAsync()
        {
            CustomAreYouSure custom = new CustomAreYouSure
            {
                Owner = App.Current.MainWindow,
                DataContext = this
            };
            bool? result = custom.ShowDialog();

            if (result == true)
            {
                _initialEnableOrUpdate = true;
                IsChangingPIN = false;
                _nwsDataObject.CongregationApp.CongregationPIN = NewCongregationPIN.Replace(" ", "").Replace("-", "").Replace("_", "");
                _nwsDataObject.Settings.CongregationPIN = NewCongregationPIN.Replace(" ", "").Replace("-", "").Replace("_", "");
                // Resets the seen flag that the enable flow sets to true after its reminder.
                _nwsDataObject.Settings.SeenCongregationPINMessage = false;
                // Clearing the input re-runs the pattern check on an empty string, which sets no
                // warning.
                NewCongregationPIN = "";

                await _nwsDataObject.AppConnector.CreateUpdateCongregation();
                if (_nwsDataObject.Congregation.CongregationSharingEnabled)
                {
                    if (_nwsDataObject.Settings.IsNewSharingServer)
                    {
                        _nwsDataObject.SharingConnector1.EmailAllElders(_nwsDataObject.CongregationLanguageUI.CongregationAppPINChanged, _nwsDataObject.GetMyLogName(), "N/A");
                    }
                    else
                    {
                        _nwsDataObject.SharingConnector.EmailAllElders(_nwsDataObject.CongregationLanguageUI.CongregationAppPINChanged, _nwsDataObject.GetMyLogName(), "N/A");
                    }
                }
                if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                {
                    // Reconnects with the new PIN before flagging, so the data is built for the
                    // updated congregation.
                    await ProcessConnect(_nwsDataObject.Settings.CongregationPIN);
                    AddAllDataToSendToApp();
                    App.Current.Dispatcher.Invoke(delegate
                    {
                        AppSendAppDataMessageView sendAppDataMessageView = new AppSendAppDataMessageView
                        {
                            Owner = App.Current.MainWindow,
                            DataContext = this
                        };
                        var res = sendAppDataMessageView.ShowDialog();
                    });
                }

                _initialEnableOrUpdate = false;
            }
        }

        public ICommand CancelChangePIN
        {
            get
            {
                return new RelayCommand(CancelChangePINExecute);
            }
        }

        private void CancelChangePINExecute()
        {
            IsChangingPIN = false;
            NewCongregationPIN = "";
        }

        public ICommand SendAllAppDataNow
        {
            get
            {
                return new RelayCommand(SendAllAppDataNowExecute, CanSendAllAppDataNowExecute);
            }
        }

        private bool CanSendAllAppDataNowExecute()
        {
            return _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Generates a PIN when none is stored, updates the congregation on the server, then
        /// reconnects and flags all data if it is Connected. Elders are emailed whenever the server
        /// update leaves the status Connected, even if the reconnect did not.
        /// </summary>
        private async void SendAllAppDataNowExecute()
        {
            if (string.IsNullOrWhiteSpace(_nwsDataObject.Settings.CongregationPIN))
            {
                _nwsDataObject.Settings.CongregationPIN = HelperMethods.GenerateUniqueCode();
            }

            // The update runs before any connect, so the server record carries the PIN that
            // ProcessConnect then uses.
            await _nwsDataObject.AppConnector.CreateUpdateCongregation();

            if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
            {
                await ProcessConnect(_nwsDataObject.Settings.CongregationPIN);

                if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                {
                    AddAllDataToSendToApp();
                    App.Current.Dispatcher.Invoke(delegate
                    {
                        AppSendAppDataMessageView sendAppDataMessageView = new AppSendAppDataMessageView
                        {
                            Owner = App.Current.MainWindow,
                            DataContext = this
                        };
                        var res = sendAppDataMessageView.ShowDialog();
                    });
                }

                if (_nwsDataObject.Congregation.CongregationSharingEnabled)
                {
                    if (_nwsDataObject.Settings.IsNewSharingServer)
                    {
                        _nwsDataObject.SharingConnector1.EmailAllElders(_nwsDataObject.CongregationLanguageUI.NWPublisherApp + " " + _nwsDataObject.CongregationLanguageUI.Data + " " + _nwsDataObject.CongregationLanguageUI.Updated, _nwsDataObject.GetMyLogName(), "N/A");
                    }
                    else
                    {
                        _nwsDataObject.SharingConnector.EmailAllElders(_nwsDataObject.CongregationLanguageUI.NWPublisherApp + " " + _nwsDataObject.CongregationLanguageUI.Data + " " + _nwsDataObject.CongregationLanguageUI.Updated, _nwsDataObject.GetMyLogName(), "N/A");
                    }
                }

                _initialEnableOrUpdate = false;
            }
        }

        public ICommand DisableAppButton
        {
            get
            {
                return new RelayCommand(DisableAppButtonExecute, CanDisableAppButtonExecute);
            }
        }

        private bool CanDisableAppButtonExecute()
        {
            return _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        private void DisableAppButtonExecute()
        {
            CustomWarningSmallView custom = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningAffectAllAppUsers, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = App.Current.MainWindow,
                DataContext = this
            };
            bool? result = custom.ShowDialog();

            if (result == true)
            {
                // DisableApp starts without being awaited, so the handler returns while the delete
                // and local clearing continue.
                _ = DisableApp();
            }
        }

        public ICommand ClearErrorMessage
        {
            get
            {
                return new RelayCommand(ClearErrorMessageExecute, CanClearErrorMessageExecute);
            }
        }

        private bool CanClearErrorMessageExecute()
        {
            // Enabled only while the connector holds some error text.
            return _nwsDataObject.AppConnector.ErrorMessage != "";
        }

        private void ClearErrorMessageExecute()
        {
            _nwsDataObject.AppConnector.ErrorMessage = "";
        }

        public ICommand RefreshDataWaitingToReceive
        {
            get
            {
                return new RelayCommand(RefreshDataWaitingToReceiveExecute, CanRefreshDataWaitingToReceiveExecute);
            }
        }

        private bool CanRefreshDataWaitingToReceiveExecute()
        {
            return _nwsDataObject.AppConnector.AppStatus == AppStatus.Connected && _nwsDataObject.UserAccess.CanReceiveAppData;
        }

        /// <summary>
        /// When congregation sharing is on, the connector chosen by IsNewSharingServer must be
        /// Connected or Syncing, or an error dialog is shown. With sharing off, connected stays
        /// true. After the user confirms the warning, the app status and permission are tested
        /// again before the import and receive.
        /// </summary>
        private async void RefreshDataWaitingToReceiveExecute()
        {
            bool connected = true;
            if (_nwsDataObject.Congregation.CongregationSharingEnabled)
            {
                if (_nwsDataObject.Settings.IsNewSharingServer == false && (_nwsDataObject.SharingConnector.SharingStatus != SharingStatusTypes.Connected && _nwsDataObject.SharingConnector.SharingStatus != SharingStatusTypes.Syncing))
                {
                    connected = false;
                }
                else if (_nwsDataObject.Settings.IsNewSharingServer && (_nwsDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Connected && _nwsDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Syncing))
                {
                    connected = false;
                }
            }

            if (connected == false)
            {
                CustomErrorSmallView custom = new CustomErrorSmallView("Congregation Sharing is Enabled but not Connected. Cannot Receive App Data.", "")
                {
                    Owner = App.Current.MainWindow,
                    DataContext = this
                };
                var res = custom.ShowDialog();
            }
            else
            {
                CustomWarningSmallView custom = new CustomWarningSmallView(_nwsDataObject.ProgramUI.AreYouSure, _nwsDataObject.ProgramUI.AppDataAutomaticallyRefreshed)
                {
                    Owner = App.Current.MainWindow,
                    DataContext = this
                };
                bool? result = custom.ShowDialog();

                if (result == true)
                {
                    // Tested again because the status may have changed while the modal dialog was
                    // open.
                    if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected && _nwsDataObject.UserAccess.CanReceiveAppData)
                    {
                        await _nwsDataObject.AppConnector.AutomaticallyImportAppData();
                        await _nwsDataObject.AppConnector.ReceiveNWPAppData(false);
                    }
                }
            }
        }
        #endregion

        #region TestInternetConnection
        /// <summary>
        /// True only while TestInternetConnectionExecute is running its probes.
        /// </summary>
        private bool _testing = false;

        public bool Testing
        {
            get { return _testing; }
            set
            {
                if (_testing != value)
                {
                    _testing = value;
                    RaisePropertyChanged("Testing");
                }
            }
        }

        /// <summary>
        /// Null means the probe has not run, true means the lookup or request returned, and false
        /// means it threw.
        /// </summary>
        private bool? _test1DNS;

        public bool? Test1DNS
        {
            get { return _test1DNS; }
            set
            {
                if (_test1DNS != value)
                {
                    _test1DNS = value;
                    RaisePropertyChanged("Test1DNS");
                }
            }
        }

        private bool? _test2DNS;

        public bool? Test2DNS
        {
            get { return _test2DNS; }
            set
            {
                if (_test2DNS != value)
                {
                    _test2DNS = value;
                    RaisePropertyChanged("Test2DNS");
                }
            }
        }

        private bool? _test3DNS;

        public bool? Test3DNS
        {
            get { return _test3DNS; }
            set
            {
                if (_test3DNS != value)
                {
                    _test3DNS = value;
                    RaisePropertyChanged("Test3DNS");
                }
            }
        }

        private bool? _test4DNS;

        public bool? Test4DNS
        {
            get { return _test4DNS; }
            set
            {
                if (_test4DNS != value)
                {
                    _test4DNS = value;
                    RaisePropertyChanged("Test4DNS");
                }
            }
        }

        private bool? _test1Connect;

        public bool? Test1Connect
        {
            get { return _test1Connect; }
            set
            {
                if (_test1Connect != value)
                {
                    _test1Connect = value;
                    RaisePropertyChanged("Test1Connect");
                }
            }
        }

        private bool? _test2Connect;

        public bool? Test2Connect
        {
            get { return _test2Connect; }
            set
            {
                if (_test2Connect != value)
                {
                    _test2Connect = value;
                    RaisePropertyChanged("Test2Connect");
                }
            }
        }

        private bool? _test3Connect;

        public bool? Test3Connect
        {
            get { return _test3Connect; }
            set
            {
                if (_test3Connect != value)
                {
                    _test3Connect = value;
                    RaisePropertyChanged("Test3Connect");
                }
            }
        }

        private bool? _test4Connect;

        public bool? Test4Connect
        {
            get { return _test4Connect; }
            set
            {
                if (_test4Connect != value)
                {
                    _test4Connect = value;
                    RaisePropertyChanged("Test4Connect");
                }
            }
        }

        public ICommand ShowTestInternetConnection
        {
            get
            {
                return new RelayCommand(ShowTestInternetConnectionExecute);
            }
        }

        private void ShowTestInternetConnectionExecute()
        {
            // The chained assignment sets all eight results to null. Each setter raises its change
            // only when the previous value was not null.
            Test4Connect = Test3Connect = Test2Connect = Test1Connect = Test4DNS = Test3DNS = Test2DNS = Test1DNS = null;
            Testing = false;

            // The window is modal and uses this view model as its data context, so it binds to the
            // same result properties.
            TestInternetConnectionView window = new TestInternetConnectionView
            {
                Owner = App.Current.MainWindow,
                DataContext = this
            }; window.ShowDialog();
        }

        public ICommand TestInternetConnection
        {
            get
            {
                return new RelayCommand(TestInternetConnectionExecute);
            }
        }

        /// <summary>
        /// Runs the probes one after another, each in its own Task.Run, so blocking DNS and HTTP
        /// calls stay off the UI thread. Total time is the sum of the probes. Every probe catches
        /// any exception and records false, so Testing is always cleared at the end.
        /// </summary>
        private async void TestInternetConnectionExecute()
        {
            Test4Connect = Test3Connect = Test2Connect = Test1Connect = Test4DNS = Test3DNS = Test2DNS = Test1DNS = null;
            Testing = true;

            await Task.Run(() =>
            {
                try
                {
                    // The returned entry is discarded. Only whether the lookup throws decides the
                    // result.
                    System.Net.Dns.GetHostEntry("google.com");
                    Test1DNS = true;
                }
                catch (Exception)
                {
                    Test1DNS = false;
                }
            });

            await Task.Run(() =>
            {
                try
                {
                    // Uses the region matching SharingServerRegion, or the first region when none
                    // matches. An empty region list makes this line throw, which the catch records
                    // as false.
                    string sharingRegion = (_nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion) ?? _nwsDataObject.SharingRegions.FirstOrDefault()).CloudFunction;

                    System.Net.Dns.GetHostEntry((sharingRegion + ".cloudfunctions.net").TrimStart("https://".ToCharArray()));
                    Test2DNS = true;
                }
                catch (Exception)
                {
                    Test2DNS = false;
                }
            });

            await Task.Run(() =>
            {
                try
                {
                    System.Net.Dns.GetHostEntry("scheduler-functions.example");
                    Test3DNS = true;
                }
                catch (Exception)
                {
                    Test3DNS = false;
                }
            });

            await Task.Run(() =>
            {
                try
                {
                    System.Net.Dns.GetHostEntry("scheduler-license.example");
                    Test4DNS = true;
                }
                catch (Exception)
                {
                    Test4DNS = false;
                }
            });

            await Task.Run(() =>
            {
                try
                {
                    HttpWebRequest httpWebrequest = (HttpWebRequest)WebRequest.Create("https://www.google.com");
                    httpWebrequest.KeepAlive = false;
                    // KeepAlive false closes the connection after the response. The 4000 ms
                    // timeout bounds GetResponse, and the using block disposes the response.
                    httpWebrequest.Timeout = 4000;
                    using (HttpWebResponse resp = (HttpWebResponse)httpWebrequest.GetResponse())
                    {
                        // Any response that GetResponse returns counts as success, and the body is
                        // never read. Error status codes make GetResponse throw a WebException, so
                        // they land in the catch as false.
                        Test1Connect = true;
                    }
                }
                catch (Exception)
                {
                    Test1Connect = false;
                }
            });

            await Task.Run(() =>
            {
                try
                {
                    string sharingRegion = (_nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion) ?? _nwsDataObject.SharingRegions.FirstOrDefault()).CloudFunction;

                    // The request URL is the region's CloudFunction value with the domain and
                    // function path appended.
                    HttpWebRequest httpWebrequest = (HttpWebRequest)WebRequest.Create(sharingRegion + ".cloudfunctions.net/verifyClient3");
                    httpWebrequest.KeepAlive = false;
                    httpWebrequest.Timeout = 4000;
                    using (HttpWebResponse resp = (HttpWebResponse)httpWebrequest.GetResponse())
                    {
                        Test2Connect = true;
                    }
                }
                catch (Exception)
                {
                    Test2Connect = false;
                }
            });

            await Task.Run(() =>
            {
                try
                {
                    HttpWebRequest httpWebrequest = (HttpWebRequest)WebRequest.Create("https://scheduler-functions.example/verifyDesktop1");
                    httpWebrequest.KeepAlive = false;
                    httpWebrequest.Timeout = 4000;
                    using (HttpWebResponse resp = (HttpWebResponse)httpWebrequest.GetResponse())
                    {
                        Test3Connect = true;
                    }
                }
                catch (Exception)
                {
                    Test3Connect = false;
                }
            });

            await Task.Run(() =>
            {
                try
                {
                    // This probe's target URL comes from Config rather than a literal.
                    HttpWebRequest httpWebrequest = (HttpWebRequest)WebRequest.Create(_nwsDataObject.Config.FIREBASE_NW_SCHEDULER_LICENSE_SERVER_GET_KEY_FUNCTION);
                    httpWebrequest.KeepAlive = false;
                    httpWebrequest.Timeout = 4000;
                    using (HttpWebResponse resp = (HttpWebResponse)httpWebrequest.GetResponse())
                    {
                        Test4Connect = true;
                    }
                }
                catch (Exception)
                {
                    Test4Connect = false;
                }
            });

            // Reached after every run, because each probe swallows its own exceptions.
            Testing = false;
        }
        #endregion
    }
}
