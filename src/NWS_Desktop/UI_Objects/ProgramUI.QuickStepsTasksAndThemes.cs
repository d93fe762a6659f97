/*
 * Holds the program's interface text as settable string properties and builds further display
 * strings from them when they are read. The first block only stores and returns one text per
 * status message, quick step, recurring task, start-up option, import source and theme name. The
 * computed properties after it store nothing. Each read concatenates the current values of other
 * text properties, so reassigning a part changes every composite built on it at its next read.
 * System is imported for Environment.NewLine, which separates the lines of the multi-line help
 * messages.
 */
using System;

namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        /// <summary>
        /// Every property from here through the theme names is a plain pass-through. The setter
        /// stores the value as given, including null or empty, and the getter returns it unchanged
        /// with no default or check. A text that was never assigned reads as whatever its backing
        /// field currently holds.
        /// </summary>
        public string YouHaveNoQuickSteps { get { return youHaveNoQuickStepsValue; } set { youHaveNoQuickStepsValue = value; } }
        public string YouHaveNoTasks { get { return youHaveNoTasksValue; } set { youHaveNoTasksValue = value; } }
        public string YouHaveSelectedSharingRegion { get { return youHaveSelectedSharingRegionValue; } set { youHaveSelectedSharingRegionValue = value; } }
        /// <summary>
        /// The update texts are separate properties, one per situation. Nothing here links them or
        /// picks between them, so the caller decides which message matches the update state it
        /// reached.
        /// </summary>
        public string UpdateErrorDataIsNull { get { return updateErrorDataIsNullValue; } set { updateErrorDataIsNullValue = value; } }
        public string CantConnectToUpdateServerInstallingOrUpdatingHelp { get { return cantConnectToUpdateServerInstallingOrUpdatingHelpValue; } set { cantConnectToUpdateServerInstallingOrUpdatingHelpValue = value; } }
        public string CantConnectToUpdateServerUpdatingHelp { get { return cantConnectToUpdateServerUpdatingHelpValue; } set { cantConnectToUpdateServerUpdatingHelpValue = value; } }
        public string ErrorUpdatingRestartNWSDesktopTryAgain { get { return errorUpdatingRestartNWSDesktopTryAgainValue; } set { errorUpdatingRestartNWSDesktopTryAgainValue = value; } }
        public string NewMeetingDataAvailableDownloading { get { return newMeetingDataAvailableDownloadingValue; } set { newMeetingDataAvailableDownloadingValue = value; } }
        public string DownloadSuccessfulInstalling { get { return downloadSuccessfulInstallingValue; } set { downloadSuccessfulInstallingValue = value; } }
        public string MeetingDataUpdatedPleaseRestart { get { return meetingDataUpdatedPleaseRestartValue; } set { meetingDataUpdatedPleaseRestartValue = value; } }
        /// <summary>
        /// This backing field differs from its property only in the case of the first letter. If a
        /// rename makes the two names identical, the getter would return the property itself and
        /// recurse until the stack overflows, and the setter would do the same.
        /// </summary>
        public string ErrorUpdatingRestartNWSDesktopTryAgainOrClickHelpUpdating { get { return errorUpdatingRestartNWSDesktopTryAgainOrClickHelpUpdating; } set { errorUpdatingRestartNWSDesktopTryAgainOrClickHelpUpdating = value; } }
        /// <summary>
        /// Quick step labels start here. Reading one returns only its stored text, and nothing in
        /// these accessors runs the step the text describes.
        /// </summary>
        public string QuickStepSendWeeklyOverviewToAppointedBrothers { get { return quickStepSendWeeklyOverviewToAppointedBrothersValue; } set { quickStepSendWeeklyOverviewToAppointedBrothersValue = value; } }
        /// <summary>
        /// Some backing fields in this list drop the Value suffix and some keep it. When adding or
        /// editing an entry, pair each property with its own field. A property wired to a
        /// neighbour's field compiles without complaint but shows the wrong label.
        /// </summary>
        public string QuickStepSendGroupFieldServiceSummaryToGroupOverseers { get { return quickStepSendGroupFieldServiceSummaryToGroupOverseers; } set { quickStepSendGroupFieldServiceSummaryToGroupOverseers = value; } }
        public string QuickStepSendCongregationFieldServiceSummaryToAllElders { get { return quickStepSendCongregationFieldServiceSummaryToAllElders; } set { quickStepSendCongregationFieldServiceSummaryToAllElders = value; } }
        public string QuickStepSendGroupEmergencyContactListToGroupOverseers { get { return quickStepSendGroupEmergencyContactListToGroupOverseers; } set { quickStepSendGroupEmergencyContactListToGroupOverseers = value; } }
        public string QuickStepSendCongregationEmergencyContactListToAllElders { get { return quickStepSendCongregationEmergencyContactListToAllElders; } set { quickStepSendCongregationEmergencyContactListToAllElders = value; } }
        public string QuickStepSendMissingInformationOrEmergencyContactsToGroupOverseers { get { return quickStepSendMissingInformationOrEmergencyContactsToGroupOverseers; } set { quickStepSendMissingInformationOrEmergencyContactsToGroupOverseers = value; } }
        public string QuickStepSendMissingReportsListToGroupOverseers { get { return quickStepSendMissingReportsListToGroupOverseers; } set { quickStepSendMissingReportsListToGroupOverseers = value; } }
        public string QuickStepSendFieldServiceCollectionToGroupOverseers { get { return quickStepSendFieldServiceCollectionToGroupOverseersValue; } set { quickStepSendFieldServiceCollectionToGroupOverseersValue = value; } }
        public string QuickStepSendPublishersFieldServiceGroup { get { return quickStepSendPublishersFieldServiceGroup; } set { quickStepSendPublishersFieldServiceGroup = value; } }
        public string QuickStepCreateServiceOverseerVisitEvent { get { return quickStepCreateServiceOverseerVisitEventValue; } set { quickStepCreateServiceOverseerVisitEventValue = value; } }
        public string QuickStepSendPublicWitnessingSchedule { get { return quickStepSendPublicWitnessingSchedule; } set { quickStepSendPublicWitnessingSchedule = value; } }
        public string QuickStepSendTerritoryCoverageToAllElders { get { return quickStepSendTerritoryCoverageToAllElders; } set { quickStepSendTerritoryCoverageToAllElders = value; } }
        public string QuickStepSendAssignedTerritoriesToGroupOverseers { get { return quickStepSendAssignedTerritoriesToGroupOverseers; } set { quickStepSendAssignedTerritoriesToGroupOverseers = value; } }
        public string QuickStepSendOverdueTerritoriesReminder { get { return quickStepSendOverdueTerritoriesReminder; } set { quickStepSendOverdueTerritoriesReminder = value; } }
        public string QuickStepSendChairmanOutlinesToChairmen { get { return quickStepSendChairmanOutlinesToChairmenValue; } set { quickStepSendChairmanOutlinesToChairmenValue = value; } }
        public string QuickStepSendAssignmentSlipsToStudents { get { return quickStepSendAssignmentSlipsToStudents; } set { quickStepSendAssignmentSlipsToStudents = value; } }
        public string QuickStepSendSchoolWorksheetsToChairmenAndAuxiliaryCounselors { get { return quickStepSendSchoolWorksheetsToChairmenAndAuxiliaryCounselors; } set { quickStepSendSchoolWorksheetsToChairmenAndAuxiliaryCounselors = value; } }
        public string QuickStepSendUpcomingPublicTalkAssignmentsToAppointedBrothers { get { return quickStepSendUpcomingPublicTalkAssignmentsToAppointedBrothers; } set { quickStepSendUpcomingPublicTalkAssignmentsToAppointedBrothers = value; } }
        public string QuickStepSendVisitingSpeakerInvitationsToPublicTalkCoordinators { get { return quickStepSendVisitingSpeakerInvitationsToPublicTalkCoordinators; } set { quickStepSendVisitingSpeakerInvitationsToPublicTalkCoordinators = value; } }
        public string QuickStepSendConfirmationRequestsToPublicTalkCoordinators { get { return quickStepSendConfirmationRequestsToPublicTalkCoordinators; } set { quickStepSendConfirmationRequestsToPublicTalkCoordinators = value; } }
        public string QuickStepSendLifeAndMinistryMeetingAssignmentReminders { get { return quickStepSendLifeAndMinistryMeetingAssignmentRemindersValue; } set { quickStepSendLifeAndMinistryMeetingAssignmentRemindersValue = value; } }
        public string QuickStepSendWeekendMeetingAssignmentReminders { get { return quickStepSendWeekendMeetingAssignmentReminders; } set { quickStepSendWeekendMeetingAssignmentReminders = value; } }
        public string QuickStepSendPublicSpeakerHospitalityReminder { get { return quickStepSendPublicSpeakerHospitalityReminder; } set { quickStepSendPublicSpeakerHospitalityReminder = value; } }
        public string QuickStepSendFieldServiceAssignmentReminders { get { return quickStepSendFieldServiceAssignmentReminders; } set { quickStepSendFieldServiceAssignmentReminders = value; } }
        public string QuickStepSendCongregationDutiesReminders { get { return quickStepSendCongregationDutiesReminders; } set { quickStepSendCongregationDutiesReminders = value; } }
        public string QuickStepSendPublicTalkReminder { get { return quickStepSendPublicTalkReminderValue; } set { quickStepSendPublicTalkReminderValue = value; } }
        public string QuickStepSendPublicTalkReminderConfirmationOrInvitation { get { return quickStepSendPublicTalkReminderConfirmationOrInvitationValue; } set { quickStepSendPublicTalkReminderConfirmationOrInvitationValue = value; } }
        public string QuickStepSendPublishersReportNotReceivedReminders { get { return quickStepSendPublishersReportNotReceivedRemindersValue; } set { quickStepSendPublishersReportNotReceivedRemindersValue = value; } }
        public string QuickStepSendFieldServiceGroupReportNotReceivedReminders { get { return quickStepSendFieldServiceGroupReportNotReceivedReminders; } set { quickStepSendFieldServiceGroupReportNotReceivedReminders = value; } }
        public string QuickStepSendInvitationEmailToSelectedSharedPerson { get { return quickStepSendInvitationEmailToSelectedSharedPersonValue; } set { quickStepSendInvitationEmailToSelectedSharedPersonValue = value; } }
        public string QuickStepSendInvitationEmailToAllNotConnectedSharedPersons { get { return quickStepSendInvitationEmailToAllNotConnectedSharedPersons; } set { quickStepSendInvitationEmailToAllNotConnectedSharedPersons = value; } }
        public string QuickStepSendAppInvitationEmail { get { return quickStepSendAppInvitationEmailValue; } set { quickStepSendAppInvitationEmailValue = value; } }
        public string QuickStepSendAppInvitationEmailToCO { get { return quickStepSendAppInvitationEmailToCOValue; } set { quickStepSendAppInvitationEmailToCOValue = value; } }
        public string QuickStepSendAppInvitationEmailToNotConnectedAppPersons { get { return quickStepSendAppInvitationEmailToNotConnectedAppPersonsValue; } set { quickStepSendAppInvitationEmailToNotConnectedAppPersonsValue = value; } }
        public string QuickStepSendEmailToAppPersonsWithOldVersion { get { return quickStepSendEmailToAppPersonsWithOldVersionValue; } set { quickStepSendEmailToAppPersonsWithOldVersionValue = value; } }
        public string QuickStepSendCongregationDutiesScheduleToThoseWithDuties { get { return quickStepSendCongregationDutiesScheduleToThoseWithDuties; } set { quickStepSendCongregationDutiesScheduleToThoseWithDuties = value; } }
        public string QuickStepSendCleaningAndGardenCareSchedule { get { return quickStepSendCleaningAndGardenCareScheduleValue; } set { quickStepSendCleaningAndGardenCareScheduleValue = value; } }
        public string QuickStepSendUpcomingMaintenanceTasks { get { return quickStepSendUpcomingMaintenanceTasksValue; } set { quickStepSendUpcomingMaintenanceTasksValue = value; } }
        public string QuickStepSendMaintenanceTaskDetails { get { return quickStepSendMaintenanceTaskDetailsValue; } set { quickStepSendMaintenanceTaskDetailsValue = value; } }
        /// <summary>
        /// Recurring task texts mostly come as a Name property and a matching Description property.
        /// Each has its own field, so setting a name leaves its description untouched, and each
        /// must be assigned separately.
        /// </summary>
        public string TaskOneYearAfterBaptismName { get { return taskOneYearAfterBaptismNameValue; } set { taskOneYearAfterBaptismNameValue = value; } }
        public string TaskOneYearAfterBaptismDescription { get { return taskOneYearAfterBaptismDescriptionValue; } set { taskOneYearAfterBaptismDescriptionValue = value; } }
        public string TaskSecretaryDPANewlyBaptizedName { get { return taskSecretaryDPANewlyBaptizedNameValue; } set { taskSecretaryDPANewlyBaptizedNameValue = value; } }
        public string TaskCOBEArrangeAuditName { get { return taskCOBEArrangeAuditNameValue; } set { taskCOBEArrangeAuditNameValue = value; } }
        public string TaskCOBEArrangeAuditDescription { get { return taskCOBEArrangeAuditDescriptionValue; } set { taskCOBEArrangeAuditDescriptionValue = value; } }
        public string TaskSecretaryServiceOverseerReviewRPActivityName { get { return taskSecretaryServiceOverseerReviewRPActivityNameValue; } set { taskSecretaryServiceOverseerReviewRPActivityNameValue = value; } }
        public string TaskSecretaryServiceOverseerReviewRPActivityDescription { get { return taskSecretaryServiceOverseerReviewRPActivityDescriptionValue; } set { taskSecretaryServiceOverseerReviewRPActivityDescriptionValue = value; } }
        public string TaskServiceCommitteeReviewRPActivityName { get { return taskServiceCommitteeReviewRPActivityNameValue; } set { taskServiceCommitteeReviewRPActivityNameValue = value; } }
        public string TaskServiceCommitteeReviewRPActivityDescription { get { return taskServiceCommitteeReviewRPActivityDescriptionValue; } set { taskServiceCommitteeReviewRPActivityDescriptionValue = value; } }
        public string TaskServiceOverseerVisitFieldServiceGroupName { get { return taskServiceOverseerVisitFieldServiceGroupNameValue; } set { taskServiceOverseerVisitFieldServiceGroupNameValue = value; } }
        public string TaskServiceOverseerVisitFieldServiceGroupDescription { get { return taskServiceOverseerVisitFieldServiceGroupDescriptionValue; } set { taskServiceOverseerVisitFieldServiceGroupDescriptionValue = value; } }
        public string TaskServiceCommitteeReviewDisasterPreparationsPlanName { get { return taskServiceCommitteeReviewDisasterPreparationsPlanNameValue; } set { taskServiceCommitteeReviewDisasterPreparationsPlanNameValue = value; } }
        public string TaskServiceCommitteeReviewDisasterPreparationsPlanDescription { get { return taskServiceCommitteeReviewDisasterPreparationsPlanDescription; } set { taskServiceCommitteeReviewDisasterPreparationsPlanDescription = value; } }
        public string TaskGroupOverseerReviewGroupActivityName { get { return taskGroupOverseerReviewGroupActivityNameValue; } set { taskGroupOverseerReviewGroupActivityNameValue = value; } }
        public string TaskGroupOverseerReviewGroupActivityDescription { get { return taskGroupOverseerReviewGroupActivityDescriptionValue; } set { taskGroupOverseerReviewGroupActivityDescriptionValue = value; } }
        /// <summary>
        /// The start-up option messages and the import source labels below are independent texts.
        /// Like the rest of the block, they do no work beyond holding the string shown for each
        /// choice.
        /// </summary>
        public string CreateNewCongregationMessage { get { return createNewCongregationMessageValue; } set { createNewCongregationMessageValue = value; } }
        public string CreateSampleCongregationMessage { get { return createSampleCongregationMessageValue; } set { createSampleCongregationMessageValue = value; } }
        public string OpenCongregationFromSharingMessage { get { return openCongregationFromSharingMessageValue; } set { openCongregationFromSharingMessageValue = value; } }
        public string OpenCongregationFromFileMessage { get { return openCongregationFromFileMessageValue; } set { openCongregationFromFileMessageValue = value; } }
        public string OpenCongregationFromAutomaticBackupMessage { get { return openCongregationFromAutomaticBackupMessageValue; } set { openCongregationFromAutomaticBackupMessageValue = value; } }
        public string ImportCongregationFromKHS { get { return importCongregationFromKHSValue; } set { importCongregationFromKHSValue = value; } }
        public string ImportCongregationFromHourglass { get { return importCongregationFromHourglassValue; } set { importCongregationFromHourglassValue = value; } }
        public string ImportCongregationFromTSWin { get { return importCongregationFromTSWinValue; } set { importCongregationFromTSWinValue = value; } }
        public string ImportCongregationFromDeckhand { get { return importCongregationFromDeckhandValue; } set { importCongregationFromDeckhandValue = value; } }
        public string ImportCongregationFromCLMExplorer { get { return importCongregationFromCLMExplorerValue; } set { importCongregationFromCLMExplorerValue = value; } }
        public string ImportCongregationFromCSVFile { get { return importCongregationFromCSVFileValue; } set { importCongregationFromCSVFileValue = value; } }
        /// <summary>
        /// Theme entries hold only the display name of each theme. No colour or style data lives
        /// here, so renaming a theme's text does not change how it looks.
        /// </summary>
        public string ThemeOriginal { get { return themeOriginalValue; } set { themeOriginalValue = value; } }
        public string ThemeRoyal { get { return themeRoyalValue; } set { themeRoyalValue = value; } }
        public string ThemeNature { get { return themeNatureValue; } set { themeNatureValue = value; } }
        public string ThemeMarine { get { return themeMarineValue; } set { themeMarineValue = value; } }
        public string ThemeSteel { get { return themeSteelValue; } set { themeSteelValue = value; } }
        public string ThemeRadiant { get { return themeRadiantValue; } set { themeRadiantValue = value; } }
        public string ThemeBlue { get { return themeBlueValue; } set { themeBlueValue = value; } }
        public string ThemePurple { get { return themePurpleValue; } set { themePurpleValue = value; } }
        public string ThemeGreen { get { return themeGreenValue; } set { themeGreenValue = value; } }
        public string ThemeTurquoise { get { return themeTurquoiseValue; } set { themeTurquoiseValue = value; } }
        public string ThemeCharcoal { get { return themeCharcoalValue; } set { themeCharcoalValue = value; } }
        public string ThemeOrange { get { return themeOrangeValue; } set { themeOrangeValue = value; } }

        /// <summary>
        /// Builds a help text of one heading line followed by six step lines. Each step line is
        /// prefixed with the same marker literal, and the lines are joined with
        /// Environment.NewLine. The step properties are read in the order 1, 2, 3, 444, 55, 6, and
        /// that order is the display order. For example, heading "H" and steps "a" to "f" yield
        /// seven lines: "H", then the marker before "a", and so on through "f". No line break
        /// follows the last step.
        /// </summary>
        public string AppExperiencedErrorFixMessage
        {
            get
            {
                // The string is rebuilt on every read and never cached, so it always reflects the
                // current step texts. A null step contributes nothing, because C# string
                // concatenation treats null as empty, but its marker and line break still appear.
                return PleaseTryTheFollowing + Environment.NewLine +
                       "‚û°" + AppExperiencedErrorStep1 + Environment.NewLine +
                       "‚û°" + AppExperiencedErrorStep2 + Environment.NewLine +
                       "‚û°" + AppExperiencedErrorStep3 + Environment.NewLine +
                       "‚û°" + AppExperiencedErrorStep444 + Environment.NewLine +
                       "‚û°" + AppExperiencedErrorStep55 + Environment.NewLine +
                       "‚û°" + AppExperiencedErrorStep6;
            }
        }
        /// <summary>
        /// Joins five message parts, each on its own line, without the marker used by the other
        /// help texts. Unlike the other multi-line composites here, it ends with
        /// Environment.NewLine after the fifth part. The result therefore finishes with a line
        /// break, and anything appended to it starts on a new line.
        /// </summary>
        public string AppWrongPINMessage
        {
            get
            {
                return AppWrongPINMessage1 + Environment.NewLine +
                       AppWrongPINMessage2 + Environment.NewLine + 
                       AppWrongPINMessage3 + Environment.NewLine +
                       AppWrongPINMessage4 + Environment.NewLine +
                       AppWrongPINMessage5 + Environment.NewLine;
            }
        }
        /// <summary>
        /// Same layout as AppExperiencedErrorFixMessage: the shared PleaseTryTheFollowing heading
        /// followed by four marker-prefixed steps, with no trailing line break. Because the heading
        /// property is shared, changing PleaseTryTheFollowing changes the first line of both
        /// messages.
        /// </summary>
        public string CongregationSharingExperiencedErrorFixMessage
        {
            get
            {
                return PleaseTryTheFollowing + Environment.NewLine +
                    "‚û°" + CongregationSharingExperiencedErrorStep1 + Environment.NewLine +
                    "‚û°" + CongregationSharingExperiencedErrorStep2ReadErrorDetails + Environment.NewLine +
                    "‚û°" + CongregationSharingExperiencedErrorStep3CloseNWScheduler + Environment.NewLine +
                    "‚û°" + CongregationSharingExperiencedErrorStep4ClickHelpCongregationSharing;
            }
        }
        /// <summary>
        /// The heading comes from CongregationSharingVerificationNotReceiveCodeMessage. Five
        /// marker-prefixed checks follow, read in the order 1, 2, 44, 55, 66, which fixes their
        /// display order. The last check has no line break after it.
        /// </summary>
        public string CongregationSharingVerificationCodeSentMessage
        {
            get
            {
                return CongregationSharingVerificationNotReceiveCodeMessage + Environment.NewLine +
                    "‚û°" + CongregationSharingVerificationNotReceivedCheck1 + Environment.NewLine +
                    "‚û°" + CongregationSharingVerificationNotReceivedCheck2 + Environment.NewLine +
                    "‚û°" + CongregationSharingVerificationNotReceivedCheck44 + Environment.NewLine +
                    "‚û°" + CongregationSharingVerificationNotReceivedCheck55 + Environment.NewLine +
                    "‚û°" + CongregationSharingVerificationNotReceivedCheck66;
            }
        }

        /// <summary>
        /// Appends the literal NWS after Add and From, with SPACECHAR between each pair. For
        /// example, with Add "Add", From "From" and SPACECHAR a single space, the result is "Add
        /// From NWS". Only Add and From follow the current texts, and the literal stays the same
        /// whatever those are set to.
        /// </summary>
        public string AddFromNWScheduler { get { return Add + SPACECHAR + From + SPACECHAR + "NWS"; } }
        public string AllAppPersons { get { return All + SPACECHAR + NWPAppPersons; } }
        public string AllAreas { get { return All + SPACECHAR + Areas; } }
        public string AllTerritoryTypes { get { return All + SPACECHAR + TerritoryTypes; } }
        /// <summary>
        /// The NWP prefix is a fixed literal, and only DataTransfer and SPACECHAR come from
        /// settable values. The same pattern holds for the other labels that splice literals into
        /// the result.
        /// </summary>
        public string AppDataTransfer { get { return "NWP" + SPACECHAR + DataTransfer; } }
        public string AppSettingsUpdated { get { return NWPAppSettings + SPACECHAR + Updated; } }
        public string AppLogsDownloaded { get { return NWPAppLogs + SPACECHAR + Downloaded; } }
        /// <summary>
        /// The word order is fixed by the concatenation. Assigned texts can change each word but
        /// cannot reorder them, and each join uses SPACECHAR. For example, "Assignments", "and" and
        /// "Duties" with a single-space SPACECHAR give "Assignments and Duties".
        /// </summary>
        public string AssignmentsAndDuties { get { return Assignments + SPACECHAR + And + SPACECHAR + Duties; } }
        /// <summary>
        /// The bracket form puts SPACECHAR after the first text and wraps the second text in
        /// literal parentheses. With Assignments "Assignments" and Other "Other", the result is
        /// "Assignments (Other)". If Other is null it adds nothing, which leaves "Assignments ()".
        /// </summary>
        public string AssignmentsOther { get { return Assignments + SPACECHAR + "(" + Other + ")"; } }
        public string AssignmentPublicTalk { get { return Assignment + SPACECHAR + "(" + PublicTalk + ")"; } }
        public string AssignmentsPublicTalks { get { return Assignments + SPACECHAR + "(" + PublicTalks + ")"; } }
        public string AssignmentsWeekend { get { return Assignments + SPACECHAR + "(" + Weekend + ")"; } }
        public string AssignmentsFieldService { get { return Assignments + SPACECHAR + "(" + FieldService + ")"; } }
        /// <summary>
        /// No SPACECHAR is used here: the literal parentheses sit directly around Assistant, so
        /// "Helper" would become "(Helper)".
        /// </summary>
        public string AssistantWithBrackets { get { return "(" + Assistant + ")"; } }
        public string AtHomeButton { get { return AtHome + SPACECHAR + "(" + Button + ")"; } }
        public string AutoAssignHowOften { get { return AutoAssign + SPACECHAR + HowOften; } }
        /// <summary>
        /// This label uses the literal " (" instead of SPACECHAR, so the space before the bracket
        /// stays even if SPACECHAR is changed.
        /// </summary>
        public string BibleStudiesTotal { get { return BibleStudies + " (" + Total + ")"; } }
        /// <summary>
        /// A literal ", " separates Circuits from Congregations, while SPACECHAR surrounds And.
        /// With single-space SPACECHAR and plain words, the result is "Circuits, Congregations and
        /// Speakers".
        /// </summary>
        public string CircuitsCongregationsAndSpeakers { get { return Circuits + ", " + Congregations + SPACECHAR + And + SPACECHAR + Speakers; } }
        /// <summary>
        /// The three visit labels share the CircuitOverseerVisit prefix and the literal " ("
        /// spacing. Changing that prefix text changes all three at their next read.
        /// </summary>
        public string CircuitOverseerVisitCOBE { get { return CircuitOverseerVisit + " (" + CoordinatorOfBodyOfEldersAbbreviation + ")"; } }
        public string CircuitOverseerVisitSecretary { get { return CircuitOverseerVisit + " (" + Secretary + ")"; } }
        public string CircuitOverseerVisitServiceOverseer { get { return CircuitOverseerVisit + " (" + ServiceOverseer + ")"; } }
        public string CleaningAndGardenCare { get { return Cleaning + SPACECHAR + And + SPACECHAR + GardenCare; } }
        public string ClearAssignments { get { return Clear + SPACECHAR + Assignments; } }
        /// <summary>
        /// The four labels built on ChristianLifeMinistryAbbreviation follow its current value, so
        /// changing the abbreviation updates all of them together.
        /// </summary>
        public string CLMSchedule { get { return ChristianLifeMinistryAbbreviation + SPACECHAR + Schedule; } }
        public string CLMSchedules { get { return ChristianLifeMinistryAbbreviation + SPACECHAR + Schedules; } }
        public string CLMAssignment { get { return ChristianLifeMinistryAbbreviation + SPACECHAR + Assignment; } }
        public string CLMAssignments { get { return ChristianLifeMinistryAbbreviation + SPACECHAR + Assignments; } }
        public string CongregationAnnouncementsUpdated { get { return CongregationAnnouncements + SPACECHAR + Updated; } }
        public string CongregationDocumentsUpdated { get { return CongregationDocuments + SPACECHAR + Updated; } }
        public string CongregationDuty { get { return Congregation + SPACECHAR + Duty; } }
        public string CongregationEverything { get { return Congregation + " (" + Everything + ")"; } }
        public string CongregationAndSpeakers { get { return Congregation + SPACECHAR + And + SPACECHAR + Speakers; } }
        public string CongregationsAndSpeakers { get { return Congregations + SPACECHAR + And + SPACECHAR + Speakers; } }
        /// <summary>
        /// Builds on the CongregationsAndSpeakers composite rather than on raw texts. A change to
        /// Congregations, And, Speakers or SPACECHAR passes through both levels, and SPACECHAR then
        /// appears three times in the result.
        /// </summary>
        public string CongregationsAndSpeakersLogs { get { return CongregationsAndSpeakers + SPACECHAR + Logs; } }
        public string CongregationNotifications { get { return Congregation + SPACECHAR + Notifications; } }
        /// <summary>
        /// The text between CongregationPIN and Error comes from StringResolver.GetString called
        /// with a fixed integer key, not from SPACECHAR. What joins the two parts therefore depends
        /// entirely on what that call returns for the key. The call is made again on every read.
        /// </summary>
        public string CongregationPINError { get { return CongregationPIN + StringResolver.GetString(-280913476) + Error; } }
        /// <summary>
        /// The five sharing labels share the CongregationSharing prefix followed by SPACECHAR, so
        /// each becomes that text plus one status word.
        /// </summary>
        public string CongregationSharingOverview { get { return CongregationSharing + SPACECHAR + Overview; } }
        public string CongregationSharingProblems { get { return CongregationSharing + SPACECHAR + Problems; } }
        public string CongregationSharingQuestions { get { return CongregationSharing + SPACECHAR + Questions; } }
        public string CongregationSharingNotEnabled { get { return CongregationSharing + SPACECHAR + NotEnabled; } }
        public string CongregationSharingNotAvailable { get { return CongregationSharing + SPACECHAR + NotAvailable; } }
        /// <summary>
        /// The Copy labels join Copy to the target text with SPACECHAR. For example, "Copy" and
        /// "Shifts" with a single space give "Copy Shifts".
        /// </summary>
        public string CopyFieldServiceMeetings { get { return Copy + SPACECHAR + FieldServiceMeetings; } }
        public string CopyShifts { get { return Copy + SPACECHAR + Shifts; } }
        /// <summary>
        /// The visit activity labels reuse COVisit and differ only in the singular or plural second
        /// part, so keep the two in step when changing the prefix.
        /// </summary>
        public string COVisitActivity { get { return COVisit + SPACECHAR + Activity; } }
        public string COVisitActivities { get { return COVisit + SPACECHAR + Activities; } }

    }
}
