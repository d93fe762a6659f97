/// <summary>
/// Holds one date's cleaning assignments as settable properties: two teams, each with two groups
/// given by an int ID and a name, plus a neighbor congregation string.
/// </summary>
public sealed class CleaningSchedule2
{
    public string Date { get; set; }
    public int CleaningT1G1ID { get; set; }
    public int CleaningT1G2ID { get; set; }
    public string CleaningTeam1Group1Name { get; set; }
    public string CleaningTeam1Group2Name { get; set; }
    public int CleaningT2G1ID { get; set; }
    public int CleaningT2G2ID { get; set; }
    public string CleaningTeam2Group1Name { get; set; }
    public string CleaningTeam2Group2Name { get; set; }
    public string NeighborCongregation { get; set; }
}
