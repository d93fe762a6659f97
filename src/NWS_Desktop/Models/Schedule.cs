using System;
using System.Collections.Generic;
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// A custom schedule: its dates come from SelectedDates, WeeklyDays or the monthly weekday, by DateMode and Frequency.
    /// </summary>
    public class Schedule : ObservableObject, ISyncableEntity
    {
        public int ID { get; set; }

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
            DeleteLog = Name;
            Timestamp = timestamp;
            Name = string.Empty;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        public ScheduleDateMode DateMode { get; set; }
        public DateTime? EndDate { get; set; }
        public ScheduleFrequency Frequency { get; set; }
        public int? MonthlyWeekOccurrence { get; set; }
        public DayOfWeek? MonthlyWeekday { get; set; }
        private string name;
        /// <summary>Renaming raises a change, so the data object stores and shares the new name.</summary>
        public string Name { get => name; set { if (name != value) { name = value; RaisePropertyChanged(nameof(Name)); } } }
        public List<DateTime> SelectedDates { get; set; } = new List<DateTime>();
        public bool SendToApp { get; set; }
        public DateTime? StartDate { get; set; }
        public CustomScheduleTypes Type { get; set; }
        public List<DayOfWeek> WeeklyDays { get; set; } = new List<DayOfWeek>();
    }
}
