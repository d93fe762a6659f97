using Newtonsoft.Json;
using System;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// One meeting for field service as a schedule shows it and the app receives it: names and IDs
    /// already turned into text (an unset ID is "").
    /// </summary>
    public class FieldServiceMeetingDisplay
    {
        public DateTime Date { get; set; }
        [JsonIgnore]
        public TimeSpan Time => Date.TimeOfDay;
        public string FieldServiceGroups { get; set; }
        public string Location { get; set; }
        public string LocationLink { get; set; }
        public string ConductorPersonID { get; set; }
        public string ConductorName { get; set; }
        public string TerritoryID { get; set; }
        public string Territory2ID { get; set; }
        public string Territory3ID { get; set; }
        public string CustomAssignmentPersonID { get; set; }
        public string CustomAssignmentName { get; set; }
        public string Notes { get; set; }
        public string Link { get; set; }
    }
}
