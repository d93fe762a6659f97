using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel;
using System.Linq;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// A named territory area that is synced in compact form, using short JSON keys and soft
    /// deletion.
    /// </summary>
    public class TerritoryArea : ObservableObject, ISyncableEntity
    {
        private int iD;

        private long timestamp;

        private bool deleted;

        private DateTime? expiryDate;

        private string deleteLog = string.Empty;

        private string name = string.Empty;

        private bool sendToApp;

        /// <summary>
        /// ID number of the individual record
        /// </summary>
        public int ID
        {
            get => iD;
            set => iD = value;
        }

        /// <summary>
        /// A unix timestamp indicating the last time the record was changed.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get => timestamp;
            set => timestamp = value;
        }

        /// <summary>
        /// Indicates the record has been marked deleted for synchronization and clean-up purposes
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get => deleted;
            set => deleted = value;
        }

        /// <summary>
        /// Indicates the date the record should be expunged from the server
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get => expiryDate;
            set
            {
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged($"{nameof(ExpiryDate)}");
                }
            }
        }

        /// <summary>
        /// Retains the original values after an item is mark deleted for logging purposes
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get => deleteLog;
            set => deleteLog = value;
        }

        /// <summary>
        /// Call this before saving a deleted record to the server or db
        /// </summary>
        /// <param name="timestamp">A unix timestamp of the moment in time</param>
        public void Delete(long timestamp)
        {
            // Deleted and Timestamp are set before Name is cleared, so anything listening to the
            // Name change sees a record already marked deleted with the new timestamp.
            Deleted = true;
            // The name is kept in the log before it is blanked, because a deleted area keeps no
            // other record of what it was called.
            DeleteLog = Name;
            Timestamp = timestamp;
            // Clearing the name means synced deleted records carry no readable data. Only the ID
            // and the log identify them.
            Name = string.Empty;
            // Deleted areas expire a fixed number of days after today, no matter how old the area
            // itself was.
            ExpiryDate = DateTime.Today.AddDays(UI_Objects.ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// With Name empty (as after Delete), default value handling can leave the "a" key out of
        /// the JSON entirely.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "a")]
        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged($"{nameof(Name)}");
                }
            }
        }

        /// <summary>
        /// This flag stays local and is never written to the synced JSON.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp
        {
            get { return sendToApp; }
            set { sendToApp = value; }
        }
    }
}
