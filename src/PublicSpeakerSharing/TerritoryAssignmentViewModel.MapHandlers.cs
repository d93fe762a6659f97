/*
 * Event handlers for a territory's map and addresses. They attach an image or PDF as the selected
 * territory's map, remove that map locally and from sharing, refresh imported app data, and search
 * one or several addresses on the map. All of them work on the shared SelectedTerritory and
 * appContext. The map handlers write the file into ProgramConstants.MAPS_FOLDER before setting
 * MapID and MapFileName, and only then upload or raise property changes. The handlers that search
 * or load call ShowMapLoadingFor, and EditMap_Click clears IsMapLoading in its finally block.
 */
using ImageResizer;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace PublicSpeakerSharing;

internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
{
    /// <summary>
    /// Checks run in order: sharing must be enabled, then connected, then a file must be picked.
    /// Only after that does the handler branch on whether the file is over
    /// ProgramConstants.MAX_MAP_IMAGE_SIZE.
    /// </summary>
    public async void EditMap_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            //// EDIT THE MAP ////
            if (appContext.Congregation.CongregationSharingEnabled == false)
            {
                // This dialog is shown through the application dispatcher, while the other dialogs
                // in this handler are shown directly.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new MessageDialog2(appContext.ProgramUI.CongregationSharingNotEnabled)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    }.ShowDialog();
                }));
                return;
            }
            else if (appContext.SharingConnector1.SharingStatus != SharingStatusTypes.Connected)
            {
                // The failure is logged before the user is told, so the log has a record even if
                // the dialog is dismissed without reading it.
                DiagnosticLogger.WriteErrorLog(
                          ResourceStrings.GetString(-280708763),
                          null,
                          ResourceStrings.GetString(-280708772),
                          false);

                new MessageDialog(appContext.ProgramUI.CongregationSharingDidNotConnect, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this,
                }.ShowDialog();
                return;
            }

            // The filter uses the same pattern for its label and its match, so images and PDFs are
            // the only files offered.
            var dlg = new Microsoft.Win32.OpenFileDialog { Filter = "*.BMP;*.JPG;*.JPEG;*.GIF;*.PNG;*.PDF|*.BMP;*.JPG;*.JPEG;*.GIF;*.PNG;*.PDF" };

            bool? dialogResult = dlg.ShowDialog();

            // ShowDialog returns null or false when the picker is cancelled, and both cases leave
            // the territory untouched.
            if (dialogResult != true)
                return;

            // Runs only after a file was chosen, so cancelling the picker never shows the map loading.
            ShowMapLoadingFor(3);

            var file = new FileInfo(dlg.FileName);

            // Oversized PDFs are rejected with advice. Oversized images go through a compression
            // prompt instead.
            if (file.Length > ProgramConstants.MAX_MAP_IMAGE_SIZE)
            {
                // Only images can get smaller with compression. If not, give up
                if (file.Extension.ToUpper() == ".PDF")
                {
                    // The limit is shown in KB using integer division by 1000. For example, a
                    // limit of 500000 is displayed as "500KB.".
                    string str = appContext.ProgramUI.MapFileTooBig1
                        + " " + (ProgramConstants.MAX_MAP_IMAGE_SIZE / 1000).ToString() + "KB."
                        + Environment.NewLine + Environment.NewLine
                        + appContext.ProgramUI.ReducePDFSizeMessage1
                        + Environment.NewLine + appContext.ProgramUI.ReducePDFSizeMessage2
                        + Environment.NewLine + appContext.ProgramUI.ReducePDFSizeMessage3 + Environment.NewLine
                        + appContext.ProgramUI.ReducePDFSizeMessage4;

                    new InfoDialog(str, string.Empty, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    }.ShowDialog();
                }
                else
                {
                    // The original size and path are stored before UpdateMapCompressedSize runs
                    // and before the prompt opens with this view model as its DataContext, so both
                    // see the chosen file.
                    MapOriginalSize = file.Length;
                    searchHint = dlg.FileName;

                    UpdateMapCompressedSize();

                    var window = new PromptDialog4
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };

                    // Declining the prompt returns before any file is written or territory field
                    // is changed.
                    if (window.ShowDialog() != true)
                    {
                        return;
                    }

                    if (!Directory.Exists(ProgramConstants.MAPS_FOLDER))
                    {
                        Directory.CreateDirectory(ProgramConstants.MAPS_FOLDER);
                    }

                    // The next ID is computed from the MapID of every territory in
                    // appContext.Territories, not only the selected one.
                    int nextMapID = NWS_Desktop.Helpers.HelperMethods.GetNextID(
                        appContext.Territories.Select(a => a.MapID));

                    // The name is the territory ID, a resource separator, the new map ID and a
                    // fixed resource suffix. The original extension is not kept, because the
                    // output is always written as jpg.
                    string newFileName = ((this.SelectedTerritory.ID).ToString() +
                        ResourceStrings.GetString(-280913405) +
                        nextMapID.ToString())
                        + ResourceStrings.GetString(-280708869);

                    // The destination is MAPS_FOLDER concatenated directly with the file name, so
                    // the folder constant must already end with a path separator.
                    ImageBuilder.Current.Build(dlg.FileName,

                        ProgramConstants.MAPS_FOLDER + newFileName,

                        new ResizeSettings
                        {
                            Quality = MapCompressionQuality,
                            Format = "jpg"
                        });

                    // MapID and MapFileName change only after Build returns. If Build throws, the
                    // catch blocks run and the territory keeps its previous map values.
                    this.SelectedTerritory.MapID = nextMapID;
                    this.SelectedTerritory.MapFileName = newFileName;

                    // A one-second pause comes before the upload, the same as in the uncompressed
                    // branch.
                    await Task.Delay(1000);

                    // Property changes are raised here only when the upload reports false.
                    if (await this.UploadTerritoryMapAsync(this.SelectedTerritory) == false)
                        RaiseAllTerritoryProperties();
                }
            }

            // The image file is the correct size
            else
            {
                if (!Directory.Exists(ProgramConstants.MAPS_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.MAPS_FOLDER);
                }

                int nextMapID = NWS_Desktop.Helpers.HelperMethods.GetNextID(
                    appContext.Territories.Select(a => a.MapID));

                // Here the original extension is kept, upper-cased. For example, territory 12,
                // next map ID 3 and "photo.png" give "12", the separator, "3" and ".PNG".
                string newFileName = ((this.SelectedTerritory.ID).ToString() +
                    ResourceStrings.GetString(-280913405) +
                    nextMapID.ToString())
                    + file.Extension.ToUpper();

                // Overwrite is true, so a file already saved under the same name in the maps
                // folder is replaced.
                System.IO.File.Copy(dlg.FileName,
                    ProgramConstants.MAPS_FOLDER + newFileName, true);

                this.SelectedTerritory.MapID = nextMapID;
                this.SelectedTerritory.MapFileName = newFileName;

                await Task.Delay(1000);

                if (await this.UploadTerritoryMapAsync(this.SelectedTerritory) == false)
                    RaiseAllTerritoryProperties();
            }
        }
        // Handle errors all the way back up here so the UI better reflects the issues
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            DiagnosticLogger.WriteErrorLog(
                "Operation failed: " +
                ex.ToString(),
                ex,
                ResourceStrings.GetString(-280708772),
                false);

            new TwoLineMessageWindow(appContext.ProgramUI.Error, ex.Message)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            }.ShowDialog();
        }
        catch (Exception ex)
        {
            DiagnosticLogger.WriteErrorLog(
                "Operation failed: " +
                ex.ToString(),
                ex,
                ResourceStrings.GetString(-280708772),
                false);

            new TwoLineMessageWindow(appContext.ProgramUI.Error, ex.Message)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            }.ShowDialog();
        }
        finally
        {
            // This runs on every exit, including the early returns for sharing checks and
            // cancellation, so IsMapLoading ends false even when ShowMapLoadingFor was never
            // called.
            IsMapLoading = false;
        }
    }

    /// <summary>
    /// Sets SelectedTerritoryDataSize to zero when no territory is selected. Otherwise the count is
    /// computed on a thread-pool thread, and failures are logged and shown through the dispatcher.
    /// </summary>
    private async Task LoadSelectedTerritoryDataSize()
    {
        try
        {
            if (this.SelectedTerritory == null)
            {
                SelectedTerritoryDataSize = 0;
            }
            else
            {
                SelectedTerritoryDataSize =
                    await Task.Run(() => GetSelectedTerritoryCount());
            }
        }
        catch (Exception ex)
        {
            DiagnosticLogger.WriteErrorLog(
                ResourceStrings.GetString(-280708451) + ex,
                null,
                ResourceStrings.GetString(-280708409),
                false);

            Application.Current.Dispatcher.Invoke(new Action(() => new MessageDialog(ex.ToString(), string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()));
        }
    }

    /// <summary>
    /// Removes the selected territory's map after a yes/no confirmation. The shared copy is deleted
    /// first, then the local file, then the map fields are cleared.
    /// </summary>
    public async void OpenTerritoryMap_Click(object sender, RoutedEventArgs e)
    {
        var confirmYesNoDialog = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };

        if (confirmYesNoDialog.ShowDialog() != true)
            return;

        string mapFile = SelectedTerritory.MapFileName;

        // A connection is required only when sharing is enabled and the territory has a download
        // URL, which is the case where a shared copy has to be deleted.
        if (appContext.Congregation.CongregationSharingEnabled &&
            !string.IsNullOrWhiteSpace(SelectedTerritory.MapDownloadURL)
            && appContext.SharingConnector1.SharingStatus != SharingStatusTypes.Connected)
        {
            DiagnosticLogger.WriteErrorLog(
                ResourceStrings.GetString(-280708233),
                null,
                ResourceStrings.GetString(-280708440),
                false);

            new MessageDialog(appContext.ProgramUI.CongregationSharingDidNotConnect, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            }.ShowDialog();
            return;
        }

        if (appContext.Congregation.CongregationSharingEnabled &&
            !string.IsNullOrWhiteSpace(SelectedTerritory.MapDownloadURL))
        {
            // If the shared delete returns false, the handler stops before the local file or any
            // field is touched.
            if (await appContext.SharingConnector1.DeleteFile(DataTypes.Territory, mapFile) == false)
            {
                new MessageDialog(appContext.ProgramUI.Error, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this,
                }.ShowDialog();
                return;
            }
        }

        // When no local file exists, the else branch still clears the map fields.
        if (System.IO.File.Exists(ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName))
        {
            try
            {
                System.IO.File.Delete(ProgramConstants.MAPS_FOLDER + SelectedTerritory.MapFileName);

                // The fields are cleared only after File.Delete succeeds. If it throws, the
                // territory keeps its map values even though the shared copy may already be gone.
                SelectedTerritory.MapID = 0;
                SelectedTerritory.MapFileName = string.Empty;
                SelectedTerritory.MapDownloadURL = string.Empty;

                RaiseAllTerritoryProperties();
            }
            catch (IOException ex)
            {
                DiagnosticLogger.WriteErrorLog(
                    "Operation failed: " +
                    ex.ToString(),
                    ex,
                    ResourceStrings.GetString(-280708440),
                    false);

                new TwoLineMessageWindow(appContext.ProgramUI.Error, ex.Message)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this,
                }.ShowDialog();
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog(
                    "Operation failed: " +
                    ex.ToString(),
                    ex,
                    ResourceStrings.GetString(-280708440),
                    false);

                new TwoLineMessageWindow(appContext.ProgramUI.Error, ex.Message)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this,
                }.ShowDialog();
            }
        }
        else
        {
            SelectedTerritory.MapID = 0;
            SelectedTerritory.MapFileName = string.Empty;
            SelectedTerritory.MapDownloadURL = string.Empty;

            RaiseAllTerritoryProperties();
        }
    }

    /// <summary>
    /// After confirmation, app data is imported with both flags false, and the territory properties
    /// are then raised so bindings pick up the new data.
    /// </summary>
    public async void Refresh_Click(object sender, RoutedEventArgs e)
    {
        var dlgYesNo = new MessageDialog5(appContext.ProgramUI.AreYouSure, appContext.ProgramUI.AppDataAutomaticallyRefreshed)
        {
            Owner = Application.Current.MainWindow,
            DataContext = this,
        };

        if (dlgYesNo.ShowDialog() == true)
        {
            // The import is awaited, so RaiseAllTerritoryProperties only runs once it completes.
            await appContext.AppConnector.AutomaticallyImportAppData(false, false);

            RaiseAllTerritoryProperties();
        }
    }

    public async void LocateAddress_Click(object sender, RoutedEventArgs e)
    {
        // Addresses marked IsNeverAgain are never located. With more than one remaining, a batch
        // search runs; otherwise only the currently selected address is searched.
        var filteredAddresses = TerritoryAddressesFiltered.Where(a => !a.IsNeverAgain).ToList();

        if (filteredAddresses.Count > 1)
        {
            var locateMultipleDialog = new MessageDialog4(
                appContext.ProgramUI.TerritoryLocateMultipleAddressesMessage,
                appContext.ProgramUI.AreYouSure,
                string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            };

            if (locateMultipleDialog.ShowDialog() != true)
                return;

            // The loading time grows with the batch. For example, 4 addresses show it for 9 seconds.
            ShowMapLoadingFor(filteredAddresses.Count + 5);

            // Addresses are searched one at a time with a 1.5-second gap. The selection moves to
            // each address after its search, and searches made here pass true.
            foreach (var filteredAddress in filteredAddresses)
            {
                await SearchAddress(filteredAddress, true);

                await Task.Delay(1500);

                SelectedTerritoryAddress = filteredAddress;
            }
        }
        else if (SelectedTerritoryAddress != null)
        {
            // The selection is copied into a local, so the search uses the address that was
            // selected when the click happened.
            var selectedAddress = SelectedTerritoryAddress;
            ShowMapLoadingFor(3);
            await SearchAddress(selectedAddress, false);
        }
    }
}
