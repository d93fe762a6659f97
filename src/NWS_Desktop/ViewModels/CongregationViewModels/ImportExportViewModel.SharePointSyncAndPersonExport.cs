/*
 * Handles three import and export actions of the congregation view model: restoring a backup while
 * resetting the sharing state, exporting persons to a chosen folder, and importing territories
 * from a CSV file. Each action sets ProcessingImportExport to true before its long-running work
 * and back to false afterward, so the view can show a busy state. The restore pauses the sharing
 * sync and listeners, clears the current data, imports the backup, reloads every data set, and
 * runs the startup checks. It then sets user access depending on whether the backup was exported
 * for the CO and whether sharing is enabled. The file work in the other two actions runs on
 * thread-pool tasks, and results are reported through dialogs or the import log.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.UI_Objects;
using CsvHelper;
using NWS_Desktop.DataConnection;
using MicroMvvm;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Text.Json;
using System.Diagnostics;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using PublicSpeakerSharing;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Restores the backup named by BackupToImport. The order is fixed: sharing is stopped
        /// first, then the current data is cleared, and only after that is the backup imported and
        /// reloaded.
        /// </summary>
        public async Task StartSharePointSynchronization(string BackupToImport)
        {
            ProcessingImportExport = true;
            // The null-conditional chain makes this false when congregationData or Congregation is
            // null, so the sharing shutdown is skipped in that case.
            if (congregationData?.Congregation?.CongregationSharingEnabled == true)
            {
                congregationData.StopSyncTimer();
                // Stop listeners (if any) and reset the connection state
                try
                {
                    // The sync flag and status are reset before awaiting the listener shutdown. If
                    // that shutdown throws, the catch below replaces the status with
                    // ConnectionError.
                    congregationData.SharingConnectedInitialSyncCompleted = false;
                    congregationData.SharingConnector1.SharingStatus = SharingStatusTypes.NotConnected;
                    await congregationData.SharingConnector1.StopFirestoreChangeListenersAsync();
                }
                catch (Exception ex)
                {
                    // Appends the resolved text and the exception's string form to any existing
                    // error message. It clears the busy flag and leaves before any data has been
                    // cleared.
                    congregationData.SharingConnector1.ErrorMessage += StringResolver.GetString(-280641890) + ex;
                    congregationData.SharingConnector1.SharingStatus = SharingStatusTypes.ConnectionError;
                    ProcessingImportExport = false;
                    return;
                }
            }
            // The current data is cleared whether or not sharing was enabled. The import below
            // fills the empty store.
            await congregationData.ClearCurrentDataAsync(false);
            bool ImportSuccessful = false;
            (bool Success, string ImportResult) Results = await ImportMyDataBackup(BackupToImport);
            // Only Success decides whether the reload steps run. On failure the method only clears
            // the busy flag at the end.
            ImportSuccessful = Results.Success;

            if (ImportSuccessful)
            {
                // Each data set is reloaded with true from the store that the backup import just
                // filled.
                congregationData.LoadCongregationApp(true);
                congregationData.LoadCongregationSchedule(true);
                congregationData.LoadCongregationTerritory(true);
                congregationData.LoadCongregation(true);

                System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
                (bool Success, string Result1, string Result2) = congregationData.RunStartupChecks(stopWatch, true);
                ImportSuccessful = Success;

                // If ExportedForCO is null, the comparison with false is false, so the send-to-app
                // flags are reset only when the app is enabled and the backup is plainly not a CO
                // export.
                if (congregationData?.CongregationApp.AppEnabled == true && congregationData?.Congregation?.ExportedForCO == false)
                {
                    congregationData.ResetSendToAppFlags(DataTypes.Congregation, true, true);
                }

                congregationData.InitializeDefaults();

                // The completion dialog is modal, so user access below is decided only after the
                // user closes it.
                new MessageDialog2(congregationData.ProgramUI.ImportCompleted) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                // A CO export gets a fully unlocked access object and skips all sharing setup.
                if (congregationData?.Congregation?.ExportedForCO == true)
                {
                    UserAccess NewUserAccess = new UserAccess();
                    NewUserAccess.UnlockAll();
                    congregationData.SetUserAccess(NewUserAccess);
                }
                else
                {
                    if (congregationData?.Congregation?.CongregationSharingEnabled == true)
                    {
                        // Only a user with Edit rights on congregation administration sees the
                        // server region dialog. Other users go straight to copying the region.
                        if (congregationData.UserAccess.CongregationAdministration == ViewAccessTypes.Edit)
                        {
                            var ChangeServerRegionDialogForOrganizationId = new ChangeServerRegionDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            // When the region dialog returns true, the timestamps of every data
                            // type are touched or refreshed, so all restored records carry new
                            // timestamps after the region change.
                            if (ChangeServerRegionDialogForOrganizationId == true)
                            {
                                congregationData.TouchCongregationTimestamp();
                                congregationData.TouchCongregationAppTimestamp();
                                congregationData.TouchCongregationScheduleTimestamp();
                                congregationData.TouchCongregationTerritoryTimestamp();
                                congregationData.RefreshAnnouncementTimestamps();
                                congregationData.RefreshDocumentTimestamps();
                                congregationData.RefreshEventTimestamps();
                                congregationData.TouchFieldServiceReports();
                                congregationData.TouchFieldServiceGroups();
                                congregationData.TouchOtherGroups();
                                congregationData.UpdateFamilyTimestamps();
                                congregationData.TouchAttendanceTimestamps();
                                congregationData.UpdateTerritoryAreaTimestamps();
                                congregationData.UpdateCategoryTimestamps();
                                congregationData.TouchAssignmentTimestamps();
                                congregationData.UpdateTerritoryTimestamps();
                                congregationData.TouchAttendanceTimestamps();
                                congregationData.TouchAttendanceTimestamps();
                                congregationData.UpdateCircuitTimestamps();
                                congregationData.UpdateCongregationTimestamps();
                                congregationData.TouchSpeakerTimestamps();
                                congregationData.TouchRequestTimestamps();
                                congregationData.RefreshPersonTimestamps();
                                congregationData.StampAwayPeriods();
                                congregationData.StampEmergencyContacts();
                                congregationData.StampPublisherReports();
                                congregationData.UpdateScheduleTimestamps();
                                congregationData.UpdateAssignmentTimestamps();
                                congregationData.StampPublicTalkAssignments();
                                congregationData.StampWeekendAssignments();
                                congregationData.StampFieldServiceAssignments();
                                congregationData.UpdateDutyTimestamps();
                                congregationData.UpdateLocationTimestamps();
                                congregationData.UpdateFieldServiceMeetingTimestamps();
                                congregationData.UpdateFieldServiceTemplateTimestamps();
                                congregationData.UpdatePublicWitnessingLocationTimestamps();
                                congregationData.StampReservationTimestamps();
                                congregationData.StampTaskTimestamps();
                                congregationData.StampCategoryTimestamps();
                                congregationData.UpdateVisitActivityTimestamps();
                                congregationData.UpdateCustomTemplateTimestamps();
                            }
                        }
                        // The congregation's region is copied into the settings whatever the
                        // dialog returned, and user access is then reloaded.
                        congregationData.Settings.SharingServerRegion = congregationData.Congregation.SharingServerRegion;
                        congregationData.LoadUserAccess(true);
                    }
                    else //everything off
                    {
                        //Set user access
                        UserAccess NewUserAccess = new UserAccess();
                        // With sharing off and no CO export, the user gets a fully unlocked access
                        // object, as in the CO case.
                        NewUserAccess.UnlockAll();
                        congregationData.SetUserAccess(NewUserAccess);
                    }
                }
                // NotificationIDsCompiler runs on a thread-pool thread and is awaited, so the busy
                // flag clears only after it finishes.
                await Task.Run(new Action(NotificationIDsCompiler));
            }

            ProcessingImportExport = false;
        }


        /// <summary>
        /// Exports persons to a folder the user picks. Because the method is async void, callers
        /// cannot await it or observe its exceptions.
        /// </summary>
        public async void ExportPersonData(List<Person> PersonsToExportList)
        {
            // Exporting publisher reports needs publisher-records access other than None.
            // Otherwise an error window is shown and nothing is exported.
            if (PersonsIncludePublisherReports == true && congregationData.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.None)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    new TwoLineMessageWindow(congregationData.ProgramUI.Error, congregationData.ProgramUI.NoAccessForPublisherRecords) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }));
                return;
            }

            //apply selected persons or defined in full congregation backup person list
            List<Person> PersonsListToExport = congregationData.PersonsList.ToList();
            // A null or empty argument falls back to a copy of the whole congregation list. For
            // example, an empty list with 120 persons in the congregation exports 120 persons.
            if (PersonsToExportList != null && PersonsToExportList.Count > 0)
            {
                PersonsListToExport = PersonsToExportList;
            }

            //apply select family heads only
            if (PersonsExportFamilyHeadsOnly == true)
            {
                // Keeps family heads and persons with FamilyID of zero or less. A person with
                // FamilyID 0 who is not a head is kept, while a non-head with FamilyID 5 is
                // dropped.
                PersonsListToExport = PersonsListToExport.Where(a => a.FamilyHead == true || a.FamilyID <= 0).ToList();
            }

            // The "__" placeholder in the confirmation text is replaced with the number of persons
            // that will be exported.
            bool? OpenFileResult = new MessageDialog5(congregationData.ProgramUI.ExportPersonsMessage.Replace(@"__", PersonsListToExport.Count.ToString()), congregationData.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

            if (OpenFileResult == true)
            {
                var dialog = new CommonOpenFileDialog();
                // The dialog is a folder picker, so dialog.FileName holds the chosen folder path,
                // not a file.
                dialog.IsFolderPicker = true;
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    ProcessingImportExport = true;

                    // The export runs off the UI thread. The returned string is treated as error
                    // text, and an empty or blank result means success.
                    string Result = await Task.Run(() => DataExporter.ExportPersonList(congregationData, dialog.FileName, PersonsListToExport));

                    ImportLog = Result;
                    ProcessingImportExport = false;

                    // A non-blank result is shown as an error and the method returns before
                    // offering to open the folder.
                    if (!string.IsNullOrWhiteSpace(ImportLog))
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        }));
                        return;
                    }

                    bool? OpenNow = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    if (OpenNow == true)
                    {
                        // Starts a process on the chosen folder path with an empty verb. If
                        // starting it fails, a cannot-open message is shown instead.
                        Process fileopener = new Process();
                        fileopener.StartInfo.FileName = dialog.FileName;
                        fileopener.StartInfo.Verb = "";
                        try
                        {
                            fileopener.Start();
                        }
                        catch (Exception)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                new MessageDialog3(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            }));
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a CSV file, imports territories from it off the UI thread, and hands
        /// the resulting log to the helper.
        /// </summary>
        public async void ImportTerritoriesFromFileDialog()
        {
            // The diagnostic operation scope wraps both the file dialog and the import, and is
            // disposed when the block ends.
            using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280645132), null, null, false, false))
            {
                OpenFileDialog openFileDialog = new OpenFileDialog() { Filter = StringResolver.GetString(-280654239) };
                if (openFileDialog.ShowDialog() == true)
                {
                    ProcessingImportExport = true;

                    // The chosen path is read from the dialog inside the task. The import's
                    // returned text becomes the import log.
                    string Result = await Task.Run(() => DataImporterCSV.ImportTerritoriesFromCSV(openFileDialog.FileName, congregationData));

                    ImportLog = Result;
                    ProcessingImportExport = false;
                    // The log is passed to the helper under a resolved title whether it is empty
                    // or not, after the busy flag has been cleared.
                    HelperMethods.SaveOpenImportLog(congregationData, ImportLog, StringResolver.GetString(-280645155));
                }
            }
        }

    }
}
