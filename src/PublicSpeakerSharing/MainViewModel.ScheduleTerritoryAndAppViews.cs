/*
 * Switches the main window between the schedule pages, the territory pages and the publisher-app
 * pages through a set of ICommand properties. Each command property uses an expression body, so
 * every read builds a new RelayCommand. Most can-execute predicates need a selected view model
 * that is neither WelcomeViewModel nor GettingStartedViewModel, plus a congregation ID that
 * HelperMethods accepts. Each execute handler sets MainHeading from the localized ProgramUI text,
 * may record the screen with TrackRecentScreen, prepares the target view model, and only then
 * assigns SelectedViewModel and SelectedMainView or SelectedTerritoriesView. The territory list
 * pages also re-apply the remembered SelectedTerritorySubView through the sub-view handlers
 * further down.
 */
using MicroMvvm;
using Microsoft.Win32;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Syncfusion.Windows.Shared;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ThinkGeo.Core;

namespace PublicSpeakerSharing;

internal sealed partial class MainViewModel : ObservableObject
{
	/// <summary>
	/// The predicate ignores its argument. In the handler, a true argument skips TrackRecentScreen,
	/// while null or false records the screen, because GetValueOrDefault turns null into false.
	/// </summary>
	public ICommand SelectScheduleView => new RelayCommand<bool?>(ExecuteScheduleSelection, (bool? a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

    private void ExecuteScheduleSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.Schedule;
        // For a = null, GetValueOrDefault() returns false, so the negation is true and the visit
        // is tracked. Only an explicit true suppresses tracking, and the same pattern repeats in
        // every schedule handler below.
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.Schedule);
        }
        // The language group index is updated before RefreshSchedules runs, and both run before
        // SelectedViewModel changes. The page therefore becomes current only after its data has
        // been prepared.
        UpdateLanguageGroupIndex(ScheduleViewModel);
        ScheduleViewModel.RefreshSchedules();
        SelectedViewModel = ScheduleViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectCLMView => new RelayCommand<bool?>(ExecuteClmSelection, CanSelectClm);

    /// <summary>
    /// Uses the same guard as the other schedule pages. It returns false when nothing is selected,
    /// when the welcome or getting-started page is showing, or when the congregation ID fails
    /// validation.
    /// </summary>
    private bool CanSelectClm(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecuteClmSelection(bool? a)
    {
        // Unlike the general schedule page, this handler refreshes nothing on the view model. It
        // only updates the language group index before switching.
        MainHeading = NWSDataObject.ProgramUI.LifeAndMinistryMeeting;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.CLMSchedule);
        }
        UpdateLanguageGroupIndex(CLMViewModel);
        SelectedViewModel = CLMViewModel;
        // The Life and Ministry page shares MainViews.ScheduleView with the other schedule pages.
        // Only SelectedViewModel tells them apart.
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectLocalNeedsView => new RelayCommand<bool?>(ExecuteLocalNeedsSelection, CanSelectLocalNeeds);

    private bool CanSelectLocalNeeds(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecuteLocalNeedsSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.LocalNeeds;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.LocalNeedsSchedule);
        }
        // RefreshDisplayLocalNeeds runs on every visit, before the view model becomes current.
        LocalNeedsViewModel.RefreshDisplayLocalNeeds();
        SelectedViewModel = LocalNeedsViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectPublicTalkIncomingScheduleView => new RelayCommand<bool?>(ExecutePublicTalkIncomingSelection, CanSelectPublicTalkIncoming);

    private bool CanSelectPublicTalkIncoming(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecutePublicTalkIncomingSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.PublicTalksLocal;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.IncomingTalksSchedule);
        }
        UpdateLanguageGroupIndex(PublicTalksLocalViewModel);
        // CommitChange(true) is called each time the incoming-talks page opens, after the language
        // group index has been set.
        PublicTalksLocalViewModel.CommitChange(true);
        SelectedViewModel = PublicTalksLocalViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectPublicTalkOutgoingScheduleView => new RelayCommand<bool?>(ExecutePublicTalkOutgoingSelection, CanSelectPublicTalkOutgoing);

    private bool CanSelectPublicTalkOutgoing(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecutePublicTalkOutgoingSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.PublicTalksAway;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.OutgoingTalksSchedule);
        }
        // The away schedule has no language group update. It is only refreshed.
        PublicTalksAwayViewModel.RefreshAwaySchedule();
        SelectedViewModel = PublicTalksAwayViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectPublicTalkCombinedScheduleView => new RelayCommand<bool?>(ExecutePublicTalkCombinedSelection, CanSelectPublicTalkCombined);

    private bool CanSelectPublicTalkCombined(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecutePublicTalkCombinedSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.PublicTalks;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.PublicTalks);
        }
        // The combined page prepares both the local and the away view models, in the same way as
        // their separate pages do. It then shows PublicTalksCombinedViewModel, which receives no
        // call of its own here.
        UpdateLanguageGroupIndex(PublicTalksLocalViewModel);
        PublicTalksLocalViewModel.CommitChange(true);
        PublicTalksAwayViewModel.RefreshAwaySchedule();
        SelectedViewModel = PublicTalksCombinedViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectFieldServiceScheduleView => new RelayCommand<bool?>(ExecuteFieldServiceSelection, CanSelectFieldService);

    private bool CanSelectFieldService(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecuteFieldServiceSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.FieldServiceSchedule;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.FieldServiceSchedule);
        }
        // No refresh runs for the field service schedule. The existing view model is shown as it
        // is.
        SelectedViewModel = FieldServiceScheduleViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectPublicWitnessingView => new RelayCommand<bool?>(ExecutePublicWitnessingSelection, CanSelectPublicWitnessing);

    private bool CanSelectPublicWitnessing(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecutePublicWitnessingSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.PublicWitnessing;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.PublicWitnessing);
        }
        // The inner witnessing page is restored from SelectedPublicWitnessingView, which the two
        // sub-commands below set. Any value other than Schedule falls through to the carts view
        // model.
        if (SelectedPublicWitnessingView == WitnessingOutputTypes.Schedule)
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
    /// This command takes no parameter and never tracks the screen or changes MainHeading. It only
    /// switches the inner witnessing view model and stores the choice, so the next visit to the
    /// witnessing page reopens the same tab.
    /// </summary>
    public ICommand SelectPublicWitnessingScheduleView => new RelayCommand(ExecutePublicWitnessingScheduleSelection, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

    private void ExecutePublicWitnessingScheduleSelection()
    {
        SelectedPublicWitnessingViewModel = PublicWitnessingScheduleViewModel;
        SelectedPublicWitnessingView = WitnessingOutputTypes.Schedule;
    }

    /// <summary>
    /// Carts counterpart of the schedule sub-command, with the same guard. Storing
    /// WitnessingOutputTypes.Carts makes the else branch above choose carts on the next visit.
    /// </summary>
    public ICommand SelectPublicWitnessingCartsView => new RelayCommand(delegate
    {
        SelectedPublicWitnessingViewModel = PublicWitnessingCartsViewModel;
        SelectedPublicWitnessingView = WitnessingOutputTypes.Carts;
    }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

    public ICommand SelectDutiesScheduleView => new RelayCommand<bool?>(ExecuteDutiesSelection, CanSelectDuties);

    private bool CanSelectDuties(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecuteDutiesSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.Duties;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.DutiesSchedule);
        }
        // SetDutiesSchedule runs before SelectDutiesForToday, and both run before the page becomes
        // current.
        DutiesScheduleViewModel.SetDutiesSchedule();
        DutiesScheduleViewModel.SelectDutiesForToday();
        SelectedViewModel = DutiesScheduleViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectCleaningScheduleView => new RelayCommand<bool?>(ExecuteCleaningSelection, (bool? a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

    private void ExecuteCleaningSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.Cleaning;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.CleaningSchedule);
        }
        // The cleaning schedule is rebuilt through SetCleaningSchedule on every visit.
        CleaningScheduleViewModel.SetCleaningSchedule();
        SelectedViewModel = CleaningScheduleViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectMaintenanceScheduleView => new RelayCommand<bool?>(ExecuteMaintenanceSelection, CanSelectMaintenance);

    private bool CanSelectMaintenance(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecuteMaintenanceSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.Maintenance;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.MaintenanceSchedule);
        }
        // When there are at least two task categories and index 0 is selected, selection moves to
        // index 1. For example, with three categories and index 0 the index becomes 1. With a
        // single category the index stays at 0, and any index other than 0 is left alone.
        if (NWSDataObject.MaintenanceTaskCategoriesList.Count > 1 && MaintenanceViewModel.SelectedMaintenanceTaskCategoryIndex == 0)
        {
            MaintenanceViewModel.SelectedMaintenanceTaskCategoryIndex = 1;
        }
        SelectedViewModel = MaintenanceViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectGardenCareScheduleView => new RelayCommand<bool?>(ExecuteGardenCareSelection, CanSelectGardenCare);

    private bool CanSelectGardenCare(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecuteGardenCareSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.GardenCare;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.GardenCareSchedule);
        }
        // RebuildSchedule runs on every visit, before the garden care page is shown.
        GardenCareViewModel.RebuildSchedule();
        SelectedViewModel = GardenCareViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectCOVisitScheduleView => new RelayCommand<bool?>(ExecuteCircuitOverseerVisitSelection, (bool? a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

    private void ExecuteCircuitOverseerVisitSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.CircuitOverseerVisit;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.COVisitScheduleView);
        }
        UpdateLanguageGroupIndex(COVisitScheduleViewModel);
        // The selection is reset each time the page opens, after the language group has been
        // updated.
        COVisitScheduleViewModel.ResetSelection();
        SelectedViewModel = COVisitScheduleViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectMemorialScheduleView => new RelayCommand<bool?>(ExecuteMemorialSelection, CanSelectMemorial);

    private bool CanSelectMemorial(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecuteMemorialSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.Memorial;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.MemorialScheduleView);
        }
        // Role displays are refreshed before the memorial page becomes current.
        MemorialScheduleViewModel.RefreshRoleDisplays();
        SelectedViewModel = MemorialScheduleViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    public ICommand SelectCustomSchedulesView => new RelayCommand<bool?>(ExecuteCustomSchedulesSelection, CanSelectCustomSchedules);

    private bool CanSelectCustomSchedules(bool? a)
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        }
        return false;
    }

    private void ExecuteCustomSchedulesSelection(bool? a)
    {
        MainHeading = NWSDataObject.ProgramUI.CustomSchedules;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.CustomSchedulesView);
        }
        // Custom schedules are shown without any refresh call.
        SelectedViewModel = CustomSchedulesViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }

    /// <summary>
    /// This command ignores its argument and never calls TrackRecentScreen. LoadedSuccesfully is
    /// checked in the predicate and again inside the handler, so a direct Execute call before
    /// loading finishes does nothing.
    /// </summary>
    public ICommand SelectTerritoriesView => new RelayCommand<bool?>(delegate
    {
        if (LoadedSuccesfully)
        {
            MainHeading = NWSDataObject.ProgramUI.Territories;
            SelectedViewModel = TerritoriesViewModel;
            SelectedMainView = MainViews.TerritoriesView;
            // When the setting is on, the dashboard loads on a thread-pool thread through
            // Task.Run. The task is not awaited, so the command returns at once while
            // DoLoadDashboardData is still running.
            if (NWSDataObject.Settings.AutomaticallyRefreshTerritoryDashboard)
            {
                Task.Run(delegate
                {
                    TerritoriesViewModel.DoLoadDashboardData();
                });
            }
        }
    }, (bool? a) => LoadedSuccesfully && SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

    public ICommand SelectTerritoriesListView => new RelayCommand(ExecuteTerritoriesListSelection);

    /// <summary>
    /// Territory page handlers always track the screen, unlike the schedule handlers, which can
    /// skip tracking.
    /// </summary>
    private void ExecuteTerritoriesListSelection()
    {
        MainHeading = NWSDataObject.ProgramUI.TerritoriesList;
        TrackRecentScreen(MainHeadingIndex.TerritoriesListView);
        SelectedViewModel = TerritoriesListViewModel;
        SelectedTerritoriesView = TerritoryViews.TerritoriesList;
        // The last territory sub-view is re-applied so that SelectedTerritorySubViewModel matches
        // SelectedTerritorySubView in the new layout. If no branch matches, the sub-view model is
        // left unchanged.
        if (SelectedTerritorySubView == TerritorySections.TerritoryInformation)
        {
            ExecuteTerritoryInformationSelection();
        }
        else if (SelectedTerritorySubView == TerritorySections.TerritoryAddresses)
        {
            ExecuteTerritoryAddressesSelection();
            // Only the list layout raises the address properties after switching to the addresses
            // sub-view. The list-and-map handler does not.
            TerritoriesViewModel.RaiseAddressProperties();
        }
        else if (SelectedTerritorySubView == TerritorySections.TerritoryAssignmentRecords)
        {
            ExecuteTerritoryAssignmentsSelection();
        }
        else if (SelectedTerritorySubView == TerritorySections.TerritoryMap)
        {
            ExecuteTerritoryMapSelection();
        }
        // The list view refreshes the territories on a background task that is not awaited. The
        // list-and-map handler below refreshes synchronously instead.
        Task.Run(delegate
        {
            TerritoriesViewModel.RefreshTerritoriesView();
        });
    }

    public ICommand SelectTerritoriesListAndMapView => new RelayCommand(ExecuteTerritoriesListAndMapSelection);

    private void ExecuteTerritoriesListAndMapSelection()
    {
        MainHeading = NWSDataObject.ProgramUI.TerritoriesListAndMap;
        // The map loading indicator is requested before the column widths are checked or the view
        // changes.
        TerritoriesViewModel.ShowMapLoadingFor(3);
        // num is half of the last window width minus 100, using integer division. For example,
        // LastWindowWidth 1300 gives (1300 − 44 − 10 − 46) / 2 = 600, and 1301 also gives 600.
        int num = (NWSDataObject.Settings.LastWindowWidth - 44 - 10 - 46) / 2;
        // The left column width is stored as text. If it parses and is wider than num, it is
        // clamped to num, so with num 600 the value "750" becomes "600". Text that does not parse
        // is left unchanged.
        if (double.TryParse(NWSDataObject.Settings.TerritoriesLeftColumnWidth, out var result) && result > (double)num)
        {
            NWSDataObject.Settings.TerritoriesLeftColumnWidth = num.ToString();
        }
        // The right column is compared with num but set to num − 20. With num 600, "700" becomes
        // "580", while "590" is kept because it does not exceed 600.
        if (double.TryParse(NWSDataObject.Settings.TerritoriesRightColumnWidth, out var result2) && result2 > (double)num)
        {
            NWSDataObject.Settings.TerritoriesRightColumnWidth = (num - 20).ToString();
        }
        TrackRecentScreen(MainHeadingIndex.TerritoriesListAndMap);
        SelectedViewModel = TerritoriesListAndMapViewModel;
        SelectedTerritoriesView = TerritoryViews.TerritoriesListAndMap;
        if (SelectedTerritorySubView == TerritorySections.TerritoryInformation)
        {
            ExecuteTerritoryInformationSelection();
        }
        else if (SelectedTerritorySubView == TerritorySections.TerritoryAddresses)
        {
            ExecuteTerritoryAddressesSelection();
        }
        else if (SelectedTerritorySubView == TerritorySections.TerritoryAssignmentRecords)
        {
            ExecuteTerritoryAssignmentsSelection();
        }
        else if (SelectedTerritorySubView == TerritorySections.TerritoryMap)
        {
            ExecuteTerritoryMapSelection();
        }
        // This refresh runs on the calling thread after the sub-view has been re-applied.
        TerritoriesViewModel.RefreshTerritoriesView();
    }

    public ICommand SelectTerritoriesMasterMapView => new RelayCommand(delegate
    {
        // The loading indicator is shown before the master map view model becomes current.
        TerritoriesMasterMapViewModel.ShowMapLoading(3);
        MainHeading = NWSDataObject.ProgramUI.MasterTerritoryMap;
        TrackRecentScreen(MainHeadingIndex.TerritoriesMasterMap);
        SelectedViewModel = TerritoriesMasterMapViewModel;
        SelectedTerritoriesView = TerritoryViews.TerritoriesMasterMap;
    });

    public ICommand SelectTerritoriesCampaignsView => new RelayCommand(ExecuteTerritoriesCampaignsSelection);

    private void ExecuteTerritoriesCampaignsSelection()
    {
        MainHeading = NWSDataObject.ProgramUI.Campaigns;
        TrackRecentScreen(MainHeadingIndex.TerritoriesCampaignsView);
        // The selected campaign is cleared on every visit, so the campaigns page opens with
        // nothing selected.
        TerritoriesCampaignsViewModel.SelectedTerritoryCampaign = null;
        SelectedViewModel = TerritoriesCampaignsViewModel;
        SelectedTerritoriesView = TerritoryViews.TerritoriesCampaigns;
    }

    public ICommand SelectTerritoriesSettingsView => new RelayCommand(ExecuteTerritoriesSettingsSelection);

    private void ExecuteTerritoriesSettingsSelection()
    {
        MainHeading = NWSDataObject.ProgramUI.TerritorySettings;
        TrackRecentScreen(MainHeadingIndex.TerritoriesSettingsView);
        SelectedViewModel = TerritoriesSettingsViewModel;
        SelectedTerritoriesView = TerritoryViews.TerritoriesSettings;
    }

    public ICommand SelectTerritoryInformationView => new RelayCommand(ExecuteTerritoryInformationSelection);

    private void ExecuteTerritoryInformationSelection()
    {
        SelectedTerritorySubViewModel = TerritoryInformationViewModel;
        SelectedTerritorySubView = TerritorySections.TerritoryInformation;
    }

    public ICommand SelectTerritoryAddressesView => new RelayCommand(ExecuteTerritoryAddressesSelection);

    /// <summary>
    /// This handler is public, unlike its siblings, and both territory list handlers call it. The
    /// address button style is updated after the sub-view state has been set.
    /// </summary>
    public void ExecuteTerritoryAddressesSelection()
    {
        SelectedTerritorySubViewModel = TerritoryAddressesViewModel;
        SelectedTerritorySubView = TerritorySections.TerritoryAddresses;
        TerritoriesViewModel.UpdateAddressButtonsStyle();
    }

    public ICommand SelectTerritoryAssignmentsView => new RelayCommand(ExecuteTerritoryAssignmentsSelection);

    private void ExecuteTerritoryAssignmentsSelection()
    {
        SelectedTerritorySubViewModel = TerritoryAssignmentsViewModel;
        SelectedTerritorySubView = TerritorySections.TerritoryAssignmentRecords;
    }

    public ICommand SelectTerritoryMapView => new RelayCommand(ExecuteTerritoryMapSelection);

    private void ExecuteTerritoryMapSelection()
    {
        SelectedTerritorySubViewModel = TerritoryMapViewModel;
        SelectedTerritorySubView = TerritorySections.TerritoryMap;
        // The selected territory's map is loaded each time the map tab is chosen, including when a
        // list handler re-applies this tab.
        TerritoriesViewModel.LoadSelectedTerritoryMap();
    }

    public ICommand SelectAppView => new RelayCommand<bool?>(ExecuteAppSelection, CanSelectApp);

    /// <summary>
    /// Besides the usual guard, this needs a successful load, an app connector and at least one app
    /// server. The congregation must also not be exported for the circuit overseer.
    /// </summary>
    private bool CanSelectApp(bool? a)
    {
        if (LoadedSuccesfully && NWSDataObject?.AppConnector != null && NWSDataObject.AppServers.Count > 0 && SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
        {
            Congregation congregation = NWSDataObject?.Congregation;
            bool valueOrDefault;
            if (congregation == null)
            {
                valueOrDefault = false;
            }
            else
            {
                // ExportedForCO is a bool?, so the negation is lifted. False gives true, which
                // enables the command. True gives false. Null gives null, which GetValueOrDefault
                // turns into false, so the command is disabled.
                bool? flag = !congregation.ExportedForCO;
                valueOrDefault = flag.GetValueOrDefault();
            }
            return valueOrDefault;
        }
        return false;
    }

    private void ExecuteAppSelection(bool? a)
    {
        // The handler repeats the load, connector and server checks and returns silently if any of
        // them fails. It does not re-check ExportedForCO or the congregation ID.
        if (!LoadedSuccesfully || NWSDataObject?.AppConnector == null || NWSDataObject.AppServers.Count == 0)
        {
            return;
        }
        MainHeading = NWSDataObject.ProgramUI.NWPublisherApp;
        if (!a.GetValueOrDefault())
        {
            TrackRecentScreen(MainHeadingIndex.NWPAppView);
        }
        // The app view is updated before the PIN message check and before the page becomes
        // current.
        AppViewModel.UpdateAppView();
        // The ?? false treats a null result from the null-conditional chain as disabled, so the
        // PIN message is skipped.
        if (NWSDataObject?.CongregationApp.AppEnabled ?? false)
        {
            // The PIN message appears at most once. It needs a connected app, non-zero
            // congregation administration access and the seen flag still unset. ShowDialog blocks
            // until the modal window closes, so the flag is only set after the user dismisses it.
            // The dialog binds to this view model.
            if (NWSDataObject.AppConnector.AppStatus == AppStatus.Connected && NWSDataObject.UserAccess.CongregationAdministration != 0 && !NWSDataObject.Settings.SeenCongregationPINMessage)
            {
                new SplashWindow2
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                NWSDataObject.Settings.SeenCongregationPINMessage = true;
            }
        }
        SelectedViewModel = AppViewModel;
        SelectedMainView = MainViews.AppView;
    }

    /// <summary>
    /// This predicate checks only the selected view model and has no congregation ID check. The
    /// handler never tracks the screen.
    /// </summary>
    public ICommand SelectSendAppDataView => new RelayCommand(ExecuteSendAppDataSelection, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel);

    private void ExecuteSendAppDataSelection()
    {
        // Notifications left over from an earlier send are cleared each time the page opens.
        AppSendDataViewModel.Notifications.Clear();
        MainHeading = NWSDataObject.ProgramUI.SendNWPAppData;
        SelectedViewModel = AppSendDataViewModel;
        SelectedMainView = MainViews.AppView;
    }

    public ICommand SelectReceiveAppDataView => new RelayCommand(delegate
    {
        MainHeading = NWSDataObject.ProgramUI.ReceiveNWPAppData;
        // The summary is refreshed before the receive page becomes current. The page shares
        // MainViews.AppView with the other app pages.
        AppReceiveDataViewModel.RefreshSummary();
        SelectedViewModel = AppReceiveDataViewModel;
        SelectedMainView = MainViews.AppView;
    }, CanSelectReceiveAppData);

    /// <summary>
    /// Expresses the same three conditions as the send-data predicate as a nested if. It does not
    /// check the congregation ID.
    /// </summary>
    private bool CanSelectReceiveAppData()
    {
        if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel)
        {
            return SelectedViewModel != GettingStartedViewModel;
        }
        return false;
    }
}
