/// <summary>
/// Mutable data holder for one scheduled meeting, with the date kept as a string, integer
/// identifiers and numbers, two true/false flags and free-text notes; nothing here validates or
/// links these values.
/// </summary>
public sealed class MeetingSchedule2
{
    public string MeetingDate { get; set; }
    public int speaker_id { get; set; }
    public int congregation_id { get; set; }
    public int outline { get; set; }
    public int OpeningSong { get; set; }
    public bool is_confirmed { get; set; }
    public bool is_staying { get; set; }
    public int ChairmanPersonID { get; set; }
    public int WatchtowerReaderPersonID { get; set; }
    public int ClosingPrayerPersonID { get; set; }
    public int HospitalityID { get; set; }
    public int HospitalityType { get; set; }
    public string notes { get; set; }
}
