/*
 * Holds one duty assignment for a date as an observable record that is synchronised as JSON. Each
 * setter raises a change notification only when the value really changes, and the attributes map
 * each field to a short JSON key. The Date and Type setters call SetExpiryDate, so while the
 * record is live its expiry follows the current date and kind of duty. Delete turns the record
 * into a tombstone: it writes a summary to DeleteLog, stamps Timestamp, clears the identifying
 * fields and sets an expiry counted from today. The aliases near the end and the two local
 * properties are kept out of the JSON.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// ID, Timestamp, Deleted, ExpiryDate and DeleteLog are the bookkeeping fields shared with the
    /// other syncable models here; the remaining fields describe the assignment itself.
    /// </summary>
    public class Duty : ObservableObject, ISyncableEntity
    {
        int id;
        long timestamp;
        bool deleted;
        DateTime? expiryDate;
        string deleteLog = string.Empty;

        DateTime date;
        int userID;
        string neighborCongregationID = string.Empty;
        DutyTypes type;
        AssignToTypes assignTo;
        int maintenanceTaskID;
        string userName = string.Empty;
        int customScheduleRoleID;
        int customSchedulePosition;

        /// <summary>
        /// Kept only in memory; JsonIgnore on SendToApp keeps it out of serialised data.
        /// </summary>
        bool sendToApp;

        public Duty() { }

        /// <summary>
        /// Copies only the assignment content, and does so through the setters. The copy therefore
        /// keeps ID 0, Timestamp 0 and Deleted false, and its ExpiryDate is recomputed when Date or
        /// Type differ from their defaults. UserName and the custom schedule fields are not copied.
        /// </summary>
        public Duty(Duty duty)
        {
            Date = duty.Date;
            UserID = duty.UserID;
            NeighborCongregationID = duty.NeighborCongregationID;
            Type = duty.Type;
            AssignTo = duty.AssignTo;
            MaintenanceTaskID = duty.MaintenanceTaskID;
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Include makes the value be written even when it is 0 or false, whatever default-value
        /// handling the serializer settings use.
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
        /// Deleted is set first, so the SetExpiryDate call made by the Date setter below takes the
        /// deleted branch.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            // Built before Date, Type and UserID are touched, because Date is reset to MinValue
            // two lines later.
            DeleteLog = $"{Date:yyyy-MM-dd} - {Type} - {UserID}";
            Timestamp = timestamp;
            // The Date setter runs SetExpiryDate here, but ExpiryDate is overwritten at the end of
            // this method in any case.
            Date = DateTime.MinValue;
            MaintenanceTaskID = 0;
            NeighborCongregationID = UserName = string.Empty;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// For a live maintenance duty, the expiry is 1 January two years after the duty's year, so
        /// a duty in June of year Y expires on 1 January of Y+2. Any other live duty expires
        /// DATA_EXPIRY_DAYS_DUTY days after Date.
        /// </summary>
        public void SetExpiryDate()
        {
            if (!Deleted)
            {
                if (HelperMethods.IsMaintenanceDuty(Type))
                    ExpiryDate = new DateTime(Date.Year + 2, 1, 1);
                else
                    ExpiryDate = Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DUTY);

                // If the computed expiry fails HasValidExpiryDate, the record falls back to the
                // same expiry that deleted data gets, counted from today.
                if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
                    ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
            else if (Deleted && !HelperMethods.HasValidExpiryDate(ExpiryDate))
                ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        [JsonProperty(PropertyName = "a")]
        [JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    RaisePropertyChanged(nameof(Date));
                    // Runs after the field is stored, because SetExpiryDate reads Date.
                    SetExpiryDate();
                }
            }
        }

        [JsonProperty(PropertyName = "b")]
        public int UserID
        {
            get { return userID; }
            set
            {
                if (userID != value)
                {
                    userID = value;
                    RaisePropertyChanged(nameof(UserID));
                }
            }
        }

        /// <summary>
        /// Marks the empty string as the default, so a serializer set to skip defaults leaves this
        /// key out.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "e")]
        public string NeighborCongregationID
        {
            get { return neighborCongregationID; }
            set
            {
                if (neighborCongregationID != value)
                {
                    neighborCongregationID = value;
                    RaisePropertyChanged(nameof(NeighborCongregationID));
                }
            }
        }

        /// <summary>
        /// Written even when Type holds the enum's zero value.
        /// </summary>
        [JsonProperty(PropertyName = "c", DefaultValueHandling = DefaultValueHandling.Include)]
        public DutyTypes Type
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    type = value;
                    RaisePropertyChanged(nameof(Type));
                    // IsCustomScheduleDuty is derived from Type, so bindings to it are told to
                    // refresh as well.
                    RaisePropertyChanged(nameof(IsCustomScheduleDuty));
                    SetExpiryDate();
                }
            }
        }

        [JsonProperty(PropertyName = "d")]
        public AssignToTypes AssignTo
        {
            get { return assignTo; }
            set
            {
                if (assignTo != value)
                {
                    assignTo = value;
                    RaisePropertyChanged(nameof(AssignTo));
                }
            }
        }

        [JsonProperty(PropertyName = "f")]
        public int MaintenanceTaskID
        {
            get { return maintenanceTaskID; }
            set
            {
                if (maintenanceTaskID != value)
                {
                    maintenanceTaskID = value;
                    RaisePropertyChanged(nameof(MaintenanceTaskID));
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "h")]
        public string UserName
        {
            get { return userName; }
            set
            {
                if (userName != value)
                {
                    userName = value;
                    RaisePropertyChanged(nameof(UserName));
                }
            }
        }

        [JsonProperty(PropertyName = "i")]
        public int CustomScheduleRoleID
        {
            get { return customScheduleRoleID; }
            set
            {
                if (customScheduleRoleID != value)
                {
                    customScheduleRoleID = value;
                    RaisePropertyChanged(nameof(CustomScheduleRoleID));
                }
            }
        }

        [JsonProperty(PropertyName = "j")]
        public int CustomSchedulePosition
        {
            get { return customSchedulePosition; }
            set
            {
                if (customSchedulePosition != value)
                {
                    customSchedulePosition = value;
                    RaisePropertyChanged(nameof(CustomSchedulePosition));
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
        /// These read-only aliases expose existing values under other names and are kept out of
        /// JSON so that no value is serialised twice.
        /// </summary>
        [JsonIgnore]
        public bool IsCustomScheduleDuty => Type == DutyTypes.CustomSchedule;
        [JsonIgnore]
        public DateTime? DateAssigned => Date;
        [JsonIgnore]
        public AssignToTypes AssignToType => AssignTo;
        [JsonIgnore]
        public DutyTypes DutyType => Type;
        [JsonIgnore]
        public int assignToID => UserID;
        // Columns of the maintenance assignments CSV export; the program keeps no such values, so
        // they stay local and at their defaults.
        [JsonIgnore]
        public DateTime? DateCompleted { get; set; }
        [JsonIgnore]
        public bool NotificationSent { get; set; }
    }
}
