/*
 * Models a named template that holds a list of PublicWitnessingReservation objects, with change
 * notification and Newtonsoft.Json attributes that map the name and the list to short keys. It
 * carries the same ID, Timestamp, Deleted, ExpiryDate and DeleteLog bookkeeping as the other
 * public witnessing models. Delete keeps the object but clears its content.
 */
using MicroMvvm;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NWS_Desktop.UI_Objects;

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class PublicWitnessingTemplate : ObservableObject, ISyncableEntity
    {
        #region Firestore

        private int id;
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
            // DeleteLog takes Name before Name is cleared, so the log keeps the template's name;
            // swapping these two steps would log an empty string.
            DeleteLog = Name;
            Timestamp = timestamp;
            Name = string.Empty;
            // Reservations are dropped by assigning a new empty list, not by clearing the old one,
            // so other holders of the old list keep its contents.
            PublicWitnessingReservations = new List<PublicWitnessingReservation>();
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        private string name = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "a")]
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

        /// <summary>
        /// A plain List raises no change events. Adding to it is invisible to bindings until a
        /// different list is assigned, because the setter compares references.
        /// </summary>
        private List<PublicWitnessingReservation> publicWitnessingReservations = new List<PublicWitnessingReservation>();
        [JsonProperty(PropertyName = "b")]
        public List<PublicWitnessingReservation> PublicWitnessingReservations
        {
            get { return publicWitnessingReservations; }
            set
            {
                if (publicWitnessingReservations != value)
                {
                    publicWitnessingReservations = value;
                    RaisePropertyChanged("PublicWitnessingReservations");
                }
            }
        }

        #endregion Firestore
    }
}
