using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace NWS_Desktop.UI_Objects
{
    // These constants are some hard-coded values that might need to be changed periodically.
    public static class ProgramConstants
    {
        // *************************************************************************************
        // * CAUTION: The value of these constants should not be changed unless critical because
        // * it will potentially impact a large amount of users data.
        // * 
        // * The Format Version is increased when a minor breaking change is made (e.g. a 
        // * remote table gets deleted). A new version of the application should be released
        // * to coincide with this change.
        // * 
        // * A Data Version is increased when a major breaking change is made (e.g. a local
        // * database column gets deleted or moved to a different table) so that users are
        // * forced (locked) to update before they can continue using the application.
        // *************************************************************************************
        public static readonly string MAJOR_VERSION = "7.6";       // Used in version overview to display number. E.g. 7.6
        public static readonly int MINOR_VERSION = 1476;             // Used to determine updates. E.g. for 7.6.6 the minor version would be 666.
        public static readonly bool IS_BETA = false;

        public static readonly string SCHEDULE_VERSION = "1.1.2"; // Schedule format version to compare between periodically deleted schedule versions on the cloud. Updates that would invalidate previous deleted schedule versions should increase this value.

        public static readonly System.Text.RegularExpressions.Regex CONGREGATION_ID_REGEX = new("^[a-zA-Z0-9]{17}$"); // A Regex pattern that matches a congregation Id from an old mobile app

        public static readonly DateTime MOBILE_MINIMUM_DATE = new(1900, 1, 1);

        public static readonly string DATA_FORMAT_VERSION = "4.2.6";

        public static readonly double INDIVIDUAL_COST_USD = 12;
        public static readonly double CONGREGATION_SILVER_COST_USD = 29;
        public static readonly double CONGREGATION_GOLD_COST_USD = 39;

        public static readonly double LFM_CATEGORY2_DISCOUNT = 0.25;
        public static readonly double LFM_CATEGORY3_DISCOUNT = 0.75;
        public static readonly double LFM_CATEGORY4_DISCOUNT = 0.80;

        public static readonly double USD_UPGRADE_FEE = 0.50;
        public static readonly double USD_TO_AUD_RATE = 1.52;
        public static readonly double USD_TO_GBP_RATE = 0.75;
        public static readonly double USD_TO_EUR_RATE = 0.85;
        public static readonly double USD_TO_CAD_RATE = 1.41;
        public static readonly double TWO_YEAR_DISCOUNT = 0.10;

        public static readonly string PIN_PAYMENTS_AUD_ID = "<PIN_PAYMENTS_AUD_ID>";
        public static readonly string PIN_PAYMENTS_USD_ID = "<PIN_PAYMENTS_USD_ID>";
        public static readonly string PIN_PAYMENTS_GBP_ID = "<PIN_PAYMENTS_GBP_ID>";
        public static readonly string PIN_PAYMENTS_EUR_ID = "<PIN_PAYMENTS_EUR_ID>";
        public static readonly string PIN_PAYMENTS_CAD_ID = "<PIN_PAYMENTS_CAD_ID>";

        public static readonly int RENEW_WITHIN_DAYS = 45;                 // Users are only allowed to renew their licences within this amount of days.

        public static readonly int TRIAL_PERIOD_DAYS = 60;                 // How many days the trial period of the program will be. Minimum is 42 days to cover development-date space.
        public static readonly int TRIAL_PERIOD_MAX_BOUNDARIES = 10;       // The amount of Territory Map boundaries allowed within the trial period
        public static readonly int TRIAL_PERIOD_MAX_ADDRESSES = 40;        // The amount of Addresses allowed within the trial period

        public static readonly int INACTIVITY_CLOSE_MINUTES = 17;          // How many minutes of inactivity before a warning is given on screen on how to keep the app open. If there is no interaction within this timeout the program will close.
        public static readonly int CLOSE_WARNING_SECONDS = 60;             // How many seconds the close application warning message will be displayed before the program will close on inactivity.

        public const string EMPTY_CIRCUIT_NUMBER = "0000-0000";                   // Circuit ID of a congregation not in a circuit (the sharing screen tests for it).
        public const string PUBLIC_TALK_YOUR_CIRCUIT = EMPTY_CIRCUIT_NUMBER;     // Circuit ID given to an imported neighbor congregation whose circuit is not found.
        public const string PUBLIC_TALK_ADMIN_CIRCUIT = "0001-0001";              // The default circuit ID that the public talk screens treat as all circuits.
        public const int PERSON_ID_NONE = -1;                                     // Constant for when no person is assigned or connected to a particular object or when a person is not yet known (e.g. output format isn't known.)
        public const int PERSON_ID_CIRCUIT_OVERSEER = -2;                         // Constant to denote when the circuit overseer will be conducting the meeting. This is used for speaker's and overseer's talks on the midweek meeting schedule.
        public const int PERSON_ID_JW_STREAM = -3;                                // Constant to denote JW Stream for the Weekend Meeting Speaker and Opening Song assignment slots.
        public const int PERSON_ID_AUTOMATIC_TASK = -4;                           // Constant to denote an automatic you can be from tasks log. This is used to determine automatic task assignments.
        public const int PERSON_ID_PENDING = -5;                                  // Constant to denote that an assignment is pending personnel selection.
        public const int PERSON_ID_NOT_AVAILABLE = -6;                            // Constant to denote that an assignment is pending personnel selection and NO personnel is available.

        public static readonly int WRITE_TO_FILE_DELAY_SECONDS = 3;         // How many seconds to wait after the last data change before writing the file.
        public const int LOCAL_LOG_FILES_MAX_DAYS = 30;                     // Delete local log files after 30 days.
        public const long DIAGNOSTIC_LOG_FILE_MAX_BYTES = 8388608;          // Max bytes 1024 * 1024 * 8 : A diagnostic file cannot exceed 8MB in size otherwise it will be deleted.
        public static readonly int SEND_SHARING_DATA_DELAY_SECONDS = 10;    // How many seconds to wait after the last change before syncing data for congregation sharing.
        public static readonly int PUBLIC_SPEAKER_SHARING_TIMEOUT_SECONDS = 30; // How many seconds to wait to for a response from the cloud for public speaker sharing.
        public const int PUBLIC_SPEAKER_SHARING_INACTIVITY_DAYS = 120;      // If a speaker or congregation share data to public speaker sharing and their app data has not changed for X days then it can be automatically hidden.
        public const int PSS_MAX_APPROVED_CIRCUITS = 8;                     // The maximum amount of circuits that a congregation's public speakers can be shared with.
        public const int PSS_MAX_KEY_BATCH = 30;                            // The maximum amount of keys allowed per batch e.g. JU-PW, DQ-PW with this limit of 30 would only allow 15 per batch.
        public const int PSS_MAX_SPEAKER_DATA_LENGTH = 700000;              // The maximum amount of characters the speaker data can be. 700,000 chars = 1.4mb
        public const int PSS_MAX_REQUEST_DATA_LENGTH = 200000;              // The maximum amount of characters the speaker request data can be. 200,000 chars = 200kb
        public const int PSS_REQUEST_EXPIRY_DAYS = 30;                      // Speaker Requests will expire after X days are passed the date of the request.
        public static readonly int AUTOMATICALLY_REFRESH_RECEIVE_APP_DATA_MINUTES = 30;   // In the Speaker Requests screen you can click a button to refresh app data for receiving the speaker time. This button will become available again after X minutes.
        public static readonly int MONTHS_TO_SEND_CLM_SCHEDULE = 4;         // The amount of months in the future from current date to send the congregation meeting schedule to the cloud.
        public static readonly int MONTHS_TO_SEND_WEEKEND_SCHEDULE = 4;     // The amount of months in the future from current date to send the weekend meeting schedule to the cloud.
        public static readonly int MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE = 4;// The amount of months in the future from current date to send the weekend meeting schedule to the cloud.
        public static readonly int BACKUPS_TO_KEEP = 70;                    // How many automatic backups to keep stored on the computer.
        public static readonly int LOCAL_DOWNLOAD_LOG_MAX_SIZE = 300000;    // 300bytes for average item. 300,000 bytes is about 1,000 items (rows).
        public static readonly int LOCAL_SHARING_LOG_MAX_DAYS = 60;         // Delete local congregation download and upload share logs after x days
        public static readonly int LOCAL_PUBLIC_SPEAKER_SHARING_LOG_MAX_DAYS = 30;  // Delete local public speaker share logs after x days

        public const int MAX_PUBLIC_WITNESSING_PERSONS_PER_SHIFT = 8;       // The maximum amount of persons that have the Public Witness Lead and Public Witnessing role at the same time on the shift. E.g. value = 2 would allow 2 Lead and 2 Assistants at the same time. This is only for rendering the publish template. The schedule itself can break the rule without issues.

        public static readonly int MAX_SHARED_DATA_CHARS_PER_DOCUMENT = 950000; // The amount of characters / bytes (should be similar). Firestore max document size is 1,048,487 bytes, likely just over 1 million chars. Range 0 to 4 chars per byte. NOT mb, it is bytes.
        public static readonly int MAX_DETAILED_SHARING_LOG_ITEMS = 500;    // Detailed download/upload log items greater than this amount will not be uploaded.
        public static readonly int MAX_DETAILED_SHARING_LOG_PUBLISHER_REPORT_PEOPLE = 15; // The Publisher reports shared within a download/upload log will be split into chunks of this amount of people and shown on the detailed log.
        public static readonly int MAX_PUBLIC_SPEAKER_SHARING_JOIN_CIRCUITS = 8; // How many circuits the public speakers can join.

        public static readonly int MAX_PERSONS_INDIVIDUAL_CONGREGATION_SILVER = 250;   // The maximum amounts of Persons that can be added to the Parts or Enabled tab for an Individual and a Congregation (Silver)
        public static readonly int MAX_PERSONS_CONGREGATION_GOLD = 350;                 // The maximum amounts of Persons that can be added to the Parts or Enabled tab for a Congregation (Gold)
        public static readonly int MAX_TERRITORIES_CONGREGATION_SILVER = 500;          // The maximum amounts of Territories that can be added to the Territories tab for an Individual and a Congregation (Silver)
        public static readonly int MAX_TERRITORIES_CONGREGATION_GOLD = 1000;            // The maximum amounts of Territories that can be added to the Territories tab for a Congregation (Gold)
        public static readonly int MAX_ADDRESSES_PER_TERRITORY = 350;                  // The maximum amount of Addresses allowed to be added to a single Territory.
        public static readonly int MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY = 600;   // The maximum amount of combined Addresses and Apartments allowed to be added to a single Territory.
        public static readonly int MAX_TERRITORIES_ASSIGNED_PERSON = 10;               // The maximum amount of territories that can be assigned to a single person at one time.
        public static readonly int MAX_TERRITORIES_ASSIGNED_GROUP = 15;                // The maximum amount of territories that can be assigned to a group at one time.
        public static readonly int MAX_TERRITORIES_SELF_ASSIGN = 20;                   // The maximum amount of territories that can be active at one time by the whole congregation under Self Assign.
        public static readonly int MAX_TERRITORY_DATA_SIZE_WARNING = 5000;             // The minumum amount of territories required to determine whether file size is too large. This is capped to 5000 territories.
        public static readonly int MAX_MAP_IMAGE_SIZE = 512000;                        // Maximum bytes each map image is allowed to be (prior to 4/3 = 33% base64 inflation).

        public static readonly int MAX_NOTIFICATIONS_PER_DEVICE = 3; // The maximum amount of notifications that can be received per device within a one minute period. 

        public const string DOLLAR_SIGN = "$";
        public const string BR = "<br>";
        public const string WHITESPACECHAR = " ";
        public const string MINUSCHAR = "-";
        public const string UNDERSCORECHAR = "_";
        public const string CLOSEPARENTHESESCHAR = ")";
        public const char L_CHR_SEM = ';';
        public const string L_STR_SP = " ";
        public const string WINDOWS_LINE_SEGMENT = "\r\n";
        public const string STANDARD_LINE_SEGMENT = "\n";
        public const string CONST_DOT = ".";
        public const string CONST_DOT_PDF = ".pdf";
        public const string CONST_DOT_JSON = ".json";
        public const string CONST_DOT_CSV = ".csv";
        public const string CONST_DOT_NWSBACKUP = ".NWSchedulerBackup";          // The program's backup file (the restore picker opens *.NWSchedulerBackup).
        public const string CONST_DOT_NWSCHEDULER = ".nwscheduler";
        public const string CONST_DOT_NWSCONGREGATION = ".nwscongregation";
        public const string CELL_DATEFORMAT_YYYYMMDD = "yyyy-MM-dd";              // Date cells of exported files.
        public const string KHS_ON_DESK_NAME = "KHS";                             // The desktop program whose files the KHS importers read.
        public const int TERRITORY_HELPER_IMPORT_DEFAULT_PORT = 8080;             // Local port of the territory service import client.
        public const string TERRITORY_HELPER_AVAILABLE_DATE_TAG = "Available";    // Tag of the last synced date in a territory's history description.
        public const string TERRITORY_HELPER_IMPORT_BUILDINGS = "buildings";      // Import "preference" parameter: buildings.
        public const string TERRITORY_HELPER_IMPORT_SINGLE_BUILDINGS = "single";  // Import "format" parameter: single buildings.
        public const string CSV_FILE_EXTENSION = ".csv";
        public const string BACKUP_FILE_EXTENSION = ".zip";
        public const string EMAIL_TECH = "support@vendor-website.example";
        public const string AUTHORIZATION = "Authorization";
        public const string BEARER = "Bearer ";
        public const string CUSTOM_HEADER_CONTENT_TYPE = "Content-Type";
        public const string CUSTOM_HEADER_CONTENT_TYPE_JSONENCODED = "application/json";
        public const string ORIGIN = "Origin";
        public static readonly string ORIGIN_URL = "https://appvendor.example";

        public static readonly string TOKEN_DELIMITER = "&";                    // A token of data consists of this symbol at the end, then the IV, then more delimiters at the start e.g. data&IV
        public static readonly string CONGREGATION_ADMINISTRATION_LOG_DELIMITER = "~";  // New line delimiter in the congregation administration log to separate admin log messages.

        public static readonly string TOKEN_IV = "<TOKEN_IV_BASE64>"; // 128-bit Base64 encoded initialization vector (representing 16 bytes)
        public static readonly string UNABLE_TO_DECRYPT = "█ Unable to Decrypt █";  // Row value for when a decrypt error is encountered.

        public const int CONGREGATION_SHARING_PASSWORD_CHANGE_YEARS = 3; // Forces users to change their congregation sharing password every X years. DON'T INCREASE the years supported because there are encryption implications that would render the current user's data useless after an update.

        public static readonly int DATA_EXPIRY_DAYS_SHARED_CONGREGATION = PUBLIC_SPEAKER_SHARING_INACTIVITY_DAYS; // Shared congregation data will expire after X days.
        public static readonly int DATA_EXPIRY_DAYS_SHARED_PERSON = PUBLIC_SPEAKER_SHARING_INACTIVITY_DAYS;       // Shared person data will expire after X days.
        public static readonly int DATA_EXPIRY_DAYS_SHARING_LOGS = 60;         // The download upload logs will expire after X (60) days.
        public static readonly int DATA_EXPIRY_DAYS_APP_PERSONS = 365;         // The app persons will expire (deleted) after X (365) days.
        public static readonly int DATA_EXPIRY_DAYS_APP_PERSON_DEVICE = 61;    // Persons will be removed from device lists within the app after X (61) days of inactivity.
        public static readonly int DATA_EXPIRY_DAYS_APP_TERRITORY_ADDRESS = 270;  // App Territories and Addresses will expire (deleted) after X (270) days of inactivity.
        public static readonly int DATA_EXPIRY_DAYS_APP_LOGS = 60;             // App Logs will expire (deleted) after X (60) days. E.g. Field Service Records, and Territory Assignments.
        public static readonly int DATA_EXPIRY_DAYS_DELETED_DATA = PUBLIC_SPEAKER_SHARING_INACTIVITY_DAYS;    // Deleted data (marked to delete data) will expire (delete marked data) after X (120) days.
        public static readonly int DATA_EXPIRY_DAYS_CONGREGATION_ANNOUNCEMENT = 30;  // Congregation announcements will expire after X (30) days.
        public static readonly int DATA_EXPIRY_DAYS_CONGREGATION_EVENT = 30;         // Congregation events will expire after X (30) days.
        public static readonly int DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_SHARING_CONGREGATION = 180;   // Public Speaker Sharing congregation data will expire after X (180) days of inactivity.
        public static readonly int DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST = 30;            // Shared speaker requests for Public Speaker Sharing will expire after X (30) days of inactivity.
        public static readonly int DATA_EXPIRY_DAYS_MEETING_ATTENDANCE_RECORDS = 1095;      // Attendance records will expire once date is past 3 years (i.e. 3 * 365 days)
        public static readonly int DATA_EXPIRY_DAYS_LITERATURE_REQUEST_DELIVERED_CANCELLED = 90;    // Literature Requests with a status of Delivered or Cancelled will expire after 90 days.
        public static readonly int DATA_EXPIRY_DAYS_AWAY_PERIOD = 7;                     // Away Periods will expire after X (7) days of date period end.
        public static readonly int DATA_EXPIRY_DAYS_CLM_SCHEDULE = 270;                  // Congregation Meeting Schedule will expire after X (270) days of inactivity.
        public static readonly int DATA_EXPIRY_DAYS_LOCAL_NEED_SCHEDULED = 540;          // Local Need Assignments will expire after X (540) days of inactivity.
        public static readonly int DATA_EXPIRY_DAYS_WEEKEND_SCHEDULE = 365;              // Weekend Schedule will expire after X (365) days of inactivity.
        public static readonly int DATA_EXPIRY_DAYS_ASSIGNMENT_LOCAL_PUBLIC_TALK = 1440; // Local Public Talk Assignments (Public Talk Coordinator) will expire after 1,440 days (i.e. 4 * 365 = 4 years). Six months of data covers the PT history report article, but some publishers rely on the data for assignment fairness and give talks more than 4X/year.
        public static readonly int DATA_EXPIRY_DAYS_ASSIGNMENT_AWAY_PUBLIC_TALK = 720;   // Away Public Talk Assignments (Public Talk Coordinator) will expire after X (720 i.e. 2 * 365 = 2 years) days to cover spouse and assistants pairings for history. Due to Day range offset, data removal will occur between 729 to 731 days.
        public static readonly int DATA_EXPIRY_DAYS_ASSIGNMENT_OTHER = 180;              // All assignments except for Local Public talks' will expire after X (180) days.
        public static readonly int DATA_EXPIRY_DAYS_DUTY = PUBLIC_SPEAKER_SHARING_INACTIVITY_DAYS;          // Duties (All of Custom Schedules) will expire after X (120) days.
        public static readonly int DATA_EXPIRY_DAYS_FIELD_SERVICE_MEETING = PUBLIC_SPEAKER_SHARING_INACTIVITY_DAYS; // Meeting records will expire after X (120) days.
        public static readonly int DATA_EXPIRY_DAYS_PUBLIC_WITNESSING_RESERVATION = PUBLIC_SPEAKER_SHARING_INACTIVITY_DAYS; // Any public witnessing reservation in the past will expire after X (120) days.
        public static readonly int DATA_EXPIRY_DAYS_CO_VISIT_ACTIVITY = 30;             // Any circuit overseer visit activity that is in the past will expire after X (30) days.
        public static readonly int DATA_EXPIRY_DAYS_TASK_USER = 30;                     // Any user created tasks that have an end date in the past will expire after X (30) days.

        // Sharing of Personal Notes, and Publisher Reports Records will require start and end dates to keep history 
        // local only.
        // Publisher reports start and end date for Shepherding Calls must always keep a start date with 2.5 years 
        // between start and end dates. E.g. an end date of 31/08/2022 should have a start date of 01/09/2019.
        // A start date of 1st September, and end date of 1st August enables 11 months of Shepherding Call 
        // data for points discussed in the SC report article.
        // Both dates will be automatically adjusted everytime the app loads.
        // Sharing should always have an end date with 1.5 years between it and today's date to account for the 
        // number of months needed for automatic sending of data to Cloud. E.g. Today's date will become 
        // "01/09/2022 - 01/07/2023". 
        public static DateTime PUBLISHER_RECORD_KEEP_START_DATE = new(DateTime.Today.Year - 2, 9, 1);
        public static DateTime PUBLISHER_RECORD_KEEP_END_DATE = new(DateTime.Today.Year + 1, 8, 1);


        // Cloud function defaults for congregation sharing
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_VERIFY_CLIENT = "verifyCongregationSharingClientByNWSDesktopClient";
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_RESEND_VERIFICATION_CODE = "resendCongregationSharingVerificationCode";
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_EMAIL_ALL_ELDERS = "emailAllCongregationElders";
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_REMOVE_ALL_SHARED_DATA = "removeAllCongregationSharedData";

        // Latest Cloud function defaults for congregation sharing
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_VERIFY_CLIENT2 = "verifyCongregationSharingClientByNWSDesktopClient2";
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_EMAIL_ALL_ELDERS1 = "emailAllCongregationElders2";
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_REMOVE_ALL_SHARED_DATA1 = "removeAllCongregationSharedData2";
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_ADD_ADMINISTRATION_LOG1 = "addCongregationAdministrationLog2";
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_DOWNLOAD_ADMINISTRATION_LOGS1 = "downloadCongregationAdministrationLogs2";
        public static readonly string CONGREGATION_SHARING_CLOUD_FUNCTION_DOWNLOAD_SHARED_PERSONS1 = "downloadCongregationSharedPersons1";

        // Cloud function defaults for congregation sharing setup
        public const string SHARING_SETUP_FUNCTION = "setupCongregationSharingByNWSDesktopClient2";
        public const string SHARING_PASSWORD_FUNCTION = "changeCongregationSharingPasswordByNWSDesktopClient2";
        public const string SHARING_DISABLE_FUNCTION = "disableCongregationSharingByNWSDesktopClient2";
        public const string SHARING_REGION_FUNCTION = "changeCongregationSharingRegionByNWSDesktopClient2";
        public const string SHARING_SECURITY_LOG_FUNCTION = "downloadSharingSecurityLogsByNWSDesktopClient2";

        // Licence key codes. The maker's codes are not in the sources: each placeholder holds the
        // separator its part of a key is split on ('_' for the key type, '|' for the registration
        // type), so it can never equal that part and no key unlocks the program.
        public const string LICENSE_TYPE_INDIVIDUAL_OLD = "<LICENSE_TYPE_INDIVIDUAL_OLD>";
        public const string LICENSE_TYPE_CONGREGATION_OLD = "<LICENSE_TYPE_CONGREGATION_OLD>";
        public const string LICENSE_TYPE_ARGON2ID = "<LICENSE_TYPE_ARGON2ID>";
        public const string LICENSE_STATUS_FREETRIAL = "|LICENSE_STATUS_FREETRIAL|";
        public const string LICENSE_ENCODE_INDIVIDUAL_MONTHLYFEE = "|LICENSE_ENCODE_INDIVIDUAL_MONTHLYFEE|";
        public const string LICENSE_ENCODE_INDIVIDUAL = "|LICENSE_ENCODE_INDIVIDUAL|";
        public const string LICENSE_ENCODE_CONGREGATION_MONTHLYFEE_OLD = "|LICENSE_ENCODE_CONGREGATION_MONTHLYFEE_OLD|";
        public const string LICENSE_ENCODE_CONGREGATION_YEARLYFEE_OLD = "|LICENSE_ENCODE_CONGREGATION_YEARLYFEE_OLD|";
        public const string LICENSE_ENCODE_CONGREGATION_MONTHLYFEE = "|LICENSE_ENCODE_CONGREGATION_MONTHLYFEE|";
        public const string LICENSE_ENCODE_CONGREGATION_YEARLYFEE = "|LICENSE_ENCODE_CONGREGATION_YEARLYFEE|";
        public const string LICENSE_ENCODE_CONGREGATION_GOLD_MONTHLYFEE = "|LICENSE_ENCODE_CONGREGATION_GOLD_MONTHLYFEE|";
        public const string LICENSE_ENCODE_CONGREGATION_GOLD_YEARLYFEE = "|LICENSE_ENCODE_CONGREGATION_GOLD_YEARLYFEE|";
        public const string XOR_1 = "<XOR_1>";

        // Congregation sharing: request headers, results of the cloud functions, field names and messages
        public const string API_KEY = "x-api-key";
        public const string API_KEY_VALUE = "<API_KEY>";
        public const string MARKER_USER_AGENT = "User-Agent";
        public const string MARKER_COMBO1 = "<MARKER_COMBO1>";
        public const string CONFIG_SALT = "<CONFIG_SALT>";
        public const string CONGREGATION_SHARING_SERVER_LOG_ENCRYPTED_PACKAGE_MESSAGE = "ServerLogEncryptedPackage";
        public const string CUSTOM_CLOUD_FUNCTION_MESSAGE_OK = "OK";
        public const string CUSTOM_CLOUD_FUNCTION_MESSAGE_GENERIC_ERROR = "ERROR";
        public const string CUSTOM_CLOUD_FUNCTION_MESSAGE_PERMISSION_DENIED = "PERMISSION_DENIED";
        public const string RESULT_SUCCESS = "AUTHENTICATED";
        public const string RESULT_ERROR = "ERROR";
        public const string RESULT_VERSION_INCORRECT = "VERSION_INCORRECT";
        public const string RESULT_VERSION_INCORRECT_SERVER_OUT_OF_DATE = "VERSION_TOO_OLD";
        public const string RESULT_AUTHENTICATION_INCORRECT = "AUTHENTICATION_INCORRECT";
        public const string RESULT_SECURITY_INCORRECT = "SECURITY_INCORRECT";
        public const string RESULT_PERSON_REMOTELY_DELETED = "PERSON_REMOTELY_DELETE_DATA";
        public const string RESULT_PERSONID_NOT_EXIST = "PERSON_NOT_EXIST";
        public const string RESULT_PERSONID_DEVICE_NOT_EXIST = "COMPUTER_NOT_VERIFIED";
        public const string RESULT_PERSONID_DEVICE_CODE_INCORRECT = "VERIFICATION_CODE_INCORRECT";
        public const string RESULT_CONGREGATION_KEY_INCORRECT = "PASSWORD_INCORRECT";
        public const string RESULT_CONGREGATION_REMOTELY_DELETED = "CONG_RECENTLY_DELETED";
        public const string RESULT_CONGREGATION_NOT_EXIST = "CONG_NOT_EXIST";
        public const string FIREBASE_SHARED_COLLECTION = "SC_Users";                    // The shared persons of a congregation
        public const string FIREBASE_NWSMOBILEVERSION_COLLECTION_NAME = "NWSMobileVersion";
        public const string FIREBASE_STORAGE_ROOT_FOLDER_NAME = "Congregations";
        public const string COLLECTION_FIELD_INTERNAL_CODE_ID = "InternalCodeID";
        public const string COLLECTION_FIELD_ACCESS_UNIVERSAL = "AccessUniversal";
        public const string DATA_TYPE_MAJOR_VERSION = "DataTypeMajorVersion";
        public const string CONGREGATION_SHARING_NOT_SETUP_PROPERLY = "Congregation sharing is not set up properly.";
        public const string CONGREGATION_SHARING_SERVER_LOG_WRITING_FAILURE = "Congregation sharing - server log writing failure: ";
        public const string CLOUD_FUNCTION_DECRYPTION_ERROR_PREFIX_INNER = "Cloud function decryption error: ";
        public const string SHARING_PERSON_DATA_INVALID_ID = "Shared person data has an invalid ID.";
        public const string SHARING_EXCEPTION_CANNOT_LOAD_CONGRESULT = "Cannot load the congregation result.";
        public const string SHARING_ERROR_EXCEPTION_DECRYPT_PERSON_DATA = "Could not decrypt the data of shared person ";
        public const string SHARING_ERROR_EXCEPTION_ORIGINAL_MESSAGE = ". Original message: ";
        public const string STARTUP_LOG_ENTRY_EXCEPTION_GETTING_REGION = "Exception getting region: ";

        // Cloud function defaults for NW Publisher
        public static readonly string NW_PUBLISHER_CLOUD_FUNCTION_AUTHENTICATE_CLIENT = "authenticateNWPClientByNWSClient";
        public static readonly string NW_PUBLISHER_CLOUD_FUNCTION_APP_PERSONS_STATUS = "getNWPublisherAppPersonsStatus";
        public static readonly string NW_PUBLISHER_CLOUD_FUNCTION_SEND_NOTIFICATION = "sendNWPublisherPersonNotification";
        public static readonly string NW_PUBLISHER_CLOUD_FUNCTION_DELETE_USERS = "deleteNWPublisherUsers";
        public static readonly string NW_PUBLISHER_CLOUD_FUNCTION_DELETE_CONGREGATION = "deleteNWPublisherUsersAndCongregation";
        public const string FIREBASE_CLOUD_FUNCTION_RESULT_SUCCESS = "success";

        // Firestore cloud collections, documents and subcollections
        public static readonly string CONGREGATION_SHARING_CONGREGATION = "congregation";
        public static readonly string CONGREGATION_SHARING_CONGREGATION_APP = "congregation_app";
        public static readonly string CONGREGATION_SHARING_CONGREGATION_SCHEDULE = "congregation_schedule";
        public static readonly string CONGREGATION_SHARING_CONGREGATION_TERRITORY = "congregation_territory";
        public static readonly string CONGREGATION_SHARING_CONGREGATION_ANNOUNCEMENTS = "congregation_announcements";
        public static readonly string CONGREGATION_SHARING_CONGREGATION_DOCUMENTS = "congregation_documents";
        public static readonly string CONGREGATION_SHARING_CONGREGATION_EVENTS = "congregation_events";
        public static readonly string CONGREGATION_SHARING_CONGREGATION_FIELD_SERVICE_REPORT = "congregation_field_service_report";

        public static readonly string CONGREGATION_SHARING_FIELD_SERVICE_GROUPS = "field_service_groups";
        public static readonly string CONGREGATION_SHARING_OTHER_GROUPS = "other_groups";
        public static readonly string CONGREGATION_SHARING_FAMILIES = "families";
        public static readonly string CONGREGATION_SHARING_CIRCUITS = "circuits";
        public static readonly string CONGREGATION_SHARING_NEIGHBOR_CONGREGATIONS = "neighbor_congregations";
        public static readonly string CONGREGATION_SHARING_PUBLIC_SPEAKERS = "public_speakers";
        public static readonly string CONGREGATION_SHARING_PUBLIC_SPEAKER_REQUESTS = "public_speaker_requests";
        public static readonly string CONGREGATION_SHARING_MEETING_ATTENDANCE_RECORDS = "meeting_attendance_records";
        public static readonly string CONGREGATION_SHARING_LITERATURE_ITEMS = "literature_items";

        public static readonly string CONGREGATION_SHARING_LITERATURE_REQUESTS = "literature_requests";
        public static readonly string CONGREGATION_SHARING_PERSONS = "persons";
        public static readonly string CONGREGATION_SHARING_CLASSIFICATION_PERSONS_BASIC_INFO = "_basic_info";
        public static readonly string CONGREGATION_SHARING_CLASSIFICATION_PERSONS_CONTACT_INFO = "_contact_info";
        public static readonly string CONGREGATION_SHARING_UNAVAILABLE_PERIODS = "unavailable_periods";
        public static readonly string CONGREGATION_SHARING_EMERGENCY_CONTACTS = "emergency_contacts";
        public static readonly string CONGREGATION_SHARING_PUBLISHER_REPORTS = "publisher_reports";
        public static readonly string CONGREGATION_SHARING_CLM_SCHEDULES = "clm_schedules";
        public static readonly string CONGREGATION_SHARING_CLM_ASSIGNMENTS = "clm_assignments";
        public static readonly string CONGREGATION_SHARING_LOCAl_NEEDS = "local_needs";
        public static readonly string CONGREGATION_SHARING_WEEKEND_MEETING_SCHEDULES = "weekend_meeting_schedules";
        public static readonly string CONGREGATION_SHARING_ASSIGNMENTS_PUBLIC_TALK = "assignments_public_talk";
        public static readonly string CONGREGATION_SHARING_ASSIGNMENTS_WEEKEND = "assignments_weekend";
        public static readonly string CONGREGATION_SHARING_ASSIGNMENTS_FIELD_SERVICE = "assignments_field_service";
        public static readonly string CONGREGATION_SHARING_DUTIES = "duties";
        public static readonly string CONGREGATION_SHARING_FIELD_SERVICE_LOCATIONS = "field_service_locations";
        public static readonly string CONGREGATION_SHARING_FIELD_SERVICE_MEETINGS = "field_service_meetings";
        public static readonly string CONGREGATION_SHARING_FIELD_SERVICE_TEMPLATES = "field_service_templates";
        public static readonly string CONGREGATION_SHARING_PUBLIC_WITNESSING_LOCATIONS = "public_witnessing_locations";
        public static readonly string CONGREGATION_SHARING_PUBLIC_WITNESSING_TEMPLATES = "public_witnessing_templates";
        public static readonly string CONGREGATION_SHARING_PUBLIC_WITNESSING_RESERVATIONS = "public_witnessing_reservations";
        public static readonly string CONGREGATION_SHARING_MAINTENANCE_TASKS = "maintenance_tasks";
        public static readonly string CONGREGATION_SHARING_MAINTENANCE_CATEGORIES = "maintenance_task_categories";
        public static readonly string CONGREGATION_SHARING_CO_VISIT_ACTIVITIES = "co_visit_activities";
        public static readonly string CONGREGATION_SHARING_SCHEDULES = "schedules";
        public static readonly string CONGREGATION_SHARING_ROLES = "roles";

        public static readonly string CONGREGATION_SHARING_TERRITORIES = "territories";
        public static readonly string CONGREGATION_SHARING_TERRITORY_ADDRESSES = "territory_addresses";
        public static readonly string CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS = "territory_address_apartments";

        public static readonly string CONGREGATION_SHARING_TERRITORIES1 = "territories";

        public static readonly string CONGREGATION_SHARING_TERRITORIES2 = "Territories";

        public static readonly string CONGREGATION_SHARING_TERRITORIES3 = "congregationTerritories";

        public static readonly string CONGREGATION_SHARING_TERRITORY_ADDRESSES1 = "territory_addresses";

        public static readonly string CONGREGATION_SHARING_TERRITORY_ADDRESSES2 = "TerritoryAddresses";

        public static readonly string CONGREGATION_SHARING_TERRITORY_ADDRESSES3 = "congregationTerritoryAddresses";

        public static readonly string CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS1 = "territory_address_apartments";

        public static readonly string CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS2 = "TerritoryAddressApartments";

        public static readonly string CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS3 = "congregationTerritoryAddressApartments";

        public static readonly string CONGREGATION_SHARING_TERRITORY_ASSIGNMENTS = "territory_assignments";
        public static readonly string CONGREGATION_SHARING_TERRITORY_CAMPAIGNS = "territory_campaigns";
        public static readonly string CONGREGATION_SHARING_TERRITORY_CATEGORIES = "territory_categories";
        public static readonly string CONGREGATION_SHARING_TERRITORY_AREAS = "territory_areas";
        public static readonly string CONGREGATION_SHARING_TERRITORY_LABELS = "territory_labels";
        public static readonly string CONGREGATION_SHARING_TASKS_USER = "tasks_user";
        public static readonly string CONGREGATION_SHARING_EMAIL_TEMPLATE = "email_template";

        // Cloud storage defaults for congregation sharing online files
        public static readonly string ONLINE_ANNOUNCEMENTS_FOLDER = "congregation/";
        public static readonly string ONLINE_DOCUMENTS_FOLDER = "documents/";
        public static readonly string ONLINE_MAPS_FOLDER = "congregation_map/";

        // Older version 7.0.0 Beta 4 and older is not in use.
        public static readonly string ONLINE_ANNOUNCEMENTS_FOLDER_OLD = "congregationAssetsJson/";
        public static readonly string ONLINE_DOCUMENTS_FOLDER_OLD = "documents/";
        public static readonly string ONLINE_MAPS_FOLDER_OLD = "Maps/";

        // File paths
        public static readonly string APPLICATION_NAME = "NW Scheduler";
        public const string LOREM_IPSUM = "Lorem ipsum";
        public static readonly string NW_SCHEDULER_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler";
        public static readonly string PROGRAM_DATA_FOLDER = AppDomain.CurrentDomain.BaseDirectory + @"ProgramData\";
        public static readonly string CONFIG_FILE = AppDomain.CurrentDomain.BaseDirectory + @"NWSConfigOnline.json";

        public static readonly string REFUND_POLICY_FILENAME = AppDomain.CurrentDomain.BaseDirectory + @"refund_policy.txt";
        public static readonly string LICENSE_AGREEMENT_FILENAME = AppDomain.CurrentDomain.BaseDirectory + @"license_agreement.txt";
        public static readonly string PRIVACY_POLICY_FILENAME = AppDomain.CurrentDomain.BaseDirectory + @"privacy_policy.txt";

        public static readonly string FONT_AWESOME_FILE = AppDomain.CurrentDomain.BaseDirectory + @"fa-regular-400.ttf";
        public static readonly string SEVEN_ZIP = AppDomain.CurrentDomain.BaseDirectory + @"7zxp.exe";
        public static readonly string TEMPLATES_FOLDER = AppDomain.CurrentDomain.BaseDirectory + @"Templates";
        public static readonly string MEETING_DATA_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\MeetingData";
        public static readonly string MIDWEEK_MEETING_DATA_STRUCTURES_FILE = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\MeetingData\s-26_x.json"; // this file contains all advanced data structures + entries for midweek meeting and is downloaded regularly from jw.org
        public static readonly string MY_DATA_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\MyData";                             // this is the main folder containing the sqlite3 .data files
        public static readonly string MY_TEMPLATES_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\MyTemplates";
        public static readonly string IB_ATTACHMENTS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\MyAttachments";
        public static readonly string UPDATES_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"NW Scheduler", @"Updates") + Path.DirectorySeparatorChar; // ends with the separator: files in it are named UPDATES_FOLDER + file name
        public static readonly string MINOR_UPDATES_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Updates\Minor";
        public static readonly string AUTOMATIC_BACKUP_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Automatic Backup";
        public static readonly string TEMP_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"NW Scheduler", @"Temp") + Path.DirectorySeparatorChar; // ends with the separator: files in it are named TEMP_FOLDER + file name
        public static readonly string DIAGNOSTIC_LOGS_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"NW Scheduler", @"Logs", @"DeletedDiagnostic\");
        public const string INCOMPLETE_FILE_REMOVED = "{0} incomplete line(s) of an unfinished frame removed";
        public static string DIAGNOSTIC_GAP(string detail, DateTime time = default) => "Gap in the diagnostic log: " + detail + (time == default ? string.Empty : " (" + time.ToString("u") + ")");
        public static readonly string LOGS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs";
        public static readonly string ERROR_LOGS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\ErrorLogs";
        public static readonly string DATA_ADD_UPDATE_DELETE_LOGS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\DataLogs";
        public static readonly string DATA_EXPIRED_LOGS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\DataExpired";
        public static readonly string DATA_MAINTENANCE_LOGS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\DataMaintenance";
        public static readonly string OLD_SHARING_LOGS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\SharingLogs";
        public static readonly string PUBLIC_SPEAKER_SHARING_LOGS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\PublicSpeakerSharingLogs";
        public static readonly string EMAIL_LOGS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\EmailLogs";
        public static readonly string ATTACHMENTS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Attachments";
        public static readonly string MAPS_FOLDER = MY_DATA_FOLDER + "\\Maps";
        public static readonly string MAP_CACHE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\NW Scheduler\\Maps\\ThinkGeo";
        public static readonly string MAP_CACHE_THINKGEO_LIGHT = "ThinkGeo Light";
        public static readonly string MAP_CACHE_THINKGEO_DARK = "ThinkGeo Dark";
        public static readonly string MAP_CACHE_THINKGEO_HYBRID = "ThinkGeo Hybrid";
        public static readonly string MAP_CACHE_OSM = "OSM";
        public static readonly string MAP_CACHE_MAPBOX_LIGHT = "Mapbox Light";
        public static readonly string MAP_CACHE_MAPBOX_SATELLITE = "Mapbox Satellite";
        public static readonly string MAP_CACHE_MAPBOX_VECTOR = "Mapbox Vector";
        public static readonly string MAP_CACHE_TOMTOM_VECTOR = "TomTom Vector";
        public static readonly string MAP_OVERLAY_MAPBOX_VECTOR = "Mapbox Overlay";
        public static readonly string MAPBOX_VECTOR_STYLE_URI = "mapbox://styles/mapbox/streets-v12";
        public static readonly string TOMTOM_VECTOR_STYLE_URI = "https://api.tomtom.com/map/1/style/22.2.9-2/base_main.json?key=<TOMTOM_API_KEY>&style=main";
        public static readonly string MAP_CACHE_GOOGLE = "Google Satellite";
        public static readonly string CLM_EXPLORER_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\jw.org\";

        // File names
        public static readonly string TSWIN_DATA_FOLDER = "";
        public static readonly string PROGRAM_UI_FILENAME = "program_ui.json";                                  // Responsibilities, Task Modes, Ranks of Persons, Duties, Languages
        public static readonly string LITERATURE_ITEMS_PRELOADED_FILENAME = "literatureItemsPreloaded.json";    // Preloaded literature items that don't require constant online update
        public static readonly string OUTLINES_FILENAME = "outlines.json";                                      // Outline numbers, titles only and keywords
        public static readonly string SONGS_FILENAME = "songs.json";                                            // Song numbers, titles, languages and audio filenames as well as the corresponding program name
        public static readonly string TIPS_FILENAME = "tips.json";                                              // Singleton tips
        public static readonly string LANGUAGES_FILENAME = "languages.json";                                    // Language names (lowercase) and their JW equivalent
        public static readonly string COUNTRIES_ALL_FILENAME = "countries.json";                                // List of all countries of JW website congregations
        public static readonly string COUNTRIES_PSS_FILENAME = "countries_pss.json";                            // List of all countries of JW website congregations supporting Public Speaker Sharing
        public static readonly string REGIONS_FILENAME = "regions.json";                                        // List of all regions and their timezone used by PSS
        public static readonly string VERSION_OVERVIEW_FILENAME = "version_overview.rtf";                       // The program version overview and highlights
        public static readonly string VERSION_RELEASE_NOTES_FILENAME = "version_release_notes.rtf";            // The program version release history

        // When an update comes requiring updating data, copy the relevant files over to the new folder. This
        // can then be deleted once it is no longer being used.
        public static readonly string MY_DATA_VERSION_75 = "NW Scheduler 7.5";
        public static readonly string MY_DATA_FILE_EXTENSION = ".nwsdata";                                       // The extension of the My Data file

        public static readonly string CONGREGATION_FILENAME = "congregation";
        public static readonly string CONGREGATION_APP_FILENAME = "congregation_app";
        public static readonly string CONGREGATION_SCHEDULE_FILENAME = "congregation_schedule";
        public static readonly string CONGREGATION_TERRITORY_FILENAME = "congregation_territory";
        public static readonly string CONGREGATION_ANNOUNCEMENTS_FILENAME = "congregation_announcements";
        public static readonly string CONGREGATION_DOCUMENTS_FILENAME = "congregation_documents";
        public static readonly string CONGREGATION_EVENTS_FILENAME = "congregation_events";
        public static readonly string CONGREGATION_FIELD_SERVICE_REPORTS_FILENAME = "congregation_field_service_reports";

        public static readonly string FIELD_SERVICE_GROUPS_FILENAME = "field_service_groups";
        public static readonly string OTHER_GROUPS_FILENAME = "other_groups";
        public static readonly string FAMILIES_FILENAME = "families";
        public static readonly string CIRCUITS_FILENAME = "circuits";
        public static readonly string PUBLIC_SPEAKER_CONGREGATIONS_FILENAME = "public_speaker_congregations";
        public static readonly string PUBLIC_SPEAKERS_FILENAME = "public_speakers";
        public static readonly string PUBLIC_SPEAKER_REQUESTS_FILENAME = "public_speaker_requests";
        public static readonly string PUBLIC_SPEAKER_REQUESTS_FILENAME1 = "public_speaker_requests1";
        public static readonly string MEETING_ATTENDANCE_RECORDS_FILENAME = "meeting_attendance_records";
        public static readonly string LITERATURE_ITEMS_FILENAME = "literature_items";
        public static readonly string LITERATURE_REQUESTS_FILENAME = "literature_requests";

        public static readonly string PERSONS_FILENAME = "persons";
        public static readonly string UNAVAILABLE_PERIODS_FILENAME = "unavailable_periods";
        public static readonly string EMERGENCY_CONTACTS_FILENAME = "emergency_contacts";
        public static readonly string PUBLISHER_REPORTS_FILENAME = "publisher_reports";
        public static readonly string CLM_SCHEDULES_FILENAME = "clm_schedules";
        public static readonly string CLM_ASSIGNMENTS_FILENAME = "clm_assignments";
        public static readonly string LOCAL_NEEDS_FILENAME = "local_needs";
        public static readonly string WEEKEND_MEETING_SCHEDULES_FILENAME = "weekend_meeting_schedules";
        public static readonly string ASSIGNMENTS_FILENAME = "assignments";
        public static readonly string DUTIES_FILENAME = "duties";
        public static readonly string FIELD_SERVICE_LOCATIONS_FILENAME = "field_service_locations";
        public static readonly string FIELD_SERVICE_MEETINGS_FILENAME = "field_service_meetings";
        public static readonly string FIELD_SERVICE_TEMPLATES_FILENAME = "field_service_templates";
        public static readonly string PUBLIC_WITNESSING_LOCATIONS_FILENAME = "public_witnessing_locations";
        public static readonly string PUBLIC_WITNESSING_RESERVATIONS_FILENAME = "public_witnessing_reservations";
        public static readonly string PUBLIC_WITNESSING_TEMPLATES_FILENAME = "public_witnessing_templates";
        public static readonly string MAINTENANCE_TASKS_FILENAME = "maintenance_tasks";
        public static readonly string MAINTENANCE_TASK_CATEGORIES_FILENAME = "maintenance_task_categories";
        public static readonly string CO_VISIT_ACTIVITIES_FILENAME = "co_visit_activities";
        public static readonly string CUSTOM_SCHEDULES_FILENAME = "custom_schedules";
        public static readonly string ROLES_FILENAME = "roles";
        public static readonly string TERRITORIES_FILENAME = "territories";
        public static readonly string TERRITORY_ADDRESSES_FILENAME = "territory_addresses";
        public static readonly string TERRITORY_ADDRESS_APARTMENTS_FILENAME = "territory_address_apartments";
        public static readonly string TERRITORY_ASSIGNMENTS_FILENAME = "territory_assignments";
        public static readonly string TERRITORY_CAMPAIGNS_FILENAME = "territory_campaigns";
        public static readonly string TERRITORY_LABELS_FILENAME = "territory_labels";
        public static readonly string TERRITORY_AREAS_FILENAME = "territory_areas";
        public static readonly string TERRITORY_CATEGORIES_FILENAME = "territory_categories";
        public static readonly string DEVICES_FILENAME = "devices";
        public static readonly string EMAIL_TEMPLATES_FILENAME = "email_templates";
        public static readonly string TASKS_USER_FILENAME = "tasks_user";
        public static readonly string TASKS_AUTOMATIC_FILENAME = "tasks_automatic";
        public static readonly string USER_ACCESS_FILENAME = "user_access";
        public static readonly string SHARED_PERSONS_FILENAME = "shared_persons";                               // For congregation sharing only
        public static readonly string DATA_TIMESTAMPS_FILENAME = "data_timestamps";                             // Only contains data_format_version
        public static readonly string MAPS_TO_DELETE_FILENAME = "maps_to_delete";
        public static readonly string MAPS_TO_UPLOAD_FILENAME = "maps_to_upload";
        public static readonly string MY_DATA_VERSION_SEPARATOR = "_";                                          // Between a file name and MY_DATA_VERSION_75, as FileReader builds them
        public static readonly string MY_DOT = ".";
        public static readonly string GUID_EMPTY = "RESULT_WAS_EMPTY";                                         // What EncryptionHelper's Unprotect methods return when decryption fails

        // Keys of the congregation's layer and marker overlays on the territory map.
        public static readonly string MAP_OVERLAY_KEY = "ThisCongregationLayerOverlay";
        public static readonly string MAP_OVERLAY_MARKER_KEY = "ThisCongregationMarkerOverlay";

        // Component names of diagnostic log entries.
        public static class LogEvent
        {
            public static readonly string APP_CONNECTION = "AppConnection";
            public static readonly string APP_UPDATE_USERS_REGISTRATION = "AppUpdateUsersRegistration";
            public static readonly string FIRESTORE_CLEAR = "FirestoreClear";
            public static readonly string TERRITORY_RECEIVED_MAIN_APP = "TerritoryReceivedMainApp";
        }

        // Operation names and messages for expected data that was missing.
        public static class MissingExpectedDataIssue
        {
            public static readonly string PERSON_SYNC_FAILED = "PersonSyncFailed";
            public static readonly string SERVER_UPDATE = "ServerUpdate";
            public static readonly string TERRITORIES_DATA_FAILED = "TerritoriesDataFailed";
            public static readonly string USER_REMOVE_NOT_AUTHENTICATED_FIREBASE = "UserRemoveNotAuthenticatedFirebase";
        }
        public static readonly string REGISTRATION_KEY_FILENAME = "registration_key";
        public static readonly string SETTINGS_NEW_FILENAME = "setting_new";

        public static readonly string EXPORT_PUBLIC_SPEAKER_CONGREGATIONS_FILENAME = "public_speaker_congregations";
        public static readonly string EXPORT_PUBLIC_SPEAKERS_FILENAME = "public_speakers";
        public static readonly string EXPORT_CONGREGATION_FIELD_SERVICE_REPORTS_FILENAME = "congregation_field_service_reports";
        public static readonly string EXPORT_MEETING_ATTENDANCE_FILENAME = "meeting_attendance_records";
        public static readonly string EXPORT_PERSONS_FILENAME = "persons";
        public static readonly string EXPORT_PUBLISHER_RECORDS_FILENAME = "publisher_reports";
        public static readonly string EXPORT_MAINTENANCE_CATEGORIES_FILENAME = "maintenance_task_categories";
        public static readonly string EXPORT_MAINTENANCE_TASKS_FILENAME = "maintenance_tasks";
        public static readonly string EXPORT_MAINTENANCE_TASK_ASSIGNMENTS_FILENAME = "maintenance_task_assignments";

        // Transfer resource filenames with encryption
        // TRANSFER_PERSON_FILENAME = Transfers between same data version.
        // TRANSFER_PUBLISHER_REPORTS_FILENAME = Transfers since data version 25.
        // TRANSFER_EMERGENCY_CONTACTS_FILENAME = Transfers since data version 29.
        public static readonly string TRANSFER_PERSON_FILENAME = "transfer_person.nws";
        public static readonly string TRANSFER_PUBLISHER_REPORTS_FILENAME = "transfer_publisher_report_records.nws";
        public static readonly string TRANSFER_EMERGENCY_CONTACTS_FILENAME = "transfer_emergency_contacts.nws";

        public static readonly string STARTUP_LOG_TIME_FORMAT = @"hh\:mm\:ss\.fff";

        public static readonly string OLD_LOCAL_SHARING_LOGS_FILENAME = "sharing_logs";
        public static readonly string PUBLIC_SPEAKER_SHARING_CONGREGATIONS_AND_SPEAKERS_LOGS_FILENAME = "public_speaker_sharing_congregations_speakers_logs";
        public static readonly string PUBLIC_SPEAKER_SHARING_REQUESTS_LOGS_FILENAME = "public_speaker_sharing_requests_logs";

        public static readonly string NEW_UPDATE_FILENAME_PREFIX = "NWSetup-";
        public static readonly string MINOR_UPDATE_FILENAME_PREFIX = "updates-";
        public static readonly string NEW_UPDATE_FILENAME = NEW_UPDATE_FILENAME_PREFIX + MAJOR_VERSION + "-" + MINOR_VERSION + ".exe"; // the installer UPDATE_FILE_URL serves, saved in UPDATES_FOLDER
        public static readonly string MINOR_UPDATE_INSTALL_ARGUMENTS = "-m \"NW Scheduler/UpdateConfig.xml\" -y -p";

        // Online version info keys
        public static readonly string VERSION_KEY_NWS_DESKTOP_MAJOR = "WINDOWS_NWS_VERSION";
        public static readonly string VERSION_KEY_NWS_DESKTOP_MINOR = "NWS_MINOR_VERSION";
        public static readonly string VERSION_KEY_NWS_DESKTOP_UPDATE_SHA256 = "NSW_UPDATE_SHA256";
        public static readonly string VERSION_KEY_NWS_MOBILE_MAJOR = "ANDROID_NWM_VERSION";
        public static readonly string VERSION_KEY_NWS_MOBILE_MINOR = "NWM_MINOR_VERSION";
        public static readonly string VERSION_KEY_NWP_VERSION = "NWP_VERSION";
        public static readonly string VERSION_KEY_MEETING_DATA = "MEETING_DATA";

        // URL
        // ********* DATABASE ************
        public static readonly string VERSIONS_URL = "https://files.appvendor.example/databaseV" + DATA_FORMAT_VERSION + "/";
        public static readonly string NEW_VERSION_RELEASE_NOTES_URL = "https://files.appvendor.example/databaseV" + DATA_FORMAT_VERSION + "/nws-release-notes";
        public static readonly string BETA_NEW_VERSION_OVERVIEW_URL = "https://files.appvendor.example/databaseV" + DATA_FORMAT_VERSION + "/beta-nws-release-overview";
        public static readonly string BETA_NEW_VERSION_IMPORTANT_INFORMATION_URL = "https://files.appvendor.example/databaseV" + DATA_FORMAT_VERSION + "/beta-nws-important-information";
        public static readonly string BETA_NEW_VERSION_INFORMATION_URL = "https://files.appvendor.example/databaseV" + DATA_FORMAT_VERSION + "/beta-nws-known-issues-before-going-live";
        public static readonly string MEETING_REMOTE_DATA_URL = "https://files.appvendor.example/databaseV" + DATA_FORMAT_VERSION + "/v1/";

        // ******* PROGRAM INFO ********
        public static readonly string HELP_URL = "https://appvendor.example/help/";
        public const string SEND_CRASH_REPORT_URL = "https://appvendor.example/help/send-crash-report/";
        public static readonly string DOWNLOAD_URL = "https://appvendor.example/download/";
        public static readonly string REGISTER_URL = "https://appvendor.example/new-user/";
        public static readonly string UPDATE_FILE_URL = "https://files.appvendor.example/NWSetup-" + MAJOR_VERSION + "-" + MINOR_VERSION + ".exe";
        public static readonly string BETA_UPDATE_FILE_URL = "https://files.appvendor.example/beta-nwsetup-" + MAJOR_VERSION + "-" + MINOR_VERSION + ".exe";

        internal static readonly SettingsData AppSettings = LoadAppSettings();

        // Additional servers with HTTPS support
        public static readonly string GET_LOCATION_URL = "https://appvendor.example/mobile-app-session/get-location-v2/"; // This url supports HTTPS

        private static readonly string topBarHeight = "65";

        public static string TOP_BAR_HEIGHT => topBarHeight;

        // *************************************************************************************
        // SOME COLOURS
        // Individual = Blue
        // Silver = Green
        // Gold = DarkOrange
        // *************************************************************************************

        public static Brush BRUSH_INDIVIDUAL => (System.Windows.Media.SolidColorBrush)new BrushConverter().ConvertFrom("#0000FF");
        public static Brush BRUSH_SILVER => (System.Windows.Media.SolidColorBrush)new BrushConverter().ConvertFrom("#008000");
        public static Brush BRUSH_GOLD => (System.Windows.Media.SolidColorBrush)new BrushConverter().ConvertFrom("#FF8C00");
        public static Color COLOR_INDIVIDUAL => (Color)ColorConverter.ConvertFromString("#0000FF");
        public static Color COLOR_SILVER => (Color)ColorConverter.ConvertFromString("#008000");
        public static Color COLOR_GOLD => (Color)ColorConverter.ConvertFromString("#FF8C00");


        public static readonly List<string[]> THEMES = new()
        {
            // RED | Light grey colours        // Application Hover                    // Box/Small cards Hover               // Menu background                      // Accent colour
            new string[] { "#F03CC5", "#000000", "#F0F0F0", "#0E0E0E", "#EF2C15", "#F5F5F5" },
            new string[] { "#EA3A59", "#F5F5F5", "#5E2129", "#730D1E", "#E1D9BF", "#F5F5F5" },
            new string[] { "#F15A5A", "#D5FFF5", "#E0D5FF", "#C5FFF6", "#C9BAFC", "#F5F5F5" },

            // GREEN | Light grey colours
            new string[] { "#1AB313", "#B3FFF5", "#FFF5C3", "#ECC3FF", "#F5E86E", "#F5F5F5" },
            new string[] { "#22B014", "#E0D5FF", "#FF9354", "#B59AF5", "#FF2D00", "#F5F5F5" },

            // Dark Grey | Light grey colours
            new string[] { "#292838", "#000000", "#F0F0F0", "#0E0E0E", "#E81739", "#F5F5F5" },

            // RED | White colours
            new string[] { "#F03CC5", "#000000", "#F0F0F0", "#0E0E0E", "#F03CC5", "#F5F5F5" },
            new string[] { "#EA3A59", "#F5F5F5", "#5E2129", "#730D1E", "#EA3A59", "#F5F5F5" },
            new string[] { "#F15A5A", "#D5FFF5", "#E0D5FF", "#C5FFF6", "#F15A5A", "#F5F5F5" },

            // GREEN | White colours
            new string[] { "#1AB313", "#B3FFF5", "#FFF5C3", "#ECC3FF", "#1AB313", "#F5F5F5" },
            new string[] { "#22B014", "#E0D5FF", "#FF9354", "#B59AF5", "#22B014", "#F5F5F5" },

            // Dark Grey | White colours
            new string[] { "#292838", "#000000", "#F0F0F0", "#0E0E0E", "#292838", "#F5F5F5" }
        };

        // Reads the embedded application settings resource.
        private static SettingsData LoadAppSettings()
        {
            object[] data = new object[1];
            Serializer serializer = EmbeddedResources.GetInstance();
            Stream stream = EmbeddedResources.GetResourceStream();
            serializer.Deserialize(stream, "", data);
            return (SettingsData)data[0] ?? new SettingsData();
        }
    }
}
