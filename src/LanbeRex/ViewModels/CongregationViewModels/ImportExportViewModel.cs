/*
 * Handles user-started file imports and exports for the congregation screens. Each public method
 * shows a Win32 file dialog and sets ProcessingImportExport while the work runs on the thread pool
 * through Task.Run. The text it returns is stored in ImportLog, and the result is reported through
 * dialogs or HelperMethods.SaveOpenImportLog. All four methods share the same mainViewModel,
 * ImportLog and ProcessingImportExport state, and they are async void, so callers cannot await
 * them or see their exceptions.
 */
using LanbeRex.Models;
using LanbeRex.UI_Objects;
using LanbeRex.UI_Objects.Enums;
using MicroMvvm;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ThinkGeo.Core;
using System.Xml.Linq;
using LanbeRex.Helpers;

namespace LanbeRex.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {

        /// <summary>
        /// Despite the name, this asks for a destination with a save dialog. Pending changes are
        /// saved first, and only then is the chosen path handed to NWFunctions.ImportLocalSqlDb on
        /// a worker thread. A nonblank returned log is treated as error text, and a blank one as
        /// success.
        /// </summary>
        public async void ImportLocalSqlDb()
        {
            var dlg = new Microsoft.Win32.SaveFileDialog();
            // The date uses the invariant culture, so its digits and separators never follow the
            // user's locale. The congregation part becomes empty when Congregation or its name is
            // null.
            dlg.FileName = $"{DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}_{mainViewModel?.Congregation?.Name}_{mainViewModel.ProgramUI.ForCircuitOverseer}"; // Default file name
            dlg.DefaultExt = ".local"; // Default file extension
            dlg.Filter = $"Northstar Local Database (.local)|*.local|All files (*.*)|*.*"; // Filter files by extension

            // Show save file dialog box
            if (dlg.ShowDialog() == true)
            {
                ProcessingImportExport = true;

                await mainViewModel.SaveChangesAsync();

                string importLog = await Task.Run(() => NWFunctions.ImportLocalSqlDb(dlg.FileName));
                ImportLog = importLog;
                ProcessingImportExport = false;

                // This is not awaited, so temporary file cleanup runs on the thread pool alongside
                // the dialogs below.
                Task.Run(() => ClearTemporaryFiles());

                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        TwoLineMessageWindow errorDialog = new(mainViewModel.ProgramUI.Error, ImportLog) { Owner = Application.Current.MainWindow, DataContext = this };
                        errorDialog.ShowDialog();
                    });
                }
                else
                {
                    bool? open_file_dialog = new MessageDialog4(mainViewModel.ProgramUI.SavedSuccessfully, mainViewModel.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    if (open_file_dialog.GetValueOrDefault())
                    {
                        // Starting the directory path with UseShellExecute opens the folder that
                        // holds the saved file in the shell, not the file itself.
                        var openFolderProcess = new Process
                        {
                            StartInfo =
                            {
                                FileName = Path.GetDirectoryName(dlg.FileName),
                                UseShellExecute = true,
                                Verb = string.Empty
                            }
                        };
                        // A failure to start the shell is caught and shown as
                        // ComputerCannotOpenFile instead of escaping from the async void method.
                        try
                        {
                            openFolderProcess.Start();
                        }
                        catch (Exception)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageDialog4 errorDialog = new(mainViewModel.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                                errorDialog.ShowDialog();
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a .local or .local.Vault file and passes it to ImportKhsFile on a
        /// worker thread. Once a file was chosen, the resulting log is always written out, labelled
        /// with this method's name.
        /// </summary>
        public async void OpenLocalSqlDb()
        {
            using IDisposable diagnosticOperation = DiagnosticLogHelper.BeginOperation(nameof(ImportExportViewModel) + ": " + nameof(OpenLocalSqlDb));

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Northstar Local files (*.local;*.local.Vault)|*.local;*.local.Vault|All Files|*.*"; // Filter files by extension

            // Show save file dialog box
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    ProcessingImportExport = true;
                    string importLog = await Task.Run(() => ImportKhsFile(dlg.FileName));
                    ImportLog = importLog;
                    ProcessingImportExport = false;
                }
                catch (Exception ex)
                {
                    // The exception text is added to any earlier log. When the import throws,
                    // ProcessingImportExport is reset on this path as well.
                    ImportLog = ImportLog + ex.ToString();
                    ProcessingImportExport = false;
                }

                // This runs after both the success path and the catch path, so a failed import
                // still produces a saved log holding the exception text.
                HelperMethods.SaveOpenImportLog(mainViewModel, ImportLog, nameof(OpenLocalSqlDb));
            }
        }

        /// <summary>
        /// Reads a KML file and stores the outer ring of its first area feature as the given
        /// territory's Boundary string. It then saves the log and refreshes the territory views on
        /// the dispatcher.
        /// </summary>
        public async void ImportTerritoryKML(Territory territory)
        {
            using IDisposable diagnosticOperation = DiagnosticLogHelper.BeginOperation(nameof(ImportExportViewModel) + ": " + nameof(ImportTerritoryKML));

            try
            {
                var dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "KML (.kml)|*.kml;|All Files|*.*"; // Filter files by extension

                if (dlg.ShowDialog() == true)
                {
                    ProcessingImportExport = true;
                    string importLog = await Task.Run(() =>
                    {
                        // Loading and parsing the XML happen inside Task.Run, which keeps the UI
                        // thread free while the file is read.
                        XDocument document = XDocument.Load(dlg.FileName);
                        Adapter adapter = new();

                        // Point and line features are skipped. Only the first feature with an area
                        // geometry is used, and any later areas are ignored.
                        Feature boundary = adapter.GetFeatures(document).FirstOrDefault(feature => feature.GetGeometry() is AreaBaseShape);

                        if (boundary != null)
                        {
                            // The text between the first ring's opening "(" and its ")" holds only the
                            // comma-separated coordinate pairs of the first polygon's outer ring, so
                            // holes and further polygons of a multipolygon are left out.
                            string wellKnownText = boundary.GetGeometry().GetWellKnownText();
                            // For example, with "POLYGON((1 2, 3 4, 5 6, 1 2))" the first ")"
                            // closes the ring and the last "(" before it is the inner one, so
                            // coordinates becomes "1 2, 3 4, 5 6, 1 2".
                            string coordinates = wellKnownText.Substring(wellKnownText.LastIndexOf('(', wellKnownText.IndexOf(')')) + 1).Split(')')[0];
                            territory.Boundary = coordinates;

                            MessageDialog4 errorDialog = new(mainViewModel.ProgramUI.BoundarySuccessfullyAdded, string.Empty, string.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
                            errorDialog.ShowDialog();
                        }
                        else
                        {
                            // When no area feature exists, Boundary keeps its earlier value, and
                            // the returned log still reports that value.
                            MessageDialog4 errorDialog = new(mainViewModel.ProgramUI.BoundaryFoundInFile, string.Empty, string.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
                            errorDialog.ShowDialog();
                        }

                        // The log line pairs the BoundaryLocation label with whatever Boundary now
                        // holds, whether or not it was replaced.
                        return mainViewModel.ProgramUI.BoundaryLocation + UIConstants.ONE_COLON + UIConstants.ONE_SPACE + territory.Boundary;
                    });

                    ImportLog = importLog;
                    ProcessingImportExport = false;

                    RaisePropertyChanged(nameof(ImportLog));
                    HelperMethods.SaveOpenImportLog(mainViewModel, ImportLog, mainViewModel.ProgramUI.Territories + UIConstants.ONE_SLASH + mainViewModel.ProgramUI.ImportBoundaryFromKML);
                    // The territory record is updated first, so the binding refresh, the map
                    // redraw and the list refresh that follow read the new boundary.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NWFunctions.UpdateTcrjObject(mainViewModel, territory);
                        ImportExportControl.ManageTerritories_View.TerritoryDetailGrid.TerritoryGrid.GetBindingExpression(MapGridDesignControl.TerritoryMapReference.MapControlReference.RenderObjectsProperty).UpdateTarget();
                        ImportExportControl.ManageTerritories_View.TerritoryDetailGrid.TerritoryGrid.UpdateMap();
                        ImportExportControl.UpdateTerritoryList();
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the try lands here and is shown with the full exception text,
                // including a file that is not valid XML.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TwoLineMessageWindow errorDialog = new(mainViewModel.ProgramUI.Error, ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this };
                    errorDialog.ShowDialog();
                });
            }
        }

        /// <summary>
        /// Accepts only a file named exactly FieldServiceReport.csv and hands it, with the main
        /// view model, to DynamicCallSites2.ImportTerritories. The returned log is then saved and
        /// shown to the user.
        /// </summary>
        public async void ImportFieldServiceReportCLMCSV()
        {
            using IDisposable diagnosticOperation = DiagnosticLogHelper.BeginOperation(nameof(ImportExportViewModel) + ": " + nameof(ImportFieldServiceReportCLMCSV));

            try
            {
                var dlg = new Microsoft.Win32.OpenFileDialog();
                // The pattern is a literal file name, not a wildcard, so the dialog lists only
                // files with exactly that name.
                dlg.Filter = "FieldServiceReport.csv|FieldServiceReport.csv"; // Filter files by extension

                if (dlg.ShowDialog() == true)
                {
                    ProcessingImportExport = true;
                    string importLog = await Task.Run(() => DynamicCallSites2.ImportTerritories(dlg.FileName, mainViewModel));
                    ImportLog = importLog;
                    ProcessingImportExport = false;

                    RaisePropertyChanged(nameof(ImportLog));
                    HelperMethods.SaveOpenImportLog(mainViewModel, ImportLog, mainViewModel.ProgramUI.Territories + UIConstants.ONE_SLASH + mainViewModel.ProgramUI.FromCSVFile);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The log is shown in the same two-line window used for errors, titled
                        // with ProgramUI.Error.
                        new TwoLineMessageWindow(mainViewModel.ProgramUI.Error, ImportLog)
                        { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    });
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new TwoLineMessageWindow(mainViewModel.ProgramUI.Error, ex.ToString())
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                });
            }

            // This runs on every path, including a cancelled dialog and a caught exception, so the
            // territory selection is always cleared.
            SelectedTerritory = null;
        }
    }
}
