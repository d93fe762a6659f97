/*
 * Bindable state for a territory assignment screen: the current assignment's show-to lists and
 * campaign, lock and check-in/check-out flags, map image sizes and errors, map file checks,
 * assignment history, save-map view settings and dashboard filters and figures. Most setters skip
 * unchanged values, store the new one and raise change notifications, with names resolved through
 * StringResolver. Several getters read through DefaultTerritoryAssignment or SelectedTerritory and
 * return an empty list, null or false when these are null. Some setters also start follow-up work:
 * UpdateMapCompressedSize, DoLoadDashboardData or the UpdateSaveMapTerritoryBoundaryView callback.
 * Derived getters have no backing field and are recomputed on every read.
 */
namespace PublicSpeakerSharing
{
    internal sealed partial class TerritoryAssignmentViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Each get builds a new collection, so adding to or removing from the returned collection
        /// changes nothing stored. A change only reaches the assignment when a whole collection is
        /// assigned through the setter.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Person> SelectedShowToPersons
        {
            get
            {
                if (DefaultTerritoryAssignment == null)
                {
                    return new System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Person>();
                }

                // Keeps the persons for which IsShownToPublisher returns true, in the order they
                // appear in appContext.Persons.
                return new System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Person>(System.Linq.Enumerable.Where<NWS_Desktop.Models.Person>(appContext.Persons, new System.Func<NWS_Desktop.Models.Person, bool>(IsShownToPublisher)));
            }

            set
            {
                // Without a current assignment the value is dropped and no notification is raised.
                // With one, the setter never compares old and new, so it stores and notifies on
                // every set.
                if (DefaultTerritoryAssignment != null)
                {
                    NWS_Desktop.Models.TerritoryAssignment assignment = DefaultTerritoryAssignment;
                    System.Collections.Generic.List<int> ids;
                    // A null value goes through the null branch and then the check below, so it
                    // ends up as an empty list. Duplicate persons give duplicate IDs.
                    if (value == null)
                    {
                        ids = null;
                    }
                    else
                    {
                        ids = System.Linq.Enumerable.ToList<int>(System.Linq.Enumerable.Select<NWS_Desktop.Models.Person, int>(value, new System.Func<NWS_Desktop.Models.Person, int>((NWS_Desktop.Models.Person person) =>
                        {
                            return person.ID;
                        })));
                    }

                    if (ids == null)
                    {
                        ids = new System.Collections.Generic.List<int>();
                    }

                    // The assignment gets a freshly built list, so later changes to the caller's
                    // collection do not reach it.
                    assignment.ShowToPublisherIDs = ids;
                    RaisePropertyChanged(StringResolver.GetString(-280711774));
                }
            }
        }

        /// <summary>
        /// Enumerable.Cast throws InvalidCastException on any item that is not a Person. ToList
        /// runs the whole cast before the assignment, so on failure the stored IDs are left
        /// unchanged and no notification is raised.
        /// </summary>
        public void SetShowToPublishers(System.Collections.IEnumerable items)
        {
            if (DefaultTerritoryAssignment == null)
            {
                return;
            }

            // Null input stores an empty list. Duplicates in the input are kept as duplicate IDs.
            DefaultTerritoryAssignment.ShowToPublisherIDs = items == null ? new System.Collections.Generic.List<int>() : System.Linq.Enumerable.ToList<int>(System.Linq.Enumerable.Select<NWS_Desktop.Models.Person, int>(System.Linq.Enumerable.Cast<NWS_Desktop.Models.Person>(items), (NWS_Desktop.Models.Person person) => person.ID));
            RaisePropertyChanged(StringResolver.GetString(-280711774));
        }

        /// <summary>
        /// Same pattern as SetShowToPublishers, but for FieldServiceGroup items. Null input stores
        /// an empty list, duplicates are kept, and a non-FieldServiceGroup item throws before
        /// anything is stored.
        /// </summary>
        public void SetShowToFieldServiceGroups(System.Collections.IEnumerable items)
        {
            if (DefaultTerritoryAssignment == null)
            {
                return;
            }

            DefaultTerritoryAssignment.ShowToFieldServiceGroupIDs = items == null ? new System.Collections.Generic.List<int>() : System.Linq.Enumerable.ToList<int>(System.Linq.Enumerable.Select<NWS_Desktop.Models.FieldServiceGroup, int>(System.Linq.Enumerable.Cast<NWS_Desktop.Models.FieldServiceGroup>(items), (NWS_Desktop.Models.FieldServiceGroup group) =>
            {
                return group.ID;
            }));
            RaisePropertyChanged(StringResolver.GetString(-280714683));
        }

        /// <summary>
        /// The link to a campaign is held only as CampaignID, and 0 stands for none. Setting null
        /// stores 0.
        /// </summary>
        public NWS_Desktop.Models.TerritoryCampaign SelectedTerritoryCampaign
        {
            get
            {
                if (DefaultTerritoryAssignment == null)
                {
                    return null;
                }

                // Returns null when no campaign in appContext.TerritoryCampaignsList has a
                // matching ID, including when CampaignID is 0 and no campaign uses that ID.
                return System.Linq.Enumerable.FirstOrDefault<NWS_Desktop.Models.TerritoryCampaign>(appContext.TerritoryCampaignsList, (NWS_Desktop.Models.TerritoryCampaign campaign) =>
                {
                    return campaign.ID == DefaultTerritoryAssignment.CampaignID;
                });
            }

            set
            {
                // Compares IDs, not instances. With CampaignID 5, assigning any campaign object
                // whose ID is 5 neither writes nor notifies, and assigning null when CampaignID is
                // already 0 does nothing either.
                if (DefaultTerritoryAssignment != null && DefaultTerritoryAssignment.CampaignID != (value?.ID ?? 0))
                {
                    DefaultTerritoryAssignment.CampaignID = value?.ID ?? 0;
                    RaisePropertyChanged(StringResolver.GetString(-280709377));
                }
            }
        }

        /// <summary>
        /// PublisherUnLocked, ShowPublisherUnlock and ShowPublisherLock are all computed from this
        /// flag and have no setters, so any update to them in the view depends on the notifications
        /// raised here.
        /// </summary>
        public bool PublisherLocked
        {
            get
            {
                return publisherLocked;
            }

            set
            {
                if (publisherLocked != value)
                {
                    publisherLocked = value;
                    // Four notifications follow one change of the flag.
                    RaisePropertyChanged(StringResolver.GetString(-280711802));
                    RaisePropertyChanged(StringResolver.GetString(-280711780));
                    RaisePropertyChanged(StringResolver.GetString(-280711692));
                    RaisePropertyChanged(StringResolver.GetString(-280711730));
                }
            }
        }

        /// <summary>
        /// Computed from PublisherLocked on each read and has no notification of its own.
        /// </summary>
        public bool PublisherUnLocked
        {
            get
            {
                return !PublisherLocked;
            }
        }

        /// <summary>
        /// This and ShowPublisherLock share the first two conditions and differ only in the lock
        /// flag. With a selected, assigned territory exactly one of them is true. Otherwise both
        /// are false.
        /// </summary>
        public bool ShowPublisherUnlock
        {
            get
            {
                return SelectedTerritory != null && IsSelectedTerritoryAssigned && PublisherLocked;
            }
        }

        public bool ShowPublisherLock
        {
            get
            {
                return SelectedTerritory != null && IsSelectedTerritoryAssigned && !PublisherLocked;
            }
        }

        /// <summary>
        /// Backed by assignedDate. The value is held here and is not written to
        /// DefaultTerritoryAssignment.
        /// </summary>
        public System.Nullable<System.DateTime> CheckOutDate
        {
            get
            {
                return assignedDate;
            }

            set
            {
                if (assignedDate != value)
                {
                    assignedDate = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711898));
                }
            }
        }

        /// <summary>
        /// CanCheckOut and CanCheckIn differ in IsSelectedTerritoryAssigned, so they are never both
        /// true. CanCheckOut also needs a current assignment, so both can be false while a
        /// territory is selected.
        /// </summary>
        public bool CanCheckOut
        {
            get
            {
                return SelectedTerritory != null && DefaultTerritoryAssignment != null && !IsSelectedTerritoryAssigned;
            }
        }

        public bool CanCheckIn
        {
            get
            {
                return SelectedTerritory != null && IsSelectedTerritoryAssigned;
            }
        }

        public System.Nullable<System.DateTime> CheckInDate
        {
            get
            {
                return checkInDate;
            }

            set
            {
                if (checkInDate != value)
                {
                    checkInDate = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711885));
                }
            }
        }

        /// <summary>
        /// False when there is no assignment or no DateAssigned. Otherwise the due date is
        /// DateAssigned plus TerritoriesOverduePeriod months, and the result is true once the local
        /// date is past it.
        /// </summary>
        public bool IsOverdue
        {
            get
            {
                if (DefaultTerritoryAssignment != null)
                {
                    if (DefaultTerritoryAssignment.DateAssigned.HasValue)
                    {
                        // Only calendar days are compared: today is taken at midnight and the due
                        // date is cut to its date, so the time of day in DateAssigned has no
                        // effect.
                        System.DateTime today = System.DateTime.Now.Date;
                        // AddMonths keeps the day of the month, or moves it to the month's last
                        // day if that day does not exist. With a period of 4, an assignment is
                        // overdue only from the day after the same day four months later. With a
                        // period of 0 it is overdue from the next day.
                        System.DateTime dueDate = DefaultTerritoryAssignment.DateAssigned.Value.AddMonths(appContext.CongregationTerritory.TerritoriesOverduePeriod);
                        return today > dueDate.Date;
                    }
                }

                return false;
            }
        }

        public NWS_Desktop.Models.TerritoryAssignment SelectedHistoricTerritoryAssignment
        {
            get
            {
                return lastAssignment;
            }

            set
            {
                if (lastAssignment != value)
                {
                    lastAssignment = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711923));
                }
            }
        }

        /// <summary>
        /// Holds a reference to the map image and raises one notification on change.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage SelectedTerritoryMap
        {
            get
            {
                return bitmapImage;
            }

            set
            {
                if (bitmapImage != value)
                {
                    bitmapImage = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711817));
                }
            }
        }

        /// <summary>
        /// Backed by lastTicks. Setting it raises two notifications.
        /// </summary>
        public long MapOriginalSize
        {
            get
            {
                return lastTicks;
            }

            set
            {
                if (lastTicks != value)
                {
                    lastTicks = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711864));
                    RaisePropertyChanged(StringResolver.GetString(-280712026));
                }
            }
        }

        public string MapOriginalSizeText
        {
            get
            {
                // Integer division by 1024 truncates before the resolved suffix is appended. For
                // example, 1536 shows as 1, and any value below 1024 shows as 0.
                return (MapOriginalSize / 1024L).ToString() + StringResolver.GetString(-280708880);
            }
        }

        public long MapCompressedSize
        {
            get
            {
                return mapCompressedSize;
            }

            set
            {
                if (mapCompressedSize != value)
                {
                    mapCompressedSize = value;
                    RaisePropertyChanged(StringResolver.GetString(-280712008));
                    RaisePropertyChanged(StringResolver.GetString(-280712048));
                    RaisePropertyChanged(StringResolver.GetString(-280711948));
                    RaisePropertyChanged(StringResolver.GetString(-280711977));
                }
            }
        }

        public string MapCompressedSizeText
        {
            get
            {
                return (MapCompressedSize / 1024L).ToString() + StringResolver.GetString(-280708880);
            }
        }

        /// <summary>
        /// Uses the same limit as CanSaveAndCompress. A size equal to MAX_MAP_IMAGE_SIZE is still
        /// black and still saveable. One more than the limit turns red and blocks saving.
        /// </summary>
        public System.Windows.Media.Brush MapCompressedSizeTextColor
        {
            get
            {
                if (MapCompressedSize <= NWS_Desktop.UI_Objects.ProgramConstants.MAX_MAP_IMAGE_SIZE)
                {
                    return System.Windows.Media.Brushes.Black;
                }

                return System.Windows.Media.Brushes.Red;
            }
        }

        /// <summary>
        /// Backed by imageQuality. The two notifications are raised before UpdateMapCompressedSize
        /// runs, and that call happens only when the value actually changes.
        /// </summary>
        public int MapCompressionQuality
        {
            get
            {
                return imageQuality;
            }
            set
            {
                if (imageQuality != value)
                {
                    imageQuality = value;
                    RaisePropertyChanged(StringResolver.GetString(-280712146));
                    RaisePropertyChanged(StringResolver.GetString(-280712190));
                    UpdateMapCompressedSize();
                }
            }
        }

        public string MapCompressionQualityText
        {
            get
            {
                return MapCompressionQuality.ToString() + StringResolver.GetString(-280949905);
            }
        }

        /// <summary>
        /// Backed by hasPendingChanges. Setting it raises one notification.
        /// </summary>
        public bool MapUploadingDownloading
        {
            get
            {
                return hasPendingChanges;
            }

            set
            {
                if (hasPendingChanges != value)
                {
                    hasPendingChanges = value;
                    RaisePropertyChanged(StringResolver.GetString(-280712094));
                }
            }
        }

        /// <summary>
        /// Setting it raises two notifications.
        /// </summary>
        public string MapLoadError
        {
            get
            {
                return mapLoadError;
            }

            set
            {
                if (mapLoadError != value)
                {
                    mapLoadError = value;
                    RaisePropertyChanged(StringResolver.GetString(-280712128));
                    RaisePropertyChanged(StringResolver.GetString(-280712099));
                }
            }
        }

        /// <summary>
        /// An error text made only of whitespace counts as no error.
        /// </summary>
        public bool IsMapLoadError
        {
            get
            {
                return !string.IsNullOrWhiteSpace(MapLoadError);
            }
        }

        /// <summary>
        /// True only when the selected territory has both a non-blank MapFileName and a non-blank
        /// MapDownloadURL.
        /// </summary>
        public bool SelectedMapUploaded
        {
            get
            {
                return SelectedTerritory != null && !string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName) && !string.IsNullOrWhiteSpace(SelectedTerritory.MapDownloadURL);
            }
        }

        public bool SelectedTerritoryHasMap
        {
            get
            {
                return SelectedTerritory != null && !string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName);
            }
        }

        public bool IsSelectedTerritoryMapPDF
        {
            get
            {
                // The first condition guarantees SelectedTerritory is not null before its
                // MapFileName is used. GetExtension returns the extension with its leading dot,
                // and it is upper-cased before it is compared with the resolved string.
                return SelectedTerritoryHasMap && System.IO.Path.GetExtension(NWS_Desktop.UI_Objects.ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName).ToUpper() == StringResolver.GetString(-280708881);
            }
        }

        public bool SelectedTerritoryMapMissing
        {
            get
            {
                // File.Exists hits the disk on every read. The path is built by plain string
                // concatenation, so the folder value has to carry its own trailing separator.
                return SelectedTerritory != null && !string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName) && !System.IO.File.Exists(NWS_Desktop.UI_Objects.ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName);
            }
        }

        public bool SelectedTerritoryMapMissingCanDownload
        {
            get
            {
                // Equals SelectedTerritoryMapMissing with one more condition: a non-blank
                // MapDownloadURL.
                return SelectedTerritory != null && !string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName) && !string.IsNullOrWhiteSpace(SelectedTerritory.MapDownloadURL) && !System.IO.File.Exists(NWS_Desktop.UI_Objects.ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName);
            }
        }

        /// <summary>
        /// Each read rebuilds the list from appContext.TerritoryAssignmentsList. Entries for the
        /// selected territory come first where AllowSelfAssign is true, then where it is false.
        /// Inside each group, the newest DateAssigned comes first.
        /// </summary>
        public System.Collections.Generic.List<NWS_Desktop.Models.TerritoryAssignment> TerritoryAssignmentsHistory
        {
            get
            {
                if (SelectedTerritory == null)
                {
                    return new System.Collections.Generic.List<NWS_Desktop.Models.TerritoryAssignment>();
                }

                // The default comparer puts null below any date, so in this descending order the
                // assignments with no DateAssigned come last within their AllowSelfAssign group.
                return System.Linq.Enumerable.ToList<NWS_Desktop.Models.TerritoryAssignment>(System.Linq.Enumerable.ThenByDescending<NWS_Desktop.Models.TerritoryAssignment, System.Nullable<System.DateTime>>(System.Linq.Enumerable.OrderByDescending<NWS_Desktop.Models.TerritoryAssignment, bool>(System.Linq.Enumerable.Where<NWS_Desktop.Models.TerritoryAssignment>(appContext.TerritoryAssignmentsList, (NWS_Desktop.Models.TerritoryAssignment assignment) =>
                {
                    return assignment.TerritoryID == SelectedTerritory.ID;
                }), (NWS_Desktop.Models.TerritoryAssignment assignment) => assignment.AllowSelfAssign), (NWS_Desktop.Models.TerritoryAssignment assignment) => assignment.DateAssigned));
            }
        }

        /// <summary>
        /// Gives whatever CanSelfAssignFromHistory returns, evaluated again on every read.
        /// </summary>
        public bool AreTerritoryAssignmentsHistoryDatesValid
        {
            get
            {
                return CanSelfAssignFromHistory();
            }
        }

        public bool CanSaveAndCompress
        {
            get
            {
                return MapCompressedSize <= NWS_Desktop.UI_Objects.ProgramConstants.MAX_MAP_IMAGE_SIZE;
            }
        }

        public string FineZoomingEnabledDisabled
        {
            get
            {
                // Overlay indexes 0 and 1 give the disabled text. Any other index, including a
                // negative one, gives the enabled text.
                if (appContext.Settings.SelectedMapOverlayIndex == 0 || appContext.Settings.SelectedMapOverlayIndex == 1)
                {
                    return appContext.ProgramUI.FineZoomingDisabled;
                }

                return appContext.ProgramUI.FineZoomingEnabled;
            }
        }

        /// <summary>
        /// This and the two settings below read and write appContext.Settings directly, so their
        /// values live in the shared settings object and not in this view model.
        /// </summary>
        public int SaveMapViewBackgroundOpacity
        {
            get
            {
                return appContext.Settings.SaveMapViewBackgroundOpacity;
            }

            set
            {
                if (appContext.Settings.SaveMapViewBackgroundOpacity != value)
                {
                    appContext.Settings.SaveMapViewBackgroundOpacity = value;
                    RaisePropertyChanged(StringResolver.GetString(-280839986));
                    // The callback is optional. With no handler attached, the null-conditional
                    // call does nothing and only the setting and the notification change.
                    UpdateSaveMapTerritoryBoundaryView?.Invoke();
                }
            }
        }

        public int SaveMapViewTerritoryBoundaryThickness
        {
            get
            {
                return appContext.Settings.SaveMapViewTerritoryBoundaryThickness;
            }

            set
            {
                if (appContext.Settings.SaveMapViewTerritoryBoundaryThickness != value)
                {
                    appContext.Settings.SaveMapViewTerritoryBoundaryThickness = value;
                    RaisePropertyChanged(StringResolver.GetString(-280840149));
                    UpdateSaveMapTerritoryBoundaryView?.Invoke();
                }
            }
        }

        public int SaveMapViewTerritoryBoundaryOpacity
        {
            get
            {
                return appContext.Settings.SaveMapViewTerritoryBoundaryOpacity;
            }

            set
            {
                if (appContext.Settings.SaveMapViewTerritoryBoundaryOpacity != value)
                {
                    appContext.Settings.SaveMapViewTerritoryBoundaryOpacity = value;
                    RaisePropertyChanged(StringResolver.GetString(-280840161));
                    UpdateSaveMapTerritoryBoundaryView?.Invoke();
                }
            }
        }

        /// <summary>
        /// Backed by ComparisonPeriodIndex. Two notifications are raised before DoLoadDashboardData
        /// reloads the figures, and only when the index actually changes.
        /// </summary>
        public int SelectedComparisonPeriodTypeIndex
        {
            get
            {
                return ComparisonPeriodIndex;
            }

            set
            {
                if (ComparisonPeriodIndex != value)
                {
                    ComparisonPeriodIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280626443));
                    RaisePropertyChanged(StringResolver.GetString(-280711256));
                    DoLoadDashboardData();
                }
            }
        }

        public NWS_Desktop.UI_Objects.Enums.ComparisonPeriodType SelectedComparisonPeriodType
        {
            get
            {
                // A plain cast with no range check: an index that matches no member of
                // ComparisonPeriodType gives an unnamed enum value, not an error.
                return (NWS_Desktop.UI_Objects.Enums.ComparisonPeriodType)SelectedComparisonPeriodTypeIndex;
            }
        }

        /// <summary>
        /// Backed by defaultPageNumber. A change raises one notification and then reloads the
        /// dashboard data.
        /// </summary>
        public int SelectedDashboardTerritoryTypeIndex
        {
            get
            {
                return defaultPageNumber;
            }

            set
            {
                if (defaultPageNumber != value)
                {
                    defaultPageNumber = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711275));
                    DoLoadDashboardData();
                }
            }
        }

        /// <summary>
        /// Backed by pageIndex. A change raises two notifications and then reloads the dashboard
        /// data.
        /// </summary>
        public int SelectedDashboardTerritoryCategoryIndex
        {
            get
            {
                return pageIndex;
            }

            set
            {
                if (pageIndex != value)
                {
                    pageIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711169));
                    RaisePropertyChanged(StringResolver.GetString(-280711379));
                    DoLoadDashboardData();
                }
            }
        }

        public NWS_Desktop.Models.TerritoryCategory SelectedDashboardTerritoryCategory
        {
            get
            {
                // ElementAtOrDefault returns null for an index outside
                // appContext.TerritoryCategoriesListWithAll, for example -1 or the list's count,
                // so callers must handle a null category.
                return System.Linq.Enumerable.ElementAtOrDefault<NWS_Desktop.Models.TerritoryCategory>(appContext.TerritoryCategoriesListWithAll, SelectedDashboardTerritoryCategoryIndex);
            }
        }

        /// <summary>
        /// Like the other dashboard counts and texts below, this stores the figure and raises one
        /// notification when it changes.
        /// </summary>
        public int DashboardTotalTerritoriesCount
        {
            get
            {
                return dashboardTotalTerritoriesCount;
            }

            set
            {
                if (dashboardTotalTerritoriesCount != value)
                {
                    dashboardTotalTerritoriesCount = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711404));
                }
            }
        }

        public int DashboardAssignedTerritoriesCount
        {
            get
            {
                return dashboardAssignedTerritoriesCount;
            }

            set
            {
                if (dashboardAssignedTerritoriesCount != value)
                {
                    dashboardAssignedTerritoriesCount = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711309));
                }
            }
        }

        public int DashboardUnassignedTerritoriesCount
        {
            get
            {
                return dashboardUnassignedTerritoriesCount;
            }

            set
            {
                if (dashboardUnassignedTerritoriesCount != value)
                {
                    dashboardUnassignedTerritoriesCount = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711333));
                }
            }
        }

        public int DashboardCompletedTerritoriesCount
        {
            get
            {
                return dashboardCompletedTerritoriesCount;
            }

            set
            {
                // Unlike the other dashboard figures, this setter neither compares values nor
                // raises a notification, so bound views show the new count only when a re-read is
                // triggered some other way.
                dashboardCompletedTerritoriesCount = value;
            }
        }

        public string DashboardCompletedTerritoriesText
        {
            get
            {
                return dashboardCompletedTerritoriesText;
            }

            set
            {
                if (dashboardCompletedTerritoriesText != value)
                {
                    dashboardCompletedTerritoriesText = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711539));
                }
            }
        }

        public int DashboardCurrentlyBeingWorkedTerritoriesCount
        {
            get
            {
                return dashboardCurrentlyBeingWorkedTerritoriesCount;
            }

            set
            {
                if (dashboardCurrentlyBeingWorkedTerritoriesCount != value)
                {
                    dashboardCurrentlyBeingWorkedTerritoriesCount = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711435));
                }
            }
        }

        public int DashboardNotWorkedTerritoriesCount
        {
            get
            {
                return dashboardNotWorkedTerritoriesCount;
            }

            set
            {
                if (dashboardNotWorkedTerritoriesCount != value)
                {
                    dashboardNotWorkedTerritoriesCount = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711647));
                }
            }
        }

        public string AverageTimeToCompleteTerritoryText
        {
            get
            {
                return averageTimeToCompleteText;
            }

            set
            {
                if (averageTimeToCompleteText != value)
                {
                    averageTimeToCompleteText = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711672));
                }
            }
        }

        public string EstimatedTimeToCompleteTerritoryText
        {
            get
            {
                return estimatedTimeToCompleteText;
            }

            set
            {
                if (estimatedTimeToCompleteText != value)
                {
                    estimatedTimeToCompleteText = value;
                    RaisePropertyChanged(StringResolver.GetString(-280711565));
                }
            }
        }
    }
}
