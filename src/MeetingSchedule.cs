/// <summary>
/// Carries one dated meeting program as a flat set of settable properties: most are ints for the
/// slots of each part and their times, with string themes only for the two living parts.
/// </summary>
public sealed class MeetingSchedule
{
    public string ScheduleDate { get; set; }
    public int prayer1 { get; set; }
    public int prayer2 { get; set; }
    public int chairman { get; set; }
    public int treasures { get; set; }
    public int treasures_time { get; set; }
    public int GemsSlot { get; set; }
    public int gems_time { get; set; }
    public int AuxilaryClassroomCounselor1 { get; set; }
    public int AuxilaryClassroomCounselor2 { get; set; }
    /// <summary>
    /// Parts held across schools repeat with suffixes school1 to school3, one property per school
    /// for the same part.
    /// </summary>
    public int br_school1 { get; set; }
    public int br_school2 { get; set; }
    public int br_school3 { get; set; }
    public int apply1_school1 { get; set; }
    public int apply1_school2 { get; set; }
    public int apply1_school3 { get; set; }
    /// <summary>
    /// Each asst property pairs with the apply property of the same part number and school, so
    /// apply1_asst_school2 goes with apply1_school2.
    /// </summary>
    public int apply1_asst_school1 { get; set; }
    public int apply1_asst_school2 { get; set; }
    public int apply1_asst_school3 { get; set; }
    public int apply2_school1 { get; set; }
    public int apply2_school2 { get; set; }
    public int apply2_school3 { get; set; }
    public int apply2_asst_school1 { get; set; }
    public int apply2_asst_school2 { get; set; }
    public int apply2_asst_school3 { get; set; }
    public int apply3_school1 { get; set; }
    public int apply3_school2 { get; set; }
    public int apply3_school3 { get; set; }
    public int apply3_asst_school1 { get; set; }
    public int apply3_asst_school2 { get; set; }
    public int apply3_asst_school3 { get; set; }
    public int apply4_school1 { get; set; }
    public int apply4_school2 { get; set; }
    public int apply4_school3 { get; set; }
    public int apply4_asst_school1 { get; set; }
    public int apply4_asst_school2 { get; set; }
    public int apply4_asst_school3 { get; set; }
    /// <summary>
    /// Only the two living parts carry a free-text theme; their time and assignee sit in the
    /// matching int properties.
    /// </summary>
    public string living1_theme { get; set; }
    public int living1_time { get; set; }
    public int living1 { get; set; }
    public string living2_theme { get; set; }
    public int living2_time { get; set; }
    public int living2 { get; set; }
    /// <summary>
    /// The congregation study keeps conductor, reader and time as three separate int slots.
    /// </summary>
    public int cbs_conductor { get; set; }
    public int cbs_reader { get; set; }
    public int cbs_time { get; set; }
}
