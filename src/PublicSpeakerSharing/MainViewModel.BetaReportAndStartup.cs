/*
 * Supplies the main view model's beta-feedback commands and two startup steps: building every page
 * view model and choosing the first page to show. The attachment commands edit EmailAttachments,
 * which the attachments dialog and the report sender share because each dialog gets this view
 * model as its DataContext. Sending passes a new list built from those attachments, the two report
 * texts and the SMTP settings to the emailer. CreateViewModels builds the page view models one at
 * a time, stores a resolved progress label in LoadingErrorOperation before each one, and attaches
 * change handlers to several of them. DetermineStartupView then reads the settings and the loaded
 * congregation to set SelectedViewModel or call a show method; it reads WelcomeViewModel and
 * GettingStartedViewModel, which CreateViewModels assigns.
 */
using System.Linq;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing {
    internal sealed partial class MainViewModel : MicroMvvm.ObservableObject {
        #region Commands
        
        /// <summary>
        /// Opens the Beta submission view attachments.
        /// </summary>
        public System.Windows.Input.ICommand OpenBetaAttachments => new MicroMvvm.RelayCommand(ShowBetaAttachments);
        
        /// <summary>
        /// Open the beta submission email attachment.
        /// </summary>
        private void ShowBetaAttachments() {
            // The dialog's DataContext is this view model, so its bindings and commands act
            // directly on this object's attachment list and selection. Owner keeps the window
            // above the main window.
            var attachmentsWindow = new InfoWindow() { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
            
            // ShowDialog blocks until the window closes, so the notification below fires only
            // after the user has finished editing attachments.
            attachmentsWindow.ShowDialog();
            
            // Raises change notification for a property whose name is resolved at run time, so
            // bindings on the main view re-read a value the dialog may have changed.
            base.RaisePropertyChanged(StringResolver.GetString(-280659610));
        }

        /// <summary>
        /// Add an attachment.
        /// </summary>
        public System.Windows.Input.ICommand AddEmailAttachmentFromFile => new MicroMvvm.RelayCommand(() => {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // ShowDialog returns a nullable bool, and GetValueOrDefault turns a cancel or a null
            // result into false, so nothing is added unless the user confirmed a file. The
            // empty-name and File.Exists checks skip a blank path or a file that no longer exists.
            if (openFileDialog.ShowDialog().GetValueOrDefault() && openFileDialog.FileName != string.Empty && System.IO.File.Exists(openFileDialog.FileName)) {
                // Name holds only the file name, while FilePath keeps the full path for sending:
                // for C:\Docs\log.txt, Name is log.txt. Nothing checks for duplicates, so picking
                // the same file twice adds two entries.
                EmailAttachments.Add(new ExportItem { Name = System.IO.Path.GetFileName(openFileDialog.FileName), FilePath = openFileDialog.FileName });
            }
        }, () => EmailAttachments.Count <= 5);

        /// <summary>
        /// Remove an email attachment.
        /// </summary>
        public System.Windows.Input.ICommand RemoveEmailAttachment => new MicroMvvm.RelayCommand(RemoveSelectedEmailAttachment, CanRemoveEmailAttachment);

        /// <summary>
        /// Remove email attachment can execute function.
        /// </summary>
        private bool CanRemoveEmailAttachment() {
            // Because this returns false without a selection, the Remove command is disabled until
            // the user selects an attachment.
            return SelectedEmailAttachment != null;
        }

        /// <summary>
        /// Remove email attachment execute.
        /// </summary>
        private void RemoveSelectedEmailAttachment() {
            // Removing an item that is no longer in the list leaves the list unchanged, so a stale
            // selection does not alter the other attachments.
            EmailAttachments.Remove(SelectedEmailAttachment);
        }

        /// <summary>
        /// Open the send beta report view.
        /// </summary>
        public System.Windows.Input.ICommand OpenSendBetaReportView => new MicroMvvm.RelayCommand(ShowBetaReportView);

        /// <summary>
        /// Open the send beta report view execute.
        /// </summary>
        private void ShowBetaReportView() {
            // As with the attachments dialog, this view model is the DataContext, so the report
            // dialog's bindings and commands resolve against the object that holds the report
            // texts and attachments.
            var reportWindow = new ConfirmDialog7() { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
            
            // Modal: control returns here only after the report dialog closes.
            reportWindow.ShowDialog();
        }

        /// <summary>
        /// Send beta report.
        /// </summary>
        public System.Windows.Input.ICommand SendBetaReport => new MicroMvvm.RelayCommand(SendBetaReportNow, () => !string.IsNullOrWhiteSpace(BetaProblemsFoundText) || !string.IsNullOrWhiteSpace(BetaCommentsText));

        /// <summary>
        /// Send beta report execute.
        /// </summary>
        private void SendBetaReportNow() {
            // The major version is recorded before the address check. A send attempt with an
            // invalid configured address therefore still marks this version as reported, and no
            // email or dialog follows.
            NWSDataObject.Settings.LastBetaReportSent = ProgramConstants.MAJOR_VERSION;
            
            // Only a valid stored user address leads to sending. With an empty or invalid address
            // the method ends without any message to the user.
            if (NWS_Desktop.Helpers.HelperMethods.IsValidEmailAddress(NWSDataObject.Settings.Email))
            {
                // ToList gives the emailer its own list, so later edits to EmailAttachments do not
                // change what this call received. The user's first name and address, and the SMTP
                // server, credentials and port, all come from the settings.
                NWS_Desktop.DataConnection.SMTPEmailer.SendBetaReportEmail(NWSDataObject.Settings.SMTPServer, NWSDataObject.Settings.SMTPUsername, NWSDataObject.Settings.SMTPPassword, NWSDataObject.Settings.SMTPPort, NWSDataObject.Settings.FirstName, NWSDataObject.Settings.Email, BetaProblemsFoundText, BetaCommentsText, EmailAttachments.ToList());
                
                // Dispatcher.Invoke runs the dialog on the UI thread and waits for it to finish.
                // This works whether this method is running on the UI thread or on another thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() => {
                    // The message shown is the SentSuccessfully text from the program's UI
                    // strings, and this view model is again the dialog's DataContext.
                    var messageDialog = new MessageDialog2(NWSDataObject.ProgramUI.SentSuccessfully) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
                    
                    messageDialog.ShowDialog();
                });
            }
        }

        /// <summary>
        /// Briefly remind user later logic.
        /// </summary>
        public System.Windows.Input.ICommand FeedbackRemindLater => new MicroMvvm.RelayCommand(() => {
            NWSDataObject.Settings.FeedbackProvided = false; // Enable User Feedback Dialog to appear again.
            // The positive-feedback text is cleared as well, so the next time the feedback dialog
            // appears it starts empty.
            NWSDataObject.FeedbackPositiveText = string.Empty;
        });

        #endregion

        #region Events

        /// <summary>
        /// Loaded event logic.
        /// </summary>
        private void DetermineStartupView()
        {
            //
            // Determine what view to show first upon success of data loading.
            //

            if (string.IsNullOrWhiteSpace(NWSDataObject.Settings.FirstName) || string.IsNullOrWhiteSpace(NWSDataObject.Settings.Email))
            {
                // First name or email is not set.

                SelectedViewModel = WelcomeViewModel;
                // Syncing the versions here means that a later startup with an unchanged
                // ProgramVersion finds the two values equal and skips the what's-new branch. For
                // example, if both values are 4.0, the version check below evaluates to false.
                NWSDataObject.Settings.CurrentProgramVersion = NWSDataObject.Settings.ProgramVersion;

                // Returning early skips the congregation and version checks: a user without a name
                // or email sees the welcome page even if no congregation data exists.
                return;
            }

            // The null-conditional chain passes null to the validator instead of throwing when
            // Congregation is missing. Whatever the validator rejects leads to the getting-started
            // page.
            if (!NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
            {
                // Data file is not found, show the getting started screen.

                SelectedViewModel = GettingStartedViewModel;
                // Both the page view model and the main view selection are set, so the
                // congregation area opens on the getting-started page.
                SelectedMainView = MainViews.CongregationView;

                return;
            }

            // Both conditions must hold: the versions differ and PasswordValid is exactly true.
            // Otherwise control falls through to InitialView and the stored version stays behind,
            // so a later run with a valid password can still take this branch.
            if (NWSDataObject.Settings.CurrentProgramVersion != NWSDataObject.Settings.ProgramVersion && NWSDataObject.PasswordValid == true)
            {
                // Data file version is behind the program version, show the things new popup.

                NWSDataObject.Settings.CurrentProgramVersion = NWSDataObject.Settings.ProgramVersion;

                // Because the versions are synced just before this call, the what's-new popup is
                // shown once for each version change rather than on every start.
                ShowUpdates(false);

                // This return means the user's chosen InitialView is not applied on the start that
                // shows the updates.
                return;
            }

            // InitialView selects the first page: 2 opens the congregation view and 1 opens
            // schedule selection. Any other value, including 0, falls to the Me view.
            if (NWSDataObject.Settings.InitialView == 2)
            {
                ShowCongregationView(false);
            }
            else if (NWSDataObject.Settings.InitialView == 1)
            {
                ExecuteScheduleSelection(false);
            }
            else 
            {
                // The default branch covers every InitialView value other than 1 and 2.
                ShowMe(false);
            }
        }

        /// <summary>
        /// View model loaded logic.
        /// </summary>
        private void CreateViewModels() {

            // A resolved label is stored before each constructor runs. If a constructor throws,
            // LoadingErrorOperation still holds the label set just before it, which identifies the
            // step that failed. The final assignment clears the label once every step has
            // returned.
            LoadingErrorOperation = StringResolver.GetString(-280670454);
            
            
            //
            // User views.
            //

            // Welcome view.
            WelcomeViewModel = new PolicyAgreementViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280670365);
            
            // Getting started view.
            GettingStartedViewModel = new GettingStartedPageViewModel();

            LoadingErrorOperation = StringResolver.GetString(-280670399);
            
            // Congregation view.
            CongregationViewModel = new ProgramAwareViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280670555);
            
            // Congregation overview.
            CongregationOverviewViewModel = new ComparisonStatisticsViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280670591);
            
            // Congregation calendar.
            CongregationCalendarViewModel = new CalendarViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280670483);
            
            // Congregation information.
            CongregationInformationViewModel = new CongregationSettingsViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280670518);
            
            // Congregation sharing.
            CongregationSharingViewModel = new CongregationSharingViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280670665);
            
            // Congregation sharing overview.
            CongregationSharingOverviewViewModel = new SharingPermissionsViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280670696);
            
            // Congregation sharing shared persons.
            CongregationSharingSharedPersonsViewModel = new CongregationSharingSharedPersonsViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280670648);
            
            // Congregation sharing sharing logs.
            CongregationSharingSharingLogsViewModel = new SharingLogsViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671810);
            
            // Congregation sharing sharing problems.
            CongregationSharingSharingProblemsViewModel = new SharedDataViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671768);
            
            // Information board.
            InformationBoardViewModel = new CongregationBoardViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671800);
            
            // Congregation events.
            CongregationEventsViewModel = new CongregationEventViewModel(NWSDataObject);

            // The field service report view model built here is passed to two later constructors:
            // the publishers report model and the import/export model. Both must stay after this
            // step.
            LoadingErrorOperation = StringResolver.GetString(-280672040);
            
            // Congregation field service reports and Congregation reports
            CongregationFieldServiceReportViewModel = new FieldServiceReportViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280672242);

            // Congregation reports
            CongregationFieldServiceReportCongregationViewModel = new UnusedPlaceholder();

            LoadingErrorOperation = StringResolver.GetString(-280672192);

            // J.W.org
            CongregationFieldServiceReportJWorgViewModel = new UnusedPlaceholderTwo();

            // The next constructor receives CongregationFieldServiceReportViewModel as well as the
            // data object, so it works against the same report model instance created above.
            LoadingErrorOperation = StringResolver.GetString(-280671299);

            // Report publishers
            CongregationFieldServiceReportPublishersViewModel = new FieldServiceReportViewModel2(NWSDataObject, CongregationFieldServiceReportViewModel);

            LoadingErrorOperation = StringResolver.GetString(-280671958);
            
            // Groups and families.
            GroupsAndFamiliesViewModel = new BindableModel();

            LoadingErrorOperation = StringResolver.GetString(-280671979);
            
            // Field service groups.
            GroupsAndFamiliesFieldServiceGroupsViewModel = new FieldServiceGroupsTabItemViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671930);
            
            // Other groups
            GroupsAndFamiliesOtherGroupsViewModel = new OtherGroupViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280672086);

            // Families
            GroupsAndFamiliesFamiliesViewModel = new FamilyViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671243);

            // Circuits ,congregations, and speakers.
            CircuitsCongregationsAndSpeakersViewModel = new PublicSpeakerViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280672099);

            // Public talk sharing.
            PublicSpeakerSharingViewModel = new PublicSpeakerSharingViewModel2(NWSDataObject);
            // The sharing page and its view read the same screen under this name.
            PublicSpeakerSharingViewModel1 = PublicSpeakerSharingViewModel;

            LoadingErrorOperation = StringResolver.GetString(-280672007);

            // Meeting attendance.
            MeetingAttendanceViewModel = new MeetingAttendanceViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671663);

            // Literature.
            LiteratureViewModel = new LiteratureViewModel2(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660565);

            // Literature requests.
            LiteratureRequestsViewModel = new NWS_Desktop.ViewModels.CongregationViewModels.LiteratureRequestsViewModel();

            LoadingErrorOperation = StringResolver.GetString(-280660587);

            // Literature items shared.
            LiteratureItemsViewModel = new CalendarModule();

            LoadingErrorOperation = StringResolver.GetString(-280660502);

            // Congregation responsibilities.
            CongregationResponsibilitiesViewModel = new AssignmentsViewModel(NWSDataObject);

            // Import/export also receives the same field service report model. Its PropertyChanged
            // events are routed to importExportChangedHandler.
            LoadingErrorOperation = StringResolver.GetString(-280660514);

            // Import and export.
            ImportExportViewModel = new NWS_Desktop.ViewModels.CongregationViewModels.ImportExportViewModel(NWSDataObject, CongregationFieldServiceReportViewModel);
            
            // Handle the DataTypeConversion event from the ImportExportViewModel.
            ImportExportViewModel.PropertyChanged += importExportChangedHandler;

            LoadingErrorOperation = StringResolver.GetString(-280660686);
            
            // Data maintenance.
            DataMaintenanceViewModel = new DataMaintenanceViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660717);

            // Backup and restore.
            BackupRestoreViewModel = new BackupRestoreViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660618);


            //
            // Persons views.
            //

            // Persons.
            PersonsViewModel = new PersonEditorViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660657);
            
            // Persons information.
            PersonsInformationViewModel = new PlaceholderHelper2();

            LoadingErrorOperation = StringResolver.GetString(-280660823);
            
            // Persons emergency.
            PersonsEmergencyViewModel = new PlaceholderDialog();

            LoadingErrorOperation = StringResolver.GetString(-280660855);
            
            // Persons spiritual.
            PersonsSpiritualViewModel = new SpiritualInformationViewModel();

            LoadingErrorOperation = StringResolver.GetString(-280660759);
            
            // Persons assign.
            PersonsAssignViewModel = new PlaceholderType();

            LoadingErrorOperation = StringResolver.GetString(-280660788);
            
            // Persons publisher records.
            PersonsPublisherRecordViewModel = new PublisherRecordViewModel();

            // The schedule model is the first of four models wired to OnViewModelPropertyChanged;
            // the midweek, public talks local and CO visit models follow. That one handler
            // therefore receives property changes from all four.
            LoadingErrorOperation = StringResolver.GetString(-280660950);
            
            // Schedule.
            ScheduleViewModel = new MeetingScheduleViewModel(NWSDataObject);

            // The global language group is reset before the handler is attached, so the first
            // PropertyChanged from the schedule sees -2.
            GlobalLanguageGroupID = -2;
            // Add event listener to Schedule view model observable property changes.
            ScheduleViewModel.PropertyChanged += OnViewModelPropertyChanged;

            LoadingErrorOperation = StringResolver.GetString(-280660990);

            // Circuit overseer's talk weekends.
            CLMViewModel = new MidweekScheduleViewModel(NWSDataObject);
            
            // Add event listener to CLM view model observable property DelayPrint.
            CLMViewModel.PropertyChanged += OnViewModelPropertyChanged;

            LoadingErrorOperation = StringResolver.GetString(-280660961);
            
            // Local needs.
            LocalNeedsViewModel = new LocalNeedsViewModel2(NWSDataObject);

            // The public talks local model gets two handlers. On each PropertyChanged both run, in
            // the order they were added: OnViewModelPropertyChanged first, then
            // publicTalksLocalChangedHandler.
            LoadingErrorOperation = StringResolver.GetString(-280660879);
            
            // Public talks local.
            PublicTalksLocalViewModel = new PublicTalkScheduleViewModel(NWSDataObject);
            
            // Add event listener to Public talks observable property (HasChanges).
            PublicTalksLocalViewModel.PropertyChanged += OnViewModelPropertyChanged;
            
            // Add event listener to Public talks local observable collection changes.
            PublicTalksLocalViewModel.PropertyChanged += publicTalksLocalChangedHandler;

            // The away talks model has only its own handler and is not connected to the shared
            // OnViewModelPropertyChanged.
            LoadingErrorOperation = StringResolver.GetString(-280660911);
            
            // Public talks away.
            PublicTalksAwayViewModel = new AwayPublicSpeakersViewModel(NWSDataObject);

            // Add event listener to Public talks observable collection changes.
            PublicTalksAwayViewModel.PropertyChanged += publicTalksAwayChangedHandler;

            LoadingErrorOperation = StringResolver.GetString(-280660042);
            
            // Public talks combined.
            PublicTalksCombinedViewModel = new CombinedTalksViewModel();

            LoadingErrorOperation = StringResolver.GetString(-280660077);
            
            // Duties schedule.
            DutiesScheduleViewModel = new DashboardShiftManagerViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280659983);
            
            // Cleaning schedule.
            CleaningScheduleViewModel = new CleaningScheduleViewModel2(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660015);
            
            // Maintenance schedule.
            MaintenanceViewModel = new MaintenanceScheduleViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660182);
            
            // Garden care schedule.
            GardenCareViewModel = new GardenCareScheduleViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660212);
            
            // Field service schedule.
            FieldServiceScheduleViewModel = new FieldServiceScheduleViewModel2(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660120);
            
            // Public witnessing.
            PublicWitnessingViewModel = new PublicWitnessingScheduleViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660152);
            
            // Public witnessing schedule.
            PublicWitnessingScheduleViewModel = new CalendarSupport();

            LoadingErrorOperation = StringResolver.GetString(-280660304);
            
            // Public witnessing carts.
            PublicWitnessingCartsViewModel = new PlaceholderHelper3();

            // The CO visit schedule model is the last of the four models wired to the shared
            // OnViewModelPropertyChanged handler.
            LoadingErrorOperation = StringResolver.GetString(-280660321);
            
            // CO's visit schedule.
            COVisitScheduleViewModel = new COVisitScheduleViewModel(NWSDataObject);
            
            // Add event listener to CO Schedule view model observable property DelayPrint.
            COVisitScheduleViewModel.PropertyChanged += OnViewModelPropertyChanged;

            LoadingErrorOperation = StringResolver.GetString(-280660228);
            
            // Memorial Invitation schedule.
            MemorialScheduleViewModel = new MemorialArrangementsViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660260);
            
            // Custom schedules.
            CustomSchedulesViewModel = new ScheduleViewModel(NWSDataObject);

            // The territories model receives this main view model itself. The territory models
            // assigned after it do not exist yet in this pass when its constructor runs, so the
            // constructor cannot use them.
            LoadingErrorOperation = StringResolver.GetString(-280671451);
            
            //
            // Territories views.
            //

            // Territories.
            TerritoriesViewModel = new TerritoryAssignmentViewModel(NWSDataObject, this);

            LoadingErrorOperation = StringResolver.GetString(-280671426);
            
            // Territory list.
            TerritoriesListViewModel = new OtherGroupDialogViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671457);
            
            // Territory list and map.
            TerritoriesListAndMapViewModel = new ProgramDataViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671366);
            
            // Territory master map.
            TerritoriesMasterMapViewModel = new TerritoryMasterMapViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671578);
            
            // Territory campaigns.
            TerritoriesCampaignsViewModel = new TerritoryCampaignViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671614);
            
            // Territory settings.
            TerritoriesSettingsViewModel = new TerritorySettingsViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280671505);
            
            // Territory map controls.
            TerritoryThinkGeoMapViewModel = new EmptyMarker();

            LoadingErrorOperation = StringResolver.GetString(-280671541);
            
            // Territory information.
            TerritoryInformationViewModel = new NWS_Desktop.ViewModels.TerritoriesViewModels.TerritoryInformationViewModel();

            LoadingErrorOperation = StringResolver.GetString(-280671689);
            
            // Territory assignments.
            TerritoryAssignmentsViewModel = new EmptyHolder();

            LoadingErrorOperation = StringResolver.GetString(-280671725);
            
            // Territory addresses.
            TerritoryAddressesViewModel = new EmptyHelper();

            LoadingErrorOperation = StringResolver.GetString(-280671619);
            
            // Territory map.
            TerritoryMapViewModel = new NWS_Desktop.ViewModels.TerritoriesViewModels.TerritoryMapViewModel();

            LoadingErrorOperation = StringResolver.GetString(-280660419);

            //
            // Printing views
            //

            // Printing types.
            PrintingViewModel = new ServiceChartsViewModel(NWSDataObject);

            // The save-and-print model's PropertyChanged goes to saveAndPrintChangedHandler, so
            // changes it raises reach this view model.
            LoadingErrorOperation = StringResolver.GetString(-280660459);
            
            // Save and print.
            SaveAndPrintViewModel = new ReportViewModel(NWSDataObject);

            // Add event listener to save and print observable property (IsSaveAndPrintEligible).
            SaveAndPrintViewModel.PropertyChanged += saveAndPrintChangedHandler;

            LoadingErrorOperation = StringResolver.GetString(-280660375);
            
            // Email provider.
            EmailViewModel = new EmailViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660412);


            //
            // App views
            //

            // Application.
            AppViewModel = new CongregationAppViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280660399);
            
            // Data for syncing.
            AppSendDataViewModel = new AppDataSendViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661590);
            
            // Data for syncing.
            AppReceiveDataViewModel = new ImportSummaryViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661534);

            // Application devices.
            AppDevicesViewModel = new DeviceManagerViewModel(NWSDataObject);

            // The persons model takes AppDevicesViewModel and AppViewModel, both created above.
            // Moving this step earlier would pass properties that this pass has not yet assigned.
            LoadingErrorOperation = StringResolver.GetString(-280661624);

            // Application persons.
            AppPersonsViewModel = new PersonAuthenticationViewModel(NWSDataObject, AppDevicesViewModel, AppViewModel);

            LoadingErrorOperation = StringResolver.GetString(-280661564);
            
            // Application settings.
            AppSettingsViewModel = new AppFeaturesViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661543);
            
            // Application logs.
            AppLogsViewModel = new AppLogViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661864);

            // Me view.
            MeViewModel = new AssignmentViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661998);
            
            // Me view alerts.
            MeViewAlertsViewModel = new NWS_Desktop.ViewModels.MeViewModels.MeViewAlertsViewModel();

            LoadingErrorOperation = StringResolver.GetString(-280661782);
            
            // Tasks view.
            TasksViewModel = new PlaceholderViewModel2();

            LoadingErrorOperation = StringResolver.GetString(-280661823);
            
            // User values tasks.
            TasksUserViewModel = new TaskViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661800);
            
            // Automatic tasks.
            TasksAutomaticViewModel = new AutomaticTaskViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661954);
            
            // Registration view.
            RegistrationViewModel = new LicensePurchaseViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661898);

            // Settings view.
            SettingsViewModel = new ProgramSettingsViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661938);
            
            // Updates view.
            UpdatesViewModel = new UpdateViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661706);
            
            // Help logs view.
            HelpLogsViewModel = new HelpLogViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661746);
            
            // Help view.
            HelpViewModel = new ExpandableMenuViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661734);

            // Help request personal view.
            HelpRequestPersonalViewModel = new HelpRequestViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661689);

            // Help offer personal view.
            HelpOfferPersonalViewModel = new HelpOfferViewModel(NWSDataObject);

            LoadingErrorOperation = StringResolver.GetString(-280661850);

            // Help videos view.
            HelpVideosViewModel = new ReportHost();

            LoadingErrorOperation = StringResolver.GetString(-280661832);
            
            // Help testimonials view.
            HelpTestimonialsViewModel = new LoadingViewModel();

            // Clearing the label marks the end of construction: after this, an empty
            // LoadingErrorOperation means every constructor above returned.
            LoadingErrorOperation = string.Empty;
        }
        #endregion
    }
}
