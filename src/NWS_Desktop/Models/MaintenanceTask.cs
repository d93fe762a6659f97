/*
 * Models a maintenance task that syncs under short JSON keys, records the days it was done and is
 * soft-deleted by blanking its content. Completion dates live in one list. AddDate and RemoveDate
 * match entries by calendar day and raise a DatesCompleted notification, while assigning a new
 * list also refreshes DatesCompletedString. Delete logs the name, clears the fields and the list,
 * and sets an expiry date.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class MaintenanceTask : ObservableObject, ISyncableEntity
    {
        private int id;

        /// <summary>
        /// Include writes ID even when it is 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private string deleteLog = string.Empty;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        { get; set; }

        private DateTime? expiryDate;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set { if (expiryDate != value) { expiryDate = value; RaisePropertyChanged(); } }
        }

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return deleteLog; }
            set { deleteLog = value; }
        }

        /// <summary>
        /// Name is copied into DeleteLog before it is cleared. A new list replaces DatesCompleted,
        /// so the setter sees a different reference and raises both notifications.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = Name;
            Timestamp = timestamp;
            Name =
            Link =
            Description = string.Empty;
            CategoryID = 0;

            DatesCompleted = new List<DateTime>();
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        private string name = string.Empty;

        [DefaultValue("")]
        [JsonProperty(PropertyName = "a")]
        public string Name
        {
            get { return name; }
            set { if (name != value) { name = value; RaisePropertyChanged(); } }
        }

        private int categoryID = 0;

        [JsonProperty(PropertyName = "d")]
        public int CategoryID
        {
            get { return categoryID; }
            set { if (categoryID != value) { categoryID = value; RaisePropertyChanged(); } }
        }

        private string link = string.Empty;

        [DefaultValue("")]
        [JsonProperty(PropertyName = "e")]
        public string Link
        {
            get { return link; }
            set { if (link != value) { link = value; RaisePropertyChanged(); } }
        }

        private string description = string.Empty;

        [DefaultValue("")]
        [JsonProperty(PropertyName = "b")]
        public string Description
        {
            get { return description; }
            set { if (description != value) { description = value; RaisePropertyChanged(); } }
        }

        private List<DateTime> datesCompleted = new List<DateTime>();

        /// <summary>
        /// Each date is written through the item converter. The setter compares list references, so
        /// changing the contents of the same list raises nothing here.
        /// </summary>
        [JsonProperty(PropertyName = "c", ItemConverterType = typeof(DateOnlyJsonConverter2))]
        public List<DateTime> DatesCompleted
        {
            get { return datesCompleted; }
            set { if (datesCompleted != value) { datesCompleted = value; RaisePropertyChanged();  RaisePropertyChanged(nameof(DatesCompletedString)); } }
        }

        /// <summary>
        /// Uses the invariant short date pattern (month/day/year), joined with ", ". An empty list
        /// gives an empty string.
        /// </summary>
        [JsonIgnore]
        public string DatesCompletedString
        { get { return string.Join(", ", DatesCompleted.Select(completedDate => completedDate.ToString("d", System.Globalization.CultureInfo.InvariantCulture))); } }


        private bool _sendToApp = false;

        [JsonIgnore]
        public bool SendToApp
        {
            get { return _sendToApp; }
            set { _sendToApp = value; } // Don't trigger notify
        }

        /// <summary>
        /// Compares only the date part, so a second entry for the same day is ignored even if its
        /// time differs. The stored value keeps whatever time it was given.
        /// </summary>
        public void AddDate(DateTime date)
        {
            if (!datesCompleted.Any(completedDate => completedDate.Date.Date == date.Date))
            {
                datesCompleted.Add(date);
                RaisePropertyChanged(nameof(DatesCompleted));
            }
        }

        /// <summary>
        /// Removes the first entry on the given day. When none matches, FirstOrDefault yields
        /// default(DateTime), and Remove leaves the list unchanged unless it holds that value. The
        /// notification is raised either way.
        /// </summary>
        public void RemoveDate(DateTime date)
        {
            var dateToRemove = datesCompleted.FirstOrDefault(completedDate => completedDate.Date.Date == date.Date);
            datesCompleted.Remove(dateToRemove);
            RaisePropertyChanged(nameof(DatesCompleted));
        }
    }
}
