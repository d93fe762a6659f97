/*
 * Declares the enumerations that the desktop program's views, sharing, territory, schedule,
 * printing and email code pass around, and makes them usable project-wide through global using
 * directives, including alias names for eight of them. Most are plain zero-based sequences, so the
 * first member is what an unset field or default(T) holds. A few set explicit numbers with gaps,
 * and several give one value more than one name; such names are the same constant, so comparisons,
 * switches and Enum.Parse treat them as one value. Where an enum follows the index order of a list
 * elsewhere, casting that index picks the member, so reordering members changes the result.
 */
global using Enums = NWS_Desktop.UI_Objects.Enums;
// The sharing code names DataTypes SharedDataTypes, and the report window names ReportTypes ReportType.
global using SharedDataTypes = NWS_Desktop.UI_Objects.Enums.DataTypes;
global using ReportType = NWS_Desktop.UI_Objects.Enums.ReportTypes;
// and the territory code names AddressVisitStatuses TerritoryAddressStatusTypes.
global using TerritoryAddressStatusTypes = NWS_Desktop.UI_Objects.Enums.AddressVisitStatuses;
// The field service schedule names DayPart TimeCategories.
global using TimeCategories = NWS_Desktop.UI_Objects.Enums.DayPart;
// Some printers name ApplyPartTypes ApplyTypes or ApplySelectionTypes.
global using ApplyTypes = NWS_Desktop.UI_Objects.Enums.ApplyPartTypes;
global using ApplySelectionTypes = NWS_Desktop.UI_Objects.Enums.ApplyPartTypes;
global using CongregationEventTypes = NWS_Desktop.UI_Objects.Enums.EventTypes;
global using MapPaperOrientation = NWS_Desktop.UI_Objects.Enums.PaperOrientationType;
global using Genders = NWS_Desktop.UI_Objects.Enums.Gender;

namespace NWS_Desktop.UI_Objects.Enums
{
        /// <summary>
        /// Three members numbered 0 to 2, so a value never assigned reads as Authentication.
        /// </summary>
        public enum PersonInfoCategory
        {
            Authentication,
            BasicInformation,
            ContactInformation
        }

        /// <summary>
        /// Sixteen kinds numbered 0 to 15 in declaration order, from PublisherReport at 0 to
        /// RequestAuxiliaryPioneer at 15; inserting a member anywhere but the end renumbers every
        /// member after it.
        /// </summary>
        public enum DataChangeTypes
        {
            PublisherReport,
            PersonInformation,
            EmergencyContact,
            AwayPeriod,
            RequestLiterature,
            RequestHospitality,
            RequestTerritory,
            MidweekMeetingAttendance,
            WeekendMeetingAttendance,
            PublicWitnessingReservation,
            TerritoryAssignment,
            TerritoryWorkingNotes,
            TerritoryAddressStatus,
            TerritoryNewAddress,
            MaintenanceTaskCompleted,
            RequestAuxiliaryPioneer
        }

        /// <summary>
        /// Unconfirmed is 0, so a status that was never set counts as unconfirmed; Confirmed is 1
        /// and NotAvailable is 2.
        /// </summary>
        public enum ConfirmationStatuses
        {
            Unconfirmed,
            Confirmed,
            NotAvailable
        }

        /// <summary>
        /// Everything is 0 and is therefore the scope an unset value holds; Persons is 1 and
        /// Territories is 2.
        /// </summary>
        public enum DataScopes
        {
            Everything,
            Persons,
            Territories
        }

        /// <summary>
        /// ExactMatch is 0 and is the default mode; AnyDuty is 1.
        /// </summary>
        public enum DutyMatchModes
        {
            ExactMatch,
            AnyDuty
        }

        public enum ScheduleGroupings
        {
            Week,
            Meeting
        }

        /// <summary>
        /// Eight statuses numbered 0 to 7, with Custom1, Custom2 and Custom3 at 5, 6 and 7.
        /// TerritoryAddressStatusTypes is an alias for this same type, so values pass between the
        /// two names with no cast. An unset status reads as Available.
        /// </summary>
        public enum AddressVisitStatuses
        {
            Available,
            Home,
            NotHome,
            DoNotCall,
            NewFromPublisher,
            Custom1,
            Custom2,
            Custom3
        }

        /// <summary>
        /// MidweekMeetingAttendance through PublicWitnessingReservations take 0 to 12, and None
        /// comes last as 13. As a result, default(AppDataToReceiveTypes) is
        /// MidweekMeetingAttendance rather than None, and a variable only holds None once it is
        /// assigned explicitly.
        /// </summary>
        public enum AppDataToReceiveTypes
        {
            MidweekMeetingAttendance,
            WeekendMeetingAttendance,
            CompletedTerritory,
            NewAddress,
            TerritoryAddressNote,
            PublisherReport,
            PersonInformation,
            EmergencyContacts,
            AwayPeriods,
            TerritoryRequest,
            LiteratureRequest,
            HospitalityRequest,
            PublicWitnessingReservations,
            None,
        }

        /// <summary>
        /// Twelve groups numbered 0 to 11, from CongregationSettings to Territories.
        /// </summary>
        public enum AppLogDataGroups
        {
            CongregationSettings,
            InformationBoard,
            CongregationEvents,
            Groups,
            Persons,
            PublisherReports,
            MeetingAttendanceRecord,
            MidweekMeeting,
            WeekendMeeting,
            FieldService,
            Duties,
            Territories
        }

        /// <summary>
        /// Connection states numbered 0 to 6: NotConnected is the default, CodeIncorrect is 3,
        /// AppServerNull 4, Error 5, and Connected is the highest value.
        /// </summary>
        public enum AppStatus
        {
            NotConnected,
            Connecting,
            NoData,
            CodeIncorrect,
            AppServerNull,
            Error,
            Connected
        }

        /// <summary>
        /// None is 0 and the next member is set to 5, so values 1 to 4 have no name. The rest count
        /// up from there: Talk 6, Discussion 7, StartingAConversation 8, FollowingUp 9,
        /// MakingDisciples 10, the two ExplainingYourBeliefs parts 11 and 12, and
        /// MakingDisciplesChairmanTalk 13. ApplyTypes and ApplySelectionTypes are aliases for this
        /// type.
        /// </summary>
        public enum ApplyPartTypes
        {
            None,
            Video = 5,
            Talk,
            Discussion,
            StartingAConversation,
            FollowingUp,
            MakingDisciples,
            ExplainingYourBeliefsTalk,
            ExplainingYourBeliefsDemo,
            MakingDisciplesChairmanTalk,
            /// <summary>
            /// NONE, NoPart and N_A are further names for 0. Enum.Parse accepts any of the four.
            /// ToString on 0 may return any one of them, because .NET does not specify which name
            /// it returns for a shared value.
            /// </summary>
            NONE = None,
            NoPart = None,
            N_A = None
        }

        /// <summary>
        /// Seven kinds numbered 0 to 6, from Person to FreeText.
        /// </summary>
        public enum AssignToTypes
        {
            Person,
            FieldServiceGroup,
            OtherGroup,
            NeighborCongregation,
            MyCongregation,
            Family,
            FreeText,
            /// <summary>
            /// Publisher equals Person (0) and Group equals FieldServiceGroup (1), so they add no
            /// new values. A switch cannot list a name and its alias as separate case labels,
            /// because they are the same constant.
            /// </summary>
            Publisher = Person,
            Group = FieldServiceGroup
        }

        /// <summary>
        /// Ten assignment kinds numbered 0 to 9. PublicTalk is another name for LocalPublicTalk
        /// (0), so it is also the default.
        /// </summary>
        public enum AssignmentTypes
        {
            LocalPublicTalk,
            AwayPublicTalk,
            Chairman,
            WatchtowerReader,
            CustomWeekend1,
            CustomWeekend2,
            FieldServiceConductor,
            CustomFieldService,
            Hospitality,
            PublicWitnessing,
            PublicTalk = LocalPublicTalk
        }

        /// <summary>
        /// Weeks is 0, CalendarMonths 1 and AtMost 2. EveryMonth is another name for
        /// CalendarMonths, so it is 1.
        /// </summary>
        public enum AwayFrequencyTypes
        {
            Weeks,
            CalendarMonths,
            AtMost,
            EveryMonth = CalendarMonths
        }

        /// <summary>
        /// Six activity kinds numbered 0 to 5, with NoArrangements last at 5 and FieldService as
        /// the default.
        /// </summary>
        public enum COVisitActivityTypes
        {
            FieldService,
            Shepherding,
            Meeting,
            Meal,
            Other,
            NoArrangements
        }

        /// <summary>
        /// Four meeting kinds numbered 0 to 3; LifeAndMinistryMeeting is the default.
        /// </summary>
        public enum COVisitMeetingTypes
        {
            LifeAndMinistryMeeting,
            WeekendMeeting,
            Pioneer,
            EldersAndServants
        }

        /// <summary>
        /// Five time slots numbered 0 to 4 in the order the day runs, from Morning to Evening, so
        /// comparing values orders them through the day.
        /// </summary>
        public enum COVisitTimeCategories
        {
            Morning,
            Lunch,
            Afternoon,
            EveningMeal,
            Evening
        }

        /// <summary>
        /// Five statuses numbered 0 to 4. NotRequested is the default and Create comes last at 4.
        /// </summary>
        public enum CircuitSharedCongregationStatuses
        {
            NotRequested,
            Requested,
            Approved,
            NotApproved,
            Create
        }

        /// <summary>
        /// Only two distinct values exist: Guest is 0 and Primary is 1. Shared is another name for
        /// Guest, so an unset value and Shared are the same 0.
        /// </summary>
        public enum CircuitSharedTypes
        {
            Guest,
            Primary,
            Shared = Guest
        }

        /// <summary>
        /// Overview is 0 and is the default view; Calendar is 1.
        /// </summary>
        public enum CongregationViews
        {
            Overview, Calendar
        }

        /// <summary>
        /// User is 0 and Memorial is 1.
        /// </summary>
        public enum CustomScheduleTypes
        {
            User,
            Memorial
        }

        /// <summary>
        /// Sixty kinds numbered 0 to 59, from Congregation at 0 to EmailTemplate at 59; for example
        /// Person is 18 and Territory is 41. SharedDataTypes is an alias for this type, so
        /// inserting a member shifts the numbers the alias gives as well.
        /// </summary>
        public enum DataTypes
        {
            Congregation,
            CongregationApp,
            CongregationSchedule,
            CongregationTerritory,
            CongregationAnnouncement,
            CongregationDocument,
            CongregationEvent,
            CongregationFieldServiceReport,
            FieldServiceGroup,
            OtherGroup,
            Family,
            Circuit,
            PublicSpeakerCongregation,
            PublicSpeaker,
            PublicSpeakerRequest,
            MeetingAttendanceRecord,
            LiteratureRequest,
            LiteratureItem,
            Person,
            AwayPeriod,
            EmergencyContact,
            PublisherReport,
            CLMSchedule,
            CLMAssignment,
            LocalNeed,
            WeekendMeetingSchedule,
            AssignmentPublicTalk,
            AssignmentWeekend,
            AssignmentFieldService,
            Duty,
            FieldServiceLocation,
            FieldServiceMeeting,
            FieldServiceTemplate,
            PublicWitnessingLocation,
            PublicWitnessingReservation,
            PublicWitnessingTemplate,
            MaintenanceTaskCategory,
            MaintenanceTask,
            COVisitActivity,
            Schedule,
            Role,
            Territory,
            TerritoryAddress,
            TerritoryAddressApartment,
            /// <summary>
            /// The numbered variants are separate values rather than offsets of the base kinds:
            /// Territory1 to Territory3 are 44 to 46, TerritoryAddress1 to 3 are 47 to 49, and
            /// TerritoryAddressApartment1 to 3 are 50 to 52, while Territory, TerritoryAddress and
            /// TerritoryAddressApartment are 41, 42 and 43.
            /// </summary>
            Territory1,
            Territory2,
            Territory3,
            TerritoryAddress1,
            TerritoryAddress2,
            TerritoryAddress3,
            TerritoryAddressApartment1,
            TerritoryAddressApartment2,
            TerritoryAddressApartment3,
            TerritoryAssignment,
            TerritoryCampaign,
            TerritoryCategory,
            TerritoryArea,
            TerritoryLabel,
            UserTask,
            EmailTemplate
        }

        /// <summary>
        /// Thirty-nine members numbered 0 to 38. The numbers do not match DataTypes past the first
        /// four: Persons is 15 here while DataTypes.Person is 18, so casting a number from one enum
        /// to the other lands on a different kind.
        /// </summary>
        public enum DataTypesCanRestore
        {
            CongregationInformation,
            CongregationApp,
            CongregationSchedule,
            CongregationTerritory,
            InformationBoard,
            CongregationEvents,
            CongregationFieldServiceReportS1,
            Families,
            FieldServiceGroups,
            OtherGroups,
            Circuits,
            CongregationsAndSpeakers,
            PublicSpeakerRequests,
            MeetingAttendanceRecords,
            Literature,
            Persons,
            EmergencyContacts,
            PublisherReports,
            CLMAssignments,
            AssignmentsPublicTalks,
            AssignmentsWeekend,
            AssignmentsFieldService,
            FieldServiceSchedules,
            PublicWitnessing,
            Duties,
            CleaningAndGardenCare,
            Maintenance,
            CircuitOverseerVisitSchedule,
            Schedules,
            Roles,
            Territories,
            TerritoryAddresses,
            TerritoryAssignmentRecords,
            TerritoryCampaigns,
            TerritoryCategories,
            TerritoryAreas,
            TerritoryLabels,
            EmailTemplates,
            Tasks
        }

        /// <summary>
        /// AllMeetings is 0 and is the default; MidweekMeeting is 1 and WeekendMeeting is 2.
        /// </summary>
        public enum DutyAvailableMeetings
        {
            AllMeetings,
            MidweekMeeting,
            WeekendMeeting
        }

        /// <summary>
        /// Unknown is 0 and is the only value below 13. The cleaning members set explicit starting
        /// numbers, and every member after them counts up by one to CustomSchedule at 56.
        /// </summary>
        public enum DutyTypes
        {
            Unknown,

            /// <summary>
            /// CleaningType1U1 to CleaningType2U2 take 13 to 16. Values 1 to 12 and 17 to 23 have
            /// no name, so casting such a number gives a value that Enum.IsDefined rejects and that
            /// ToString prints as digits.
            /// </summary>
            CleaningType1U1 = 13,
            CleaningType1U2,
            CleaningType2U1,
            CleaningType2U2,
            /// <summary>
            /// The count restarts at 24, so CleaningType3U1 to CleaningType4U2 are 24 to 27.
            /// </summary>
            CleaningType3U1 = 24,
            CleaningType3U2,
            CleaningType4U1,
            CleaningType4U2,

            /// <summary>
            /// Duty1P1 follows at 28 and the duties run to Duty9P2 at 47. Duty4 has four parts, P1
            /// to P4 at 34 to 37, while every other duty has two, so DutyNP1 is not a fixed
            /// multiple of N.
            /// </summary>
            Duty1P1,
            Duty1P2,
            Duty2P1,
            Duty2P2,
            Duty3P1,
            Duty3P2,
            Duty4P1,
            Duty4P2,
            Duty4P3,
            Duty4P4,
            Duty5P1,
            Duty5P2,
            Duty6P1,
            Duty6P2,
            Duty7P1,
            Duty7P2,
            Duty8P1,
            Duty8P2,
            Duty9P1,
            Duty9P2,

            /// <summary>
            /// MaintenanceTaskU1 to MaintenanceTaskU4 are 48 to 51.
            /// </summary>
            MaintenanceTaskU1,
            MaintenanceTaskU2,
            MaintenanceTaskU3,
            MaintenanceTaskU4,

            /// <summary>
            /// GardenCareType1U1 to GardenCareType2U2 are 52 to 55.
            /// </summary>
            GardenCareType1U1,
            GardenCareType1U2,
            GardenCareType2U1,
            GardenCareType2U2,

            /// <summary>
            /// CustomSchedule is 56, the highest value in the enum.
            /// </summary>
            CustomSchedule
        }

        /// <summary>
        /// Unsent is 0, so a result never set counts as unsent; Error is 3.
        /// </summary>
        public enum EmailResultTypes
        {
            Unsent,
            Sending,
            Sent,
            Error
        }

        /// <summary>
        /// CircuitOverseer is 0, so an unset event type reads as a circuit overseer event, not as
        /// None, which is 6. MeetingDayChange is 7 and ServiceOverseerVisit is 8.
        /// CongregationEventTypes is an alias for this type.
        /// </summary>
        public enum EventTypes
        {
            CircuitOverseer,
            Assembly,
            Memorial,
            NoMeeting,
            Other,
            Convention,
            None,
            MeetingDayChange,
            ServiceOverseerVisit,
            // Names other pieces give the circuit overseer's visit: the midweek meeting moves to
            // the next day and the weekend adds the service talk.
            CircuitOverseerVisit = CircuitOverseer,
            NextWeek = CircuitOverseer,
            TheNextDay = CircuitOverseer,
            MidweekMeeting = CircuitOverseer,
            MeetingCustomWeekend = CircuitOverseer
        }

        /// <summary>
        /// Male is 0 and Female is 1, so an unset gender reads as Male. Genders is an alias for
        /// this type.
        /// </summary>
        public enum Gender
        {
            Male,
            Female
        }

        /// <summary>
        /// None is 0, Overseer 1 and Assistant 2.
        /// </summary>
        public enum GroupResponsibilities
        {
            None,
            Overseer,
            Assistant
        }

        /// <summary>
        /// All is 0 and is the default; MainOnly is 1 and AuxiliaryOnly is 2.
        /// </summary>
        public enum HallTypes
        {
            All,
            MainOnly,
            AuxiliaryOnly
        }

        /// <summary>
        /// AutomaticMaintenance is 0, Error 1 and Diagnostic 2.
        /// </summary>
        public enum HelpLogTypes
        {
            AutomaticMaintenance,
            Error,
            Diagnostic
        }

        /// <summary>
        /// Twenty-one parts numbered 0 to 20. Chairman is 0, so an unset part reads as Chairman
        /// rather than Unknown.
        /// </summary>
        public enum PartTypes
        {
            Chairman,
            OpeningPrayer,
            ClosingPrayer,
            TreasuresTalk,
            SpiritualGems,
            AuxiliaryClassroomCounselor,
            BibleReading,
            Apply1,
            Apply2,
            Apply3,
            Apply4,
            /// <summary>
            /// Each assistant sits four above its part: Apply1 to Apply4 are 7 to 10 and
            /// Apply1Assistant to Apply4Assistant are 11 to 14.
            /// </summary>
            Apply1Assistant,
            Apply2Assistant,
            Apply3Assistant,
            Apply4Assistant,
            Living1,
            Living2,
            CBS,
            CBSReader,
            /// <summary>
            /// Unknown is 19 and Living3 follows it at 20, so the living parts are not contiguous:
            /// Living1 is 15, Living2 is 16 and Living3 is 20.
            /// </summary>
            Unknown,
            Living3
        }

        /// <summary>
        /// Five distinct values numbered 0 to 4. None is another name for No (0), so an unset
        /// status equals both.
        /// </summary>
        public enum PioneerStatusTypes
        {
            No,
            AuxiliaryPioneer,
            RegularPioneer,
            SpecialPioneer,
            FieldMissionary,
            None = No
        }

        /// <summary>
        /// Five values numbered 0 to 4. PUB is 0 and is the default, and No is last at 4.
        /// </summary>
        public enum Privilege
        {
            PUB,
            MS,
            E,
            UBP,
            No
        }

        /// <summary>
        /// Expired is 0 and CongregationGold is 5. These numbers are separate from
        /// RegistrationKind, where Expired is 3.
        /// </summary>
        public enum ProgramStatusTypes
        {
            Expired,
            FreeTrial,
            COVersion,
            Individual,
            CongregationSilver,
            CongregationGold
        }

        /// <summary>
        /// Waiting is 0 and is the default; Confirmed is 1 and Cancelled is 2.
        /// </summary>
        public enum PublicSpeakerRequestApprovalStatuses
        {
            Waiting,
            Confirmed,
            Cancelled
        }

        /// <summary>
        /// Eight request states numbered 0 to 7. NotRequested is the default and Cancelled is the
        /// highest.
        /// </summary>
        public enum PublicSpeakerRequestStatuses
        {
            NotRequested,
            NewRequest,
            Edited,
            RepliedApprovals,
            RepliedNoApprovals,
            Confirmed,
            ConfirmedUpdated,
            Cancelled
        }

        /// <summary>
        /// Public is 0, Private 1 and Requests 2.
        /// </summary>
        public enum PublicSpeakerSharingCollectionTypes
        {
            Public,
            Private,
            Requests
        }

        /// <summary>
        /// Available is 0. The six reasons an outline is unavailable take 1 to 6, so any value
        /// above 0 means the outline is not available.
        /// </summary>
        public enum PublicTalkOutlineAvailabilityTypes
        {
            Available,
            CongregationEvent,
            Away,
            RecentTalk,
            ExistingLocalTalkThisWeekend,
            ExistingAwayTalkThisWeekend,
            TooManySpeakersAway
        }

        /// <summary>
        /// Fourteen roles numbered 0 to 13. SelectRole is 0, so an unset role reads as SelectRole;
        /// OtherElder is 12 and OtherMS is 13.
        /// </summary>
        public enum Roles
        {
            SelectRole,
            COBE,
            Secretary,
            ServiceOverseer,
            CLMO,
            PTC,
            GO,
            AttendantsServant,
            TerritoryServant,
            LiteratureServant,
            KHServant,
            AVServant,
            OtherElder,
            OtherMS
        }

        /// <summary>
        /// SelectedDates is 0 and is the default; WeekRange is 3.
        /// </summary>
        public enum ScheduleDateMode
        {
            SelectedDates,
            DateRange,
            Recurring,
            WeekRange
        }

        /// <summary>
        /// Weekly is 0 and Monthly is 1.
        /// </summary>
        public enum ScheduleFrequency
        {
            Weekly,
            Monthly
        }

        /// <summary>
        /// Changed is 0, Deleted 1 and RemotelyDeleteData 2.
        /// </summary>
        public enum SharedDataActions
        {
            Changed,
            Deleted,
            RemotelyDeleteData
        }

        /// <summary>
        /// Nine sources numbered 0 to 8. ManualUserEdit is the default and ManualPush is 8.
        /// </summary>
        public enum SharingDataChangeSource
        {
            ManualUserEdit,
            NWPAppManualImport,
            NWPAppAutomaticImport,
            ExternalDataImport,
            RestoreFromBackup,
            AutomaticDataMaintenance,
            ManualDataMaintenance,
            PublicSpeakerSharingSync,
            ManualPush
        }

        /// <summary>
        /// Seventeen distinct states numbered 0 to 16. For example, CongregationKeyIncorrect is 5,
        /// ConnectionError 11, InternetError 13, Connected 14 and PersonNotMatched 16.
        /// </summary>
        public enum SharingStatusTypes
        {
            NotConnected,
            Connecting,
            OldVersion,
            CongregationNotExist,
            CongregationDeleted,
            CongregationKeyIncorrect,
            PersonNotIdentified,
            PersonNotExist,
            PersonRemotelyDeleteData,
            DeviceNotVerified,
            VerificationCodeIncorrect,
            ConnectionError,
            ServerError,
            InternetError,
            Connected,
            Syncing,
            PersonNotMatched,
            // Names the sharing connector uses for a failed sync and a missing connection.
            Failed = ConnectionError,
            /// <summary>
            /// Failed and Unspecified are both 11, NoInternet is 13, Disabled is 0 and
            /// ConnectionErrorWrongPassword is 5. Testing for Failed therefore also matches
            /// ConnectionError and Unspecified.
            /// </summary>
            Unspecified = ConnectionError,
            NoInternet = InternetError,
            Disabled = NotConnected,
            ConnectionErrorWrongPassword = CongregationKeyIncorrect
        }

        /// <summary>
        /// PostalCode is 0 and is the default sort; Suburb is 1 and Street is 2.
        /// </summary>
        public enum TerritoryAddressSortFields
        {
            PostalCode,
            Suburb,
            Street
        }

        /// <summary>
        /// House is 0 and Street is last at 4.
        /// </summary>
        public enum TerritoryAddressTypes
        {
            House,
            Apartment,
            Business,
            Other,
            Street
        }

        /// <summary>
        /// All is 0 and is the default. None is last at 3, not 0.
        /// </summary>
        public enum TerritoryManagement
        {
            All,
            SelfCompleteOnly,
            ChangeShowToOnly,
            None
        }

        /// <summary>
        /// Nine sizes numbered 0 to 8 by position; the numbers are indexes and say nothing of paper
        /// dimensions. A3 is the default.
        /// </summary>
        public enum TerritoryMasterMapPaperSizes
        {
            A3,
            A2,
            A1,
            ANSI_B,
            ANSI_C,
            ANSI_D,
            ARCH_B,
            ARCH_C,
            ARCH_D
        }

        /// <summary>
        /// StandardQuality is 0 and HighQuality is 1.
        /// </summary>
        public enum TerritoryMasterMapQualityTypes
        {
            StandardQuality,
            HighQuality
        }

        /// <summary>
        /// Congregation is 0 and is the default audience; Family is 3.
        /// </summary>
        public enum TerritoryNWPAppShowToOptions
        {
            Congregation,
            FieldServiceGroup,
            Publisher,
            Family
        }

        /// <summary>
        /// InPerson is 0 and is the default. Unknown is 4 and Postal follows it at 5.
        /// </summary>
        public enum TerritoryTypes
        {
            InPerson,
            LetterWriting,
            Phone,
            Business,
            Unknown,
            Postal
        }

        /// <summary>
        /// None is 0, View 1, Edit 2 and COVersion 3. Numeric order puts COVersion above Edit, so
        /// any ordered comparison on these values counts it as the higher level.
        /// </summary>
        public enum ViewAccessTypes
        {
            None,
            View,
            Edit,
            COVersion
        }

        /// <summary>
        /// None is 0, Percent10 is 1, Percent20 is 2 and Other is 3. The values are positions, not
        /// the percentages in the names.
        /// </summary>
        public enum PercentageOptions
        {
            None,
            Percent10,
            Percent20,
            Other
        }

        public enum MessageDirections
        {
            Sent,
            Received
        }

        public enum ShareAudiences
        {
            Congregation,
            JWorg,
            Publishers
        }

        /// <summary>
        /// NotEnabled is 0, so an unset state reads as not enabled; RequestDeleted is 5.
        /// </summary>
        public enum SharingRequestStates
        {
            NotEnabled,
            Waiting,
            Connecting,
            Connected,
            Error,
            RequestDeleted
        }

        public enum TaskListViews
        {
            UserTasksView,
            AutomaticTasksView
        }

        /// <summary>
        /// None is 0 and AUD to CAD are 1 to 5. ToString on a member gives the three-letter ISO
        /// 4217 code spelled in its name.
        /// </summary>
        public enum CurrencyCodes
        {
            None,
            AUD,
            USD,
            GBP,
            EUR,
            CAD
        }

        /// <summary>
        /// FieldServiceGroups is 0, OtherGroups 1 and Families 2.
        /// </summary>
        public enum GroupKinds
        {
            FieldServiceGroups,
            OtherGroups,
            Families
        }

        /// <summary>
        /// Ten categories numbered 0 to 9, from Congregation to CO.
        /// </summary>
        public enum ReportCategories
        {
            Congregation,
            Secretary,
            Persons,
            CLM,
            PublicTalks,
            FieldService,
            Duties,
            Territory,
            Maintenance,
            CO
        }

        /// <summary>
        /// Main is 0, Auxiliary1 is 1 and Auxiliary2 is 2.
        /// </summary>
        public enum HallSites
        {
            Main,
            Auxiliary1,
            Auxiliary2
        }

        public enum WitnessingOutputTypes
        {
            Schedule,
            Carts
        }

        /// <summary>
        /// Twenty-three groups numbered 0 to 22. Everyone is 0 and is the default, and
        /// OtherGroupCaptains is 22.
        /// </summary>
        public enum RecipientGroups
        {
            Everyone,
            EveryoneInReport,
            EveryoneWithCLMAssignmentsAll,
            EveryoneWithCLMAssignmentsSchool,
            EveryoneWithCLMAssignmentsNonSchool,
            EveryoneWithWeekendAssignments,
            EveryoneWithFieldServiceAssignments,
            EveryoneWithDuties,
            EveryoneWithAnyAssignmentsDuties,
            EveryoneWithTerritoriesOverdue,
            PublicSpeaker,
            PublicSpeakerCOBE,
            PublicTalkCoordinator,
            AllPublicTalkCoordinators,
            PublicTalkCoordinatorsInReport,
            FieldServiceReportNotReceived,
            SharedPersonsNotConnected,
            AllAppPersons,
            NWPAppPersonsNotConnected,
            NWPAppPersonsWithOldVersion,
            Elders,
            CircuitOverseer,
            OtherGroupCaptains
        }

        /// <summary>
        /// None is 0 and the other fourteen kinds take 1 to 14, so an unset printout type reads as
        /// None.
        /// </summary>
        public enum PrintoutTypes
        {
            None,
            Weeks,
            Month,
            Months,
            Period,
            CLMReminders,
            AssignmentSlips,
            PublicSpeakerReminder,
            PublicSpeakerReminderSpecificDate,
            PublicTalkReminderConfirmationOrInvitation,
            PublicTalkReminderOrConfirmation,
            DutiesSchedule,
            CleaningGardenCareSchedule,
            EmergencyContactListCondensed,
            FieldServiceReportCollection
        }

        /// <summary>
        /// Eight views numbered 0 to 7. CongregationView is the default and HelpView is 7.
        /// </summary>
        public enum MainViews
        {
            CongregationView,
            PersonsView,
            ScheduleView,
            TerritoriesView,
            PrintingView,
            AppView,
            MeView,
            HelpView
        }

        public enum LiteratureListKinds
        {
            LiteratureRequests,
            LiteratureItems
        }

        /// <summary>
        /// Ninety-three report kinds numbered 0 to 92, from NotSelected at 0 to
        /// COListScheduledFieldMinistry at 92, so an unset report reads as NotSelected. ReportType
        /// is an alias for this type.
        /// </summary>
        public enum ReportTypes
        {
            NotSelected,
            WeeklyOverview,
            CongregationResponsibilities,
            CongregationAnnouncements,
            CongregationEvents,
            CongregationSummary,
            S88MeetingAttendanceRecord,
            LiteratureRequests,
            LiteratureRequestsRecurring,
            AllAssignmentsAndDutiesByPerson,
            S10CongregationAnalysisReport,
            S21PublisherCards,
            S21PublisherCardsForCO,
            PersonsNoReport,
            CongregationFieldServiceSummary,
            GroupFieldServiceSummary,
            PublishersFieldServiceSummary,
            JWOrgSummary,
            GroupFieldServiceReportsCollection,
            MissingReports,
            Pioneers,
            RegularPioneerHours,
            Baptized1Year,
            PersonList,
            PersonContactInformation,
            PersonDetailedInformation,
            PersonInformationCheck,
            PersonsMissingInformation,
            PersonsSpiritualSummary,
            EmergencyContactList,
            EmergencyContactListCondensed,
            LastVisited,
            PersonAwayPeriods,
            CongregationResponsibilitiesByPerson,
            ApprovedAssignmentsAndDutiesByPerson,
            NWPAppPersons,
            UserAccess,
            PersonsWithPrintedPublications,
            PersonsWithKingdomHallKey,
            LifeAndMinistrySchedule,
            ChairmanOutline,
            AssignmentSlips,
            SchoolWorksheets,
            ApprovedCLMAssignmentsByPerson,
            SchoolUsageHistory,
            NonSchoolUsageHistory,
            LocalNeeds,
            PublicTalkSchedule,
            PublicTalkAssignments,
            AwayPublicTalksList,
            PublicSpeakersList,
            PublicSpeakersAvailability,
            UpcomingPublicSpeakers,
            VisitingSpeakerInvitations,
            PublicTalkHistory,
            PublicTalkHistoryByPerson,
            PublicSpeakersExchangeSummary,
            PublicSpeakersExchangeHistory,
            PublicTalkOutlineAvailability,
            WeekendAssignmentsPersonList,
            FieldServiceSchedule,
            FieldServiceGroups,
            OtherGroups,
            PublicWitnessingSchedule,
            PublicWitnessingLocationsUtilization,
            PublicWitnessingPublishersReservations,
            FieldServiceAssignmentsPersonList,
            TerritoryAssignmentRecords,
            TerritoriesAssigned,
            AvailableTerritories,
            TerritoryCoverage,
            TerritoryCards,
            TerritoryAddresses,
            LetterWritingMaps,
            PhoneWitnessingMaps,
            TerritoryNotes,
            AddressNotesFromPublishers,
            Campaigns,
            MaintenanceCalendar,
            MaintenanceScheduleYearly,
            MaintenanceScheduleMonthly,
            MaintenanceDutiesByPerson,
            DutiesSchedule,
            CleaningSchedule,
            GardenCareSchedule,
            MemorialSchedule,
            CustomSchedules,
            DutiesPersonList,
            DutiesUsageHistory,
            CircuitOverseerReport,
            CircuitOverseerVisitSchedule,
            CODetailsHostShepherdingMeals,
            COListScheduledFieldMinistry
        }

        /// <summary>
        /// Information is 0 and PublisherRecord is 4.
        /// </summary>
        public enum PersonPrintSections
        {
            Information,
            Emergency,
            Spiritual,
            Assign,
            PublisherRecord
        }

        /// <summary>
        /// Sixteen views numbered 0 to 15. EnableSharingView is the default and
        /// InternetConnectionErrorView is 15.
        /// </summary>
        public enum SharingViews
        {
            EnableSharingView,
            ConnectingView,
            ConnectView,
            IdentifyView,
            VerifyView,
            OldVersionView,
            SetCongregationPasswordView,
            CongregationNotFoundInRegionRecentlyDeletedView,
            ChangeSharingRegionView,
            OverviewView,
            SharedPersonsView,
            SharingLogsView,
            SharingProblemsView,
            DataRemotelyDeletedView,
            ErrorView,
            InternetConnectionErrorView
        }

        /// <summary>
        /// TerritoriesList is 0 and is the default; TerritoriesSettings is 4.
        /// </summary>
        public enum TerritoryViews
        {
            TerritoriesList,
            TerritoriesListAndMap,
            TerritoriesMasterMap,
            TerritoriesCampaigns,
            TerritoriesSettings
        }

        /// <summary>
        /// Sixteen topics numbered 0 to 15, from GettingStarted to Other.
        /// </summary>
        public enum HelpTopics
        {
            GettingStarted,
            InstallOnAppleMac,
            ImportExport,
            CongregationSharing,
            PublicSpeakerSharing,
            NWPublisherApp,
            Secretary,
            ScheduleCLM,
            SchedulePublicTalks,
            ScheduleFieldService,
            SchedulePublicWitnessing,
            ScheduleDuties,
            ScheduleMaintenance,
            Territories,
            PrintingEmail,
            Other
        }

        /// <summary>
        /// Publisher (0) and FieldServiceGroup (1) share their numbers with AssignToTypes, but
        /// NeighborCongregation is 2 here and 3 there.
        /// </summary>
        public enum AssigneeKinds
        {
            Publisher,
            FieldServiceGroup,
            NeighborCongregation
        }

        /// <summary>
        /// TerritoryInformation is 0 and TerritoryMap is 3.
        /// </summary>
        public enum TerritorySections
        {
            TerritoryInformation,
            TerritoryAddresses,
            TerritoryAssignmentRecords,
            TerritoryMap
        }

        /// <summary>
        /// Eight views numbered 0 to 7. EnableAppView is the default and WaitingToConnectView is 7.
        /// </summary>
        public enum AppViews
        {
            EnableAppView,
            ConnectToNWPublisherAppView,
            ConnectingView,
            MainView,
            ErrorView,
            InternetConnectionErrorView,
            NoDataView,
            WaitingToConnectView
        }

        /// <summary>
        /// Seven formats numbered 0 to 6, declared as a separate type from NameFormat, so moving a
        /// value between the two takes a cast.
        /// </summary>
        public enum NameFormats
        {
            FirstLastName,
            FirstMiddleLastName,
            LastFirstName,
            LastSpaceFirstName,
            LastSpaceFirstMiddleName,
            DisplayName,
            DisplayNameLastFirstName
        }

        /// <summary>
        /// The name formats GetPersonDisplayName builds, in the order of the user's name format choice
        /// (Settings.SelectedNameFormatIndex is cast to this enum). The other names are the ones the
        /// callers use for these formats; a name that says no format shows the display name.
        /// </summary>
        public enum NameFormat
        {
            /// <summary>
            /// Casting a choice index picks the format by position: 0 gives FirstLast, 3 gives
            /// LastCommaFirst, 4 gives LastCommaFirstMiddle and 6 gives
            /// DisplayNameAndLastCommaFirst. A cast does not check range, so an index of 7 or more
            /// yields a value with no name.
            /// </summary>
            FirstLast, FirstMiddleLast, LastFirst, LastCommaFirst, LastCommaFirstMiddle, DisplayName,
            DisplayNameAndLastCommaFirst,
            /// <summary>
            /// FirstNameLastName, FirstLastName, FirstnameThenLastname and FirstnameSurname are all
            /// 0. FullName and FullNameFMLOrdered are 1, the three LastName names are 2, and
            /// FullNameComma is 4.
            /// </summary>
            FirstNameLastName = FirstLast, FirstLastName = FirstLast, FirstnameThenLastname = FirstLast,
            FirstnameSurname = FirstLast,
            FullName = FirstMiddleLast, FullNameFMLOrdered = FirstMiddleLast,
            LastNameFirst = LastFirst, LastNameFirstName = LastFirst, LastNameSpaceFirst = LastFirst,
            FullNameComma = LastCommaFirstMiddle,
            /// <summary>
            /// Every name from Default onward is another name for DisplayName (5). Parsing any of
            /// them yields 5, and ToString on 5 may return any of these names.
            /// </summary>
            Default = DisplayName, Person = DisplayName, Name = DisplayName, Duplicate = DisplayName,
            ChangesMany = DisplayName, AssignToType = DisplayName, FamilyHeadAssistant = DisplayName,
            Mobile = DisplayName, Id = DisplayName, DateSplit = DisplayName, ElderOrMinisterialServant = DisplayName,
            FirstNameFirstLettersLastName = DisplayName, NoCounselor = DisplayName, FirstLastInitial = DisplayName,
            SECONDLASTNAMEFIRSTNAME = DisplayName, FullNameWithTelephone = DisplayName,
            FirstnameThenLastnameAndMaturityGroup = DisplayName, FirstWithName = DisplayName
        }

        /// <summary>
        /// Map overlay IDs as in ProgramUI.MapOverlaysProgram.
        /// </summary>
        public enum MapOverlays
        {
            /// <summary>
            /// The only member is 7, so default(MapOverlays), which is 0, has no name.
            /// </summary>
            GoogleHybridMap = 7
        }

        /// <summary>
        /// CoordinatorOfBodyOfElders is 0 and PublicTalkCoordinator is 1.
        /// </summary>
        public enum CoordinatorRole
        {
            CoordinatorOfBodyOfElders,
            PublicTalkCoordinator
        }

        /// <summary>
        /// Reasons and clients the sharing server gives as numbers in its security log, in the
        /// order UiLabelResolver lists them.
        /// </summary>
        public enum SecurityReason
        {
            /// <summary>
            /// A log number maps to a reason by position: for example, 4 gives PersonExpired and 8
            /// gives SharingDisabled. A number of 9 or more has no name.
            /// </summary>
            PasswordMissing,
            PasswordIncorrect,
            PersonNotFound,
            VerificationCodeIncorrect,
            PersonExpired,
            ClientVersionTooOld,
            MobileNotEnabled,
            PersonAccessRemoved,
            SharingDisabled
        }

        /// <summary>
        /// NWS is 0, NWSMobile 1 and NWSMobileHistory 2.
        /// </summary>
        public enum ProgramKind
        {
            NWS,
            NWSMobile,
            NWSMobileHistory
        }

        /// <summary>
        /// Index order of ProgramUI.LivingPartTypes.
        /// </summary>
        public enum PartCategory
        {
            /// <summary>
            /// None is last at 2, so an unset category reads as LivingPart.
            /// </summary>
            LivingPart,
            LocalNeeds,
            None
        }

        /// <summary>
        /// Family.FamilyType, in the index order of ProgramUI.FamilyTypes.
        /// </summary>
        public enum DisplayMode
        {
            /// <summary>
            /// Six family types numbered 0 to 5, from Single to Widow. An unset value reads as
            /// Single.
            /// </summary>
            Single,
            Couple,
            Family,
            SingleParentFamily,
            UnbelievingSpouse,
            Widow
        }

        /// <summary>
        /// Index order of ProgramUI.PaperOrientations (Settings.MasterMapPaperOrientation).
        /// </summary>
        public enum PaperOrientationType
        {
            /// <summary>
            /// Portrait is 0 and is the default, and Landscape is 1. MapPaperOrientation is an
            /// alias for this type.
            /// </summary>
            Portrait,
            Landscape
        }

        public enum TerritoriesListSortBy
        {
            Name,
            Area,
            AssignedTo,
            Assigned,
            Completed
        }

        /// <summary>
        /// Index order of ProgramUI.MeetingAttendanceTypesWithCombined. Workbook (in-person plus
        /// online) and In_Person are the names the chart renderer uses.
        /// </summary>
        public enum MeetingAttendanceType
        {
            /// <summary>
            /// Combined is 0, InPerson 1, Online 2 and Custom 3. Workbook and In_Person repeat 0
            /// and 1, and Custom has no second name.
            /// </summary>
            Combined,
            InPerson,
            Online,
            Custom,
            Workbook = Combined,
            In_Person = InPerson
        }

        /// <summary>
        /// Word is 0 and is the default; Image is 3.
        /// </summary>
        public enum ReportFileFormats
        {
            Word,
            PDF,
            XPS,
            Image
        }

        public enum AppDataToSendTypes
        {
            /// <summary>
            /// Twenty kinds numbered 0 to 19. All is 0, so an unset value means All;
            /// TerritoryAddress is 19.
            /// </summary>
            All,
            Congregation,
            InformationBoard,
            CongregationEvent,
            Person,
            PersonAuthentication,
            Publishers,
            CLMAssignment,
            Assignment,
            MidweekMeetingScheduleAssignments,
            MidweekMeetingScheduleDuties,
            WeekendMeetingScheduleAssignments,
            WeekendMeetingScheduleDuties,
            FieldServiceSchedule,
            PublicWitnessingSchedule,
            PublicWitnessingReservation,
            Duty,
            CongregationDuty,
            Territory,
            TerritoryAddress
        }

        public enum RegistrationKind
        {
            /// <summary>
            /// Twenty kinds numbered 0 to 19. None is 0, Expired is 3, CongregationGold is 9 and
            /// LFM_1_0_SUBSCRIPTION_TRIAL is 19.
            /// </summary>
            None, NotRegistered, FreeTrial, Expired, Cancelled, Individual, IndividualLimitedFinance, CongregationSilver,
            CongregationSilverLimitedFinance, CongregationGold, CongregationGoldLimitedFinance, Individual_MonthlyFee,
            Individual_YearlyFee, Congregation_Silver_MonthlyFee, Congregation_Silver_YearlyFee, Congregation_Gold_MonthlyFee,
            Congregation_Gold_YearlyFee, LFM_1_0, LFM_1_0_TRIAL, LFM_1_0_SUBSCRIPTION_TRIAL
        }

        public enum MenuSection
        {
            /// <summary>
            /// Fifteen sections numbered 0 to 14, from GettingStarted to Other.
            /// </summary>
            GettingStarted, InstallingUpdating, Me, Congregation, CongregationSharing, Persons, Roles, Schedule,
            Territories, ReportsSchedules, PrintingEmailing, ImportExport, NWPublisherApp, NWPublisherAppSettings, Other
        }

        /// <summary>
        /// Six types numbered 0 to 5. InitialCall is the default and SchoolTalk is 5.
        /// </summary>
        public enum CLMApplyType { InitialCall, ReturnVisit, BibleStudy, StudentTalk, BibleTalk, SchoolTalk }

        /// <summary>
        /// Remove is 0, so an unset value reads as Remove; Demonstration is 2.
        /// </summary>
        public enum CLMLivingType { Remove, LocalNeeds, Demonstration }

        /// <summary>
        /// Default is 0 and Individual_File is 6. All is a separate value, 1, and is not the
        /// default.
        /// </summary>
        public enum DataImportMode { Default, All, Persons, Schedule, JWPUB_File, NWS_Database, Individual_File }

        /// <summary>
        /// Optional is 0 and is the default purpose.
        /// </summary>
        public enum ConnectionPurpose { Optional, CheckForUpdates, CheckIsNotCongregationAdminAndConnect }

        public enum EmailAssignmentDutiesTypes
        {
            /// <summary>
            /// Eleven kinds numbered 0 to 10. All is 0 and Duties is 10.
            /// </summary>
            All, CLMAll, CLMSchool, CLMNonSchool, MwbAssignments, MinistryAndLiving, Weekend, LocalPublicTalk, AwayPublicTalk,
            FieldService, Duties
        }

        /// <summary>
        /// ReminderConfirmationOrInvitation is 0 and is the default category.
        /// </summary>
        public enum QuickStepEmailCategories { ReminderConfirmationOrInvitation, RequestsToPublicTalkCoordinators, RequestsToPublicTalkSpeakers }

        public enum QuickStepEmailTemplates
        {
            /// <summary>
            /// Seven templates numbered 0 to 6, from AssignmentReminder to
            /// VisitingSpeakerConfirmationOrCancellation.
            /// </summary>
            AssignmentReminder, AssignmentConfirmationRequestOutgoing, PublicTalkReminder, PublicTalkInvitation,
            PublicTalkConfirmationOutgoing, VisitingSpeakerInvitation, VisitingSpeakerConfirmationOrCancellation
        }

        public enum EmailTemplateCategories { AppPersons, PublicTalks }

        /// <summary>
        /// AppUpdateMultipleNumberOfDays is 0 and PublicSpeakerHospitalityReminder is 1.
        /// </summary>
        public enum EmailTemplateID { AppUpdateMultipleNumberOfDays, PublicSpeakerHospitalityReminder }

        public enum EmailFilterOptions
        {
            /// <summary>
            /// Six filters numbered 0 to 5, with PublicTalkCurrentFilterPeriod as the default.
            /// </summary>
            PublicTalkCurrentFilterPeriod, PublicTalkCoordinatorsSpeakersToConfirm, PersonsAndCOsWithNoAppDataFirstEmailSent,
            AppPersonsNotConnectedNoAlternateIdSet, CommitteeAppPersonsNotConnectedNoAlternateIdSet,
            AppPersonsWithConnectionIDAndFreqOldVersion
        }

        /// <summary>
        /// To is 0 and is the default; CcAll is 3 and BccAll is 4.
        /// </summary>
        public enum EmailSendMode { To, Cc, Bcc, CcAll, BccAll }

        /// <summary>
        /// Nine modes numbered 0 to 8. Number is the default and CaptureLocation is 8.
        /// </summary>
        public enum MapMode { Number, Name, Type, Publisher, Assignee, LastWorked, SelectAddress, SelectMultipleAddresses, CaptureLocation }

        /// <summary>
        /// Ten distinct values numbered 0 to 9. Unlike PioneerStatusTypes, None (0) and No (1) are
        /// different values here.
        /// </summary>
        public enum HelpOfferLevel { None, No, Not_Helped, Currently, Normal, Basic, Offered, Expert, SameGender, SpecialEducation }

        /// <summary>
        /// The single member is 0, so default(AuthorizationType) is SignedOut and any other number
        /// has no name.
        /// </summary>
        public enum AuthorizationType { SignedOut }

        public enum LoginStatus { Inactive }

        public enum AccountStatus { Unsubscribed }

        /// <summary>
        /// The names keep their lowercase spelling, so ToString returns personinfo and pr_detail
        /// exactly, and Enum.Parse without ignoreCase matches only that spelling.
        /// </summary>
        public enum TemplateTypes { personinfo, pr_detail, TerritoryStats }

        public enum PublicTalkEmailStatuses { TalkConfirmed }

        public enum AssignmentUITitles { SpeakerPublic }

        /// <summary>
        /// SixMonths is 0, TwelveMonths 1 and TwoYears 2. The values are positions, not month
        /// counts.
        /// </summary>
        public enum ComparisonPeriodType { SixMonths, TwelveMonths, TwoYears }

        /// <summary>
        /// Standard is 0 and FieldService is 4.
        /// </summary>
        public enum DutyCategory { Standard, Cleaning, GardenCare, Maintenance, FieldService }

        /// <summary>
        /// Each value is one less than the number in its name: Part1 is 0 and Part3 is 2.
        /// </summary>
        public enum PartOrdinal { Part1, Part2, Part3 }

        /// <summary>
        /// Indexes ProgramUI.TimeCategories (AM, PM); Morning and Afternoon are the same two parts.
        /// </summary>
        public enum DayPart { AM, PM, Morning = AM, Afternoon = PM }

        public enum ProgramStatuses
        {
            /// <summary>
            /// Fourteen statuses numbered 0 to 13. None is the default and
            /// UpdateDownloadingRestartRequired is 13.
            /// </summary>
            None, Processing, Completed, Information, Timeout, Registration, NotRegistered, Unregistered, Trial, Free,
            Inactive, EmptyProgram, CongregationFileMissing, UpdateDownloadingRestartRequired
        }

        /// <summary>
        /// Indexes ProgramUI.SlipOptions.
        /// </summary>
        public enum AssignmentSlipOption { StudentSlips, AssistantSlips, StudentAndAssistantSlips, NonStudentSlips, AllSlips }
}
