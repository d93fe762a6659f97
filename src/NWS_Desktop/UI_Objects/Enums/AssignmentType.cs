namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// The weekend meeting parts the scheduling history export reads per week.
    /// </summary>
    public enum AssignmentType
    {
        PublicSpeaker,
        Chairman,
        OpeningPrayer,
        ConcludingPrayer,
        WEBibleReader,
        Hospitality
    }
}
