/*
 * Fills the view model's status properties with counts and short lists of problems found in the
 * congregation data: duties left unassigned or assigned to someone who is away, weeks without
 * cleaning duties, an upcoming circuit overseer visit, and shared persons whose devices have not
 * connected lately. Each Set...Status method first clears the properties it owns and then
 * recomputes them from _nwsDataObject, so a later call replaces earlier results rather than adding
 * to them. The duty and cleaning checks walk the same window of whole weeks starting from a
 * Monday. Each fills at most six numbered slots with a date and a text, and marks any overflow
 * with an ellipsis. Two helpers decide which publisher reports count as missing and whether a
 * midweek meeting part must be scheduled.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.ViewModels.CongregationViewModels;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    internal partial class MeViewModel : ObservableObject
    {
        #region Methods

        #region GetStatus

        /// <summary>
        /// Scans each week of the configured period and every duty type, counting meetings where a
        /// duty has no assigned person and meetings where the assigned person is away. Midweek and
        /// weekend meetings share one pair of counters, so slots fill in order of week, then duty
        /// type, with the midweek meeting before the weekend one.
        /// </summary>
        private void SetDutiesStatus()
        {
            // All slots are cleared first because the steps below only write the slots they reach;
            // without this, a run with fewer findings would leave entries from the previous run on
            // screen.
            DutiesNotScheduledDisplay = DutiesNotScheduled6Display = DutiesNotScheduled5Display = DutiesNotScheduled4Display = DutiesNotScheduled3Display = DutiesNotScheduled2Display = DutiesNotScheduled1Display = "";
            DutiesNotScheduled1Date = DutiesNotScheduled2Date = DutiesNotScheduled3Date = DutiesNotScheduled4Date = DutiesNotScheduled5Date = DutiesNotScheduled6Date = default;
            DutiesAwayConflictsDisplay = DutiesAwayConflicts6Display = DutiesAwayConflicts5Display = DutiesAwayConflicts4Display = DutiesAwayConflicts3Display = DutiesAwayConflicts2Display = DutiesAwayConflicts1Display = "";
            DutiesAwayConflicts1Date = DutiesAwayConflicts2Date = DutiesAwayConflicts3Date = DutiesAwayConflicts4Date = DutiesAwayConflicts5Date = DutiesAwayConflicts6Date = default;
            DutiesScheduledDisplay = "";
            int notScheduledCount = 0;
            int awayConflictCount = 0;
            DateTime dateTime = DateTime.Now;
            // Looking for the Monday from six days back, rather than from today, makes the window
            // begin at the current week's Monday when GetNextWeekday returns the first such day on
            // or after its argument.
            DateTime startCheckDate = HelperMethods.GetNextWeekday(dateTime.AddDays(-6), DayOfWeek.Monday);
            // Runs once per week of DutiesNotScheduledPeriod. A period of 4 visits the start
            // Monday and the three following Mondays (offsets 0, 7, 14 and 21 days) and stops
            // before day 28. A period of 0 or less runs no weeks and ends with the all-scheduled
            // message.
            for (DateTime date = startCheckDate; date < startCheckDate.AddDays(_nwsDataObject.Settings.DutiesNotScheduledPeriod * 7); date = date.AddDays(7))
            {
                // Meeting dates are used only for the display text and the away check; duty
                // records are looked up by the Monday for midweek and by the Saturday for weekend.
                DateTime midweekCongregationDisplayDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(date, _nwsDataObject);
                DateTime saturdayDate = HelperMethods.GetNextWeekday(date, DayOfWeek.Saturday);
                DateTime weekendCongregationDisplayDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(saturdayDate, _nwsDataObject);
                foreach (DutyTypes dutyType in Enum.GetValues(typeof(DutyTypes)))
                {
                    string dutyName = _nwsDataObject.GetDutyName(dutyType);
                    // A duty whose UserID is 0 or less counts as unassigned, the same as having no
                    // record at all.
                    Duty duty = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == dutyType && x.UserID > 0);

                    // A week with a midweek event found by GetEventThisMidweek skips the midweek
                    // check, but the weekend check below still runs for that week.
                    if (_nwsDataObject.GetEventThisMidweek(date, -2) is null)
                    {
                        // A missing assignment is reported only for duty types that
                        // DutyNeedsChecking accepts; an existing assignment goes on to the away
                        // check instead.
                        if (duty is null && DutyNeedsChecking(dutyType))
                        {
                            notScheduledCount++;
                            // Only six findings get their own slot. The seventh appends an
                            // ellipsis to slot 6, and later ones only raise the count. With 9
                            // unassigned duties, slots 1 to 6 are filled, slot 6 ends in "...",
                            // and the summary says 9.
                            if (notScheduledCount == 1)
                            {
                                DutiesNotScheduled1Date = date;
                                DutiesNotScheduled1Display = midweekCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 2)
                            {
                                DutiesNotScheduled2Date = date;
                                // Slots after the first start with a space so the six texts can be
                                // shown one after another.
                                DutiesNotScheduled2Display = " " + midweekCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 3)
                            {
                                DutiesNotScheduled3Date = date;
                                DutiesNotScheduled3Display = " " + midweekCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 4)
                            {
                                DutiesNotScheduled4Date = date;
                                DutiesNotScheduled4Display = " " + midweekCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 5)
                            {
                                DutiesNotScheduled5Date = date;
                                DutiesNotScheduled5Display = " " + midweekCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 6)
                            {
                                DutiesNotScheduled6Date = date;
                                DutiesNotScheduled6Display = " " + midweekCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 7)
                            {
                                DutiesNotScheduled6Display += "...";
                            }
                        }
                        else if (duty is not null)
                        {
                            int personUniqueID = duty.UserID;
                            // The away check uses the meeting date, not the Monday that is stored
                            // in the slot, and applies only to duty types that
                            // DutyNeedsCheckingAway accepts.
                            if (_nwsDataObject.IsAway(personUniqueID, midweekCongregationDisplayDate) && DutyNeedsCheckingAway(dutyType))
                            {
                                awayConflictCount++;
                                if (awayConflictCount == 1)
                                {
                                    DutiesAwayConflicts1Date = date;
                                    DutiesAwayConflicts1Display = midweekCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(duty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 2)
                                {
                                    DutiesAwayConflicts2Date = date;
                                    DutiesAwayConflicts2Display = " " + midweekCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(duty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 3)
                                {
                                    DutiesAwayConflicts3Date = date;
                                    DutiesAwayConflicts3Display = " " + midweekCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(duty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 4)
                                {
                                    DutiesAwayConflicts4Date = date;
                                    DutiesAwayConflicts4Display = " " + midweekCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(duty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 5)
                                {
                                    DutiesAwayConflicts5Date = date;
                                    DutiesAwayConflicts5Display = " " + midweekCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(duty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 6)
                                {
                                    DutiesAwayConflicts6Date = date;
                                    DutiesAwayConflicts6Display = " " + midweekCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(duty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 7)
                                {
                                    DutiesAwayConflicts6Display += "...";
                                }
                            }
                        }
                    }

                    // Weekend records are checked separately only when duties are assigned per
                    // meeting; with any other DutiesAssignBy value, only the Monday record of each
                    // week is checked. A weekend event found for the Saturday also skips this
                    // check.
                    if (_nwsDataObject.CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Meeting && HelperMethods.GetCongregationEventThisWeekend(_nwsDataObject, saturdayDate, -2) is null)
                    {
                        Duty saturdayDuty = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == saturdayDate.Date && x.Type == dutyType && x.UserID > 0);

                        if (saturdayDuty is null && DutyNeedsChecking(dutyType))
                        {
                            notScheduledCount++;
                            if (notScheduledCount == 1)
                            {
                                // The slot date is the week's Monday even for weekend findings,
                                // while the text shows the weekend meeting date.
                                DutiesNotScheduled1Date = date;
                                DutiesNotScheduled1Display = weekendCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 2)
                            {
                                DutiesNotScheduled2Date = date;
                                DutiesNotScheduled2Display = " " + weekendCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 3)
                            {
                                DutiesNotScheduled3Date = date;
                                DutiesNotScheduled3Display = " " + weekendCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 4)
                            {
                                DutiesNotScheduled4Date = date;
                                DutiesNotScheduled4Display = " " + weekendCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 5)
                            {
                                DutiesNotScheduled5Date = date;
                                DutiesNotScheduled5Display = " " + weekendCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 6)
                            {
                                DutiesNotScheduled6Date = date;
                                DutiesNotScheduled6Display = " " + weekendCongregationDisplayDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + dutyName + ")";
                            }
                            else if (notScheduledCount == 7)
                            {
                                DutiesNotScheduled6Display += "...";
                            }
                        }
                        else if (saturdayDuty is not null)
                        {
                            int personUniqueID = saturdayDuty.UserID;
                            if (_nwsDataObject.IsAway(personUniqueID, weekendCongregationDisplayDate) && DutyNeedsCheckingAway(dutyType))
                            {
                                awayConflictCount++;
                                if (awayConflictCount == 1)
                                {
                                    DutiesAwayConflicts1Date = date;
                                    DutiesAwayConflicts1Display = weekendCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(saturdayDuty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 2)
                                {
                                    DutiesAwayConflicts2Date = date;
                                    DutiesAwayConflicts2Display = " " + weekendCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(saturdayDuty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 3)
                                {
                                    DutiesAwayConflicts3Date = date;
                                    DutiesAwayConflicts3Display = " " + weekendCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(saturdayDuty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 4)
                                {
                                    DutiesAwayConflicts4Date = date;
                                    DutiesAwayConflicts4Display = " " + weekendCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(saturdayDuty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 5)
                                {
                                    DutiesAwayConflicts5Date = date;
                                    DutiesAwayConflicts5Display = " " + weekendCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(saturdayDuty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 6)
                                {
                                    DutiesAwayConflicts6Date = date;
                                    DutiesAwayConflicts6Display = " " + weekendCongregationDisplayDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(saturdayDuty.UserID, NameFormats.DisplayName);
                                }
                                else if (awayConflictCount == 7)
                                {
                                    DutiesAwayConflicts6Display += "...";
                                }
                            }
                        }
                    }
                }
            }

            // The summaries put the total count before the localized text, and that total includes
            // findings beyond the six slots.
            if (notScheduledCount > 0)
            {
                DutiesNotScheduledDisplay = notScheduledCount + " " + _nwsDataObject.ProgramUI.DutiesNotScheduled;
            }

            if (awayConflictCount > 0)
            {
                DutiesAwayConflictsDisplay = awayConflictCount + " " + _nwsDataObject.ProgramUI.AwayPeriodConflicts;
            }

            // The all-scheduled text names the checked period, for example "... (4 weeks)" when
            // DutiesNotScheduledPeriod is 4, using the lowercased localized word.
            if (notScheduledCount == 0 && awayConflictCount == 0)
            {
                DutiesScheduledDisplay = _nwsDataObject.ProgramUI.AllDutiesScheduled + " (" + _nwsDataObject.Settings.DutiesNotScheduledPeriod + " " + _nwsDataObject.ProgramUI.Weeks.ToLower() + ")";
            }
        }

        /// <summary>
        /// Checks the same weekly window as SetDutiesStatus, but only once per week, reporting
        /// weeks whose Monday has no assigned duty of any cleaning type. It has no away check and
        /// never sets CleaningDutiesScheduledDisplay beyond clearing it.
        /// </summary>
        private void SetCleaningDutiesStatus()
        {
            CleaningDutiesNotScheduledDisplay = CleaningDutiesNotScheduled6Display = CleaningDutiesNotScheduled5Display = CleaningDutiesNotScheduled4Display = CleaningDutiesNotScheduled3Display = CleaningDutiesNotScheduled2Display = CleaningDutiesNotScheduled1Display = "";
            CleaningDutiesNotScheduled1Date = CleaningDutiesNotScheduled2Date = CleaningDutiesNotScheduled3Date = CleaningDutiesNotScheduled4Date = CleaningDutiesNotScheduled5Date = CleaningDutiesNotScheduled6Date = default;
            CleaningDutiesScheduledDisplay = "";
            int notScheduledCount = 0;
            DateTime dateTime = DateTime.Now;
            DateTime startCheckDate = HelperMethods.GetNextWeekday(dateTime.AddDays(-6), DayOfWeek.Monday);
            for (DateTime date = startCheckDate; date < startCheckDate.AddDays(_nwsDataObject.Settings.DutiesNotScheduledPeriod * 7); date = date.AddDays(7))
            {
                // A week is reported only when it has no midweek event, the
                // DutiesNotScheduledCleaning setting is on, and no cleaning duty with a UserID
                // above 0 is dated on its Monday. With the setting off, the count stays 0 and
                // nothing is shown.
                if (_nwsDataObject.GetEventThisMidweek(date, -2) is null &&
                    _nwsDataObject.Settings.DutiesNotScheduledCleaning &&
                    _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == date.Date && HelperMethods.IsCleaningDuty(x.Type) && x.UserID > 0) is null)
                {
                    notScheduledCount++;
                    if (notScheduledCount == 1)
                    {
                        CleaningDutiesNotScheduled1Date = date;
                        // Cleaning slots show the Monday date itself rather than a meeting date.
                        CleaningDutiesNotScheduled1Display = date.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }
                    else if (notScheduledCount == 2)
                    {
                        CleaningDutiesNotScheduled2Date = date;
                        CleaningDutiesNotScheduled2Display = " " + date.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }
                    else if (notScheduledCount == 3)
                    {
                        CleaningDutiesNotScheduled3Date = date;
                        CleaningDutiesNotScheduled3Display = " " + date.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }
                    else if (notScheduledCount == 4)
                    {
                        CleaningDutiesNotScheduled4Date = date;
                        CleaningDutiesNotScheduled4Display = " " + date.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }
                    else if (notScheduledCount == 5)
                    {
                        CleaningDutiesNotScheduled5Date = date;
                        CleaningDutiesNotScheduled5Display = " " + date.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }
                    else if (notScheduledCount == 6)
                    {
                        CleaningDutiesNotScheduled6Date = date;
                        CleaningDutiesNotScheduled6Display = " " + date.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }
                    else if (notScheduledCount == 7)
                    {
                        // As with the duty slots, the seventh finding marks slot 6 with an
                        // ellipsis, and later ones only raise the count.
                        CleaningDutiesNotScheduled6Display += "...";
                    }
                }
            }

            if (notScheduledCount > 0)
            {
                // Only a nonzero count produces a summary; otherwise it stays empty from the reset
                // above.
                CleaningDutiesNotScheduledDisplay = notScheduledCount + " " + _nwsDataObject.ProgramUI.CleaningDutiesNotScheduled;
            }
        }

        /// <summary>
        /// Finds a circuit overseer visit. When its start date differs from the one kept in the
        /// settings, it stores the new date and clears the visit checklists before refreshing the
        /// three checklist statuses.
        /// </summary>
        private void SetUpcomingCOVisitStatus()
        {
            HasUpcomingCOVisit = false;
            UpcomingCOVisitDate = default;

            // The first matching event in list order is taken, not necessarily the earliest one.
            // Events without a start date are ignored, and a visit that started up to five days
            // ago still counts as upcoming.
            CongregationEvent congregationEvent = _nwsDataObject.CongregationEventsList.FirstOrDefault(x => x.StartDate is not null && x.StartDate.Value.Date >= DateTime.Now.AddDays(-5).Date && x.Type == EventTypes.CircuitOverseer);
            if (congregationEvent is not null)
            {
                UpcomingCOVisitDate = congregationEvent.StartDate.Value;
                HasUpcomingCOVisit = true;

                // Comparing with the stored date keeps the checkbox states across repeated calls
                // for the same visit; only a different visit date resets them.
                if (_nwsDataObject.Settings.UpcomingCOVisitDate != UpcomingCOVisitDate)
                {
                    _nwsDataObject.Settings.UpcomingCOVisitDate = UpcomingCOVisitDate;

                    // All checklist boxes are set to false in one chained assignment: seven for
                    // COBE, six for the secretary and six for the service overseer.
                    _nwsDataObject.Settings.COVisitCOBECheckbox1 =
                    _nwsDataObject.Settings.COVisitCOBECheckbox2 =
                    _nwsDataObject.Settings.COVisitCOBECheckbox3 =
                    _nwsDataObject.Settings.COVisitCOBECheckbox4 =
                    _nwsDataObject.Settings.COVisitCOBECheckbox5 =
                    _nwsDataObject.Settings.COVisitCOBECheckbox6 =
                    _nwsDataObject.Settings.COVisitCOBECheckbox7 =

                    _nwsDataObject.Settings.COVisitSecretaryCheckbox1 =
                    _nwsDataObject.Settings.COVisitSecretaryCheckbox2 =
                    _nwsDataObject.Settings.COVisitSecretaryCheckbox3 =
                    _nwsDataObject.Settings.COVisitSecretaryCheckbox4 =
                    _nwsDataObject.Settings.COVisitSecretaryCheckbox5 =
                    _nwsDataObject.Settings.COVisitSecretaryCheckbox6 =

                    _nwsDataObject.Settings.COVisitServiceOverseerCheckbox1 =
                    _nwsDataObject.Settings.COVisitServiceOverseerCheckbox2 =
                    _nwsDataObject.Settings.COVisitServiceOverseerCheckbox3 =
                    _nwsDataObject.Settings.COVisitServiceOverseerCheckbox4 =
                    _nwsDataObject.Settings.COVisitServiceOverseerCheckbox5 =
                    _nwsDataObject.Settings.COVisitServiceOverseerCheckbox6 = false;
                }
            }

            // The refreshes run on every call, including when no visit was found. They come after
            // the reset above so they read the cleared checkbox values.
            RefreshCircuitOverseerVisitCOBEStatusExecute();
            RefreshCircuitOverseerVisitSecretaryStatusExecute();
            RefreshCircuitOverseerVisitServiceOverseerStatusExecute();
        }

        /// <summary>
        /// Lists shared persons whose devices have not connected within
        /// SharedPersonsNotRecentlyConnectedPeriod months, as one text giving the count followed by
        /// their names.
        /// </summary>
        private void SetCongregationSharingStatus()
        {
            PersonsNotRecentlyConnectedText = "";
            string namesString = "";

            int count = 0;
            // A person is listed only when the latest connection of any of their devices is older
            // than the period in months (or none ever connected). For example, with a period of 3,
            // someone whose desktop last connected 4 months ago but whose mobile connected 1 month
            // ago is not listed.
            // People marked for remote data deletion are skipped.
            foreach (SharedPerson item in _nwsDataObject.SharedPersons.Where(x => x.RemotelyDeleteData == false && (x.LastConnected ?? DateTime.MinValue) < DateTime.Now.AddMonths(-_nwsDataObject.Settings.SharedPersonsNotRecentlyConnectedPeriod)))
            {
                // Names are joined with single spaces; the trailing space is removed when the
                // final text is built.
                namesString = namesString + _nwsDataObject.GetPersonName(item.ID, NameFormats.DisplayName) + " ";
                count++;
            }

            if (count > 0)
            {
                // With two matches, the text reads like "2 <localized text> (Name1 Name2)".
                PersonsNotRecentlyConnectedText = count + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.SharedPersonsNotRecentlyConnected + " (" + namesString.TrimEnd([' ', ',']) + ")";
            }

            // TrimLength is applied to the result even when it is empty.
            PersonsNotRecentlyConnectedText = TrimLength(PersonsNotRecentlyConnectedText);
        }
        #endregion GetStatus

        #region Personal Records
        /// <summary>
        /// Returns the person's report records in the months before thisMonth that have no hours,
        /// no shared-in-ministry mark and no remarks. Only existing records are returned, so a
        /// month with no record at all is not reported by this method.
        /// </summary>
        private List<PublisherReport> GetMissingReports(Person person, DateTime thisMonth)
        {
            // People who report elsewhere, or a ShowMissingReports setting that is off, give an
            // empty list.
            if (person.DoesNotReportHere || !_nwsDataObject.Settings.ShowMissingReports) return [];

            // The window starts six months back. With thisMonth on 1 July it covers January to
            // June, and thisMonth itself is left out by the less-than test below.
            DateTime checkFromDate = thisMonth.AddMonths(-6);
            // A later reinstatement or first month moves the start forward so that earlier months
            // are not flagged. The reinstatement date wins whenever it is later than the six-month
            // start, and the first month is tried only otherwise. For example, a first month of 1
            // April with thisMonth on 1 July leaves April, May and June.
            if (person.DateReinstated is not null && person.DateReinstated > checkFromDate)
            {
                checkFromDate = person.DateReinstated.Value;
            }
            else if (person.DateOfFirstMonth is not null && person.DateOfFirstMonth > checkFromDate)
            {
                checkFromDate = person.DateOfFirstMonth.Value;
            }

            // Dates are compared by day only, so the time part of the stored values does not shift
            // the window.
            return _nwsDataObject.PublisherReportsList.Where(x => x.PersonID == person.PersonID && x.Date.Date >= checkFromDate.Date && x.Date.Date < thisMonth.Date && x.Hours is null && x.SharedInMinistry is false && String.IsNullOrWhiteSpace(x.Remarks)).ToList();
        }

        /// <summary>
        /// Determines if the specified CLM part needs to be scheduled based on parameters.
        /// </summary>
        /// <param name="partType">The type of part.</param>
        /// <param name="cLMSchedule">The CLM schedule.</param>
        /// <param name="school">The school.</param>
        /// <param name="midweekCongregationEvent">The midweek congregation event.</param>
        /// <returns>True if the part must be scheduled; otherwise, false.</returns>
        private bool MustScheduleCLMPart(PartTypes partType, CLMSchedule cLMSchedule, int school, CongregationEvent midweekCongregationEvent)
        {
            // Parts of unknown type are never required.
            if (partType == PartTypes.Unknown)
                return false;

            // Non-school parts are required only in the first school, so any higher school number
            // returns false for them.
            if (!HelperMethods.IsSchoolPart(partType) && school > 1)
                return false;

            // Living parts 2 and 3 are required only when the week's schedule gives them a theme;
            // a blank or whitespace theme makes them not required.
            if (partType == PartTypes.Living2 && string.IsNullOrWhiteSpace(cLMSchedule.Living2Theme))
                return false;

            if (partType == PartTypes.Living3 && string.IsNullOrWhiteSpace(cLMSchedule.Living3Theme))
                return false;

            // In a week whose midweek event is NoMeeting, the congregation Bible study and its
            // reader are dropped, along with every school after the first. Other first-school
            // parts go on to the checks below.
            if (midweekCongregationEvent is not null && midweekCongregationEvent.Type == EventTypes.NoMeeting)
            {
                if (partType == PartTypes.CBS || partType == PartTypes.CBSReader)
                    return false;

                if (school > 1)
                    return false;
            }

            // The reader is required only when the LifeAndMinistryMeetingNotScheduledCBSReader
            // setting is on.
            if (partType == PartTypes.CBSReader && _nwsDataObject.Settings.LifeAndMinistryMeetingNotScheduledCBSReader is false)
                return false;

            // School numbers above the week's school count are not required. With SchoolsThisWeek
            // at 2, school 3 returns false, even for an Apply part whose type is set.
            if (cLMSchedule.SchoolsThisWeek < school)
                return false;

            // The auxiliary classroom counselor is never required in the first school.
            if (partType == PartTypes.AuxiliaryClassroomCounselor && school == 1)
                return false;

            // Apply parts count only when their week type is set to something other than None.
            if (partType == PartTypes.Apply1)
                return ((ApplyPartTypes)cLMSchedule.Apply1Type) != ApplyPartTypes.None;

            if (partType == PartTypes.Apply2)
                return ((ApplyPartTypes)cLMSchedule.Apply2Type) != ApplyPartTypes.None;

            if (partType == PartTypes.Apply3)
                return ((ApplyPartTypes)cLMSchedule.Apply3Type) != ApplyPartTypes.None;

            if (partType == PartTypes.Apply4)
                return ((ApplyPartTypes)cLMSchedule.Apply4Type) != ApplyPartTypes.None;

            // Each assistant part follows its matching Apply part's type and is required only when
            // NeedsSchoolAssistant accepts that type.
            if (partType == PartTypes.Apply1Assistant)
                return HelperMethods.NeedsSchoolAssistant((ApplyPartTypes)cLMSchedule.Apply1Type);

            if (partType == PartTypes.Apply2Assistant)
                return HelperMethods.NeedsSchoolAssistant((ApplyPartTypes)cLMSchedule.Apply2Type);

            if (partType == PartTypes.Apply3Assistant)
                return HelperMethods.NeedsSchoolAssistant((ApplyPartTypes)cLMSchedule.Apply3Type);

            if (partType == PartTypes.Apply4Assistant)
                return HelperMethods.NeedsSchoolAssistant((ApplyPartTypes)cLMSchedule.Apply4Type);

            // Any part type that passes every check above is required.
            return true;
        }
        #endregion

        #endregion Methods
    }
}
