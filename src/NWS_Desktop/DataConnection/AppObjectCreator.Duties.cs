/*
 * Turns a list of duties into one compressed, encrypted JSON payload of short-keyed dynamic
 * objects. Each duty first passes a maintenance filter. It then gets an ID, a title, a type
 * category, an optional part number, a timestamp, start and end dates, an assignee and any
 * co-assignees. The start time depends on the duty's kind, the congregation's meeting settings and
 * any event in the same week. Monday standard duties can also be copied into a Saturday entry. The
 * finished list is serialized with jsonSettings and passed to CompressEncryptAppData with either
 * the congregation key or a person's key, and any exception is logged and turned into a null
 * result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.IO.Compression;
using System.Linq;
using System.Windows.Controls;
using Google.Cloud.Firestore;
using Microsoft.WindowsAPICodePack.Shell;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        /// <summary>
        /// Returns the encrypted payload, or null when any step throws. An empty personIDAssigned
        /// selects the congregation key. When assignedByWeekAddWeekend is true, every Monday
        /// standard duty also gets a weekend copy.
        /// </summary>
        public static string CreateDutiesObject(NWSDataObject _nwsDataObject, List<Duty> duties, string personIDAssigned, bool assignedByWeekAddWeekend)
        {
            try
            {
                // Each entry is an ExpandoObject, so a key appears in the output only if some
                // branch assigned it. For example, p, det, l, pID, gID and u2N are set only for
                // certain duty kinds or assignees.
                var dutyObjectList = new List<ExpandoObject>();

                foreach (var d in duties)
                {
                    // A maintenance duty is left out if its task has a completion in the same year
                    // and month as the duty's date. A completion on any day of that month counts.
                    // If no task matches the ID, the duty is kept.
                    if (HelperMethods.IsMaintenanceDuty(d.Type))
                    {
                        var l = _nwsDataObject.MaintenanceTasksList.FirstOrDefault(x => x.ID == d.MaintenanceTaskID);

                        if (l != null && l.DatesCompleted.Any(x => x.Year == d.Date.Year && x.Month == d.Date.Month))
                        {
                            continue;
                        }
                    }

                    dynamic o = new ExpandoObject();
                    o.ID = d.ID.ToString();
                    o.ti = _nwsDataObject.GetDutyNameCongregationLanguage(d);
                    o.tp = (int)HelperMethods.GetDutyTypeCategory(d.Type);

                    // The part number comes from the enum member's name. The checks run in order,
                    // so a name holding several of these markers ends with the last one matched.
                    // When none matches, p is never set.
                    if (d.Type.ToString().Contains("P1")) { o.p = 1; }
                    if (d.Type.ToString().Contains("P2")) { o.p = 2; }
                    if (d.Type.ToString().Contains("P3")) { o.p = 3; }
                    if (d.Type.ToString().Contains("P4")) { o.p = 4; }

                    // The numeric timestamp is read as yyyyMMddHHmmss digits. If parsing fails,
                    // timestampDt is left at DateTime.MinValue and t becomes 0001-01-01 00:00:00.
                    DateTime.TryParseExact(d.Timestamp.ToString(), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime timestampDt);

                    o.t = timestampDt.ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture);

                    // This stays at DateTime.MinValue for any duty kind that none of the branches
                    // below handles. In that case d and eD are written as 0001-01-01 00:00:00.
                    var dDt = new DateTime();

                    //Standard
                    if (HelperMethods.IsStandardDuty(d.Type))
                    {
                        // A standard duty dated on a Monday stands for the midweek meeting. Any
                        // other date goes to the weekend conversion.
                        if (d.Date.DayOfWeek == DayOfWeek.Monday)
                        {
                            //Check for a Midweek meeting reschedule
                            var ce = _nwsDataObject.GetEventThisMidweek(d.Date, -2);
                            // A MidweekMeeting event moves the meeting to the next day at the
                            // midweek time. The next-year time is used when that day falls in
                            // NextYear. For example, a Monday at year end whose following day
                            // starts the new year picks up the new year's time.
                            if (ce != null && ce.Type == EventTypes.MidweekMeeting)
                            {
                                var dt = d.Date.AddDays(1);
                                if (dt.Year == _nwsDataObject.Congregation.NextYear)
                                {
                                    dDt = new DateTime(dt.Year, dt.Month, dt.Day, _nwsDataObject.Congregation.MidweekMeetingTimeNextYear.Hour, _nwsDataObject.Congregation.MidweekMeetingTimeNextYear.Minute, _nwsDataObject.Congregation.MidweekMeetingTimeNextYear.Second);
                                }
                                else
                                {
                                    dDt = new DateTime(dt.Year, dt.Month, dt.Day, _nwsDataObject.Congregation.MidweekMeetingTime.Hour, _nwsDataObject.Congregation.MidweekMeetingTime.Minute, _nwsDataObject.Congregation.MidweekMeetingTime.Second);
                                }
                            }
                            else if (ce != null && ce.Type == EventTypes.MeetingDayChange && ce.StartDate.HasValue)
                            {
                                // A MeetingDayChange event with a start date uses that date with
                                // the current midweek time. Unlike the branch above, there is no
                                // NextYear check here.
                                dDt = new DateTime(ce.StartDate.Value.Year, ce.StartDate.Value.Month, ce.StartDate.Value.Day, _nwsDataObject.Congregation.MidweekMeetingTime.Hour, _nwsDataObject.Congregation.MidweekMeetingTime.Minute, _nwsDataObject.Congregation.MidweekMeetingTime.Second);
                            }
                            else
                            {
                                dDt = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(d.Date, _nwsDataObject);
                            }
                        }
                        else
                        {
                            dDt = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(d.Date, _nwsDataObject);
                        }
                    }

                    //Cleaning
                    else if (HelperMethods.IsCleaningDuty(d.Type))
                    {
                        // A CleaningAssignBy value of 0 means weekly cleaning, which starts at
                        // noon on the duty's date. Any other value reuses the same
                        // Monday/event/Saturday rules as standard duties.
                        if (_nwsDataObject.CongregationSchedule.CleaningAssignBy == 0) //Weekly
                        {
                            dDt = new DateTime(d.Date.Year, d.Date.Month, d.Date.Day, 12, 0, 0);
                        }
                        else //Monthly
                        {
                            if (d.Date.DayOfWeek == DayOfWeek.Monday)
                            {
                                //Check for a Midweek meeting reschedule
                                var ce = _nwsDataObject.GetEventThisMidweek(d.Date, -2);
                                if (ce != null && ce.Type == EventTypes.MidweekMeeting)
                                {
                                    var dt = d.Date.AddDays(1);
                                    if (dt.Year == _nwsDataObject.Congregation.NextYear)
                                    {
                                        dDt = new DateTime(dt.Year, dt.Month, dt.Day, _nwsDataObject.Congregation.MidweekMeetingTimeNextYear.Hour, _nwsDataObject.Congregation.MidweekMeetingTimeNextYear.Minute, _nwsDataObject.Congregation.MidweekMeetingTimeNextYear.Second);
                                    }
                                    else
                                    {
                                        dDt = new DateTime(dt.Year, dt.Month, dt.Day, _nwsDataObject.Congregation.MidweekMeetingTime.Hour, _nwsDataObject.Congregation.MidweekMeetingTime.Minute, _nwsDataObject.Congregation.MidweekMeetingTime.Second);
                                    }
                                }
                                else if (ce != null && ce.Type == EventTypes.MeetingDayChange && ce.StartDate.HasValue)
                                {
                                    dDt = new DateTime(ce.StartDate.Value.Year, ce.StartDate.Value.Month, ce.StartDate.Value.Day, _nwsDataObject.Congregation.MidweekMeetingTime.Hour, _nwsDataObject.Congregation.MidweekMeetingTime.Minute, _nwsDataObject.Congregation.MidweekMeetingTime.Second);
                                }
                                else
                                {
                                    dDt = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(d.Date, _nwsDataObject);
                                }
                            }
                            else
                            {
                                dDt = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(d.Date, _nwsDataObject);
                            }
                        }

                        // Both the U1 and U2 variants of a cleaning type share one description. A
                        // blank description leaves det unset.
                        if ((d.Type == DutyTypes.CleaningType1U1 || d.Type == DutyTypes.CleaningType1U2) && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CleaningType1Description))
                        {
                            o.det = _nwsDataObject.CongregationSchedule.CleaningType1Description;
                        }
                        else if ((d.Type == DutyTypes.CleaningType2U1 || d.Type == DutyTypes.CleaningType2U2) && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CleaningType2Description))
                        {
                            o.det = _nwsDataObject.CongregationSchedule.CleaningType2Description;
                        }
                        else if ((d.Type == DutyTypes.CleaningType3U1 || d.Type == DutyTypes.CleaningType3U2) && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CleaningType3Description))
                        {
                            o.det = _nwsDataObject.CongregationSchedule.CleaningType3Description;
                        }
                        else if ((d.Type == DutyTypes.CleaningType4U1 || d.Type == DutyTypes.CleaningType4U2) && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CleaningType4Description))
                        {
                            o.det = _nwsDataObject.CongregationSchedule.CleaningType4Description;
                        }
                    }

                    //Garden Care
                    else if (HelperMethods.IsGardenCareDuty(d.Type))
                    {
                        // Garden care duties always start at noon on their date, whatever the
                        // assignment period.
                        dDt = new DateTime(d.Date.Year, d.Date.Month, d.Date.Day, 12, 0, 0);
                    }

                    //Maintenance
                    else if (HelperMethods.IsMaintenanceDuty(d.Type))
                    {
                        dDt = new DateTime(d.Date.Year, d.Date.Month, d.Date.Day, 12, 0, 0);

                        // The task is looked up again here because l exists only inside the filter
                        // block above. If the task is found, det is set to its name, with the
                        // description on a new line when one exists, and l holds the link built by
                        // CreateLink.
                        var m = _nwsDataObject.MaintenanceTasksList.FirstOrDefault(x => x.ID == d.MaintenanceTaskID);
                        if (m != null)
                        {
                            o.det = m.Name;
                            o.l = HelperMethods.CreateLink(m.Link);
                            if (!string.IsNullOrWhiteSpace(m.Description))
                            {
                                o.det += Environment.NewLine + m.Description;
                            }
                        }
                    }

                    // Every date is formatted with the invariant culture and a literal colon, so
                    // the string is the same whatever the machine's locale.
                    o.d = dDt.ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture); //Date
                    // Weekly cleaning ends six days after it starts, so a start at noon on a
                    // Monday ends at noon the following Sunday. Monthly cleaning ends at its own
                    // start time.
                    if (HelperMethods.IsCleaningDuty(d.Type))
                    {
                        if (_nwsDataObject.CongregationSchedule.CleaningAssignBy == 0)
                        {
                            o.eD = dDt.AddDays(6).ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture); //EndDate
                        }
                        else
                        {
                            o.eD = dDt.ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture); //EndDate
                        }
                    }
                    else if (HelperMethods.IsGardenCareDuty(d.Type))
                    {
                        // A GardenCareAssignByPeriod of 0 gives a six-day span. Any other value
                        // gives one calendar month, with AddMonths clamping to the target month's
                        // last day when needed.
                        if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 0)
                        {
                            o.eD = dDt.AddDays(6).ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture); //EndDate
                        }
                        else
                        {
                            o.eD = dDt.AddMonths(1).ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture); //EndDate
                        }
                    }
                    else if (HelperMethods.IsMaintenanceDuty(d.Type))
                    {
                        o.eD = dDt.AddMonths(1).ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture); //EndDate
                    }
                    else
                    {
                        // Standard duties, and any kind not matched above, end at their start
                        // time.
                        o.eD = dDt.ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // A Person assignee sets pID, while both group kinds set gID. MyCongregation
                    // sets only uN, using the congregation name. Any other AssignTo value sets
                    // none of these keys.
                    if (d.AssignTo == AssignToTypes.Person)
                    {
                        o.pID = d.UserID.ToString();
                        o.uN = _nwsDataObject.GetPersonName(d.UserID);
                    }
                    else if (d.AssignTo == AssignToTypes.FieldServiceGroup)
                    {
                        o.gID = d.UserID.ToString();
                        o.uN = _nwsDataObject.GetFieldServiceGroupName(d.UserID);
                    }
                    else if (d.AssignTo == AssignToTypes.OtherGroup)
                    {
                        o.gID = d.UserID.ToString();
                        o.uN = _nwsDataObject.GetOtherGroupName(d.UserID);
                    }
                    else if (d.AssignTo == AssignToTypes.MyCongregation)
                    {
                        o.uN = _nwsDataObject.Congregation.Name;
                    }

                    //Add CoAssignee information to Duty
                    if (HelperMethods.IsCleaningDuty(d.Type) || HelperMethods.IsGardenCareDuty(d.Type))
                    {
                        // The partner duty for cleaning or garden care is the first duty of the
                        // matching type on the same calendar day, ignoring time. Its name is
                        // resolved the same way as uN. MyCongregation is included here, unlike the
                        // maintenance list below.
                        var cd = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == HelperMethods.GetMatchingCleaningGardenDuty(d.Type) && x.Date.Date == d.Date.Date);
                        if (cd != null)
                        {
                            if (cd.AssignTo == AssignToTypes.Person)
                            {
                                o.u2N = _nwsDataObject.GetPersonName(cd.UserID);
                            }
                            else if (cd.AssignTo == AssignToTypes.FieldServiceGroup)
                            {
                                o.u2N = _nwsDataObject.GetFieldServiceGroupName(cd.UserID);
                            }
                            else if (cd.AssignTo == AssignToTypes.OtherGroup)
                            {
                                o.u2N = _nwsDataObject.GetOtherGroupName(cd.UserID);
                            }
                            else if (cd.AssignTo == AssignToTypes.MyCongregation)
                            {
                                o.u2N = _nwsDataObject.Congregation.Name;
                            }
                        }
                    }

                    //Add maintenance co-assignees:
                    if (HelperMethods.IsMaintenanceDuty(d.Type))
                    {
                        // For maintenance, the co-assignees are every other duty with the same
                        // task ID on the same day, with the current duty excluded by its ID.
                        var md = _nwsDataObject.DutiesList.Where(x => x.MaintenanceTaskID == d.MaintenanceTaskID && x.ID != d.ID && x.Date.Date == d.Date.Date);
                        var str = "";
                        foreach (var cd in md)
                        {
                            if (cd.AssignTo == AssignToTypes.Person)
                            {
                                str += _nwsDataObject.GetPersonName(cd.UserID) + Environment.NewLine;
                            }
                            else if (cd.AssignTo == AssignToTypes.FieldServiceGroup)
                            {
                                str += _nwsDataObject.GetFieldServiceGroupName(cd.UserID) + Environment.NewLine;
                            }
                            else if (cd.AssignTo == AssignToTypes.OtherGroup)
                            {
                                str += _nwsDataObject.GetOtherGroupName(cd.UserID) + Environment.NewLine;
                            }
                        }
                        // Names are joined one per line, and the trailing line break is trimmed.
                        // With no co-assignees, u2N is still set, to an empty string.
                        o.u2N = str.TrimEnd('\r', '\n');
                    }

                    // The entry is added only after all its keys are set, because the weekend copy
                    // below is cloned from it.
                    dutyObjectList.Add(o);

                    if (assignedByWeekAddWeekend == true)
                    {
                        //Add Weekend
                        if (d.Date.DayOfWeek == DayOfWeek.Monday && HelperMethods.IsStandardDuty(d.Type))
                        {
                            dynamic wo = new ExpandoObject();
                            // The copy is made key by key into a new ExpandoObject. That way,
                            // changing d and eD on the copy leaves the Monday entry already in the
                            // list unchanged.
                            foreach (var prop in (IDictionary<String, Object>)o)
                            {
                                ((IDictionary<String, Object>)wo).Add(prop.Key, prop.Value);
                            }

                            // The copy keeps every other key, including ID, and both its start and
                            // end are set to the weekend meeting time of the Saturday that follows
                            // the Monday.
                            dDt = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(HelperMethods.GetNextWeekday(d.Date, DayOfWeek.Saturday), _nwsDataObject);
                            wo.d = dDt.ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture); //Date
                            wo.eD = dDt.ToString("yyyy-MM-dd HH':'mm':'ss", System.Globalization.CultureInfo.InvariantCulture); //EndDate

                            dutyObjectList.Add(wo);
                        }
                    }
                }

                string cipher;
                // Only an exactly empty string selects the congregation key. Null or whitespace
                // goes to AppPersonDataKey.
                if (personIDAssigned == "")
                {
                    cipher = _nwsDataObject.AppCongregationDataKey;
                }
                else
                {
                    cipher = _nwsDataObject.AppPersonDataKey(personIDAssigned);
                }

                // The whole list is serialized once, and that single JSON string is what gets
                // compressed and encrypted.
                return CompressEncryptAppData(JsonConvert.SerializeObject(dutyObjectList, jsonSettings), cipher);
            }
            catch (Exception ex)
            {
                // The full exception text is logged, and callers receive null instead of a
                // payload, so they must check for it.
                LogWriter.WriteErrorLog("Error AppConnector() - CreateDutyObject: " + ex.ToString());
                return null;
            }
        }
    }
}
