/*
 * Builds the alert texts for this view model from data held on the shared context: meeting duties
 * that are unfilled or assigned to someone away, weeks with no cleaning duty, an upcoming circuit
 * overseer visit, shared persons with no devices, and empty publisher reports. The compute and
 * update methods first reset the properties they own and then write fresh results back. The duty
 * and cleaning scans use the same week window: they start at the Monday from GetNextWeekday for
 * the date six days ago and step seven days for DutiesNotScheduledPeriod weeks. Each list shows at
 * most six entries, and a seventh adds ", ..." to the sixth while the counter keeps the full
 * total. UpdateCoVisitStatus also writes to context.Settings when the visit date it finds differs
 * from the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class AssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// Scans each week in the window and each DutyTypes value, at the midweek meeting and also
        /// at the weekend meeting when duties are assigned by period 1. It fills six numbered
        /// date/display slots for unfilled duties and six for duties whose assignee is away, then
        /// sets the summary lines from the two counters.
        /// </summary>
        private void ComputeDutyDisplays()
        {
            // Every output is cleared first, so slots left over from an earlier run with more
            // findings do not stay on screen. DateTime.MinValue marks an empty slot's date.
            DutiesNotScheduledDisplay = DutiesScheduledDisplay = string.Empty;
            DutiesNotScheduled6Date = DutiesNotScheduled5Date = DutiesNotScheduled4Date = DutiesNotScheduled3Date = DutiesNotScheduled2Date = DutiesNotScheduled1Date = DateTime.MinValue;
            DutiesNotScheduled5Display = DutiesNotScheduled6Display = DutiesNotScheduled4Display = DutiesNotScheduled3Display =
                DutiesNotScheduled2Display = DutiesNotScheduled1Display = string.Empty;

            // Counts every unfilled duty found, including those past the sixth slot, so the
            // summary shows the true total.
            int DutiesNotAssignedCount = 0;
            DutiesAwayConflictsDisplay = string.Empty;
            DutiesAwayConflicts6Date = DutiesAwayConflicts5Date = DutiesAwayConflicts4Date = DutiesAwayConflicts3Date = DutiesAwayConflicts2Date = DutiesAwayConflicts1Date = DateTime.MinValue;
            DutiesAwayConflicts5Display = DutiesAwayConflicts6Display = DutiesAwayConflicts4Display = DutiesAwayConflicts3Display =
                DutiesAwayConflicts2Display = DutiesAwayConflicts1Display = string.Empty;
            int DutiesAwayCount = 0;

            // DateTime.Now includes the time of day. The window's starting Monday is taken from
            // the date six days back.
            DateTime Today = DateTime.Now;

            DateTime FirstMonday = HelperMethods.GetNextWeekday(Today.AddDays(-6), DayOfWeek.Monday);
            DateTime StartDate = FirstMonday;

            // The loop runs DutiesNotScheduledPeriod times. For example, a period of 4 gives a
            // bound of FirstMonday+28 days, so StartDate takes FirstMonday, +7, +14 and +21. A
            // period of 0 or less skips the loop and leaves both counters at zero.
            while (StartDate < FirstMonday.AddDays(context.Settings.DutiesNotScheduledPeriod * 7))
            {
                // The duty lookup below uses exact DateTime equality, so a stored Duty.Date must
                // match this computed meeting DateTime exactly, time included, to count as
                // assigned.
                DateTime MidweekDateCongregation = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(StartDate, context, null, 0);
                // The weekend meeting date is worked out from the Saturday that follows the week's
                // Monday.
                DateTime WeekendMeetingDate = HelperMethods.GetNextWeekday(StartDate, DayOfWeek.Saturday);
                DateTime WeekendMeetingDateCongregation = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(WeekendMeetingDate, context, null, null, 0, true);

                // Every value of the enum is checked, and IsDutyPrimaryNotScheduled or
                // IsDutyNotScheduled then decides whether that type takes part in each kind of
                // alert.
                foreach (DutyTypes enumValue in Enum.GetValues(typeof(DutyTypes)))
                {
                    string TypeDisplay = context.GetDutyName(enumValue);

                    // FirstOrDefault takes the first matching duty in list order, so only that
                    // entry is checked for an away conflict when duplicates exist.
                    Duty Assignment = context.DutiesList.FirstOrDefault(a => a.Date == MidweekDateCongregation && a.Type == enumValue);

                    // The midweek checks run only for weeks where FindEventForWeek returns null.
                    // The weekend block below has its own event check and runs whatever this one
                    // returns.
                    if (context.FindEventForWeek(StartDate, -2) == null)
                    {
                        // Unfilled and away alerts use different predicates. A type counts as
                        // unfilled only if IsDutyPrimaryNotScheduled allows it, and as an away
                        // conflict only if IsDutyNotScheduled does.
                        if (Assignment == null && IsDutyPrimaryNotScheduled(enumValue))
                        {
                            DutiesNotAssignedCount++;
                            if (DutiesNotAssignedCount == 1)
                            {
                                // The slot date is the week's Monday (StartDate), not the meeting
                                // date shown in the text.
                                DutiesNotScheduled1Date = StartDate;
                                // The first slot has no leading bullet and each later slot starts
                                // with " • ". Joined in order, they read "date (type) • date
                                // (type) • ...".
                                DutiesNotScheduled1Display = MidweekDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 2)
                            {
                                DutiesNotScheduled2Date = StartDate;
                                DutiesNotScheduled2Display = " • " + MidweekDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 3)
                            {
                                DutiesNotScheduled3Date = StartDate;
                                DutiesNotScheduled3Display = " • " + MidweekDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 4)
                            {
                                DutiesNotScheduled4Date = StartDate;
                                DutiesNotScheduled4Display = " • " + MidweekDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 5)
                            {
                                DutiesNotScheduled5Date = StartDate;
                                DutiesNotScheduled5Display = " • " + MidweekDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 6)
                            {
                                DutiesNotScheduled6Date = StartDate;
                                DutiesNotScheduled6Display = " • " + MidweekDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 7)
                            {
                                // The seventh hit adds an ellipsis to the sixth slot. The eighth
                                // and later hits only raise the counter, because no branch handles
                                // them.
                                DutiesNotScheduled6Display += ", ...";
                            }
                        }
                        else if (Assignment != null && context.IsPersonAwayOn(Assignment.UserID, MidweekDateCongregation) && IsDutyNotScheduled(enumValue))
                        {
                            DutiesAwayCount++;
                            if (DutiesAwayCount == 1)
                            {
                                DutiesAwayConflicts1Date = StartDate;
                                // Away entries show the date and the person's full name instead of
                                // the duty type.
                                DutiesAwayConflicts1Display = MidweekDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(Assignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 2)
                            {
                                DutiesAwayConflicts2Date = StartDate;
                                DutiesAwayConflicts2Display = " • " + MidweekDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(Assignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 3)
                            {
                                DutiesAwayConflicts3Date = StartDate;
                                DutiesAwayConflicts3Display = " • " + MidweekDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(Assignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 4)
                            {
                                DutiesAwayConflicts4Date = StartDate;
                                DutiesAwayConflicts4Display = " • " + MidweekDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(Assignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 5)
                            {
                                DutiesAwayConflicts5Date = StartDate;
                                DutiesAwayConflicts5Display = " • " + MidweekDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(Assignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 6)
                            {
                                DutiesAwayConflicts6Date = StartDate;
                                DutiesAwayConflicts6Display = " • " + MidweekDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(Assignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 7)
                            {
                                DutiesAwayConflicts6Display += ", ...";
                            }
                        }
                    }

                    // Weekend duties are checked only when DutiesAssignByPeriod equals 1 and
                    // FindWeekendCongregationEvent finds no event for that Saturday. Otherwise
                    // only midweek meetings are counted.
                    if (context.CongregationSchedule.DutiesAssignByPeriod == 1 && HelperMethods.FindWeekendCongregationEvent(context, WeekendMeetingDate, -2, null) == null)
                    {
                        // This uses the same exact-DateTime matching as the midweek lookup, but
                        // against the weekend meeting's computed DateTime.
                        Duty WeekendAssignment = context.DutiesList.FirstOrDefault(a => a.Date == WeekendMeetingDateCongregation && a.Type == enumValue);

                        if (WeekendAssignment == null && IsDutyPrimaryNotScheduled(enumValue))
                        {
                            // The weekend hits share the counter and slots with midweek hits, so
                            // numbering continues across both. For example, two midweek gaps
                            // followed by a weekend gap fill slots 1, 2 and 3 in that order.
                            DutiesNotAssignedCount++;
                            if (DutiesNotAssignedCount == 1)
                            {
                                DutiesNotScheduled1Date = StartDate;
                                DutiesNotScheduled1Display = WeekendMeetingDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 2)
                            {
                                DutiesNotScheduled2Date = StartDate;
                                DutiesNotScheduled2Display = " • " + WeekendMeetingDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 3)
                            {
                                DutiesNotScheduled3Date = StartDate;
                                DutiesNotScheduled3Display = " • " + WeekendMeetingDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 4)
                            {
                                DutiesNotScheduled4Date = StartDate;
                                DutiesNotScheduled4Display = " • " + WeekendMeetingDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 5)
                            {
                                DutiesNotScheduled5Date = StartDate;
                                DutiesNotScheduled5Display = " • " + WeekendMeetingDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 6)
                            {
                                DutiesNotScheduled6Date = StartDate;
                                DutiesNotScheduled6Display = " • " + WeekendMeetingDateCongregation.Date.ToString(context.Settings.ShortDateFormat) + " (" + TypeDisplay + ")";
                            }
                            else if (DutiesNotAssignedCount == 7)
                            {
                                DutiesNotScheduled6Display += ", ...";
                            }
                        }
                        else if (WeekendAssignment != null && context.IsPersonAwayOn(WeekendAssignment.UserID, WeekendMeetingDateCongregation) && IsDutyNotScheduled(enumValue))
                        {
                            DutiesAwayCount++;
                            if (DutiesAwayCount == 1)
                            {
                                DutiesAwayConflicts1Date = StartDate;
                                DutiesAwayConflicts1Display = WeekendMeetingDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(WeekendAssignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 2)
                            {
                                DutiesAwayConflicts2Date = StartDate;
                                DutiesAwayConflicts2Display = " • " + WeekendMeetingDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(WeekendAssignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 3)
                            {
                                DutiesAwayConflicts3Date = StartDate;
                                DutiesAwayConflicts3Display = " • " + WeekendMeetingDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(WeekendAssignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 4)
                            {
                                DutiesAwayConflicts4Date = StartDate;
                                DutiesAwayConflicts4Display = " • " + WeekendMeetingDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(WeekendAssignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 5)
                            {
                                DutiesAwayConflicts5Date = StartDate;
                                DutiesAwayConflicts5Display = " • " + WeekendMeetingDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(WeekendAssignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 6)
                            {
                                DutiesAwayConflicts6Date = StartDate;
                                DutiesAwayConflicts6Display = " • " + WeekendMeetingDateCongregation.ToString(context.Settings.ShortDateFormat) + " • " + context.GetPersonLabel(WeekendAssignment.UserID, NameFormat.FullName, false);
                            }
                            else if (DutiesAwayCount == 7)
                            {
                                DutiesAwayConflicts6Display += ", ...";
                            }
                        }
                    }
                }

                // Moving one week at a time keeps StartDate on the same weekday as FirstMonday,
                // and the loop bound compares against it.
                StartDate = StartDate.AddDays(7);
            }

            if (DutiesNotAssignedCount > 0)
            {
                // The summary line shows the full count, which can be larger than the six entries
                // listed. For example, nine gaps give "9 • " followed by the localized label.
                DutiesNotScheduledDisplay = DutiesNotAssignedCount.ToString() + " • " + context.ProgramUI.DutiesNotScheduled;
            }

            if (DutiesAwayCount > 0)
            {
                DutiesAwayConflictsDisplay = DutiesAwayCount.ToString() + " • " + context.ProgramUI.AwayPeriodConflicts;
            }

            // The all-clear text appears only when neither list has an entry. It names the window
            // length, for example "… (4 weeks)" with the localized word in lower case.
            if (DutiesNotAssignedCount == 0 && DutiesAwayCount == 0)
            {
                DutiesScheduledDisplay = context.ProgramUI.AllDutiesScheduled + " (" + context.Settings.DutiesNotScheduledPeriod.ToString() + " " + context.ProgramUI.Weeks.ToLower() + ")";
            }

        }

        /// <summary>
        /// Checks each week in the same window as the duty scan for whether any cleaning-type duty
        /// exists on that week's Monday. It fills six slots in the same way, with one entry per
        /// week and no type name.
        /// </summary>
        private void ComputeCleaningDisplays()
        {
            // CleaningDutiesScheduledDisplay is cleared here, and nothing below assigns it, so it
            // stays empty after this method.
            CleaningDutiesNotScheduledDisplay = CleaningDutiesScheduledDisplay = string.Empty;
            CleaningDutiesNotScheduled6Date = CleaningDutiesNotScheduled5Date = CleaningDutiesNotScheduled4Date = CleaningDutiesNotScheduled3Date = CleaningDutiesNotScheduled2Date = CleaningDutiesNotScheduled1Date = DateTime.MinValue;
            CleaningDutiesNotScheduled5Display = CleaningDutiesNotScheduled6Display = CleaningDutiesNotScheduled4Display = CleaningDutiesNotScheduled3Display =
                CleaningDutiesNotScheduled2Display = CleaningDutiesNotScheduled1Display = string.Empty;

            int DutiesNotAssignedCount = 0;

            DateTime Today = DateTime.Now;
            DateTime FirstMonday = HelperMethods.GetNextWeekday(Today.AddDays(-6), DayOfWeek.Monday);
            DateTime StartDate = FirstMonday;

            while (StartDate < FirstMonday.AddDays(context.Settings.DutiesNotScheduledPeriod * 7))
            {
                // When the DutiesNotScheduledCleaning setting is off, no week is checked, the
                // count stays zero and the summary stays empty.
                if (context.FindEventForWeek(StartDate, -2) == null && context.Settings.DutiesNotScheduledCleaning)
                {
                    // Any duty for which IsCleaningDuty is true satisfies the week. The match
                    // needs Date to equal StartDate exactly, so a cleaning duty stored on another
                    // day of the week does not count.
                    Duty Assignment = context.DutiesList.FirstOrDefault(a => a.Date == StartDate && HelperMethods.IsCleaningDuty(a.Type));

                    if (Assignment == null)
                    {
                        DutiesNotAssignedCount++;
                        if (DutiesNotAssignedCount == 1)
                        {
                            CleaningDutiesNotScheduled1Date = StartDate;
                            // The displayed date is the week's Monday, with the same bullet
                            // pattern as the duty slots.
                            CleaningDutiesNotScheduled1Display = StartDate.Date.ToString(context.Settings.ShortDateFormat);
                        }
                        else if (DutiesNotAssignedCount == 2)
                        {
                            CleaningDutiesNotScheduled2Date = StartDate;
                            CleaningDutiesNotScheduled2Display = " • " + StartDate.Date.ToString(context.Settings.ShortDateFormat);
                        }
                        else if (DutiesNotAssignedCount == 3)
                        {
                            CleaningDutiesNotScheduled3Date = StartDate;
                            CleaningDutiesNotScheduled3Display = " • " + StartDate.Date.ToString(context.Settings.ShortDateFormat);
                        }
                        else if (DutiesNotAssignedCount == 4)
                        {
                            CleaningDutiesNotScheduled4Date = StartDate;
                            CleaningDutiesNotScheduled4Display = " • " + StartDate.Date.ToString(context.Settings.ShortDateFormat);
                        }
                        else if (DutiesNotAssignedCount == 5)
                        {
                            CleaningDutiesNotScheduled5Date = StartDate;
                            CleaningDutiesNotScheduled5Display = " • " + StartDate.Date.ToString(context.Settings.ShortDateFormat);
                        }
                        else if (DutiesNotAssignedCount == 6)
                        {
                            CleaningDutiesNotScheduled6Date = StartDate;
                            CleaningDutiesNotScheduled6Display = " • " + StartDate.Date.ToString(context.Settings.ShortDateFormat);
                        }
                        else if (DutiesNotAssignedCount == 7)
                        {
                            // The seventh unscheduled week adds ", ..." to the sixth slot, and
                            // later weeks only raise the count.
                            CleaningDutiesNotScheduled6Display += ", ...";
                        }
                    }
                }
                StartDate = StartDate.AddDays(7);
            }

            if (DutiesNotAssignedCount > 0)
            {
                CleaningDutiesNotScheduledDisplay = DutiesNotAssignedCount.ToString() + " • " + context.ProgramUI.CleaningDutiesNotScheduled;
            }
        }

        /// <summary>
        /// Finds a circuit overseer event that starts no more than five days before now. It records
        /// the event's date, clears the visit checklists in Settings when that date has changed,
        /// and then refreshes the three checklist statuses.
        /// </summary>
        private void UpdateCoVisitStatus()
        {
            // Both values are reset, so with no qualifying event the view shows no visit. The
            // stored Settings date is left as it was in that case.
            HasUpcomingCOVisit = false;
            UpcomingCOVisitDate = DateTime.MinValue;

            // FirstOrDefault returns the first qualifying event in list order, not the one with
            // the earliest start date. Events with no start date are skipped.
            CongregationEvent COEvent = context.CongregationEventsList.FirstOrDefault(a =>
            {
                if (a.StartDate.HasValue)
                {
                    DateTime SDate = a.StartDate.Value;
                    DateTime TheDate = SDate.Date;
                    // Only calendar dates are compared. For example, if today is the 10th, the
                    // limit is the 5th, so an event starting on the 5th qualifies and one on the
                    // 4th does not.
                    DateTime Limit = DateTime.Now.AddDays(-5);

                    return TheDate >= Limit.Date && a.Type == EventTypes.CircuitOverseer;
                }
                return false;
            });

            if (COEvent != null)
            {
                UpcomingCOVisitDate = COEvent.StartDate.Value;
                HasUpcomingCOVisit = true;

                // The checklist flags belong to the stored visit date. When a different visit is
                // found, the stored date is replaced and every COBE, secretary and service
                // overseer checkbox is set to false so the new visit starts unchecked. If the date
                // is the same, the checkboxes keep their state.
                if (context.Settings.UpcomingCOVisitDate != UpcomingCOVisitDate)
                {
                    context.Settings.UpcomingCOVisitDate = UpcomingCOVisitDate;

                    context.Settings.COVisitCOBECheckbox1 = context.Settings.COVisitCOBECheckbox2 = context.Settings.COVisitCOBECheckbox3 =
                        context.Settings.COVisitCOBECheckbox4 = context.Settings.COVisitCOBECheckbox5 = context.Settings.COVisitCOBECheckbox6 =
                        context.Settings.COVisitCOBECheckbox7 = context.Settings.COVisitSecretaryCheckbox1 = context.Settings.COVisitSecretaryCheckbox2 =
                        context.Settings.COVisitSecretaryCheckbox3 = context.Settings.COVisitSecretaryCheckbox4 = context.Settings.COVisitSecretaryCheckbox5 =
                        context.Settings.COVisitSecretaryCheckbox6 = context.Settings.COVisitServiceOverseerCheckbox1 = context.Settings.COVisitServiceOverseerCheckbox2 =
                        context.Settings.COVisitServiceOverseerCheckbox3 = context.Settings.COVisitServiceOverseerCheckbox4 = context.Settings.COVisitServiceOverseerCheckbox5 =
                        context.Settings.COVisitServiceOverseerCheckbox6 = false;
                }
            }

            // These run on every call, whether or not a visit was found, and after any reset of
            // the checkboxes above.
            UpdateCircuitOverseerCOBEStatus();
            UpdateCircuitOverseerSecretaryStatus();
            UpdateCircuitOverseerServiceOverseerStatus();
        }

        /// <summary>
        /// Builds one line naming the shared persons who have no devices and are not marked for
        /// remote data deletion. The line is shown only to users with edit access to congregation
        /// administration.
        /// </summary>
        private void UpdateUnconnectedText()
        {
            PersonsNotRecentlyConnectedText = string.Empty;
            string PersonsNameTXT = string.Empty;

            int Count = 0;
            // A null UserAccess also fails this test, so the text stays empty for users without
            // edit access.
            if (context.UserAccess?.CongregationAdministration != ViewAccessTypes.Edit)
            {
                return;
            }

            // CollectionHelpers.HasElements decides whether a person has any devices. Persons
            // flagged for remote data deletion are left out even when they have no devices.
            var DevicesNotConnectedList = context.SharedPersons.Where(a => a.RemotelyDeleteData == false && !CollectionHelpers.HasElements(a.Devices));
            foreach (SharedPerson device in DevicesNotConnectedList)
            {
                // Each name is followed by ", ", and TrimEnd removes the trailing separator later.
                // For example, two persons A and B give "A, B".
                PersonsNameTXT += context.GetPersonLabel(device.ID, NameFormat.FullName, false) + ", ";
                Count++;
            }
            if (Count > 0)
            {
                // The count comes first, then a localized space and label, then the names in
                // brackets. For example, two persons give "2 <label> (A, B)".
                PersonsNotRecentlyConnectedText = Count.ToString() + context.ProgramUI.SPACECHAR + context.ProgramUI.SharedPersonsNotRecentlyConnected + " (" + PersonsNameTXT.TrimEnd(' ', ',') + ")";
            }

            // TruncateText is applied in every case that reaches this line, including when the
            // text is empty.
            PersonsNotRecentlyConnectedText = TruncateText(PersonsNotRecentlyConnectedText);
        }

        /// <summary>
        /// Returns the reports for a person from the last six months before the given date that
        /// hold nothing (no hours, not shared in ministry, blank remarks), starting later if the
        /// person was reinstated or began reporting later.
        /// </summary>
        private List<PublisherReport> GetMissingReports(Person person, DateTime date)
        {
            // Returns an empty list, not null, when the person does not report here or the setting
            // is off, so callers can count the result directly.
            if (person.DoesNotReportHere || !context.Settings.ShowMissingReports)
            {
                return new List<PublisherReport>();
            }

            // The window starts six months before the given date and keeps its time of day. For
            // example, 15 August gives 15 February.
            var earliestServiceMonth = date.AddMonths(-6);
            // A reinstatement date later than the six-month start moves the window start to it.
            // Only when it does not apply is DateOfFirstMonth checked in the same way. For
            // example, with a date of 15 August and reinstatement on 1 April, the start becomes 1
            // April.
            if (person.DateReinstated.HasValue && person.DateReinstated > earliestServiceMonth)
            {
                earliestServiceMonth = person.DateReinstated.Value;
            }
            else if (person.DateOfFirstMonth.HasValue && person.DateOfFirstMonth > earliestServiceMonth)
            {
                earliestServiceMonth = person.DateOfFirstMonth.Value;
            }

            // A report counts as missing only if every condition holds: no hours, not shared in
            // ministry and blank remarks. The date range includes earliestServiceMonth and
            // excludes the given day, because r.Date must be before date.Date.
            return context.PublisherReportsList.Where(r => r.PersonID == person.ID
                && r.Hours is null && !r.SharedInMinistry && string.IsNullOrWhiteSpace(r.Remarks) && r.Date >= earliestServiceMonth
                && r.Date < date.Date).ToList();
        }
    }
}
