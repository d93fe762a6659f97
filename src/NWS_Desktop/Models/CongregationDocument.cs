using System;
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// A document of the congregation, with an optional attachment and link, shown from DisplayAfterDate.
    /// </summary>
    public class CongregationDocument : ObservableObject, ISyncableEntity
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
            DeleteLog = Title;
            Timestamp = timestamp;
            Title = string.Empty;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        public string AttachmentDownloadURL { get; set; }
        public string AttachmentFileName { get; set; }
        public int AttachmentID { get; set; }
        public string AttachmentLocalPath { get; set; }
        public DateTime? DisplayAfterDate { get; set; }
        public DateTime? DisplayAfterDateAndTime { get; set; }
        public string Link { get; set; }
        public string LocalFileName { get; set; }
        public int Order { get; set; }
        public bool SendNotification { get; set; }
        public bool SendToApp { get; set; }
        public DateTime? SendToAppDate { get; set; }
        public string ServerFileName { get; set; }
        public string Title { get; set; }
    }
}
