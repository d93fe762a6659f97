namespace PublicSpeakerSharing
{
    /// <summary>
    /// The choice made in the schedule removal dialog: past schedules are either kept for now, or
    /// removed automatically once they are past the cut-off date.
    /// </summary>
    public enum RemoveTicketsOnceOptions
    {
        HaveNotYet,
        AutomaticPastElementsRemovedAfterXDate
    }
}
