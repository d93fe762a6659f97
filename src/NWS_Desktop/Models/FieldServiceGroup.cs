using System;
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// A field service group of the congregation; persons name it by ID.
    /// </summary>
    public class FieldServiceGroup : ObservableObject, ISyncableEntity
    {
        public int ID { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? ExpiryDate { get; set; }

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get; set; } = string.Empty;

        /// <summary>
        /// Soft delete: the record stays, marked, so that the deletion reaches the other devices,
        /// and is dropped after the deleted-data expiry period.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Name;
            Timestamp = timestamp;
            Name = string.Empty;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        public DateTime? LastVisited { get; set; }
        private string name;
        /// <summary>
        /// A name typed on the groups screen is announced, so the data object marks the groups for writing.
        /// </summary>
        public string Name { get => name; set { if (name != value) { name = value; RaisePropertyChanged(nameof(Name)); } } }
        public bool SendToApp { get; set; }
        /// <summary>
        /// IDs of the persons who oversee the group's service.
        /// </summary>
        public System.Collections.Generic.List<int> ServiceOverseers { get; set; } = new System.Collections.Generic.List<int>();
    }
}
