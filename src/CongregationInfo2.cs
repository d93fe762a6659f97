/*
 * Holds one congregation's details as a flat data object: its name, language, hall address,
 * meeting days and times, and circuit contact strings. Leadership roles are stored as integer ids,
 * and related records sit in collections of other record types. There is no behaviour here, only
 * properties that callers fill in and read.
 */
using System.Collections.Generic;

public sealed class CongregationInfo2
{
    public string name { get; set; }
    public string language { get; set; }
    public string kh_address { get; set; }
    public string midweek_day { get; set; }
    public string midweek_time { get; set; }
    public string weekend_day { get; set; }
    public string weekend_time { get; set; }
    public string co_name { get; set; }
    public string co_phone { get; set; }
    public string co_email { get; set; }
    public string circuit_name { get; set; }
    /// <summary>
    /// Each role property from here through territory_servant_id holds an integer id, not a person
    /// object; an unset role stays at the int default of 0.
    /// </summary>
    public int cboe_id { get; set; }
    public int secretary_id { get; set; }
    public int service_overseer_id { get; set; }
    public int wt_studyconductor_id { get; set; }
    public int clm_overseer_id { get; set; }
    public int aux_counselor_person_id { get; set; }
    public int public_talk_coordinator_id { get; set; }
    public int assistant_public_talk_coordinator_id { get; set; }
    public int av_coordinator_id { get; set; }
    public int cleaning_coordinator_id { get; set; }
    public int kh_operating_commitee_id { get; set; }
    public int accounts_servant_id { get; set; }
    public int literature_servant_id { get; set; }
    public int territory_servant_id { get; set; }
    public string av_schedule_type { get; set; }
    /// <summary>
    /// The seven AV duty type names are separate properties rather than a list, so an eighth type
    /// would need a new property here.
    /// </summary>
    public string duty_av_type1_name { get; set; }
    public string duty_av_type2_name { get; set; }
    public string duty_av_type3_name { get; set; }
    public string duty_av_type4_name { get; set; }
    public string duty_av_type5_name { get; set; }
    public string duty_av_type6_name { get; set; }
    public string duty_av_type7_name { get; set; }

    /// <summary>
    /// Every collection starts as an empty instance so a new object can be appended to at once,
    /// though any setter can still replace it with null. Persons and members are independent lists
    /// of the same record type, and nothing here keeps them in step.
    /// </summary>
    public List<PublisherRecord4> Persons { get; set; } = new List<PublisherRecord4>();
    public List<PublisherRecord4> members { get; set; } = new List<PublisherRecord4>();
    public List<MeetingSchedule> oclm { get; set; } = new List<MeetingSchedule>();
    public List<CalendarEvent> events { get; set; } = new List<CalendarEvent>();
    /// <summary>
    /// public_talks and meeting_attendance are single objects, not lists, and are likewise created
    /// on construction.
    /// </summary>
    public HostTraffic public_talks { get; set; } = new HostTraffic();
    public List<CongregationRecord> neigboring_congregations { get; set; } = new List<CongregationRecord>();
    public List<PublisherRecord3> territories { get; set; } = new List<PublisherRecord3>();
    public List<AvTypeAssignments> duties { get; set; } = new List<AvTypeAssignments>();
    public List<CleaningSchedule2> cleaning { get; set; } = new List<CleaningSchedule2>();
    public List<CongregationInfo3> fsgroups { get; set; } = new List<CongregationInfo3>();
    public WeeklyAssignments meeting_attendance { get; set; } = new WeeklyAssignments();
}
