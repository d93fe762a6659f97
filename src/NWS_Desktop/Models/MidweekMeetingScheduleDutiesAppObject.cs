/*
 * Builds one flat, JSON-serialisable record of a week's midweek meeting assignments for one
 * language group, using short property keys. CreateSchedule takes an NWSDataObject and a
 * CLMSchedule. It filters the shared DutiesList by the schedule's calendar day and by duty type,
 * and turns each matching record into a display name plus an ID. Three families are filled in
 * order: the numbered duty slots, the cleaning slots, and the garden care slots. Cleaning and
 * garden care can be assigned to a publisher, a group or a neighbouring congregation. Garden care
 * is looked up on a different date from the meeting: a Monday or the first of the month. Timestamp
 * is written only when the caller passes updated as true.
 */
using Google.Cloud.Firestore;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Policy;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Holds strings and ints only, so serialising it needs no converters. Every assignment is kept
    /// as a name (for display) and an ID (the source record's UserID), and both are filled from the
    /// same record.
    /// </summary>
    class MidweekMeetingScheduleDutiesAppObject
    {
        /// <summary>
        /// Meeting date as yyyy-MM-dd in the invariant culture, set by CreateSchedule from the
        /// schedule's date. The time of day is dropped.
        /// </summary>
        [JsonProperty(PropertyName = "wd")]
        public string WeekDate { get; set; } = "";
        /// <summary>
        /// Stays "" or keeps its earlier value unless CreateSchedule is called with updated true.
        /// It is then set to local time as yyyy-MM-dd HH:mm:ss.
        /// </summary>
        [JsonProperty(PropertyName = "t")]
        public string Timestamp { get; set; } = "";
        /// <summary>
        /// With Newtonsoft, DefaultValue only affects output when the serializer's
        /// DefaultValueHandling setting uses it. It marks "" as this member's default.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "lGID")]
        public string LanguageGroupID { get; set; } = "";

        /// <summary>
        /// Display names for nine duties. Duty 4 has four positions (P1 to P4) and every other duty
        /// has two. Each name is "" when no record with a positive UserID exists for that slot on
        /// the meeting day.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P1N")]
        public string Duty1P1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P2N")]
        public string Duty1P2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P1N")]
        public string Duty2P1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P2N")]
        public string Duty2P2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P1N")]
        public string Duty3P1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P2N")]
        public string Duty3P2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P1N")]
        public string Duty4P1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P2N")]
        public string Duty4P2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P3N")]
        public string Duty4P3Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P4N")]
        public string Duty4P4Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P1N")]
        public string Duty5P1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P2N")]
        public string Duty5P2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P1N")]
        public string Duty6P1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P2N")]
        public string Duty6P2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P1N")]
        public string Duty7P1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P2N")]
        public string Duty7P2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P1N")]
        public string Duty8P1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P2N")]
        public string Duty8P2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P1N")]
        public string Duty9P1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P2N")]
        public string Duty9P2Name { get; set; } = "";
        /// <summary>
        /// Display names for four cleaning types with two units each. The JSON keys spell the unit
        /// as G (cT1G1N) while the properties say U. Readers of the JSON see only the keys, so
        /// renaming a property leaves the output unchanged, but changing a key alters it.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT1G1N")]
        public string CleaningType1U1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT1G2N")]
        public string CleaningType1U2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT2G1N")]
        public string CleaningType2U1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT2G2N")]
        public string CleaningType2U2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT3G1N")]
        public string CleaningType3U1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT3G2N")]
        public string CleaningType3U2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT4G1N")]
        public string CleaningType4U1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT4G2N")]
        public string CleaningType4U2Name { get; set; } = "";
        /// <summary>
        /// Cleaning IDs are ints, while duty IDs are strings. They take the record's UserID
        /// whatever the assignee kind, so for a neighbouring congregation assignment this is
        /// whatever UserID that record carries.
        /// </summary>
        [JsonProperty(PropertyName = "cT1G1ID")]
        public int CleaningType1U1ID { get; set; } = 0;
        [JsonProperty(PropertyName = "cT1G2ID")]
        public int CleaningType1U2ID { get; set; } = 0;
        [JsonProperty(PropertyName = "cT2G1ID")]
        public int CleaningType2U1ID { get; set; } = 0;
        [JsonProperty(PropertyName = "cT2G2ID")]
        public int CleaningType2U2ID { get; set; } = 0;
        [JsonProperty(PropertyName = "cT3G1ID")]
        public int CleaningType3U1ID { get; set; } = 0;
        [JsonProperty(PropertyName = "cT3G2ID")]
        public int CleaningType3U2ID { get; set; } = 0;
        [JsonProperty(PropertyName = "cT4G1ID")]
        public int CleaningType4U1ID { get; set; } = 0;
        [JsonProperty(PropertyName = "cT4G2ID")]
        public int CleaningType4U2ID { get; set; } = 0;
        /// <summary>
        /// Garden care names for two types with two units each. They are resolved from the garden
        /// care date, not the meeting date, so they can be shared by every meeting in the same week
        /// or month.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT1U1N")]
        public string GardenCareType1U1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT1U2N")]
        public string GardenCareType1U2Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT2U1N")]
        public string GardenCareType2U1Name { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT2U2N")]
        public string GardenCareType2U2Name { get; set; } = "";
        /// <summary>
        /// Duty IDs are the text form of the chosen record's UserID, or "" when no slot record was
        /// found. An ID is non-empty exactly when its matching name was looked up.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P1ID")]
        public string Duty1P1ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P2ID")]
        public string Duty1P2ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P1ID")]
        public string Duty2P1ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P2ID")]
        public string Duty2P2ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P1ID")]
        public string Duty3P1ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P2ID")]
        public string Duty3P2ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P1ID")]
        public string Duty4P1ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P2ID")]
        public string Duty4P2ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P3ID")]
        public string Duty4P3ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P4ID")]
        public string Duty4P4ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P1ID")]
        public string Duty5P1ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P2ID")]
        public string Duty5P2ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P1ID")]
        public string Duty6P1ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P2ID")]
        public string Duty6P2ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P1ID")]
        public string Duty7P1ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P2ID")]
        public string Duty7P2ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P1ID")]
        public string Duty8P1ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P2ID")]
        public string Duty8P2ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P1ID")]
        public string Duty9P1ID { get; set; } = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P2ID")]
        public string Duty9P2ID { get; set; } = "";
        /// <summary>
        /// Garden care IDs are reset to 0 on each call. They are set only for publisher and group
        /// assignments, so a neighbouring congregation assignment leaves 0 here.
        /// </summary>
        [JsonProperty(PropertyName = "gCT1U1ID")]
        public int GardenCareType1U1ID { get; set; } = 0;
        [JsonProperty(PropertyName = "gCT1U2ID")]
        public int GardenCareType1U2ID { get; set; } = 0;
        [JsonProperty(PropertyName = "gCT2U1ID")]
        public int GardenCareType2U1ID { get; set; } = 0;
        [JsonProperty(PropertyName = "gCT2U2ID")]
        public int GardenCareType2U2ID { get; set; } = 0;

        /// <summary>
        /// Fills this record from the duties stored in _nwsDataObject for cLMSchedule's day, then
        /// resolves garden care. Lookups match on x.Date.Date, so the time portion of stored duty
        /// dates is ignored. When several records match one slot, the first in DutiesList order
        /// wins. An empty DutiesList leaves every name "". It also leaves duty IDs "" and garden
        /// care IDs 0. Cleaning IDs keep whatever value they held before the call.
        /// </summary>
        public void CreateSchedule(NWSDataObject _nwsDataObject, CLMSchedule cLMSchedule, bool updated)
        {
            // The invariant culture keeps the digits and separators the same whatever the
            // machine's regional settings are. The format stays sortable as text.
            WeekDate = cLMSchedule.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            // The quoted ':' forces a literal colon rather than the culture's time separator. HH
            // gives a 24-hour clock, so a 3 pm save shows as 15, not 03.
            if (updated) Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture);
            // Stored as text, so the JSON key lGID always carries a string even though the source
            // is numeric.
            LanguageGroupID = cLMSchedule.LanguageGroupID.ToString();


            // Each slot lookup requires the exact duty type, the same calendar day and UserID > 0.
            // A record with UserID 0 or less counts as unassigned and is skipped, so a later
            // record for the same slot and day with a real user can still be chosen.
            var DUTYCart1P1Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty1P1) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart1P2Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty1P2) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));

            // Same test for the second duty's two positions. Only the DutyTypes value changes from
            // pair to pair.
            var DUTYCart2P1Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty2P1) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart2P2Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty2P2) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));

            var DUTYCart3P1Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty3P1) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart3P2Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty3P2) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));

            // Duty 4 is the only duty with four positions, matching the four d4 name and ID
            // properties.
            var DUTYCart4P1Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty4P1) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart4P2Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty4P2) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart4P3Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty4P3) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart4P4Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty4P4) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));

            // Duties 5 to 9 repeat the two-position pattern. Adding a tenth duty would need new
            // properties, a lookup here, and lines in both assignment blocks below.
            var DUTYCart5P1Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty5P1) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart5P2Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty5P2) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));

            var DUTYCart6P1Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty6P1) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart6P2Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty6P2) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));

            var DUTYCart7P1Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty7P1) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart7P2Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty7P2) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));

            var DUTYCart8P1Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty8P1) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart8P2Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty8P2) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));

            var DUTYCart9P1Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty9P1) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));
            var DUTYCart9P2Name = _nwsDataObject.DutiesList.FirstOrDefault(x => (x.Type == DutyTypes.Duty9P2) && (x.Date.Date == cLMSchedule.Date.Date && x.UserID > 0));


            // A found record yields GetPersonName in DisplayName format for its UserID. A missing
            // record yields "". All duty slots are treated as people, unlike cleaning and garden
            // care, which also allow groups and congregations.
            Duty1P1Name = DUTYCart1P1Name != null ? _nwsDataObject.GetPersonName(DUTYCart1P1Name.UserID, NameFormats.DisplayName) : "";
            Duty1P2Name = DUTYCart1P2Name != null ? _nwsDataObject.GetPersonName(DUTYCart1P2Name.UserID, NameFormats.DisplayName) : "";
            Duty2P1Name = DUTYCart2P1Name != null ? _nwsDataObject.GetPersonName(DUTYCart2P1Name.UserID, NameFormats.DisplayName) : "";
            Duty2P2Name = DUTYCart2P2Name != null ? _nwsDataObject.GetPersonName(DUTYCart2P2Name.UserID, NameFormats.DisplayName) : "";
            Duty3P1Name = DUTYCart3P1Name != null ? _nwsDataObject.GetPersonName(DUTYCart3P1Name.UserID, NameFormats.DisplayName) : "";
            Duty3P2Name = DUTYCart3P2Name != null ? _nwsDataObject.GetPersonName(DUTYCart3P2Name.UserID, NameFormats.DisplayName) : "";
            Duty4P1Name = DUTYCart4P1Name != null ? _nwsDataObject.GetPersonName(DUTYCart4P1Name.UserID, NameFormats.DisplayName) : "";
            Duty4P2Name = DUTYCart4P2Name != null ? _nwsDataObject.GetPersonName(DUTYCart4P2Name.UserID, NameFormats.DisplayName) : "";
            Duty4P3Name = DUTYCart4P3Name != null ? _nwsDataObject.GetPersonName(DUTYCart4P3Name.UserID, NameFormats.DisplayName) : "";
            Duty4P4Name = DUTYCart4P4Name != null ? _nwsDataObject.GetPersonName(DUTYCart4P4Name.UserID, NameFormats.DisplayName) : "";
            // Names for duties 5 to 9. Every slot is written on every call, so earlier values
            // never survive here.
            Duty5P1Name = DUTYCart5P1Name != null ? _nwsDataObject.GetPersonName(DUTYCart5P1Name.UserID, NameFormats.DisplayName) : "";
            Duty5P2Name = DUTYCart5P2Name != null ? _nwsDataObject.GetPersonName(DUTYCart5P2Name.UserID, NameFormats.DisplayName) : "";
            Duty6P1Name = DUTYCart6P1Name != null ? _nwsDataObject.GetPersonName(DUTYCart6P1Name.UserID, NameFormats.DisplayName) : "";
            Duty6P2Name = DUTYCart6P2Name != null ? _nwsDataObject.GetPersonName(DUTYCart6P2Name.UserID, NameFormats.DisplayName) : "";
            Duty7P1Name = DUTYCart7P1Name != null ? _nwsDataObject.GetPersonName(DUTYCart7P1Name.UserID, NameFormats.DisplayName) : "";
            Duty7P2Name = DUTYCart7P2Name != null ? _nwsDataObject.GetPersonName(DUTYCart7P2Name.UserID, NameFormats.DisplayName) : "";
            Duty8P1Name = DUTYCart8P1Name != null ? _nwsDataObject.GetPersonName(DUTYCart8P1Name.UserID, NameFormats.DisplayName) : "";
            Duty8P2Name = DUTYCart8P2Name != null ? _nwsDataObject.GetPersonName(DUTYCart8P2Name.UserID, NameFormats.DisplayName) : "";
            Duty9P1Name = DUTYCart9P1Name != null ? _nwsDataObject.GetPersonName(DUTYCart9P1Name.UserID, NameFormats.DisplayName) : "";
            Duty9P2Name = DUTYCart9P2Name != null ? _nwsDataObject.GetPersonName(DUTYCart9P2Name.UserID, NameFormats.DisplayName) : "";

            // IDs come from the same records as the names above, so a name and its ID always refer
            // to the same assignment. For example, a UserID of 42 becomes "42".
            Duty1P1ID = DUTYCart1P1Name != null ? DUTYCart1P1Name.UserID.ToString() : "";
            Duty1P2ID = DUTYCart1P2Name != null ? DUTYCart1P2Name.UserID.ToString() : "";
            Duty2P1ID = DUTYCart2P1Name != null ? DUTYCart2P1Name.UserID.ToString() : "";
            Duty2P2ID = DUTYCart2P2Name != null ? DUTYCart2P2Name.UserID.ToString() : "";
            Duty3P1ID = DUTYCart3P1Name != null ? DUTYCart3P1Name.UserID.ToString() : "";
            Duty3P2ID = DUTYCart3P2Name != null ? DUTYCart3P2Name.UserID.ToString() : "";
            Duty4P1ID = DUTYCart4P1Name != null ? DUTYCart4P1Name.UserID.ToString() : "";
            Duty4P2ID = DUTYCart4P2Name != null ? DUTYCart4P2Name.UserID.ToString() : "";
            Duty4P3ID = DUTYCart4P3Name != null ? DUTYCart4P3Name.UserID.ToString() : "";
            Duty4P4ID = DUTYCart4P4Name != null ? DUTYCart4P4Name.UserID.ToString() : "";
            // IDs for duties 5 to 9. As with the names, each is overwritten on every call.
            Duty5P1ID = DUTYCart5P1Name != null ? DUTYCart5P1Name.UserID.ToString() : "";
            Duty5P2ID = DUTYCart5P2Name != null ? DUTYCart5P2Name.UserID.ToString() : "";
            Duty6P1ID = DUTYCart6P1Name != null ? DUTYCart6P1Name.UserID.ToString() : "";
            Duty6P2ID = DUTYCart6P2Name != null ? DUTYCart6P2Name.UserID.ToString() : "";
            Duty7P1ID = DUTYCart7P1Name != null ? DUTYCart7P1Name.UserID.ToString() : "";
            Duty7P2ID = DUTYCart7P2Name != null ? DUTYCart7P2Name.UserID.ToString() : "";
            Duty8P1ID = DUTYCart8P1Name != null ? DUTYCart8P1Name.UserID.ToString() : "";
            Duty8P2ID = DUTYCart8P2Name != null ? DUTYCart8P2Name.UserID.ToString() : "";
            Duty9P1ID = DUTYCart9P1Name != null ? DUTYCart9P1Name.UserID.ToString() : "";
            Duty9P2ID = DUTYCart9P2Name != null ? DUTYCart9P2Name.UserID.ToString() : "";

            // Names are cleared first because the blocks below assign a name only when a record
            // exists. The cleaning IDs are not reset here and keep their current values unless a
            // record below sets them.
            CleaningType1U1Name = CleaningType1U2Name = CleaningType2U1Name = CleaningType2U2Name = CleaningType3U1Name = CleaningType3U2Name = CleaningType4U1Name = CleaningType4U2Name = "";

            // Unlike the duty lookups, these do not require UserID > 0. A record with UserID 0,
            // such as one pointing at a neighbouring congregation by NeighborCongregationID, can
            // still be chosen.
            var cleaning1g1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.Type == DutyTypes.CleaningType1U1);
            var cleaning1g2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.Type == DutyTypes.CleaningType1U2);

            // Second cleaning type, both units. The lookups differ from the first type only in
            // DutyTypes.
            var cleaning2g1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.Type == DutyTypes.CleaningType2U1);
            var cleaning2g2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.Type == DutyTypes.CleaningType2U2);

            // Third cleaning type, both units. The same first-match rule applies.
            var cleaning3g1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.Type == DutyTypes.CleaningType3U1);
            var cleaning3g2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.Type == DutyTypes.CleaningType3U2);

            // Fourth and last cleaning type. Together these give eight candidate records, each of
            // which may be null.
            var cleaning4g1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.Type == DutyTypes.CleaningType4U1);
            var cleaning4g2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.Type == DutyTypes.CleaningType4U2);

            // AssignTo selects the name source. Publisher uses the person name. FieldServiceGroup
            // and OtherGroup use UserID as the group's ID. Any other AssignTo value falls through
            // to the congregation name looked up by NeighborCongregationID. For example, AssignTo
            // FieldServiceGroup with UserID 3 gives the name of group 3 and an ID of 3.
            if (cleaning1g1 != null)
            {
                if (cleaning1g1.AssignTo == AssignToTypes.Publisher) CleaningType1U1Name = _nwsDataObject.GetPersonName(cleaning1g1.UserID, NameFormats.DisplayName);
                else if (cleaning1g1.AssignTo == AssignToTypes.FieldServiceGroup) CleaningType1U1Name = _nwsDataObject.GetFieldServiceGroupName(cleaning1g1.UserID);
                else if (cleaning1g1.AssignTo == AssignToTypes.OtherGroup) CleaningType1U1Name = _nwsDataObject.GetOtherGroupName(cleaning1g1.UserID);
                else CleaningType1U1Name = _nwsDataObject.GetPublicSpeakerCongregationName(cleaning1g1.NeighborCongregationID);
                // The ID is set from UserID in every branch, including the congregation branch,
                // where the name instead comes from NeighborCongregationID.
                CleaningType1U1ID = cleaning1g1.UserID;
            }
            // Second unit of cleaning type 1, resolved with the same four-way choice and left as
            // "" when absent.
            if (cleaning1g2 != null)
            {
                if (cleaning1g2.AssignTo == AssignToTypes.Publisher) CleaningType1U2Name = _nwsDataObject.GetPersonName(cleaning1g2.UserID, NameFormats.DisplayName);
                else if (cleaning1g2.AssignTo == AssignToTypes.FieldServiceGroup) CleaningType1U2Name = _nwsDataObject.GetFieldServiceGroupName(cleaning1g2.UserID);
                else if (cleaning1g2.AssignTo == AssignToTypes.OtherGroup) CleaningType1U2Name = _nwsDataObject.GetOtherGroupName(cleaning1g2.UserID);
                else CleaningType1U2Name = _nwsDataObject.GetPublicSpeakerCongregationName(cleaning1g2.NeighborCongregationID);
                CleaningType1U2ID = cleaning1g2.UserID;
            }

            // Cleaning type 2, unit 1. Because of the final else, an AssignTo value not listed
            // here is read as a neighbouring congregation.
            if (cleaning2g1 != null)
            {
                if (cleaning2g1.AssignTo == AssignToTypes.Publisher) CleaningType2U1Name = _nwsDataObject.GetPersonName(cleaning2g1.UserID, NameFormats.DisplayName);
                else if (cleaning2g1.AssignTo == AssignToTypes.FieldServiceGroup) CleaningType2U1Name = _nwsDataObject.GetFieldServiceGroupName(cleaning2g1.UserID);
                else if (cleaning2g1.AssignTo == AssignToTypes.OtherGroup) CleaningType2U1Name = _nwsDataObject.GetOtherGroupName(cleaning2g1.UserID);
                else CleaningType2U1Name = _nwsDataObject.GetPublicSpeakerCongregationName(cleaning2g1.NeighborCongregationID);
                CleaningType2U1ID = cleaning2g1.UserID;
            }
            // Cleaning type 2, unit 2. The ID is overwritten only when this record exists.
            if (cleaning2g2 != null)
            {
                if (cleaning2g2.AssignTo == AssignToTypes.Publisher) CleaningType2U2Name = _nwsDataObject.GetPersonName(cleaning2g2.UserID, NameFormats.DisplayName);
                else if (cleaning2g2.AssignTo == AssignToTypes.FieldServiceGroup) CleaningType2U2Name = _nwsDataObject.GetFieldServiceGroupName(cleaning2g2.UserID);
                else if (cleaning2g2.AssignTo == AssignToTypes.OtherGroup) CleaningType2U2Name = _nwsDataObject.GetOtherGroupName(cleaning2g2.UserID);
                else CleaningType2U2Name = _nwsDataObject.GetPublicSpeakerCongregationName(cleaning2g2.NeighborCongregationID);
                CleaningType2U2ID = cleaning2g2.UserID;
            }

            // Cleaning type 3, unit 1, with the same name choice by AssignTo.
            if (cleaning3g1 != null)
            {
                if (cleaning3g1.AssignTo == AssignToTypes.Publisher) CleaningType3U1Name = _nwsDataObject.GetPersonName(cleaning3g1.UserID, NameFormats.DisplayName);
                else if (cleaning3g1.AssignTo == AssignToTypes.FieldServiceGroup) CleaningType3U1Name = _nwsDataObject.GetFieldServiceGroupName(cleaning3g1.UserID);
                else if (cleaning3g1.AssignTo == AssignToTypes.OtherGroup) CleaningType3U1Name = _nwsDataObject.GetOtherGroupName(cleaning3g1.UserID);
                else CleaningType3U1Name = _nwsDataObject.GetPublicSpeakerCongregationName(cleaning3g1.NeighborCongregationID);
                CleaningType3U1ID = cleaning3g1.UserID;
            }
            // Cleaning type 3, unit 2. The name was cleared above, so it stays "" if this record
            // is null.
            if (cleaning3g2 != null)
            {
                if (cleaning3g2.AssignTo == AssignToTypes.Publisher) CleaningType3U2Name = _nwsDataObject.GetPersonName(cleaning3g2.UserID, NameFormats.DisplayName);
                else if (cleaning3g2.AssignTo == AssignToTypes.FieldServiceGroup) CleaningType3U2Name = _nwsDataObject.GetFieldServiceGroupName(cleaning3g2.UserID);
                else if (cleaning3g2.AssignTo == AssignToTypes.OtherGroup) CleaningType3U2Name = _nwsDataObject.GetOtherGroupName(cleaning3g2.UserID);
                else CleaningType3U2Name = _nwsDataObject.GetPublicSpeakerCongregationName(cleaning3g2.NeighborCongregationID);
                CleaningType3U2ID = cleaning3g2.UserID;
            }

            // Cleaning type 4, unit 1. This block and the next finish the cleaning section.
            if (cleaning4g1 != null)
            {
                if (cleaning4g1.AssignTo == AssignToTypes.Publisher) CleaningType4U1Name = _nwsDataObject.GetPersonName(cleaning4g1.UserID, NameFormats.DisplayName);
                else if (cleaning4g1.AssignTo == AssignToTypes.FieldServiceGroup) CleaningType4U1Name = _nwsDataObject.GetFieldServiceGroupName(cleaning4g1.UserID);
                else if (cleaning4g1.AssignTo == AssignToTypes.OtherGroup) CleaningType4U1Name = _nwsDataObject.GetOtherGroupName(cleaning4g1.UserID);
                else CleaningType4U1Name = _nwsDataObject.GetPublicSpeakerCongregationName(cleaning4g1.NeighborCongregationID);
                CleaningType4U1ID = cleaning4g1.UserID;
            }
            // Cleaning type 4, unit 2. After this block every cleaning name reflects the current
            // DutiesList for the meeting day.
            if (cleaning4g2 != null)
            {
                if (cleaning4g2.AssignTo == AssignToTypes.Publisher) CleaningType4U2Name = _nwsDataObject.GetPersonName(cleaning4g2.UserID, NameFormats.DisplayName);
                else if (cleaning4g2.AssignTo == AssignToTypes.FieldServiceGroup) CleaningType4U2Name = _nwsDataObject.GetFieldServiceGroupName(cleaning4g2.UserID);
                else if (cleaning4g2.AssignTo == AssignToTypes.OtherGroup) CleaningType4U2Name = _nwsDataObject.GetOtherGroupName(cleaning4g2.UserID);
                else CleaningType4U2Name = _nwsDataObject.GetPublicSpeakerCongregationName(cleaning4g2.NeighborCongregationID);
                CleaningType4U2ID = cleaning4g2.UserID;
            }

            // Weekly garden care is keyed on a Monday found by searching from six days before the
            // meeting. For a Thursday meeting the search starts on the previous Friday, so the
            // Monday found is the one earlier in the meeting's own week.
            DateTime gardenCareDate = HelperMethods.GetNextWeekday(cLMSchedule.Date.AddDays(-6), DayOfWeek.Monday);
            // A value of 1 switches garden care to monthly assignment. Any other value keeps the
            // weekly Monday key.
            if(_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 1)
            {
                // The monthly key is the first day of the meeting's month. A meeting on the 17th
                // looks up garden care records dated the 1st of that month, so every meeting in
                // the month shows the same assignees.
                gardenCareDate = new DateTime(cLMSchedule.Date.Year, cLMSchedule.Date.Month, 1);
            }

            // A record counts only if it has a non-zero UserID or a non-empty
            // NeighborCongregationID, so placeholder rows with neither are skipped. Calling ToList
            // before FirstOrDefault builds the whole filtered list first, but the chosen record is
            // the same first match.
            var gardenCare1g1 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == gardenCareDate.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType1U1).ToList().FirstOrDefault();
            var gardenCare1g2 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == gardenCareDate.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType1U2).ToList().FirstOrDefault();

            // Garden care type 2, both units, with the same date and assignment filter.
            var gardenCare2g1 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == gardenCareDate.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType2U1).ToList().FirstOrDefault();
            var gardenCare2g2 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == gardenCareDate.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType2U2).ToList().FirstOrDefault();

            // Names and IDs are both reset here. This guarantees that a slot with no record ends
            // up as "" and 0 even when the object is reused.
            GardenCareType1U1Name = GardenCareType1U2Name = GardenCareType2U1Name = GardenCareType2U2Name = "";
            GardenCareType1U1ID = GardenCareType1U2ID = GardenCareType2U1ID = GardenCareType2U2ID = 0;

            // Unlike cleaning, each assignee kind is tested explicitly. An AssignTo value matching
            // none of the four leaves the name "" and the ID 0.
            if (gardenCare1g1 != null)
            {
                if (gardenCare1g1.AssignTo == AssignToTypes.Publisher)
                {
                    GardenCareType1U1Name = _nwsDataObject.GetPersonName(gardenCare1g1.UserID, NameFormats.DisplayName);
                    GardenCareType1U1ID = gardenCare1g1.UserID;
                }
                else if (gardenCare1g1.AssignTo == AssignToTypes.FieldServiceGroup)
                {
                    GardenCareType1U1Name = _nwsDataObject.GetFieldServiceGroupName(gardenCare1g1.UserID);
                    GardenCareType1U1ID = gardenCare1g1.UserID;
                }
                else if (gardenCare1g1.AssignTo == AssignToTypes.OtherGroup)
                {
                    GardenCareType1U1Name = _nwsDataObject.GetOtherGroupName(gardenCare1g1.UserID);
                    GardenCareType1U1ID = gardenCare1g1.UserID;
                }
                else if (gardenCare1g1.AssignTo == AssignToTypes.NeighborCongregation)
                {
                    // No ID is stored for a neighbouring congregation, so GardenCareType1U1ID
                    // stays at the 0 set by the reset above.
                    GardenCareType1U1Name = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCare1g1.NeighborCongregationID);
                }
            }

            // Unit 2 of garden care type 1 follows the same four branches, each reading from the
            // same record.
            if (gardenCare1g2 != null)
            {
                if (gardenCare1g2.AssignTo == AssignToTypes.Publisher)
                {
                    GardenCareType1U2Name = _nwsDataObject.GetPersonName(gardenCare1g2.UserID, NameFormats.DisplayName);
                    GardenCareType1U2ID = gardenCare1g2.UserID;
                }
                else if (gardenCare1g2.AssignTo == AssignToTypes.FieldServiceGroup)
                {
                    GardenCareType1U2Name = _nwsDataObject.GetFieldServiceGroupName(gardenCare1g2.UserID);
                    GardenCareType1U2ID = gardenCare1g2.UserID;
                }
                else if (gardenCare1g2.AssignTo == AssignToTypes.OtherGroup)
                {
                    GardenCareType1U2Name = _nwsDataObject.GetOtherGroupName(gardenCare1g2.UserID);
                    GardenCareType1U2ID = gardenCare1g2.UserID;
                }
                else if (gardenCare1g2.AssignTo == AssignToTypes.NeighborCongregation)
                {
                    GardenCareType1U2Name = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCare1g2.NeighborCongregationID);
                }
            }

            // Garden care type 2, unit 1. The publisher and both group branches copy UserID as the
            // ID.
            if (gardenCare2g1 != null)
            {
                if (gardenCare2g1.AssignTo == AssignToTypes.Publisher)
                {
                    GardenCareType2U1Name = _nwsDataObject.GetPersonName(gardenCare2g1.UserID, NameFormats.DisplayName);
                    GardenCareType2U1ID = gardenCare2g1.UserID;
                }

                else if (gardenCare2g1.AssignTo == AssignToTypes.FieldServiceGroup)
                {
                    GardenCareType2U1Name = _nwsDataObject.GetFieldServiceGroupName(gardenCare2g1.UserID);
                    GardenCareType2U1ID = gardenCare2g1.UserID;
                }
                else if (gardenCare2g1.AssignTo == AssignToTypes.OtherGroup)
                {
                    GardenCareType2U1Name = _nwsDataObject.GetOtherGroupName(gardenCare2g1.UserID);
                    GardenCareType2U1ID = gardenCare2g1.UserID;
                }
                else if (gardenCare2g1.AssignTo == AssignToTypes.NeighborCongregation)
                {
                    // The congregation name comes from NeighborCongregationID, the field that lets
                    // such a record pass the filter even when its UserID is 0.
                    GardenCareType2U1Name = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCare2g1.NeighborCongregationID);
                }
            }

            // The last garden care slot. Once it is done, every property except Timestamp has been
            // written or deliberately left as it was for this call.
            if (gardenCare2g2 != null)
            {
                if (gardenCare2g2.AssignTo == AssignToTypes.Publisher)
                {
                    GardenCareType2U2Name = _nwsDataObject.GetPersonName(gardenCare2g2.UserID, NameFormats.DisplayName);
                    GardenCareType2U2ID = gardenCare2g2.UserID;
                }
               
                else if (gardenCare2g2.AssignTo == AssignToTypes.FieldServiceGroup)
                {
                    GardenCareType2U2Name = _nwsDataObject.GetFieldServiceGroupName(gardenCare2g2.UserID);
                    GardenCareType2U2ID = gardenCare2g2.UserID;
                }
                else if (gardenCare2g2.AssignTo == AssignToTypes.OtherGroup)
                {
                    GardenCareType2U2Name = _nwsDataObject.GetOtherGroupName(gardenCare2g2.UserID);
                    GardenCareType2U2ID = gardenCare2g2.UserID;
                }
                else if (gardenCare2g2.AssignTo == AssignToTypes.NeighborCongregation)
                {
                    // As in the other garden care slots, the congregation branch writes only the
                    // name and leaves the ID at 0.
                    GardenCareType2U2Name = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCare2g2.NeighborCongregationID);
                }
            }
        }
    }
}
