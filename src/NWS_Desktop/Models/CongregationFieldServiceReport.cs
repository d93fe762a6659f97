using System;
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// The congregation's field service report of one month (Date): counts, hours and studies by kind of publisher, with the names behind each count in the *List texts.
    /// </summary>
    public class CongregationFieldServiceReport : ObservableObject, ISyncableEntity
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
            Timestamp = timestamp;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        [JsonIgnore]
        public bool WasLegacyConverted { get; set; }

        /// <summary>
        /// Sets every count, hour and list back to empty; ID, Date and the sync fields stay.
        /// </summary>
        public void ClearValues()
        {
            foreach (var property in GetType().GetProperties())
            {
                if (!property.CanWrite || property.Name == nameof(ID) || property.Name == nameof(Date) || property.Name == nameof(Timestamp) || property.Name == nameof(Deleted) || property.Name == nameof(ExpiryDate) || property.Name == nameof(DeleteLog) || property.Name == nameof(Submitted))
                {
                    continue;
                }
                if (property.PropertyType == typeof(int) || property.PropertyType == typeof(float) || property.PropertyType == typeof(string))
                {
                    property.SetValue(this, property.PropertyType == typeof(string) ? string.Empty : Activator.CreateInstance(property.PropertyType));
                }
            }
        }

        public string ActiveList { get; set; }
        public int ActivePublishersCount { get; set; }
        public string AuxiliaryPioneersBSList { get; set; }
        public int AuxiliaryPioneersBibleStudies { get; set; }
        public int AuxiliaryPioneersCount { get; set; }
        public float AuxiliaryPioneersHours { get; set; }
        public string AuxiliaryPioneersHoursList { get; set; }
        public string AuxiliaryPioneersList { get; set; }
        public int AverageWeekendMeetingAttendance { get; set; }
        public int Baptized { get; set; }
        public int CLMStudentsCount { get; set; }
        public int ChildrenCount { get; set; }
        public DateTime Date { get; set; }
        public int ElderlyInfirmCount { get; set; }
        public int Elders { get; set; }
        public int FSGroups { get; set; }
        public string FieldMissionariesBSList { get; set; }
        public int FieldMissionariesBibleStudies { get; set; }
        public int FieldMissionariesCount { get; set; }
        public float FieldMissionariesHours { get; set; }
        public string FieldMissionariesHoursList { get; set; }
        public string FieldMissionariesList { get; set; }
        public string InactiveList { get; set; }
        public int InactivePublishersCount { get; set; }
        public string IrregularList { get; set; }
        public int IrregularPublishersCount { get; set; }
        public int MS { get; set; }
        public int NewInactivePublishersCount { get; set; }
        public string NewInactivePublishersList { get; set; }
        public string PublishersBSList { get; set; }
        public int PublishersBibleStudies { get; set; }
        public int PublishersCount { get; set; }
        public string PublishersList { get; set; }
        public int ReactivatedPublishersCount { get; set; }
        public string ReactivatedPublishersList { get; set; }
        public string RegularPioneersBSList { get; set; }
        public int RegularPioneersBibleStudies { get; set; }
        public int RegularPioneersCount { get; set; }
        public float RegularPioneersHours { get; set; }
        public string RegularPioneersHoursList { get; set; }
        public string RegularPioneersList { get; set; }
        public int Removed { get; set; }
        public string ReportsToBranchBSList { get; set; }
        public int ReportsToBranchBibleStudies { get; set; }
        public int ReportsToBranchCount { get; set; }
        public string ReportsToBranchList { get; set; }
        public string SpecialPioneersBSList { get; set; }
        public int SpecialPioneersBibleStudies { get; set; }
        public int SpecialPioneersCount { get; set; }
        public float SpecialPioneersHours { get; set; }
        public string SpecialPioneersHoursList { get; set; }
        public string SpecialPioneersList { get; set; }
        private bool submitted;
        /// <summary>
        /// Submit and its undo are announced, so the data object marks the reports for writing.
        /// </summary>
        public bool Submitted { get => submitted; set { if (submitted != value) { submitted = value; RaisePropertyChanged(nameof(Submitted)); } } }
        public int TotalBibleStudies { get; set; }
        public int TotalCount { get; set; }
        public int UnbaptizedPublishersCount { get; set; }
    }
}
