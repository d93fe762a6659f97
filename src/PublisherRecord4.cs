/*
 * Holds one member's record as a mutable data bag of public auto-properties: names, contact
 * details, dates, status numbers, role and assignment flags, and lists of away periods and
 * ministry time reports. It has no methods or validation, so every rule about these values lives
 * in the code that fills or reads it. Its four list properties start as empty lists.
 */
using System.Collections.Generic;
using Google.Cloud.Firestore;
using Newtonsoft.Json;

public sealed class PublisherRecord4
{
    /// <summary>
    /// member_id and familyhead_id are plain ints that read 0 until set; nothing here enforces
    /// uniqueness or checks that familyhead_id names an existing record.
    /// </summary>
    public int member_id { get; set; }
    public string firstname { get; set; }
    public string middlename { get; set; }
    public string lastname { get; set; }
    public string displayname { get; set; }
    public string suffix { get; set; }
    public string nickname { get; set; }

    public string gender { get; set; }
    public bool is_familyhead { get; set; }
    public int familyhead_id { get; set; }
    /// <summary>
    /// The date fields are strings that are never parsed here, so any text, an empty string or null
    /// is accepted unchanged.
    /// </summary>
    public string birth_date { get; set; }
    public string baptism_date { get; set; }
    public bool is_baptized { get; set; }
    public bool IsUbp { get; set; }
    public bool is_child { get; set; }
    public bool is_blind { get; set; }
    public bool is_deaf { get; set; }
    public bool is_infirm { get; set; }
    public bool is_seasonal { get; set; }
    /// <summary>
    /// publisher_status is a bare int with no range check, so any value, negative ones included, is
    /// stored as given.
    /// </summary>
    public int publisher_status { get; set; }
    public string phone { get; set; }
    public string mobilePhone { get; set; }
    public string workPhone { get; set; }
    public string email { get; set; }
    public string email2 { get; set; }
    public string address { get; set; }
    public string emergency1 { get; set; }
    public string emergency2 { get; set; }
    public string emergency3 { get; set; }
    public string emergency4 { get; set; }
    public string emergency5 { get; set; }
    public bool is_elder { get; set; }
    public bool is_servant { get; set; }
    public bool is_anointed { get; set; }
    public string appointmentdate { get; set; }
    public string pioneer_no { get; set; }
    public string pioneer_date { get; set; }
    public bool is_reg_pioneer { get; set; }
    public bool is_spec_pioneer { get; set; }
    public bool is_missionary { get; set; }
    public bool does_email_fsr { get; set; }
    public string reactivated_date { get; set; }
    public bool has_kh_key { get; set; }
    public string kh_key_no { get; set; }
    public string notes { get; set; }
    public bool receives_wtse { get; set; }
    public bool receives_clm_workbook { get; set; }
    public int fsgroup_id { get; set; }
    public bool is_group_overseer { get; set; }
    public bool is_group_servant { get; set; }
    public bool is_group_assistant { get; set; }

    /// <summary>
    /// Every flag reads false until set and each is independent; for example is_in_aux_only and
    /// is_in_main_only can both be true, because nothing here rules out such combinations.
    /// </summary>
    public bool is_ldc_volunteer { get; set; }
    public bool is_clm_chairman { get; set; }
    public bool is_aux_class_counselor { get; set; }
    public bool has_prayer { get; set; }
    public bool has_treasures { get; set; }
    public bool has_gems { get; set; }
    public bool has_bible_reading { get; set; }
    public bool has_video { get; set; }
    public bool has_ic { get; set; }
    public bool has_rv { get; set; }
    public bool has_bstudy { get; set; }
    public bool is_assistant { get; set; }
    public bool has_talk_by_bro { get; set; }
    public bool is_in_aux_only { get; set; }
    public bool is_in_main_only { get; set; }
    public bool has_lac_parts { get; set; }
    public bool is_bstudy_conductor { get; set; }
    public bool is_bstudy_reader { get; set; }
    public bool is_speaker { get; set; }
    public bool has_pt_chairman { get; set; }
    public bool is_wt_reader { get; set; }
    public bool is_host { get; set; }
    public bool has_sound { get; set; }
    public bool has_video_asst { get; set; }
    public bool is_zoom_att { get; set; }
    public bool is_entrance_att { get; set; }
    public bool is_auditorium_att { get; set; }
    public bool is_mic_handler { get; set; }
    public bool has_platform { get; set; }
    public bool is_pw_approved { get; set; }

    /// <summary>
    /// Both lists start empty, so a new record can take Add calls without a null check; the public
    /// setters can still replace them with another list or null.
    /// </summary>
    public List<MemberAwayPeriod> away_dates { get; set; } = new List<MemberAwayPeriod>();
    public List<MinistryTimeReport> service_reports { get; set; } = new List<MinistryTimeReport>();

    /// <summary>
    /// Each of these lists is a separate instance from away_dates and service_reports, so adding to
    /// one pair leaves the other pair unchanged.
    /// </summary>
    public List<MemberAwayPeriod> AwayDates { get; set; } = new List<MemberAwayPeriod>();
    public List<MinistryTimeReport> PublisherReports { get; set; } = new List<MinistryTimeReport>();
}
