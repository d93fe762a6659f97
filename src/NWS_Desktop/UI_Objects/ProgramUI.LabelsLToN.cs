/*
 * Exposes a run of read-write string properties, mostly alphabetical from Link to
 * NeighborCongregation, each of which returns and replaces exactly one private field of ProgramUI
 * with no logic in between. Callers read a property to get its current text and assign to it to
 * replace that text; the last assignment wins and nothing keeps earlier values. No property
 * validates, trims or null-checks, so an assigned null or empty string comes back unchanged.
 * Because each getter and setter touches only its own field, properties can be set in any order
 * without affecting one another.
 */
namespace NWS_Desktop.UI_Objects {
	public partial class ProgramUI {
		/// <summary>
		/// The getter returns the field link and the setter overwrites it. The setter raises no
		/// change event of its own, so anything showing the old text is not told about the new
		/// value.
		/// </summary>
		public string Link {
			get => link;
			set => link = value;
		}

		/// <summary>
		/// LinkedToCongregationRecord, LinkToFamily and LinkURL each have their own field, so
		/// assigning Link leaves all three untouched.
		/// </summary>
		public string LinkedToCongregationRecord {
			get => linkedToCongregationRecord;
			set => linkedToCongregationRecord = value;
		}

		public string LinkToFamily {
			get => linkToFamily;
			set => linkToFamily = value;
		}

		/// <summary>
		/// The backing field is spelled linkUrl, not linkURL. Someone renaming or searching for
		/// this member has to allow for the casing difference between property and field.
		/// </summary>
		public string LinkURL {
			get => linkUrl;
			set => linkUrl = value;
		}

		public string List {
			get => list;
			set => list = value;
		}

		public string Literature {
			get => literature;
			set => literature = value;
		}

		public string LiteratureItem {
			get => literatureItem;
			set => literatureItem = value;
		}

		public string LiteratureItems {
			get => literatureItems;
			set => literatureItems = value;
		}

		public string LiteratureRequest {
			get => literatureRequest;
			set => literatureRequest = value;
		}

		public string LiteratureRequests {
			get => literatureRequests;
			set => literatureRequests = value;
		}

		public string LiteratureServant {
			get => literatureServant;
			set => literatureServant = value;
		}

		public string LivingAsChristians {
			get => livingAsChristians;
			set => livingAsChristians = value;
		}

		/// <summary>
		/// The short form has a separate field from LivingAsChristians. Assigning the long form
		/// does not derive or refresh the short form, so both must be set on their own.
		/// </summary>
		public string LivingAsChristiansShort {
			get => livingAsChristiansShort;
			set => livingAsChristiansShort = value;
		}

		public string LivingPart {
			get => livingPart;
			set => livingPart = value;
		}

		public string LivingParts {
			get => livingParts;
			set => livingParts = value;
		}

		/// <summary>
		/// Load, LoadSuggestedRole and LoadTemplate are three independent strings. A caller wanting
		/// consistent wording across them has to assign each one.
		/// </summary>
		public string Load {
			get => load;
			set => load = value;
		}

		public string LoadSuggestedRole {
			get => loadSuggestedRole;
			set => loadSuggestedRole = value;
		}

		public string LoadTemplate {
			get => loadTemplate;
			set => loadTemplate = value;
		}

		public string Local {
			get => local;
			set => local = value;
		}

		public string LocalDownloadLog {
			get => localDownloadLog;
			set => localDownloadLog = value;
		}

		public string LocalNeed {
			get => localNeed;
			set => localNeed = value;
		}

		public string LocalNeeds {
			get => localNeeds;
			set => localNeeds = value;
		}

		public string LocalNeedsParts {
			get => localNeedsParts;
			set => localNeedsParts = value;
		}

		public string LocalNotes {
			get => localNotes;
			set => localNotes = value;
		}

		public string LocalOnly {
			get => localOnly;
			set => localOnly = value;
		}

		public string LocalPublicSpeaker {
			get => localPublicSpeaker;
			set => localPublicSpeaker = value;
		}

		public string LocalPublicTalk {
			get => localPublicTalk;
			set => localPublicTalk = value;
		}

		public string Locate {
			get => locate;
			set => locate = value;
		}

		public string LocateAddress {
			get => locateAddress;
			set => locateAddress = value;
		}

		public string LocateKingdomHall {
			get => locateKingdomHall;
			set => locateKingdomHall = value;
		}

		/// <summary>
		/// Location and Locations keep separate fields. The plural is not built from the singular:
		/// setting Location to "Hall" leaves Locations as whatever was last assigned to it.
		/// </summary>
		public string Location {
			get => location;
			set => location = value;
		}

		public string Locations {
			get => locations;
			set => locations = value;
		}

		public string LoggingIn {
			get => loggingIn;
			set => loggingIn = value;
		}

		public string Login {
			get => login;
			set => login = value;
		}

		public string LoginTo {
			get => loginTo;
			set => loginTo = value;
		}

		public string Logout {
			get => logout;
			set => logout = value;
		}

		public string Logs {
			get => logs;
			set => logs = value;
		}

		/// <summary>
		/// Longitude is typed string and holds text only. Nothing here converts it to a number or
		/// checks a range, so a value such as "200" is stored and returned as given.
		/// </summary>
		public string Longitude {
			get => longitude;
			set => longitude = value;
		}

		public string Lunch {
			get => lunch;
			set => lunch = value;
		}

		public string Main {
			get => main;
			set => main = value;
		}

		public string MainHall {
			get => mainHall;
			set => mainHall = value;
		}

		public string MainOnly {
			get => mainOnly;
			set => mainOnly = value;
		}

		public string Maintenance {
			get => maintenance;
			set => maintenance = value;
		}

		public string MaintenanceCalendar {
			get => maintenanceCalendar;
			set => maintenanceCalendar = value;
		}

		public string MaintenanceCoordinator {
			get => maintenanceCoordinator;
			set => maintenanceCoordinator = value;
		}

		public string MaintenanceDutiesByPerson {
			get => maintenanceDutiesByPerson;
			set => maintenanceDutiesByPerson = value;
		}

		public string MaintenanceScheduleMonthly {
			get => maintenanceScheduleMonthly;
			set => maintenanceScheduleMonthly = value;
		}

		public string MaintenanceScheduleYearly {
			get => maintenanceScheduleYearly;
			set => maintenanceScheduleYearly = value;
		}

		public string MaintenanceTask {
			get => maintenanceTask;
			set => maintenanceTask = value;
		}

		public string MaintenanceTasks {
			get => maintenanceTasks;
			set => maintenanceTasks = value;
		}

		public string MakingDisciples {
			get => makingDisciples;
			set => makingDisciples = value;
		}

		public string Male {
			get => male;
			set => male = value;
		}

		public string Manual {
			get => manual;
			set => manual = value;
		}

		public string Map {
			get => map;
			set => map = value;
		}

		public string MapCache {
			get => mapCache;
			set => mapCache = value;
		}

		public string MapNotFound {
			get => mapNotFound;
			set => mapNotFound = value;
		}

		public string MapOverlay {
			get => mapOverlay;
			set => mapOverlay = value;
		}

		public string MapScale {
			get => mapScale;
			set => mapScale = value;
		}

		public string MasterTerritoryMap {
			get => masterTerritoryMap;
			set => masterTerritoryMap = value;
		}
		/// <summary>
		/// Although it reads like a numeric setting, this property stores a string. It is neither
		/// parsed nor bounded, so "3", "-1" or "abc" are each returned exactly as assigned.
		/// </summary>
		public string MaximumAwaySpeakersPerWeek {
			get => maximumAwaySpeakersPerWeek;
			set => maximumAwaySpeakersPerWeek = value;
		}

		/// <summary>
		/// Me, MeView and MeViewAlerts each map to a field whose name matches the property in camel
		/// case: me, meView and meViewAlerts.
		/// </summary>
		public string Me {
			get => me;
			set => me = value;
		}

		public string Meal {
			get => meal;
			set => meal = value;
		}

		public string MealArrangements {
			get => mealArrangements;
			set => mealArrangements = value;
		}

		public string Meeting {
			get => meeting;
			set => meeting = value;
		}

		public string MeetingAttendance {
			get => meetingAttendance;
			set => meetingAttendance = value;
		}

		public string MeetingAttendanceOnly {
			get => meetingAttendanceOnly;
			set => meetingAttendanceOnly = value;
		}

		public string MeetingAttendanceRecord {
			get => meetingAttendanceRecord;
			set => meetingAttendanceRecord = value;
		}

		public string MeetingAttendanceRecords {
			get => meetingAttendanceRecords;
			set => meetingAttendanceRecords = value;
		}

		public string MeetingDayChange {
			get => meetingDayChange;
			set => meetingDayChange = value;
		}

		/// <summary>
		/// The field meetingID keeps the upper-case ID of the property. This differs from LinkURL,
		/// whose field lowers the trailing letters, so field names cannot be derived from property
		/// names by one fixed rule.
		/// </summary>
		public string MeetingID {
			get => meetingID;
			set => meetingID = value;
		}

		public string Meetings {
			get => meetings;
			set => meetings = value;
		}

		public string MeetingSchedules {
			get => meetingSchedules;
			set => meetingSchedules = value;
		}

		public string Memorial {
			get => memorial;
			set => memorial = value;
		}

		public string MemorialSchedule {
			get => memorialSchedule;
			set => memorialSchedule = value;
		}

		public string Message {
			get => message;
			set => message = value;
		}

		public string Messages {
			get => messages;
			set => messages = value;
		}

		public string MeView {
			get => meView;
			set => meView = value;
		}

		public string MeViewAlerts {
			get => meViewAlerts;
			set => meViewAlerts = value;
		}

		public string Microphone {
			get => microphone;
			set => microphone = value;
		}

		public string Microphones {
			get => microphones;
			set => microphones = value;
		}

		public string MiddleName {
			get => middleName;
			set => middleName = value;
		}

		public string Midweek {
			get => midweek;
			set => midweek = value;
		}

		public string MidweekCleaning {
			get => midweekCleaning;
			set => midweekCleaning = value;
		}

		public string MidweekDuties {
			get => midweekDuties;
			set => midweekDuties = value;
		}

		public string MidweekMeeting {
			get => midweekMeeting;
			set => midweekMeeting = value;
		}

		public string MidweekMeetingDay {
			get => midweekMeetingDay;
			set => midweekMeetingDay = value;
		}

		public string MidweekMeetingSchedule {
			get => midweekMeetingSchedule;
			set => midweekMeetingSchedule = value;
		}

		public string MidweekMeetingTime {
			get => midweekMeetingTime;
			set => midweekMeetingTime = value;
		}

		/// <summary>
		/// This is the first of three MinimumTimeBetween properties; the CLM school and non-school
		/// variants and the duties variant each hold separate text. Like the other properties here
		/// they are strings, so no unit or minimum value is enforced.
		/// </summary>
		public string MinimumTimeBetweenCLMNonSchoolParts {
			get => minimumTimeBetweenCLMNonSchoolParts;
			set => minimumTimeBetweenCLMNonSchoolParts = value;
		}

		public string MinimumTimeBetweenCLMSchoolParts {
			get => minimumTimeBetweenCLMSchoolParts;
			set => minimumTimeBetweenCLMSchoolParts = value;
		}

		public string MinimumTimeBetweenDuties {
			get => minimumTimeBetweenDuties;
			set => minimumTimeBetweenDuties = value;
		}

		public string MinisterialServant {
			get => ministerialServant;
			set => ministerialServant = value;
		}

		public string MinisterialServants {
			get => ministerialServants;
			set => ministerialServants = value;
		}

		/// <summary>
		/// MinutesAbbreviation, MinutesAgo and MinutesLeft are plain stored strings. Nothing in
		/// these accessors inserts a count or formats a time, so any such work happens wherever the
		/// value is used.
		/// </summary>
		public string MinutesAbbreviation {
			get => minutesAbbreviation;
			set => minutesAbbreviation = value;
		}

		public string MinutesAgo {
			get => minutesAgo;
			set => minutesAgo = value;
		}

		public string MinutesLeft {
			get => minutesLeft;
			set => minutesLeft = value;
		}

		/// <summary>
		/// MismatchPleaseRefresh and MissingPleaseRefresh further down are different properties
		/// with different fields. Assigning one does not change the other.
		/// </summary>
		public string MismatchPleaseRefresh {
			get => mismatchPleaseRefresh;
			set => mismatchPleaseRefresh = value;
		}

		public string Missing {
			get => missing;
			set => missing = value;
		}

		/// <summary>
		/// This property and the six after it appear right after Missing rather than at the place
		/// their initial letters would give. A maintainer looking for them should search by name
		/// instead of relying on alphabetical position in this list.
		/// </summary>
		public string CleanAuthentication {
			get => cleanAuthentication;
			set => cleanAuthentication = value;
		}

		public string AppAccessCleanupWarning {
			get => appAccessCleanupWarning;
			set => appAccessCleanupWarning = value;
		}

		public string ApprovedAppPersons {
			get => approvedAppPersons;
			set => approvedAppPersons = value;
		}

		public string NotApprovedAppPersons {
			get => notApprovedAppPersons;
			set => notApprovedAppPersons = value;
		}

		public string AppAccessDisabled {
			get => appAccessDisabled;
			set => appAccessDisabled = value;
		}

		public string FirstNameMissing {
			get => firstNameMissing;
			set => firstNameMissing = value;
		}

		/// <summary>
		/// The field notPublisherOrClmStudent writes CLM as Clm, unlike the property name. Renaming
		/// needs care on both sides.
		/// </summary>
		public string NotPublisherOrCLMStudent {
			get => notPublisherOrClmStudent;
			set => notPublisherOrClmStudent = value;
		}

		public string MissingGroupOverseersAndAssistants {
			get => missingGroupOverseersAndAssistants;
			set => missingGroupOverseersAndAssistants = value;
		}

		public string MissingPleaseRefresh {
			get => missingPleaseRefresh;
			set => missingPleaseRefresh = value;
		}

		public string MissingReport {
			get => missingReport;
			set => missingReport = value;
		}

		/// <summary>
		/// MissingReport, MissingReportList and MissingReports keep three separate values. The list
		/// and plural forms are not generated from the singular.
		/// </summary>
		public string MissingReportList {
			get => missingReportList;
			set => missingReportList = value;
		}

		public string MissingReports {
			get => missingReports;
			set => missingReports = value;
		}

		public string Mobile {
			get => mobile;
			set => mobile = value;
		}

		public string Month {
			get => month;
			set => month = value;
		}

		public string Months {
			get => months;
			set => months = value;
		}

		public string MonthTemplate {
			get => monthTemplate;
			set => monthTemplate = value;
		}

		/// <summary>
		/// MonthView and MonthTemplate are distinct from Month and Months. Each of the four is read
		/// and written independently.
		/// </summary>
		public string MonthView {
			get => monthView;
			set => monthView = value;
		}

		public string MoreInformation {
			get => moreInformation;
			set => moreInformation = value;
		}

		public string Morning {
			get => morning;
			set => morning = value;
		}

		public string Move {
			get => move;
			set => move = value;
		}

		public string MoveAddress {
			get => moveAddress;
			set => moveAddress = value;
		}

		public string MoveAddresses {
			get => moveAddresses;
			set => moveAddresses = value;
		}

		/// <summary>
		/// MoveChangeDeleteCongregation is a single stored string. It is not built from Move and
		/// the other Move properties around it, so changing Move has no effect on it.
		/// </summary>
		public string MoveChangeDeleteCongregation {
			get => moveChangeDeleteCongregation;
			set => moveChangeDeleteCongregation = value;
		}

		public string Moved {
			get => moved;
			set => moved = value;
		}

		public string MoveKingdomHall {
			get => moveKingdomHall;
			set => moveKingdomHall = value;
		}

		public string MoveLabels {
			get => moveLabels;
			set => moveLabels = value;
		}

		public string Multiple {
			get => multiple;
			set => multiple = value;
		}

		/// <summary>
		/// MultipleDataSelected and MultiplePersons keep their own fields separate from Multiple.
		/// </summary>
		public string MultipleDataSelected {
			get => multipleDataSelected;
			set => multipleDataSelected = value;
		}

		public string MultiplePersons {
			get => multiplePersons;
			set => multiplePersons = value;
		}

		public string MyCircuit {
			get => myCircuit;
			set => myCircuit = value;
		}

		public string MyCircuits {
			get => myCircuits;
			set => myCircuits = value;
		}

		public string MyCongregation {
			get => myCongregation;
			set => myCongregation = value;
		}

		public string MyCongregationResponsibilities {
			get => myCongregationResponsibilities;
			set => myCongregationResponsibilities = value;
		}

		public string MyTasks {
			get => myTasks;
			set => myTasks = value;
		}

		public string MyUserAccess {
			get => myUserAccess;
			set => myUserAccess = value;
		}

		/// <summary>
		/// The field for NA is spelled na, all lower case. It is stored and returned like every
		/// other property here, with no default substituted when it is null or empty.
		/// </summary>
		public string NA {
			get => na;
			set => na = value;
		}

		/// <summary>
		/// Name is just another stored string. It has no special handling for display or sorting;
		/// NameDisplay and NameFormat hold separate values.
		/// </summary>
		public string Name {
			get => name;
			set => name = value;
		}

		public string NameDisplay {
			get => nameDisplay;
			set => nameDisplay = value;
		}

		public string NameFormat {
			get => nameFormat;
			set => nameFormat = value;
		}

		public string Navigate {
			get => navigate;
			set => navigate = value;
		}

		/// <summary>
		/// NavigateByCoordinates is independent of Navigate. Like Longitude, it carries no
		/// coordinate data of its own.
		/// </summary>
		public string NavigateByCoordinates {
			get => navigateByCoordinates;
			set => navigateByCoordinates = value;
		}

		public string NeighborCongregation {
			get => neighborCongregation;
			// NeighborCongregation is the last property in this group and follows the same
			// pattern: return neighborCongregation, and overwrite it on assignment.
			set => neighborCongregation = value;
		}
	}
}
