/*
 * Holds the program's settings as one flat object of public read-write properties, mostly strings,
 * some string or endpoint lists and one int port, so a loader can fill them by property name.
 * Nothing here validates a value, and the only derived members are read-only aliases near the end.
 * Any property the source leaves out keeps its language default: null for strings and lists, 0 for
 * SMTP_PORT. The aliases read their backing property on every access, so they stay in step when it
 * is set later, and they can only be changed through it.
 */
using NWS_Desktop.Models;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Windows.Media.TextFormatting;

namespace NWS_Desktop.DataConnection
{
    public class Config
    {
        /// <summary>
        /// WARNING: Keys are used to encrypt files in the local database and if an BRILEVIO static key is changed, data stored with the original key will no longer be accessible.
        /// </summary>
        public string DATA_KEY { get; set; }
        public string LOCAL_DATA_ENTROPY { get; set; }
        public string REGISTRATION_UNLOCK_KEY { get; set; }
        public string CLIENT_REGISTRATION_TOKEN { get; set; }
        public string SQUARE_PAYMENT_KEY { get; set; }
        public string REGISTRATION_PI_KEY { get; set; }
        public string PINPAYMENTS_CREATE_ORDER_LINK { get; set; }
        public string SUMUP_CREATE_CHECKOUT_LINK { get; set; }
        public string PUBLIC_SPEAKERS_TRANSFER_KEY { get; set; }
        public string PERSONS_TRANSFER_KEY { get; set; }
        public string EXPORT_TO_CIRCUIT_ASSISTANT_KEY { get; set; }
        public string EXPORT_TO_NW_SCHEDULER_KEY { get; set; }
        public string EXPORT_TO_KHS_KEY { get; set; }
        public string IMPORT_FROM_KHS_KEY { get; set; }

        /// <summary>
        /// Keys. These are BRILEVIO static values, so we keep them in the config file instead of in the database.
        /// </summary>
        public string SC_CODE { get; set; }
        /// <summary>
        /// ZIP_KEY is also returned by AutomaticBackupEncryptionPassword, so changing it changes
        /// that value too, on top of the static-key note above.
        /// </summary>
        public string ZIP_KEY { get; set; }
        public string SHARING_TOKEN_CODE { get; set; }
        public string SHARED_PERSON_EMAIL_CODE { get; set; }
        public string SHARED_PERSON_EMAIL_IV { get; set; }
        public string BRILEVIO_AUTH_TOKEN_KEY { get; set; }

        //Email
        public string SMTP_USERNAME { get; set; }
        public string SMTP_PASSWORD { get; set; }
        public string SMTP_HOST { get; set; }
        /// <summary>
        /// Plain int with no range check; if the source omits it the value stays 0, and SmtpPort
        /// and MailPort return that 0 as-is.
        /// </summary>
        public int SMTP_PORT { get; set; }

        //Email OAuth
        public string EMAIL_AUTH_CODE { get; set; }
        public string GOOGLE_CLIENT_ID { get; set; }
        public string GOOGLE_CLIENT_SECRET { get; set; }

        //Google Firebase: NW Scheduler Public Speaker Sharing
        public List<ServerEndpoint> SharingRegions { get; set; }
        
        /// <summary>
        /// The FIREBASE_ groups below are independent strings; nothing in this class ties a name,
        /// web API value and function names together or checks that a group is complete.
        /// </summary>
        public string FIREBASE_NW_SCHEDULER_PUBLIC_SPEAKER_SHARING_NAME { get; set; }
        public string FIREBASE_NW_SCHEDULER_PUBLIC_SPEAKER_SHARING_WEB_API { get; set; }
        public string FIREBASE_NW_SCHEDULER_PUBLIC_SPEAKER_SHARING_CONNECTION_KEY { get; set; }
        public string FIREBASE_NW_SCHEDULER_PUBLIC_SPEAKER_SHARING_KEY { get; set; }
        public string FIREBASE_NW_SCHEDULER_PUBLIC_SPEAKER_SHARING_CONNECT_FUNCTION { get; set; }
        public string FIREBASE_NW_SCHEDULER_PUBLIC_SPEAKER_SHARING_GET_MY_CIRCUITS_FUNCTION { get; set; }
        public string FIREBASE_NW_SCHEDULER_PUBLIC_SPEAKER_SHARING_APPROVE_DENY_FUNCTION { get; set; }
        public string PSS_DATA_KEY { get; set; }

        //Google Firebase: NW Scheduler License Server
        public string FIREBASE_NW_SCHEDULER_LICENSE_SERVER_NAME { get; set; }
        public string FIREBASE_NW_SCHEDULER_LICENSE_SERVER_WEB_API { get; set; }
        public string FIREBASE_NW_SCHEDULER_LICENSE_SERVER_AUTH_FUNCTION { get; set; }
        public string FIREBASE_NW_SCHEDULER_LICENSE_SERVER_GET_KEY_FUNCTION { get; set; }
        public string FIREBASE_NW_SCHEDULER_LICENSE_SERVER_CREATE_FREE_TRIAL_KEY_FUNCTION { get; set; }
        public string LICENSE_CODE { get; set; }

        public string LICENSE_AUTH_TOKEN_KEY { get; set; }
        
        //Google Firebase: NW Publisher Texting and Email Messaging Service
        public string FIREBASE_NW_PUBLISHER_MESSAGING_SERVER_NAME { get; set; }
        public string FIREBASE_NW_PUBLISHER_MESSAGING_SERVER_WEB_API { get; set; }
        public string FIREBASE_NW_PUBLISHER_MESSAGING_SERVER_FUNCTION { get; set; }
        public string FIREBASE_NW_PUBLISHER_MESSAGING_SERVER_EMAIL { get; set; }
        public string FIREBASE_NW_PUBLISHER_MESSAGING_SERVER_PW { get; set; }
        public string NWP_MESSAGING_KEY { get; set; }

        //Google Firebase: NW Scheduler Diagnostics
        public string FIREBASE_JWS_DIAGNOSTICS_NAME { get; set; }
        public string FIREBASE_JWS_DIAGNOSTICS_WEB_API { get; set; }
        public string FIREBASE_JWS_DIAGNOSTICS_AUTH_FUNCTION { get; set; }

        public string FIREBASE_JWS_CHECK_ID_FUNCTION { get; set; }

        public string DIAG_CODE { get; set; }
        public string DIAG_TOKEN_CODE { get; set; }
        public string HP_CODE { get; set; }

        //Global API Keys and Urls
        public List<string> LOCATION_IQ_API_KEYS { get; set; }
        public string OPEN_CAGE_API_KEY { get; set; }
        public string BING_MAPS_API_KEY { get; set; }
        public string GOOGLE_GEOCODING_API_KEY { get; set; }

        //Mapbox
        public string MAPBOX_API_KEY { get; set; }

        //Mapbox: Geolocation Accounts
        public List<string> MAPBOX_GEOLOCATING_API_KEYS { get; set; }

        //Alternative BRILEVIO Servers
        public List<ServerEnvironment> APP_SERVERS { get; set; }
        public string NWP_AUTH_TOKEN_KEY { get; set; }
        /// <summary>
        /// Lists such as this one are null, not empty, when the source omits them, so callers must
        /// handle null before counting or indexing.
        /// </summary>
        public List<string> FREE_CURRENCY_API_KEYS { get; set; }

        //Names the callers use for the values above
        public string SmtpServer => SMTP_HOST;
        public string SmtpUserName => SMTP_USERNAME;
        public string SmtpPassword => SMTP_PASSWORD;
        public int SmtpPort => SMTP_PORT;
        /// <summary>
        /// MailServer through MailPort repeat the four Smtp* aliases, and each pair reads the same
        /// SMTP_ property: with SMTP_PORT set to 587, both SmtpPort and MailPort return 587. There
        /// is no separate mail setting to change.
        /// </summary>
        public string MailServer => SMTP_HOST;
        public string MailUserName => SMTP_USERNAME;
        public string MailPassword => SMTP_PASSWORD;
        public int MailPort => SMTP_PORT;
        public string mapbox_api_key => MAPBOX_API_KEY;
        /// <summary>
        /// Read-only alias of ZIP_KEY; assigning a new backup password means setting ZIP_KEY
        /// itself.
        /// </summary>
        public string AutomaticBackupEncryptionPassword => ZIP_KEY;

        //Further values read from the file
        public string ACCESS_KEY { get; set; }
        public string ARGON2_SALT { get; set; }
        public string UUID_SALT { get; set; }
        public string GITHUB_COMMON_2 { get; set; }
        public string GITHUB_VERSION { get; set; }
        public string GITHUB_LOOKUP_VERSION { get; set; }
        public string GITHUB_FREE_TRIAL_VERSION { get; set; }
        public string ConnectionTestUrl { get; set; }
        public string PurchaseServiceUrl { get; set; }
        public string EmailAddress { get; set; }
        public string EncryptionKey { get; set; }
        /// <summary>
        /// A separate list from FREE_CURRENCY_API_KEYS; nothing here copies or merges one into the
        /// other, and it too is null when omitted.
        /// </summary>
        public List<string> ExchangeRateApiKeys { get; set; }
        public string ExportKey { get; set; }
        public string ExportPassword { get; set; }
        public string GeneralPassword { get; set; }
        public string WebAppKey { get; set; }
        public string ServerKey { get; set; }
        public string SharingKey { get; set; }
        public string cloudDesktopSyncKey { get; set; }
        /// <summary>
        /// Stored apart from ZIP_KEY; AutomaticBackupEncryptionPassword returns ZIP_KEY, not this
        /// value.
        /// </summary>
        public string ZIP_PASS_BACK_UP_FILES { get; set; }
        /// <summary>
        /// The year and month are held as strings, not numbers, so any parsing and range checks on
        /// them fall to callers.
        /// </summary>
        public string YearReportedForMinistry { get; set; }
        public string MonthReportedForMinistry { get; set; }
        public string geoapifyKey { get; set; }
        public string tomtom_api_key { get; set; }
        public string bjjs { get; set; }
        public string bjjw { get; set; }
        public string bjkf { get; set; }
        public string bjkg { get; set; }
        public string bjkh { get; set; }
        public string bjkj { get; set; }
        public string bjkk { get; set; }
        public string bjkl { get; set; }
        public string bjkm { get; set; }
        public string bjkq { get; set; }
    }
}
