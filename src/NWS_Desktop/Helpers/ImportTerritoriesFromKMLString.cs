using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using System.Threading.Tasks;

namespace NWS_Desktop.Helpers
{
    public static class ImportTerritoriesFromKMLString
    {
        /// <summary>
        /// Asks for a Google KML file and imports its territories, into the given territory when
        /// there is one; the log is then offered for saving. Returns the log.
        /// </summary>
        public static async Task<string> RunImportProcess(CongregationDataViewModel data, Territory territory)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = "KML|*.kml" };
            if (dialog.ShowDialog() != true)
                return string.Empty;
            string log = await Task.Run(() => DataImporterGoogle.ImportTerritoriesFromGoogleKML(dialog.FileName, data, territory));
            HelperMethods.SaveOpenImportLog(data, log, data.ProgramUI.Territories);
            return log;
        }
    }
}
