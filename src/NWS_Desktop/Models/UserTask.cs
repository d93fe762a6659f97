using System;
using System.Collections.Generic;
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// A task given to persons (PersonIDs), made by a user or by an automatic task, due on DueDate.
    /// </summary>
    public class UserTask : ObservableObject, ISyncableEntity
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

        [JsonIgnore]
        public bool Overdue => !Completed && DueDate.Date < DateTime.Today;

        [JsonIgnore]
        public bool NearlyDue => !Completed && !Overdue && DueDate.Date <= DateTime.Today.AddDays(7);

        /// <summary>
        /// A task that only this device's person made for himself, which is not shared.
        /// </summary>
        public bool IsMyLocalTask(int sharedPersonID)
        {
            return UserCreated && AssignedByPersonID == sharedPersonID && PersonIDs.Count == 1 && PersonIDs[0] == sharedPersonID;
        }

        public bool IsMyLocalTask(Person person)
        {
            return person != null && IsMyLocalTask(person.ID);
        }

        /// <summary>
        /// Same rule as the automatic data maintenance: a deleted task counts from its completed
        /// date (or today), a completed one from its completed date, an open one from its due date.
        /// </summary>
        public void SetExpiryDate()
        {
            if (Deleted)
            {
                ExpiryDate = (CompletedDate ?? DateTime.Today).AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
            else
            {
                ExpiryDate = (CompletedDate ?? DueDate).AddDays(ProgramConstants.DATA_EXPIRY_DAYS_TASK_USER);
            }
        }

        public int AssignedByPersonID { get; set; }
        public int AutomaticTaskID { get; set; }
        public List<DateTime> AuxiliaryPioneerMonthsRequested { get; set; } = new List<DateTime>();
        private bool completed;
        // A change is raised so the data object saves it (OnUserTaskPropertyChanged).
        public bool Completed { get => completed; set { if (completed != value) { completed = value; RaisePropertyChanged(nameof(Completed)); } } }
        public DateTime? CompletedDate { get; set; }
        public string Description { get; set; }
        public DateTime DueDate { get; set; }
        private string name;
        public string Name { get => name; set { if (name != value) { name = value; RaisePropertyChanged(nameof(Name)); } } }
        public List<int> PersonIDs { get; set; } = new List<int>();
        public int TargetFieldServiceGroupID { get; set; }
        public int TargetPersonID { get; set; }
        public bool UserCreated { get; set; }
    }
}
