using Newtonsoft.Json;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Compact weekly midweek meeting assignments for the mobile app, the counterpart of
    /// MidweekMeetingScheduleDutiesAppObject: the week, its language group and every assigned part.
    /// </summary>
    class MidweekMeetingScheduleAssignmentsAppObject
    {
        [JsonProperty(PropertyName = "wd")]
        public string WeekDate { get; set; } = "";

        [JsonProperty(PropertyName = "t")]
        public string Timestamp { get; set; } = "";

        [JsonProperty(PropertyName = "lGID")]
        public string LanguageGroupID { get; set; } = "";

        /// <summary>
        /// One entry per assigned part: part type (pT), school (s), person name (pN) and person ID (pID).
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public List<Dictionary<string, object>> Assignments { get; set; } = new List<Dictionary<string, object>>();

        /// <summary>
        /// Fills the object for the week of cLMSchedule, as the duties object does. Pass updated as true to stamp the
        /// current local time; false leaves Timestamp as it was.
        /// </summary>
        public void CreateSchedule(NWSDataObject _nwsDataObject, CLMSchedule cLMSchedule, bool updated)
        {
            WeekDate = cLMSchedule.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            if (updated) Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture);
            LanguageGroupID = cLMSchedule.LanguageGroupID.ToString();

            Assignments = _nwsDataObject.CLMAssignmentsList
                .Where(x => x.Date.Date == cLMSchedule.Date.Date && x.LanguageGroupID == cLMSchedule.LanguageGroupID && x.PersonID != 0)
                .OrderBy(x => x.PartType).ThenBy(x => x.School)
                .Select(x => new Dictionary<string, object> { ["pT"] = (int)x.PartType, ["s"] = x.School, ["pN"] = _nwsDataObject.GetPersonName(x.PersonID, NameFormats.DisplayName), ["pID"] = x.PersonID.ToString() })
                .ToList();
        }
    }
}
