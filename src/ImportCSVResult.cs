using System.Collections.Generic;
using NWS_Desktop.Models;

/// <summary>
/// What a field service reports CSV read gives back: the importer's status text and the rows it
/// read (as DataImporterCSV.ImportFieldServiceFromCSV returns them).
/// </summary>
internal sealed class ImportCSVResult
{
    public string ImportStatus { get; set; } = string.Empty;
    public List<PublisherRecordCSV> Records { get; set; } = new();
}
