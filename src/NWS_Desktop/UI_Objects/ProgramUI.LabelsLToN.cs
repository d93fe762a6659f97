namespace NWS_Desktop.UI_Objects {
	public partial class ProgramUI {
		/// <summary>
		/// Each property stores the text it is given exactly as passed, with no null, empty or
		/// trimming check, so a null set here reaches whatever binds to it. Singular and plural
		/// forms, such as Literature and LiteratureItems, are kept as separate texts so each
		/// language can phrase them its own way.
		/// </summary>
		public string Link {
			get => begt;
			set => begt = value;
		}

		/// <summary>
		/// The getter and setter must name the same field. Several properties here use a field
		/// whose name differs from the property, so a rename has to change both accessors together
		/// or the two will drift apart.
		/// </summary>
		public string LinkedToCongregationRecord {
			get => begu;
			set => begu = value;
		}

		/// <summary>
		/// The setter only replaces the stored value. It does no other work, so a control already
		/// showing the old text is not told about the change by this code.
		/// </summary>
		public string LinkToFamily {
			get => linkToFamily;
			set => linkToFamily = value;
		}

		/// <summary>
		/// This holds the display text for the label only. Nothing here checks that the value is a
		/// well-formed address.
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
			get => begy;
			set => begy = value;
		}

		public string LiteratureItem {
			get => literatureItem;
			set => literatureItem = value;
		}

		public string LiteratureItems {
			get => beha;
			set => beha = value;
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
			get => behd;
			set => behd = value;
		}

		public string LivingAsChristians {
			get => behe;
			set => behe = value;
		}

		/// <summary>
		/// The short form is a separate text from LivingAsChristians. A language may need a
		/// shortening that is not a cut-down version of the long text, so one must not be derived
		/// from the other.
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

		public string Load {
			get => behi;
			set => behi = value;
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
			get => beho;
			set => beho = value;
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
			get => behr;
			set => behr = value;
		}

		public string LocalPublicSpeaker {
			get => behs;
			set => behs = value;
		}

		public string LocalPublicTalk {
			get => beht;
			set => beht = value;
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

		public string Location {
			get => location;
			set => location = value;
		}

		public string Locations {
			get => behy;
			set => behy = value;
		}

		/// <summary>
		/// LoggingIn is a separate text from Login, so a language can word the in-progress state
		/// differently from the action.
		/// </summary>
		public string LoggingIn {
			get => loggingIn;
			set => loggingIn = value;
		}

		public string Login {
			get => beia;
			set => beia = value;
		}

		public string LoginTo {
			get => beib;
			set => beib = value;
		}

		public string Logout {
			get => beic;
			set => beic = value;
		}

		public string Logs {
			get => beid;
			set => beid = value;
		}

		public string Longitude {
			get => beie;
			set => beie = value;
		}

		public string Lunch {
			get => beif;
			set => beif = value;
		}

		public string Main {
			get => beig;
			set => beig = value;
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
			get => beik;
			set => beik = value;
		}

		public string MaintenanceCoordinator {
			get => beil;
			set => beil = value;
		}

		public string MaintenanceDutiesByPerson {
			get => beim;
			set => beim = value;
		}

		public string MaintenanceScheduleMonthly {
			get => bein;
			set => bein = value;
		}

		public string MaintenanceScheduleYearly {
			get => beio;
			set => beio = value;
		}

		public string MaintenanceTask {
			get => beip;
			set => beip = value;
		}

		public string MaintenanceTasks {
			get => maintenanceTasks;
			set => maintenanceTasks = value;
		}

		public string MakingDisciples {
			get => beir;
			set => beir = value;
		}

		public string Male {
			get => beis;
			set => beis = value;
		}

		public string Manual {
			get => beit;
			set => beit = value;
		}

		public string Map {
			get => map;
			set => map = value;
		}

		public string MapCache {
			get => beiv;
			set => beiv = value;
		}

		public string MapNotFound {
			get => mapNotFound;
			set => mapNotFound = value;
		}

		public string MapOverlay {
			get => beix;
			set => beix = value;
		}

		public string MapScale {
			get => mapScale;
			set => mapScale = value;
		}

		public string MasterTerritoryMap {
			get => beiz;
			set => beiz = value;
		}
		/// <summary>
		/// This text is only the caption for the setting. The limit itself, and any range it must
		/// fall within, are not held or checked here.
		/// </summary>
		public string MaximumAwaySpeakersPerWeek {
			get => beja;
			set => beja = value;
		}

		public string Me {
			get => me;
			set => me = value;
		}

		public string Meal {
			get => meal;
			set => meal = value;
		}

		public string MealArrangements {
			get => bejd;
			set => bejd = value;
		}

		public string Meeting {
			get => beje;
			set => beje = value;
		}

		public string MeetingAttendance {
			get => meetingAttendance;
			set => meetingAttendance = value;
		}

		public string MeetingAttendanceOnly {
			get => bejg;
			set => bejg = value;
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

		public string MeetingID {
			get => bejk;
			set => bejk = value;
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
			get => bejo;
			set => bejo = value;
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
			get => bejs;
			set => bejs = value;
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
		/// The CLM school and non-school variants are two separate captions. Changing one does not
		/// change the other.
		/// </summary>
		public string MinimumTimeBetweenCLMNonSchoolParts {
			get => bekd;
			set => bekd = value;
		}

		public string MinimumTimeBetweenCLMSchoolParts {
			get => beke;
			set => beke = value;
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
		/// The abbreviation is kept apart from MinutesAgo and MinutesLeft, so a language can use a
		/// different form in each place.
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
		/// MismatchPleaseRefresh and MissingPleaseRefresh are distinct texts, and each is read on
		/// its own. Merging them would make two different messages read the same.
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
		/// These access-related texts follow the same rule as the rest: any string, including null,
		/// is stored unchanged.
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

		/// <summary>
		/// This message text is separate from the plain Missing caption above it, so each can be
		/// translated independently.
		/// </summary>
		public string FirstNameMissing {
			get => beks;
			set => beks = value;
		}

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

		public string MissingReportList {
			get => missingReportList;
			set => missingReportList = value;
		}

		public string MissingReports {
			get => beky;
			set => beky = value;
		}

		public string Mobile {
			get => mobile;
			set => mobile = value;
		}

		public string Month {
			get => bela;
			set => bela = value;
		}

		public string Months {
			get => belb;
			set => belb = value;
		}

		public string MonthTemplate {
			get => belc;
			set => belc = value;
		}

		public string MonthView {
			get => beld;
			set => beld = value;
		}

		public string MoreInformation {
			get => bele;
			set => bele = value;
		}

		public string Morning {
			get => belf;
			set => belf = value;
		}

		public string Move {
			get => belg;
			set => belg = value;
		}

		public string MoveAddress {
			get => belh;
			set => belh = value;
		}

		public string MoveAddresses {
			get => beli;
			set => beli = value;
		}

		public string MoveChangeDeleteCongregation {
			get => moveChangeDeleteCongregation;
			set => moveChangeDeleteCongregation = value;
		}

		public string Moved {
			get => belk;
			set => belk = value;
		}

		public string MoveKingdomHall {
			get => bell;
			set => bell = value;
		}

		public string MoveLabels {
			get => belm;
			set => belm = value;
		}

		public string Multiple {
			get => beln;
			set => beln = value;
		}

		public string MultipleDataSelected {
			get => belo;
			set => belo = value;
		}

		public string MultiplePersons {
			get => belp;
			set => belp = value;
		}

		public string MyCircuit {
			get => myCircuit;
			set => myCircuit = value;
		}

		public string MyCircuits {
			get => belr;
			set => belr = value;
		}

		public string MyCongregation {
			get => bels;
			set => bels = value;
		}

		public string MyCongregationResponsibilities {
			get => belt;
			set => belt = value;
		}

		public string MyTasks {
			get => belu;
			set => belu = value;
		}

		public string MyUserAccess {
			get => belv;
			set => belv = value;
		}

		/// <summary>
		/// The name is kept as it stands. Its meaning comes only from the text assigned to it, not
		/// from anything in this code.
		/// </summary>
		public string NA {
			get => belw;
			set => belw = value;
		}

		public string Name {
			get => name;
			set => name = value;
		}

		/// <summary>
		/// NameDisplay and NameFormat are separate captions. Neither one applies any formatting to
		/// names; each only holds text.
		/// </summary>
		public string NameDisplay {
			get => bely;
			set => bely = value;
		}

		public string NameFormat {
			get => belz;
			set => belz = value;
		}

		public string Navigate {
			get => bema;
			set => bema = value;
		}

		public string NavigateByCoordinates {
			get => bemb;
			set => bemb = value;
		}

		public string NeighborCongregation {
			get => bemc;
			set => bemc = value;
		}
	}
}
