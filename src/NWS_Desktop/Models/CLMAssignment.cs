/*
 * An observable, syncable record assigning a person to a program part on a date, serialized to
 * JSON under short property names. Changing Date recomputes ExpiryDate through SetExpiryDate.
 * Delete turns the record into a tombstone: it keeps a readable log line, resets the identifying
 * fields to their defaults and sets expiry from today. Most setters raise change notifications
 * only when the value actually differs.
 */
namespace NWS_Desktop.Models
{
    using System;
    using System.ComponentModel;
    using Newtonsoft.Json;
    using NWS_Desktop.Helpers;
    using NWS_Desktop.UI_Objects;
    using NWS_Desktop.UI_Objects.Enums;
    public class CLMAssignment : MicroMvvm.ObservableObject, ISyncableEntity
    {
        public CLMAssignment()
        {

        }

        private int _id = 0;
        public int ID { get => _id; set => _id = value; }

        private string _deleteLog = string.Empty;

        private long _timestamp = 0;
        /// <summary>
        /// Include makes the serializer write Timestamp even when it is zero, so the value is
        /// always present in the JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp { get => _timestamp; set => _timestamp = value; }

        private bool _deleted = false;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted { get => _deleted; set => _deleted = value; }

        private DateTime? _expiryDate;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate { get => _expiryDate; set { if (_expiryDate != value) { _expiryDate = value; RaisePropertyChanged(nameof(ExpiryDate)); } } }

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get => _deleteLog; set => _deleteLog = value; }
        /// <summary>
        /// Deleted is set first so that the Date reset below calls SetExpiryDate in its deleted
        /// branch, which does not compute expiry from the new Date.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;

            // Built before Date is reset, so it records the real date rather than
            // DateTime.MinValue. The date is formatted as day, abbreviated month and four-digit
            // year, then joined with the part type name and person ID by " - ".
            DeleteLog = Date.ToString("dd MMM yyyy") + " - " + PartType.ToString() + " - " + PersonID.ToString();

            Timestamp = timestamp;
            Date = DateTime.MinValue;
            LanguageGroupID = -2;
            School = 1;

            // Set explicitly because the Date setter does not run if Date was already MinValue. It
            // also replaces any expiry kept by the deleted branch of SetExpiryDate.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }
        /// <summary>
        /// A live record expires a fixed number of days after its Date, falling back to today plus
        /// the deleted-data period when that result fails HasValidExpiryDate. A deleted record
        /// keeps its current expiry unless it fails the check.
        /// </summary>
        public void SetExpiryDate()
        {
            if (!Deleted)
            {
                ExpiryDate = Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_CLM_SCHEDULE);

                if (!ExpiryDate.HasValidExpiryDate())
                {
                    ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }
            }
            else if (Deleted)
            {
                if (!ExpiryDate.HasValidExpiryDate())
                {
                    ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }

            }
        }

        private DateTime _date;
        [JsonProperty(PropertyName = "a")]
        [JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get => _date; set
            {
                if (_date != value)
                {
                    _date = value;

                    RaisePropertyChanged(nameof(Date));
                    // Raised by name for an Infotip member that depends on Date.
                    RaisePropertyChanged("Infotip");
                    // Called after _date is updated so the expiry uses the new date.
                    SetExpiryDate();
                }
            }
        }

        /// <summary>
        /// Delete writes this same -2 back, and School's 1, so a tombstone carries the default
        /// values.
        /// </summary>
        private int _languageGroupID = -2;
        [DefaultValue(-2)]
        [JsonProperty(PropertyName = "g")]
        public int LanguageGroupID { get => _languageGroupID; set { if (_languageGroupID != value) { _languageGroupID = value; RaisePropertyChanged(nameof(LanguageGroupID)); } } }
        private int _personID;
        [JsonProperty(PropertyName = "b")]
        public int PersonID { get => _personID; set { if (_personID != value) { _personID = value; RaisePropertyChanged(nameof(PersonID)); } } }

        private PartTypes _partType;
        [JsonProperty(PropertyName = "c")]
        public PartTypes PartType { get => _partType; set { if (_partType != value) { _partType = value; RaisePropertyChanged(nameof(PartType)); RaisePropertyChanged("Infotip"); } } }

        private int _school = 1;
        [DefaultValue(1)]
        [JsonProperty(PropertyName = "e")]
        public int School { get => _school; set { if (_school != value) { _school = value; RaisePropertyChanged(nameof(School)); RaisePropertyChanged("Infotip"); } } }

        private bool _online = false;
        [JsonProperty(PropertyName = "i")]
        public bool Online
        {
            get => _online; set
            {
                if (_online != value)
                {
                    _online = value;
                    RaisePropertyChanged(nameof(Online));
                }
            }
        }

        private bool _draft = false;
        [JsonProperty(PropertyName = "h")]
        public bool Draft
        {
            get => _draft; set
            {
                if (_draft != value)
                {
                    _draft = value;
                    RaisePropertyChanged(nameof(Draft));
                }
            }
        }

        private bool _sendToApp = false;
        /// <summary>
        /// JsonIgnore keeps SendToApp out of the JSON, and its setter raises no change
        /// notification.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp { get => _sendToApp; set => _sendToApp = value; }
    }
}
