/*
 * Drives the import and export commands for a congregation: restoring from an automatic backup,
 * importing territory addresses, maintenance categories and person data from CSV, importing a
 * chosen file, and exporting persons to a folder. Each command asks for confirmation through modal
 * dialogs owned by the main window, then lets the user pick a file or folder. The heavy work runs
 * on a worker thread through Task.Run while ProcessingImportExport is true, and the returned text
 * is stored in ImportLog. Most commands then save or open that log through
 * HelperMethods.SaveOpenImportLog. The commands read the selection state held by this view model
 * (SelectedAutomaticBackupIndex, SelectedTerritory, SelectedDateTime), and the territory and date
 * commands clear their selection on most paths.
 */
using MicroMvvm;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Restore the database from the automatic backup that is selected (named by date and time).
        /// </summary>
        public async void RestoreAutomaticBackupCommand()
        {
            // The overwrite warning appears only when a congregation is loaded and its ID is not
            // empty; with no congregation, or an empty ID, the restore goes ahead without asking.
            if (congregationData.Congregation is not null && congregationData?.Congregation?.ID != string.Empty)
            {
                // ShowDialog returns a nullable bool, and closing the dialog gives null, so
                // anything other than an explicit true cancels.
                bool? result = new MessageDialog5(congregationData.ProgramUI.WarningRestoreCongregationOverwriteExisting, congregationData.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                if (result != true) return;
            }

            // These two calls come before the confirmation dialog below, so they have already run
            // if the user cancels there.
            congregationData.DataTimestamps.ResetAll();
            congregationData.DataRestoreFromBackup();

            if (new RestoreConfirmDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true) return;

            // The timestamps are reset a second time, after confirmation and just before the
            // import, so the import starts from cleared timestamps.
            congregationData.DataTimestamps.ResetAll();

            // The backup is chosen by SelectedAutomaticBackupIndex, which must be a valid index
            // into AutomaticBackups; the null-forgiving operator assumes the list exists.
            await ImportCongregationFromPathAsync(congregationData.AutomaticBackups![SelectedAutomaticBackupIndex].FilePath);
            // Signal to the UI to refresh the Congregation Name from the settings passed to the UI object.
            RaisePropertyChanged(nameof(Congregation.Name));

            // Start SyncWatcher so that only new or recently modified data will be synced.
            congregationData.RegistrationProcessor.StartWatcher(true);
        }

        /// <summary>
        /// Import Territories from a CSV file.
        /// </summary>
        public async void ImportTerritoriesCSV()
        {
            // The operation scope is disposed when the using block ends, including on each early
            // return.
            using (DiagnosticLogHelper.BeginOperation("ImportTerritoriesCSV", null, null, false, false))
            {
                bool result = new MessageDialog4(congregationData.ProgramUI.AreYouSure, congregationData.ProgramUI.ImportTerritoriesFromCSVMessage, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true;
                if (!result) return;

                // A second confirmation, naming the territory by code and name, appears only when
                // a territory is already selected.
                if (SelectedTerritory is not null)
                {
                    result = new MessageDialog4($"{congregationData.ProgramUI.ImportTerritoryAddressesMessage1}{Environment.NewLine}{congregationData.ProgramUI.Territory}: {congregationData.GetTerritoryCodeAndName(0, SelectedTerritory)}{Environment.NewLine}{Environment.NewLine}{congregationData.ProgramUI.ImportTerritoryAddressesMessage2}", congregationData.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true;
                    if (!result) return;
                }

                OpenFileDialog openFileDialog = new()
                {
                    Filter = Consts.CSVFilter //Csv Files CSV files (*.csv)|*.csv
                };
                result = openFileDialog.ShowDialog() == true;
                if (!result)
                {
                    // Cancelling the file picker clears the selected territory, while declining
                    // either confirmation above returns with it still selected.
                    SelectedTerritory = null;
                    return;
                }

                // The lambda below captures this local rather than the properties directly, so it
                // reads congregationData and SelectedTerritory when the task starts.
                var me = this;

                try
                {
                    ProcessingImportExport = true;
                    // The null-forgiving operator assumes GetCSVRecords returns a list; an
                    // exception while reading is handled by the catch below.
                    var csvData = HelperMethods.GetCSVRecords(openFileDialog.FileName, false, false)!;
                    // Only more than 5000 records triggers the extra warning: 5000 rows import
                    // directly, 5001 rows ask first.
                    if (csvData.Count > 5000)
                    {
                        result = new MessageDialog7(congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage1, congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage2, congregationData.ProgramUI.AreYouAbsolutelySure, string.Empty, string.Empty, true) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true;
                        if (!result)
                        {
                            ProcessingImportExport = false;
                            return;
                        }
                    }
                    // The import runs off the UI thread. When it is started from the UI thread,
                    // the code after the await resumes there, so the property updates that follow
                    // happen on the UI side.
                    ImportLog = await Task.Run(() => DynamicCallSites2.ImportFromCSV(csvData, me.congregationData, me.SelectedTerritory));
                    ProcessingImportExport = false;
                    // The view is notified by the string name, so it must match the bound property
                    // exactly.
                    RaisePropertyChanged("ShowImportLog");
                    HelperMethods.SaveOpenImportLog(congregationData, ImportLog, $"{congregationData.ProgramUI.TerritoryAddresses}: {congregationData.ProgramUI.FromCSVFile}");
                }
                catch (Exception ex)
                {
                    // The reset above is skipped by an exception, so it is done here.
                    ProcessingImportExport = false;
                    // Dispatcher.Invoke makes sure the error message is shown on the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ExceptionMessage(ex);
                    });
                }

                // This runs after both a completed import and a caught exception, but not after
                // the early return when the large-file warning is declined.
                SelectedTerritory = null; // Clear the selected territory now that the import has completed
            }
        }

        /// <summary>
        /// Import data from a file chosen by the user.
        /// </summary>
        public async void ImportFromFile()
        {
            using (DiagnosticLogHelper.BeginOperation("ImportFromFile", null, null, false, false))
            {
                OpenFileDialog openFileDialog = new()
                {
                    Filter = "All files (*.*)|*.*"
                };
                // Anything other than a confirmed file choice ends the command before any
                // processing state is set.
                if (openFileDialog.ShowDialog() != true) return;

                ProcessingImportExport = true;
                // ImportKhsFile runs on a worker thread, and its returned text becomes the import
                // log.
                ImportLog = await Task.Run(() => ImportKhsFile(openFileDialog.FileName));
                ProcessingImportExport = false;
                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, "Import");
                new MessageDialog2("Import completed.");
            }
        }

        /// <summary>
        /// Export Persons to a folder chosen by the user.
        /// </summary>
        /// <param name="persons">The persons to export; when empty all persons are exported.</param>
        public async void ExportPersonsToFolder(List<Person> persons)
        {
            // The default is a copy of all persons; a non-empty list passed in replaces it, and
            // null or empty keeps everyone.
            List<Person> exportPersons = congregationData.PersonsList.ToList();
            if (persons != null && persons.Count > 0)
                exportPersons = persons;

            // The family-head filter applies to either source, so a passed list can shrink
            // further.
            if (PersonsExportFamilyHeadsOnly) exportPersons = exportPersons.Where(a => a.FamilyHead).ToList();

            // The "xxx" token in the message is replaced by the count after filtering; for
            // example, 12 persons gives "12".
            bool result = new MessageDialog5(congregationData.ProgramUI.ExportPersonsMessage.Replace("xxx", exportPersons.Count.ToString()), congregationData.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true;
            if (!result) return;

            // A folder picker from the Windows API Code Pack is used because OpenFileDialog cannot
            // select folders.
            CommonOpenFileDialog folderDialog = new() { IsFolderPicker = true };
            if (folderDialog.ShowDialog() != CommonFileDialogResult.Ok) return;

            try
            {
                ProcessingImportExport = true;
                ImportLog = await Task.Run(() => ExportPersonsToPath(folderDialog.FileName, exportPersons));
                ProcessingImportExport = false;

                // The export returns an empty or blank log on success; any text is treated as an
                // error and shown instead of the success prompt.
                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    // An error occurred, open the log window to show it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    });
                }
                else
                {
                    if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                    {
                        Process process = new();
                        // Path.GetDirectoryName returns the parent of the chosen folder; for
                        // example, picking C:\Export\People opens C:\Export.
                        process.StartInfo.FileName = Path.GetDirectoryName(folderDialog.FileName);
                        // Shell execution is needed to open a directory path in the system file
                        // browser; the empty verb uses the shell's default action.
                        process.StartInfo.UseShellExecute = true;
                        process.StartInfo.Verb = string.Empty;
                        // A failure to open the folder is caught here and shown as a message, so
                        // it does not reach the outer catch.
                        try
                        {
                            process.Start();
                        }
                        catch (Exception)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new MessageDialog3(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception skips the reset inside the try block, so the flag is cleared here.
                ProcessingImportExport = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ExceptionMessage(ex);
                });
            }
        }

        /// <summary>
        /// Import Maintenance Categories from a CSV file.
        /// </summary>
        public async void ImportMaintenanceCategoriesCSV()
        {
            using (DiagnosticLogHelper.BeginOperation("ImportMaintenanceCategoriesCSV", null, null, false, false))
            {
                OpenFileDialog openFileDialog = new()
                {
                    Filter = Consts.CSVFilter //Csv Files CSV files (*.csv)|*.csv
                };
                if (openFileDialog.ShowDialog() != true) return;

                // The lambda below captures this local, so the worker thread reaches the import
                // through this instance.
                var me = this;

                ProcessingImportExport = true;
                // Categories and tasks are read from the chosen file on a worker thread; this
                // command has no try/catch around the work.
                ImportLog = await Task.Run(() => me.ImportMaintenanceCategoriesAndTasks(openFileDialog.FileName));
                ProcessingImportExport = false;
                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, $"{congregationData.ProgramUI.Maintenance}{congregationData.ProgramUI.SPACECHAR}{congregationData.ProgramUI.Categories}: {congregationData.ProgramUI.FromCSVFile}");
            }
        }

        /// <summary>
        /// Import data for the selected date from a CSV file.
        /// </summary>
        public async void ImportDataForSelectedDate()
        {
            using (DiagnosticLogHelper.BeginOperation("ImportDataForSelectedDate", null, null, false, false))
            {
                // Declining skips the whole import but still reaches the reset of SelectedDateTime
                // at the end.
                bool result = new MessageDialog4(congregationData.ProgramUI.ImportDataWillOverwriteExisting, congregationData.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true;
                if (result)
                {
                    OpenFileDialog openFileDialog = new()
                    {
                        Filter = Consts.CSVFilter //Csv Files CSV files (*.csv)|*.csv
                    };
                    if (openFileDialog.ShowDialog() == true)
                    {
                        try
                        {
                            ProcessingImportExport = true;
                            // The chosen CSV file is processed by ImportCsvPersons on a worker
                            // thread, and its result is saved as the import log.
                            ImportLog = await Task.Run(() => ImportCsvPersons(openFileDialog.FileName));
                            ProcessingImportExport = false;
                            HelperMethods.SaveOpenImportLog(congregationData, ImportLog, "Import");
                        }
                        catch (Exception ex)
                        {
                            ProcessingImportExport = false;
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ExceptionMessage(ex);
                            });
                        }
                    }
                }

                // This runs on every path through the command: a declined confirmation, a
                // cancelled picker, a finished import or a caught error.
                SelectedDateTime = null;
            }
        }
    }
}
