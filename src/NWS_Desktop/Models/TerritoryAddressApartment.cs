using System;
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// One flat of a building address (TerritoryAddressID) in a territory, with its own visit status and last five visit dates (Date1 newest).
    /// </summary>
    public class TerritoryAddressApartment : ObservableObject, ISyncableEntity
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
            DeleteLog = LogAddress;
            Timestamp = timestamp;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        [JsonIgnore]
        public string LogAddress => Number;

        [JsonIgnore]
        public bool HasNotesFromPublisher => !string.IsNullOrWhiteSpace(NotesFromPublisher);

        public DateTime? Date1 { get; set; }
        public DateTime? Date2 { get; set; }
        public DateTime? Date3 { get; set; }
        public DateTime? Date4 { get; set; }
        public DateTime? Date5 { get; set; }
        public DateTime? DateLastHome { get; set; }
        [JsonIgnore]
        public bool IsSelected { get; set; }
        public int LanguageID { get; set; }
        public string Name { get; set; }
        public int NotHomeAttempt { get; set; }
        public string Notes { get; set; }
        public string NotesFromPublisher { get; set; }
        public string Number { get; set; }
        [JsonIgnore]
        public int ParentID => TerritoryAddressID;
        public int PersonID { get; set; }
        public string Phone { get; set; }
        public bool SendToApp { get; set; }
        public int Status { get; set; }
        public int TerritoryAddressID { get; set; }
        public int TerritoryID { get; set; }
    }
}
