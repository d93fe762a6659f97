using Microsoft.Win32;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// What the territory, maintenance and report import commands call beyond the program's
    /// importers.
    /// </summary>
    public partial class ImportExportViewModel
    {
        /// <summary>
        /// Address of the One Territory Manager web service, taken at start from the
        /// ONE_TERRITORY_MANAGER_ADDRESS environment variable. With none set, or when nothing
        /// answers, its import brings nothing in.
        /// </summary>
        public static string OneTerritoryManagerAddress { get; set; } = Environment.GetEnvironmentVariable("ONE_TERRITORY_MANAGER_ADDRESS");

        /// <summary>
        /// Reloads the stored registration before a feature runs, so its status checks read the
        /// current licence.
        /// </summary>
        private void GetUserConsoleResults(string feature)
        {
            using var _ = BeginOperation(feature);
            congregationData.RegistrationProcessor.LoadStoredLicense();
        }

        private async Task ImportTerritoriesFromHourglassExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoriesFromHourglassExecute));

            GetUserConsoleResults("IMPORT_TERRITORIES_BY_HOURGLASS");
            if (congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                ProcessingImportExport = true;
                ImportLog = await Task.Run(() => DataImporterHourglass.ImportFromHourglass(DataScopes.Territories, congregationData, openFileDialog.FileName));
                ProcessingImportExport = false;
                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Territories + " " + congregationData.ProgramUI.FromHourglass);
            }
        }

        /// <summary>
        /// Confirms the One Territory Manager import; null when the user declines. The service is
        /// asked for this congregation's territories.
        /// </summary>
        private Task<Dictionary<string, object>> GetOneTerritoryManagerImportParameters()
        {
            if (MessageBox.Show(congregationData.ProgramUI.AreYouSure, congregationData.ProgramUI.FromOnlineTerritoryManager, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return Task.FromResult<Dictionary<string, object>>(null);
            }
            return Task.FromResult(new Dictionary<string, object> { ["congregation"] = congregationData.Congregation.ID });
        }

        /// <summary>
        /// Fetches the territories (GeoJSON) with the parameters as query, imports them and ends
        /// the busy state; the log is then offered for saving.
        /// </summary>
        private async Task ReturnTerritoriesFromOneTerritoryManager(Dictionary<string, object> importParameters)
        {
            string query = string.Join("&", importParameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value))));
            string file = await TerritoryHelperAPIClientHelper.DownloadToTempFileAsync(OneTerritoryManagerAddress, "territories?" + query, ".json");
            string log = file == null ? string.Empty : TerritoryImporter2.ImportTerritoriesFromJson(file, congregationData);

            AppState.IsBusyProgress = 100;
            AppState.IsBusy = false;

            if (file != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ImportLog = log;
                    HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Territories + " - " + congregationData.ProgramUI.OnlineTerritoryManager);
                });
            }
        }

        /// <summary>
        /// Imports monthly field service reports from a CSV into the stored reports of the persons
        /// the rows name (by ID, else by first and last name); returns the log.
        /// </summary>
        private string ImportPublisherReportsCsv(string fileName)
        {
            ImportExportCSV.ReadCSV_LocalReports(fileName, congregationData, out ImportCSVResult result);
            return result.ImportStatus;
        }
    }
}
