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
using NWS_Desktop.Interfaces.CongregationInterfaces;
using NWS_Desktop.ViewModels.LoginViewModel;
using NWS_Desktop.ViewModels.MeetingViewModels;
using PublicSpeakerSharing;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Restores a congregation from a backup archive and brings sharing, user access and
        /// notifications back in line with it. ProcessingImportExport is true from here until the
        /// end, except on the early return when stopping listeners fails, which clears it itself.
        /// </summary>
        public async Task StartSharePointSynchronization(string BackupToImport)
        {
            ProcessingImportExport = true;
            if (CongregationData?.Congregation?.CongregationSharingEnabled == true)
            {
                // With sharing on, the sync timer and Firestore listeners are stopped before the
                // files are replaced, so no sync runs against data that is being overwritten.
                CongregationData.StopSyncTimer();
                // Stop listeners (if any) and reset the connection state
                try
                {
                    // The status is reset before stopping the listeners, so it already reads as
                    // not connected even if the stop call throws.
                    CongregationData.SharingConnectedInitialSyncCompleted = false;
                    CongregationData.SharingConnector1.SharingStatus = SharingStatusTypes.NotConnected;
                    await CongregationData.SharingConnector1.StopFirestoreChangeListenersAsync();
                }
                catch (Exception ex)
                {
                    // If the listeners cannot be stopped, the import is abandoned and the data on
                    // disk is left as it was.
                    CongregationData.SharingConnector1.ErrorMessage += StringResolver.GetString(-280641890) + ex;
                    CongregationData.SharingConnector1.SharingStatus = SharingStatusTypes.ConnectionError;
                    ProcessingImportExport = false;
                    return;
                }
            }
            await CongregationData.ValidateAsync(false);
            bool ImportSuccessful = false;
            (bool Success, string ImportResult) Results = await ExtractCongregationFromZipFileAsync(BackupToImport);
            ImportSuccessful = Results.Success;

            if (ImportSuccessful)
            {
                // Each part is reloaded from the restored files before the startup checks, which
                // then run against the imported data rather than the previous one.
                CongregationData.LoadCongregationApp(true);
                CongregationData.LoadCongregationSchedule(true);
                CongregationData.LoadCongregationTerritory(true);
                CongregationData.LoadCongregation(true);

                System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
                (bool Success, string Result1, string Result2) = CongregationData.RunStartupChecks(stopWatch, true);
                // A failed startup check sets ImportSuccessful to false, but the steps below still
                // run because they sit inside the block entered earlier.
                ImportSuccessful = Success;

                // The app send flags are reset only for a regular backup with the app enabled; a
                // backup exported for the CO skips this.
                if (CongregationData?.CongregationApp.AppEnabled == true && CongregationData?.Congregation?.ExportedForCO == false)
                {
                    CongregationData.ResetSendToAppFlags(DataTypes.Congregation, true, true);
                }

                CongregationData.InitializeDefaults();

                new MessageDialog2(CongregationData.ProgramUI.ImportCompleted) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                // A backup exported for the CO unlocks all access instead of loading the stored
                // user access.
                if (CongregationData?.Congregation?.ExportedForCO == true)
                {
                    UserAccess NewUserAccess = new UserAccess();
                    NewUserAccess.UnlockAll();
                    CongregationData.SetUserAccess(NewUserAccess);
                }
                else
                {
                    if (CongregationData?.Congregation?.CongregationSharingEnabled == true)
                    {
                        // Only a user with edit rights on congregation administration sees the
                        // server-region dialog; other users go straight to the region copy and
                        // access reload below.
                        if (CongregationData.UserAccess.CongregationAdministration == ViewAccessTypes.Edit)
                        {
                            var ChangeServerRegionDialogForOrganizationId = new ChangeServerRegionDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            if (ChangeServerRegionDialogForOrganizationId == true)
                            {
                                // After a confirmed region change, every timestamp group is
                                // touched or refreshed so that the restored records are newer than
                                // whatever the sharing store holds. A group left out of this list
                                // would not be marked newer.
                                CongregationData.TouchCongregationTimestamp();
                                CongregationData.TouchCongregationAppTimestamp();
                                CongregationData.TouchCongregationScheduleTimestamp();
                                CongregationData.TouchCongregationTerritoryTimestamp();
                                CongregationData.RefreshAnnouncementTimestamps();
                                CongregationData.RefreshDocumentTimestamps();
                                CongregationData.RefreshEventTimestamps();
                                CongregationData.TouchFieldServiceReports();
                                CongregationData.TouchFieldServiceGroups();
                                CongregationData.TouchOtherGroups();
                                CongregationData.UpdateFamilyTimestamps();
                                CongregationData.TouchAttendanceTimestamps();
                                CongregationData.UpdateTerritoryAreaTimestamps();
                                CongregationData.UpdateCategoryTimestamps();
                                CongregationData.TouchAssignmentTimestamps();
                                CongregationData.UpdateTerritoryTimestamps();
                                CongregationData.TouchAttendanceCountTimestamps();
                                CongregationData.TouchAttendanceNoteTimestamps();
                                CongregationData.UpdateCircuitTimestamps();
                                CongregationData.UpdateCongregationTimestamps();
                                CongregationData.TouchSpeakerTimestamps();
                                CongregationData.TouchRequestTimestamps();
                                CongregationData.RefreshPersonTimestamps();
                                CongregationData.StampAwayPeriods();
                                CongregationData.StampEmergencyContacts();
                                CongregationData.StampPublisherReports();
                                CongregationData.UpdateScheduleTimestamps();
                                CongregationData.UpdateAssignmentTimestamps();
                                CongregationData.StampPublicTalkAssignments();
                                CongregationData.StampWeekendAssignments();
                                CongregationData.StampFieldServiceAssignments();
                                CongregationData.UpdateDutyTimestamps();
                                CongregationData.UpdateLocationTimestamps();
                                CongregationData.UpdateFieldServiceMeetingTimestamps();
                                CongregationData.UpdateFieldServiceTemplateTimestamps();
                                CongregationData.UpdatePublicWitnessingLocationTimestamps();
                                CongregationData.StampReservationTimestamps();
                                CongregationData.StampTaskTimestamps();
                                CongregationData.StampCategoryTimestamps();
                                CongregationData.UpdateVisitActivityTimestamps();
                                CongregationData.UpdateCustomTemplateTimestamps();
                            }
                        }
                        // The region stored in the restored congregation overrides the local
                        // setting, whether or not the dialog was shown or confirmed.
                        CongregationData.Settings.SharingServerRegion = CongregationData.Congregation.SharingServerRegion;
                        CongregationData.LoadUserAccess(true);
                    }
                    else //everything off
                    {
                        //Set user access
                        UserAccess NewUserAccess = new UserAccess();
                        NewUserAccess.UnlockAll();
                        CongregationData.SetUserAccess(NewUserAccess);
                    }
                }
                // Notification IDs are compiled off the UI thread only after user access has been
                // settled.
                await Task.Run(new Action(NotificationIDsCompiler));
            }

            ProcessingImportExport = false;
        }


        /// <summary>
        /// This is async void, so any exception that escapes is not observed by a caller. The
        /// publisher records check runs before anything else, so a user without that access is
        /// stopped before any dialog or disk write.
        /// </summary>
        public async void ExportPersonData(List<Person> PersonsToExportList)
        {
            if (PersonsIncludePublisherReports == true && CongregationData.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.None)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    new TwoLineMessageWindow(CongregationData.ProgramUI.Error, CongregationData.ProgramUI.NoAccessForPublisherRecords) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }));
                return;
            }

            //apply selected persons or defined in full congregation backup person list
            List<Person> PersonsListToExport = CongregationData.PersonsList.ToList();
            if (PersonsToExportList != null && PersonsToExportList.Count > 0)
            {
                PersonsListToExport = PersonsToExportList;
            }

            //apply select family heads only
            if (PersonsExportFamilyHeadsOnly == true)
            {
                // People with no family, where FamilyID is zero or below, count as heads so that
                // single people are not dropped. For example, a head with ID 5 and a single person
                // with ID 0 are kept, while a member of family 5 is dropped.
                PersonsListToExport = PersonsListToExport.Where(a => a.FamilyHead == true || a.FamilyID <= 0).ToList();
            }

            // The "__" placeholder in the message is replaced with the number of people to export.
            bool? OpenFileResult = new MessageDialog5(CongregationData.ProgramUI.ExportPersonsMessage.Replace(@"__", PersonsListToExport.Count.ToString()), CongregationData.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

            if (OpenFileResult == true)
            {
                var dialog = new CommonOpenFileDialog();
                dialog.IsFolderPicker = true;
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    ProcessingImportExport = true;

                    string Result = await Task.Run(() => DataExporter.ExportPersonList(CongregationData, dialog.FileName, PersonsListToExport));

                    ImportLog = Result;
                    ProcessingImportExport = false;

                    // A non-empty result from the exporter is treated as an error text; an empty
                    // result means success.
                    if (!string.IsNullOrWhiteSpace(ImportLog))
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            new TwoLineMessageWindow(CongregationData.ProgramUI.Error, ImportLog) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        }));
                        return;
                    }

                    bool? OpenNow = new MessageDialog4(CongregationData.ProgramUI.SavedSuccessfully, CongregationData.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    if (OpenNow == true)
                    {
                        // The chosen folder is opened with the shell's default action. If that
                        // fails, a message is shown and the method returns.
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
                                new MessageDialog3(CongregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            }));
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The file import runs on a worker thread. The log is saved and opened afterwards even
        /// when it is empty.
        /// </summary>
        public async void ImportTerritoriesFromFileDialog()
        {
            using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280645132), null, null, false, false))
            {
                OpenFileDialog openFileDialog = new OpenFileDialog() { Filter = StringResolver.GetString(-280654239) };
                if (openFileDialog.ShowDialog() == true)
                {
                    ProcessingImportExport = true;

                    // Any exception thrown here is not caught inside this method, which leaves
                    // ProcessingImportExport true.
                    string Result = await Task.Run(() => ImportTerritoriesFromFile(openFileDialog.FileName));

                    ImportLog = Result;
                    ProcessingImportExport = false;
                    HelperMethods.SaveOpenImportLog(CongregationData, ImportLog, StringResolver.GetString(-280645155));
                }
            }
        }

        public async void ImportTerritoryAssignmentsFromTerritoryHelper()
        {
            using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280642504), null, null, false, false))
            {
                try
                {
                    // The dialog and the import both sit inside try, so a failure in either is
                    // shown as an error message. If the import throws, ProcessingImportExport
                    // stays true.
                    OpenFileDialog openFileDialog = new OpenFileDialog() { Filter = StringResolver.GetString(-280654239) };
                    if (openFileDialog.ShowDialog() == true)
                    {
                        ProcessingImportExport = true;

                        string Result = await Task.Run(() => TerritoryImporter2.ImportAssignmentsFromCsv(openFileDialog.FileName, CongregationData, null));

                        ImportLog = Result;
                        ProcessingImportExport = false;
                        // A property change is raised so that bound views refresh after the
                        // assignments change.
                        RaisePropertyChanged(StringResolver.GetString(-280644892));
                        HelperMethods.SaveOpenImportLog(CongregationData, ImportLog, CongregationData.ProgramUI.TerritoryAssignments + StringResolver.GetString(-280913476) + CongregationData.ProgramUI.FromTerritoryHelper);
                    }
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        new TwoLineMessageWindow(CongregationData.ProgramUI.Error, ex.Message) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }));
                }

                // SelectedTerritory is cleared on every path, whether the dialog was cancelled,
                // the import succeeded, or it failed.
                SelectedTerritory = null;
            }
        }
    }
}
