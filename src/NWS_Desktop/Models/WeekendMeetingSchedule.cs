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
        private int hospitalityStatus;
        /// <summary>What the weekend screen edits raises a change, so the data object stores and shares it.</summary>
        public int HospitalityStatus { get => hospitalityStatus; set { if (hospitalityStatus != value) { hospitalityStatus = value; RaisePropertyChanged(nameof(HospitalityStatus)); } } }
        public int LanguageGroupID { get; set; }
        private string localNotes;
        public string LocalNotes { get => localNotes; set { if (localNotes != value) { localNotes = value; RaisePropertyChanged(nameof(LocalNotes)); } } }
        private bool noMeeting;
        public bool NoMeeting { get => noMeeting; set { if (noMeeting != value) { noMeeting = value; RaisePropertyChanged(nameof(NoMeeting)); } } }
        private int? openingSong;
        public int? OpeningSong { get => openingSong; set { if (openingSong != value) { openingSong = value; RaisePropertyChanged(nameof(OpeningSong)); } } }
        private string publicNotes;
        public string PublicNotes { get => publicNotes; set { if (publicNotes != value) { publicNotes = value; RaisePropertyChanged(nameof(PublicNotes)); } } }
        public int PublicSpeakerID { get; set; }
        private bool publicTalkJWStream;
        public bool PublicTalkJWStream { get => publicTalkJWStream; set { if (publicTalkJWStream != value) { publicTalkJWStream = value; RaisePropertyChanged(nameof(PublicTalkJWStream)); } } }
        private bool publicTalkOnline;
        public bool PublicTalkOnline { get => publicTalkOnline; set { if (publicTalkOnline != value) { publicTalkOnline = value; RaisePropertyChanged(nameof(PublicTalkOnline)); } } }
        public DateTime ScheduleDate { get; set; }
        public bool SendToApp { get; set; }
        public string ServiceTalkTheme { get; set; }
        private bool speakerConfirmed;
        public bool SpeakerConfirmed { get => speakerConfirmed; set { if (speakerConfirmed != value) { speakerConfirmed = value; RaisePropertyChanged(nameof(SpeakerConfirmed)); } } }
    }
}
