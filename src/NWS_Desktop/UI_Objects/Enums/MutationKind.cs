namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// What changed in the congregation's data, told to listeners so open views can reload.
    /// Flags, so one notice can carry several changes.
    /// </summary>
    [System.Flags]
    public enum MutationKind
    {
        CongregationMetadataRefreshed = 1,
        PersonUpdated = 2,
        PersonMoved = 4
    }
}
