/*
 * Keeps a block of user-facing message texts on the ProgramUI partial class, from
 * InformationBoardMessage3 through PleaseEnterValidEmail. Each member is a public read-write
 * string property that passes straight through to a private backing field: the getter returns the
 * field and the setter overwrites it. No property validates, trims, formats or defaults its value,
 * and none raises a change notification, so a reader gets exactly what was last assigned, null
 * included. The properties share no state, so they can be assigned and read in any order and any
 * number of times.
 */
namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        /// <summary>
        /// The numbered suffix is part of the identifier only. This property holds one string, like
        /// every other property here.
        /// </summary>
        public string InformationBoardMessage3
        {
            // Before any assignment the getter returns whatever the backing field was initialized
            // to. A string field that nothing initialized is null, so code that concatenates or
            // measures this text should allow for null.
            get
            {
                return this.informationBoardMessage3;
            }
            // The setter takes any string, empty or null included, and stores the reference as
            // given. A later assignment simply replaces it, with no event and no other side
            // effect.
            set
            {
                this.informationBoardMessage3 = value;
            }
        }

        /// <summary>
        /// Stores message text only. No duty type is examined when this property is read or set.
        /// </summary>
        public string InvalidDutyType
        {
            get
            {
                return this.invalidDutyType;
            }
            set
            {
                this.invalidDutyType = value;
            }
        }

        /// <summary>
        /// No address is validated here. InvalidEmail and PleaseEnterValidEmail each have their own
        /// field, so rewording one leaves the other unchanged.
        /// </summary>
        public string InvalidEmail
        {
            get
            {
                return this.invalidEmail;
            }
            set
            {
                this.invalidEmail = value;
            }
        }

        /// <summary>
        /// Reading or setting this property does not look at any territory data; it only returns or
        /// replaces the stored string.
        /// </summary>
        public string InvalidTerritoryAppData
        {
            get
            {
                return this.invalidTerritoryAppData;
            }
            set
            {
                this.invalidTerritoryAppData = value;
            }
        }

        /// <summary>
        /// Nothing here asks a question or records an answer. Any yes or no result has to be
        /// handled by the code that shows this text.
        /// </summary>
        public string IsThisCorrect
        {
            get
            {
                return this.isThisCorrect;
            }
            set
            {
                this.isThisCorrect = value;
            }
        }

        /// <summary>
        /// No count or limit is held or checked by this property. If the text names a number,
        /// keeping it in step with a real limit has to be done by hand.
        /// </summary>
        public string JoinedMaximumCircuits
        {
            get
            {
                return this.joinedMaximumCircuits;
            }
            set
            {
                this.joinedMaximumCircuits = value;
            }
        }

        /// <summary>
        /// This and the next four N-prefixed properties come before the L entries rather than in
        /// alphabetical place, so look members up by name rather than by position. It is the first
        /// of four numbered explanation properties, 1 to 4. Each has its own field, and nothing
        /// here orders them, joins them or requires all four to be set.
        /// </summary>
        public string NWPublisherAppExplanation1
        {
            get
            {
                // The backing field begins with nwPublisher, in a different case from the
                // property's NWPublisher. C# identifiers are case-sensitive, so a case-sensitive
                // search for one name will not find the other.
                return this.nwPublisherAppExplanation1;
            }
            set
            {
                this.nwPublisherAppExplanation1 = value;
            }
        }

        public string NWPublisherAppExplanation2
        {
            get
            {
                return this.nwPublisherAppExplanation2;
            }
            set
            {
                this.nwPublisherAppExplanation2 = value;
            }
        }

        public string NWPublisherAppExplanation3
        {
            get
            {
                return this.nwPublisherAppExplanation3;
            }
            set
            {
                this.nwPublisherAppExplanation3 = value;
            }
        }

        /// <summary>
        /// Last of the numbered explanation run. Assigning it alone leaves Explanation1 to
        /// Explanation3 as they were.
        /// </summary>
        public string NWPublisherAppExplanation4
        {
            get
            {
                return this.nwPublisherAppExplanation4;
            }
            set
            {
                this.nwPublisherAppExplanation4 = value;
            }
        }

        /// <summary>
        /// The property ends in GDPR1 while its field ends in Gdpr1. Renames and text searches must
        /// treat these as two distinct identifiers.
        /// </summary>
        public string NWSchedulerComplianceWithGDPR1
        {
            get
            {
                return this.nwSchedulerComplianceWithGdpr1;
            }
            set
            {
                this.nwSchedulerComplianceWithGdpr1 = value;
            }
        }

        /// <summary>
        /// LicenseNotFound and the three license properties after it keep separate texts. None of
        /// them inspects a license, a key or a server reply.
        /// </summary>
        public string LicenseNotFound
        {
            get
            {
                return this.licenseNotFound;
            }
            set
            {
                this.licenseNotFound = value;
            }
        }

        /// <summary>
        /// The failure named here is not detected by this property; it only stores the text to
        /// display.
        /// </summary>
        public string LicenseRefreshFailedMessage
        {
            get
            {
                return this.licenseRefreshFailedMessage;
            }
            set
            {
                this.licenseRefreshFailedMessage = value;
            }
        }

        public string LicenseServerNoKeyMessage
        {
            get
            {
                return this.licenseServerNoKeyMessage;
            }
            set
            {
                this.licenseServerNoKeyMessage = value;
            }
        }

        /// <summary>
        /// As with the no-key message, a server response is never parsed or compared here. The
        /// property returns only the stored string.
        /// </summary>
        public string LicenseServerInvalidResponseMessage
        {
            get
            {
                return this.licenseServerInvalidResponseMessage;
            }
            set
            {
                this.licenseServerInvalidResponseMessage = value;
            }
        }

        /// <summary>
        /// Start of nine LimitedFinancialMeans properties, each with its own field. None depends on
        /// another, so any subset can be set without affecting the rest.
        /// </summary>
        public string LimitedFinancialMeans
        {
            get
            {
                return this.limitedFinancialMeans;
            }
            set
            {
                this.limitedFinancialMeans = value;
            }
        }

        public string LimitedFinancialMeansRegistration
        {
            get
            {
                return this.limitedFinancialMeansRegistration;
            }
            set
            {
                this.limitedFinancialMeansRegistration = value;
            }
        }

        public string LimitedFinancialMeansPricing
        {
            get
            {
                return this.limitedFinancialMeansPricing;
            }
            set
            {
                this.limitedFinancialMeansPricing = value;
            }
        }

        /// <summary>
        /// The suffix 11 is part of the identifier only. Nothing computes it, and the property
        /// behaves like its neighbours.
        /// </summary>
        public string LimitedFinancialMeansExplanation11
        {
            get
            {
                return this.limitedFinancialMeansExplanation11;
            }
            set
            {
                this.limitedFinancialMeansExplanation11 = value;
            }
        }

        public string LimitedFinancialMeansMightQualify
        {
            get
            {
                return this.limitedFinancialMeansMightQualify;
            }
            set
            {
                this.limitedFinancialMeansMightQualify = value;
            }
        }

        public string LimitedFinancialMeansWhichBrothersQualify
        {
            get
            {
                return this.limitedFinancialMeansWhichBrothersQualify;
            }
            set
            {
                this.limitedFinancialMeansWhichBrothersQualify = value;
            }
        }

        public string LimitedFinancialMeansWhoQualifies
        {
            get
            {
                return this.limitedFinancialMeansWhoQualifies;
            }
            set
            {
                this.limitedFinancialMeansWhoQualifies = value;
            }
        }

        /// <summary>
        /// No country value is held or compared here. Only the prompt text is stored, and
        /// ConfirmQualify below works the same way.
        /// </summary>
        public string LimitedFinancialMeansConfirmCountry
        {
            get
            {
                return this.limitedFinancialMeansConfirmCountry;
            }
            set
            {
                this.limitedFinancialMeansConfirmCountry = value;
            }
        }

        public string LimitedFinancialMeansConfirmQualify
        {
            get
            {
                return this.limitedFinancialMeansConfirmQualify;
            }
            set
            {
                this.limitedFinancialMeansConfirmQualify = value;
            }
        }

        /// <summary>
        /// Counterpart of NoLiteratureRequestsWaitingToBeDelivered. The two fields are independent,
        /// so choosing which one to show from an actual request count is left to the code that
        /// reads them.
        /// </summary>
        public string LiteratureRequestsWaitingToBeDelivered
        {
            get
            {
                return this.literatureRequestsWaitingToBeDelivered;
            }
            set
            {
                this.literatureRequestsWaitingToBeDelivered = value;
            }
        }

        /// <summary>
        /// Pairs with NoLiteratureRequestsWaitingToBeOrdered in the same way as the delivered pair
        /// above. Neither property counts any requests.
        /// </summary>
        public string LiteratureRequestsWaitingToBeOrdered
        {
            get
            {
                return this.literatureRequestsWaitingToBeOrdered;
            }
            set
            {
                this.literatureRequestsWaitingToBeOrdered = value;
            }
        }

        /// <summary>
        /// The message is split across two fields, Message1 and Message2. Reading one does not
        /// fetch the other, so code that shows both has to read each property.
        /// </summary>
        public string LocalAttachmentNotOpenMessage1
        {
            get
            {
                return this.localAttachmentNotOpenMessage1;
            }
            set
            {
                this.localAttachmentNotOpenMessage1 = value;
            }
        }

        public string LocalAttachmentNotOpenMessage2
        {
            get
            {
                return this.localAttachmentNotOpenMessage2;
            }
            set
            {
                this.localAttachmentNotOpenMessage2 = value;
            }
        }

        /// <summary>
        /// Only the text is stored here. Whether a local need is currently scheduled is not worked
        /// out by this property.
        /// </summary>
        public string LocalNeedCurrentlyScheduledMessage1
        {
            get
            {
                return this.localNeedCurrentlyScheduledMessage1;
            }
            set
            {
                this.localNeedCurrentlyScheduledMessage1 = value;
            }
        }

        /// <summary>
        /// No log is examined. The stored string is returned whether or not any log holds entries.
        /// </summary>
        public string LogEmpty
        {
            get
            {
                return this.logEmpty;
            }
            set
            {
                this.logEmpty = value;
            }
        }

        /// <summary>
        /// Setting or reading this writes no file and checks none; only the message text changes.
        /// </summary>
        public string LogFileSavedSuccessfully
        {
            get
            {
                return this.logFileSavedSuccessfully;
            }
            set
            {
                this.logFileSavedSuccessfully = value;
            }
        }

        public string LoggedInSuccesfully
        {
            get
            {
                return this.loggedInSuccesfully;
            }
            set
            {
                this.loggedInSuccesfully = value;
            }
        }

        public string MajorProblemsPleaseReplyOrContactUs
        {
            get
            {
                return this.majorProblemsPleaseReplyOrContactUs;
            }
            set
            {
                this.majorProblemsPleaseReplyOrContactUs = value;
            }
        }

        /// <summary>
        /// Assigning this text does not read or change any cache setting.
        /// </summary>
        public string MapCacheEnabledMessage
        {
            get
            {
                return this.mapCacheEnabledMessage;
            }
            set
            {
                this.mapCacheEnabledMessage = value;
            }
        }

        public string MapDownloadFailedMessage
        {
            get
            {
                return this.mapDownloadFailedMessage;
            }
            set
            {
                this.mapDownloadFailedMessage = value;
            }
        }

        /// <summary>
        /// No size is measured or compared here, and no size limit is part of this property.
        /// </summary>
        public string MapFileTooBig1
        {
            get
            {
                return this.mapFileTooBig1;
            }
            set
            {
                this.mapFileTooBig1 = value;
            }
        }

        /// <summary>
        /// Like JoinedMaximumCircuits, this stores wording only. No delegate count or maximum is
        /// held or enforced.
        /// </summary>
        public string MaximumDelegatesMessage
        {
            get
            {
                return this.maximumDelegatesMessage;
            }
            set
            {
                this.maximumDelegatesMessage = value;
            }
        }

        /// <summary>
        /// This property does not test any attendance value. An empty or null message string is
        /// stored just like any other.
        /// </summary>
        public string MeetingAttendanceValueEmpty
        {
            get
            {
                return this.meetingAttendanceValueEmpty;
            }
            set
            {
                this.meetingAttendanceValueEmpty = value;
            }
        }

        /// <summary>
        /// Paired with MidweekMeetingDataNotAvailable. The two are separate fields with no link
        /// between them, so setting one neither clears nor switches the other.
        /// </summary>
        public string MidweekMeetingDataAvailable
        {
            get
            {
                return this.midweekMeetingDataAvailable;
            }
            set
            {
                this.midweekMeetingDataAvailable = value;
            }
        }

        public string MidweekMeetingDataNotAvailable
        {
            get
            {
                return this.midweekMeetingDataNotAvailable;
            }
            set
            {
                this.midweekMeetingDataNotAvailable = value;
            }
        }

        /// <summary>
        /// Sits among the M entries rather than under P, so locate it by name.
        /// </summary>
        public string PatientlyWaitUntilMeetingWorkbookDataAvailable
        {
            get
            {
                return this.patientlyWaitUntilMeetingWorkbookDataAvailable;
            }
            set
            {
                this.patientlyWaitUntilMeetingWorkbookDataAvailable = value;
            }
        }

        /// <summary>
        /// Separate from the Person... and Persons... missing-information properties further down.
        /// Each of them keeps its own field.
        /// </summary>
        public string MissingPersonInformation
        {
            get
            {
                return this.missingPersonInformation;
            }
            set
            {
                this.missingPersonInformation = value;
            }
        }

        /// <summary>
        /// MoreInformationPleaseVisitDownload and MoreInformationPleaseSee below are two
        /// independent strings. Changing one does not alter the other.
        /// </summary>
        public string MoreInformationPleaseVisitDownload
        {
            get
            {
                return this.moreInformationPleaseVisitDownload;
            }
            set
            {
                this.moreInformationPleaseVisitDownload = value;
            }
        }

        public string MoreInformationPleaseSee
        {
            get
            {
                return this.moreInformationPleaseSee;
            }
            set
            {
                this.moreInformationPleaseSee = value;
            }
        }

        /// <summary>
        /// No name or email is inspected here. Whatever decides that one is blank is separate from
        /// this text.
        /// </summary>
        public string NameOrEmailBlank
        {
            get
            {
                return this.nameOrEmailBlank;
            }
            set
            {
                this.nameOrEmailBlank = value;
            }
        }

        public string NewMessage
        {
            get
            {
                return this.newMessage;
            }
            set
            {
                this.newMessage = value;
            }
        }

        /// <summary>
        /// The four weeks exist only in the name. No date range is computed or stored by this
        /// property.
        /// </summary>
        public string NextFourWeeksAreScheduled
        {
            get
            {
                return this.nextFourWeeksAreScheduled;
            }
            set
            {
                this.nextFourWeeksAreScheduled = value;
            }
        }

        public string NoAppointedBrothersWithEmail
        {
            get
            {
                return this.noAppointedBrothersWithEmail;
            }
            set
            {
                this.noAppointedBrothersWithEmail = value;
            }
        }

        public string NoCongregationFieldServiceReportsSubmitted
        {
            get
            {
                return this.noCongregationFieldServiceReportsSubmitted;
            }
            set
            {
                this.noCongregationFieldServiceReportsSubmitted = value;
            }
        }

        public string NoCountrySelectedMessage
        {
            get
            {
                return this.noCountrySelectedMessage;
            }
            set
            {
                this.noCountrySelectedMessage = value;
            }
        }

        public string NoDateSelected
        {
            get
            {
                return this.noDateSelected;
            }
            set
            {
                this.noDateSelected = value;
            }
        }

        /// <summary>
        /// NoDataFound and NoDataToRestore below keep independent strings. Restore logic is not
        /// involved in either property.
        /// </summary>
        public string NoDataFound
        {
            get
            {
                return this.noDataFound;
            }
            set
            {
                this.noDataFound = value;
            }
        }

        public string NoDataToRestore
        {
            get
            {
                return this.noDataToRestore;
            }
            set
            {
                this.noDataToRestore = value;
            }
        }

        public string NoGroupsMessage
        {
            get
            {
                return this.noGroupsMessage;
            }
            set
            {
                this.noGroupsMessage = value;
            }
        }

        /// <summary>
        /// Stores text only. No events are checked and nothing is printed when this property is
        /// read.
        /// </summary>
        public string NoInformationToPrintCheckEvents
        {
            get
            {
                return this.noInformationToPrintCheckEvents;
            }
            set
            {
                this.noInformationToPrintCheckEvents = value;
            }
        }

        /// <summary>
        /// Empty-state counterpart of LiteratureRequestsWaitingToBeDelivered. Both fields can hold
        /// text at once, because nothing here makes them exclusive.
        /// </summary>
        public string NoLiteratureRequestsWaitingToBeDelivered
        {
            get
            {
                return this.noLiteratureRequestsWaitingToBeDelivered;
            }
            set
            {
                this.noLiteratureRequestsWaitingToBeDelivered = value;
            }
        }

        public string NoLiteratureRequestsWaitingToBeOrdered
        {
            get
            {
                return this.noLiteratureRequestsWaitingToBeOrdered;
            }
            set
            {
                this.noLiteratureRequestsWaitingToBeOrdered = value;
            }
        }

        public string NoNewAddresses
        {
            get
            {
                return this.noNewAddresses;
            }
            set
            {
                this.noNewAddresses = value;
            }
        }

        public string NoOutlines
        {
            get
            {
                return this.noOutlines;
            }
            set
            {
                this.noOutlines = value;
            }
        }

        /// <summary>
        /// NoPersonsFound and NoPersonsSelected are separate. Neither counts or inspects any person
        /// list.
        /// </summary>
        public string NoPersonsFound
        {
            get
            {
                return this.noPersonsFound;
            }
            set
            {
                this.noPersonsFound = value;
            }
        }

        public string NoPersonsSelected
        {
            get
            {
                return this.noPersonsSelected;
            }
            set
            {
                this.noPersonsSelected = value;
            }
        }

        /// <summary>
        /// NoPublicSpeakerEmail and NoPublicSpeakerEmailMessage are two strings with two fields.
        /// The same pattern repeats for NoPublicTalkCoordinatorFound and its Message variant, so
        /// updating a pair means assigning both members.
        /// </summary>
        public string NoPublicSpeakerEmail
        {
            get
            {
                return this.noPublicSpeakerEmail;
            }
            set
            {
                this.noPublicSpeakerEmail = value;
            }
        }

        public string NoPublicSpeakerEmailMessage
        {
            get
            {
                return this.noPublicSpeakerEmailMessage;
            }
            set
            {
                this.noPublicSpeakerEmailMessage = value;
            }
        }

        public string NoPublicTalkCoordinatorFound
        {
            get
            {
                return this.noPublicTalkCoordinatorFound;
            }
            set
            {
                this.noPublicTalkCoordinatorFound = value;
            }
        }

        public string NoPublicTalkCoordinatorFoundMessage
        {
            get
            {
                return this.noPublicTalkCoordinatorFoundMessage;
            }
            set
            {
                this.noPublicTalkCoordinatorFoundMessage = value;
            }
        }

        public string NoSaveButton
        {
            get
            {
                return this.noSaveButton;
            }
            set
            {
                this.noSaveButton = value;
            }
        }

        /// <summary>
        /// Independent of the OutOfMemoryError group further down. Each of these error texts has
        /// its own field.
        /// </summary>
        public string NotEnoughMemoryError
        {
            get
            {
                return this.notEnoughMemoryError;
            }
            set
            {
                this.notEnoughMemoryError = value;
            }
        }

        /// <summary>
        /// Assigning this text sends or notifies nothing; it only replaces the stored string.
        /// </summary>
        public string NotifyingAllElders
        {
            get
            {
                return this.notifyingAllElders;
            }
            set
            {
                this.notifyingAllElders = value;
            }
        }

        public string NotSendIndividually
        {
            get
            {
                return this.notSendIndividually;
            }
            set
            {
                this.notSendIndividually = value;
            }
        }

        /// <summary>
        /// The property spells COVisits while its field is noUpcomingCoVisits. Keep the differing
        /// case in mind when searching or renaming.
        /// </summary>
        public string NoUpcomingCOVisits
        {
            get
            {
                return this.noUpcomingCoVisits;
            }
            set
            {
                this.noUpcomingCoVisits = value;
            }
        }

        /// <summary>
        /// Sits among the N entries rather than under P. Like every property here, creating a visit
        /// is not part of it; it stores text.
        /// </summary>
        public string PleaseCreateCircuitOverseerVisitInCongregationEvents
        {
            get
            {
                return this.pleaseCreateCircuitOverseerVisitInCongregationEvents;
            }
            set
            {
                this.pleaseCreateCircuitOverseerVisitInCongregationEvents = value;
            }
        }

        /// <summary>
        /// ObtainInformationFromSecretary and ObtainInformationFromServiceOverseer below hold
        /// separate texts and share no state.
        /// </summary>
        public string ObtainInformationFromSecretary
        {
            get
            {
                return this.obtainInformationFromSecretary;
            }
            set
            {
                this.obtainInformationFromSecretary = value;
            }
        }

        public string ObtainInformationFromServiceOverseer
        {
            get
            {
                return this.obtainInformationFromServiceOverseer;
            }
            set
            {
                this.obtainInformationFromServiceOverseer = value;
            }
        }

        /// <summary>
        /// No role or permission is checked by this property or by
        /// OnlyCongregationAdministratorsCanChangeThis. Both carry message text only.
        /// </summary>
        public string OnlyCongregationAdministratorsDoThis
        {
            get
            {
                return this.onlyCongregationAdministratorsDoThis;
            }
            set
            {
                this.onlyCongregationAdministratorsDoThis = value;
            }
        }

        public string OnlyCongregationAdministratorsCanChangeThis
        {
            get
            {
                return this.onlyCongregationAdministratorsCanChangeThis;
            }
            set
            {
                this.onlyCongregationAdministratorsCanChangeThis = value;
            }
        }

        /// <summary>
        /// The 50 appears in the name only. This property neither counts territories nor stops a
        /// deletion, so a limit and this text have to be changed separately.
        /// </summary>
        public string OnlyDelete50Territories
        {
            get
            {
                return this.onlyDelete50Territories;
            }
            set
            {
                this.onlyDelete50Territories = value;
            }
        }

        /// <summary>
        /// A full form and a Short form are kept as two fields. Updating one wording does not
        /// update the other.
        /// </summary>
        public string OnlyOneCongregationAdministrator
        {
            get
            {
                return this.onlyOneCongregationAdministrator;
            }
            set
            {
                this.onlyOneCongregationAdministrator = value;
            }
        }

        public string OnlyOneCongregationAdministratorShort
        {
            get
            {
                return this.onlyOneCongregationAdministratorShort;
            }
            set
            {
                this.onlyOneCongregationAdministratorShort = value;
            }
        }

        /// <summary>
        /// Enabling sharing is not done or checked here. The property stores and returns the text.
        /// </summary>
        public string OnlyEldersCanEnableCongregationSharing
        {
            get
            {
                return this.onlyEldersCanEnableCongregationSharing;
            }
            set
            {
                this.onlyEldersCanEnableCongregationSharing = value;
            }
        }

        /// <summary>
        /// OpenCongregationFromSharing, OpenNow and OpenedCongregation are three separate strings.
        /// Reading them opens nothing.
        /// </summary>
        public string OpenCongregationFromSharing
        {
            get
            {
                return this.openCongregationFromSharing;
            }
            set
            {
                this.openCongregationFromSharing = value;
            }
        }

        public string OpenNow
        {
            get
            {
                return this.openNow;
            }
            set
            {
                this.openNow = value;
            }
        }

        public string OpenedCongregation
        {
            get
            {
                return this.openedCongregation;
            }
            set
            {
                this.openedCongregation = value;
            }
        }

        public string OtherRegistrationQuestions
        {
            get
            {
                return this.otherRegistrationQuestions;
            }
            set
            {
                this.otherRegistrationQuestions = value;
            }
        }

        /// <summary>
        /// Heads six related properties: OutOfMemoryError, Message1, MessageOptions and Option1 to
        /// Option3. Each is independent, and nothing here combines them into one text or decides
        /// how many options are shown.
        /// </summary>
        public string OutOfMemoryError
        {
            get
            {
                return this.outOfMemoryError;
            }
            set
            {
                this.outOfMemoryError = value;
            }
        }

        public string OutOfMemoryErrorMessage1
        {
            get
            {
                return this.outOfMemoryErrorMessage1;
            }
            set
            {
                this.outOfMemoryErrorMessage1 = value;
            }
        }

        public string OutOfMemoryErrorMessageOptions
        {
            get
            {
                return this.outOfMemoryErrorMessageOptions;
            }
            set
            {
                this.outOfMemoryErrorMessageOptions = value;
            }
        }

        /// <summary>
        /// Option1, Option2 and Option3 are numbered by name only. Assigning one leaves the other
        /// two and MessageOptions unchanged.
        /// </summary>
        public string OutOfMemoryErrorMessageOption1
        {
            get
            {
                return this.outOfMemoryErrorMessageOption1;
            }
            set
            {
                this.outOfMemoryErrorMessageOption1 = value;
            }
        }

        public string OutOfMemoryErrorMessageOption2
        {
            get
            {
                return this.outOfMemoryErrorMessageOption2;
            }
            set
            {
                this.outOfMemoryErrorMessageOption2 = value;
            }
        }

        public string OutOfMemoryErrorMessageOption3
        {
            get
            {
                return this.outOfMemoryErrorMessageOption3;
            }
            set
            {
                this.outOfMemoryErrorMessageOption3 = value;
            }
        }

        /// <summary>
        /// Setting this overwrites nothing except the stored string. OverwriteAllSelectedParts
        /// below works the same way, with its own field.
        /// </summary>
        public string OverwriteAllSelectedDuties
        {
            get
            {
                return this.overwriteAllSelectedDuties;
            }
            set
            {
                this.overwriteAllSelectedDuties = value;
            }
        }

        public string OverwriteAllSelectedParts
        {
            get
            {
                return this.overwriteAllSelectedParts;
            }
            set
            {
                this.overwriteAllSelectedParts = value;
            }
        }

        /// <summary>
        /// The 2 suffix is part of the identifier. No password is validated by this property.
        /// </summary>
        public string PasswordNotValid2
        {
            get
            {
                return this.passwordNotValid2;
            }
            set
            {
                this.passwordNotValid2 = value;
            }
        }

        public string PasswordProtectMessage
        {
            get
            {
                return this.passwordProtectMessage;
            }
            set
            {
                this.passwordProtectMessage = value;
            }
        }

        /// <summary>
        /// PasswordRecoveryEmail and PasswordRecoveryEmailMessage are two fields. No email is sent
        /// or checked when either one is read or set.
        /// </summary>
        public string PasswordRecoveryEmail
        {
            get
            {
                return this.passwordRecoveryEmail;
            }
            set
            {
                this.passwordRecoveryEmail = value;
            }
        }

        public string PasswordRecoveryEmailMessage
        {
            get
            {
                return this.passwordRecoveryEmailMessage;
            }
            set
            {
                this.passwordRecoveryEmailMessage = value;
            }
        }

        public string PasswordResetMessage
        {
            get
            {
                return this.passwordResetMessage;
            }
            set
            {
                this.passwordResetMessage = value;
            }
        }

        /// <summary>
        /// No passwords are compared here; only the mismatch wording is stored.
        /// </summary>
        public string PasswordsNotMatch
        {
            get
            {
                return this.passwordsNotMatch;
            }
            set
            {
                this.passwordsNotMatch = value;
            }
        }

        /// <summary>
        /// No data is deleted when this is read or set. The same holds for the sharing-server
        /// removal text below.
        /// </summary>
        public string PermanentlyDeleteData
        {
            get
            {
                return this.permanentlyDeleteData;
            }
            set
            {
                this.permanentlyDeleteData = value;
            }
        }

        public string PermanentlyRemoveDataFromSharingServer
        {
            get
            {
                return this.permanentlyRemoveDataFromSharingServer;
            }
            set
            {
                this.permanentlyRemoveDataFromSharingServer = value;
            }
        }

        /// <summary>
        /// Holds wording only. No assignments are looked up for any weekend.
        /// </summary>
        public string PersonAlreadyHasAssignmentThisWeekend
        {
            get
            {
                return this.personAlreadyHasAssignmentThisWeekend;
            }
            set
            {
                this.personAlreadyHasAssignmentThisWeekend = value;
            }
        }

        public string PersonAlreadyPartOfFamily
        {
            get
            {
                return this.personAlreadyPartOfFamily;
            }
            set
            {
                this.personAlreadyPartOfFamily = value;
            }
        }

        /// <summary>
        /// PersonHasPartsWhileAway and PersonHasFuturePublicTalks keep separate texts, and neither
        /// queries a schedule.
        /// </summary>
        public string PersonHasPartsWhileAway
        {
            get
            {
                return this.personHasPartsWhileAway;
            }
            set
            {
                this.personHasPartsWhileAway = value;
            }
        }

        public string PersonHasFuturePublicTalks
        {
            get
            {
                return this.personHasFuturePublicTalks;
            }
            set
            {
                this.personHasFuturePublicTalks = value;
            }
        }

        /// <summary>
        /// A two-part wording held in separate fields, OutstandingItems and Continue. Code that
        /// shows both has to read each property.
        /// </summary>
        public string PersonMoveOrDeleteOutstandingItems
        {
            get
            {
                return this.personMoveOrDeleteOutstandingItems;
            }
            set
            {
                this.personMoveOrDeleteOutstandingItems = value;
            }
        }

        public string PersonMoveOrDeleteContinue
        {
            get
            {
                return this.personMoveOrDeleteContinue;
            }
            set
            {
                this.personMoveOrDeleteContinue = value;
            }
        }

        /// <summary>
        /// No territory assignments are read here; the property returns only its stored string.
        /// </summary>
        public string PersonHasCurrentTerritoryAssignments
        {
            get
            {
                return this.personHasCurrentTerritoryAssignments;
            }
            set
            {
                this.personHasCurrentTerritoryAssignments = value;
            }
        }

        /// <summary>
        /// Singular Person... and plural Persons... forms are separate properties with separate
        /// fields. Choosing the right one for a count of one or more is not done here, and the same
        /// split applies to the emergency-contact and group pairs below.
        /// </summary>
        public string PersonMissingPersonalInformation
        {
            get
            {
                return this.personMissingPersonalInformation;
            }
            set
            {
                this.personMissingPersonalInformation = value;
            }
        }

        public string PersonsMissingPersonalInformation
        {
            get
            {
                return this.personsMissingPersonalInformation;
            }
            set
            {
                this.personsMissingPersonalInformation = value;
            }
        }

        public string PersonMissingEmergencyContactInformation
        {
            get
            {
                return this.personMissingEmergencyContactInformation;
            }
            set
            {
                this.personMissingEmergencyContactInformation = value;
            }
        }

        public string PersonsMissingEmergencyContactInformation
        {
            get
            {
                return this.personsMissingEmergencyContactInformation;
            }
            set
            {
                this.personsMissingEmergencyContactInformation = value;
            }
        }

        /// <summary>
        /// Independent of MissingPersonInformation above and of the more specific Persons... texts
        /// around it.
        /// </summary>
        public string PersonsMissingInformation
        {
            get
            {
                return this.personsMissingInformation;
            }
            set
            {
                this.personsMissingInformation = value;
            }
        }

        /// <summary>
        /// The singular and plural forms of this group notice differ only in their prefix, and each
        /// is set on its own.
        /// </summary>
        public string PersonNotAssignedGroup
        {
            get
            {
                return this.personNotAssignedGroup;
            }
            set
            {
                this.personNotAssignedGroup = value;
            }
        }

        public string PersonsNotAssignedGroup
        {
            get
            {
                return this.personsNotAssignedGroup;
            }
            set
            {
                this.personsNotAssignedGroup = value;
            }
        }

        /// <summary>
        /// Marks nothing as removed. The property stores and returns message text.
        /// </summary>
        public string PersonSetRemoved
        {
            get
            {
                return this.personSetRemoved;
            }
            set
            {
                this.personSetRemoved = value;
            }
        }

        public string PleaseAddSomeCongregationPersons
        {
            get
            {
                return this.pleaseAddSomeCongregationPersons;
            }
            set
            {
                this.pleaseAddSomeCongregationPersons = value;
            }
        }

        /// <summary>
        /// Like IsThisCorrect, this stores a prompt only and records no confirmation.
        /// </summary>
        public string PleaseCarefullyCheckAndConfirm
        {
            get
            {
                return this.pleaseCarefullyCheckAndConfirm;
            }
            set
            {
                this.pleaseCarefullyCheckAndConfirm = value;
            }
        }

        /// <summary>
        /// No circuit value is held or changed here; only the message text is kept.
        /// </summary>
        public string PleaseChangeCircuitInPublicSpeakerSharing
        {
            get
            {
                return this.pleaseChangeCircuitInPublicSpeakerSharing;
            }
            set
            {
                this.pleaseChangeCircuitInPublicSpeakerSharing = value;
            }
        }

        public string PleaseCheckAppLogs
        {
            get
            {
                return this.pleaseCheckAppLogs;
            }
            set
            {
                this.pleaseCheckAppLogs = value;
            }
        }

        public string PleaseCheckInformationMessage
        {
            get
            {
                return this.pleaseCheckInformationMessage;
            }
            set
            {
                this.pleaseCheckInformationMessage = value;
            }
        }

        /// <summary>
        /// Connecting is not attempted by this property. It stores the wording shown for that case.
        /// </summary>
        public string PleaseConnectToYourCongregation
        {
            get
            {
                return this.pleaseConnectToYourCongregation;
            }
            set
            {
                this.pleaseConnectToYourCongregation = value;
            }
        }

        /// <summary>
        /// The property spells PIN1 while its field is pleaseCreateCongregationPin1. Searches and
        /// renames must account for the case difference.
        /// </summary>
        public string PleaseCreateCongregationPIN1
        {
            get
            {
                return this.pleaseCreateCongregationPin1;
            }
            set
            {
                this.pleaseCreateCongregationPin1 = value;
            }
        }

        /// <summary>
        /// Creating a password is not part of this property. It shares no state with
        /// PleaseDoNotForgetPassword below.
        /// </summary>
        public string PleaseCreateCongregationSharingPassword
        {
            get
            {
                return this.pleaseCreateCongregationSharingPassword;
            }
            set
            {
                this.pleaseCreateCongregationSharingPassword = value;
            }
        }

        public string PleaseDoNotForgetPassword
        {
            get
            {
                return this.pleaseDoNotForgetPassword;
            }
            set
            {
                this.pleaseDoNotForgetPassword = value;
            }
        }

        /// <summary>
        /// The property is written PleaseDoNotUsejwpubEmail, with a lowercase j, while its field
        /// uses Jwpub. Match each name exactly in references.
        /// </summary>
        public string PleaseDoNotUsejwpubEmail
        {
            get
            {
                return this.pleaseDoNotUseJwpubEmail;
            }
            set
            {
                this.pleaseDoNotUseJwpubEmail = value;
            }
        }

        /// <summary>
        /// Stores the message wording only. No public talk data is edited or read here.
        /// </summary>
        public string PleaseEditLocalPublicTalksUsingPublicTalksLocal
        {
            get
            {
                return this.pleaseEditLocalPublicTalksUsingPublicTalksLocal;
            }
            set
            {
                this.pleaseEditLocalPublicTalksUsingPublicTalksLocal = value;
            }
        }

        /// <summary>
        /// As with PleaseCreateCongregationPIN1, the property's PIN differs in case from its
        /// field's Pin.
        /// </summary>
        public string PleaseEnterCongregationPIN
        {
            get
            {
                return this.pleaseEnterCongregationPin;
            }
            set
            {
                this.pleaseEnterCongregationPin = value;
            }
        }

        /// <summary>
        /// Last property in this block. It is independent of InvalidEmail, and no address is
        /// checked by either.
        /// </summary>
        public string PleaseEnterValidEmail
        {
            get
            {
                return this.pleaseEnterValidEmail;
            }
            set
            {
                this.pleaseEnterValidEmail = value;
            }
        }
    }

}
