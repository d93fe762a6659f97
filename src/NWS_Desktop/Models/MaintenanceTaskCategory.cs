/*
 * Models a named maintenance task category. It syncs under short JSON keys and is soft-deleted by
 * moving its name into DeleteLog, blanking the name and setting an expiry date.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using System;



namespace NWS_Desktop.Models
{
    public class MaintenanceTaskCategory : ObservableObject, ISyncableEntity
    {
        private int id;

        /// <summary>
        /// Include makes ID appear in JSON even when it is 0, and Timestamp and Deleted below
        /// follow the same rule.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private string deleteLog = string.Empty;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        { get; set; }

        private DateTime? expiryDate;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set { if (expiryDate != value) { expiryDate = value; RaisePropertyChanged(); } }
        }

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return deleteLog; }
            set { deleteLog = value; }
        }

        /// <summary>
        /// The name is captured in DeleteLog before it is cleared. ExpiryDate becomes today plus
        /// the deleted-data retention constant.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Name;
            Timestamp = timestamp;
            Name = string.Empty;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        private string name = string.Empty;

        /// <summary>
        /// Setting Name raises a notification only when the new value differs.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public string Name
        {
            get { return name; }
            set { if (name != value) { name = value; RaisePropertyChanged(); } }
        }
    }
}
