/*
 * Observable description of a recurring automatic task: whether it is enabled, its name and
 * description, a start month, a repeat interval in months, whether a user created it, and the
 * roles it targets. Most properties are stored in JSON under one-letter names, so changing a
 * letter leaves values already saved under the old letter unread. Enabled, Name, Description,
 * StartMonth and RepeatMonths raise change events when the value differs; ID, UserCreated,
 * TargetRoles and LastAutoUpdate do not.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;

namespace NWS_Desktop.Models
{
    public class TaskAutomatic : ObservableObject
    {
        private int id;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private bool enabled;
        [JsonProperty(PropertyName = "a")]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    RaisePropertyChanged(nameof(Enabled));
                }
            }
        }

        private string name = string.Empty;
        [JsonProperty(PropertyName = "b")]
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        private string description = string.Empty;
        [JsonProperty(PropertyName = "c")]
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    RaisePropertyChanged(nameof(Description));
                }
            }
        }

        /// <summary>
        /// StartMonth and RepeatMonths take any int, with no range check.
        /// </summary>
        private int startMonth;
        [JsonProperty(PropertyName = "d")]
        public int StartMonth
        {
            get { return startMonth; }
            set
            {
                if (startMonth != value)
                {
                    startMonth = value;
                    RaisePropertyChanged(nameof(StartMonth));
                }
            }
        }

        private int repeatMonths;
        [JsonProperty(PropertyName = "e")]
        public int RepeatMonths
        {
            get { return repeatMonths; }
            set
            {
                if (repeatMonths != value)
                {
                    repeatMonths = value;
                    RaisePropertyChanged(nameof(RepeatMonths));
                }
            }
        }

        /// <summary>
        /// UserCreated has a plain setter, so setting it raises no change event.
        /// </summary>
        private bool userCreated;
        [JsonProperty(PropertyName = "f")]
        public bool UserCreated
        {
            get { return userCreated; }
            set { userCreated = value; }
        }

        /// <summary>
        /// TargetRoles starts as an empty list, not null; adding or removing roles raises no change
        /// event, and neither does replacing the list.
        /// </summary>
        private List<Roles> targetRoles = [];
        [JsonProperty(PropertyName = "g")]
        public List<Roles> TargetRoles
        {
            get { return targetRoles; }
            set { targetRoles = value; }
        }

        /// <summary>
        /// When the task last ran; written under its own name, like ID. The task file keeps only
        /// tasks that have run.
        /// </summary>
        public DateTime LastAutoUpdate { get; set; }
    }
}
