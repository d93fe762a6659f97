/*
 * Builds the main window's child view models, picks the first screen to show at startup, and
 * routes navigation and property-change notifications to the matching screen-selection commands.
 * CreateViewModels has to run before SelectInitialViewModel, SetNavigationViewModel or any of the
 * event handlers, because they all read the view-model properties it fills. It also attaches
 * delegates held in fields to the PropertyChanged events of three child view models, so their
 * changes come back here as navigation or refresh calls. The tools section keeps a short
 * navigation history and rebuilds the Quick Step week list. The remaining helpers run startup
 * chores such as clearing folders, data maintenance, update checks, circuit syncing and backups.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.AppViewModels;
using NWS_Desktop.ViewModels.CongregationViewModels;
using NWS_Desktop.ViewModels.CongregationSharingViewModels;
using NWS_Desktop.ViewModels.HelpViewModels;
using NWS_Desktop.ViewModels.MeViewModels;
using NWS_Desktop.ViewModels.OtherViewModels;
using NWS_Desktop.ViewModels.PersonsViewModels;
using NWS_Desktop.ViewModels.PrintingViewModels;
using NWS_Desktop.ViewModels.ScheduleViewModels;
using NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels;
using NWS_Desktop.ViewModels.TerritoriesViewModels;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels
{
    internal partial class MainViewModel : ObservableObject
    {
        #region Functions

        /// <summary>
        /// Tests the conditions in a fixed order, and the first match wins. For example, a user who
        /// has a name and email but an invalid congregation ID gets the getting-started screen even
        /// if the program version also changed. The updates screen is only reached once both the
        /// welcome data and the congregation ID are in place.
        /// </summary>
        private void SelectInitialViewModel()
        {
            // Welcome
            if (string.IsNullOrWhiteSpace(NWSDataObject.Settings.FirstName)
                || string.IsNullOrWhiteSpace(NWSDataObject.Settings.Email))
            {
                // Recording the current version while on the welcome path keeps a later pass
                // through this method from choosing the updates branch for the same version.
                SelectedViewModel = WelcomeViewModel;
                NWSDataObject.Settings.CurrentProgramVersion = NWSDataObject.Settings.ProgramVersion;
            }
            // Congregation
            else if (!HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID))
            {
                // Sets the view model and the main view directly instead of going through a
                // Select...Execute command, as the other branches do.
                SelectedViewModel = GettingStartedViewModel;
                SelectedMainView = MainViews.CongregationView;
            }
            // Updating
            else if (NWSDataObject.Settings.CurrentProgramVersion != NWSDataObject.Settings.ProgramVersion
                        && NWSDataObject.PasswordValid)
            {
                // The version is stored before the updates view is selected, so the version check
                // only matches again after ProgramVersion changes. Startup and event-driven
                // selections in this file pass false, while SetNavigationViewModel passes true.
                NWSDataObject.Settings.CurrentProgramVersion = NWSDataObject.Settings.ProgramVersion;
                SelectUpdatesViewExecute(false);
            }
            // Congregation Overview
            else if (NWSDataObject.Settings.InitialView == (int)InitialView.Congregation)
            {
                // InitialView is stored as an int, so the enum is cast for the comparison.
                SelectCongregationViewExecute(false);
            }
            // Me - Schedule
            else if (NWSDataObject.Settings.InitialView == (int)InitialView.Me_Schedule)
            {
                SelectScheduleViewExecute(false);
            }
            // Me
            else
            {
                // Any other stored InitialView value ends up here, including numbers that match no
                // InitialView member.
                SelectMeViewExecute(false);
            }
        }

        /// <summary>
        /// Creates each child view model once and hands most of them the shared NWSDataObject. A
        /// few receive another child instead, so construction order matters for those.
        /// </summary>
        private void CreateViewModels()
        {
            WelcomeViewModel = new WelcomeViewModel();
            GettingStartedViewModel = new GettingStartedViewModel();

            // The congregation view models that take NWSDataObject all work on the same data
            // instance as this main view model.
            CongregationViewModel = new CongregationViewModel(NWSDataObject);
            CongregationOverviewViewModel = new CongregationOverviewViewModel(NWSDataObject);
            CongregationCalendarViewModel = new CongregationCalendarViewModel(NWSDataObject);
            CongregationInformationViewModel = new CongregationInformationViewModel(NWSDataObject);
            CongregationSharingViewModel = new CongregationSharingViewModel(NWSDataObject);
            CongregationSharingOverviewViewModel = new CongregationSharingOverviewViewModel(NWSDataObject);
            CongregationSharingSharedPersonsViewModel = new CongregationSharingSharedPersonsViewModel(NWSDataObject);
            CongregationSharingSharingLogsViewModel = new CongregationSharingSharingLogsViewModel(NWSDataObject);
            CongregationSharingSharingProblemsViewModel = new CongregationSharingSharingProblemsViewModel(NWSDataObject);
            InformationBoardViewModel = new InformationBoardViewModel(NWSDataObject);
            CongregationEventsViewModel = new CongregationEventsViewModel(NWSDataObject);
            CongregationFieldServiceReportViewModel = new CongregationFieldServiceReportViewModel(NWSDataObject);
            CongregationFieldServiceReportCongregationViewModel = new CongregationFieldServiceReportCongregationViewModel();
            CongregationFieldServiceReportJWorgViewModel = new CongregationFieldServiceReportJWorgViewModel();
            // This must stay after CongregationFieldServiceReportViewModel is constructed, so the
            // publishers view model gets the new instance rather than whatever the property held
            // before.
            CongregationFieldServiceReportPublishersViewModel = new CongregationFieldServiceReportPublishersViewModel(NWSDataObject, CongregationFieldServiceReportViewModel);
            GroupsAndFamiliesViewModel = new GroupsAndFamiliesViewModel();
            GroupsAndFamiliesFieldServiceGroupsViewModel = new GroupsAndFamiliesFieldServiceGroupsViewModel(NWSDataObject);
            GroupsAndFamiliesOtherGroupsViewModel = new GroupsAndFamiliesOtherGroupsViewModel(NWSDataObject);
            GroupsAndFamiliesFamiliesViewModel = new GroupsAndFamiliesFamiliesViewModel(NWSDataObject);
            CircuitsCongregationsAndSpeakersViewModel = new CircuitsCongregationsAndSpeakersViewModel(NWSDataObject);
            PublicSpeakerSharingViewModel = new PublicSpeakerSharingViewModel(NWSDataObject);
            MeetingAttendanceViewModel = new MeetingAttendanceViewModel(NWSDataObject);
            LiteratureViewModel = new LiteratureViewModel(NWSDataObject);
            LiteratureRequestsViewModel = new LiteratureRequestsViewModel();
            LiteratureItemsViewModel = new LiteratureItemsViewModel();
            CongregationResponsibilitiesViewModel = new CongregationResponsibilitiesViewModel(NWSDataObject);
            // Like the publishers view model, this takes the field service report view model, so
            // it also depends on that instance being created first.
            ImportExportViewModel = new ImportExportViewModel(NWSDataObject, CongregationFieldServiceReportViewModel);
            // Subscribing right after construction means every notification from this instance
            // reaches the delegate in _importExportChangedEventHandler. ImportExportChanged below
            // handles the property names that this view model raises.
            ImportExportViewModel.PropertyChanged += _importExportChangedEventHandler;
            DataMaintenanceViewModel = new DataMaintenanceViewModel(NWSDataObject);
            BackupRestoreViewModel = new BackupRestoreViewModel(NWSDataObject);

            PersonsViewModel = new PersonsViewModel(NWSDataObject);
            PersonsInformationViewModel = new PersonsInformationViewModel();
            PersonsEmergencyViewModel = new PersonsEmergencyViewModel();
            PersonsSpiritualViewModel = new PersonsSpiritualViewModel();
            PersonsAssignViewModel = new PersonsAssignViewModel();
            PersonsPublisherRecordViewModel = new PersonsPublisherRecordViewModel();

            ScheduleViewModel = new ScheduleViewModel(NWSDataObject);
            CLMViewModel = new CLMViewModel(NWSDataObject);
            LocalNeedsViewModel = new LocalNeedsViewModel(NWSDataObject);
            PublicTalksLocalViewModel = new PublicTalksLocalViewModel(NWSDataObject);
            // Notifications from the local public talks view model are forwarded through this
            // delegate. PublicTalksLocalOpenPublicSpeakerSharingRequestEvent below reacts to its
            // request-processing property names.
            PublicTalksLocalViewModel.PropertyChanged += _publicTalksLocalOpenPublicSpeakerSharingRequestEventHandler;
            PublicTalksAwayViewModel = new PublicTalksAwayViewModel(NWSDataObject);
            // The away view model gets its own delegate,
            // _publicTalksLocalAwayPublicSpeakerSharingRequestEventHandler.
            // PublicTalksAwayOpenPublicSpeakerSharingRequestEvent below handles its
            // incoming-request property.
            PublicTalksAwayViewModel.PropertyChanged += _publicTalksLocalAwayPublicSpeakerSharingRequestEventHandler;
            PublicTalksCombinedViewModel = new PublicTalksCombinedViewModel();
            DutiesScheduleViewModel = new DutiesScheduleViewModel(NWSDataObject);
            CleaningScheduleViewModel = new CleaningScheduleViewModel(NWSDataObject);
            MaintenanceViewModel = new MaintenanceViewModel(NWSDataObject);
            GardenCareViewModel = new GardenCareViewModel(NWSDataObject);
            FieldServiceScheduleViewModel = new FieldServiceScheduleViewModel(NWSDataObject);
            PublicWitnessingViewModel = new PublicWitnessingViewModel(NWSDataObject);
            PublicWitnessingScheduleViewModel = new PublicWitnessingScheduleViewModel();
            PublicWitnessingCartsViewModel = new PublicWitnessingCartsViewModel();
            COVisitScheduleViewModel = new COVisitScheduleViewModel(NWSDataObject);
            MemorialScheduleViewModel = new MemorialScheduleViewModel(NWSDataObject);
            CustomSchedulesViewModel = new CustomSchedulesViewModel(NWSDataObject);

            // The territories view model is the only child here that is given a reference to this
            // main view model as well as the data object.
            TerritoriesViewModel = new TerritoriesViewModel(NWSDataObject, this);
            TerritoriesListViewModel = new TerritoriesListViewModel(NWSDataObject);
            TerritoriesListAndMapViewModel = new TerritoriesListAndMapViewModel(NWSDataObject);
            TerritoriesMasterMapViewModel = new TerritoriesMasterMapViewModel(NWSDataObject);
            TerritoriesCampaignsViewModel = new TerritoriesCampaignsViewModel(NWSDataObject);
            TerritoriesSettingsViewModel = new TerritoriesSettingsViewModel(NWSDataObject);
            TerritoryThinkGeoMapViewModel = new TerritoryThinkGeoMapViewModel();
            TerritoryInformationViewModel = new TerritoryInformationViewModel();
            TerritoryAssignmentsViewModel = new TerritoryAssignmentsViewModel();
            TerritoryAddressesViewModel = new TerritoryAddressesViewModel();
            TerritoryMapViewModel = new TerritoryMapViewModel();

            PrintingViewModel = new PrintingViewModel(NWSDataObject);
            SaveAndPrintViewModel = new SaveAndPrintViewModel(NWSDataObject);
            // Lets the save-and-print view model signal that a new email should be opened.
            // EmailChanged below checks for CreateNewEmail becoming true.
            SaveAndPrintViewModel.PropertyChanged += _newEmailChangedEventHandler;
            EmailViewModel = new EmailViewModel(NWSDataObject);

            AppViewModel = new AppViewModel(NWSDataObject);
            AppSendDataViewModel = new AppSendDataViewModel(NWSDataObject);
            AppReceiveDataViewModel = new AppReceiveDataViewModel(NWSDataObject);
            AppPersonsViewModel = new AppPersonsViewModel(NWSDataObject);
            AppDevicesViewModel = new AppDevicesViewModel(NWSDataObject);
            AppSettingsViewModel = new AppSettingsViewModel(NWSDataObject);
            AppLogsViewModel = new AppLogsViewModel(NWSDataObject);

            MeViewModel = new MeViewModel(NWSDataObject);
            MeViewAlertsViewModel = new MeViewAlertsViewModel();
            TasksViewModel = new TasksViewModel(NWSDataObject);
            TasksUserViewModel = new TasksUserViewModel(NWSDataObject);
            TasksAutomaticViewModel = new TasksAutomaticViewModel(NWSDataObject);
            RegistrationViewModel = new RegistrationViewModel(NWSDataObject);
            SettingsViewModel = new SettingsViewModel(NWSDataObject);
            UpdatesViewModel = new UpdatesViewModel(NWSDataObject);

            HelpViewModel = new HelpViewModel(NWSDataObject);
            HelpRequestPersonalViewModel = new HelpRequestPersonalViewModel(NWSDataObject);
            HelpOfferPersonalViewModel = new HelpOfferPersonalViewModel(NWSDataObject);
            HelpVideosViewModel = new HelpVideosViewModel();
            HelpTestimonialsViewModel = new HelpTestimonialsViewModel();
        }

        /// <summary>
        /// Maps one AllViews value to its selection command and passes true, which differs from the
        /// startup and event paths. A value that matches no branch does nothing, because there is
        /// no final else.
        /// </summary>
        private void SetNavigationViewModel(AllViews view)
        {
            if (view == AllViews.Congregation)
            {
                SelectCongregationViewExecute(true);
            }
            else if (view == AllViews.CongregationCongregationInformationView)
            {
                SelectCongregationInformationViewExecute(true);
            }
            else if (view == AllViews.CongregationSharingView)
            {
                SelectCongregationSharingViewExecute(true);
            }
            else if (view == AllViews.CongregationInformationBoardView)
            {
                SelectInformationBoardViewExecute(true);
            }
            else if (view == AllViews.CongregationEventsView)
            {
                SelectCongregationEventsViewExecute(true);
            }
            else if (view == AllViews.CongregationFieldServiceReportView)
            {
                SelectCongregationFieldServiceReportViewExecute(true);
            }
            else if (view == AllViews.CongregationGroupsAndFamilesView)
            {
                SelectGroupsAndFamiliesViewExecute(true);
            }
            else if (view == AllViews.CongregationCircuitsCongregationsAndSpeakersView)
            {
                SelectCircuitsCongregationsAndSpeakersViewExecute(true);
            }
            else if (view == AllViews.CongregationPublicSpeakerSharingView)
            {
                SelectPublicSpeakerSharingViewExecute(true);
            }
            else if (view == AllViews.CongregationMeetingAttendanceView)
            {
                SelectCongregationMeetingAttendanceViewExecute(true);
            }
            else if (view == AllViews.CongregationLiteratureView)
            {
                SelectLiteratureViewExecute(true);
            }
            else if (view == AllViews.CongregationResonsibilitiesView)
            {
                SelectCongregationResponsibilitiesViewExecute(true);
            }
            else if (view == AllViews.ImportExportView)
            {
                SelectImportExportViewExecute(true);
            }
            else if (view == AllViews.DataMaintenanceView)
            {
                // This is the only selection command in the chain that is called without an
                // argument.
                SelectDataMaintenanceViewExecute();
            }
            else if (view == AllViews.BackupRestoreView)
            {
                SelectBackupRestoreViewExecute(true);
            }
            else if (view == AllViews.PersonsView)
            {
                SelectPersonsViewExecute(true);
            }
            else if (view == AllViews.ScheduleView)
            {
                SelectScheduleViewExecute(true);
            }
            else if (view == AllViews.ScheduleCLMView)
            {
                SelectCLMViewExecute(true);
            }
            else if (view == AllViews.ScheduleLocalNeedsView)
            {
                SelectLocalNeedsViewExecute(true);
            }
            else if (view == AllViews.SchedulePublicTalksLocalView)
            {
                // The local public talks view is opened through the incoming schedule command.
                SelectPublicTalkIncomingScheduleViewExecute(true);
            }
            else if (view == AllViews.SchedulePublicTalksAwayView)
            {
                // The away public talks view is opened through the outgoing schedule command.
                SelectPublicTalkOutgoingScheduleViewExecute(true);
            }
            else if (view == AllViews.SchedulePublicTalksCombinedView)
            {
                SelectPublicTalkCombinedScheduleViewExecute(true);
            }
            else if (view == AllViews.ScheduleFieldServiceView)
            {
                SelectFieldServiceScheduleViewExecute(true);
            }
            else if (view == AllViews.SchedulePublicWitnessingView)
            {
                SelectPublicWitnessingViewExecute(true);
            }
            else if (view == AllViews.ScheduleDutiesView)
            {
                SelectDutiesScheduleViewExecute(true);
            }
            else if (view == AllViews.ScheduleCleaningView)
            {
                SelectCleaningScheduleViewExecute(true);
            }
            else if (view == AllViews.ScheduleGardenView)
            {
                SelectGardenCareScheduleViewExecute(true);
            }
            else if (view == AllViews.ScheduleMaintenanceView)
            {
                SelectMaintenanceScheduleViewExecute(true);
            }
            else if (view == AllViews.ScheduleCOView)
            {
                SelectCOVisitScheduleViewExecute(true);
            }
            else if (view == AllViews.ScheduleMemorialScheduleView)
            {
                SelectMemorialScheduleViewExecute(true);
            }
            else if (view == AllViews.ScheduleCustomSchedulesView)
            {
                SelectCustomSchedulesViewExecute(true);
            }
            else if (view == AllViews.PrintingView)
            {
                // PrintingView selects the save-and-print screen, not PrintingViewModel directly.
                SelectSaveAndPrintViewExecute(true);
            }
            else if (view == AllViews.EmailView)
            {
                SelectEmailViewExecute(true);
            }
            else if (view == AllViews.AppView)
            {
                SelectAppViewExecute(true);
            }
            else if (view == AllViews.MeView)
            {
                SelectMeViewExecute(true);
            }
            else if (view == AllViews.MeTasksView)
            {
                SelectTasksViewExecute(true);
            }
            else if (view == AllViews.MeRegistrationView)
            {
                SelectRegistrationViewExecute(true);
            }
            else if (view == AllViews.MeViewAlertsView)
            {
                SelectMeViewAlertsViewExecute(true);
            }
            else if (view == AllViews.MeSettingsView)
            {
                SelectSettingsViewExecute(true);
            }
            else if (view == AllViews.MeUpdatesView)
            {
                SelectUpdatesViewExecute(true);
            }
            else if (view == AllViews.HelpView)
            {
                SelectHelpViewExecute(true);
            }
            else if (view == AllViews.HelpRequestPersonalView)
            {
                SelectHelpRequestPersonalViewExecute(true);
            }
            else if (view == AllViews.HelpOfferPersonalView)
            {
                SelectHelpOfferPersonalViewExecute(true);
            }
            else if (view == AllViews.HelpVideosView)
            {
                SelectHelpVideosViewExecute(true);
            }
            else if (view == AllViews.HelpTestimonialsView)
            {
                SelectHelpTestimonialsViewExecute(true);
            }
        }
        #endregion

        #region Event Functions

        /// <summary>
        /// Ignores every property except SharingStatus, then reads the status from the connector
        /// that matches the server setting instead of from the sender. Any status other than
        /// Connected, Connecting, Syncing or Off moves the user to the sharing screen. Those four
        /// states leave the current screen as it is.
        /// </summary>
        private void SharingStatusChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SharingConnector.SharingStatus))
            {
                // Only a value of true selects SharingConnector1; every other value falls through
                // to the check on SharingConnector.
                if (NWSDataObject.Settings.IsNewSharingServer == true)
                {
                    if (NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Connected
                               && NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Connecting
                               && NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Syncing
                               && NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Off)
                    {
                        SelectCongregationSharingViewExecute(false);
                    }
                }
                else if (NWSDataObject.SharingConnector.SharingStatus != SharingStatusTypes.Connected
                               && NWSDataObject.SharingConnector.SharingStatus != SharingStatusTypes.Connecting
                               && NWSDataObject.SharingConnector.SharingStatus != SharingStatusTypes.Syncing
                               && NWSDataObject.SharingConnector.SharingStatus != SharingStatusTypes.Off)
                {
                    SelectCongregationSharingViewExecute(false);
                }
            }
        }

        /// <summary>
        /// CreateNewEmail acts as a signal. Only a change to true opens the email screen, and a
        /// change back to false raises the event but is ignored.
        /// </summary>
        private void EmailChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SaveAndPrintViewModel.CreateNewEmail))
            {
                if (SaveAndPrintViewModel.CreateNewEmail == true)
                {
                    NavigateEmailFromPrintExecute();
                }
            }
        }

        /// <summary>
        /// Opens the updates screen only when ProgramUpdateAvailableTrigger changes to true. Other
        /// property changes, and a reset to false, are ignored.
        /// </summary>
        private void UpdateConnectorChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UpdateConnector.ProgramUpdateAvailableTrigger))
            {
                if (UpdateConnector.ProgramUpdateAvailableTrigger == true)
                {
                    SelectUpdatesViewExecute(false);
                }
            }
        }

        /// <summary>
        /// The three property names serve as signals: this handler never reads their values and
        /// only acts on which name was raised. Names outside these three are ignored.
        /// </summary>
        private void ImportExportChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A newly created congregation sends the user to the congregation information screen
            // so its details can be filled in.
            if (e.PropertyName == nameof(ImportExportViewModel.NewCongregationCreated))
            {
                SelectCongregationInformationViewExecute(false);
            }
            else if (e.PropertyName == nameof(ImportExportViewModel.RefreshTerritories))
            {
                // The territory refreshes leave the current screen unchanged and only reload the
                // data in the territories view model.
                TerritoriesViewModel.RefreshTerritories();
            }
            else if (e.PropertyName == nameof(ImportExportViewModel.RefreshTerritoryAddresses))
            {
                TerritoriesViewModel.RefreshTerritoryAddresses();
            }
        }

        /// <summary>
        /// Reads the current selections from the local public talks view model and defaults any
        /// missing one to an empty string or 0. It then dispatches to the sharing view model
        /// according to which property was raised. For example, a new request with no outline
        /// selected is sent with talk number 0.
        /// </summary>
        private void PublicTalksLocalOpenPublicSpeakerSharingRequestEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PublicTalksLocalViewModel.ProcessOutgoingNewRequest)
                || e.PropertyName == nameof(PublicTalksLocalViewModel.ProcessOutgoingOpenRequest))
            {
                // These defaults are what is passed on when the matching selection is null.
                string strCircuitCongregationID = "";
                string strPublicSpeakerID = "";
                int intTalkNumber = 0;
                int intPublicSpeakerRequestID = 0;

                if (PublicTalksLocalViewModel.SelectedPublicSpeakerCongregation != null)
                {
                    strCircuitCongregationID = PublicTalksLocalViewModel.SelectedPublicSpeakerCongregation.ID;
                }

                if (PublicTalksLocalViewModel.SelectedPublicSpeaker != null)
                {
                    strPublicSpeakerID = PublicTalksLocalViewModel.SelectedPublicSpeaker.ID;
                }

                if (PublicTalksLocalViewModel.SelectedOutline != null)
                {
                    intTalkNumber = PublicTalksLocalViewModel.SelectedOutline.Number;
                }

                if (PublicTalksLocalViewModel.SelectedPublicSpeakerRequest != null)
                {
                    intPublicSpeakerRequestID = PublicTalksLocalViewModel.SelectedPublicSpeakerRequest.ID;
                }

                // A new request sends congregation, date, speaker and talk number. An open request
                // sends only the request ID, so the other values gathered above are not used on
                // that path.
                if (e.PropertyName == nameof(PublicTalksLocalViewModel.ProcessOutgoingNewRequest))
                {
                    // SelectedPublicSpeakerRequestDate is passed as it is, without the null check
                    // that the other selections get.
                    PublicSpeakerSharingViewModel.ProcessOutgoingNewRequest(strCircuitCongregationID, PublicTalksLocalViewModel.SelectedPublicSpeakerRequestDate, strPublicSpeakerID, intTalkNumber);
                }
                else if (e.PropertyName == nameof(PublicTalksLocalViewModel.ProcessOutgoingOpenRequest))
                {
                    PublicSpeakerSharingViewModel.ProcessOutgoingOpenRequest(intPublicSpeakerRequestID);
                }
            }
        }

        /// <summary>
        /// Handles only ProcessIncomingOpenRequest and passes the selected request's ID, or 0 when
        /// no request is selected.
        /// </summary>
        private void PublicTalksAwayOpenPublicSpeakerSharingRequestEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PublicTalksAwayViewModel.ProcessIncomingOpenRequest))
            {
                int intPublicSpeakerRequestID = 0;

                if (PublicTalksAwayViewModel.SelectedPublicSpeakerRequest != null)
                {
                    intPublicSpeakerRequestID = PublicTalksAwayViewModel.SelectedPublicSpeakerRequest.ID;
                }

                PublicSpeakerSharingViewModel.ProcessOpenIncomingRequest(intPublicSpeakerRequestID);
            }
        }

        #endregion

        #region Tools

        /// <summary>
        /// Appends the view and then trims the list, so once it fills it holds at most the five
        /// most recent entries. navigationIndex is raised to 4, the last position of a full
        /// five-entry list, when it is below 4. It is never lowered here.
        /// </summary>
        private void UpdateNavigationHistory(AllViews view)
        {
            NavigationHistory.Add(view);

            if (navigationIndex < 4)
            {
                navigationIndex = 4;
            }

            // Checking for exactly six works as long as entries are only added here: each call
            // adds one and removes the oldest at six. For example, a full list of five grows to
            // six and drops back to five.
            if (NavigationHistory.Count == 6)
            {
                NavigationHistory.RemoveAt(0);
            }
        }

        // Quick Step Functions
        private void SetQuickStepWeeks()
        {
            // Clearing first means that a null month, or a month with no matching schedules,
            // leaves an empty list.
            QuickStepWeeks.Clear();

            if (QuickStepSelectedMonth != null)
            {
                // Matches schedules by comparing yyyyMM strings, so any day in the same calendar
                // month and year as the selected month counts. Only schedules whose
                // LanguageGroupID equals -2 are taken. The result is ordered by date so the weeks
                // appear in order.
                foreach (CLMSchedule item in NWSDataObject.CLMSchedulesList
                                .Where(x => x.Date.ToString("yyyyMM") == QuickStepSelectedMonth.Date.ToString("yyyyMM") && x.LanguageGroupID == -2)
                                .OrderBy(x => x.Date))
                {
                    // Each week starts out selected, and its display text uses the user's
                    // DateFormat setting.
                    QuickStepWeeks.Add(new Week() { Date = item.Date, DisplayDate = item.Date.ToString(NWSDataObject.Settings.DateFormat), IsSelected = true });
                }
            }

            // Raised explicitly so bindings refresh after the in-place Clear and Add calls,
            // because the property itself is never replaced.
            RaisePropertyChanged(nameof(QuickStepWeeks));
        }

        #endregion

        #region Commands

        /// <summary>
        /// Clears only the updates folder through FileWriter, passing false. The temp folder
        /// clearing below passes true instead.
        /// </summary>
        private void SetInitialCSS()
        {
            FileWriter.ClearUpdatesFolder(false);
        }

        private void SetInitialFileClearing()
        {
            // Clears the attachments folder, passing the same false argument as the updates folder
            // clearing.
            FileWriter.ClearAttachmentsFolder(false);
        }

        private void SetInitialTempClearing()
        {
            // The temp folder is the only clearing call here that passes true.
            FileWriter.ClearTempFolder(true);
        }

        /// <summary>
        /// Awaits the connection and initial sync of connected circuits. A caller has to await this
        /// task to know when it finishes or to see any exception it raises.
        /// </summary>
        private async Task SetInitialMyConnectedCircuits()
        {
            await PublicSpeakerSharingViewModel.ConnectAndInitialSyncMyConnectedCircuits();
        }

        private void SetAutomaticDataMaintenance()
        {
            // Runs automatic maintenance against the same shared data object that every child view
            // model received.
            AutomaticDataMaintenance.PerformAutomaticDataMaintenance(NWSDataObject);
        }

        private void CheckForNewUpdates()
        {
            // Starts the update check. UpdateConnectorChanged above switches to the updates screen
            // if ProgramUpdateAvailableTrigger later becomes true.
            UpdateConnector.CheckForUpdatesExecute();
        }

        private void ShowErrorsDuringStartupDialog()
        {
            // Shows the message as a modal dialog and blocks until the user closes it. The message
            // includes the error-log folder from ProgramConstants so the user can find the logs.
            new CustomErrorSmallView("Warning: There were non-critical errors while loading NWS Desktop."
                                        + Environment.NewLine
                                        + Environment.NewLine + "If you often see this message, please check your Error Logs and Contact Us for assistance."
                                        + Environment.NewLine
                                        + Environment.NewLine + "Error Logs are located in: " + ProgramConstants.ERROR_LOGS_FOLDER, "")
            {
                // Making the main window the owner keeps the dialog tied to it, and this view
                // model is set as the dialog's data context.
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        #region Property Commands
        private void PerformAutomaticBackup()
        {
            // Writes the automatic backup through FileWriter, passing false.
            FileWriter.WriteAutomaticBackup(false);
        }

        #endregion
        #endregion
    }
}
