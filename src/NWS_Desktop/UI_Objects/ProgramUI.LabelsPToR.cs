/*
 * Holds a long series of named strings, each exposed as a read-write property over one private
 * field named the same but starting with a lower-case letter. Every getter returns its field as
 * stored. Every setter writes the incoming value straight into that field, with no check,
 * conversion, trimming or change notification. No property reads or writes another property's
 * field, so setting one never alters another, even where names share a stem such as Publisher and
 * Publishers. No call order is needed: a get made before any set returns whatever the field holds
 * at that moment.
 */
namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        /// <summary>
        /// Reading is plain field access with no side effects, so repeated gets return the same
        /// string reference until something assigns a new value.
        /// </summary>
        public string PublicTalksAway
        {
            // The getter does no lazy loading or fallback lookup; if the field holds null, the
            // caller receives null and must handle it.
            get
            {
                return publicTalksAway;
            }

            // Assigning null stores null, and a later get returns null; an empty string likewise
            // stays empty rather than being swapped for default text.
            set
            {
                publicTalksAway = value;
            }
        }

        /// <summary>
        /// PublicTalkSchedule and PublicTalksAway share a stem but use different fields, so
        /// changing this text leaves PublicTalksAway and the other PublicTalks members as they
        /// were.
        /// </summary>
        public string PublicTalkSchedule
        {
            get
            {
                return publicTalkSchedule;
            }

            set
            {
                publicTalkSchedule = value;
            }
        }

        /// <summary>
        /// No trimming or normalising happens on assignment: a value of " Combined " with a space
        /// at each end is read back with both spaces intact.
        /// </summary>
        public string PublicTalksCombined
        {
            get
            {
                return publicTalksCombined;
            }

            set
            {
                publicTalksCombined = value;
            }
        }

        public string PublicTalksLocal
        {
            get
            {
                return publicTalksLocal;
            }

            set
            {
                publicTalksLocal = value;
            }
        }

        /// <summary>
        /// Whatever is assigned here is kept verbatim, including line breaks or format
        /// placeholders, because the setter performs no string processing at all.
        /// </summary>
        public string PublicTalksNotScheduled
        {
            get
            {
                return publicTalksNotScheduled;
            }

            set
            {
                publicTalksNotScheduled = value;
            }
        }

        public string PublicTalkThisWeekend
        {
            get
            {
                return publicTalkThisWeekend;
            }

            set
            {
                publicTalkThisWeekend = value;
            }
        }

        /// <summary>
        /// PublicWitnessing and the members after it whose names start with PublicWitnessing are
        /// independent pairs. A singular and a plural form, such as PublicWitnessingLocation and
        /// PublicWitnessingLocations, are two separate strings, and setting one does not fill in
        /// the other.
        /// </summary>
        public string PublicWitnessing
        {
            get
            {
                return publicWitnessing;
            }

            set
            {
                publicWitnessing = value;
            }
        }

        public string PublicWitnessingLocation
        {
            get
            {
                return publicWitnessingLocation;
            }

            set
            {
                publicWitnessingLocation = value;
            }
        }

        public string PublicWitnessingLocations
        {
            get
            {
                return publicWitnessingLocations;
            }

            set
            {
                publicWitnessingLocations = value;
            }
        }

        /// <summary>
        /// Only text is held here; the getter computes no utilization figure, so any count or
        /// percentage shown beside this text has to come from somewhere other than this property.
        /// </summary>
        public string PublicWitnessingLocationsUtilization
        {
            get
            {
                return publicWitnessingLocationsUtilization;
            }

            set
            {
                publicWitnessingLocationsUtilization = value;
            }
        }

        /// <summary>
        /// Setting this property does not change PublicWitnessingReservations or
        /// PublicWitnessingReservation, even though all three names share the reservation wording.
        /// </summary>
        public string PublicWitnessingPublishersReservations
        {
            get
            {
                return publicWitnessingPublishersReservations;
            }

            set
            {
                publicWitnessingPublishersReservations = value;
            }
        }

        public string PublicWitnessingReservation
        {
            get
            {
                return publicWitnessingReservation;
            }

            set
            {
                publicWitnessingReservation = value;
            }
        }

        public string PublicWitnessingReservations
        {
            get
            {
                return publicWitnessingReservations;
            }

            set
            {
                publicWitnessingReservations = value;
            }
        }

        /// <summary>
        /// Despite the past-tense name, the setter records no timestamp or flag; it only overwrites
        /// the stored string with the value it receives.
        /// </summary>
        public string PublicWitnessingReservationsUpdated
        {
            get
            {
                return publicWitnessingReservationsUpdated;
            }

            set
            {
                publicWitnessingReservationsUpdated = value;
            }
        }

        /// <summary>
        /// Two writes in a row keep only the second value: after "A" and then "B" are assigned, a
        /// get returns "B", and no history of earlier values is kept.
        /// </summary>
        public string PublicWitnessingSchedule
        {
            get
            {
                return publicWitnessingSchedule;
            }

            set
            {
                publicWitnessingSchedule = value;
            }
        }

        /// <summary>
        /// Publisher, Publishers, PublisherRecord, PublisherRecords, PublisherReport and
        /// PublisherReports are six separate fields. No plural is derived from its singular, so a
        /// wording change has to be assigned to each property on its own.
        /// </summary>
        public string Publisher
        {
            get
            {
                return publisher;
            }

            set
            {
                publisher = value;
            }
        }

        public string PublisherRecord
        {
            get
            {
                return publisherRecord;
            }

            set
            {
                publisherRecord = value;
            }
        }

        public string PublisherRecords
        {
            get
            {
                return publisherRecords;
            }

            set
            {
                publisherRecords = value;
            }
        }

        public string PublisherReport
        {
            get
            {
                return publisherReport;
            }

            set
            {
                publisherReport = value;
            }
        }

        public string PublisherReports
        {
            get
            {
                return publisherReports;
            }

            set
            {
                publisherReports = value;
            }
        }

        /// <summary>
        /// The trailing 1 is part of the name as it stands; the getter adds no numbering or
        /// formatting and returns the assigned text exactly.
        /// </summary>
        public string PublisherReportsEditAllGroupsMessage1
        {
            get
            {
                return publisherReportsEditAllGroupsMessage1;
            }

            set
            {
                publisherReportsEditAllGroupsMessage1 = value;
            }
        }

        /// <summary>
        /// This text is stored apart from PullDataPublisherReportsSharingDisabled and
        /// PushDataPublisherReportsSharingDisabled; updating one of the three leaves the other two
        /// holding their previous values.
        /// </summary>
        public string PublisherReportsSharingDisabled
        {
            get
            {
                return publisherReportsSharingDisabled;
            }

            set
            {
                publisherReportsSharingDisabled = value;
            }
        }

        /// <summary>
        /// The setter accepts any string without checking it against Publisher or Publishers; the
        /// three values can differ freely.
        /// </summary>
        public string PublisherRequested
        {
            get
            {
                return publisherRequested;
            }

            set
            {
                publisherRequested = value;
            }
        }

        public string Publishers
        {
            get
            {
                return publishers;
            }

            set
            {
                publishers = value;
            }
        }

        /// <summary>
        /// No summary is assembled here; the getter returns the single stored string and gathers
        /// nothing from the other Publisher members.
        /// </summary>
        public string PublishersFieldServiceSummary
        {
            get
            {
                return publishersFieldServiceSummary;
            }

            set
            {
                publishersFieldServiceSummary = value;
            }
        }

        public string PublishersInformation
        {
            get
            {
                return publishersInformation;
            }

            set
            {
                publishersInformation = value;
            }
        }

        /// <summary>
        /// PullData and PushData are independent. Assigning text to one has no effect on the other,
        /// and neither setter touches its SharingDisabled counterpart.
        /// </summary>
        public string PullData
        {
            get
            {
                return pullData;
            }

            set
            {
                pullData = value;
            }
        }

        public string PullDataPublisherReportsSharingDisabled
        {
            get
            {
                return pullDataPublisherReportsSharingDisabled;
            }

            set
            {
                pullDataPublisherReportsSharingDisabled = value;
            }
        }

        /// <summary>
        /// The value is returned as plain text; reading this property starts no action and has no
        /// side effects beyond returning the field.
        /// </summary>
        public string Purchase
        {
            get
            {
                return purchase;
            }

            set
            {
                purchase = value;
            }
        }

        public string PushData
        {
            get
            {
                return pushData;
            }

            set
            {
                pushData = value;
            }
        }

        public string PushDataPublisherReportsSharingDisabled
        {
            get
            {
                return pushDataPublisherReportsSharingDisabled;
            }

            set
            {
                pushDataPublisherReportsSharingDisabled = value;
            }
        }

        /// <summary>
        /// Held as a string, not a bool: the getter returns whatever text was assigned and
        /// evaluates nothing as true or false.
        /// </summary>
        public string QualifiedAsUBP
        {
            get
            {
                return qualifiedAsUBP;
            }

            set
            {
                qualifiedAsUBP = value;
            }
        }

        public string Quality
        {
            get
            {
                return quality;
            }

            set
            {
                quality = value;
            }
        }

        /// <summary>
        /// Although the name suggests a number, the type is string. A value such as "3" is kept and
        /// returned as text, with no parsing, range check or culture-specific formatting.
        /// </summary>
        public string Quantity
        {
            get
            {
                return quantity;
            }

            set
            {
                quantity = value;
            }
        }

        /// <summary>
        /// Question and Questions keep separate fields; setting one never changes the other, and
        /// neither value is built from the other.
        /// </summary>
        public string Question
        {
            get
            {
                return question;
            }

            set
            {
                question = value;
            }
        }

        public string Questions
        {
            get
            {
                return questions;
            }

            set
            {
                questions = value;
            }
        }

        /// <summary>
        /// QuickStepOptions and QuickSteps are stored separately, so a change to one label leaves
        /// the other unchanged.
        /// </summary>
        public string QuickStepOptions
        {
            get
            {
                return quickStepOptions;
            }

            set
            {
                quickStepOptions = value;
            }
        }

        public string QuickSteps
        {
            get
            {
                return quickSteps;
            }

            set
            {
                quickSteps = value;
            }
        }

        /// <summary>
        /// Writes take no lock. Because a string reference is assigned in one step, concurrent
        /// setters on different threads each replace the field whole, and later reads return
        /// whichever assignment ran last.
        /// </summary>
        public string ReactivatedPublishers
        {
            get
            {
                return reactivatedPublishers;
            }

            set
            {
                reactivatedPublishers = value;
            }
        }

        /// <summary>
        /// Reader and Reading differ only in their endings and share nothing; each getter reads
        /// only its own field.
        /// </summary>
        public string Reader
        {
            get
            {
                return reader;
            }

            set
            {
                reader = value;
            }
        }

        public string Reading
        {
            get
            {
                return reading;
            }

            set
            {
                reading = value;
            }
        }

        public string Reason
        {
            get
            {
                return reason;
            }

            set
            {
                reason = value;
            }
        }

        /// <summary>
        /// Receive, Received, ReceivedBy and the members after them whose names start with Receive
        /// each keep their own string. The order in which they are set does not matter, because no
        /// setter reads or writes another property.
        /// </summary>
        public string Receive
        {
            get
            {
                return receive;
            }

            set
            {
                receive = value;
            }
        }

        public string Received
        {
            get
            {
                return received;
            }

            set
            {
                received = value;
            }
        }

        public string ReceivedBy
        {
            get
            {
                return receivedBy;
            }

            set
            {
                receivedBy = value;
            }
        }

        /// <summary>
        /// Only a string is stored; setting this property receives no data and opens no connection.
        /// </summary>
        public string ReceiveFromApp
        {
            get
            {
                return receiveFromApp;
            }

            set
            {
                receiveFromApp = value;
            }
        }

        public string ReceiveImportAppData
        {
            get
            {
                return receiveImportAppData;
            }

            set
            {
                receiveImportAppData = value;
            }
        }

        /// <summary>
        /// The acronym is used as it stands in the name. This property and ReceivingNWPAppData
        /// further down are separate strings, so text set for one is not reused for the other.
        /// </summary>
        public string ReceiveNWPAppData
        {
            get
            {
                return receiveNWPAppData;
            }

            set
            {
                receiveNWPAppData = value;
            }
        }

        public string ReceiveRequests
        {
            get
            {
                return receiveRequests;
            }

            set
            {
                receiveRequests = value;
            }
        }

        public string ReceiveUpdatedDevices
        {
            get
            {
                return receiveUpdatedDevices;
            }

            set
            {
                receiveUpdatedDevices = value;
            }
        }

        /// <summary>
        /// Receiving and ReceivingNWPAppData are unrelated fields despite the shared prefix;
        /// assigning Receiving does not change the longer one.
        /// </summary>
        public string Receiving
        {
            get
            {
                return receiving;
            }

            set
            {
                receiving = value;
            }
        }

        public string ReceivingNWPAppData
        {
            get
            {
                return receivingNWPAppData;
            }

            set
            {
                receivingNWPAppData = value;
            }
        }

        /// <summary>
        /// Recent is a prefix shared with RecentActivity, RecentAssistant, RecentDuty and the other
        /// Recent members below, yet this getter returns only its own field and combines nothing.
        /// </summary>
        public string Recent
        {
            get
            {
                return recent;
            }

            set
            {
                recent = value;
            }
        }

        public string RecentActivity
        {
            get
            {
                return recentActivity;
            }

            set
            {
                recentActivity = value;
            }
        }

        public string RecentAssistant
        {
            get
            {
                return recentAssistant;
            }

            set
            {
                recentAssistant = value;
            }
        }

        public string RecentDuty
        {
            get
            {
                return recentDuty;
            }

            set
            {
                recentDuty = value;
            }
        }

        public string RecentlyCompleted
        {
            get
            {
                return recentlyCompleted;
            }

            set
            {
                recentlyCompleted = value;
            }
        }

        public string RecentNonSchool
        {
            get
            {
                return recentNonSchool;
            }

            set
            {
                recentNonSchool = value;
            }
        }

        /// <summary>
        /// RecentPublicTalk is stored independently of PublicTalkThisWeekend and the PublicTalks
        /// members above; none of those setters write this field.
        /// </summary>
        public string RecentPublicTalk
        {
            get
            {
                return recentPublicTalk;
            }

            set
            {
                recentPublicTalk = value;
            }
        }

        public string RecentSchool
        {
            get
            {
                return recentSchool;
            }

            set
            {
                recentSchool = value;
            }
        }

        public string Reconnect
        {
            get
            {
                return reconnect;
            }

            set
            {
                reconnect = value;
            }
        }

        /// <summary>
        /// Recurring and RecurringRequest hold distinct strings; changing Recurring leaves
        /// RecurringRequest at its earlier value.
        /// </summary>
        public string Recurring
        {
            get
            {
                return recurring;
            }

            set
            {
                recurring = value;
            }
        }

        public string RecurringRequest
        {
            get
            {
                return recurringRequest;
            }

            set
            {
                recurringRequest = value;
            }
        }

        /// <summary>
        /// Only a string is stored here; the setter does no masking, comparing or hashing, and a
        /// get returns exactly the text last assigned.
        /// </summary>
        public string ReEnterPassword
        {
            get
            {
                return reEnterPassword;
            }

            set
            {
                reEnterPassword = value;
            }
        }

        /// <summary>
        /// Refresh is followed by fourteen members whose names also begin with Refresh. Each keeps
        /// a separate field, so assigning Refresh supplies no default for any of them.
        /// </summary>
        public string Refresh
        {
            get
            {
                return refresh;
            }

            set
            {
                refresh = value;
            }
        }

        public string RefreshAllAuthentication
        {
            get
            {
                return refreshAllAuthentication;
            }

            set
            {
                refreshAllAuthentication = value;
            }
        }

        public string RefreshAuthentication
        {
            get
            {
                return refreshAuthentication;
            }

            set
            {
                refreshAuthentication = value;
            }
        }

        public string RefreshCongregation
        {
            get
            {
                return refreshCongregation;
            }

            set
            {
                refreshCongregation = value;
            }
        }

        public string RefreshCongregationsAndSpeakers
        {
            get
            {
                return refreshCongregationsAndSpeakers;
            }

            set
            {
                refreshCongregationsAndSpeakers = value;
            }
        }

        /// <summary>
        /// This member sits after the Congregation members rather than beside
        /// RefreshAllAuthentication. Its position in the class has no effect on behaviour, since
        /// every member is independent.
        /// </summary>
        public string RefreshAllAppData
        {
            get
            {
                return refreshAllAppData;
            }

            set
            {
                refreshAllAppData = value;
            }
        }

        public string RefreshSelectedAppData
        {
            get
            {
                return refreshSelectedAppData;
            }

            set
            {
                refreshSelectedAppData = value;
            }
        }

        public string RefreshDevices
        {
            get
            {
                return refreshDevices;
            }

            set
            {
                refreshDevices = value;
            }
        }

        public string RefreshInformation
        {
            get
            {
                return refreshInformation;
            }

            set
            {
                refreshInformation = value;
            }
        }

        /// <summary>
        /// RefreshingMeetingData and RefreshMeetingData are two distinct strings; setting the -ing
        /// form leaves the other unchanged.
        /// </summary>
        public string RefreshingMeetingData
        {
            get
            {
                return refreshingMeetingData;
            }

            set
            {
                refreshingMeetingData = value;
            }
        }

        public string RefreshLocalData
        {
            get
            {
                return refreshLocalData;
            }

            set
            {
                refreshLocalData = value;
            }
        }

        public string RefreshMeetingData
        {
            get
            {
                return refreshMeetingData;
            }

            set
            {
                refreshMeetingData = value;
            }
        }

        public string RefreshOnlineMap
        {
            get
            {
                return refreshOnlineMap;
            }

            set
            {
                refreshOnlineMap = value;
            }
        }

        public string RefreshPersonData
        {
            get
            {
                return refreshPersonData;
            }

            set
            {
                refreshPersonData = value;
            }
        }

        public string RefreshRequests
        {
            get
            {
                return refreshRequests;
            }

            set
            {
                refreshRequests = value;
            }
        }

        /// <summary>
        /// The getter returns text only; no policy content is loaded, cached or looked up here, and
        /// the value stays whatever was last assigned.
        /// </summary>
        public string RefundPolicy
        {
            get
            {
                return refundPolicy;
            }

            set
            {
                refundPolicy = value;
            }
        }

        public string Region
        {
            get
            {
                return region;
            }

            set
            {
                region = value;
            }
        }

        /// <summary>
        /// The past-tense name raises no event: assigning this property does not signal anything
        /// about Region, and Region's setter does not touch this field.
        /// </summary>
        public string RegionChanged
        {
            get
            {
                return regionChanged;
            }

            set
            {
                regionChanged = value;
            }
        }

        public string Regular
        {
            get
            {
                return regular;
            }

            set
            {
                regular = value;
            }
        }

        public string RegularPioneer
        {
            get
            {
                return regularPioneer;
            }

            set
            {
                regularPioneer = value;
            }
        }

        /// <summary>
        /// Stored as a string, so a value such as "50" is not parsed or validated as hours, and any
        /// arithmetic on it needs a conversion first.
        /// </summary>
        public string RegularPioneerHours
        {
            get
            {
                return regularPioneerHours;
            }

            set
            {
                regularPioneerHours = value;
            }
        }

        public string RegularPioneers
        {
            get
            {
                return regularPioneers;
            }

            set
            {
                regularPioneers = value;
            }
        }

        public string RegularPublishers
        {
            get
            {
                return regularPublishers;
            }

            set
            {
                regularPublishers = value;
            }
        }

        public string Reinstated
        {
            get
            {
                return reinstated;
            }

            set
            {
                reinstated = value;
            }
        }

        public string Relationship
        {
            get
            {
                return relationship;
            }

            set
            {
                relationship = value;
            }
        }

        public string ReleaseNotes
        {
            get
            {
                return releaseNotes;
            }

            set
            {
                releaseNotes = value;
            }
        }

        public string ReloadEmailTemplates
        {
            get
            {
                return reloadEmailTemplates;
            }

            set
            {
                reloadEmailTemplates = value;
            }
        }

        /// <summary>
        /// Like RemainingHours below, this holds text, not a number. The getter calculates no
        /// average, and a value such as "2.5" is returned exactly as assigned, with no rounding.
        /// </summary>
        public string RemainingAverage
        {
            get
            {
                return remainingAverage;
            }

            set
            {
                remainingAverage = value;
            }
        }

        public string RemainingHours
        {
            get
            {
                return remainingHours;
            }

            set
            {
                remainingHours = value;
            }
        }

        public string Remarks
        {
            get
            {
                return remarks;
            }

            set
            {
                remarks = value;
            }
        }

        public string Reminder
        {
            get
            {
                return reminder;
            }

            set
            {
                reminder = value;
            }
        }

        public string RemindMeLater
        {
            get
            {
                return remindMeLater;
            }

            set
            {
                remindMeLater = value;
            }
        }

        /// <summary>
        /// Remove, RemoveAll, RemoveAllLabels and the other Remove members are separate fields;
        /// assigning Remove leaves all of them as they were.
        /// </summary>
        public string Remove
        {
            get
            {
                return remove;
            }

            set
            {
                remove = value;
            }
        }

        public string RemoveAll
        {
            get
            {
                return removeAll;
            }

            set
            {
                removeAll = value;
            }
        }

        public string RemoveAllLabels
        {
            get
            {
                return removeAllLabels;
            }

            set
            {
                removeAllLabels = value;
            }
        }

        public string RemoveAttachment
        {
            get
            {
                return removeAttachment;
            }

            set
            {
                removeAttachment = value;
            }
        }

        /// <summary>
        /// Removed holds its own text and is not set as a side effect of assigning Remove or any
        /// other Remove member.
        /// </summary>
        public string Removed
        {
            get
            {
                return removed;
            }

            set
            {
                removed = value;
            }
        }

        public string RemoveDelegate
        {
            get
            {
                return removeDelegate;
            }

            set
            {
                removeDelegate = value;
            }
        }

        public string RemoveDevice
        {
            get
            {
                return removeDevice;
            }

            set
            {
                removeDevice = value;
            }
        }

        public string RemovePerson
        {
            get
            {
                return removePerson;
            }

            set
            {
                removePerson = value;
            }
        }

        public string RemoveSelfAssign
        {
            get
            {
                return removeSelfAssign;
            }

            set
            {
                removeSelfAssign = value;
            }
        }

        public string RemoveSharedPerson
        {
            get
            {
                return removeSharedPerson;
            }

            set
            {
                removeSharedPerson = value;
            }
        }

        /// <summary>
        /// Only a string is held; setting it removes nothing and neither reads nor alters Region or
        /// RegionChanged.
        /// </summary>
        public string RemovingCurrentAppRegion
        {
            get
            {
                return removingCurrentAppRegion;
            }

            set
            {
                removingCurrentAppRegion = value;
            }
        }

        public string RenameCircuit
        {
            get
            {
                return renameCircuit;
            }

            set
            {
                renameCircuit = value;
            }
        }

        public string Renew
        {
            get
            {
                return renew;
            }

            set
            {
                renew = value;
            }
        }

        /// <summary>
        /// Kept as a string rather than a date: no parsing, time zone handling or comparison with
        /// the current time happens in this property.
        /// </summary>
        public string RenewUntil
        {
            get
            {
                return renewUntil;
            }

            set
            {
                renewUntil = value;
            }
        }

        /// <summary>
        /// Holds text only; the setter interprets no interval, so "2" and "two" are both stored and
        /// returned unchanged.
        /// </summary>
        public string RepeatEvery
        {
            get
            {
                return repeatEvery;
            }

            set
            {
                repeatEvery = value;
            }
        }

        public string Replied
        {
            get
            {
                return replied;
            }

            set
            {
                replied = value;
            }
        }

        /// <summary>
        /// ReplyReceived, Replied and ReplyToRequest are three independent strings; setting one
        /// does not mark or update the others.
        /// </summary>
        public string ReplyReceived
        {
            get
            {
                return replyReceived;
            }

            set
            {
                replyReceived = value;
            }
        }

        public string ReplyToRequest
        {
            get
            {
                return replyToRequest;
            }

            set
            {
                replyToRequest = value;
            }
        }

        public string Report
        {
            get
            {
                return report;
            }

            set
            {
                report = value;
            }
        }

        public string ReportCongregation
        {
            get
            {
                return reportCongregation;
            }

            set
            {
                reportCongregation = value;
            }
        }

        public string Reports
        {
            get
            {
                return reports;
            }

            set
            {
                reports = value;
            }
        }

        /// <summary>
        /// A string, not a flag: the getter performs no true or false test and returns the assigned
        /// text or null as stored.
        /// </summary>
        public string ReportsDirectlyToBranch
        {
            get
            {
                return reportsDirectlyToBranch;
            }

            set
            {
                reportsDirectlyToBranch = value;
            }
        }

        public string ReportsServant
        {
            get
            {
                return reportsServant;
            }

            set
            {
                reportsServant = value;
            }
        }

        /// <summary>
        /// Request is followed by many members whose names start with Request. Requested,
        /// RequestedDates and RequestedSpeakers each store their own text, and none is composed
        /// from this one.
        /// </summary>
        public string Request
        {
            get
            {
                return request;
            }

            set
            {
                request = value;
            }
        }

        public string RequestCancelled
        {
            get
            {
                return requestCancelled;
            }

            set
            {
                requestCancelled = value;
            }
        }

        public string RequestDetails
        {
            get
            {
                return requestDetails;
            }

            set
            {
                requestDetails = value;
            }
        }

        public string Requested
        {
            get
            {
                return requested;
            }

            set
            {
                requested = value;
            }
        }

        public string RequestedDates
        {
            get
            {
                return requestedDates;
            }

            set
            {
                requestedDates = value;
            }
        }

        /// <summary>
        /// Setting this value changes nothing about RequestCancelled or RequestStatus; every
        /// Request member is written only through its own setter.
        /// </summary>
        public string RequestEdited
        {
            get
            {
                return requestEdited;
            }

            set
            {
                requestEdited = value;
            }
        }

        public string RequestedSpeakers
        {
            get
            {
                return requestedSpeakers;
            }

            set
            {
                requestedSpeakers = value;
            }
        }

        public string RequestJoin
        {
            get
            {
                return requestJoin;
            }

            set
            {
                requestJoin = value;
            }
        }

        public string RequestLog
        {
            get
            {
                return requestLog;
            }

            set
            {
                requestLog = value;
            }
        }

        public string RequestNewLanguage
        {
            get
            {
                return requestNewLanguage;
            }

            set
            {
                requestNewLanguage = value;
            }
        }

        public string RequestPersonalHelp
        {
            get
            {
                return requestPersonalHelp;
            }

            set
            {
                requestPersonalHelp = value;
            }
        }

        public string Requests
        {
            get
            {
                return requests;
            }

            set
            {
                requests = value;
            }
        }

        /// <summary>
        /// RequestSent here and RequestsSent further down differ by one letter but hold separate
        /// strings, so a wording change has to be assigned to both.
        /// </summary>
        public string RequestSent
        {
            get
            {
                return requestSent;
            }

            set
            {
                requestSent = value;
            }
        }

        public string RequestsReceived
        {
            get
            {
                return requestsReceived;
            }

            set
            {
                requestsReceived = value;
            }
        }

        public string RequestsSent
        {
            get
            {
                return requestsSent;
            }

            set
            {
                requestsSent = value;
            }
        }

        public string RequestStatus
        {
            get
            {
                return requestStatus;
            }

            set
            {
                requestStatus = value;
            }
        }

        /// <summary>
        /// A string, not a flag: nothing here marks any input as mandatory, and the value is
        /// returned exactly as assigned, null included.
        /// </summary>
        public string Required
        {
            get
            {
                return required;
            }

            set
            {
                required = value;
            }
        }

        /// <summary>
        /// This setter sends nothing and generates no code; it only replaces the stored string, and
        /// the getter hands that string back unchanged.
        /// </summary>
        public string ResendVerificationCode
        {
            get
            {
                return resendVerificationCode;
            }

            set
            {
                resendVerificationCode = value;
            }
        }
    }
}
