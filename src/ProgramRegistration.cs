/*
 * Holds the settings and details of one program installation as public mutable fields: device and
 * OS, program version and build, congregation, sharing and companion-app switches,
 * connected-person counts, flags for earlier data imports, and flags for which data kinds are in
 * use. It has no behaviour of its own, so callers fill and read every field directly.
 */
using System;
using System.Runtime.InteropServices;

public sealed class ProgramRegistration
{
    public ProgramRegistration() { }
    /// <summary>
    /// It is never assigned here, so it stays DateTime.MinValue until a caller sets it.
    /// </summary>
    public DateTime expiryDate;
    public string GUID;
    public string Country;
    public string Manufacturer;
    public string Model;
    /// <summary>
    /// Filled from the running machine's runtime when each instance is created, so a new object
    /// describes the local OS unless a caller overwrites it.
    /// </summary>
    public string OS = RuntimeInformation.OSDescription;
    public string ProgramLanguage;
    public string ProgramVersion;
    public int ProgramBuild;
    public string ProgramStatus;
    public bool LFMRegistration;
    public string CongregationID;
    public string CongregationLanguage;
    public string CountryCode;
    public bool SharingEnabled;
    public string SharingRegion;
    public bool NWSMobileEnabled;
    public bool NWSMobileEnforcePIN;
    public bool PSSharingEnabled;
    public bool AppEnabled;
    public bool AllowAppSubmitReport;
    public bool AppShowAllowDataProcessingMessage;
    public bool AppShowPublishers;
    public bool AppShowPublishersGroupOverseers;
    public bool AppShowPublishersGroupAssistants;
    public bool AppShowPublishersElders;
    public bool AppShowPublishersContactInformation;
    public bool AppShowPublishersEmergencyContactInformation;
    public bool AppAllowViewAndSubmitGroupPublisherReports;
    public bool AppShowTerritories;
    public bool AppShowMyFieldServiceHistory;
    public bool AppAllowAwayPeriods;
    public bool SendFieldServiceAssignments;
    public bool AppShowCLMTimingOnSchedule;
    public bool AppShowContactDetailsOnCLM;
    public bool PasswordProtected;
    /// <summary>
    /// It is a plain int, so it reads 0 when unset, while the counts below are nullable and stay
    /// null.
    /// </summary>
    public int SharedPersons;
    public int? ConnectedAppPersons;
    public int? DevicesCount;
    /// <summary>
    /// These nullable flags keep three states, null, true and false, so "not recorded" can differ
    /// from false.
    /// </summary>
    public bool? ImportedFromKHS;
    public bool? ImportedFromCLMExplorer;
    public bool? ImportedFromTSWin;
    public bool? ImportedFromHourglass;
    public DateTime? ImportedDate;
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

}
