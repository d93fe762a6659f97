using NWS_Desktop.DataConnection;

/// <summary>
/// Reads territory assignment records from a CSV file into the congregation's data through the
/// program's CSV importer, and gives back its log.
/// </summary>
internal sealed class TerritoryAssignmentsCsvImportExport(CongregationDataViewModel main)
{
    public string ImportCongregationTerritoryAssignmentsFromCSV(string fileName) => DataImporterCSV.ImportTerritoryAssignmentsFromCSV(fileName, main);
}
