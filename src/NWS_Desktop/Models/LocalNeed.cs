/*
 * Models a local need with a title and description. It syncs under short JSON keys and is
 * soft-deleted by copying the title into DeleteLog, blanking both texts and setting an expiry
 * date.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using System;

using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class LocalNeed : ObservableObject, ISyncableEntity
    {
        private int id = 0;
        /// <summary>
        /// Unlike most properties here, ID raises no change notification when set.
        /// </summary>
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

        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Title;
            Timestamp = timestamp;

            // Title is blanked only after it has been copied into DeleteLog above.
            Title =
            Description = string.Empty;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        private string title = string.Empty;

        /// <summary>
        /// DefaultValue("") tells Json.NET that an empty title is the default; this matters only
        /// when the serializer's default handling skips or populates default values.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "a")]
        public string Title
        {
            get { return title; }
            set { if (title != value) { title = value; RaisePropertyChanged(); } }
        }

        private string description = string.Empty;

        [DefaultValue("")]
        [JsonProperty(PropertyName = "b")]
        public string Description
        {
            get { return description; }
            set { if (description != value) { description = value; RaisePropertyChanged(); } }
        }

        private bool sendToApp = false;

        /// <summary>
        /// Not serialized and set without notification, so it holds only in-memory state.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp
        {
            get { return sendToApp; }
            set { sendToApp = value; }
        }
    }
}
