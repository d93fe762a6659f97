namespace NWS_Desktop.Models.Serializable
{
    /// <summary>
    /// The answer of the territory service's export; only an approved export is imported.
    /// </summary>
    public enum DataExportResult
    {
        APPROVED
    }
}
