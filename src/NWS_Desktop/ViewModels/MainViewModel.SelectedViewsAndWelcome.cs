/*
 * Exposes the application's child view models as change-notifying properties and keeps the current
 * navigation choice at three levels: a primary object, per-section objects and per-section enum
 * sub-views. It also holds the commands for back and forward history, the Me panel toggle, the
 * getting-started message text, the welcome screen and creating a new congregation. Back and
 * forward move navigationIndex within a window over the last five NavigationHistory entries and
 * pass the chosen entry to SetNavigationViewModel. The welcome command validates the email, asks
 * for confirmation, saves name and email to NWSDataObject.Settings and then chooses
 * SelectedViewModel. Creating a congregation runs reset, clear, maintenance, load, ID generation
 * and save strictly in sequence, with IsProcessingOpenCongregation raised for the whole run.
 */
using MicroMvvm;
using NWSDataObject;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NWS_Desktop.ViewModels.ScheduleViewModels;
using NWS_Desktop.ViewModels.AppViewModels;
using NWS_Desktop.ViewModels.OtherViewModels;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.ViewModels.MeViewModels;
using System.Threading.Tasks;
using NWS_Desktop.DataMaintenance;
using NWS_Desktop.DataConnection;
using NWS_Desktop.ViewModels.PrintingViewModels;
using NWS_Desktop.ViewModels.HelpViewModels;

namespace NWS_Desktop.ViewModels
{
    partial class MainViewModel : ObservableObject
    {
        #region View Models

        #region Schedules
        /// <summary>
        /// Every property in the View Models region uses the same setter pattern. It stores the
        /// value and raises PropertyChanged under the property's own name only when the new
        /// reference differs from the stored one. Assigning the same instance again raises nothing,
        /// so bound views are not refreshed. Assigning null counts as a change and notifies. The
        /// string passed to RaisePropertyChanged must match the property name exactly, or bindings
        /// listening on that name will not refresh.
        /// </summary>
        public DutiesScheduleViewModel DutiesScheduleViewModel
        {
            get { return _dutiesScheduleViewModel; }
            set
            {
                if (_dutiesScheduleViewModel != value)
                {
                    _dutiesScheduleViewModel = value;
                    RaisePropertyChanged("DutiesScheduleViewModel");
                }
            }
        }

        public CleaningScheduleViewModel CleaningScheduleViewModel
        {
            get { return _cleaningScheduleViewModel; }
            set
            {
                if (_cleaningScheduleViewModel != value)
                {
                    _cleaningScheduleViewModel = value;
                    RaisePropertyChanged("CleaningScheduleViewModel");
                }
            }
        }

        public MaintenanceViewModel MaintenanceViewModel
        {
            get { return _maintenanceViewModel; }
            set
            {
                if (_maintenanceViewModel != value)
                {
                    _maintenanceViewModel = value;
                    RaisePropertyChanged("MaintenanceViewModel");
                }
            }
        }

        public GardenCareViewModel GardenCareViewModel
        {
            get { return _gardenCareViewModel; }
            set
            {
                if (_gardenCareViewModel != value)
                {
                    _gardenCareViewModel = value;
                    RaisePropertyChanged("GardenCareViewModel");
                }
            }
        }

        public FieldServiceScheduleViewModel FieldServiceScheduleViewModel
        {
            get { return _fieldServiceScheduleViewModel; }
            set
            {
                if (_fieldServiceScheduleViewModel != value)
                {
                    _fieldServiceScheduleViewModel = value;
                    RaisePropertyChanged("FieldServiceScheduleViewModel");
                }
            }
        }

        /// <summary>
        /// PublicWitnessingViewModel, PublicWitnessingScheduleViewModel and
        /// PublicWitnessingCartsViewModel have separate backing fields. Setting one does not notify
        /// or change the other two.
        /// </summary>
        public PublicWitnessingViewModel PublicWitnessingViewModel
        {
            get { return _publicWitnessingViewModel; }
            set
            {
                if (_publicWitnessingViewModel != value)
                {
                    _publicWitnessingViewModel = value;
                    RaisePropertyChanged("PublicWitnessingViewModel");
                }
            }
        }

        public PublicWitnessingScheduleViewModel PublicWitnessingScheduleViewModel
        {
            get { return _publicWitnessingScheduleViewModel; }
            set
            {
                if (_publicWitnessingScheduleViewModel != value)
                {
                    _publicWitnessingScheduleViewModel = value;
                    RaisePropertyChanged("PublicWitnessingScheduleViewModel");
                }
            }
        }

        public PublicWitnessingCartsViewModel PublicWitnessingCartsViewModel
        {
            get { return _publicWitnessingCartsViewModel; }
            set
            {
                if (_publicWitnessingCartsViewModel != value)
                {
                    _publicWitnessingCartsViewModel = value;
                    RaisePropertyChanged("PublicWitnessingCartsViewModel");
                }
            }
        }

        public COVisitScheduleViewModel COVisitScheduleViewModel
        {
            get { return _cOVisitScheduleViewModel; }
            set
            {
                if (_cOVisitScheduleViewModel != value)
                {
                    _cOVisitScheduleViewModel = value;
                    RaisePropertyChanged("COVisitScheduleViewModel");
                }
            }
        }

        public MemorialScheduleViewModel MemorialScheduleViewModel
        {
            get { return _memorialScheduleViewModel; }
            set
            {
                if (_memorialScheduleViewModel != value)
                {
                    _memorialScheduleViewModel = value;
                    RaisePropertyChanged("MemorialScheduleViewModel");
                }
            }
        }

        public CustomSchedulesViewModel CustomSchedulesViewModel
        {
            get { return _customSchedulesViewModel; }
            set
            {
                if (_customSchedulesViewModel != value)
                {
                    _customSchedulesViewModel = value;
                    RaisePropertyChanged("CustomSchedulesViewModel");
                }
            }
        }
        #endregion

        #region Printing
        /// <summary>
        /// For these class-typed properties, the != in each setter compares references unless the
        /// type overloads the operator. Two distinct but equal-looking instances still count as a
        /// change.
        /// </summary>
        public PrintingViewModel PrintingViewModel
        {
            get { return _printingViewModel; }
            set
            {
                if (_printingViewModel != value)
                {
                    _printingViewModel = value;
                    RaisePropertyChanged("PrintingViewModel");
                }
            }
        }
        public SaveAndPrintViewModel SaveAndPrintViewModel
        {
            get { return _saveAndPrintViewModel; }
            set
            {
                if (_saveAndPrintViewModel != value)
                {
                    _saveAndPrintViewModel = value;
                    RaisePropertyChanged("SaveAndPrintViewModel");
                }
            }
        }

        public EmailViewModel EmailViewModel
        {
            get { return _emailViewModel; }
            set
            {
                if (_emailViewModel != value)
                {
                    _emailViewModel = value;
                    RaisePropertyChanged("EmailViewModel");
                }
            }
        }
        #endregion

        #region App
        public AppViewModel AppViewModel
        {
            get { return _appViewModel; }
            set
            {
                if (_appViewModel != value)
                {
                    _appViewModel = value;
                    RaisePropertyChanged("AppViewModel");
                }
            }
        }
        public AppSendDataViewModel AppSendDataViewModel
        {
            get { return _appSendDataViewModel; }
            set
            {
                if (_appSendDataViewModel != value)
                {
                    _appSendDataViewModel = value;
                    RaisePropertyChanged("AppSendDataViewModel");
                }
            }
        }

        public AppReceiveDataViewModel AppReceiveDataViewModel
        {
            get { return _appReceiveDataViewModel; }
            set
            {
                if (_appReceiveDataViewModel != value)
                {
                    _appReceiveDataViewModel = value;
                    RaisePropertyChanged("AppReceiveDataViewModel");
                }
            }
        }

        public AppPersonsViewModel AppPersonsViewModel
        {
            get { return _appPersonsViewModel; }
            set
            {
                if (_appPersonsViewModel != value)
                {
                    _appPersonsViewModel = value;
                    RaisePropertyChanged("AppPersonsViewModel");
                }
            }
        }

        public AppDevicesViewModel AppDevicesViewModel
        {
            get { return _appDevicesViewModel; }
            set
            {
                if (_appDevicesViewModel != value)
                {
                    _appDevicesViewModel = value;
                    RaisePropertyChanged("AppDevicesViewModel");
                }
            }
        }

        /// <summary>
        /// The value is kept in _appFeaturesViewModel, while the notification uses
        /// "AppSettingsViewModel". That name is the one bindings to this property listen for, so
        /// both names must stay as they are unless changed together.
        /// </summary>
        public AppSettingsViewModel AppSettingsViewModel
        {
            get { return _appFeaturesViewModel; }
            set
            {
                if (_appFeaturesViewModel != value)
                {
                    _appFeaturesViewModel = value;
                    RaisePropertyChanged("AppSettingsViewModel");
                }
            }
        }

        public AppLogsViewModel AppLogsViewModel
        {
            get { return _appLogsViewModel; }
            set
            {
                if (_appLogsViewModel != value)
                {
                    _appLogsViewModel = value;
                    RaisePropertyChanged("AppLogsViewModel");
                }
            }
        }
        #endregion

        #region Help
        public HelpViewModel HelpViewModel
        {
            get { return _helpViewModel; }
            set
            {
                if (_helpViewModel != value)
                {
                    _helpViewModel = value;
                    RaisePropertyChanged("HelpViewModel");
                }
            }
        }

        public HelpRequestPersonalViewModel HelpRequestPersonalViewModel
        {
            get { return _helpRequestPersonalViewModel; }
            set
            {
                if (_helpRequestPersonalViewModel != value)
                {
                    _helpRequestPersonalViewModel = value;
                    RaisePropertyChanged("HelpRequestPersonalViewModel");
                }
            }
        }

        public HelpOfferPersonalViewModel HelpOfferPersonalViewModel
        {
            get { return _helpOfferPersonalViewModel; }
            set
            {
                if (_helpOfferPersonalViewModel != value)
                {
                    _helpOfferPersonalViewModel = value;
                    RaisePropertyChanged("HelpOfferPersonalViewModel");
                }
            }
        }

        public HelpVideosViewModel HelpVideosViewModel
        {
            get { return _helpVideosViewModel; }
            set
            {
                if (_helpVideosViewModel != value)
                {
                    _helpVideosViewModel = value;
                    RaisePropertyChanged("HelpVideosViewModel");
                }
            }
        }

        public HelpTestimonialsViewModel HelpTestimonialsViewModel
        {
            get { return _helpTestimonialsViewModel; }
            set
            {
                if (_helpTestimonialsViewModel != value)
                {
                    _helpTestimonialsViewModel = value;
                    RaisePropertyChanged("HelpTestimonialsViewModel");
                }
            }
        }
        #endregion
        #region Me
        /// <summary>
        /// Same compare-then-notify setter as the other view-model properties.
        /// </summary>
        public MeViewModel MeViewModel
        {
            get { return _meViewModel; }
            set
            {
                if (_meViewModel != value)
                {
                    _meViewModel = value;
                    RaisePropertyChanged("MeViewModel");
                }
            }
        }

        public TasksViewModel TasksViewModel
        {
            get { return _tasksViewModel; }
            set
            {
                if (_tasksViewModel != value)
                {
                    _tasksViewModel = value;
                    RaisePropertyChanged("TasksViewModel");
                }
            }
        }

        public TasksUserViewModel TasksUserViewModel
        {
            get { return _tasksUserViewModel; }
            set
            {
                if (_tasksUserViewModel != value)
                {
                    _tasksUserViewModel = value;
                    RaisePropertyChanged("TasksUserViewModel");
                }
            }
        }

        public TasksAutomaticViewModel TasksAutomaticViewModel
        {
            get { return _tasksAutomaticViewModel; }
            set
            {
                if (_tasksAutomaticViewModel != value)
                {
                    _tasksAutomaticViewModel = value;
                    RaisePropertyChanged("TasksAutomaticViewModel");
                }
            }
        }

        public RegistrationViewModel RegistrationViewModel
        {
            get { return _registrationViewModel; }
            set
            {
                if (_registrationViewModel != value)
                {
                    _registrationViewModel = value;
                    RaisePropertyChanged("RegistrationViewModel");
                }
            }
        }

        public MeViewAlertsViewModel MeViewAlertsViewModel
        {
            get { return _meViewAlertsViewModel; }
            set
            {
                if (_meViewAlertsViewModel != value)
                {
                    _meViewAlertsViewModel = value;
                    RaisePropertyChanged("MeViewAlertsViewModel");
                }
            }
        }

        public SettingsViewModel SettingsViewModel
        {
            get { return _settingsViewModel; }
            set
            {
                if (_settingsViewModel != value)
                {
                    _settingsViewModel = value;
                    RaisePropertyChanged("SettingsViewModel");
                }
            }
        }

        /// <summary>
        /// UpdatesViewModel is one of the four instances HideCongregationSharingErrorMessage
        /// compares SelectedViewModel against. Swapping this instance changes which object counts
        /// as the updates page there.
        /// </summary>
        public UpdatesViewModel UpdatesViewModel
        {
            get { return _updatesViewModel; }
            set
            {
                if (_updatesViewModel != value)
                {
                    _updatesViewModel = value;
                    RaisePropertyChanged("UpdatesViewModel");
                }
            }
        }

        #endregion
        #endregion
        #region Primary Navigation
        /// <summary>
        /// Holds the main-content view model as object, so any of the view models above can be
        /// assigned. Besides its own notification, the setter raises
        /// HideCongregationSharingErrorMessage. That property has no setter and is computed from
        /// SelectedViewModel, so without the second call its bindings would keep a stale value.
        /// </summary>
        public object SelectedViewModel
        {
            get { return selectedViewModel; }
            set
            {
                if (selectedViewModel != value)
                {
                    selectedViewModel = value;
                    RaisePropertyChanged("SelectedViewModel");
                    RaisePropertyChanged("HideCongregationSharingErrorMessage");
                }
            }
        }
        /// <summary>
        /// True only when SelectedViewModel is the same instance as CongregationSharingViewModel,
        /// WelcomeViewModel, GettingStartedViewModel or UpdatesViewModel, using reference
        /// comparison on object. Example: after WelcomeViewStartExecute assigns
        /// GettingStartedViewModel this is true; after it assigns CongregationViewModel it is
        /// false.
        /// </summary>
        public bool HideCongregationSharingErrorMessage { get { return SelectedViewModel == CongregationSharingViewModel || SelectedViewModel == WelcomeViewModel || SelectedViewModel == GettingStartedViewModel || SelectedViewModel == UpdatesViewModel; } }
        /// <summary>
        /// Set to true by IgnoreCongregationSharingErrorExecute after the user confirms. Nothing in
        /// this file sets it back to false.
        /// </summary>
        public bool IgnoreCongregationSharingErrorMessage
        {
            get { return _ignoreCongregationSharingErrorMessage; }
            set
            {
                if (_ignoreCongregationSharingErrorMessage != value)
                {
                    _ignoreCongregationSharingErrorMessage = value;
                    RaisePropertyChanged("IgnoreCongregationSharingErrorMessage");
                }
            }
        }
        #endregion

        #region Secondary Navigation
        /// <summary>
        /// Enum values compare by value, so re-selecting the same main view raises nothing. On a
        /// real change the setter also notifies SharingIconColor, so bindings on that name re-read
        /// it whenever the main view changes.
        /// </summary>
        public MainViews SelectedMainView
        {
            get { return _selectedMainView; }
            set
            {
                if (_selectedMainView != value)
                {
                    _selectedMainView = value;
                    RaisePropertyChanged("SelectedMainView"); RaisePropertyChanged("SharingIconColor");
                }
            }
        }
        /// <summary>
        /// Each secondary property holds, as object, the view model shown inside one section. They
        /// are independent of each other and of SelectedViewModel: setting one sends no
        /// notification for the others.
        /// </summary>
        public object SelectedCongregationViewModel
        {
            get { return _selectedCongregationViewModel; }
            set
            {
                if (_selectedCongregationViewModel != value)
                {
                    _selectedCongregationViewModel = value;
                    RaisePropertyChanged("SelectedCongregationViewModel");
                }
            }
        }
        public object SelectedCongregationSharingViewModel
        {
            get { return _selectedCongregationSharingViewModel; }
            set
            {
                if (_selectedCongregationSharingViewModel != value)
                {
                    _selectedCongregationSharingViewModel = value;
                    RaisePropertyChanged("SelectedCongregationSharingViewModel");
                }
            }
        }
        public object SelectedCongregationFieldServiceReportViewModel
        {
            get { return _selectedCongregationFieldServiceReportViewModel; }
            set
            {
                if (_selectedCongregationFieldServiceReportViewModel != value)
                {
                    _selectedCongregationFieldServiceReportViewModel = value;
                    RaisePropertyChanged("SelectedCongregationFieldServiceReportViewModel");
                }
            }
        }
        public object SelectedGroupsAndFamiliesViewModel
        {
            get { return _selectedGroupsAndFamiliesViewModel; }
            set
            {
                if (_selectedGroupsAndFamiliesViewModel != value)
                {
                    _selectedGroupsAndFamiliesViewModel = value;
                    RaisePropertyChanged("SelectedGroupsAndFamiliesViewModel");
                }
            }
        }
        public object SelectedCircuitsCongregationsAndSpeakersViewModel
        {
            get { return _selectedCircuitsCongregationsAndSpeakersViewModel; }
            set
            {
                if (_selectedCircuitsCongregationsAndSpeakersViewModel != value)
                {
                    _selectedCircuitsCongregationsAndSpeakersViewModel = value;
                    RaisePropertyChanged("SelectedCircuitsCongregationsAndSpeakersViewModel");
                }
            }
        }
        public object SelectedTerritorySubViewModel
        {
            get { return _selectedTerritorySubViewModel; }
            set
            {
                if (_selectedTerritorySubViewModel != value)
                {
                    _selectedTerritorySubViewModel = value;
                    RaisePropertyChanged("SelectedTerritorySubViewModel");
                }
            }
        }
        public object SelectedLiteratureViewModel
        {
            get { return _selectedLiteratureViewModel; }
            set
            {
                if (_selectedLiteratureViewModel != value)
                {
                    _selectedLiteratureViewModel = value;
                    RaisePropertyChanged("SelectedLiteratureViewModel");
                }
            }
        }
        public object SelectedPersonsViewModel
        {
            get { return _selectedPersonsViewModel; }
            set
            {
                if (_selectedPersonsViewModel != value)
                {
                    _selectedPersonsViewModel = value;
                    RaisePropertyChanged("SelectedPersonsViewModel");
                }
            }
        }
        public object SelectedPublicWitnessingViewModel
        {
            get { return _selectedPublicWitnessingViewModel; }
            set
            {
                if (_selectedPublicWitnessingViewModel != value)
                {
                    _selectedPublicWitnessingViewModel = value;
                    RaisePropertyChanged("SelectedPublicWitnessingViewModel");
                }
            }
        }
        public object SelectedTasksViewModel
        {
            get { return _selectedTasksViewModel; }
            set
            {
                if (_selectedTasksViewModel != value)
                {
                    _selectedTasksViewModel = value;
                    RaisePropertyChanged("SelectedTasksViewModel");
                }
            }
        }
        #endregion

        #region Tertiary Navigation
        /// <summary>
        /// Tertiary navigation stores enum members that pick a sub-view within a section.
        /// Comparison is by value, and each property notifies only under its own name.
        /// </summary>
        public CongregationSharingViews SelectedCongregationSharingView
        {
            get { return _selectedCongregationSharingView; }
            set
            {
                if (_selectedCongregationSharingView != value)
                {
                    _selectedCongregationSharingView = value;
                    RaisePropertyChanged("SelectedCongregationSharingView");
                }
            }
        }
        public CongregationFieldServiceReportViews SelectedCongregationFieldServiceReportView
        {
            get { return _selectedCongregationFieldServiceReportView; }
            set
            {
                if (_selectedCongregationFieldServiceReportView != value)
                {
                    _selectedCongregationFieldServiceReportView = value;
                    RaisePropertyChanged("SelectedCongregationFieldServiceReportView");
                }
            }
        }
        public GroupsAndFamiliesViews SelectedGroupsAndFamiliesView
        {
            get { return _selectedGroupsAndFamiliesView; }
            set
            {
                if (_selectedGroupsAndFamiliesView != value)
                {
                    _selectedGroupsAndFamiliesView = value;
                    RaisePropertyChanged("SelectedGroupsAndFamiliesView");
                }
            }
        }
        public TerritoriesMainViews SelectedTerritoriesView
        {
            get { return _selectedTerritoriesView; }
            set
            {
                if (_selectedTerritoriesView != value)
                {
                    _selectedTerritoriesView = value;
                    RaisePropertyChanged("SelectedTerritoriesView");
                }
            }
        }
        /// <summary>
        /// SelectedTerritorySubView, an enum, and SelectedTerritorySubViewModel, an object, have
        /// separate fields. Setting one does not update or notify the other.
        /// </summary>
        public TerritorySubViews SelectedTerritorySubView
        {
            get { return _selectedTerritorySubView; }
            set
            {
                if (_selectedTerritorySubView != value)
                {
                    _selectedTerritorySubView = value;
                    RaisePropertyChanged("SelectedTerritorySubView");
                }
            }
        }
        public LiteratureViews SelectedLiteratureView
        {
            get { return _selectedLiteratureView; }
            set
            {
                if (_selectedLiteratureView != value)
                {
                    _selectedLiteratureView = value;
                    RaisePropertyChanged("SelectedLiteratureView");
                }
            }
        }
        public PersonsViews SelectedPersonsView
        {
            get { return _selectedPersonsView; }
            set
            {
                if (_selectedPersonsView != value)
                {
                    _selectedPersonsView = value;
                    RaisePropertyChanged("SelectedPersonsView");
                }
            }
        }
        public PublicWitnessingViews SelectedPublicWitnessingView
        {
            get { return _selectedPublicWitnessingView; }
            set
            {
                if (_selectedPublicWitnessingView != value)
                {
                    _selectedPublicWitnessingView = value;
                    RaisePropertyChanged("SelectedPublicWitnessingView");
                }
            }
        }
        public TasksViews SelectedTasksView
        {
            get { return _selectedTasksView; }
            set
            {
                if (_selectedTasksView != value)
                {
                    _selectedTasksView = value;
                    RaisePropertyChanged("SelectedTasksView");
                }
            }
        }
        #endregion

        #region Window Navigation
        /// <summary>
        /// Each read builds a new RelayCommand wrapping the execute and can-execute methods. Any
        /// command parameter is ignored.
        /// </summary>
        public ICommand NavigateForward
        {
            get
            {
                return new RelayCommand(
                    execute => NavigateForwardExecute(),
                    canExecute => CanNavigateForwardExecute());
            }
        }

        /// <summary>
        /// A navigationIndex of 4 maps to the newest history entry, so forward is disabled there
        /// and enabled at 0 to 3.
        /// </summary>
        private bool CanNavigateForwardExecute() { return navigationIndex < 4; }

        /// <summary>
        /// The index is incremented first and then mapped to history position Count - (5 -
        /// navigationIndex). Example: with Count 7 and navigationIndex 2, it becomes 3 and position
        /// 7 - 2 = 5, the second-newest entry. At navigationIndex 4 the position is Count - 1.
        /// ElementAtOrDefault returns null instead of throwing when the position is outside the
        /// list.
        /// </summary>
        private void NavigateForwardExecute()
        {
            navigationIndex++;
            SetNavigationViewModel(NavigationHistory.ElementAtOrDefault(NavigationHistory.Count - (5 - navigationIndex)));
        }

        public ICommand NavigateBackwards
        {
            get
            {
                return new RelayCommand(
                    execute => NavigateBackwardsExecute(),
                    canExecute => CanNavigateBackwardsExecute());
            }
        }

        /// <summary>
        /// The three conditions keep a backward step inside the history. Example: with Count 3, 5 -
        /// 3 = 2, so going back is allowed only at navigationIndex 3 or 4; stepping from 3 to 2
        /// gives position 0, the oldest entry, and at 2 the command is disabled. With five or more
        /// entries only navigationIndex &gt; 0 matters, which allows at most four steps back to
        /// position Count - 5. Count &gt;= 2 ensures there is an entry before the current one.
        /// </summary>
        private bool CanNavigateBackwardsExecute() { return navigationIndex > 0 && navigationIndex > (5 - NavigationHistory.Count) && NavigationHistory.Count >= 2; }

        private void NavigateBackwardsExecute()
        {
            // Uses the same mapping as forward, after decrementing. Example: with Count 5, moving
            // from 4 to 3 gives position 5 - 2 = 3, one entry before the newest.
            navigationIndex--;
            SetNavigationViewModel(NavigationHistory.ElementAtOrDefault(NavigationHistory.Count - (5 - navigationIndex)));
        }
        #endregion

        #region Me Pannel

        /// <summary>
        /// Has no can-execute, so the toggle is always enabled.
        /// </summary>
        public ICommand ExpandCloseMe
        {
            get
            {
                return new RelayCommand(
                    execute => ExpandCloseMeExecute());
            }
        }

        private void ExpandCloseMeExecute()
        {
            // Flips the flag each call, so two calls restore the original state.
            MeExpanded = !MeExpanded;
        }
        #endregion

        #region Getting Started Messages

        /// <summary>
        /// Has no can-execute. The flag is set only after the confirmation dialog in the execute
        /// method returns true.
        /// </summary>
        public ICommand IgnoreCongregationSharingError
        {
            get
            {
                return new RelayCommand(
                    execute => IgnoreCongregationSharingErrorExecute());
            }
        }

        private void IgnoreCongregationSharingErrorExecute()
        {
            // The text is the first warning string, a blank line from two newlines, then the
            // second and third strings on consecutive lines. Owner makes the dialog a child of the
            // main window. DataContext lets the dialog bind to this view model.
            var dialog = new CustomQuestionMediumView(ProgramUI.WarningCongregationSharingHasProblemIgnoreMessage1 + Environment.NewLine + Environment.NewLine +
                                                      ProgramUI.CongregationSharingHasProblemIgnoreMessage2 + Environment.NewLine + ProgramUI.CongregationSharingHasProblemIgnoreMessage3, ProgramUI.AreYouAbsolutelySure, "")
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            // ShowDialog blocks until the window closes and returns bool?. Only true is treated as
            // consent; false or null leaves IgnoreCongregationSharingErrorMessage unchanged.
            var result = dialog.ShowDialog();

            if (result == true)
            {
                IgnoreCongregationSharingErrorMessage = true;
            }
            return;
        }

        /// <summary>
        /// RelayCommand&lt;string&gt; passes the command parameter through as the key that selects
        /// the message.
        /// </summary>
        public ICommand UpdateGettingStartedMessage
        {
            get
            {
                return new RelayCommand<string>(
                    execute => UpdateGettingStartedMessageExecute(execute));
            }
        }

        /// <summary>
        /// Maps a key to a ProgramUI text through a chain of string comparisons. String == is
        /// ordinal and case-sensitive, so "Sample" matches but "sample" does not. A null or unknown
        /// key matches no branch and leaves GettingStartedMessage as it was.
        /// </summary>
        private void UpdateGettingStartedMessageExecute(string type)
        {
            if (type == "New")
            {
                GettingStartedMessage = ProgramUI.CreateNewCongregationMessage;
            }
            else if (type == "Sample")
            {
                GettingStartedMessage = ProgramUI.CreateSampleCongregationMessage;
            }
            else if (type == "OpenSharing")
            {
                GettingStartedMessage = ProgramUI.OpenCongregationFromSharingMessage;
            }
            else if (type == "OpenFile")
            {
                GettingStartedMessage = ProgramUI.OpenCongregationFromFileMessage;
            }
            else if (type == "OpenBackup")
            {
                GettingStartedMessage = ProgramUI.OpenCongregationFromAutomaticBackupMessage;
            }
            else if (type == "ImportKHS")
            {
                GettingStartedMessage = ProgramUI.ImportCongregationFromKHS;
            }
            else if (type == "ImportHourglass")
            {
                GettingStartedMessage = ProgramUI.ImportCongregationFromHourglass;
            }
            else if (type == "ImportTSWin")
            {
                GettingStartedMessage = ProgramUI.ImportCongregationFromTSWin;
            }
            else if (type == "ImportDeckhand")
            {
                GettingStartedMessage = ProgramUI.ImportCongregationFromDeckhand;
            }
            else if (type == "ImportCLMExplorer")
            {
                GettingStartedMessage = ProgramUI.ImportCongregationFromCLMExplorer;
            }
            else if (type == "ImportCSV")
            {
                GettingStartedMessage = ProgramUI.ImportCongregationFromCSVFile;
            }
            return;
        }

        public ICommand ClearGettingStartedMessage
        {
            get
            {
                return new RelayCommand(
                    execute => ClearGettingStartedMessageExecute());
            }
        }

        /// <summary>
        /// Sets the message to an empty string rather than null, so bindings receive empty text.
        /// </summary>
        private void ClearGettingStartedMessageExecute()
        {
            GettingStartedMessage = "";
            return;
        }
        #endregion

        #region Welcome View
        /// <summary>
        /// Enabled by CanWelcomeViewStartExecute; the parameter is unused.
        /// </summary>
        public ICommand WelcomeViewStart
        {
            get
            {
                return new RelayCommand(
                    execute => WelcomeViewStartExecute(), canExecute => CanWelcomeViewStartExecute());
            }
        }

        private bool CanWelcomeViewStartExecute()
        {
            // Both fields must contain a non-whitespace character. For example, an Email of "   "
            // trims to empty and disables the command. Email is trimmed before the check.
            return !string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(Email.Trim());
        }

        /// <summary>
        /// Runs three email checks in order. The first two stop outright. The third lets the user
        /// continue. Nothing is saved until the final confirmation dialog returns true.
        /// </summary>
        private void WelcomeViewStartExecute()
        {
            // Validity is checked on the trimmed address. On failure an information dialog is
            // shown and the method returns without touching settings.
            if (!HelperMethods.EmailAddressValid(Email.Trim()))
            {
                new CustomMessageInformationSmallView(ProgramUI.EmailInvalid)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }
            else if (Email.Contains("jwpub"))
            {
                // Reached when the untrimmed Email contains "jwpub" anywhere. String.Contains here
                // is ordinal and case-sensitive, so upper-case variants do not match this branch.
                new CustomMessageInformationSmallView(ProgramUI.PleaseDoNotUsejwpubEmail)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }
            else if (HelperMethods.EmailAddressLooksWrong(Email.Trim()))
            {
                // Reached when the helper flags the trimmed address as looking wrong. Continuing
                // to the confirmation requires the EmailLooksWrongView dialog to return true;
                // false or null returns.
                var resultWrong = new EmailLooksWrongView()
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                if (resultWrong != true)
                {
                    return;
                }
            }

            // Shows the name and Email as typed, on two lines, under a prompt to check them.
            // Leading or trailing spaces in Email appear here even though the stored value is
            // trimmed.
            var dialog = new CustomQuestionMediumView(ProgramUI.FirstName + ": " + FirstName + Environment.NewLine + ProgramUI.Email + ": " + Email,
                                                      ProgramUI.PleaseCarefullyCheckAndConfirm, "")
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            var result = dialog.ShowDialog();

            // Only a true result saves and navigates. Otherwise the welcome view stays, with the
            // entered values untouched.
            if (result == true)
            {
                // FirstName is stored as entered. Email is stored trimmed, matching the form that
                // passed the checks above.
                NWSDataObject.Settings.FirstName = FirstName;
                NWSDataObject.Settings.Email = Email.Trim();

                // The sharing identify step is checked first. When CongregationSharingView is
                // IdentifyView, the user goes to congregation sharing even if a valid congregation
                // is loaded.
                if (CongregationSharingViewModel.CongregationSharingView == CongregationSharingViews.IdentifyView)
                {
                    SelectedViewModel = CongregationSharingViewModel;
                }
                else if (NWSDataObject.Congregation == null || !HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID))
                {
                    // The null check short-circuits, so IsCongregationIDValid runs only for an
                    // existing congregation. Either no congregation or an ID the helper rejects
                    // leads to getting started.
                    SelectedViewModel = GettingStartedViewModel;
                }
                else
                {
                    // A loaded congregation with a valid ID opens the congregation view directly.
                    SelectedViewModel = CongregationViewModel;
                }
            }
        }

        #endregion

        #region Getting Started

        /// <summary>
        /// Has no can-execute, so the command is always enabled. Progress is signalled through
        /// IsProcessingOpenCongregation during the run.
        /// </summary>
        public ICommand CreateCongregation
        {
            get
            {
                return new RelayCommand(
                    execute => CreateCongregationExecute());
            }
        }

        /// <summary>
        /// An async void handler, as commands require. Each await finishes before the next step
        /// starts, so the steps run strictly in order. IsProcessingOpenCongregation is true from
        /// the first line until the last.
        /// </summary>
        private async void CreateCongregationExecute()
        {
            IsProcessingOpenCongregation = true;

            // Timestamps are reset before the current data is cleared and reloaded below.
            DataTimestamps.ResetAll();

            // The clear is awaited, so maintenance and loading below always see the cleared state.
            await NWSDataObject.ClearCurrentDataAsync(false);

            // Maintenance runs on a thread-pool thread so the UI thread stays responsive. It
            // completes before loading starts.
            await Task.Run(() =>
            {
                AutomaticDataMaintenance.PerformAutomaticDataMaintenance(NWSDataObject);
            });

            await Task.Run(() =>
            {
                // LoadMyData runs off the UI thread with a fresh Stopwatch, and its return value
                // is discarded. Loading finishes before the congregation ID is generated.
                var result = NWSDataObject.LoadMyData(new Stopwatch(), false);
            });

            // The helper receives the data object and is awaited, so the ID is known before the
            // congregation object is built.
            string congregationID = await HelperMethods.GenerateUniqueCongregationID(NWSDataObject, false);

            // The new congregation gets the generated ID, is marked non-sample, and has
            // LanguageCode "E".
            Congregation newCongregation = new Congregation()
            {
                ID = congregationID,
                Sample = false,
                LanguageCode = "E"
            };

            await Task.Run(() =>
            {
                // The congregation is saved off the UI thread and awaited before access rights are
                // set.
                NWSDataObject.UpdateCongregation(newCongregation, false);
            });

            // A fresh UserAccess has UnlockAll called on it before being passed to
            // UpdateUserAccess.
            var userAccess = new UserAccess();
            userAccess.UnlockAll();
            NWSDataObject.UpdateUserAccess(userAccess);

            // No await here uses ConfigureAwait(false), so in WPF the continuation resumes on the
            // UI thread before switching to the congregation information view.
            SelectCongregationInformationViewExecute(false);

            // Cleared only after the view switch, so the processing state spans the whole
            // sequence.
            IsProcessingOpenCongregation = false;
        }

        /// <summary>
        /// Runs SampleCongregationExecute on each invocation. There is no can-execute, so the
        /// command is always enabled.
        /// </summary>
        public ICommand SampleCongregation
        {
            get
            {
                return new RelayCommand(
                    execute => SampleCongregationExecute());
            }
        }
        #endregion
    }
}
