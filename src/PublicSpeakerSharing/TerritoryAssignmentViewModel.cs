/*
 * View-model state for a WPF territory screen: which category, filter, sub-filter, search text and
 * territory are selected, plus the flags for the map's editing modes. Setters compare before
 * assigning and then raise change notifications for every computed property that reads the changed
 * value, so bindings to derived flags such as CanAddAddresses stay current. Most selection changes
 * also call UpdateFilteredTerritories, and several call back into the view through Action
 * properties the view assigns after construction. Lookup lists, UI strings and access rights are
 * read live from the CongregationDataViewModel passed to the constructor, so each read of a
 * derived property reflects that context at that moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using ThinkGeo.Core;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing {
    internal sealed partial class TerritoryAssignmentViewModel : MicroMvvm.ObservableObject {
        #region Variables

        private MapMode mapMode;
        private bool hasLoadedMap;
        /// <summary>
        /// Stored from the constructor's mainViewModel argument; read-only after construction.
        /// </summary>
        private readonly MainViewModel dataProvider;
        /// <summary>
        /// Shared context that supplies the category, area, person and service-group lists, the
        /// ProgramUI strings and the access checks that the properties below read on every access.
        /// </summary>
        private readonly CongregationDataViewModel appContext;
        private System.Threading.CancellationTokenSource cancelTokenSource;
        private bool loadingInProgress;
        private bool mapLoadingInProgress;
        /// <summary>
        /// Index into appContext.TerritoryCategoriesListWithAll, not a category ID; -1 or an index
        /// past the end makes SelectedTerritoryCategory null.
        /// </summary>
        private int selectedCategoryIndex;
        private int selectedFilterIndex;
        /// <summary>
        /// Key chosen from TerritoryFilterDataList, so its meaning depends on selectedFilterIndex:
        /// a position in TerritoryTypes, an area ID, a person ID or a service group ID, with -1 for
        /// the All entry.
        /// </summary>
        private int selectedDataId;
        private string searchTextValue;
        private int moveAddressCategoryIndex;
        private Territory currentTerritory;
        private int currentDataSize;
        private TerritoryCategory editCategory;
        private bool drawingShape;
        private bool editingShape;
        private bool editingAddressMarker;
        private bool selectingAddressMarkers;
        private bool hasAddressMarkersSelected;
        private bool addingEditingLabels;
        private bool movingLabels;
        private TerritoryArea editArea;
        private TerritoryAddress currentAddress;
        private Territory lastTerritory;
        private int addressTypeFilterIndex;
        private int areaIndexCache;
        private TerritoryAddressApartment currentApartment;
        private Territory moveTerritory;
        private TerritoryCategory moveCategory;
        private TerritoryArea moveArea;
        private TerritoryLabel currentLabel;
        private bool convertAvailable;
        private bool convertAtHome;
        private bool convertDoNotCall;
        private bool convertCustom1;
        private bool convertCustom2;
        private bool convertCustom3;
        private int assignmentCount;
        private TerritoryAssignment currentAssignment;
        private int assignToTypeIndex;
        private string assignSearchText;
        private List<Person> personList;
        private Person selectedPerson;
        private List<FieldServiceGroup> fieldServiceGroupList;
        private FieldServiceGroup selectedFieldServiceGroup;
        private List<PublicSpeakerCongregation> publicSpeakerCongregations;
        private PublicSpeakerCongregation selectedPublicSpeakerCongregation;
        private bool publisherLocked;
        private DateTime? assignedDate;
        private DateTime? checkInDate;
        private TerritoryAssignment lastAssignment;
        private long lastTicks;
        private long mapCompressedSize;
        private bool hasPendingChanges;
        private int pageIndex;
        private int dashboardTotalTerritoriesCount;
        private int dashboardAssignedTerritoriesCount;
        private int dashboardUnassignedTerritoriesCount;
        private int dashboardCompletedTerritoriesCount;
        private string dashboardCompletedTerritoriesText;
        private int dashboardCurrentlyBeingWorkedTerritoriesCount;
        private int dashboardNotWorkedTerritoriesCount;
        private string averageTimeToCompleteText;
        private string estimatedTimeToCompleteText;

        private string searchHint = string.Empty;
        private string mapTitleText = string.Empty;
        private string addressFilterText = string.Empty;

        /// <summary>
        /// Starting column widths before the view sets its own.
        /// </summary>
        private int leftRightColumnMaxWidth = 575;
        private double centerColumnWidth = 450;
        private ObservableCollection<Territory> territoriesFiltered = new ObservableCollection<Territory>();
        private ObservableCollection<Territory> territoriesMoveAddress = new ObservableCollection<Territory>();
        /// <summary>
        /// Looked up when the instance is built, so Application.Current must exist then;
        /// TryFindResource returns null when "Button_A" is not found, and casting null to Style
        /// leaves the field null without throwing.
        /// </summary>
        private Style addressButtonsStyle = (Style)Application.Current.TryFindResource("Button_A");
        private ObservableCollection<TerritoryAddressApartment> apartmentList = new ObservableCollection<TerritoryAddressApartment>();
        private int apartmentRange = 10;
        private bool convertNotHome = true;
        private BitmapImage bitmapImage = new BitmapImage();
        private int imageQuality = 90;
        private string mapLoadError = string.Empty;
        /// <summary>
        /// A plain public field, so changes to it raise no property notification.
        /// </summary>
        public int ComparisonPeriodIndex = 1;
        private int defaultPageNumber = 1;
        public ObservableCollection<ColorOption> OverviewItems = new ObservableCollection<ColorOption>();
        public ObservableCollection<ColorOption> CompletedPerMonthItems = new ObservableCollection<ColorOption>();
        /// <summary>
        /// Public dictionaries keyed by ID; nothing in this class fills them.
        /// </summary>
        public Dictionary<int, string> categoryNameMap = new Dictionary<int, string>();
        public Dictionary<int, string> areaNameMap = new Dictionary<int, string>();
        public Dictionary<int, string> personNameMap = new Dictionary<int, string>();

        /// <summary>
        /// DefaultValueHandling.Ignore makes Json.NET leave out any member whose value equals its
        /// type's default (0, null, false) when serializing, and skip such members when populating.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore };
        #endregion Variables

        /// <summary>
        /// Stores both references without null checks; the properties that read appContext throw if
        /// it was null.
        /// </summary>
        public TerritoryAssignmentViewModel(CongregationDataViewModel context, MainViewModel mainViewModel) {
            appContext = context;
            dataProvider = mainViewModel;
        }

        /// <summary>
        /// Adds the NewFromPublisher marker to notes once. notes is split on '\n' and each piece's
        /// trailing '\r' is trimmed, so "Gate\r\nMARK" counts as holding the marker and comes back
        /// unchanged. "Gate" becomes "Gate" + Environment.NewLine + marker, while null or
        /// whitespace-only notes become the marker alone. A marker line with extra spaces does not
        /// match, so a second copy would be appended. programUI must not be null, since every path
        /// that does not return early reads it.
        /// </summary>
        public static string AppendNewFromPublisher(string notes, ProgramUI programUI) {
            if (notes != null && notes.Split('\n').Any(line => line.TrimEnd('\r') == programUI.NewFromPublisher)) {
                return notes;
            }
            if (!string.IsNullOrWhiteSpace(notes)) {
                return notes + Environment.NewLine + programUI.NewFromPublisher;
            }
            return programUI.NewFromPublisher;
        }

        #region Delegates Actions

        /// <summary>
        /// Every callback starts as a no-op lambda, so the view model can invoke one before the
        /// view assigns it; the ?.Invoke calls below also cope with a view that assigns null.
        /// </summary>
        private Action refreshCategoryLayersHandler = () => { };
        private Action territorySelectedHandler = () => { };
        /// <summary>
        /// Public field rather than a wrapped property, so the view can replace it directly.
        /// </summary>
        public Action RefreshTerritories = () => { };
        private Action addressSelectedHandler = () => { };
        private Action<TerritoryAddress, PointShape> showLocatedAddressHandler = (e, i) => { };
        private Action changeOverlayHandler = () => { };
        private Action addAddressesHandler = () => { };
        private Action addLabelsHandler = () => { };
        private Action findKingdomHallHandler = () => { };
        private Action saveBoundaryViewHandler = () => { };
        private Action moveLabelsHandler = () => { };

        /// <summary>
        /// Setting any of these replaces the stored delegate; it does not combine with the previous
        /// one.
        /// </summary>
        public Action RefreshTerritoryCategoryLayers { get => refreshCategoryLayersHandler; set => refreshCategoryLayersHandler = value; }
        public Action TerritorySelected { get => territorySelectedHandler; set => territorySelectedHandler = value; }
        public Action TerritoryAddressSelected { get => addressSelectedHandler; set => addressSelectedHandler = value; }
        /// <summary>  Action to call from the view to show a located address (e) on the map (at point i).
        /// <para> This action should call ViewModel.SetMapClick() in the view. </para>
        /// </summary> 
        public Action<TerritoryAddress, PointShape> ShowLocatedAddressOnMap { get => showLocatedAddressHandler; set => showLocatedAddressHandler = value; }
        public Action ChangeMapOverly { get => changeOverlayHandler; set => changeOverlayHandler = value; }
        public Action AddAddressesToMap { get => addAddressesHandler; set => addAddressesHandler = value; }
        public Action AddLabelsToMap { get => addLabelsHandler; set => addLabelsHandler = value; }
        public Action FindKingdomHallAddress { get => findKingdomHallHandler; set => findKingdomHallHandler = value; }
        public Action UpdateSaveMapTerritoryBoundaryView { get => saveBoundaryViewHandler; set => saveBoundaryViewHandler = value; }
        public Action MoveLabelsAction { get => moveLabelsHandler; set => moveLabelsHandler = value; }
        #endregion Delegates Actions

        #region Properties

        /// <summary>
        /// Same pattern as the other setters: only a real change stores the value and raises the
        /// notification.
        /// </summary>
        public bool IsLoading { get => loadingInProgress; set { if (loadingInProgress != value) { loadingInProgress = value; RaisePropertyChanged(nameof(IsLoading)); } } }
        public bool IsMapLoading { get => mapLoadingInProgress; set { if (mapLoadingInProgress != value) { mapLoadingInProgress = value; RaisePropertyChanged(nameof(IsMapLoading)); } } }
        public int TerritoriesLeftRightColumnMaxWidth { get => leftRightColumnMaxWidth; set { if (leftRightColumnMaxWidth != value) { leftRightColumnMaxWidth = value; RaisePropertyChanged(nameof(TerritoriesLeftRightColumnMaxWidth)); } } }
        public double TerritoriesCenterColumnWidth {
            get => centerColumnWidth;
            set {
                if (centerColumnWidth != value) {
                    centerColumnWidth = value;
                    RaisePropertyChanged(nameof(TerritoriesCenterColumnWidth));
                    // Runs only when the width actually changes, after the notification.
                    UpdateAddressButtonsStyle();
                }
            }
        }

        /// <summary>
        /// True when either the congregation's country code or its Kingdom Hall address is blank;
        /// it is evaluated on every read and nothing here raises a notification for it.
        /// </summary>
        public bool ShowConfirmLocation => string.IsNullOrWhiteSpace(appContext.Congregation.CountryCode) || string.IsNullOrWhiteSpace(appContext.Congregation.KingdomHallAddress);

        //TERRITORIES

        public int SelectedTerritoryCategoryIndex {
            get => selectedCategoryIndex;

            // Order: notify, refilter, refresh the category layers, then drop the selected
            // territory if it belongs to another category. The drop is skipped for -1 and when
            // either the category or the territory is null. A category with ID 5 and a territory
            // in category 7 therefore clears the territory, which in turn resets the address and
            // assignment state through SelectedTerritory's setter.
            set {
                if (selectedCategoryIndex != value) {
                    selectedCategoryIndex = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryCategoryIndex));
                    RaisePropertyChanged(nameof(SelectedTerritoryCategory));
                    UpdateFilteredTerritories();
                    RefreshTerritoryCategoryLayers?.Invoke();
                    if (value != -1 && SelectedTerritoryCategory is not null && SelectedTerritory is not null && SelectedTerritoryCategory.ID != SelectedTerritory.CategoryID) {
                        SelectedTerritory = null;
                    }
                }
            }
        }

        /// <summary>
        /// ElementAtOrDefault returns null for -1 or an out-of-range index rather than throwing.
        /// </summary>
        public TerritoryCategory SelectedTerritoryCategory => appContext.TerritoryCategoriesListWithAll.ElementAtOrDefault(SelectedTerritoryCategoryIndex);
        public int SelectedTerritoryFilterIndex {
            get => selectedFilterIndex;

            // Changing the filter kind also changes the sub-filter choices, so
            // TerritoryFilterDataList and CanSelectSubFilter are raised. SelectedTerritoryDataID
            // is not reset here and keeps its old key.
            set {
                if (selectedFilterIndex != value) {
                    selectedFilterIndex = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryFilterIndex));
                    RaisePropertyChanged(nameof(TerritoryFilterDataList));
                    RaisePropertyChanged(nameof(CanSelectSubFilter));
                    UpdateFilteredTerritories();
                    RefreshTerritoryCategoryLayers?.Invoke();
                }
            }
        }
        /// <summary>
        /// Only filter kinds 1 to 4 have a sub-filter list; other values offer only the All entry.
        /// </summary>
        public bool CanSelectSubFilter => SelectedTerritoryFilterIndex == 1 || SelectedTerritoryFilterIndex == 2 || SelectedTerritoryFilterIndex == 3 || SelectedTerritoryFilterIndex == 4;

        /// <summary>
        /// Built fresh on every read, so changes to the context lists show up once this property is
        /// raised. Key -1 is reserved for the All entry.
        /// </summary>
        public Dictionary<int, string> TerritoryFilterDataList {
            get {
                var list = new Dictionary<int, string> {
                    { -1, appContext.ProgramUI.All },
                };

                if (SelectedTerritoryFilterIndex == 1) { // Types
                    // Types are keyed by their position in TerritoryTypes, e.g. the third type
                    // gets key 2.
                    foreach (string type in appContext.ProgramUI.TerritoryTypes) {
                        list.Add(appContext.ProgramUI.TerritoryTypes.IndexOf(type), type);
                    }

                } else if (SelectedTerritoryFilterIndex == 2) {  // Areas
                    foreach (var area in appContext.TerritoryAreasList) {
                        list.Add(area.ID, area.Name);
                    }

                } else if (SelectedTerritoryFilterIndex == 3) {  // Publishers
                    // ContainsKey keeps only the first person for each ID, so a repeated entry in
                    // PersonListAssignTerritory is shown once.
                    foreach (var person in appContext.PersonListAssignTerritory) {
                        if (!list.ContainsKey(person.ID)) {
                            list.Add(person.ID, person.FullNameReverseComma);
                        }
                    }

                } else if (SelectedTerritoryFilterIndex == 4) {  // Service Groups
                    // Only groups with no ServiceOverseers are listed; as with persons, the first
                    // group for each ID wins.
                    foreach (var group in appContext.FieldServiceGroupsList.Where(e => !e.ServiceOverseers.Any())) {
                        if (!list.ContainsKey(group.ID)) {
                            list.Add(group.ID, group.Name);
                        }
                    }
                }
                return list;
            }
        }

        public int SelectedTerritoryDataID {
            get => selectedDataId;

            // Refilters on every change, but refreshes the map layers only when filtering by area
            // (filter index 2), the only sub-filter the layer display depends on.
            set {
                if (selectedDataId != value) {
                    selectedDataId = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryDataID));
                    UpdateFilteredTerritories();

                    if (SelectedTerritoryFilterIndex == 2) {
                        RefreshTerritoryCategoryLayers?.Invoke(); // Update category layers for by territory areas display
                    }
                }
            }
        }

        public string TerritoriesSearchText {
            get => searchTextValue;

            // The list is refiltered at once, and QueueTerritoryRefreshResults is called after
            // that for each changed value.
            set {
                if (searchTextValue != value) {
                    searchTextValue = value;
                    RaisePropertyChanged(nameof(TerritoriesSearchText));
                    UpdateFilteredTerritories();
                    QueueTerritoryRefreshResults();
                }
            }
        }

        public ObservableCollection<Territory> TerritoriesListFiltered {
            get => territoriesFiltered;
            set {
                if (territoriesFiltered != value) {
                    territoriesFiltered = value;
                    RaisePropertyChanged(nameof(TerritoriesListFiltered));
                }
            }
        }

        public int SelectedTerritoryCategoryIndexMoveAddress {
            get => moveAddressCategoryIndex;

            set {
                if (moveAddressCategoryIndex != value) {
                    moveAddressCategoryIndex = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryCategoryIndexMoveAddress));
                    RaisePropertyChanged(nameof(SelectedTerritoryCategoryMoveAddress));
                    // Only the move-address list is refiltered; the main filtered list and the map
                    // layers are left as they are.
                    UpdateFilteredTerritoriesMoveAddress();
                }
            }
        }

        public TerritoryCategory SelectedTerritoryCategoryMoveAddress => appContext.TerritoryCategoriesListWithAll.ElementAtOrDefault(SelectedTerritoryCategoryIndexMoveAddress);

        public ObservableCollection<Territory> TerritoriesListMoveAddress {
            get => territoriesMoveAddress;
            set {
                if (territoriesMoveAddress != value) {
                    territoriesMoveAddress = value;
                    RaisePropertyChanged(nameof(TerritoriesListMoveAddress));
                }
            }
        }

        public Territory SelectedTerritory {
            get => currentTerritory;

            // Order matters: the field is assigned first, so ClearInvalidMapDownloadUrl and
            // LoadDefaultTerritoryAssignment work on the new territory. The address is cleared
            // after the territory properties are raised, and the view's TerritorySelected callback
            // runs only for a non-null territory, after all of that state is in place.
            set {
                if (currentTerritory != value) {
                    currentTerritory = value;
                    ClearInvalidMapDownloadUrl();

                    RaisePropertyChanged(nameof(SelectedTerritory));
                    RaisePropertyChanged(nameof(IsTerritorySelected));

                    LoadDefaultTerritoryAssignment();
                    RaiseAllTerritoryProperties();

                    SelectedTerritoryAddress = null;
                    if (value != null) {
                        TerritorySelected?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Changes the territory object itself, with no notification. A MapDownloadURL containing
        /// "/blob/" in any letter case, such as "/BLOB/", is set to an empty string; blank URLs and
        /// a null selection are left alone.
        /// </summary>
        private void ClearInvalidMapDownloadUrl() {
            if (SelectedTerritory is not null && !string.IsNullOrWhiteSpace(SelectedTerritory.MapDownloadURL) && SelectedTerritory.MapDownloadURL.IndexOf("/blob/", StringComparison.OrdinalIgnoreCase) >= 0) {
                SelectedTerritory.MapDownloadURL = string.Empty;
            }
        }

        public bool IsTerritorySelected => SelectedTerritory is not null;

        /// <summary>
        /// Reads 0 when nothing is selected. The setter writes only to a selected territory whose
        /// number differs, but it raises the notifications and refilters on every call, even when
        /// nothing changed.
        /// </summary>
        public int SelectedTerritoryNumber {
            get => SelectedTerritory?.Number ?? 0;
            set {
                if (SelectedTerritory != null && SelectedTerritory.Number != value) {
                    SelectedTerritory.Number = value;
                }
                RaisePropertyChanged(nameof(SelectedTerritoryNumber));
                RaisePropertyChanged(nameof(WarnNoTerritoryNumber));
                RaisePropertyChanged(nameof(SelectedTerritoryDisplayName));
                UpdateFilteredTerritories();
            }
        }
        /// <summary>
        /// Number 0 means unset here, so the warning shows for a selected territory whose number is
        /// 0 and never when none is selected.
        /// </summary>
        public bool WarnNoTerritoryNumber => IsTerritorySelected && SelectedTerritoryNumber == 0;

        /// <summary>
        /// Computed on every read by appContext from the first argument, 0, and the territory
        /// object.
        /// </summary>
        public string SelectedTerritoryDisplayName => appContext.GetDbTerritoryDisplayNumberById(0, SelectedTerritory);

        public int SelectedTerritoryDataSize {
            get => currentDataSize;
            set {
                if (currentDataSize != value) {
                    currentDataSize = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryDataSize));
                    RaisePropertyChanged(nameof(SelectedTerritoryDataSizeText));
                    RaisePropertyChanged(nameof(SelectedTerritoryVeryLargeWarning));
                }
            }
        }

        /// <summary>
        /// The size is placed into the LabelTerritorySize format string, and the kilobyte unit is
        /// appended after it.
        /// </summary>
        public string SelectedTerritoryDataSizeText => string.Format(CommonStrings.LabelTerritorySize, SelectedTerritoryDataSize) + CommonStrings.UnitKilobytes;

        /// <summary>
        /// Strictly greater than the limit, so a size equal to MAX_TERRITORY_DATA_SIZE_WARNING
        /// gives no warning.
        /// </summary>
        public bool SelectedTerritoryVeryLargeWarning => SelectedTerritoryDataSize > ProgramConstants.MAX_TERRITORY_DATA_SIZE_WARNING;

        public int SelectedTerritoryTerritoryCategoryID {
            get => SelectedTerritory?.CategoryID ?? 0;
            // The territory's CategoryID is written before the index is moved. So when
            // SelectedTerritoryCategoryIndex's setter compares the two, the IDs match and the
            // territory stays selected. When the list shows the ID -1 category, the index is left
            // alone. If no category has the new ID, FindIndex returns -1,
            // SelectedTerritoryCategory becomes null and the deselect check is skipped.
            set {
                int newTerritoryCategoryId = value;
                if (SelectedTerritory is not null && SelectedTerritory.CategoryID != newTerritoryCategoryId) {
                    SelectedTerritory.CategoryID = newTerritoryCategoryId;
                    RaisePropertyChanged(nameof(SelectedTerritoryTerritoryCategoryID));
                    RaisePropertyChanged(nameof(SelectedTerritoryDisplayName));
                    if (SelectedTerritoryCategory is not null && SelectedTerritoryCategory.ID != -1) { // Sync selected territory category with selected territory.
                        SelectedTerritoryCategoryIndex = appContext.TerritoryCategoriesListWithAll.FindIndex(a => a.ID == newTerritoryCategoryId);
                    }
                    UpdateFilteredTerritories();
                }
            }
        }

        public TerritoryCategory SelectedEditTerritoryCategory {
            get => editCategory;
            set {
                if (editCategory != value) {
                    editCategory = value;
                    RaisePropertyChanged(nameof(SelectedEditTerritoryCategory));
                    RaisePropertyChanged(nameof(CanEditSelectedEditTerritoryCategory));
                }
            }
        }

        /// <summary>
        /// Editable only for a real category (ID above 0) while the program status is not Expired
        /// and the user has Edit access to territories, so the All entry and ID 0 are never
        /// editable.
        /// </summary>
        public bool CanEditSelectedEditTerritoryCategory => SelectedEditTerritoryCategory is not null && SelectedEditTerritoryCategory.ID > 0 && appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;

        //MAPS

        public int MapViewMaxWidth => IsDrawingShape ? 1200 : 9999;
        /// <summary>
        /// While a shape is being drawn, the map view is held to at most 1200 by 800; otherwise
        /// 9999 leaves it effectively unbounded.
        /// </summary>
        public int MapViewMaxHeight => IsDrawingShape ? 800 : 9999;

        public bool IsDrawingShape {
            get => drawingShape;
            // Besides the shared mode notifications, this flag also changes the map size limits,
            // so those two are raised as well.
            set {
                if (drawingShape != value) {
                    drawingShape = value;
                    RaisePropertyChanged(nameof(IsDrawingShape));
                    RaisePropertyChanged(nameof(MapViewMaxWidth));
                    RaisePropertyChanged(nameof(MapViewMaxHeight));
                    RaiseMapStateChanged();
                }
            }
        }

        public bool IsEditingShape {
            get => editingShape;
            set {
                if (editingShape != value) {
                    editingShape = value;
                    RaisePropertyChanged(nameof(IsEditingShape));
                    RaiseMapStateChanged();
                }
            }
        }

        public bool IsEditingAddressMarker {
            get => editingAddressMarker;
            set {
                if (editingAddressMarker != value) {
                    editingAddressMarker = value;
                    RaisePropertyChanged(nameof(IsEditingAddressMarker));
                    RaiseMapStateChanged();
                }
            }
        }

        public bool IsSelectingAddressMarkers {
            get => selectingAddressMarkers;
            set {
                if (selectingAddressMarkers != value) {
                    selectingAddressMarkers = value;
                    RaisePropertyChanged(nameof(IsSelectingAddressMarkers));
                    RaiseMapStateChanged();
                }
            }
        }

        /// <summary>
        /// Not part of the mode set: it raises only its own notification, and none of the Can*
        /// properties read it.
        /// </summary>
        public bool HasSelectedAddressMarkers {
            get => hasAddressMarkersSelected;
            set {
                if (hasAddressMarkersSelected != value) {
                    hasAddressMarkersSelected = value;
                    RaisePropertyChanged(nameof(HasSelectedAddressMarkers));
                }
            }
        }

        public bool IsAddingEditingLabels {
            get => addingEditingLabels;
            set {
                if (addingEditingLabels != value) {
                    addingEditingLabels = value;
                    RaisePropertyChanged(nameof(IsAddingEditingLabels));
                    RaiseMapStateChanged();
                }
            }
        }

        public bool IsMovingLabels {
            get => movingLabels;
            set {
                if (movingLabels != value) {
                    movingLabels = value;
                    RaisePropertyChanged(nameof(IsMovingLabels));
                    RaiseMapStateChanged();
                }
            }
        }

        public bool IsDrawingNewOrEditingShape => IsDrawingShape || IsEditingShape;
        /// <summary>
        /// True while any one of the six mode flags is set; every Can* flag below needs this to be
        /// false, so only one map mode can be started at a time.
        /// </summary>
        public bool IsPerformingMapFunctions => IsDrawingShape || IsEditingShape || IsEditingAddressMarker || IsSelectingAddressMarkers || IsAddingEditingLabels || IsMovingLabels;
        public bool CanFindAddress => !IsPerformingMapFunctions;
        public bool CanNewEditDeleteTerritoryBoundary => SelectedTerritoryCategory is not null && SelectedTerritory is not null && !IsPerformingMapFunctions;
        public bool CanImportBoundary => !IsPerformingMapFunctions && IsTerritorySelected;
        public bool CanMoveAddress => SelectedTerritory is not null && SelectedTerritoryAddress is not null && !IsPerformingMapFunctions;
        public bool CanSelectAddressMarkers => SelectedTerritory is not null && !IsPerformingMapFunctions;
        public bool CanEditLabels => SelectedTerritory is not null && !IsPerformingMapFunctions;
        /// <summary>
        /// A territory with no saved MapPolygon text cannot have addresses added.
        /// </summary>
        public bool CanAddAddresses => !IsPerformingMapFunctions && SelectedTerritory is not null && !string.IsNullOrWhiteSpace(SelectedTerritory.MapPolygon);

        /// <summary>
        /// Raises every property derived from the mode flags, and is called by each mode setter. A
        /// new property that depends on those flags must be added here, or its bindings will not
        /// update when a mode starts or ends.
        /// </summary>
        private void RaiseMapStateChanged() {
            RaisePropertyChanged(nameof(IsDrawingNewOrEditingShape));
            RaisePropertyChanged(nameof(IsPerformingMapFunctions));
            RaisePropertyChanged(nameof(CanFindAddress));
            RaisePropertyChanged(nameof(CanNewEditDeleteTerritoryBoundary));
            RaisePropertyChanged(nameof(CanImportBoundary));
            RaisePropertyChanged(nameof(CanMoveAddress));
            RaisePropertyChanged(nameof(CanSelectAddressMarkers));
            RaisePropertyChanged(nameof(CanEditLabels));
            RaisePropertyChanged(nameof(CanAddAddresses));
        }

        /// <summary>
        /// Returns 0 when nothing is selected, and -1 when the territory's AreaID is not in
        /// TerritoryAreasList.
        /// </summary>
        public int SelectedTerritoryAreaIndex {
            get {
                if (SelectedTerritory is null) {
                    return 0;
                }
                return appContext.TerritoryAreasList.FindIndex(a => a.ID == SelectedTerritory.AreaID);
            }
            // An out-of-range index leaves AreaID unchanged, but the notification is still raised
            // so the binding re-reads the current value. Nothing happens when no territory is
            // selected.
            set {
                if (SelectedTerritory != null) {
                    TerritoryArea newArea = appContext.TerritoryAreasList.ElementAtOrDefault(value);

                    if (newArea is not null && SelectedTerritory.AreaID != newArea.ID) {
                        SelectedTerritory.AreaID = newArea.ID;
                    }
                    RaisePropertyChanged(nameof(SelectedTerritoryAreaIndex));
                }
            }
        }

        public TerritoryArea SelectedEditTerritoryArea {
            get => editArea;
            set {
                if (editArea != value) {
                    editArea = value;
                    RaisePropertyChanged(nameof(SelectedEditTerritoryArea));
                    RaisePropertyChanged(nameof(CanEditSelectedEditTerritoryArea));
                }
            }
        }

        /// <summary>
        /// Same rule as for categories: ID above 0, program not Expired and Edit access to
        /// territories.
        /// </summary>
        public bool CanEditSelectedEditTerritoryArea => SelectedEditTerritoryArea is not null && SelectedEditTerritoryArea.ID > 0 && appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;

        /// <summary>
        /// Replaced from UpdateAddressButtonsStyle when the center column width changes; it may
        /// hold null if the starting resource was not found.
        /// </summary>
        public Style AddressButtonsStyle {
            get => addressButtonsStyle;
            set {
                if (addressButtonsStyle != value) {
                    addressButtonsStyle = value;
                    RaisePropertyChanged(nameof(AddressButtonsStyle));
                }
            }
        }

        #endregion
    }
}
