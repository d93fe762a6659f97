/*
 * Navigation commands for the main window's schedule, territory and app areas. Each public
 * ICommand property builds a new RelayCommand every time it is read, pairing an Execute method
 * with an optional CanExecute guard. A typical Execute sets MainHeading from the ProgramUI text
 * and usually records the move with UpdateNavigationHistory. It then prepares the target view
 * model and switches the shared selection state: SelectedViewModel with SelectedMainView, or the
 * territory view and sub-view selections. The territory list commands re-run the matching sub-view
 * Execute methods so that SelectedTerritorySubViewModel agrees with the remembered
 * SelectedTerritorySubView value.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.AppViews;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels
{
    internal partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Because the getter returns a new RelayCommand on every read, each binding evaluation
        /// gets its own instance; the bool? command parameter is passed to both the Execute and the
        /// CanExecute method.
        /// </summary>
        public ICommand SelectFieldServiceScheduleView
        {
            get { return new RelayCommand<bool?>(SelectFieldServiceScheduleViewExecute, CanSelectFieldServiceScheduleViewExecute); }
        }
        /// <summary>
        /// Enabled only while some view is shown that is neither the welcome nor the
        /// getting-started view model, and the congregation ID passes
        /// HelperMethods.IsCongregationIDValid; the null-conditional chain hands that check null
        /// when the data object or congregation is missing. The parameter plays no part in the
        /// result, and the same test is repeated in the other schedule guards and the territories
        /// guard.
        /// </summary>
        private bool CanSelectFieldServiceScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectFieldServiceScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.FieldServiceSchedule;

            // The test is "!= true", so false and null both record the visit; only an explicit
            // true skips UpdateNavigationHistory, which keeps a caller that passes true from
            // adding a history entry.
            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.ScheduleFieldServiceView);
            }

            SelectedViewModel = FieldServiceScheduleViewModel;
            SelectedMainView = MainViews.ScheduleView;
        }

        public ICommand SelectPublicWitnessingView
        {
            get { return new RelayCommand<bool?>(SelectPublicWitnessingViewExecute, CanSelectPublicWitnessingViewExecute); }
        }
        private bool CanSelectPublicWitnessingViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectPublicWitnessingViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.PublicWitnessing;

            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.SchedulePublicWitnessingView);
            }

            // Restores the last chosen public witnessing sub-view: only the Schedule value picks
            // the schedule view model, and any other value of SelectedPublicWitnessingView falls
            // through to the carts view model.
            if (SelectedPublicWitnessingView == PublicWitnessingViews.Schedule)
            {
                SelectedPublicWitnessingViewModel = PublicWitnessingScheduleViewModel;
            }
            else
            {
                SelectedPublicWitnessingViewModel = PublicWitnessingCartsViewModel;
            }


            SelectedViewModel = PublicWitnessingViewModel;
            SelectedMainView = MainViews.ScheduleView;
        }

        /// <summary>
        /// Parameterless command that only swaps the inner public witnessing view; MainHeading,
        /// SelectedViewModel and navigation history are left as they are.
        /// </summary>
        public ICommand SelectPublicWitnessingScheduleView
        {
            get { return new RelayCommand(SelectPublicWitnessingScheduleViewExecute, CanSelectPublicWitnessingScheduleViewExecute); }
        }
        private bool CanSelectPublicWitnessingScheduleViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectPublicWitnessingScheduleViewExecute()
        {
            // Setting the enum alongside the view model is what lets
            // SelectPublicWitnessingViewExecute restore this choice the next time the public
            // witnessing area is opened.
            SelectedPublicWitnessingViewModel = PublicWitnessingScheduleViewModel;
            SelectedPublicWitnessingView = PublicWitnessingViews.Schedule;
        }

        public ICommand SelectPublicWitnessingCartsView
        {
            get { return new RelayCommand(SelectPublicWitnessingCartsViewExecute, CanSelectPublicWitnessingCartsViewExecute); }
        }
        private bool CanSelectPublicWitnessingCartsViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectPublicWitnessingCartsViewExecute()
        {
            SelectedPublicWitnessingViewModel = PublicWitnessingCartsViewModel;
            // Same pairing as the schedule sub-view, so the carts choice is also remembered
            // through SelectedPublicWitnessingView.
            SelectedPublicWitnessingView = PublicWitnessingViews.Carts;
        }

        public ICommand SelectDutiesScheduleView
        {
            get { return new RelayCommand<bool?>(SelectDutiesScheduleViewExecute, CanSelectDutiesScheduleViewExecute); }
        }
        private bool CanSelectDutiesScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectDutiesScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Duties;

            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.ScheduleDutiesView);
            }

            // The duties schedule is rebuilt and its default schedule index set on every visit,
            // before the view model is made current, so the view opens on freshly set data rather
            // than what it held last time.
            DutiesScheduleViewModel.SetDutiesSchedule();
            DutiesScheduleViewModel.SetDefaultDutyScheduleIndex();

            SelectedViewModel = DutiesScheduleViewModel;
            SelectedMainView = MainViews.ScheduleView;
        }

        public ICommand SelectCleaningScheduleView
        {
            get { return new RelayCommand<bool?>(SelectCleaningScheduleViewExecute, CanSelectCleaningScheduleViewExecute); }
        }
        private bool CanSelectCleaningScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectCleaningScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Cleaning;

            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.ScheduleCleaningView);
            }

            // The cleaning schedule is refreshed on every entry, before the view model is shown.
            CleaningScheduleViewModel.SetCleaningSchedule();

            SelectedViewModel = CleaningScheduleViewModel;
            SelectedMainView = MainViews.ScheduleView;
        }

        public ICommand SelectMaintenanceScheduleView
        {
            get { return new RelayCommand<bool?>(SelectMaintenanceScheduleViewExecute, CanSelectMaintenanceScheduleViewExecute); }
        }
        private bool CanSelectMaintenanceScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectMaintenanceScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Maintenance;

            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.ScheduleMaintenanceView);
            }

            // When there is more than one maintenance category and index 0 is selected, the
            // selection moves to index 1. For example, with 3 categories and index 0 it becomes 1,
            // while index 2 is kept; with 0 or 1 categories the index is never changed.
            if (NWSDataObject.MaintenanceTaskCategoriesList.Count > 1 && MaintenanceViewModel.SelectedMaintenanceTaskCategoryIndex == 0)
            {
                MaintenanceViewModel.SelectedMaintenanceTaskCategoryIndex = 1;
            }


            SelectedViewModel = MaintenanceViewModel;
            SelectedMainView = MainViews.ScheduleView;
        }

        public ICommand SelectGardenCareScheduleView
        {
            get { return new RelayCommand<bool?>(SelectGardenCareScheduleViewExecute, CanSelectGardenCareScheduleViewExecute); }
        }
        private bool CanSelectGardenCareScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectGardenCareScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.GardenCare;

            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.ScheduleGardenView);
            }

            // The garden care schedule is reset on each visit before the view becomes current.
            GardenCareViewModel.SetGardenCareSchedule();

            SelectedViewModel = GardenCareViewModel;
            SelectedMainView = MainViews.ScheduleView;
        }

        public ICommand SelectCOVisitScheduleView
        {
            get { return new RelayCommand<bool?>(SelectCOVisitScheduleViewExecute, CanSelectCOVisitScheduleViewExecute); }
        }
        private bool CanSelectCOVisitScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectCOVisitScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.CircuitOverseerVisit;

            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.ScheduleCOView);
            }

            // The CO event is set up on each visit before the view becomes current.
            COVisitScheduleViewModel.SetCOEvent();

            SelectedViewModel = COVisitScheduleViewModel;
            SelectedMainView = MainViews.ScheduleView;
        }

        public ICommand SelectMemorialScheduleView
        {
            get { return new RelayCommand<bool?>(SelectMemorialScheduleViewExecute, CanSelectMemorialScheduleViewExecute); }
        }
        private bool CanSelectMemorialScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectMemorialScheduleViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Memorial;

            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.ScheduleMemorialScheduleView);
            }

            SelectedViewModel = MemorialScheduleViewModel;
            SelectedMainView = MainViews.ScheduleView;
        }

        public ICommand SelectCustomSchedulesView
        {
            get { return new RelayCommand<bool?>(SelectCustomSchedulesViewExecute, CanSelectCustomSchedulesViewExecute); }
        }
        private bool CanSelectCustomSchedulesViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        private void SelectCustomSchedulesViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.CustomSchedules;

            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.ScheduleCustomSchedulesView);
            }

            SelectedViewModel = CustomSchedulesViewModel;
            SelectedMainView = MainViews.ScheduleView;
        }

        public ICommand SelectTerritoriesView
        {
            get { return new RelayCommand<bool?>(SelectTerritoriesViewExecute, CanSelectTerritoriesViewExecute); }
        }
        private bool CanSelectTerritoriesViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }
        /// <summary>
        /// Unlike the schedule commands, this Execute never calls UpdateNavigationHistory, and its
        /// parameter is not used anywhere in the method.
        /// </summary>
        private void SelectTerritoriesViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Territories;

            SelectedViewModel = TerritoriesViewModel;
            SelectedMainView = MainViews.TerritoriesView;

            // When automatic refresh is enabled, the dashboard is rebuilt on a thread-pool task.
            // The returned task is discarded, so the view switch finishes without waiting for the
            // rebuild to complete.
            if (NWSDataObject.Settings.AutomaticallyRefreshTerritoryDashboard)
            {
                _ = Task.Run(() =>
                {
                    TerritoriesViewModel.ProcessCreateTerritoryDashboard();
                });
            }
        }

        public ICommand SelectTerritoriesListView
        {
            // No CanExecute predicate is supplied to this command or to the other territory
            // sub-commands, unlike the schedule and app commands.
            get { return new RelayCommand(SelectTerritoriesListViewExecute); }
        }
        private void SelectTerritoriesListViewExecute()
        {
            MainHeading = NWSDataObject.ProgramUI.TerritoriesList;

            // The territory main views take no navigation-button parameter, so every call records
            // history.
            UpdateNavigationHistory(AllViews.TerritoriesListView);

            SelectedViewModel = TerritoriesListViewModel;
            SelectedTerritoriesView = TerritoriesMainViews.TerritoriesList;

            // Re-applies the remembered territory sub-view by calling its Execute method directly,
            // which sets SelectedTerritorySubViewModel to match the enum; if the enum holds none
            // of these four values, the sub view model is left as it was.
            if (SelectedTerritorySubView == TerritorySubViews.TerritoryInformation)
            {
                SelectTerritoryInformationViewExecute();
            }
            else if (SelectedTerritorySubView == TerritorySubViews.TerritoryAddresses)
            {
                SelectTerritoryAddressesViewExecute();
            }
            else if (SelectedTerritorySubView == TerritorySubViews.TerritoryAssignmentRecords)
            {
                SelectTerritoryAssignmentsViewExecute();
            }
            else if (SelectedTerritorySubView == TerritorySubViews.TerritoryMap)
            {
                SelectTerritoryMapViewExecute();
            }

            // Here the filtered list is rebuilt on a background task that is not awaited, whereas
            // the list-and-map command runs the same call synchronously on the calling thread.
            _ = Task.Run(() =>
            {
                TerritoriesViewModel.SetTerritoriesListFiltered();
            });
        }

        public ICommand SelectTerritoriesListAndMapView
        {
            get { return new RelayCommand(SelectTerritoriesListAndMapViewExecute); }
        }
        private void SelectTerritoriesListAndMapViewExecute()
        {
            MainHeading = NWSDataObject.ProgramUI.TerritoriesListAndMap;

            // Map loading is started before the column widths are checked and before the view
            // switch.
            TerritoriesViewModel.StartMapLoading(3);

            // Each column is capped at half of the last window width minus 100 (44 + 10 + 46),
            // using integer division. For example, a width of 1300 gives (1300 - 100) / 2 = 600,
            // so a stored left width of 750 becomes "600" and a right width of 700 becomes "580".
            int maximumWidth = (NWSDataObject.Settings.LastWindowWidth - 44 - 10 - 46) / 2;

            // The widths are stored as strings and read with int.Parse, which throws
            // FormatException for text that is not a whole number.
            if (int.Parse(NWSDataObject.Settings.TerritoriesLeftColumnWidth) > maximumWidth)
            {
                NWSDataObject.Settings.TerritoriesLeftColumnWidth = maximumWidth.ToString();
            }
            if (int.Parse(NWSDataObject.Settings.TerritoriesRightColumnWidth) > maximumWidth)
            {
                // The right column is reset to 20 below the cap, whereas the left column is reset
                // to exactly the cap.
                NWSDataObject.Settings.TerritoriesRightColumnWidth = (maximumWidth - 20).ToString();
            }

            UpdateNavigationHistory(AllViews.TerritoriesListAndMapView);

            SelectedViewModel = TerritoriesListAndMapViewModel;
            SelectedTerritoriesView = TerritoriesMainViews.TerritoriesListAndMap;

            if (SelectedTerritorySubView == TerritorySubViews.TerritoryInformation)
            {
                SelectTerritoryInformationViewExecute();
            }
            else if (SelectedTerritorySubView == TerritorySubViews.TerritoryAddresses)
            {
                SelectTerritoryAddressesViewExecute();
            }
            else if (SelectedTerritorySubView == TerritorySubViews.TerritoryAssignmentRecords)
            {
                SelectTerritoryAssignmentsViewExecute();
            }
            else if (SelectedTerritorySubView == TerritorySubViews.TerritoryMap)
            {
                SelectTerritoryMapViewExecute();
            }

            // Runs synchronously, so the filtered list is updated before this command returns.
            TerritoriesViewModel.SetTerritoriesListFiltered();
        }

        public ICommand SelectTerritoriesMasterMapView
        {
            get { return new RelayCommand(SelectTerritoriesMasterMapViewExecute); }
        }
        private void SelectTerritoriesMasterMapViewExecute()
        {
            // Map loading is started before the heading, history and view selection are updated.
            TerritoriesMasterMapViewModel.StartMapLoading(3);

            MainHeading = NWSDataObject.ProgramUI.MasterTerritoryMap;

            UpdateNavigationHistory(AllViews.TerritoriesMasterMapView);

            SelectedViewModel = TerritoriesMasterMapViewModel;
            SelectedTerritoriesView = TerritoriesMainViews.TerritoriesMasterMap;
        }

        public ICommand SelectTerritoriesCampaignsView
        {
            get { return new RelayCommand(SelectTerritoriesCampaignsViewExecute); }
        }
        private void SelectTerritoriesCampaignsViewExecute()
        {
            MainHeading = NWSDataObject.ProgramUI.Campaigns;

            UpdateNavigationHistory(AllViews.TerritoriesCampaignsView);

            // Clears the selected campaign, so the campaigns view opens with no campaign chosen on
            // every visit.
            TerritoriesCampaignsViewModel.SelectedTerritoryCampaign = null;

            SelectedViewModel = TerritoriesCampaignsViewModel;
            SelectedTerritoriesView = TerritoriesMainViews.TerritoriesCampaigns;
        }

        public ICommand SelectTerritoriesSettingsView
        {
            get { return new RelayCommand(SelectTerritoriesSettingsViewExecute); }
        }
        private void SelectTerritoriesSettingsViewExecute()
        {
            MainHeading = NWSDataObject.ProgramUI.TerritorySettings;

            UpdateNavigationHistory(AllViews.TerritoriesSettingsView);

            SelectedViewModel = TerritoriesSettingsViewModel;
            SelectedTerritoriesView = TerritoriesMainViews.TerritoriesSettings;
        }

        public ICommand SelectTerritoryInformationView
        {
            get { return new RelayCommand(SelectTerritoryInformationViewExecute); }
        }
        private void SelectTerritoryInformationViewExecute()
        {
            SelectedTerritorySubViewModel = TerritoryInformationViewModel;
            SelectedTerritorySubView = TerritorySubViews.TerritoryInformation;
        }

        public ICommand SelectTerritoryAddressesView
        {
            get { return new RelayCommand(SelectTerritoryAddressesViewExecute); }
        }
        /// <summary>
        /// This is the only sub-view Execute method that is public. It also refreshes the address
        /// button style after switching.
        /// </summary>
        public void SelectTerritoryAddressesViewExecute()
        {
            SelectedTerritorySubViewModel = TerritoryAddressesViewModel;
            SelectedTerritorySubView = TerritorySubViews.TerritoryAddresses;
            TerritoriesViewModel.SetAddressButtonStyle();
        }

        public ICommand SelectTerritoryAssignmentsView
        {
            get { return new RelayCommand(SelectTerritoryAssignmentsViewExecute); }
        }
        private void SelectTerritoryAssignmentsViewExecute()
        {
            SelectedTerritorySubViewModel = TerritoryAssignmentsViewModel;
            SelectedTerritorySubView = TerritorySubViews.TerritoryAssignmentRecords;
        }

        public ICommand SelectTerritoryMapView
        {
            get { return new RelayCommand(SelectTerritoryMapViewExecute); }
        }
        private void SelectTerritoryMapViewExecute()
        {
            SelectedTerritorySubViewModel = TerritoryMapViewModel;
            SelectedTerritorySubView = TerritorySubViews.TerritoryMap;
            // The image is loaded after the map sub-view has become current, on each selection,
            // including when the territory list views re-apply the map sub-view.
            TerritoriesViewModel.LoadImage();
        }

        public ICommand SelectAppView
        {
            get { return new RelayCommand<bool?>(SelectAppViewExecute, CanSelectAppViewExecute); }
        }
        private bool CanSelectAppViewExecute(bool? fromNavigationButtons = false)
        {
            // Adds one requirement to the common guard: the congregation must not be marked
            // ExportedForCO. With no congregation, null == false evaluates to false, so the
            // command is disabled.
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID) && NWSDataObject?.Congregation?.ExportedForCO == false;
        }
        private void SelectAppViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.NWPublisherApp;

            if (fromNavigationButtons != true)
            {
                UpdateNavigationHistory(AllViews.AppView);
            }

            // The app view is set up before the PIN reminder check, so it is already prepared
            // while the dialog is open.
            AppViewModel.SetAppView();

            // The PIN reminder is shown only when the app is enabled and connected, the user's
            // congregation sharing access is not None, and the message has not been seen yet.
            if (NWSDataObject?.CongregationApp.AppEnabled == true && NWSDataObject.AppConnector.AppStatus == AppStatus.Connected && NWSDataObject.UserAccess.CongregationSharingAccess != AccessLevel.None && NWSDataObject.Settings.SeenCongregationPINMessage == false)
            {
                AppCongregationPINReminderView appCongregationPINReminderView = new AppCongregationPINReminderView()
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                // ShowDialog blocks until the reminder is closed. The dialog is owned by the main
                // window and binds to this view model through DataContext.
                appCongregationPINReminderView.ShowDialog();

                // The seen flag is set only after the dialog closes, so later visits skip the
                // reminder for as long as this setting holds true.
                NWSDataObject.Settings.SeenCongregationPINMessage = true;
            }

            SelectedViewModel = AppViewModel;
            SelectedMainView = MainViews.AppView;
        }

        public ICommand SelectSendAppDataView
        {
            get { return new RelayCommand(SelectSendAppDataViewExecute, CanSelectSendAppDataViewExecute); }
        }
        private bool CanSelectSendAppDataViewExecute()
        {
            // The app sub-view guards check only which view is current; they do not check the
            // congregation ID or ExportedForCO the way SelectAppView does.
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        }
        /// <summary>
        /// The app sub-views do not call UpdateNavigationHistory, so moving between them adds no
        /// history entries.
        /// </summary>
        private void SelectSendAppDataViewExecute()
        {
            // Notifications left from a previous send are cleared each time this view is opened.
            AppSendDataViewModel.Notifications.Clear();

            MainHeading = NWSDataObject.ProgramUI.SendNWPAppData;

            SelectedViewModel = AppSendDataViewModel;
            SelectedMainView = MainViews.AppView;
        }

        public ICommand SelectReceiveAppDataView
        {
            get { return new RelayCommand(SelectReceiveAppDataViewExecute, CanSelectReceiveAppDataViewExecute); }
        }
        private bool CanSelectReceiveAppDataViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        }
        private void SelectReceiveAppDataViewExecute()
        {
            MainHeading = NWSDataObject.ProgramUI.ReceiveNWPAppData;

            // Preselects the type of the first summary entry. When the summary list is empty,
            // SelectedAppDataToReceiveType keeps whatever value it already had.
            var appDataToReceiveSummary = NWSDataObject.AppDataToReceiveSummary.FirstOrDefault();
            if (appDataToReceiveSummary != null)
            {
                NWSDataObject.SelectedAppDataToReceiveType = appDataToReceiveSummary.Type;
            }

            // The preview text is set after the type selection, so it reflects the type chosen
            // just above when one exists.
            AppReceiveDataViewModel.SetPreviewText();

            SelectedViewModel = AppReceiveDataViewModel;
            SelectedMainView = MainViews.AppView;
        }

        public ICommand SelectAppPersonsView
        {
            get { return new RelayCommand(SelectAppPersonsViewExecute, CanSelectAppPersonsViewExecute); }
        }
        private bool CanSelectAppPersonsViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        }
        private void SelectAppPersonsViewExecute()
        {
            MainHeading = NWSDataObject.ProgramUI.NWPAppPersons;

            SelectedViewModel = AppPersonsViewModel;
            SelectedMainView = MainViews.AppView;
        }

        public ICommand SelectAppDevicesView
        {
            get { return new RelayCommand(SelectAppDevicesViewExecute, CanSelectAppDevicesViewExecute); }
        }
        private bool CanSelectAppDevicesViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        }
        private void SelectAppDevicesViewExecute()
        {
            MainHeading = NWSDataObject.ProgramUI.NWPAppDevices;

            SelectedViewModel = AppDevicesViewModel;
            SelectedMainView = MainViews.AppView;
        }

        public ICommand SelectAppSettingsView
        {
            get { return new RelayCommand(SelectAppSettingsViewExecute, CanSelectAppSettingsViewExecute); }
        }
        private bool CanSelectAppSettingsViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        }
        private void SelectAppSettingsViewExecute()
        {
            // FeaturesUpdated is reset to false on every entry into the settings view.
            AppSettingsViewModel.FeaturesUpdated = false;

            MainHeading = NWSDataObject.ProgramUI.NWPAppSettings;

            SelectedViewModel = AppSettingsViewModel;
            SelectedMainView = MainViews.AppView;
        }

        public ICommand SelectAppLogsView
        {
            get { return new RelayCommand(SelectAppLogsViewExecute, CanSelectAppLogsViewExecute); }
        }
        private bool CanSelectAppLogsViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        }
        private void SelectAppLogsViewExecute()
        {
            MainHeading = NWSDataObject.ProgramUI.NWPAppLogs;

            SelectedViewModel = AppLogsViewModel;
            SelectedMainView = MainViews.AppView;
        }
    }
}
