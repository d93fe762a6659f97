/*
 * Builds the main window's view model and runs its startup: the constructor creates the program
 * folders, loads program data and then the user's data, and sets up registration, connections,
 * child view models and an update connector. Any step that fails sends the window to an error
 * screen. Each step adds a timestamped line to a startup log. Three timer handlers cover idle and
 * uptime behaviour. The inactivity handler counts ticks since the last mouse press and, at a
 * threshold, starts a close countdown behind a modal warning; the close handler counts that down
 * and closes the main window; the uptime handler warns after an hour and regularly starts
 * background app-data imports while sharing is connected.
 */
using CsvHelper;
using MicroMvvm;
using Ionic.Zip;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.AppViewModels;
using NWS_Desktop.ViewModels.HelpViewModels;
using NWS_Desktop.ViewModels.CircuitsCongregationsAndSpeakersViewModels;
using NWS_Desktop.ViewModels.CongregationViewModels;
using NWS_Desktop.ViewModels.CongregationSharingViewModels;
using NWS_Desktop.ViewModels.MeViewModels;
using NWS_Desktop.ViewModels.OtherViewModels;
using NWS_Desktop.ViewModels.PersonsViewModels;
using NWS_Desktop.ViewModels.PrintingViewModels;
using NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels;
using NWS_Desktop.ViewModels.GroupsAndFamiliesViewModels;
using NWS_Desktop.ViewModels.ScheduleViewModels;
using NWS_Desktop.ViewModels.TerritoriesViewModels;
using NWS_Desktop.Views;
using NWS_Desktop.Views.AppViews;
using NWS_Desktop.Views.CircuitsCongregationsAndSpeakersViews;
using NWS_Desktop.Views.CongregationViews;
using NWS_Desktop.Views.CongregationSharingViews;
using NWS_Desktop.Views.MeViews;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.PersonsViews;
using NWS_Desktop.Views.PrintingViews;
using NWS_Desktop.Views.PublicSpeakerSharingViews;
using NWS_Desktop.Views.GroupsAndFamilies;
using NWS_Desktop.Views.ScheduleViews;
using NWS_Desktop.Views.TerritoriesViews;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Serialization;
using ThinkGeo.Core;
using ThinkGeo.UI.Wpf;
using static NWS_Desktop.UI_Objects.ProgramConstants;
using NWS_Desktop.Views.PrintingViews.WebHostingViews;

namespace NWS_Desktop.ViewModels
{
    partial class MainViewModel : ObservableObject
    {
        #region PROPERTIES - Everything to do with true properties and some fields that mirror the properties not using _ naming convention

        /// <summary>
        /// Built in the constructor from NWSDataObject. It is used here only to start the deletion
        /// of old automatic backups.
        /// </summary>
        private readonly FileWriter FileWriter;
        /// <summary>
        /// Each handler is kept in a readonly field so that one delegate instance exists. That same
        /// instance can be attached with += and later detached with -=.
        /// </summary>
        private readonly PropertyChangedEventHandler _sharingStatusChangedEventHandler;
        private readonly PropertyChangedEventHandler _newEmailChangedEventHandler;
        private readonly PropertyChangedEventHandler _updateConnectorChangedEventHandler;
        private readonly PropertyChangedEventHandler _importExportChangedEventHandler;
        private readonly PropertyChangedEventHandler _publicTalksLocalOpenPublicSpeakerSharingRequestEventHandler;
        private readonly PropertyChangedEventHandler _publicTalksLocalAwayPublicSpeakerSharingRequestEventHandler;
        /// <summary>
        /// Three timers: inactivity, uptime and the close countdown. Their handlers are below;
        /// where the timers are created and started is not shown here.
        /// </summary>
        DispatcherTimer _inactivityTimer;
        DispatcherTimer _uptimeTimer;
        DispatcherTimer _closeTimer;
        /// <summary>
        /// Counts inactivity ticks since the last mouse press. MainWindow_PreviewMouseDown resets
        /// it to zero, and it is compared against INACTIVITY_CLOSE_MINUTES.
        /// </summary>
        int _inactivityCounter;
        /// <summary>
        /// Incremented once per uptime tick. Its remainder against
        /// AUTOMATICALLY_REFRESH_RECEIVE_APP_DATA_MINUTES decides when app data is refreshed.
        /// </summary>
        int _uptimeMinutes;
        /// <summary>
        /// Ticks of the close countdown. It is reset to zero when the warning is dismissed, and it
        /// is forced to the full count when the warning returns true.
        /// </summary>
        int _closeCounter;
        /// <summary>
        /// Set to true by CloseTimerTick just before it closes the main window, so the flag is
        /// already true while the Closing event runs.
        /// </summary>
        bool _autoClose;
        /// <summary>
        /// Backing value for CloseWarningSeconds, the seconds left in the countdown that the
        /// warning dialog shows through DataContext = this.
        /// </summary>
        int _closeWarningSeconds;
        string _closingViewMessage;
        bool _meExpanded;
        string _gettingStartedMessage;
        string _password;
        bool _showPassword;
        bool _updating;
        bool _isProcessingOpenCongregation;
        string _betaProblemsFoundText;
        string _betaCommentsText;
        EmailAttachment _selectedEmailAttachment;
        Month _quickStepSelectedStartMonth;
        Month _quickStepSelectedMonth;
        bool _isProcessingQuickStep;
        WelcomeViewModel _welcomeViewModel;
        GettingStartedViewModel _gettingStartedViewModel;
        CongregationViewModel _congregationViewModel;
        CongregationOverviewViewModel _congregationOverviewViewModel;
        CongregationCalendarViewModel _congregationCalendarViewModel;
        CongregationInformationViewModel _CongregationInformationViewModel;
        CongregationSharingViewModel _congregationSharingViewModel;
        CongregationSharingOverviewViewModel _congregationSharingOverviewViewModel;
        CongregationSharingSharedPersonsViewModel _congregationSharingSharedPersonsViewModel;
        CongregationSharingSharingLogsViewModel _congregationSharingSharingLogsViewModel;
        CongregationSharingSharingProblemsViewModel _congregationSharingSharingProblemsViewModel;
        InformationBoardViewModel _InformationBoardViewModel;
        CongregationEventsViewModel _congregationEventsViewModel;
        GroupsAndFamiliesViewModel _groupsAndFamiliesViewModel;
        GroupsAndFamiliesFieldServiceGroupsViewModel _groupsAndFamiliesFieldServiceGroupsViewModel;
        GroupsAndFamiliesOtherGroupsViewModel _groupsAndFamiliesOtherGroupsViewModel;
        GroupsAndFamiliesFamiliesViewModel _groupsAndFamiliesFamiliesViewModel;
        PublicSpeakerSharingViewModel _publicSpeakerSharingViewModel;
        MeetingAttendanceViewModel _meetingAttendanceViewModel;
        CongregationFieldServiceReportViewModel _congregationFieldServiceReportViewModel;
        CongregationFieldServiceReportCongregationViewModel _congregationFieldServiceReportCongregationViewModel;
        CongregationFieldServiceReportJWorgViewModel _congregationFieldServiceReportJWorgViewModel;
        CongregationFieldServiceReportPublishersViewModel _congregationFieldServiceReportPublishersViewModel;
        CircuitsCongregationsAndSpeakersViewModel _circuitsCongregationsAndSpeakersViewModel;
        TerritoriesViewModel _territoriesViewModel;
        TerritoriesListViewModel _territoriesListViewModel;
        TerritoriesListAndMapViewModel _territoriesListAndMapViewModel;
        TerritoriesMasterMapViewModel _territoriesMasterMapViewModel;
        TerritoriesCampaignsViewModel _territoriesCampaignsViewModel;
        TerritoriesSettingsViewModel _territoriesSettingsViewModel;
        TerritoryThinkGeoMapViewModel _territoryThinkGeoMapViewModel;
        TerritoryInformationViewModel _territoryInformationViewModel;
        TerritoryAssignmentsViewModel _territoryAssignmentsViewModel;
        TerritoryAddressesViewModel _territoryAddressesViewModel;
        TerritoryMapViewModel _territoryMapViewModel;
        LiteratureViewModel _literatureViewModel;
        LiteratureRequestsViewModel _literatureRequestsViewModel;
        LiteratureItemsViewModel _literatureItemsViewModel;
        CongregationResponsibilitiesViewModel _congregationResponsibilitiesViewModel;
        ImportExportViewModel _importExportViewModel;
        DataMaintenanceViewModel _dataMaintenanceViewModel;
        BackupRestoreViewModel _backupRestoreViewModel;
        PersonsViewModel _personsViewModel;
        PersonsInformationViewModel _personsInformationViewModel;
        PersonsEmergencyViewModel _personsEmergencyViewModel;
        PersonsSpiritualViewModel _personsSpiritualViewModel;
        PersonsAssignViewModel _personsAssignViewModel;
        PersonsPublisherRecordViewModel _personsPublisherRecordViewModel;
        ScheduleViewModel _scheduleViewModel;
        CLMViewModel _cLMViewModel;
        LocalNeedsViewModel _localNeedsViewModel;
        PublicTalksLocalViewModel _publicTalksLocalViewModel;
        PublicTalksAwayViewModel _publicTalksAwayViewModel;
        PublicTalksCombinedViewModel _publicTalksCombinedViewModel;
        DutiesScheduleViewModel _dutiesScheduleViewModel;
        CleaningScheduleViewModel _cleaningScheduleViewModel;
        MaintenanceViewModel _maintenanceViewModel;
        GardenCareViewModel _gardenCareViewModel;
        FieldServiceScheduleViewModel _fieldServiceScheduleViewModel;
        PublicWitnessingViewModel _publicWitnessingViewModel;
        PublicWitnessingScheduleViewModel _publicWitnessingScheduleViewModel;
        PublicWitnessingCartsViewModel _publicWitnessingCartsViewModel;
        COVisitScheduleViewModel _cOVisitScheduleViewModel;
        MemorialScheduleViewModel _memorialScheduleViewModel;
        CustomSchedulesViewModel _customSchedulesViewModel;
        PrintingViewModel _printingViewModel;
        SaveAndPrintViewModel _saveAndPrintViewModel;
        EmailViewModel _emailViewModel;
        AppViewModel _appViewModel;
        AppSendDataViewModel _appSendDataViewModel;
        AppReceiveDataViewModel _appReceiveDataViewModel;
        AppPersonsViewModel _appPersonsViewModel;
        AppDevicesViewModel _appDevicesViewModel;
        AppSettingsViewModel _appFeaturesViewModel;
        AppLogsViewModel _appLogsViewModel;
        HelpViewModel _helpViewModel;
        HelpRequestPersonalViewModel _helpRequestPersonalViewModel;
        HelpOfferPersonalViewModel _helpOfferPersonalViewModel;
        HelpVideosViewModel _helpVideosViewModel;
        HelpTestimonialsViewModel _helpTestimonialsViewModel;
        MeViewModel _meViewModel;
        TasksViewModel _tasksViewModel;
        TasksUserViewModel _tasksUserViewModel;
        TasksAutomaticViewModel _tasksAutomaticViewModel;
        RegistrationViewModel _registrationViewModel;
        MeViewAlertsViewModel _meViewAlertsViewModel;
        SettingsViewModel _settingsViewModel;
        UpdatesViewModel _updatesViewModel;
        /// <summary>
        /// Holds whichever view model is shown as the main content. Its type is object so that any
        /// view model, including ErrorLoadingViewModel, can be assigned.
        /// </summary>
        object selectedViewModel;
        bool _ignoreCongregationSharingErrorMessage;
        MainViews _selectedMainView;
        /// <summary>
        /// Each of these holds the view model currently shown inside one section, typed as object
        /// so it can hold any of that section's view models.
        /// </summary>
        object _selectedCongregationViewModel;
        object _selectedCongregationSharingViewModel;
        object _selectedCongregationFieldServiceReportViewModel;
        object _selectedGroupsAndFamiliesViewModel;
        object _selectedCircuitsCongregationsAndSpeakersViewModel;
        object _selectedTerritorySubViewModel;
        object _selectedLiteratureViewModel;
        object _selectedPersonsViewModel;
        object _selectedPublicWitnessingViewModel;
        object _selectedTasksViewModel;
        NWS_Desktop.UI_Objects.Enums.CongregationSharingViews _selectedCongregationSharingView;
        NWS_Desktop.UI_Objects.Enums.CongregationFieldServiceReportViews _selectedCongregationFieldServiceReportView;
        NWS_Desktop.UI_Objects.Enums.GroupsAndFamiliesViews _selectedGroupsAndFamiliesView;
        NWS_Desktop.UI_Objects.Enums.TerritoriesMainViews _selectedTerritoriesView;
        NWS_Desktop.UI_Objects.Enums.TerritorySubViews _selectedTerritorySubView;
        NWS_Desktop.UI_Objects.Enums.LiteratureViews _selectedLiteratureView;
        NWS_Desktop.UI_Objects.Enums.PersonsViews _selectedPersonsView;
        NWS_Desktop.UI_Objects.Enums.PublicWitnessingViews _selectedPublicWitnessingView;
        NWS_Desktop.UI_Objects.Enums.TasksViews _selectedTasksView;

        /// <summary>
        /// Collects error text from startup. The tuple assignments replace it with what the load
        /// methods return, while the catch blocks append to it. If anything is left in it, it is
        /// written to the error log at the end of the constructor.
        /// </summary>
        public string LoadingErrorMessage { get; set; } = "";

        /// <summary>
        /// Created by the field initializer, which runs before the constructor body, so FileWriter
        /// and the load calls always receive an instance.
        /// </summary>
        public NWSDataObject NWSDataObject { get; set; } = new NWSDataObject();

        /// <summary>
        /// Timestamped record of startup steps. Each entry shows the elapsed time of
        /// MainWindow.StartupStopwatch in STARTUP_LOG_TIME_FORMAT.
        /// </summary>
        string _startupLog = "";

        string _mainHeading = "";
        /// <summary>
        /// Starts as true, and each loading step can set it to false. The later steps run only
        /// while it is still true after program data has loaded.
        /// </summary>
        bool _loadedSuccesfully = true;
        public List<NWS_Desktop.UI_Objects.Enums.AllViews> NavigationHistory = new List<NWS_Desktop.UI_Objects.Enums.AllViews>();

        int navigationIndex = 4;
        string _firstName = "";
        string _email = "";
        ObservableCollection<EmailAttachment> _emailAttachments = new ObservableCollection<EmailAttachment>();
        public ObservableCollection<Month> QuickStepMonthsList { get; set; } = new ObservableCollection<Month>();

        ObservableCollection<Week> _quickStepWeeks = new ObservableCollection<Week>();

        ErrorLoadingViewModel _errorLoadingViewModel = new ErrorLoadingViewModel();
        #endregion

        #region CONSTRUCTOR
        public MainViewModel()
        {
            // The invariant culture keeps the log timestamp in the same yyyy-MM-dd form whatever
            // the machine's regional settings are.
            _startupLog = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + Environment.NewLine;
            _startupLog += "=== NWS Desktop Starting ===" + Environment.NewLine + Environment.NewLine;

            // Subscribing here needs Application.Current.MainWindow to exist already when this
            // view model is constructed.
            Application.Current.MainWindow.Closing += MainWindow_Closing;
            Application.Current.MainWindow.Loaded += MainWindow_LoadedAsync;
            _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": MainWindow Listeners added" + Environment.NewLine;

            // NWSDataObject already exists at this point because field initializers run before the
            // constructor body.
            FileWriter = new FileWriter(NWSDataObject);
            _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": FileWriter created" + Environment.NewLine;

            _sharingStatusChangedEventHandler = new PropertyChangedEventHandler(SharingStatusChanged);
            _newEmailChangedEventHandler = new PropertyChangedEventHandler(EmailChanged);
            _updateConnectorChangedEventHandler = new PropertyChangedEventHandler(UpdateConnectorChanged);
            _importExportChangedEventHandler = new PropertyChangedEventHandler(ImportExportChanged);
            _publicTalksLocalOpenPublicSpeakerSharingRequestEventHandler = new PropertyChangedEventHandler(PublicTalksLocalOpenPublicSpeakerSharingRequestEvent);
            _publicTalksLocalAwayPublicSpeakerSharingRequestEventHandler = new PropertyChangedEventHandler(PublicTalksAwayOpenPublicSpeakerSharingRequestEvent);

            _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": ChangeEventHandlers created" + Environment.NewLine;

            // Directory.CreateDirectory does nothing for a folder that already exists and also
            // creates missing parent folders. The calls come before any loading, so the folders
            // the load and log steps may use are in place.
            Directory.CreateDirectory(NW_SCHEDULER_FOLDER);
            Directory.CreateDirectory(MY_DATA_FOLDER);
            Directory.CreateDirectory(ATTACHMENTS_FOLDER);
            Directory.CreateDirectory(AUTOMATIC_BACKUP_FOLDER);
            Directory.CreateDirectory(MAP_CACHE_FOLDER);
            Directory.CreateDirectory(UPDATES_FOLDER);
            Directory.CreateDirectory(TEMP_FOLDER);
            Directory.CreateDirectory(DATA_ADD_UPDATE_DELETE_LOGS_FOLDER);
            Directory.CreateDirectory(DATA_EXPIRED_LOGS_FOLDER);
            Directory.CreateDirectory(DATA_MAINTENANCE_LOGS_FOLDER);
            Directory.CreateDirectory(ERROR_LOGS_FOLDER);
            // The Encrypted subfolder is built by string concatenation, so LOGS_FOLDER must not
            // already end with a backslash or the path gets a doubled separator.
            Directory.CreateDirectory(LOGS_FOLDER + "\\Encrypted\\");
            _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": Program Directories created" + Environment.NewLine;

            try
            {
                // LoadProgramData returns a tuple of success flag, log text and error text. Its
                // log text is appended to the startup log, and its error text replaces
                // LoadingErrorMessage.
                string startUpLog = "";
                (LoadedSuccesfully, startUpLog, LoadingErrorMessage) = NWSDataObject.LoadProgramData(MainWindow.StartupStopwatch);
                _startupLog += startUpLog;

                if (LoadedSuccesfully)
                {
                    // The same handler listens to both SharingConnector1 and SharingConnector.
                    // Which one matters is decided elsewhere by Settings.IsNewSharingServer, as
                    // the uptime tick shows.
                    NWSDataObject.SharingConnector1.PropertyChanged += _sharingStatusChangedEventHandler;
                    NWSDataObject.SharingConnector.PropertyChanged += _sharingStatusChangedEventHandler;
                }
                else
                {
                    ErrorLoading();
                }
            }
            catch (Exception error)
            {
                // The startup log so far is included in the error text, so the error log shows how
                // far startup got before the exception.
                LoadingErrorMessage += Environment.NewLine + "=> MainViewModel Constructor - LoadProgramData()" + _startupLog + Environment.NewLine + " - Error: " + error.ToString();
                LoadedSuccesfully = false;
                ErrorLoading();
            }

            // The remaining steps run only if program data loaded. Otherwise the else branch shows
            // the error screen.
            if (LoadedSuccesfully)
            {
                try
                {
                    // The second argument is passed as false. As with program data, the returned
                    // log is appended and the returned error text replaces LoadingErrorMessage.
                    string startUpLog = "";
                    (LoadedSuccesfully, startUpLog, LoadingErrorMessage) = NWSDataObject.LoadMyData(MainWindow.StartupStopwatch, false);
                    _startupLog += startUpLog;

                    if (!LoadedSuccesfully)
                    {
                        ErrorLoading();
                    }
                }
                catch (Exception error)
                {
                    LoadingErrorMessage += Environment.NewLine + "=> MainViewModel Constructor - LoadMyData() - Error: " + error.ToString();
                    ErrorLoading();
                }

                // A failure here or in LoadConnections switches to the error screen but leaves
                // LoadedSuccesfully unchanged. The later steps, including CreateViewModels, still
                // run.
                try
                {
                    NWSDataObject.CreateRegistrationProcessor();
                    _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": Create License Processor completed" + Environment.NewLine;

                }
                catch (Exception error)
                {
                    LoadingErrorMessage += Environment.NewLine + "=> MainViewModel Constructor - LoadLocalRegistrationKey() - Error: " + error.ToString();
                    ErrorLoading();

                }

                try
                {
                    NWSDataObject.LoadConnections();
                    _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": Load Connections completed" + Environment.NewLine;

                }
                catch (Exception error)
                {
                    LoadingErrorMessage += Environment.NewLine + "=> MainViewModel Constructor - LoadConnections() - Error: " + error.ToString();
                    ErrorLoading();
                }

                try
                {
                    // The deletion runs on a thread-pool task that is not awaited, so startup goes
                    // on at once. The log line that follows records that the task started, not
                    // that it finished.
                    Task.Run(() => FileWriter.DeleteOldAutomaticBackups());
                    _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": Deleted Old Automatic Backups" + Environment.NewLine;
                }
                catch (Exception error)
                {
                    LoadingErrorMessage += "=> MainViewModel Constructor - DeleteBackups() - Error: " + error.ToString();
                    //Dont Need To Exit Of Cant Delete Old Backups
                }

                try
                {
                    CreateViewModels();
                    _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": Created ViewModels" + Environment.NewLine;

                }
                catch (Exception error)
                {
                    // A view-model failure clears LoadedSuccesfully and switches to the error
                    // screen.
                    LoadingErrorMessage += "=> MainViewModel Constructor - CreateViewModels() - Error: " + error.ToString();
                    LoadedSuccesfully = false;
                    ErrorLoading();
                }

                try
                {
                    // A failure creating the update connector is only added to
                    // LoadingErrorMessage. It does not switch to the error screen, and the final
                    // write at the end of the constructor logs it.
                    UpdateConnector = new UpdateConnector(NWSDataObject);
                    UpdateConnector.PropertyChanged += _updateConnectorChangedEventHandler;
                    _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": Created Update Connector" + Environment.NewLine;

                }
                catch (Exception error)
                {
                    LoadingErrorMessage += "=> MainViewModel Constructor - Create UpdateConnector - Error: " + error.ToString();
                }

                // The Me view is the first screen. It is not set when a step above has already
                // called ErrorLoading, so the error screen stays visible.
                if (!ReferenceEquals(SelectedViewModel, ErrorLoadingViewModel))
                {
                    SelectedViewModel = MeViewModel;
                }
                _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": Set MeViewModel" + Environment.NewLine;
            }
            else
            {
                ErrorLoading();
            }

            // This final write also covers errors that did not call ErrorLoading, such as failures
            // in backup deletion or in creating the update connector.
            if (!string.IsNullOrWhiteSpace(LoadingErrorMessage))
            {
                LogWriter.WriteErrorLog(LoadingErrorMessage);
            }

            // This closing entry is added whether startup succeeded or failed.
            _startupLog += MainWindow.StartupStopwatch.Elapsed.ToString(STARTUP_LOG_TIME_FORMAT) + ": Main ViewModel Loaded" + Environment.NewLine;
            _startupLog += Environment.NewLine + "=== NWS Desktop is now open ===" + Environment.NewLine + Environment.NewLine;
        }
        #endregion

        /// <summary>
        /// Shows the error screen and logs the current error text. It can run more than once during
        /// startup, and each call writes LoadingErrorMessage as it stands at that moment.
        /// </summary>
        private void ErrorLoading()
        {
            SelectedViewModel = ErrorLoadingViewModel;
            LogWriter.WriteErrorLog(LoadingErrorMessage);
        }

        #region Timer and Various Event Methods
        /// <summary>
        /// Any mouse press restarts the inactivity count, so the warning appears only after
        /// INACTIVITY_CLOSE_MINUTES ticks without a press.
        /// </summary>
        private void MainWindow_PreviewMouseDown(object sender, EventArgs e)
        {
            _inactivityCounter = 0;
        }
        /// <summary>
        /// Counts one tick of inactivity. Once the count reaches the threshold, it starts the close
        /// countdown and shows a modal warning that is bound to this view model.
        /// </summary>
        private void InactivityTimerTick(object sender, EventArgs e)
        {
            _inactivityCounter++;

            // Uses >= rather than ==, so the warning is offered again on any later tick while the
            // counter stays at or above the threshold.
            if (_inactivityCounter >= INACTIVITY_CLOSE_MINUTES)
            {
                // The close timer is started before the dialog opens. A WPF modal dialog keeps
                // processing messages, so CloseTimerTick keeps updating CloseWarningSeconds while
                // the warning is on screen.
                try
                {
                    // Start the close timer
                    _closeTimer.Start();

                    // Set the initial countdown display
                    CloseWarningSeconds = CLOSE_WARNING_SECONDS;

                    // Invoke returns only after ShowDialog returns, so the code after the dialog
                    // runs once the warning has been closed.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var _message = new ProgramInactivityWarningView() { 
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };

                        //Checking if message returns true = OK, else false, in which case we should reset the timers and listeners
                        bool? result = _message.ShowDialog();
                        // A null result counts the same as false. Both stop the countdown and zero
                        // both counters, and the next automatic close needs the full inactivity
                        // period again.
                        if (result != true)
                        {
                            _closeTimer.Stop();
                            _inactivityCounter = 0;
                            _closeCounter = 0;
                        }
                        else
                        {
                            // The countdown is forced to its end. The next close tick pushes the
                            // counter to CLOSE_WARNING_SECONDS + 1, which meets the >= test, so
                            // the main window closes on that tick.
                            _closeCounter = CLOSE_WARNING_SECONDS;
                        }
                    });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs once per uptime tick. It warns when the program has been open for over an hour, and
        /// it may start background app-data imports.
        /// </summary>
        private void UptimeTimer_Tick(object sender, EventArgs e)
        {
            // The check repeats on every tick. After the first hour the warning comes back on each
            // tick until the window is closed.
            if (HelperMethods.HasProgramBeenRunningLongerThan(TimeSpan.FromHours(1)))
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var _message = new ProgramOpenTooLongWarningView() { 
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        // Only a true result closes the main window; false or null leaves the
                        // program running.
                        bool? result = _message.ShowDialog();
                        if (result == true)
                        {
                            // User clicked Close
                            Application.Current.MainWindow?.Close();
                        }
                    });
                }
                catch
                {
                }
            }

            // The counter is incremented even when the warning was shown, so the refresh schedule
            // keeps counting.
            _uptimeMinutes++;

            // A refresh needs three things at once: a tick count that is a multiple of the
            // constant, a connected app and permission to receive app data. For instance, were the
            // constant 10, ticks 10, 20 and 30 would qualify.
            if ((_uptimeMinutes % AUTOMATICALLY_REFRESH_RECEIVE_APP_DATA_MINUTES == 0) && (NWSDataObject.AppConnector.AppStatus == AppStatus.Connected) && 
                (NWSDataObject.UserAccess.CanReceiveAppData))
            {
                // Which sharing connector is checked depends on IsNewSharingServer. If that
                // connector is neither Connected nor Syncing, this tick starts no import.
                if (NWSDataObject.Settings.IsNewSharingServer)
                {
                    if ((NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Connected) && (NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Syncing))
                    {
                        return;
                    }
                }
                else
                {
                    if ((NWSDataObject.SharingConnector.SharingStatus != SharingStatusTypes.Connected) && (NWSDataObject.SharingConnector.SharingStatus != SharingStatusTypes.Syncing))
                    {
                        return;
                    }
                }

                // The two calls are started as separate tasks that are not awaited, so they may
                // run at the same time as each other and as the UI.
                Task.Run(() => NWSDataObject.AppConnector.AutomaticallyImportAppData());
                Task.Run(() => NWSDataObject.AppConnector.ReceiveNWPAppData(false));
            }
        }

        /// <summary>
        /// Runs once per close-countdown tick. It lowers the displayed seconds and closes the main
        /// window when the count runs out.
        /// </summary>
        private void CloseTimerTick(object sender, EventArgs e)
        {
            _closeCounter++;

            // Update the displayed countdown
            CloseWarningSeconds = CLOSE_WARNING_SECONDS - _closeCounter;

            // For instance, with CLOSE_WARNING_SECONDS at 30, five ticks show 25, and the
            // thirtieth tick shows 0 and closes the window.
            if (_closeCounter >= CLOSE_WARNING_SECONDS)
            {
                // Setting ProgramInactivityWarningViewDialogResult to Cancel comes before closing
                // the main window. _autoClose is set before Close() because Close raises Closing
                // synchronously.
                try
                {
                    // Close the warning view
                    ProgramInactivityWarningViewDialogResult = System.Windows.Forms.DialogResult.Cancel;

                    // Close the main application
                    _autoClose = true;
                    if (Application.Current.MainWindow != null)
                    {
                        Application.Current.MainWindow.Close();
                    }
                }
                catch (Exception)
                {
                    // Fallback if something goes wrong
                    Application.Current.MainWindow.Close();
                }
            }
        }
        #endregion

    }

}
