using NWS_Desktop.Models;
using System;
using System.Linq;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.ViewModels;
using System.IO;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using System.Threading.Tasks;
using ThinkGeo.UI.Wpf;
using System.Text;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// ViewModel for the Territory Check In tab
    /// </summary>
    internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// Check In Request Date
        /// </summary>
        private void ConfirmCheckIn()
        {
            // Without a default assignment there is nothing to check in, so this returns before
            // any dialog is shown.
            if (DefaultTerritoryAssignment == null)
            {
                return;
            }

            // Checking in while any address of the territory is still at status 1 or 2, or any
            // apartment is not reset, needs explicit confirmation. Cancelling leaves the
            // assignment open and unchanged.
            if (appContext.TerritoryAddressesList.Any(a => a.TerritoryID == SelectedTerritory.ID && (a.Status == 2 || a.Status == 1)) || appContext.TerritoryAddressApartments.Any(DoesApartmentMatchCurrentTerritoryAndIsReturnedOrReal))
            {
                if (!new MessageDialog5(appContext.ProgramUI.TerritoryNotReset, appContext.ProgramUI.TerritoryNotResetCompleteAnyway) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }

            //Confirm with the publisher that they agree to this sub-branch's data retention policy
            if (CheckInDate != null && CheckInDate.Value.Date < ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE)
            {
                // Check-in dates before the record keep start date need a second confirmation.
                // Declining aborts before anything is written.
                if (!new MessageDialog4(appContext.ProgramUI.TerritoryAssignmentBeforeBranchDataRetentionPolicy1, appContext.ProgramUI.AreYouAbsolutelySure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }

            // The completion date is written before the reload, so LoadDefaultTerritoryAssignment
            // sees this assignment as finished.
            DefaultTerritoryAssignment.DateCompleted = CheckInDate;
            // HistoricalLastCompleted only moves forward. A check-in on 1 March leaves an existing
            // 10 May value as it is. When it is still null, it takes the check-in date as given.
            if (SelectedTerritory.HistoricalLastCompleted == null || SelectedTerritory.HistoricalLastCompleted < CheckInDate)
            {
                SelectedTerritory.HistoricalLastCompleted = CheckInDate;
            }

            // The reload and view refresh must follow the writes above, or the tab keeps showing
            // the assignment as open.
            LoadDefaultTerritoryAssignment();
            RefreshTerritoriesView();
        }

        /// <summary>
        /// UnlockPublisher Command
        /// </summary>
        public System.Windows.Input.ICommand UnlockPublisher
        {
            get
            {
                // A new RelayCommand is built on every get, so its CanExecute reads the current
                // lock and selection state each time.
                return new RelayCommand(() =>
                    {
                        this.PublisherLocked = false;
                    }, 
                    
                    CanUnlockPublisher);
            }
        }
        //Determines if the UnlockPublisher Command Can Execute
        private bool CanUnlockPublisher() => (this.SelectedTerritory != null && this.IsSelectedTerritoryAssigned && this.PublisherLocked);

        /// <summary>
        /// LockPublisher Command
        /// </summary>
        public System.Windows.Input.ICommand LockPublisher
        {
            get
            {
                // Lock and unlock are exclusive through PublisherLocked, so only one of the two
                // commands is enabled at a time.
                return new RelayCommand(ApplyPublisherLock, CanLockPublisher);
            }
        }
        //Determines if the LockPublisher Command Can Execute
        private bool CanLockPublisher() => (this.SelectedTerritory != null && this.IsSelectedTerritoryAssigned && !this.PublisherLocked);

        //The Publisher has elected to lock the Publisher Selector
        private void ApplyPublisherLock()
        {
            this.PublisherLocked = true;
        }

        /// <summary>
        /// DeleteTerritoryAssignment Command
        /// </summary>
        public System.Windows.Input.ICommand DeleteTerritoryAssignment
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        if(new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                        {
                            // The CanExecute below guarantees a selected historic assignment, so
                            // its ID is available here.
                            appContext.DeleteAssignment2(this.SelectedHistoricTerritoryAssignment.ID);

                            // The selection is cleared before the notifications so the bound views
                            // do not keep pointing at the deleted record.
                            this.SelectedHistoricTerritoryAssignment = null;

                            // These derived properties have no setter of their own to raise them,
                            // so they are raised here by name.
                            this.RaisePropertyChanged("HistoricallyAssignedTerritories");
                            this.RaisePropertyChanged("RecordsExist");

                            LoadDefaultTerritoryAssignment();
                            RefreshTerritoriesView();
                        }
                    }, 
                    
                    () => 
                    ( 
                        this.SelectedTerritory != null && 
                        this.SelectedHistoricTerritoryAssignment != null && 
                        this.appContext.RegistrationProcessor.ProgramStatus != default && 
                        this.appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit 
                    )
                );
            }
        }

        /// <summary>
        /// Import Corners from Map Command
        /// </summary>
        public System.Windows.Input.ICommand CaptureFromMap
        {
            get
            {
                return new RelayCommand(CheckForMapUpdates, CanCaptureFromMap);
            }
        }
        ///Determines if the CaptureFromMap Command Can Execute
        private bool CanCaptureFromMap() => (this.SelectedTerritory != null && string.IsNullOrWhiteSpace(this.SelectedTerritory.MapFileName) && !string.IsNullOrWhiteSpace(this.SelectedTerritory.MapPolygon));

        /// <summary>
        /// AddMapFromFile Command
        /// </summary>
        public System.Windows.Input.ICommand AddMapFromFile
        {
            get
            {
                // Unlike CaptureFromMap, adding from file does not need an existing polygon, only
                // a blank MapFileName.
                return new RelayCommand(() => EditMap_Click(null, null), 
                    () => (
                        this.SelectedTerritory != null && 
                        string.IsNullOrWhiteSpace(this.SelectedTerritory.MapFileName) && 
                        this.appContext.RegistrationProcessor.ProgramStatus != default && 
                        this.appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit
                        ));
            }
        }

        /// <summary>
        /// RemoveMap Command
        /// </summary>
        public System.Windows.Input.ICommand RemoveMap
        {
            get
            {
                // Removal requires a current MapFileName, because the local file path below is
                // built from it.
                return new RelayCommand(() => OpenTerritoryMap_Click(null, null), CanRemoveMap);
            }
        }
        //Determines if the RemoveMap Command Can Execute
        private bool CanRemoveMap() => (this.SelectedTerritory != null && !string.IsNullOrWhiteSpace(this.SelectedTerritory.MapFileName) && this.appContext.RegistrationProcessor.ProgramStatus != default && this.appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);

        /// <summary>
        /// UploadMap Command
        /// </summary>
        public System.Windows.Input.ICommand UploadMap
        {
            get
            {
                // Upload is offered only while sharing is enabled and connected. The handler
                // checks both again using the territory's own congregation.
                return new RelayCommand(async () => await UploadTerritoryMapAsync(this.SelectedTerritory), CanUploadMap);
            }
        }
        //Determines if the UploadMap Command Can Execute
        private bool CanUploadMap() => (this.SelectedTerritory != null && this.appContext.RegistrationProcessor.ProgramStatus != default && this.appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit && this.appContext.Congregation.CongregationSharingEnabled && this.appContext.SharingConnector1.SharingStatus == SharingStatusTypes.Connected);

        /// <summary>
        /// RefreshOnlineMap Command
        /// </summary>
        public System.Windows.Input.ICommand RefreshOnlineMap
        {
            get
            {
                return new RelayCommand(async () => await UploadTerritoryMapAsync(this.SelectedTerritory), CanRefreshOnlineMap);
            }
        }
        //Determines if the RefreshOnlineMap Command Can Execute
        private bool CanRefreshOnlineMap() => (this.SelectedTerritory != null && !string.IsNullOrWhiteSpace(this.SelectedTerritory.MapFileName) && File.Exists(ProgramConstants.MAPS_FOLDER + this.SelectedTerritory.MapFileName) && !this.MapUploadingDownloading && this.appContext.RegistrationProcessor.ProgramStatus != default && this.appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit && this.appContext.Congregation.CongregationSharingEnabled && this.appContext.SharingConnector1.SharingStatus == SharingStatusTypes.Connected);

        /// <summary>
        /// DownloadMap Command
        /// </summary>
        public System.Windows.Input.ICommand DownloadMap
        {
            get
            {
                // Downloading needs no Edit access, only a selected territory, no transfer in
                // progress and a live sharing connection.
                return new RelayCommand(async () => await BeginMapUploadingDownloading(this.SelectedTerritory), () => (this.SelectedTerritory != null && !this.MapUploadingDownloading && this.appContext.Congregation.CongregationSharingEnabled && this.appContext.SharingConnector1.SharingStatus == SharingStatusTypes.Connected));
            }
        }

        /// <summary>
        /// Open Map Image Command
        /// </summary>
        public System.Windows.Input.ICommand OpenMapImage
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        //Use Shell Execute to open the file
                        if (File.Exists(ProgramConstants.MAPS_FOLDER + this.SelectedTerritory.MapFileName))
                        {
                            // The file is opened by path alone. On .NET Framework, Process uses
                            // the shell by default, so the application registered for the image
                            // type opens it.
                            Process process = new Process();
                            process.StartInfo.FileName = ProgramConstants.MAPS_FOLDER + this.SelectedTerritory.MapFileName;
                            // An empty verb selects the file type's default shell action.
                            process.StartInfo.Verb = string.Empty;
                            try
                            {
                                process.Start();
                            }
                            catch (Exception)
                            {
                                //Need to call this on Dispatcher due to Task Call
                                // Start fails when no application is associated with the image type.
                                Application.Current.Dispatcher.Invoke(ShowCannotOpenFileMessage);
                            }

                        }
                    },
                    
                    () => (this.SelectedTerritory != null));
            }
        }

        /// <summary>
        /// Open Maps Folder Command
        /// </summary>
        public System.Windows.Input.ICommand OpenMapsFolder
        {
            get
            {
                return new RelayCommand(OpenMapsFolderInExplorer);
            }
        }
        //Open Maps Folder
        private void OpenMapsFolderInExplorer()
        {
            try
            {
                // The folder is created first so Explorer always has something to open, even
                // before any map exists.
                if (!Directory.Exists(ProgramConstants.MAPS_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.MAPS_FOLDER);
                }

                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    FileName = ProgramConstants.MAPS_FOLDER,
                    UseShellExecute = true,
                };


                Process process = new Process()
                {
                    StartInfo = startInfo
                };

                process.Start();
            }
            catch (Exception)
            {
                //Need to call this on Dispatcher due to Task Call
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    new TwoLineMessageWindow(
                        appContext.ProgramUI.WarningOpeningFolder3,
                        appContext.ProgramUI.WarningOpeningFolder1
                        ) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }));
            }
        }

        /// <summary>
        /// Creates a new Territory Tab
        /// </summary>
        public System.Windows.Input.ICommand CreateTerritoryDashboard
        {
            get
            {
                return new RelayCommand(GenerateDashboardInBackground);
            }
        }
        //Creates a new Territory Tab
        private void GenerateDashboardInBackground()
        {
            // RefreshDashboard runs on the thread pool and is not awaited, so the command returns
            // at once. Any UI updates inside it must go through the dispatcher.
            Task.Run(new Action(() => { DoLoadDashboardData(); }));
        }

        /// <summary>
        /// Clear the Territory Dashboard Search
        /// </summary>
        public System.Windows.Input.ICommand ClearSearch
        {
            get
            {
                return new RelayCommand(ClearSearchInBackground);
            }
        }
        //Clear the Territory Dashboard Search
        private void ClearSearchInBackground()
        {
            // Clearing rebuilds the dashboard the same way as creating it. Any reset of the search
            // fields happens inside RefreshDashboard.
            Task.Run(new Action(() => { DoLoadDashboardData(); }));
        }

        /// <summary>
        /// Determines if a convert Notification Type is valid for this window
        /// </summary>
        /// <param name="anot"></param>
        /// <returns></returns>
        private bool IsConvertTypeMatch(AddressVisitStatuses anot)
        {
            // A status passes only when its own ConvertType flag is set. With every flag off,
            // nothing matches.
            if (this.ConvertTypeAvailable && anot == AddressVisitStatuses.Available)
            {
                return true;
            }
            else if (this.ConvertTypeAtHome && anot == AddressVisitStatuses.Home)
            {
                return true;
            }
            else if (this.ConvertTypeNotHome && anot == AddressVisitStatuses.NotHome)
            {
                return true;
            }
            else if (this.ConvertTypeDoNotCall && anot == AddressVisitStatuses.DoNotCall)
            {
                return true;
            }
            else if (this.ConvertTypeCustom1 && anot == AddressVisitStatuses.Custom1)
            {
                return true;
            }
            else if (this.ConvertTypeCustom2 && anot == AddressVisitStatuses.Custom2)
            {
                return true;
            }
            else if (this.ConvertTypeCustom3 && anot == AddressVisitStatuses.Custom3)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Determines which of the fetched Area objects should be shown
        private bool IsSameArea(TerritoryArea a) { return a.ID == this.SelectedTerritory.AreaID; }

        //Determines which of the fetched Territory objects should be shown
        private bool IsSameTerritoryOfAddress(Territory a) { return a.ID == this.SelectedTerritoryAddress.TerritoryID; }

        //Determines which of the fetched Apartment objects should be shown
        private bool IsApartmentOfSelectedAddress(TerritoryAddressApartment a) { return a.TerritoryAddressID == this.SelectedTerritoryAddress.ID; }

        //Determines which of the fetched Language objects should be shown
        private bool IsSelectedApartmentLanguage(Language a) { return a.ID == this.SelectedTerritoryAddressApartment.LanguageID; }

        //Determines which of the fetched Publisher objects should be shown
        private bool MatchesAssignedPublisher(Person a) { return a.MatchesPersonIDOrID(this.DefaultTerritoryAssignment.AssignedPublisherID); }

        //Determines which of the fetched Publisher objects should be shown
        private bool IsShownToPublisher(Person a) { return this.DefaultTerritoryAssignment.ShowToPublisherIDs.Contains(a.ID); }

        //Builds the dashboard data
        private DashboardSnapshot CreateTerritoryFilter() { return BuildDashboardData(); }

        //Configures the launch of the location not found dialog
        private void ShowLocationNotFoundDialog() { (new SingleLineMessageWindow(this.appContext.ProgramUI.TerritoryLocationNotFound){Owner = Application.Current.MainWindow, DataContext = this}).ShowDialog(); }

        //Determines which of the fetched Territory objects should be shown
        private bool CanSelfAssignTerritory(TerritoryAssignment a)
        {
            // An assignment counts when it belongs to the selected territory and is either still
            // open (assigned and not completed) or allows self-assignment.
            return a.TerritoryID == this.SelectedTerritory.ID && ((a.DateAssigned != null && a.DateCompleted == null) || a.AllowSelfAssign);
        }

        //Gets the size of the selected territory
        private int GetSelectedTerritoryCount() { return GetCompressedTerritorySize(this.SelectedTerritory); }

        //Determines which of the fetched Territory Type objects should be shown
        private bool MatchesTypeFilter(Territory a) { return (a.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) && (int) a.Type == this.SelectedTerritoryDataID || this.SelectedTerritoryDataID == -1; }

        //Determines which of the fetched TerritoryArea objects should be shown
        private bool MatchesAreaFilter(Territory a) { return (a.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) && a.AreaID == this.SelectedTerritoryDataID || this.SelectedTerritoryDataID == -1; }

        //Determines which of the fetched TerritoryPublishers objects should be shown
        private bool MatchesPersonFilter(Person a) { return a.MatchesPersonIDOrID(this.SelectedTerritoryDataID); }

        //Determines which of the fetched Territory Status objects should be shown
        private bool MatchesStatusFilter(Territory a)
        {
            return (a.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) &&
                GetTerritorySelection(a).Item2 == this.SelectedTerritoryDataID ||
                this.SelectedTerritoryDataID == -1;
        }

        //Determines which of the fetched RecentlyCompleted objects should be shown
        private bool HasLastCompletedDate(Territory a)
        {
            // A territory outside the selected category is always rejected, even if it has a
            // completion date.
            if (a.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1)
            {
                DateTime? lastCompleted = appContext.GetLatestTerritoryCompleteDateWithHistorical(a.ID);
                if (lastCompleted.HasValue)
                {
                    return true;
                }
            }

            return false;
        }

        //Determines which of the fetched TerritoryStatusColors objects should be shown
        private bool PassesSelectionFilter(Territory a)
        {
            return (a.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) && appContext.TerritoryAvailableForSelfAssign(a, 0);
        }

        //Determines which of the fetched Overdue objects should be shown
        private bool IsOverdue2(Territory a)
        {
            if (a.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1)
            {
                DateTime? lastCompleted = appContext.GetLatestTerritoryCompleteDateWithHistorical(a.ID);
                if (lastCompleted.HasValue)
                {
                    // A territory becomes overdue once the overdue period has passed since its
                    // last completion. For example, completed 15 January with a 4-month period, it
                    // is overdue after 15 May. A territory never completed is never overdue here.
                    return DateTime.Now > lastCompleted.Value.AddMonths(appContext.CongregationTerritory.TerritoriesOverduePeriod);
                }
            }

            return false;
        }

        //Determines which territories were neither completed nor assigned in the last six months
        private bool IsIdleForSixMonths(Territory a)
        {
            Territory y = a;
            var boolInner0 = a.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1;
            if (boolInner0)
            {
                // Only dates are compared. AddMonths clamps to the month end, so on 31 August the
                // cutoff is 28 or 29 February. Completion on the cutoff day counts as recent.
                boolInner0 = !this.appContext.TerritoryAssignmentsList.Any(e => e.TerritoryID == y.ID && e.DateCompleted.HasValue == true && e.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-6).Date);
                if (boolInner0)
                {
                    // Assignments are checked only when no recent completion was found. Both must
                    // be absent for the territory to count as idle.
                    boolInner0 = !this.appContext.TerritoryAssignmentsList.Any(@as => @as.TerritoryID == y.ID && @as.DateAssigned.HasValue == true && @as.DateAssigned.Value.Date >= DateTime.Now.AddMonths(-6).Date);
                }
            }

            return boolInner0;
        }

        //Determines which territories were neither completed nor assigned in the last twelve months
        private bool IsIdleForTwelveMonths(Territory a)
        {
            Territory x = a;
            var boolInner0 = a.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1;
            if (boolInner0)
            {
                // The same rule as the six-month check with a twelve-month cutoff. For example, on
                // 29 February the cutoff is 28 February of the year before.
                boolInner0 = !this.appContext.TerritoryAssignmentsList.Any(e => e.TerritoryID == x.ID && e.DateCompleted.HasValue == true && e.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-12).Date);
                if (boolInner0)
                {
                    boolInner0 = !this.appContext.TerritoryAssignmentsList.Any(@as => @as.TerritoryID == x.ID && @as.DateAssigned.HasValue == true && @as.DateAssigned.Value.Date >= DateTime.Now.AddMonths(-12).Date);
                }
            }

            return boolInner0;
        }

        //Determines which territories were not completed in the last six months
        private bool IsNotCompletedInSixMonths(Territory a)
        {
            Territory z = a;
            // Unlike the idle checks, a recent assignment without a completion does not exclude
            // the territory here.
            return (z.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) &&
                !this.appContext.TerritoryAssignmentsList.Any(e => e.TerritoryID == z.ID && e.DateCompleted.HasValue == true && e.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-6).Date);
        }

        //Determines which territories have no matching assignment records
        private bool HasNoAssignmentRecords(Territory a)
        {
            CompletedWithinYearFilter filter = new CompletedWithinYearFilter();
            filter.Territory = a;
            return (filter.Territory.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) &&
                !this.appContext.TerritoryAssignmentsList.Any(new Func<TerritoryAssignment, bool>(filter.Matches));
        }

        //Determines which territories are currently assigned
        private bool IsCurrentlyAssigned(Territory a)
        {
            AssignedTerritoryFilter filter = new AssignedTerritoryFilter();
            filter.ParentViewModel = this;
            filter.Territory = a;
            return (filter.Territory.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) &&
                        this.appContext.TerritoryAssignmentsList.Any(new Func<TerritoryAssignment, bool>(filter.Matches));
        }

        //Determines which of the fetched Active Campaign objects should be shown
        private bool HasNoActiveCampaign(Territory a)
        {
            Territory m = a;
            return (m.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) &&
                        !this.appContext.TerritoryAssignmentsList.Any(x =>
                            x.TerritoryID == m.ID &&
                            this.appContext.TerritoryCampaignsList.Any(e => e.ID == x.CampaignID && e.Active == true));
        }

        //Determines which of the fetched Campaign objects should be shown
        private bool HasCampaignAssignment(Territory a)
        {
            Territory d = a;
            return (d.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) &&
                        this.appContext.TerritoryAssignmentsList.Any(e => e.TerritoryID == d.ID && e.CampaignID > 0);
        }

        //Determines which of the fetched NeverAssigned objects should be shown
        private bool HasNoAssignmentRecordsInCategory(Territory a)
        {
            NoAssignmentTerritoryFilter filter = new NoAssignmentTerritoryFilter();
            filter.Territory = a;
            return (filter.Territory.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1) && 
                !this.appContext.TerritoryAssignmentsList.Any(new Func<TerritoryAssignment, bool>(filter.Matches));
        }

        //Determines which territories belong to the selected category
        private bool MatchesCategoryFilter(Territory a)
        {
            // A category ID of -1 means all categories.
            return a.CategoryID == this.SelectedTerritoryCategory.ID || this.SelectedTerritoryCategory.ID == -1;
        }

        //Determines if the territory has an area name
        private bool HasAreaName(Territory a)
        {
            return !string.IsNullOrWhiteSpace(appContext.GetTerritoryAreaName(a.AreaID));
        }

        //Gets the area name of the territory
        private string GetAreaName(Territory a)
        {
            return appContext.GetTerritoryAreaName(a.AreaID);
        }

        //Determines if the territory has an area name
        private bool HasAreaLabel(Territory a)
        {
            return !string.IsNullOrWhiteSpace(appContext.GetTerritoryAreaName(a.AreaID));
        }

        //Gets the area name of the territory
        private string GetAreaLabel(Territory a)
        {
            return appContext.GetTerritoryAreaName(a.AreaID);
        }

        //Determines if the AreaDescription is empty
        private bool IsConvertedValueEmpty(Territory a)
        {
            // A blank or whitespace description counts as empty.
            return string.IsNullOrWhiteSpace(new TerritoryAreasNameConverter().Convert(new object[] { a.AreaID, appContext }, typeof(int), null, null).ToString());
        }

        //Gets the AreaDescription of the territory
        private object ConvertToDisplayValue(Territory a)
        {
            // The display and sort values both come from the same converter call, so sorting
            // follows the shown text.
            return new TerritoryAreasNameConverter().Convert(new object[] { a.AreaID, appContext }, typeof(int), null, null);
        }

        //Gets the AreaDescription of the territory
        private object ConvertToSortValue(Territory a)
        {
            return new TerritoryAreasNameConverter().Convert(new object[] { a.AreaID, appContext }, typeof(int), null, null);
        }
    }
}
