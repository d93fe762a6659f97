namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        /// <summary>
        /// The setter here and in the properties below raises no change notification of its own. A
        /// view bound to one of these texts only picks up a new value if it reads the property
        /// again after the set.
        /// </summary>
        public string PublicTalksAway
        {
            get
            {
                return publicTalksAway;
            }

            // Null and empty strings are accepted and returned unchanged. Anything that shows this
            // text has to cope with null itself until a value has been assigned.
            set
            {
                publicTalksAway = value;
            }
        }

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

        /// <summary>
        /// The backing field name differs from the property name. When renaming or moving this
        /// text, change the field named in both the getter and the setter, or the two sides will
        /// point at different storage.
        /// </summary>
        public string PublicTalksLocal
        {
            get
            {
                return bewx;
            }

            set
            {
                bewx = value;
            }
        }

        /// <summary>
        /// This one also reads and writes a field that is not named after the property. The getter
        /// and setter must stay on the same field, or a value that is set will not be the one read
        /// back.
        /// </summary>
        public string PublicTalksNotScheduled
        {
            get
            {
                return bewy;
            }

            set
            {
                bewy = value;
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
        /// The PublicWitnessing texts below each have their own backing field. Setting one does not
        /// change any of the others, even where the names share a prefix.
        /// </summary>
        public string PublicWitnessing
        {
            get
            {
                return bexa;
            }

            set
            {
                bexa = value;
            }
        }

        public string PublicWitnessingLocation
        {
            get
            {
                return bexb;
            }

            set
            {
                bexb = value;
            }
        }

        public string PublicWitnessingLocations
        {
            get
            {
                return bexc;
            }

            set
            {
                bexc = value;
            }
        }

        public string PublicWitnessingLocationsUtilization
        {
            get
            {
                return bexd;
            }

            set
            {
                bexd = value;
            }
        }

        public string PublicWitnessingPublishersReservations
        {
            get
            {
                return bexe;
            }

            set
            {
                bexe = value;
            }
        }

        public string PublicWitnessingReservation
        {
            get
            {
                return bexf;
            }

            set
            {
                bexf = value;
            }
        }

        public string PublicWitnessingReservations
        {
            get
            {
                return bexg;
            }

            set
            {
                bexg = value;
            }
        }

        public string PublicWitnessingReservationsUpdated
        {
            get
            {
                return bexh;
            }

            set
            {
                bexh = value;
            }
        }

        public string PublicWitnessingSchedule
        {
            get
            {
                return bexi;
            }

            set
            {
                bexi = value;
            }
        }

        /// <summary>
        /// Publisher and Publishers are separate properties with separate fields. Assigning the
        /// singular text leaves the plural one unchanged, so each must be set on its own.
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
                return bexk;
            }

            set
            {
                bexk = value;
            }
        }

        public string PublisherRecords
        {
            get
            {
                return bexl;
            }

            set
            {
                bexl = value;
            }
        }

        public string PublisherReport
        {
            get
            {
                return bexm;
            }

            set
            {
                bexm = value;
            }
        }

        public string PublisherReports
        {
            get
            {
                return bexn;
            }

            set
            {
                bexn = value;
            }
        }

        /// <summary>
        /// The trailing digit is part of the property name. Any code or binding that refers to this
        /// text must use the name exactly as written.
        /// </summary>
        public string PublisherReportsEditAllGroupsMessage1
        {
            get
            {
                return bexo;
            }

            set
            {
                bexo = value;
            }
        }

        public string PublisherReportsSharingDisabled
        {
            get
            {
                return bexp;
            }

            set
            {
                bexp = value;
            }
        }

        public string PublisherRequested
        {
            get
            {
                return bexq;
            }

            set
            {
                bexq = value;
            }
        }

        public string Publishers
        {
            get
            {
                return bexr;
            }

            set
            {
                bexr = value;
            }
        }

        public string PublishersFieldServiceSummary
        {
            get
            {
                return bexs;
            }

            set
            {
                bexs = value;
            }
        }

        public string PublishersInformation
        {
            get
            {
                return bext;
            }

            set
            {
                bext = value;
            }
        }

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

        /// <summary>
        /// This text and PushDataPublisherReportsSharingDisabled are stored apart from
        /// PublisherReportsSharingDisabled. A change to one of the three does not carry over to the
        /// others.
        /// </summary>
        public string PullDataPublisherReportsSharingDisabled
        {
            get
            {
                return bexv;
            }

            set
            {
                bexv = value;
            }
        }

        public string Purchase
        {
            get
            {
                return bexw;
            }

            set
            {
                bexw = value;
            }
        }

        public string PushData
        {
            get
            {
                return bexx;
            }

            set
            {
                bexx = value;
            }
        }

        public string PushDataPublisherReportsSharingDisabled
        {
            get
            {
                return bexy;
            }

            set
            {
                bexy = value;
            }
        }

        /// <summary>
        /// The abbreviation in this name is kept as it stands. Bindings that look the property up
        /// by name must match this spelling and case exactly.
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

        public string Quantity
        {
            get
            {
                return beyb;
            }

            set
            {
                beyb = value;
            }
        }

        public string Question
        {
            get
            {
                return beyc;
            }

            set
            {
                beyc = value;
            }
        }

        public string Questions
        {
            get
            {
                return beyd;
            }

            set
            {
                beyd = value;
            }
        }

        public string QuickStepOptions
        {
            get
            {
                return beye;
            }

            set
            {
                beye = value;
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

        public string ReactivatedPublishers
        {
            get
            {
                return beyg;
            }

            set
            {
                beyg = value;
            }
        }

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
        /// Receive, Received and ReceivedBy each keep their own value. Setting one never fills in
        /// the others.
        /// </summary>
        public string Receive
        {
            get
            {
                return beyk;
            }

            set
            {
                beyk = value;
            }
        }

        public string Received
        {
            get
            {
                return beyl;
            }

            set
            {
                beyl = value;
            }
        }

        public string ReceivedBy
        {
            get
            {
                return beym;
            }

            set
            {
                beym = value;
            }
        }

        public string ReceiveFromApp
        {
            get
            {
                return beyn;
            }

            set
            {
                beyn = value;
            }
        }

        public string ReceiveImportAppData
        {
            get
            {
                return beyo;
            }

            set
            {
                beyo = value;
            }
        }

        /// <summary>
        /// The letters in this name are kept as they stand. ReceivingNWPAppData further down is a
        /// separate property with its own field.
        /// </summary>
        public string ReceiveNWPAppData
        {
            get
            {
                return beyp;
            }

            set
            {
                beyp = value;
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
                return beyr;
            }

            set
            {
                beyr = value;
            }
        }

        public string Receiving
        {
            get
            {
                return beys;
            }

            set
            {
                beys = value;
            }
        }

        public string ReceivingNWPAppData
        {
            get
            {
                return beyt;
            }

            set
            {
                beyt = value;
            }
        }

        /// <summary>
        /// The Recent texts below are independent strings. Setting Recent does not affect
        /// RecentActivity, RecentAssistant or any other property that shares the prefix.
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
                return beyy;
            }

            set
            {
                beyy = value;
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

        public string RecentPublicTalk
        {
            get
            {
                return beza;
            }

            set
            {
                beza = value;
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
                return beze;
            }

            set
            {
                beze = value;
            }
        }

        /// <summary>
        /// Despite its name, this property only holds a display text. The setter stores whatever
        /// string it is given, with no check on content or length.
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
        /// Refresh and the Refresh texts that follow are plain labels. Getting or setting them
        /// starts no refresh; they only hold the string.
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
        /// These properties are not in strict alphabetical order with their neighbours. Their
        /// position in the class has no effect on how the values are read or stored.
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
                return bezo;
            }

            set
            {
                bezo = value;
            }
        }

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
        /// This is one text stored apart from Region. Changing either one leaves the other as it
        /// was.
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
                return bezy;
            }

            set
            {
                bezy = value;
            }
        }

        public string RegularPioneer
        {
            get
            {
                return bezz;
            }

            set
            {
                bezz = value;
            }
        }

        /// <summary>
        /// The value is kept as a string, not as a number. Callers that need hours as a number must
        /// parse what they read back, because the setter accepts any text.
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
                return bfab;
            }

            set
            {
                bfab = value;
            }
        }

        public string RegularPublishers
        {
            get
            {
                return bfac;
            }

            set
            {
                bfac = value;
            }
        }

        public string Reinstated
        {
            get
            {
                return bfad;
            }

            set
            {
                bfad = value;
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
                return bfag;
            }

            set
            {
                bfag = value;
            }
        }

        /// <summary>
        /// This is stored as text like the rest. No range or format is enforced here, so any string
        /// passes through unchanged.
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
                return bfak;
            }

            set
            {
                bfak = value;
            }
        }

        public string RemindMeLater
        {
            get
            {
                return bfal;
            }

            set
            {
                bfal = value;
            }
        }

        /// <summary>
        /// Remove, RemoveAll and the Remove texts after them each have their own field. A change to
        /// one never spreads to the others.
        /// </summary>
        public string Remove
        {
            get
            {
                return bfam;
            }

            set
            {
                bfam = value;
            }
        }

        public string RemoveAll
        {
            get
            {
                return bfan;
            }

            set
            {
                bfan = value;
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
                return bfap;
            }

            set
            {
                bfap = value;
            }
        }

        /// <summary>
        /// Removed sits between RemoveAttachment and RemoveDelegate. It is still a separate
        /// property and a separate field from both.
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
                return bfar;
            }

            set
            {
                bfar = value;
            }
        }

        public string RemoveDevice
        {
            get
            {
                return bfas;
            }

            set
            {
                bfas = value;
            }
        }

        public string RemovePerson
        {
            get
            {
                return bfat;
            }

            set
            {
                bfat = value;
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
                return bfax;
            }

            set
            {
                bfax = value;
            }
        }

        public string Renew
        {
            get
            {
                return bfay;
            }

            set
            {
                bfay = value;
            }
        }

        /// <summary>
        /// Only the label is held here. No date is parsed or checked when this string is set.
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
        /// This is kept as text only. Nothing in the setter checks that it describes a valid
        /// interval.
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

        /// <summary>
        /// Report and Reports hold separate values, as do ReportCongregation and the other Report
        /// texts. Each has to be assigned on its own.
        /// </summary>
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
        /// Request and the Request texts after it each hold their own string. Assigning Request
        /// leaves Requests, RequestSent and the rest as they were.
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

        /// <summary>
        /// Requested and RequestedDates are separate properties. The shorter name does not feed the
        /// longer one.
        /// </summary>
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
        /// No value is required by the setter itself. The string may be null or empty like every
        /// other property here.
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
        /// This is the last property in this part of the class. Its setter behaves like the rest:
        /// it stores the string with no check and no notification.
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
