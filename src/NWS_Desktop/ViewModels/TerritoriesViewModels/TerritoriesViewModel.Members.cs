using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace NWS_Desktop.ViewModels.TerritoriesViewModels
{
    /// <summary>
    /// The state of the territory screen whose commands and methods stand in the other three
    /// pieces: the data object, the selections and the values those pieces read and set.
    /// </summary>
    partial class TerritoriesViewModel : ObservableObject
    {
        readonly NWSDataObject _nwsDataObject;
        readonly PublicSpeakerSharing.MainViewModel _mainViewModel;

        private string _locateAddressRequest = "";
        private string _locateAddressResult = "";
        private string _mapFilename;
        private TerritoriesListSortBy _territoriesListSortedBy;
        private bool _territoriesListSortDescending;

        public TerritoriesViewModel(NWSDataObject nwsDataObject, PublicSpeakerSharing.MainViewModel mainViewModel)
        {
            _nwsDataObject = nwsDataObject;
            _mainViewModel = mainViewModel;
        }

        public Action AddAddressesToMap { get; set; }
        public Action AddLabelsToMap { get; set; }

        private Territory _selectedTerritory;
        public Territory SelectedTerritory
        {
            get { return _selectedTerritory; }
            set
            {
                if (_selectedTerritory != value)
                {
                    _selectedTerritory = value;
                    RaisePropertyChanged(nameof(SelectedTerritory));
                    SelectedTerritoryAddress = null;
                    SetSelectedAssignedTerritoryAssignment();
                    UpdateDisplay();
                }
            }
        }

        private TerritoryAddress _selectedTerritoryAddress;
        public TerritoryAddress SelectedTerritoryAddress
        {
            get { return _selectedTerritoryAddress; }
            set
            {
                if (_selectedTerritoryAddress != value)
                {
                    _selectedTerritoryAddress = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryAddress));
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressApartments));
                }
            }
        }

        private TerritoryAddressApartment _selectedTerritoryAddressApartment;
        public TerritoryAddressApartment SelectedTerritoryAddressApartment
        {
            get { return _selectedTerritoryAddressApartment; }
            set
            {
                if (_selectedTerritoryAddressApartment != value)
                {
                    _selectedTerritoryAddressApartment = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressApartment));
                }
            }
        }

        private int _selectedTerritoryAddressApartmentRange;
        public int SelectedTerritoryAddressApartmentRange
        {
            get { return _selectedTerritoryAddressApartmentRange; }
            set
            {
                if (_selectedTerritoryAddressApartmentRange != value)
                {
                    _selectedTerritoryAddressApartmentRange = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressApartmentRange));
                }
            }
        }

        public ObservableCollection<TerritoryAddressApartment> TerritoryAddressApartmentsToAdd { get; } = new ObservableCollection<TerritoryAddressApartment>();

        public List<TerritoryAddressApartment> SelectedTerritoryAddressApartments => SelectedTerritoryAddress == null ? new List<TerritoryAddressApartment>() : _nwsDataObject.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == SelectedTerritoryAddress.ID).ToList();

        private TerritoryLabel _selectedTerritoryLabel;
        public TerritoryLabel SelectedTerritoryLabel
        {
            get { return _selectedTerritoryLabel; }
            set
            {
                if (_selectedTerritoryLabel != value)
                {
                    _selectedTerritoryLabel = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryLabel));
                }
            }
        }

        private BitmapImage _selectedTerritoryMap;
        public BitmapImage SelectedTerritoryMap
        {
            get { return _selectedTerritoryMap; }
            set
            {
                _selectedTerritoryMap = value;
                RaisePropertyChanged(nameof(SelectedTerritoryMap));
            }
        }

        private string _mapLoadError = "";
        public string MapLoadError
        {
            get { return _mapLoadError; }
            set
            {
                if (_mapLoadError != value)
                {
                    _mapLoadError = value;
                    RaisePropertyChanged(nameof(MapLoadError));
                }
            }
        }

        private bool _isMapLoading;
        public bool IsMapLoading
        {
            get { return _isMapLoading; }
            set
            {
                if (_isMapLoading != value)
                {
                    _isMapLoading = value;
                    RaisePropertyChanged(nameof(IsMapLoading));
                }
            }
        }

        private DateTime? _checkInDate;
        public DateTime? CheckInDate
        {
            get { return _checkInDate; }
            set
            {
                if (_checkInDate != value)
                {
                    _checkInDate = value;
                    RaisePropertyChanged(nameof(CheckInDate));
                }
            }
        }

        private DateTime? _checkOutDate;
        public DateTime? CheckOutDate
        {
            get { return _checkOutDate; }
            set
            {
                if (_checkOutDate != value)
                {
                    _checkOutDate = value;
                    RaisePropertyChanged(nameof(CheckOutDate));
                }
            }
        }

        private bool _publisherLocked;
        public bool PublisherLocked
        {
            get { return _publisherLocked; }
            set
            {
                if (_publisherLocked != value)
                {
                    _publisherLocked = value;
                    RaisePropertyChanged(nameof(PublisherLocked));
                    RaisePropertyChanged(nameof(ShowPublisherUnlock));
                    RaisePropertyChanged(nameof(ShowPublisherLock));
                }
            }
        }

        private TerritoryAssignment _selectedTerritoryAssignment;
        public TerritoryAssignment SelectedTerritoryAssignment
        {
            get { return _selectedTerritoryAssignment; }
            set
            {
                if (_selectedTerritoryAssignment != value)
                {
                    _selectedTerritoryAssignment = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryAssignment));
                }
            }
        }

        private TerritoryAssignment _selectedAssignedTerritoryAssignment;
        public TerritoryAssignment SelectedAssignedTerritoryAssignment
        {
            get { return _selectedAssignedTerritoryAssignment; }
            set
            {
                if (_selectedAssignedTerritoryAssignment != value)
                {
                    _selectedAssignedTerritoryAssignment = value;
                    RaisePropertyChanged(nameof(SelectedAssignedTerritoryAssignment));
                    RaisePropertyChanged(nameof(SelectedTerritoryDateAssigned));
                }
            }
        }

        public DateTime? SelectedTerritoryDateAssigned => SelectedAssignedTerritoryAssignment?.DateAssigned;

        private Territory _selectedTerritoryMoveAddressTerritory;
        public Territory SelectedTerritoryMoveAddressTerritory
        {
            get { return _selectedTerritoryMoveAddressTerritory; }
            set
            {
                if (_selectedTerritoryMoveAddressTerritory != value)
                {
                    _selectedTerritoryMoveAddressTerritory = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryMoveAddressTerritory));
                }
            }
        }

        private int _selectedTerritoryCategoryIndexMoveAddress;
        public int SelectedTerritoryCategoryIndexMoveAddress
        {
            get { return _selectedTerritoryCategoryIndexMoveAddress; }
            set
            {
                if (_selectedTerritoryCategoryIndexMoveAddress != value)
                {
                    _selectedTerritoryCategoryIndexMoveAddress = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryCategoryIndexMoveAddress));
                    SetTerritoriesListMoveAddress();
                }
            }
        }

        private ObservableCollection<Territory> _territoriesListMoveAddress = new ObservableCollection<Territory>();
        public ObservableCollection<Territory> TerritoriesListMoveAddress
        {
            get { return _territoriesListMoveAddress; }
            set
            {
                _territoriesListMoveAddress = value;
                RaisePropertyChanged(nameof(TerritoriesListMoveAddress));
            }
        }

        private ObservableCollection<Territory> _territoriesListFiltered = new ObservableCollection<Territory>();
        public ObservableCollection<Territory> TerritoriesListFiltered
        {
            get { return _territoriesListFiltered; }
            set
            {
                _territoriesListFiltered = value;
                RaisePropertyChanged(nameof(TerritoriesListFiltered));
            }
        }

        private Person _selectedPublisher;
        public Person SelectedPublisher
        {
            get { return _selectedPublisher; }
            set
            {
                if (_selectedPublisher != value)
                {
                    _selectedPublisher = value;
                    RaisePropertyChanged(nameof(SelectedPublisher));
                }
            }
        }

        private FieldServiceGroup _selectedFieldServiceGroup;
        public FieldServiceGroup SelectedFieldServiceGroup
        {
            get { return _selectedFieldServiceGroup; }
            set
            {
                if (_selectedFieldServiceGroup != value)
                {
                    _selectedFieldServiceGroup = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup));
                }
            }
        }

        private PublicSpeakerCongregation _selectedPublicSpeakerCongregation;
        public PublicSpeakerCongregation SelectedPublicSpeakerCongregation
        {
            get { return _selectedPublicSpeakerCongregation; }
            set
            {
                if (_selectedPublicSpeakerCongregation != value)
                {
                    _selectedPublicSpeakerCongregation = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregation));
                }
            }
        }

        private TerritoryNWPAppShowToOptions _selectedAppDisplayType;
        public TerritoryNWPAppShowToOptions SelectedAppDisplayType
        {
            get { return _selectedAppDisplayType; }
            set
            {
                if (_selectedAppDisplayType != value)
                {
                    _selectedAppDisplayType = value;
                    RaisePropertyChanged(nameof(SelectedAppDisplayType));
                }
            }
        }

        private TerritoryCampaign _selectedTerritoryCampaign;
        public TerritoryCampaign SelectedTerritoryCampaign
        {
            get { return _selectedTerritoryCampaign; }
            set
            {
                if (_selectedTerritoryCampaign != value)
                {
                    _selectedTerritoryCampaign = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryCampaign));
                }
            }
        }

        private int _selectedTerritoryDataSize;
        public int SelectedTerritoryDataSize
        {
            get { return _selectedTerritoryDataSize; }
            set
            {
                if (_selectedTerritoryDataSize != value)
                {
                    _selectedTerritoryDataSize = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryDataSize));
                }
            }
        }

        private long _mapOriginalSize;
        public long MapOriginalSize
        {
            get { return _mapOriginalSize; }
            set
            {
                _mapOriginalSize = value;
                RaisePropertyChanged(nameof(MapOriginalSize));
            }
        }

        private long _mapCompressedSize;
        public long MapCompressedSize
        {
            get { return _mapCompressedSize; }
            set
            {
                _mapCompressedSize = value;
                RaisePropertyChanged(nameof(MapCompressedSize));
            }
        }

        private int _mapCompressionQuality = 90;
        public int MapCompressionQuality
        {
            get { return _mapCompressionQuality; }
            set
            {
                if (_mapCompressionQuality != value)
                {
                    _mapCompressionQuality = value;
                    RaisePropertyChanged(nameof(MapCompressionQuality));
                    UpdateMapCompression();
                }
            }
        }

        public bool ConvertTypeAtHome { get; set; }
        public bool ConvertTypeNotHome { get; set; }
        public bool ConvertTypeDoNotCall { get; set; }
        public bool ConvertTypeCustom1 { get; set; }
        public bool ConvertTypeCustom2 { get; set; }
        public bool ConvertTypeCustom3 { get; set; }

        // Values the display refresh announces, read from the selected territory and its
        // assignment.
        public bool IsTerritorySelected => SelectedTerritory != null;
        public int SelectedTerritoryNumber => SelectedTerritory?.Number ?? 0;
        public bool WarnNoTerritoryNumber => SelectedTerritory != null && string.IsNullOrWhiteSpace(SelectedTerritory.DisplayNumber);
        public string SelectedTerritoryDisplayName => SelectedTerritory?.DisplayNumber;
        public bool IsLetterWritingMap => SelectedTerritory?.Type == TerritoryTypes.LetterWriting;
        public bool IsPhoneWitnessingMap => SelectedTerritory?.Type == TerritoryTypes.Phone;
        public List<TerritoryAddress> TerritoryAddressesFiltered => SelectedTerritory == null ? new List<TerritoryAddress>() : _nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == SelectedTerritory.ID).ToList();
        public TerritoryCategory SelectedTerritoryTerritoryCategory => SelectedTerritory == null ? null : _nwsDataObject.TerritoryCategoriesListWithAll.FirstOrDefault(x => x.ID == SelectedTerritory.CategoryID);
        public int SelectedTerritoryTypeIndex => SelectedTerritory?.TypeIndex ?? -1;
        public int SelectedTerritoryAreaIndex => SelectedTerritory?.AreaID ?? -1;
        public bool CanCheckOut => SelectedTerritory != null && SelectedAssignedTerritoryAssignment == null;
        public bool CanCheckIn => SelectedTerritory != null && SelectedAssignedTerritoryAssignment != null;
        public List<TerritoryAssignment> TerritoryAssignmentsHistory => SelectedTerritory == null ? new List<TerritoryAssignment>() : _nwsDataObject.TerritoryAssignmentsList.Where(x => x.TerritoryID == SelectedTerritory.ID).OrderByDescending(x => x.DateAssigned).ToList();
        public bool SelectedMapUploaded => SelectedTerritory != null && !string.IsNullOrWhiteSpace(SelectedTerritory.MapDownloadURL);
        public bool SelectedTerritoryHasMap => SelectedTerritory != null && !string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName);
        public bool IsSelectedTerritoryMapPDF => SelectedTerritoryHasMap && string.Equals(Path.GetExtension(SelectedTerritory.MapFileName), ".pdf", StringComparison.OrdinalIgnoreCase);
        public bool SelectedTerritoryMapMissing => SelectedTerritoryHasMap && !File.Exists(ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName);
        public bool SelectedTerritoryMapMissingCanDownload => SelectedTerritoryMapMissing && SelectedMapUploaded;
        public int SelectedTerritoryAddressesCount => TerritoryAddressesFiltered.Count;
        public int SelectedTerritoryCompletedPercentage
        {
            get
            {
                var addresses = TerritoryAddressesFiltered;
                return addresses.Count == 0 ? 0 : addresses.Count(x => x.Status != (int)TerritoryAddressStatusTypes.Available) * 100 / addresses.Count;
            }
        }
        public bool ShowPublisherUnlock => SelectedTerritoryDateAssigned != null && PublisherLocked;
        public bool ShowPublisherLock => SelectedTerritoryDateAssigned != null && !PublisherLocked;
        public bool IsOverdue => SelectedTerritoryDateAssigned != null && ((DateTime)SelectedTerritoryDateAssigned).AddMonths(_nwsDataObject.CongregationTerritory.TerritoriesOverduePeriod) < DateTime.Now;
        public TerritoryNWPAppShowToOptions SelectedTerritoryAssignToPersonGroupCongregation => SelectedAppDisplayType;
        public bool IsAssignToPublisherSelected => SelectedAppDisplayType == TerritoryNWPAppShowToOptions.Publisher;
        public bool IsAssignToFieldServiceGroupSelected => SelectedAppDisplayType == TerritoryNWPAppShowToOptions.FieldServiceGroup;
        public bool IsAssignToNeighborCongregationSelected => SelectedAppDisplayType == TerritoryNWPAppShowToOptions.Congregation;
        public bool IsAssignToPublisherOrFieldServiceGroupSelected => IsAssignToPublisherSelected || IsAssignToFieldServiceGroupSelected;
        public bool ShowRemoveSelfAssign => SelectedTerritory != null && SelectedTerritory.AllowSelfAssign;
        public bool ShowAllowSelfAssign => SelectedTerritory != null && !SelectedTerritory.AllowSelfAssign;
        public bool SelectedTerritoryNotSelfAssigned => SelectedAssignedTerritoryAssignment == null || !SelectedAssignedTerritoryAssignment.AllowSelfAssign;

        public void SetTerritoriesListFiltered()
        {
            IEnumerable<Territory> territories = _nwsDataObject.TerritoriesList;
            territories = _territoriesListSortedBy switch
            {
                TerritoriesListSortBy.Area => territories.OrderBy(x => x.AreaID),
                _ => territories.OrderBy(x => x.Number),
            };
            TerritoriesListFiltered = new ObservableCollection<Territory>(_territoriesListSortDescending ? territories.Reverse() : territories);
        }

        private void SetTerritoriesListMoveAddress()
        {
            var category = SelectedTerritoryCategoryIndexMoveAddress >= 0 && SelectedTerritoryCategoryIndexMoveAddress < _nwsDataObject.TerritoryCategoriesListWithAll.Count ? _nwsDataObject.TerritoryCategoriesListWithAll[SelectedTerritoryCategoryIndexMoveAddress] : null;
            TerritoriesListMoveAddress = category == null ? new ObservableCollection<Territory>() : new ObservableCollection<Territory>(_nwsDataObject.TerritoriesList.Where(x => category.ID == -1 || x.CategoryID == category.ID));
        }

        public async void StartMapLoading(int seconds)
        {
            IsMapLoading = true;
            await Task.Delay(seconds * 1000);
            IsMapLoading = false;
        }

        private void UpdateMapFunctions()
        {
            RaisePropertyChanged(nameof(MapLoadError));
        }

        private void UpdateMapCompression()
        {
            if (string.IsNullOrWhiteSpace(_mapFilename))
            {
                return;
            }
            using var memoryStream = new MemoryStream();
            ImageResizer.ImageBuilder.Current.Build(_mapFilename, memoryStream, new ImageResizer.ResizeSettings { Quality = MapCompressionQuality, Format = "jpg" });
            MapCompressedSize = memoryStream.Length;
        }

        private async Task ProcessUploadMap(Territory territory)
        {
            (string error, string downloadUrl) = await _nwsDataObject.SharingConnector1.UploadFile(DataTypes.Territory, ProgramConstants.MAPS_FOLDER + territory.MapFileName, territory.MapFileName);
            if (string.IsNullOrWhiteSpace(error) && !string.IsNullOrWhiteSpace(downloadUrl))
            {
                territory.MapDownloadURL = downloadUrl;
            }
            else
            {
                MapLoadError = error;
            }
            UpdateDisplay();
        }

        private async Task ProcessDownloadMap(Territory territory)
        {
            (bool success, string message) = await _nwsDataObject.SharingConnector1.DownloadFile(DataTypes.Territory, territory.MapDownloadURL, ProgramConstants.MAPS_FOLDER, territory.MapFileName);
            if (!success)
            {
                MapLoadError = message;
            }
            UpdateDisplay();
        }

        public void ProcessCreateTerritoryDashboard()
        {
            SetTerritoriesListFiltered();
        }

        /// <summary>
        /// Writes the selected territory's addresses whose status is one of the ticked types to a
        /// CSV file the user names.
        /// </summary>
        private void ExportSelectedAddressTypesToCSVExecute()
        {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog { Filter = "CSV (*.csv)|*.csv" };
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }
            var addresses = TerritoryAddressesFiltered.Where(x => ShouldConvertAddress((TerritoryAddressStatusTypes)x.Status)).Select(x => x.CreateCopyForExport());
            using var writer = new StreamWriter(saveFileDialog.FileName);
            using var csv = new CsvHelper.CsvWriter(writer, System.Globalization.CultureInfo.InvariantCulture);
            csv.WriteRecords(addresses);
        }
    }
}
