/*
 * Holds the territory screen's actions that touch the map, the clipboard and the territory list.
 * Labels are created from a map click through a modal dialog bound to this view model, or removed
 * by ID. Both then redraw labels through the AddLabelsToMap callback and call UpdateDisplay.
 * UpdateDisplay is the shared refresh step: it raises change notifications for the computed
 * properties, starts a background size calculation, updates the map functions and reloads the map
 * preview. Assignment state comes from the oldest open assignment of the selected territory. The
 * list sort toggles direction when the same column is picked twice.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.TerritoriesViews;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using ThinkGeo.Core;
using ThinkGeo.UI.Wpf;

namespace NWS_Desktop.ViewModels.TerritoriesViewModels
{
    internal partial class TerritoriesViewModel : ObservableObject
    {
        /// <summary>
        /// Copies the last locate-address request and result to the clipboard, then confirms with a
        /// small modal message owned by the main window.
        /// </summary>
        private void CopyLocateAddressDataExecute()
        {
            try
            {
                // The request and result are separated by a blank line so both read as separate
                // blocks when pasted.
                System.Windows.Clipboard.SetText("Request: " + _locateAddressRequest + Environment.NewLine + Environment.NewLine + "Result: " + _locateAddressResult);
                var customMessageInformationSmall = new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.CopiedClipboard)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                customMessageInformationSmall.ShowDialog();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Builds a new label for the selected territory at map point (x, y) in meters and saves it
        /// only if the user confirms the dialog with non-blank text.
        /// </summary>
        public void CreateTerritoryLabel(double x, double y)
        {
            SelectedTerritoryLabel = new TerritoryLabel()
            {
                ID = _nwsDataObject.GenerateUniqueLabelId(),
                TerritoryID = SelectedTerritory.ID,
                LatitudeMeters = x,
                LongitudeMeters = y
            };

            // The point is built as (x, y), so the reprojected Y becomes LatitudeDegrees and X
            // becomes LongitudeDegrees.
            var decimalValues = HelperMethods.ReprojectPointShapeMetersToDecimalDegrees(new PointShape(SelectedTerritoryLabel.LatitudeMeters, SelectedTerritoryLabel.LongitudeMeters));

            SelectedTerritoryLabel.LatitudeDegrees = decimalValues.Y;
            SelectedTerritoryLabel.LongitudeDegrees = decimalValues.X;

            // The dialog binds to this view model, so it edits SelectedTerritoryLabel directly
            // before anything is saved.
            var territoryLabelView = new TerritoryLabelView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };

            if (territoryLabelView.ShowDialog() == true &&
                !string.IsNullOrWhiteSpace(SelectedTerritoryLabel.Text))
            {
                _nwsDataObject.AddUpdateTerritoryLabel(SelectedTerritoryLabel, false);
                AddLabelsToMap?.Invoke();
                UpdateDisplay();
            }
            else
            {
                // A cancelled dialog or blank text discards the label, and nothing is written to
                // the data object.
                SelectedTerritoryLabel = null;
            }

        }
        /// <summary>
        /// Looks up the label by comparing each label's ID as a string with the given ID; when
        /// nothing matches, nothing is deleted or redrawn.
        /// </summary>
        public void DeleteTerritoryLabel(string ID)
        {
            var borderToDelete = _nwsDataObject.TerritoryLabelsList.FirstOrDefault(x => x.ID.ToString() == ID);
            if (borderToDelete != null)
            {
                _nwsDataObject.DeleteTerritoryLabel(borderToDelete.ID);
                AddLabelsToMap?.Invoke();
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Loads an image preview of the selected territory's map file into SelectedTerritoryMap,
        /// and puts the reason in MapLoadError when no preview can be shown.
        /// </summary>
        public void LoadImage()
        {
            // don't preview if we are not on the map view anymore.
            if (_mainViewModel?.SelectedTerritorySubViewModel != _mainViewModel.TerritoryMapViewModel)
            {
                return;
            }

            // Cleared first so an error from an earlier territory does not stay on screen after a
            // later successful load.
            MapLoadError = "";

            BitmapImage image = new BitmapImage();
            try
            {
                // On every early exit an empty BitmapImage is assigned, so the previous
                // territory's preview is replaced instead of lingering.
                if (SelectedTerritory == null || string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName))
                {
                    SelectedTerritoryMap = image;
                    return;
                }

                string path = ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName;

                if (!File.Exists(path))
                {
                    SelectedTerritoryMap = image;
                    MapLoadError = "Unable to load Map Preview, map file does not exist";
                    return;
                }

                // PDF maps return with no error text, because they are a supported format that
                // simply has no preview.
                if (string.Equals(Path.GetExtension(path), ".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    // Preview not supported for PDF files.
                    SelectedTerritoryMap = image;
                    return;
                }


                var fileInfo = new FileInfo(path);
                // Files under 100 bytes are rejected before reading.
                if (fileInfo.Length < 100)
                {
                    SelectedTerritoryMap = image;
                    MapLoadError = "Unable to load Map Preview, map file is too small.";
                    return;
                }


                byte[] buffer;
                // FileShare.ReadWrite lets the preview open a file that another process still has
                // open for writing.
                using (var fileStream = new FileStream(
                    path,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite))
                {
                    buffer = new byte[fileStream.Length];

                    if (fileStream.Read(buffer, 0, buffer.Length) <= 0)
                    {
                        SelectedTerritoryMap = image;
                        MapLoadError = "Unable to load Map Preview, map file is empty.";
                        return;
                    }
                }

                // Decoding from an in-memory copy keeps the file handle closed while WPF decodes
                // the image.
                using (var memoryStream = new MemoryStream(buffer))
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad makes EndInit decode the whole image at once, so disposing the memory
                    // stream right after does no harm.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // Only the width is set, so WPF scales the height to keep the aspect ratio. A
                    // 4000x3000 map decodes as 1000x750, which limits memory use.
                    image.DecodePixelWidth = 1000;
                    image.StreamSource = memoryStream;
                    image.EndInit();
                    // Freezing makes the bitmap read-only, so it can be used from any thread.
                    image.Freeze();
                }

                SelectedTerritoryMap = image;
            }
            catch (Exception)
            {
                SelectedTerritoryMap = new BitmapImage();
                MapLoadError = "Unable to load Map Preview.";
                return;
            }
        }

        /// <summary>
        /// Refreshes the bindings and then rebuilds the filtered territory list.
        /// </summary>
        public void RefreshTerritories()
        {
            UpdateDisplay();
            SetTerritoriesListFiltered();
        }
        /// <summary>
        /// Refreshes the bindings and then redraws the address markers through the
        /// AddAddressesToMap callback.
        /// </summary>
        public void RefreshTerritoryAddresses()
        {
            UpdateDisplay();
            AddAddressesToMap?.Invoke();
        }

        /// <summary>
        /// Picks the territory's current holder: the assignment with a DateAssigned and no
        /// DateCompleted, taking the earliest DateAssigned if there are several. With no territory
        /// selected, the property keeps its value.
        /// </summary>
        private void SetSelectedAssignedTerritoryAssignment()
        {
            if (SelectedTerritory != null)
            {
                SelectedAssignedTerritoryAssignment = _nwsDataObject.TerritoryAssignmentsList
                    .Where(x => x.TerritoryID == SelectedTerritory.ID && x.DateAssigned != null && x.DateCompleted == null)
                    .OrderBy(x => x.DateAssigned)
                    .FirstOrDefault();
            }
            UpdateTerritoryAssignmentDisplay();
        }

        /// <summary>
        /// Sets the check-in and check-out form to match the assignment state. A checked-out
        /// territory offers check-in today with the publisher locked; otherwise check-out today is
        /// offered with all assignee fields cleared.
        /// </summary>
        private void UpdateTerritoryAssignmentDisplay()
        {
            if (SelectedAssignedTerritoryAssignment != null)
            {
                CheckInDate = DateTime.Now;
                CheckOutDate = null;
                PublisherLocked = true;
                SelectedAppDisplayType = SelectedAssignedTerritoryAssignment.NWPAppShowTo;
                // The campaign is looked up only among active campaigns, so an assignment tied to
                // an inactive campaign shows no campaign.
                SelectedTerritoryCampaign = _nwsDataObject.TerritoryCampaignsListActive.FirstOrDefault(x => x.ID == SelectedAssignedTerritoryAssignment.CampaignID);
            }
            else
            {
                CheckOutDate = DateTime.Now;
                CheckInDate = null;
                PublisherLocked = false;
                SelectedPublisher = null;
                SelectedFieldServiceGroup = null;
                SelectedPublicSpeakerCongregation = null;
                SelectedTerritoryCampaign = null;
            }
        }


        /// <summary>
        /// Raises change notifications for the computed properties that depend on the selected
        /// territory, so every binding re-reads them after any data change.
        /// </summary>
        public void UpdateDisplay()
        {
            RaisePropertyChanged(nameof(SelectedTerritoryNumber));
            RaisePropertyChanged(nameof(WarnNoTerritoryNumber));
            RaisePropertyChanged(nameof(SelectedTerritoryDisplayName));
            RaisePropertyChanged(nameof(IsLetterWritingMap));
            RaisePropertyChanged(nameof(IsPhoneWitnessingMap));
            RaisePropertyChanged(nameof(TerritoryAddressesFiltered));
            RaisePropertyChanged(nameof(SelectedTerritoryTerritoryCategory));
            RaisePropertyChanged(nameof(SelectedTerritoryTypeIndex));
            RaisePropertyChanged(nameof(SelectedTerritoryAreaIndex));
            RaisePropertyChanged(nameof(CanCheckOut));
            RaisePropertyChanged(nameof(CanCheckIn));
            RaisePropertyChanged(nameof(IsTerritorySelected));
            RaisePropertyChanged(nameof(TerritoryAssignmentsHistory));
            RaisePropertyChanged(nameof(SelectedMapUploaded));
            RaisePropertyChanged(nameof(SelectedTerritoryHasMap));
            RaisePropertyChanged(nameof(IsSelectedTerritoryMapPDF));
            RaisePropertyChanged(nameof(SelectedTerritoryMapMissing));
            RaisePropertyChanged(nameof(SelectedTerritoryMapMissingCanDownload));
            RaisePropertyChanged(nameof(SelectedTerritoryAddressesCount));
            RaisePropertyChanged(nameof(SelectedTerritoryCompletedPercentage));
            RaisePropertyChanged(nameof(ShowPublisherUnlock));
            RaisePropertyChanged(nameof(ShowPublisherLock));
            RaisePropertyChanged(nameof(IsOverdue));
            RaisePropertyChanged(nameof(SelectedTerritoryAssignToPersonGroupCongregation));
            RaisePropertyChanged(nameof(IsAssignToPublisherSelected));
            RaisePropertyChanged(nameof(IsAssignToFieldServiceGroupSelected));
            RaisePropertyChanged(nameof(IsAssignToNeighborCongregationSelected));
            RaisePropertyChanged(nameof(IsAssignToPublisherOrFieldServiceGroupSelected));
            RaisePropertyChanged(nameof(ShowRemoveSelfAssign));
            RaisePropertyChanged(nameof(ShowAllowSelfAssign));
            RaisePropertyChanged(nameof(SelectedTerritoryNotSelfAssigned));

            // The task is discarded, so UpdateDisplay does not wait. The size appears when the
            // background calculation finishes.
            _ = SetSelectedTerritoryDataSizeAsync();

            UpdateMapFunctions();

            // Runs last, after the notifications, and returns at once unless the map sub-view is
            // showing.
            LoadImage();
        }
        /// <summary>
        /// Computes the selected territory's object size on the thread pool. A null selection gives
        /// 0 without starting any work.
        /// </summary>
        private async Task SetSelectedTerritoryDataSizeAsync()
        {
            if (SelectedTerritory != null)
            {
                SelectedTerritoryDataSize = await Task.Run(() => AppObjectCreator.GetTerritoryObjectSize(_nwsDataObject, SelectedTerritory));
            }
            else
            {
                SelectedTerritoryDataSize = 0;
            }
        }
        /// <summary>
        /// Updates the sort state and then rebuilds the filtered list with it.
        /// </summary>
        public void SortTerritoriesListFiltered(TerritoriesListSortBy territoriesListSortBy)
        {
            SetTerritoriesListSortBy(territoriesListSortBy);
            SetTerritoriesListFiltered();
        }

        /// <summary>
        /// Picking the current column again flips the direction, while a new column always starts
        /// ascending. For example, sorting by one column twice gives ascending then descending, and
        /// switching to another column gives ascending again.
        /// </summary>
        private void SetTerritoriesListSortBy(TerritoriesListSortBy territoriesListSortBy)
        {
            if (_territoriesListSortedBy == territoriesListSortBy)
            {
                _territoriesListSortDescending = !_territoriesListSortDescending;
            }
            else
            {
                _territoriesListSortDescending = false;
                _territoriesListSortedBy = territoriesListSortBy;
            }
        }
    }
}
