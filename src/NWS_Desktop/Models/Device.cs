/*
 * Holds one registered device for a person as a bindable model that Newtonsoft also serializes to
 * JSON under short property keys. Every setter first compares the new value with the stored one.
 * Only when they differ does it store the value and raise a change notification through the
 * ObservableObject base, so assigning an equal value is silent. ID has no field of its own and is
 * built from PersonID and Name, which is why both of those setters also announce ID.
 */
using MicroMvvm;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Derives from ObservableObject so that the RaisePropertyChanged calls below reach any bound
    /// listeners.
    /// </summary>
    public class Device : ObservableObject
    {
        /// <summary>
        /// Composite key built on every read: PersonID 7 and Name "Tablet" give "7-Tablet", and an
        /// untouched device gives "0-" because personID starts at 0 and name at empty. Two devices
        /// of one person with the same Name produce the same ID.
        /// </summary>
        public string ID { get { return PersonID + "-" + Name; } }

        private int personID = 0;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "a")]
        public int PersonID
        {
            get
            {
                return personID;
            }

            set
            {
                if (personID != value)
                {
                    personID = value;
                    RaisePropertyChanged(nameof(PersonID));
                    // ID is computed from PersonID, so listeners bound to ID must be told it
                    // changed here as well; without this line a bound ID would stay stale.
                    RaisePropertyChanged(nameof(ID));
                }
            }
        }

        private string name = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "b")]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // String != compares by value, so assigning identical text raises nothing; null is
                // accepted and counts as different from the empty default.
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged(nameof(Name));
                    // Same reason as in PersonID: the composite ID includes Name.
                    RaisePropertyChanged(nameof(ID));
                }
            }
        }

        private string token = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "c")]
        public string Token
        {
            get
            {
                return token;
            }

            set
            {
                if (token != value)
                {
                    token = value;
                    RaisePropertyChanged(nameof(Token));
                }
            }
        }

        private string uid = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "uid")]
        public string Uid
        {
            get
            {
                return uid;
            }

            set
            {
                if (uid != value)
                {
                    uid = value;
                    RaisePropertyChanged(nameof(Uid));
                }
            }
        }

        private string firebaseProjectId = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "fP")]
        public string FirebaseProjectId
        {
            get
            {
                return firebaseProjectId;
            }

            set
            {
                if (firebaseProjectId != value)
                {
                    firebaseProjectId = value;
                    RaisePropertyChanged(nameof(FirebaseProjectId));
                }
			}
		}

		private string version = string.Empty;
		[DefaultValue("")]
		[JsonProperty(PropertyName = "d")]
		public string Version
		{
			get
			{
				return version;
			}

			set
			{
				if (version != value)
				{
					version = value;
					RaisePropertyChanged(nameof(Version));
				}
			}
		}

		private DateTime? expiryDate;
        /// <summary>
        /// Include makes the serializer write this key even when the value is null. With no
        /// PropertyName, the key is the property name itself rather than a short code, and the
        /// value is handled by DateOnlyJsonConverter.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateTime? ExpiryDate
        {
            get
            {
                return expiryDate;
            }

            set
            {
                // Lifted comparison on DateTime?: null against null counts as equal and raises
                // nothing, while null against a date, or two dates that differ by any tick
                // including the time part, raises a notification.
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        /// <summary>
        /// Unlike the string properties, these booleans carry no DefaultValue attribute; both start
        /// false.
        /// </summary>
        private bool notificationsInformationBoardAndEvents = false;
        [JsonProperty(PropertyName = "nIE")]
        public bool NotificationsInformationBoardAndEvents
        {
            get
            {
                return notificationsInformationBoardAndEvents;
            }

            set
            {
                if (notificationsInformationBoardAndEvents != value)
                {
                    notificationsInformationBoardAndEvents = value;
                    RaisePropertyChanged(nameof(NotificationsInformationBoardAndEvents));
                }
            }
        }

        private bool notificationsAssignmentsAndDuties = false;
        [JsonProperty(PropertyName = "nAD")]
        public bool NotificationsAssignmentsAndDuties
        {
            get
            {
                return notificationsAssignmentsAndDuties;
            }

            set
            {
                if (notificationsAssignmentsAndDuties != value)
                {
                    notificationsAssignmentsAndDuties = value;
                    RaisePropertyChanged(nameof(NotificationsAssignmentsAndDuties));
                }
            }
        }
    }
}
