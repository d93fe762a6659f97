using NWS_Desktop.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Plain client of the territory web service. Its address is the BaseAddress setting, taken at
    /// start from the TERRITORY_HELPER_ADDRESS environment variable. With no address set, or when
    /// nothing answers, every call fails cleanly: no export, no congregation found, nothing imported.
    /// What the service sends is handed to the program's own territory importers.
    /// </summary>
    public static class TerritoryHelperAPIClientHelper
    {
        public static string BaseAddress { get; set; } = Environment.GetEnvironmentVariable("TERRITORY_HELPER_ADDRESS");

        /// <summary>
        /// The service's export. No outcome means nothing answered.
        /// </summary>
        public sealed class TerritoryHelperExport
        {
            public double Version { get; set; }
            public Models.Serializable.DataExportResult? ExportOutcome { get; set; }
            public List<TerritoryHelperHistoryEntry> History { get; set; } = new List<TerritoryHelperHistoryEntry>();

            /// <summary>
            /// Keeps only the history after the given date.
            /// </summary>
            public void filterHistory(DateTime after) => History.RemoveAll(h => h.Date <= after);
        }

        public sealed class TerritoryHelperHistoryEntry
        {
            public DateTime Date { get; set; }
            public string Description { get; set; }
        }

        public sealed class TerritoryHelperCongregationSettings
        {
            public bool FoundFromServer { get; set; }
            public string CongregationID { get; set; }
            public string Key { get; set; }
        }

        /// <summary>
        /// The answer to a GET of the path under the base address (on the given port, if any);
        /// null when no address is set or nothing answers.
        /// </summary>
        internal static async Task<string> GetAsync(string baseAddress, string path, int port = 0)
        {
            if (string.IsNullOrWhiteSpace(baseAddress))
                return null;
            try
            {
                UriBuilder uri = new UriBuilder(new Uri(new Uri(baseAddress.TrimEnd('/') + "/"), path));
                if (port > 0)
                    uri.Port = port;
                using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                using HttpResponseMessage response = await client.GetAsync(uri.Uri);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is UriFormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Saves the answer in a temporary file for the program's file importers; null when nothing
        /// answered.
        /// </summary>
        internal static async Task<string> DownloadToTempFileAsync(string baseAddress, string path, string extension)
        {
            string content = await GetAsync(baseAddress, path);
            if (content == null)
                return null;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(file, content);
            return file;
        }

        public static async Task<TerritoryHelperExport> GetTerritoriesFromTerritoryHelper(Action<string> NotifyParent, int httpPort)
        {
            string json = await GetAsync(BaseAddress, "export", httpPort);
            return (json == null ? null : JsonConvert.DeserializeObject<TerritoryHelperExport>(json)) ?? new TerritoryHelperExport();
        }

        public static async Task<TerritoryHelperCongregationSettings> GetCongregationSettingsFromTerritoryHelperAPI()
        {
            string json = await GetAsync(BaseAddress, "congregation");
            TerritoryHelperCongregationSettings settings = json == null ? null : JsonConvert.DeserializeObject<TerritoryHelperCongregationSettings>(json);
            if (settings == null)
                return new TerritoryHelperCongregationSettings();
            settings.FoundFromServer = true;
            return settings;
        }

        /// <summary>
        /// Imports the service's territories (GeoJSON); returns the import log.
        /// </summary>
        public static async Task<string> ImportTerritoriesFromTerritoryHelperAsync(CongregationDataViewModel data, Action<string> NotifyParent)
        {
            NotifyParent?.Invoke(data.ProgramUI.FromTerritoryHelper);
            string file = await DownloadToTempFileAsync(BaseAddress, "territories", ".json");
            return file == null ? string.Empty : TerritoryImporter2.ImportTerritoriesFromJson(file, data);
        }

        public static async Task<int> ImportTerritoriesAndAssignmentsFromTerritoryHelperAsync(CongregationDataViewModel data, Action<string> NotifyParent)
        {
            await ImportTerritoriesFromTerritoryHelperAsync(data, NotifyParent);
            return await ImportTerritoryAssignmentsIntoSelectedTerritory(data, null, NotifyParent);
        }

        /// <summary>
        /// Imports the service's assignments (CSV) into the territory given, or with none into the
        /// territories the rows name; returns how many assignments were added.
        /// </summary>
        public static async Task<int> ImportTerritoryAssignmentsIntoSelectedTerritory(CongregationDataViewModel data, Territory territory, Action<string> NotifyParent)
        {
            NotifyParent?.Invoke(data.ProgramUI.FromTerritoryHelper);
            string file = await DownloadToTempFileAsync(BaseAddress, "assignments", ".csv");
            if (file == null)
                return 0;
            int before = data.TerritoryAssignmentsList.Count;
            TerritoryImporter2.ImportAssignmentsFromCsv(file, data, territory);
            return data.TerritoryAssignmentsList.Count - before;
        }

        /// <summary>
        /// Imports the service's addresses (CSV) into the territories the rows name; returns the
        /// import log.
        /// </summary>
        public static async Task<string> ImportTerritoryAddressesFromTerritoryHelperAsync(CongregationDataViewModel data, Action<string> NotifyParent)
        {
            NotifyParent?.Invoke(data.ProgramUI.FromTerritoryHelper);
            string file = await DownloadToTempFileAsync(BaseAddress, "addresses", ".csv");
            return file == null ? string.Empty : TerritoryImporter2.ImportAddressesFromCsv(HelperMethods.GetCSVRecords(file), data, null);
        }
    }
}
