/*
 * Plain data holder for one congregation: address and phone, circuit, meeting day and time,
 * contact details kept under the ptc_ fields, the coordinator of the body of elders, free notes
 * and its speakers.
 */
using System.Collections.Generic;

public sealed class CongregationRecord
{
    public int congregation_id { get; set; }
    public bool is_my_congregation { get; set; }
    public string Name { get; set; }
    public string address { get; set; }
    public string phone { get; set; }
    public string circuit { get; set; }
    public string meeting_day { get; set; }
    public string meeting_time { get; set; }
    public string ptc_name { get; set; }
    public string ptc_address { get; set; }
    public string ptc_phone { get; set; }
    public string ptc_mobile { get; set; }
    public string ptc_email { get; set; }
    public string CoordinatorOfBodyOfElders { get; set; }
    public string notes { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new record has no null speaker list unless one is assigned.
    /// </summary>
    public List<SpeakerRecord> speakers { get; set; } = new List<SpeakerRecord>();
}
