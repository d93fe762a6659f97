/*
 * Handles the user-facing side of several import and export actions. Each one shows a
 * confirmation, file or folder dialog, then runs the actual work inside Task.Run so it stays off
 * the UI thread. ProcessingImportExport is raised around that work, and the string returned is
 * stored in ImportLog. What happens to the log depends on the caller: some show a non-empty log as
 * an error, others pass it straight to HelperMethods.SaveOpenImportLog. CreateCongregationFromFile
 * runs in a fixed order: it clears the current congregation, builds a new one with full access,
 * then imports the chosen file into it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using MicroMvvm;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using PublicSpeakerSharing;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        #region IMPORT/EXPORT
        /// <summary>
        /// Exports the CLM schedule and parts to a spreadsheet path chosen by the user. The export
        /// runs through the overload that takes a file path, and the returned text decides whether
        /// an error or a success prompt is shown.
        /// </summary>
        public async void ExportCLMScheduleAndParts()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The default name joins the current date, the congregation name and a localized label
            // with the configured separator. Slashes in the formatted date become dashes because a
            // slash cannot appear in a file name.
            saveFileDialog.FileName = DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-') + Properties.Settings.Default.ItemSeparator + congregationData.Congregation.Name + Properties.Settings.Default.ItemSeparator + congregationData.ProgramUI.CLMSchedule;// Default file name
            saveFileDialog.DefaultExt = Properties.Settings.Default.XlsxFileExtension; // Default file extension
            saveFileDialog.Filter = Properties.Settings.Default.XlsxFilesFilter; // Filter files by extension
            if (saveFileDialog.ShowDialog() == true)
            {
                // The busy flag is set before the await and cleared after it, so bound UI can show
                // progress while the export runs.
                ProcessingImportExport = true;
                // An empty string from the export means success; any other text is the error
                // report.
                ImportLog = await Task.Run(() => { return ExportCLMScheduleAndParts(saveFileDialog.FileName); });
                ProcessingImportExport = false;
                // A log that is only whitespace is also treated as success.
                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        TwoLineMessageWindow alert = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog)
                        { Owner = Application.Current.MainWindow, DataContext = this };
                        alert.ShowDialog();
                    });
                }
                else
                {
                    MessageDialog4 alert = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                    { Owner = Application.Current.MainWindow, DataContext = this };
                    // A true result means the user chose to open the saved file now.
                    if (alert.ShowDialog() == true)
                    {
                        System.Diagnostics.Process openFile = new System.Diagnostics.Process();
                        openFile.StartInfo.FileName = saveFileDialog.FileName;
                        openFile.StartInfo.Verb = string.Empty;
                        // Any failure to launch the file is shown as a cannot-open alert rather
                        // than escaping this async void method.
                        try { openFile.Start(); } catch (Exception) { Application.Current.Dispatcher.Invoke(() => { OpenAlertWindow openAlert = new OpenAlertWindow(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }; openAlert.ShowDialog(); }); }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the CLM schedule history into a folder chosen by the user. The resulting log is
        /// always passed on to be saved and opened, whether or not it reports problems.
        /// </summary>
        public async void ExportCLMScheduleHistory()
        {
            // The diagnostic scope stays open until the using block ends, so it covers the awaited
            // background export.
            using (var diagCtx = DiagnosticLogHelper.BeginOperation(nameof(ExportCLMScheduleHistory)))
            {
                CommonOpenFileDialog folderPicker = new CommonOpenFileDialog();
                folderPicker.IsFolderPicker = true;
                CommonFileDialogResult result = folderPicker.ShowDialog();

                if (result == CommonFileDialogResult.Ok)
                {
                    ProcessingImportExport = true;
                    // With IsFolderPicker set, FileName holds the chosen folder path.
                    ImportLog = await Task.Run(() => { return ExportCLMScheduleHistory(folderPicker.FileName); });
                    ProcessingImportExport = false;

                    HelperMethods.SaveOpenImportLog(congregationData, ImportLog, Properties.Settings.Default.ImportLogCLMScheduleHistory);
                }
            }
        }

        /// <summary>
        /// Passes the chosen spreadsheet file, together with congregationData, to the territory
        /// assignment importer, then saves and opens the import log under the territory assignments
        /// label.
        /// </summary>
        public async void OpenSourceMaterial()
        {
            using (var diagCtx = DiagnosticLogHelper.BeginOperation(nameof(OpenSourceMaterial)))
            {
                try
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = Properties.Settings.Default.XlsxFilesFilter;
                    if (openFileDialog.ShowDialog() == true)
                    {
                        ProcessingImportExport = true;
                        ImportLog = await Task.Run(() => { return DataConnection.DataImporterCSV.ImportTerritoryAssignmentsFromCSV(openFileDialog.FileName, congregationData); });
                        ProcessingImportExport = false;
                        // Raising this notification lets bindings re-read SourceMaterialImported
                        // after the import.
                        RaisePropertyChanged(nameof(SourceMaterialImported));

                        HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.TerritoryAssignments + Properties.Settings.Default.ItemSeparator + congregationData.ProgramUI.FromTerritoryHelper);
                    }
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        TwoLineMessageWindow alert = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ex.ToString())
                        { Owner = Application.Current.MainWindow, DataContext = this };
                        alert.ShowDialog();
                    });
                }
                // SelectedTerritory is cleared on every path through the block, including a
                // cancelled dialog.
                SelectedTerritory = null;
            }
        }

        /// <summary>
        /// Unlike the other handlers this returns a Task, so callers can await the whole export.
        /// </summary>
        public async Task ExportTerritoryAssignmentsAsJWPUB(IList<Territory> territories, string fileName)
        {
            // A null or empty list shows a warning and returns before any save dialog appears.
            if (territories == null || territories.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    OpenAlertWindow alert = new OpenAlertWindow(congregationData.ProgramUI.Warning, congregationData.ProgramUI.NoTerritoriesSelected)
                    { Owner = Application.Current.MainWindow, DataContext = this };
                    alert.ShowDialog();
                });
                return;
            }
            // The fileName passed in only pre-fills the dialog; the user may change it.
            SaveFileDialog saveFileDialog = new SaveFileDialog() { FileName = fileName, DefaultExt = Properties.Settings.Default.JwpubFileExtension, Filter = Properties.Settings.Default.JwpubFilesFilter }; // Filter files by extension
            if (saveFileDialog.ShowDialog() == true)
            {
                ProcessingImportExport = true;
                ImportLog = await Task.Run(() => { return congregationData.ExportTerritoryAssignmentsAsJWPUB(saveFileDialog.FileName, territories); });
                ProcessingImportExport = false;
                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        TwoLineMessageWindow alert = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog)
                        { Owner = Application.Current.MainWindow, DataContext = this};
                        alert.ShowDialog();
                    });
                }
                else
                {
                    MessageDialog4 alert = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                    { Owner = Application.Current.MainWindow, DataContext = this };
                    if (alert.ShowDialog() == true)
                    {
                        // Opening the file is left to OpenImportExportFile instead of being
                        // started here.
                        OpenImportExportFile(saveFileDialog.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the current congregation with one built from a spreadsheet file. Both the
        /// confirmation prompt and the file dialog must succeed before any data is touched.
        /// </summary>
        public async void CreateCongregationFromFile()
        {
            using (var diagCtx = DiagnosticLogHelper.BeginOperation(nameof(CreateCongregationFromFile)))
            {
                PromptDialog3 prompt = new PromptDialog3()
                { Owner = Application.Current.MainWindow, DataContext = this };
                if (prompt.ShowDialog() != true)
                    return;

                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = Properties.Settings.Default.XlsxFilesFilter;
                if (openFileDialog.ShowDialog() != true)
                    return;

                ProcessingImportExport = true;
                string congregationID;
                try
                {
                    // The ID is generated before anything is cleared, so if generation fails the
                    // existing data is left in place. The catch also resets the busy flag.
                    congregationID = await HelperMethods.GenerateUniqueCongregationID(congregationData, false);
                }
                catch (Exception ex)
                {
                    ProcessingImportExport = false;
                    ImportLog = ex.ToString();
                    MessageWindow2 alert = new MessageWindow2(congregationData.ProgramUI.Error, ImportLog)
                    { Owner = Application.Current.MainWindow, DataContext = this };
                    alert.ShowDialog();
                    return;
                }

                // Local data is cleared first and the tables second, both before the new
                // congregation is set.
                await congregationData.ClearLocalDataAsync(false);
                await Task.Run(() => { return ClearAllTables(); });

                // The new congregation gets the generated ID, is marked as not a sample and uses
                // the default language code.
                Congregation congregation = new Congregation();
                congregation.ID = congregationID;
                congregation.Sample = false;
                congregation.LanguageCode = Properties.Settings.Default.DefaultLanguageCode;

                // This runs before SetCongregation, so it works on congregationData as it stands
                // before the new congregation replaces it.
                await Task.Run(() => { ExpiryRecordUpdater.WriteSharingChangeLog(congregationData); });
                congregationData.SetCongregation(congregation, false);
                UserAccess userAccess = new UserAccess();
                // The new user access is fully unlocked before the import runs.
                userAccess.UnlockAll();
                congregationData.SetUserAccess(userAccess);

                try
                {
                    ProcessingImportExport = true;
                    ImportLog = await Task.Run(() => { return ImportCongregationFile(openFileDialog.FileName); });
                    ProcessingImportExport = false;
                }
                catch (Exception ex)
                {
                    // The exception text is appended to whatever ImportLog currently holds, so the
                    // log written below still records the failure.
                    ImportLog = ImportLog + ex.ToString();
                }
                // The flag is cleared again here because the exception path skips the reset inside
                // the try block.
                ProcessingImportExport = false;
                // CongregationImported is raised whether the import succeeded or failed.
                RaisePropertyChanged(nameof(CongregationImported));

                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, Properties.Settings.Default.ImportLogCongregation);
            }
        }
        #endregion
    }
}
