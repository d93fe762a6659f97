/*
 * Holds the program's user preferences and remembered choices in one observable object that uses
 * WPF window, colour and brush types and carries Newtonsoft.Json attributes. Most settings are a
 * private field whose initializer gives the default, plus a public property whose setter stores a
 * new value only when it differs and then raises PropertyChanged under the property's name.
 * Derived read-only values are recomputed on every read, so the setters they depend on raise those
 * names too. These include theme colours and brushes, date and time format samples, the PIN
 * display, person-name column indices and help expiry flags. Members marked JsonIgnore are left
 * out of serialization.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Inherits RaisePropertyChanged from MicroMvvm's ObservableObject. Every notification in this
    /// class passes the property name as a string literal, so renaming a property means changing
    /// its strings as well. A name that no longer matches leaves bindings to the renamed property
    /// without updates, and the compiler cannot catch the mismatch.
    /// </summary>
    public class Settings : ObservableObject
    {
        // Fixed parts of the file names and pickers of the import/export screen.
        public const string BackSlash = "\\", SPACECHAR = " ", ExcelXLSXDefaultExtension = Person.FileExtensionExcelXLSX, ExcelXLSXFileFilter = "Excel (*.xlsx)|*.xlsx", JsonFileFilter = "JSON (*.json)|*.json";
        /// <summary>
        /// Empty until assigned. The GUID setter checks no format, so any text, including null, is
        /// stored and announced as a change.
        /// </summary>
        private string _GUID = string.Empty;
        /// <summary>
        /// Defaults to "en". The setter takes any string and checks it against no list of
        /// languages, so an unknown code is stored exactly as given.
        /// </summary>
        private string _ProgramLanguageCode = "en";
        private string _FirstName = string.Empty;
        private string _Email = string.Empty;
        private string _JWSchedulerAccountPassword = string.Empty;
        private string _MyIPAddress = string.Empty;
        private string _CountryInternet = string.Empty;
        private string _CountryWindows = string.Empty;

        /// <summary>
        /// Has no initializer, so it starts at WindowState.Normal, the zero value of the WPF enum.
        /// The saved height and width below start at 718 and 1280, and none of the three is checked
        /// against screen size here.
        /// </summary>
        private WindowState _LastWindowState;
        private int _LastWindowHeight = 718;
        private int _LastWindowWidth = 1280;
        /// <summary>
        /// No initializer, so it starts at the zero value of CongregationViews until
        /// SelectedCongregationView is assigned.
        /// </summary>
        private CongregationViews _SelectedCongregationView; 
        /// <summary>
        /// Position in ProgramConstants.THEMES. The default 0 picks the first entry, and every
        /// COLOR_ and BRUSH_ getter reads that entry until SelectedTheme changes.
        /// </summary>
        private int _SelectedTheme = 0;
        private bool _PasswordProtectProgram = false;
        private string _ProgramPassword = string.Empty;

        private string _LastBetaReportSent = string.Empty;
        /// <summary>
        /// 0 by default. InitialView's setter refuses negatives but sets no upper limit.
        /// </summary>
        private int _InitialView = 0;
        private bool _ShowTipsOnStartup = true;

        /// <summary>
        /// DateFormat and ShortDateFormat both start as the long "MMMM dd, yyyy" pattern, so
        /// DayMonthFormat starts as "MM/dd". The range style starts as "dd", which
        /// DateRangeFormatExample renders as "(20-27)".
        /// </summary>
        private string _DateFormat = "MMMM dd, yyyy";
        private string _ShortDateFormat = "MMMM dd, yyyy";
        private string _DateRangeFormat = "dd";

        /// <summary>
        /// 0 selects the 24-hour "HH:mm" pattern. Only 1 switches TimeFormat and TimeFormatShort to
        /// the 12-hour "h:mm tt" pattern.
        /// </summary>
        private int _UserTimeFormat = 0;

        private int _PaperSize = 0;
        private int _FileOutputFormatIndex = 0;

        private string _CurrentProgramVersion = string.Empty;
        /// <summary>
        /// LatestAppVersion and MeetingVersion both start at ProgramConstants.SCHEDULE_VERSION. A
        /// fresh object therefore reports the built-in schedule version for both until either one
        /// is overwritten, and the two are stored separately afterwards.
        /// </summary>
        private string _LatestAppVersion = ProgramConstants.SCHEDULE_VERSION;
        private int _AppServerID = 0;
        private string _CongregationPIN = string.Empty;
        private bool _SeenCongregationPINMessage = false;
        private string _MeetingVersion = ProgramConstants.SCHEDULE_VERSION;
        private bool _SeenInformationBoardMessage = false;
        /// <summary>
        /// The only string field without an initializer, so DisplayMessageText is null rather than
        /// empty until something assigns it. Code reading it must allow for null, unlike the other
        /// text settings.
        /// </summary>
        private string _DisplayMessageText;
        private bool _FeedbackProvided = false;
        private bool _ShowMeetingDates = true;

        //Public Speaker Sharing Keys
        private string _AuthenticationKey = string.Empty;
        /// <summary>
        /// Starts empty. Its property also carries [DefaultValue("")] with
        /// DefaultValueHandling.Populate, so JSON that lacks the key still yields this same empty
        /// string on reading.
        /// </summary>
        private string _PublicSpeakerSharingAuthenticationKey1 = string.Empty;
        /// <summary>
        /// Null means no region is stored. The nullable type lets Populate fill in null when the
        /// JSON has no such key, instead of the enum's zero value.
        /// </summary>
        private SharingRegion? _PublicSpeakerSharingRegion1 = null;

        private string _TransferKey = string.Empty;
        private int _SharedPersonID = 0;
        private string _VerificationToken = string.Empty;
        /// <summary>
        /// new DateTime() is the same value as DateTime.MinValue. The same starting point is used
        /// for LastBackupReminder and UpcomingCOVisitDate.
        /// </summary>
        private DateTime _VerificationTokenRefreshed = new DateTime();
        /// <summary>
        /// 0 by default, below the threshold of 11 that IsNewSharingServer tests, so a fresh object
        /// counts as using the lower-numbered regions.
        /// </summary>
        private int _SharingServerRegion = 0;

        //Congregation Map Settings Tab
        private bool _AutomaticallyRefreshTerritoryDashboard = true;
        /// <summary>
        /// Widths are stored as strings. The defaults "1*" and "2*" do not parse as numbers, so
        /// IsLeftTerritoriesExpanded and IsRightTerritoriesExpanded both start false.
        /// </summary>
        private string _TerritoriesLeftColumnWidth = "1*";
        private string _TerritoriesRightColumnWidth = "2*";
        /// <summary>
        /// Index 3 makes IsOpenStreetMap true, and the default 0 makes it false. The geocoding
        /// index below is unrelated to it.
        /// </summary>
        private int _SelectedMapOverlayIndex = 0;
        private int _SelectedGeocodingProviderIndex = 0;
        private bool _ShowThinkGeoPanZoomControls = false;

        private int _MasterMapPaperSize = 0;
        private int _MasterMapPaperOrientation = 0;
        private int _MasterMapQualityType = 0;

        /// <summary>
        /// Master map drawing defaults. Their setters accept any int, including zero or negative
        /// values, so a caller that needs a range must enforce it before assigning.
        /// </summary>
        private int _MasterMapOverallBoundaryThickness = 6;
        private int _MasterMapTerritoryBoundaryThickness = 4;
        private int _MasterMapTerritoryBoundaryOpacity = 159; 
        private int _MasterMapTerritoryFontSize = 24;
        private int _MasterMapSpaceAroundBoundary = 10;
        private int _MasterMapMapScale = 1;

        /// <summary>
        /// Defaults for saved map views. As with the master map values, the setters apply no range
        /// check, and none of these numbers raises a derived property.
        /// </summary>
        private int _SaveMapViewBackgroundOpacity = 51;
        private int _SaveMapViewTerritoryBoundaryThickness = 2;
        private int _SaveMapViewTerritoryBoundaryOpacity = 255;

        /// <summary>
        /// Starts at DateTime.MinValue, earlier than any real date. This class stores it and
        /// BackupReminderWeeks, 4 by default, but never compares the two, so any reminder timing is
        /// worked out by their readers.
        /// </summary>
        private DateTime _LastBackupReminder = DateTime.MinValue;
        private int _BackupReminderWeeks = 4;

        private string _SenderName = string.Empty;
        private string _SenderEmail = string.Empty;
        /// <summary>
        /// The default text is joined with Environment.NewLine, so its breaks are the platform's
        /// newline sequence, CR LF on Windows. Assigning EmailMessage replaces the whole text, and
        /// assigning an empty string leaves an empty message rather than restoring this default.
        /// </summary>
        private string _EmailMessage = string.Concat("Dear Friend,", Environment.NewLine, Environment.NewLine, "Please find attached the letter writing territory, which can be used to keep track of the letters sent out.", Environment.NewLine, Environment.NewLine, "Thank you for allowing me to send you this letter.", Environment.NewLine, Environment.NewLine, "Kind regards,", Environment.NewLine, "Pioneer");
        /// <summary>
        /// 0, 1 and 2 make SendFromGmail, SendFromMicrosoft and SendFromOther true in turn. Any
        /// other number leaves all three false, because each is an exact equality test.
        /// </summary>
        private int _EmailSendFromSelectedOption = 0;
        private string _SMTPServer = string.Empty;
        private string _SMTPUsername = string.Empty;
        private string _SMTPPassword = string.Empty;
        /// <summary>
        /// 587 is the standard SMTP message submission port. SMTPPort's setter stores any int
        /// without a range check.
        /// </summary>
        private int _SMTPPort = 587;
        private bool _SendFromGmailSignedIn = false;
        /// <summary>
        /// No initializer, so it starts at the zero value of EmailResultTypes.
        /// </summary>
        private EmailResultTypes _SendFromOtherTestingStatusText;
        private bool _SendFromMicrosoftSignedIn = false;

        /// <summary>
        /// Four groups per page by default. The setter stores zero or negatives as given.
        /// </summary>
        private int _FieldServiceGroupsPerPage = 4;
        private int _PersonListDisplayIndex = 0; //0 = Last, First; 1 == First, Last
        private int _PersonsLastNameColumnIndex = 1; //Last is 1, First is 2
        private int _PersonsFirstNameColumnIndex = 2; //First is 2, Last is 1

        //Assignments
        private string _LastCountryCode = string.Empty;
        private string _LastRegionCode = string.Empty;

        /// <summary>
        /// Spacing defaults are 1 for non-school parts and 3 for school parts, and further down 1
        /// for duties. The setters take any int, and this class attaches no unit to them.
        /// </summary>
        private int _MinimumTimeBetweenCLMNonSchoolParts = 1;
        private int _MinimumTimeBetweenCLMSchoolParts = 3;
        private bool _FamilyOnSameDayAvoidScheduling = true;

        /// <summary>
        /// Defaults are no away speakers per week, 6 previous and 12 future months, and 6 away
        /// speakers per page. All four are plain ints stored unchecked.
        /// </summary>
        private int _MaximumAwaySpeakersPerWeek = 0;
        private int _PreviousMonthsToShowOnSchedule = 6;
        private int _FutureMonthsToShowOnSchedule = 12;
        private int _AwaySpeakersPerPage = 6;

        private bool _ScheduleFieldServiceByMonth = false;

        private int _MinimumTimeBetweenDuties = 1;

        //Reporting
        private int _LastReportCategory;
        private int _SelectedNameFormatIndex;
        /// <summary>
        /// Each report below keeps one string, empty until set and persisted unchanged. It sits
        /// behind a property of the same name that follows the compare, store and notify pattern
        /// and raises nothing but its own name.
        /// </summary>
        private string _LastWeeklyOverview = string.Empty;
        private string _LastCongregationResponsibilities = string.Empty;
        private string _LastCongregationAnnouncements = string.Empty;
        private string _LastCongregationEvents = string.Empty;
        private string _LastCongregationSummary = string.Empty;
        private string _LastAllAssignmentsAndDutiesByPerson = string.Empty;
        private string _LastGroupFieldServiceReportsCollection = string.Empty;
        private string _LastApprovedAssignmentsAndDutiesByPerson = string.Empty;
        private string _LastPioneers = string.Empty;
        private string _LastRegularPioneerHours = string.Empty;
        private string _LastBaptized1Year = string.Empty;
        private string _LastTerritoryAssignmentRecords = string.Empty;
        private string _LastTerritoriesAssigned = string.Empty;
        private string _LastAvailableTerritories = string.Empty;
        private string _LastTerritoryCoverage = string.Empty;
        private string _LastTerritoryCards = string.Empty;
        private string _LastTerritoryAddresses = string.Empty;
        private string _LastLetterWritingMaps = string.Empty;
        private string _LastPhoneWitnessingMaps = string.Empty;
        private string _LastTerritoryNotes = string.Empty;
        private string _LastAddressNotesFromPublishers = string.Empty;
        private string _LastCampaigns = string.Empty;
        private string _LastLiteratureRequests = string.Empty;
        private string _LastLiteratureRequestsRecurring = string.Empty;
        private string _LastDutiesPersonList = string.Empty;
        private string _LastDutiesUsageHistory = string.Empty;
        private string _LastWeekendAssignmentsPersonList = string.Empty;
        private string _LastFieldServiceAssignmentsPersonList = string.Empty;
        private string _LastAppPersons = string.Empty;
        private string _LastLifeAndMinistrySchedule = string.Empty;
        private string _LastChairmanOutline = string.Empty;
        private string _LastSchoolWorksheets = string.Empty;
        private string _LastCongregationResponsibilitiesByPerson = string.Empty;
        private string _LastUserAccess = string.Empty;
        private string _LastApprovedCLMAssignmentsByPerson = string.Empty;
        private string _LastSchoolUsageHistory = string.Empty;
        private string _LastNonSchoolUsageHistory = string.Empty;

        private string _LastLocalNeeds = string.Empty;
        private string _LastAssignmentSlips = string.Empty;
        private string _LastPublicTalkSchedule = string.Empty;
        private string _LastAwayPublicTalkSchedule = string.Empty;
        private string _LastPublicTalkAssignments = string.Empty;
        private string _LastAwayPublicTalksList = string.Empty;
        private string _LastPublicSpeakersList = string.Empty;
        private string _LastPublicSpeakersAvailability = string.Empty;
        private string _LastUpcomingPublicSpeakers = string.Empty;
        private string _LastVisitingSpeakerInvitations = string.Empty;
        private string _LastPublicTalkHistory = string.Empty;
        private string _LastPublicTalkHistoryByPerson = string.Empty;
        private string _LastPublicSpeakersExchangeSummary = string.Empty;
        private string _LastPublicSpeakersExchangeHistory = string.Empty;
        private string _LastPublicTalkOutlineAvailability = string.Empty;

        private string _LastDutiesSchedule = string.Empty;
        private string _LastCleaningSchedule = string.Empty;
        private string _LastGardenCareSchedule = string.Empty;
        private string _LastMaintenanceCalendar = string.Empty;
        private string _LastMaintenanceScheduleYearly = string.Empty;
        private string _LastMaintenanceScheduleMonthly = string.Empty;
        private string _LastMaintenanceDutiesByPerson = string.Empty;

        private string _LastFieldServiceGroups = string.Empty;
        private string _LastOtherGroups = string.Empty;

        private string _LastPersonList = string.Empty;
        private string _LastPersonContactInformation = string.Empty;
        private string _LastPersonDetailedInformation = string.Empty;
        private string _LastPersonInformationCheck = string.Empty;
        private string _LastPersonsMissingInformation = string.Empty;
        private string _LastPersonsSpiritualSummary = string.Empty;
        private string _LastEmergencyContactList = string.Empty;
        private string _LastEmergencyContactListCondensed = string.Empty;
        private string _LastPersonAwayPeriods = string.Empty;
        private string _LastLastVisited = string.Empty;
        private string _LastPersonsWithPrintedPublications = string.Empty;
        private string _LastPersonsWithKingdomHallKey = string.Empty;

        //Service
        private string _LastS10CongregationAnalysisReport = string.Empty;
        private string _LastS21PublisherCards = string.Empty;
        private string _LastS21PublisherCardsForCO = string.Empty;

        private string _LastCongregationFieldServiceSummary = string.Empty;
        private string _LastCongregationFieldServiceTotals = string.Empty;
        private string _LastGroupFieldServiceSummary = string.Empty;
        private string _LastPublishersFieldServiceSummary = string.Empty;
        private string _LastPublishersFieldServiceDetailed = string.Empty;
        private string _LastPublisherJWOrgSummary = string.Empty;
        private string _LastMissingReports = string.Empty;
        private string _LastMissingAndZeroHourReportsHistory = string.Empty;

        private string _LastFieldServiceSchedule = string.Empty;
        private string _LastPublicWitnessingSchedule = string.Empty;
        private string _LastPublicWitnessingLocationsUtilization = string.Empty;
        private string _LastPublicWitnessingPublishersReservations = string.Empty;

        private string _LastCircuitOverseerReport = string.Empty;
        private string _LastCOVisitSchedule = string.Empty;
        private string _LastCODetailsHostShepherdingMeals = string.Empty;
        private string _LastCOListScheduledFieldMinistry = string.Empty;

        //Information Board
        private bool _ShowMissingReports = true;
        private bool _ShowMissingGroupOverseersAndAssistants = true;

        /// <summary>
        /// Information board period defaults, in order, are 3, 6, 4, 2, 8 and 8. The setters accept
        /// any int, and this class does not say in what unit the readers count them.
        /// </summary>
        private int _LifeAndMinistryMeetingNotScheduledPeriod = 3;
        private int _PublicTalksNotScheduledPeriod = 6;
        private int _FieldServiceNotScheduledPeriod = 4;
        private int _SharedPersonsNotRecentlyConnectedPeriod = 2;
        private int _WeekendAssignmentsNotScheduledPeriod = 8;
        private int _DutiesNotScheduledPeriod = 8;

        /// <summary>
        /// Of the missing-information field flags, only the family flag starts false. The emergency
        /// contact check that follows starts true.
        /// </summary>
        private bool _MissingPersonInformationFieldsFirstName = true;
        private bool _MissingPersonInformationFieldsLastName = true;
        private bool _MissingPersonInformationFieldsPhone = true;
        private bool _MissingPersonInformationFieldsAddress = true;
        private bool _MissingPersonInformationFieldsEmail = true;
        private bool _MissingPersonInformationFieldsDateOfBirth = true;
        private bool _MissingPersonInformationFieldsFamily = false;
        private bool _MissingPersonInformationFieldsDateImmersed = true;
        private bool _EmergencyContactsMissingContactDetails = true;

        /// <summary>
        /// The reader and chairman checks start on, and the two custom weekend checks start off.
        /// The nine numbered duty checks and the cleaning check start on.
        /// </summary>
        private bool _LifeAndMinistryMeetingNotScheduledCBSReader = true;
        private bool _WeekendAssignmentsNotScheduledChairman = true;
        private bool _WeekendAssignmentsNotScheduledWTReader = true;
        private bool _WeekendAssignmentsNotScheduledCustom1 = false;
        private bool _WeekendAssignmentsNotScheduledCustom2 = false;
        private bool _DutiesNotScheduledDuty1 = true;
        private bool _DutiesNotScheduledDuty2 = true;
        private bool _DutiesNotScheduledDuty3 = true;
        private bool _DutiesNotScheduledDuty4 = true;
        private bool _DutiesNotScheduledDuty5 = true;
        private bool _DutiesNotScheduledDuty6 = true;
        private bool _DutiesNotScheduledDuty7 = true;
        private bool _DutiesNotScheduledDuty8 = true;
        private bool _DutiesNotScheduledDuty9 = true;
        private bool _DutiesNotScheduledCleaning = true;

        /// <summary>
        /// MinValue until a visit date is stored. The nineteen visit checkboxes that follow all
        /// start unchecked: seven COBE, six secretary and six service overseer.
        /// </summary>
        private DateTime _UpcomingCOVisitDate = DateTime.MinValue;
        private bool _COVisitCOBECheckbox1 = false;
        private bool _COVisitCOBECheckbox2 = false;
        private bool _COVisitCOBECheckbox3 = false;
        private bool _COVisitCOBECheckbox4 = false;
        private bool _COVisitCOBECheckbox5 = false;
        private bool _COVisitCOBECheckbox6 = false;
        private bool _COVisitCOBECheckbox7 = false;
        private bool _COVisitSecretaryCheckbox1 = false;
        private bool _COVisitSecretaryCheckbox2 = false;
        private bool _COVisitSecretaryCheckbox3 = false;
        private bool _COVisitSecretaryCheckbox4 = false;
        private bool _COVisitSecretaryCheckbox5 = false;
        private bool _COVisitSecretaryCheckbox6 = false;
        private bool _COVisitServiceOverseerCheckbox1 = false;
        private bool _COVisitServiceOverseerCheckbox2 = false;
        private bool _COVisitServiceOverseerCheckbox3 = false;
        private bool _COVisitServiceOverseerCheckbox4 = false;
        private bool _COVisitServiceOverseerCheckbox5 = false;
        private bool _COVisitServiceOverseerCheckbox6 = false;

        /// <summary>
        /// Null until assigned. While it is null, IsOfferingPersonHelp,
        /// IsOfferingPersonHelpNearlyExpired and IsOfferingPersonHelpExpired all read false.
        /// </summary>
        private HelpPerson _MyHelpPerson = null;


        /// <summary>
        /// Empty on purpose: field initializers run before this body, so new Settings() already
        /// holds every default above. A deserializer that builds the object through this
        /// constructor and sets only the keys it finds keeps those defaults for every absent key.
        /// </summary>
        public Settings()
        {
        }

        #region Program
        /// <summary>
        /// Pattern shared by most stored settings: the setter compares with the field first, so
        /// assigning an equal value stores nothing and raises no PropertyChanged. This keeps
        /// two-way bindings from echoing changes back. String comparison with != is ordinal and
        /// case-sensitive, so "abc" and "ABC" count as different values and the second assignment
        /// is announced.
        /// </summary>
        public string GUID
        {
            get => _GUID;
            set
            {
                if (_GUID != value)
                {
                    _GUID = value;
                    RaisePropertyChanged("GUID");
                }
            }
        }

        /// <summary>
        /// A change raises ProgramLanguageCode alone. Nothing in this class reloads text or raises
        /// other names, so whatever depends on the language has to respond to that single
        /// notification.
        /// </summary>
        public string ProgramLanguageCode
        {
            get => _ProgramLanguageCode;
            set
            {
                if (_ProgramLanguageCode != value)
                {
                    _ProgramLanguageCode = value;
                    RaisePropertyChanged("ProgramLanguageCode");
                }
            }
        }

        /// <summary>
        /// Starts empty. There is no trimming or validation, so leading or trailing spaces are kept
        /// as typed and make the value differ from the trimmed one.
        /// </summary>
        public string FirstName
        {
            get => _FirstName;
            set
            {
                if (_FirstName != value)
                {
                    _FirstName = value;
                    RaisePropertyChanged("FirstName");
                }
            }
        }

        /// <summary>
        /// Stored as given with no address format check. An empty string is a valid stored value
        /// and is also the default.
        /// </summary>
        public string Email
        {
            get => _Email;
            set
            {
                if (_Email != value)
                {
                    _Email = value;
                    RaisePropertyChanged("Email");
                }
            }
        }

        public string JWSchedulerAccountPassword
        {
            get => _JWSchedulerAccountPassword;
            set
            {
                if (_JWSchedulerAccountPassword != value)
                {
                    _JWSchedulerAccountPassword = value;
                    RaisePropertyChanged("JWSchedulerAccountPassword");
                }
            }
        }

        /// <summary>
        /// Plain text with no parsing. The setter does not check that the value is an IP address,
        /// and nothing here refreshes it.
        /// </summary>
        public string MyIPAddress
        {
            get => _MyIPAddress;
            set
            {
                if (_MyIPAddress != value)
                {
                    _MyIPAddress = value;
                    RaisePropertyChanged("MyIPAddress");
                }
            }
        }

        /// <summary>
        /// CountryInternet and CountryWindows are independent strings. Setting one neither reads
        /// nor changes the other, so they can disagree, and no property here chooses between them.
        /// </summary>
        public string CountryInternet
        {
            get => _CountryInternet;
            set
            {
                if (_CountryInternet != value)
                {
                    _CountryInternet = value;
                    RaisePropertyChanged("CountryInternet");
                }
            }
        }

        public string CountryWindows
        {
            get => _CountryWindows;
            set
            {
                if (_CountryWindows != value)
                {
                    _CountryWindows = value;
                    RaisePropertyChanged("CountryWindows");
                }
            }
        }

        /// <summary>
        /// Get-only and JsonIgnore, so it is neither written to nor read from JSON. It reports
        /// ProgramConstants.MAJOR_VERSION of the running build, unlike CurrentProgramVersion, which
        /// is stored and can lag behind.
        /// </summary>
        [JsonIgnore]
        public string ProgramVersion
        {
            get => ProgramConstants.MAJOR_VERSION;
        }

        /// <summary>
        /// Prefixes ProgramConstants.MINOR_VERSION with an asterisk, so a constant of "5" reads
        /// "*5". Like ProgramVersion, it is left out of JSON.
        /// </summary>
        [JsonIgnore]
        public string BuildVersion
        {
            get => "*" + ProgramConstants.MINOR_VERSION;
        }

        public WindowState LastWindowState
        {
            get => _LastWindowState;
            set
            {
                if (_LastWindowState != value)
                {
                    _LastWindowState = value;
                    RaisePropertyChanged("LastWindowState");
                }
            }
        }

        /// <summary>
        /// No minimum is enforced, as with LastWindowWidth: zero or negative heights are stored as
        /// given. Restoring a window from them is left to the reader.
        /// </summary>
        public int LastWindowHeight
        {
            get => _LastWindowHeight;
            set
            {
                if (_LastWindowHeight != value)
                {
                    _LastWindowHeight = value;
                    RaisePropertyChanged("LastWindowHeight");
                }
            }
        }

        public int LastWindowWidth
        {
            get => _LastWindowWidth;
            set
            {
                if (_LastWindowWidth != value)
                {
                    _LastWindowWidth = value;
                    RaisePropertyChanged("LastWindowWidth");
                }
            }
        }

        public CongregationViews SelectedCongregationView
        {
            get => _SelectedCongregationView;
            set
            {
                if (_SelectedCongregationView != value)
                {
                    _SelectedCongregationView = value;
                    RaisePropertyChanged("SelectedCongregationView");
                }
            }
        }
        #endregion

        #region Theme
        /// <summary>
        /// Negative values are dropped without a notification, but no upper bound is checked.
        /// Callers must keep the index within the entries of ProgramConstants.THEMES, because every
        /// colour and brush getter indexes by it. On a change SelectedTheme is raised first and
        /// then the twelve derived names, so bound colours and brushes re-read the new entry.
        /// </summary>
        public int SelectedTheme
        {
            get => _SelectedTheme;
            set
            {
                if (_SelectedTheme != value && value >= 0)
                {
                    _SelectedTheme = value;
                    RaisePropertyChanged("SelectedTheme");
                    NotifyPropertyChangedForTheme();
                }
            }
        }

        /// <summary>
        /// Names every JsonIgnore member whose value comes from the theme entry, six colours then
        /// six brushes. A new theme-derived property must be added here, or its bindings keep
        /// showing the previous theme's value after SelectedTheme changes.
        /// </summary>
        private void NotifyPropertyChangedForTheme()
        {
            RaisePropertyChanged("COLOR_MAIN");
            RaisePropertyChanged("COLOR_LIGHTEST");
            RaisePropertyChanged("COLOR_LIGHT");
            RaisePropertyChanged("COLOR_DARK");
            RaisePropertyChanged("COLOR_ALTERNATE");
            RaisePropertyChanged("COLOR_OPPOSITE");

            RaisePropertyChanged("BRUSH_MAIN");
            RaisePropertyChanged("BRUSH_LIGHTEST");
            RaisePropertyChanged("BRUSH_LIGHT");
            RaisePropertyChanged("BRUSH_DARK");
            RaisePropertyChanged("BRUSH_ALTERNATE");
            RaisePropertyChanged("BRUSH_OPPOSITE");
        }

        /// <summary>
        /// Each COLOR_ getter reads one position, 0 to 5, of the selected theme entry, so every
        /// entry needs at least six strings that WPF's ColorConverter can parse, such as "#FF0000"
        /// or a named colour. The boxed result is unboxed back to Color.
        /// </summary>
        [JsonIgnore]
        public Color COLOR_MAIN => (Color)ColorConverter.ConvertFromString(ProgramConstants.THEMES[SelectedTheme][0]);

        [JsonIgnore]
        public Color COLOR_LIGHTEST => (Color)ColorConverter.ConvertFromString(ProgramConstants.THEMES[SelectedTheme][1]);

        /// <summary>
        /// Nothing is cached: every read parses the theme string again, so the cost is paid at each
        /// binding evaluation, not once per theme change.
        /// </summary>
        [JsonIgnore]
        public Color COLOR_LIGHT => (Color)ColorConverter.ConvertFromString(ProgramConstants.THEMES[SelectedTheme][2]);

        [JsonIgnore]
        public Color COLOR_DARK => (Color)ColorConverter.ConvertFromString(ProgramConstants.THEMES[SelectedTheme][3]);

        [JsonIgnore]
        public Color COLOR_ALTERNATE => (Color)ColorConverter.ConvertFromString(ProgramConstants.THEMES[SelectedTheme][4]);

        [JsonIgnore]
        public Color COLOR_OPPOSITE => (Color)ColorConverter.ConvertFromString(ProgramConstants.THEMES[SelectedTheme][5]);

        /// <summary>
        /// Reads the same positions as the COLOR_ getters but builds a new brush through a fresh
        /// BrushConverter on every read. Two reads therefore return separate objects that share a
        /// colour, so reference comparison between them fails. The as cast yields null instead of
        /// throwing when the result is not a SolidColorBrush.
        /// </summary>
        [JsonIgnore]
        public Brush BRUSH_MAIN => new BrushConverter().ConvertFrom(ProgramConstants.THEMES[SelectedTheme][0]) as SolidColorBrush;

        [JsonIgnore]
        public Brush BRUSH_LIGHTEST => new BrushConverter().ConvertFrom(ProgramConstants.THEMES[SelectedTheme][1]) as SolidColorBrush;

        [JsonIgnore]
        public Brush BRUSH_LIGHT => new BrushConverter().ConvertFrom(ProgramConstants.THEMES[SelectedTheme][2]) as SolidColorBrush;

        [JsonIgnore]
        public Brush BRUSH_DARK => new BrushConverter().ConvertFrom(ProgramConstants.THEMES[SelectedTheme][3]) as SolidColorBrush;

        [JsonIgnore]
        public Brush BRUSH_ALTERNATE => new BrushConverter().ConvertFrom(ProgramConstants.THEMES[SelectedTheme][4]) as SolidColorBrush;


        /// <summary>
        /// Position 5, paired with COLOR_OPPOSITE, and the last name raised by
        /// NotifyPropertyChangedForTheme.
        /// </summary>
        [JsonIgnore]
        public Brush BRUSH_OPPOSITE => new BrushConverter().ConvertFrom(ProgramConstants.THEMES[SelectedTheme][5]) as SolidColorBrush;

        #endregion

        #region Extras
        /// <summary>
        /// Stored apart from ProgramPassword. Enabling this flag does not check that a password
        /// exists, and clearing the password leaves the flag as it was.
        /// </summary>
        public bool PasswordProtectProgram
        {
            get => _PasswordProtectProgram;
            set
            {
                if (_PasswordProtectProgram != value)
                {
                    _PasswordProtectProgram = value;
                    RaisePropertyChanged("PasswordProtectProgram");
                }
            }
        }

        public string ProgramPassword
        {
            get => _ProgramPassword;
            set
            {
                if (_ProgramPassword != value)
                {
                    _ProgramPassword = value;
                    RaisePropertyChanged("ProgramPassword");
                }
            }
        }
        #endregion

        #region Settings View
        /// <summary>
        /// A string rather than a DateTime, so any text is kept and compared ordinally. It is empty
        /// by default.
        /// </summary>
        public string LastBetaReportSent
        {
            get => _LastBetaReportSent;
            set
            {
                if (_LastBetaReportSent != value)
                {
                    _LastBetaReportSent = value;
                    RaisePropertyChanged("LastBetaReportSent");
                }
            }
        }

        /// <summary>
        /// Like SelectedTheme, negatives are dropped without notification and no upper bound
        /// applies. With 0 stored, assigning -1 leaves 0 in place and raises nothing.
        /// </summary>
        public int InitialView
        {
            get => _InitialView;
            set
            {
                if (_InitialView != value && value >= 0)
                {
                    _InitialView = value;
                    RaisePropertyChanged("InitialView");
                }
            }
        }

        public bool ShowTipsOnStartup
        {
            get => _ShowTipsOnStartup;
            set
            {
                if (_ShowTipsOnStartup != value)
                {
                    _ShowTipsOnStartup = value;
                    RaisePropertyChanged("ShowTipsOnStartup");
                }
            }
        }

        /// <summary>
        /// Also raises DateFormatExample, the one derived value built from DateFormat. The pattern
        /// itself is not validated here, so a pattern .NET rejects only shows up when that example
        /// or another formatter reads it.
        /// </summary>
        public string DateFormat
        {
            get => _DateFormat;
            set
            {
                if (_DateFormat != value)
                {
                    _DateFormat = value;
                    RaisePropertyChanged("DateFormat");
                    RaisePropertyChanged("DateFormatExample");
                }
            }
        }

        /// <summary>
        /// Feeds three derived values, so a change raises ShortDateFormatExample, LogDateFormat and
        /// DayMonthFormat. A new property built from ShortDateFormat needs its name added to this
        /// list, or bindings to it go stale.
        /// </summary>
        public string ShortDateFormat
        {
            get => _ShortDateFormat;
            set
            {
                if (_ShortDateFormat != value)
                {
                    _ShortDateFormat = value; 
                    RaisePropertyChanged("ShortDateFormat");
                    RaisePropertyChanged("ShortDateFormatExample");
                    RaisePropertyChanged("LogDateFormat");
                    RaisePropertyChanged("DayMonthFormat");
                }
            }
        }

        /// <summary>
        /// Chooses a day-month order by exact, case-sensitive match. "dd-MMM", "dd-MM" or "dd/MM"
        /// give "dd-MM", and anything else, including the default "MMMM dd, yyyy" or "dd.MM", gives
        /// "MM/dd". In .NET format strings "/" is the culture's date separator, so "MM/dd" can
        /// print with another separator.
        /// </summary>
        [JsonIgnore]
        public string DayMonthFormat
        {
            get
            {
                if (ShortDateFormat == "dd-MMM" || ShortDateFormat == "dd-MM" || ShortDateFormat == "dd/MM")
                {
                    return "dd-MM";
                }
                else
                {
                    return "MM/dd";
                }
            }
        }

        /// <summary>
        /// Only the exact value "dd" selects the compact range style in DateRangeFormatExample.
        /// Every other value, including a case variant such as "DD", shows the month on the end
        /// date.
        /// </summary>
        public string DateRangeFormat
        {
            get => _DateRangeFormat;
            set
            {
                if (_DateRangeFormat != value)
                {
                    _DateRangeFormat = value;
                    RaisePropertyChanged("DateRangeFormat");
                    RaisePropertyChanged("DateRangeFormatExample");
                }
            }
        }

        /// <summary>
        /// Formats a fixed sample date, 20 January 2018, in the current culture and wraps it in
        /// brackets. With the default pattern, an English culture gives "(January 20, 2018)". A
        /// pattern .NET rejects makes this getter throw FormatException.
        /// </summary>
        [JsonIgnore]
        public string DateFormatExample
        {
            get => "(" + new DateTime(2018, 01, 20).ToString(DateFormat) + ")";
        }

        /// <summary>
        /// Same fixed sample as DateFormatExample but with ShortDateFormat. "dd/MM" shows
        /// "(20/01)", printed with the culture's date separator.
        /// </summary>
        [JsonIgnore]
        public string ShortDateFormatExample
        {
            get => "(" + new DateTime(2018, 01, 20).ToString(ShortDateFormat) + ")";
        }

        /// <summary>
        /// Uses the fixed week from 20 to 27 January 2018. "dd" yields "(20-27)". Any other value
        /// yields "(20 - January 27)", with the end date formatted as "MMMM dd" whatever that other
        /// value is.
        /// </summary>
        [JsonIgnore]
        public string DateRangeFormatExample
        {
            get
            {
                if (DateRangeFormat == "dd")
                {
                    return "(" + new DateTime(2018, 01, 20).ToString("dd") + "-" + new DateTime(2018, 01, 27).ToString("dd") + ")";
                }
                else
                {
                    return "(" + new DateTime(2018, 01, 20).ToString("dd") + " - " + new DateTime(2018, 01, 27).ToString("MMMM dd") + ")";
                }
            }
        }

        /// <summary>
        /// Negatives are dropped without notification. A change also raises TimeFormat,
        /// TimeFormatShort and LogDateFormat, since each is built from this value.
        /// </summary>
        public int UserTimeFormat
        {
            get => _UserTimeFormat;
            set
            {
                if (_UserTimeFormat != value && value >= 0)
                {
                    _UserTimeFormat = value;
                    RaisePropertyChanged("UserTimeFormat");
                    RaisePropertyChanged("TimeFormat");
                    RaisePropertyChanged("TimeFormatShort");
                    RaisePropertyChanged("LogDateFormat");
                }
            }
        }

        /// <summary>
        /// 1 gives the 12-hour pattern with the AM/PM designator. 0 and every other non-negative
        /// value give the 24-hour pattern, so 2 behaves like 0.
        /// </summary>
        [JsonIgnore]
        public string TimeFormat
        {
            get
            {
                if (UserTimeFormat == 1)
                {
                    return "h:mm tt";
                }
                else
                {
                    return "HH:mm";
                }
            }
        }

        /// <summary>
        /// Returns the same pattern as TimeFormat for every value. It is raised alongside
        /// TimeFormat, so bindings to either name refresh together.
        /// </summary>
        [JsonIgnore]
        public string TimeFormatShort
        {
            get
            {
                if (UserTimeFormat == 1)
                {
                    return "h:mm tt";
                }
                else
                {
                    return "HH:mm";
                }
            }
        }

        /// <summary>
        /// Joins the short date and time patterns with a literal " @ ", which .NET copies as text
        /// because "@" and spaces are not format specifiers. With the defaults the pattern is "MMMM
        /// dd, yyyy @ HH:mm", printing for example "January 20, 2018 @ 14:30".
        /// </summary>
        [JsonIgnore]
        public string LogDateFormat
        {
            get => ShortDateFormat + " @ " + TimeFormat;
        }
        #endregion

        #region Assignment Slips
        /// <summary>
        /// 0 by default. Any int, including a negative one, is stored unchecked, as is
        /// FileOutputFormatIndex below.
        /// </summary>
        public int PaperSize
        {
            get => _PaperSize;
            set
            {
                if (_PaperSize != value)
                {
                    _PaperSize = value;
                    RaisePropertyChanged("PaperSize");
                }
            }
        }

        public int FileOutputFormatIndex
        {
            get => _FileOutputFormatIndex;
            set
            {
                if (_FileOutputFormatIndex != value)
                {
                    _FileOutputFormatIndex = value;
                    RaisePropertyChanged("FileOutputFormatIndex");
                }
            }
        }
        #endregion

        #region Congregation
        /// <summary>
        /// The stored counterpart of ProgramVersion: empty until assigned and kept in JSON. It can
        /// therefore differ from the version of the running build, which ProgramVersion reports.
        /// </summary>
        public string CurrentProgramVersion
        {
            get => _CurrentProgramVersion;
            set
            {
                if (_CurrentProgramVersion != value)
                {
                    _CurrentProgramVersion = value;
                    RaisePropertyChanged("CurrentProgramVersion");
                }
            }
        }

        /// <summary>
        /// Starts at ProgramConstants.SCHEDULE_VERSION and is stored as plain text. The setter
        /// makes no version comparison, so an older version string replaces a newer one just as
        /// readily.
        /// </summary>
        public string LatestAppVersion
        {
            get => _LatestAppVersion;
            set
            {
                if (_LatestAppVersion != value)
                {
                    _LatestAppVersion = value;
                    RaisePropertyChanged("LatestAppVersion");
                }
            }
        }

        public int AppServerID
        {
            get => _AppServerID;
            set
            {
                if (_AppServerID != value)
                {
                    _AppServerID = value;
                    RaisePropertyChanged("AppServerID");
                }
            }
        }

        /// <summary>
        /// Also raises CongregationPINDisplay, whose text is built from this value. No length or
        /// digit check is made on the PIN.
        /// </summary>
        public string CongregationPIN
        {
            get => _CongregationPIN;
            set
            {
                if (_CongregationPIN != value)
                {
                    _CongregationPIN = value;
                    RaisePropertyChanged("CongregationPIN");
                    RaisePropertyChanged("CongregationPINDisplay");
                }
            }
        }

        /// <summary>
        /// Inserts " - " after the fourth character when the PIN is longer than four characters.
        /// "12345678" shows as "1234 - 5678" and "12345" as "1234 - 5", while "1234" or shorter is
        /// returned unchanged. It reads Length, so it relies on CongregationPIN not being null, as
        /// the initializer arranges.
        /// </summary>
        [JsonIgnore]
        public string CongregationPINDisplay
        {
            get
            {
                // Greater than four, not four or more, so a four-character PIN gets no separator
                // with nothing after it.
                if (CongregationPIN.Length > 4)
                {
                    // Insert returns a new string, so CongregationPIN itself keeps its characters
                    // without the separator.
                    return CongregationPIN.Insert(4, " - ");
                }
                else
                {
                    return CongregationPIN;
                }
            }
        }

        /// <summary>
        /// False by default. Once true, it stays set until something assigns false.
        /// </summary>
        public bool SeenCongregationPINMessage
        {
            get => _SeenCongregationPINMessage;
            set
            {
                if (_SeenCongregationPINMessage != value)
                {
                    _SeenCongregationPINMessage = value;
                    RaisePropertyChanged("SeenCongregationPINMessage");
                }
            }
        }

        /// <summary>
        /// Starts at ProgramConstants.SCHEDULE_VERSION, like LatestAppVersion, but is stored
        /// separately, so the two can diverge.
        /// </summary>
        public string MeetingVersion
        {
            get => _MeetingVersion;
            set
            {
                if (_MeetingVersion != value)
                {
                    _MeetingVersion = value;
                    RaisePropertyChanged("MeetingVersion");
                }
            }
        }

        public bool SeenInformationBoardMessage
        {
            get => _SeenInformationBoardMessage;
            set
            {
                if (_SeenInformationBoardMessage != value)
                {
                    _SeenInformationBoardMessage = value;
                    RaisePropertyChanged("SeenInformationBoardMessage");
                }
            }
        }

        /// <summary>
        /// Starts null. The != guard works for null, so assigning null first raises nothing, while
        /// assigning an empty string counts as a change and raises it.
        /// </summary>
        public string DisplayMessageText
        {
            get => _DisplayMessageText;
            set
            {
                if (_DisplayMessageText != value)
                {
                    _DisplayMessageText = value;
                    RaisePropertyChanged("DisplayMessageText");
                }
            }
        }

        public bool FeedbackProvided
        {
            get => _FeedbackProvided;
            set
            {
                if (_FeedbackProvided != value)
                {
                    _FeedbackProvided = value;
                    RaisePropertyChanged("FeedbackProvided");
                }
            }
        }

        public bool ShowMeetingDates
        {
            get => _ShowMeetingDates;
            set
            {
                if (_ShowMeetingDates != value)
                {
                    _ShowMeetingDates = value;
                    RaisePropertyChanged("ShowMeetingDates");
                }
            }
        }

        /// <summary>
        /// Carries no Json attributes. Under Newtonsoft.Json's default handling, a missing key
        /// leaves the empty initializer value in place, which is the same result Populate gives for
        /// the key below.
        /// </summary>
        public string AuthenticationKey
        {
            get => _AuthenticationKey;
            set
            {
                if (_AuthenticationKey != value)
                {
                    _AuthenticationKey = value;
                    RaisePropertyChanged("AuthenticationKey");
                }
            }
        }

        /// <summary>
        /// [DefaultValue("")] with DefaultValueHandling.Populate makes Newtonsoft.Json assign ""
        /// through this setter when the key is missing on read. The field already holds "", so that
        /// assignment raises nothing. Populate does not drop default values on write, so the key is
        /// still written out.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string PublicSpeakerSharingAuthenticationKey1
        {
            get => _PublicSpeakerSharingAuthenticationKey1;
            set
            {
                if (_PublicSpeakerSharingAuthenticationKey1 != value)
                {
                    _PublicSpeakerSharingAuthenticationKey1 = value;
                    RaisePropertyChanged("PublicSpeakerSharingAuthenticationKey1");
                }
            }
        }

        /// <summary>
        /// Populate without a DefaultValue attribute assigns the type's default, null, when the key
        /// is missing. The != check on two nullable values is lifted: null equals null, and null
        /// never equals a set region, so changing between null and a region raises a notification.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public SharingRegion? PublicSpeakerSharingRegion1
        {
            get => _PublicSpeakerSharingRegion1;
            set
            {
                if (_PublicSpeakerSharingRegion1 != value)
                {
                    _PublicSpeakerSharingRegion1 = value;
                    RaisePropertyChanged("PublicSpeakerSharingRegion1");
                }
            }
        }


        public string TransferKey
        {
            get => _TransferKey;
            set
            {
                if (_TransferKey != value)
                {
                    _TransferKey = value;
                    RaisePropertyChanged("TransferKey");
                }
            }
        }

        public int SharedPersonID
        {
            get => _SharedPersonID;
            set
            {
                if (_SharedPersonID != value)
                {
                    _SharedPersonID = value;
                    RaisePropertyChanged("SharedPersonID");
                }
            }
        }

        /// <summary>
        /// Stored as given. Setting a new token does not update VerificationTokenRefreshed, which
        /// has to be assigned on its own.
        /// </summary>
        public string VerificationToken
        {
            get => _VerificationToken;
            set
            {
                if (_VerificationToken != value)
                {
                    _VerificationToken = value;
                    RaisePropertyChanged("VerificationToken");
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks and ignores Kind. A value with the same ticks but a
        /// different Kind therefore counts as unchanged and is not stored. Until set, this equals
        /// DateTime.MinValue.
        /// </summary>
        public DateTime VerificationTokenRefreshed
        {
            get => _VerificationTokenRefreshed;
            set
            {
                if (_VerificationTokenRefreshed != value)
                {
                    _VerificationTokenRefreshed = value;
                    RaisePropertyChanged("VerificationTokenRefreshed");
                }
            }
        }

        /// <summary>
        /// Raises SharingServerID before SharingServerRegion, since SharingServerID returns this
        /// same number. With 12 stored, both read 12.
        /// </summary>
        public int SharingServerRegion
        {
            get => _SharingServerRegion;
            set
            {
                if (_SharingServerRegion != value)
                {
                    _SharingServerRegion = value;

                    RaisePropertyChanged("SharingServerID");
                    RaisePropertyChanged("SharingServerRegion");
                }
            }
        }

        /// <summary>
        /// Mirrors SharingServerRegion. It is not marked JsonIgnore, so under Newtonsoft.Json's
        /// default settings it is written out, but with no setter it cannot be read back; the
        /// stored region is what survives.
        /// </summary>
        public int SharingServerID => SharingServerRegion;

        /// <summary>
        /// The new sharing server's regions have IDs 11 to 15; the lower IDs are the old server's.
        /// </summary>
        [JsonIgnore]
        public bool IsNewSharingServer => SharingServerRegion >= 11;


        #endregion

        #region Maps
        /// <summary>
        /// On by default. It is only stored; nothing else in this class reads it.
        /// </summary>
        public bool AutomaticallyRefreshTerritoryDashboard
        {
            get => _AutomaticallyRefreshTerritoryDashboard;
            set
            {
                if (_AutomaticallyRefreshTerritoryDashboard != value)
                {
                    _AutomaticallyRefreshTerritoryDashboard = value;
                    RaisePropertyChanged("AutomaticallyRefreshTerritoryDashboard");
                }
            }
        }

        /// <summary>
        /// Also raises IsOpenStreetMap, because that property is derived from this index. A change
        /// between two values other than 3 still raises it, even though its result stays false.
        /// </summary>
        public int SelectedMapOverlayIndex
        {
            get => _SelectedMapOverlayIndex;
            set
            {
                if (_SelectedMapOverlayIndex != value)
                {
                    _SelectedMapOverlayIndex = value;
                    RaisePropertyChanged("SelectedMapOverlayIndex");
                    RaisePropertyChanged("IsOpenStreetMap");
                }
            }
        }

        /// <summary>
        /// True only for index 3. It has no JsonIgnore, so like SharingServerID it is written out
        /// but cannot be read back.
        /// </summary>
        public bool IsOpenStreetMap => SelectedMapOverlayIndex == 3;

        /// <summary>
        /// 0 by default. It is stored unchecked and tied to no other property in this class.
        /// </summary>
        public int SelectedGeocodingProviderIndex
        {
            get => _SelectedGeocodingProviderIndex;
            set
            {
                if (_SelectedGeocodingProviderIndex != value)
                {
                    _SelectedGeocodingProviderIndex = value;
                    RaisePropertyChanged("SelectedGeocodingProviderIndex");
                }
            }
        }

        public bool ShowThinkGeoPanZoomControls
        {
            get => _ShowThinkGeoPanZoomControls;
            set
            {
                if (_ShowThinkGeoPanZoomControls != value)
                {
                    _ShowThinkGeoPanZoomControls = value;
                    RaisePropertyChanged("ShowThinkGeoPanZoomControls");
                }
            }
        }

        /// <summary>
        /// Also raises IsLeftTerritoriesExpanded, so the expanded state is re-read whenever the
        /// width string changes.
        /// </summary>
        public string TerritoriesLeftColumnWidth
        {
            get => _TerritoriesLeftColumnWidth;
            set
            {
                if (_TerritoriesLeftColumnWidth != value)
                {
                    _TerritoriesLeftColumnWidth = value;
                    RaisePropertyChanged("TerritoriesLeftColumnWidth");
                    RaisePropertyChanged("IsLeftTerritoriesExpanded");
                }
            }
        }

        [JsonIgnore]
        public bool IsLeftTerritoriesExpanded
        {
            get
            {
                // double.TryParse uses the current culture. "420" reads true, while "350" reads
                // false because the test is strictly greater. "1*" or an empty string fails to
                // parse and also reads false. Under a culture whose group separator is a dot,
                // "360.5" can be read as a different number.
                double outcome;
                if (double.TryParse(TerritoriesLeftColumnWidth, out outcome))
                {
                    if (outcome > 350)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Also raises IsRightTerritoriesExpanded. The right column uses a threshold of 400 instead
        /// of the left column's 350.
        /// </summary>
        public string TerritoriesRightColumnWidth
        {
            get => _TerritoriesRightColumnWidth;
            set
            {
                if (_TerritoriesRightColumnWidth != value)
                {
                    _TerritoriesRightColumnWidth = value;
                    RaisePropertyChanged("TerritoriesRightColumnWidth");
                    RaisePropertyChanged("IsRightTerritoriesExpanded");
                }
            }
        }

        [JsonIgnore]
        public bool IsRightTerritoriesExpanded
        {
            get
            {
                double outcome;
                // Same parsing as the left column: "401" is expanded and "400" is not, while "2*"
                // fails to parse and reads false.
                if (double.TryParse(TerritoriesRightColumnWidth, out outcome))
                {
                    if (outcome > 400)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The master map print choices start at index 0. Each is stored unchecked, and none raises
        /// another property.
        /// </summary>
        public int MasterMapPaperSize
        {
            get => _MasterMapPaperSize;
            set
            {
                if (_MasterMapPaperSize != value)
                {
                    _MasterMapPaperSize = value;
                    RaisePropertyChanged("MasterMapPaperSize");
                }
            }
        }

        public int MasterMapPaperOrientation
        {
            get => _MasterMapPaperOrientation;
            set
            {
                if (_MasterMapPaperOrientation != value)
                {
                    _MasterMapPaperOrientation = value;
                    RaisePropertyChanged("MasterMapPaperOrientation");
                }
            }
        }

        public int MasterMapQualityType
        {
            get => _MasterMapQualityType;
            set
            {
                if (_MasterMapQualityType != value)
                {
                    _MasterMapQualityType = value;
                    RaisePropertyChanged("MasterMapQualityType");
                }
            }
        }

        public int MasterMapOverallBoundaryThickness
        {
            get => _MasterMapOverallBoundaryThickness;
            set
            {
                if (_MasterMapOverallBoundaryThickness != value)
                {
                    _MasterMapOverallBoundaryThickness = value;
                    RaisePropertyChanged("MasterMapOverallBoundaryThickness");
                }
            }
        }

        public int MasterMapTerritoryBoundaryThickness
        {
            get => _MasterMapTerritoryBoundaryThickness;
            set
            {
                if (_MasterMapTerritoryBoundaryThickness != value)
                {
                    _MasterMapTerritoryBoundaryThickness = value;
                    RaisePropertyChanged("MasterMapTerritoryBoundaryThickness");
                }
            }
        }

        /// <summary>
        /// Defaults to 159. The number is stored as given; this class neither clamps it nor
        /// converts it into another form.
        /// </summary>
        public int MasterMapTerritoryBoundaryOpacity
        {
            get => _MasterMapTerritoryBoundaryOpacity;
            set
            {
                if (_MasterMapTerritoryBoundaryOpacity != value)
                {
                    _MasterMapTerritoryBoundaryOpacity = value;
                    RaisePropertyChanged("MasterMapTerritoryBoundaryOpacity");
                }
            }
        }

        public int MasterMapTerritoryFontSize
        {
            get => _MasterMapTerritoryFontSize;
            set
            {
                if (_MasterMapTerritoryFontSize != value)
                {
                    _MasterMapTerritoryFontSize = value;
                    RaisePropertyChanged("MasterMapTerritoryFontSize");
                }
            }
        }

        public int MasterMapSpaceAroundBoundary
        {
            get => _MasterMapSpaceAroundBoundary;
            set
            {
                if (_MasterMapSpaceAroundBoundary != value)
                {
                    _MasterMapSpaceAroundBoundary = value;
                    RaisePropertyChanged("MasterMapSpaceAroundBoundary");
                }
            }
        }

        /// <summary>
        /// Defaults to 1. Zero or negative values are stored like any other.
        /// </summary>
        public int MasterMapMapScale
        {
            get => _MasterMapMapScale;
            set
            {
                if (_MasterMapMapScale != value)
                {
                    _MasterMapMapScale = value;
                    RaisePropertyChanged("MasterMapMapScale");
                }
            }
        }

        
        /// <summary>
        /// Defaults to 51, while the saved-view boundary opacity defaults to 255. Like the other
        /// map values, it is stored unchecked.
        /// </summary>
        public int SaveMapViewBackgroundOpacity
        {
            get => _SaveMapViewBackgroundOpacity;
            set
            {
                if (_SaveMapViewBackgroundOpacity != value)
                {
                    _SaveMapViewBackgroundOpacity = value;
                    RaisePropertyChanged("SaveMapViewBackgroundOpacity");
                }
            }
        }

        public int SaveMapViewTerritoryBoundaryThickness
        {
            get => _SaveMapViewTerritoryBoundaryThickness;
            set
            {
                if (_SaveMapViewTerritoryBoundaryThickness != value)
                {
                    _SaveMapViewTerritoryBoundaryThickness = value;
                    RaisePropertyChanged("SaveMapViewTerritoryBoundaryThickness");
                }
            }
        }

        public int SaveMapViewTerritoryBoundaryOpacity
        {
            get => _SaveMapViewTerritoryBoundaryOpacity;
            set
            {
                if (_SaveMapViewTerritoryBoundaryOpacity != value)
                {
                    _SaveMapViewTerritoryBoundaryOpacity = value;
                    RaisePropertyChanged("SaveMapViewTerritoryBoundaryOpacity");
                }
            }
        }



        /// <summary>
        /// Same DateTime equality as VerificationTokenRefreshed, ignoring Kind. It stays at
        /// MinValue until first assigned.
        /// </summary>
        public DateTime LastBackupReminder
        {
            get => _LastBackupReminder;
            set
            {
                if (_LastBackupReminder != value)
                {
                    _LastBackupReminder = value;
                    RaisePropertyChanged("LastBackupReminder");
                }
            }
        }

        /// <summary>
        /// 4 by default. The setter accepts 0 or negatives, so any interval worked out from it has
        /// to handle those values.
        /// </summary>
        public int BackupReminderWeeks
        {
            get => _BackupReminderWeeks;
            set
            {
                if (_BackupReminderWeeks != value)
                {
                    _BackupReminderWeeks = value;
                    RaisePropertyChanged("BackupReminderWeeks");
                }
            }
        }

        /// <summary>
        /// SenderName and SenderEmail are plain strings stored as typed. Neither setter reads or
        /// checks the other.
        /// </summary>
        public string SenderName
        {
            get => _SenderName;
            set
            {
                if (_SenderName != value)
                {
                    _SenderName = value;
                    RaisePropertyChanged("SenderName");
                }
            }
        }

        public string SenderEmail
        {
            get => _SenderEmail;
            set
            {
                if (_SenderEmail != value)
                {
                    _SenderEmail = value;
                    RaisePropertyChanged("SenderEmail");
                }
            }
        }

        /// <summary>
        /// Holds the whole message text. Setting it to the same text raises nothing, and an empty
        /// string is kept rather than replaced by the default.
        /// </summary>
        public string EmailMessage
        {
            get => _EmailMessage;
            set
            {
                if (_EmailMessage != value)
                {
                    _EmailMessage = value;
                    RaisePropertyChanged("EmailMessage");
                }
            }
        }

        /// <summary>
        /// Also raises the three SendFrom names, because each is a test on this index. With 1
        /// stored, only SendFromMicrosoft reads true.
        /// </summary>
        public int EmailSendFromSelectedOption
        {
            get => _EmailSendFromSelectedOption;
            set
            {
                if (_EmailSendFromSelectedOption != value)
                {
                    _EmailSendFromSelectedOption = value;
                    RaisePropertyChanged("EmailSendFromSelectedOption");
                    RaisePropertyChanged("SendFromGmail");
                    RaisePropertyChanged("SendFromMicrosoft");
                    RaisePropertyChanged("SendFromOther");
                }
            }
        }

        /// <summary>
        /// Get-only test for option 0, so a two-way binding cannot write it back. The choice
        /// changes only through EmailSendFromSelectedOption.
        /// </summary>
        public bool SendFromGmail
        {
            get => EmailSendFromSelectedOption == 0;
        }

        public bool SendFromMicrosoft
        {
            get => EmailSendFromSelectedOption == 1;
        }

        /// <summary>
        /// Option 2. SMTPServer, SMTPUsername, SMTPPassword and SMTPPort are stored whichever
        /// option is chosen and are not cleared when it changes.
        /// </summary>
        public bool SendFromOther
        {
            get => EmailSendFromSelectedOption == 2;
        }

        /// <summary>
        /// Stored exactly as typed, with no trimming, so a value with a leading space and one
        /// without count as different.
        /// </summary>
        public string SMTPServer
        {
            get => _SMTPServer;
            set
            {
                if (_SMTPServer != value)
                {
                    _SMTPServer = value;
                    RaisePropertyChanged("SMTPServer");
                }
            }
        }

        public string SMTPUsername
        {
            get => _SMTPUsername;
            set
            {
                if (_SMTPUsername != value)
                {
                    _SMTPUsername = value;
                    RaisePropertyChanged("SMTPUsername");
                }
            }
        }

        public string SMTPPassword
        {
            get => _SMTPPassword;
            set
            {
                if (_SMTPPassword != value)
                {
                    _SMTPPassword = value;
                    RaisePropertyChanged("SMTPPassword");
                }
            }
        }

        /// <summary>
        /// 587 by default. Ports outside 0 to 65535 are stored unchecked.
        /// </summary>
        public int SMTPPort
        {
            get => _SMTPPort;
            set
            {
                if (_SMTPPort != value)
                {
                    _SMTPPort = value;
                    RaisePropertyChanged("SMTPPort");
                }
            }
        }

        /// <summary>
        /// Kept apart from EmailSendFromSelectedOption: picking another send option clears neither
        /// this flag nor SendFromMicrosoftSignedIn.
        /// </summary>
        public bool SendFromGmailSignedIn
        {
            get => _SendFromGmailSignedIn;
            set
            {
                if (_SendFromGmailSignedIn != value)
                {
                    _SendFromGmailSignedIn = value;
                    RaisePropertyChanged("SendFromGmailSignedIn");
                }
            }
        }

        /// <summary>
        /// Holds an EmailResultTypes value. It starts at the enum's zero value and is stored
        /// unchecked.
        /// </summary>
        public EmailResultTypes SendFromOtherTestingStatusText
        {
            get => _SendFromOtherTestingStatusText;
            set
            {
                if (_SendFromOtherTestingStatusText != value)
                {
                    _SendFromOtherTestingStatusText = value;
                    RaisePropertyChanged("SendFromOtherTestingStatusText");
                }
            }
        }

        public bool SendFromMicrosoftSignedIn
        {
            get => _SendFromMicrosoftSignedIn;
            set
            {
                if (_SendFromMicrosoftSignedIn != value)
                {
                    _SendFromMicrosoftSignedIn = value;
                    RaisePropertyChanged("SendFromMicrosoftSignedIn");
                }
            }
        }
        #endregion

        #region Congregation
        /// <summary>
        /// 4 by default, and stored unchecked, including 0.
        /// </summary>
        public int FieldServiceGroupsPerPage
        {
            get => _FieldServiceGroupsPerPage;
            set
            {
                if (_FieldServiceGroupsPerPage != value)
                {
                    _FieldServiceGroupsPerPage = value;
                    RaisePropertyChanged("FieldServiceGroupsPerPage");
                }
            }
        }

        /// <summary>
        /// Rewrites both column fields on every change. 0 puts the last name in column 1 and the
        /// first name in column 2, and any other value does the reverse. Column values set before
        /// this property are therefore overwritten, while those set after it are kept, so
        /// assignment order matters when both are restored together.
        /// </summary>
        public int PersonListDisplayIndex
        {
            get => _PersonListDisplayIndex;
            set
            {
                if (_PersonListDisplayIndex == value)
                {
                    return;
                }

                // Its own notifications go out before the column fields change. The column
                // notifications follow in RaiseNotificationsForPersonNameFormats, after the new
                // pair is in place.
                _PersonListDisplayIndex = value;
                RaisePropertyChanged("PersonListDisplayIndex");
                RaisePropertyChanged("DisplayLastNameFirstName");

                // Any value other than 0, such as 1 or 7, takes the First, Last branch.
                if (value == 0) //Last, First
                {
                    // Switching back to Last, First restores the pair (1, 2), replacing any column
                    // choice made through the column setters.
                    _PersonsLastNameColumnIndex = 1;
                    _PersonsFirstNameColumnIndex = 2;
                }
                else //First, Last
                {
                    _PersonsLastNameColumnIndex = 2;
                    _PersonsFirstNameColumnIndex = 1;
                }
                RaiseNotificationsForPersonNameFormats();
            }
        }

        /// <summary>
        /// Get-only test for index 0. It is raised by PersonListDisplayIndex and used by the
        /// corrected getters to choose their fallback columns.
        /// </summary>
        public bool DisplayLastNameFirstName
        {
            get => PersonListDisplayIndex == 0;
        }

        /// <summary>
        /// The getter returns the stored column only while the two stored columns form a valid
        /// pair, and otherwise the fallback from PersonListDisplayIndex. The setter clamps to 1..2
        /// before comparing with the raw field, so assigning 0 stores 1 and assigning 5 stores 2.
        /// </summary>
        public int PersonsLastNameColumnIndex
        {
            get => GetInputCorrectedPersonListLastNameColumnIndex();
            set
            {
                var newValue = GetCorrectedColumnNameIndex(value, 1, 2);
                if (_PersonsLastNameColumnIndex == newValue)
                {
                    return;
                }

                // Only this field changes. If it now equals the first-name field,
                // BothNameColumnsAreSet fails and both getters fall back. Swapping (1, 2) to (2,
                // 1) passes through (2, 2) after this assignment and needs the first-name setter
                // to finish the swap.
                _PersonsLastNameColumnIndex = newValue;
                RaiseNotificationsForPersonNameFormats();
            }
        }

        /// <summary>
        /// Shifts the corrected last-name column down by one within 0..1. Since the getter yields
        /// only 1 or 2, this reads 0 or 1.
        /// </summary>
        public int PersonsLastNameColumnIndexNoLeading => GetCorrectedColumnNameIndex(PersonsLastNameColumnIndex - 1, 0, 1);

        /// <summary>
        /// Shifts up by one within 2..3: column 1 reads 2 and column 2 reads 3.
        /// </summary>
        public int PersonsLastNameColumnIndexDoubleLeading => GetCorrectedColumnNameIndex(PersonsLastNameColumnIndex + 1, 2, 3);

        /// <summary>
        /// Mirror of PersonsLastNameColumnIndex for the first-name column, with the same clamp to
        /// 1..2 and the same fallback when the stored pair is not valid.
        /// </summary>
        public int PersonsFirstNameColumnIndex
        {
            get => GetInputCorrectedPersonListFirstNameColumnIndex();
            set
            {
                var newValue = GetCorrectedColumnNameIndex(value, 1, 2);
                if (_PersonsFirstNameColumnIndex == newValue)
                {
                    return;
                }

                // Raises all six column names, because the last-name getters can change too when
                // this assignment makes or breaks a valid pair.
                _PersonsFirstNameColumnIndex = newValue;
                RaiseNotificationsForPersonNameFormats();
            }
        }

        /// <summary>
        /// Same shifts as the last-name variants: first-name column 2 gives 1 here and 3 in the
        /// DoubleLeading version.
        /// </summary>
        public int PersonsFirstNameColumnIndexNoLeading => GetCorrectedColumnNameIndex(PersonsFirstNameColumnIndex - 1, 0, 1);

        public int PersonsFirstNameColumnIndexDoubleLeading => GetCorrectedColumnNameIndex(PersonsFirstNameColumnIndex + 1, 2, 3);

        /// <summary>
        /// Uses the stored field only while the pair is valid. Otherwise it derives the column from
        /// the display order, so the result is always 1 or 2. With stored (2, 2) and display index
        /// 0, it returns 1.
        /// </summary>
        private int GetInputCorrectedPersonListLastNameColumnIndex()
        {
            if (BothNameColumnsAreSet())
            {
                return _PersonsLastNameColumnIndex;
            }
            else if (DisplayLastNameFirstName)
            {
                return 1; //Last name is first
            }
            else
            {
                return 2; //Last name is second
            }
        }

        /// <summary>
        /// Counterpart for the first name. Stored (1, 1) with display index 1 falls back to 1,
        /// since First, Last puts the first name in column 1.
        /// </summary>
        private int GetInputCorrectedPersonListFirstNameColumnIndex()
        {
            if (BothNameColumnsAreSet())
            {
                return _PersonsFirstNameColumnIndex;
            }
            else if (DisplayLastNameFirstName)
            {
                return 2; //First name is second
            }
            else
            {
                return 1; //First name is first
            }
        }

        /// <summary>
        /// True only for the two valid pairs, (1, 2) and (2, 1). Equal columns or any other number
        /// fails, which sends both getters to their fallback.
        /// </summary>
        private bool BothNameColumnsAreSet()
        {
            return (_PersonsLastNameColumnIndex == 1 && _PersonsFirstNameColumnIndex == 2) || (_PersonsLastNameColumnIndex == 2 && _PersonsFirstNameColumnIndex == 1);
        }

        /// <summary>
        /// Raises the two stored column names and their four shifted variants together, since all
        /// six derive from the same pair. PersonListDisplayIndex and DisplayLastNameFirstName are
        /// raised by their own setter instead.
        /// </summary>
        private void RaiseNotificationsForPersonNameFormats()
        {
            RaisePropertyChanged("PersonsLastNameColumnIndex");
            RaisePropertyChanged("PersonsFirstNameColumnIndex");
            RaisePropertyChanged("PersonsLastNameColumnIndexNoLeading");
            RaisePropertyChanged("PersonsFirstNameColumnIndexNoLeading");
            RaisePropertyChanged("PersonsLastNameColumnIndexDoubleLeading");
            RaisePropertyChanged("PersonsFirstNameColumnIndexDoubleLeading");
        }

        /// <summary>
        /// Clamps value to minimumValue..maximumValue. With bounds 1 and 2, 0 gives 1, 3 gives 2
        /// and 2 stays 2. It expects minimumValue not to exceed maximumValue, and the lower bound
        /// is tested first.
        /// </summary>
        private static int GetCorrectedColumnNameIndex(int value, int minimumValue, int maximumValue)
        {
            if (value < minimumValue)
            {
                return minimumValue;
            }
            else if (value > maximumValue)
            {
                return maximumValue;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Empty until set. LastCountryCode and LastRegionCode are stored independently, so
        /// changing the country does not clear the region.
        /// </summary>
        public string LastCountryCode
        {
            get => _LastCountryCode;
            set
            {
                if (_LastCountryCode != value)
                {
                    _LastCountryCode = value;
                    RaisePropertyChanged("LastCountryCode");
                }
            }
        }

        public string LastRegionCode
        {
            get => _LastRegionCode;
            set
            {
                if (_LastRegionCode != value)
                {
                    _LastRegionCode = value;
                    RaisePropertyChanged("LastRegionCode");
                }
            }
        }

        /// <summary>
        /// 1 by default. The setter takes any int, so 0 or negatives are stored as given.
        /// </summary>
        public int MinimumTimeBetweenCLMNonSchoolParts
        {
            get => _MinimumTimeBetweenCLMNonSchoolParts;
            set
            {      
                if (_MinimumTimeBetweenCLMNonSchoolParts != value)
                {
                    _MinimumTimeBetweenCLMNonSchoolParts = value;           
                    RaisePropertyChanged("MinimumTimeBetweenCLMNonSchoolParts");
                }
            }
        }

        /// <summary>
        /// 3 by default, stored unchecked like the non-school value.
        /// </summary>
        public int MinimumTimeBetweenCLMSchoolParts
        {
            get => _MinimumTimeBetweenCLMSchoolParts;
            set
            {
                if (_MinimumTimeBetweenCLMSchoolParts != value)
                {
                    _MinimumTimeBetweenCLMSchoolParts = value;
                    RaisePropertyChanged("MinimumTimeBetweenCLMSchoolParts");
                }
            }
        }

        /// <summary>
        /// On by default. It is a plain flag with no link to other settings here.
        /// </summary>
        public bool FamilyOnSameDayAvoidScheduling
        {
            get => _FamilyOnSameDayAvoidScheduling;
            set
            {
                if (_FamilyOnSameDayAvoidScheduling != value)
                {
                    _FamilyOnSameDayAvoidScheduling = value;
                    RaisePropertyChanged("FamilyOnSameDayAvoidScheduling");
                }
            }
        }

        /// <summary>
        /// 0 by default. No range check is made on the stored number.
        /// </summary>
        public int MaximumAwaySpeakersPerWeek
        {
            get => _MaximumAwaySpeakersPerWeek;
            set
            {          
                if (_MaximumAwaySpeakersPerWeek != value)
                {
                    _MaximumAwaySpeakersPerWeek = value;
                    RaisePropertyChanged("MaximumAwaySpeakersPerWeek");
                }
            }
        }

        /// <summary>
        /// 6 previous and 12 future months by default. The two values are stored independently, and
        /// no check keeps either one positive.
        /// </summary>
        public int PreviousMonthsToShowOnSchedule
        {
            get => _PreviousMonthsToShowOnSchedule;
            set
            {
                if (_PreviousMonthsToShowOnSchedule != value)
                {
                    _PreviousMonthsToShowOnSchedule = value;
                    RaisePropertyChanged("PreviousMonthsToShowOnSchedule");
                }
            }
        }

        public int FutureMonthsToShowOnSchedule
        {
            get => _FutureMonthsToShowOnSchedule;
            set
            {
                if (_FutureMonthsToShowOnSchedule != value)
                {
                    _FutureMonthsToShowOnSchedule = value;
                    RaisePropertyChanged("FutureMonthsToShowOnSchedule");
                }
            }
        }

        public int AwaySpeakersPerPage
        {
            get => _AwaySpeakersPerPage;
            set
            {
                if (_AwaySpeakersPerPage != value)
                {
                    _AwaySpeakersPerPage = value;
                    RaisePropertyChanged("AwaySpeakersPerPage");
                }
            }
        }

        /// <summary>
        /// Off by default. Switching it raises only its own name.
        /// </summary>
        public bool ScheduleFieldServiceByMonth
        {
            get => _ScheduleFieldServiceByMonth;
            set
            {
                if (_ScheduleFieldServiceByMonth != value)
                {
                    _ScheduleFieldServiceByMonth = value;
                    RaisePropertyChanged("ScheduleFieldServiceByMonth");
                }
            }
        }

        /// <summary>
        /// 1 by default, with the same unchecked storage as the meeting-part spacing values.
        /// </summary>
        public int MinimumTimeBetweenDuties
        {
            get => _MinimumTimeBetweenDuties;
            set
            {
                if (_MinimumTimeBetweenDuties != value)
                {
                    _MinimumTimeBetweenDuties = value;
                    RaisePropertyChanged("MinimumTimeBetweenDuties");
                }
            }
        }

        /// <summary>
        /// 0 until set. It is stored as a plain number and tied to no list in this class.
        /// </summary>
        public int LastReportCategory
        {
            get => _LastReportCategory;
            set
            {
                if (_LastReportCategory != value)
                {
                    _LastReportCategory = value;
                    RaisePropertyChanged("LastReportCategory");
                }
            }
        }

        /// <summary>
        /// Independent of PersonListDisplayIndex: changing one neither changes nor notifies the
        /// other.
        /// </summary>
        public int SelectedNameFormatIndex
        {
            get => _SelectedNameFormatIndex;
            set
            {
                if (_SelectedNameFormatIndex != value)
                {
                    _SelectedNameFormatIndex = value;
                    RaisePropertyChanged("SelectedNameFormatIndex");
                }
            }
        }

        /// <summary>
        /// The remembered report strings start here. Each is opaque text for this class, compared
        /// ordinally, and persisted because none carries JsonIgnore.
        /// </summary>
        public string LastWeeklyOverview
        {
            get => _LastWeeklyOverview;
            set
            {
                if (_LastWeeklyOverview != value)
                {
                    _LastWeeklyOverview = value;
                    RaisePropertyChanged("LastWeeklyOverview");
                }
            }
        }

        public string LastCongregationResponsibilities
        {
            get => _LastCongregationResponsibilities;
            set
            {
                if (_LastCongregationResponsibilities != value)
                {
                    _LastCongregationResponsibilities = value;
                    RaisePropertyChanged("LastCongregationResponsibilities");
                }
            }
        }

        public string LastCongregationAnnouncements
        {
            get => _LastCongregationAnnouncements;
            set
            {
                if (_LastCongregationAnnouncements != value)
                {
                    _LastCongregationAnnouncements = value;
                    RaisePropertyChanged("LastCongregationAnnouncements");
                }
            }
        }

        public string LastCongregationEvents
        {
            get => _LastCongregationEvents;
            set
            {
                if (_LastCongregationEvents != value)
                {
                    _LastCongregationEvents = value;
                    RaisePropertyChanged("LastCongregationEvents");
                }
            }
        }

        public string LastCongregationSummary
        {
            get => _LastCongregationSummary;
            set
            {
                if (_LastCongregationSummary != value)
                {
                    _LastCongregationSummary = value;
                    RaisePropertyChanged("LastCongregationSummary");
                }
            }
        }

        public string LastAllAssignmentsAndDutiesByPerson
        {
            get => _LastAllAssignmentsAndDutiesByPerson;
            set
            {
                if (_LastAllAssignmentsAndDutiesByPerson != value)
                {
                    _LastAllAssignmentsAndDutiesByPerson = value;
                    RaisePropertyChanged("LastAllAssignmentsAndDutiesByPerson");
                }
            }
        }

        public string LastGroupFieldServiceReportsCollection
        {
            get => _LastGroupFieldServiceReportsCollection;
            set
            {
                if (_LastGroupFieldServiceReportsCollection != value)
                {
                    _LastGroupFieldServiceReportsCollection = value;
                    RaisePropertyChanged("LastGroupFieldServiceReportsCollection");
                }
            }
        }

        public string LastApprovedAssignmentsAndDutiesByPerson
        {
            get => _LastApprovedAssignmentsAndDutiesByPerson;
            set
            {
                if (_LastApprovedAssignmentsAndDutiesByPerson != value)
                {
                    _LastApprovedAssignmentsAndDutiesByPerson = value;
                    RaisePropertyChanged("LastApprovedAssignmentsAndDutiesByPerson");
                }
            }
        }

        public string LastPioneers
        {
            get => _LastPioneers;
            set
            {
                if (_LastPioneers != value)
                {
                    _LastPioneers = value;
                    RaisePropertyChanged("LastPioneers");
                }
            }
        }

        public string LastRegularPioneerHours
        {
            get => _LastRegularPioneerHours;
            set
            {
                if (_LastRegularPioneerHours != value)
                {
                    _LastRegularPioneerHours = value;
                    RaisePropertyChanged("LastRegularPioneerHours");
                }
            }
        }

        public string LastBaptized1Year
        {
            get => _LastBaptized1Year;
            set
            {
                if (_LastBaptized1Year != value)
                {
                    _LastBaptized1Year = value;
                    RaisePropertyChanged("LastBaptized1Year");
                }
            }
        }

        public string LastTerritoryAssignmentRecords
        {
            get => _LastTerritoryAssignmentRecords;
            set
            {
                if (_LastTerritoryAssignmentRecords != value)
                {
                    _LastTerritoryAssignmentRecords = value;
                    RaisePropertyChanged("LastTerritoryAssignmentRecords");
                }
            }
        }

        public string LastTerritoriesAssigned
        {
            get => _LastTerritoriesAssigned;
            set
            {
                if (_LastTerritoriesAssigned != value)
                {
                    _LastTerritoriesAssigned = value;
                    RaisePropertyChanged("LastTerritoriesAssigned");
                }
            }
        }

        public string LastAvailableTerritories
        {
            get => _LastAvailableTerritories;
            set
            {
                if (_LastAvailableTerritories != value)
                {
                    _LastAvailableTerritories = value;
                    RaisePropertyChanged("LastAvailableTerritories");
                }
            }
        }

        public string LastTerritoryCoverage
        {
            get => _LastTerritoryCoverage;
            set
            {
                if (_LastTerritoryCoverage != value)
                {
                    _LastTerritoryCoverage = value;
                    RaisePropertyChanged("LastTerritoryCoverage");
                }
            }
        }

        public string LastTerritoryCards
        {
            get => _LastTerritoryCards;
            set
            {
                if (_LastTerritoryCards != value)
                {
                    _LastTerritoryCards = value;
                    RaisePropertyChanged("LastTerritoryCards");
                }
            }
        }

        public string LastTerritoryAddresses
        {
            get => _LastTerritoryAddresses;
            set
            {
                if (_LastTerritoryAddresses != value)
                {
                    _LastTerritoryAddresses = value;
                    RaisePropertyChanged("LastTerritoryAddresses");
                }
            }
        }

        public string LastLetterWritingMaps
        {
            get => _LastLetterWritingMaps;
            set
            {
                if (_LastLetterWritingMaps != value)
                {
                    _LastLetterWritingMaps = value;
                    RaisePropertyChanged("LastLetterWritingMaps");
                }
            }
        }

        public string LastPhoneWitnessingMaps
        {
            get => _LastPhoneWitnessingMaps;
            set
            {
                if (_LastPhoneWitnessingMaps != value)
                {
                    _LastPhoneWitnessingMaps = value;
                    RaisePropertyChanged("LastPhoneWitnessingMaps");
                }
            }
        }

        public string LastTerritoryNotes
        {
            get => _LastTerritoryNotes;
            set
            {
                if (_LastTerritoryNotes != value)
                {
                    _LastTerritoryNotes = value;
                    RaisePropertyChanged("LastTerritoryNotes");
                }
            }
        }

        public string LastAddressNotesFromPublishers
        {
            get => _LastAddressNotesFromPublishers;
            set
            {
                if (_LastAddressNotesFromPublishers != value)
                {
                    _LastAddressNotesFromPublishers = value;
                    RaisePropertyChanged("LastAddressNotesFromPublishers");
                }
            }
        }

        public string LastCampaigns
        {
            get => _LastCampaigns;
            set
            {
                if (_LastCampaigns != value)
                {
                    _LastCampaigns = value;
                    RaisePropertyChanged("LastCampaigns");
                }
            }
        }

        public string LastLiteratureRequests
        {
            get => _LastLiteratureRequests;
            set
            {
                if (_LastLiteratureRequests != value)
                {
                    _LastLiteratureRequests = value;
                    RaisePropertyChanged("LastLiteratureRequests");
                }
            }
        }

        public string LastLiteratureRequestsRecurring
        {
            get => _LastLiteratureRequestsRecurring;
            set
            {
                if (_LastLiteratureRequestsRecurring != value)
                {
                    _LastLiteratureRequestsRecurring = value;
                    RaisePropertyChanged("LastLiteratureRequestsRecurring");
                }
            }
        }

        public string LastDutiesPersonList
        {
            get => _LastDutiesPersonList;
            set
            {
                if (_LastDutiesPersonList != value)
                {
                    _LastDutiesPersonList = value;
                    RaisePropertyChanged("LastDutiesPersonList");
                }
            }
        }

        public string LastDutiesUsageHistory
        {
            get => _LastDutiesUsageHistory;
            set
            {
                if (_LastDutiesUsageHistory != value)
                {
                    _LastDutiesUsageHistory = value;
                    RaisePropertyChanged("LastDutiesUsageHistory");
                }
            }
        }

        public string LastWeekendAssignmentsPersonList
        {
            get => _LastWeekendAssignmentsPersonList;
            set
            {
                if (_LastWeekendAssignmentsPersonList != value)
                {
                    _LastWeekendAssignmentsPersonList = value;
                    RaisePropertyChanged("LastWeekendAssignmentsPersonList");
                }
            }
        }

        public string LastFieldServiceAssignmentsPersonList
        {
            get => _LastFieldServiceAssignmentsPersonList;
            set
            {
                if (_LastFieldServiceAssignmentsPersonList != value)
                {
                    _LastFieldServiceAssignmentsPersonList = value;
                    RaisePropertyChanged("LastFieldServiceAssignmentsPersonList");
                }
            }
        }

        public string LastAppPersons
        {
            get => _LastAppPersons;
            set
            {
                if (_LastAppPersons != value)
                {
                    _LastAppPersons = value;
                    RaisePropertyChanged("LastAppPersons");
                }
            }
        }

        public string LastLifeAndMinistrySchedule
        {
            get => _LastLifeAndMinistrySchedule;
            set
            {
                if (_LastLifeAndMinistrySchedule != value)
                {
                    _LastLifeAndMinistrySchedule = value;
                    RaisePropertyChanged("LastLifeAndMinistrySchedule");
                }
            }
        }

        public string LastChairmanOutline
        {
            get => _LastChairmanOutline;
            set
            {
                if (_LastChairmanOutline != value)
                {
                    _LastChairmanOutline = value;
                    RaisePropertyChanged("LastChairmanOutline");
                }
            }
        }

        public string LastSchoolWorksheets
        {
            get => _LastSchoolWorksheets;
            set
            {
                if (_LastSchoolWorksheets != value)
                {
                    _LastSchoolWorksheets = value;
                    RaisePropertyChanged("LastSchoolWorksheets");
                }
            }
        }

        public string LastCongregationResponsibilitiesByPerson
        {
            get => _LastCongregationResponsibilitiesByPerson;
            set
            {
                if (_LastCongregationResponsibilitiesByPerson != value)
                {
                    _LastCongregationResponsibilitiesByPerson = value;
                    RaisePropertyChanged("LastCongregationResponsibilitiesByPerson");
                }
            }
        }

        public string LastUserAccess
        {
            get => _LastUserAccess;
            set
            {
                if (_LastUserAccess != value)
                {
                    _LastUserAccess = value;
                    RaisePropertyChanged("LastUserAccess");
                }
            }
        }

        public string LastApprovedCLMAssignmentsByPerson
        {
            get => _LastApprovedCLMAssignmentsByPerson;
            set
            {
                if (_LastApprovedCLMAssignmentsByPerson != value)
                {
                    _LastApprovedCLMAssignmentsByPerson = value;
                    RaisePropertyChanged("LastApprovedCLMAssignmentsByPerson");
                }
            }
        }

        public string LastSchoolUsageHistory
        {
            get => _LastSchoolUsageHistory;
            set
            {
                if (_LastSchoolUsageHistory != value)
                {
                    _LastSchoolUsageHistory = value;
                    RaisePropertyChanged("LastSchoolUsageHistory");
                }
            }
        }

        public string LastNonSchoolUsageHistory
        {
            get => _LastNonSchoolUsageHistory;
            set
            {
                if (_LastNonSchoolUsageHistory != value)
                {
                    _LastNonSchoolUsageHistory = value;
                    RaisePropertyChanged("LastNonSchoolUsageHistory");
                }
            }
        }

        /// <summary>
        /// Empty until set. Assigning null is stored and reported as a change, since null differs
        /// from the empty string.
        /// </summary>
        public string LastLocalNeeds
        {
            get => _LastLocalNeeds;
            set
            {
                if (_LastLocalNeeds != value)
                {
                    _LastLocalNeeds = value;
                    RaisePropertyChanged("LastLocalNeeds");
                }
            }
        }

        public string LastAssignmentSlips
        {
            get => _LastAssignmentSlips;
            set
            {
                if (_LastAssignmentSlips != value)
                {
                    _LastAssignmentSlips = value;
                    RaisePropertyChanged("LastAssignmentSlips");
                }
            }
        }

        public string LastPublicTalkSchedule
        {
            get => _LastPublicTalkSchedule;
            set
            {
                if (_LastPublicTalkSchedule != value)
                {
                    _LastPublicTalkSchedule = value;
                    RaisePropertyChanged("LastPublicTalkSchedule");
                }
            }
        }

        public string LastAwayPublicTalkSchedule
        {
            get => _LastAwayPublicTalkSchedule;
            set
            {
                if (_LastAwayPublicTalkSchedule != value)
                {
                    _LastAwayPublicTalkSchedule = value;
                    RaisePropertyChanged("LastAwayPublicTalkSchedule");
                }
            }
        }

        public string LastPublicTalkAssignments
        {
            get => _LastPublicTalkAssignments;
            set
            {
                if (_LastPublicTalkAssignments != value)
                {
                    _LastPublicTalkAssignments = value;
                    RaisePropertyChanged("LastPublicTalkAssignments");
                }
            }
        }

        public string LastAwayPublicTalksList
        {
            get => _LastAwayPublicTalksList;
            set
            {
                if (_LastAwayPublicTalksList != value)
                {
                    _LastAwayPublicTalksList = value;
                    RaisePropertyChanged("LastAwayPublicTalksList");
                }
            }
        }

        public string LastPublicSpeakersList
        {
            get => _LastPublicSpeakersList;
            set
            {
                if (_LastPublicSpeakersList != value)
                {
                    _LastPublicSpeakersList = value;
                    RaisePropertyChanged("LastPublicSpeakersList");
                }
            }
        }

        public string LastPublicSpeakersAvailability
        {
            get => _LastPublicSpeakersAvailability;
            set
            {
                if (_LastPublicSpeakersAvailability != value)
                {
                    _LastPublicSpeakersAvailability = value;
                    RaisePropertyChanged("LastPublicSpeakersAvailability");
                }
            }
        }

        public string LastUpcomingPublicSpeakers
        {
            get => _LastUpcomingPublicSpeakers;
            set
            {
                if (_LastUpcomingPublicSpeakers != value)
                {
                    _LastUpcomingPublicSpeakers = value;
                    RaisePropertyChanged("LastUpcomingPublicSpeakers");
                }
            }
        }

        public string LastVisitingSpeakerInvitations
        {
            get => _LastVisitingSpeakerInvitations;
            set
            {
                if (_LastVisitingSpeakerInvitations != value)
                {
                    _LastVisitingSpeakerInvitations = value;
                    RaisePropertyChanged("LastVisitingSpeakerInvitations");
                }
            }
        }

        public string LastPublicTalkHistory
        {
            get => _LastPublicTalkHistory;
            set
            {
                if (_LastPublicTalkHistory != value)
                {
                    _LastPublicTalkHistory = value;
                    RaisePropertyChanged("LastPublicTalkHistory");
                }
            }
        }

        public string LastPublicTalkHistoryByPerson
        {
            get => _LastPublicTalkHistoryByPerson;
            set
            {
                if (_LastPublicTalkHistoryByPerson != value)
                {
                    _LastPublicTalkHistoryByPerson = value;
                    RaisePropertyChanged("LastPublicTalkHistoryByPerson");
                }
            }
        }

        public string LastPublicSpeakersExchangeSummary
        {
            get => _LastPublicSpeakersExchangeSummary;
            set
            {
                if (_LastPublicSpeakersExchangeSummary != value)
                {
                    _LastPublicSpeakersExchangeSummary = value;
                    RaisePropertyChanged("LastPublicSpeakersExchangeSummary");
                }
            }
        }

        public string LastPublicSpeakersExchangeHistory
        {
            get => _LastPublicSpeakersExchangeHistory;
            set
            {
                if (_LastPublicSpeakersExchangeHistory != value)
                {
                    _LastPublicSpeakersExchangeHistory = value;
                    RaisePropertyChanged("LastPublicSpeakersExchangeHistory");
                }
            }
        }

        public string LastPublicTalkOutlineAvailability
        {
            get => _LastPublicTalkOutlineAvailability;
            set
            {
                if (_LastPublicTalkOutlineAvailability != value)
                {
                    _LastPublicTalkOutlineAvailability = value;
                    RaisePropertyChanged("LastPublicTalkOutlineAvailability");
                }
            }
        }

        /// <summary>
        /// Same pattern as the other remembered report strings. Nothing links the duty, cleaning
        /// and maintenance values, so each must be set on its own.
        /// </summary>
        public string LastDutiesSchedule
        {
            get => _LastDutiesSchedule;
            set
            {
                if (_LastDutiesSchedule != value)
                {
                    _LastDutiesSchedule = value;
                    RaisePropertyChanged("LastDutiesSchedule");
                }
            }
        }

        public string LastCleaningSchedule
        {
            get => _LastCleaningSchedule;
            set
            {
                if (_LastCleaningSchedule != value)
                {
                    _LastCleaningSchedule = value;
                    RaisePropertyChanged("LastCleaningSchedule");
                }
            }
        }

        public string LastGardenCareSchedule
        {
            get => _LastGardenCareSchedule;
            set
            {
                if (_LastGardenCareSchedule != value)
                {
                    _LastGardenCareSchedule = value;
                    RaisePropertyChanged("LastGardenCareSchedule");
                }
            }
        }

        public string LastMaintenanceCalendar
        {
            get => _LastMaintenanceCalendar;
            set
            {
                if (_LastMaintenanceCalendar != value)
                {
                    _LastMaintenanceCalendar = value;
                    RaisePropertyChanged("LastMaintenanceCalendar");
                }
            }
        }

        public string LastMaintenanceScheduleYearly
        {
            get => _LastMaintenanceScheduleYearly;
            set
            {
                if (_LastMaintenanceScheduleYearly != value)
                {
                    _LastMaintenanceScheduleYearly = value;
                    RaisePropertyChanged("LastMaintenanceScheduleYearly");
                }
            }
        }

        public string LastMaintenanceScheduleMonthly
        {
            get => _LastMaintenanceScheduleMonthly;
            set
            {
                if (_LastMaintenanceScheduleMonthly != value)
                {
                    _LastMaintenanceScheduleMonthly = value;
                    RaisePropertyChanged("LastMaintenanceScheduleMonthly");
                }
            }
        }

        public string LastMaintenanceDutiesByPerson
        {
            get => _LastMaintenanceDutiesByPerson;
            set
            {
                if (_LastMaintenanceDutiesByPerson != value)
                {
                    _LastMaintenanceDutiesByPerson = value;
                    RaisePropertyChanged("LastMaintenanceDutiesByPerson");
                }
            }
        }

        public string LastFieldServiceGroups
        {
            get => _LastFieldServiceGroups;
            set
            {
                if (_LastFieldServiceGroups != value)
                {
                    _LastFieldServiceGroups = value;
                    RaisePropertyChanged("LastFieldServiceGroups");
                }
            }
        }

        public string LastOtherGroups
        {
            get => _LastOtherGroups;
            set
            {
                if (_LastOtherGroups != value)
                {
                    _LastOtherGroups = value;
                    RaisePropertyChanged("LastOtherGroups");
                }
            }
        }

        /// <summary>
        /// Starts the person report strings. Each change raises only its own name, and none feeds a
        /// derived property.
        /// </summary>
        public string LastPersonList
        {
            get => _LastPersonList;
            set
            {
                if (_LastPersonList != value)
                {
                    _LastPersonList = value;
                    RaisePropertyChanged("LastPersonList");
                }
            }
        }

        public string LastPersonContactInformation
        {
            get => _LastPersonContactInformation;
            set
            {
                if (_LastPersonContactInformation != value)
                {
                    _LastPersonContactInformation = value;
                    RaisePropertyChanged("LastPersonContactInformation");
                }
            }
        }

        public string LastPersonDetailedInformation
        {
            get => _LastPersonDetailedInformation;
            set
            {
                if (_LastPersonDetailedInformation != value)
                {
                    _LastPersonDetailedInformation = value;
                    RaisePropertyChanged("LastPersonDetailedInformation");
                }
            }
        }

        public string LastPersonInformationCheck
        {
            get => _LastPersonInformationCheck;
            set
            {
                if (_LastPersonInformationCheck != value)
                {
                    _LastPersonInformationCheck = value;
                    RaisePropertyChanged("LastPersonInformationCheck");
                }
            }
        }

        public string LastPersonsMissingInformation
        {
            get => _LastPersonsMissingInformation;
            set
            {
                if (_LastPersonsMissingInformation != value)
                {
                    _LastPersonsMissingInformation = value;
                    RaisePropertyChanged("LastPersonsMissingInformation");
                }
            }
        }

        public string LastPersonsSpiritualSummary
        {
            get => _LastPersonsSpiritualSummary;
            set
            {
                if (_LastPersonsSpiritualSummary != value)
                {
                    _LastPersonsSpiritualSummary = value;
                    RaisePropertyChanged("LastPersonsSpiritualSummary");
                }
            }
        }

        public string LastEmergencyContactList
        {
            get => _LastEmergencyContactList;
            set
            {
                if (_LastEmergencyContactList != value)
                {
                    _LastEmergencyContactList = value;
                    RaisePropertyChanged("LastEmergencyContactList");
                }
            }
        }

        public string LastEmergencyContactListCondensed
        {
            get => _LastEmergencyContactListCondensed;
            set
            {
                if (_LastEmergencyContactListCondensed != value)
                {
                    _LastEmergencyContactListCondensed = value;
                    RaisePropertyChanged("LastEmergencyContactListCondensed");
                }
            }
        }

        public string LastPersonAwayPeriods
        {
            get => _LastPersonAwayPeriods;
            set
            {
                if (_LastPersonAwayPeriods != value)
                {
                    _LastPersonAwayPeriods = value;
                    RaisePropertyChanged("LastPersonAwayPeriods");
                }
            }
        }

        /// <summary>
        /// Under Newtonsoft.Json's default naming, each key is the property name, here
        /// LastLastVisited. Renaming the property therefore changes the key that saved data is read
        /// from.
        /// </summary>
        public string LastLastVisited
        {
            get => _LastLastVisited;
            set
            {
                if (_LastLastVisited != value)
                {
                    _LastLastVisited = value;
                    RaisePropertyChanged("LastLastVisited");
                }
            }
        }

        public string LastPersonsWithPrintedPublications
        {
            get => _LastPersonsWithPrintedPublications;
            set
            {
                if (_LastPersonsWithPrintedPublications != value)
                {
                    _LastPersonsWithPrintedPublications = value;
                    RaisePropertyChanged("LastPersonsWithPrintedPublications");
                }
            }
        }

        public string LastPersonsWithKingdomHallKey
        {
            get => _LastPersonsWithKingdomHallKey;
            set
            {
                if (_LastPersonsWithKingdomHallKey != value)
                {
                    _LastPersonsWithKingdomHallKey = value;
                    RaisePropertyChanged("LastPersonsWithKingdomHallKey");
                }
            }
        }

        /// <summary>
        /// Service report strings. As with the others, a whitespace-only value is stored as given,
        /// because there is no trimming.
        /// </summary>
        public string LastS10CongregationAnalysisReport
        {
            get => _LastS10CongregationAnalysisReport;
            set
            {
                if (_LastS10CongregationAnalysisReport != value)
                {
                    _LastS10CongregationAnalysisReport = value;
                    RaisePropertyChanged("LastS10CongregationAnalysisReport");
                }
            }
        }

        public string LastS21PublisherCards
        {
            get => _LastS21PublisherCards;
            set
            {
                if (_LastS21PublisherCards != value)
                {
                    _LastS21PublisherCards = value;
                    RaisePropertyChanged("LastS21PublisherCards");
                }
            }
        }

        public string LastS21PublisherCardsForCO
        {
            get => _LastS21PublisherCardsForCO;
            set
            {
                if (_LastS21PublisherCardsForCO != value)
                {
                    _LastS21PublisherCardsForCO = value;
                    RaisePropertyChanged("LastS21PublisherCardsForCO");
                }
            }
        }

        public string LastCongregationFieldServiceSummary
        {
            get => _LastCongregationFieldServiceSummary;
            set
            {
                if (_LastCongregationFieldServiceSummary != value)
                {
                    _LastCongregationFieldServiceSummary = value;
                    RaisePropertyChanged("LastCongregationFieldServiceSummary");
                }
            }
        }

        public string LastCongregationFieldServiceTotals
        {
            get => _LastCongregationFieldServiceTotals;
            set
            {
                if (_LastCongregationFieldServiceTotals != value)
                {
                    _LastCongregationFieldServiceTotals = value;
                    RaisePropertyChanged("LastCongregationFieldServiceTotals");
                }
            }
        }

        public string LastGroupFieldServiceSummary
        {
            get => _LastGroupFieldServiceSummary;
            set
            {
                if (_LastGroupFieldServiceSummary != value)
                {
                    _LastGroupFieldServiceSummary = value;
                    RaisePropertyChanged("LastGroupFieldServiceSummary");
                }
            }
        }

        public string LastPublishersFieldServiceSummary
        {
            get => _LastPublishersFieldServiceSummary;
            set
            {
                if (_LastPublishersFieldServiceSummary != value)
                {
                    _LastPublishersFieldServiceSummary = value;
                    RaisePropertyChanged("LastPublishersFieldServiceSummary");
                }
            }
        }

        public string LastPublishersFieldServiceDetailed
        {
            get => _LastPublishersFieldServiceDetailed;
            set
            {
                if (_LastPublishersFieldServiceDetailed != value)
                {
                    _LastPublishersFieldServiceDetailed = value;
                    RaisePropertyChanged("LastPublishersFieldServiceDetailed");
                }
            }
        }

        public string LastPublisherJWOrgSummary
        {
            get => _LastPublisherJWOrgSummary;
            set
            {
                if (_LastPublisherJWOrgSummary != value)
                {
                    _LastPublisherJWOrgSummary = value;
                    RaisePropertyChanged("LastPublisherJWOrgSummary");
                }
            }
        }

        public string LastMissingReports
        {
            get => _LastMissingReports;
            set
            {
                if (_LastMissingReports != value)
                {
                    _LastMissingReports = value;
                    RaisePropertyChanged("LastMissingReports");
                }
            }
        }

        public string LastMissingAndZeroHourReportsHistory
        {
            get => _LastMissingAndZeroHourReportsHistory;
            set
            {
                if (_LastMissingAndZeroHourReportsHistory != value)
                {
                    _LastMissingAndZeroHourReportsHistory = value;
                    RaisePropertyChanged("LastMissingAndZeroHourReportsHistory");
                }
            }
        }

        /// <summary>
        /// Empty until set. Comparison is ordinal, so a value differing only in letter case is
        /// stored and announced as a change.
        /// </summary>
        public string LastFieldServiceSchedule
        {
            get => _LastFieldServiceSchedule;
            set
            {
                if (_LastFieldServiceSchedule != value)
                {
                    _LastFieldServiceSchedule = value;
                    RaisePropertyChanged("LastFieldServiceSchedule");
                }
            }
        }

        public string LastPublicWitnessingSchedule
        {
            get => _LastPublicWitnessingSchedule;
            set
            {
                if (_LastPublicWitnessingSchedule != value)
                {
                    _LastPublicWitnessingSchedule = value;
                    RaisePropertyChanged("LastPublicWitnessingSchedule");
                }
            }
        }

        public string LastPublicWitnessingLocationsUtilization
        {
            get => _LastPublicWitnessingLocationsUtilization;
            set
            {
                if (_LastPublicWitnessingLocationsUtilization != value)
                {
                    _LastPublicWitnessingLocationsUtilization = value;
                    RaisePropertyChanged("LastPublicWitnessingLocationsUtilization");
                }
            }
        }

        public string LastPublicWitnessingPublishersReservations
        {
            get => _LastPublicWitnessingPublishersReservations;
            set
            {
                if (_LastPublicWitnessingPublishersReservations != value)
                {
                    _LastPublicWitnessingPublishersReservations = value;
                    RaisePropertyChanged("LastPublicWitnessingPublishersReservations");
                }
            }
        }

        /// <summary>
        /// Last group of report strings; the information board switches follow.
        /// </summary>
        public string LastCircuitOverseerReport
        {
            get => _LastCircuitOverseerReport;
            set
            {
                if (_LastCircuitOverseerReport != value)
                {
                    _LastCircuitOverseerReport = value;
                    RaisePropertyChanged("LastCircuitOverseerReport");
                }
            }
        }

        public string LastCOVisitSchedule
        {
            get => _LastCOVisitSchedule;
            set
            {
                if (_LastCOVisitSchedule != value)
                {
                    _LastCOVisitSchedule = value;
                    RaisePropertyChanged("LastCOVisitSchedule");
                }
            }
        }

        public string LastCODetailsHostShepherdingMeals
        {
            get => _LastCODetailsHostShepherdingMeals;
            set
            {
                if (_LastCODetailsHostShepherdingMeals != value)
                {
                    _LastCODetailsHostShepherdingMeals = value;
                    RaisePropertyChanged("LastCODetailsHostShepherdingMeals");
                }
            }
        }

        public string LastCOListScheduledFieldMinistry
        {
            get => _LastCOListScheduledFieldMinistry;
            set
            {
                if (_LastCOListScheduledFieldMinistry != value)
                {
                    _LastCOListScheduledFieldMinistry = value;
                    RaisePropertyChanged("LastCOListScheduledFieldMinistry");
                }
            }
        }
        #endregion

        #region Information Board
        /// <summary>
        /// Information board switches start here. ShowMissingReports and
        /// ShowMissingGroupOverseersAndAssistants both default to true and are stored
        /// independently.
        /// </summary>
        public bool ShowMissingReports
        {
            get => _ShowMissingReports;
            set
            {
                if (_ShowMissingReports != value)
                {
                    _ShowMissingReports = value;
                    RaisePropertyChanged("ShowMissingReports");
                }
            }
        }

        public bool ShowMissingGroupOverseersAndAssistants
        {
            get => _ShowMissingGroupOverseersAndAssistants;
            set
            {
                if (_ShowMissingGroupOverseersAndAssistants != value)
                {
                    _ShowMissingGroupOverseersAndAssistants = value;
                    RaisePropertyChanged("ShowMissingGroupOverseersAndAssistants");
                }
            }
        }

        /// <summary>
        /// 3 by default. The period values are stored unchecked, so zero or negatives pass through
        /// unchanged.
        /// </summary>
        public int LifeAndMinistryMeetingNotScheduledPeriod
        {
            get => _LifeAndMinistryMeetingNotScheduledPeriod;
            set
            {
                if (_LifeAndMinistryMeetingNotScheduledPeriod != value)
                {
                    _LifeAndMinistryMeetingNotScheduledPeriod = value;
                    RaisePropertyChanged("LifeAndMinistryMeetingNotScheduledPeriod");
                }
            }
        }

        public int PublicTalksNotScheduledPeriod
        {
            get => _PublicTalksNotScheduledPeriod;
            set
            {
                if (_PublicTalksNotScheduledPeriod != value)
                {
                    _PublicTalksNotScheduledPeriod = value;
                    RaisePropertyChanged("PublicTalksNotScheduledPeriod");
                }
            }
        }

        public int FieldServiceNotScheduledPeriod
        {
            get => _FieldServiceNotScheduledPeriod;
            set
            {
                if (_FieldServiceNotScheduledPeriod != value)
                {
                    _FieldServiceNotScheduledPeriod = value;
                    RaisePropertyChanged("FieldServiceNotScheduledPeriod");
                }
            }
        }

        public int SharedPersonsNotRecentlyConnectedPeriod
        {
            get => _SharedPersonsNotRecentlyConnectedPeriod;
            set
            {
                if (_SharedPersonsNotRecentlyConnectedPeriod != value)
                {
                    _SharedPersonsNotRecentlyConnectedPeriod = value;
                    RaisePropertyChanged("SharedPersonsNotRecentlyConnectedPeriod");
                }
            }
        }

        public int WeekendAssignmentsNotScheduledPeriod
        {
            get => _WeekendAssignmentsNotScheduledPeriod;
            set
            {
                if (_WeekendAssignmentsNotScheduledPeriod != value)
                {
                    _WeekendAssignmentsNotScheduledPeriod = value;
                    RaisePropertyChanged("WeekendAssignmentsNotScheduledPeriod");
                }
            }
        }

        /// <summary>
        /// 8 by default, the same as WeekendAssignmentsNotScheduledPeriod, but stored separately.
        /// </summary>
        public int DutiesNotScheduledPeriod
        {
            get => _DutiesNotScheduledPeriod;
            set
            {
                if (_DutiesNotScheduledPeriod != value)
                {
                    _DutiesNotScheduledPeriod = value;
                    RaisePropertyChanged("DutiesNotScheduledPeriod");
                }
            }
        }

        /// <summary>
        /// Each missing-information flag is independent. Turning all of them off is allowed and
        /// leaves no field selected.
        /// </summary>
        public bool MissingPersonInformationFieldsFirstName
        {
            get => _MissingPersonInformationFieldsFirstName;
            set
            {
                if (_MissingPersonInformationFieldsFirstName != value)
                {
                    _MissingPersonInformationFieldsFirstName = value;
                    RaisePropertyChanged("MissingPersonInformationFieldsFirstName");
                }
            }
        }

        public bool MissingPersonInformationFieldsLastName
        {
            get => _MissingPersonInformationFieldsLastName;
            set
            {
                if (_MissingPersonInformationFieldsLastName != value)
                {
                    _MissingPersonInformationFieldsLastName = value;
                    RaisePropertyChanged("MissingPersonInformationFieldsLastName");
                }
            }
        }

        public bool MissingPersonInformationFieldsPhone
        {
            get => _MissingPersonInformationFieldsPhone;
            set
            {
                if (_MissingPersonInformationFieldsPhone != value)
                {
                    _MissingPersonInformationFieldsPhone = value;
                    RaisePropertyChanged("MissingPersonInformationFieldsPhone");
                }
            }
        }

        public bool MissingPersonInformationFieldsAddress
        {
            get => _MissingPersonInformationFieldsAddress;
            set
            {
                if (_MissingPersonInformationFieldsAddress != value)
                {
                    _MissingPersonInformationFieldsAddress = value;
                    RaisePropertyChanged("MissingPersonInformationFieldsAddress");
                }
            }
        }

        public bool MissingPersonInformationFieldsEmail
        {
            get => _MissingPersonInformationFieldsEmail;
            set
            {
                if (_MissingPersonInformationFieldsEmail != value)
                {
                    _MissingPersonInformationFieldsEmail = value;
                    RaisePropertyChanged("MissingPersonInformationFieldsEmail");
                }
            }
        }

        public bool MissingPersonInformationFieldsDateOfBirth
        {
            get => _MissingPersonInformationFieldsDateOfBirth;
            set
            {
                if (_MissingPersonInformationFieldsDateOfBirth != value)
                {
                    _MissingPersonInformationFieldsDateOfBirth = value;
                    RaisePropertyChanged("MissingPersonInformationFieldsDateOfBirth");
                }
            }
        }

        /// <summary>
        /// The only missing-information flag that defaults to false.
        /// </summary>
        public bool MissingPersonInformationFieldsFamily
        {
            get => _MissingPersonInformationFieldsFamily;
            set
            {
                if (_MissingPersonInformationFieldsFamily != value)
                {
                    _MissingPersonInformationFieldsFamily = value;
                    RaisePropertyChanged("MissingPersonInformationFieldsFamily");
                }
            }
        }

        public bool MissingPersonInformationFieldsDateImmersed
        {
            get => _MissingPersonInformationFieldsDateImmersed;
            set
            {
                if (_MissingPersonInformationFieldsDateImmersed != value)
                {
                    _MissingPersonInformationFieldsDateImmersed = value;
                    RaisePropertyChanged("MissingPersonInformationFieldsDateImmersed");
                }
            }
        }

        public bool EmergencyContactsMissingContactDetails
        {
            get => _EmergencyContactsMissingContactDetails;
            set
            {
                if (_EmergencyContactsMissingContactDetails != value)
                {
                    _EmergencyContactsMissingContactDetails = value;
                    RaisePropertyChanged("EmergencyContactsMissingContactDetails");
                }
            }
        }

        /// <summary>
        /// On by default. Like the weekend checks that follow, it is a single flag with no derived
        /// property.
        /// </summary>
        public bool LifeAndMinistryMeetingNotScheduledCBSReader
        {
            get => _LifeAndMinistryMeetingNotScheduledCBSReader;
            set
            {
                if (_LifeAndMinistryMeetingNotScheduledCBSReader != value)
                {
                    _LifeAndMinistryMeetingNotScheduledCBSReader = value;
                    RaisePropertyChanged("LifeAndMinistryMeetingNotScheduledCBSReader");
                }
            }
        }

        public bool WeekendAssignmentsNotScheduledChairman
        {
            get => _WeekendAssignmentsNotScheduledChairman;
            set
            {
                if (_WeekendAssignmentsNotScheduledChairman != value)
                {
                    _WeekendAssignmentsNotScheduledChairman = value;
                    RaisePropertyChanged("WeekendAssignmentsNotScheduledChairman");
                }
            }
        }

        public bool WeekendAssignmentsNotScheduledWTReader
        {
            get => _WeekendAssignmentsNotScheduledWTReader;
            set
            {
                if (_WeekendAssignmentsNotScheduledWTReader != value)
                {
                    _WeekendAssignmentsNotScheduledWTReader = value;
                    RaisePropertyChanged("WeekendAssignmentsNotScheduledWTReader");
                }
            }
        }

        /// <summary>
        /// Custom1 and Custom2 default to off, while the chairman and reader checks default to on.
        /// </summary>
        public bool WeekendAssignmentsNotScheduledCustom1
        {
            get => _WeekendAssignmentsNotScheduledCustom1;
            set
            {
                if (_WeekendAssignmentsNotScheduledCustom1 != value)
                {
                    _WeekendAssignmentsNotScheduledCustom1 = value;
                    RaisePropertyChanged("WeekendAssignmentsNotScheduledCustom1");
                }
            }
        }

        public bool WeekendAssignmentsNotScheduledCustom2
        {
            get => _WeekendAssignmentsNotScheduledCustom2;
            set
            {
                if (_WeekendAssignmentsNotScheduledCustom2 != value)
                {
                    _WeekendAssignmentsNotScheduledCustom2 = value;
                    RaisePropertyChanged("WeekendAssignmentsNotScheduledCustom2");
                }
            }
        }

        /// <summary>
        /// The nine numbered duty flags are matched to duties by number only. Nothing in this class
        /// ties DutiesNotScheduledDuty1 to a named duty.
        /// </summary>
        public bool DutiesNotScheduledDuty1
        {
            get => _DutiesNotScheduledDuty1;
            set
            {
                if (_DutiesNotScheduledDuty1 != value)
                {
                    _DutiesNotScheduledDuty1 = value;
                    RaisePropertyChanged("DutiesNotScheduledDuty1");
                }
            }
        }

        public bool DutiesNotScheduledDuty2
        {
            get => _DutiesNotScheduledDuty2;
            set
            {
                if (_DutiesNotScheduledDuty2 != value)
                {
                    _DutiesNotScheduledDuty2 = value;
                    RaisePropertyChanged("DutiesNotScheduledDuty2");
                }
            }
        }

        public bool DutiesNotScheduledDuty3
        {
            get => _DutiesNotScheduledDuty3;
            set
            {
                if (_DutiesNotScheduledDuty3 != value)
                {
                    _DutiesNotScheduledDuty3 = value;
                    RaisePropertyChanged("DutiesNotScheduledDuty3");
                }
            }
        }

        public bool DutiesNotScheduledDuty4
        {
            get => _DutiesNotScheduledDuty4;
            set
            {
                if (_DutiesNotScheduledDuty4 != value)
                {
                    _DutiesNotScheduledDuty4 = value;
                    RaisePropertyChanged("DutiesNotScheduledDuty4");
                }
            }
        }

        public bool DutiesNotScheduledDuty5
        {
            get => _DutiesNotScheduledDuty5;
            set
            {
                if (_DutiesNotScheduledDuty5 != value)
                {
                    _DutiesNotScheduledDuty5 = value;
                    RaisePropertyChanged("DutiesNotScheduledDuty5");
                }
            }
        }

        public bool DutiesNotScheduledDuty6
        {
            get => _DutiesNotScheduledDuty6;
            set
            {
                if (_DutiesNotScheduledDuty6 != value)
                {
                    _DutiesNotScheduledDuty6 = value;
                    RaisePropertyChanged("DutiesNotScheduledDuty6");
                }
            }
        }

        public bool DutiesNotScheduledDuty7
        {
            get => _DutiesNotScheduledDuty7;
            set
            {
                if (_DutiesNotScheduledDuty7 != value)
                {
                    _DutiesNotScheduledDuty7 = value;
                    RaisePropertyChanged("DutiesNotScheduledDuty7");
                }
            }
        }

        public bool DutiesNotScheduledDuty8
        {
            get => _DutiesNotScheduledDuty8;
            set
            {
                if (_DutiesNotScheduledDuty8 != value)
                {
                    _DutiesNotScheduledDuty8 = value;
                    RaisePropertyChanged("DutiesNotScheduledDuty8");
                }
            }
        }

        public bool DutiesNotScheduledDuty9
        {
            get => _DutiesNotScheduledDuty9;
            set
            {
                if (_DutiesNotScheduledDuty9 != value)
                {
                    _DutiesNotScheduledDuty9 = value;
                    RaisePropertyChanged("DutiesNotScheduledDuty9");
                }
            }
        }

        /// <summary>
        /// Cleaning has its own flag beside the nine numbered duties, and it is on by default.
        /// </summary>
        public bool DutiesNotScheduledCleaning
        {
            get => _DutiesNotScheduledCleaning;
            set
            {
                if (_DutiesNotScheduledCleaning != value)
                {
                    _DutiesNotScheduledCleaning = value;
                    RaisePropertyChanged("DutiesNotScheduledCleaning");
                }
            }
        }

        /// <summary>
        /// MinValue until a visit date is stored. The DateTime equality here ignores Kind, as for
        /// the other date settings.
        /// </summary>
        public DateTime UpcomingCOVisitDate
        {
            get => _UpcomingCOVisitDate;
            set
            {
                if (_UpcomingCOVisitDate != value)
                {
                    _UpcomingCOVisitDate = value;
                    RaisePropertyChanged("UpcomingCOVisitDate");
                }
            }
        }

        /// <summary>
        /// The seven COBE checkboxes are separate flags with no aggregate property. A test of
        /// whether all are ticked must read each one.
        /// </summary>
        public bool COVisitCOBECheckbox1
        {
            get => _COVisitCOBECheckbox1;
            set
            {
                if (_COVisitCOBECheckbox1 != value)
                {
                    _COVisitCOBECheckbox1 = value;
                    RaisePropertyChanged("COVisitCOBECheckbox1");
                }
            }
        }

        public bool COVisitCOBECheckbox2
        {
            get => _COVisitCOBECheckbox2;
            set
            {
                if (_COVisitCOBECheckbox2 != value)
                {
                    _COVisitCOBECheckbox2 = value;
                    RaisePropertyChanged("COVisitCOBECheckbox2");
                }
            }
        }

        public bool COVisitCOBECheckbox3
        {
            get => _COVisitCOBECheckbox3;
            set
            {
                if (_COVisitCOBECheckbox3 != value)
                {
                    _COVisitCOBECheckbox3 = value;
                    RaisePropertyChanged("COVisitCOBECheckbox3");
                }
            }
        }

        public bool COVisitCOBECheckbox4
        {
            get => _COVisitCOBECheckbox4;
            set
            {
                if (_COVisitCOBECheckbox4 != value)
                {
                    _COVisitCOBECheckbox4 = value;
                    RaisePropertyChanged("COVisitCOBECheckbox4");
                }
            }
        }

        public bool COVisitCOBECheckbox5
        {
            get => _COVisitCOBECheckbox5;
            set
            {
                if (_COVisitCOBECheckbox5 != value)
                {
                    _COVisitCOBECheckbox5 = value;
                    RaisePropertyChanged("COVisitCOBECheckbox5");
                }
            }
        }

        public bool COVisitCOBECheckbox6
        {
            get => _COVisitCOBECheckbox6;
            set
            {
                if (_COVisitCOBECheckbox6 != value)
                {
                    _COVisitCOBECheckbox6 = value;
                    RaisePropertyChanged("COVisitCOBECheckbox6");
                }
            }
        }

        public bool COVisitCOBECheckbox7
        {
            get => _COVisitCOBECheckbox7;
            set
            {
                if (_COVisitCOBECheckbox7 != value)
                {
                    _COVisitCOBECheckbox7 = value;
                    RaisePropertyChanged("COVisitCOBECheckbox7");
                }
            }
        }

        /// <summary>
        /// Six secretary checkboxes, separate from the COBE and service overseer sets. They start
        /// unchecked, and each raises only its own name.
        /// </summary>
        public bool COVisitSecretaryCheckbox1
        {
            get => _COVisitSecretaryCheckbox1;
            set
            {
                if (_COVisitSecretaryCheckbox1 != value)
                {
                    _COVisitSecretaryCheckbox1 = value;
                    RaisePropertyChanged("COVisitSecretaryCheckbox1");
                }
            }
        }

        public bool COVisitSecretaryCheckbox2
        {
            get => _COVisitSecretaryCheckbox2;
            set
            {
                if (_COVisitSecretaryCheckbox2 != value)
                {
                    _COVisitSecretaryCheckbox2 = value;
                    RaisePropertyChanged("COVisitSecretaryCheckbox2");
                }
            }
        }

        public bool COVisitSecretaryCheckbox3
        {
            get => _COVisitSecretaryCheckbox3;
            set
            {
                if (_COVisitSecretaryCheckbox3 != value)
                {
                    _COVisitSecretaryCheckbox3 = value;
                    RaisePropertyChanged("COVisitSecretaryCheckbox3");
                }
            }
        }

        public bool COVisitSecretaryCheckbox4
        {
            get => _COVisitSecretaryCheckbox4;
            set
            {
                if (_COVisitSecretaryCheckbox4 != value)
                {
                    _COVisitSecretaryCheckbox4 = value;
                    RaisePropertyChanged("COVisitSecretaryCheckbox4");
                }
            }
        }

        public bool COVisitSecretaryCheckbox5
        {
            get => _COVisitSecretaryCheckbox5;
            set
            {
                if (_COVisitSecretaryCheckbox5 != value)
                {
                    _COVisitSecretaryCheckbox5 = value;
                    RaisePropertyChanged("COVisitSecretaryCheckbox5");
                }
            }
        }

        public bool COVisitSecretaryCheckbox6
        {
            get => _COVisitSecretaryCheckbox6;
            set
            {
                if (_COVisitSecretaryCheckbox6 != value)
                {
                    _COVisitSecretaryCheckbox6 = value;
                    RaisePropertyChanged("COVisitSecretaryCheckbox6");
                }
            }
        }

        /// <summary>
        /// Six service overseer checkboxes, stored like the other visit checkboxes. Nothing resets
        /// them when UpcomingCOVisitDate changes.
        /// </summary>
        public bool COVisitServiceOverseerCheckbox1
        {
            get => _COVisitServiceOverseerCheckbox1;
            set
            {
                if (_COVisitServiceOverseerCheckbox1 != value)
                {
                    _COVisitServiceOverseerCheckbox1 = value;
                    RaisePropertyChanged("COVisitServiceOverseerCheckbox1");
                }
            }
        }

        public bool COVisitServiceOverseerCheckbox2
        {
            get => _COVisitServiceOverseerCheckbox2;
            set
            {
                if (_COVisitServiceOverseerCheckbox2 != value)
                {
                    _COVisitServiceOverseerCheckbox2 = value;
                    RaisePropertyChanged("COVisitServiceOverseerCheckbox2");
                }
            }
        }

        public bool COVisitServiceOverseerCheckbox3
        {
            get => _COVisitServiceOverseerCheckbox3;
            set
            {
                if (_COVisitServiceOverseerCheckbox3 != value)
                {
                    _COVisitServiceOverseerCheckbox3 = value;
                    RaisePropertyChanged("COVisitServiceOverseerCheckbox3");
                }
            }
        }

        public bool COVisitServiceOverseerCheckbox4
        {
            get => _COVisitServiceOverseerCheckbox4;
            set
            {
                if (_COVisitServiceOverseerCheckbox4 != value)
                {
                    _COVisitServiceOverseerCheckbox4 = value;
                    RaisePropertyChanged("COVisitServiceOverseerCheckbox4");
                }
            }
        }

        public bool COVisitServiceOverseerCheckbox5
        {
            get => _COVisitServiceOverseerCheckbox5;
            set
            {
                if (_COVisitServiceOverseerCheckbox5 != value)
                {
                    _COVisitServiceOverseerCheckbox5 = value;
                    RaisePropertyChanged("COVisitServiceOverseerCheckbox5");
                }
            }
        }

        public bool COVisitServiceOverseerCheckbox6
        {
            get => _COVisitServiceOverseerCheckbox6;
            set
            {
                if (_COVisitServiceOverseerCheckbox6 != value)
                {
                    _COVisitServiceOverseerCheckbox6 = value;
                    RaisePropertyChanged("COVisitServiceOverseerCheckbox6");
                }
            }
        }
        #endregion

        #region HelpPerson
        /// <summary>
        /// Raises the three expiry flags along with MyHelpPerson, since each is computed from it.
        /// The guard uses !=, so replacing the object with itself, or changing its members in
        /// place, raises nothing. UpdateMyHelpPerson covers that case.
        /// </summary>
        public HelpPerson MyHelpPerson
        {
            get => _MyHelpPerson;
            set
            {
                if (_MyHelpPerson != value)
                {
                    _MyHelpPerson = value;
                    RaisePropertyChanged("MyHelpPerson");
                    RaisePropertyChanged("IsOfferingPersonHelp");
                    RaisePropertyChanged("IsOfferingPersonHelpNearlyExpired");
                    RaisePropertyChanged("IsOfferingPersonHelpExpired");
                }
            }
        }

        /// <summary>
        /// True when the expiry date falls more than one month after today. If today is the 10th,
        /// AddMonths(1) gives the 10th of next month, so an expiry on the 11th of next month counts
        /// as offering and one on the 10th does not. On the 31st, AddMonths lands on the last day
        /// of a shorter month.
        /// </summary>
        [JsonIgnore]
        public bool IsOfferingPersonHelp
        {
            get
            {
                if (MyHelpPerson != null)
                {
                    // Both sides are cut to their date parts, so the comparison is by whole days
                    // and the current time of day has no effect.
                    return MyHelpPerson.ExpiryDate.Date > DateTime.Now.AddMonths(1).Date;
                }
                return false;
            }
        }

        /// <summary>
        /// True for expiry dates after today, up to and including one month ahead. With today the
        /// 10th, expiries from the 11th of this month to the 10th of next month count. For a
        /// non-null person, exactly one of the three flags is true.
        /// </summary>
        [JsonIgnore]
        public bool IsOfferingPersonHelpNearlyExpired
        {
            get
            {
                if (MyHelpPerson != null)
                {
                    // This first test removes expired dates, leaving only those within the coming
                    // month for the second test.
                    if (MyHelpPerson.ExpiryDate.Date > DateTime.Now.Date)
                    {
                        return MyHelpPerson.ExpiryDate.Date <= DateTime.Now.AddMonths(1).Date;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when the expiry date is today or earlier. Only the date parts are compared, so the
        /// time of day on either side makes no difference.
        /// </summary>
        [JsonIgnore]
        public bool IsOfferingPersonHelpExpired
        {
            get
            {
                if (MyHelpPerson != null)
                {
                    return MyHelpPerson.ExpiryDate.Date <= DateTime.Now.Date;
                }
                return false;
            }
        }

        /// <summary>
        /// Re-raises the four help names without touching any field. Bindings then re-read values
        /// that change with the clock, or with edits made inside the existing MyHelpPerson object.
        /// </summary>
        public void UpdateMyHelpPerson()
        {
            RaisePropertyChanged("MyHelpPerson");
            RaisePropertyChanged("IsOfferingPersonHelp");
            RaisePropertyChanged("IsOfferingPersonHelpNearlyExpired");
            RaisePropertyChanged("IsOfferingPersonHelpExpired");
        }
        #endregion
    }
}
