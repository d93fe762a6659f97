namespace NWS_Desktop.Models
{
    /// <summary>
    /// The record of work an export checks first; a territory number still to be used blocks the
    /// address export.
    /// </summary>
    public class RecordOfWork
    {
        public string NextTerritoryNumber { get; set; }
    }
}
