/*
 * Exposes a long run of string properties on ProgramUI, every one a read/write pass-through to its
 * own backing field of the class, with names running roughly alphabetically through S. Each getter
 * returns the field as it stands and each setter overwrites it with the incoming value, with no
 * trimming, validation, conversion or change event, so null, empty and repeated values are stored
 * exactly as given and the last write wins. No property reads or writes another's field, so there
 * is no required order of calls, and a read before any write yields whatever the field was first
 * set to.
 */
namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        /// <summary>
        /// The accessors are expression-bodied: get returns the backing field, set assigns value to
        /// it. Text is kept verbatim, so a separator of space, bar, space stays three characters
        /// long; nothing here trims it.
        /// </summary>
        public string Separator
        {
            get => separatorValue;

            set => separatorValue = value;
        }

        /// <summary>
        /// Servant and the Service entries below share a prefix but not storage: assigning Servant
        /// leaves ServiceOverseer, ServiceTalk and ServiceYear unchanged.
        /// </summary>
        public string Servant
        {
            get => servantValue;

            set => servantValue = value;
        }

        public string ServerError
        {
            get => serverErrorValue;

            set => serverErrorValue = value;
        }

        /// <summary>
        /// ServersLeft and ServersRight are separate fields, so writing one never mirrors into the
        /// other; callers wanting both sides changed must set both.
        /// </summary>
        public string ServersLeft
        {
            get => serversLeftValue;

            set => serversLeftValue = value;
        }

        public string ServersRight
        {
            get => serversRightValue;

            set => serversRightValue = value;
        }

        /// <summary>
        /// A single string holds this value; assigning replaces the earlier text outright rather
        /// than adding to it, so no earlier entries are kept here.
        /// </summary>
        public string ServerUpdateLog
        {
            get => serverUpdateLogValue;

            set => serverUpdateLogValue = value;
        }

        public string ServiceOverseer
        {
            get => serviceOverseerValue;

            set => serviceOverseerValue = value;
        }

        public string ServiceOverseerVisit
        {
            get => serviceOverseerVisitValue;

            set => serviceOverseerVisitValue = value;
        }

        public string ServiceTalk
        {
            get => serviceTalkValue;

            set => serviceTalkValue = value;
        }

        /// <summary>
        /// Held as text: the setter does no numeric or range check, so both a digit string and a
        /// word such as "abc" are stored unchanged.
        /// </summary>
        public string ServiceYear
        {
            get => serviceYearValue;

            set => serviceYearValue = value;
        }

        /// <summary>
        /// Like every property here, the setter only stores the string; assigning it triggers no
        /// other action in this code.
        /// </summary>
        public string SetPassword
        {
            get => setPasswordValue;

            set => setPasswordValue = value;
        }

        /// <summary>
        /// Settings and SharingSettings at the later entry read separate fields, so changing one
        /// leaves the other as it was.
        /// </summary>
        public string Settings
        {
            get => settingsValue;

            set => settingsValue = value;
        }

        public string SetupCongregationSharing
        {
            get => setupCongregationSharingValue;

            set => setupCongregationSharingValue = value;
        }

        public string SetupEmail
        {
            get => setupEmailValue;

            set => setupEmailValue = value;
        }

        public string Share
        {
            get => shareValue;

            set => shareValue = value;
        }

        public string Shared
        {
            get => sharedValue;

            set => sharedValue = value;
        }

        /// <summary>
        /// SharedData and SharedDataNotFoundSyncBy are independent; the longer name neither
        /// includes nor derives from the shorter one's value.
        /// </summary>
        public string SharedData
        {
            get => sharedDataValue;

            set => sharedDataValue = value;
        }

        public string SharedDataNotFoundSyncBy
        {
            get => sharedDataNotFoundSyncByValue;

            set => sharedDataNotFoundSyncByValue = value;
        }

        public string SharedInMinistry
        {
            get => sharedInMinistryValue;

            set => sharedInMinistryValue = value;
        }

        /// <summary>
        /// The backing field drops the Value suffix most neighbours use; access works identically,
        /// and only the field name differs.
        /// </summary>
        public string SharedInMinistryShort
        {
            get => sharedInMinistryShort;

            set => sharedInMinistryShort = value;
        }

        /// <summary>
        /// SharedPerson and SharedPersons are distinct fields, so the plural is not built from the
        /// singular; each must be assigned on its own.
        /// </summary>
        public string SharedPerson
        {
            get => sharedPerson;

            set => sharedPerson = value;
        }

        public string SharedPersonAdded
        {
            get => sharedPersonAdded;

            set => sharedPersonAdded = value;
        }

        public string SharedPersonRemoved
        {
            get => sharedPersonRemoved;

            set => sharedPersonRemoved = value;
        }

        public string SharedPersons
        {
            get => sharedPersons;

            set => sharedPersons = value;
        }

        public string SharedPersonsNotConnected
        {
            get => sharedPersonsNotConnected;

            set => sharedPersonsNotConnected = value;
        }

        /// <summary>
        /// The period is stored as plain text; no duration is parsed here, so any string, including
        /// one without a number, is accepted.
        /// </summary>
        public string SharedPersonsReVerifyPeriod
        {
            get => sharedPersonsReVerifyPeriod;

            set => sharedPersonsReVerifyPeriod = value;
        }

        public string Sharing
        {
            get => sharingValue;

            set => sharingValue = value;
        }

        public string SharingAdministration
        {
            get => sharingAdministrationValue;

            set => sharingAdministrationValue = value;
        }

        public string SharingAdministrator
        {
            get => sharingAdministratorValue;

            set => sharingAdministratorValue = value;
        }

        /// <summary>
        /// Another field without the Value suffix; behaviour matches the suffixed properties
        /// exactly.
        /// </summary>
        public string SharingDeletedByNWSSupport
        {
            get => sharingDeletedByNWSSupport;

            set => sharingDeletedByNWSSupport = value;
        }

        public string SharingErrors
        {
            get => sharingErrors;

            set => sharingErrors = value;
        }

        public string SharingLogs
        {
            get => sharingLogs;

            set => sharingLogs = value;
        }

        /// <summary>
        /// Source sits among the Sharing entries out of strict alphabetical order; declaration
        /// order has no effect at run time, so moving it changes nothing.
        /// </summary>
        public string Source
        {
            get => source;

            set => source = value;
        }

        /// <summary>
        /// The three SharingDataChangeSource properties hold separate strings; only the
        /// RestoreFromBackup one uses a suffixed field, which changes naming but not behaviour.
        /// </summary>
        public string SharingDataChangeSourceManualUserEdit
        {
            get => sharingDataChangeSourceManualUserEdit;

            set => sharingDataChangeSourceManualUserEdit = value;
        }

        public string SharingDataChangeSourceExternalDataImport
        {
            get => sharingDataChangeSourceExternalDataImport;

            set => sharingDataChangeSourceExternalDataImport = value;
        }

        public string SharingDataChangeSourceRestoreFromBackup
        {
            get => sharingDataChangeSourceRestoreFromBackupValue;

            set => sharingDataChangeSourceRestoreFromBackupValue = value;
        }

        /// <summary>
        /// Stored as an ordinary string in the same way as every other property here; the getter
        /// hands back exactly what was last assigned.
        /// </summary>
        public string SharingPassword
        {
            get => sharingPassword;

            set => sharingPassword = value;
        }

        public string SharingProblems
        {
            get => sharingProblems;

            set => sharingProblems = value;
        }

        public string SharingRegion
        {
            get => sharingRegion;

            set => sharingRegion = value;
        }

        /// <summary>
        /// The setter raises no notification of its own, so code that must refresh a display after
        /// this value changes gets no event from this property.
        /// </summary>
        public string SharingRegionChangedNotification
        {
            get => sharingRegionChangedNotificationValue;

            set => sharingRegionChangedNotificationValue = value;
        }

        public string SharingSecurityLog
        {
            get => sharingSecurityLog;

            set => sharingSecurityLog = value;
        }

        public string SharingSettings
        {
            get => sharingSettingsValue;

            set => sharingSettingsValue = value;
        }

        public string SharingStatus
        {
            get => sharingStatus;

            set => sharingStatus = value;
        }

        public string Shepherding
        {
            get => shepherdingValue;

            set => shepherdingValue = value;
        }

        /// <summary>
        /// Shepherding and ShepherdingVisits are separate; setting the longer one does not alter
        /// the shorter.
        /// </summary>
        public string ShepherdingVisits
        {
            get => shepherdingVisits;

            set => shepherdingVisits = value;
        }

        public string ShiftFull
        {
            get => shiftFullValue;

            set => shiftFullValue = value;
        }

        public string Shifts
        {
            get => shiftsValue;

            set => shiftsValue = value;
        }

        /// <summary>
        /// Text only, so "3" and "three" are both accepted; any arithmetic has to convert the
        /// string first, since nothing here does.
        /// </summary>
        public string ShiftsPerPublisher
        {
            get => shiftsPerPublisherValue;

            set => shiftsPerPublisherValue = value;
        }

        /// <summary>
        /// Any text is accepted, including one that is not a valid date pattern, because the setter
        /// stores it without trying to format a date.
        /// </summary>
        public string ShortDateFormat
        {
            get => shortDateFormatValue;

            set => shortDateFormatValue = value;
        }

        /// <summary>
        /// The Show entries are strings, not flags: assigning one only replaces its text and
        /// switches no visibility state in this code.
        /// </summary>
        public string Show
        {
            get => showValue;

            set => showValue = value;
        }

        public string ShowAddresses
        {
            get => showAddressesValue;

            set => showAddressesValue = value;
        }

        public string ShowAllOutlines
        {
            get => showAllOutlinesValue;

            set => showAllOutlinesValue = value;
        }

        public string ShowAssignmentAndDutyConflicts
        {
            get => showAssignmentAndDutyConflictsValue;

            set => showAssignmentAndDutyConflictsValue = value;
        }

        /// <summary>
        /// ShowBrothers, ShowSisters and ShowEveryone each keep their own field, so assigning one
        /// never updates the others to match.
        /// </summary>
        public string ShowBrothers
        {
            get => showBrothersValue;

            set => showBrothersValue = value;
        }

        public string ShowContactDetails
        {
            get => showContactDetailsValue;

            set => showContactDetailsValue = value;
        }

        /// <summary>
        /// Separate from ShowContactDetails above; the longer property does not fall back to the
        /// shorter one's text when empty.
        /// </summary>
        public string ShowContactDetailsOnCLMAssignmentSlips
        {
            get => showContactDetailsOnCLMAssignmentSlipsValue;

            set => showContactDetailsOnCLMAssignmentSlipsValue = value;
        }

        public string ShowCustomAttendance
        {
            get => showCustomAttendanceValue;

            set => showCustomAttendanceValue = value;
        }

        public string ShowDayNames
        {
            get => showDayNamesValue;

            set => showDayNamesValue = value;
        }

        public string ShowDetails
        {
            get => showDetailsValue;

            set => showDetailsValue = value;
        }

        public string ShowEveryone
        {
            get => showEveryoneValue;

            set => showEveryoneValue = value;
        }

        public string ShowFamilies
        {
            get => showFamiliesValue;

            set => showFamiliesValue = value;
        }

        public string ShowFieldServiceSchedule
        {
            get => showFieldServiceScheduleValue;

            set => showFieldServiceScheduleValue = value;
        }

        /// <summary>
        /// Placed between two Show entries out of alphabetical order; as with Source, this position
        /// has no effect at run time.
        /// </summary>
        public string ShowOnNWPSchedules
        {
            get => showOnNWPSchedulesValue;

            set => showOnNWPSchedulesValue = value;
        }

        public string ShowFirstEmergencyContactOnly
        {
            get => showFirstEmergencyContactOnlyValue;

            set => showFirstEmergencyContactOnlyValue = value;
        }

        public string ShowKingdomHall
        {
            get => showKingdomHallValue;

            set => showKingdomHallValue = value;
        }

        public string ShowLabels
        {
            get => showLabelsValue;

            set => showLabelsValue = value;
        }

        public string ShowMeetingDates
        {
            get => showMeetingDatesValue;

            set => showMeetingDatesValue = value;
        }

        public string ShowMyContactInformation
        {
            get => showMyContactInformationValue;

            set => showMyContactInformationValue = value;
        }

        public string ShowMyEmergencyContacts
        {
            get => showMyEmergencyContactsValue;

            set => showMyEmergencyContactsValue = value;
        }

        public string ShowNumbers
        {
            get => showNumbersValue;

            set => showNumbersValue = value;
        }

        public string ShowOnlineAttendance
        {
            get => showOnlineAttendanceValue;

            set => showOnlineAttendanceValue = value;
        }

        /// <summary>
        /// Holds a string like its neighbours; setting it changes no visibility of any value in
        /// this code.
        /// </summary>
        public string ShowPassword
        {
            get => showPasswordValue;

            set => showPasswordValue = value;
        }

        public string ShowPublicWitnessing
        {
            get => showPublicWitnessingValue;

            set => showPublicWitnessingValue = value;
        }

        public string ShowReservedShiftsOnly
        {
            get => showReservedShiftsOnlyValue;

            set => showReservedShiftsOnlyValue = value;
        }

        public string ShowSisters
        {
            get => showSistersValue;

            set => showSistersValue = value;
        }

        public string ShowTipsOnStartup
        {
            get => showTipsOnStartupValue;

            set => showTipsOnStartupValue = value;
        }

        public string ShowUnassigned
        {
            get => showUnassignedValue;

            set => showUnassignedValue = value;
        }

        public string Signature
        {
            get => signatureValue;

            set => signatureValue = value;
        }

        public string SignedInSuccessfully
        {
            get => signedInSuccessfullyValue;

            set => signedInSuccessfullyValue = value;
        }

        public string SimplifyGroupArrangements
        {
            get => simplifyGroupArrangementsValue;

            set => simplifyGroupArrangementsValue = value;
        }

        /// <summary>
        /// Single and SingleParentFamily are independent fields despite the shared prefix.
        /// </summary>
        public string Single
        {
            get => singleValue;

            set => singleValue = value;
        }

        public string SingleParentFamily
        {
            get => singleParentFamilyValue;

            set => singleParentFamilyValue = value;
        }

        public string Sister
        {
            get => sisterValue;

            set => sisterValue = value;
        }

        public string Sisters
        {
            get => sistersValue;

            set => sistersValue = value;
        }

        /// <summary>
        /// The average is not computed here; the getter returns the stored text and never
        /// recalculates it.
        /// </summary>
        public string SixMonthAvg
        {
            get => sixMonthAvgValue;

            set => sixMonthAvgValue = value;
        }

        public string Size
        {
            get => sizeValue;

            set => sizeValue = value;
        }

        public string Slips
        {
            get => slipsValue;

            set => slipsValue = value;
        }

        /// <summary>
        /// The SMTP properties use upper-case letters while their fields begin with lower-case
        /// smtp; C# is case-sensitive, so these are distinct identifiers.
        /// </summary>
        public string SMTPPassword
        {
            get => smtpPasswordValue;

            set => smtpPasswordValue = value;
        }

        /// <summary>
        /// Port is held as a string with no range or digit check, so both "25" and "abc" are stored
        /// as given.
        /// </summary>
        public string SMTPPort
        {
            get => smtpPortValue;

            set => smtpPortValue = value;
        }

        public string SMTPServer
        {
            get => smtpServerValue;

            set => smtpServerValue = value;
        }

        public string SMTPUsername
        {
            get => smtpUsernameValue;

            set => smtpUsernameValue = value;
        }

        public string Software
        {
            get => softwareValue;

            set => softwareValue = value;
        }

        public string Song
        {
            get => songValue;

            set => songValue = value;
        }

        public string Songs
        {
            get => songsValue;

            set => songsValue = value;
        }

        public string Sort
        {
            get => sortValue;

            set => sortValue = value;
        }

        public string SpaceAroundBoundary
        {
            get => spaceAroundBoundaryValue;

            set => spaceAroundBoundaryValue = value;
        }

        public string Speaker
        {
            get => speakerValue;

            set => speakerValue = value;
        }

        /// <summary>
        /// The field here has no Value suffix; reads and writes behave as in every other property.
        /// </summary>
        public string SpeakerConfirmed
        {
            get => speakerConfirmed;

            set => speakerConfirmed = value;
        }

        public string Speakers
        {
            get => speakersValue;

            set => speakersValue = value;
        }

        public string SpeakersAwayThisWeek
        {
            get => speakersAwayThisWeekValue;

            set => speakersAwayThisWeekValue = value;
        }

        /// <summary>
        /// Text only; no count limit is enforced, so zero, a negative figure or a word all pass
        /// through the setter.
        /// </summary>
        public string SpeakersPerPage
        {
            get => speakersPerPageValue;

            set => speakersPerPageValue = value;
        }

        public string SpeakersRequested
        {
            get => speakersRequested;

            set => speakersRequested = value;
        }

        public string Special
        {
            get => specialValue;

            set => specialValue = value;
        }

        public string SpecialPioneer
        {
            get => specialPioneerValue;

            set => specialPioneerValue = value;
        }

        public string SpecialPioneers
        {
            get => specialPioneersValue;

            set => specialPioneersValue = value;
        }

        public string SpecialTalk
        {
            get => specialTalk;

            set => specialTalk = value;
        }

        public string SpecialWeek
        {
            get => specialWeekValue;

            set => specialWeekValue = value;
        }

        public string Spiritual
        {
            get => spiritualValue;

            set => spiritualValue = value;
        }

        public string SpiritualGems
        {
            get => spiritualGemsValue;

            set => spiritualGemsValue = value;
        }

        public string SpiritualInformation
        {
            get => spiritualInformationValue;

            set => spiritualInformationValue = value;
        }

        public string SpiritualNotes
        {
            get => spiritualNotesValue;

            set => spiritualNotesValue = value;
        }

        /// <summary>
        /// Standard uses an unsuffixed field while StandardQuality uses a suffixed one; they are
        /// unrelated values.
        /// </summary>
        public string Standard
        {
            get => standard;

            set => standard = value;
        }

        public string StandardQuality
        {
            get => standardQualityValue;

            set => standardQualityValue = value;
        }

        /// <summary>
        /// Start, StartDate and StartTime are three independent strings; changing StartDate leaves
        /// StartTime as it was.
        /// </summary>
        public string Start
        {
            get => startValue;

            set => startValue = value;
        }

        public string StartDate
        {
            get => startDateValue;

            set => startDateValue = value;
        }

        public string StartingAConversation
        {
            get => startingAConversationValue;

            set => startingAConversationValue = value;
        }

        public string StartTime
        {
            get => startTimeValue;

            set => startTimeValue = value;
        }

        public string StateOrCity
        {
            get => stateOrCityValue;

            set => stateOrCityValue = value;
        }

        /// <summary>
        /// Separate from StateOrCity; neither property copies its value into the other.
        /// </summary>
        public string StateProvince
        {
            get => stateProvinceValue;

            set => stateProvinceValue = value;
        }

        public string Status
        {
            get => statusValue;

            set => statusValue = value;
        }

        public string StopOfferingHelp
        {
            get => stopOfferingHelpValue;

            set => stopOfferingHelpValue = value;
        }

        /// <summary>
        /// Street and StreetBeforeHouseNumber hold unrelated strings; the latter does not reorder
        /// or combine the former.
        /// </summary>
        public string Street
        {
            get => street;

            set => street = value;
        }

        public string StreetBeforeHouseNumber
        {
            get => streetBeforeHouseNumberValue;

            set => streetBeforeHouseNumberValue = value;
        }

        public string Student
        {
            get => studentValue;

            set => studentValue = value;
        }

        public string StudentAndAssistantSlips
        {
            get => studentAndAssistantSlipsValue;

            set => studentAndAssistantSlipsValue = value;
        }

        public string Students
        {
            get => studentsValue;

            set => studentsValue = value;
        }

        /// <summary>
        /// StudentSlips and StudentAndAssistantSlips are separate fields; filling one does not fill
        /// the other.
        /// </summary>
        public string StudentSlips
        {
            get => studentSlipsValue;

            set => studentSlipsValue = value;
        }

        public string StudentTalk
        {
            get => studentTalk;

            set => studentTalk = value;
        }

        public string Study
        {
            get => studyValue;

            set => studyValue = value;
        }

        public string Subject
        {
            get => subjectValue;

            set => subjectValue = value;
        }

        public string SubmitPublisherReports
        {
            get => submitPublisherReportsValue;

            set => submitPublisherReportsValue = value;
        }

        public string Submitted
        {
            get => submittedValue;

            set => submittedValue = value;
        }

        /// <summary>
        /// Held as text; the setter checks no date format, so any string can be assigned.
        /// </summary>
        public string SubmittedOn
        {
            get => submittedOnValue;

            set => submittedOnValue = value;
        }

        public string SubmittedToBranch
        {
            get => submittedToBranchValue;

            set => submittedToBranchValue = value;
        }

        /// <summary>
        /// As elsewhere, a null assignment is stored, and the getter then returns null.
        /// </summary>
        public string Suffix
        {
            get => suffixValue;

            set => suffixValue = value;
        }

        /// <summary>
        /// The last property follows the same pattern: the getter returns the field and the setter
        /// replaces it, with no side effects.
        /// </summary>
        public string Suggestion
        {
            get => suggestionValue;

            set => suggestionValue = value;
        }
    }


}
