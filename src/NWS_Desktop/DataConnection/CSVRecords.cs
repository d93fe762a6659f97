using System;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// One row of a midweek (CLM) schedule CSV, as read by DataImporterCSV.ImportCLMScheduleFromCSV
    /// (columns date, person, parttype, school, languagegroupid).
    /// </summary>
    public class CLMAssignmentCSV
    {
        public DateTime Date { get; set; }
        public string PersonName { get; set; }
        public string PartType { get; set; }
        public int School { get; set; }
        public int LanguageGroupID { get; set; }
    }

    /// <summary>
    /// One row of a duties CSV, as read by DataImporterCSV.ImportDutiesFromCSV (columns date,
    /// person, type, typename).
    /// </summary>
    public class DutyCSV
    {
        public DateTime Date { get; set; }
        public string PersonName { get; set; }
        public string Type { get; set; }
        public string TypeName { get; set; }
    }

    /// <summary>
    /// One row of a public talk schedule CSV, as read by
    /// DataImporterCSV.ImportPublicTalkScheduleFromCSV.
    /// </summary>
    public class PublicTalkCSV
    {
        public DateTime Date { get; set; }
        public string Congregation { get; set; }
        public string PublicSpeaker { get; set; }
        public int OutlineNumber { get; set; }
        public string OutlineName { get; set; }
        public int Song { get; set; }
        public bool Confirmed { get; set; }
        public bool AvailableForHospitality { get; set; }
        public string Notes { get; set; }
        public int LanguageGroupID { get; set; }
        public string Chairman { get; set; }
        public string WatchtowerReader { get; set; }
        public string CustomWeekendAssignment1 { get; set; }
        public string CustomWeekendAssignment2 { get; set; }
        public string Hospitality { get; set; }
    }
}
