/*
 * Keeps a block of text values on each ProgramUI object: every value sits in its own private
 * string field and is reached only through a matching public read-write property. The properties
 * follow the field order one for one, and each getter returns its field while each setter
 * overwrites it, with no checks, events or side effects. Nothing here reads, combines or checks
 * these strings. The only ordering rule is that a setter must run before any reader that needs a
 * non-null value, because every field starts out null.
 */
namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        #region - Declarations -

        /// <summary>
        /// Instance fields with no initializer, so each holds null until its property setter runs.
        /// Each ProgramUI object carries its own copy of the whole set, and a value written on one
        /// object is never seen through another.
        /// </summary>
        private string circuitOverseerVisitStartOnTuesday;
        private string circuitOverseerVisitUsualDates;
        private string circuitOverseerVisitEndOnSunday;
        private string circuitStillHasApprovedCongregations;
        /// <summary>
        /// Each field is touched only by the get and set of its one property. A value stored here
        /// stays the same until the next assignment through that property replaces it.
        /// </summary>
        private string cleaningDutiesNotScheduled;
        private string clearExistingAssigmentsMessage;
        private string clearNonPioneerHoursExplanation;
        private string clearingReceivedAppData;
        private string closingViewMessageSyncingSharedData;
        private string closingViewMessageSavingAllData;
        private string closingViewMessageCreatingAutomaticBackup;
        /// <summary>
        /// The matching property is spelled CLMExplorerNotFound. The field and property names
        /// differ only in letter case, so a case-sensitive search for one does not find the other.
        /// The same holds for the two CLM draft fields below.
        /// </summary>
        private string clmExplorerNotFound;
        private string clmScheduleCheckDraftExplanation;
        private string clmScheduleUncheckDraftExplanation;
        /// <summary>
        /// The field order in this region has no effect on behaviour. Fields are independent slots,
        /// and moving one only changes where it is declared.
        /// </summary>
        private string commonQuestionsAndProblems;
        private string completedMonthsSubmittedToBranch;
        private string computerCannotOpenFile;
        private string computerCannotOpenLink;
        private string cannotOpenUpdateFile;
        private string confirmDeleteCongregationMessage;
        private string confirmYourLocation;
        /// <summary>
        /// This field sits between fields with other prefixes but is a separate slot. Nothing in
        /// these declarations links its value to the fields next to it.
        /// </summary>
        private string youHaveTheFollowingOptions;
        /// <summary>
        /// Backs the property CongregationAppPINChanged. Only the letter case of the final
        /// abbreviation differs between the two names.
        /// </summary>
        private string congregationAppPinChanged;
        private string congregationAppDisabled;
        private string congregationDeletedFromSharing;
        private string congregationFieldServiceReportNotYetSubmitted;
        private string congregationFieldServiceReportsNotYetSubmitted;
        private string congregationRecentlyDeletedFromSharing1;
        private string congregationSharedButRequestNotSent;
        private string congregationSharingAllUsersSelectRegionMessage;
        private string congregationSharingAppointedBrothers;
        private string congregationSharingBeforeEnablingPleaseConfirm;
        private string congregationSharingCancelRemoteDeletionMessage;
        private string congregationSharingConfirm;
        /// <summary>
        /// Backs CongregationSharingConfirmEUUKSimilar. The field uses "Euuk" and the property
        /// "EUUK", and the next two fields likewise differ from their properties only in the case
        /// of "Uk" versus "UK".
        /// </summary>
        private string congregationSharingConfirmEuukSimilar;
        private string congregationSharingCongregationInEuropeanUnionUkorSimilar;
        private string congregationSharingCongregationNotInEuropeanUnionUkorSimilar;
        private string congregationSharingConnectMessage;
        private string congregationSharingDataNotExist;
        private string congregationSharingDataErrors;
        private string congregationSharingDataRemotelyDeletedMessage;
        private string congregationSharingRemotelyDeleteDataWarning;
        private string congregationSharingEnableExplanation1;
        private string congregationSharingEnableExplanation2;
        private string congregationSharingExperiencedError;
        /// <summary>
        /// Declared between fields that share the congregationSharingExperiencedError prefix, but
        /// it has its own independent property. No code here joins its text with the numbered step
        /// fields that follow.
        /// </summary>
        private string pleaseTryTheFollowing;
        private string congregationSharingExperiencedErrorStep1;
        private string congregationSharingExperiencedErrorStep2ReadErrorDetails;
        /// <summary>
        /// Backs CongregationSharingExperiencedErrorStep3CloseNWScheduler. The property spells the
        /// abbreviation in capitals, the field does not.
        /// </summary>
        private string congregationSharingExperiencedErrorStep3CloseNwScheduler;
        private string congregationSharingExperiencedErrorStep4ClickHelpCongregationSharing;
        private string congregationSharingFixSharedDataPushMessage;
        private string congregationSharingHasProblem1;
        /// <summary>
        /// The digits at the end of these names are part of the identifiers only. Nothing here
        /// reads the fields as a numbered sequence or relies on their order, so a value for 1 and a
        /// value for 22 are unrelated slots.
        /// </summary>
        private string congregationSharingHasProblem22;
        private string congregationSharingHasProblemIgnoreMessage1;
        private string congregationSharingHasProblemIgnoreMessage2;
        private string congregationSharingHasProblemIgnoreMessage3;
        private string congregationSharingIdentifyMessage;
        private string congregationSharingMoreThanThreePersonsCanEditData;
        private string congregationSharingNewEncryptionMessage;
        private string congregationSharingPersonEmailNotMatch1;
        private string congregationSharingPersonEmailNotMatch2;
        /// <summary>
        /// The numeric suffixes 11, 22 and 3 are plain name parts. Each field maps to the property
        /// with the identical suffix, such as CongregationSharingPersonNotExist11.
        /// </summary>
        private string congregationSharingPersonNotExist11;
        private string congregationSharingPersonNotExist22;
        private string congregationSharingPersonNotExist3;
        private string congregationSharingPersonUpdated1;
        private string congregationSharingPasswordChangeWarning;
        private string congregationSharingPasswordChanged;
        private string congregationSharingPasswordChangeMessage;
        private string congregationSharingPasswordMessage1;
        private string congregationSharingPasswordMessage2;
        private string congregationSharingPasswordMessage3;
        private string congregationSharingPasswordMessage4;
        private string congregationSharingPasswordNeedsUpdating;
        private string congregationSharingPleaseSeeHelp;
        private string congregationSharingPleaseSeeHelpSharingProblems;
        private string congregationSharingPleaseVerifyYourComputer;
        private string congregationSharingNotFoundInRegionMessage;
        private string congregationSharingNotFoundInRegionOption1;
        private string congregationSharingNotFoundInRegionOption2;
        private string congregationSharingNotFoundInRegionOption3;
        private string congregationSharingNotFoundInRegionOption4;
        private string congregationSharingNotSetupInRegionOverride;
        private string congregationSharingRemotelyDeleteData;
        private string congregationSharingRemovePersonMessage;
        private string congregationSharingSharedPersonNotMatchedMessage;
        private string congregationSharingSharedPersonNotMatchedWarning;
        private string congregationSharingTimeIncorrectMessage;
        private string congregationSharingVerificationNotReceiveCodeMessage;
        private string congregationSharingVerificationNotReceivedCheck1;
        private string congregationSharingVerificationNotReceivedCheck2;
        /// <summary>
        /// The suffixes 44, 55 and 66 are part of each identifier and carry no ordering in code.
        /// Each field backs only the property with the same suffix.
        /// </summary>
        private string congregationSharingVerificationNotReceivedCheck44;
        private string congregationSharingVerificationNotReceivedCheck55;
        private string congregationSharingVerificationNotReceivedCheck66;
        /// <summary>
        /// Declared among the congregationSharingVerification fields without sharing their prefix.
        /// Its property, DeviceVerificationCodeIncorrect, is placed at the same position in the
        /// property list, keeping the one-for-one order between the two regions.
        /// </summary>
        private string deviceVerificationCodeIncorrect;
        private string congregationSharingVerificationCodeSent;
        private string congregationSharingVerificationCodeReSent;
        private string connectionError;
        private string connectionErrorConnectionProblemsAndSolutions;
        private string connectionErrorLicenseMessage;
        private string connectionErrorMessage1;
        private string connectionErrorMessage2;
        /// <summary>
        /// Backs ConnectToNWPublisherAppMessage11. Like the three fields after it, the name differs
        /// from its property only by "Nw" versus "NW", and the digits are name parts, not indexes.
        /// </summary>
        private string connectToNwPublisherAppMessage11;
        private string connectToNwPublisherAppMessage33;
        private string connectToNwPublisherAppMessage44;
        private string connectToNwPublisherAppMessage55;
        private string contactInformationCheckNotYetReturned;
        private string contactInformationForAllPublishers;
        private string createNewCongregationEnableRegistration;
        private string createScheduleFromAnotherLanguage;
        private string manuallyEnterMeetingData;
        private string automaticallyImportMeetingData;
        /// <summary>
        /// Backs the property CSVFileAlreadyOpen. The lower-case "csv" is the only difference
        /// between the field and property names.
        /// </summary>
        private string csvFileAlreadyOpen;
        private string dataCouldNotBeDecrypted;
        private string dataCouldNotBeEncrypted;
        private string dataEditedWhileNotConnected;
        private string dataWaitingSendToApp;
        private string dateFirstStartedPreachingBeforeDateImmersed;
        private string defaultPrinterHasProblems;
        private string deleteAllFromApp;
        private string deleteAllFromAppMessage1;
        private string deleteAllFromAppMessage2;
        private string deleteAllPersonsSchedules;
        /// <summary>
        /// Last field of the region. Every field above has exactly one property below, declared in
        /// the same position, so a field added here needs a property added at the matching place to
        /// keep the two lists aligned.
        /// </summary>
        private string deletePersonsAndSchedules;
        #endregion

        #region Public Properties

        /// <summary>
        /// Every property in this region has the same shape as this one. The getter returns the
        /// stored reference, and the setter stores whatever it is given: null, an empty string or
        /// any text, with no trimming or fallback. For example, assigning "A" and then "" leaves
        /// the getter returning "", not "A".
        /// </summary>
        public string CircuitOverseerVisitStartOnTuesday { get { return circuitOverseerVisitStartOnTuesday; } set { circuitOverseerVisitStartOnTuesday = value; } }
        public string CircuitOverseerVisitUsualDates { get { return circuitOverseerVisitUsualDates; } set { circuitOverseerVisitUsualDates = value; } }
        public string CircuitOverseerVisitEndOnSunday { get { return circuitOverseerVisitEndOnSunday; } set { circuitOverseerVisitEndOnSunday = value; } }
        public string CircuitStillHasApprovedCongregations { get { return circuitStillHasApprovedCongregations; } set { circuitStillHasApprovedCongregations = value; } }
        public string CleaningDutiesNotScheduled { get { return cleaningDutiesNotScheduled; } set { cleaningDutiesNotScheduled = value; } }
        /// <summary>
        /// Strings are immutable, so a caller holding the reference returned here cannot change the
        /// stored text. The only way to change it is to assign through this setter.
        /// </summary>
        public string ClearExistingAssigmentsMessage { get { return clearExistingAssigmentsMessage; } set { clearExistingAssigmentsMessage = value; } }
        public string ClearNonPioneerHoursExplanation { get { return clearNonPioneerHoursExplanation; } set { clearNonPioneerHoursExplanation = value; } }
        public string ClearingReceivedAppData { get { return clearingReceivedAppData; } set { clearingReceivedAppData = value; } }
        public string ClosingViewMessageSyncingSharedData { get { return closingViewMessageSyncingSharedData; } set { closingViewMessageSyncingSharedData = value; } }
        public string ClosingViewMessageSavingAllData { get { return closingViewMessageSavingAllData; } set { closingViewMessageSavingAllData = value; } }
        public string ClosingViewMessageCreatingAutomaticBackup { get { return closingViewMessageCreatingAutomaticBackup; } set { closingViewMessageCreatingAutomaticBackup = value; } }
        /// <summary>
        /// The name differs from its field clmExplorerNotFound only in letter case. Code that
        /// refers to the member by name, such as reflection or a binding path, must use the
        /// property spelling exactly.
        /// </summary>
        public string CLMExplorerNotFound { get { return clmExplorerNotFound; } set { clmExplorerNotFound = value; } }
        public string CLMScheduleCheckDraftExplanation { get { return clmScheduleCheckDraftExplanation; } set { clmScheduleCheckDraftExplanation = value; } }
        public string CLMScheduleUncheckDraftExplanation { get { return clmScheduleUncheckDraftExplanation; } set { clmScheduleUncheckDraftExplanation = value; } }
        public string CommonQuestionsAndProblems { get { return commonQuestionsAndProblems; } set { commonQuestionsAndProblems = value; } }
        public string CompletedMonthsSubmittedToBranch { get { return completedMonthsSubmittedToBranch; } set { completedMonthsSubmittedToBranch = value; } }
        public string ComputerCannotOpenFile { get { return computerCannotOpenFile; } set { computerCannotOpenFile = value; } }
        public string ComputerCannotOpenLink { get { return computerCannotOpenLink; } set { computerCannotOpenLink = value; } }
        public string CannotOpenUpdateFile { get { return cannotOpenUpdateFile; } set { cannotOpenUpdateFile = value; } }
        public string ConfirmDeleteCongregationMessage { get { return confirmDeleteCongregationMessage; } set { confirmDeleteCongregationMessage = value; } }
        public string ConfirmYourLocation { get { return confirmYourLocation; } set { confirmYourLocation = value; } }
        public string YouHaveTheFollowingOptions { get { return youHaveTheFollowingOptions; } set { youHaveTheFollowingOptions = value; } }
        /// <summary>
        /// Returns and stores congregationAppPinChanged. The capital PIN in the property name does
        /// not carry over to the field name.
        /// </summary>
        public string CongregationAppPINChanged { get { return congregationAppPinChanged; } set { congregationAppPinChanged = value; } }
        public string CongregationAppDisabled { get { return congregationAppDisabled; } set { congregationAppDisabled = value; } }
        public string CongregationDeletedFromSharing { get { return congregationDeletedFromSharing; } set { congregationDeletedFromSharing = value; } }
        public string CongregationFieldServiceReportNotYetSubmitted { get { return congregationFieldServiceReportNotYetSubmitted; } set { congregationFieldServiceReportNotYetSubmitted = value; } }
        public string CongregationFieldServiceReportsNotYetSubmitted { get { return congregationFieldServiceReportsNotYetSubmitted; } set { congregationFieldServiceReportsNotYetSubmitted = value; } }
        public string CongregationRecentlyDeletedFromSharing1 { get { return congregationRecentlyDeletedFromSharing1; } set { congregationRecentlyDeletedFromSharing1 = value; } }
        public string CongregationSharedButRequestNotSent { get { return congregationSharedButRequestNotSent; } set { congregationSharedButRequestNotSent = value; } }
        public string CongregationSharingAllUsersSelectRegionMessage { get { return congregationSharingAllUsersSelectRegionMessage; } set { congregationSharingAllUsersSelectRegionMessage = value; } }
        public string CongregationSharingAppointedBrothers { get { return congregationSharingAppointedBrothers; } set { congregationSharingAppointedBrothers = value; } }
        public string CongregationSharingBeforeEnablingPleaseConfirm { get { return congregationSharingBeforeEnablingPleaseConfirm; } set { congregationSharingBeforeEnablingPleaseConfirm = value; } }
        public string CongregationSharingCancelRemoteDeletionMessage { get { return congregationSharingCancelRemoteDeletionMessage; } set { congregationSharingCancelRemoteDeletionMessage = value; } }
        public string CongregationSharingConfirm { get { return congregationSharingConfirm; } set { congregationSharingConfirm = value; } }
        /// <summary>
        /// Reads and writes congregationSharingConfirmEuukSimilar. Renaming either name alone does
        /// not break the other, but any code using the property name must match this exact
        /// spelling.
        /// </summary>
        public string CongregationSharingConfirmEUUKSimilar { get { return congregationSharingConfirmEuukSimilar; } set { congregationSharingConfirmEuukSimilar = value; } }
        public string CongregationSharingCongregationInEuropeanUnionUKorSimilar { get { return congregationSharingCongregationInEuropeanUnionUkorSimilar; } set { congregationSharingCongregationInEuropeanUnionUkorSimilar = value; } }
        public string CongregationSharingCongregationNotInEuropeanUnionUKorSimilar { get { return congregationSharingCongregationNotInEuropeanUnionUkorSimilar; } set { congregationSharingCongregationNotInEuropeanUnionUkorSimilar = value; } }
        public string CongregationSharingConnectMessage { get { return congregationSharingConnectMessage; } set { congregationSharingConnectMessage = value; } }
        public string CongregationSharingDataNotExist { get { return congregationSharingDataNotExist; } set { congregationSharingDataNotExist = value; } }
        public string CongregationSharingDataErrors { get { return congregationSharingDataErrors; } set { congregationSharingDataErrors = value; } }
        public string CongregationSharingDataRemotelyDeletedMessage { get { return congregationSharingDataRemotelyDeletedMessage; } set { congregationSharingDataRemotelyDeletedMessage = value; } }
        public string CongregationSharingRemotelyDeleteDataWarning { get { return congregationSharingRemotelyDeleteDataWarning; } set { congregationSharingRemotelyDeleteDataWarning = value; } }
        public string CongregationSharingEnableExplanation1 { get { return congregationSharingEnableExplanation1; } set { congregationSharingEnableExplanation1 = value; } }
        public string CongregationSharingEnableExplanation2 { get { return congregationSharingEnableExplanation2; } set { congregationSharingEnableExplanation2 = value; } }
        public string CongregationSharingExperiencedError { get { return congregationSharingExperiencedError; } set { congregationSharingExperiencedError = value; } }
        /// <summary>
        /// This property has no link to the numbered step properties after it. Each one is set and
        /// read separately, and setting one never changes another.
        /// </summary>
        public string PleaseTryTheFollowing { get { return pleaseTryTheFollowing; } set { pleaseTryTheFollowing = value; } }
        public string CongregationSharingExperiencedErrorStep1 { get { return congregationSharingExperiencedErrorStep1; } set { congregationSharingExperiencedErrorStep1 = value; } }
        public string CongregationSharingExperiencedErrorStep2ReadErrorDetails { get { return congregationSharingExperiencedErrorStep2ReadErrorDetails; } set { congregationSharingExperiencedErrorStep2ReadErrorDetails = value; } }
        /// <summary>
        /// Writes to the field spelled with "NwScheduler". The property and field names differ only
        /// in letter case.
        /// </summary>
        public string CongregationSharingExperiencedErrorStep3CloseNWScheduler { get { return congregationSharingExperiencedErrorStep3CloseNwScheduler; } set { congregationSharingExperiencedErrorStep3CloseNwScheduler = value; } }
        public string CongregationSharingExperiencedErrorStep4ClickHelpCongregationSharing { get { return congregationSharingExperiencedErrorStep4ClickHelpCongregationSharing; } set { congregationSharingExperiencedErrorStep4ClickHelpCongregationSharing = value; } }
        public string CongregationSharingFixSharedDataPushMessage { get { return congregationSharingFixSharedDataPushMessage; } set { congregationSharingFixSharedDataPushMessage = value; } }
        public string CongregationSharingHasProblem1 { get { return congregationSharingHasProblem1; } set { congregationSharingHasProblem1 = value; } }
        /// <summary>
        /// The suffix 22 is just part of the name. This property and CongregationSharingHasProblem1
        /// back separate fields, and neither getter depends on the other having been set.
        /// </summary>
        public string CongregationSharingHasProblem22 { get { return congregationSharingHasProblem22; } set { congregationSharingHasProblem22 = value; } }
        public string CongregationSharingHasProblemIgnoreMessage1 { get { return congregationSharingHasProblemIgnoreMessage1; } set { congregationSharingHasProblemIgnoreMessage1 = value; } }
        public string CongregationSharingHasProblemIgnoreMessage2 { get { return congregationSharingHasProblemIgnoreMessage2; } set { congregationSharingHasProblemIgnoreMessage2 = value; } }
        public string CongregationSharingHasProblemIgnoreMessage3 { get { return congregationSharingHasProblemIgnoreMessage3; } set { congregationSharingHasProblemIgnoreMessage3 = value; } }
        public string CongregationSharingIdentifyMessage { get { return congregationSharingIdentifyMessage; } set { congregationSharingIdentifyMessage = value; } }
        public string CongregationSharingMoreThanThreePersonsCanEditData { get { return congregationSharingMoreThanThreePersonsCanEditData; } set { congregationSharingMoreThanThreePersonsCanEditData = value; } }
        public string CongregationSharingNewEncryptionMessage { get { return congregationSharingNewEncryptionMessage; } set { congregationSharingNewEncryptionMessage = value; } }
        public string CongregationSharingPersonEmailNotMatch1 { get { return congregationSharingPersonEmailNotMatch1; } set { congregationSharingPersonEmailNotMatch1 = value; } }
        public string CongregationSharingPersonEmailNotMatch2 { get { return congregationSharingPersonEmailNotMatch2; } set { congregationSharingPersonEmailNotMatch2 = value; } }
        /// <summary>
        /// There is no lock around these accessors. If two threads set the same property, whichever
        /// write lands last is kept. A reference write is atomic in .NET, so a reader gets either
        /// the old or the new string whole.
        /// </summary>
        public string CongregationSharingPersonNotExist11 { get { return congregationSharingPersonNotExist11; } set { congregationSharingPersonNotExist11 = value; } }
        public string CongregationSharingPersonNotExist22 { get { return congregationSharingPersonNotExist22; } set { congregationSharingPersonNotExist22 = value; } }
        public string CongregationSharingPersonNotExist3 { get { return congregationSharingPersonNotExist3; } set { congregationSharingPersonNotExist3 = value; } }
        public string CongregationSharingPersonUpdated1 { get { return congregationSharingPersonUpdated1; } set { congregationSharingPersonUpdated1 = value; } }
        public string CongregationSharingPasswordChangeWarning { get { return congregationSharingPasswordChangeWarning; } set { congregationSharingPasswordChangeWarning = value; } }
        public string CongregationSharingPasswordChanged { get { return congregationSharingPasswordChanged; } set { congregationSharingPasswordChanged = value; } }
        public string CongregationSharingPasswordChangeMessage { get { return congregationSharingPasswordChangeMessage; } set { congregationSharingPasswordChangeMessage = value; } }
        public string CongregationSharingPasswordMessage1 { get { return congregationSharingPasswordMessage1; } set { congregationSharingPasswordMessage1 = value; } }
        public string CongregationSharingPasswordMessage2 { get { return congregationSharingPasswordMessage2; } set { congregationSharingPasswordMessage2 = value; } }
        public string CongregationSharingPasswordMessage3 { get { return congregationSharingPasswordMessage3; } set { congregationSharingPasswordMessage3 = value; } }
        public string CongregationSharingPasswordMessage4 { get { return congregationSharingPasswordMessage4; } set { congregationSharingPasswordMessage4 = value; } }
        public string CongregationSharingPasswordNeedsUpdating { get { return congregationSharingPasswordNeedsUpdating; } set { congregationSharingPasswordNeedsUpdating = value; } }
        public string CongregationSharingPleaseSeeHelp { get { return congregationSharingPleaseSeeHelp; } set { congregationSharingPleaseSeeHelp = value; } }
        public string CongregationSharingPleaseSeeHelpSharingProblems { get { return congregationSharingPleaseSeeHelpSharingProblems; } set { congregationSharingPleaseSeeHelpSharingProblems = value; } }
        public string CongregationSharingPleaseVerifyYourComputer { get { return congregationSharingPleaseVerifyYourComputer; } set { congregationSharingPleaseVerifyYourComputer = value; } }
        public string CongregationSharingNotFoundInRegionMessage { get { return congregationSharingNotFoundInRegionMessage; } set { congregationSharingNotFoundInRegionMessage = value; } }
        public string CongregationSharingNotFoundInRegionOption1 { get { return congregationSharingNotFoundInRegionOption1; } set { congregationSharingNotFoundInRegionOption1 = value; } }
        public string CongregationSharingNotFoundInRegionOption2 { get { return congregationSharingNotFoundInRegionOption2; } set { congregationSharingNotFoundInRegionOption2 = value; } }
        public string CongregationSharingNotFoundInRegionOption3 { get { return congregationSharingNotFoundInRegionOption3; } set { congregationSharingNotFoundInRegionOption3 = value; } }
        public string CongregationSharingNotFoundInRegionOption4 { get { return congregationSharingNotFoundInRegionOption4; } set { congregationSharingNotFoundInRegionOption4 = value; } }
        public string CongregationSharingNotSetupInRegionOverride { get { return congregationSharingNotSetupInRegionOverride; } set { congregationSharingNotSetupInRegionOverride = value; } }
        public string CongregationSharingRemotelyDeleteData { get { return congregationSharingRemotelyDeleteData; } set { congregationSharingRemotelyDeleteData = value; } }
        public string CongregationSharingRemovePersonMessage { get { return congregationSharingRemovePersonMessage; } set { congregationSharingRemovePersonMessage = value; } }
        public string CongregationSharingSharedPersonNotMatchedMessage { get { return congregationSharingSharedPersonNotMatchedMessage; } set { congregationSharingSharedPersonNotMatchedMessage = value; } }
        public string CongregationSharingSharedPersonNotMatchedWarning { get { return congregationSharingSharedPersonNotMatchedWarning; } set { congregationSharingSharedPersonNotMatchedWarning = value; } }
        public string CongregationSharingTimeIncorrectMessage { get { return congregationSharingTimeIncorrectMessage; } set { congregationSharingTimeIncorrectMessage = value; } }
        public string CongregationSharingVerificationNotReceiveCodeMessage { get { return congregationSharingVerificationNotReceiveCodeMessage; } set { congregationSharingVerificationNotReceiveCodeMessage = value; } }
        public string CongregationSharingVerificationNotReceivedCheck1 { get { return congregationSharingVerificationNotReceivedCheck1; } set { congregationSharingVerificationNotReceivedCheck1 = value; } }
        public string CongregationSharingVerificationNotReceivedCheck2 { get { return congregationSharingVerificationNotReceivedCheck2; } set { congregationSharingVerificationNotReceivedCheck2 = value; } }
        /// <summary>
        /// The suffixes 44, 55 and 66 on these three properties have no numeric meaning in code.
        /// Each simply exposes the field with the identical suffix.
        /// </summary>
        public string CongregationSharingVerificationNotReceivedCheck44 { get { return congregationSharingVerificationNotReceivedCheck44; } set { congregationSharingVerificationNotReceivedCheck44 = value; } }
        public string CongregationSharingVerificationNotReceivedCheck55 { get { return congregationSharingVerificationNotReceivedCheck55; } set { congregationSharingVerificationNotReceivedCheck55 = value; } }
        public string CongregationSharingVerificationNotReceivedCheck66 { get { return congregationSharingVerificationNotReceivedCheck66; } set { congregationSharingVerificationNotReceivedCheck66 = value; } }
        /// <summary>
        /// Placed among the verification properties in the same position its field takes in the
        /// declaration region. The property list mirrors the field list one for one.
        /// </summary>
        public string DeviceVerificationCodeIncorrect { get { return deviceVerificationCodeIncorrect; } set { deviceVerificationCodeIncorrect = value; } }
        public string CongregationSharingVerificationCodeSent { get { return congregationSharingVerificationCodeSent; } set { congregationSharingVerificationCodeSent = value; } }
        public string CongregationSharingVerificationCodeReSent { get { return congregationSharingVerificationCodeReSent; } set { congregationSharingVerificationCodeReSent = value; } }
        public string ConnectionError { get { return connectionError; } set { connectionError = value; } }
        public string ConnectionErrorConnectionProblemsAndSolutions { get { return connectionErrorConnectionProblemsAndSolutions; } set { connectionErrorConnectionProblemsAndSolutions = value; } }
        public string ConnectionErrorLicenseMessage { get { return connectionErrorLicenseMessage; } set { connectionErrorLicenseMessage = value; } }
        public string ConnectionErrorMessage1 { get { return connectionErrorMessage1; } set { connectionErrorMessage1 = value; } }
        public string ConnectionErrorMessage2 { get { return connectionErrorMessage2; } set { connectionErrorMessage2 = value; } }
        /// <summary>
        /// The digits 11, 33, 44 and 55 on these four properties are part of their identifiers.
        /// Nothing here iterates over them or needs all of them to be set together.
        /// </summary>
        public string ConnectToNWPublisherAppMessage11 { get { return connectToNwPublisherAppMessage11; } set { connectToNwPublisherAppMessage11 = value; } }
        public string ConnectToNWPublisherAppMessage33 { get { return connectToNwPublisherAppMessage33; } set { connectToNwPublisherAppMessage33 = value; } }
        public string ConnectToNWPublisherAppMessage44 { get { return connectToNwPublisherAppMessage44; } set { connectToNwPublisherAppMessage44 = value; } }
        public string ConnectToNWPublisherAppMessage55 { get { return connectToNwPublisherAppMessage55; } set { connectToNwPublisherAppMessage55 = value; } }
        public string ContactInformationCheckNotYetReturned { get { return contactInformationCheckNotYetReturned; } set { contactInformationCheckNotYetReturned = value; } }
        public string ContactInformationForAllPublishers { get { return contactInformationForAllPublishers; } set { contactInformationForAllPublishers = value; } }
        public string CreateNewCongregationEnableRegistration { get { return createNewCongregationEnableRegistration; } set { createNewCongregationEnableRegistration = value; } }
        public string CreateScheduleFromAnotherLanguage { get { return createScheduleFromAnotherLanguage; } set { createScheduleFromAnotherLanguage = value; } }
        public string ManuallyEnterMeetingData { get { return manuallyEnterMeetingData; } set { manuallyEnterMeetingData = value; } }
        public string AutomaticallyImportMeetingData { get { return automaticallyImportMeetingData; } set { automaticallyImportMeetingData = value; } }
        /// <summary>
        /// Backs csvFileAlreadyOpen. As with the other properties here, a getter called before any
        /// assignment returns null, so callers that format or measure the value must allow for
        /// that.
        /// </summary>
        public string CSVFileAlreadyOpen { get { return csvFileAlreadyOpen; } set { csvFileAlreadyOpen = value; } }
        public string DataCouldNotBeDecrypted { get { return dataCouldNotBeDecrypted; } set { dataCouldNotBeDecrypted = value; } }
        public string DataCouldNotBeEncrypted { get { return dataCouldNotBeEncrypted; } set { dataCouldNotBeEncrypted = value; } }
        public string DataEditedWhileNotConnected { get { return dataEditedWhileNotConnected; } set { dataEditedWhileNotConnected = value; } }
        public string DataWaitingSendToApp { get { return dataWaitingSendToApp; } set { dataWaitingSendToApp = value; } }
        public string DateFirstStartedPreachingBeforeDateImmersed { get { return dateFirstStartedPreachingBeforeDateImmersed; } set { dateFirstStartedPreachingBeforeDateImmersed = value; } }
        public string DefaultPrinterHasProblems { get { return defaultPrinterHasProblems; } set { defaultPrinterHasProblems = value; } }
        public string DeleteAllFromApp { get { return deleteAllFromApp; } set { deleteAllFromApp = value; } }
        public string DeleteAllFromAppMessage1 { get { return deleteAllFromAppMessage1; } set { deleteAllFromAppMessage1 = value; } }
        public string DeleteAllFromAppMessage2 { get { return deleteAllFromAppMessage2; } set { deleteAllFromAppMessage2 = value; } }
        public string DeleteAllPersonsSchedules { get { return deleteAllPersonsSchedules; } set { deleteAllPersonsSchedules = value; } }
        /// <summary>
        /// Last property of the region. Like all the others it raises no event when set, so any
        /// display already showing the old text does not learn of the change from this setter.
        /// </summary>
        public string DeletePersonsAndSchedules { get { return deletePersonsAndSchedules; } set { deletePersonsAndSchedules = value; } }


        #endregion
    }
}
