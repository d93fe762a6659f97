using Newtonsoft.Json;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// Writes the congregation record as JSON. Returns an empty log on success, or the error.
        /// </summary>
        internal static string ExportCongregation(CongregationDataViewModel nwsDataObject, string fileName)
        {
            try
            {
                File.WriteAllText(fileName, JsonConvert.SerializeObject(nwsDataObject.Congregation, Formatting.Indented));
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Reads back the rows of the public talk schedule export: each row's date (in the short date
        /// format) and group (0 for the congregation itself) find the weekend meeting of that
        /// weekend, which takes the row's song, confirmation, notes and meeting kind. Returns the log.
        /// </summary>
        public static string ProcessPublicSpeakerSchedulesCSVRecord(List<object> records, CongregationDataViewModel nwsDataObject)
        {
            string log = string.Empty;
            foreach (IDictionary<string, object> row in records)
            {
                string Field(string name) => row.TryGetValue(name, out object value) ? value?.ToString() ?? string.Empty : string.Empty;
                bool Flag(string name) => bool.TryParse(Field(name), out bool value) && value;

                if (!DateTime.TryParseExact(Field("date"), nwsDataObject.Settings.ShortDateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date))
                {
                    log += nwsDataObject.ProgramUI.Error + ": " + Field("date") + Environment.NewLine;
                    continue;
                }

                // The export writes the meeting's own day; the schedule is kept under the Saturday
                // of that weekend.
                DateTime saturday = date.Date.AddDays(-6).GetNextWeekday(DayOfWeek.Saturday);
                int groupID = int.TryParse(Field("othergroupid"), out int id) && id != 0 ? id : -2;
                WeekendMeetingSchedule schedule = nwsDataObject.WeekendMeetingSchedules.FirstOrDefault(a => !a.Deleted && a.LanguageGroupID == groupID && a.Date.Date == saturday)
                    ?? new WeekendMeetingSchedule { Date = saturday, LanguageGroupID = groupID };
                schedule.ID ??= schedule.UniqueKey;

                schedule.OpeningSong = int.TryParse(Field("openingsong"), out int song) ? song : null;
                schedule.SpeakerConfirmed = Flag("speakerconfirmed");
                schedule.LocalNotes = Field("localnotes");
                schedule.PublicNotes = Field("publicnotes");
                schedule.PublicTalkOnline = Flag("publictalkonline");
                schedule.PublicTalkJWStream = Flag("publictalkjwstream");
                schedule.NoMeeting = Flag("nomeeting");
                schedule.SetExpiryDate();
                nwsDataObject.SaveWeekendSchedule(schedule, false);
                log += saturday.ToString(nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
            }
            return log;
        }
    }
}
