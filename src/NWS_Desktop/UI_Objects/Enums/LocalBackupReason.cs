namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// Why a local backup of the congregation's data is taken.
    /// </summary>
    public enum LocalBackupReason
    {
        Import
    }
}
