/*
 * Models one public witnessing location as an observable object whose change notifications feed
 * bound views, with Newtonsoft.Json attributes that map most properties to short JSON keys.
 * Bookkeeping members (ID, Timestamp, Deleted, ExpiryDate, DeleteLog) sit beside the location
 * data. Delete keeps the object but marks it deleted and clears its content. The shift and
 * disabled-date collections are meant to be changed through the Add, Update and Remove helpers,
 * which raise PropertyChanged for the whole collection, because the property setters only notify
 * when a different instance is assigned.
 */
using MicroMvvm;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace NWS_Desktop.Models
{
    public class PublicWitnessingLocation : ObservableObject, ISyncableEntity
    {
        #region Firestore

        private int id;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private long timestamp;
        /// <summary>
        /// DefaultValueHandling.Include makes Newtonsoft write Timestamp even when it is 0,
        /// whatever the serializer's default-value setting.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        private bool deleted;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        private DateTime? expiryDate;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include), JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set
            {
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged("ExpiryDate");
                }
            }
        }

        private string deleteLog = string.Empty;
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return deleteLog; }
            set { deleteLog = value; }
        }

        /// <summary>
        /// Order matters here: DeleteLog reads LocationID before it is reset to 0, so moving the
        /// reset earlier would log ID 0. The expiry is counted in DATA_EXPIRY_DAYS_DELETED_DATA
        /// days from today's date, not from the timestamp argument.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = "Deleted Public Witnessing Location ID: " + LocationID;
            Timestamp = timestamp;
            CartNumber = Notes = string.Empty;
            LocationID = 0;
            // With both dates at DateTime.MinValue, IsAvailableNow becomes false, because today is
            // later than AvailableTo.
            AvailableFrom = AvailableTo = DateTime.MinValue;
            // New instances replace the collections, so code still holding the old collection
            // keeps its old contents. The setters raise PropertyChanged for the swap.
            PublicWitnessingShifts = new ObservableCollection<WitnessingSlot>();
            DisabledDates = new List<DateTime>();
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        private string cartNumber = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "a")]
        public string CartNumber
        {
            get { return cartNumber; }
            set
            {
                if (cartNumber != value)
                {
                    cartNumber = value;
                    RaisePropertyChanged("CartNumber");
                }
            }
        }

        private int locationID;
        [JsonProperty(PropertyName = "b")]
        public int LocationID
        {
            get { return locationID; }
            set
            {
                if (locationID != value)
                {
                    locationID = value;
                    RaisePropertyChanged("LocationID");
                }
            }
        }

        private DateTime availableFrom;
        [JsonProperty(PropertyName = "g"), JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime AvailableFrom
        {
            get { return availableFrom; }
            set
            {
                if (availableFrom != value)
                {
                    availableFrom = value;
                    RaisePropertyChanged("AvailableFrom");
                    // IsAvailableNow is computed from both dates, so each date setter also raises
                    // its change so that bindings read it again.
                    RaisePropertyChanged("IsAvailableNow");
                }
            }
        }

        private DateTime availableTo;
        [JsonProperty(PropertyName = "h"), JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime AvailableTo
        {
            get { return availableTo; }
            set
            {
                if (availableTo != value)
                {
                    availableTo = value;
                    RaisePropertyChanged("AvailableTo");
                    RaisePropertyChanged("IsAvailableNow");
                }
            }
        }

        [JsonIgnore]
        public bool IsAvailableNow
        {
            get
            {
                // The check is inclusive at both ends and compares calendar days only. If
                // AvailableFrom and AvailableTo are both today at any time of day, the result is
                // true. It is evaluated on each read and raises no change when the day rolls over.
                return DateTime.Now.Date >= AvailableFrom.Date && DateTime.Now.Date <= AvailableTo.Date;
            }
        }

        private string notes = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "c")]
        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    RaisePropertyChanged("Notes");
                }
            }
        }

        private ObservableCollection<WitnessingSlot> publicWitnessingShifts = new ObservableCollection<WitnessingSlot>();
        [JsonProperty(PropertyName = "d")]
        public ObservableCollection<WitnessingSlot> PublicWitnessingShifts
        {
            get { return publicWitnessingShifts; }
            set
            {
                // This is a reference comparison: assigning the same collection instance raises
                // nothing, even if its contents changed.
                if (publicWitnessingShifts != value)
                {
                    publicWitnessingShifts = value;
                    RaisePropertyChanged("PublicWitnessingShifts");
                }
            }
        }

        /// <summary>
        /// A plain List raises no change events of its own. Edits should go through AddDisabledDate
        /// or RemoveDisabledDate, or be followed by UpdateDisabledDate, so that bindings see them.
        /// </summary>
        private List<DateTime> disabledDates = new List<DateTime>();
        [JsonProperty(PropertyName = "f", ItemConverterType = typeof(DateOnlyJsonConverter2))]
        public List<DateTime> DisabledDates
        {
            get { return disabledDates; }
            set
            {
                if (disabledDates != value)
                {
                    disabledDates = value;
                    RaisePropertyChanged("DisabledDates");
                }
            }
        }

        public void AddPublicWitnessingShift(WitnessingSlot publicWitnessingShift)
        {
            // There is no duplicate check, so the same slot can be added twice.
            PublicWitnessingShifts.Add(publicWitnessingShift);

            RaisePropertyChanged("PublicWitnessingShifts");
        }

        public void UpdatePublicWitnessingShift()
        {
            // Used when one value on a property updated
            RaisePropertyChanged("PublicWitnessingShifts");
        }

        public void RemovePublicWitnessingShift(WitnessingSlot publicWitnessingShift)
        {
            // If the slot is not in the collection, nothing is removed, but PropertyChanged is
            // still raised.
            PublicWitnessingShifts.Remove(publicWitnessingShift);

            RaisePropertyChanged("PublicWitnessingShifts");
        }

        public void AddDisabledDate(DateTime date)
        {
            // Duplicates and time-of-day parts are stored exactly as given.
            DisabledDates.Add(date);

            RaisePropertyChanged("DisabledDates");
        }

        public void UpdateDisabledDate()
        {
            RaisePropertyChanged("DisabledDates");
        }

        public void RemoveDisabledDate(DateTime date)
        {
            // Matching is on calendar day only, and every entry for that day is removed. Passing a
            // midnight value also removes an entry stored with a 14:00 time, and two copies of the
            // same day both go.
            DisabledDates.RemoveAll(a => a.Date.Date == date.Date);

            RaisePropertyChanged("DisabledDates");
        }

        #endregion Firestore

        #region Local Only

        private bool sendToApp;
        /// <summary>
        /// JsonIgnore keeps this flag out of the JSON, so it lives only in memory and is false on
        /// every freshly deserialized object.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp
        {
            get { return sendToApp; }
            set { sendToApp = value; }
        }

        #endregion Local Only
    }
}
