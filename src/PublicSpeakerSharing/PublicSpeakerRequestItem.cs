/*
 * Holds one public speaker request between a requesting and a requested congregation, with its
 * dates, requested speakers and outlines, approvals, status, message and history, shaped for JSON
 * through Newtonsoft. Most wire fields get one-letter keys through JsonProperty, while ID,
 * DocumentID, Timestamp, Sent, Deleted, ExpiryDate and Messages keep their C# names. Most setters
 * raise a change notification only when the value differs; ID, DocumentID, Timestamp, Sent,
 * Deleted, RequestHistory and Messages raise none. The two helper methods edit the speaker list
 * and then re-raise its notification.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace PublicSpeakerSharing
{
    public sealed class PublicSpeakerRequestItem : ObservableObject
    {
        private int iD = 0;
        private string documentID = string.Empty;
        private long timestamp = 0;
        private bool sent = false;
        private bool deleted = false;
        private DateTime? expiryDate = null;
        private string circuitID = string.Empty;
        private DateTime date;
        private string requesterCongregationID;
        private string requestedCongregationID;
        private PublicSpeakerRequestStatuses requestStatus;
        private ObservableCollection<DateTime> requestedDates = new ObservableCollection<DateTime>();
        private ObservableCollection<SpeakerOutlines> requestedSpeakersAndOutlines = new ObservableCollection<SpeakerOutlines>();
        private string message = string.Empty;
        private ObservableCollection<PublicSpeakerRequest2> publicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequest2>();
        private bool actionRequired = false;
        private string requestLog = string.Empty;
        private JArray requestHistory = new JArray();
        private JArray messages = new JArray();

        public PublicSpeakerRequestItem()
        {
        }

        /// <summary>
        /// A deep copy made through the JSON form, so the dates lose their time of day as in any round trip.
        /// </summary>
        public PublicSpeakerRequestItem(PublicSpeakerRequestItem source)
        {
            // Only what the serializer writes is copied, so the copy follows the same JSON keys
            // and converters as stored data.
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(source), this);
        }

        #region Helpers

        /// <summary>
        /// ID, DocumentID, Timestamp and Sent are plain properties with no change notification,
        /// serialized under their own names.
        /// </summary>
        public int ID
        {
            get
            {
                return iD;
            }
            set
            {
                iD = value;
            }
        }

        public string DocumentID
        {
            get
            {
                return documentID;
            }
            set
            {
                documentID = value;
            }
        }

        public long Timestamp
        {
            get
            {
                return timestamp;
            }
            set
            {
                timestamp = value;
            }
        }

        public bool Sent
        {
            get
            {
                return sent;
            }
            set
            {
                sent = value;
            }
        }

        /// <summary>
        /// Include writes the value even when it is false, its default, so serializer settings that
        /// drop default values still keep it.
        /// </summary>
        [JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        public bool Deleted
        {
            get
            {
                return deleted;
            }
            set
            {
                deleted = value;
            }
        }

        /// <summary>
        /// Written even when null, and formatted by DateOnlyJsonConverter rather than the
        /// DateOnlyJsonConverter2 used for Date and RequestedDates.
        /// </summary>
        [JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        [Newtonsoft.Json.JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateTime? ExpiryDate
        {
            get
            {
                return expiryDate;
            }
            set
            {
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        /// <summary>
        /// The key a is fixed by the attribute, so renaming the property leaves the JSON unchanged,
        /// while changing the key changes what is written and read.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public string CircuitID
        {
            get
            {
                return circuitID;
            }
            set
            {
                if (circuitID != value)
                {
                    circuitID = value;
                    RaisePropertyChanged(nameof(CircuitID));
                }
            }
        }

        /// <summary>
        /// A non-nullable DateTime, so a new item holds DateTime.MinValue until it is set.
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        [Newtonsoft.Json.JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                if (date != value)
                {
                    date = value;
                    RaisePropertyChanged(nameof(Date));
                }
            }
        }

        /// <summary>
        /// Both congregation IDs start null, unlike CircuitID, which starts empty.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        public string RequesterCongregationID
        {
            get
            {
                return requesterCongregationID;
            }
            set
            {
                if (requesterCongregationID != value)
                {
                    requesterCongregationID = value;
                    RaisePropertyChanged(nameof(RequesterCongregationID));
                }
            }
        }

        [JsonProperty(PropertyName = "e")]
        public string RequestedCongregationID
        {
            get
            {
                return requestedCongregationID;
            }
            set
            {
                if (requestedCongregationID != value)
                {
                    requestedCongregationID = value;
                    RaisePropertyChanged(nameof(RequestedCongregationID));
                }
            }
        }

        [JsonProperty(PropertyName = "k")]
        public PublicSpeakerRequestStatuses RequestStatus
        {
            get
            {
                return requestStatus;
            }
            set
            {
                if (requestStatus != value)
                {
                    requestStatus = value;
                    RaisePropertyChanged(nameof(RequestStatus));
                }
            }
        }

        /// <summary>
        /// ItemConverterType applies DateOnlyJsonConverter2 to each date in the list, so the dates
        /// are written in the same form as Date.
        /// </summary>
        [JsonProperty(PropertyName = "l", ItemConverterType = typeof(DateOnlyJsonConverter2))]
        public ObservableCollection<DateTime> RequestedDates
        {
            get
            {
                return requestedDates;
            }
            set
            {
                // Only replacing the whole collection raises a notification here; adding or
                // removing items relies on the collection's own change events.
                if (requestedDates != value)
                {
                    requestedDates = value;
                    RaisePropertyChanged(nameof(RequestedDates));
                }
            }
        }

        [JsonProperty(PropertyName = "m")]
        public ObservableCollection<SpeakerOutlines> RequestedSpeakersAndOutlines
        {
            get
            {
                return requestedSpeakersAndOutlines;
            }
            set
            {
                if (requestedSpeakersAndOutlines != value)
                {
                    requestedSpeakersAndOutlines = value;
                    RaisePropertyChanged(nameof(RequestedSpeakersAndOutlines));
                }
            }
        }

        /// <summary>
        /// DefaultValue marks the empty string as the default for serializer settings that ignore
        /// or populate defaults, matching the field's initial value.
        /// </summary>
        [DefaultValue(""), JsonProperty(PropertyName = "n")]
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                if (message != value)
                {
                    message = value;
                    RaisePropertyChanged(nameof(Message));
                }
            }
        }

        [JsonProperty(PropertyName = "p")]
        public ObservableCollection<PublicSpeakerRequest2> PublicSpeakerRequestApprovals
        {
            get
            {
                return publicSpeakerRequestApprovals;
            }
            set
            {
                if (publicSpeakerRequestApprovals != value)
                {
                    publicSpeakerRequestApprovals = value;
                    RaisePropertyChanged(nameof(PublicSpeakerRequestApprovals));
                }
            }
        }

        [JsonProperty(PropertyName = "o")]
        public bool ActionRequired
        {
            get
            {
                return actionRequired;
            }
            set
            {
                if (actionRequired != value)
                {
                    actionRequired = value;
                    RaisePropertyChanged(nameof(ActionRequired));
                }
            }
        }

        /// <summary>
        /// Same empty-string default as Message, under key j.
        /// </summary>
        [DefaultValue(""), JsonProperty(PropertyName = "j")]
        public string RequestLog
        {
            get
            {
                return requestLog;
            }
            set
            {
                if (requestLog != value)
                {
                    requestLog = value;
                    RaisePropertyChanged(nameof(RequestLog));
                }
            }
        }

        /// <summary>
        /// RequestHistory is written under history and Messages under its own name; both setters
        /// accept any JArray, null included, without notification.
        /// </summary>
        [JsonProperty(PropertyName = "history")]
        public JArray RequestHistory { get => requestHistory; set => requestHistory = value; }
        public JArray Messages { get => messages; set => messages = value; }

        public void AddSpeakerRequest(int speakerID)
        {
            // Appends a new entry even if the speaker already has one; UpdateSpeakerOutline then
            // reaches only the first entry for that speaker.
            RequestedSpeakersAndOutlines.Add(new SpeakerOutlines
            {
                SpeakerID = speakerID
            });
            // Raised in addition to the collection's own event so bindings to the property itself
            // re-read it.
            RaisePropertyChanged(nameof(RequestedSpeakersAndOutlines));
        }

        public void UpdateSpeakerOutline(int speakerID, int outlineID)
        {
            // Picks the first entry with this speaker ID; an unknown speaker changes nothing and
            // raises no notification.
            var m = RequestedSpeakersAndOutlines.FirstOrDefault(a => a.SpeakerID == speakerID);

            if (m != null)
            {
                m.AddOutline(outlineID);
                // The entry was changed in place, so the list property is re-raised to make
                // bindings re-read it.
                RaisePropertyChanged(nameof(RequestedSpeakersAndOutlines));
            }
        }

        #endregion Helpers
    }
}
