/*
 * Models one public witnessing reservation that ties a person ID to a date, a shift ID and a
 * position, with change notification for bindings and Newtonsoft.Json attributes that map the
 * fields to short keys. It has the same bookkeeping members as the location and template models,
 * and PublicWitnessingTemplate holds a list of these objects. Delete keeps the object but marks it
 * deleted and clears most fields. EnsureExpiryDate derives an expiry from the reservation date,
 * and a copy constructor duplicates the reservation fields.
 */
using MicroMvvm;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;

using System;
using System.Globalization;

namespace NWS_Desktop.Models
{
    public class PublicWitnessingReservation : ObservableObject, ISyncableEntity
    {
        #region Firestore

        private int id;
        /// <summary>
        /// Unlike the location and template IDs, this one carries DefaultValueHandling.Include, so
        /// an ID of 0 is still written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private long timestamp;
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

        public void Delete(long timestamp)
        {
            Deleted = true;
            // The log text is built first because Date, ShiftID and Position are cleared right
            // after it. The invariant short date format makes the log read the same under any
            // machine culture. PersonID is left unchanged.
            DeleteLog = "Deleted Public Witnessing Reservation PersonID: " + PersonID + " Date: " + Date.ToString("d", CultureInfo.InvariantCulture) + " ShiftID: " + ShiftID + " Position: " + Position;
            Timestamp = timestamp;
            Date = DateTime.MinValue;
            ShiftID = Position = 0;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        #endregion Firestore

        #region Obsolete in About Version 3.1.0.317

        // No longer including time zone offset. Dates are being passed around in LocalTime without timezone or UTC
        internal void EnsureExpiryDate()
        {
            // A non-deleted reservation always gets its expiry recomputed from Date, overwriting
            // any stored value, while a deleted one keeps its own.
            if (!Deleted)
            {
                ExpiryDate = Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_WITNESSING_RESERVATION);
            }

            // This is a fallback for any value HelperMethods.HasValidExpiryDate rejects, including
            // one just computed above: it becomes DATA_EXPIRY_DAYS_DELETED_DATA days from today.
            if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
            {
                ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
        }

        #endregion Obsolete in About Version 3.1.0.317

        #region Legacy 2.5.0.060 and 3.0.0.301

        private DateTime date;
        [JsonProperty(PropertyName = "d"), JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    RaisePropertyChanged("Date");
                }
            }
        }

        private int shiftID;
        [JsonProperty(PropertyName = "sID")]
        public int ShiftID
        {
            get { return shiftID; }
            set
            {
                if (shiftID != value)
                {
                    shiftID = value;
                    RaisePropertyChanged("ShiftID");
                }
            }
        }

        private int personID;
        [JsonProperty(PropertyName = "pID")]
        public int PersonID
        {
            get { return personID; }
            set
            {
                if (personID != value)
                {
                    personID = value;
                    RaisePropertyChanged("PersonID");
                }
            }
        }

        private int position;
        [JsonProperty(PropertyName = "p")]
        public int Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    RaisePropertyChanged("Position");
                }
            }
        }

        #endregion Legacy 2.5.0.060 and 3.0.0.301

        #region Constructor

        public PublicWitnessingReservation()
        {
        }

        /// <summary>
        /// Copies only ID, Date, ExpiryDate, ShiftID, PersonID and Position. Timestamp, Deleted,
        /// DeleteLog and SendToApp start at their defaults (0, false, empty, false). A null
        /// argument throws NullReferenceException on the first read.
        /// </summary>
        public PublicWitnessingReservation(PublicWitnessingReservation publicWitnessingReservation)
        {
            // The assignments go through the setters, which raise PropertyChanged on an object
            // nothing can be subscribed to yet.
            ID = publicWitnessingReservation.ID;
            Date = publicWitnessingReservation.Date;
            ExpiryDate = publicWitnessingReservation.ExpiryDate;
            ShiftID = publicWitnessingReservation.ShiftID;
            PersonID = publicWitnessingReservation.PersonID;
            Position = publicWitnessingReservation.Position;
        }

        #endregion Constructor

        #region Local Only

        private bool sendToApp;
        /// <summary>
        /// JsonIgnore keeps this flag in memory only, so it is false on every freshly deserialized
        /// reservation.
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
