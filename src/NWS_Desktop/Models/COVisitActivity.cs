/*
 * A synced record of one activity in a visit, built for WPF data binding and for JSON with short
 * one-letter property keys. It has a deletion flow: Delete blanks the visit details, keeps a
 * readable summary in DeleteLog, stamps the sync Timestamp and sets an expiry date. SetExpiryDate
 * gives live records an expiry counted from their DateAndTime. Most setters raise PropertyChanged
 * only when the value really changes. ID, Timestamp, Deleted, DeleteLog and SendToApp are plain
 * fields that raise no notification.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace NWS_Desktop.Models
{
	public class COVisitActivity : ObservableObject, ISyncableEntity
	{
		private int _ID;
		public int ID 
		{ 
			get { return _ID; }
			set { _ID = value; } 
		}

		private long _timestamp;
		/// <summary>
		/// Include forces Timestamp into the JSON even when it is 0, whatever default-value
		/// handling the serializer settings use. Deleted and ExpiryDate carry the same attribute,
		/// so a false flag or a null expiry is still written out.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public long Timestamp
		{
			get { return _timestamp; }
			set { _timestamp = value; }
		}

		private bool _deleted = false;
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public bool Deleted 
		{	
			get { return _deleted; }
			set { _deleted = value; }
		}

		private DateTime? _expiryDate;
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		[JsonConverter(typeof(NullableDateTimeConverter))]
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

		private string _deleteLog = string.Empty;
		/// <summary>
		/// Written under the key "log". Only Delete fills it, with the visit's formatted date and
		/// activity type.
		/// </summary>
		[JsonProperty(PropertyName = "log")]
		public string DeleteLog
		{
			get { return _deleteLog; }
			set { _deleteLog = value; }
		}

		/// <summary>
		/// Turns the record into a tombstone rather than removing it, so the deletion can still
		/// sync under the given timestamp. The visit data is wiped, and the expiry is reset to
		/// today plus the deleted-data retention period.
		/// </summary>
		public void Delete(long timestamp)
		{
			Deleted = true;
			// The summary must be built before DateAndTime and the other fields are cleared below,
			// or it would record DateTime.MinValue. Format "g" gives the short date plus short
			// time.
			DeleteLog = DateAndTime.ToString("g")+" - "+Type.ToString();
			Timestamp = timestamp;
			DateAndTime = DateTime.MinValue;
			EventID = 0;
			resetDeletedProperties();
			ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
		}

		/// <summary>
		/// Live records expire a fixed number of days after the visit date. For example, a visit on
		/// the 10th with a 30-day setting expires on the 9th of the next month. Deleted records
		/// keep the expiry that Delete gave them.
		/// </summary>
		public void SetExpiryDate()
		{
			// visits records should expire
			if (!Deleted)
				ExpiryDate = DateAndTime.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_CO_VISIT_ACTIVITY);

			// If HelperMethods rejects the result, the expiry falls back to today plus the
			// deleted-data period. This can happen to an unset DateAndTime, where adding days to
			// DateTime.MinValue gives an early date.
			if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
				ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
		}

		private int _eventID;
		/// <summary>
		/// The visit fields are serialized under single letters, so a renamed property keeps its
		/// JSON key. Changing a letter breaks reading of records already stored.
		/// </summary>
		[JsonProperty(PropertyName = "a")]
		public int EventID
		{
			get { return _eventID; }
			set 
			{ 
				if (_eventID != value) 
				{
					_eventID = value;
					RaisePropertyChanged(nameof(EventID));
				}
			}
		}

		private DateTime _dateTime;
		[JsonProperty(PropertyName = "b")]
		[JsonConverter(typeof(DateTimeJsonConverter))]
		public DateTime DateAndTime
		{
			get { return _dateTime; }
			set
			{
				if (_dateTime != value)
				{
					_dateTime = value;
					RaisePropertyChanged(nameof(DateAndTime));
				}
			}
		}

		private COVisitActivityTypes _type;
		[JsonProperty(PropertyName = "c")]
		public COVisitActivityTypes Type
		{
			get { return _type; }
			set 
			{ 
				if (_type != value)
				{
					_type = value;
					RaisePropertyChanged(nameof(Type));
				} 
			}
		}

		private COVisitTimeCategories _timeCategory;
		[JsonProperty(PropertyName = "d")]
		public COVisitTimeCategories TimeCategory
		{
			get { return _timeCategory; }
			set 
			{
                if (_timeCategory != value)
                {
                    _timeCategory = value;
                    RaisePropertyChanged(nameof(TimeCategory));
                }
            }
		}

		private string _notes = string.Empty;
		[JsonProperty(PropertyName = "f")]
		[DefaultValue("")]
		public string Notes
		{
			get { return _notes; }
			set { if (_notes != value) 
				{
					_notes = value; 
					RaisePropertyChanged(nameof(Notes)); 
				} 
			}
		}

		/// <summary>
		/// Clears the location, publisher, notes and both partner lists. The lists are emptied in
		/// place, so any view bound to them gets a collection reset instead of a new instance.
		/// </summary>
		private void resetDeletedProperties()
		{
			LocationID = PublisherID = 0;
			Notes = String.Empty;
			COPartnersIDs.Clear();
			COWifePartnersIDs.Clear();
		}

		private int _locationID;
		[JsonProperty(PropertyName = "h")]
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

		private int _publisherID;
		[JsonProperty(PropertyName = "i")]
		public int PublisherID
		{
			get { return _publisherID; }
			set 
			{ 
				if (_publisherID != value)
				{
					_publisherID = value;
					RaisePropertyChanged(nameof(PublisherID));
				}			 
			}
		}

        private ObservableCollection<int> _cOPartners = new ObservableCollection<int>();
        [JsonProperty(PropertyName = "q")]
        public ObservableCollection<int> COPartnersIDs
        {
            get { return _cOPartners; }
			set 
			{ 
				// The setter compares by reference, so assigning a new collection with the same
				// IDs still raises the notification.
				if (_cOPartners != value)
				{
					_cOPartners = value;
                    RaisePropertyChanged(nameof(COPartnersIDs));
                }			 
			}
        }

		/// <summary>
		/// Adds each ID at most once. A duplicate ID is ignored and raises no notification.
		/// </summary>
		public void AddCOPartnersID(int id)
		{
			if (!COPartnersIDs.Contains(id))
			{
				COPartnersIDs.Add(id);
				// The collection raises its own CollectionChanged event. This extra property
				// notification also updates bindings that watch only the property, such as
				// computed displays.
				RaisePropertyChanged(nameof(COPartnersIDs));
            }
		}

        /// <summary>
        /// Removing an ID that is not in the list does nothing.
        /// </summary>
        public void RemoveCOPartnersID(int id)
        {
            if (COPartnersIDs.Contains(id))
            {
                COPartnersIDs.Remove(id);
                RaisePropertyChanged(nameof(COPartnersIDs));
            }
        }

        private ObservableCollection<int> _cOWifePartners = new ObservableCollection<int>();
		[JsonProperty(PropertyName = "r")]
		public ObservableCollection<int> COWifePartnersIDs
		{
			get { return _cOWifePartners; }
			set 
			{ 
				if (_cOWifePartners != value)
				{
					_cOWifePartners = value;
					RaisePropertyChanged(nameof(COWifePartnersIDs));
                }			 
			}
		}

        /// <summary>
        /// Follows the same duplicate and notification rules as the partner list above.
        /// </summary>
        public void AddCOWifePartnersID(int id)
        {
            if (!COWifePartnersIDs.Contains(id))
            {
                COWifePartnersIDs.Add(id);
                RaisePropertyChanged(nameof(COWifePartnersIDs));
            }
        }

        public void RemoveCOWifePartnersID(int id)
        {
            if (COWifePartnersIDs.Contains(id))
            {
                COWifePartnersIDs.Remove(id);
                RaisePropertyChanged(nameof(COWifePartnersIDs));
            }
        }

        private COVisitMeetingTypes _meetingType;
        [JsonProperty(PropertyName = "n")]
        public COVisitMeetingTypes MeetingType
        {
            get { return _meetingType; }
            set
            {
                if (_meetingType != value)
                {
                    _meetingType = value;
                    RaisePropertyChanged(nameof(MeetingType));
                }
            }
        }

        private bool _sendToApp = false;
		/// <summary>
		/// Kept out of the JSON, so it never reaches the stored or synced copy. A deserialized
		/// record always starts with false.
		/// </summary>
		[JsonIgnore]
		public bool SendToApp
		{ 
			get { return _sendToApp; }
			set { _sendToApp = value; }
		}
    }
}
