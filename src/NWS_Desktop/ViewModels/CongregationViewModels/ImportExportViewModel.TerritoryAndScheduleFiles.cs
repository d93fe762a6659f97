/*
 * Runs the location, territory, public speaker schedule and TsWin imports, and the schedule and
 * territory address exports, for a partial view model. Each operation first asks for a file or
 * folder, sets ProcessingImportExport while it works, runs the heavy work through Task.Run, and
 * puts the returned text in ImportLog. Imports pass that log to HelperMethods.SaveOpenImportLog.
 * Exports treat a non-blank log as failure; otherwise they offer to open the saved file. All four
 * imports run inside a DiagnosticLogHelper operation scope, and three of them show caught
 * exceptions in a dialog.
 */
using MicroMvvm;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        #region Import
        /// <summary>
        /// Imports address records from a Territory Helper CSV. The records are read before the
        /// background task starts so that the size check and its confirmation dialog can run on the
        /// calling thread.
        /// </summary>
        private async void ImportLocationsFromTerritoryHelper()
        {
            // The using scope spans the await, so the diagnostic operation also covers the
            // background import and the log saving.
            using (DiagnosticLogHelper.BeginOperation(nameof(ImportLocationsFromTerritoryHelper), null, null, false, false))
            {
                try
                {
                    Microsoft.Win32.OpenFileDialog fileDialog = new()
                    {
                        Filter = "NWS Desktop File|*.csv",
                    };

                    if (fileDialog.ShowDialog() == true)
                    {
                        ProcessingImportExport = true;
                        // This read runs on the calling thread, not inside Task.Run. The two false
                        // flags differ from the public speaker import, which passes true.
                        List<object> objectList = HelperMethods.GetCSVRecords(fileDialog.FileName, false, false);

                        // The check is strictly greater than, so 5000 records import without a
                        // prompt and 5001 records ask for confirmation.
                        if (objectList.Count > 5000)
                        {
                            MessageDialog7 tooManyDialog = new(congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage1, congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage2, congregationData.ProgramUI.AreYouAbsolutelySure, string.Empty, string.Empty, true)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this,
                            };
                            bool? result = tooManyDialog.ShowDialog();

                            // Both false and null fail this test, so only an explicit confirmation
                            // continues. The busy flag is cleared before returning, or the view
                            // would stay in its processing state.
                            if (result != true)
                            {
                                ProcessingImportExport = false;
                                return;
                            }
                        }

                        // The await resumes on the captured context, so the properties below are
                        // set back on the original thread.
                        string newLog = await Task.Run(() =>
                        {
                            return TerritoryImporter2.ImportAddressesFromCsv(objectList, congregationData, null);
                        });

                        ImportLog = newLog;
                        ProcessingImportExport = false;

                        // Raises the change notification by name; this string must match the
                        // property name or bound views will not refresh.
                        RaisePropertyChanged("ImportLog");

                        // The log title joins two localized UI strings with a dash.
                        HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Locations + " - " + congregationData.ProgramUI.FromTerritoryHelper);
                    }
                }
                catch (Exception e)
                {
                    ProcessingImportExport = false;
                    // Dispatcher.Invoke shows the error window on the UI thread and blocks until
                    // it closes. e.ToString() puts the full exception text, stack trace included,
                    // into the message.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new TwoLineMessageWindow(congregationData.ProgramUI.Error, e.ToString())
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    });
                }
            }
        }

        /// <summary>
        /// Exports the public talk schedule and assignment history to a CSV chosen by the user.
        /// </summary>
        private async void Export()
        {
            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();
            // The date uses the user's short date format, with every '/' replaced by '-' because
            // slashes cannot appear in a Windows file name. Other separators pass through
            // unchanged.
            fileDialog.FileName = DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-') + "; " + congregationData.Congregation.Name + "; " + congregationData.ProgramUI.PublicTalkSchedule + ".csv";
            fileDialog.DefaultExt = ".csv";
            fileDialog.Filter = "NWS Desktop File|*.csv";

            if (fileDialog.ShowDialog() == true)
            {
                ProcessingImportExport = true;
                // ExportSchedulingAndAssignmentHistory returns a log string; blank or whitespace
                // means the export succeeded.
                string newLog = await Task.Run(() => ExportSchedulingAndAssignmentHistory(fileDialog.FileName));

                ImportLog = newLog;
                ProcessingImportExport = false;

                // A non-blank log shows an error box whose caption and text are the same localized
                // string.
                if (!String.IsNullOrWhiteSpace(ImportLog))
                    Application.Current.Dispatcher.Invoke(() => { MessageBox.Show(congregationData.ProgramUI.PleaseLetPublisherKnow, congregationData.ProgramUI.PleaseLetPublisherKnow, MessageBoxButton.OK, MessageBoxImage.Error); });
                else if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog() == true)
                {
                    // An empty Verb leaves the default action. A launch failure is caught below
                    // rather than escaping this async void method.
                    Process process = new Process();
                    process.StartInfo.FileName = fileDialog.FileName;
                    process.StartInfo.Verb = string.Empty;
                    try
                    {
                        process.Start();
                    }
                    catch (Exception)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new TwoLineMessageWindow(congregationData.ProgramUI.Error, congregationData.ProgramUI.CouldNotOpenFileTryImportingTheFileToNWSDesktopOrCheckOwnershipOfTheFile)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            }.ShowDialog();
                        });
                    }
                }
            }
        }
        #endregion

        #region Import / Export Public Speaker Schedule
        /// <summary>
        /// Imports public speaker schedules. Unlike the territory imports, both the CSV read and
        /// the record processing run inside the background task.
        /// </summary>
        private async void ImportPublicSpeakerSchedules()
        {
            using (DiagnosticLogHelper.BeginOperation(nameof(ImportPublicSpeakerSchedules), null, null, false, false))
            {
                try
                {
                    Microsoft.Win32.OpenFileDialog fileDialog = new()
                    {
                        Filter = "NWS Desktop File|*.csv",
                    };

                    if (fileDialog.ShowDialog() == true)
                    {
                        ProcessingImportExport = true;
                        string newLog = await Task.Run(() =>
                        {
                            // Here the second argument is true, unlike the two territory
                            // importers.
                            List<object> objectList = HelperMethods.GetCSVRecords(fileDialog.FileName, true);
                            return HelperMethods.ProcessPublicSpeakerSchedulesCSVRecord(objectList, congregationData);
                        });

                        ImportLog = newLog;
                        ProcessingImportExport = false;

                        // The log title is a fixed English string, not a localized UI string.
                        HelperMethods.SaveOpenImportLog(congregationData, ImportLog, "Public Speaker Schedules");
                    }
                }
                catch (Exception e)
                {
                    ProcessingImportExport = false;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Error display is handed to ExceptionMessage on the UI thread.
                        ExceptionMessage(e);
                    });
                }

                // This line is outside the try block, so the selected congregation is cleared
                // after success, after an error, and after a cancelled file dialog.
                SelectedPublicSpeakerCongregation = null;
            }
        }
        #endregion

        #region Import/Export Territory Addreses
        /// <summary>
        /// Imports territories from an Online Territory Manager CSV. It follows the location import
        /// step for step but calls TerritoryImporter.ImportTerritories, and afterwards asks the
        /// user to refresh the master map.
        /// </summary>
        private async void ImportTerritoriesFromOtm()
        {
            using (DiagnosticLogHelper.BeginOperation(nameof(ImportTerritoriesFromOtm), null, null, false, false))
            {
                try
                {
                    Microsoft.Win32.OpenFileDialog fileDialog = new()
                    {
                        Filter = "NWS Desktop File|*.csv",
                    };

                    if (fileDialog.ShowDialog() == true)
                    {
                        ProcessingImportExport = true;
                        // As in the location import, records are read on the calling thread so the
                        // count can be checked before any background work starts.
                        List<object> objectList = HelperMethods.GetCSVRecords(fileDialog.FileName, false, false);

                        if (objectList.Count > 5000)
                        {
                            MessageDialog7 yesNoDialog = new(congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage1, congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage2, congregationData.ProgramUI.AreYouAbsolutelySure, string.Empty, string.Empty, true)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this,
                            };
                            bool? result = yesNoDialog.ShowDialog();

                            if (result != true)
                            {
                                ProcessingImportExport = false;
                                return;
                            }
                        }

                        // The await resumes on the captured context, so the busy flag and
                        // ImportLog are set back on the original thread.
                        string newLog = await Task.Run(() =>
                        {
                            return TerritoryImporter.ImportTerritories(objectList, congregationData);
                        });

                        ImportLog = newLog;
                        ProcessingImportExport = false;

                        RaisePropertyChanged("ImportLog");

                        HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Territories + " - " + congregationData.ProgramUI.OnlineTerritoryManager);

                        // This message appears only after the log has been saved and opened, and
                        // only when no exception was thrown.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new MessageDialog2(congregationData.ProgramUI.RefreshMasterMapMessage)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            }.ShowDialog();
                        });
                    }
                }
                catch (Exception e)
                {
                    ProcessingImportExport = false;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new TwoLineMessageWindow(congregationData.ProgramUI.Error, e.ToString())
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    });
                }
            }
        }
        #endregion

        #region Import/Export Territory Addreses
        /// <summary>
        /// Exports one territory's addresses. A null territory shows a warning and returns before
        /// any dialog opens or the busy flag is set.
        /// </summary>
        private async void ExportTerritoryAddresses(Territory territory)
        {
            if (territory == null)
            {
                Application.Current.Dispatcher.Invoke(() => ShowCannotOpenFileWarning());
                return;
            }

            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();
            // The name comes from CongregationLanguageUI, not ProgramUI, and has no extension;
            // DefaultExt adds .csv when the user does not type one.
            fileDialog.FileName = congregationData.CongregationLanguageUI.Territory + " - " + territory.DisplayNumber + " - " + congregationData.CongregationLanguageUI.TerritoryAddresses;
            fileDialog.DefaultExt = ".csv";
            fileDialog.Filter = "NWS Desktop File|*.csv";

            // Cancelling returns before the busy flag is touched, so nothing needs resetting.
            if (fileDialog.ShowDialog() != true)
                return;

            ProcessingImportExport = true;

            // ExportTerritory returns a log string; blank means success, as in the schedule
            // export.
            string newLog = await Task.Run(() => ExportTerritory(territory, fileDialog.FileName));

            ImportLog = newLog;
            ProcessingImportExport = false;

            // A non-blank log shows the import log error instead of offering to open the file.
            if (!string.IsNullOrWhiteSpace(ImportLog))
                Application.Current.Dispatcher.Invoke(() => ShowImportLogErrorFromImport());
            else if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog() == true)
            {
                Process process = new Process();
                process.StartInfo.FileName = fileDialog.FileName;
                // A launch failure is caught and shown as the export-specific cannot-open warning.
                process.StartInfo.Verb = string.Empty;
                try
                {
                    process.Start();
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.Invoke(() => ShowCannotOpenFileWarningForExport());
                }
            }
        }
        #endregion

        #region Import Territory Folder
        /// <summary>
        /// Imports from a TsWin data folder. The user must confirm first, then choose a folder, and
        /// the import runs in the background.
        /// </summary>
        private async void ImportFromTsWin()
        {
            using (DiagnosticLogHelper.BeginOperation(nameof(ImportFromTsWin), null, null, false, false))
            {
                bool? confirmed = new ConfirmationDialog5()
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                // Both a declined dialog and a closed dialog (null) stop here, before the folder
                // picker opens.
                if (confirmed != true)
                    return;

                CommonOpenFileDialog folderDialog = new()
                {
                    IsFolderPicker = true
                };

                // Any result other than Ok, including cancel, exits before the busy flag is set.
                if (folderDialog.ShowDialog() != CommonFileDialogResult.Ok)
                    return;

                ProcessingImportExport = true;

                // FileName holds the chosen folder path because IsFolderPicker is set.
                string newLog = await Task.Run(() => RunTsWinImport(folderDialog.FileName));

                ImportLog = newLog;
                ProcessingImportExport = false;

                // The log is saved and opened under the fixed title "TsWin".
                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, "TsWin");
            }
        }
        #endregion
    }
}
