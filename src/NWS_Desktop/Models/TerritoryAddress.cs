using System;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// An address of a territory (TerritoryID): its place, visit status with the last five visit dates (Date1 newest), notes and language. The flats of a building are TerritoryAddressApartment records naming it by TerritoryAddressID.
    /// </summary>
    public class TerritoryAddress : ObservableObject, ISyncableEntity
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

        /// <summary>
        /// The address as one line for logs and lists, e.g. "12 Main Street, Springfield".
        /// </summary>
        [JsonIgnore]
        public string LogAddress => string.Join(", ", new[] { ((Number ?? "") + " " + (Street ?? "")).Trim(), Suburb }.Where(x => !string.IsNullOrWhiteSpace(x)));

        [JsonIgnore]
        public bool HasApartments => AddressType == (int)TerritoryAddressTypes.Apartment;

        [JsonIgnore]
        public bool HasCoordinates => Latitude != 0 || Longitude != 0;

        [JsonIgnore]
        public bool HasNotesFromPublisher => !string.IsNullOrWhiteSpace(NotesFromPublisher);

        /// <summary>
        /// A copy that is not bound to anything, for writing the address out.
        /// </summary>
        public TerritoryAddress CreateCopyForExport()
        {
            return (TerritoryAddress)MemberwiseClone();
        }

        public int AddressType { get; set; }
        public string AppImportID { get; set; }
        public DateTime? Date1 { get; set; }
        public DateTime? Date2 { get; set; }
        public DateTime? Date3 { get; set; }
        public DateTime? Date4 { get; set; }
        public DateTime? Date5 { get; set; }
        public DateTime? DateLastHome { get; set; }
        public bool IsNeverAgain { get; set; }
        [JsonIgnore]
        public bool IsSelected { get; set; }
        public int LanguageID { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Name { get; set; }
        public int NotHomeAttempt { get; set; }
        public string Notes { get; set; }
        public string NotesFromPublisher { get; set; }
        public string Number { get; set; }
        public int PersonID { get; set; }
        public string Phone { get; set; }
        public string PostalCode { get; set; }
        public bool SendToApp { get; set; }
        public string State { get; set; }
        public int Status { get; set; }
        public string Street { get; set; }
        public string Suburb { get; set; }
        public int TerritoryID { get; set; }
    }
}
