/*
 * Holds one field service location (its name, address, link and notes) as a syncable model that
 * raises change notices, and Json.NET writes it under the keys a to d. The four strings start
 * empty. With DefaultValue(""), an empty value counts as the default whenever a default-omitting
 * setting is in force. Delete keeps the name in DeleteLog, flags the record with the caller's
 * timestamp, clears all four strings and sets the expiry a fixed number of days ahead.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using System;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class FieldServiceLocation : ObservableObject, ISyncableEntity
    {
        private int _id;
        private long _timestamp;
        private bool _deleted;
        private DateTime? _expiryDate;
        private string _deleteLog = string.Empty;

        public FieldServiceLocation()
        {

        }

        #region SendToCloud

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        /// <summary>
        /// Written even when false, so the JSON always carries the deleted flag.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return _deleted; }
            set { _deleted = value; }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include), JsonConverter(typeof(NullableDateTimeConverter))]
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

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return _deleteLog; }
            set { _deleteLog = value; }
        }

        /// <summary>
        /// DeleteLog must take Name before the clearing line, or it would record an empty name.
        /// Deleted and Timestamp are plain stores, so setting them raises no change notice.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Name;
            Timestamp = timestamp;

            // The chained assignment runs right to left. Name is cleared first, and the empty
            // string then flows into Address, Notes and Link. Each setter raises its own notice
            // only if its value was not already empty.
            Link = Notes = Address = Name = string.Empty;

            // The expiry counts from today's date when Delete runs, not from the timestamp passed
            // in.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        [JsonProperty(PropertyName = "a"), DefaultValue("")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }
        private string _name = string.Empty;

        [JsonProperty(PropertyName = "b"), DefaultValue("")]
        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    RaisePropertyChanged(nameof(Address));
                }
            }
        }
        private string _address = string.Empty;

        [JsonProperty(PropertyName = "c"), DefaultValue("")]
        public string Link
        {
            get { return _link; }
            set
            {
                if (_link != value)
                {
                    _link = value;
                    RaisePropertyChanged(nameof(Link));
                }
            }
        }
        private string _link = string.Empty;

        [JsonProperty(PropertyName = "d"), DefaultValue("")]
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    RaisePropertyChanged(nameof(Notes));
                }
            }
        }
        private string _notes = string.Empty;
     
        #endregion

        #region OtherCode

        /// <summary>
        /// Not part of the JSON; the flag is read and set only in memory and raises no change
        /// notice.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp
        {
            get { return _sendToApp; }
            set { _sendToApp = value; }
        }
        private bool _sendToApp;

        #endregion
    }
}
