/*
 * Holds one congregation's settings as a JSON-serialised model that takes part in device sync
 * through ISyncableEntity. Timestamp, Deleted, ExpiryDate and DeleteLog carry the sync state, and
 * Delete sets the first three together. Most of the class records who holds each responsibility,
 * by person ID, in a main slot plus two assistant slots. Every member is a plain auto-property, so
 * assigning one raises no change notification from ObservableObject in this class.
 */
using System;
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// The congregation (one record, ID = congregation ID): name, number, language and country, meeting days and times (this year and next), who holds each responsibility (person IDs), the circuit overseer, sharing and mobile app options.
    /// </summary>
    public class Congregation : ObservableObject, ISyncableEntity
    {
        public string ID { get; set; }

        /// <summary>
        /// Include makes Newtonsoft write this value even when it is the default, overriding any
        /// serializer setting that drops defaults, so a Timestamp of 0 still appears in the JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp { get; set; }

        /// <summary>
        /// A false value is still written, so the receiving side gets an explicit false rather than
        /// a missing field.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted { get; set; }

        /// <summary>
        /// A null ExpiryDate is written as an explicit null instead of being left out.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Serialised under the short JSON name "log". It starts as an empty string rather than
        /// null, so it is non-null unless a caller or the deserializer sets it to null.
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get; set; } = string.Empty;

        /// <summary>
        /// Soft delete: the record stays, marked, so that the deletion reaches the other devices,
        /// and is dropped after the deleted-data expiry period.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            // The timestamp comes from the caller, not the clock, so the caller decides which
            // value sync compares against other copies of this record.
            Timestamp = timestamp;
            // The expiry counts from today's local date at midnight. It does not depend on the
            // timestamp argument, so a past timestamp still gets a full expiry period.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// Responsibility holders are int person IDs, so an unassigned slot holds 0 unless
        /// something else sets it. This pattern of main plus Assistant1 and Assistant2 repeats for
        /// each responsibility below.
        /// </summary>
        public int AccountsServantAssistant1PersonID { get; set; }
        public int AccountsServantAssistant2PersonID { get; set; }
        public int AccountsServantPersonID { get; set; }
        public int AttendantsServantAssistant1PersonID { get; set; }
        public int AttendantsServantAssistant2PersonID { get; set; }
        public int AttendantsServantPersonID { get; set; }
        public int AudioVideoSupportCoordinatorAssistant1PersonID { get; set; }
        public int AudioVideoSupportCoordinatorAssistant2PersonID { get; set; }
        public int AudioVideoSupportCoordinatorPersonID { get; set; }
        public int AuxiliaryCounselorAssistant1PersonID { get; set; }
        public int AuxiliaryCounselorAssistant2PersonID { get; set; }
        public int AuxiliaryCounselorPersonID { get; set; }
        public int COBEAssistant1PersonID { get; set; }
        public int COBEAssistant2PersonID { get; set; }
        public int COBEPersonID { get; set; }
        /// <summary>
        /// Email and phone have no initializer and can be null, while the two circuit overseer name
        /// properties start as empty strings.
        /// </summary>
        public string CircuitOverseerEmail { get; set; }
        public string CircuitOverseerName { get; set; } = string.Empty;
        public string CircuitOverseerPhone { get; set; }
        public string CircuitOverseerWifeName { get; set; } = string.Empty;
        public int CleaningCoordinatorAssistant1PersonID { get; set; }
        public int CleaningCoordinatorAssistant2PersonID { get; set; }
        public int CleaningCoordinatorPersonID { get; set; }
        public bool CongregationSharingEnabled { get; set; }
        public string CountryCode { get; set; }
        /// <summary>
        /// These strings are labels for custom person fields and have no initial values, so each is
        /// null until set.
        /// </summary>
        public string CustomPersonInformation1 { get; set; }
        public string CustomPersonSpiritual1 { get; set; }
        public string CustomPersonSpiritual2 { get; set; }
        public string CustomPersonSpiritual3 { get; set; }
        public string CustomPersonSpiritual4 { get; set; }
        public string CustomPersonSpiritual5 { get; set; }
        public string CustomPersonSpiritual6 { get; set; }
        public string CustomPersonSpiritual7 { get; set; }
        public int CustomResponsibility1Assistant1PersonID { get; set; }
        public int CustomResponsibility1Assistant2PersonID { get; set; }
        public int CustomResponsibility1PersonID { get; set; }
        /// <summary>
        /// Each custom responsibility pairs a free-text title with its own main and two assistant
        /// person-ID slots, in the same layout as the fixed responsibilities.
        /// </summary>
        public string CustomResponsibility1Title { get; set; }
        public int CustomResponsibility2Assistant1PersonID { get; set; }
        public int CustomResponsibility2Assistant2PersonID { get; set; }
        public int CustomResponsibility2PersonID { get; set; }
        public string CustomResponsibility2Title { get; set; }
        public int CustomResponsibility3Assistant1PersonID { get; set; }
        public int CustomResponsibility3Assistant2PersonID { get; set; }
        public int CustomResponsibility3PersonID { get; set; }
        public string CustomResponsibility3Title { get; set; }
        public string DialInNumber { get; set; }
        public bool DisablePublisherReportsSharing { get; set; }
        public bool EnableNWSMobile { get; set; }
        public bool EnforceNWSMobilePINLock { get; set; }
        public bool ExportedForCO { get; set; }
        /// <summary>
        /// Null means no import date is recorded. The ImportedFrom flags below are separate
        /// booleans, so more than one can be true at once.
        /// </summary>
        public DateTime? ImportedDate { get; set; }
        public bool ImportedFromCLMExplorer { get; set; }
        public bool ImportedFromDeckhand { get; set; }
        public bool ImportedFromHourglass { get; set; }
        public bool ImportedFromKHS { get; set; }
        public bool ImportedFromTSWin { get; set; }
        public string KingdomHallAddress { get; set; }
        // The territory service's key for this congregation, checked with its ID before an import from the service.
        public string Key { get; set; }
        public bool IsImportingTerritoryAssignmentsFromTerritoryHelperAPI { get; set; }
        // First date (yyyy-M-d) of territory history taken from the territory service; empty for all.
        public string StartTerrReportDate { get; set; } = string.Empty;
        /// <summary>
        /// This is an int with no default other than 0, and nothing in this class restricts its
        /// range.
        /// </summary>
        public int SharingServerRegion { get; set; }
        // The service year starts in September (see HelperMethods' service-year dates).
        [JsonIgnore]
        public int ServiceYearStartMonth => 9;
        /// <summary>
        /// The operating committee has three numbered member slots and no assistant slots, unlike
        /// the other responsibilities.
        /// </summary>
        public int KingdomHallOperatingCommittee1PersonID { get; set; }
        public int KingdomHallOperatingCommittee2PersonID { get; set; }
        public int KingdomHallOperatingCommittee3PersonID { get; set; }
        public int LMMOAssistant1PersonID { get; set; }
        public int LMMOAssistant2PersonID { get; set; }
        public int LMMOPersonID { get; set; }
        public string LanguageCode { get; set; }
        public int LiteratureServantAssistant1PersonID { get; set; }
        public int LiteratureServantAssistant2PersonID { get; set; }
        public int LiteratureServantPersonID { get; set; }
        public int MaintenanceCoordinatorAssistant1PersonID { get; set; }
        public int MaintenanceCoordinatorAssistant2PersonID { get; set; }
        public int MaintenanceCoordinatorPersonID { get; set; }
        public string MeetingAttendanceCustomName { get; set; }
        /// <summary>
        /// The current-year and next-year meeting day and time are independent properties, and
        /// nothing in this class links them to NextYear. An unset DayOfWeek defaults to Sunday, the
        /// enum's value 0.
        /// </summary>
        public DayOfWeek MidweekMeetingDay { get; set; }
        public DayOfWeek MidweekMeetingDayNextYear { get; set; }
        /// <summary>
        /// Meeting times are stored as full DateTime values, and an unset one is DateTime.MinValue.
        /// </summary>
        public DateTime MidweekMeetingTime { get; set; }
        public DateTime MidweekMeetingTimeNextYear { get; set; }
        public string Name { get; set; }
        public int NextYear { get; set; }
        public string Number { get; set; }
        public string OnlineMeetingID { get; set; }
        public string OnlineMeetingLink { get; set; }
        public string OnlineMeetingPassword { get; set; }
        public string OnlineMeetingsSoftware { get; set; }
        public int PublicTalkCoordinatorAssistant1PersonID { get; set; }
        public int PublicTalkCoordinatorAssistant2PersonID { get; set; }
        public int PublicTalkCoordinatorPersonID { get; set; }
        public bool ReceiveBetaVersionUpdates { get; set; }
        public int ReportsServantAssistant1PersonID { get; set; }
        public int ReportsServantAssistant2PersonID { get; set; }
        public int ReportsServantPersonID { get; set; }
        public bool Sample { get; set; }
        public int SecretaryAssistant1PersonID { get; set; }
        public int SecretaryAssistant2PersonID { get; set; }
        public int SecretaryPersonID { get; set; }
        public bool SendToApp { get; set; }
        public int ServiceOverseerAssistant1PersonID { get; set; }
        public int ServiceOverseerAssistant2PersonID { get; set; }
        public int ServiceOverseerPersonID { get; set; }
        public string SharingPasswordHint { get; set; }
        /// <summary>
        /// These record who last changed the sharing password, as a person ID, and when. The date
        /// is nullable, so a congregation whose password was never changed can leave it null.
        /// </summary>
        public int SharingPasswordLastChangedByPersonID { get; set; }
        public DateTime? SharingPasswordLastChangedDate { get; set; }
        /// <summary>
        /// This is a plain int with no default other than 0, and this class does not check its
        /// value.
        /// </summary>
        public int SharingPersonsMustReVerifyPeriod { get; set; }
        public bool ShowMeetingAttendanceCustom { get; set; }
        public bool ShowMeetingAttendanceOnline { get; set; }
        public int TerritoryServantAssistant1PersonID { get; set; }
        public int TerritoryServantAssistant2PersonID { get; set; }
        public int TerritoryServantPersonID { get; set; }
        public int WatchtowerStudyConductorAssistant1PersonID { get; set; }
        public int WatchtowerStudyConductorAssistant2PersonID { get; set; }
        public int WatchtowerStudyConductorPersonID { get; set; }
        /// <summary>
        /// The weekend meeting follows the same current-year and next-year day and time pairing as
        /// the midweek meeting above.
        /// </summary>
        public DayOfWeek WeekendMeetingDay { get; set; }
        public DayOfWeek WeekendMeetingDayNextYear { get; set; }
        public DateTime WeekendMeetingTime { get; set; }
        public DateTime WeekendMeetingTimeNextYear { get; set; }
    }
}
