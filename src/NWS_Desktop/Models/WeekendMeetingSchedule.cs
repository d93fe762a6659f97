using System;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// One weekend meeting of one language group: the public talk, songs, notes and hospitality. ID is a text key, matched with the "ID" of shared data.
    /// </summary>
    public class WeekendMeetingSchedule : ObservableObject, ISyncableEntity
    {
        public string ID { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? ExpiryDate { get; set; }

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get; set; } = string.Empty;

        /// <summary>
        /// Soft delete: the record stays, marked, so that the deletion reaches the other devices,
        /// and is dropped after the deleted-data expiry period.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            Timestamp = timestamp;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// One meeting a day and language group: the writer keeps the first of any repeats.
        /// </summary>
        [JsonIgnore]
        public string UniqueKey => Date.Date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "-" + LanguageGroupID;

        public void SetExpiryDate()
        {
            if (!Deleted)
            {
                ExpiryDate = Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_WEEKEND_SCHEDULE);
                if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
                {
                    ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }
            }
            else if (!HelperMethods.HasValidExpiryDate(ExpiryDate))
            {
                ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
        }

        public bool AvailableForHospitality { get; set; }
        public int? ClosingSong { get; set; }
        public DateTime Date { get; set; }
        public int HospitalityStatus { get; set; }
        public int LanguageGroupID { get; set; }
        public string LocalNotes { get; set; }
        public bool NoMeeting { get; set; }
        public int? OpeningSong { get; set; }
        public string PublicNotes { get; set; }
        public int PublicSpeakerID { get; set; }
        public bool PublicTalkJWStream { get; set; }
        public bool PublicTalkOnline { get; set; }
        public DateTime ScheduleDate { get; set; }
        public bool SendToApp { get; set; }
        public string ServiceTalkTheme { get; set; }
        public bool SpeakerConfirmed { get; set; }
    }
}
