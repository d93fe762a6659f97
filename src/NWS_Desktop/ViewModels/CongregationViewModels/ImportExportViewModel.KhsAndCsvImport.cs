using MicroMvvm;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.CongregationViews.ImportExport;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// The members the KHS, CLM Explorer, Deckhand and TS-Win import commands and the
    /// congregation file commands call: each runs the program's importer off the UI thread, keeps
    /// its log in ImportLog and saves and opens the log.
    /// </summary>
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Reads the program's person transfer and public speaker packages.
        /// </summary>
        private DataFileLoader congregationImporter => congregationData.DataService;

        /// <summary>
        /// True when the KHS file is the own congregation's (the data types to import are chosen);
        /// false when it is another congregation's export, from which its speakers are read.
        /// </summary>
        public bool IsSelectedOwnKHSCongregation { get; set; } = true;

        /// <summary>
        /// Imports the chosen data types from the KHS data file, one after another, into one log.
        /// </summary>
        private async void ImportKhsDataAsync(string fileName, List<ImportDataType> dataTypes)
        {
            await RunImportAsync(() => ImportKhsDataTypes(fileName, dataTypes), nameof(ImportKhsDataAsync));
        }

        /// <summary>
        /// The import of each chosen data type from the KHS data file, one after another; returns the log.
        /// </summary>
        private string ImportKhsDataTypes(string fileName, List<ImportDataType> dataTypes)
        {
            string log = string.Empty;
            if (dataTypes.Contains(ImportDataType.Persons))
                log += ImportCsvPersons(fileName);
            // The fourth entry of KHSDataToImportTypes is circuits, congregations and speakers;
            // the weekend entry needs the speakers too.
            if (dataTypes.Any(dataType => (int)dataType == 3 || dataType == ImportDataType.Weekend))
                log += ImportPublicSpeakerList(fileName, SelectedPublicSpeakerCongregation);
            if (dataTypes.Contains(ImportDataType.PublisherRecords))
                log += BuildKhsImportReport(fileName, SelectedDateTime);
            if (dataTypes.Contains(ImportDataType.EmergencyContacts))
                log += BuildEmergencyContactsImportLog(fileName);
            // The student entry is the Life and Ministry Meeting schedule.
            if (dataTypes.Contains(ImportDataType.Students))
                log += ImportCLMScheduleFromText(fileName);
            return log;
        }

        /// <summary>
        /// Imports another congregation's KHS export: the congregation and its public speakers.
        /// </summary>
        private async void ImportPersonsFromFileAsync(string fileName)
        {
            await RunImportAsync(() => DataImporterKHS.ImportKHSDataFromAnotherCongregation(congregationData, fileName), nameof(ImportPersonsFromFileAsync));
        }

        /// <summary>
        /// TS-Win keeps its data in a folder, which is read as a whole.
        /// </summary>
        private async void RunTsWinImportAsync()
        {
            string folder = PickFolder();
            if (folder != null)
                await RunImportAsync(() => DataImporterTSWin.ImportFromTSWin(congregationData, folder), nameof(RunTsWinImportAsync));
        }

        /// <summary>
        /// Reads the persons of a CLM Explorer export folder.
        /// </summary>
        private async void RunClmExplorerImportAsync()
        {
            string folder = PickFolder();
            if (folder != null)
                await RunImportAsync(() => DataImporterCLMExplorer.ImportFromCLMExplorer(congregationData, folder, DataImportMode.Persons, congregationData.Settings.ShortDateFormat), nameof(RunClmExplorerImportAsync));
        }

        /// <summary>
        /// Reads the field service reports of a Deckhand reports file into the persons' reports.
        /// </summary>
        private async void RunDeckhandReportImportAsync()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = congregationData.ProgramUI.ImportCSVSelectFile,
                Filter = $"{congregationData.ProgramUI.ImportCSVExportToCSVSelectFileCSVFilter} (*.csv)|*.csv"
            };
            if (openFileDialog.ShowDialog() == true)
                await RunImportAsync(() => PersonImporter.BuildImportReport(congregationData, string.Empty, openFileDialog.FileName, DataImportMode.Individual_File, congregationData.Settings.ShortDateFormat), nameof(RunDeckhandReportImportAsync));
        }

        /// <summary>
        /// Restores the congregation from the backup archive at the path.
        /// </summary>
        private Task ImportCongregationFromPathAsync(string path) => StartSharePointSynchronization(path);

        /// <summary>
        /// True when the report is for the month of the date.
        /// </summary>
        private static bool MatchesReportDate(PublisherReport report, DateTime? date) => report.Date.Year == date.Value.Year && report.Date.Month == date.Value.Month;

        /// <summary>
        /// True when the report's person belongs to the selected field service group.
        /// </summary>
        private bool MatchesReportPerson(PublisherReport report) => congregationData.PersonsList.Any(p => p.ID == report.PersonID && p.FieldServiceGroupID == SelectedFieldServiceGroup.ID);

        /// <summary>
        /// Tells the screens that the restored congregation's data stands in place of the old.
        /// </summary>
        private void NotificationIDsCompiler() => congregationData.NotifyCongregationMutatedAsync(MutationKind.CongregationMetadataRefreshed, congregationData.Congregation.ID);

        private void ShowBackupMissingCongregationFileMessage()
        {
            new TwoLineMessageWindow(congregationData.ProgramUI.Error, congregationData.ProgramUI.NoDataToRestore) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        private void ShowCannotOpenFile(string fileName)
        {
            new MessageWindow(congregationData.ProgramUI.ComputerCannotOpenFile, fileName, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        private void ShowErrorMessage(string message)
        {
            new TwoLineMessageWindow(congregationData.ProgramUI.Error, message) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        private void ShowInformation(string text)
        {
            new InformationMessageBox(text) { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        /// <summary>
        /// Null when the folder dialog is cancelled.
        /// </summary>
        private static string PickFolder()
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog { IsFolderPicker = true };
            return dialog.ShowDialog() == CommonFileDialogResult.Ok ? dialog.FileName : null;
        }

        /// <summary>
        /// Runs the import off the UI thread with the busy flag set; an exception ends up in the log.
        /// The log is saved under the name and opened.
        /// </summary>
        private async Task RunImportAsync(Func<string> import, string logName)
        {
            ProcessingImportExport = true;
            try
            {
                ImportLog = await Task.Run(import);
            }
            catch (Exception ex)
            {
                ImportLog = ex.ToString();
            }
            ProcessingImportExport = false;
            HelperMethods.SaveOpenImportLog(congregationData, ImportLog, logName);
        }
    }
}
