namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// Whether a speaker gives public talks away; the export to NW Scheduler takes these four.
    /// </summary>
    public enum PublicTalkType
    {
        Yes,
        IfAsked,
        YesInCongregationServiceTalks,
        IfAskedInCongregationServiceTalks
    }
}
