/*
 * Holds one congregation's schedule settings as a bindable model that Newtonsoft.Json reads and
 * writes as JSON. Each property keeps a private backing field with a starting value. Every setter
 * except those of Timestamp, DeleteLog and SendToApp raises a change notification, and only when
 * the new value differs, so bindings refresh without redundant events. Most settings are stored
 * under short JSON keys ("a" through "af"), while ID, Timestamp, DeleteLog and three of the
 * sharing and expiry settings use other names. The Has... flags and the two ...AssignBy aliases
 * are computed from stored values and kept out of JSON; the name setters also notify their
 * matching flags.
 */
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Field initializers supply the starting values both for new schedules and for any key missing
    /// from incoming JSON. The deserializer builds the object through the parameterless constructor
    /// and assigns only the keys it finds.
    /// </summary>
    public class CongregationSchedule : ObservableObject, ISyncableEntity
    {
        public CongregationSchedule()
        {
        }

        /// <summary>
        /// Serialized under "ID"; it has no initializer, so it stays null until assigned.
        /// </summary>
        private string _ID;
        [JsonProperty(PropertyName = "ID")]
        public string ID
        {
            get { return _ID; }
            set
            {
                // String inequality compares contents, so assigning the same text again raises no
                // event.
                if (_ID != value)
                {
                    _ID = value;
                    // Every notifying setter raises after the field is updated, so handlers read
                    // the new value.
                    RaisePropertyChanged(nameof(ID));
                }
            }
        }

        /// <summary>
        /// DefaultValueHandling.Include keeps this key in the output even when the value is 0,
        /// overriding any serializer setting that drops default values.
        /// </summary>
        private long _Timestamp = 0;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return _Timestamp; }
            // Unlike most setters here, this one raises no change notification, so a bound view
            // will not see updates to this value.
            set { _Timestamp = value; }
        }

        private string _DeleteLog = string.Empty;
        /// <summary>
        /// Written under the key "log"; it starts empty rather than null, and its setter also
        /// raises no notification.
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return _DeleteLog; }
            set { _DeleteLog = value; }
        }

        /// <summary>
        /// Without a JsonProperty attribute, Newtonsoft.Json writes this under its own property
        /// name; it is null when unset.
        /// </summary>
        private DateTime? _ExpiryDate;
        public DateTime? ExpiryDate
        {
            get { return _ExpiryDate; }
            set
            {
                // The nullable comparison is lifted: null against a date counts as a change, two
                // nulls do not.
                if (_ExpiryDate != value)
                {
                    _ExpiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        /// <summary>
        /// The initializer and DefaultValue both equal 2. A serializer set to ignore defaults omits
        /// a value of 2, and one set to populate defaults yields 2 for a missing key, matching a
        /// fresh instance either way.
        /// </summary>
        private int _UsualSchools = 2;
        [JsonProperty(PropertyName = "a")]
        [DefaultValue(2)]
        public int UsualSchools
        {
            get { return _UsualSchools; }
            set
            {
                if (_UsualSchools != value)
                {
                    _UsualSchools = value;
                    RaisePropertyChanged(nameof(UsualSchools));
                }
            }
        }

        /// <summary>
        /// Serialized under "b"; a bool has no null state, so a missing key leaves false.
        /// </summary>
        private bool _PublicSpeakerSharingEnabled = false;
        [JsonProperty(PropertyName = "b")]
        public bool PublicSpeakerSharingEnabled
        {
            get { return _PublicSpeakerSharingEnabled; }
            set
            {
                if (_PublicSpeakerSharingEnabled != value)
                {
                    _PublicSpeakerSharingEnabled = value;
                    RaisePropertyChanged(nameof(PublicSpeakerSharingEnabled));
                }
            }
        }

        /// <summary>
        /// Serialized under its own property name, because it has no JsonProperty attribute; it
        /// starts as an empty string.
        /// </summary>
        private string _PublicSpeakerSharingAuthenticationKey1 = string.Empty;
        public string PublicSpeakerSharingAuthenticationKey1
        {
            get { return _PublicSpeakerSharingAuthenticationKey1; }
            set
            {
                if (_PublicSpeakerSharingAuthenticationKey1 != value)
                {
                    _PublicSpeakerSharingAuthenticationKey1 = value;
                    RaisePropertyChanged(nameof(PublicSpeakerSharingAuthenticationKey1));
                }
            }
        }

        /// <summary>
        /// A nullable enum, so null means no region is chosen; the guard uses lifted equality, and
        /// null to null raises nothing.
        /// </summary>
        private SharingRegion? _PublicSpeakerSharingRegion1;
        public SharingRegion? PublicSpeakerSharingRegion1
        {
            get { return _PublicSpeakerSharingRegion1; }
            set
            {
                if (_PublicSpeakerSharingRegion1 != value)
                {
                    _PublicSpeakerSharingRegion1 = value;
                    RaisePropertyChanged(nameof(PublicSpeakerSharingRegion1));
                }
            }
        }

        /// <summary>
        /// Starts with a fixed non-empty identifier, which stays unless a caller or the JSON key
        /// "c" replaces it.
        /// </summary>
        private string _CircuitID = "AA-111-23";
        [JsonProperty(PropertyName = "c")]
        public string CircuitID
        {
            get { return _CircuitID; }
            set
            {
                if (_CircuitID != value)
                {
                    _CircuitID = value;
                    RaisePropertyChanged(nameof(CircuitID));
                }
            }
        }

        private bool _UseCongregationPublicTalksEmail = false;
        [JsonProperty(PropertyName = "d")]
        public bool UseCongregationPublicTalksEmail
        {
            get { return _UseCongregationPublicTalksEmail; }
            set
            {
                if (_UseCongregationPublicTalksEmail != value)
                {
                    _UseCongregationPublicTalksEmail = value;
                    RaisePropertyChanged(nameof(UseCongregationPublicTalksEmail));
                }
            }
        }

        /// <summary>
        /// Starts empty; DefaultValue("") lets a serializer that ignores defaults leave out an
        /// empty email.
        /// </summary>
        private string _CongregationPublicTalksEmail = string.Empty;
        [JsonProperty(PropertyName = "e")]
        [DefaultValue("")]
        public string CongregationPublicTalksEmail
        {
            get { return _CongregationPublicTalksEmail; }
            set
            {
                if (_CongregationPublicTalksEmail != value)
                {
                    _CongregationPublicTalksEmail = value;
                    RaisePropertyChanged(nameof(CongregationPublicTalksEmail));
                }
            }
        }

        /// <summary>
        /// Starts with non-empty text and is serialized under "f".
        /// </summary>
        private string _CustomWatchtowerReader = "Conductor de la Atalaya";
        [JsonProperty(PropertyName = "f")]
        public string CustomWatchtowerReader
        {
            get { return _CustomWatchtowerReader; }
            set
            {
                if (_CustomWatchtowerReader != value)
                {
                    _CustomWatchtowerReader = value;
                    RaisePropertyChanged(nameof(CustomWatchtowerReader));
                }
            }
        }

        /// <summary>
        /// Unlike CustomWeekendAssignment2, this starts with text, so HasCustomWeekendAssignment1
        /// is true on a new instance.
        /// </summary>
        private string _CustomWeekendAssignment1 = "Discursos de la reunión de fin de semana";
        [JsonProperty(PropertyName = "g")]
        public string CustomWeekendAssignment1
        {
            get { return _CustomWeekendAssignment1; }
            set
            {
                if (_CustomWeekendAssignment1 != value)
                {
                    _CustomWeekendAssignment1 = value;
                    RaisePropertyChanged(nameof(CustomWeekendAssignment1));
                    // The flag is computed and has no setter, so bindings on it only learn of a
                    // change through this call.
                    RaisePropertyChanged(nameof(HasCustomWeekendAssignment1));
                }
            }
        }
        [JsonIgnore]
        public bool HasCustomWeekendAssignment1
        {
            // Whitespace counts as absent: null, "" or "  " give false, while "x" gives true.
            get { return !string.IsNullOrWhiteSpace(CustomWeekendAssignment1); }
        }

        /// <summary>
        /// Starts empty, so HasCustomWeekendAssignment2 is false on a new instance.
        /// </summary>
        private string _CustomWeekendAssignment2 = string.Empty;
        [JsonProperty(PropertyName = "h")]
        [DefaultValue("")]
        public string CustomWeekendAssignment2
        {
            get { return _CustomWeekendAssignment2; }
            set
            {
                if (_CustomWeekendAssignment2 != value)
                {
                    _CustomWeekendAssignment2 = value;
                    RaisePropertyChanged(nameof(CustomWeekendAssignment2));
                    RaisePropertyChanged(nameof(HasCustomWeekendAssignment2));
                }
            }
        }

        /// <summary>
        /// Serialized under "i" and starts empty, like the other free-text fields that carry
        /// DefaultValue("").
        /// </summary>
        private string _PublicTalkNotes = string.Empty;
        [JsonProperty(PropertyName = "i")]
        [DefaultValue("")]
        public string PublicTalkNotes
        {
            get { return _PublicTalkNotes; }
            set
            {
                if (_PublicTalkNotes != value)
                {
                    _PublicTalkNotes = value;
                    RaisePropertyChanged(nameof(PublicTalkNotes));
                }
            }
        }

        /// <summary>
        /// Computed the same way as the first flag; the CustomWeekendAssignment2 setter raises its
        /// notification.
        /// </summary>
        [JsonIgnore]
        public bool HasCustomWeekendAssignment2
        {
            get { return !string.IsNullOrWhiteSpace(CustomWeekendAssignment2); }
        }

        /// <summary>
        /// Starts with a non-empty name and is serialized under "j".
        /// </summary>
        private string _CustomFSAssignmentName = "Seminario especial";
        [JsonProperty(PropertyName = "j")]
        public string CustomFSAssignmentName
        {
            get { return _CustomFSAssignmentName; }
            set
            {
                if (_CustomFSAssignmentName != value)
                {
                    _CustomFSAssignmentName = value;
                    RaisePropertyChanged(nameof(CustomFSAssignmentName));
                }
            }
        }

        /// <summary>
        /// A plain int that starts at 0; nothing in this class limits its range.
        /// </summary>
        private int _DutiesAssignByPeriod = 0;
        [JsonProperty(PropertyName = "k")]
        public int DutiesAssignByPeriod
        {
            get { return _DutiesAssignByPeriod; }
            set
            {
                if (_DutiesAssignByPeriod != value)
                {
                    _DutiesAssignByPeriod = value;
                    RaisePropertyChanged(nameof(DutiesAssignByPeriod));
                }
            }
        }

        /// <summary>
        /// Nine duty slots follow one pattern. Each has a name under a short key ("l" through "t")
        /// and a JsonIgnore flag that is true while the name holds non-whitespace text. Every slot
        /// starts with a non-empty name, so all nine flags start true.
        /// </summary>
        private string _Duty1Name = "Apariencia y ego";
        [JsonProperty(PropertyName = "l")]
        public string Duty1Name
        {
            get { return _Duty1Name; }
            set
            {
                if (_Duty1Name != value)
                {
                    _Duty1Name = value;
                    RaisePropertyChanged(nameof(Duty1Name));
                    // Keeps the derived flag in step with the name whenever the name changes.
                    RaisePropertyChanged(nameof(HasDuty1));
                }
            }
        }
        [JsonIgnore]
        public bool HasDuty1
        {
            // Setting the name to empty or whitespace turns this flag false, for example after ""
            // is assigned.
            get { return !string.IsNullOrWhiteSpace(Duty1Name); }
        }


        /// <summary>
        /// Key "m"; its setter and flag behave the same as the first duty slot's.
        /// </summary>
        private string _Duty2Name = "Chistes y distracciones";
        [JsonProperty(PropertyName = "m")]
        public string Duty2Name
        {
            get { return _Duty2Name; }
            set
            {
                if (_Duty2Name != value)
                {
                    _Duty2Name = value;
                    RaisePropertyChanged(nameof(Duty2Name));
                    RaisePropertyChanged(nameof(HasDuty2));
                }
            }
        }
        [JsonIgnore]
        public bool HasDuty2
        {
            get { return !string.IsNullOrWhiteSpace(Duty2Name); }
        }


        /// <summary>
        /// Key "n"; same layout, with HasDuty3 notified from this setter.
        /// </summary>
        private string _Duty3Name = "Disertantes interfiriendo con el mensaje";
        [JsonProperty(PropertyName = "n")]
        public string Duty3Name
        {
            get { return _Duty3Name; }
            set
            {
                if (_Duty3Name != value)
                {
                    _Duty3Name = value;
                    RaisePropertyChanged(nameof(Duty3Name));
                    RaisePropertyChanged(nameof(HasDuty3));
                }
            }
        }
        [JsonIgnore]
        public bool HasDuty3
        {
            get { return !string.IsNullOrWhiteSpace(Duty3Name); }
        }

        private string _Duty4Name = "Discursos excesivamente largos";
        [JsonProperty(PropertyName = "o")]
        public string Duty4Name
        {
            get { return _Duty4Name; }
            set
            {
                if (_Duty4Name != value)
                {
                    _Duty4Name = value;
                    RaisePropertyChanged(nameof(Duty4Name));
                    RaisePropertyChanged(nameof(HasDuty4));
                }
            }
        }
        [JsonIgnore]
        public bool HasDuty4
        {
            get { return !string.IsNullOrWhiteSpace(Duty4Name); }
        }

        /// <summary>
        /// Key "p"; same layout as the earlier duty slots.
        /// </summary>
        private string _Duty5Name = "Contenido perjudicial o inmoral";
        [JsonProperty(PropertyName = "p")]
        public string Duty5Name
        {
            get { return _Duty5Name; }
            set
            {
                if (_Duty5Name != value)
                {
                    _Duty5Name = value;
                    RaisePropertyChanged(nameof(Duty5Name));
                    RaisePropertyChanged(nameof(HasDuty5));
                }
            }
        }
        [JsonIgnore]
        public bool HasDuty5
        {
            get { return !string.IsNullOrWhiteSpace(Duty5Name); }
        }

        private string _Duty6Name = "Contenido político";
        [JsonProperty(PropertyName = "q")]
        public string Duty6Name
        {
            get { return _Duty6Name; }
            set
            {
                if (_Duty6Name != value)
                {
                    _Duty6Name = value;
                    RaisePropertyChanged(nameof(Duty6Name));
                    RaisePropertyChanged(nameof(HasDuty6));
                }
            }
        }
        [JsonIgnore]
        public bool HasDuty6
        {
            get { return !string.IsNullOrWhiteSpace(Duty6Name); }
        }

        /// <summary>
        /// Key "r"; same layout, with HasDuty7 notified from this setter.
        /// </summary>
        private string _Duty7Name = "Discursos usados de manera impropia";
        [JsonProperty(PropertyName = "r")]
        public string Duty7Name
        {
            get { return _Duty7Name; }
            set
            {
                if (_Duty7Name != value)
                {
                    _Duty7Name = value;
                    RaisePropertyChanged(nameof(Duty7Name));
                    RaisePropertyChanged(nameof(HasDuty7));
                }
            }
        }
        [JsonIgnore]
        public bool HasDuty7
        {
            get { return !string.IsNullOrWhiteSpace(Duty7Name); }
        }

        private string _Duty8Name = "Lenguaje antibíblico";
        [JsonProperty(PropertyName = "s")]
        public string Duty8Name
        {
            get { return _Duty8Name; }
            set
            {
                if (_Duty8Name != value)
                {
                    _Duty8Name = value;
                    RaisePropertyChanged(nameof(Duty8Name));
                    RaisePropertyChanged(nameof(HasDuty8));
                }
            }
        }
        [JsonIgnore]
        public bool HasDuty8
        {
            get { return !string.IsNullOrWhiteSpace(Duty8Name); }
        }

        /// <summary>
        /// The last duty slot, under key "t"; the next key, "u", belongs to CleaningAssignByPeriod.
        /// </summary>
        private string _Duty9Name = "Inmoralidad como tema de los discursos";
        [JsonProperty(PropertyName = "t")]
        public string Duty9Name
        {
            get { return _Duty9Name; }
            set
            {
                if (_Duty9Name != value)
                {
                    _Duty9Name = value;
                    RaisePropertyChanged(nameof(Duty9Name));
                    RaisePropertyChanged(nameof(HasDuty9));
                }
            }
        }
        [JsonIgnore]
        public bool HasDuty9
        {
            get { return !string.IsNullOrWhiteSpace(Duty9Name); }
        }

        // The duties and cleaning code reads these two settings under shorter names.
        [JsonIgnore]
        public int DutiesAssignBy => DutiesAssignByPeriod;
        /// <summary>
        /// Like DutiesAssignBy, this computed alias raises no notification of its own. Only
        /// CleaningAssignByPeriod's setter announces a change, and it does so under its own name.
        /// </summary>
        [JsonIgnore]
        public int CleaningAssignBy => CleaningAssignByPeriod;

        /// <summary>
        /// Key "u"; it starts at 0, like the other period settings.
        /// </summary>
        private int _CleaningAssignByPeriod = 0;
        [JsonProperty(PropertyName = "u")]
        public int CleaningAssignByPeriod
        {
            get { return _CleaningAssignByPeriod; }
            set
            {
                if (_CleaningAssignByPeriod != value)
                {
                    _CleaningAssignByPeriod = value;
                    RaisePropertyChanged(nameof(CleaningAssignByPeriod));
                }
            }
        }

        /// <summary>
        /// Four cleaning types under keys "v" to "y" each start with a non-empty name. They have no
        /// Has... flag, so an empty name is not surfaced by this class.
        /// </summary>
        private string _CleaningType1 = "Ventilar";
        [JsonProperty(PropertyName = "v")]
        public string CleaningType1
        {
            get { return _CleaningType1; }
            set
            {
                if (_CleaningType1 != value)
                {
                    _CleaningType1 = value;
                    RaisePropertyChanged(nameof(CleaningType1));
                }
            }
        }

        private string _CleaningType2 = "Limpieza exterior";
        [JsonProperty(PropertyName = "w")]
        public string CleaningType2
        {
            get { return _CleaningType2; }
            set
            {
                if (_CleaningType2 != value)
                {
                    _CleaningType2 = value;
                    RaisePropertyChanged(nameof(CleaningType2));
                }
            }
        }

        private string _CleaningType3 = "Limpieza general";
        [JsonProperty(PropertyName = "x")]
        public string CleaningType3
        {
            get { return _CleaningType3; }
            set
            {
                if (_CleaningType3 != value)
                {
                    _CleaningType3 = value;
                    RaisePropertyChanged(nameof(CleaningType3));
                }
            }
        }

        private string _CleaningType4 = "Supervisor";
        [JsonProperty(PropertyName = "y")]
        public string CleaningType4
        {
            get { return _CleaningType4; }
            set
            {
                if (_CleaningType4 != value)
                {
                    _CleaningType4 = value;
                    RaisePropertyChanged(nameof(CleaningType4));
                }
            }
        }

        /// <summary>
        /// The four cleaning descriptions use keys "z", "aa", "ab" and "ac", continuing past the
        /// single letters. All of them start empty.
        /// </summary>
        private string _CleaningType1Description = string.Empty;
        [JsonProperty(PropertyName = "z")]
        [DefaultValue("")]
        public string CleaningType1Description
        {
            get { return _CleaningType1Description; }
            set
            {
                if (_CleaningType1Description != value)
                {
                    _CleaningType1Description = value;
                    RaisePropertyChanged(nameof(CleaningType1Description));
                }
            }
        }

        private string _CleaningType2Description = string.Empty;
        [JsonProperty(PropertyName = "aa")]
        [DefaultValue("")]
        public string CleaningType2Description
        {
            get { return _CleaningType2Description; }
            set
            {
                if (_CleaningType2Description != value)
                {
                    _CleaningType2Description = value;
                    RaisePropertyChanged(nameof(CleaningType2Description));
                }
            }
        }

        /// <summary>
        /// Key "ab"; starts empty and notifies only its own name.
        /// </summary>
        private string _CleaningType3Description = string.Empty;
        [JsonProperty(PropertyName = "ab")]
        [DefaultValue("")]
        public string CleaningType3Description
        {
            get { return _CleaningType3Description; }
            set
            {
                if (_CleaningType3Description != value)
                {
                    _CleaningType3Description = value;
                    RaisePropertyChanged(nameof(CleaningType3Description));
                }
            }
        }

        private string _CleaningType4Description = string.Empty;
        [JsonProperty(PropertyName = "ac")]
        [DefaultValue("")]
        public string CleaningType4Description
        {
            get { return _CleaningType4Description; }
            set
            {
                if (_CleaningType4Description != value)
                {
                    _CleaningType4Description = value;
                    RaisePropertyChanged(nameof(CleaningType4Description));
                }
            }
        }

        /// <summary>
        /// The garden care period under key "ad" starts at 0, like the duty and cleaning periods.
        /// </summary>
        private int _GardenCareAssignByPeriod = 0;
        [JsonProperty(PropertyName = "ad")]
        public int GardenCareAssignByPeriod
        {
            get { return _GardenCareAssignByPeriod; }
            set
            {
                if (_GardenCareAssignByPeriod != value)
                {
                    _GardenCareAssignByPeriod = value;
                    RaisePropertyChanged(nameof(GardenCareAssignByPeriod));
                }
            }
        }

        /// <summary>
        /// Both garden care types start empty, unlike the cleaning types, and are stored under "ae"
        /// and "af".
        /// </summary>
        private string _GardenCareType1 = string.Empty;
        [JsonProperty(PropertyName = "ae")]
        [DefaultValue("")]
        public string GardenCareType1
        {
            get { return _GardenCareType1; }
            set
            {
                if (_GardenCareType1 != value)
                {
                    _GardenCareType1 = value;
                    RaisePropertyChanged(nameof(GardenCareType1));
                }
            }
        }

        private string _GardenCareType2 = string.Empty;
        [JsonProperty(PropertyName = "af")]
        [DefaultValue("")]
        public string GardenCareType2
        {
            get { return _GardenCareType2; }
            set
            {
                if (_GardenCareType2 != value)
                {
                    _GardenCareType2 = value;
                    RaisePropertyChanged(nameof(GardenCareType2));
                }
            }
        }

        /// <summary>
        /// Not written to JSON and raises no notification, so its value lives only on this
        /// in-memory instance.
        /// </summary>
        private bool _SendToApp = false;
        [JsonIgnore]
        public bool SendToApp
        {
            get { return _SendToApp; }
            set { _SendToApp = value; }
        }

    }
}
