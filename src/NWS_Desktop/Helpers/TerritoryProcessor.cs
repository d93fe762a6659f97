using NWS_Desktop.DataConnection;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// The territory file imports of the import and export screen, handed on to the program's
    /// importers. Each returns the import log.
    /// </summary>
    internal class TerritoryProcessor
    {
        private readonly CongregationDataViewModel data;

        public TerritoryProcessor(CongregationDataViewModel data)
        {
            this.data = data;
        }

        /// <summary>
        /// The CSV importer reads the type and boundaries of each territory from its rows, so the
        /// folder, type and merge options of the dialog are not used.
        /// </summary>
        public string ImportTerritoriesByExcelFile(string fileName, string sheetName, string folder, int territoryType, bool? isPostalCode, bool? mergeDuplicateNames, bool? mergeDuplicateBoundaries, bool? indicateDuplicatesOnMap, bool? deleteKmlAfterImport)
        {
            return DataImporterCSV.ImportTerritoriesFromCSV(fileName, data);
        }

        /// <summary>
        /// Each address goes into the territory its row names.
        /// </summary>
        public string ImportTerritoryAddressesByExcelFile(string fileName, string sheetName)
        {
            return DataImporterCSV.ImportTerritoryAddressesFromCSV(HelperMethods.GetCSVRecords(fileName), data, null);
        }

        public string ImportTerritoryAssignmentsByExcelFile(string fileName, string sheetName)
        {
            return DataImporterCSV.ImportTerritoryAssignmentsFromCSV(fileName, data);
        }

        public string ImportTerritoryAddressesByGoogleKMLFile(string fileName)
        {
            return DataImporterGoogle.ImportTerritoryAddressesFromGoogleKML(fileName, data, null);
        }

        public string ImportTerritoryAddressesFromTerritoryAssistantFile(string fileName)
        {
            return DataImporterTerritoryAssistant.ImportTerritoriesFromTerritoryAssistant(fileName, data, data.Settings.ShortDateFormat);
        }
    }
}
