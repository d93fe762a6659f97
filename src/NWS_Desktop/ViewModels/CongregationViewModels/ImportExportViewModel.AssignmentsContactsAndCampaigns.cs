/*
 * Each handler here lets the user pick a file in a standard dialog, runs an import or export on a
 * background thread, and reports the outcome. Imports share one flow: set ProcessingImportExport,
 * await Task.Run with the chosen path, store the returned text in ImportLog, clear the flag, then
 * pass the log and a title to HelperMethods.SaveOpenImportLog. Every import runs inside a
 * DiagnosticLogHelper.BeginOperation scope; the export does not. The emergency-contacts export
 * shows an error window when the writer returns text, and otherwise offers to open the saved file.
 * The campaign import may ask for confirmation first and clears SelectedTerritory when it
 * finishes.
 */
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {

        #region Add
        private async void btnImportAssignmentsClick(Circuit circuit)
        {
            // The scope covers the dialog, the background import and the log save, so the
            // diagnostic operation ends only after the log is handled.
            using (DiagnosticLogHelper.BeginOperation("ImportBackup"))
            {
                OpenFileDialog op = new OpenFileDialog();
                op.Filter = "*.csv | *.csv";

                // ShowDialog returns bool?, so both false and null (the dialog was closed) skip
                // the import.
                if (op.ShowDialog() == true)
                {
                    ProcessingImportExport = true;

                    // Task.Run keeps file parsing off the UI thread. The await resumes on the WPF
                    // dispatcher context, so the property sets below run on the UI thread.
                    string result = await Task.Run(() => HelperMethods.ImportAssignmentsFromNWS(op.FileName, congregationData));

                    ImportLog = result;
                    ProcessingImportExport = false;

                    // The log title here is a fixed string, while the other handlers build their
                    // titles from ProgramUI text.
                    HelperMethods.SaveOpenImportLog(congregationData, ImportLog, "ImportLog"); //Save

                }
            }


        }
        #endregion

        #region Add
        /// <summary>
        /// Follows the same flow as the assignment import, but for .nws files read by
        /// ImportMaintenanceAssignments.
        /// </summary>
        private async void btnImportBackupClick()
        {
            using (DiagnosticLogHelper.BeginOperation("ImportBackup"))
            {
                OpenFileDialog op = new OpenFileDialog();
                op.Filter = "*.nws | *.nws";

                if (op.ShowDialog() == true)
                {
                    ProcessingImportExport = true;

                    string result = await Task.Run(() => ImportMaintenanceAssignments(op.FileName));

                    ImportLog = result;
                    ProcessingImportExport = false;

                    // The title joins localized labels, for example Maintenance + SPACECHAR +
                    // Assignments.
                    HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Assignments); //Save

                }
            }


        }
        #endregion

        #region Export Emergency Contacts
        private async void btnExportEmergenciesClick()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            // The default name is the congregation name, a space, and the localized label, e.g.
            // "Riverside" gives "Riverside Emergency Contacts".
            sfd.FileName = congregationData.Congregation.Name + " " + congregationData.CongregationLanguageUI.EmergencyContacts;
            sfd.DefaultExt = ".csv";
            sfd.Filter = "*.csv | *.csv";
            bool? fileChosen = sfd.ShowDialog();


            if (fileChosen == true)
            {
                ProcessingImportExport = true;

                // The contacts are written to the chosen path, which is also the file opened below.
                string result = await Task.Run(() => WriteEmergencyContactsCsv(congregationData.EmergencyContactsList, sfd.FileName));

                ProcessingImportExport = false;

                // A non-blank result is treated as an error message, and the success prompt is
                // skipped. A blank or null result means the file was written.
                if (!String.IsNullOrWhiteSpace(result))
                {
                    // After the await this code is already on the UI thread, so Invoke runs the
                    // error window directly.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new TwoLineMessageWindow(congregationData.ProgramUI.Error, result) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    });
                    return;
                }

                MessageDialog4 open = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, "") { Owner = Application.Current.MainWindow, DataContext = this };

                // Only an accepted dialog (true) launches the file. A declined or closed dialog
                // ends the handler.
                if (open.ShowDialog() == true)
                {
                    var proc = new System.Diagnostics.Process();

                    proc.StartInfo.FileName = sfd.FileName;
                    proc.StartInfo.Verb = ""; //Let the PC decide which program to launch
                    try
                    {
                        // A launch failure, for example when no program is associated with .csv,
                        // is caught and reported only through the ComputerCannotOpenFile message.
                        proc.Start();
                    }
                    catch (Exception _err)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new MessageWindow(congregationData.ProgramUI.ComputerCannotOpenFile, "", "") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                        });
                        return;
                    }
                }
            }
        }



        #endregion


        #region Import Non-Publisher Reports
        private async void btnImportNonPublisherReports()
        {
            using (DiagnosticLogHelper.BeginOperation("ImportNonPublisherReportsCSV"))
            {
                OpenFileDialog op = new OpenFileDialog();
                op.Filter = "*.csv | *.csv";

                if (op.ShowDialog() == true)
                {
                    ProcessingImportExport = true;

                    // The log is saved under the title Publishers > FromTerritoryHelper.
                    string result = await Task.Run(() => ImportPublisherReportsCsv(op.FileName));

                    ImportLog = result;
                    ProcessingImportExport = false;

                    HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Publishers + " > " + congregationData.ProgramUI.FromTerritoryHelper); //Save

                }
            }
        }


        #endregion

        #region Import Campaigns
        private async void btnImportCampaignsClick()
        {
            using (DiagnosticLogHelper.BeginOperation("ImportCampaignCSV"))
            {
                // Confirmation is asked only when a territory is already selected. Declining
                // returns at once, so the reset of SelectedTerritory at the end is also skipped.
                if (SelectedTerritory != null)
                {
                    if (new MessageDialog4(congregationData.ProgramUI.ImportTerritoryAddressesMessage1 + Environment.NewLine + congregationData.ProgramUI.Territory + congregationData.ProgramUI.SPACECHAR + congregationData.GetTerritoryCodeAndName(0, SelectedTerritory) + Environment.NewLine + Environment.NewLine + congregationData.ProgramUI.ImportTerritoryAddressesMessage2, congregationData.ProgramUI.AreYouSure, "") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true) return;
                }

                // Unlike the other imports, this try resets the busy flag after a failure and
                // shows the full exception text.
                try
                {
                    OpenFileDialog op = new OpenFileDialog();
                    op.Filter = "*.csv | *.csv";

                    if (op.ShowDialog() == true)
                    {
                        ProcessingImportExport = true;

                        // Reading the CSV happens on the UI thread before Task.Run. Only the
                        // address import runs in the background.
                        var territoryImports = HelperMethods.GetCSVRecords(op.FileName);

                        // SelectedTerritory is passed as is and may be null when no territory was
                        // chosen.
                        string result = await Task.Run(() => TerritoryImporter2.ImportAddressesFromCsv(territoryImports, congregationData, SelectedTerritory));

                        ImportLog = result;
                        ProcessingImportExport = false;

                        RaisePropertyChanged("ImportLog");
                        HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Locations + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.FromTerritoryHelper); //Save
                    }
                }
                catch (Exception _err)
                {
                    ProcessingImportExport = false;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new TwoLineMessageWindow(congregationData.ProgramUI.Error, _err.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    });
                }

                // This runs after a success, a cancelled file dialog or a caught error, so the
                // selection is cleared on every path past the confirmation.
                SelectedTerritory = null;

            }
        }
        #endregion
    }
}
