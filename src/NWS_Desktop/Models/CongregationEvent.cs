/*
 * Holds one congregation event as a bindable model that is written to and read from JSON under
 * short property names, and keeps an expiry date tied to the event's dates. Most setters raise a
 * change notification only when the value actually changes, while ID, Timestamp, Deleted,
 * DeleteLog and SendToApp are plain fields with no notification. Setting StartDate or EndDate
 * recalculates ExpiryDate through SetExpiryDate, which does nothing for deleted events. Delete
 * turns the event into a tombstone: it keeps the old name, stamps the given timestamp, blanks the
 * text, date and group fields and sets ExpiryDate from today using the deleted-data constant.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class CongregationEvent : ObservableObject, IExpiringItem
    {
        private int _id;
        private string _log = string.Empty;
        private long _timestamp;
        private bool _deleted;
        private DateTime? _expiryDate;
        private EventTypes _type;
        /// <summary>
        /// -2 is both the initial and the reset value used by Delete, and it matches the
        /// DefaultValue attribute on LanguageGroupID.
        /// </summary>
        private int _languageGroupID = -2;
        private string _name = string.Empty;
        private string _description = string.Empty;
        private DateTime? _startDate;
        private DateTime? _startTime;
        private DateTime? _endDate;
        private DateTime? _endTime;
        private string _cOName = string.Empty;
        private string _wSTTheme = string.Empty;
        private string _link = string.Empty;
        private int _wClosingSong;
        private int _cOHostID;
        /// <summary>
        /// OtherGroupID starts and resets at -1, unlike FieldServiceGroupID and COHostID, which
        /// start and reset at 0.
        /// </summary>
        private int _oGroupID = -1;
        private int _fSGroupID;
        private bool _sendToApp;

        public int ID
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Include makes the serializer write Timestamp even when it is 0, whatever default-value
        /// setting the serializer uses.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get => _timestamp;
            set => _timestamp = value;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get => _deleted;
            set => _deleted = value;
        }

        /// <summary>
        /// Include makes a null or default ExpiryDate still appear in the output, as with Timestamp
        /// and Deleted.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateTime? ExpiryDate
        {
            get => _expiryDate;
            set
            {
                if (_expiryDate != value)
                {
                    _expiryDate = value;

                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        /// <summary>
        /// Delete fills this with the event's name before Name is cleared, so a tombstone still
        /// records what was removed.
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get => _log;
            set => _log = value;
        }

        public void Delete(long timestamp)
        {
            // Deleted is set first so that clearing StartDate and EndDate below triggers
            // SetExpiryDate calls that return without changing anything.
            Deleted = true;
            // This must run before the line that blanks Name. Swapping the two would store an
            // empty string.
            DeleteLog = Name;

            Timestamp = timestamp;

            // The chained assignment runs right to left, from EndTime to StartDate. Each setter
            // raises a notification only if its value was not already null.
            StartDate = StartTime = EndDate = EndTime = null;
            Name = Description = COName = WeekendServiceTalkTheme = Link = string.Empty;

            // These reset values equal the field initializers. A deleted event therefore keeps
            // only its ID, Type, Deleted flag, DeleteLog, Timestamp and ExpiryDate as meaningful
            // data.
            COHostID = WeekendClosingSong = FieldServiceGroupID = 0;
            OtherGroupID = -1;
            LanguageGroupID = -2;

            // DateTime.Today gives midnight of the current day, whereas the no-date branch of
            // SetExpiryDate uses DateTime.Now and keeps the time of day.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// Picks the latest known date. An event with both dates expires the event constant's days
        /// after EndDate. With only StartDate, it counts from the start. With neither date, it
        /// counts from the current moment. A deleted event keeps the expiry that Delete gave it.
        /// </summary>
        public void SetExpiryDate()
        {
            if (!Deleted)
            {
                if (EndDate.HasValue)
                {
                    ExpiryDate = EndDate.Value.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_CONGREGATION_EVENT);
                }
                else if (StartDate.HasValue)
                {
                    ExpiryDate = StartDate.Value.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_CONGREGATION_EVENT);
                }
                else
                {
                    ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_CONGREGATION_EVENT);
                }
            }
        }

        [JsonProperty(PropertyName = "a")]
        public EventTypes Type
        {
            get => _type;
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged(nameof(Type));
                }
            }
        }

        /// <summary>
        /// If the serializer is set to ignore default values, lGID is omitted when it is -2. On
        /// reading, a missing lGID leaves the initializer's -2 in place.
        /// </summary>
        [DefaultValue(-2)]
        [JsonProperty(PropertyName = "lGID")]
        public int LanguageGroupID
        {
            get => _languageGroupID;
            set
            {
                if (_languageGroupID != value)
                {
                    _languageGroupID = value;
                    RaisePropertyChanged(nameof(LanguageGroupID));
                }
            }
        }

        /// <summary>
        /// With a serializer that ignores defaults, an empty Name is not written. Reading then
        /// leaves the empty-string initializer in place.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "b")]
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "c")]
        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(nameof(Description ));
                }
            }
        }

        /// <summary>
        /// Any change here recalculates ExpiryDate. While JSON is being read, this replaces an
        /// ExpiryDate value that appeared earlier in the same object.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        [JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateTime? StartDate
        {
            get => _startDate;
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    RaisePropertyChanged(nameof(StartDate ));

                    SetExpiryDate();
                }
            }
        }

        /// <summary>
        /// Start time is stored separately from StartDate, and changing it does not affect
        /// ExpiryDate.
        /// </summary>
        [JsonProperty(PropertyName = "r")]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    RaisePropertyChanged(nameof(StartTime));
                }
            }
        }

        /// <summary>
        /// Clearing EndDate makes SetExpiryDate fall back to StartDate, or to the current time if
        /// StartDate is also null.
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        [JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateTime? EndDate
        {
            get => _endDate;
            set
            {
                if (_endDate != value)
                {
                    _endDate = value;
                    RaisePropertyChanged(nameof(EndDate));

                    SetExpiryDate();
                }
            }
        }

        /// <summary>
        /// Like StartTime, changing EndTime leaves ExpiryDate unchanged, because only EndDate feeds
        /// SetExpiryDate.
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    RaisePropertyChanged(nameof(EndTime));
                }
            }
        }

        /// <summary>
        /// Delete resets this to 0, the same as its initial value.
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public int COHostID
        {
            get => _cOHostID;
            set
            {
                if (_cOHostID != value)
                {
                    _cOHostID = value;
                    RaisePropertyChanged(nameof(COHostID));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "o")]
        public string COName
        {
            get => _cOName;
            set
            {
                if (_cOName != value)
                {
                    _cOName = value;
                    RaisePropertyChanged(nameof(COName));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "i")]
        public string WeekendServiceTalkTheme
        {
            get => _wSTTheme;
            set
            {
                if (_wSTTheme != value)
                {
                    _wSTTheme = value;
                    RaisePropertyChanged(nameof(WeekendServiceTalkTheme));
                }
            }
        }

        /// <summary>Date text older data may carry; ExpiryRecordUpdater moves the weekend data of events whose text is LOREM_IPSUM to their schedule.</summary>
        public string DateString { get; set; }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l")]
        public string Link
        {
            get => _link;
            set
            {
                if (_link != value)
                {
                    _link = value;
                    RaisePropertyChanged(nameof(Link));
                }
            }
        }

        [JsonProperty(PropertyName = "k")]
        public int WeekendClosingSong
        {
            get => _wClosingSong;
            set
            {
                if (_wClosingSong != value)
                {
                    _wClosingSong = value;
                    RaisePropertyChanged(nameof(WeekendClosingSong));
                }
            }
        }

        /// <summary>
        /// -1 here corresponds to the field initializer and the value Delete restores.
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public int OtherGroupID
        {
            get => _oGroupID;
            set
            {
                if (_oGroupID != value)
                {
                    _oGroupID = value;
                    RaisePropertyChanged(nameof(OtherGroupID));
                }
            }
        }

        /// <summary>
        /// Delete resets this to 0 together with COHostID and WeekendClosingSong.
        /// </summary>
        [JsonProperty(PropertyName = "n")]
        public int FieldServiceGroupID
        {
            get => _fSGroupID;
            set
            {
                if (_fSGroupID != value)
                {
                    _fSGroupID = value;
                    RaisePropertyChanged(nameof(FieldServiceGroupID));
                }
            }
        }

        /// <summary>
        /// JsonIgnore keeps this out of both writing and reading, so it always starts false on a
        /// deserialized event. Changes raise no notification.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp
        {
            get => _sendToApp;
            set => _sendToApp = value;
        }
    }
}
