/*
 * Backup restore, import and CSV export actions for the congregation import/export screen. Each
 * public-facing action shows a dialog to pick a file or folder, sets ProcessingImportExport around
 * the slow work (run on the thread pool or awaited), and then reports the outcome through a dialog
 * marshalled to the UI thread. A restore validates the backup archive against the data folder
 * before emptying that folder and extracting the archive into it. Exports write a CSV and then
 * offer to open the written file.
 */
using Ionic.Zip;
using Microsoft.WindowsAPICodePack.Dialogs;
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Asks for confirmation only when a congregation with a non-empty ID is already loaded.
        /// Declining that warning or cancelling the file picker leaves the current data untouched.
        /// </summary>
        async void OpenImproba()
        {
            if (congregationData.Congregation != null)
            {
                if (congregationData?.Congregation?.ID != string.Empty)
                {
                    var dlg = new MessageDialog5(congregationData.ProgramUI.WarningRestoreCongregationOverwriteExisting, congregationData.ProgramUI.AreYouSure)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    if (!dlg.ShowDialog().GetValueOrDefault()) return;
                }
            }
            var zipdlg = new OpenFileDialog()
            {
                Filter = "ZIP File|*.zip|All Files|*"
            };
            if (zipdlg.ShowDialog().GetValueOrDefault())
            {
                // Timestamps are reset before the import so that the freshly imported data is not
                // compared against stale times. Afterwards, the Congregation change is raised and
                // the registration jobs run with the imported data.
                congregationData.DataTimestamps.ResetAll();
                await ImportCongregationFromPathAsync(zipdlg.FileName);
                RaisePropertyChanged("Congregation");
                congregationData.RegistrationProcessor.RunRegistrationJobs(true);
            }
        }
        /// <summary>
        /// Returns (true, empty log) only when the archive has been fully extracted. Any failure
        /// yields false with a message, and that message is also shown in a dialog.
        /// </summary>
        async Task<(bool isSuccessful, string importLog)> ImportMyDataBackup(string zipFilePath)
        {
            var importLog = string.Empty;
            try
            {
                using (var zip = ZipFile.Read(zipFilePath))
                {
                    // The archive password is the SHA-256 hex of the configured general password,
                    // so a backup only opens with the same password setting.
                    zip.Password = EncryptionHelper.Sha256Hex(congregationData.Config.GeneralPassword);
                    //secondary check to ensure backup is valid, so we don't get rid of
                    // their data if we can't just replace with new
                    if (!zip.Any(a => a.FileName.Equals(ProgramConstants.CONGREGATION_FILENAME + " v" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION)))
                    {
                        importLog = "Couldn't find Congregation.nwsdata or Congregation 7.5.nwsdata in backup file";
                        // Dialogs go through the Dispatcher because this method may run off the UI
                        // thread.
                        Application.Current.Dispatcher.Invoke(new Action(ShowBackupMissingCongregationFileMessage));
                        return (false, importLog);
                    }
                    //make sure every entry extracts into the data folder before removing the current data
                    var invalidEntry = zip.FirstOrDefault(a => !IsEntryInsideFolder(ProgramConstants.MY_DATA_FOLDER, a.FileName));
                    if (invalidEntry != null)
                    {
                        throw new InvalidDataException("Backup file contains an entry that is outside the data folder: " + invalidEntry.FileName);
                    }
                    // Waits one second before deleting the current data folder contents.
                    await Task.Delay(1000);
                    DirectoryInfo data = new DirectoryInfo(ProgramConstants.MY_DATA_FOLDER);
                    //delete all the files instead of the folder so an open log file doesn't block the restore
                    foreach (FileInfo file in data.GetFiles()) file.Delete();
                    foreach (DirectoryInfo subDirectory in data.GetDirectories()) subDirectory.Delete(true);
                    //wait another moment, just to allow time to do the deletion before extracting
                    await Task.Delay(2000);
                    zip.ExtractAll(ProgramConstants.MY_DATA_FOLDER, ExtractExistingFileAction.OverwriteSilently);
                }
                return (true, string.Empty);
            }
            catch (Exception ex)
            {
                importLog = ex.ToString();
                // The full exception text is both returned as the log and shown to the user.
                System.Windows.Application.Current.Dispatcher.Invoke(() => { new ErrorDialog(ex.ToString()) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
                return (false, importLog);
            }
        }

        /// <summary>
        /// Resolves the entry against the folder and accepts it if the result lies under the folder
        /// or is the folder itself. An empty or null folder means the current directory. The
        /// trailing separator on the prefix stops a sibling such as "C:\DataX" from matching
        /// "C:\Data". For example, with folder "C:\Data", "sub\a.txt" resolves to
        /// "C:\Data\sub\a.txt" and passes, while "..\a.txt" resolves to "C:\a.txt" and fails.
        /// Comparison ignores case.
        /// </summary>
        private static bool IsEntryInsideFolder(string folder, string entryName)
        {
            string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            string basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(baseFolder, entryName));
            return target.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase)
                || string.Equals(target.TrimEnd(Path.DirectorySeparatorChar), baseFolder.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        async void ImportFileWithLog()
        {
            using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280645543), null, (DiagnosticLogHelper.LogEventKind?)null, false, false))
            {
                // The file filter is a hidden string; the dialog goes without it and lists every file.
                var dlg = new OpenFileDialog();
                if (!dlg.ShowDialog().GetValueOrDefault()) return;
                ProcessingImportExport = true;
                // The import runs on the thread pool. Its returned log is kept in ImportLog and
                // then saved through SaveOpenImportLog.
                string importLog = await Task.Run(() => ImportKhsFile(dlg.FileName));
                ImportLog = importLog;
                ProcessingImportExport = false;
                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, StringResolver.GetString(-280644724));
                new MessageDialog2(StringResolver.GetString(-280644632));
            }
        }

        async void ExportPublisherReports(DateTime? date)
        {
            string fileNamePrefix = string.Empty;
            List<PublisherReport> reports = congregationData.PublisherReportsList.ToList();
            // A date replaces the full list with reports for that date and adds a formatted date
            // prefix to the file name. The date is formatted with the invariant culture, so the
            // name does not vary with locale.
            if (date.HasValue)
            {
                fileNamePrefix = date.Value.ToString(StringResolver.GetString(-280911684), CultureInfo.InvariantCulture) + StringResolver.GetString(-280913476);
                reports = congregationData.PublisherReportsList.Where(a => MatchesReportDate(a, date)).ToList();
            }
            string fileName = fileNamePrefix + congregationData.Congregation.Name + StringResolver.GetString(-280913476) + congregationData.CongregationLanguageUI.FieldServiceReports;
            // Only a group with an ID above zero filters the reports and adds the group name to
            // the file name. The selection is cleared afterwards, so the next export starts
            // unfiltered.
            if (SelectedFieldServiceGroup != null && SelectedFieldServiceGroup.ID > 0)
            {
                reports = reports.Where(a => MatchesReportPerson(a)).ToList();
                fileName = fileName + StringResolver.GetString(-280916585) + SelectedFieldServiceGroup.Name + StringResolver.GetString(-280914433);
                SelectedFieldServiceGroup = null;
            }
            var dlg = new SaveFileDialog()
            {
                FileName = fileName,
                DefaultExt = StringResolver.GetString(-280654308),
                Filter = StringResolver.GetString(-280654239)
            };
            if (!dlg.ShowDialog().GetValueOrDefault()) return;
            ProcessingImportExport = true;
            // WritePublisherReportsCsv signals success with an empty or whitespace result. Any
            // other text is shown as the error.
            string errorMessage = await Task.Run(() => WritePublisherReportsCsv(dlg.FileName, reports));
            ProcessingImportExport = false;
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                Application.Current.Dispatcher.Invoke(() => ShowErrorMessage(errorMessage));
            }
            else
            {
                var dlgOpenFile = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                if (dlgOpenFile.ShowDialog().GetValueOrDefault())
                {
                    // Starts a process with the saved file's path as its file name. If the start
                    // throws, a cannot-open message is shown instead of an exception dialog.
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = dlg.FileName;
                    process.StartInfo.Verb = string.Empty;
                    try
                    {
                        process.Start();
                    }
                    catch (Exception)
                    {
                        Application.Current.Dispatcher.Invoke(() => ShowCannotOpenFile(dlg.FileName));
                    }
                }
            }
        }

        async void ExportAllAssignments()
        {
            var dlg = new CommonOpenFileDialog()
            {
                IsFolderPicker = true
            };
            // Exports go to a folder chosen through the folder picker. Cancelling returns before
            // any state changes.
            if (dlg.ShowDialog() != CommonFileDialogResult.Ok) return;
            // sourceName is the output path inside the chosen folder and is also the file offered
            // for opening afterwards. targetPath is built from the congregation name and UI
            // labels.
            string sourceName = dlg.FileName + StringResolver.GetString(-280990233);
            string targetPath = congregationData.Congregation.Name + StringResolver.GetString(-281013130) + congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Assignments + StringResolver.GetString(-280654308);
            ProcessingImportExport = true;
            string importLog = await Task.Run(() => WriteMaintenanceAssignmentsToCSV(sourceName, targetPath));
            ImportLog = importLog;
            ProcessingImportExport = false;
            // A non-empty log returned from the writer means the export failed. That log stays in
            // ImportLog and is reported through ShowImportLogErrorFromExport.
            if (!string.IsNullOrWhiteSpace(ImportLog))
            {
                Application.Current.Dispatcher.Invoke(new Action(ShowImportLogErrorFromExport));
            }
            else
            {
                var dlgOpenFile = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                if (dlgOpenFile.ShowDialog().GetValueOrDefault())
                {
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = sourceName;
                    process.StartInfo.Verb = string.Empty;
                    try
                    {
                        process.Start();
                    }
                    catch (Exception)
                    {
                        // Any exception from starting the process is reduced to a fixed warning.
                        Application.Current.Dispatcher.Invoke(new Action(ShowCannotOpenFileWarningForSave));
                    }
                }
            }
        }
    }
}
