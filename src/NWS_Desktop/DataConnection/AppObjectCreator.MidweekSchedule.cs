/*
 * Turns the desktop data held in an NWSDataObject into compact objects for the app: CO visit
 * activities for one congregation event, and the midweek meeting schedule assignments and duties.
 * The two public builders walk each midweek language group one week at a time. For each week they
 * look up that group's CLM schedule, mark it as updated if the caller listed it, and build an app
 * object from it. Build failures are added to an error string instead of stopping the export. The
 * objects that were built are serialized to JSON with the shared jsonSettings and passed to
 * CompressEncryptAppData with the congregation's app data key.
 */
#nullable disable
using Google.Cloud.Firestore;
using Ionic.Zip;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        #region Schedule
        /// <summary>
        /// Returns one dynamic object per activity of the given event, sorted by DateAndTime, with
        /// one- to five-letter property names as the app keys; an event with no activities gives an
        /// empty list.
        /// </summary>
        private static List<ExpandoObject> CreateCOVisitActivitiesObject(NWSDataObject _nwsDataObject, int congregationEventID)
        {
            List<ExpandoObject> cOVisitActivities = [];

            foreach (COVisitActivity cOVisitActivity in _nwsDataObject.COVisitActivitiesList.Where(x => x.EventID == congregationEventID).OrderBy(y => y.DateAndTime))
            {
                dynamic obj = new ExpandoObject();

                // A fixed pattern with the invariant culture keeps the text the same on any
                // machine locale, so 2:05 PM is always written with the time part 14:05:00.
                obj.dT = cOVisitActivity.DateAndTime.ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture);
                obj.t = cOVisitActivity.Type;
                obj.tC = cOVisitActivity.TimeCategory;
                // True only for the NoArrangements type, so the app gets a flag as well as the raw
                // type.
                obj.nA = cOVisitActivity.Type == COVisitActivityTypes.NoArrangements;

                // Shepherding activities never get these five properties, so their serialized
                // objects lack those keys rather than carrying nulls.
                if (cOVisitActivity.Type != COVisitActivityTypes.Shepherding)
                {
                    obj.n = cOVisitActivity.Notes;
                    obj.l = _nwsDataObject.GetLocationName(cOVisitActivity.LocationID, true);
                    // Falls back to an empty string when no field service location has this ID.
                    obj.lL = _nwsDataObject.FieldServiceLocationsList.FirstOrDefault(x => x.ID == cOVisitActivity.LocationID)?.Link ?? "";
                    obj.pN = _nwsDataObject.GetPersonName(cOVisitActivity.PublisherID, NameFormats.DisplayName, "", false);
                    obj.pID = cOVisitActivity.PublisherID.ToString();
                }
                // Names and IDs are projected from the same partner list in the same order, so
                // index i of cOPNs belongs to index i of cOPIDs; the same holds for cOWPNs and
                // cOWPIDs.
                obj.cOPNs = cOVisitActivity.COPartnersIDs.Select(x => _nwsDataObject.GetPersonName(x, NameFormats.DisplayName, "", false)).ToList();

                obj.cOPIDs = cOVisitActivity.COPartnersIDs.Select(x => x.ToString()).ToList();

                obj.cOWPNs = cOVisitActivity.COWifePartnersIDs.Select(x => _nwsDataObject.GetPersonName(x, NameFormats.DisplayName, "", false)).ToList();

                obj.cOWPIDs = cOVisitActivity.COWifePartnersIDs.Select(x => x.ToString()).ToList();

                obj.mT = cOVisitActivity.MeetingType;

                cOVisitActivities.Add(obj);
            }
            return cOVisitActivities;
        }

        public static (string error, string exported) CreateMidweekScheduleAssignmentsObjects(NWSDataObject _nwsDataObject, List<(DateTime startDate, int languageGroupID)> updatedMidweekMeetingSchedulesAssignments)
        {
            string error = "";

            List<MidweekMeetingScheduleAssignmentsAppObject> midweekMeetingSchedulesAssignments = [];

            // Sends fewer months when the midweek meeting has more than one language group.
            int monthsToSend = ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE;

            if (_nwsDataObject.LanguageGroupsMidweekMeeting.Count > 1)
            {
                monthsToSend = 2;
            }

            foreach (var languageGroup in _nwsDataObject.LanguageGroupsMidweekMeeting)
            {
                // The start is moved back six days before the search for a Monday, so that the
                // first week tried is the Monday on or before today, if the helper counts today as
                // a candidate.
                DateTime date = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday);
                // With monthsToSend at 2, every Monday before now plus two months is tried, about
                // nine weeks per language group.
                while (date < DateTime.Now.AddMonths(monthsToSend))
                {
                    // DateTime.Now carries a time of day, so only the date part is compared.
                    // Date must therefore be at midnight to match.
                    var cLMSchedule = _nwsDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date == date.Date && x.LanguageGroupID == languageGroup.ID);
                    if (cLMSchedule != null)
                    {
                        // The week is flagged as updated only when the caller's list has an entry
                        // whose startDate equals the schedule's Date exactly, including any time
                        // part, and whose language group also matches.
                        bool updated = updatedMidweekMeetingSchedulesAssignments.Any(x => x.startDate == cLMSchedule.Date && x.languageGroupID == cLMSchedule.LanguageGroupID);
                        (MidweekMeetingScheduleAssignmentsAppObject MidweekMeetingScheduleAssignmentsAppObject, string objectError) = CreateMidweekScheduleAssignmentsObject(_nwsDataObject, cLMSchedule, updated);
                        if (MidweekMeetingScheduleAssignmentsAppObject != null)
                        {
                            midweekMeetingSchedulesAssignments.Add(MidweekMeetingScheduleAssignmentsAppObject);
                        }
                        else
                        {
                            // Messages are appended with no separator between them, and the failed
                            // week is left out of the export.
                            error += "Midweek Meeting Schedule Assignments " + date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " ERROR: " + objectError;
                        }
                    }
                    // A week with no schedule for this group is skipped silently, and the loop
                    // goes on to the next Monday.
                    date = date.AddDays(7);
                }
            }
            // The export always runs, even if some weeks failed or none were found; an empty list
            // still serializes and is still encrypted.
            var exported = CompressEncryptAppData(JsonConvert.SerializeObject(midweekMeetingSchedulesAssignments, jsonSettings), _nwsDataObject.AppCongregationDataKey);

            return (error, exported);
        }

        /// <summary>
        /// Turns any exception from CreateSchedule into a null result plus the exception's full
        /// text, so one bad week cannot abort the whole export.
        /// </summary>
        private static (MidweekMeetingScheduleAssignmentsAppObject data, string error) CreateMidweekScheduleAssignmentsObject(NWSDataObject _nwsDataObject, CLMSchedule cLMSchedule, bool updated)
        {
            try
            {
                MidweekMeetingScheduleAssignmentsAppObject scheduleAssignmentsObject = new();
                scheduleAssignmentsObject.CreateSchedule(_nwsDataObject, cLMSchedule, updated);
                return (scheduleAssignmentsObject, "");
            }
            catch (Exception ex)
            {
                return (null, "Error CreateMidweekScheduleAssignmentsObject: " + ex.ToString());
            }
        }

        /// <summary>
        /// Has the same contract as the assignments wrapper above, but builds the duties object.
        /// </summary>
        private static (MidweekMeetingScheduleDutiesAppObject data, string error) CreateMidweekScheduleDutiesObject(NWSDataObject _nwsDataObject, CLMSchedule cLMSchedule, bool updated)
        {
            try
            {
                MidweekMeetingScheduleDutiesAppObject scheduleDutiesObject = new();
                scheduleDutiesObject.CreateSchedule(_nwsDataObject, cLMSchedule, updated);
                return (scheduleDutiesObject, "");
            }
            catch (Exception ex)
            {
                return (null, "Error CreateMidweekScheduleDutiesObject: " + ex.ToString());
            }
        }

        /// <summary>
        /// Walks the same weeks and groups as CreateMidweekScheduleAssignmentsObjects, but builds
        /// duties objects and checks the updated flag against its own list.
        /// </summary>
        public static (string error, string exported) CreateMidweekScheduleDutiesObjects(NWSDataObject _nwsDataObject, List<(DateTime startDate, int languageGroupID)> updatedMidweekMeetingSchedulesDuties)
        {
            string error = "";

            List<MidweekMeetingScheduleDutiesAppObject> MidweekMeetingScheduleDuties = new();

            int monthsToSend = ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE;

            if (_nwsDataObject.LanguageGroupsMidweekMeeting.Count > 1)
            {
                monthsToSend = 2;
            }

            foreach (var languageGroup in _nwsDataObject.LanguageGroupsMidweekMeeting)
            {
                DateTime date = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday);
                while (date < DateTime.Now.AddMonths(monthsToSend))
                {
                    var cLMSchedule = _nwsDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date == date.Date && x.LanguageGroupID == languageGroup.ID);
                    if (cLMSchedule != null)
                    {
                        bool updated = updatedMidweekMeetingSchedulesDuties.Any(x => x.startDate == cLMSchedule.Date && x.languageGroupID == cLMSchedule.LanguageGroupID);
                        (MidweekMeetingScheduleDutiesAppObject midweekMeetingScheduleDutiesAppObject, string objectError) = CreateMidweekScheduleDutiesObject(_nwsDataObject, cLMSchedule, updated);
                        if (midweekMeetingScheduleDutiesAppObject != null)
                        {
                            MidweekMeetingScheduleDuties.Add(midweekMeetingScheduleDutiesAppObject);
                        }
                        else
                        {
                            error += "Midweek Meeting Schedule Duties " + date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " ERROR: " + objectError;
                        }
                    }
                    date = date.AddDays(7);
                }
            }
            // The duties payload is encrypted separately from the assignments payload, though it
            // uses the same key.
            var exported = CompressEncryptAppData(JsonConvert.SerializeObject(MidweekMeetingScheduleDuties, jsonSettings), _nwsDataObject.AppCongregationDataKey);

            return (error, exported);
        }
        #endregion
    }
}
