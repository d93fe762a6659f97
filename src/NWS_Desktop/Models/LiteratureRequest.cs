/*
 * Models a literature request that syncs under short JSON keys and supports soft deletion. Setters
 * raise a notification only when the value changes. Delete writes a log from the request's date
 * and person before zeroing the content fields, and it sets an expiry date so the deleted record
 * can later be dropped. AppImportID is held only in memory and is never serialized.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using System;

namespace NWS_Desktop.Models
{
    public class LiteratureRequest : ObservableObject, ISyncableEntity
    {
        private int id;
        /// <summary>
        /// ID has no JsonProperty, so it is serialized under its own name "ID", unlike the lettered
        /// keys below.
        /// </summary>
        public int ID
        {
            get { return id; }
            set { if (id != value) { id = value; RaisePropertyChanged(); } }
        }

        private string appImportID;

        /// <summary>
        /// Include makes Timestamp and Deleted appear in JSON even at 0 and false.
        /// </summary>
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

        private string deleteLog = string.Empty;

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return deleteLog; }
            set { deleteLog = value; }
        }

        /// <summary>
        /// DeleteLog is the date in yyyy-MM-dd form, a bar, and then the person ID, for example a
        /// date followed by "|7". It must be built before PersonID is reset to 0. Date itself is
        /// not cleared. The chained assignments set three strings to empty and five integers to 0.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Date.ToString("yyyy-MM-dd") + "|" + PersonID.ToString();
            Timestamp = timestamp;
            LiteratureItemFreeText =
            Language =
            Notes = string.Empty;
            LiteratureItemCategory =
            LiteratureItemID =
            PersonID =
            Quantity =
            Status = 0;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        private DateTime date;
        [JsonProperty(PropertyName = "a")]
        [JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get { return date; }
            set { if (date != value) { date = value; RaisePropertyChanged(); } }
        }

        private int literatureItemCategory;
        [JsonProperty(PropertyName = "b")]
        public int LiteratureItemCategory
        {
            get { return literatureItemCategory; }
            set { if (literatureItemCategory != value) { literatureItemCategory = value; RaisePropertyChanged(); } }
        }

        private int literatureItemID;
        [JsonProperty(PropertyName = "c")]
        public int LiteratureItemID
        {
            get { return literatureItemID; }
            set { if (literatureItemID != value) { literatureItemID = value; RaisePropertyChanged(); } }
        }
        private string literatureItemFreeText = string.Empty;
        [JsonProperty(PropertyName = "d")]
        public string LiteratureItemFreeText
        {
            get { return literatureItemFreeText; }
            set { if (literatureItemFreeText != value) { literatureItemFreeText = value; RaisePropertyChanged(); } }
        }

        private int personID;
        [JsonProperty(PropertyName = "e")]
        public int PersonID
        {
            get { return personID; }
            set { if (personID != value) { personID = value; RaisePropertyChanged(); } }
        }

        private string language = string.Empty;
        [JsonProperty(PropertyName = "f")]
        public string Language
        {
            get { return language; }
            set { if (language != value) { language = value; RaisePropertyChanged(); } }
        }

        private int quantity;
        [JsonProperty(PropertyName = "g")]
        public int Quantity
        {
            get { return quantity; }
            set { if (quantity != value) { quantity = value; RaisePropertyChanged(); } }
        }

        private string notes = string.Empty;
        [JsonProperty(PropertyName = "h")]
        public string Notes
        {
            get { return notes; }
            set { if (notes != value) { notes = value; RaisePropertyChanged(); } }
        }

        private int status;
        [JsonProperty(PropertyName = "i")]
        public int Status
        {
            get { return status; }
            set { if (status != value) { status = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// Marked JsonIgnore, so an import ID set here does not survive a save and reload through
        /// JSON. The setter raises no notification.
        /// </summary>
        [JsonIgnore]
        public string AppImportID
        {
            get { return appImportID; }
            set { appImportID = value; }
        }
    }
}
