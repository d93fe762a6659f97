/*
 * Holds a named, reusable set of field service meetings as a syncable model that raises change
 * notices, and Json.NET writes it under short keys. The meetings are stored inside the template
 * under key b, so each is written in full. When read back, each is built through
 * FieldServiceMeeting's parameterless constructor, and its own expiry logic runs as its date is
 * set. Delete records the name in DeleteLog, flags the template with the caller's timestamp,
 * clears the name and the IsMonthly flag, swaps in an empty meeting list and sets the expiry a
 * fixed number of days from today.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class FieldServiceTemplate : ObservableObject, ISyncableEntity
    {
        private int _id;
        private long _timestamp;
        private bool _deleted;
        private DateTime? _expiryDate;
        private string _deleteLog = string.Empty;

        public FieldServiceTemplate()
        {
        }

        #region SendToCloud

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return _deleted; }
            set { _deleted = value; }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include), JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                if (_expiryDate != value)
                {
                    _expiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return _deleteLog; }
            set { _deleteLog = value; }
        }

        /// <summary>
        /// DeleteLog takes Name before Name is emptied. The meeting list is replaced rather than
        /// cleared, so any caller still holding the old list keeps its meetings.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Name;
            Timestamp = timestamp;

            Name = string.Empty;
            IsMonthly = false;
            FieldServiceMeetings = new List<FieldServiceMeeting>();

            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        [JsonProperty(PropertyName = "a"), DefaultValue("")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }
        private string _name = string.Empty;

        [JsonProperty(PropertyName = "c")]
        public bool IsMonthly
        {
            get { return _isMonthly; }
            set
            {
                if (_isMonthly != value)
                {
                    _isMonthly = value;
                    RaisePropertyChanged(nameof(IsMonthly));
                }
            }
        }
        private bool _isMonthly;

        /// <summary>
        /// This is a plain List, so the setter reports a change only when the whole list is
        /// replaced. Adding or removing a meeting in place raises no change notice for bound views.
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        public List<FieldServiceMeeting> FieldServiceMeetings
        {
            get { return _fieldServiceMeetings; }
            set
            {
                if (_fieldServiceMeetings != value)
                {
                    _fieldServiceMeetings = value;
                    RaisePropertyChanged(nameof(FieldServiceMeetings));
                }
            }
        }
        private List<FieldServiceMeeting> _fieldServiceMeetings = new List<FieldServiceMeeting>();

        #endregion
    }
}
