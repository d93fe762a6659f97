/*
 * Holds one emergency contact for a person, as an observable record that is synchronised as JSON.
 * It has the same bookkeeping fields as the other syncable models. Unlike those models, its
 * Timestamp setter raises notifications, and TimestampDate turns the stored number into a local
 * DateTime for display. Delete saves the person ID and name to DeleteLog, clears the contact
 * details and links, and sets an expiry counted from today. Several local properties, such as the
 * app import ID, the previous order and the publisher's names, are kept out of the JSON.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.ComponentModel;
using System.Globalization;

namespace NWS_Desktop.Models
{
    public class EmergencyContact : ObservableObject, ISyncableEntity
    {
        int id;
        long timestamp;
        bool deleted;
        DateTime? expiryDate;
        string deleteLog = string.Empty;

        int personID;
        int congregationPersonID;
        bool congregationPerson;
        /// <summary>
        /// Starts at 2, which matches the DefaultValue(2) on Order; changing one without the other
        /// makes the serializer treat the wrong value as the default.
        /// </summary>
        int order = 2;
        string name = string.Empty;
        string email = string.Empty;
        string phone = string.Empty;
        string mobile = string.Empty;
        string relationship = string.Empty;
        string notes = string.Empty;
        bool publisherInformedEmergencyContact;

        bool sendToApp;
        string appImportID = string.Empty;
        int previousOrder;
        int publisherID;
        /// <summary>
        /// Unlike the other string fields, the two publisher name fields start as null rather than
        /// empty.
        /// </summary>
        string publisherFirstName;
        string publisherLastName;

        public EmergencyContact() { }

        /// <summary>
        /// Copies the contact details through the setters but not ID, PersonID, Timestamp or
        /// PublisherInformedEmergencyContact, so the copy is a new record that still has to be
        /// attached to a person.
        /// </summary>
        public EmergencyContact(EmergencyContact emergencyContact)
        {
            CongregationPersonID = emergencyContact.CongregationPersonID;
            CongregationPerson = emergencyContact.CongregationPerson;
            Order = emergencyContact.Order;
            Name = emergencyContact.Name;
            Email = emergencyContact.Email;
            Mobile = emergencyContact.Mobile;
            Phone = emergencyContact.Phone;
            Relationship = emergencyContact.Relationship;
            Notes = emergencyContact.Notes;
        }

        /// <summary>
        /// Include makes the value be written even when it is 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return timestamp; }
            set
            {
                if (timestamp != value)
                {
                    timestamp = value;
                    RaisePropertyChanged(nameof(Timestamp));
                    // TimestampDate is derived from Timestamp, so bindings to it are refreshed as
                    // well.
                    RaisePropertyChanged(nameof(TimestampDate));
                }
            }
        }

        [JsonIgnore]
        public DateTime TimestampDate
        {
            get
            {
                // A value of 0 or less means no timestamp, and the getter reports it as
                // DateTime.MinValue instead of parsing it.
                if (Timestamp <= 0)
                    return DateTime.MinValue;

                // The decimal digits must read as exactly 14 characters: a four-digit year, then
                // month, day, hours, minutes and seconds. Any other shape makes ParseExact throw a
                // FormatException. The parsed value has an unspecified Kind, which ToLocalTime
                // treats as UTC, so the number is read as a UTC time and shown in local time.
                return DateTime.ParseExact(Timestamp.ToString(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture).ToLocalTime();
            }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set
            {
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return deleteLog; }
            set { deleteLog = value; }
        }

        /// <summary>
        /// PersonID and Name go into DeleteLog before the following lines clear them.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = $"{PersonID} - {Name}";
            // Goes through the setter, so Timestamp and TimestampDate notifications fire here.
            Timestamp = timestamp;
            // Clears the personal details; Order, CongregationPerson and
            // PublisherInformedEmergencyContact are left as they are.
            Relationship = Notes = Phone = Mobile = Email = Name = string.Empty;
            CongregationPersonID = PersonID = 0;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        [JsonProperty(PropertyName = "a")]
        public int PersonID
        {
            get { return personID; }
            set
            {
                if (personID != value)
                {
                    personID = value;
                    RaisePropertyChanged(nameof(PersonID));
                }
            }
        }

        /// <summary>
        /// Key "m" is declared here, out of alphabetical order; the JSON key, not the position in
        /// the class, is what identifies the field.
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public bool CongregationPerson
        {
            get { return congregationPerson; }
            set
            {
                if (congregationPerson != value)
                {
                    congregationPerson = value;
                    RaisePropertyChanged(nameof(CongregationPerson));
                }
            }
        }

        [JsonProperty(PropertyName = "b")]
        public int CongregationPersonID
        {
            get { return congregationPersonID; }
            set
            {
                if (congregationPersonID != value)
                {
                    congregationPersonID = value;
                    RaisePropertyChanged(nameof(CongregationPersonID));
                }
            }
        }

        /// <summary>
        /// Matches the field initialiser above, so a serializer set to skip defaults leaves out an
        /// order of 2.
        /// </summary>
        [DefaultValue(2)]
        [JsonProperty(PropertyName = "c")]
        public int Order
        {
            get { return order; }
            set
            {
                if (order != value)
                {
                    order = value;
                    RaisePropertyChanged(nameof(Order));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d")]
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "f")]
        public string Email
        {
            get { return email; }
            set
            {
                if (email != value)
                {
                    email = value;
                    RaisePropertyChanged(nameof(Email));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "j")]
        public string Mobile
        {
            get { return mobile; }
            set
            {
                if (mobile != value)
                {
                    mobile = value;
                    RaisePropertyChanged(nameof(Mobile));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "g")]
        public string Phone
        {
            get { return phone; }
            set
            {
                if (phone != value)
                {
                    phone = value;
                    RaisePropertyChanged(nameof(Phone));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "h")]
        public string Relationship
        {
            get { return relationship; }
            set
            {
                if (relationship != value)
                {
                    relationship = value;
                    RaisePropertyChanged(nameof(Relationship));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "i")]
        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    RaisePropertyChanged(nameof(Notes));
                }
            }
        }

        /// <summary>
        /// Serialised under "l"; Delete and the copy constructor both leave this flag untouched on
        /// the target record.
        /// </summary>
        [JsonProperty(PropertyName = "l")]
        public bool PublisherInformedEmergencyContact
        {
            get { return publisherInformedEmergencyContact; }
            set
            {
                if (publisherInformedEmergencyContact != value)
                {
                    publisherInformedEmergencyContact = value;
                    RaisePropertyChanged(nameof(PublisherInformedEmergencyContact));
                }
            }
        }

        [JsonIgnore]
        public bool SendToApp
        {
            get { return sendToApp; }
            set { sendToApp = value; }
        }

        /// <summary>
        /// Local only; it starts as an empty string and is never sent in the JSON.
        /// </summary>
        [JsonIgnore]
        public string AppImportID
        {
            get { return appImportID; }
            set { appImportID = value; }
        }

        /// <summary>
        /// Local only and starts at 0; nothing in this class reads it or sets it from Order.
        /// </summary>
        [JsonIgnore]
        public int PreviousOrder
        {
            get { return previousOrder; }
            set { previousOrder = value; }
        }

        /// <summary>
        /// Local only; it is separate from PersonID, and neither Delete nor the copy constructor
        /// touches it.
        /// </summary>
        [JsonIgnore]
        public int PublisherID
        {
            get { return publisherID; }
            set { publisherID = value; }
        }

        [JsonIgnore]
        public string PublisherFirstName
        {
            get { return publisherFirstName; }
            set { publisherFirstName = value; }
        }

        [JsonIgnore]
        public string PublisherLastName
        {
            get { return publisherLastName; }
            set { publisherLastName = value; }
        }
    }
}
