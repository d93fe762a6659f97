/*
 * Stores a set of string values on each ProgramUI instance, one private field per value, exposed
 * through a public property of the same name in PascalCase. Every getter returns the field as
 * stored, and every setter overwrites it with no check, conversion or change notification. No
 * initializers appear, so each value is null until something assigns it. Properties share no state
 * and none reads or writes another's field, so they can be set and read in any order.
 */
namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {

        /// <summary>
        /// None of these fields has an initializer, so each starts as null on every new ProgramUI
        /// instance. Each one backs exactly one property further down, and no code in this file
        /// touches any field except through that property. For example, reading Brother before
        /// anything assigns it yields null, not an empty string.
        /// </summary>
        private string brother;
        /// <summary>
        /// Kept apart from brother: assigning Brothers does not change Brother, and the reverse
        /// also holds, so each of the two must be set on its own.
        /// </summary>
        private string brothers;
        private string business;
        private string button;
        private string buttons;
        private string by;
        private string calendarMonths;
        private string campaign;
        private string campaigns;
        private string campaignStatistics;
        /// <summary>
        /// cancel, cancelled, cancelledRequests and cancelRequest are four separate fields. Setting
        /// Cancel leaves CancelRequest as it was, which is null if nothing assigned it.
        /// </summary>
        private string cancel;
        private string cancelled;
        private string cancelledRequests;
        private string cancelRequest;
        private string canYouHelp;
        private string captain;
        private string captureFromMap;
        private string carParkAttendants;
        private string cart;
        private string cartNumber;
        private string categories;
        private string categoriesAndTasks;
        private string category;
        /// <summary>
        /// The two-letter field cc backs the Cc property. It is distinct from the two longer
        /// cc-prefixed fields that follow, and no property combines them.
        /// </summary>
        private string cc;
        private string ccTheirPublicTalkCoordinator;
        private string ccYourPublicTalkCoordinator;
        private string chairman;
        private string chairmanNotes;
        private string chairmanOutline;
        private string chairmanTalk;
        private string change;
        private string changeAppRegion;
        private string changed;
        private string changedBy;
        private string changePassword;
        private string changePIN;
        private string changeSharingRegion;
        private string checkAuthentication;
        private string checkContactDetails;
        private string checkContactDetailsRequest;
        private string checkForExistingAssignment;
        private string checkForUpdates;
        private string checkingForUpdates;
        private string child;
        private string children;
        private string circuit;
        private string circuitAssembly;
        private string circuitCode;
        private string circuitName;
        private string circuitOverseer;
        private string circuitOverseerCopy;
        private string circuitOverseerReport;
        private string circuitOverseersWife;
        private string circuitOverseerTalk;
        private string circuitOverseerVersion;
        private string circuitOverseerVisit;
        private string circuitOverseerVisitActivities;
        private string circuitOverseerVisitSchedule;
        private string circuits;
        private string city;
        private string citySuburb;
        private string cleaning;
        private string cleaningCoordinator;
        private string cleaningGroups;
        private string cleaningLightCleaning;
        private string cleaningMajorCleaning;
        private string cleaningMonthlyCleaning;
        private string cleaningSchedule;
        private string cleaningThoroughCleaning;
        private string clear;
        private string clearAll;
        private string clearAllHistory;
        private string clearData;
        private string clearDevices;
        private string clearHours;
        private string clearMapCache;
        private string clearMonth;
        private string clearNotesFromPublisher;
        private string clickHereToDownload;
        private string client;
        /// <summary>
        /// Backs CLMStudent. The field starts with a lowercase prefix while the property name is
        /// all capitals in that part, so a search by exact case finds only one of the pair.
        /// </summary>
        private string clmStudent;
        private string clmStudents;
        private string close;
        private string closeAnyway;
        private string closeNow;
        private string closing;
        private string closingPrayer;
        private string closingSong;
        private string code;
        /// <summary>
        /// Backs COListScheduledFieldMinistry. As with clmStudent, the capitalisation of the prefix
        /// differs between field and property.
        /// </summary>
        private string coListScheduledFieldMinistry;
        private string combined;
        private string combinedMonthlyTotals;
        private string combineInto1File;
        private string comparisonPeriod;
        private string completed;
        private string completedLast12Months;
        private string completedLast6Months;
        private string completedPerMonth;
        /// <summary>
        /// Backs CompleteS61. The digits keep the same case and position in both names.
        /// </summary>
        private string completeS61;
        private string compressAndSave;
        private string compressedSize;
        private string conductFieldServiceMeetings;
        private string conductor;
        private string confident;
        private string confirm;
        private string confirmation;
        private string confirmationAgreePolicies;
        private string confirmed;
        private string conflicts;
        private string congregation;
        private string congregationAdministration;
        private string congregationAdministrator;
        private string congregationAdministrators;
        private string congregationAlreadyExists;
        private string congregationAnalysisReport;
        private string congregationAnnouncement;
        private string congregationAnnouncements;
        private string congregationAssignments;
        private string congregationBibleStudy;
        private string congregationCalendar;
        private string congregationData;
        private string congregationDetails;
        private string congregationDocument;
        private string congregationDocuments;
        private string congregationEvent;
        private string congregationEvents;
        private string congregationEventsUpdated;
        private string congregationFieldServiceReports;
        /// <summary>
        /// This field and congregationFieldServiceReports on the line before differ only in their
        /// last characters, "S1" against "s". Each has its own property, so a slip in the name
        /// reads or writes the other value with no compile error.
        /// </summary>
        private string congregationFieldServiceReportS1;
        private string congregationFieldServiceSummary;
        private string congregationForCircuitOverseer;
        private string congregationGold;
        /// <summary>
        /// Backs CongregationID. The capital "ID" ending is the same in both names.
        /// </summary>
        private string congregationID;
        private string congregationInformation;
        /// <summary>
        /// The last field in this block. Fields run in alphabetical order from brother, and the
        /// properties below follow the same order, which makes a field without a matching property
        /// easier to spot.
        /// </summary>
        private string congregationLanguage;
    
        /// <summary>
        /// The getter returns whatever reference was last stored, or null before any assignment.
        /// The setter accepts any string, including null or empty, and stores it as given.
        /// Assigning an empty string makes the getter return empty, not null. Every property in
        /// this file follows this same pattern.
        /// </summary>
        public string Brother
        {
            get 
            { 
                return brother;
            }
            set
            {
                brother = value;
            }
        }
        
            /// <summary>
            /// A separate value from Brother. Setting one never fills in or derives the other.
            /// </summary>
            public string Brothers
            {
                get 
                { 
                    return brothers;
                }
                set
                {
                    brothers = value;
                }
            }
            
            public string Business
            {
                get 
                { 
                    return business;
                }
                set
                {
                    business = value;
                }
            }
            
            public string Button
            {
                get 
                { 
                    return button;
                }
                set
                {
                    button = value;
                }
            }
            
            public string Buttons
            {
                get 
                { 
                    return buttons;
                }
                set
                {
                    buttons = value;
                }
            }
            
            /// <summary>
            /// Plain pass-through to the by field, like all the others. There is no trimming, so a
            /// value with spaces at either end is returned with those spaces kept.
            /// </summary>
            public string By
            {
                get 
                { 
                    return by;
                }
                set
                {
                    by = value;
                }
            }
            
            public string CalendarMonths
            {
                get 
                { 
                    return calendarMonths;
                }
                set
                {
                    calendarMonths = value;
                }
            }
            
            public string Campaign
            {
                get 
                { 
                    return campaign;
                }
                set
                {
                    campaign = value;
                }
            }
            
            public string Campaigns
            {
                get 
                { 
                    return campaigns;
                }
                set
                {
                    campaigns = value;
                }
            }
            
            public string CampaignStatistics
            {
                get 
                { 
                    return campaignStatistics;
                }
                set
                {
                    campaignStatistics = value;
                }
            }
            
            /// <summary>
            /// Independent of Cancelled, CancelledRequests and CancelRequest. After Cancel is
            /// assigned, the other three still hold their own values, or null if nothing set them.
            /// </summary>
            public string Cancel
            {
                get 
                { 
                    return cancel;
                }
                set
                {
                    cancel = value;
                }
            }
            
            public string Cancelled
            {
                get 
                { 
                    return cancelled;
                }
                set
                {
                    cancelled = value;
                }
            }
            
            public string CancelledRequests
            {
                get 
                { 
                    return cancelledRequests;
                }
                set
                {
                    cancelledRequests = value;
                }
            }
            
            public string CancelRequest
            {
                get 
                { 
                    return cancelRequest;
                }
                set
                {
                    cancelRequest = value;
                }
            }
            
            public string CanYouHelp
            {
                get 
                { 
                    return canYouHelp;
                }
                set
                {
                    canYouHelp = value;
                }
            }
            
            public string Captain
            {
                get 
                { 
                    return captain;
                }
                set
                {
                    captain = value;
                }
            }
            
            public string CaptureFromMap
            {
                get 
                { 
                    return captureFromMap;
                }
                set
                {
                    captureFromMap = value;
                }
            }
            
            public string CarParkAttendants
            {
                get 
                { 
                    return carParkAttendants;
                }
                set
                {
                    carParkAttendants = value;
                }
            }
            
            public string Cart
            {
                get 
                { 
                    return cart;
                }
                set
                {
                    cart = value;
                }
            }
            
            public string CartNumber
            {
                get 
                { 
                    return cartNumber;
                }
                set
                {
                    cartNumber = value;
                }
            }
            
            public string Categories
            {
                get 
                { 
                    return categories;
                }
                set
                {
                    categories = value;
                }
            }
            
            public string CategoriesAndTasks
            {
                get 
                { 
                    return categoriesAndTasks;
                }
                set
                {
                    categoriesAndTasks = value;
                }
            }
            
            public string Category
            {
                get 
                { 
                    return category;
                }
                set
                {
                    category = value;
                }
            }
            
            /// <summary>
            /// Reads and writes only cc. CcTheirPublicTalkCoordinator and
            /// CcYourPublicTalkCoordinator keep their own fields, and nothing joins them to this
            /// one.
            /// </summary>
            public string Cc
            {
                get 
                { 
                    return cc;
                }
                set
                {
                    cc = value;
                }
            }
            
            public string CcTheirPublicTalkCoordinator
            {
                get 
                { 
                    return ccTheirPublicTalkCoordinator;
                }
                set
                {
                    ccTheirPublicTalkCoordinator = value;
                }
            }
            
            public string CcYourPublicTalkCoordinator
            {
                get 
                { 
                    return ccYourPublicTalkCoordinator;
                }
                set
                {
                    ccYourPublicTalkCoordinator = value;
                }
            }
            
            public string Chairman
            {
                get 
                { 
                    return chairman;
                }
                set
                {
                    chairman = value;
                }
            }
            
            public string ChairmanNotes
            {
                get 
                { 
                    return chairmanNotes;
                }
                set
                {
                    chairmanNotes = value;
                }
            }
            
            public string ChairmanOutline
            {
                get 
                { 
                    return chairmanOutline;
                }
                set
                {
                    chairmanOutline = value;
                }
            }
            
            public string ChairmanTalk
            {
                get 
                { 
                    return chairmanTalk;
                }
                set
                {
                    chairmanTalk = value;
                }
            }
            
            public string Change
            {
                get 
                { 
                    return change;
                }
                set
                {
                    change = value;
                }
            }
            
            public string ChangeAppRegion
            {
                get 
                { 
                    return changeAppRegion;
                }
                set
                {
                    changeAppRegion = value;
                }
            }
            
            public string Changed
            {
                get 
                { 
                    return changed;
                }
                set
                {
                    changed = value;
                }
            }
            
            public string ChangedBy
            {
                get 
                { 
                    return changedBy;
                }
                set
                {
                    changedBy = value;
                }
            }
            
            public string ChangePassword
            {
                get 
                { 
                    return changePassword;
                }
                set
                {
                    changePassword = value;
                }
            }
            
            /// <summary>
            /// Backs changePIN, with the capitalised "PIN" kept the same in the field and the
            /// property.
            /// </summary>
            public string ChangePIN
            {
                get 
                { 
                    return changePIN;
                }
                set
                {
                    changePIN = value;
                }
            }
            
            public string ChangeSharingRegion
            {
                get 
                { 
                    return changeSharingRegion;
                }
                set
                {
                    changeSharingRegion = value;
                }
            }
            
            public string CheckAuthentication
            {
                get 
                { 
                    return checkAuthentication;
                }
                set
                {
                    checkAuthentication = value;
                }
            }
            
            public string CheckContactDetails
            {
                get 
                { 
                    return checkContactDetails;
                }
                set
                {
                    checkContactDetails = value;
                }
            }
            
            public string CheckContactDetailsRequest
            {
                get 
                { 
                    return checkContactDetailsRequest;
                }
                set
                {
                    checkContactDetailsRequest = value;
                }
            }
            
            public string CheckForExistingAssignment
            {
                get 
                { 
                    return checkForExistingAssignment;
                }
                set
                {
                    checkForExistingAssignment = value;
                }
            }
            
            public string CheckForUpdates
            {
                get 
                { 
                    return checkForUpdates;
                }
                set
                {
                    checkForUpdates = value;
                }
            }
            
            public string CheckingForUpdates
            {
                get 
                { 
                    return checkingForUpdates;
                }
                set
                {
                    checkingForUpdates = value;
                }
            }
            
            public string Child
            {
                get 
                { 
                    return child;
                }
                set
                {
                    child = value;
                }
            }
            
            public string Children
            {
                get 
                { 
                    return children;
                }
                set
                {
                    children = value;
                }
            }
            
            public string Circuit
            {
                get 
                { 
                    return circuit;
                }
                set
                {
                    circuit = value;
                }
            }
            
            public string CircuitAssembly
            {
                get 
                { 
                    return circuitAssembly;
                }
                set
                {
                    circuitAssembly = value;
                }
            }
            
            public string CircuitCode
            {
                get 
                { 
                    return circuitCode;
                }
                set
                {
                    circuitCode = value;
                }
            }
            
            public string CircuitName
            {
                get 
                { 
                    return circuitName;
                }
                set
                {
                    circuitName = value;
                }
            }
            
            public string CircuitOverseer
            {
                get 
                { 
                    return circuitOverseer;
                }
                set
                {
                    circuitOverseer = value;
                }
            }
            
            public string CircuitOverseerCopy
            {
                get 
                { 
                    return circuitOverseerCopy;
                }
                set
                {
                    circuitOverseerCopy = value;
                }
            }
            
            public string CircuitOverseerReport
            {
                get 
                { 
                    return circuitOverseerReport;
                }
                set
                {
                    circuitOverseerReport = value;
                }
            }
            
            public string CircuitOverseersWife
            {
                get 
                { 
                    return circuitOverseersWife;
                }
                set
                {
                    circuitOverseersWife = value;
                }
            }
            
            public string CircuitOverseerTalk
            {
                get 
                { 
                    return circuitOverseerTalk;
                }
                set
                {
                    circuitOverseerTalk = value;
                }
            }
            
            public string CircuitOverseerVersion
            {
                get 
                { 
                    return circuitOverseerVersion;
                }
                set
                {
                    circuitOverseerVersion = value;
                }
            }
            
            public string CircuitOverseerVisit
            {
                get 
                { 
                    return circuitOverseerVisit;
                }
                set
                {
                    circuitOverseerVisit = value;
                }
            }
            
            public string CircuitOverseerVisitActivities
            {
                get 
                { 
                    return circuitOverseerVisitActivities;
                }
                set
                {
                    circuitOverseerVisitActivities = value;
                }
            }
            
            public string CircuitOverseerVisitSchedule
            {
                get 
                { 
                    return circuitOverseerVisitSchedule;
                }
                set
                {
                    circuitOverseerVisitSchedule = value;
                }
            }
            
            public string Circuits
            {
                get 
                { 
                    return circuits;
                }
                set
                {
                    circuits = value;
                }
            }
            
            public string City
            {
                get 
                { 
                    return city;
                }
                set
                {
                    city = value;
                }
            }
            
            public string CitySuburb
            {
                get 
                { 
                    return citySuburb;
                }
                set
                {
                    citySuburb = value;
                }
            }
            
            public string Cleaning
            {
                get 
                { 
                    return cleaning;
                }
                set
                {
                    cleaning = value;
                }
            }
            
            public string CleaningCoordinator
            {
                get 
                { 
                    return cleaningCoordinator;
                }
                set
                {
                    cleaningCoordinator = value;
                }
            }
            
            public string CleaningGroups
            {
                get 
                { 
                    return cleaningGroups;
                }
                set
                {
                    cleaningGroups = value;
                }
            }
            
            public string CleaningLightCleaning
            {
                get 
                { 
                    return cleaningLightCleaning;
                }
                set
                {
                    cleaningLightCleaning = value;
                }
            }
            
            public string CleaningMajorCleaning
            {
                get 
                { 
                    return cleaningMajorCleaning;
                }
                set
                {
                    cleaningMajorCleaning = value;
                }
            }
            
            public string CleaningMonthlyCleaning
            {
                get 
                { 
                    return cleaningMonthlyCleaning;
                }
                set
                {
                    cleaningMonthlyCleaning = value;
                }
            }
            
            public string CleaningSchedule
            {
                get 
                { 
                    return cleaningSchedule;
                }
                set
                {
                    cleaningSchedule = value;
                }
            }
            
            public string CleaningThoroughCleaning
            {
                get 
                { 
                    return cleaningThoroughCleaning;
                }
                set
                {
                    cleaningThoroughCleaning = value;
                }
            }
            
            public string Clear
            {
                get 
                { 
                    return clear;
                }
                set
                {
                    clear = value;
                }
            }
            
            public string ClearAll
            {
                get 
                { 
                    return clearAll;
                }
                set
                {
                    clearAll = value;
                }
            }
            
            public string ClearAllHistory
            {
                get 
                { 
                    return clearAllHistory;
                }
                set
                {
                    clearAllHistory = value;
                }
            }
            
            public string ClearData
            {
                get 
                { 
                    return clearData;
                }
                set
                {
                    clearData = value;
                }
            }
            
            public string ClearDevices
            {
                get 
                { 
                    return clearDevices;
                }
                set
                {
                    clearDevices = value;
                }
            }
            
            public string ClearHours
            {
                get 
                { 
                    return clearHours;
                }
                set
                {
                    clearHours = value;
                }
            }
            
            public string ClearMapCache
            {
                get 
                { 
                    return clearMapCache;
                }
                set
                {
                    clearMapCache = value;
                }
            }
            
            public string ClearMonth
            {
                get 
                { 
                    return clearMonth;
                }
                set
                {
                    clearMonth = value;
                }
            }
            
            public string ClearNotesFromPublisher
            {
                get 
                { 
                    return clearNotesFromPublisher;
                }
                set
                {
                    clearNotesFromPublisher = value;
                }
            }
            
            public string ClickHereToDownload
            {
                get 
                { 
                    return clickHereToDownload;
                }
                set
                {
                    clickHereToDownload = value;
                }
            }
            
            public string Client
            {
                get 
                { 
                    return client;
                }
                set
                {
                    client = value;
                }
            }
            
            /// <summary>
            /// Maps to clmStudent despite the difference in case. Renaming either side means
            /// updating both the getter and the setter body by hand.
            /// </summary>
            public string CLMStudent
            {
                get 
                { 
                    return clmStudent;
                }
                set
                {
                    clmStudent = value;
                }
            }
            
            /// <summary>
            /// Maps to clmStudents. It is separate from CLMStudent, so setting the singular leaves
            /// the plural unchanged.
            /// </summary>
            public string CLMStudents
            {
                get 
                { 
                    return clmStudents;
                }
                set
                {
                    clmStudents = value;
                }
            }
            
            public string Close
            {
                get 
                { 
                    return close;
                }
                set
                {
                    close = value;
                }
            }
            
            public string CloseAnyway
            {
                get 
                { 
                    return closeAnyway;
                }
                set
                {
                    closeAnyway = value;
                }
            }
            
            public string CloseNow
            {
                get 
                { 
                    return closeNow;
                }
                set
                {
                    closeNow = value;
                }
            }
            
            public string Closing
            {
                get 
                { 
                    return closing;
                }
                set
                {
                    closing = value;
                }
            }
            
            public string ClosingPrayer
            {
                get 
                { 
                    return closingPrayer;
                }
                set
                {
                    closingPrayer = value;
                }
            }
            
            public string ClosingSong
            {
                get 
                { 
                    return closingSong;
                }
                set
                {
                    closingSong = value;
                }
            }
            
            public string Code
            {
                get 
                { 
                    return code;
                }
                set
                {
                    code = value;
                }
            }
            
            /// <summary>
            /// Maps to coListScheduledFieldMinistry. The same prefix case difference as CLMStudent
            /// applies when searching or renaming.
            /// </summary>
            public string COListScheduledFieldMinistry
            {
                get 
                { 
                    return coListScheduledFieldMinistry;
                }
                set
                {
                    coListScheduledFieldMinistry = value;
                }
            }
            
            public string Combined
            {
                get 
                { 
                    return combined;
                }
                set
                {
                    combined = value;
                }
            }
            
            public string CombinedMonthlyTotals
            {
                get 
                { 
                    return combinedMonthlyTotals;
                }
                set
                {
                    combinedMonthlyTotals = value;
                }
            }
            
            /// <summary>
            /// The digit in CombineInto1File is part of the identifier only. The property stores
            /// and returns the string unchanged.
            /// </summary>
            public string CombineInto1File
            {
                get 
                { 
                    return combineInto1File;
                }
                set
                {
                    combineInto1File = value;
                }
            }
            
            public string ComparisonPeriod
            {
                get 
                { 
                    return comparisonPeriod;
                }
                set
                {
                    comparisonPeriod = value;
                }
            }
            
            public string Completed
            {
                get 
                { 
                    return completed;
                }
                set
                {
                    completed = value;
                }
            }
            
            public string CompletedLast12Months
            {
                get 
                { 
                    return completedLast12Months;
                }
                set
                {
                    completedLast12Months = value;
                }
            }
            
            public string CompletedLast6Months
            {
                get 
                { 
                    return completedLast6Months;
                }
                set
                {
                    completedLast6Months = value;
                }
            }
            
            public string CompletedPerMonth
            {
                get 
                { 
                    return completedPerMonth;
                }
                set
                {
                    completedPerMonth = value;
                }
            }
            
            /// <summary>
            /// Maps to completeS61. Like every property here, it does no formatting and no lookup,
            /// and only stores and returns the string.
            /// </summary>
            public string CompleteS61
            {
                get 
                { 
                    return completeS61;
                }
                set
                {
                    completeS61 = value;
                }
            }
            
            public string CompressAndSave
            {
                get 
                { 
                    return compressAndSave;
                }
                set
                {
                    compressAndSave = value;
                }
            }
            
            public string CompressedSize
            {
                get 
                { 
                    return compressedSize;
                }
                set
                {
                    compressedSize = value;
                }
            }
            
            public string ConductFieldServiceMeetings
            {
                get 
                { 
                    return conductFieldServiceMeetings;
                }
                set
                {
                    conductFieldServiceMeetings = value;
                }
            }
            
            public string Conductor
            {
                get 
                { 
                    return conductor;
                }
                set
                {
                    conductor = value;
                }
            }
            
            public string Confident
            {
                get 
                { 
                    return confident;
                }
                set
                {
                    confident = value;
                }
            }
            
            public string Confirm
            {
                get 
                { 
                    return confirm;
                }
                set
                {
                    confirm = value;
                }
            }
            
            public string Confirmation
            {
                get 
                { 
                    return confirmation;
                }
                set
                {
                    confirmation = value;
                }
            }
            
            public string ConfirmationAgreePolicies
            {
                get 
                { 
                    return confirmationAgreePolicies;
                }
                set
                {
                    confirmationAgreePolicies = value;
                }
            }
            
            public string Confirmed
            {
                get 
                { 
                    return confirmed;
                }
                set
                {
                    confirmed = value;
                }
            }
            
            public string Conflicts
            {
                get 
                { 
                    return conflicts;
                }
                set
                {
                    conflicts = value;
                }
            }
            
            public string Congregation
            {
                get 
                { 
                    return congregation;
                }
                set
                {
                    congregation = value;
                }
            }
            
            public string CongregationAdministration
            {
                get 
                { 
                    return congregationAdministration;
                }
                set
                {
                    congregationAdministration = value;
                }
            }
            
            public string CongregationAdministrator
            {
                get 
                { 
                    return congregationAdministrator;
                }
                set
                {
                    congregationAdministrator = value;
                }
            }
            
            public string CongregationAdministrators
            {
                get 
                { 
                    return congregationAdministrators;
                }
                set
                {
                    congregationAdministrators = value;
                }
            }
            
            public string CongregationAlreadyExists
            {
                get 
                { 
                    return congregationAlreadyExists;
                }
                set
                {
                    congregationAlreadyExists = value;
                }
            }
            
            public string CongregationAnalysisReport
            {
                get 
                { 
                    return congregationAnalysisReport;
                }
                set
                {
                    congregationAnalysisReport = value;
                }
            }
            
            public string CongregationAnnouncement
            {
                get 
                { 
                    return congregationAnnouncement;
                }
                set
                {
                    congregationAnnouncement = value;
                }
            }
            
            public string CongregationAnnouncements
            {
                get 
                { 
                    return congregationAnnouncements;
                }
                set
                {
                    congregationAnnouncements = value;
                }
            }
            
            public string CongregationAssignments
            {
                get 
                { 
                    return congregationAssignments;
                }
                set
                {
                    congregationAssignments = value;
                }
            }
            
            public string CongregationBibleStudy
            {
                get 
                { 
                    return congregationBibleStudy;
                }
                set
                {
                    congregationBibleStudy = value;
                }
            }
            
            public string CongregationCalendar
            {
                get 
                { 
                    return congregationCalendar;
                }
                set
                {
                    congregationCalendar = value;
                }
            }
            
            public string CongregationData
            {
                get 
                { 
                    return congregationData;
                }
                set
                {
                    congregationData = value;
                }
            }
            
            public string CongregationDetails
            {
                get 
                { 
                    return congregationDetails;
                }
                set
                {
                    congregationDetails = value;
                }
            }
            
            public string CongregationDocument
            {
                get 
                { 
                    return congregationDocument;
                }
                set
                {
                    congregationDocument = value;
                }
            }
            
            public string CongregationDocuments
            {
                get 
                { 
                    return congregationDocuments;
                }
                set
                {
                    congregationDocuments = value;
                }
            }
            
            public string CongregationEvent
            {
                get 
                { 
                    return congregationEvent;
                }
                set
                {
                    congregationEvent = value;
                }
            }
            
            public string CongregationEvents
            {
                get 
                { 
                    return congregationEvents;
                }
                set
                {
                    congregationEvents = value;
                }
            }
            
            public string CongregationEventsUpdated
            {
                get 
                { 
                    return congregationEventsUpdated;
                }
                set
                {
                    congregationEventsUpdated = value;
                }
            }
            
            public string CongregationFieldServiceReports
            {
                get 
                { 
                    return congregationFieldServiceReports;
                }
                set
                {
                    congregationFieldServiceReports = value;
                }
            }
            
            /// <summary>
            /// Easy to confuse with CongregationFieldServiceReports just above, since the names
            /// differ only at the end. Each reads and writes its own field.
            /// </summary>
            public string CongregationFieldServiceReportS1
            {
                get 
                { 
                    return congregationFieldServiceReportS1;
                }
                set
                {
                    congregationFieldServiceReportS1 = value;
                }
            }
            
            public string CongregationFieldServiceSummary
            {
                get 
                { 
                    return congregationFieldServiceSummary;
                }
                set
                {
                    congregationFieldServiceSummary = value;
                }
            }
            
            public string CongregationForCircuitOverseer
            {
                get 
                { 
                    return congregationForCircuitOverseer;
                }
                set
                {
                    congregationForCircuitOverseer = value;
                }
            }
            
            public string CongregationGold
            {
                get 
                { 
                    return congregationGold;
                }
                set
                {
                    congregationGold = value;
                }
            }
            
            /// <summary>
            /// Maps to congregationID. Any string can be stored, and the setter does no numeric or
            /// format check.
            /// </summary>
            public string CongregationID
            {
                get 
                { 
                    return congregationID;
                }
                set
                {
                    congregationID = value;
                }
            }
            
            public string CongregationInformation
            {
                get 
                { 
                    return congregationInformation;
                }
                set
                {
                    congregationInformation = value;
                }
            }
            
            /// <summary>
            /// The last property in the block, backed by congregationLanguage. Like the rest, it
            /// returns null until assigned and raises no notification when changed.
            /// </summary>
            public string CongregationLanguage
            {
                get 
                { 
                    return congregationLanguage;
                }
                set
                {
                    congregationLanguage = value;
                }
            }
            
        }
}
