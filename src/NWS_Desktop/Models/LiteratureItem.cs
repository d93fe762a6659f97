/*
 * Models a literature entry that can be synced and soft-deleted. Property setters raise a change
 * notification only when the value differs, and Title, ItemNumber and Symbol also refresh the
 * computed FullTitle. Json.NET reads and writes the public properties under short keys and,
 * through private wrapper properties, under long names, with both routes going through the same
 * setters. Delete blanks the content, keeps a readable trace in DeleteLog and sets an expiry date,
 * while UpdateCategory turns the CategoryName text into the numeric Category.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using System;

namespace NWS_Desktop.Models
{
    public class LiteratureItem : ObservableObject, ISyncableEntity
    {
        private int id;
        public int ID
        {
            get { return id; }
            set { if (id != value) { id = value; RaisePropertyChanged(); } }
        }

        private string categoryName = string.Empty;

        /// <summary>
        /// Include makes Json.NET write Timestamp even when it is 0 and Deleted even when false, so
        /// a sync record carries both values whatever default handling the serializer uses.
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
        /// FullTitle is copied into DeleteLog before the fields it is built from are blanked;
        /// reversing that order would leave an empty log. ExpiryDate becomes today plus the
        /// deleted-data retention constant.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = FullTitle;
            Timestamp = timestamp;
            ItemNumber =
            Symbol =
            Title = string.Empty;
            Category = 0;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        private bool inbuilt;

        /// <summary>
        /// Inbuilt is stored without raising a change notification.
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public bool Inbuilt
        {
            get { return inbuilt; }
            set { inbuilt = value; }
        }

        [JsonIgnore]
        public string CategoryName
        {
            get { return categoryName; }
            set { categoryName = value; }
        }

        private int category;

        [JsonProperty(PropertyName = "a")]
        public int Category
        {
            get { return category; }
            set { if (category != value) { category = value; RaisePropertyChanged(); } }
        }

        private string itemNumber;

        [JsonProperty(PropertyName = "b")]
        public string ItemNumber
        {
            get { return itemNumber; }
            set { if (itemNumber != value) { itemNumber = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(FullTitle)); } }
        }

        private string symbol;

        [JsonProperty(PropertyName = "c")]
        public string Symbol
        {
            get { return symbol; }
            set { if (symbol != value) { symbol = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(FullTitle)); } }
        }

        private string title = string.Empty;

        [JsonProperty(PropertyName = "d")]
        public string Title
        {
            get { return title; }
            set { if (title != value) { title = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(FullTitle)); } }
        }

        /// <summary>
        /// Built only from the parts that are non-empty: ItemNumber "12", Title "Tides" and Symbol
        /// "T1" give "12. Tides (T1)", and with only Title set it is just the title. It is not
        /// serialized and is recomputed on each read.
        /// </summary>
        [JsonIgnore]
        public string FullTitle
        {
            get
            {
                var fullTitle = string.Empty;

                if (!string.IsNullOrEmpty(ItemNumber))
                {
                    fullTitle += ItemNumber + ". ";
                }
                if (!string.IsNullOrEmpty(Title))
                {
                    fullTitle += Title;
                }
                if (!string.IsNullOrEmpty(Symbol))
                {
                    fullTitle += " (" + Symbol + ")";
                }

                return fullTitle;
            }
        }



        /// <summary>
        /// Json.NET also picks up these private properties because they carry JsonProperty, so
        /// input that uses long names such as "itemNumber" lands in the same public setters as the
        /// short keys.
        /// </summary>
        [JsonProperty("id")]
        private int __id
        {
            get { return ID; }
            set { ID = value; }
        }

        [JsonProperty("categoryName")]
        private string __categoryName
        {
            get { return CategoryName; }
            // A null categoryName in JSON becomes an empty string, so CategoryName stays non-null
            // for UpdateCategory.
            set { CategoryName = value ?? string.Empty; }
        }

        [JsonProperty("itemNumber")]
        private string __itemNumber
        {
            get { return ItemNumber; }
            set { ItemNumber = value; }
        }

        [JsonProperty("symbol")]
        private string __symbol
        {
            get { return Symbol; }
            set { Symbol = value; }
        }

        [JsonProperty("title")]
        private string __title
        {
            get { return Title; }
            set { Title = value; }
        }

        [JsonProperty("inbuilt")]
        private bool __inbuilt
        {
            get { return Inbuilt; }
            set { Inbuilt = value; }
        }

        [JsonProperty("deleteLog")]
        private string __deleteLog
        {
            get { return DeleteLog; }
            // Same null-to-empty rule for the delete log.
            set { DeleteLog = value ?? string.Empty; }
        }


        /// <summary>
        /// Maps CategoryName to 0–6 using ordinal, case-sensitive comparison: "Lights" gives 1,
        /// while "lights", an empty name or any unlisted text falls through to 6.
        /// </summary>
        public void UpdateCategory()
        {
            if (CategoryName == "Chart")
                Category = 0;
            else if (CategoryName == "Lights")
                Category = 1;
            else if (CategoryName == "Notice to Mariners")
                Category = 2;
            else if (CategoryName == "Other")
                Category = 3;
            else if (CategoryName == "Administration")
                Category = 4;
            else if (CategoryName == "Legislation")
                Category = 5;
            else
                Category = 6;

        }
    }
}
