/*
 * Holds one territory campaign record, with a name, start and end dates and an active flag, as a
 * bindable object that is written to and read from JSON under short keys. The Name, date, Active
 * and ExpiryDate setters call RaisePropertyChanged only when the value actually differs, while ID,
 * Timestamp, Deleted and DeleteLog are plain stores. Delete turns the record into a tombstone: it
 * flags it, keeps the old name in DeleteLog, stamps the given timestamp, blanks the content and
 * sets an expiry date a fixed number of days ahead.
 */
using MicroMvvm;
using System;
using System.Linq;

namespace NWS_Desktop.Models
{
    // Territory Campaigns represent the date ranges on territories are checked out and marked as worked.
    public class TerritoryCampaign : ObservableObject, ISyncableEntity
    {
        // private instance variables

        private int id = 0;
        /// <summary>
        /// Only changes when a caller sets it or Delete copies its argument in; this class never
        /// generates a timestamp itself.
        /// </summary>
        private long timestamp = 0;
        private bool deleted = false;
        /// <summary>
        /// Null until Delete sets it, and it is serialized through NullableDateTimeConverter.
        /// </summary>
        private DateTime? expiryDate = null;

        private string deleteLog = string.Empty;

        private string name = string.Empty;
        /// <summary>
        /// MinValue serves as the blank date: a new campaign starts with it, and Delete resets both
        /// dates to it.
        /// </summary>
        private DateTime startDate = DateTime.MinValue;
        private DateTime endDate = DateTime.MinValue;
        private bool active = false;

        // default constructor
        public TerritoryCampaign() { }

        // Properties

        // The database ID for the campaign
        public int ID
        {
            // Has no JsonProperty attribute, so it is serialized under its own name ID rather than
            // a short key.
            get { return id; }
            set
            {
                id = value;
            }
        }

        // Timestamp to track when an item has been updated
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return timestamp; }
            set
            {
                timestamp = value;
            }
        }

        // Boolean flag for a deleted record
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return deleted; }
            set
            {
                deleted = value;
            }
        }

        // Date value when the deleted record is permanently removed from the database
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        [Newtonsoft.Json.JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set
            {
                // Lifted comparison on DateTime?: null compared with null counts as equal, so
                // setting null twice raises nothing, while going from null to a date or back does.
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged("ExpiryDate");
                }
            }
        }
        /// <summary>
        /// Written under the key log, and unlike the content setters this one raises no
        /// property-change notification.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return deleteLog; }
            set { deleteLog = value; }
        }

        // Method to mark an item as deleted
        public void Delete(long timestamp)
        {
            Deleted = true;
            // Must run before Name is cleared below, otherwise the log would capture the empty
            // string instead of the old name.
            DeleteLog = Name;
            Timestamp = timestamp;

            Name = string.Empty;
            // The chained assignment sets EndDate first, then StartDate, both to MinValue, and
            // each setter notifies only if its date actually changed. Active keeps its current
            // value.
            StartDate = EndDate = DateTime.MinValue;

            // Counts from today's local date, not from the timestamp argument. For example,
            // deleting on a given day with a constant of N gives midnight of that day plus N days.
            ExpiryDate = DateTime.Today.AddDays(UI_Objects.ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        // Territory campaign name
        [System.ComponentModel.DefaultValue("")]
        [Newtonsoft.Json.JsonProperty(PropertyName = "a")]
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        // Campaign start date
        [Newtonsoft.Json.JsonProperty(PropertyName = "b")]
        [Newtonsoft.Json.JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                if (startDate != value)
                {
                    startDate = value;
                    RaisePropertyChanged("StartDate");
                }
            }
        }

        // Campaign end date
        [Newtonsoft.Json.JsonProperty(PropertyName = "c")]
        [Newtonsoft.Json.JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                if (endDate != value)
                {
                    endDate = value;
                    RaisePropertyChanged("EndDate");
                }
            }
        }

        // Boolean flag indicating whether the campaign is active
        [Newtonsoft.Json.JsonProperty(PropertyName = "d")]
        public bool Active
        {
            get { return active; }
            set
            {
                if (active != value)
                {
                    active = value;
                    RaisePropertyChanged("Active");
                }
            }
        }

        /// <summary>
        /// JsonIgnore keeps this out of JSON, so it does not survive a round trip and is false on
        /// every freshly deserialized object.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool SendToApp { get; set; } = false;
    }
}
