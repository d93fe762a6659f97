/*
 * Holds a set of named string values on ProgramUI, each exposed as a read-write property over its
 * own backing field. Every getter returns its field unchanged, and every setter overwrites that
 * field with the incoming value. No accessor validates, trims, formats, falls back to a default or
 * raises a change notification. Properties share no state with one another, so they can be written
 * and read in any order, and a read always returns exactly the last value written to that same
 * property, null included.
 */
namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        // Properties
        public string SwissFranc
        {
            // Returns the stored string reference as is; because .NET strings are immutable, a
            // caller holding the result cannot change what later reads of SwissFranc return.
            get
            {
                return this.swissFrancValue;
            }

            // Stores the incoming value directly, with no null check, trimming or length limit, so
            // whatever the caller passes, null included, is what the getter hands back.
            set
            {
                swissFrancValue = value;
            }
        }

        public string TanzanianShilling
        {
            // Reads only tanzanianShillingValue, so the result is independent of SwissFranc and
            // every other property here.
            get
            {
                return this.tanzanianShillingValue;
            }

            set
            {
                // Assigns even when the new value equals the current one; no comparison is made
                // and nothing else runs as a side effect.
                tanzanianShillingValue = value;
            }
        }

        public string TrinidadTobagoDollar
        {
            // The getter qualifies the field with this while the setter does not; both name the
            // same instance field, because a setter introduces only the value parameter and
            // nothing shadows the field.
            get
            {
                return this.trinidadTobagoDollarValue;
            }

            set
            {
                // Overwrites the previous string outright, and the old one is no longer reachable
                // through this property.
                trinidadTobagoDollarValue = value;
            }
        }

        public string UnitedArabEmiratesDirham
        {
            // No lock guards this field; reference reads are atomic in .NET, so a concurrent
            // reader gets either the old or the new string, never a partial one.
            get
            {
                return this.unitedArabEmiratesDirhamValue;
            }

            set
            {
                // If two threads set this at once, whichever assignment runs last is kept, since
                // nothing orders or merges the writes.
                unitedArabEmiratesDirhamValue = value;
            }
        }

        public string UruguayanPeso
        {
            // Has no side effects, so reading it repeatedly, for example on every redraw, costs
            // only a field load.
            get
            {
                return this.uruguayanPesoValue;
            }

            set
            {
                // Whitespace and line breaks in the value are kept exactly, because the setter
                // does no normalisation.
                uruguayanPesoValue = value;
            }
        }

        /// <summary>
        /// AM and PM below are backed by separate fields (amValue and pmValue), so writing one
        /// never changes the other.
        /// </summary>
        public string AM
        {
            get
            {
                return this.amValue;
            }

            set
            {
                // Stores the value in amValue only; an empty string and null are stored as given
                // and stay distinct on read.
                amValue = value;
            }
        }

        public string PM
        {
            get
            {
                return this.pmValue;
            }

            set
            {
                // Writes pmValue only; nothing here checks that AM and PM hold different strings.
                pmValue = value;
            }
        }

        /// <summary>
        /// Both accessors use activePersonsOnlyValue, so a value written here is the value read
        /// back.
        /// </summary>
        public string ActivePersonsOnly
        {
            get
            {
                return this.activePersonsOnlyValue;
            }

            set
            {
                activePersonsOnlyValue = value;
            }
        }

        /// <summary>
        /// The numeral 1 is part of both the property name and its field name; both accessors name
        /// that field in full, so renaming the field means changing the getter and the setter
        /// together.
        /// </summary>
        public string ActivePublishersExplanation1
        {
            get
            {
                return this.activePublishersExplanation1Value;
            }

            set
            {
                // No length limit applies, so a long value is stored and returned whole.
                activePublishersExplanation1Value = value;
            }
        }

        /// <summary>
        /// Backed by addOrEditPublicTalkOutlinesValue alone; reading it never triggers loading or
        /// building a value.
        /// </summary>
        public string AddOrEditPublicTalkOutlines
        {
            get
            {
                return this.addOrEditPublicTalkOutlinesValue;
            }

            set
            {
                addOrEditPublicTalkOutlinesValue = value;
            }
        }

        /// <summary>
        /// Kept separate from AddOrEditPublicTalkOutlines above; the two share no field and neither
        /// setter touches the other.
        /// </summary>
        public string AddOrRemoveLocalPublicSpeakers
        {
            get
            {
                return this.addOrRemoveLocalPublicSpeakersValue;
            }

            set
            {
                addOrRemoveLocalPublicSpeakersValue = value;
            }
        }

        /// <summary>
        /// Returns the field with no fallback, so if null was last stored, null is what callers
        /// receive.
        /// </summary>
        public string AddTheMemorialInCongregationEvents
        {
            get
            {
                return this.addTheMemorialInCongregationEventsValue;
            }

            set
            {
                addTheMemorialInCongregationEventsValue = value;
            }
        }

        /// <summary>
        /// AffectAllSharedPersons, AffectAllSharedCongregations and AffectAllAppUsers each have
        /// their own field, so setting one leaves the other two unchanged.
        /// </summary>
        public string AffectAllSharedPersons
        {
            get
            {
                return this.affectAllSharedPersonsValue;
            }

            set
            {
                affectAllSharedPersonsValue = value;
            }
        }

        /// <summary>
        /// Reads affectAllSharedCongregationsValue only, never the persons or app-users fields next
        /// to it.
        /// </summary>
        public string AffectAllSharedCongregations
        {
            get
            {
                return this.affectAllSharedCongregationsValue;
            }

            set
            {
                affectAllSharedCongregationsValue = value;
            }
        }

        /// <summary>
        /// The third of the Affect properties; like the other two, it is a plain field read and
        /// write with no coupling.
        /// </summary>
        public string AffectAllAppUsers
        {
            get
            {
                return this.affectAllAppUsersValue;
            }

            set
            {
                affectAllAppUsersValue = value;
            }
        }

        /// <summary>
        /// AllAppointedBrothers and AllAppointedBrothersInYourCongregation use different fields, so
        /// the longer name is not derived from the shorter one.
        /// </summary>
        public string AllAppointedBrothers
        {
            get
            {
                return this.allAppointedBrothersValue;
            }

            set
            {
                allAppointedBrothersValue = value;
            }
        }

        /// <summary>
        /// Returns its own field as stored; nothing combines it with AllAppointedBrothers at read
        /// time.
        /// </summary>
        public string AllAppointedBrothersInYourCongregation
        {
            get
            {
                return this.allAppointedBrothersInYourCongregationValue;
            }

            set
            {
                allAppointedBrothersInYourCongregationValue = value;
            }
        }

        /// <summary>
        /// Plain field access; nothing here checks whether any related data is actually in the
        /// state the name describes.
        /// </summary>
        public string AllCongregationFieldServiceReportsSubmitted
        {
            get
            {
                return this.allCongregationFieldServiceReportsSubmittedValue;
            }

            set
            {
                allCongregationFieldServiceReportsSubmittedValue = value;
            }
        }

        /// <summary>
        /// Returns allDutiesScheduledValue unchanged, whatever string was last assigned.
        /// </summary>
        public string AllDutiesScheduled
        {
            get
            {
                return this.allDutiesScheduledValue;
            }

            set
            {
                allDutiesScheduledValue = value;
            }
        }

        /// <summary>
        /// Holds a single string in allFieldServiceGroupsHaveOverseerAssistantValue; no computation
        /// runs on get or set.
        /// </summary>
        public string AllFieldServiceGroupsHaveOverseerAssistant
        {
            get
            {
                return this.allFieldServiceGroupsHaveOverseerAssistantValue;
            }

            set
            {
                allFieldServiceGroupsHaveOverseerAssistantValue = value;
            }
        }

        /// <summary>
        /// Separate from AllCongregationFieldServiceReportsSubmitted above; each keeps its own
        /// field.
        /// </summary>
        public string AllFieldServiceReportsReceived
        {
            get
            {
                return this.allFieldServiceReportsReceivedValue;
            }

            set
            {
                allFieldServiceReportsReceivedValue = value;
            }
        }

        /// <summary>
        /// Setting this has no effect on AllDutiesScheduled or any other All property.
        /// </summary>
        public string AllFieldServiceScheduled
        {
            get
            {
                return this.allFieldServiceScheduledValue;
            }

            set
            {
                allFieldServiceScheduledValue = value;
            }
        }

        /// <summary>
        /// AllowSubmitNewAddresses and AllowTerritoryRequests are string properties, not flags; the
        /// setter stores any text, with no parsing into a true or false value.
        /// </summary>
        public string AllowSubmitNewAddresses
        {
            get
            {
                return this.allowSubmitNewAddressesValue;
            }

            set
            {
                allowSubmitNewAddressesValue = value;
            }
        }

        /// <summary>
        /// Backed by allowTerritoryRequestsValue alone, independent of AllowSubmitNewAddresses.
        /// </summary>
        public string AllowTerritoryRequests
        {
            get
            {
                return this.allowTerritoryRequestsValue;
            }

            set
            {
                allowTerritoryRequestsValue = value;
            }
        }

        /// <summary>
        /// Returns allPartsAreScheduledValue as stored; no check that the value is non-empty.
        /// </summary>
        public string AllPartsAreScheduled
        {
            get
            {
                return this.allPartsAreScheduledValue;
            }

            set
            {
                allPartsAreScheduledValue = value;
            }
        }

        /// <summary>
        /// Separate field from AllPartsAreScheduled, so the two can hold unrelated strings.
        /// </summary>
        public string AllPublicTalksScheduled
        {
            get
            {
                return this.allPublicTalksScheduledValue;
            }

            set
            {
                allPublicTalksScheduledValue = value;
            }
        }

        /// <summary>
        /// The getter and setter name the same long field,
        /// allPublishersAssignedFieldServiceGroupValue, keeping reads and writes paired.
        /// </summary>
        public string AllPublishersAssignedFieldServiceGroup
        {
            get
            {
                return this.allPublishersAssignedFieldServiceGroupValue;
            }

            set
            {
                allPublishersAssignedFieldServiceGroupValue = value;
            }
        }

        /// <summary>
        /// No caching or lazy work: each read goes straight to the field.
        /// </summary>
        public string AllPublishersPersonalInformationUpToDate
        {
            get
            {
                return this.allPublishersPersonalInformationUpToDateValue;
            }

            set
            {
                allPublishersPersonalInformationUpToDateValue = value;
            }
        }

        /// <summary>
        /// Stores the value as given, so a caller wanting a default for null must supply it before
        /// assigning.
        /// </summary>
        public string AllPublishersHaveEmergencyContactInformation
        {
            get
            {
                return this.allPublishersHaveEmergencyContactInformationValue;
            }

            set
            {
                allPublishersHaveEmergencyContactInformationValue = value;
            }
        }

        /// <summary>
        /// Backed by a single field; the getter does no lookups of its own.
        /// </summary>
        public string AllRequestedSpeakersUnavailableAllRequestedDates
        {
            get
            {
                return this.allRequestedSpeakersUnavailableAllRequestedDatesValue;
            }

            set
            {
                allRequestedSpeakersUnavailableAllRequestedDatesValue = value;
            }
        }

        /// <summary>
        /// Independent of AffectAllSharedPersons; the two share no field.
        /// </summary>
        public string AllSharedPersonsRecentlyConnected
        {
            get
            {
                return this.allSharedPersonsRecentlyConnectedValue;
            }

            set
            {
                allSharedPersonsRecentlyConnectedValue = value;
            }
        }

        /// <summary>
        /// Same plain pattern as the other All properties: read and write one field, nothing else.
        /// </summary>
        public string AllWeekendAssignmentsScheduled
        {
            get
            {
                return this.allWeekendAssignmentsScheduledValue;
            }

            set
            {
                allWeekendAssignmentsScheduledValue = value;
            }
        }

        /// <summary>
        /// Writes alsoDisableNWPAppValue only; it holds text, not a boolean, so nothing is enabled
        /// or disabled by setting it.
        /// </summary>
        public string AlsoDisableNWPApp
        {
            get
            {
                return this.alsoDisableNWPAppValue;
            }

            set
            {
                alsoDisableNWPAppValue = value;
            }
        }

        /// <summary>
        /// AlsoRemoveCongregationSharing and AlsoRemoveFamily keep separate fields and never affect
        /// each other.
        /// </summary>
        public string AlsoRemoveCongregationSharing
        {
            get
            {
                return this.alsoRemoveCongregationSharingValue;
            }

            set
            {
                alsoRemoveCongregationSharingValue = value;
            }
        }

        /// <summary>
        /// Returns alsoRemoveFamilyValue unchanged; no trimming on read either.
        /// </summary>
        public string AlsoRemoveFamily
        {
            get
            {
                return this.alsoRemoveFamilyValue;
            }

            set
            {
                alsoRemoveFamilyValue = value;
            }
        }

        /// <summary>
        /// The Region and CongregationPIN variants of AppAllUsersDisconnectReconnect use distinct
        /// fields, so each must be set on its own.
        /// </summary>
        public string AppAllUsersDisconnectReconnectRegionMessage
        {
            get
            {
                return this.appAllUsersDisconnectReconnectRegionMessageValue;
            }

            set
            {
                appAllUsersDisconnectReconnectRegionMessageValue = value;
            }
        }

        /// <summary>
        /// Reads only its own field; nothing here shares it with the Region variant.
        /// </summary>
        public string AppAllUsersDisconnectReconnectCongregationPINMessage
        {
            get
            {
                return this.appAllUsersDisconnectReconnectCongregationPINMessageValue;
            }

            set
            {
                appAllUsersDisconnectReconnectCongregationPINMessageValue = value;
            }
        }

        /// <summary>
        /// No validation on set, so an empty or null value replaces any earlier text.
        /// </summary>
        public string AppChangeAppRegionMessage
        {
            get
            {
                return this.appChangeAppRegionMessageValue;
            }

            set
            {
                appChangeAppRegionMessageValue = value;
            }
        }

        /// <summary>
        /// The suffix 11 appears in both property and field names; the property name stands as
        /// written, and any rename must keep the field reference in step.
        /// </summary>
        public string AppCongregationPINProblem11Message
        {
            get
            {
                return this.appCongregationPINProblem11MessageValue;
            }

            set
            {
                appCongregationPINProblem11MessageValue = value;
            }
        }

        /// <summary>
        /// A separate field from the 11 variant, so the two messages are stored and read
        /// independently.
        /// </summary>
        public string AppCongregationPINProblem2Message
        {
            get
            {
                return this.appCongregationPINProblem2MessageValue;
            }

            set
            {
                appCongregationPINProblem2MessageValue = value;
            }
        }

        /// <summary>
        /// AppCongregationPINFixMessage1 through 6 (with 44 in place of 4) are individual
        /// properties, not an indexed collection, so adding another means adding a property and its
        /// own field.
        /// </summary>
        public string AppCongregationPINFixMessage1
        {
            get
            {
                return this.appCongregationPINFixMessage1Value;
            }

            set
            {
                appCongregationPINFixMessage1Value = value;
            }
        }

        /// <summary>
        /// Backed by appCongregationPINFixMessage2Value alone; setting it leaves 1 and 3 unchanged.
        /// </summary>
        public string AppCongregationPINFixMessage2
        {
            get
            {
                return this.appCongregationPINFixMessage2Value;
            }

            set
            {
                appCongregationPINFixMessage2Value = value;
            }
        }

        /// <summary>
        /// Plain field read; returns null if null was the last value written.
        /// </summary>
        public string AppCongregationPINFixMessage3
        {
            get
            {
                return this.appCongregationPINFixMessage3Value;
            }

            set
            {
                appCongregationPINFixMessage3Value = value;
            }
        }

        public string AppCongregationPINFixMessage44
        {
            get
            {
                return this.appCongregationPINFixMessage44Value;
            }

            set
            {
                appCongregationPINFixMessage44Value = value;
            }
        }

        /// <summary>
        /// Independent of the other Fix properties; no ordering of writes is needed.
        /// </summary>
        public string AppCongregationPINFixMessage5
        {
            get
            {
                return this.appCongregationPINFixMessage5Value;
            }

            set
            {
                appCongregationPINFixMessage5Value = value;
            }
        }

        /// <summary>
        /// Last of the Fix series, with the same get and set pattern as the rest.
        /// </summary>
        public string AppCongregationPINFixMessage6
        {
            get
            {
                return this.appCongregationPINFixMessage6Value;
            }

            set
            {
                appCongregationPINFixMessage6Value = value;
            }
        }

        /// <summary>
        /// The two Reminder properties keep separate fields, so each must be assigned on its own.
        /// </summary>
        public string AppCongregationPINReminderMessage1
        {
            get
            {
                return this.appCongregationPINReminderMessage1Value;
            }

            set
            {
                appCongregationPINReminderMessage1Value = value;
            }
        }

        /// <summary>
        /// Reads appCongregationPINReminderMessage2Value only, never the first reminder field.
        /// </summary>
        public string AppCongregationPINReminderMessage2
        {
            get
            {
                return this.appCongregationPINReminderMessage2Value;
            }

            set
            {
                appCongregationPINReminderMessage2Value = value;
            }
        }

        /// <summary>
        /// AppDataAutomaticallyRefreshed and AppDevicesAutomaticallyRefreshed are distinct
        /// properties with distinct fields.
        /// </summary>
        public string AppDataAutomaticallyRefreshed
        {
            get
            {
                return this.appDataAutomaticallyRefreshedValue;
            }

            set
            {
                appDataAutomaticallyRefreshedValue = value;
            }
        }

        /// <summary>
        /// WaitingToReceive messages 1 to 3 are stored separately; nothing joins them into one
        /// string.
        /// </summary>
        public string AppDataWaitingToReceiveMessage1
        {
            get
            {
                return this.appDataWaitingToReceiveMessage1Value;
            }

            set
            {
                appDataWaitingToReceiveMessage1Value = value;
            }
        }

        /// <summary>
        /// Setting this leaves the first and third WaitingToReceive values as they were.
        /// </summary>
        public string AppDataWaitingToReceiveMessage2
        {
            get
            {
                return this.appDataWaitingToReceiveMessage2Value;
            }

            set
            {
                appDataWaitingToReceiveMessage2Value = value;
            }
        }

        /// <summary>
        /// Stores and returns its own field, with no formatting placeholders filled in.
        /// </summary>
        public string AppDataWaitingToReceiveMessage3
        {
            get
            {
                return this.appDataWaitingToReceiveMessage3Value;
            }

            set
            {
                appDataWaitingToReceiveMessage3Value = value;
            }
        }

        /// <summary>
        /// Any text, including text with braces, is stored verbatim, since no formatting call runs
        /// in these accessors.
        /// </summary>
        public string AppDataCouldNotBeImportedCheckMessage
        {
            get
            {
                return this.appDataCouldNotBeImportedCheckMessageValue;
            }

            set
            {
                appDataCouldNotBeImportedCheckMessageValue = value;
            }
        }

        /// <summary>
        /// Backed by appDevicesAutomaticallyRefreshedValue; unrelated to
        /// AppDataAutomaticallyRefreshed.
        /// </summary>
        public string AppDevicesAutomaticallyRefreshed
        {
            get
            {
                return this.appDevicesAutomaticallyRefreshedValue;
            }

            set
            {
                appDevicesAutomaticallyRefreshedValue = value;
            }
        }

        /// <summary>
        /// Only a numbered 1 variant exists in this class for AppDisableAppAccessMessage; its field
        /// carries the same suffix.
        /// </summary>
        public string AppDisableAppAccessMessage1
        {
            get
            {
                return this.appDisableAppAccessMessage1Value;
            }

            set
            {
                appDisableAppAccessMessage1Value = value;
            }
        }

        /// <summary>
        /// Returns the stored string; nothing here performs the retry its name mentions.
        /// </summary>
        public string AppErrorPleaseTryAgain
        {
            get
            {
                return this.appErrorPleaseTryAgainValue;
            }

            set
            {
                appErrorPleaseTryAgainValue = value;
            }
        }

        /// <summary>
        /// AppExperiencedError and its Step properties are independent fields; setting the heading
        /// does not touch any step.
        /// </summary>
        public string AppExperiencedError
        {
            get
            {
                return this.appExperiencedErrorValue;
            }

            set
            {
                appExperiencedErrorValue = value;
            }
        }

        /// <summary>
        /// AppExperiencedErrorStep1 through 6 use the suffixes 1, 2, 3, 444, 55 and 6 as written,
        /// each paired with a field of the same suffix.
        /// </summary>
        public string AppExperiencedErrorStep1
        {
            get
            {
                return this.appExperiencedErrorStep1Value;
            }

            set
            {
                appExperiencedErrorStep1Value = value;
            }
        }

        public string AppExperiencedErrorStep2
        {
            get
            {
                return this.appExperiencedErrorStep2Value;
            }

            set
            {
                appExperiencedErrorStep2Value = value;
            }
        }

        public string AppExperiencedErrorStep3
        {
            get
            {
                return this.appExperiencedErrorStep3Value;
            }

            set
            {
                appExperiencedErrorStep3Value = value;
            }
        }

        /// <summary>
        /// The suffix is 444 in both names; the property name stands as written.
        /// </summary>
        public string AppExperiencedErrorStep444
        {
            get
            {
                return this.appExperiencedErrorStep444Value;
            }

            set
            {
                appExperiencedErrorStep444Value = value;
            }
        }

        /// <summary>
        /// The suffix is 55 in both names; any rename has to keep the field reference matched.
        /// </summary>
        public string AppExperiencedErrorStep55
        {
            get
            {
                return this.appExperiencedErrorStep55Value;
            }

            set
            {
                appExperiencedErrorStep55Value = value;
            }
        }

        /// <summary>
        /// Last step property, with the same plain field access as the others.
        /// </summary>
        public string AppExperiencedErrorStep6
        {
            get
            {
                return this.appExperiencedErrorStep6Value;
            }

            set
            {
                appExperiencedErrorStep6Value = value;
            }
        }

        /// <summary>
        /// Stores a plain string with no parsing or format check, so a malformed value is kept and
        /// returned as given.
        /// </summary>
        public string AppInternetConnectionErrorHelpLink
        {
            get
            {
                return this.appInternetConnectionErrorHelpLinkValue;
            }

            set
            {
                appInternetConnectionErrorHelpLinkValue = value;
            }
        }

        /// <summary>
        /// Backed by appNewCongregationPINWarningValue only; no PIN logic runs here.
        /// </summary>
        public string AppNewCongregationPINWarning
        {
            get
            {
                return this.appNewCongregationPINWarningValue;
            }

            set
            {
                appNewCongregationPINWarningValue = value;
            }
        }

        /// <summary>
        /// AppNoDataFoundMessage1 to 3, 44 and 55 are separate fields read and written one by one.
        /// </summary>
        public string AppNoDataFoundMessage1
        {
            get
            {
                return this.appNoDataFoundMessage1Value;
            }

            set
            {
                appNoDataFoundMessage1Value = value;
            }
        }

        public string AppNoDataFoundMessage2
        {
            get
            {
                return this.appNoDataFoundMessage2Value;
            }

            set
            {
                appNoDataFoundMessage2Value = value;
            }
        }

        public string AppNoDataFoundMessage3
        {
            get
            {
                return this.appNoDataFoundMessage3Value;
            }

            set
            {
                appNoDataFoundMessage3Value = value;
            }
        }

        /// <summary>
        /// Suffix 44 in both names, as with the Fix series.
        /// </summary>
        public string AppNoDataFoundMessage44
        {
            get
            {
                return this.appNoDataFoundMessage44Value;
            }

            set
            {
                appNoDataFoundMessage44Value = value;
            }
        }

        /// <summary>
        /// Suffix 55 in both names; independent of the 44 variant.
        /// </summary>
        public string AppNoDataFoundMessage55
        {
            get
            {
                return this.appNoDataFoundMessage55Value;
            }

            set
            {
                appNoDataFoundMessage55Value = value;
            }
        }

        /// <summary>
        /// The Administrator and NonAdministrator variants use different fields; nothing here picks
        /// one based on the user's role.
        /// </summary>
        public string AppNoDataFoundAdministratorMessage
        {
            get
            {
                return this.appNoDataFoundAdministratorMessageValue;
            }

            set
            {
                appNoDataFoundAdministratorMessageValue = value;
            }
        }

        /// <summary>
        /// Plain field access, separate from the Administrator variant above.
        /// </summary>
        public string AppNoDataFoundNonAdministratorMessage
        {
            get
            {
                return this.appNoDataFoundNonAdministratorMessageValue;
            }

            set
            {
                appNoDataFoundNonAdministratorMessageValue = value;
            }
        }

        public string AppNotDoneOftenMessage
        {
            get
            {
                return this.appNotDoneOftenMessageValue;
            }

            set
            {
                appNotDoneOftenMessageValue = value;
            }
        }

        /// <summary>
        /// Holds a string only; setting it does not trigger any processing of received data.
        /// </summary>
        public string AppProcessReceivedAppDataErrors
        {
            get
            {
                return this.appProcessReceivedAppDataErrorsValue;
            }

            set
            {
                appProcessReceivedAppDataErrorsValue = value;
            }
        }

        /// <summary>
        /// AppRefreshAll and AppRefresh properties each keep their own field, so the All variants
        /// never feed the single ones.
        /// </summary>
        public string AppRefreshAllAuthenticationMessage
        {
            get
            {
                return this.appRefreshAllAuthenticationMessageValue;
            }

            set
            {
                appRefreshAllAuthenticationMessageValue = value;
            }
        }

        public string AppRefreshAllDataMessage
        {
            get
            {
                return this.appRefreshAllDataMessageValue;
            }

            set
            {
                appRefreshAllDataMessageValue = value;
            }
        }

        /// <summary>
        /// A second field next to AppRefreshAllDataMessage; both must be set separately.
        /// </summary>
        public string AppRefreshAllDataMessage2
        {
            get
            {
                return this.appRefreshAllDataMessage2Value;
            }

            set
            {
                appRefreshAllDataMessage2Value = value;
            }
        }

        public string AppRefreshDataMessage
        {
            get
            {
                return this.appRefreshDataMessageValue;
            }

            set
            {
                appRefreshDataMessageValue = value;
            }
        }

        public string AppRefreshAuthenticationMessage
        {
            get
            {
                return this.appRefreshAuthenticationMessageValue;
            }

            set
            {
                appRefreshAuthenticationMessageValue = value;
            }
        }

        /// <summary>
        /// Stores the value verbatim; no reminder is scheduled by assigning it.
        /// </summary>
        public string AppRememberSendAppData
        {
            get
            {
                return this.appRememberSendAppDataValue;
            }

            set
            {
                appRememberSendAppDataValue = value;
            }
        }

        public string AppRemovePersonInformationMessage
        {
            get
            {
                return this.appRemovePersonInformationMessageValue;
            }

            set
            {
                appRemovePersonInformationMessageValue = value;
            }
        }

        public string AppResetDevicesMessage
        {
            get
            {
                return this.appResetDevicesMessageValue;
            }

            set
            {
                appResetDevicesMessageValue = value;
            }
        }

        public string AppResetPINMessage
        {
            get
            {
                return this.appResetPINMessageValue;
            }

            set
            {
                appResetPINMessageValue = value;
            }
        }

        /// <summary>
        /// Returns its field only; nothing here attempts any decryption.
        /// </summary>
        public string AppUnableToDecryptMessage
        {
            get
            {
                return this.appUnableToDecryptMessageValue;
            }

            set
            {
                appUnableToDecryptMessageValue = value;
            }
        }

        /// <summary>
        /// AppWrongPINMessage1 through 5 are five independent properties with matching field
        /// suffixes.
        /// </summary>
        public string AppWrongPINMessage1
        {
            get
            {
                return this.appWrongPINMessage1Value;
            }

            set
            {
                appWrongPINMessage1Value = value;
            }
        }

        public string AppWrongPINMessage2
        {
            get
            {
                return this.appWrongPINMessage2Value;
            }

            set
            {
                appWrongPINMessage2Value = value;
            }
        }

        public string AppWrongPINMessage3
        {
            get
            {
                return this.appWrongPINMessage3Value;
            }

            set
            {
                appWrongPINMessage3Value = value;
            }
        }

        public string AppWrongPINMessage4
        {
            get
            {
                return this.appWrongPINMessage4Value;
            }

            set
            {
                appWrongPINMessage4Value = value;
            }
        }

        /// <summary>
        /// Last of the WrongPIN series; setting it does not affect messages 1 to 4.
        /// </summary>
        public string AppWrongPINMessage5
        {
            get
            {
                return this.appWrongPINMessage5Value;
            }

            set
            {
                appWrongPINMessage5Value = value;
            }
        }

        /// <summary>
        /// Weekly and Monthly hold separate strings; nothing ties them to a recurrence value.
        /// </summary>
        public string Weekly
        {
            get
            {
                return this.weeklyValue;
            }

            set
            {
                weeklyValue = value;
            }
        }

        public string Monthly
        {
            get
            {
                return this.monthlyValue;
            }

            set
            {
                monthlyValue = value;
            }
        }

        /// <summary>
        /// First, Second, Third, Fourth and Last are separate string properties; no ordering or
        /// numbering is derived from them.
        /// </summary>
        public string First
        {
            get
            {
                return this.firstValue;
            }

            set
            {
                firstValue = value;
            }
        }

        public string Second
        {
            get
            {
                return this.secondValue;
            }

            set
            {
                secondValue = value;
            }
        }

        public string Third
        {
            get
            {
                return this.thirdValue;
            }

            set
            {
                thirdValue = value;
            }
        }

        public string Fourth
        {
            get
            {
                return this.fourthValue;
            }

            set
            {
                fourthValue = value;
            }
        }

        /// <summary>
        /// Backed by lastValue; reading it has no connection to the other ordinal properties.
        /// </summary>
        public string Last
        {
            get
            {
                return this.lastValue;
            }

            set
            {
                lastValue = value;
            }
        }

        /// <summary>
        /// Plain field access; no timer or prompt is involved in reading or writing it.
        /// </summary>
        public string AreYouStillThere
        {
            get
            {
                return this.areYouStillThereValue;
            }

            set
            {
                areYouStillThereValue = value;
            }
        }

        /// <summary>
        /// AreYouSure and AreYouAbsolutelySure keep distinct fields, so one can change without the
        /// other.
        /// </summary>
        public string AreYouSure
        {
            get
            {
                return this.areYouSureValue;
            }

            set
            {
                areYouSureValue = value;
            }
        }

        public string AreYouAbsolutelySure
        {
            get
            {
                return this.areYouAbsolutelySureValue;
            }

            set
            {
                areYouAbsolutelySureValue = value;
            }
        }

        /// <summary>
        /// Stores its own string; no scheduling check runs on set.
        /// </summary>
        public string AreYouSureScheduleWithoutRequest
        {
            get
            {
                return this.areYouSureScheduleWithoutRequestValue;
            }

            set
            {
                areYouSureScheduleWithoutRequestValue = value;
            }
        }

        public string AreYouCongregationAdministratorAndElder
        {
            get
            {
                return this.areYouCongregationAdministratorAndElderValue;
            }

            set
            {
                areYouCongregationAdministratorAndElderValue = value;
            }
        }

        /// <summary>
        /// Returns atLeastOnePersonEditAccessValue unchanged; nothing counts persons or access
        /// rights here.
        /// </summary>
        public string AtLeastOnePersonEditAccess
        {
            get
            {
                return this.atLeastOnePersonEditAccessValue;
            }

            set
            {
                atLeastOnePersonEditAccessValue = value;
            }
        }

        /// <summary>
        /// Holds text only; no attachment size is measured by these accessors.
        /// </summary>
        public string AttachmentTooLarge
        {
            get
            {
                return this.attachmentTooLargeValue;
            }

            set
            {
                attachmentTooLargeValue = value;
            }
        }

        public string AttachmentNotExistMessage
        {
            get
            {
                return this.attachmentNotExistMessageValue;
            }

            set
            {
                attachmentNotExistMessageValue = value;
            }
        }

        /// <summary>
        /// The AttachmentPreview properties each have their own field, so each must be assigned
        /// separately.
        /// </summary>
        public string AttachmentPreviewFilenameMissing
        {
            get
            {
                return this.attachmentPreviewFilenameMissingValue;
            }

            set
            {
                attachmentPreviewFilenameMissingValue = value;
            }
        }

        public string AttachmentPreviewFileMissing
        {
            get
            {
                return this.attachmentPreviewFileMissingValue;
            }

            set
            {
                attachmentPreviewFileMissingValue = value;
            }
        }

        public string AttachmentPreviewDownloadFailed
        {
            get
            {
                return this.attachmentPreviewDownloadFailedValue;
            }

            set
            {
                attachmentPreviewDownloadFailedValue = value;
            }
        }

        public string AttachmentPreviewLoadFailed
        {
            get
            {
                return this.attachmentPreviewLoadFailedValue;
            }

            set
            {
                attachmentPreviewLoadFailedValue = value;
            }
        }

        /// <summary>
        /// Last of the AttachmentPreview series, with no file-type checks in the accessors.
        /// </summary>
        public string AttachmentPreviewUnsupportedFileType
        {
            get
            {
                return this.attachmentPreviewUnsupportedFileTypeValue;
            }

            set
            {
                attachmentPreviewUnsupportedFileTypeValue = value;
            }
        }

        public string AutoAssignNotEnoughPersonsAvailable
        {
            get
            {
                return this.autoAssignNotEnoughPersonsAvailableValue;
            }

            set
            {
                autoAssignNotEnoughPersonsAvailableValue = value;
            }
        }

        /// <summary>
        /// Stores a string; nothing here tests which version is running.
        /// </summary>
        public string AvailableFullVersionOnly
        {
            get
            {
                return this.availableFullVersionOnlyValue;
            }

            set
            {
                availableFullVersionOnlyValue = value;
            }
        }

        /// <summary>
        /// AwayPeriodsApplyToAllFamilyMembers and AwayPeriodsApplyToAllFamilyRequest keep separate
        /// fields.
        /// </summary>
        public string AwayPeriodsApplyToAllFamilyMembers
        {
            get
            {
                return this.awayPeriodsApplyToAllFamilyMembersValue;
            }

            set
            {
                awayPeriodsApplyToAllFamilyMembersValue = value;
            }
        }

        public string AwayPeriodsApplyToAllFamilyRequest
        {
            get
            {
                return this.awayPeriodsApplyToAllFamilyRequestValue;
            }

            set
            {
                awayPeriodsApplyToAllFamilyRequestValue = value;
            }
        }

        /// <summary>
        /// BackupIncludeMapFiles1 and 2 are independent fields; setting one leaves the other.
        /// </summary>
        public string BackupIncludeMapFiles1
        {
            get
            {
                return this.backupIncludeMapFiles1Value;
            }

            set
            {
                backupIncludeMapFiles1Value = value;
            }
        }

        public string BackupIncludeMapFiles2
        {
            get
            {
                return this.backupIncludeMapFiles2Value;
            }

            set
            {
                backupIncludeMapFiles2Value = value;
            }
        }

        /// <summary>
        /// BackupReminderMessage1 to 4 are stored one field each; nothing joins or orders them on
        /// read.
        /// </summary>
        public string BackupReminderMessage1
        {
            get
            {
                return this.backupReminderMessage1Value;
            }

            set
            {
                backupReminderMessage1Value = value;
            }
        }

        public string BackupReminderMessage2
        {
            get
            {
                return this.backupReminderMessage2Value;
            }

            set
            {
                backupReminderMessage2Value = value;
            }
        }

        public string BackupReminderMessage3
        {
            get
            {
                return this.backupReminderMessage3Value;
            }

            set
            {
                backupReminderMessage3Value = value;
            }
        }

        public string BackupReminderMessage4
        {
            get
            {
                return this.backupReminderMessage4Value;
            }

            set
            {
                backupReminderMessage4Value = value;
            }
        }

        /// <summary>
        /// Plain field access; no backup is started by reading or writing it.
        /// </summary>
        public string BeforeImportPleaseBackup
        {
            get
            {
                return this.beforeImportPleaseBackupValue;
            }

            set
            {
                beforeImportPleaseBackupValue = value;
            }
        }

        /// <summary>
        /// Stores the value as given, with no default when null is assigned.
        /// </summary>
        public string CannotBeUndone
        {
            get
            {
                return this.cannotBeUndoneValue;
            }

            set
            {
                cannotBeUndoneValue = value;
            }
        }

        public string ChangingComputersOrMultipleComputers
        {
            get
            {
                return this.changingComputersOrMultipleComputersValue;
            }

            set
            {
                changingComputersOrMultipleComputersValue = value;
            }
        }

        /// <summary>
        /// The CircuitOverseer properties each use their own field, with no shared state between
        /// them.
        /// </summary>
        public string CircuitOverseerNote
        {
            get
            {
                return this.circuitOverseerNoteValue;
            }

            set
            {
                circuitOverseerNoteValue = value;
            }
        }

        public string CircuitOverseerVisitNotScheduled
        {
            get
            {
                return this.circuitOverseerVisitNotScheduledValue;
            }

            set
            {
                circuitOverseerVisitNotScheduledValue = value;
            }
        }

        public string CircuitOverseerVisitPreparationComplete
        {
            get
            {
                return this.circuitOverseerVisitPreparationCompleteValue;
            }

            set
            {
                circuitOverseerVisitPreparationCompleteValue = value;
            }
        }

        /// <summary>
        /// Message1 and Message2 of the RemoveExistingAssignments pair are separate fields; neither
        /// setter writes the other.
        /// </summary>
        public string CircuitOverseerVisitRemoveExistingAssignmentsMessage1
        {
            get
            {
                return this.circuitOverseerVisitRemoveExistingAssignmentsMessage1Value;
            }

            set
            {
                circuitOverseerVisitRemoveExistingAssignmentsMessage1Value = value;
            }
        }

        public string CircuitOverseerVisitRemoveExistingAssignmentsMessage2
        {
            get
            {
                return this.circuitOverseerVisitRemoveExistingAssignmentsMessage2Value;
            }

            set
            {
                // Final setter in this class: a plain overwrite of its field, like every accessor
                // before it.
                circuitOverseerVisitRemoveExistingAssignmentsMessage2Value = value;
            }
        }
    }
}
