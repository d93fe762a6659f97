using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// The file and the options the territory and maintenance import windows ask for. An empty
    /// path means the user gave none.
    /// </summary>
    public class ImportFromModel
    {
        public string ImportTerritoriesFilePath { get; set; } = "";
        public string ImportTerritoryAddressesFilePath { get; set; } = "";
        public string ImportTerritoryAssignmentsFilePath { get; set; } = "";
        public string ImportTerritoryKMLFilePath { get; set; } = "";
        public string ImportTerritoryAssistantRTFFilePath { get; set; } = "";
        public string ImportMaintenanceCategoriesFilePath { get; set; } = "";
        public string ImportMaintenanceCategoriesAndTasksFilePath { get; set; } = "";
        public string ImportMaintenanceAssignmentsFilePath { get; set; } = "";
        public TerritoryTypes ImportTerritoryType { get; set; }
        public bool IsPostalCode { get; set; }
        public bool IsMergingOfDuplicateTerritoryNames { get; set; }
        public bool IsMergingOfDuplicateTerritoryBoundaries { get; set; }
        public bool IsIndicatingTerritoryDuplicateOnMap { get; set; }
        public bool IsDeletingKMLAfterImport { get; set; }
    }
}
