/*
 * Holds one congregation's record for public speaker sharing as an observable model that is bound
 * to views and serialized with Newtonsoft.Json. Persistent values are written under JSON keys of
 * one or two letters. The encrypted and decrypted text, the flags and ImportID are marked
 * JsonIgnore and exist only in memory. Most setters raise PropertyChanged only when the value
 * actually changes, but ID, Memberships, Timestamp, Deleted, DeleteLog and the in-memory
 * properties assign silently. Delete turns the record into a tombstone with an expiry date, and
 * AddSpeaker hands a person to the application's data object to be stored under this
 * congregation's ID.
 */
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Change notification comes from MicroMvvm.ObservableObject. Every notifying setter passes
    /// nameof of its own property, so renaming a property keeps its notification in step.
    /// </summary>
    public class PublicSpeakerCongregation : MicroMvvm.ObservableObject, ISyncableEntity
    {
        //Persistent
        private string m_ID;
        /// <summary>
        /// Timestamp, Deleted, ExpiryDate and DeleteLog are the bookkeeping fields that Delete
        /// rewrites together. Timestamp is written only through its property, including from
        /// Delete.
        /// </summary>
        private long m_Timestamp;
        private bool m_Deleted;
        /// <summary>
        /// Null until assigned. Delete sets it to today plus the deleted-data expiry constant.
        /// </summary>
        private DateTime? m_ExpiryDate = null;
        private string m_DeleteLog = string.Empty;

        /// <summary>
        /// Memberships has no JsonProperty name, so it is serialized under its own property name.
        /// Its setter replaces the list reference without notifying.
        /// </summary>
        private List<Circuit> m_Memberships = new();
        private string m_Name = string.Empty;
        /// <summary>
        /// Starts as the empty-circuit constant rather than an empty string. This matches the
        /// DefaultValue attribute on CircuitID and the value Delete restores.
        /// </summary>
        private string m_CircuitID = ProgramConstants.EMPTY_CIRCUIT_NUMBER;
        private string m_CircuitName = string.Empty;
        private DayOfWeek m_WeekendMeetingDay = System.DayOfWeek.Sunday;
        /// <summary>
        /// Convert.ToDateTime on a time-only string fills in the current date. The default
        /// therefore carries the date on which the object was created, along with the noon time.
        /// </summary>
        private DateTime m_WeekendMeetingTime = Convert.ToDateTime("12:00 PM");
        /// <summary>
        /// Stored as a plain int under key f with no range check. Zero is its initial value.
        /// </summary>
        private int m_NextYear = 0;
        /// <summary>
        /// The next-year day and time start equal to the current ones. They are overwritten
        /// whenever WeekendMeetingDay or WeekendMeetingTime changes.
        /// </summary>
        private DayOfWeek m_WeekendMeetingDayNextYear = System.DayOfWeek.Sunday;
        private DateTime m_WeekendMeetingTimeNextYear = Convert.ToDateTime("12:00 PM");
        private string m_KingdomHallAddress = string.Empty;

        private string m_COBEFirstName = string.Empty;
        private string m_COBELastName = string.Empty;
        private string m_COBEPhone = string.Empty;
        private string m_COBEEmail = string.Empty;
        private string m_COBEEmail2 = string.Empty;

        private string m_PTCFirstName = string.Empty;
        private string m_PTCLastName = string.Empty;
        private string m_PTCPhone = string.Empty;
        private string m_PTCEmail = string.Empty;
        private string m_PTCEmail2 = string.Empty;

        private string m_Notes = string.Empty;
        private CircuitSharedCongregationStatuses m_Status = CircuitSharedCongregationStatuses.NotRequested;
        private bool m_Shared = false;
        private List<CongregationEvent> m_Events = new();
        /// <summary>
        /// Zero by default. Nothing in this class checks or limits it.
        /// </summary>
        private int m_MaximumAwaySpeakersPerWeek = 0;
        private CircuitSharedTypes m_Type = CircuitSharedTypes.Guest;
        private string m_SyncCircuitID = string.Empty;

        //Non-Persistent
        private string m_EncryptedCOBEInformation;
        /// <summary>
        /// These fields back properties marked JsonIgnore, so a serialize and deserialize round
        /// trip leaves them at null, false or zero.
        /// </summary>
        private string m_DecryptedCOBEInformation;
        private string m_EncryptedPTCInformation;
        private string m_DecryptedPTCInformation;
        private string m_EncryptedPTCEmail;
        private string m_DecryptedPTCEmail;
        private bool m_SendToApp;
        private bool m_IsLocalCongregation;
        private int m_ImportID = 0;

        public PublicSpeakerCongregation()
        {

        }

        /// <summary>
        /// Serialized under the key ID. The setter raises no PropertyChanged, so a bound view does
        /// not refresh when it changes.
        /// </summary>
        public string ID
        {
            get { return m_ID; }
            set
            {
                m_ID = value;
            }
        }

        public List<Circuit> Memberships
        {
            get { return m_Memberships; }
            set
            {
                m_Memberships = value;
            }
        }

        /// <summary>
        /// DefaultValueHandling.Include makes Newtonsoft write Timestamp even when it is zero. A
        /// serializer configured to skip default values still emits it.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return m_Timestamp; }
            set
            {
                m_Timestamp = value;
            }
        }

        /// <summary>
        /// Included even when false, so the tombstone flag is present in the JSON whichever
        /// default-value handling the serializer uses.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return m_Deleted; }
            set
            {
                m_Deleted = value;
            }
        }

        /// <summary>
        /// Included even when null, and read and written through NullableDateTimeConverter. Unlike
        /// the other bookkeeping properties it raises PropertyChanged, and only when the value
        /// differs.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return m_ExpiryDate; }
            set
            {
                if (m_ExpiryDate != value)
                {
                    m_ExpiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        /// <summary>
        /// Stored under the key log. Delete fills it with the name the record had before it was
        /// cleared.
        /// </summary>
        [JsonProperty("log")]
        public string DeleteLog
        {
            get { return m_DeleteLog; }
            set
            {
                m_DeleteLog = value;
            }
        }

        /// <summary>
        /// Order matters here. DeleteLog copies Name before the chained assignment below clears it,
        /// so moving that line after the chain would log an empty string. The timestamp passed in
        /// becomes Timestamp unchanged.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Name;
            Timestamp = timestamp;
            // The chain assigns string.Empty right to left through each setter, so every field
            // that was not already empty raises its own PropertyChanged. Memberships, Events, the
            // meeting days and times, NextYear, Shared, Type, SyncCircuitID and
            // MaximumAwaySpeakersPerWeek keep their values.
            Name = CircuitName = KingdomHallAddress = COBEFirstName = COBELastName = COBEEmail = COBEEmail2 = COBEPhone =
            PTCFirstName = PTCLastName = PTCEmail = PTCEmail2 = PTCPhone = Notes = string.Empty;

            Status = CircuitSharedCongregationStatuses.NotRequested;
            CircuitID = ProgramConstants.EMPTY_CIRCUIT_NUMBER;
            // The expiry is counted from DateTime.Today, which is midnight. Calling Delete twice
            // on the same day therefore yields the same ExpiryDate.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// DefaultValue tells Newtonsoft that an empty string is this property's default, which
        /// matters only when the serializer ignores or populates defaults. Stored JSON binds to
        /// Name through key a, so changing the key would stop existing data from loading into it.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "a")]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// The default declared here equals the field initializer, so an omitted value and a
        /// freshly constructed object agree.
        /// </summary>
        [System.ComponentModel.DefaultValue(ProgramConstants.EMPTY_CIRCUIT_NUMBER)]
        [JsonProperty(PropertyName = "b")]
        public string CircuitID
        {
            get { return m_CircuitID; }
            set
            {
                if (m_CircuitID != value)
                {
                    m_CircuitID = value;
                    RaisePropertyChanged(nameof(CircuitID));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "c")]
        public string CircuitName
        {
            get { return m_CircuitName; }
            set
            {
                if (m_CircuitName != value)
                {
                    m_CircuitName = value;
                    RaisePropertyChanged(nameof(CircuitName));
                }
            }
        }

        /// <summary>
        /// A changed current-year day is also copied into WeekendMeetingDayNextYear, so the
        /// next-year value must be set after this one. Newtonsoft assigns properties in the order
        /// their keys appear, so a JSON object listing v after w, with v differing from the field,
        /// would replace the stored next-year day. Setting Sunday on a record already on Sunday
        /// leaves the next-year day as it is.
        /// </summary>
        [JsonProperty(PropertyName = "v")]
        public DayOfWeek WeekendMeetingDay
        {
            get { return m_WeekendMeetingDay; }
            set
            {
                if (m_WeekendMeetingDay != value)
                {
                    m_WeekendMeetingDay = value;
                    WeekendMeetingDayNextYear = value;
                    RaisePropertyChanged(nameof(WeekendMeetingDay));
                }
            }
        }

        /// <summary>
        /// Same coupling as WeekendMeetingDay. A changed time is copied into
        /// WeekendMeetingTimeNextYear before the notification, and an unchanged one is not.
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public DateTime WeekendMeetingTime
        {
            get { return m_WeekendMeetingTime; }
            set
            {
                if (m_WeekendMeetingTime != value)
                {
                    m_WeekendMeetingTime = value;
                    WeekendMeetingTimeNextYear = value;
                    RaisePropertyChanged(nameof(WeekendMeetingTime));
                }
            }
        }

        [JsonProperty(PropertyName = "f")]
        public int NextYear
        {
            get { return m_NextYear; }
            set
            {
                if (m_NextYear != value)
                {
                    m_NextYear = value;
                    RaisePropertyChanged(nameof(NextYear));
                }
            }
        }

        /// <summary>
        /// This key is written even when it holds Sunday, the DayOfWeek zero default. A next-year
        /// Sunday is therefore stored explicitly.
        /// </summary>
        [JsonProperty(PropertyName = "w", DefaultValueHandling = DefaultValueHandling.Include)]
        public DayOfWeek WeekendMeetingDayNextYear
        {
            get { return m_WeekendMeetingDayNextYear; }
            set
            {
                if (m_WeekendMeetingDayNextYear != value)
                {
                    m_WeekendMeetingDayNextYear = value;
                    RaisePropertyChanged(nameof(WeekendMeetingDayNextYear));
                }
            }
        }

        /// <summary>
        /// Changing this does not touch WeekendMeetingTime. The coupling runs only from the
        /// current-year values to the next-year ones.
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public DateTime WeekendMeetingTimeNextYear
        {
            get { return m_WeekendMeetingTimeNextYear; }
            set
            {
                if (m_WeekendMeetingTimeNextYear != value)
                {
                    m_WeekendMeetingTimeNextYear = value;
                    RaisePropertyChanged(nameof(WeekendMeetingTimeNextYear));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "i")]
        public string KingdomHallAddress
        {
            get { return m_KingdomHallAddress; }
            set
            {
                if (m_KingdomHallAddress != value)
                {
                    m_KingdomHallAddress = value;
                    RaisePropertyChanged(nameof(KingdomHallAddress));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "j")]
        public string COBEFirstName
        {
            get { return m_COBEFirstName; }
            set
            {
                if (m_COBEFirstName != value)
                {
                    m_COBEFirstName = value;
                    RaisePropertyChanged(nameof(COBEFirstName));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "x")]
        public string COBELastName
        {
            get { return m_COBELastName; }
            set
            {
                if (m_COBELastName != value)
                {
                    m_COBELastName = value;
                    RaisePropertyChanged(nameof(COBELastName));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "k")]
        public string COBEPhone
        {
            get { return m_COBEPhone; }
            set
            {
                if (m_COBEPhone != value)
                {
                    m_COBEPhone = value;
                    RaisePropertyChanged(nameof(COBEPhone));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "l")]
        public string COBEEmail
        {
            get { return m_COBEEmail; }
            set
            {
                if (m_COBEEmail != value)
                {
                    m_COBEEmail = value;
                    RaisePropertyChanged(nameof(COBEEmail));
                }
            }
        }

        /// <summary>
        /// Two-letter keys extend the single-letter ones. Each key must stay unique within the
        /// class, or Newtonsoft cannot map the JSON.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "aa")]
        public string COBEEmail2
        {
            get { return m_COBEEmail2; }
            set
            {
                if (m_COBEEmail2 != value)
                {
                    m_COBEEmail2 = value;
                    RaisePropertyChanged(nameof(COBEEmail2));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "m")]
        public string PTCFirstName
        {
            get { return m_PTCFirstName; }
            set
            {
                if (m_PTCFirstName != value)
                {
                    m_PTCFirstName = value;
                    RaisePropertyChanged(nameof(PTCFirstName));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "y")]
        public string PTCLastName
        {
            get { return m_PTCLastName; }
            set
            {
                if (m_PTCLastName != value)
                {
                    m_PTCLastName = value;
                    RaisePropertyChanged(nameof(PTCLastName));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "n")]
        public string PTCPhone
        {
            get { return m_PTCPhone; }
            set
            {
                if (m_PTCPhone != value)
                {
                    m_PTCPhone = value;
                    RaisePropertyChanged(nameof(PTCPhone));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "o")]
        public string PTCEmail
        {
            get { return m_PTCEmail; }
            set
            {
                if (m_PTCEmail != value)
                {
                    m_PTCEmail = value;
                    RaisePropertyChanged(nameof(PTCEmail));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "ab")]
        public string PTCEmail2
        {
            get { return m_PTCEmail2; }
            set
            {
                if (m_PTCEmail2 != value)
                {
                    m_PTCEmail2 = value;
                    RaisePropertyChanged(nameof(PTCEmail2));
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "p")]
        public string Notes
        {
            get { return m_Notes; }
            set
            {
                if (m_Notes != value)
                {
                    m_Notes = value;
                    RaisePropertyChanged(nameof(Notes));
                }
            }
        }

        /// <summary>
        /// Delete resets this to NotRequested, the same value the field starts with.
        /// </summary>
        [JsonProperty(PropertyName = "q")]
        public CircuitSharedCongregationStatuses Status
        {
            get { return m_Status; }
            set
            {
                if (m_Status != value)
                {
                    m_Status = value;
                    RaisePropertyChanged(nameof(Status));
                }
            }
        }

        [JsonProperty(PropertyName = "t")]
        public bool Shared
        {
            get { return m_Shared; }
            set
            {
                if (m_Shared != value)
                {
                    m_Shared = value;
                    RaisePropertyChanged(nameof(Shared));
                }
            }
        }

        /// <summary>
        /// The setter compares references, so adding or removing items in the existing list raises
        /// nothing. Only assigning a different list notifies.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public List<CongregationEvent> Events
        {
            get { return m_Events; }
            set
            {
                if (m_Events != value)
                {
                    m_Events = value;
                    RaisePropertyChanged(nameof(Events));
                }
            }
        }

        [JsonProperty(PropertyName = "ad")]
        public int MaximumAwaySpeakersPerWeek
        {
            get { return m_MaximumAwaySpeakersPerWeek; }
            set
            {
                if (m_MaximumAwaySpeakersPerWeek != value)
                {
                    m_MaximumAwaySpeakersPerWeek = value;
                    RaisePropertyChanged(nameof(MaximumAwaySpeakersPerWeek));
                }
            }
        }

        [JsonProperty(PropertyName = "z")]
        public CircuitSharedTypes Type
        {
            get { return m_Type; }
            set
            {
                if (m_Type != value)
                {
                    m_Type = value;
                    RaisePropertyChanged(nameof(Type));
                }
            }
        }

        /// <summary>
        /// Kept separately from CircuitID. Delete leaves it untouched while it resets CircuitID.
        /// </summary>
        [JsonProperty(PropertyName = "ac")]
        public string SyncCircuitID
        {
            get { return m_SyncCircuitID; }
            set
            {
                if (m_SyncCircuitID != value)
                {
                    m_SyncCircuitID = value;
                    RaisePropertyChanged(nameof(SyncCircuitID));
                }
            }
        }

        /// <summary>
        /// None of the JsonIgnore properties from here down raise PropertyChanged, so views bound
        /// to them are not told of changes made in code.
        /// </summary>
        [JsonIgnore]
        public string EncryptedCOBEInformation
        {
            get { return m_EncryptedCOBEInformation; }
            set
            {
                m_EncryptedCOBEInformation = value;
            }
        }

        [JsonIgnore]
        public string DecryptedCOBEInformation
        {
            get { return m_DecryptedCOBEInformation; }
            set
            {
                m_DecryptedCOBEInformation = value;
            }
        }

        [JsonIgnore]
        public string EncryptedPTCInformation
        {
            get { return m_EncryptedPTCInformation; }
            set
            {
                m_EncryptedPTCInformation = value;
            }
        }

        [JsonIgnore]
        public string DecryptedPTCInformation
        {
            get { return m_DecryptedPTCInformation; }
            set
            {
                m_DecryptedPTCInformation = value;
            }
        }

        [JsonIgnore]
        public string EncryptedPTCEmail
        {
            get { return m_EncryptedPTCEmail; }
            set
            {
                m_EncryptedPTCEmail = value;
            }
        }

        [JsonIgnore]
        public string DecryptedPTCEmail
        {
            get { return m_DecryptedPTCEmail; }
            set
            {
                m_DecryptedPTCEmail = value;
            }
        }

        [JsonIgnore]
        public bool SendToApp
        {
            get { return m_SendToApp; }
            set
            {
                m_SendToApp = value;
            }
        }

        [JsonIgnore]
        public bool IsLocalCongregation
        {
            get { return m_IsLocalCongregation; }
            set
            {
                m_IsLocalCongregation = value;
            }
        }

        /// <summary>
        /// Zero until set. It does not survive serialization.
        /// </summary>
        [JsonIgnore]
        public int ImportID
        {
            get { return m_ImportID; }
            set
            {
                m_ImportID = value;
            }
        }

        /// <summary>
        /// An auto-property with no change notification, so a bound view is not told when code
        /// changes it.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Makes the person a new public speaker of this congregation and saves the speaker.
        /// </summary>
        public void AddSpeaker(Person person)
        {
            // The cast uses as with ?., so if Application.Current is null or not an
            // NwsApplication, data is null and the next call on it throws NullReferenceException.
            // The method therefore needs the running NwsApplication.
            var data = (System.Windows.Application.Current as PublicSpeakerSharing.NwsApplication)?.NWSDataObject;
            // The congregation ID is set before the save, so the stored speaker carries this
            // record's ID. Any congregation ID the person had is overwritten.
            person.CongregationID = ID;
            // GenerateSpeakerId always replaces the person's ID, so a person who already had one
            // is given a new one.
            person.ID = data.GenerateSpeakerId();
            data.SavePublicSpeaker(person, false);
        }
    }
}
