/*
 * Holds one family record as a syncable model that raises change notices, and Json.NET writes it
 * under short keys. ID, Timestamp, Deleted and DeleteLog simply store their values and raise no
 * notice. ExpiryDate, FamilyHeadID and Name raise a notice only when the value actually changes.
 * Delete turns the record into a tombstone: it flags it, keeps the old name in DeleteLog, stamps
 * the caller's timestamp, blanks the content and sets an expiry a fixed number of days from today.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class Family : ObservableObject, ISyncableEntity
    {
        private int _id;
        private long _timestamp;
        private bool _deleted;
        private DateTime? _expiryDate;
        private string _deleteLog = string.Empty;

        public Family()
        {
            
        }

        #region SendToCloud

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// DefaultValueHandling.Include makes Json.NET write this value even when it is 0,
        /// overriding any serializer-wide setting that drops default values.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        /// <summary>
        /// Written even when false, so a record that is not deleted still carries the flag in its
        /// JSON.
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
        /// Name is copied into DeleteLog before it is blanked; doing these steps the other way
        /// round would log an empty string. FamilyHeadID is reset to 0 and raises its own change
        /// notice.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Name;
            Timestamp = timestamp;

            Name = string.Empty;
            FamilyHeadID = 0;

            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        [JsonProperty(PropertyName = "a")]
        public int FamilyHeadID
        {
            get { return _familyHeadID; }
            set
            {
                if (_familyHeadID != value)
                {
                    _familyHeadID = value;
                    RaisePropertyChanged(nameof(FamilyHeadID));
                }
            }
        }
        private int _familyHeadID;

        [JsonProperty(PropertyName = "b"), DefaultValue("")]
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

        /// <summary>
        /// The DefaultValue of 2 must match the field initializer. When defaults are left out on
        /// write, a reader keeps the initializer's value, so a mismatch would change FamilyType on
        /// a round trip.
        /// </summary>
        [JsonProperty(PropertyName = "c"), DefaultValue(2)]
        public int FamilyType
        {
            get { return _familyType; }
            set
            {
                if (_familyType != value)
                {
                    _familyType = value;
                    RaisePropertyChanged(nameof(FamilyType));
                }
            }
        }
        private int _familyType = 2;

        #endregion

        #region Other

        /// <summary>
        /// JsonIgnore keeps SendToApp and ImportID out of the JSON in both directions, and their
        /// setters raise no change notice.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp
        {
            get { return _sendToApp; }
            set { _sendToApp = value; }
        }
        private bool _sendToApp;

        [JsonIgnore]
        public int ImportID
        {
            get { return _importID; }
            set { _importID = value; }
        }
        private int _importID;

        #endregion
    }
}
