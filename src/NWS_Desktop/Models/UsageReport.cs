/*
 * Holds one usage snapshot as public fields. It covers the installation GUID, country and
 * hardware, and program language, version, build and status. It also covers congregation identity,
 * sharing and app settings, counts of shared persons and custom templates, import sources, and a
 * long run of flags named after features, reports and schedules. The plain bool fields always hold
 * true or false, while each bool? field can also be null, which stays distinct from false.
 */
using System;

namespace NWS_Desktop.Models
{
    public class UsageReport
    {
        /// <summary>
        /// The GUID is a string rather than System.Guid, so no format is enforced on it.
        /// </summary>
        public string GUID;
        public string Country;
        public string Manufacturer;
        public string Model;
        public string ProgramLanguage;
        public string ProgramVersion;
        /// <summary>
        /// The build is an int while the version is a string, so builds compare numerically and
        /// versions do not.
        /// </summary>
        public int ProgramBuild;
        public string ProgramStatus;
        public string CongregationID;
        public string CongregationLanguage;
        public bool SharingEnabled;
        /// <summary>
        /// This string field shares its name with the SharingRegion enum in the same namespace.
        /// Inside this class the bare name resolves to the field, so the enum must be qualified to
        /// be used here.
        /// </summary>
        public string SharingRegion;
        public bool PSSharingEnabled;
        public bool AppEnabled;
        public bool AllowAppSubmitReport;
        public bool AppShowAllowDataProcessingMessage;
        public bool AppShowPublishers;
        public bool AppShowPublishersContactInformation;
        public bool AppShowFieldServiceHistory;
        public bool AppAllowAwayPeriods;
        public bool AppAllowTerritoryAssignments;
        public bool SendFieldServiceAssignments;
        public bool AppShowCLMTimingOnSchedule;
        public bool AppShowContactDetailsOnCLM;
        public bool PasswordProtected;
        public bool ReceiveBetaUpdates;
        public string Theme;
        /// <summary>
        /// SharedPersons is a plain int that defaults to 0. ConnectedAppPersons is nullable, so a
        /// missing count stays distinct from 0.
        /// </summary>
        public int SharedPersons;
        public int? ConnectedAppPersons;
        public int CustomTemplates;
        public int CustomEmailTemplates;
        /// <summary>
        /// The four import-source flags and ImportedDate are all nullable, so an unset import is
        /// not the same as a false or a zero date.
        /// </summary>
        public bool? ImportedFromKHS;
        public bool? ImportedFromCLMExplorer;
        public bool? ImportedFromTSWin;
        public bool? ImportedFromHourglass;
        public DateTime? ImportedDate;
        /// <summary>
        /// From here on, each nullable flag is named after a feature, report or schedule, and null
        /// means the flag was never set.
        /// </summary>
        public bool? CongregationEvents;
        public bool? CongregationAnnouncements;
        public bool? CongregationDocuments;
        public bool? Groups;
        public bool? MeetingAttendanceRecords;
        public bool? PublicSpeakers;
        public bool? PublisherReports;
        public bool? EmergencyContacts;
        public bool? CLMAssignments;
        public bool? PTLocal;
        public bool? PTAway;
        public bool? FieldServiceMeeting;
        public bool? Duties;
        public bool? Cleaning;
        public bool? GardenCare;
        public bool? COVisitActivity;
        public bool? EmailedReports;
        public bool? WeeklyOverview;
        public bool? CongregationResponsibilities;
        public bool? CongregationSummary;
        public bool? S88MeetingAttendanceRecord;
        public bool? Pioneers;
        public bool? RegularPioneerHours;
        public bool? FieldServiceGroups;
        public bool? OtherGroups;
        public bool? Baptized1Year;
        public bool? LiteratureRequests;
        public bool? CongregationFieldServiceSummary;
        public bool? CongregationFieldServiceTotals;
        public bool? PublishersFieldServiceSummary;
        public bool? PublishersFieldServiceDetailed;
        public bool? JWOrgSummary;
        public bool? GroupFieldServiceReportsCollection;
        public bool? MissingReports;
        public bool? MissingAndZeroHourReportsHistory;
        public bool? NWPAppPersons;
        public bool? LifeAndMinistrySchedule;
        /// <summary>
        /// This is a string sitting among the report flags, so it carries a type name rather than
        /// true, false or null.
        /// </summary>
        public string LifeAndMinistryScheduleType;
        public bool? ChairmanOutline;
        public bool? AssignmentSlips;
        public bool? SchoolWorksheets;
        public bool? CongregationResponsibilitiesByPerson;
        public bool? CLMAssignmentsByPerson;
        public bool? SchoolUsageHistory;
        public bool? NonSchoolUsageHistory;
        public bool? PublicTalkSchedule;
        public bool? PublicTalkAssignments;
        public bool? AwayPublicTalksList;
        public bool? PublicSpeakersList;
        public bool? UpcomingPublicSpeakers;
        public bool? VisitingSpeakerInvitations;
        public bool? PublicTalkHistory;
        public bool? PublicSpeakersExchangeSummary;
        public bool? PublicSpeakersExchangeHistory;
        public bool? DutiesSchedule;
        public bool? CleaningSchedule;
        public bool? GardenCareSchedule;
        public bool? MaintenanceCalendar;
        public bool? MaintenanceScheduleYearly;
        public bool? MaintenanceScheduleMonthly;
        public bool? MaintenanceDutiesByPerson;
        public bool? Persons;
        public bool? PersonContactInformation;
        public bool? PersonDetailedInformation;
        public bool? PersonInformationCheck;
        public bool? PersonsSpiritualSummary;
        public bool? EmergencyContactList;
        public bool? EmergencyContactListCondensed;
        public bool? S10CongregationAnalysisReport;
        public bool? S21PublisherCards;
        public bool? S21PublisherCardsForCO;
        public bool? PersonsNoReport;
        public bool? AssignmentsByPerson;
        public bool? DutiesPersonList;
        public bool? WeekendAssignmentsPersonList;
        /// <summary>
        /// These flags share their names with model classes in this namespace, such as
        /// FieldServiceSchedule and PublicWitnessingSchedule. Inside this class the bare name means
        /// the field.
        /// </summary>
        public bool? FieldServiceSchedule;
        public bool? PublicWitnessingSchedule;
        public bool? TerritoryAssignmentRecords;
        public bool? TerritoriesAssigned;
        public bool? TerritoryCoverage;
        public bool? TerritoryCards;
        public bool? FieldServiceAssignmentsPersonList;
        public bool? CircuitOverseerReport;
        public bool? COVisitSchedule;
        public bool? CODetailsHostShepherdingMeals;
        public bool? COListScheduledFieldMinistry;
    }
}
