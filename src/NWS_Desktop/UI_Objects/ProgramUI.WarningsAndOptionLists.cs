/*
 * Supplies the partial ProgramUI class with get-only text values in three groups: currency labels
 * with SPACECHAR in front, warning texts built from Warning, SPACECHAR and a message member, and
 * option lists put together from other string members in scope. No property stores anything. Each
 * getter builds its result when it is read, so it reflects whatever the referenced members hold at
 * that moment. Every list getter creates a new List, so a caller can sort, filter or append to
 * what it receives without affecting later reads. The position of each entry is the position a
 * consumer sees. Several lists repeat, extend or line up with others, so changing the order in one
 * can break the match with another.
 */
using System;
using System.Collections.Generic;
using static NWS_Desktop.Library.MiscFunctions;

namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        /// <summary>
        /// Currency labels run from here through UYUUruguayanPeso. Each is SPACECHAR placed before
        /// the matching currency member, rebuilt on every read. Because the separator comes first,
        /// the result is meant to be appended directly after another text with no extra joining.
        /// </summary>
        public string JMDJamaicanDollar
        {
            get
            {
                // The concatenation happens on every get, so a change to JamaicanDollar is picked
                // up on the next read without refreshing this property.
                return SPACECHAR + JamaicanDollar;
            }
        }
        public string JPYJapaneseYen
        {
            get
            {
                return SPACECHAR + JapaneseYen;
            }
        }
        public string MYRMalaysianRinggit
        {
            get
            {
                return SPACECHAR + MalaysianRinggit;
            }
        }
        public string MXNMexicanPeso
        {
            get
            {
                return SPACECHAR + MexicanPeso;
            }
        }
        public string NOKNorwegianKrone
        {
            get
            {
                return SPACECHAR + NorwegianKrone;
            }
        }
        public string PHPPhilippinePeso
        {
            get
            {
                return SPACECHAR + PhilippinePeso;
            }
        }
        public string QARQatariRiyal
        {
            get
            {
                return SPACECHAR + QatariRiyal;
            }
        }
        public string SGDSingaporeDollar
        {
            get
            {
                return SPACECHAR + SingaporeDollar;
            }
        }
        /// <summary>
        /// The same pattern as the other currencies. The property name begins with a code and the
        /// source member is ZAR-free SouthAfricanRand, so a search for the property name will not
        /// find where its text comes from.
        /// </summary>
        public string ZARSouthAfricanRand
        {
            get
            {
                return SPACECHAR + SouthAfricanRand;
            }
        }
        public string CHFSwissFranc
        {
            get
            {
                return SPACECHAR + SwissFranc;
            }
        }
        public string TZSTanzanianShilling
        {
            get
            {
                return SPACECHAR + TanzanianShilling;
            }
        }
        public string TTDTrinidadTobagoDollar
        {
            get
            {
                return SPACECHAR + TrinidadTobagoDollar;
            }
        }
        public string AEDUnitedArabEmiratesDirham
        {
            get
            {
                return SPACECHAR + UnitedArabEmiratesDirham;
            }
        }
        public string UYUUruguayanPeso
        {
            get
            {
                return SPACECHAR + UruguayanPeso;
            }
        }
        /// <summary>
        /// Warning texts run from here to WarningUrlTooLongToConvertToQRCode. Each one joins three
        /// parts in a fixed order: Warning, then SPACECHAR, then the message member. If Warning or
        /// the message is null, string concatenation treats it as empty, so the result still begins
        /// or ends with SPACECHAR rather than throwing.
        /// </summary>
        public string WarningCircuitOverseerVisitUsualDates
        {
            get
            {
                // The three parts are joined on each read and nothing is cached. Changing Warning
                // or SPACECHAR therefore changes every warning property in this file at once.
                return Warning + SPACECHAR + CircuitOverseerVisitUsualDates;
            }
        }
        public string WarningAffectAllSharedPersons
        {
            get
            {
                return Warning + SPACECHAR + AffectAllSharedPersons;
            }
        }
        public string WarningAffectAllSharedCongregations
        {
            get
            {
                return Warning + SPACECHAR + AffectAllSharedCongregations;
            }
        }
        public string WarningAffectAllAppUsers
        {
            get
            {
                return Warning + SPACECHAR + AffectAllAppUsers;
            }
        }
        public string WarningAppAllUsersDisconnectReconnectRegionMessage
        {
            get
            {
                return Warning + SPACECHAR + AppAllUsersDisconnectReconnectRegionMessage;
            }
        }
        public string WarningAppAllUsersDisconnectReconnectCongregationPINMessage
        {
            get
            {
                return Warning + SPACECHAR + AppAllUsersDisconnectReconnectCongregationPINMessage;
            }
        }
        /// <summary>
        /// The source member keeps the trailing 2 from its own name. Renaming that member means
        /// updating this property by hand.
        /// </summary>
        public string WarningAppCongregationPINReminderMessage2
        {
            get
            {
                return Warning + SPACECHAR + AppCongregationPINReminderMessage2;
            }
        }
        public string WarningAppDataCouldNotBeImportedCheckMessage
        {
            get
            {
                return Warning + SPACECHAR + AppDataCouldNotBeImportedCheckMessage;
            }
        }
        public string WarningAtLeastOnePersonEditAccess
        {
            get
            {
                return Warning + SPACECHAR + AtLeastOnePersonEditAccess;
            }
        }
        public string WarningCannotBeUndone
        {
            get
            {
                return Warning + SPACECHAR + CannotBeUndone;
            }
        }
        public string WarningClearExistingAssigmentsMessage
        {
            get
            {
                return Warning + SPACECHAR + ClearExistingAssigmentsMessage;
            }
        }
        public string WarningCongregationSharingAllUsersSelectRegionMessage
        {
            get
            {
                return Warning + SPACECHAR + CongregationSharingAllUsersSelectRegionMessage;
            }
        }
        /// <summary>
        /// The property name and its source member differ: this reads
        /// CongregationSharingHasProblem1, not a member with the property's own name. Keep that in
        /// mind when renaming or searching.
        /// </summary>
        public string WarningCongregationSharingHasProblem
        {
            get
            {
                return Warning + SPACECHAR + CongregationSharingHasProblem1;
            }
        }
        /// <summary>
        /// The trailing 1 belongs to the source member CongregationSharingHasProblemIgnoreMessage1
        /// and appears in the property name as well.
        /// </summary>
        public string WarningCongregationSharingHasProblemIgnoreMessage1
        {
            get
            {
                return Warning + SPACECHAR + CongregationSharingHasProblemIgnoreMessage1;
            }
        }
        public string WarningCongregationSharingMoreThanThreePersonsCanEditData
        {
            get
            {
                return Warning + SPACECHAR + CongregationSharingMoreThanThreePersonsCanEditData;
            }
        }
        public string WarningDateFirstStartedPreachingBeforeDateImmersed
        {
            get
            {
                return Warning + SPACECHAR + DateFirstStartedPreachingBeforeDateImmersed;
            }
        }
        /// <summary>
        /// Follows the same Warning, SPACECHAR, message order. The message member carries a numeric
        /// suffix that the property name repeats.
        /// </summary>
        public string WarningDeleteAllFromAppMessage1
        {
            get
            {
                return Warning + SPACECHAR + DeleteAllFromAppMessage1;
            }
        }
        public string WarningEmailLooksWrong
        {
            get
            {
                return Warning + SPACECHAR + EmailLooksWrong;
            }
        }
        public string WarningEmailNotSetupMessage
        {
            get
            {
                return Warning + SPACECHAR + EmailNotSetupMessage;
            }
        }
        public string WarningEmailPleaseAddSubjectAndMessage
        {
            get
            {
                return Warning + SPACECHAR + EmailPleaseAddSubjectAndMessage;
            }
        }
        public string WarningEmailNoEmailsToSend
        {
            get
            {
                return Warning + SPACECHAR + EmailNoEmailsToSend;
            }
        }
        public string WarningEmailsAlreadySent
        {
            get
            {
                return Warning + SPACECHAR + EmailsAlreadySent;
            }
        }
        public string WarningFamilyAlreadyHasFamilyHead
        {
            get
            {
                return Warning + SPACECHAR + FamilyAlreadyHasFamilyHead;
            }
        }
        public string WarningGroupAlreadyHasAssistant
        {
            get
            {
                return Warning + SPACECHAR + GroupAlreadyHasAssistant;
            }
        }
        public string WarningGroupAlreadyHasOverseer
        {
            get
            {
                return Warning + SPACECHAR + GroupAlreadyHasOverseer;
            }
        }
        /// <summary>
        /// The text is assembled the same way as every other warning here. The trailing whitespace
        /// on the closing brace has no effect on the result.
        /// </summary>
        public string WarningIndividualLicenseCongregationSharingEnabledMessage
        {
            get
            {
                return Warning + SPACECHAR + IndividualLicenseCongregationSharingEnabledMessage;
            }
        }        
        public string WarningEmergencyContactNotLinked
        {
            get
            {
                return Warning + SPACECHAR + EmergencyContactNotLinked;
            }
        }
        public string WarningMeetingAttendanceValueEmpty
        {
            get
            {
                return Warning + SPACECHAR + MeetingAttendanceValueEmpty;
            }
        }
        /// <summary>
        /// The property says ShouldDoThis, but its text comes from
        /// OnlyCongregationAdministratorsDoThis. The two names do not match word for word.
        /// </summary>
        public string WarningOnlyCongregationAdministratorsShouldDoThis
        {
            get
            {
                return Warning + SPACECHAR + OnlyCongregationAdministratorsDoThis;
            }
        }
        public string WarningOnlyOneCongregationAdministrator
        {
            get
            {
                return Warning + SPACECHAR + OnlyOneCongregationAdministrator;
            }
        }
        public string WarningOverwriteAllSelectedDuties
        {
            get
            {
                return Warning + SPACECHAR + OverwriteAllSelectedDuties;
            }
        }
        public string WarningPersonAlreadyHasAssignmentThisWeekend
        {
            get
            {
                return Warning + SPACECHAR + PersonAlreadyHasAssignmentThisWeekend;
            }
        }
        public string WarningPersonAlreadyPartOfFamily
        {
            get
            {
                return Warning + SPACECHAR + PersonAlreadyPartOfFamily;
            }
        }
        public string WarningPersonHasPartsWhileAway
        {
            get
            {
                return Warning + SPACECHAR + PersonHasPartsWhileAway;
            }
        }
        public string WarningPersonHasFuturePublicTalks
        {
            get
            {
                return Warning + SPACECHAR + PersonHasFuturePublicTalks;
            }
        }
        public string WarningPersonHasCurrentTerritoryAssignments
        {
            get
            {
                return Warning + SPACECHAR + PersonHasCurrentTerritoryAssignments;
            }
        }
        public string WarningPersonSetRemoved
        {
            get
            {
                return Warning + SPACECHAR + PersonSetRemoved;
            }
        }
        public string WarningPasswordProtectMessage
        {
            get
            {
                return Warning + SPACECHAR + PasswordProtectMessage;
            }
        }
        public string WarningPermanentlyDeleteData
        {
            get
            {
                return Warning + SPACECHAR + PermanentlyDeleteData;
            }
        }
        public string WarningPermanentlyRemoveDataFromSharingServer
        {
            get
            {
                return Warning + SPACECHAR + PermanentlyRemoveDataFromSharingServer;
            }
        }
        public string WarningPleaseDoNotForgetPassword
        {
            get
            {
                return Warning + SPACECHAR + PleaseDoNotForgetPassword;
            }
        }
        public string WarningPublicSpeakerSharingEnabledMessage
        {
            get
            {
                return Warning + SPACECHAR + PublicSpeakerSharingEnabledMessage;
            }
        }
        /// <summary>
        /// The source member carries a numeric suffix, PublisherReportsEditAllGroupsMessage1, and
        /// the property name repeats it.
        /// </summary>
        public string WarningPublisherReportsEditAllGroupsMessage1
        {
            get
            {
                return Warning + SPACECHAR + PublisherReportsEditAllGroupsMessage1;
            }
        }
        public string WarningPublisherReportsSharingDisabled
        {
            get
            {
                return Warning + SPACECHAR + PublisherReportsSharingDisabled;
            }
        }
        public string WarningRefreshRequestsMessage
        {
            get
            {
                return Warning + SPACECHAR + RefreshRequestsMessage;
            }
        }
        public string WarningRestoreCongregationOverwriteExisting
        {
            get
            {
                return Warning + SPACECHAR + RestoreCongregationOverwriteExisting;
            }
        }
        public string WarningRestoreDataOverwriteExisting
        {
            get
            {
                return Warning + SPACECHAR + RestoreDataOverwriteExisting;
            }
        }
        public string WarningSharedPersonEditEmailMessage
        {
            get
            {
                return Warning + SPACECHAR + SharedPersonEditEmailMessage;
            }
        }
        /// <summary>
        /// The source member SharingDisablePublisherReportsMessage1 has the same suffix as the
        /// property.
        /// </summary>
        public string WarningSharingDisablePublisherReportsMessage1
        {
            get
            {
                return Warning + SPACECHAR + SharingDisablePublisherReportsMessage1;
            }
        }
        public string WarningAllRequestedSpeakersUnavailableAllRequestedDates
        {
            get
            {
                return Warning + SPACECHAR + AllRequestedSpeakersUnavailableAllRequestedDates;
            }
        }
        /// <summary>
        /// The property name has no suffix, but its text comes from
        /// SubmitOldCongregationFieldServiceReport1.
        /// </summary>
        public string WarningSubmitOldCongregationFieldServiceReport
        {
            get
            {
                return Warning + SPACECHAR + SubmitOldCongregationFieldServiceReport1;
            }
        }
        public string WarningTerritoryAssignmentsHistoryDatesNotValid
        {
            get
            {
                return Warning + SPACECHAR + TerritoryAssignmentsHistoryDatesNotValid;
            }
        }
        /// <summary>
        /// The word Warning appears twice in the property name. The source member
        /// TerritoryCurrentlyAssignedWarning already ends with it, and the getter still puts
        /// Warning in front.
        /// </summary>
        public string WarningTerritoryCurrentlyAssignedWarning
        {
            get
            {
                return Warning + SPACECHAR + TerritoryCurrentlyAssignedWarning;
            }
        }
        public string WarningTerritoryImportPhoneNumbersError
        {
            get
            {
                return Warning + SPACECHAR + TerritoryImportPhoneNumbersError;
            }
        }
        public string WarningThisMayTakeLongTime
        {
            get
            {
                return Warning + SPACECHAR + ThisMayTakeLongTime;
            }
        }
        public string WarningAppUnableToDecryptMessage
        {
            get
            {
                return Warning + SPACECHAR + AppUnableToDecryptMessage;
            }
        }
        /// <summary>
        /// The last warning property. Like the others, it is recomputed on every access and holds
        /// no state.
        /// </summary>
        public string WarningUrlTooLongToConvertToQRCode
        {
            get
            {
                return Warning + SPACECHAR + UrlTooLongToConvertToQRCode;
            }
        }
        /// <summary>
        /// Unlike almost every other list in this file, these three entries are string literals,
        /// not members. They read the same no matter what the other text members hold. Positions
        /// are 0 to 2 in the order shown.
        /// </summary>
        public List<string> ImportDateFormats
        {
            get
            {
                return new List<string> { "dd.mm.yyyy", "dd/mm/yyyy", "dd/mm/yy" };
            }
        }
        public List<string> KHSDataToImportTypes
        {
            // Holds 14 entries. Four of them, at positions 9 to 12, are built by joining Schedule
            // and SPACECHAR with LifeAndMinistryMeeting, PublicTalks, Duties or Cleaning. Those
            // four are new strings on each read; they are not members that can be compared by
            // name.
            get
            {
                return new List<string> { Congregation, CongregationEvents, FieldServiceGroups, CircuitsCongregationsAndSpeakers, MeetingAttendance, Persons, EmergencyContacts, AwayPeriods, PublisherReports,
                    Schedule + SPACECHAR + LifeAndMinistryMeeting, Schedule + SPACECHAR + PublicTalks, Schedule + SPACECHAR + Duties, Schedule + SPACECHAR + Cleaning, Territories };
            }
        }
        /// <summary>
        /// Two options. Own congregation comes first at position 0, another congregation at
        /// position 1.
        /// </summary>
        public List<string> KHSSelectCongregationTypes
        {
            get
            {
                return new List<string>
                {
                    ImportFromOwnKHS,
                    ImportFromAnotherCongregationKHS
                };
            }
        }
        /// <summary>
        /// Holds 39 entries. It uses its own members, such as CongregationInformation,
        /// InformationBoard and Literature, instead of the names in DataTypes, so an entry here
        /// cannot be assumed to equal any DataTypes entry. It ends with EmailTemplates followed by
        /// Tasks, the reverse of their order in DataTypes.
        /// </summary>
        public List<string> DataTypesCanRestore
        {
            get
            {
                return new List<string> { CongregationInformation, NWPAppSettings, ScheduleSettings, TerritorySettings, InformationBoard, CongregationEvents, CongregationFieldServiceReportS1, Families,
                    FieldServiceGroups, OtherGroups, Circuits, CongregationsAndSpeakers, PublicSpeakerRequests, MeetingAttendanceRecords, Literature,
                    Persons,EmergencyContacts, PublisherReports, CLMAssignments, AssignmentsPublicTalks, AssignmentsWeekend, AssignmentsFieldService, FieldServiceSchedules, PublicWitnessing,
                    Duties, CleaningAndGardenCare, Maintenance, CircuitOverseerVisitSchedule, Schedules, Roles,
                    Territories, TerritoryAddresses,TerritoryAssignmentRecords, Campaigns, TerritoryCategories, TerritoryAreas, TerritoryLabels,
                    EmailTemplates, Tasks};
            }
        }
        /// <summary>
        /// Four comparison periods. Each joins a period member to MonthsLOWERCASE with SPACECHAR,
        /// so every entry is built on read and carries that unit text.
        /// </summary>
        public List<string> ComparisonPeriodTypes
        {
            get
            {
                return new List<string> { ThreeMonthsLOWERCASE + SPACECHAR + MonthsLOWERCASE, SixMonthsLOWERCASE + SPACECHAR + MonthsLOWERCASE, Year + SPACECHAR + MonthsLOWERCASE, TwoYearsLOWERCASE + SPACECHAR + MonthsLOWERCASE };
            }
        }
        /// <summary>
        /// Five groups of people, from Elders down to AllPublishers, in the order shown.
        /// </summary>
        public List<string> CalendarAwayPeriodsToShowTypes
        {
            get
            {
                return new List<string> 
                { 
                    Elders, MinisterialServants, AppointedBrothers, AllPioneers, AllPublishers
                };
            }
        }
        /// <summary>
        /// Two board categories, with Announcements at position 0 and DocumentsAndLetters at 1.
        /// </summary>
        public List<string> InformationBoardTypes
        {
            get
            {
                return new List<string>
                {
                    Announcements,
                    DocumentsAndLetters
                };
            }
        }
        /// <summary>
        /// Eight event kinds ending in Other. CircuitAssembly, Convention and CircuitOverseer are
        /// at positions 0 to 2 here, but SpecialWeeks puts them in a different order. Match the two
        /// lists by value, not by position.
        /// </summary>
        public List<string> EventTypes
        {
            get
            {
                return new List<string>
                {
                    CircuitAssembly,
                    Convention,
                    CircuitOverseer,
                    Memorial,
                    MeetingDayChange,
                    NoMeeting,
                    ServiceOverseerVisit,
                    Other
                };
            }
        }
        /// <summary>
        /// Six entries, starting with No at position 0. CircuitOverseer is at position 1 here but
        /// at position 2 in EventTypes, and this list has no MeetingDayChange, ServiceOverseerVisit
        /// or Other.
        /// </summary>
        public List<string> SpecialWeeks
        {
            get
            {
                return new List<string>
                {
                    No,
                    CircuitOverseer,
                    CircuitAssembly,
                    Convention,
                    Memorial,
                    NoMeeting
                };
            }
        }
        /// <summary>
        /// Ten filters. The two that are not a publisher category, Everyone and MissingReport, come
        /// first; the eight publisher and pioneer categories follow from position 2 on.
        /// </summary>
        public List<string> PublisherReportsFilters
        {
            get
            {
                return new List<string>
                {
                    Everyone,
                    MissingReport,
                    Elders,
                    MinisterialServants,
                    Publishers,
                    UnbaptizedPublishers,
                    AuxiliaryPioneers,
                    RegularPioneers,
                    SpecialPioneers,
                    FieldMissionaries
                };
            }
        }
        /// <summary>
        /// Three group kinds. FieldServiceGroups and OtherGroups are the same members that appear
        /// in CleaningGardenGroupAutoAssignTypes, at the same positions 0 and 1.
        /// </summary>
        public List<string> GroupTypes
        {
            get
            {
                return new List<string>
                {
                    FieldServiceGroups,
                    OtherGroups,
                    Families
                };
            }
        }
        /// <summary>
        /// Six household kinds, from Single at position 0 to Widow at position 5.
        /// </summary>
        public List<string> FamilyTypes
        {
            get
            {
                return new List<string>
                {
                    Single,
                    Couple,
                    Family,
                    SingleParentFamily,
                    UnbelievingSpouse,
                    Widow
                };
            }
        }
        /// <summary>
        /// Fourteen entries. LoadSuggestedRole at position 0 is an action entry placed ahead of the
        /// thirteen role names. A role's position is therefore its order among the roles plus one;
        /// for example, Secretary, the second role, sits at position 2.
        /// </summary>
        public List<string> RoleTypes
        {
            get
            {
                return new List<string>
                {
                    LoadSuggestedRole,
                    CoordinatorOfTheBodyOfElders,
                    Secretary,
                    ServiceOverseer,
                    LifeAndMinistryMeetingOverseer,
                    PublicTalkCoordinator,
                    GroupOverseer,
                    AttendantsServant,
                    TerritoryServant,
                    LiteratureServant,
                    KingdomHallServant,
                    AudioVideoSupportCoordinator,
                    Elder,
                    MinisterialServant
                };
            }
        }
        /// <summary>
        /// Two views, with Circuits at position 0 and Locations at position 1.
        /// </summary>
        public List<string> CircuitsLocationsList
        {
            get
            {
                return new List<string>
                {
                    Circuits,
                    Locations
                };
            }
        }
        /// <summary>
        /// Seven categories ending in Other. LiteratureItemsCategoryFilters repeats this exact
        /// sequence after a leading All, so a category at position n here is at position n + 1
        /// there.
        /// </summary>
        public List<string> LiteratureCategories
        {
            get
            {
                return new List<string>
                {
                    AnnualItems,
                    Bibles,
                    Books,
                    BrochuresAndBooklets,
                    Tracts,
                    VideosDVDs,
                    Other
                };
            }
        }
        /// <summary>
        /// Six statuses. The first five also appear, in the same order, in LiteratureRequestFilters
        /// after All. RecurringRequest at position 5 exists only here.
        /// </summary>
        public List<string> LiteratureRequestStatus
        {
            get
            {
                return new List<string>
                {
                    PublisherRequested,
                    JWorgRequested,
                    Received,
                    Delivered,
                    Cancelled,
                    RecurringRequest
                };
            }
        }
        /// <summary>
        /// All followed by the first five literature request statuses. Status position n maps to
        /// filter position n + 1; for example, Received moves from 2 to 3. There is no filter entry
        /// for RecurringRequest.
        /// </summary>
        public List<string> LiteratureRequestFilters
        {
            get
            {
                return new List<string>
                {
                    All,
                    PublisherRequested,
                    JWorgRequested,
                    Received,
                    Delivered,
                    Cancelled
                };
            }
        }
        /// <summary>
        /// All at position 0 followed by all seven LiteratureCategories in order. Filter position
        /// minus one gives the category position, so Bibles is at 2 here and 1 there.
        /// </summary>
        public List<string> LiteratureItemsCategoryFilters
        {
            get
            {
                return new List<string>
                {
                    All,
                    AnnualItems,
                    Bibles,
                    Books,
                    BrochuresAndBooklets,
                    Tracts,
                    VideosDVDs,
                    Other
                };
            }
        }
        /// <summary>
        /// Four attendance modes, with Combined first at position 0, ahead of InPerson, Online and
        /// Custom.
        /// </summary>
        public List<string> MeetingAttendanceTypesWithCombined
        {
            get
            {
                return new List<string> { Combined, InPerson, Online, Custom };
            }
        }
        /// <summary>
        /// Holds 60 entries. The first 44, through Roles, Territories, TerritoryAddresses and
        /// TerritoryApartments, match NewDataTypes position by position. After them come three more
        /// Territories, three more TerritoryAddresses and three more TerritoryApartments, which
        /// pushes TerritoryAssignments to position 53, compared with 44 in NewDataTypes. IndexOf on
        /// a repeated value returns only its first position, for example 41 for Territories.
        /// </summary>
        public List<string> DataTypes
        {
            get
            {
                return new List<string>
                {
                    Congregation,

                    NWPAppSettings,
                    ScheduleSettings,
                    TerritorySettings,

                    CongregationAnnouncements,
                    CongregationDocuments,
                    CongregationEvents,
                    CongregationFieldServiceReports,

                    FieldServiceGroups,
                    OtherGroups,
                    Families,

                    Circuits,
                    PublicSpeakerCongregations,
                    PublicSpeakers,
                    PublicSpeakerRequests,

                    MeetingAttendance,
                    LiteratureRequests,
                    LiteratureItems,

                    Persons,
                    AwayPeriods,
                    EmergencyContacts,
                    PublisherReports,

                    CLMSchedules,
                    CLMAssignments,
                    LocalNeeds,
                    WeekendMeetingSchedules,
                    AssignmentsPublicTalks,
                    AssignmentsWeekend,
                    AssignmentsFieldService,

                    Duties,
                    FieldServiceLocations,
                    FieldServiceMeetings,
                    FieldServiceTemplates,

                    PublicWitnessingLocations,
                    PublicWitnessingReservations,
                    PublicWitnessingTemplates,

                    MaintenanceTaskCategories,
                    MaintenanceTasks,

                    COVisitActivities,

                    Schedules,

                    Roles,

                    Territories,
                    TerritoryAddresses,
                    TerritoryApartments,

                    Territories,
                    Territories,
                    Territories,

                    TerritoryAddresses,
                    TerritoryAddresses,
                    TerritoryAddresses,

                    TerritoryApartments,
                    TerritoryApartments,
                    TerritoryApartments,

                    TerritoryAssignments,

                    Campaigns,
                    TerritoryCategories,
                    TerritoryAreas,
                    TerritoryLabels,

                    Tasks,

                    EmailTemplates
                };
            }
        }
        /// <summary>
        /// Holds 51 entries with no repeats. It is the same sequence as DataTypes without the nine
        /// repeated territory entries, so from TerritoryAssignments onward every position is 9
        /// lower than in DataTypes. For example, EmailTemplates is at 50 here and 59 there.
        /// </summary>
        public List<string> NewDataTypes
        {
            get
            {
                return new List<string>
                {
                    Congregation,
                    NWPAppSettings,
                    ScheduleSettings,
                    TerritorySettings,
                    CongregationAnnouncements,
                    CongregationDocuments,
                    CongregationEvents,
                    CongregationFieldServiceReports,
                    FieldServiceGroups,
                    OtherGroups,
                    Families,
                    Circuits,
                    PublicSpeakerCongregations,
                    PublicSpeakers,
                    PublicSpeakerRequests,
                    MeetingAttendance,
                    LiteratureRequests,
                    LiteratureItems,
                    Persons,
                    AwayPeriods,
                    EmergencyContacts,
                    PublisherReports,
                    CLMSchedules,
                    CLMAssignments,
                    LocalNeeds,
                    WeekendMeetingSchedules,
                    AssignmentsPublicTalks,
                    AssignmentsWeekend,
                    AssignmentsFieldService,
                    Duties,
                    FieldServiceLocations,
                    FieldServiceMeetings,
                    FieldServiceTemplates,
                    PublicWitnessingLocations,
                    PublicWitnessingReservations,
                    PublicWitnessingTemplates,
                    MaintenanceTaskCategories,
                    MaintenanceTasks,
                    COVisitActivities,
                    Schedules,

                    Roles,

                    Territories,
                    TerritoryAddresses,
                    TerritoryApartments,

                    TerritoryAssignments,

                    Campaigns,
                    TerritoryCategories,
                    TerritoryAreas,
                    TerritoryLabels,

                    Tasks,

                    EmailTemplates
                };
            }
        }
        /// <summary>
        /// Holds 34 entries. Every one also appears in NewDataTypes, in the same relative order.
        /// Among those left out are CongregationFieldServiceReports, Circuits,
        /// PublicSpeakerRequests, MeetingAttendance, the literature types, AssignmentsPublicTalks,
        /// the template and maintenance types, Schedules, Roles, TerritoryAddresses,
        /// TerritoryApartments, Tasks and EmailTemplates. Because of these gaps, positions here do
        /// not line up with NewDataTypes; for example, Persons is at 14 here and 18 there.
        /// </summary>
        public List<string> AppDataTypes
        {
            get
            {
                return new List<string>
                {
                    Congregation,

                    NWPAppSettings,
                    ScheduleSettings,
                    TerritorySettings,

                    CongregationAnnouncements,
                    CongregationDocuments,
                    CongregationEvents,

                    FieldServiceGroups,
                    OtherGroups,
                    Families,
                    
                    PublicSpeakerCongregations,
                    PublicSpeakers,

                    Persons,
                    AwayPeriods,
                    EmergencyContacts,
                    PublisherReports,
                    
                    CLMSchedules,
                    CLMAssignments,
                    LocalNeeds,
                    WeekendMeetingSchedules,
                    AssignmentsWeekend,
                    AssignmentsFieldService,

                    Duties,
                    FieldServiceLocations,
                    FieldServiceMeetings,

                    PublicWitnessingLocations,
                    PublicWitnessingReservations,
                    
                    COVisitActivities,
                    
                    Territories,
                    
                    TerritoryAssignments,

                    Campaigns,
                    TerritoryCategories,
                    TerritoryAreas,
                    TerritoryLabels
                };
            }
        }
        /// <summary>
        /// Three actions in the order Change, Deleted, DataRemotelyDeleted, at positions 0 to 2.
        /// </summary>
        public List<string> SharedDataActions
        {
            get
            {
                return new List<string> { Change, Deleted, DataRemotelyDeleted };
            }
        }
        /// <summary>
        /// Two choices. The "not in European Union" text is at position 0 and the "in European
        /// Union" text at position 1.
        /// </summary>
        public List<string> CongregationInEuropeanUnionTypes
        {
            get
            {
                return new List<string> { CongregationSharingCongregationNotInEuropeanUnionUKorSimilar, CongregationSharingCongregationInEuropeanUnionUKorSimilar };
            }
        }
        /// <summary>
        /// Two transaction kinds, with AddUpdate at position 0 and Delete at position 1.
        /// </summary>
        public List<string> TransactionTypes
        {
            get
            {
                return new List<string> { AddUpdate, Delete };
            }
        }
        /// <summary>
        /// Holds 13 entries. Never comes first. Each of the other twelve joins a period member with
        /// SPACECHAR and a unit member: the SevenDays entry uses Month, and all the rest use
        /// Months. Apart from Never, every entry is built when the list is read.
        /// </summary>
        public List<string> CongregationSharingReVerifyPeriods
        {
            get
            {
                return new List<string>
                {
                    Never,
                    SevenDays + SPACECHAR + Month,
                    TwoWeeks + SPACECHAR + Months,
                    ThreeMonthsLOWERCASE + SPACECHAR + Months,
                    ThirtyDays + SPACECHAR + Months,
                    FourWeeks + SPACECHAR + Months,
                    SixMonthsLOWERCASE + SPACECHAR + Months,
                    NinetyDays + SPACECHAR + Months,
                    OneHundredAndEightyDays + SPACECHAR + Months,
                    ThreeHundredAndSixtyFiveDays + SPACECHAR + Months,
                    SevenHundredAndThirtyDays + SPACECHAR + Months,
                    TwoYearsLOWERCASE + SPACECHAR + Months,
                    Year + SPACECHAR + Months
                };
            }
        }
        /// <summary>
        /// Five sharing statuses, with Create last at position 4, after the request and approval
        /// states.
        /// </summary>
        public List<string> CircuitSharedCongregationStatuses
        {
            get
            {
                return new List<string> { NotRequested, Requested, Approved, NotApproved, Create };
            }
        }
        /// <summary>
        /// Holds 8 entries. Three are composites built on read: Replied joined to ApprovedRequests,
        /// Replied joined to NoApprovedSpeakers, and Confirmed joined to Updated. Plain Confirmed
        /// at position 5 and Confirmed + SPACECHAR + Updated at position 6 share a prefix, so a
        /// StartsWith test on Confirmed matches both.
        /// </summary>
        public List<string> PublicSpeakerRequestStatuses
        {
            get
            {
                return new List<string> { NotRequested, RequestSent, EditedRequest,
                    Replied + SPACECHAR + ApprovedRequests, Replied + SPACECHAR + NoApprovedSpeakers,
                    Confirmed, Confirmed + SPACECHAR + Updated, Cancelled };
            }
        }
        /// <summary>
        /// Five entries. The four abbreviations come first and No is at position 4.
        /// </summary>
        public List<string> PersonPrivileges
        {
            get
            {
                return new List<string> { PublisherAbbreviation, MinisterialServantAbbreviation, ElderAbbreviation, UnbaptizedPublisherAbbreviation, No };
            }
        }
        /// <summary>
        /// Two frequency units, with Weeks at position 0 and CalendarMonths at position 1.
        /// </summary>
        public List<string> AwayFrequencyTypes
        {
            get
            {
                return new List<string> { Weeks, CalendarMonths };
            }
        }
        /// <summary>
        /// Three school scopes: AllSchools, MainOnly, then AuxiliaryAbbreviationOnly.
        /// </summary>
        public List<string> SchoolTypes
        {
            get
            {
                return new List<string> { AllSchools, MainOnly, AuxiliaryAbbreviationOnly };
            }
        }
        /// <summary>
        /// Three meeting scopes. AllMeetings is first, ahead of the two single meetings.
        /// </summary>
        public List<string> DutyAvailableMeetings
        {
            get
            {
                return new List<string>
                {
                    AllMeetings,
                    MidweekMeeting,
                    WeekendMeeting
                };
            }
        }

        /// <summary>
        /// Holds 21 entries. Seven of them are built on read by joining a member, SPACECHAR and a
        /// literal number tag in parentheses: four for ApplyYourselfToTheFieldMinistryShort, four
        /// for AssistantCLM and three for LivingAsChristiansShort. The third
        /// LivingAsChristiansShort entry is at position 20, after Unknown at 19, not next to the
        /// other two at 15 and 16. Adding an entry anywhere but the end shifts every later
        /// position.
        /// </summary>
        public List<string> PartTypes
        {
            get
            {
                return new List<string> {
                    Chairman,
                    OpeningPrayer,
                    ClosingPrayer,
                    TreasuresFromGodsWordShort,
                    SpiritualGems,
                    AuxiliaryCounselor,
                    BibleReading,
                    ApplyYourselfToTheFieldMinistryShort + SPACECHAR + "($1)",
                    ApplyYourselfToTheFieldMinistryShort + SPACECHAR + "($2)",
                    ApplyYourselfToTheFieldMinistryShort + SPACECHAR + "($3)",
                    ApplyYourselfToTheFieldMinistryShort + SPACECHAR + "($4)",
                    AssistantCLM + SPACECHAR + "($1)",
                    AssistantCLM + SPACECHAR + "($2)",
                    AssistantCLM + SPACECHAR + "($3)",
                    AssistantCLM + SPACECHAR + "($4)",
                    LivingAsChristiansShort + SPACECHAR + "($1)",
                    LivingAsChristiansShort + SPACECHAR + "($2)",
                    CongregationBibleStudyAbbreviation,
                    Reader,
                    Unknown,
                    LivingAsChristiansShort + SPACECHAR + "($3)"
                };
            }
        }
        /// <summary>
        /// Holds ten key/value pairs. The key is an explicit number, not the list position, and the
        /// keys are not in position order: 13 comes before 11 and 12, and 1 to 4 are not used. The
        /// entry at position 7 has key 13. Look up entries by Key, never by position. Two of the
        /// texts are built on read by joining two members with SPACECHAR.
        /// </summary>
        public List<KeyValuePair<int, string>> ApplyPartTypeOptions
        {
            get
            {
                return new List<KeyValuePair<int, string>>{                         
                    new KeyValuePair <int, string>(0, None),
                    new KeyValuePair <int, string>(5, Video),
                    new KeyValuePair <int, string>(6, Talk),
                    new KeyValuePair <int, string>(7, Discussion),
                    new KeyValuePair <int, string>(8, StartingAConversation),
                    new KeyValuePair <int, string>(9, FollowingUp),
                    new KeyValuePair <int, string>(10, MakingDisciples),
                    new KeyValuePair <int, string>(13, MakingDisciples + SPACECHAR + ChairmanTalk),
                    new KeyValuePair <int, string>(11, ExplainingYourBeliefs + SPACECHAR + Talk),
                    new KeyValuePair <int, string>(12, ExplainingYourBeliefs + SPACECHAR + Demo),
                };
            }
        }
        /// <summary>
        /// Holds 10 entries, with NA at position 0. Talk appears twice, at positions 4 and 5, so
        /// IndexOf(Talk) returns 4 and value-to-position lookups cannot tell the two apart.
        /// </summary>
        public List<string> SchoolPartTypes
        {
            get
            {
                return new List<string>
                {
                    NA,
                    BibleReading,
                    InitialCall,
                    BibleStudy,
                    Talk,
                    Talk,
                    Video,
                    Assistant,
                    AuxiliaryCounselor,
                    Discussion
                };
            }
        }
        /// <summary>
        /// Three halls. This list runs in parallel with SchoolHallTypesAbbreviated: the same
        /// position holds the full name here and the short name there.
        /// </summary>
        public List<string> SchoolHallTypes
        {
            get
            {
                return new List<string> { MainHall, AuxiliaryClassroom1, AuxiliaryClassroom2 };
            }
        }
        /// <summary>
        /// Short names for the entries in SchoolHallTypes at the same positions 0 to 2. Keep the
        /// two lists the same length and in the same order.
        /// </summary>
        public List<string> SchoolHallTypesAbbreviated
        {
            get
            {
                return new List<string>
                {
                    Main,
                    Auxiliary1Short,
                    Auxiliary2Short
                };
            }
        }
        /// <summary>
        /// Three choices. None is last at position 2, after LivingPart and LocalNeeds.
        /// </summary>
        public List<string> LivingPartTypes
        {
            get
            {
                return new List<string> { LivingPart, LocalNeeds, None };
            }
        }
        /// <summary>
        /// Three speaker origins in the order local, neighbor, other.
        /// </summary>
        public List<string> PublicSpeakerTypes
        {
            get
            {
                return new List<string> { LocalPublicSpeaker, NeighborPublicSpeaker, OtherPublicSpeaker };
            }
        }
        /// <summary>
        /// Six filters. All is first, then the selected-speaker filter, then four LastGiven filters
        /// running from 1 to 4 years at positions 2 to 5.
        /// </summary>
        public List<string> PublicTalkOutlineFilters
        {
            get
            {
                return new List<string> { All, SelectedSpeakerCanGive, LastGiven1Years, LastGiven2Years, LastGiven3Years, LastGiven4Years };
            }
        }
        /// <summary>
        /// Seven entries reusing the period members from the re-verify list, with None at position
        /// 0 instead of Never. Unlike that list, no unit member is appended, so entries here are
        /// not equal to their counterparts there.
        /// </summary>
        public List<string> MaximumAwaySpeakersPerWeekList
        {
            get
            {
                return new List<string>
                {
                    None,
                    SevenDays,
                    TwoWeeks,
                    ThreeMonthsLOWERCASE,
                    ThirtyDays,
                    FourWeeks,
                    SixMonthsLOWERCASE
                };
            }
        }
        /// <summary>
        /// Four target kinds. FreeText is last at position 3, after a single person and the two
        /// group kinds.
        /// </summary>
        public List<string> WeekendAssignmentAssignToTypes
        {
            get
            {
                return new List<string> { Person, FieldServiceGroups, OtherGroups, FreeText };
            }
        }
        /// <summary>
        /// Three hospitality states: Unconfirmed, then Confirmed, then NotAvailable.
        /// </summary>
        public List<string> HospitalityStatusTypes
        {
            get
            {
                return new List<string> { Unconfirmed, Confirmed, NotAvailable };
            }
        }
        /// <summary>
        /// Two halves of the day, with AM at position 0 and PM at position 1.
        /// </summary>
        public List<string> TimeCategories
        {
            get
            {
                return new List<string> { AM, PM };
            }
        }
        /// <summary>
        /// Three filters, with All first, then Cart, then Location.
        /// </summary>
        public List<string> PublicWitnessingLocationFilters
        {
            get
            {
                return new List<string> { All, Cart, Location };
            }
        }
        /// <summary>
        /// Two duty periods, by week at position 0 and by meeting at position 1.
        /// </summary>
        public List<string> DutyAssignByPeriods
        {
            get
            {
                return new List<string> { AssignByWeek, AssignByMeeting };
            }
        }
        /// <summary>
        /// Five target kinds. The first three, Person, FieldServiceGroup and OtherGroup, are the
        /// whole of GardenCareAutoAssignToTypes, in the same order.
        /// </summary>
        public List<string> DutiesAssignToTypes
        {
            get
            {
                return new List<string> { Person, FieldServiceGroup, OtherGroup, NeighborCongregation, MyCongregation };
            }
        }
        /// <summary>
        /// Uses the plural group members, the same ones as GroupTypes at positions 0 and 1, not the
        /// singular ones in DutiesAssignToTypes.
        /// </summary>
        public List<string> CleaningGardenGroupAutoAssignTypes
        {
            get
            {
                return new List<string> { FieldServiceGroups, OtherGroups };
            }
        }
        /// <summary>
        /// Shares AssignByWeek at position 0 with DutyAssignByPeriods; position 1 is AssignByMonth
        /// here and AssignByMeeting there.
        /// </summary>
        public List<string> GardenCareAssignByPeriods
        {
            get
            {
                return new List<string> { AssignByWeek, AssignByMonth };
            }
        }
        /// <summary>
        /// Three entries that equal positions 0 to 2 of DutiesAssignToTypes, without the two
        /// congregation targets.
        /// </summary>
        public List<string> GardenCareAutoAssignToTypes
        {
            get
            {
                return new List<string> { Person, FieldServiceGroup, OtherGroup };
            }
        }
        /// <summary>
        /// Five parts of the day in time order, from Morning to Evening.
        /// </summary>
        public List<string> COVisitTimeCategories
        {
            get
            {
                return new List<string> { Morning, Lunch, Afternoon, Dinner, Evening };
            }
        }
        /// <summary>
        /// Six activity kinds. Other and None are the last two entries, at positions 4 and 5.
        /// </summary>
        public List<string> COVisitActivitiesList
        {
            get
            {
                return new List<string> { FieldService, Shepherding, Meeting, Meal, Other, None };
            }
        }
        /// <summary>
        /// Four meeting kinds for a circuit overseer visit.
        /// </summary>
        public List<string> COVisitMeetingTypes
        {
            get
            {
                return new List<string> { LifeAndMinistryMeeting, WeekendMeeting, PioneerMeeting, EldersAndMSMeeting };
            }
        }
        /// <summary>
        /// Four date modes in the order shown. Recurring is last at position 3; ScheduleFrequency
        /// and MonthlyWeekOccurrence hold further recurrence options.
        /// </summary>
        public List<string> ScheduleDateMode
        {
            get
            {
                return new List<string> { SelectedDates, DateRange, WeekRange, Recurring };
            }
        }
        /// <summary>
        /// Two frequencies, with Weekly at position 0 and Monthly at position 1.
        /// </summary>
        public List<string> ScheduleFrequency
        {
            get
            {
                return new List<string> { Weekly, Monthly };
            }
        }
        /// <summary>
        /// Five occurrence choices. Last follows Fourth at position 4, so there is no Fifth.
        /// </summary>
        public List<string> MonthlyWeekOccurrence
        {
            get
            {
                return new List<string> { First, Second, Third, Fourth, Last };
            }
        }
        /// <summary>
        /// All at position 0 followed by the four TerritoryTypes in order, so a type's position
        /// here is its TerritoryTypes position plus one.
        /// </summary>
        public List<string> TerritoryTypesWithAll
        {
            get
            {
                return new List<string> { All, InPerson, LetterWriting, Phone, Business };
            }
        }
        /// <summary>
        /// Four territory kinds without All. TerritoryTypesWithAll is this list with All in front.
        /// </summary>
        public List<string> TerritoryTypes
        {
            get
            {
                return new List<string> { InPerson, LetterWriting, Phone, Business };
            }
        }
        /// <summary>
        /// Holds 16 filters. The first five select by type, area, person or group. The next seven
        /// cover work and completion state, and the last four cover campaign membership. The
        /// indentation inside the initializer does not affect the result, which is a flat list.
        /// </summary>
        public List<string> TerritoryFilterTypes
        {
            get
            {
                return new List<string> { AllTerritories, SelectedType, SelectedArea, SelectedPerson, SelectedGroup,
                    CurrentlyBeingWorked, AvailableToSelfAssign, TerritoriesOverdue, NotWorkedLast6Months, NotWorkedLast12Months,
                        NotCompletedLast6Months, NotCompletedLast12Months,
                    ActiveCampaign, NotInActiveCampaign, AnyCampaign, NoCampaign
                };
            }
        }
        /// <summary>
        /// Three assignment targets: Publisher, FieldServiceGroup and NeighborCongregation.
        /// </summary>
        public List<string> TerritoryAssignToTypes
        {
            get
            {
                return new List<string> { Publisher, FieldServiceGroup, NeighborCongregation };
            }
        }
        /// <summary>
        /// Four scopes, with Congregation first and Family last at position 3.
        /// </summary>
        public List<string> TerritoryNWPAppShowToOptions
        {
            get
            {
                return new List<string> { Congregation, FieldServiceGroup, Publisher, Family };
            }
        }
    }
}
