/*
 * A circuit record, synced and data-bound like other ISyncableEntity models, that stores its name,
 * status, shared type and disabled flag under short JSON keys. Deletion blanks these values, keeps
 * the former name in DeleteLog and sets an expiry date for the tombstone. Country and Region exist
 * only in memory and never reach the JSON.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
	public class Circuit : ObservableObject, ISyncableEntity
    {
        /// <summary>
        /// Unlike the integer IDs of other models, a circuit is keyed by a string, and changing it
        /// raises PropertyChanged.
        /// </summary>
        private string _ID;
        public string ID
        {
            get { return _ID; }
            set { if (_ID != value) { _ID = value; RaisePropertyChanged(nameof(ID)); } }
        }

        private long _timestamp;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        private bool _deleted = false;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return _deleted; }
            set { _deleted = value; }
        }

        private DateTime? _expiryDate;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                if (_expiryDate != value)
                {
                    _expiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        private string _deleteLog = string.Empty;
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return _deleteLog; }
            set { _deleteLog = value; }
        }

        /// <summary>
        /// Marks the circuit as deleted but keeps the object, stamping the sync timestamp and
        /// setting the retention expiry so that other copies can learn of the deletion.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            // Copied before Name is cleared two lines below, so the log keeps the circuit's
            // readable name.
            DeleteLog = Name;
            Timestamp = timestamp;
            Name = String.Empty;
            // Status, Disabled and Type are returned to fixed neutral values, so a tombstone
            // carries no sharing state: not requested, enabled, and of the Guest type.
            Status = CircuitSharedCongregationStatuses.NotRequested;
            Disabled = false;
            Type = CircuitSharedTypes.Guest;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        private string _name = string.Empty;
        [JsonProperty(PropertyName = "a")]
        [DefaultValue("")]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; RaisePropertyChanged(nameof(Name)); } }
        }

        private string _country;
        /// <summary>
        /// JsonIgnore keeps Country and Region out of the serialized form, and their setters raise
        /// no change notification.
        /// </summary>
        [JsonIgnore]
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }

        private string _region;
        [JsonIgnore]
        public string Region
        {
            get { return _region; }
            set { _region = value; }
        }

        private CircuitSharedCongregationStatuses _status;
        /// <summary>
        /// The keys skip "b" and "d". Status, Type and Disabled are stored under "c", "f" and "e".
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public CircuitSharedCongregationStatuses Status
        {
            get { return _status; }
            set { if (_status != value) { _status = value; RaisePropertyChanged(nameof(Status)); } }
        }

        private CircuitSharedTypes _type;
        [JsonProperty(PropertyName = "f")]
        public CircuitSharedTypes Type
        {
            get { return _type; }
            set { if (_type != value) { _type = value; RaisePropertyChanged(nameof(Type)); } }
        }

        private bool _disabled;
        [JsonProperty(PropertyName = "e")]
        public bool Disabled
        {
            get { return _disabled; }
            set { if (_disabled != value) { _disabled = value; RaisePropertyChanged(nameof(Disabled)); } }
        }
    }
}
