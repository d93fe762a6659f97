/*
 * Holds one email template, meaning a name, subject and message body with a category and a link
 * number, as an observable record that is synchronised as JSON. It has the same bookkeeping fields
 * as the other syncable models, and Delete turns it into a tombstone: the name is saved to
 * DeleteLog, the content and links are cleared, and an expiry is set. A live template sets no
 * expiry by itself; only Delete or a direct assignment changes ExpiryDate.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class EmailTemplate : ObservableObject, ISyncableEntity
    {
        int id;
        long timestamp;
        bool deleted;
        DateTime? expiryDate;
        string deleteLog = string.Empty;

        int categoryID;
        string name = string.Empty;
        string subject = string.Empty;
        string message = string.Empty;
        bool custom;
        int linkID;

        public EmailTemplate() { }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Include makes the value be written even when it is 0 or false.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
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
        /// Name is copied to DeleteLog before the chained assignment clears it; reversing these
        /// steps would leave an empty log.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Name;
            Timestamp = timestamp;
            // A chained assignment: each setter receives the empty string, and any setter whose
            // value actually changes raises a notification.
            Subject = Message = Name = string.Empty;
            CategoryID = LinkID = 0;
            // The expiry is counted from today, not from any date the template holds.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        [JsonProperty(PropertyName = "f")]
        public int CategoryID
        {
            get { return categoryID; }
            set
            {
                if (categoryID != value)
                {
                    categoryID = value;
                    RaisePropertyChanged(nameof(CategoryID));
                }
            }
        }

        /// <summary>
        /// Marks the empty string as the default, so a serializer set to skip defaults leaves this
        /// key out.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "a")]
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
        [JsonProperty(PropertyName = "b")]
        public string Subject
        {
            get { return subject; }
            set
            {
                if (subject != value)
                {
                    subject = value;
                    RaisePropertyChanged(nameof(Subject));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "c")]
        public string Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                    RaisePropertyChanged(nameof(Message));
                }
            }
        }

        /// <summary>
        /// Delete leaves this flag as it is, so a tombstone still records whether the template was
        /// custom.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        public bool Custom
        {
            get { return custom; }
            set
            {
                if (custom != value)
                {
                    custom = value;
                    RaisePropertyChanged(nameof(Custom));
                }
            }
        }

        /// <summary>
        /// Cleared to 0 on Delete together with CategoryID.
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public int LinkID
        {
            get { return linkID; }
            set
            {
                if (linkID != value)
                {
                    linkID = value;
                    RaisePropertyChanged(nameof(LinkID));
                }
            }
        }
    }
}
