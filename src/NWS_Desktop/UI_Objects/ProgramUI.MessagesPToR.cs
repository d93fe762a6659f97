/*
 * Holds string properties of the partial ProgramUI class, each an auto-implemented property with a
 * public getter and setter and no initializer. The file only declares storage: nothing here
 * assigns text, reads values, formats them or checks them. Any code that holds a ProgramUI
 * instance can fill these properties and read them back, and they share that instance's state. The
 * names mostly begin with P through R. LicenseExpiredViewOnly is the one that does not.
 */
namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        /// <summary>
        /// Reading this before anything assigns it returns null, so a caller that uses members such
        /// as Length on it first would throw NullReferenceException. Setting it only stores the
        /// value, because the compiler-generated setter raises no change notification.
        /// </summary>
        public string PleaseFirstSeeHelpSetupYourOwnSMTPServer { get; set; }

        public string PleaseFirstSetupEmail { get; set; }

        public string PleaseFirstUpdateAndCloseKHS { get; set; }

        public string PleaseIdentifyYourself { get; set; }

        public string PleaseSaveImportLog { get; set; }

        /// <summary>
        /// Any string is stored exactly as given, including null or empty. Nothing here trims it or
        /// falls back to another value, so any such handling belongs where the value is read.
        /// </summary>
        public string PleaseSelect { get; set; }

        public string PleaseSelectProgramLanguage { get; set; }

        public string PleaseSelectYourCountry { get; set; }

        public string PleaseSyncAppReservations { get; set; }

        public string PleaseTryAgain { get; set; }

        public string PleaseUseAutoAssignResponsibily { get; set; }

        public string PleaseUpdateNWScheduler { get; set; }

        /// <summary>
        /// This has its own backing field, separate from PleaseUpdateNWScheduler. Assigning one
        /// leaves the other unchanged, so each must be set on its own.
        /// </summary>
        public string PleaseUpdateNWSchedulerMessage1 { get; set; }

        public string PleaseValidateEmail { get; set; }

        public string PrintingAccess { get; set; }

        public string PrepareCongregationAccounts { get; set; }

        public string PrepareKHOCAccounts { get; set; }

        public string PrepareMonthlyMovementOfLiteratureForms { get; set; }

        public string PrepareVarietyOfTerritories { get; set; }

        public string Previous12MonthsNotSubmitted { get; set; }

        public string PreviousMonthsToShowOnSchedule { get; set; }

        public string ProblemsWithTranslation { get; set; }

        public string ProblemsUpdatingMessage { get; set; }

        /// <summary>
        /// ProgramOpenTooLongMessage1a to 4a are four independent properties. Nothing here joins
        /// them or requires all four to be set, so a reader that concatenates them must allow for
        /// any that are still null.
        /// </summary>
        public string ProgramOpenTooLongMessage1a { get; set; }

        public string ProgramOpenTooLongMessage2a { get; set; }

        public string ProgramOpenTooLongMessage3a { get; set; }

        public string ProgramOpenTooLongMessage4a { get; set; }

        /// <summary>
        /// These three numbered properties are also separate fields. The trailing digit is just
        /// part of each name, not an index, so they cannot be looped over by number without listing
        /// each one.
        /// </summary>
        public string ProgramInactivityMessage1 { get; set; }

        public string ProgramInactivityMessage2 { get; set; }

        public string ProgramInactivityMessage3 { get; set; }

        public string PublicSpeakerHasUpcomingLocalPublicTalks { get; set; }

        public string PublicSpeakersInCongregationHaveUpcomingLocalPublicTalks { get; set; }

        public string PublicSpeakerUnavailable { get; set; }

        public string PublicSpeakerSharingAddRequestedSpeakersAndDates { get; set; }

        public string PublicSpeakerSharingAfterJoining { get; set; }

        public string PublicSpeakerSharingAlreadyExists { get; set; }

        public string PublicSpeakerSharingAlreadyScheduledPublicTalkWillRemove { get; set; }

        public string PublicSpeakerSharingApprovedRequests { get; set; }

        public string PublicSpeakerSharingApprovedRequestsNeedOutline { get; set; }

        public string PublicSpeakerSharingApproveMessage1 { get; set; }

        public string PublicSpeakerSharingApproveMessage2 { get; set; }

        public string PublicSpeakerSharingCancelledRequests { get; set; }

        public string PublicSpeakerSharingCancellingApprovedIncomingSpeaker { get; set; }

        public string PublicSpeakerSharingCancellingApprovedOutgoingSpeaker { get; set; }

        public string PublicSpeakerSharingCannotSwap { get; set; }

        public string PublicSpeakerSharingChangesMadeNotSent { get; set; }

        public string PublicSpeakerSharingCircuitMissing { get; set; }

        /// <summary>
        /// CircuitMissing and CircuitMissing1 are two distinct properties. Assigning one does not
        /// fill the other.
        /// </summary>
        public string PublicSpeakerSharingCircuitMissing1 { get; set; }

        public string PublicSpeakerSharingCircuitNameNotValid { get; set; }

        public string PublicSpeakerSharingCircuitNameFormat { get; set; }

        public string PublicSpeakerSharingCircuitNameFormatLanguageCode { get; set; }

        /// <summary>
        /// ConfirmCircuitName2 and ConfirmCircuitName3 are plain names with no link between them.
        /// Their values can differ or both be null.
        /// </summary>
        public string PublicSpeakerSharingConfirmCircuitName2 { get; set; }

        public string PublicSpeakerSharingConfirmCircuitName3 { get; set; }

        public string PublicSpeakerSharingConfirmDisable { get; set; }

        public string PublicSpeakerSharingConfirmOrCancelRequests { get; set; }

        public string PublicSpeakerSharingCongregationNoLongerShared { get; set; }

        public string PublicSpeakerSharingCongregationRequestedDataRemotelyDeleted { get; set; }

        public string PublicSpeakerSharingCongregationUnableToDenyAlreadyApproved1 { get; set; }

        public string PublicSpeakerSharingCongregationUnableToDenyAlreadyApproved2 { get; set; }

        public string PublicSpeakerSharingContactByPhoneMessage { get; set; }

        public string PublicSpeakerSharingDeleteCircuitInstead { get; set; }

        public string PublicSpeakerSharingEnableByCoordinator { get; set; }

        public string PublicSpeakerSharingEnabledMessage { get; set; }

        /// <summary>
        /// EnableMessage1 through 3 are stored independently, and no code here keeps them in order.
        /// </summary>
        public string PublicSpeakerSharingEnableMessage1 { get; set; }

        public string PublicSpeakerSharingEnableMessage2 { get; set; }

        public string PublicSpeakerSharingEnableMessage3 { get; set; }

        public string PublicSpeakerSharingFirstAssignCOBEAndPTC { get; set; }

        public string PublicSpeakerSharingFirstEnterCOBEAndPTCDetails { get; set; }

        public string PublicSpeakerSharingGuestQuestion { get; set; }

        public string PublicSpeakerSharingIsYourCircuit { get; set; }

        public string PublicSpeakerSharingJoinAsGuest { get; set; }

        public string PublicSpeakerSharingJoinCircuitReminder1 { get; set; }

        public string PublicSpeakerSharingJoinCircuitReminder2 { get; set; }

        public string PublicSpeakerSharingJoinCircuitAsGuestNoCircuitName { get; set; }

        public string PublicSpeakerSharingLocalCircuit { get; set; }

        public string PublicSpeakerSharingNameMismatch { get; set; }

        public string PublicSpeakerSharingNoDataAvailable { get; set; }

        public string PublicSpeakerSharingNotJoined { get; set; }

        public string PublicSpeakerSharingNotApproved { get; set; }

        public string PublicSpeakerSharingNotApprovedAnyRequests { get; set; }

        public string PublicSpeakerSharingNotYetApproved { get; set; }

        public string PublicSpeakerSharingOnlineCircuit { get; set; }

        /// <summary>
        /// These two numbered properties are unrelated storage, like the rest. Nothing here checks
        /// that Message1 is set when Message2 is.
        /// </summary>
        public string PublicSpeakerSharingOnlyOneRequestedSpeakerAndDateMessage1 { get; set; }

        public string PublicSpeakerSharingOnlyOneRequestedSpeakerAndDateMessage2 { get; set; }

        public string PublicSpeakerSharingOutlineAlreadyApproved { get; set; }

        public string PublicSpeakerSharingReceivingCongregationUnavailable { get; set; }

        public string PublicSpeakerSharingRecommendFirstLeaveAllCircuits { get; set; }

        public string PublicSpeakerSharingRequestInPast { get; set; }

        public string PublicSpeakerSharingRequestPermanentlyCancelled { get; set; }

        public string PublicSpeakerSharingRemotelyDeleteData { get; set; }

        public string PublicSpeakerSharingRemotelyDeleteRecommend { get; set; }

        public string PublicSpeakerSharingStillHaveRequests { get; set; }

        public string PublicSpeakerSharingUnscheduledDates { get; set; }

        public string PublicWitnessingNotKeyPerson { get; set; }

        public string PublicWitnessingReservationsWaitingToSend { get; set; }

        public string PublisherInformedEmergencyContactMessage { get; set; }

        public string PublishersStatusUpdated { get; set; }

        /// <summary>
        /// PullDataMessage1 and 2, PushDataMessage1 and 2, and PullPushDataMessage are five
        /// separate fields. Setting the combined one does not fill the pull or push ones, or the
        /// reverse.
        /// </summary>
        public string PullDataMessage1 { get; set; }

        public string PullDataMessage2 { get; set; }

        public string PushDataLogMessage { get; set; }

        public string PushDataMessage1 { get; set; }

        public string PushDataMessage2 { get; set; }

        public string PullPushDataMessage { get; set; }

        public string RecommendYes { get; set; }

        /// <summary>
        /// ReducePDFSizeMessage1 to 4 are four standalone properties. Any code that shows them
        /// together decides their order and how to handle an unset one.
        /// </summary>
        public string ReducePDFSizeMessage1 { get; set; }

        public string ReducePDFSizeMessage2 { get; set; }

        public string ReducePDFSizeMessage3 { get; set; }

        public string ReducePDFSizeMessage4 { get; set; }

        public string RefreshMasterMapMessage { get; set; }

        public string RefreshRequestsMessage { get; set; }

        public string RegistrationAllCongregationSilverFeatures { get; set; }

        /// <summary>
        /// The property is used under its name as spelled. Renaming it would break every piece of
        /// code that refers to it by that name.
        /// </summary>
        public string RegistrationCardSurchangeMessage2 { get; set; }

        public string RegistrationConfirmationAgreePolicies1 { get; set; }

        public string RegistrationConfirmationCarefullyCheck { get; set; }

        public string RegistrationConfirmationInformationCorrect { get; set; }

        public string RegistrationConfirmationPaymentOpenInWebBrowser { get; set; }

        public string RegistrationConfirmationPleaseEnterFollowingCongregation { get; set; }

        public string RegistrationConfirmationPleaseEnterFollowingIndividual { get; set; }

        /// <summary>
        /// Its place among the Registration properties has no effect on how it is accessed. It
        /// behaves like every other auto-property here.
        /// </summary>
        public string LicenseExpiredViewOnly { get; set; }

        public string RegistrationFeaturesIndividual { get; set; }

        /// <summary>
        /// A new entry is added by declaring another auto-property like this one. Because ProgramUI
        /// is partial, reusing a property name already declared in another part of the class is a
        /// compile error.
        /// </summary>
        public string RegistrationFeaturesCongregationSilver { get; set; }
    }
}
