/*
 * Holds one field service meeting (date and time, location, conductor, custom assignee, up to
 * three territories, notes, link and the groups taking part) as a syncable model that raises
 * change notices, and Json.NET writes it under short keys. Code does not set the expiry date by
 * hand; it is derived. Every change to DateAndTime calls RefreshExpiryDate, which sets the expiry
 * a fixed number of days after the meeting. If HasValidExpiryDate rejects that result, it falls
 * back to a deleted-data expiry counted from today. The copying constructor duplicates another
 * meeting's content but not its identity or sync fields, and Delete reduces the meeting to a dated
 * tombstone.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class FieldServiceMeeting : ObservableObject, ISyncableEntity
    {
        private int _id;
        private long _timestamp;
        private bool _deleted;
        private DateTime? _expiryDate;
        private string _deleteLog = string.Empty;

        public FieldServiceMeeting()
        {
        }

        /// <summary>
        /// ID, Timestamp, Deleted, DeleteLog and FieldServiceGroups are not copied, so the new
        /// meeting is an unsaved record whose groups are known only by ID. DateAndTime is assigned
        /// first, and its setter derives ExpiryDate from the copied date. If the source date is
        /// DateTime.MinValue, the setter sees no change and ExpiryDate stays null.
        /// </summary>
        public FieldServiceMeeting(FieldServiceMeeting fieldServiceMeeting, bool copyFieldServiceMeeting)
        {
            DateAndTime = fieldServiceMeeting.DateAndTime;

            // A new collection is built from the source's IDs, so adding or removing groups on the
            // copy leaves the original meeting's list untouched.
            FieldServiceGroupIDs = new ObservableCollection<int>(fieldServiceMeeting.FieldServiceGroupIDs);

            LocationID = fieldServiceMeeting.LocationID;
            ConductorPersonID = fieldServiceMeeting.ConductorPersonID;

            CustomAssignmentPersonID = fieldServiceMeeting.CustomAssignmentPersonID;

            TerritoryID1 = fieldServiceMeeting.TerritoryID1;
            TerritoryID2 = fieldServiceMeeting.TerritoryID2;
            TerritoryID3 = fieldServiceMeeting.TerritoryID3;

            Notes = fieldServiceMeeting.Notes;
            Link = fieldServiceMeeting.Link;
        }

        #region SendToCloud

        /// <summary>
        /// Unlike ID in the other models here, this one is written even when it is 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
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
        /// Order matters here. Deleted is set first, so resetting DateAndTime below reaches
        /// RefreshExpiryDate with Deleted true and skips the date-based expiry. The log records the
        /// date as yyyy-MM-dd before the date is wiped. The last line then sets the expiry from
        /// today, whatever that refresh left behind.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = DateAndTime.ToString("yyyy-MM-dd");
            Timestamp = timestamp;

            DateAndTime = DateTime.MinValue;

            LocationID = ConductorPersonID = CustomAssignmentPersonID = TerritoryID1 = TerritoryID2 = TerritoryID3 = 0;

            Notes = Link = string.Empty;

            // The group ID collection is replaced rather than cleared, so code still holding the
            // old collection keeps its items. The setter raises a change notice for the new one.
            FieldServiceGroupIDs = new ObservableCollection<int>();

            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// For a live meeting the expiry is the meeting date plus
        /// DATA_EXPIRY_DAYS_FIELD_SERVICE_MEETING days, and a deleted meeting keeps the expiry it
        /// already has. In either case, when HasValidExpiryDate returns false, the expiry becomes
        /// today plus DATA_EXPIRY_DAYS_DELETED_DATA.
        /// </summary>
        internal void RefreshExpiryDate()
        {
            if (!Deleted)
            { 
                ExpiryDate = DateAndTime.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_FIELD_SERVICE_MEETING);
            }

            if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
            {
                ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
        }

        [JsonProperty(PropertyName = "a"), JsonConverter(typeof(DateTimeJsonConverter))]
        public DateTime DateAndTime
        {
            get { return _dateAndTime; }
            set
            {
                // Only a real change reaches RefreshExpiryDate. That includes assignments Json.NET
                // makes while reading a meeting, which sets properties in the order their keys
                // appear. So an ExpiryDate key read before key a is overwritten by the derived
                // value.
                if (_dateAndTime != value)
                {
                    _dateAndTime = value;
                    RaisePropertyChanged(nameof(DateAndTime));
                    RefreshExpiryDate();
                }
            }
        }
        private DateTime _dateAndTime;

        [JsonProperty(PropertyName = "g")]
        public int LocationID
        {
            get { return _locationID; }
            set
            {
                if (_locationID != value)
                {
                    _locationID = value;
                    RaisePropertyChanged(nameof(LocationID));
                }
            }
        }
        private int _locationID;

        [JsonProperty(PropertyName = "h")]
        public int ConductorPersonID
        {
            get { return _conductorPersonID; }
            set
            {
                if (_conductorPersonID != value)
                {
                    _conductorPersonID = value;
                    RaisePropertyChanged(nameof(ConductorPersonID));
                }
            }
        }
        private int _conductorPersonID;

        // The schedule screens and the app data read and set the conductor under this name.
        [JsonIgnore]
        public int ConductorID { get => ConductorPersonID; set => ConductorPersonID = value; }

        [JsonProperty(PropertyName = "l")]
        public int CustomAssignmentPersonID
        {
            get { return _customAssignmentPersonID; }
            set
            {
                if (_customAssignmentPersonID != value)
                {
                    _customAssignmentPersonID = value;
                    RaisePropertyChanged(nameof(CustomAssignmentPersonID));
                }
            }
        }
        private int _customAssignmentPersonID;

        [JsonProperty(PropertyName = "m")]
        public int TerritoryID1
        {
            get { return _territoryID1; }
            set
            {
                if (_territoryID1 != value)
                {
                    _territoryID1 = value;
                    RaisePropertyChanged(nameof(TerritoryID1));
                }
            }
        }
        private int _territoryID1;

        [JsonProperty(PropertyName = "p")]
        public int TerritoryID2
        {
            get { return _territoryID2; }
            set
            {
                if (_territoryID2 != value)
                {
                    _territoryID2 = value;
                    RaisePropertyChanged(nameof(TerritoryID2));
                }
            }
        }
        private int _territoryID2;

        [JsonProperty(PropertyName = "q")]
        public int TerritoryID3
        {
            get { return _territoryID3; }
            set
            {
                if (_territoryID3 != value)
                {
                    _territoryID3 = value;
                    RaisePropertyChanged(nameof(TerritoryID3));
                }
            }
        }
        private int _territoryID3;

        [JsonProperty(PropertyName = "i"), DefaultValue("")]
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    RaisePropertyChanged(nameof(Notes));
                }
            }
        }
        private string _notes = string.Empty;

        [JsonProperty(PropertyName = "r"), DefaultValue("")]
        public string Link
        {
            get { return _link; }
            set
            {
                if (_link != value)
                {
                    _link = value;
                    RaisePropertyChanged(nameof(Link));
                }
            }
        }
        private string _link = string.Empty;

        /// <summary>
        /// Both the full group objects under o and their IDs under t are written, as two separate
        /// collections. The copying constructor and Delete work on the ID collection.
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public ObservableCollection<FieldServiceGroup> FieldServiceGroups
        {
            get { return _fieldServiceGroups; }
            set
            {
                if (_fieldServiceGroups != value)
                {
                    _fieldServiceGroups = value;
                    RaisePropertyChanged(nameof(FieldServiceGroups));
                }
            }
        }
        private ObservableCollection<FieldServiceGroup> _fieldServiceGroups = new ObservableCollection<FieldServiceGroup>();

        [JsonProperty(PropertyName = "t")]
        public ObservableCollection<int> FieldServiceGroupIDs
        {
            get { return _fieldServiceGroupIDs; }
            set
            {
                if (_fieldServiceGroupIDs != value)
                {
                    _fieldServiceGroupIDs = value;
                    RaisePropertyChanged(nameof(FieldServiceGroupIDs));
                }
            }
        }
        private ObservableCollection<int> _fieldServiceGroupIDs = new ObservableCollection<int>();

        #endregion

        #region OtherCode

        /// <summary>
        /// Kept out of the JSON; an in-memory flag that raises no change notice.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp
        {
            get { return _sendToApp; }
            set { _sendToApp = value; }
        }
        private bool _sendToApp;

        #endregion
    }
}
