/*
 * Holds one congregation's settings for a companion app as a bindable object that Newtonsoft.Json
 * can serialize. Most settings are a property over a private field whose setter stores a new value
 * and raises a change notification with the property's name, so WPF bindings refresh. Most
 * settings are written and read under short keys given by JsonProperty attributes, so the JSON
 * names do not depend on the property names. Field initializers supply the defaults that remain
 * when a key is missing from incoming JSON. A group of read-only JsonIgnore properties combines a
 * master publisher-information switch with elder and ministerial-servant settings into single
 * yes/no answers, and SendToApp is a local flag that is never serialized.
 */
using MicroMvvm;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.Models
{
    public partial class CongregationApp : ObservableObject, ISyncableEntity
    {
        #region Constructor
        /// <summary>
        /// Does no work of its own. Every default comes from a field initializer, and those run
        /// before this body. Newtonsoft.Json builds instances through this public parameterless
        /// constructor before filling in properties from JSON, so any key missing from the JSON
        /// keeps its initializer value.
        /// </summary>
        public CongregationApp()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Starts as an empty string rather than null, so an instance serialized before an ID is
        /// assigned writes an empty ID instead of a null.
        /// </summary>
        private string _ID = string.Empty;
        /// <summary>
        /// Unlike the settings below, the key here is the full name "ID". Renaming the C# property
        /// leaves the JSON unchanged, but changing PropertyName stops existing JSON from matching
        /// this property.
        /// </summary>
        [JsonProperty(PropertyName = "ID")]
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // String != compares text, not references, so assigning an equal string raises no
                // notification. Assigning null replaces the empty default and does raise.
                if (_ID != value)
                {
                    _ID = value;
                    // The string must match the property name exactly, because bindings match
                    // change notifications by this text. A misspelt name still compiles, but bound
                    // views then never see the change.
                    RaisePropertyChanged("ID");
                }
            }

        }
        #region Timestamp
        /// <summary>
        /// Has no initializer, so it starts at 0 until a value is assigned or read from JSON.
        /// </summary>
        private long _Timestamp;
        /// <summary>
        /// Include forces the value into the JSON even when it equals the type default 0. Without
        /// it, a serializer configured to ignore default values would drop a zero timestamp.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get
            {
                return _Timestamp;
            }
            // Unlike the other setters, this one stores the value without comparing it and raises
            // no change notification, so views bound to Timestamp are not told when it changes.
            set
            {
                _Timestamp = value;
            }
        }
        #endregion
        #region DeleteLog
        /// <summary>
        /// Serialized under the key "log". It is an auto-property with an empty-string default and
        /// raises no change notification when set.
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get; set; } = string.Empty;
        #endregion
        #region ExpiryDate
        /// <summary>
        /// Has no JsonProperty attribute, so Newtonsoft.Json uses the property name "ExpiryDate" as
        /// the key and its own default date handling. Unlike CongregationPINSetDate, no custom
        /// converter applies here.
        /// </summary>
        private DateTime? _ExpiryDate;
        public DateTime? ExpiryDate
        {
            get
            {
                return _ExpiryDate;
            }
            set
            {
                // The lifted != on DateTime? treats two nulls as equal and treats null versus any
                // date as different. Clearing an already empty date therefore raises nothing,
                // while setting the first date does raise.
                if (_ExpiryDate != value)
                {
                    _ExpiryDate = value;
                    RaisePropertyChanged("ExpiryDate");
                }
            }
        }
        #endregion
        #region App
        #region AppEnabled
        /// <summary>
        /// From here on each setting uses a one- or two-letter key, and the keys are not in
        /// declaration order (for example "ci" sits between "n" and "o"). Newtonsoft.Json throws
        /// when it builds the contract for a type whose properties share a key, so check every key
        /// in the class before adding or changing one.
        /// </summary>
        private bool _AppEnabled = false;
        [JsonProperty(PropertyName = "a")]
        public bool AppEnabled
        {
            get
            {
                return _AppEnabled;
            }
            set
            {
                if (_AppEnabled != value)
                {
                    _AppEnabled = value;
                    RaisePropertyChanged("AppEnabled");
                }
            }
        }
        #endregion
        #region CongregationPIN
        /// <summary>
        /// Empty by default. The setter keeps whatever text is assigned, and nothing in this class
        /// validates, trims or formats it.
        /// </summary>
        private string _CongregationPIN = string.Empty;
        /// <summary>
        /// Matches the initializer. Newtonsoft.Json reads this attribute only when
        /// DefaultValueHandling is Ignore or Populate. With Ignore, an empty PIN is left out of the
        /// JSON; with Populate, a missing key is filled with this value.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "b")]
        public string CongregationPIN
        {
            get
            {
                return _CongregationPIN;
            }
            set
            {
                if (_CongregationPIN != value)
                {
                    _CongregationPIN = value;
                    RaisePropertyChanged("CongregationPIN");
                }
            }
        }
        #endregion
        #region CongregationPINSetPersonName
        /// <summary>
        /// Set on its own. The PIN setter does not touch this name or CongregationPINSetDate, so
        /// code that changes the PIN has to update both of these itself if they are to stay in
        /// step.
        /// </summary>
        private string _CongregationPINSetPersonName = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "c")]
        public string CongregationPINSetPersonName
        {
            get
            {
                return _CongregationPINSetPersonName;
            }
            set
            {
                if (_CongregationPINSetPersonName != value)
                {
                    _CongregationPINSetPersonName = value;
                    RaisePropertyChanged("CongregationPINSetPersonName");
                }
            }
        }
        #endregion
        #region CongregationPINSetDate
        private DateTime? _CongregationPINSetDate;
        /// <summary>
        /// This is the only property in the class with a custom converter. How the date is written
        /// to and read from JSON is decided by NullableDateTimeConverter, not here.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? CongregationPINSetDate
        {
            get
            {
                return _CongregationPINSetDate;
            }
            set
            {
                if (_CongregationPINSetDate != value)
                {
                    _CongregationPINSetDate = value;
                    RaisePropertyChanged("CongregationPINSetDate");
                }
            }
        }
        #endregion
        #region AppCOPIN
        /// <summary>
        /// A plain int with default 0 and no range check. Any integer is accepted, and a
        /// notification is raised whenever the value differs from the stored one.
        /// </summary>
        private int _AppCOPIN = 0;
        [JsonProperty(PropertyName = "e")]
        public int AppCOPIN
        {
            get
            {
                return _AppCOPIN;
            }
            set
            {
                if (_AppCOPIN != value)
                {
                    _AppCOPIN = value;
                    RaisePropertyChanged("AppCOPIN");
                }
            }
        }
        #endregion
        #region AppAllowSubmitReport
        /// <summary>
        /// Defaults to true, unlike most flags here. A JSON object without the key "f" therefore
        /// deserializes with this setting on.
        /// </summary>
        private bool _AppAllowSubmitReport = true;
        /// <summary>
        /// Kept equal to the initializer so that DefaultValueHandling.Ignore omits true and
        /// Populate restores true. Without the attribute, Newtonsoft.Json would compare against the
        /// type default false.
        /// </summary>
        [DefaultValue(true)]
        [JsonProperty(PropertyName = "f")]
        public bool AppAllowSubmitReport
        {
            get
            {
                return _AppAllowSubmitReport;
            }
            set
            {
                if (_AppAllowSubmitReport != value)
                {
                    _AppAllowSubmitReport = value;
                    RaisePropertyChanged("AppAllowSubmitReport");
                }
            }
        }
        #endregion
        #region AppShowAllowDataProcessingMessage
        /// <summary>
        /// Has no initializer, so the bool starts false. That is the same value Newtonsoft.Json
        /// assumes as the default when no DefaultValue attribute is present, so the two agree
        /// without one.
        /// </summary>
        private bool _AppShowAllowDataProcessingMessage;
        [JsonProperty(PropertyName = "g")]
        public bool AppShowAllowDataProcessingMessage
        {
            get
            {
                return _AppShowAllowDataProcessingMessage;
            }
            set
            {
                if (_AppShowAllowDataProcessingMessage != value)
                {
                    _AppShowAllowDataProcessingMessage = value;
                    RaisePropertyChanged("AppShowAllowDataProcessingMessage");
                }
            }
        }
        #endregion
        #region AppAllowDataProcessingMessage
        /// <summary>
        /// Paired with AppShowAllowDataProcessingMessage, but stored separately. Turning that flag
        /// off neither clears nor checks this text.
        /// </summary>
        private string _AppAllowDataProcessingMessage = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "h")]
        public string AppAllowDataProcessingMessage
        {
            get
            {
                return _AppAllowDataProcessingMessage;
            }
            set
            {
                if (_AppAllowDataProcessingMessage != value)
                {
                    _AppAllowDataProcessingMessage = value;
                    RaisePropertyChanged("AppAllowDataProcessingMessage");
                }
            }
        }
        #endregion
        #region AppAllowSubmitMeetingAttendance
        /// <summary>
        /// Default false. This flag and the three attendance settings after it are independent: no
        /// setter here changes another property.
        /// </summary>
        private bool _AppAllowSubmitMeetingAttendance = false;
        [JsonProperty(PropertyName = "i")]
        public bool AppAllowSubmitMeetingAttendance
        {
            get
            {
                return _AppAllowSubmitMeetingAttendance;
            }
            set
            {
                if (_AppAllowSubmitMeetingAttendance != value)
                {
                    _AppAllowSubmitMeetingAttendance = value;
                    RaisePropertyChanged("AppAllowSubmitMeetingAttendance");
                }
            }
        }
        #endregion
        #region AppAllowSubmitMeetingAttendanceAppointedBrothers
        /// <summary>
        /// Switching AppAllowSubmitMeetingAttendance off leaves this flag as it was. Any dependency
        /// between the two has to be handled by whoever reads them.
        /// </summary>
        private bool _AppAllowSubmitMeetingAttendanceAppointedBrothers = false;
        [JsonProperty(PropertyName = "j")]
        public bool AppAllowSubmitMeetingAttendanceAppointedBrothers
        {
            get
            {
                return _AppAllowSubmitMeetingAttendanceAppointedBrothers;
            }
            set
            {
                if (_AppAllowSubmitMeetingAttendanceAppointedBrothers != value)
                {
                    _AppAllowSubmitMeetingAttendanceAppointedBrothers = value;
                    RaisePropertyChanged("AppAllowSubmitMeetingAttendanceAppointedBrothers");
                }
            }
        }
        #endregion
        #region AppAllowSubmitMeetingAttendanceDuty
        /// <summary>
        /// Default false. It is stored separately from AppAllowSubmitMeetingAttendanceDutyIndex,
        /// which keeps its value while this flag is off.
        /// </summary>
        private bool _AppAllowSubmitMeetingAttendanceDuty = false;
        [JsonProperty(PropertyName = "k")]
        public bool AppAllowSubmitMeetingAttendanceDuty
        {
            get
            {
                return _AppAllowSubmitMeetingAttendanceDuty;
            }
            set
            {
                if (_AppAllowSubmitMeetingAttendanceDuty != value)
                {
                    _AppAllowSubmitMeetingAttendanceDuty = value;
                    RaisePropertyChanged("AppAllowSubmitMeetingAttendanceDuty");
                }
            }
        }
        #endregion
        #region AppAllowSubmitMeetingAttendanceDutyIndex
        /// <summary>
        /// An int index with default 0 and no bounds check. This class does not interpret it, so
        /// out-of-range values are stored and serialized as given.
        /// </summary>
        private int _AppAllowSubmitMeetingAttendanceDutyIndex = 0;
        [JsonProperty(PropertyName = "l")]
        public int AppAllowSubmitMeetingAttendanceDutyIndex
        {
            get
            {
                return _AppAllowSubmitMeetingAttendanceDutyIndex;
            }
            set
            {
                if (_AppAllowSubmitMeetingAttendanceDutyIndex != value)
                {
                    _AppAllowSubmitMeetingAttendanceDutyIndex = value;
                    RaisePropertyChanged("AppAllowSubmitMeetingAttendanceDutyIndex");
                }
            }
        }
        #endregion
        #region AppShowCLMTimingOnSchedule
        /// <summary>
        /// Default false. It has no initializer value and no DefaultValue attribute, and both
        /// resolve to false, so serializer default handling treats false as the default.
        /// </summary>
        private bool _AppShowCLMTimingOnSchedule = false;
        [JsonProperty(PropertyName = "m")]
        public bool AppShowCLMTimingOnSchedule
        {
            get
            {
                return _AppShowCLMTimingOnSchedule;
            }
            set
            {
                if (_AppShowCLMTimingOnSchedule != value)
                {
                    _AppShowCLMTimingOnSchedule = value;
                    RaisePropertyChanged("AppShowCLMTimingOnSchedule");
                }
            }
        }
        #endregion
        #region AppAllowHospitalityRequests
        /// <summary>
        /// Default false. It is independent of AppAutomaticallyAssignHospitalityRequests and
        /// AppHospitalityRequestsNotificationEmails; neither is cleared when this flag turns off.
        /// </summary>
        private bool _AppAllowHospitalityRequests;
        [JsonProperty(PropertyName = "n")]
        public bool AppAllowHospitalityRequests
        {
            get
            {
                return _AppAllowHospitalityRequests;
            }
            set
            {
                if (_AppAllowHospitalityRequests != value)
                {
                    _AppAllowHospitalityRequests = value;
                    RaisePropertyChanged("AppAllowHospitalityRequests");
                }
            }
        }
        #endregion
        #region AppAutomaticallyAssignHospitalityRequests
        /// <summary>
        /// Its key "ci" is out of sequence with the neighbouring keys "n" and "o". Keys are fixed
        /// per property and are not derived from position, so reordering declarations changes
        /// nothing in the JSON.
        /// </summary>
        private bool _AppAutomaticallyAssignHospitalityRequests;
        [JsonProperty(PropertyName = "ci")]
        public bool AppAutomaticallyAssignHospitalityRequests
        {
            get
            {
                return _AppAutomaticallyAssignHospitalityRequests;
            }
            set
            {
                if (_AppAutomaticallyAssignHospitalityRequests != value)
                {
                    _AppAutomaticallyAssignHospitalityRequests = value;
                    RaisePropertyChanged("AppAutomaticallyAssignHospitalityRequests");
                }
            }
        }
        #endregion
        #region AppHospitalityRequestsNotificationEmails
        /// <summary>
        /// Held as a single string. This class does not split, validate or normalize the addresses
        /// it contains.
        /// </summary>
        private string _AppHospitalityRequestsNotificationEmails = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "o")]
        public string AppHospitalityRequestsNotificationEmails
        {
            get
            {
                return _AppHospitalityRequestsNotificationEmails;
            }
            set
            {
                if (_AppHospitalityRequestsNotificationEmails != value)
                {
                    _AppHospitalityRequestsNotificationEmails = value;
                    RaisePropertyChanged("AppHospitalityRequestsNotificationEmails");
                }
            }
        }
        #endregion
        #region AppShowFieldServiceSchedule
        /// <summary>
        /// Defaults to true, and DefaultValue(true) keeps Newtonsoft.Json's default handling in
        /// line with that initializer.
        /// </summary>
        private bool _AppShowFieldServiceSchedule = true;
        [DefaultValue(true)]
        [JsonProperty(PropertyName = "p")]
        public bool AppShowFieldServiceSchedule
        {
            get
            {
                return _AppShowFieldServiceSchedule;
            }
            set
            {
                if (_AppShowFieldServiceSchedule != value)
                {
                    _AppShowFieldServiceSchedule = value;
                    RaisePropertyChanged("AppShowFieldServiceSchedule");
                }
            }
        }
        #endregion
        #region AppShowPublicWitnessing
        /// <summary>
        /// Default false, with no DefaultValue attribute, so the type default false is the
        /// serializer's default as well.
        /// </summary>
        private bool _AppShowPublicWitnessing;
        [JsonProperty(PropertyName = "q")]
        public bool AppShowPublicWitnessing
        {
            get
            {
                return _AppShowPublicWitnessing;
            }
            set
            {
                if (_AppShowPublicWitnessing != value)
                {
                    _AppShowPublicWitnessing = value;
                    RaisePropertyChanged("AppShowPublicWitnessing");
                }
            }
        }
        #endregion
        #region AppAllowReservations
        /// <summary>
        /// Default false. It is stored under key "r" and does not depend on AppShowPublicWitnessing
        /// or any other setting.
        /// </summary>
        private bool _AppAllowReservations;
        [JsonProperty(PropertyName = "r")]
        public bool AppAllowReservations
        {
            get
            {
                return _AppAllowReservations;
            }
            set
            {
                if (_AppAllowReservations != value)
                {
                    _AppAllowReservations = value;
                    RaisePropertyChanged("AppAllowReservations");
                }
            }
        }
        #endregion
        #region SendFieldServiceAssignments
        /// <summary>
        /// Has no App prefix but serializes like the others under key "s", defaulting to true, with
        /// a matching DefaultValue attribute.
        /// </summary>
        private bool _SendFieldServiceAssignments = true;
        [DefaultValue(true)]
        [JsonProperty(PropertyName = "s")]
        public bool SendFieldServiceAssignments
        {
            get
            {
                return _SendFieldServiceAssignments;
            }
            set
            {
                if (_SendFieldServiceAssignments != value)
                {
                    _SendFieldServiceAssignments = value;
                    RaisePropertyChanged("SendFieldServiceAssignments");
                }
            }
        }
        #endregion
        #region AppShowContactDetailsOnCLM
        /// <summary>
        /// Default false. It is a plain flag with no link to AppShowCLMTimingOnSchedule or the
        /// publisher-information settings.
        /// </summary>
        private bool _AppShowContactDetailsOnCLM;
        [JsonProperty(PropertyName = "t")]
        public bool AppShowContactDetailsOnCLM
        {
            get
            {
                return _AppShowContactDetailsOnCLM;
            }
            set
            {
                if (_AppShowContactDetailsOnCLM != value)
                {
                    _AppShowContactDetailsOnCLM = value;
                    RaisePropertyChanged("AppShowContactDetailsOnCLM");
                }
            }
        }
        #endregion
        #region AppShowTerritories
        /// <summary>
        /// Default false, stored under key "u".
        /// </summary>
        private bool _AppShowTerritories;
        [JsonProperty(PropertyName = "u")]
        public bool AppShowTerritories
        {
            get
            {
                return _AppShowTerritories;
            }
            set
            {
                if (_AppShowTerritories != value)
                {
                    _AppShowTerritories = value;
                    RaisePropertyChanged("AppShowTerritories");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformation
        /// <summary>
        /// The master switch read by all six computed properties in the Ignored region. When it is
        /// false, all six report false whatever the elder and ministerial-servant values are.
        /// </summary>
        private bool _AppShowPublisherInformation;
        [JsonProperty(PropertyName = "az")]
        public bool AppShowPublisherInformation
        {
            get
            {
                return _AppShowPublisherInformation;
            }
            set
            {
                if (_AppShowPublisherInformation != value)
                {
                    _AppShowPublisherInformation = value;
                    RaisePropertyChanged("AppShowPublisherInformation");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationEldersContactInformation
        /// <summary>
        /// An int, not a bool. AppShowPublisherInformationContactInformation treats any non-zero
        /// value, including a negative one, as on, and only 0 as off; this class gives the non-zero
        /// values no further meaning.
        /// </summary>
        private int _AppShowPublisherInformationEldersContactInformation;
        [JsonProperty(PropertyName = "ba")]
        public int AppShowPublisherInformationEldersContactInformation
        {
            get
            {
                return _AppShowPublisherInformationEldersContactInformation;
            }
            set
            {
                if (_AppShowPublisherInformationEldersContactInformation != value)
                {
                    _AppShowPublisherInformationEldersContactInformation = value;
                    RaisePropertyChanged("AppShowPublisherInformationEldersContactInformation");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationEldersAwayPeriods
        /// <summary>
        /// This away-periods setting is a bool, unlike the int contact, emergency-contact,
        /// spiritual and report settings around it. AppShowPublisherInformationAwayPeriods
        /// therefore uses it directly instead of comparing it with 0.
        /// </summary>
        private bool _AppShowPublisherInformationEldersAwayPeriods;
        [JsonProperty(PropertyName = "cm")]
        public bool AppShowPublisherInformationEldersAwayPeriods
        {
            get
            {
                return _AppShowPublisherInformationEldersAwayPeriods;
            }
            set
            {
                if (_AppShowPublisherInformationEldersAwayPeriods != value)
                {
                    _AppShowPublisherInformationEldersAwayPeriods = value;
                    RaisePropertyChanged("AppShowPublisherInformationEldersAwayPeriods");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationEldersEmergencyContactInformation
        /// <summary>
        /// Read by AppShowPublisherInformationEmergencyContactInformation, where any non-zero value
        /// counts as on.
        /// </summary>
        private int _AppShowPublisherInformationEldersEmergencyContactInformation;
        [JsonProperty(PropertyName = "bb")]
        public int AppShowPublisherInformationEldersEmergencyContactInformation
        {
            get
            {
                return _AppShowPublisherInformationEldersEmergencyContactInformation;
            }
            set
            {
                if (_AppShowPublisherInformationEldersEmergencyContactInformation != value)
                {
                    _AppShowPublisherInformationEldersEmergencyContactInformation = value;
                    RaisePropertyChanged("AppShowPublisherInformationEldersEmergencyContactInformation");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationEldersSpiritualInformation
        /// <summary>
        /// Its key "cg" is out of sequence with the "b" keys around it.
        /// AppShowPublisherInformationSpiritualInformation tests it against 0.
        /// </summary>
        private int _AppShowPublisherInformationEldersSpiritualInformation;
        [JsonProperty(PropertyName = "cg")]
        public int AppShowPublisherInformationEldersSpiritualInformation
        {
            get
            {
                return _AppShowPublisherInformationEldersSpiritualInformation;
            }
            set
            {
                if (_AppShowPublisherInformationEldersSpiritualInformation != value)
                {
                    _AppShowPublisherInformationEldersSpiritualInformation = value;
                    RaisePropertyChanged("AppShowPublisherInformationEldersSpiritualInformation");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationEldersViewReports
        /// <summary>
        /// Read by AppShowPublisherInformationViewReports, where any non-zero value counts as on.
        /// </summary>
        private int _AppShowPublisherInformationEldersViewReports;
        [JsonProperty(PropertyName = "bc")]
        public int AppShowPublisherInformationEldersViewReports
        {
            get
            {
                return _AppShowPublisherInformationEldersViewReports;
            }
            set
            {
                if (_AppShowPublisherInformationEldersViewReports != value)
                {
                    _AppShowPublisherInformationEldersViewReports = value;
                    RaisePropertyChanged("AppShowPublisherInformationEldersViewReports");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationEldersSubmitReports
        /// <summary>
        /// Read by AppShowPublisherInformationSubmitReports, where any non-zero value counts as on.
        /// </summary>
        private int _AppShowPublisherInformationEldersSubmitReports;
        [JsonProperty(PropertyName = "bd")]
        public int AppShowPublisherInformationEldersSubmitReports
        {
            get
            {
                return _AppShowPublisherInformationEldersSubmitReports;
            }
            set
            {
                if (_AppShowPublisherInformationEldersSubmitReports != value)
                {
                    _AppShowPublisherInformationEldersSubmitReports = value;
                    RaisePropertyChanged("AppShowPublisherInformationEldersSubmitReports");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationMinisterialServantsContactInformation
        /// <summary>
        /// The ministerial-servant counterpart of the elders setting at key "ba". The computed
        /// contact property ORs the two, so either one being non-zero is enough once the master
        /// switch is on.
        /// </summary>
        private int _AppShowPublisherInformationMinisterialServantsContactInformation;
        [JsonProperty(PropertyName = "be")]
        public int AppShowPublisherInformationMinisterialServantsContactInformation
        {
            get
            {
                return _AppShowPublisherInformationMinisterialServantsContactInformation;
            }
            set
            {
                if (_AppShowPublisherInformationMinisterialServantsContactInformation != value)
                {
                    _AppShowPublisherInformationMinisterialServantsContactInformation = value;
                    RaisePropertyChanged("AppShowPublisherInformationMinisterialServantsContactInformation");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationMinisterialServantsAwayPeriods
        /// <summary>
        /// A bool counterpart of AppShowPublisherInformationEldersAwayPeriods. Either flag being
        /// true makes AppShowPublisherInformationAwayPeriods true when the master switch is on.
        /// </summary>
        private bool _AppShowPublisherInformationMinisterialServantsAwayPeriods;
        [JsonProperty(PropertyName = "cn")]
        public bool AppShowPublisherInformationMinisterialServantsAwayPeriods
        {
            get
            {
                return _AppShowPublisherInformationMinisterialServantsAwayPeriods;
            }
            set
            {
                if (_AppShowPublisherInformationMinisterialServantsAwayPeriods != value)
                {
                    _AppShowPublisherInformationMinisterialServantsAwayPeriods = value;
                    RaisePropertyChanged("AppShowPublisherInformationMinisterialServantsAwayPeriods");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationMinisterialServantsEmergencyContactInformation
        /// <summary>
        /// ORed with the elders emergency-contact value. For example, elders 0 and this value 1
        /// gives true, provided AppShowPublisherInformation is true.
        /// </summary>
        private int _AppShowPublisherInformationMinisterialServantsEmergencyContactInformation;
        [JsonProperty(PropertyName = "bf")]
        public int AppShowPublisherInformationMinisterialServantsEmergencyContactInformation
        {
            get
            {
                return _AppShowPublisherInformationMinisterialServantsEmergencyContactInformation;
            }
            set
            {
                if (_AppShowPublisherInformationMinisterialServantsEmergencyContactInformation != value)
                {
                    _AppShowPublisherInformationMinisterialServantsEmergencyContactInformation = value;
                    RaisePropertyChanged("AppShowPublisherInformationMinisterialServantsEmergencyContactInformation");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationMinisterialServantsSpiritualInformation
        /// <summary>
        /// ORed with the elders spiritual-information value in
        /// AppShowPublisherInformationSpiritualInformation. A value of 0 in both makes that
        /// property false.
        /// </summary>
        private int _AppShowPublisherInformationMinisterialServantsSpiritualInformation;
        [JsonProperty(PropertyName = "ch")]
        public int AppShowPublisherInformationMinisterialServantsSpiritualInformation
        {
            get
            {
                return _AppShowPublisherInformationMinisterialServantsSpiritualInformation;
            }
            set
            {
                if (_AppShowPublisherInformationMinisterialServantsSpiritualInformation != value)
                {
                    _AppShowPublisherInformationMinisterialServantsSpiritualInformation = value;
                    RaisePropertyChanged("AppShowPublisherInformationMinisterialServantsSpiritualInformation");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationMinisterialServantsViewReports
        /// <summary>
        /// ORed with the elders view-reports value in AppShowPublisherInformationViewReports.
        /// </summary>
        private int _AppShowPublisherInformationMinisterialServantsViewReports;
        [JsonProperty(PropertyName = "bg")]
        public int AppShowPublisherInformationMinisterialServantsViewReports
        {
            get
            {
                return _AppShowPublisherInformationMinisterialServantsViewReports;
            }
            set
            {
                if (_AppShowPublisherInformationMinisterialServantsViewReports != value)
                {
                    _AppShowPublisherInformationMinisterialServantsViewReports = value;
                    RaisePropertyChanged("AppShowPublisherInformationMinisterialServantsViewReports");
                }
            }
        }
        #endregion
        #region AppShowPublisherInformationMinisterialServantsSubmitReports
        /// <summary>
        /// ORed with the elders submit-reports value in AppShowPublisherInformationSubmitReports.
        /// </summary>
        private int _AppShowPublisherInformationMinisterialServantsSubmitReports;
        [JsonProperty(PropertyName = "bh")]
        public int AppShowPublisherInformationMinisterialServantsSubmitReports
        {
            get
            {
                return _AppShowPublisherInformationMinisterialServantsSubmitReports;
            }
            set
            {
                if (_AppShowPublisherInformationMinisterialServantsSubmitReports != value)
                {
                    _AppShowPublisherInformationMinisterialServantsSubmitReports = value;
                    RaisePropertyChanged("AppShowPublisherInformationMinisterialServantsSubmitReports");
                }
            }
        }
        #endregion
        #region AppShowMyContactInformation
        /// <summary>
        /// Default false. It is separate from the publisher-information settings and is not read by
        /// any computed property here.
        /// </summary>
        private bool _AppShowMyContactInformation;
        [JsonProperty(PropertyName = "bi")]
        public bool AppShowMyContactInformation
        {
            get
            {
                return _AppShowMyContactInformation;
            }
            set
            {
                if (_AppShowMyContactInformation != value)
                {
                    _AppShowMyContactInformation = value;
                    RaisePropertyChanged("AppShowMyContactInformation");
                }
            }
        }
        #endregion
        #region AppShowMyEmergencyContacts
        /// <summary>
        /// Default false, with no link to the emergency-contact values for elders or ministerial
        /// servants.
        /// </summary>
        private bool _AppShowMyEmergencyContacts;
        [JsonProperty(PropertyName = "cf")]
        public bool AppShowMyEmergencyContacts
        {
            get
            {
                return _AppShowMyEmergencyContacts;
            }
            set
            {
                if (_AppShowMyEmergencyContacts != value)
                {
                    _AppShowMyEmergencyContacts = value;
                    RaisePropertyChanged("AppShowMyEmergencyContacts");
                }
            }
        }
        #endregion
        #region AppShowMyFieldServiceHistory
        /// <summary>
        /// Defaults to true with a matching DefaultValue attribute, so JSON without the key "bj"
        /// leaves it on.
        /// </summary>
        private bool _AppShowMyFieldServiceHistory = true;
        [DefaultValue(true)]
        [JsonProperty(PropertyName = "bj")]
        public bool AppShowMyFieldServiceHistory
        {
            get
            {
                return _AppShowMyFieldServiceHistory;
            }
            set
            {
                if (_AppShowMyFieldServiceHistory != value)
                {
                    _AppShowMyFieldServiceHistory = value;
                    RaisePropertyChanged("AppShowMyFieldServiceHistory");
                }
            }
        }
        #endregion
        #region AppAllowAwayPeriods
        /// <summary>
        /// Default false, and independent of the away-period flags for elders and ministerial
        /// servants.
        /// </summary>
        private bool _AppAllowAwayPeriods;
        [JsonProperty(PropertyName = "bk")]
        public bool AppAllowAwayPeriods
        {
            get
            {
                return _AppAllowAwayPeriods;
            }
            set
            {
                if (_AppAllowAwayPeriods != value)
                {
                    _AppAllowAwayPeriods = value;
                    RaisePropertyChanged("AppAllowAwayPeriods");
                }
            }
        }
        #endregion
        #region AppAllowAuxiliaryPioneerApplications
        /// <summary>
        /// Defaults to true with a matching DefaultValue attribute. It does not affect
        /// AppAuxiliaryPioneerApplicationsNotificationEmails.
        /// </summary>
        private bool _AppAllowAuxiliaryPioneerApplications = true;
        [DefaultValue(true)]
        [JsonProperty(PropertyName = "cp")]
        public bool AppAllowAuxiliaryPioneerApplications
        {
            get
            {
                return _AppAllowAuxiliaryPioneerApplications;
            }
            set
            {
                if (_AppAllowAuxiliaryPioneerApplications != value)
                {
                    _AppAllowAuxiliaryPioneerApplications = value;
                    RaisePropertyChanged("AppAllowAuxiliaryPioneerApplications");
                }
            }
        }
        #endregion
        #region AppAuxiliaryPioneerApplicationsNotificationEmails
        /// <summary>
        /// Held as a single string with an empty default. This class does not split or validate it.
        /// </summary>
        private string _AppAuxiliaryPioneerApplicationsNotificationEmails = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cq")]
        public string AppAuxiliaryPioneerApplicationsNotificationEmails
        {
            get
            {
                return _AppAuxiliaryPioneerApplicationsNotificationEmails;
            }
            set
            {
                if (_AppAuxiliaryPioneerApplicationsNotificationEmails != value)
                {
                    _AppAuxiliaryPioneerApplicationsNotificationEmails = value;
                    RaisePropertyChanged("AppAuxiliaryPioneerApplicationsNotificationEmails");
                }
            }
        }
        #endregion
        #region AppAllowLiteratureRequests
        /// <summary>
        /// Default false. It is stored separately from AppLiteratureRequestsNotificationEmails,
        /// which keeps its text while this flag is off.
        /// </summary>
        private bool _AppAllowLiteratureRequests;
        [JsonProperty(PropertyName = "bp")]
        public bool AppAllowLiteratureRequests
        {
            get
            {
                return _AppAllowLiteratureRequests;
            }
            set
            {
                if (_AppAllowLiteratureRequests != value)
                {
                    _AppAllowLiteratureRequests = value;
                    RaisePropertyChanged("AppAllowLiteratureRequests");
                }
            }
        }
        #endregion
        #region AppLiteratureRequestsNotificationEmails
        /// <summary>
        /// Held as a single string with an empty default, like the other notification-email
        /// settings.
        /// </summary>
        private string _AppLiteratureRequestsNotificationEmails = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "bq")]
        public string AppLiteratureRequestsNotificationEmails
        {
            get
            {
                return _AppLiteratureRequestsNotificationEmails;
            }
            set
            {
                if (_AppLiteratureRequestsNotificationEmails != value)
                {
                    _AppLiteratureRequestsNotificationEmails = value;
                    RaisePropertyChanged("AppLiteratureRequestsNotificationEmails");
                }
            }
        }
        #endregion
        #region AppRequestsNotificationEmailMessage
        /// <summary>
        /// The default is a multi-line template whose lines are joined with Environment.NewLine,
        /// which is a carriage return plus line feed on Windows. The {appName}, {firstName},
        /// {lastName}, {email}, {phone} and {message} placeholders stay in the string as literal
        /// text; nothing in this class replaces them.
        /// </summary>
        private string _AppRequestsNotificationEmailMessage = string.Empty + "Subject: New Serve Request" + Environment.NewLine + "Text: Someone has submitted a form from {appName}." + Environment.NewLine + "Name: {firstName} {lastName}" + Environment.NewLine + "Email: {email}" + Environment.NewLine + "Phone: {phone}" + Environment.NewLine + "Message: {message}";
        /// <summary>
        /// Has no DefaultValue attribute, so Newtonsoft.Json compares against null. Under
        /// DefaultValueHandling.Ignore the non-empty template is therefore still written.
        /// </summary>
        [JsonProperty(PropertyName = "co")]
        public string AppRequestsNotificationEmailMessage
        {
            get
            {
                return _AppRequestsNotificationEmailMessage;
            }
            set
            {
                if (_AppRequestsNotificationEmailMessage != value)
                {
                    _AppRequestsNotificationEmailMessage = value;
                    RaisePropertyChanged("AppRequestsNotificationEmailMessage");
                }
            }
        }
        #endregion

        #endregion

        #region Ignored
        #region AppShowPublisherInformationContactInformation
        /// <summary>
        /// Excluded from JSON in both directions, and read-only, so it is recomputed on every read.
        /// Example: AppShowPublisherInformation true, elders value 0 and ministerial-servants value
        /// 2 gives true; with the master switch false the result is false regardless of the ints.
        /// </summary>
        [JsonIgnore]
        public bool AppShowPublisherInformationContactInformation
        {
            get
            {
                // && short-circuits, so the two int settings are read only when the master switch
                // is on. The if/return pair gives the same result as returning the condition
                // itself.
                if (AppShowPublisherInformation && (this.AppShowPublisherInformationEldersContactInformation != 0 || this.AppShowPublisherInformationMinisterialServantsContactInformation != 0))
                    return true;
                return false;
            }
        }
        #endregion
        #region AppShowPublisherInformationAwayPeriods
        /// <summary>
        /// Combines two bool flags, so no comparison with 0 is needed. It is true only when the
        /// master switch is true and at least one of the elders or ministerial-servants away-period
        /// flags is true.
        /// </summary>
        [JsonIgnore]
        public bool AppShowPublisherInformationAwayPeriods
        {
            get
            {
                if (AppShowPublisherInformation && (this.AppShowPublisherInformationEldersAwayPeriods || this.AppShowPublisherInformationMinisterialServantsAwayPeriods))
                    return true;
                return false;
            }
        }
        #endregion
        #region AppShowPublisherInformationEmergencyContactInformation
        /// <summary>
        /// Same rule for emergency contacts: master switch on, and at least one of the two int
        /// settings non-zero. Example: true, 0, 0 gives false; true, 3, 0 gives true.
        /// </summary>
        [JsonIgnore]
        public bool AppShowPublisherInformationEmergencyContactInformation
        {
            get
            {
                if (AppShowPublisherInformation && (this.AppShowPublisherInformationEldersEmergencyContactInformation != 0 || this.AppShowPublisherInformationMinisterialServantsEmergencyContactInformation != 0))
                    return true;
                return false;
            }
        }
        #endregion
        #region AppShowPublisherInformationSpiritualInformation
        /// <summary>
        /// Same rule for spiritual information, using the elders "cg" and ministerial-servants "ch"
        /// values. Only both being 0, or the master switch being off, gives false.
        /// </summary>
        [JsonIgnore]
        public bool AppShowPublisherInformationSpiritualInformation
        {
            get
            {
                if (AppShowPublisherInformation && (this.AppShowPublisherInformationEldersSpiritualInformation != 0 || this.AppShowPublisherInformationMinisterialServantsSpiritualInformation != 0))
                    return true;
                return false;
            }
        }
        #endregion
        #region AppShowPublisherInformationViewReports
        /// <summary>
        /// Same rule for viewing reports. Example: master switch false with both ints 1 still gives
        /// false, because the &amp;&amp; fails first.
        /// </summary>
        [JsonIgnore]
        public bool AppShowPublisherInformationViewReports
        {
            get
            {
                if (AppShowPublisherInformation && (this.AppShowPublisherInformationEldersViewReports != 0 || this.AppShowPublisherInformationMinisterialServantsViewReports != 0))
                    return true;
                return false;
            }
        }
        #endregion
        #region AppShowPublisherInformationSubmitReports
        /// <summary>
        /// Same rule for submitting reports. It is separate from AppAllowSubmitReport at key "f",
        /// which none of these computed properties read.
        /// </summary>
        [JsonIgnore]
        public bool AppShowPublisherInformationSubmitReports
        {
            get
            {
                if (AppShowPublisherInformation && (this.AppShowPublisherInformationEldersSubmitReports != 0 || this.AppShowPublisherInformationMinisterialServantsSubmitReports != 0))
                    return true;
                return false;
            }
        }
        #endregion
        #endregion

        #region SendToApp
        /// <summary>
        /// A local flag with default false and no change notification. JsonIgnore keeps it out of
        /// JSON in both directions, so a freshly deserialized instance always has it false until
        /// code sets it.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp { get; set; } = false;
        #endregion

        #endregion
    }
}
