/*
 * Handles territory check-in, locking the assigned publisher, deleting assignments, and attaching,
 * removing, uploading, downloading and opening map files for the selected territory. Each command
 * property builds a new RelayCommand on every access. Its can-execute predicate checks for a
 * selected territory and, for most commands, a non-expired program status, Edit access to
 * territories, or a connected sharing connector. Execute methods change SelectedTerritory or the
 * shared _nwsDataObject lists, then call RefreshTerritories or UpdateDisplay. Modal dialogs owned
 * by the main window ask for confirmation and return early when declined, and new map files are
 * uploaded through ProcessUploadMap only when sharing is enabled and either connector is
 * connected.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.TerritoriesViews;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using static NWS_Desktop.Views.OtherViews.CustomMessageInformationSmallView;

namespace NWS_Desktop.ViewModels.TerritoriesViewModels
{
    partial class TerritoriesViewModel : ObservableObject
    {
        #region Check-In

        /// <summary>
        /// Closes the selected territory's open assignment with CheckInDate after up to two
        /// confirmations, then clears working notes and refreshes the assignment state and the
        /// territory list.
        /// </summary>
        private void CheckInTerritoryExecute()
        {
            // An address or apartment of this territory still marked Home or NotHome means the
            // territory was not reset; the user is warned and may complete anyway or cancel.
            if (_nwsDataObject.TerritoryAddressesList.Any(x => x.TerritoryID == SelectedTerritory.ID && (x.Status == (int) TerritoryAddressStatusTypes.NotHome || x.Status == (int) TerritoryAddressStatusTypes.Home)) 
                || _nwsDataObject.TerritoryAddressApartments.Any(x => x.TerritoryID == SelectedTerritory.ID && (x.Status == (int) TerritoryAddressStatusTypes.NotHome || x.Status == (int) TerritoryAddressStatusTypes.Home)))
            {
                if (!(bool) new CustomWarningSmallView(_nwsDataObject.ProgramUI.TerritoryNotReset, _nwsDataObject.ProgramUI.TerritoryNotResetCompleteAnyway) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()) return;
            }

            // Only the date part is compared against PUBLISHER_RECORD_KEEP_START_DATE, and a null
            // CheckInDate skips this extra confirmation.
            if (CheckInDate != null && ((DateTime)CheckInDate).Date < ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE)
            {
                if (!(bool) new CustomQuestionMediumView(_nwsDataObject.ProgramUI.TerritoryAssignmentBeforeBranchDataRetentionPolicy1, _nwsDataObject.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()) return;
            }


            // The open assignment is the first one for this territory with no DateCompleted; when
            // none exists, nothing is closed, but the territory fields below are still updated.
            SelectedTerritoryAssignment = _nwsDataObject.TerritoryAssignmentsList.FirstOrDefault(x => x.TerritoryID == SelectedTerritory.ID && x.DateCompleted == null);

            if (SelectedTerritoryAssignment != null)
            {
                SelectedTerritoryAssignment.DateCompleted = CheckInDate;
            }

            // HistoricalLastCompleted only moves forward: with a stored 10 March and a check-in of
            // 5 March it stays 10 March. When CheckInDate is null, the lifted comparison is false,
            // so a stored date is never overwritten with null.
            if (SelectedTerritory.HistoricalLastCompleted == null || SelectedTerritory.HistoricalLastCompleted < CheckInDate)
            {
                SelectedTerritory.HistoricalLastCompleted = CheckInDate;
            }


            SelectedTerritory.WorkingNotes = "";
            // Recomputed after the assignment is closed so the assigned-assignment state reflects
            // the completed date.
            SetSelectedAssignedTerritoryAssignment();

            RefreshTerritories();
        }


        #endregion


        #region Lock Assigned Publisher

        /// <summary>
        /// Lock and unlock flip PublisherLocked, and each is enabled only in the opposite lock
        /// state, so at most one of the two is available for a territory with an assigned date.
        /// </summary>
        public ICommand UnlockPublisher => new RelayCommand(UnlockPublisherExecute, CanUnlockPublisherExecute);
        private bool CanUnlockPublisherExecute() => SelectedTerritory != null && SelectedTerritoryDateAssigned != null && PublisherLocked;


        private void UnlockPublisherExecute()
        {
            PublisherLocked = false;
        }


        public ICommand LockPublisher => new RelayCommand(LockPublisherExecute, CanLockPublisherExecute);
        private bool CanLockPublisherExecute() => SelectedTerritory != null && SelectedTerritoryDateAssigned != null && !PublisherLocked;


        private void LockPublisherExecute()
        {
            PublisherLocked = true;
        }

        #endregion


        #region Delete Assignment

        public ICommand DeleteTerritoryAssignment => new RelayCommand(DeleteTerritoryAssignmentExecute, CanDeleteTerritoryAssignmentExecute);

        /// <summary>
        /// Needs both a selected territory and a selected assignment, a program status other than
        /// Expired, and Edit access to territories.
        /// </summary>
        private bool CanDeleteTerritoryAssignmentExecute()
        {
            return SelectedTerritory != null && SelectedTerritoryAssignment != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        private void DeleteTerritoryAssignmentExecute()
        {
            // Deletion happens only after the permanent-delete warning returns true, and it is
            // done by assignment ID.
            if ((bool)new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog())
            {
                _nwsDataObject.DeleteAssignment2(SelectedTerritoryAssignment.ID);

                // The selection is cleared only after its ID has been used, and before the history
                // and the assigned-assignment state are refreshed, so no view keeps the deleted
                // record selected.
                SelectedTerritoryAssignment = null;

                RaisePropertyChanged(nameof(TerritoryAssignmentsHistory));
                SetSelectedAssignedTerritoryAssignment();

                RefreshTerritories();
            }
        }

        #endregion



        #region Capture Map

        public ICommand CaptureFromMap => new RelayCommand(CaptureFromMapExecute, CanCaptureFromMapExecute);

        /// <summary>
        /// Capturing needs a territory with no map file yet but with a non-blank MapPolygon to
        /// capture from.
        /// </summary>
        private bool CanCaptureFromMapExecute()
        {
            return SelectedTerritory != null && string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName) && !string.IsNullOrWhiteSpace(SelectedTerritory.MapPolygon);
        }

        private async void CaptureFromMapExecute()
        {
            // The capture view shares this view model as its DataContext; when it returns true,
            // the map loading indicator starts and, after a one-second delay, the map is uploaded
            // or only the display is refreshed.
            if ((bool)new TerritoryMapCaptureView { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog())
            {
                StartMapLoading(3);
                await Task.Delay(1000);

                // Either connector being Connected is enough to upload.
                if (_nwsDataObject.Congregation.CongregationSharingEnabled && (_nwsDataObject.SharingConnector.SharingStatus == SharingStatusTypes.Connected || _nwsDataObject.SharingConnector1.SharingStatus == SharingStatusTypes.Connected))
                {
                    await ProcessUploadMap(SelectedTerritory);
                }
                else
                {
                    UpdateDisplay();
                }
            }
        }


        #endregion


        #region AddMapFromFile
        public ICommand AddMapFromFile => new RelayCommand(AddMapFromFileExecute, CanAddMapFromFileExecute);
        private bool CanAddMapFromFileExecute()
        {
            // Adding is allowed only while the territory has no map file name, so a map must be
            // removed before it can be replaced.
            return SelectedTerritory != null && string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName) && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        private async void AddMapFromFileExecute()
        {
            // Without congregation sharing the command stops with a message, so the later sharing
            // checks differ only in connector state.
            if (!_nwsDataObject.Congregation.CongregationSharingEnabled)
            {
                Application.Current.Dispatcher.Invoke(() => new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.CongregationSharingNotEnabled) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog());
                return;
            }


            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog { Filter = "Map Types (.jpg, .png, .pdf)|*.jpg;*.png;*.pdf" };
            if ((bool)openFileDialog.ShowDialog())
            {
                StartMapLoading(3);

                FileInfo mapFileInfo = new FileInfo(openFileDialog.FileName);

                // Files above MAX_MAP_IMAGE_SIZE take the compression path: PDFs are rejected with
                // guidance on shrinking them, and images go through the compression dialog. The
                // loading indicator has already been started in either case.
                if (mapFileInfo.Length > ProgramConstants.MAX_MAP_IMAGE_SIZE)
                {
                    if (mapFileInfo.Extension.ToUpper() == ".PDF")
                    {
                        new CustomWarningInformationMediumView(_nwsDataObject.ProgramUI.MapFileTooBig1 + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.ReducePDFSizeMessage1  + Environment.NewLine + _nwsDataObject.ProgramUI.ReducePDFSizeMessage2 + Environment.NewLine + _nwsDataObject.ProgramUI.ReducePDFSizeMessage3 + Environment.NewLine + _nwsDataObject.ProgramUI.ReducePDFSizeMessage4) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    else
                    {
                        // The original size and source path are stored before UpdateMapCompression
                        // runs and before the compression view opens with this view model as its
                        // DataContext.
                        MapOriginalSize = mapFileInfo.Length;
                        _mapFilename = openFileDialog.FileName;
                        UpdateMapCompression();

                        if ((bool)new TerritoriesMapFileCompressView { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog())
                        {
                            Directory.CreateDirectory(ProgramConstants.MAPS_FOLDER);

                            // Random.Next has an exclusive upper bound, so MapID is between 100
                            // and 998. For territory 12 with MapID 457, the name is "12-457.JPG".
                            SelectedTerritory.MapID = NWSDataObject.Random.Next(100, 999);
                            SelectedTerritory.MapFileName = SelectedTerritory.ID + "-" + SelectedTerritory.MapID + ".JPG";

                            // Oversized images are always re-encoded as JPEG at
                            // MapCompressionQuality, whatever their source format, which matches
                            // the fixed .JPG name.
                            ImageResizer.ImageBuilder.Current.Build(openFileDialog.FileName, ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName, new ImageResizer.ResizeSettings { Quality = MapCompressionQuality, Format = "jpg" });
                            await Task.Delay(1000);

                            if (_nwsDataObject.Congregation.CongregationSharingEnabled && (_nwsDataObject.SharingConnector.SharingStatus == SharingStatusTypes.Connected || _nwsDataObject.SharingConnector1.SharingStatus == SharingStatusTypes.Connected))
                            {
                                await ProcessUploadMap(SelectedTerritory);
                            }
                            else
                            {
                                UpdateDisplay();
                            }
                        }
                    }
                }
                else
                {
                    // Files within the limit are copied unchanged and keep their upper-cased
                    // extension, for example "12-457.PNG"; overwrite is true, so a file with the
                    // same generated name is replaced.
                    Directory.CreateDirectory(ProgramConstants.MAPS_FOLDER);
                    SelectedTerritory.MapID = NWSDataObject.Random.Next(100, 999);
                    SelectedTerritory.MapFileName = SelectedTerritory.ID + "-" + SelectedTerritory.MapID + mapFileInfo.Extension.ToUpper();

                    File.Copy(openFileDialog.FileName, ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName, true);
                    await Task.Delay(1000);

                    if (_nwsDataObject.Congregation.CongregationSharingEnabled && (_nwsDataObject.SharingConnector.SharingStatus == SharingStatusTypes.Connected || _nwsDataObject.SharingConnector1.SharingStatus == SharingStatusTypes.Connected))
                    {
                        await ProcessUploadMap(SelectedTerritory);
                    }
                    else
                    {
                        UpdateDisplay();
                    }
                }
            }
        }

        #endregion


        #region RemoveMap

        public ICommand RemoveMap => new RelayCommand(RemoveMapExecute, CanRemoveMapExecute);

        private bool CanRemoveMapExecute()
        {
            // Removal needs an existing map file name, a program status other than Expired, and
            // Edit access.
            return SelectedTerritory != null && !string.IsNullOrWhiteSpace(SelectedTerritory.MapFileName) && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        private void RemoveMapExecute()
        {
            if ((bool)new CustomAreYouSure { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog())
            {
                // When the local file is missing, the territory's map fields are still cleared and
                // the name is queued for deletion, so a map whose file is already gone can still
                // be detached.
                if (File.Exists(ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName))
                {
                    try
                    {
                        // The file is deleted first, so an IOException, shown as a file-in-use
                        // message, leaves MapID, MapFileName and MapDownloadURL unchanged.
                        File.Delete(ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName);

                        if (_nwsDataObject.Congregation.CongregationSharingEnabled)
                        {
                            // With sharing enabled, the file name is passed to AddMapsToDelete
                            // before it is cleared below.
                            _nwsDataObject.AddMapsToDelete(SelectedTerritory.MapFileName);
                        }

                        // Clearing MapFileName makes the add and capture commands available again,
                        // because both require an empty name.
                        SelectedTerritory.MapID = 0;
                        SelectedTerritory.MapFileName = "";
                        SelectedTerritory.MapDownloadURL = "";
                        
                        UpdateDisplay();
                    }
                    catch (IOException)
                    {
                        Application.Current.Dispatcher.Invoke(() => new CustomErrorSmallView(_nwsDataObject.ProgramUI.FileCurrentlyOpenPleaseClose) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog());
                    }
                    catch (Exception ex)                    
                    {
                        StackTrace trace = new StackTrace(ex, true);
                        // The last frame of an exception trace is the outermost one, which is this
                        // method; GetFileLineNumber returns 0 when no line information is
                        // available.
                        int line = trace.GetFrame(trace.FrameCount - 1).GetFileLineNumber();
                        Application.Current.Dispatcher.Invoke(() => new CustomErrorCrashView("RemoveMap() - Line: " + line + Environment.NewLine + ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog());
                    }                    
                }
                else
                {
                    if (_nwsDataObject.Congregation.CongregationSharingEnabled)
                    {
                        _nwsDataObject.AddMapsToDelete(SelectedTerritory.MapFileName);
                    }

                    SelectedTerritory.MapID = 0;
                    SelectedTerritory.MapFileName = "";
                    SelectedTerritory.MapDownloadURL = "";

                    UpdateDisplay();
                }
            }
        }

        #endregion



        #region UploadMap

        public ICommand UploadMap => new RelayCommand(UploadMapExecuteAsync, CanUploadMapExecute);

        private bool CanUploadMapExecute()
        {
            // Uploading needs a program status other than Expired, Edit access, sharing enabled,
            // and at least one connected connector.
            return SelectedTerritory != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit && _nwsDataObject.Congregation.CongregationSharingEnabled && (_nwsDataObject.SharingConnector.SharingStatus == SharingStatusTypes.Connected || _nwsDataObject.SharingConnector1.SharingStatus == SharingStatusTypes.Connected);
        }

        private async void UploadMapExecuteAsync()
        {
            await ProcessUploadMap(SelectedTerritory);
        }

        #endregion


        #region DownloadMap

        public ICommand DownloadMap => new RelayCommand(DownloadMapExecuteAsync, CanDownloadMapExecute);

        /// <summary>
        /// Unlike uploading, downloading needs neither Edit access nor a non-expired program
        /// status, only sharing and a connection.
        /// </summary>
        private bool CanDownloadMapExecute() => SelectedTerritory != null && _nwsDataObject.Congregation.CongregationSharingEnabled && (_nwsDataObject.SharingConnector.SharingStatus == SharingStatusTypes.Connected || _nwsDataObject.SharingConnector1.SharingStatus == SharingStatusTypes.Connected);

        private async void DownloadMapExecuteAsync()
        {
            await ProcessDownloadMap(SelectedTerritory);
        }


        #endregion


        #region OpenMapImage

        public ICommand OpenMapImage => new RelayCommand(OpenMapImageExecute, CanOpenMapImageExecute);

        private bool CanOpenMapImageExecute() => SelectedTerritory != null;

        private void OpenMapImageExecute()
        {
            // An empty MapFileName makes this path the folder itself, for which File.Exists is
            // false, so nothing opens; a missing file also does nothing silently.
            if (File.Exists(ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName))
            {
                Process pr = new Process();
                pr.StartInfo.FileName = ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName;
                pr.StartInfo.Verb = "";

                try
                {
                    // Any failure to start the viewer is reported with the same fixed message,
                    // whatever the cause.
                    pr.Start();
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.Invoke(() => new CustomErrorMediumView("Sorry, Windows 10 Default Image Viewer not found.", "Please set your Windows 10 Default Image Viewer") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog());
                }

            }
        }
        #endregion


        #region OpenMapsFolder

        public ICommand OpenMapsFolder => new RelayCommand(OpenMapsFolderExecute);

        private void OpenMapsFolderExecute()
        {
            try
            {
                // The folder is created first so that opening a folder that does not yet exist
                // cannot fail for that reason.
                Directory.CreateDirectory(ProgramConstants.MAPS_FOLDER);

                Process process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = ProgramConstants.MAPS_FOLDER,
                        UseShellExecute = true,
                    }
                };

                process.Start();
            }
            catch (Exception)
            {
                Application.Current.Dispatcher.Invoke(() => new CustomErrorMediumView("Unable to open Maps folder.", "Please check your Windows file explorer settings.") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog());
            }
        }
        #endregion


        #region Create Dashboard

        public ICommand CreateTerritoryDashboard => new RelayCommand(CreateTerritoryDashboardExecute);

        private void CreateTerritoryDashboardExecute()
        {
            // Dashboard creation runs on a thread-pool thread and is not awaited, so the command
            // returns immediately.
            Task.Run(() => ProcessCreateTerritoryDashboard());
        }

        public ICommand ClearSearch => new RelayCommand(ClearSearchExecute);

        private void ClearSearchExecute()
        {
            // Clearing the search rebuilds the dashboard the same way as the create command.
            Task.Run(() => ProcessCreateTerritoryDashboard());
        }

        #endregion


        /// <summary>
        /// True when the status is one of Home, NotHome, DoNotCall, Custom1, Custom2 or Custom3 and
        /// its matching ConvertType flag is set; because &amp;&amp; binds tighter than ||, each
        /// flag is paired with its own status. For example, ConvertTypeNotHome set with status
        /// NotHome gives true, and any status outside these six gives false.
        /// </summary>
        private bool ShouldConvertAddress(TerritoryAddressStatusTypes territoryAddressStatusType)
        {
            return ConvertTypeAtHome && territoryAddressStatusType == TerritoryAddressStatusTypes.Home || ConvertTypeNotHome && territoryAddressStatusType == TerritoryAddressStatusTypes.NotHome || ConvertTypeDoNotCall && territoryAddressStatusType == TerritoryAddressStatusTypes.DoNotCall || ConvertTypeCustom1 && territoryAddressStatusType == TerritoryAddressStatusTypes.Custom1 || ConvertTypeCustom2 && territoryAddressStatusType == TerritoryAddressStatusTypes.Custom2 || ConvertTypeCustom3 && territoryAddressStatusType == TerritoryAddressStatusTypes.Custom3;
        }
    }
}
