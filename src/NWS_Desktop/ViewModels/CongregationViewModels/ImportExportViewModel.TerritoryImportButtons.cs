/*
 * Runs the import and export buttons of the import/export view. Each handler asks for a file
 * through a standard dialog, sets ProcessingImportExport while the work runs on a thread-pool
 * task, and stores the returned text in ImportLog. The import handlers then pass that text to
 * SaveOpenImportLog. Three address imports read SelectedTerritory, and two of them clear it when
 * they finish. ExportPublicSpeakers writes speaker data and offers to open the folder that holds
 * the saved file. Failures appear in an error window, except in the CSV import, which writes the
 * exception into the log instead.
 */
using Microsoft.Win32;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Views.CongregationViews;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// The tooltip of the button that opens the import log: the log of the last run.
        /// </summary>
        public string OpenImportLogToolTip => ImportLog;

        /// <summary>
        /// Imports addresses from a MultiTerr .nws file into the selected territory. If a territory
        /// is selected, the user must confirm first, and files with more than 5000 records need a
        /// second confirmation. The records are parsed here on the UI thread, before the count
        /// check, and only the import itself runs in the background.
        /// </summary>
        async void BtnImportTerritory_Click(object sender, RoutedEventArgs e)
        {
            // Disposing the operation scope at the end of the using block closes it on every exit
            // path, including the early returns.
            using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(nameof(BtnImportTerritory_Click)))
            {
                NWS_Desktop.Models.Territory selectedTerritory = SelectedTerritory;

                // With no territory selected, no confirmation is asked and the import still runs,
                // with SelectedTerritory passed as null.
                if (selectedTerritory != null)
                {
                    bool? UserSaysOpen = new MessageDialog4(congregationData.ProgramUI.ImportTerritoryAddressesMessage1 + Environment.NewLine + congregationData.ProgramUI.Territory + ": " + congregationData.GetTerritoryCodeAndName(0, SelectedTerritory) + Environment.NewLine + Environment.NewLine + congregationData.ProgramUI.ImportTerritoryAddressesMessage2, congregationData.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                    // Both Cancel and closing the dialog (false or null) abort here, and the
                    // return also skips the reset of SelectedTerritory at the end.
                    if (UserSaysOpen != true)
                        return;
                }

                OpenFileDialog openDialog = new OpenFileDialog
                {
                    Filter = "NWS Addresses Data File (*.nws)|*.nws"
                };

                bool? OpenImportFile = openDialog.ShowDialog();

                if (OpenImportFile == true)
                {
                    try
                    {
                        ProcessingImportExport = true;

                        // The whole file is parsed before the size warning, so a very large file
                        // is read fully even if the user then declines.
                        List<object> records = NWS_Desktop.Helpers.HelperMethods.GetCSVRecords(openDialog.FileName);
                        // For example, exactly 5000 records import without a prompt, while 5001
                        // triggers the "absolutely sure" dialog.
                        if (records.Count > 5000)
                        {
                            bool? UserWantsToContinue = new MessageDialog7(congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage1, congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage2, congregationData.ProgramUI.AreYouAbsolutelySure, string.Empty, string.Empty, true) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                            if (UserWantsToContinue != true)
                            {
                                // The busy flag must be cleared here because this return bypasses
                                // the reset that follows the import.
                                ProcessingImportExport = false;
                                return;
                            }
                        }

                        // Running the import on a pool thread keeps the window responsive, and the
                        // await resumes on the UI thread, so the property updates below run there.
                        string result = await Task.Run( () => DataImporterMultiTerr.ImportTerritoryAddressesFromMultiTerr(records, congregationData, SelectedTerritory) );
                        
                        ImportLog = result;

                        ProcessingImportExport = false;

                        // OpenImportLogToolTip is computed from ImportLog, so it needs its own
                        // notification for the tooltip to show the new log.
                        RaisePropertyChanged(nameof(ImportLog));
                        RaisePropertyChanged(nameof(OpenImportLogToolTip));

                        // The title combines the address label with the source name, which marks
                        // this log as coming from the MultiTerr import.
                        NWS_Desktop.Helpers.HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.TerritoryAddresses + ": " + congregationData.ProgramUI.FromMultiTerr);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the background import come back here through the await.
                        ProcessingImportExport = false;
                        // Exceptions thrown inside the background import are rethrown at the await
                        // and caught here. Dispatcher.Invoke called from the UI thread runs the
                        // dialog at once.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new TwoLineMessageWindow(congregationData.ProgramUI.Error, ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        });
                    }
                }

                // Reached after success, after failure, and when the file dialog is cancelled, but
                // not after a declined confirmation.
                SelectedTerritory = null;
            }
        }

        /// <summary>
        /// Chooses which congregations and speakers to export from olc. A null olc or an ID of "0"
        /// means every congregation including this one. This congregation's own ID means only local
        /// speakers marked for talks away. Any other ID means only the visiting speakers whose
        /// CongregationID matches it.
        /// </summary>
        async void ExportPublicSpeakers(PublicSpeakerCongregation olc)
        {
            string selectedCongregation = string.Empty;
            List<PublicSpeakerCongregation> selectedCongregations;
            List<Person> publicSpeakers;

            if (olc != null)
            {
                if (olc.ID == "0")
                {
                    selectedCongregations = congregationData.PublicSpeakerCongregationsWithSelf;
                    publicSpeakers = congregationData.PublicSpeakersList.OrderBy(a => a.LastName).ToList();

                    // The local speakers are sorted and appended as a separate block, so the list
                    // reads visiting speakers A–Z followed by local speakers A–Z, not one merged
                    // order.
                    publicSpeakers.AddRange(congregationData.PersonsListHere.Where(a => a.UseForPublicTalksAway).OrderBy(a => a.LastName));

                    // This text only names the saved file; it does not affect which data is
                    // exported.
                    selectedCongregation = congregationData.ProgramUI.All + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.NeighborCongregations;
                }
                else if (olc.ID != congregationData.Congregation.ID)
                {
                    selectedCongregations = new List<PublicSpeakerCongregation>() { olc };
                    publicSpeakers = congregationData.PublicSpeakersList.Where(a => a.CongregationID == olc.ID).OrderBy(a => a.LastName).ToList();
                    selectedCongregation = olc.Name;
                }
                else
                {
                    selectedCongregations = new List<PublicSpeakerCongregation>() { olc };
                    publicSpeakers = congregationData.PersonsListHere.Where(a => a.UseForPublicTalksAway).OrderBy(a => a.LastName).ToList();
                    selectedCongregation = olc.Name;
                }
            }
            else
            {
                // A null olc is handled exactly like the "0" selection above.
                selectedCongregations = congregationData.PublicSpeakerCongregationsWithSelf;
                publicSpeakers = congregationData.PublicSpeakersList.OrderBy(a => a.LastName).ToList();

                publicSpeakers.AddRange(congregationData.PersonsListHere.Where(a => a.UseForPublicTalksAway).OrderBy(a => a.LastName));

                selectedCongregation = congregationData.ProgramUI.All + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.NeighborCongregations;
            }

            // The date uses the configured short date format with '/' replaced by '-', because '/'
            // cannot appear in a file name. A dd/MM/yyyy pattern therefore becomes dd-MM-yyyy,
            // while other separators such as '.' are kept.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/','-') + "_" + selectedCongregation + "_" + congregationData.ProgramUI.PublicSpeakers,
                DefaultExt = ".nws",
                Filter = "NWS Public Speaker Data Files (*.nws)|*.nws"
            };

            bool? SaveExportFile = saveFileDialog.ShowDialog();

            if (SaveExportFile == true)
            {
                ProcessingImportExport = true;
                
                // The lambda turns any exception into its message and returns an empty string on
                // success, so the await itself never throws here.
                string result = await Task.Run( () => { try { fileWriter.ExportPublicSpeakers(selectedCongregations, publicSpeakers, saveFileDialog.FileName); return string.Empty; } catch (Exception ex) { return ex.Message; } });

                // ImportLog is reused to hold the export result, so a successful export leaves it
                // empty and replaces any earlier import log.
                ImportLog = result;

                ProcessingImportExport = false;

                // A message that is empty or only whitespace counts as success.
                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    });
                }
                else
                {
                    bool? UserSaysOpen = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                    if (UserSaysOpen == true)
                    {
                        // With UseShellExecute and a directory path, the shell opens the folder
                        // that contains the saved file rather than the file itself.
                        Process process = new Process();
                        process.StartInfo.FileName = Path.GetDirectoryName(saveFileDialog.FileName);
                        process.StartInfo.UseShellExecute = true;
                        process.StartInfo.Verb = string.Empty;

                        try
                        {
                            // A launch failure is caught here and shown in a window, so it does
                            // not escape this async void method.
                            process.Start();
                        }
                        catch (Exception)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new TwoLineMessageWindow(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports whole territories from a Territory Helper JSON .nws file. It uses no territory
        /// selection. After a successful import it tells the user to refresh the master map.
        /// </summary>
        async void BtnImportTerritories_Click(object sender, RoutedEventArgs e)
        {
            using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(nameof(BtnImportTerritories_Click)))
            {
                OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "NWS Territories Data File (*.nws)|*.nws"
                };

                bool? OpenImportFile = openDialog.ShowDialog();

                if (OpenImportFile == true)
                {
                    try
                    {
                        ProcessingImportExport = true;

                        string result = await Task.Run( () => TerritoryImporter2.ImportTerritoriesFromJson(openDialog.FileName, congregationData) );

                        ImportLog = result;

                        ProcessingImportExport = false;

                        // Only the tooltip is notified here; no change notification is raised for
                        // ImportLog.
                        RaisePropertyChanged(nameof(OpenImportLogToolTip));

                        NWS_Desktop.Helpers.HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Territories + ": " + congregationData.ProgramUI.FromTerritoryHelper);

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Shown only after the log has been saved; a failed import goes to the
                            // catch and skips this message.
                            new MessageDialog2(congregationData.ProgramUI.RefreshMasterMapMessage) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        });
                    }
                    catch (Exception ex)
                    {
                        ProcessingImportExport = false;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new TwoLineMessageWindow(congregationData.ProgramUI.Error, ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Imports territory addresses from a Google KML file and builds a report for
        /// SelectedTerritory. Unlike the MultiTerr import, it asks for no confirmation and passes
        /// the selection as it is, even when null.
        /// </summary>
        async void BtnImportTerritoryAddresses_Click(object sender, RoutedEventArgs e)
        {
            using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(nameof(BtnImportTerritoryAddresses_Click)))
            {
                OpenFileDialog openDialog;
                bool? openImportFile;

                openDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Google KML File (*.kml)|*.kml"
                };

                openImportFile = openDialog.ShowDialog();

                if (openImportFile == true)
                {
                    try
                    {
                        ProcessingImportExport = true;

                        string result = await Task.Run( () => TerritoryAddressImporter.BuildImportReport(openDialog.FileName, congregationData, SelectedTerritory) );

                        ImportLog = result;

                        ProcessingImportExport = false;

                        RaisePropertyChanged(nameof(ImportLog));
                        RaisePropertyChanged(nameof(OpenImportLogToolTip));

                        NWS_Desktop.Helpers.HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.TerritoryAddresses + ": " + congregationData.ProgramUI.FromGoogleKML);
                    }
                    catch (Exception ex)
                    {
                        ProcessingImportExport = false;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new TwoLineMessageWindow(congregationData.ProgramUI.Error, ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        });
                    }
                }

                // Clears the selection after every outcome, including a cancelled file dialog.
                SelectedTerritory = null;
            }
        }

        /// <summary>
        /// Imports territory addresses from a CSV-format .nws file after PromptDialog3 is
        /// confirmed. Here the file is parsed inside the background task. Errors are written into
        /// ImportLog, so the saved log shows either the import result or the exception.
        /// </summary>
        async void BtnImportCsv_Click(object sender, RoutedEventArgs e)
        {
            using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation(nameof(BtnImportCsv_Click)))
            {
                bool? UserWantsToImport = new PromptDialog3 { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                if (UserWantsToImport != true)
                    return;

                OpenFileDialog openDialog = new OpenFileDialog
                {
                    Filter = "NWS Addresses Data File (*.nws)|*.nws"
                };

                bool? openImportFile = openDialog.ShowDialog();

                if (openImportFile != true)
                    return;

                try
                {
                    ProcessingImportExport = true;

                    // Because parsing happens inside the task, errors from reading the file also
                    // reach the catch below.
                    string result = await Task.Run( () => DataImporterCSV.ImportTerritoryAddressesFromCSV(NWS_Desktop.Helpers.HelperMethods.GetCSVRecords(openDialog.FileName), congregationData, SelectedTerritory) );

                    ImportLog = result;

                    ProcessingImportExport = false;
                }
                catch (Exception ex)
                {
                    ProcessingImportExport = false;
                    // The exception text replaces the previous import's log.
                    ImportLog = ex.ToString();
                }

                // Runs after both success and failure, but not after either dialog is cancelled,
                // since those return earlier. This handler raises no change notification and
                // leaves SelectedTerritory set.
                NWS_Desktop.Helpers.HelperMethods.SaveOpenImportLog(congregationData, ImportLog, "Import");
            }
        }
    }
}
