/*
 * Provides the territory screen's map helpers and its category, area and territory commands. It
 * adds and deletes map labels, loads the selected territory's map image, chooses between
 * rebuilding and merely refreshing the territory list, and seeds the default assignment with its
 * check-in and check-out dates. The shared appContext generates IDs and saves or deletes labels,
 * categories and areas, while fields such as mapMode, hasLoadedMap and mapTitleText carry state
 * between calls. RaiseAllTerritoryProperties is the common refresh step that most edits end with.
 * Dialogs open modally over the main window with this view model as their DataContext, and map
 * callbacks run only when they are set.
 */
using ImageResizer;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PublicSpeakerSharing
{
    internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// Backed by categoryNameMap. The setter compares references, so a change is raised only
        /// when a different dictionary instance is assigned; adding to or removing from the current
        /// dictionary raises nothing.
        /// </summary>
        public Dictionary<int, string> NextToAssignTerritories
        {
            get { return categoryNameMap; }
            set
            {
                if (categoryNameMap != value)
                {
                    categoryNameMap = value;
                    RaisePropertyChanged("NextToAssignTerritories");
                }
            }
        }

        /// <summary>
        /// Backed by areaNameMap, with the same reference-only change check as
        /// NextToAssignTerritories.
        /// </summary>
        public Dictionary<int, string> RecentlyCompletedTerritories
        {
            get { return areaNameMap; }
            set
            {
                if (areaNameMap != value)
                {
                    areaNameMap = value;
                    RaisePropertyChanged("RecentlyCompletedTerritories");
                }
            }
        }

        /// <summary>
        /// Backed by personNameMap, with the same reference-only change check as the two properties
        /// above.
        /// </summary>
        public Dictionary<int, string> OverdueTerritories
        {
            get { return personNameMap; }
            set
            {
                if (personNameMap != value)
                {
                    personNameMap = value;
                    RaisePropertyChanged("OverdueTerritories");
                }
            }
        }

        /// <summary>
        /// Asks whether to keep a location that lies outside the territory. Only a dialog result of
        /// true returns true; closing the window yields null, which counts as false.
        /// </summary>
        public bool ConfirmLocationOutsideTerritory()
        {
            DetailMessageDialog confirmationMessageWindow = new DetailMessageDialog(appContext.ProgramUI.TerritoryLocationNotWithinTerritory1, appContext.ProgramUI.AreYouSure);
            confirmationMessageWindow.Owner = Application.Current.MainWindow;
            confirmationMessageWindow.DataContext = this;
            return confirmationMessageWindow.ShowDialog() ?? false;
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the calling thread waits until
        /// ShowLocationNotFoundDialog returns. This lets background map code show the dialog on the
        /// UI thread.
        /// </summary>
        public void RunOnUiThread()
        {
            Application.Current.Dispatcher.Invoke(new Action(ShowLocationNotFoundDialog));
        }

        /// <summary>
        /// mapTitleText is stored before dispatching so that CopyLocateAddressToClipboard can later
        /// put the same title into the clipboard text. The dialog itself is built on the UI thread,
        /// so callers need not be on it.
        /// </summary>
        public void ShowLocateAddressDialog(string headerText, string titleText)
        {
            mapTitleText = titleText;
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                MessageDialog6 addLocateAddressWindow = new MessageDialog6(headerText, titleText);
                addLocateAddressWindow.Owner = Application.Current.MainWindow;
                addLocateAddressWindow.DataContext = this;
                addLocateAddressWindow.ShowDialog();
            }));
        }

        /// <summary>
        /// Each read returns a new RelayCommand with no CanExecute, so the command is always
        /// enabled.
        /// </summary>
        public ICommand CopyLocateAddressData
        {
            get
            {
                return new RelayCommand(CopyLocateAddressToClipboard);
            }
        }

        private void CopyLocateAddressToClipboard()
        {
            try
            {
                // The clipboard text is a resolved prefix and mapTitleText, a blank line, then a
                // second resolved prefix and addressFilterText.
                Clipboard.SetText(StringResolver.GetString(-280712901) + mapTitleText + Environment.NewLine + Environment.NewLine + StringResolver.GetString(-280712949) + addressFilterText);
                // The "copied" notice appears only if SetText did not throw. Any exception, from
                // the clipboard or the dialog, is swallowed and the user sees nothing.
                MessageDialog2 popupMessageWindow = new MessageDialog2(appContext.ProgramUI.CopiedClipboard);
                popupMessageWindow.Owner = Application.Current.MainWindow;
                popupMessageWindow.DataContext = this;
                popupMessageWindow.ShowDialog();
            }
            catch
            {
            }
        }

        public void AddLabelAtPoint(double latitude, double longitude)
        {
            // The incoming values are first converted to a geographic point. If conversion returns
            // null, the not-found dialog is shown and no label is created.
            ThinkGeo.Core.PointShape feature = HelperMethods.ConvertPointToGeographic(new ThinkGeo.Core.PointShape(latitude, longitude));

            if (feature == null)
            {
                RunOnUiThread();
                return;
            }

            // SelectedTerritory must be set, because its ID becomes the label's TerritoryID. The
            // raw arguments are kept as the meter coordinates, and the converted point's Y and X
            // become the degree coordinates.
            SelectedTerritoryLabel = new NWS_Desktop.Models.TerritoryLabel()
            {
                ID = appContext.GenerateUniqueLabelId(),
                TerritoryID = SelectedTerritory.ID,
                LatitudeMeters = latitude,
                LongitudeMeters = longitude,
            };
            SelectedTerritoryLabel.LatitudeDegrees = feature.Y;
            SelectedTerritoryLabel.LongitudeDegrees = feature.X;

            TerritoryLabelDialog territoryLabelDialog = new TerritoryLabelDialog();
            territoryLabelDialog.Owner = Application.Current.MainWindow;
            territoryLabelDialog.DataContext = this;

            // The label is saved only when the dialog returns true and the text is not blank.
            // Saving is followed by a label redraw and a full property refresh. On any other
            // outcome the selection is cleared, so a cancelled label does not linger.
            if ((territoryLabelDialog.ShowDialog() ?? false) && !string.IsNullOrWhiteSpace(SelectedTerritoryLabel.Text))
            {
                appContext.SaveTerritoryLabel(SelectedTerritoryLabel, false);

                AddLabelsToMap?.Invoke();
                RaiseAllTerritoryProperties();
            }
            else
            {
                SelectedTerritoryLabel = null;
            }
        }

        public void DeleteLabelById(string territoryLabelIDString)
        {
            // Labels are matched by comparing each ID's string form with the argument, so a caller
            // passes text such as "42". An ID with no match changes nothing.
            NWS_Desktop.Models.TerritoryLabel territoryLabel = appContext.TerritoryLabelsList.FirstOrDefault(i => i.ID.ToString() == territoryLabelIDString);
            if (territoryLabel != null)
            {
                appContext.DeleteTerritoryLabel(territoryLabel.ID);

                AddLabelsToMap?.Invoke();
                RaiseAllTerritoryProperties();
            }
        }

        public void LoadSelectedTerritoryMap()
        {
            // Does nothing unless the map sub view is the selected one, so other tabs skip the
            // file read.
            if (dataProvider?.SelectedTerritorySubViewModel != dataProvider.TerritoryMapViewModel)
            {
                return;
            }

            // Clearing the error first keeps a message from an earlier failure from showing next
            // to a map that loads successfully.
            MapLoadError = string.Empty;
            BitmapImage bitmap;
            // The empty placeholder is used for every outcome that yields no picture. A missing
            // file name and a PDF map set no error text.
            BitmapImage placeholder = new BitmapImage();

            try
            {
                if (SelectedTerritory == null || string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName))
                {
                    SelectedTerritoryMap = placeholder;
                    return;
                }

                string imagePath = ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName;
                if (!File.Exists(imagePath))
                {
                    SelectedTerritoryMap = placeholder;
                    MapLoadError = "Map file not found";
                    return;
                }

                // PDF maps are not decoded here, because BitmapImage cannot read PDF; they get the
                // placeholder.
                if (string.Equals(Path.GetExtension(imagePath), ".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    SelectedTerritoryMap = placeholder;
                    return;
                }

                // Skip very small files (likely placeholders or invalid)
                var fileInfo = new FileInfo(imagePath);
                // Anything under 100 bytes counts as corrupt. A 99-byte file shows the error; a
                // 100-byte file goes on to be decoded.
                if (fileInfo.Length < 100)
                {
                    SelectedTerritoryMap = placeholder;
                    MapLoadError = "File too small - may be corrupted";
                    return;
                }

                byte[] imageData;
                // The whole file is read into memory. FileShare.ReadWrite lets the open succeed
                // even while another handle has the file open for writing. Only a read that
                // returns zero bytes is treated as a failure.
                using (FileStream fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite))
                {
                    imageData = new byte[fs.Length];
                    int totalBytesRead = fs.Read(imageData, 0, imageData.Length);
                    if (totalBytesRead <= 0)
                    {
                        SelectedTerritoryMap = placeholder;
                        MapLoadError = "File read failed - may be corrupted or incomplete";
                        return;
                    }
                }

                // Decoding from an in-memory copy releases the file handle before decoding. OnLoad
                // decodes during EndInit, so the stream can be disposed when the using block ends.
                // Setting only DecodePixelWidth scales the image to 1000 pixels wide and keeps its
                // aspect ratio. Freeze makes the bitmap immutable and usable from other threads.
                using (MemoryStream memoryStream = new MemoryStream(imageData))
                {
                    bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.DecodePixelWidth = 1000;
                    bitmap.StreamSource = memoryStream;
                    bitmap.EndInit();
                    bitmap.Freeze();
                }

                SelectedTerritoryMap = bitmap;
            }
            catch (Exception)
            {
                // Any exception, whether from file IO or from decoding, leaves an empty bitmap and
                // a generic error message.
                SelectedTerritoryMap = new BitmapImage();
                MapLoadError = "Oops!  File failed to load - may be corrupted";
            }
        }

        /// <summary>
        /// In address-list mode the filtered list is rebuilt. Otherwise only the default view of
        /// the existing TerritoriesListFiltered is refreshed, which re-applies its filter and sort.
        /// </summary>
        public void RefreshTerritoriesView()
        {
            RaiseAllTerritoryProperties();
            if (IsAddressListMode())
            {
                UpdateFilteredTerritories();
            }
            else
            {
                CollectionViewSource.GetDefaultView(TerritoriesListFiltered)?.Refresh();
            }
        }

        /// <summary>
        /// Address-list mode means one of the three address-picking map modes. It also covers any
        /// filter index whose TerritoryFilterKind value lies numerically between Custom and
        /// AssignedNotAuthorized, inclusive, so this depends on the enum's value order.
        /// </summary>
        private bool IsAddressListMode()
        {
            if (mapMode == MapMode.SelectAddress ||
                mapMode == MapMode.SelectMultipleAddresses ||
                mapMode == MapMode.CaptureLocation)
            {
                return true;
            }

            TerritoryFilterKind filterType = (TerritoryFilterKind)SelectedTerritoryFilterIndex;
            if (filterType >= TerritoryFilterKind.Custom && filterType <= TerritoryFilterKind.AssignedNotAuthorized)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises the full territory refresh first, then redraws addresses if that callback is set.
        /// </summary>
        public void RefreshAddressesOnMap()
        {
            RaiseAllTerritoryProperties();

            AddAddressesToMap?.Invoke();
        }

        private void LoadDefaultTerritoryAssignment()
        {
            if (SelectedTerritory != null)
            {
                // Takes the assignment with the earliest DateAssigned among those that pass
                // CanSelfAssignTerritory. OrderBy on a nullable date puts entries with no date
                // first.
                DefaultTerritoryAssignment = appContext.TerritoryAssignmentsList.Where(CanSelfAssignTerritory).OrderBy(a => a.DateAssigned).FirstOrDefault();

                if (DefaultTerritoryAssignment == null)
                {
                    // When none qualifies, a new assignment with a fresh ID is built for the
                    // selected territory. It is not saved here.
                    DefaultTerritoryAssignment = new NWS_Desktop.Models.TerritoryAssignment { ID = appContext.GenerateUniqueAssignmentId2(), TerritoryID = SelectedTerritory.ID };
                }

                PublisherLocked = IsSelectedTerritoryAssigned || SelectedTerritorySelfAssigned;
                UpdateCheckInOutDates();
                return;
            }

            // With no selected territory there is no default assignment, and the dates below
            // switch to the check-out form.
            DefaultTerritoryAssignment = null;
            UpdateCheckInOutDates();
        }

        /// <summary>
        /// With a default assignment, the check-in date is now, there is no check-out date, and the
        /// publisher is locked when the territory is assigned. Without one, the check-out date is
        /// now, there is no check-in date, and the publisher is unlocked.
        /// </summary>
        private void UpdateCheckInOutDates()
        {
            if (DefaultTerritoryAssignment != null)
            {
                CheckInDate = DateTime.Now;
                CheckOutDate = null;
                PublisherLocked = IsSelectedTerritoryAssigned;
                return;
            }

            CheckOutDate = DateTime.Now;
            CheckInDate = null;
            PublisherLocked = false;
        }

        /// <summary>
        /// Raises change notifications for a fixed set of resolved property names. The address
        /// group is raised only while the addresses sub view is selected. The method then
        /// recomputes the data size, raises the map state and reloads the map image. That last step
        /// reads the file from disk whenever the map view is active, so each call can cost file IO.
        /// </summary>
        public void RaiseAllTerritoryProperties()
        {
            RaisePropertyChanged(StringResolver.GetString(-280714070));
            RaisePropertyChanged(StringResolver.GetString(-280714104));
            RaisePropertyChanged(StringResolver.GetString(-280714004));

            if (dataProvider?.SelectedTerritorySubViewModel == dataProvider.TerritoryAddressesViewModel)
            {
                RaiseAddressProperties();
            }

            RaisePropertyChanged(StringResolver.GetString(-280714176));
            RaisePropertyChanged(StringResolver.GetString(-280713694));
            RaisePropertyChanged(StringResolver.GetString(-280713857));
            RaisePropertyChanged(StringResolver.GetString(-280713182));
            RaisePropertyChanged(StringResolver.GetString(-280713212));
            RaisePropertyChanged(StringResolver.GetString(-280713190));
            RaisePropertyChanged(StringResolver.GetString(-280713094));
            RaisePropertyChanged(StringResolver.GetString(-280712284));
            RaisePropertyChanged(StringResolver.GetString(-280712309));
            RaisePropertyChanged(StringResolver.GetString(-280712219));
            RaisePropertyChanged(StringResolver.GetString(-280711692));
            RaisePropertyChanged(StringResolver.GetString(-280711730));
            RaisePropertyChanged(StringResolver.GetString(-280712204));
            RaisePropertyChanged(StringResolver.GetString(-280712252));
            RaisePropertyChanged(StringResolver.GetString(-280712387));
            RaisePropertyChanged(StringResolver.GetString(-280712430));
            RaisePropertyChanged(StringResolver.GetString(-280712383));
            RaisePropertyChanged(StringResolver.GetString(-280709377));
            RaisePropertyChanged(StringResolver.GetString(-280712514));
            RaisePropertyChanged(StringResolver.GetString(-280712557));
            RaisePropertyChanged(StringResolver.GetString(-280712459));
            RaisePropertyChanged(StringResolver.GetString(-280712495));
            RaisePropertyChanged(StringResolver.GetString(-280712653));
            RaisePropertyChanged(StringResolver.GetString(-280714713));
            RaisePropertyChanged(StringResolver.GetString(-280714683));
            RaisePropertyChanged(StringResolver.GetString(-280711774));

            LoadSelectedTerritoryDataSize();
            RaiseMapStateChanged();
            LoadSelectedTerritoryMap();
        }

        /// <summary>
        /// Raises the three address-related properties. RaiseAllTerritoryProperties calls this only
        /// while the addresses sub view is current.
        /// </summary>
        public void RaiseAddressProperties()
        {
            RaisePropertyChanged(StringResolver.GetString(-280715059));
            RaisePropertyChanged(StringResolver.GetString(-280712608));
            RaisePropertyChanged(StringResolver.GetString(-280712626));
        }

        /// <summary>
        /// Measures a territory as its JSON, serialized with the shared settings and then
        /// compressed and encrypted under a resolved key. It returns the Length of that result, or
        /// 0 for a null territory.
        /// </summary>
        private static int GetCompressedTerritorySize(NWS_Desktop.Models.Territory territory)
        {
            if (territory == null)
            {
                return 0;
            }

            string territoryJson = JsonConvert.SerializeObject(territory, jsonSerializerSettings);
            return EncryptionHelper.CompressEncryptAppData(territoryJson, StringResolver.GetString(-280734285)).Length;
        }

        /// <summary>
        /// Applies the mode first, because UpdateFilteredTerritories reads the mode it leaves
        /// behind.
        /// </summary>
        public void SetTerritoryListFilter(MapMode mode)
        {
            ApplyTerritoryListFilter(mode);
            UpdateFilteredTerritories();
        }

        /// <summary>
        /// Choosing the current mode again only flips hasLoadedMap; a new mode resets it to false.
        /// For example, picking SelectAddress twice from a fresh state sets hasLoadedMap to true
        /// and leaves mapMode unchanged.
        /// </summary>
        private void ApplyTerritoryListFilter(MapMode mode)
        {
            if (mapMode == mode)
            {
                hasLoadedMap = !hasLoadedMap;
                return;
            }

            hasLoadedMap = false;
            mapMode = mode;
        }

        public void UpdateAddressButtonsStyle()
        {
            double width;
            // A missing or unparsable width leaves 0, which falls through to the three-letter
            // style. For example, "450" picks SevenLetterButtonStyle, while "500" or more picks
            // RightImageButtonStyle. TryFindResource returns null for an unknown key, and casting
            // null to Style gives null.
            double.TryParse(appContext.Settings.TerritoriesRightColumnWidth, out width);
            if (width >= 500)
            {
                AddressButtonsStyle = (Style)Application.Current.TryFindResource("RightImageButtonStyle");
                return;
            }

            if (width >= 400)
            {
                AddressButtonsStyle = (Style)Application.Current.TryFindResource("SevenLetterButtonStyle");
                return;
            }

            AddressButtonsStyle = (Style)Application.Current.TryFindResource("ThreeLetterButtonStyle");
        }

        /// <summary>
        /// Refilters only the candidate list for the chosen assignee kind. A blank search returns
        /// every entry; otherwise a lower-cased substring match is used, on first, last or display
        /// name for publishers and on Name for the others. It also clears the selections of the
        /// other two kinds, so that one kind of assignee is selected at a time. Any other kind
        /// changes nothing.
        /// </summary>
        private void FilterAssignToCandidates()
        {
            if (SelectedTerritoryAssignToType == AssigneeKinds.Publisher)
            {
                PublishersList = appContext.PersonListAssignTerritory.Where(a => string.IsNullOrWhiteSpace(TerritoryAssignToSearchText) ||
                    a.FirstName.ToLower().Contains(TerritoryAssignToSearchText.ToLower()) ||
                    a.LastName.ToLower().Contains(TerritoryAssignToSearchText.ToLower()) ||
                    a.DisplayName.ToLower().Contains(TerritoryAssignToSearchText.ToLower())).ToList();

                SelectedFieldServiceGroup = null;
                SelectedPublicSpeakerCongregation = null;
            }
            else if (SelectedTerritoryAssignToType == AssigneeKinds.FieldServiceGroup)
            {
                SelectedPublisher = null;
                SelectedPublicSpeakerCongregation = null;

                FieldServiceGroupsList = appContext.FieldServiceGroupsList.Where(a => string.IsNullOrWhiteSpace(TerritoryAssignToSearchText) ||
                    a.Name.ToLower().Contains(TerritoryAssignToSearchText.ToLower())).ToList();
            }
            else if (SelectedTerritoryAssignToType == AssigneeKinds.NeighborCongregation)
            {
                SelectedPublisher = null;
                SelectedFieldServiceGroup = null;

                PublicSpeakerCongregationsList = appContext.PublicSpeakerCongregationsList.Where(a => string.IsNullOrWhiteSpace(TerritoryAssignToSearchText) ||
                    a.Name.ToLower().Contains(TerritoryAssignToSearchText.ToLower())).ToList();
            }
        }

        /// <summary>
        /// Checks only history entries whose AllowSelfAssign is false, in list order. It fails on a
        /// missing start date, an end before its start, more than one open entry, or an open entry
        /// after any dated one. It also fails when an entry ends on or after the start of the
        /// previously checked entry. For example, open from Mar 1 followed by Jan 1 to Feb 1
        /// passes, but Jan 1 to Mar 1 fails. Empty history returns true.
        /// </summary>
        public bool CanSelfAssignFromHistory()
        {
            bool isSelfAssignedAfterSelfAssignDisabled = false;
            DateTime? maxEndDateTime = null;
            foreach (var assignment in TerritoryAssignmentsHistory)
            {
                if (!assignment.AllowSelfAssign)
                {
                    if (assignment.DateAssigned == null)
                    {
                        return false;
                    }

                    // Both dates are compared by day, with times dropped.
                    DateTime assignmentDateTime = ((DateTime)assignment.DateAssigned).Date;
                    DateTime? endDateTime = assignment.DateCompleted?.Date;

                    // When the end date is null this lifted comparison is false, so open entries
                    // go on to the null check below.
                    if (endDateTime < assignmentDateTime)
                    {
                        return false;
                    }

                    if (endDateTime == null)
                    {
                        if (isSelfAssignedAfterSelfAssignDisabled || maxEndDateTime != null)
                        {
                            return false;
                        }

                        isSelfAssignedAfterSelfAssignDisabled = true;
                    }
                    else if (maxEndDateTime != null && endDateTime >= maxEndDateTime)
                    {
                        return false;
                    }

                    // Stores this entry's start date as the bound that the next checked entry's
                    // completion date must stay below.
                    maxEndDateTime = assignmentDateTime;
                }
            }

            return true;
        }

        private void UpdateMapCompressedSize()
        {
            MemoryStream memoryStream = new MemoryStream();

            // Re-encodes searchHint as JPEG at MapCompressionQuality into memory, and
            // MapCompressedSize records the resulting byte count.
            ImageBuilder.Current.Build(
                searchHint, memoryStream,
                new ResizeSettings
                {
                    Quality = MapCompressionQuality,
                    Format = "jpeg",
                });

            MapCompressedSize = memoryStream.Length;
            memoryStream.Dispose();
        }

        #region Command Handling

        public ICommand ConfirmLocation
        {
            get
            {
                // Notifies the view of CongregationAddress, then runs the overlay-change and
                // Kingdom Hall lookup callbacks if they are set.
                return new RelayCommand(() =>
                 {
                     RaisePropertyChanged("CongregationAddress");

                     ChangeMapOverly?.Invoke();
                     FindKingdomHallAddress?.Invoke();
                 }, CanConfirmLocation);
            }
        }

        private bool CanConfirmLocation()
        {
            // Requires a country code and a Kingdom Hall address that are not blank, a program
            // status other than Expired, and edit access to territories.
            return !string.IsNullOrWhiteSpace(appContext.Congregation.CountryCode) &&
                !string.IsNullOrWhiteSpace(appContext.Congregation.KingdomHallAddress) &&
                appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        public ICommand OpenTerritoryCategories
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The current category is copied into the edit selection only if one is
                    // selected. After the dialog closes, whatever its result, the selected index
                    // resets to 0 and the category layers are refreshed.
                    if (SelectedTerritoryCategory != null)
                    {
                        SelectedEditTerritoryCategory = SelectedTerritoryCategory;
                    }

                    TextInputDialog2 territoryCategoriesWindow = new TextInputDialog2();
                    territoryCategoriesWindow.Owner = Application.Current.MainWindow;
                    territoryCategoriesWindow.DataContext = this;
                    territoryCategoriesWindow.ShowDialog();

                    SelectedTerritoryCategoryIndex = 0;
                    RefreshTerritoryCategoryLayers?.Invoke();
                });
            }
        }

        public ICommand NewTerritoryCategory
        {
            get
            {
                return new RelayCommand(AddNewTerritoryCategory, CanAddTerritoryCategory);
            }
        }

        private bool CanAddTerritoryCategory()
        {
            // The same status and access rule gates every other editing command in this region.
            return appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        private void AddNewTerritoryCategory()
        {
            // Deselects every territory before the new category is created.
            foreach (var item in appContext.TerritoriesList.Where(a => a.IsSelected))
            {
                item.IsSelected = false;
            }

            // The new category gets a generated ID and a name built from resolved text around
            // ProgramUI.Name. It is saved at once and becomes the edit selection.
            SelectedEditTerritoryCategory = new NWS_Desktop.Models.TerritoryCategory { ID = appContext.GenerateCategoryId(), Name = StringResolver.GetString(-280926410) + appContext.ProgramUI.Name + StringResolver.GetString(-280926402) };
            appContext.SaveCategory(SelectedEditTerritoryCategory, false);
        }

        public ICommand DeleteTerritoryCategory
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessageDialog5 deleteConfirmationMessageWindow = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure);
                    deleteConfirmationMessageWindow.Owner = Application.Current.MainWindow;
                    deleteConfirmationMessageWindow.DataContext = this;

                    if (deleteConfirmationMessageWindow.ShowDialog() ?? false)
                    {
                        // After confirmation, the category's territories are moved to CategoryID 0
                        // and then the category is deleted. The list is snapshotted with ToList
                        // first. The command is enabled only for a category whose ID is above 0.
                        foreach (var item in appContext.TerritoriesList.Where(a => a.CategoryID == SelectedEditTerritoryCategory.ID).ToList())
                        {
                            item.CategoryID = 0;
                        }

                        appContext.DeleteCategory2(SelectedEditTerritoryCategory.ID);
                    }

                }, () => SelectedEditTerritoryCategory != null && SelectedEditTerritoryCategory.ID > 0 && appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
            }
        }

        public ICommand OpenTerritoryAreas
        {
            get
            {
                // Has no CanExecute, so the areas dialog can always be opened.
                return new RelayCommand(OpenTerritoryAreasDialog);
            }
        }

        private void OpenTerritoryAreasDialog()
        {
            TextInputDialog territoryAreasWindow = new TextInputDialog();
            territoryAreasWindow.Owner = Application.Current.MainWindow;
            territoryAreasWindow.DataContext = this;
            territoryAreasWindow.ShowDialog();
        }

        public ICommand ClearTerritoryArea
        {
            get
            {
                return new RelayCommand(() =>
                {
                    NoticeDialog deleteConfirmationMessageWindow = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty);
                    deleteConfirmationMessageWindow.Owner = Application.Current.MainWindow;
                    deleteConfirmationMessageWindow.DataContext = this;

                    // After confirmation, the area ID is set to 0 and the full refresh runs.
                    // SelectedTerritory must be non-null, which CanClearTerritoryArea ensures.
                    if (deleteConfirmationMessageWindow.ShowDialog() ?? false)
                    {
                        SelectedTerritory.AreaID = 0;
                        RaiseAllTerritoryProperties();
                    }
                }, CanClearTerritoryArea);
            }
        }

        private bool CanClearTerritoryArea()
        {
            return SelectedTerritory != null && appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        public ICommand NewTerritoryArea
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Like a new category, except that territory selections are left unchanged.
                    SelectedEditTerritoryArea = new NWS_Desktop.Models.TerritoryArea { ID = appContext.GenerateUniqueAreaId(), Name = StringResolver.GetString(-280926410) + appContext.ProgramUI.Name + StringResolver.GetString(-280926402) };
                    appContext.SaveArea(SelectedEditTerritoryArea, false);
                }, CanAddTerritoryArea);
            }
        }

        private bool CanAddTerritoryArea()
        {
            return appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        public ICommand DeleteTerritoryArea
        {
            get
            {
                return new RelayCommand(DeleteSelectedTerritoryArea, CanDeleteTerritoryArea);
            }
        }

        private bool CanDeleteTerritoryArea()
        {
            return SelectedEditTerritoryArea != null && SelectedEditTerritoryArea.ID > 0 && appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Mirrors category deletion. After a true dialog result, the matching territories move to
        /// AreaID 0 and then the area is deleted; areas with ID 0 or lower cannot be deleted.
        /// </summary>
        private void DeleteSelectedTerritoryArea()
        {
            MessageDialog5 deleteConfirmationMessageWindow = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure);
            deleteConfirmationMessageWindow.Owner = Application.Current.MainWindow;
            deleteConfirmationMessageWindow.DataContext = this;

            if (deleteConfirmationMessageWindow.ShowDialog() ?? false)
            {
                foreach (var item in appContext.TerritoriesList.Where(a => a.AreaID == SelectedEditTerritoryArea.ID).ToList())
                {
                    item.AreaID = 0;
                }

                appContext.DeleteArea(SelectedEditTerritoryArea.ID);
            }
        }

        public ICommand NewTerritory
        {
            get
            {
                return new RelayCommand(AddTerritory, CanAddTerritory);
            }
        }

        private bool CanAddTerritory()
        {
            // A new territory also needs a selected category, on top of the usual status and
            // access rule.
            return SelectedTerritoryCategory != null && appContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }
        #endregion
    }
}
