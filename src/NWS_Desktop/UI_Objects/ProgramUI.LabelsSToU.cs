/*
 * Holds one group of the UI's text values as plain string members of the partial ProgramUI class,
 * with labels whose names run mostly from S to U. Each entry is a private field paired with a
 * public property. The getter returns the field and the setter overwrites it, with no checks,
 * events or defaults. Because the class is partial, these members share one object with
 * ProgramUI's other parts. Code that fills the labels and code that reads them therefore meet here
 * through the same instance.
 */
using System;

namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        /// <summary>
        /// Every pair follows one pattern: a lowercase private field and a PascalCase property that
        /// reads and writes it directly. Setting Summary to a string and then reading it returns
        /// that same string. The setter does no validation, so null or an empty string is stored as
        /// given. The fields have no initializer, so a label read before it is assigned comes back
        /// null. Code that concatenates it or takes its Length needs a value assigned first.
        /// </summary>
        string summary;
        public string Summary { get => summary; set => summary = value; }
        /// <summary>
        /// Every label here is independent: assigning one never changes another, even where the
        /// names are related.
        /// </summary>
        string swap;
        public string Swap { get => swap; set => swap = value; }
        string symbol;
        public string Symbol { get => symbol; set => symbol = value; }
        /// <summary>
        /// SyncCongregations and SyncCongregationsAndSpeakers have separate fields, so each needs
        /// its own value; filling one does not supply the other.
        /// </summary>
        string syncCongregations;
        public string SyncCongregations { get => syncCongregations; set => syncCongregations = value; }
        string syncCongregationsAndSpeakers;
        public string SyncCongregationsAndSpeakers { get => syncCongregationsAndSpeakers; set => syncCongregationsAndSpeakers = value; }
        string syncing;
        public string Syncing { get => syncing; set => syncing = value; }
        /// <summary>
        /// SystemTask, Task and Tasks each have their own backing field, so the singular and plural
        /// forms are set separately.
        /// </summary>
        string systemTask;
        public string SystemTask { get => systemTask; set => systemTask = value; }
        string talk;
        public string Talk { get => talk; set => talk = value; }
        string talkNumber;
        public string TalkNumber { get => talkNumber; set => talkNumber = value; }
        string talkOutlines;
        public string TalkOutlines { get => talkOutlines; set => talkOutlines = value; }
        string talksCanGive;
        public string TalksCanGive { get => talksCanGive; set => talksCanGive = value; }
        /// <summary>
        /// Inside any part of ProgramUI, the simple name Task in an expression binds to this string
        /// property, because class members are found before imported types. A call such as
        /// System.Threading.Tasks.Task.Run must be written fully qualified there. A type position
        /// such as a Task return type still resolves to the type.
        /// </summary>
        string task;
        public string Task { get => task; set => task = value; }
        string tasks;
        public string Tasks { get => tasks; set => tasks = value; }
        string technicalDetails;
        public string TechnicalDetails { get => technicalDetails; set => technicalDetails = value; }
        string template;
        public string Template { get => template; set => template = value; }
        /// <summary>
        /// TemplateLayoutIncompatibleMessage holds only text; no layout comparison happens in this
        /// file.
        /// </summary>
        string templateLayoutIncompatibleMessage;
        public string TemplateLayoutIncompatibleMessage { get => templateLayoutIncompatibleMessage; set => templateLayoutIncompatibleMessage = value; }
        string templateName;
        public string TemplateName { get => templateName; set => templateName = value; }
        string templates;
        public string Templates { get => templates; set => templates = value; }
        string temporaryAccommodationsForDisasterVictims;
        public string TemporaryAccommodationsForDisasterVictims { get => temporaryAccommodationsForDisasterVictims; set => temporaryAccommodationsForDisasterVictims = value; }
        /// <summary>
        /// The territory labels come in related singular and plural forms, such as Territory and
        /// Territories or TerritoryCard and TerritoryCards, each backed by its own field. Nothing
        /// here chooses between them by a count.
        /// </summary>
        string territories;
        public string Territories { get => territories; set => territories = value; }
        string territoriesAndAddresses;
        public string TerritoriesAndAddresses { get => territoriesAndAddresses; set => territoriesAndAddresses = value; }
        string territoriesAssigned;
        public string TerritoriesAssigned { get => territoriesAssigned; set => territoriesAssigned = value; }
        /// <summary>
        /// TerritoryAssignmentsHistoryDatesNotValid sits among the Territories entries rather than
        /// in strict alphabetical position. Look a label up by name rather than by where the order
        /// suggests it should be.
        /// </summary>
        string territoryAssignmentsHistoryDatesNotValid;
        public string TerritoryAssignmentsHistoryDatesNotValid { get => territoryAssignmentsHistoryDatesNotValid; set => territoryAssignmentsHistoryDatesNotValid = value; }
        string territoriesCompleted;
        public string TerritoriesCompleted { get => territoriesCompleted; set => territoriesCompleted = value; }
        string territoriesList;
        public string TerritoriesList { get => territoriesList; set => territoriesList = value; }
        string territoriesListAndMap;
        public string TerritoriesListAndMap { get => territoriesListAndMap; set => territoriesListAndMap = value; }
        string territoriesNotCompletedDuringPastServiceYear;
        public string TerritoriesNotCompletedDuringPastServiceYear { get => territoriesNotCompletedDuringPastServiceYear; set => territoriesNotCompletedDuringPastServiceYear = value; }
        string territoriesNotWorkedDuringPastServiceYear;
        public string TerritoriesNotWorkedDuringPastServiceYear { get => territoriesNotWorkedDuringPastServiceYear; set => territoriesNotWorkedDuringPastServiceYear = value; }
        string territoriesOverdue;
        public string TerritoriesOverdue { get => territoriesOverdue; set => territoriesOverdue = value; }
        string territory;
        public string Territory { get => territory; set => territory = value; }
        string territoryAddresses;
        public string TerritoryAddresses { get => territoryAddresses; set => territoryAddresses = value; }
        string territoryAreas;
        public string TerritoryAreas { get => territoryAreas; set => territoryAreas = value; }
        string territoryAssignment;
        public string TerritoryAssignment { get => territoryAssignment; set => territoryAssignment = value; }
        string territoryAssignmentRecords;
        public string TerritoryAssignmentRecords { get => territoryAssignmentRecords; set => territoryAssignmentRecords = value; }
        string territoryAssignments;
        public string TerritoryAssignments { get => territoryAssignments; set => territoryAssignments = value; }
        string territoryBoundary;
        public string TerritoryBoundary { get => territoryBoundary; set => territoryBoundary = value; }
        /// <summary>
        /// TerritoryBoundaryOpacity, TerritoryBoundaryThickness and TerritoryFontSize are typed as
        /// string like every other member here. No numeric parsing or range check happens in this
        /// file, so a value such as "0.5" is stored and returned unchanged.
        /// </summary>
        string territoryBoundaryOpacity;
        public string TerritoryBoundaryOpacity { get => territoryBoundaryOpacity; set => territoryBoundaryOpacity = value; }
        string territoryBoundaryThickness;
        public string TerritoryBoundaryThickness { get => territoryBoundaryThickness; set => territoryBoundaryThickness = value; }
        string territoryCard;
        public string TerritoryCard { get => territoryCard; set => territoryCard = value; }
        string territoryCards;
        public string TerritoryCards { get => territoryCards; set => territoryCards = value; }
        string territoryCategories;
        public string TerritoryCategories { get => territoryCategories; set => territoryCategories = value; }
        string territoryCategory;
        public string TerritoryCategory { get => territoryCategory; set => territoryCategory = value; }
        string territoryCoverage;
        public string TerritoryCoverage { get => territoryCoverage; set => territoryCoverage = value; }
        string territoryFontSize;
        public string TerritoryFontSize { get => territoryFontSize; set => territoryFontSize = value; }
        string territoryNotes;
        public string TerritoryNotes { get => territoryNotes; set => territoryNotes = value; }
        string territoryRequest;
        public string TerritoryRequest { get => territoryRequest; set => territoryRequest = value; }
        string territoryServant;
        public string TerritoryServant { get => territoryServant; set => territoryServant = value; }
        string test;
        public string Test { get => test; set => test = value; }
        /// <summary>
        /// TestedOK and Untested are two unrelated fields; nothing in this file ties either one to
        /// the outcome of a test.
        /// </summary>
        string testedOK;
        public string TestedOK { get => testedOK; set => testedOK = value; }
        string testimonialsAndReviews;
        public string TestimonialsAndReviews { get => testimonialsAndReviews; set => testimonialsAndReviews = value; }
        string testInternetConnection;
        public string TestInternetConnection { get => testInternetConnection; set => testInternetConnection = value; }
        /// <summary>
        /// Text and Title are ordinary string properties declared here; like the rest, they return
        /// only what was last assigned to them.
        /// </summary>
        string text;
        public string Text { get => text; set => text = value; }
        string thankYou;
        public string ThankYou { get => thankYou; set => thankYou = value; }
        string theme;
        public string Theme { get => theme; set => theme = value; }
        /// <summary>
        /// ThreeMonthAvg and TwelveMonthAvg hold text only; no average is computed or stored in
        /// this file.
        /// </summary>
        string threeMonthAvg;
        public string ThreeMonthAvg { get => threeMonthAvg; set => threeMonthAvg = value; }
        string tickShowAllOutlines;
        public string TickShowAllOutlines { get => tickShowAllOutlines; set => tickShowAllOutlines = value; }
        string time;
        public string Time { get => time; set => time = value; }
        /// <summary>
        /// TimeFormat, TwelveHourTime and TwentyFourHourTime hold strings and nothing here reads
        /// them to format a time. Assigning them does not switch between 12-hour and 24-hour
        /// output.
        /// </summary>
        string timeFormat;
        public string TimeFormat { get => timeFormat; set => timeFormat = value; }
        string timeOfDay;
        public string TimeOfDay { get => timeOfDay; set => timeOfDay = value; }
        /// <summary>
        /// The using System directive imports the System.TimeZone type. Even so, an expression
        /// inside ProgramUI that writes TimeZone alone binds to this string property, since class
        /// members are found first. Write System.TimeZone or use TimeZoneInfo explicitly there.
        /// </summary>
        string timeZone;
        public string TimeZone { get => timeZone; set => timeZone = value; }
        string timing;
        public string Timing { get => timing; set => timing = value; }
        string tipMoney;
        public string TipMoney { get => tipMoney; set => tipMoney = value; }
        string tips;
        public string Tips { get => tips; set => tips = value; }
        string title;
        public string Title { get => title; set => title = value; }
        /// <summary>
        /// To, ToDate and the export entries such as ToPDFFile and ToPDFFiles are separate strings.
        /// The singular and plural file forms each need their own value.
        /// </summary>
        string to;
        public string To { get => to; set => to = value; }
        string toBeGivenIn;
        public string ToBeGivenIn { get => toBeGivenIn; set => toBeGivenIn = value; }
        string toCSVFiles;
        public string ToCSVFiles { get => toCSVFiles; set => toCSVFiles = value; }
        string toDate;
        public string ToDate { get => toDate; set => toDate = value; }
        string today;
        public string Today { get => today; set => today = value; }
        string toNWSchedulerFile;
        public string ToNWSchedulerFile { get => toNWSchedulerFile; set => toNWSchedulerFile = value; }
        /// <summary>
        /// TooManySpeakersAwayThisWeek stores only the message text; no count of speakers is
        /// checked here.
        /// </summary>
        string tooManySpeakersAwayThisWeek;
        public string TooManySpeakersAwayThisWeek { get => tooManySpeakersAwayThisWeek; set => tooManySpeakersAwayThisWeek = value; }
        string toPDFFile;
        public string ToPDFFile { get => toPDFFile; set => toPDFFile = value; }
        string toPDFFiles;
        public string ToPDFFiles { get => toPDFFiles; set => toPDFFiles = value; }
        string toSpeaker;
        public string ToSpeaker { get => toSpeaker; set => toSpeaker = value; }
        /// <summary>
        /// Total, Totals and the other Total entries hold text only. None of them computes or
        /// stores a number, so a figure shown beside them is not kept in these fields.
        /// </summary>
        string total;
        public string Total { get => total; set => total = value; }
        string totalAddresses;
        public string TotalAddresses { get => totalAddresses; set => totalAddresses = value; }
        string totalAreas;
        public string TotalAreas { get => totalAreas; set => totalAreas = value; }
        string totalAttendance;
        public string TotalAttendance { get => totalAttendance; set => totalAttendance = value; }
        string totalNumberOfTerritories;
        public string TotalNumberOfTerritories { get => totalNumberOfTerritories; set => totalNumberOfTerritories = value; }
        string totalPublishers;
        public string TotalPublishers { get => totalPublishers; set => totalPublishers = value; }
        string totalRecords;
        public string TotalRecords { get => totalRecords; set => totalRecords = value; }
        string totals;
        public string Totals { get => totals; set => totals = value; }
        string totalStudents;
        public string TotalStudents { get => totalStudents; set => totalStudents = value; }
        string totalTerritories;
        public string TotalTerritories { get => totalTerritories; set => totalTerritories = value; }
        string tracts;
        public string Tracts { get => tracts; set => tracts = value; }
        string transfer;
        public string Transfer { get => transfer; set => transfer = value; }
        string transferPersons;
        public string TransferPersons { get => transferPersons; set => transferPersons = value; }
        string translationOrLanguages;
        public string TranslationOrLanguages { get => translationOrLanguages; set => translationOrLanguages = value; }
        string treasuresFromGodsWord;
        public string TreasuresFromGodsWord { get => treasuresFromGodsWord; set => treasuresFromGodsWord = value; }
        string treasuresFromGodsWordShort;
        public string TreasuresFromGodsWordShort { get => treasuresFromGodsWordShort; set => treasuresFromGodsWordShort = value; }
        string treasuresTalk;
        public string TreasuresTalk { get => treasuresTalk; set => treasuresTalk = value; }
        string twelveHourTime;
        public string TwelveHourTime { get => twelveHourTime; set => twelveHourTime = value; }
        string twelveMonthAvg;
        public string TwelveMonthAvg { get => twelveMonthAvg; set => twelveMonthAvg = value; }
        string twentyFourHourTime;
        public string TwentyFourHourTime { get => twentyFourHourTime; set => twentyFourHourTime = value; }
        string twoYears;
        public string TwoYears { get => twoYears; set => twoYears = value; }
        /// <summary>
        /// The backing field for Type is named kind rather than type, so a search for a field
        /// called type finds nothing. The property still reads and writes kind exactly like every
        /// other pair.
        /// </summary>
        string kind;
        /// <summary>
        /// Inside ProgramUI, an expression such as Type.GetType(name) binds to this string property
        /// rather than to System.Type, because members are found before imported types. A type
        /// position such as typeof(Type) still resolves to System.Type.
        /// </summary>
        public string Type { get => kind; set => kind = value; }
        /// <summary>
        /// UnableToDecrypt only stores message text; no decryption is attempted in this file.
        /// </summary>
        string unableToDecrypt;
        public string UnableToDecrypt { get => unableToDecrypt; set => unableToDecrypt = value; }
        string unassigned;
        public string Unassigned { get => unassigned; set => unassigned = value; }
        string unavailable;
        public string Unavailable { get => unavailable; set => unavailable = value; }
        /// <summary>
        /// Unbaptized, UnbaptizedPublisher and UnbaptizedPublishers are three distinct fields, so
        /// the adjective, singular and plural forms are each assigned on their own.
        /// </summary>
        string unbaptized;
        public string Unbaptized { get => unbaptized; set => unbaptized = value; }
        string unbaptizedPublisher;
        public string UnbaptizedPublisher { get => unbaptizedPublisher; set => unbaptizedPublisher = value; }
        string unbaptizedPublishers;
        public string UnbaptizedPublishers { get => unbaptizedPublishers; set => unbaptizedPublishers = value; }
        string unbelievingSpouse;
        public string UnbelievingSpouse { get => unbelievingSpouse; set => unbelievingSpouse = value; }
        string unconfirmed;
        public string Unconfirmed { get => unconfirmed; set => unconfirmed = value; }
        string undoSubmit;
        public string UndoSubmit { get => undoSubmit; set => undoSubmit = value; }
        string unknown;
        public string Unknown { get => unknown; set => unknown = value; }
        string unlink;
        public string Unlink { get => unlink; set => unlink = value; }
        string unregistered;
        public string Unregistered { get => unregistered; set => unregistered = value; }
        string unselectAll;
        public string UnselectAll { get => unselectAll; set => unselectAll = value; }
        string unsent;
        public string Unsent { get => unsent; set => unsent = value; }
        string untested;
        public string Untested { get => untested; set => untested = value; }
        string upcomingPublicSpeakers;
        public string UpcomingPublicSpeakers { get => upcomingPublicSpeakers; set => upcomingPublicSpeakers = value; }
        /// <summary>
        /// Update, Updated, Updates, Updating and the longer Update entries are all distinct
        /// fields. Assigning Update leaves Updated and Updating untouched, so each state label
        /// needs its own value before it is read.
        /// </summary>
        string update;
        public string Update { get => update; set => update = value; }
        string updateConfirmation;
        public string UpdateConfirmation { get => updateConfirmation; set => updateConfirmation = value; }
        string updated;
        public string Updated { get => updated; set => updated = value; }
        string updateData;
        public string UpdateData { get => updateData; set => updateData = value; }
        string updatedBy;
        public string UpdatedBy { get => updatedBy; set => updatedBy = value; }
        string updatedSharedCongregation;
        public string UpdatedSharedCongregation { get => updatedSharedCongregation; set => updatedSharedCongregation = value; }
        string updateNow;
        public string UpdateNow { get => updateNow; set => updateNow = value; }
        string updateReply;
        public string UpdateReply { get => updateReply; set => updateReply = value; }
        string updateRequest;
        public string UpdateRequest { get => updateRequest; set => updateRequest = value; }
        string updates;
        public string Updates { get => updates; set => updates = value; }
        string updating;
        public string Updating { get => updating; set => updating = value; }
        /// <summary>
        /// UpdatingCLMSchedule, UpdatingPublicTalkOutlines and UpdatingTranslationsAndLanguages are
        /// plain strings; reading them reports no progress of their own.
        /// </summary>
        string updatingCLMSchedule;
        public string UpdatingCLMSchedule { get => updatingCLMSchedule; set => updatingCLMSchedule = value; }
        string updatingPublicTalkOutlines;
        public string UpdatingPublicTalkOutlines { get => updatingPublicTalkOutlines; set => updatingPublicTalkOutlines = value; }
        string updatingTranslationsAndLanguages;
        public string UpdatingTranslationsAndLanguages { get => updatingTranslationsAndLanguages; set => updatingTranslationsAndLanguages = value; }
        /// <summary>
        /// MinorUpdateDownloadedInstallMessage, MinorUpdateInstallQuestion, MinorUpdateInstallTitle
        /// and StronglyRecommended sit among the U entries, outside the alphabetical order the rest
        /// mostly keep. They behave like every other pair, and their position has no effect on how
        /// they are read or written.
        /// </summary>
        string minorUpdateDownloadedInstallMessage;
        public string MinorUpdateDownloadedInstallMessage { get => minorUpdateDownloadedInstallMessage; set => minorUpdateDownloadedInstallMessage = value; }
        string minorUpdateInstallQuestion;
        public string MinorUpdateInstallQuestion { get => minorUpdateInstallQuestion; set => minorUpdateInstallQuestion = value; }
        string minorUpdateInstallTitle;
        public string MinorUpdateInstallTitle { get => minorUpdateInstallTitle; set => minorUpdateInstallTitle = value; }
        string stronglyRecommended;
        public string StronglyRecommended { get => stronglyRecommended; set => stronglyRecommended = value; }
        /// <summary>
        /// Upgrade, UpgradeRenew, UpgradeRenewUntil and UpgradeUntil are separate strings. The
        /// Until variants hold text only, and no date is stored or compared here.
        /// </summary>
        string upgrade;
        public string Upgrade { get => upgrade; set => upgrade = value; }
        string upgradeRenew;
        public string UpgradeRenew { get => upgradeRenew; set => upgradeRenew = value; }
        string upgradeRenewUntil;
        public string UpgradeRenewUntil { get => upgradeRenewUntil; set => upgradeRenewUntil = value; }
        string upgradeUntil;
        public string UpgradeUntil { get => upgradeUntil; set => upgradeUntil = value; }
        /// <summary>
        /// A new label added to ProgramUI needs a name not already declared in another part of the
        /// class. Otherwise the partial declarations fail to compile as duplicate members.
        /// </summary>
        string upload;
        public string Upload { get => upload; set => upload = value; }
    }
}
